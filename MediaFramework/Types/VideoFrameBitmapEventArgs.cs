using System;
using System.Drawing;

namespace VisioForge.Types
{
    /// <summary>A video frame as a bitmap; a handler that changes it sets UpdateData to write it back.</summary>
    public class VideoFrameBitmapEventArgs : EventArgs
    {
        public VideoFrameBitmapEventArgs(ref Bitmap frame, ref bool updateData)
        {
            Frame = frame;
            UpdateData = updateData;
        }

        public Bitmap Frame { get; }

        public bool UpdateData { get; set; }
    }
}
