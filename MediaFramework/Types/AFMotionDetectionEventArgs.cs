using System;

namespace VisioForge.Types
{
    /// <summary>Motion level found by the AForge motion detector in one frame.</summary>
    public class AFMotionDetectionEventArgs : EventArgs
    {
        public AFMotionDetectionEventArgs(float level)
        {
            Level = level;
        }

        /// <summary>Share of the frame in motion, from 0 to 1.</summary>
        public float Level { get; }
    }
}
