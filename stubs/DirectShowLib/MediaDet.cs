// Stand-in for the DirectShow Editing Services media detector: reads the real stream headers of the
// file it is given (through the stand-in RIFF reader), never fixed values, and the frames of uncompressed RGB AVI files.
using System;
using System.Runtime.InteropServices;
using StandIns;

namespace DirectShowLib.DES
{
    public interface IMediaDet
    {
        int put_Filename(string fileName);
        int get_OutputStreams(out int streams);
        int put_CurrentStream(int stream);
        int get_StreamMediaType(AMMediaType mediaType);
        int get_StreamLength(out double length);
        int get_FrameRate(out double frameRate);
        int GetBitmapBits(double streamTime, out int bufferSize, IntPtr buffer, int width, int height);
    }

    public class MediaDet : IMediaDet
    {
        private MediaFile file;
        private int current;

        public int put_Filename(string fileName)
        {
            current = 0;
            return MediaFile.Open(fileName, out file);
        }

        public int get_OutputStreams(out int streams)
        {
            streams = file?.Streams.Count ?? 0;
            return file == null ? HResults.Fail : 0;
        }

        public int put_CurrentStream(int stream)
        {
            if (file == null || stream < 0 || stream >= file.Streams.Count)
                return unchecked((int)0x80070057);

            current = stream;
            return 0;
        }

        public int get_StreamMediaType(AMMediaType mediaType)
        {
            if (file == null)
                return HResults.Fail;

            StandInPin.CopyType(file.Streams[current].Type, mediaType);
            return 0;
        }

        public int get_StreamLength(out double length)
        {
            length = file?.Streams[current].Length ?? 0;
            return file == null ? HResults.Fail : 0;
        }

        public int get_FrameRate(out double frameRate)
        {
            frameRate = file?.Streams[current].FrameRate ?? 0;
            return file == null || file.Streams[current].Type.majorType != MediaType.Video ? HResults.Fail : 0;
        }

        /// <summary>
        /// The frame at the time as a BITMAPINFOHEADER and 24-bit DIB rows of the size asked, read from the
        /// file's uncompressed RGB frames (nearest pixel when the size differs); a compressed stream needs a
        /// decoder, which this host has not: the call fails.
        /// </summary>
        public int GetBitmapBits(double streamTime, out int bufferSize, IntPtr buffer, int width, int height)
        {
            bufferSize = 0;
            MediaStream stream = file?.Streams[current];
            if (stream == null || stream.Type.majorType != MediaType.Video || file.Container != MediaSubType.Avi)
                return HResults.Fail;

            BitmapInfoHeader source = TestPattern.Header(stream.Type);
            int bpp = source.BitCount / 8, sourceStride = (source.Width * bpp + 3) & ~3, stride = (width * 3 + 3) & ~3;
            if (source.Compression != 0 || (bpp != 3 && bpp != 4) || width <= 0 || height <= 0)
                return HResults.Fail;

            bufferSize = 40 + stride * height;
            if (buffer == IntPtr.Zero)
                return 0;

            int frames = (int)Math.Round(stream.Length * stream.FrameRate);
            byte[] frame = file.ReadAviChunk(current, Math.Max(0, Math.Min(frames - 1, (int)(streamTime * stream.FrameRate))));
            int sourceHeight = Math.Abs(source.Height);
            if (frame == null || frame.Length < sourceStride * sourceHeight)
                return HResults.Fail;

            var pixels = new byte[bufferSize];
            BitConverter.GetBytes(40).CopyTo(pixels, 0);
            BitConverter.GetBytes(width).CopyTo(pixels, 4);
            BitConverter.GetBytes(height).CopyTo(pixels, 8);
            BitConverter.GetBytes((short)1).CopyTo(pixels, 12);
            BitConverter.GetBytes((short)24).CopyTo(pixels, 14);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Array.Copy(frame, y * sourceHeight / height * sourceStride + x * source.Width / width * bpp, pixels, 40 + y * stride + x * 3, 3);
            Marshal.Copy(pixels, 0, buffer, Math.Min(bufferSize, pixels.Length));
            return 0;
        }
    }
}
