using System;
using VisioForge.MediaInfo;
using VisioForge.Types;

namespace Example
{
    /// <summary>Prints a media file's streams, whether it plays, and the devices.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example.exe <media file>");
                return 2;
            }

            var info = new MediaInfoNV { Filename = args[0] };
            info.ReadFileInfo();
            Console.WriteLine("File: {0} ({1})", info.Filename, info.FileFormat);
            for (int i = 0; i < info.Video_Streams_Count(); i++)
                Console.WriteLine("Video {0}: {1}x{2}, {3:0.###} fps, {4}, {5} ({6} frames)", i, info.Video_Width(i), info.Video_Height(i), info.Video_FrameRate(i), info.Video_Codec(i), info.Video_Duration(i), info.Video_FramesCount(i));
            for (int i = 0; i < info.Audio_Streams_Count(); i++)
                Console.WriteLine("Audio {0}: {1} ch, {2} Hz, {3} bit, {4}, {5}", i, info.Audio_Channels(i), info.Audio_SampleRate(i), info.Audio_BPS(i), info.Audio_Codec(i), info.Audio_Duration(i));

            bool playable = MediaInfoNV.IsFilePlayable(args[0], out VFFilePlaybackError code, out string text);
            Console.WriteLine("Playable: {0} ({1}: {2})", playable, code, text);

            info.ReadFilters();
            Console.WriteLine("Video capture devices: " + string.Join(", ", info.List_VideoCaptureDevices()));
            Console.WriteLine("Audio capture devices: " + string.Join(", ", info.List_AudioCaptureDevices()));
            Console.WriteLine("Audio outputs: " + string.Join(", ", info.List_AudioOutputDevices()));
            return playable ? 0 : 1;
        }
    }
}
