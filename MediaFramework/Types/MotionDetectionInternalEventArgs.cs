using System;

namespace VisioForge.Types
{
    /// <summary>Motion data raised by the effects filter: the matrix in native memory and the level.</summary>
    public class MotionDetectionInternalEventArgs : EventArgs
    {
        public MotionDetectionInternalEventArgs(IntPtr buffer, int bufferLen, int similarity)
        {
            Buffer = buffer;
            BufferLen = bufferLen;
            Similarity = similarity;
        }

        public IntPtr Buffer { get; }

        public int BufferLen { get; }

        /// <summary>Motion level of the frame.</summary>
        public int Similarity { get; }
    }
}
