using System;

namespace VisioForge.Types
{
    /// <summary>Motion found by the effects filter's detector: the level and the motion matrix.</summary>
    public class MotionDetectionEventArgs : EventArgs
    {
        public MotionDetectionEventArgs(int level, ref byte[] matrix)
        {
            Level = level;
            Matrix = matrix;
        }

        /// <summary>Motion level of the frame.</summary>
        public int Level { get; }

        /// <summary>One byte per matrix cell; the engine reuses this array for the next frame.</summary>
        public byte[] Matrix { get; }
    }
}
