/*
 * Carries one video frame held in native memory: its pointer and byte length, size, pixel format
 * and start/stop times, all fixed at construction, plus UpdateData, the only settable property,
 * for a handler to report a change.
 */
using System;
using System.Drawing.Imaging;

namespace VisioForge.Types
{
    /// <summary>A video frame in native memory raised by the effects filter; UpdateData tells it the buffer was changed.</summary>
    public class VideoFrameBufferEventArgs2 : EventArgs
    {
        public VideoFrameBufferEventArgs2(IntPtr buffer, int bufferLen, int width, int height, PixelFormat pixelFormat,
            long startTime, long stopTime)
        {
            Buffer = buffer;
            BufferLen = bufferLen;
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
            StartTime = startTime;
            StopTime = stopTime;
        }

        /// <summary>
        /// Only the pointer is kept, not the bytes, so a handler works on the native buffer itself.
        /// </summary>
        public IntPtr Buffer { get; }

        public int BufferLen { get; }

        public int Width { get; }

        public int Height { get; }

        public PixelFormat PixelFormat { get; }

        public long StartTime { get; }

        public long StopTime { get; }

        /// <summary>
        /// Starts false, as the constructor takes no value for it.
        /// </summary>
        public bool UpdateData { get; set; }
    }
}
