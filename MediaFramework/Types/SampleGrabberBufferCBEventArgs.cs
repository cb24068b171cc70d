using System;

namespace VisioForge.Types
{
    /// <summary>A sample buffer handed over by a sample grabber.</summary>
    public class SampleGrabberBufferCBEventArgs : EventArgs
    {
        public SampleGrabberBufferCBEventArgs(IntPtr buffer, int bufferLen)
        {
            Buffer = buffer;
            BufferLen = bufferLen;
        }

        public IntPtr Buffer { get; }

        public int BufferLen { get; }
    }
}
