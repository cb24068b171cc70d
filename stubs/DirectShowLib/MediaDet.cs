// Stand-in for the DirectShow Editing Services media detector: reads the real stream headers of the
// file it is given (through the stand-in RIFF reader), never fixed values.
using System;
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

        /// <summary>A frame needs a video decoder, which this host has not: the call fails.</summary>
        public int GetBitmapBits(double streamTime, out int bufferSize, IntPtr buffer, int width, int height)
        {
            bufferSize = 0;
            return HResults.Fail;
        }
    }
}
