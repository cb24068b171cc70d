/*
 * Runs VideoCaptureSlave end to end. Each test builds an engine through Capture, sets the options
 * of its case, starts it and sleeps so that samples flow. While the engine still runs,
 * Engine.Graph returns its filter graph as text, and the assertions look for connections in that
 * text, written as "-> [filter name] pin", and check the size of the file written. Tests in the
 * Engine collection run one at a time, and Dispose removes every Temp path after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DirectShowLib;
using StandIns;
using VisioForge.MediaInfo;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    /// <summary>Capture to a file: the encoder, muxer and writer the engine builds for each output format, and the file they write.</summary>
    [Collection("Engine")]
    public class CaptureTests : IDisposable
    {
        /// <summary>
        /// Every path handed out by Temp, including paths that are never written, so that Dispose
        /// can delete them all.
        /// </summary>
        private readonly System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();

        /// <summary>A temporary output file, deleted after the test (captures are large).</summary>
        private string Temp(string extension)
        {
            files.Add(MediaFiles.TempPath(extension));
            // Returns the entry just added, so the caller and Dispose share the same path.
            return files[files.Count - 1];
        }

        /// <summary>
        /// File.Delete does not throw for a file that does not exist, so the output of a capture
        /// that never wrote one is skipped without error.
        /// </summary>
        public void Dispose() => files.ForEach(File.Delete);

        private VideoCaptureSlave Capture(VFVideoCaptureOutputFormat format, string file, VFVideoCaptureMode mode = VFVideoCaptureMode.VideoCapture)
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.Mode = mode;
            engine.Output_Format = format;
            engine.Output_Filename = file;
            // Audio recording is on by default; the audio capture test turns it off afterwards to
            // check that the engine turns it back on.
            engine.Audio_RecordAudio = true;
            return engine;
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick a free loopback port, and the listener is
            // stopped at once so that the engine can bind the same number.
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// -1 marks a file that was never created, which the tests tell apart from an empty file;
        /// the separate capture test asserts exactly -1 before SeparateCapture_Start.
        /// </summary>
        private static long Size(string file) => File.Exists(file) ? new FileInfo(file).Length : -1;

        /// <summary>Sets the encoder options a caller sets for the variant of the format.</summary>
        private static void Configure(VideoCaptureSlave engine, string variant)
        {
            // An empty or unknown variant matches no case and leaves the engine's defaults, which
            // is how the plain rows of the theories run.
            switch (variant)
            {
                case "codec":
                    engine.Video_Use_Compression = true;
                    engine.Video_Codec = "MJPEG Compressor";
                    engine.Audio_Use_Compression = true;
                    engine.Audio_Codec_Name = "MPEG Layer-3";
                    break;
                case "lame":
                    engine.Audio_LAME_UseInAVI = true;
                    break;
                case "pcm":
                    engine.Audio_Codec_Name = "PCM";
                    break;
                case "internal":
                    engine.WMV_Mode = VFWMVMode.VFWMV_INTERNAL_PROFILE;
                    engine.WMV_Internal_Profile_Name = "Video 256 Kbps";
                    break;
                case "system":
                    engine.WMV_Mode = VFWMVMode.VFWMV_V8_PROFILE;
                    engine.WMV_V8_Profile_Name = "Windows Media Video 8 for Local Area Network (384 Kbps)";
                    break;
                case "custom":
                    engine.WMV_Mode = VFWMVMode.VFWMV_CUSTOM_PROFILE;
                    engine.WMV_Custom_Video_StreamPresent = engine.WMV_Custom_Audio_StreamPresent = true;
                    break;
            }
        }

        /// <summary>
        /// Each row gives one substring for the encoder side of the graph text and one for the
        /// writer side. For example, the plain AVI row needs only an AVI Mux to appear and some pin
        /// connected to the File writer's "in" pin, while the WMV rows need both streams wired into
        /// the encoder's numbered inputs.
        /// </summary>
        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.AVI, "", "[AVI Mux]", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.AVI, "codec", "-> [MJPEG Compressor] Input", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.AVI, "lame", "-> [LAME Audio Encoder] Input", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.WMV, "internal", "-> [WMVEncoder] Audio Input 01", "-> [WMVEncoder] Video Input 01")]
        [InlineData(VFVideoCaptureOutputFormat.WMV, "system", "-> [WMVEncoder] Audio Input 01", "-> [WMVEncoder] Video Input 01")]
        [InlineData(VFVideoCaptureOutputFormat.WMV, "custom", "-> [WMVEncoder] Audio Input 01", "-> [WMVEncoder] Video Input 01")]
        [InlineData(VFVideoCaptureOutputFormat.DV, "", "-> [DV Video Encoder] Input", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.MP3_MPEG3, "", "-> [LAME Audio Encoder] Input", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.WAV_PCM, "pcm", "-> [WAV Dest] Input 01", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.WebM, "", "-> [VP8 Encoder] Input", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.FFMPEG, "", "-> [FFMPEG Encoder] Audio", "-> [FFMPEG Encoder] Video")]
        [InlineData(VFVideoCaptureOutputFormat.MPEG1, "", "-> [MPEG Video Encoder] Input", "-> [File writer] in")]
        [InlineData(VFVideoCaptureOutputFormat.Sony_SE_Encoder, "", "-> [Stream Buffer Sink] Input 2", "-> [Stream Buffer Sink] Input 1")]
        public void CaptureWritesTheFileInEachFormat(VFVideoCaptureOutputFormat format, string variant, string encoder, string writer)
        {
            string file = Temp(".out");
            VideoCaptureSlave engine = Capture(format, file);
            Configure(engine, variant);
            engine.Start();
            // The pause lets samples reach the writer before the graph is read and the file is
            // checked.
            Thread.Sleep(600);
            string graph = Engine.Graph(engine);
            // Existence is checked before Stop, so the file has to be created during capture and
            // not only when the graph stops.
            bool open = File.Exists(file);
            engine.Stop();

            Assert.Contains(encoder, graph);
            Assert.Contains(writer, graph);
            Assert.True(open, graph);
            Assert.True(Size(file) > 0, graph);
        }

        [Fact]
        public void TheFileGrowsWithCaptureTime()
        {
            long[] sizes = new long[2];
            for (int i = 0; i < 2; i++)
            {
                string file = Temp(".avi");
                VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, file);
                engine.Start();
                // The first run lasts 300 ms and the second 1200 ms, so the longer capture must
                // leave the larger file.
                Thread.Sleep(300 + 900 * i);
                engine.Stop();
                sizes[i] = Size(file);
            }

            Assert.True(sizes[0] > 0 && sizes[1] > sizes[0], sizes[0] + " " + sizes[1]);
        }

        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.MP3_MPEG3, "", "[LAME Audio Encoder]")]
        [InlineData(VFVideoCaptureOutputFormat.WAV_PCM, "pcm", "[WAV Dest]")]
        [InlineData(VFVideoCaptureOutputFormat.WMA, "custom", "[WM ASF Writer]")]
        public void AudioCaptureWritesAnAudioFile(VFVideoCaptureOutputFormat format, string variant, string writer)
        {
            string file = Temp(".out");
            VideoCaptureSlave engine = Capture(format, file, VFVideoCaptureMode.AudioCapture);
            // The assertion after Stop expects the engine itself to turn audio recording back on
            // in audio capture mode.
            engine.Audio_RecordAudio = false;
            Configure(engine, variant);
            engine.Start();
            Thread.Sleep(600);
            string graph = Engine.Graph(engine);
            engine.Stop();

            Assert.True(engine.Audio_RecordAudio);
            Assert.Contains(writer, graph);
            // The graph of an audio-only capture may contain no video capture filter.
            Assert.DoesNotContain("Video Capture", graph);
            Assert.True(Size(file) > 0, graph);
        }

        [Fact]
        public void SeparateCaptureWritesBothFiles()
        {
            string first = Temp(".avi"), second = Temp(".avi");
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, first);
            engine.SeparateCapture_Enabled = true;
            engine.Start();
            Thread.Sleep(200);
            // With separate capture enabled, Start alone writes nothing, so the first file must
            // not exist yet.
            Assert.Equal(-1, Size(first));

            // From here on data goes to the first file, across a pause and resume, until the name
            // change sends the rest to the second file; each call must report success.
            Assert.True(engine.SeparateCapture_Start());
            Thread.Sleep(400);
            Assert.True(engine.SeparateCapture_Pause());
            Assert.True(engine.SeparateCapture_Resume());
            Thread.Sleep(300);
            Assert.True(engine.SeparateCapture_ChangeFilenameOnTheFly(second));
            Thread.Sleep(500);
            Assert.True(engine.SeparateCapture_Stop());
            engine.Stop();

            Assert.True(Size(first) > 0 && Size(second) > 0, Size(first) + " " + Size(second));
        }

        [Fact]
        public void WmvNetworkStreamingServesClientsAndTurnsAwayDeniedAddresses()
        {
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, Temp(".avi"));
            engine.Network_Streaming_Enabled = true;
            engine.Network_Streaming_Format = VFNetworkStreamingFormat.WMV;
            int port = engine.Network_Streaming_Network_Port = FreePort();
            engine.Network_Streaming_WMV_Maximum_Clients = 3;
            engine.Network_Streaming_WMV_UseMain_WMV_Settings = true;
            engine.Start();
            Thread.Sleep(300);
            string graph = Engine.Graph(engine);
            int read, refused, clients, clientsAfterDenied;
            using (var client = new TcpClient("127.0.0.1", port))
            {
                client.ReceiveTimeout = 3000;
                // The first client must receive bytes; Read throws if nothing arrives within the
                // 3000 ms receive timeout.
                read = client.GetStream().Read(new byte[4096], 0, 4096);
                clients = engine.Network_Streaming_WMV_Clients_GetCount();
                // Adding the loopback address with the true flag puts it in the list whose entries
                // the next connection shows to be turned away.
                Assert.True(engine.Network_Streaming_WMV_Access_AddItem("127.0.0.1", "255.255.255.255", true));
                using (var denied = new TcpClient("127.0.0.1", port))
                {
                    denied.ReceiveTimeout = 3000;
                    // Read returns 0 only when the server closes the connection, so 0 here means
                    // that the denied client was dropped and not served.
                    refused = denied.GetStream().Read(new byte[4096], 0, 4096);
                }
                clientsAfterDenied = engine.Network_Streaming_WMV_Clients_GetCount();
            }

            Assert.Contains("-> [NetWMVEnc] Video Input 01", graph);
            Assert.Equal("http://127.0.0.1:" + port, engine.Network_Streaming_URL);
            // The list calls run while the engine is still running, because the on-the-fly test
            // shows the same calls failing on a stopped engine.
            Assert.True(engine.Network_Streaming_WMV_Access_AddItem("127.0.0.2", "255.255.255.255", false));
            Assert.Equal(1, engine.Network_Streaming_WMV_Access_GetCount(true));
            Assert.True(engine.Network_Streaming_WMV_Access_DeleteItem(0, true));
            Assert.Equal(0, engine.Network_Streaming_WMV_Access_GetCount(true));
            Assert.Equal(1, engine.Network_Streaming_WMV_Access_GetCount(false));
            engine.Stop();
            // Expected: one client while the first was connected, zero bytes for the denied one,
            // and still one client afterwards.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { clients, refused, clientsAfterDenied });
            Assert.True(read > 0 && Size(engine.Output_Filename) > 0, graph);
        }

        [Fact]
        public void RtspStreamingServesTheStreamOnLoopback()
        {
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, Temp(".avi"));
            engine.Network_Streaming_Enabled = true;
            engine.Network_Streaming_Format = VFNetworkStreamingFormat.RTSPStreaming;
            int port = engine.Network_Streaming_Network_Port = FreePort();
            engine.Network_Streaming_RTSP_Video_Codec = "MJPEG Compressor";
            engine.Start();
            string graph = Engine.Graph(engine);
            int read;
            using (var client = new TcpClient("127.0.0.1", port))
            {
                client.ReceiveTimeout = 3000;
                // Nothing sleeps before this read; it waits for the first bytes of the stream for
                // up to 3000 ms.
                read = client.GetStream().Read(new byte[4096], 0, 4096);
            }
            engine.Stop();

            // The URL is built from the loopback address, the chosen port and the fixed /stream
            // path.
            Assert.Equal("rtsp://127.0.0.1:" + port + "/stream", engine.Network_Streaming_URL);
            Assert.Contains("-> [RTSPStream] Input 1", graph);
            Assert.True(read > 0, graph);
        }

        [Fact]
        public void MultiScreenPauseResumeAndNewFileOnTheFly()
        {
            string first = Temp(".avi"), second = Temp(".avi");
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, first);
            engine.MultiScreen_Enabled = true;
            // Two extra screens with no window handle; the graph must then hold three connections
            // into Video Mixing Renderer 9 filters.
            engine.MultiScreen_AddScreen(IntPtr.Zero, 320, 240);
            engine.MultiScreen_AddScreen(IntPtr.Zero, 320, 240);
            engine.Start();
            Thread.Sleep(300);
            string graph = Engine.Graph(engine);

            engine.Pause();
            Thread.Sleep(300);
            // While the capture is paused, the file size must not change over a further 300 ms.
            long paused = Size(first);
            Thread.Sleep(300);
            Assert.Equal(paused, Size(first));
            engine.Resume();
            Thread.Sleep(300);
            Assert.True(engine.OutputFilename_ChangeOnTheFly(second));
            Thread.Sleep(300);
            // An empty file name must be rejected.
            Assert.False(engine.OutputFilename_ChangeOnTheFly(""));
            engine.Stop();

            Assert.Contains("[Video screen Inf Tee]", graph);
            // Splitting on the connection text gives one piece more than the number of times it
            // occurs, hence the -1: three occurrences give four pieces.
            Assert.Equal(3, graph.Split(new[] { "-> [Video Mixing Renderer 9" }, StringSplitOptions.None).Length - 1);
            // The first file must have grown after the pause, between Resume and the name change,
            // and the second file must hold data.
            Assert.True(Size(first) > paused && Size(second) > 0, paused + " " + Size(first) + " " + Size(second));
        }

        [Fact]
        public void OnTheFlyAndStreamingCallsNeedARunningCapture()
        {
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, Temp(".avi"));
            // Before Start, every on-the-fly and access list call fails and the access list stays
            // empty.
            Assert.False(engine.OutputFilename_ChangeOnTheFly(Temp(".avi")));
            Assert.False(engine.SeparateCapture_Start());
            Assert.False(engine.SeparateCapture_ChangeFilenameOnTheFly(Temp(".avi")));
            Assert.False(engine.Network_Streaming_WMV_Access_AddItem("127.0.0.1", "255.255.255.255", true));
            Assert.Equal(0, engine.Network_Streaming_WMV_Access_GetCount(true));

            engine.Start();
            // A running capture that enabled neither separate capture nor network streaming must
            // refuse these calls as well.
            bool separate = engine.SeparateCapture_Start(), streaming = engine.Network_Streaming_WMV_Access_AddItem("127.0.0.1", "255.255.255.255", true);
            engine.Stop();
            Assert.False(separate || streaming);
        }

        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.AVI, VFVideoCaptureMode.VideoCapture, ".avi")]
        [InlineData(VFVideoCaptureOutputFormat.WAV_PCM, VFVideoCaptureMode.AudioCapture, ".wav")]
        public void CapturedFileReadsBackWithTheCapturedStreams(VFVideoCaptureOutputFormat format, VFVideoCaptureMode mode, string extension)
        {
            string file = Temp(extension);
            VideoCaptureSlave engine = Capture(format, file, mode);
            // The fixed format and frame rate set here are the values the read-back must find.
            engine.Audio_Codec_Name = "PCM";
            engine.Video_CaptureFormat = "320x240 RGB24";
            engine.Video_CaptureFormat_UseBest = false;
            engine.Video_FrameRate = 15;
            engine.Start();
            Thread.Sleep(1000);
            engine.Stop();

            // MediaInfoNV reads the written file back. The values are compared as one array so
            // that a failure shows all of them, and the frame rate is rounded to three decimals,
            // so 14.9999 becomes 15.0.
            var info = new MediaInfoNV { Filename = file };
            info.ReadFileInfo();
            if (mode == VFVideoCaptureMode.VideoCapture)
                Assert.Equal(new object[] { 1, 320, 240, 15.0, true }, new object[] { info.Video_Streams_Count(), info.Video_Width(0), info.Video_Height(0), System.Math.Round(info.Video_FrameRate(0), 3), info.Video_DurationMSec(0) > 300 });
            else
                Assert.Equal(0, info.Video_Streams_Count());
            // Both modes expect a single 44100 Hz stereo audio stream lasting more than 300 ms of
            // the capture of about one second.
            Assert.Equal(new object[] { 1, 44100, 2, true }, new object[] { info.Audio_Streams_Count(), info.Audio_SampleRate(0), info.Audio_Channels(0), info.Audio_DurationMSec(0) > 300 });
        }

        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.DVAVI, "Stand-in DV Camcorder", VFVideoCaptureMode.VideoCapture)]
        [InlineData(VFVideoCaptureOutputFormat.DirectStream_MPEG, "Stand-in Video Capture", VFVideoCaptureMode.VideoCapture)]
        [InlineData(VFVideoCaptureOutputFormat.DIRECT_SHOW_TS_MPEG, "", VFVideoCaptureMode.BDACapture)]
        public void DirectStreamCaptureWritesTheSourceStream_GrowingWithTime(VFVideoCaptureOutputFormat format, string device, VFVideoCaptureMode mode)
        {
            string file = Temp(".out");
            VideoCaptureSlave engine = Capture(format, file, mode);
            engine.Video_CaptureDevice = device;
            // Every row names the first registered BDA source; indexing with [0] throws if that
            // category lists none.
            engine.BDA_Source_Name = DirectShowLib.DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.BDASourceFiltersCategory)[0].Name;
            engine.Start();
            Thread.Sleep(400);
            // Two sizes taken 400 ms apart must be positive and growing, so the direct stream
            // writer has to write during capture and not only at Stop.
            long first = Size(file);
            Thread.Sleep(400);
            long second = Size(file);
            string graph = Engine.Graph(engine);
            engine.Stop();

            Assert.Contains("-> [Direct stream writer] in", graph);
            Assert.True(first > 0 && second > first, first + " " + second + "\n" + graph);
        }

        [Fact]
        public void DvType1_VideoTakesTheDvMuxFirstInput()
        {
            string file = Temp(".avi");
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.DV, file);
            engine.Start();
            Thread.Sleep(300);
            string graph = Engine.Graph(engine);
            engine.Stop();

            // Removing carriage returns lets this multi-line match work whatever line endings
            // Engine.Graph uses. The text shows a filter line with its CLSID followed by indented
            // in and out pin lines, and the DV encoder's output must feed DV Mux Input 01.
            Assert.Contains("[DV Video Encoder] {13aa3650-bb6f-11d0-afb9-00aa00b67a42}\n    in  Input\n    out Output -> [DV Mux] Input 01", graph.Replace("\r", ""));
            // The capture pin must go to the second DV Mux input.
            Assert.Contains("out Capture -> [DV Mux] Input 02", graph);
            Assert.True(Size(file) > 0, graph);
        }

        [Theory]
        [InlineData("No such camera", null, "Unknown input media format!")]
        [InlineData(null, "missing-folder/out.avi", "Unable to create output file")]
        public void OnError_ReceivesTheErrorsTheEngineLogs(string device, string file, string error)
        {
            // The second row puts the output inside a folder named after a fresh temporary path
            // that was never created, so the output file cannot be created; a null device keeps
            // the engine's default.
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, file == null ? Temp(".avi") : System.IO.Path.Combine(Temp(""), file));
            engine.Video_CaptureDevice = device ?? engine.Video_CaptureDevice;
            var errors = new List<string>();
            engine.OnError += (sender, e) => errors.Add(e.Message);
            engine.Start();
            Thread.Sleep(300);
            engine.Stop();
            // The expected text must equal one whole logged message, not only part of one.
            Assert.Contains(error, errors);
        }

        [Fact]
        public void WmvCaptureWithAnExternalProfileFile_UsesThatProfile()
        {
            string profile = Temp(".prx");
            // A minimal one-stream profile, written as text so that the exact file content can be
            // compared later.
            File.WriteAllText(profile, "<profile version=\"589824\" storageformat=\"1\" name=\"From file\" description=\"\"><streamconfig majortype=\"{73647561-0000-0010-8000-00AA00389B71}\" streamnumber=\"1\" /></profile>");
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.WMV, Temp(".wmv"));
            engine.WMV_Mode = VFWMVMode.VFWMV_EXTERNAL_PROFILE;
            engine.WMV_External_Profile_File_Name = profile;
            engine.Start();
            Thread.Sleep(300);
            // The graph is reached through the private dsFilterGraph field, so renaming that field
            // breaks this test; the first ASF writer in it is read before Stop.
            var graph = (FilterGraph)typeof(VideoCaptureSlave).GetField("dsFilterGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            object used = ((AsfWriterFilter)graph.Filters.Find(f => f is AsfWriterFilter)).Profile;
            engine.Stop();

            // The writer's profile must carry the file text unchanged; a profile of another type
            // gives null and fails the comparison instead of throwing.
            Assert.Equal(File.ReadAllText(profile), (used as WMProfile)?.Data);
        }
    }
}
