/*
 * Carries one video frame to a handler together with its byte size, width, height, pixel format,
 * and start and stop times.
 */
using System;
using System.Drawing.Imaging;

namespace VisioForge.Types
{
    /// <summary>A video frame as a managed copy; a handler that changes it sets UpdateData to write it back.</summary>
    public class VideoFrameBufferEventArgs : EventArgs
    {
        /// <summary>
        /// The arguments are read once. Frame refers to the same array the caller passed, so
        /// changes to its bytes are visible to the caller, while UpdateData starts as a copy of
        /// updateData.
        /// </summary>
        public VideoFrameBufferEventArgs(ref byte[] frame, int frameSize, int width, int height, PixelFormat pixelFormat,
            long startTime, long stopTime, ref bool updateData)
        {
            Frame = frame;
            FrameSize = frameSize;
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
            StartTime = startTime;
            StopTime = stopTime;
            UpdateData = updateData;
        }

        public byte[] Frame { get; }

        public int FrameSize { get; }

        public int Width { get; }

        public int Height { get; }

        public PixelFormat PixelFormat { get; }

        public long StartTime { get; }

        public long StopTime { get; }

        public bool UpdateData { get; set; }
    }
}
