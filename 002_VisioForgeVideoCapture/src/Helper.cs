using System;

namespace VisioForge.VideoCapture
{
    /// <summary>Facts about the runtime the engine runs on.</summary>
    internal static class Helper
    {
        /// <summary>True when running on Mono, where the Windows-only paths are skipped.</summary>
        internal static bool IsMono
        {
            get { return Type.GetType("Mono.Runtime") != null; }
        }
    }
}
