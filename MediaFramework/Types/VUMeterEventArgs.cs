using System;

namespace VisioForge.Types
{
    /// <summary>Audio levels measured by the VU meter, one value per channel.</summary>
    public class VUMeterEventArgs : EventArgs
    {
        public VUMeterEventArgs(int[] levels)
        {
            Levels = levels;
        }

        public int[] Levels { get; }
    }
}
