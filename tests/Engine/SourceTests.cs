/*
 * Starts the capture engine with each kind of source and checks what it builds: the graph text
 * from Engine.Graph, the samples its video renderer receives, the output file and private fields
 * reached by reflection. Start fills shared defaults, lets each test override them, starts the
 * engine and sleeps so the graph is running before anything is measured. The IP camera cases get
 * frames from a local HTTP listener. The time-shift cases record once under a .grf name so that
 * the player built in a second run has a recording to play.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DirectShowLib;
using DirectShowLib.BDA;
using StandIns;
using VisioForge.MediaInfo;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    /// <summary>The screen, IP camera and BDA sources, PIP, resize, third-party filters, extra audio devices, VU meter and time-shift player.</summary>
    [Collection("Engine")]
    public class SourceTests
    {
        /// <summary>
        /// setup runs after the defaults, so a test can override any of them. The 320x240 screen
        /// region and the BDA source name are set in every mode, and taking the first BDA source
        /// device requires at least one to be registered. The sleep of ms lets the graph run before
        /// the caller reads it.
        /// </summary>
        private static VideoCaptureSlave Start(VFVideoCaptureMode mode, Action<VideoCaptureSlave> setup = null, int ms = 600)
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.Mode = mode;
            engine.Output_Format = VFVideoCaptureOutputFormat.AVI;
            engine.Output_Filename = MediaFiles.TempPath(".avi");
            engine.Screen_Capture_Right = 320;
            engine.Screen_Capture_Bottom = 240;
            engine.BDA_Source_Name = DsDevice.GetDevicesOfCat(FilterCategory.BDASourceFiltersCategory)[0].Name;
            setup?.Invoke(engine);
            engine.Start();
            Thread.Sleep(ms);
            return engine;
        }

        /// <summary>
        /// Returns how many bytes the output file gained in 400 ms; a result above zero shows the
        /// writer was still receiving data after Start, not only that a header was written.
        /// </summary>
        private static long Grows(VideoCaptureSlave engine)
        {
            long first = new FileInfo(engine.Output_Filename).Length;
            Thread.Sleep(400);
            return new FileInfo(engine.Output_Filename).Length - first;
        }

        /// <summary>The samples the main renderer has received.</summary>
        private static long Rendered(VideoCaptureSlave engine)
        {
            // The graph sits in a private engine field, so reflection reads it; the running graph
            // must hold a filter named Video Mixing Renderer 9, otherwise Find returns null and
            // reading its count throws.
            var graph = (FilterGraph)typeof(VideoCaptureSlave).GetField("dsFilterGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            return graph.Filters.Find(f => f.Name == "Video Mixing Renderer 9").SamplesReceived;
        }

        /// <summary>An IP camera on 127.0.0.1 that answers each request with a generated 96x64 JPEG picture.</summary>
        private static HttpListener Camera(out string url)
        {
            // Binding port 0 lets the system pick a free port; stopping the probe releases it so
            // the listener can take the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/image.jpg";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // One request per pass: GetContext blocks until a request arrives, and once
                    // the test disposes the listener it throws, the empty catch absorbs it and
                    // this background thread ends.
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        using (var picture = new Bitmap(96, 64))
                        using (var jpeg = new MemoryStream())
                        {
                            Graphics.FromImage(picture).Clear(Color.Red);
                            picture.Save(jpeg, ImageFormat.Jpeg);
                            context.Response.ContentType = "image/jpeg";
                            context.Response.OutputStream.Write(jpeg.ToArray(), 0, (int)jpeg.Length);
                            context.Response.Close();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void ScreenPreview_SourceFeedsTheRenderer_AndUpdateMovesTheRegion()
        {
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.ScreenPreview, e => { e.Screen_Capture_Left = 10; e.Screen_Capture_Right = 330; });
            string graph = Engine.Graph(engine);
            long rendered = Rendered(engine);
            // Left 10 to Right 330 and Top 0 to Bottom 240 give a 320x240 region; moving it to
            // 100, 50 keeps that size, so the expected region is 100, 50, 420 (100+320), 290
            // (50+240).
            engine.Screen_Capture_UpdateParameters(100, 50, true);
            engine.Stop();
            Assert.Contains("[Screen Capture]", graph);
            Assert.True(rendered > 3, graph);
            Assert.Equal(new[] { 100, 50, 420, 290 }, new[] { engine.Screen_Capture_Left, engine.Screen_Capture_Top, engine.Screen_Capture_Right, engine.Screen_Capture_Bottom });
        }

        [Fact]
        public void ScreenCapture_WritesTheFile()
        {
            // The region 20..220 by 30..180 is 200 by 150, which must be the video size read back
            // from the finished file.
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.ScreenCapture, e =>
            {
                e.Screen_Capture_Left = 20;
                e.Screen_Capture_Top = 30;
                e.Screen_Capture_Right = 220;
                e.Screen_Capture_Bottom = 180;
            });
            string graph = Engine.Graph(engine);
            long growth = Grows(engine);
            engine.Stop();
            var info = new MediaInfoNV { Filename = engine.Output_Filename };
            info.ReadFileInfo();
            byte[] avi = File.ReadAllBytes(engine.Output_Filename);
            Assert.Contains("[Screen Capture]", graph);
            Assert.Contains("[File writer]", graph);
            Assert.True(growth > 0, graph);
            Assert.Equal(new[] { 1, 200, 150, 1 }, new[] { info.Video_Streams_Count(), info.Video_Width(0), info.Video_Height(0), info.Audio_Streams_Count() });
            // The size field at byte 4 counts everything after the id and itself, hence the + 8;
            // it matches only once the final size has been written into the header.
            Assert.Equal(avi.Length, BitConverter.ToInt32(avi, 4) + 8); // the RIFF chunk holds the whole file
        }

        [Theory]
        [InlineData(VFVideoCaptureMode.IPPreview)]
        [InlineData(VFVideoCaptureMode.IPCapture)]
        public void IPCamera_FramesFromTheUrlReachRendererAndFile(VFVideoCaptureMode mode)
        {
            using (HttpListener camera = Camera(out string url))
            {
                // The 1000 ms wait gives the network source time to fetch frames from the
                // listener.
                VideoCaptureSlave engine = Start(mode, e => { e.IP_Camera_URL = url; e.IP_Camera_Type = VFIPSource.HTTP; e.Audio_RecordAudio = false; }, 1000);
                string graph = Engine.Graph(engine);
                // Preview writes no file, so growth is fixed at 1 and the shared growth > 0 check
                // passes for both rows.
                long growth = mode == VFVideoCaptureMode.IPCapture ? Grows(engine) : 1, rendered = Rendered(engine);
                // A null frame leaves frame null, so the size check below fails instead of this
                // line throwing.
                Size? frame = engine.Frame_GetCurrent()?.Size;
                engine.Stop();
                Assert.Equal(new Size(96, 64), frame);
                Assert.Contains("[Network Source]", graph);
                Assert.Contains("-> [Video Mixing Renderer 9]", graph);
                Assert.True(growth > 0 && rendered > 3, graph);
                Assert.Contains("out Video -> [1643e180-90f5-11ce-97d5-00aa0055595a]", graph); // the colour converter, named by its CLSID
            }
        }

        [Fact]
        public void IPCapture_WithStreamingAndNoCameraVideo_StillStarts()
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.Mode = VFVideoCaptureMode.IPCapture;
            engine.Output_Filename = MediaFiles.TempPath(".avi");
            engine.IP_Camera_URL = ""; // the camera gives no video output
            engine.Network_Streaming_Enabled = true;
            // A start that fails waits in the engine's message box, which nobody closes here.
            var start = new Thread(engine.Start) { IsBackground = true };
            start.Start();
            // The ten-second limit turns a start that never returns into a failed assertion
            // instead of a run that hangs.
            bool returned = start.Join(10000);
            VFVideoCaptureStatus status = engine.Status;
            engine.Stop();
            Assert.True(returned);
            Assert.Equal(VFVideoCaptureStatus.Started, status);
        }

        [Theory]
        [InlineData(VFVideoCaptureMode.BDAPreview)]
        [InlineData(VFVideoCaptureMode.BDACapture)]
        public void BDA_ChainReachesRendererAndFile_AndParametersReadTheTuner(VFVideoCaptureMode mode)
        {
            VideoCaptureSlave engine = Start(mode, e => { e.BDA_TuningParameters = new VFBDATuningParameters { Frequency = 586000 }; e.Audio_RecordAudio = false; });
            string graph = Engine.Graph(engine);
            long growth = mode == VFVideoCaptureMode.BDACapture ? Grows(engine) : 1, rendered = Rendered(engine);
            // The tuner was tuned to 586000 at start; the set call below returns before tuning, so
            // BDA_GetParameters reads 586000 back over the 650000 assigned here, which the final
            // frequency check expects.
            engine.BDA_TuningParameters = new VFBDATuningParameters { Frequency = 650000 };
            engine.BDA_SetParameters(); // returns at once under Mono (Helper.IsMono)
            engine.BDA_GetParameters();
            engine.Stop();
            // Dropping carriage returns lets the two-line expected text match whatever line ending
            // Engine.Graph puts between a filter and its pins.
            Assert.Contains("[Network Provider] {216c62df-6d7f-4e9a-8571-05f14edb766a}\n    out Antenna Out -> [Stand-in BDA DVB-T Tuner]", graph.Replace("\r", ""));
            Assert.Contains("out MPEG2 Transport -> [MPEG-2 Demultiplexer]", graph);
            Assert.Contains("-> [Video Mixing Renderer 9]", graph);
            Assert.True(growth > 0 && rendered > 3, graph);
            Assert.Equal(586000, engine.BDA_TuningParameters.Frequency);
        }

        [Fact]
        public void PIP_SourcesAdded_StopAtTheHiddenFeatureFlag()
        {
            // The capture device is added again as a picture-in-picture source; the graph must
            // still reach the renderer even though no PIP filter is built.
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoPreview, e => e.PIP_Sources_Add_VideoCaptureDevice(e.Video_CaptureDevice, string.Empty, true, 25, 10, 10, 80, 60));
            string graph = Engine.Graph(engine);
            engine.Stop();
            Assert.DoesNotContain("[PIP]", graph); // AddPIPDevices returns when FeatureFlags.eWgirByVv(24) is false
            Assert.Contains("-> [Video Mixing Renderer 9]", graph);
        }

        [Fact]
        public void VideoFilters_AddedAndDeleted_AreChainedOnTheVideo()
        {
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoPreview, e =>
            {
                // These calls run in setup, before Start: deleting a listed filter returns true
                // and deleting it again returns false, so only Color Space Converter is built, by
                // moniker, in front of the renderer.
                e.Video_Filters_Add("AVI Decompressor");
                e.Video_Filters_Add("Color Space Converter");
                Assert.True(e.Video_Filters_Delete("AVI Decompressor"));
                Assert.False(e.Video_Filters_Delete("AVI Decompressor"));
            });
            string graph = Engine.Graph(engine);
            engine.Stop();
            Assert.Contains("-> [Moniker: Color Space Converter] Input", graph);
            Assert.Contains("out Output -> [Video Mixing Renderer 9]", graph);
            Assert.DoesNotContain("AVI Decompressor", graph);
        }

        [Fact]
        public void FilterMerit_DecidesTheProblemFiltersList()
        {
            var engine = new VideoCaptureSlave();
            uint merit = engine.DirectShow_Filter_Merit_Get("Resize");
            // The list is refilled after each merit change; Resize is expected in it at its
            // registered merit 0x600000 and absent from it at 0x200000.
            engine.DirectShow_Filters_ProblemFilters_Fill();
            bool listed = engine.DirectShow_Filters_ProblemFilters().Contains("Resize");
            Assert.True(engine.DirectShow_Filter_Merit_Set("Resize", 0x200000));
            uint lowered = engine.DirectShow_Filter_Merit_Get("Resize");
            engine.DirectShow_Filters_ProblemFilters_Fill();
            bool listedLow = engine.DirectShow_Filters_ProblemFilters().Contains("Resize");
            // The original merit is restored before any assertion, so a failure cannot leave
            // Resize lowered for other tests.
            engine.DirectShow_Filter_Merit_Set("Resize", merit);
            Assert.Equal(new object[] { 0x600000u, true, 0x200000u, false }, new object[] { merit, listed, lowered, listedLow });
            Assert.False(engine.DirectShow_Filter_Merit_Set("No such filter", 0));
        }

        /// <summary>The renderer of the time-shift player's first output (the video); null when its source loaded nothing.</summary>
        private static StandInFilter PlayerRenderer(VideoCaptureSlave engine)
        {
            // Two private fields lead to the time-shift player's own graph. The first
            // StreamBufferSource pin with a peer is taken and the filter owning that peer is
            // returned, or null when no pin is connected; a graph without a StreamBufferSource
            // makes this throw.
            object player = typeof(VideoCaptureSlave).GetField("dsSBESource", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            var graph = (FilterGraph)player.GetType().GetField("graph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
            return graph.Filters.Find(f => f.Name == "StreamBufferSource").Pins.Find(p => p.Peer != null)?.Peer.Owner;
        }

        /// <summary>Keeps the times of the samples that reach it.</summary>
        private class Probe : StandInFilter
        {
            /// <summary>
            /// Filled on the thread that delivers samples and read by the test, so both sides lock
            /// the list.
            /// </summary>
            public readonly List<long> Starts = new List<long>();

            public Probe() : base("Probe", Guid.Empty)
            {
                AddPin("In", PinDirection.Input);
            }

            protected override void Receive(StandInPin input, Sample sample)
            {
                lock (Starts)
                    Starts.Add(sample.Start);
            }
        }

        [Fact]
        public void AdditionalAudioDevice_VUMeter_AndTimeShiftPlayerPlaysTheRecording()
        {
            var levels = new List<int>();
            string recording = MediaFiles.TempPath(".grf"); // the player loads the output's name with the extension .grf
            Action<VideoCaptureSlave> setup = e =>
            {
                // A fixed 320x240 RGB32 capture format, with UseBest off so the named format is
                // kept. Audio is recorded, played and metered, and the same audio device is added
                // again, which the graph must show as a numbered second audio capture filter.
                e.Output_Format = VFVideoCaptureOutputFormat.Sony_SE_Encoder;
                e.Output_Filename = recording;
                e.Video_CaptureFormat = "320x240 RGB32";
                e.Video_CaptureFormat_UseBest = false;
                e.Audio_RecordAudio = e.Audio_PlayAudio = e.Audio_VUMeter_Enabled = true;
                e.Additional_Audio_CaptureDevice_Add(e.Audio_CaptureDevice);
                e.OnAudioVUMeter += (s, a) => { lock (levels) levels.AddRange(a.Levels); };
            };
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoCapture, setup, 1600);
            bool playedNothing = PlayerRenderer(engine) == null; // no recording under the name yet
            engine.Stop();

            // The next capture goes to another file of the folder, while the player plays the first one.
            engine = Start(VFVideoCaptureMode.VideoCapture, e => { setup(e); e.Output_Filename = Path.ChangeExtension(recording, ".sbe"); });
            string graph = Engine.Graph(engine);
            StandInFilter renderer = PlayerRenderer(engine);
            BitmapInfoHeader played = TestPattern.Header(renderer.Pins[0].ConnectedType);
            bool paused = engine.SBE_Player_Pause(), resumed = engine.SBE_Player_Resume();
            int duration = engine.SBE_Player_GetDuration();

            // Seek to the second second, then take the video the player plays from there.
            var probe = new Probe();
            probe.Run(0);
            bool seeked = engine.SBE_Player_SetPosition(1);
            // The pin feeding the player's video renderer is moved to the probe and connected with
            // no media type given, so the probe collects what the player sends after the seek.
            StandInPin video = renderer.Pins[0].Peer;
            video.Disconnect();
            video.Connect(probe.Pins[0], null);
            Thread.Sleep(300);
            engine.Stop();
            var recorded = new List<KeyValuePair<int, Sample>>();
            // The first recording's samples are read into recorded; the start of the first one is
            // the base for the seek check.
            StreamBufferWriter.Read(recording, new List<AMMediaType>(), recorded);
            File.Delete(recording);
            File.Delete(Path.ChangeExtension(recording, ".sbe"));
            Assert.Contains("[Stand-in Audio Capture 0001]", graph);
            Assert.Contains(levels, l => l > 0);
            Assert.True(paused && resumed && playedNothing && seeked && duration >= 1, "duration " + duration);
            lock (probe.Starts)
                Assert.InRange(probe.Starts[0] - recorded[0].Value.Start, 10000000, 19999999);
            Assert.Equal(new[] { 320, 240, 32 }, new[] { played.Width, played.Height, (int)played.BitCount });
            Assert.True(renderer.SamplesReceived > 3, graph);
        }

        [Theory]
        [InlineData(VFResizeMode.Bilinear, 200, 100)]
        [InlineData(VFResizeMode.NearestNeighbor, 620, 440)]
        public void Resize_CropThenScale(VFResizeMode resizeMode, int width, int height)
        {
            // Both rows crop 10 columns on each side and 40 rows off the top, and ask for 200x100.
            // Bilinear is expected to give 200x100; NearestNeighbor is expected to give only the
            // crop, 620x440, that is 640-20 by 480-40.
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoPreview, e =>
            {
                e.Video_ResizeOrCrop_Enabled = true;
                e.Video_Resize_Mode = resizeMode;
                e.Video_Resize_NewWidth = 200;
                e.Video_Resize_NewHeight = 100;
                e.Video_Crop_Left = e.Video_Crop_Right = 10;
                e.Video_Crop_Top = 40;
            });
            string graph = Engine.Graph(engine);
            engine.Stop();
            Assert.Contains("-> [Resize]", graph);
            Assert.Equal(new Size(width, height), new Size(engine.VideoInWidth, engine.VideoInHeight));
        }

        [Theory]
        [InlineData(VFVideoCaptureMode.VideoPreview, "[Stand-in Video Capture]")]
        [InlineData(VFVideoCaptureMode.ScreenPreview, "[Screen Capture]")]
        [InlineData(VFVideoCaptureMode.IPPreview, "[Network Source]")]
        [InlineData(VFVideoCaptureMode.BDAPreview, "[Network Provider]")]
        public void Mode_ChoosesTheSource(VFVideoCaptureMode mode, string source)
        {
            // Port 9 on loopback gives the IP source a URL with no camera behind it; only the
            // built graph is read.
            VideoCaptureSlave engine = Start(mode, e => e.IP_Camera_URL = "http://127.0.0.1:9/none.jpg", 100);
            string graph = Engine.Graph(engine);
            engine.Stop();
            Assert.Contains(source, graph);
            // Every other source name must be absent, so each mode builds exactly one source.
            foreach (string other in new[] { "[Stand-in Video Capture]", "[Screen Capture]", "[Network Source]", "[Network Provider]" })
                Assert.True(other == source || !graph.Contains(other), graph);
        }

        [Fact]
        public void BDA_TuneRequestHoldsTheDvbIds()
        {
            // The DVB IDs are set before Start and read back from the tune request the network
            // provider holds in the running graph.
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.BDAPreview, e => e.BDA_TuningParameters = new VFBDATuningParameters { Frequency = 586000, ONID = 8916, TSID = 4161, SID = 4228 }, 100);
            var graph = (FilterGraph)typeof(VideoCaptureSlave).GetField("dsFilterGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            ((ITuner)graph.Filters.Find(f => f is BdaNetworkProvider)).get_TuneRequest(out ITuneRequest tuned);
            engine.Stop();

            var request = (BdaTuneRequest)tuned;
            Assert.Equal(new[] { 8916, 4161, 4228 }, new[] { request.ONID, request.TSID, request.SID });
        }

        /// <summary>
        /// Reads a private instance field of the owner's runtime type by name; a wrong name makes
        /// GetField return null and the call throw.
        /// </summary>
        private static object Field(object owner, string name) => owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        [Fact]
        public void TimeShiftPlayer_RendersWithTheVideoRendererSet()
        {
            // The first run, stopped after Start's wait, leaves a recording under the .grf name;
            // the second run writes to .sbe, so its player has that recording to play.
            string recording = MediaFiles.TempPath(".grf"), next = Path.ChangeExtension(recording, ".sbe"); // the player loads the output's name with .grf
            Start(VFVideoCaptureMode.VideoCapture, e =>
            {
                e.Output_Format = VFVideoCaptureOutputFormat.Sony_SE_Encoder;
                e.Output_Filename = recording;
            }).Stop();
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoCapture, e =>
            {
                e.Output_Format = VFVideoCaptureOutputFormat.Sony_SE_Encoder;
                e.Output_Filename = next;
                e.Video_Renderer = VFVideoRenderer.EVR;
            });
            var player = (FilterGraph)Field(Field(engine, "dsSBESource"), "graph");
            StandInFilter renderer = player.Filters.Find(f => f.Name == "Enhanced Video Renderer");
            engine.Stop();
            File.Delete(recording);
            File.Delete(next);
            // With no EVR found, renderer?.SamplesReceived is null and the comparison is false, so
            // the message lists the names of the player graph's filters.
            Assert.True(renderer?.SamplesReceived > 0, string.Join(", ", player.Filters.ConvertAll(f => f.Name)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RendererDeinterlacing_IsTheModeNamed_UnlessTheDefaultIsUsed(bool useDefault)
        {
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoPreview, e =>
            {
                e.Video_Renderer = VFVideoRenderer.VMR9;
                e.Video_Renderer_Deinterlace_Mode = "BOB vertical stretch";
                e.Video_Renderer_Deinterlace_UseDefault = useDefault;
            }, 100);
            var vmr = (Vmr9Filter)((FilterGraph)Field(engine, "dsFilterGraph")).Filters.Find(f => f.Name == "Video Mixing Renderer 9");
            engine.Stop();
            // With the default flag set, the named mode is not applied and the renderer keeps
            // Guid.Empty; otherwise the name maps to BobDeinterlaceMode.
            Assert.Equal(useDefault ? Guid.Empty : Vmr9Filter.BobDeinterlaceMode, vmr.DeinterlaceMode);
        }
    }
}
