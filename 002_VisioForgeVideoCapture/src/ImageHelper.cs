using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Moves video frames between DirectShow sample buffers (bottom-up DIB rows, each padded to 4 bytes)
    /// and bitmaps, and finds image encoders.
    /// </summary>
    internal static class ImageHelper
    {
        /// <summary>Bytes of one DIB row of the width and pixel format.</summary>
        private static int DibStride(int width, PixelFormat pixelFormat)
        {
            return ((width * Image.GetPixelFormatSize(pixelFormat) / 8) + 3) & ~3;
        }

        /// <summary>Copies a DIB frame into the bitmap, creating the bitmap when there is none.</summary>
        internal static void ByteArrayToBitmap(byte[] buffer, int width, int height, PixelFormat pixelFormat, ref Bitmap bitmap)
        {
            if (bitmap == null)
                bitmap = new Bitmap(width, height, pixelFormat);

            int stride = DibStride(width, pixelFormat);
            int row = width * Image.GetPixelFormatSize(pixelFormat) / 8;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
            try
            {
                for (int y = 0; y < height && (y + 1) * stride <= buffer.Length; y++)
                    Marshal.Copy(buffer, y * stride, data.Scan0 + (height - 1 - y) * data.Stride, row);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>Writes the bitmap back into a DIB frame buffer of the given length.</summary>
        internal static void BitmapToIntPtr(ref Bitmap bitmap, int width, int height, PixelFormat pixelFormat, IntPtr buffer, int bufferLen)
        {
            int stride = DibStride(width, pixelFormat);
            int row = width * Image.GetPixelFormatSize(pixelFormat) / 8;
            var line = new byte[row];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, pixelFormat);
            try
            {
                for (int y = 0; y < height && (y + 1) * stride <= bufferLen; y++)
                {
                    Marshal.Copy(data.Scan0 + (height - 1 - y) * data.Stride, line, 0, row);
                    Marshal.Copy(line, 0, buffer + y * stride, row);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>The installed image encoder of the MIME type (for example "image/jpeg"), or null.</summary>
        internal static ImageCodecInfo GetEncoder(string mimeType)
        {
            return GetEncoderInfo(mimeType);
        }

        /// <summary>The installed image encoder of the MIME type, or null.</summary>
        internal static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.MimeType == mimeType)
                    return codec;
            }

            return null;
        }
    }
}
