using System.Collections.Generic;
using VisioForge.Types;

namespace VisioForge.MediaFramework.OpenCL
{
    /// <summary>One GPU video effect: its name, type, whether it is applied, and its parameters.</summary>
    public class VFOpenCLEffectBase
    {
        public VFOpenCLEffectBase(string name, VFOpenCLEffectType type, bool enabled)
        {
            Name = name;
            Type = type;
            Enabled = enabled;
        }

        public string Name { get; }

        public VFOpenCLEffectType Type { get; }

        public bool Enabled { get; set; }

        /// <summary>The effect's parameters in order (e.g. the brightness offset).</summary>
        public List<object> Parameters { get; } = new List<object>();
    }
}
