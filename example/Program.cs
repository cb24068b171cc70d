/*
 * A console example that prints a media file's format and per-stream details, whether it is
 * playable, and the capture and output devices. With a second argument, it records about two
 * seconds of AVI from the first video and audio devices and saves one frame next to it. The exit
 * code follows only the playability check.
 */
using System;
using System.IO;
using System.Threading;
using VisioForge.MediaInfo;
using VisioForge.Types;
using VisioForge.VideoCapture;

namespace Example
{
    /// <summary>Prints a media file's streams, whether it plays, and the devices; with an output file, captures two seconds to it.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The exit code is 2 for missing arguments, 1 when the file is not playable, and 0
            // otherwise.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example.exe <media file> [output file]");
                return 2;
            }

            var info = new MediaInfoNV { Filename = args[0] };
            info.ReadFileInfo();
            Console.WriteLine("File: {0} ({1})", info.Filename, info.FileFormat);
            for (int i = 0; i < info.Video_Streams_Count(); i++)
                Console.WriteLine("Video {0}: {1}x{2}, {3:0.###} fps, {4}, {5} ({6} frames)", i, info.Video_Width(i), info.Video_Height(i), info.Video_FrameRate(i), info.Video_Codec(i), info.Video_Duration(i), info.Video_FramesCount(i));
            for (int i = 0; i < info.Audio_Streams_Count(); i++)
                Console.WriteLine("Audio {0}: {1} ch, {2} Hz, {3} bit, {4}, {5}", i, info.Audio_Channels(i), info.Audio_SampleRate(i), info.Audio_BPS(i), info.Audio_Codec(i), info.Audio_Duration(i));

            // A static check on the path; code and text give the reason behind the result.
            bool playable = MediaInfoNV.IsFilePlayable(args[0], out VFFilePlaybackError code, out string text);
            Console.WriteLine("Playable: {0} ({1}: {2})", playable, code, text);

            info.ReadFilters();
            Console.WriteLine("Video capture devices: " + string.Join(", ", info.List_VideoCaptureDevices()));
            Console.WriteLine("Audio capture devices: " + string.Join(", ", info.List_AudioCaptureDevices()));
            Console.WriteLine("Audio outputs: " + string.Join(", ", info.List_AudioOutputDevices()));
            if (args.Length > 1)
                Capture(args[1]);
            // The exit code depends on playability even when a capture ran.
            return playable ? 0 : 1;
        }

        /// <summary>Captures two seconds from the first video device to the file (AVI) and saves one frame beside it.</summary>
        private static void Capture(string output)
        {
            var capture = new VideoCaptureSlave();
            Console.WriteLine("Capture devices: " + string.Join(", ", capture.Video_CaptureDevices()) + "; " + string.Join(", ", capture.Audio_CaptureDevices()));
            // Takes the first device of each kind; indexing [0] throws when none is listed.
            capture.Video_CaptureDevice = capture.Video_CaptureDevices()[0];
            capture.Audio_CaptureDevice = capture.Audio_CaptureDevices()[0];
            capture.Mode = VFVideoCaptureMode.VideoCapture;
            capture.Output_Format = VFVideoCaptureOutputFormat.AVI;
            // A full path, so the frame path derived from it lands beside the output file.
            capture.Output_Filename = Path.GetFullPath(output);
            capture.Audio_RecordAudio = true;
            capture.Start();
            // Printed right after Start, before the two-second wait.
            Console.WriteLine("Status while capturing: " + (capture.Status == VFVideoCaptureStatus.Stopped ? "stopped" : "running"));
            Thread.Sleep(2000);
            // Only the extension changes, so out.avi gives out.png in the same folder.
            string frame = Path.ChangeExtension(capture.Output_Filename, ".png");
            // Saved while capture is still running, before Stop; 90 is the quality argument.
            capture.Frame_Save(frame, VFImageFormat.PNG, 90);
            Console.WriteLine("Frame_Save: " + (File.Exists(frame) ? "saved" : "no frame saved"));
            capture.Stop();
            Console.WriteLine("Status after Stop: " + (capture.Status == VFVideoCaptureStatus.Stopped ? "stopped" : "running"));
            // Reports each file's size in bytes, or that it was not written.
            foreach (string file in new[] { capture.Output_Filename, frame })
                Console.WriteLine("{0}: {1}", file, File.Exists(file) ? new FileInfo(file).Length + " bytes" : "not written");
        }
    }
}
