using System;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>
    /// Frame callback of the video effects filter: the frame in the filter's sample, its size and
    /// times. Returns 1 when the callee changed the frame, 0 otherwise.
    /// </summary>
    public delegate int BufferCBProc(IntPtr buffer, int bufferLen, int width, int height, long startTime, long stopTime);
}
