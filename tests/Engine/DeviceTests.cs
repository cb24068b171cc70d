/*
 * Drives VideoCaptureSlave as a caller would against the registered capture, tuner, crossbar and
 * DV devices, and checks what it lists, how it builds, runs and tears down preview graphs, and
 * what its tuning, routing and hardware-adjustment calls report. Each test makes its own engine
 * with Engine.Create. The two helpers are shared: Graph reads the engine's private filter graph so
 * a test can inspect filter state and sample counts, and Preview returns an engine already in
 * video preview. Several tests read their values while the graph runs, call Stop, and only then
 * assert, so a failing assertion never leaves a running graph behind. The xUnit collection keeps
 * these tests from running in parallel with other tests in the "Engine" collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DirectShowLib;
using StandIns;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    /// <summary>The capture devices as a caller finds, previews, tunes, routes and adjusts them.</summary>
    [Collection("Engine")]
    public class DeviceTests
    {
        private static FilterGraph Graph(VideoCaptureSlave engine) =>
            (FilterGraph)typeof(VideoCaptureSlave).GetField("dsFilterGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);

        /// <summary>
        /// The returned engine is already started in VideoPreview mode, and the caller must Stop
        /// it. Unlike EffectsTests.Preview, this helper does not wait for frames.
        /// </summary>
        private static VideoCaptureSlave Preview(string device = "Stand-in Video Capture")
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.Video_CaptureDevice = device;
            engine.Mode = VFVideoCaptureMode.VideoPreview;
            engine.Start();
            return engine;
        }

        [Fact]
        public void Discovery_ListsTheRegistryDevicesFormatsAndCodecs()
        {
            VideoCaptureSlave engine = Engine.Create();
            // The lists are refreshed before any of the getters below are read.
            engine.RefreshLists(true, true, true);
            // Assert.Equal checks order as well as content, so exactly these two video devices
            // must be listed, in registry order.
            Assert.Equal(new[] { "Stand-in Video Capture", "Stand-in DV Camcorder" }, engine.Video_CaptureDevices());
            Assert.Contains("Default DirectSound Device", engine.Audio_OutputDevices());
            Assert.Contains("Stand-in TV Tuner", engine.TVTuner_Devices());
            Assert.Contains("MPEG Layer-3", engine.Audio_Codecs());
            Assert.Contains("Smart Tee", engine.DirectShow_Filters());
            // The filter list is checked for entries that must be present and also for one that
            // must be left out.
            Assert.DoesNotContain("AVI Splitter", engine.DirectShow_Filters());

            engine.Video_CaptureDevice_Formats_Fill();
            // Formats are grouped by colour depth and then by size, in the device's order.
            Assert.Equal(new[] { "640x480 RGB24", "320x240 RGB24", "640x480 RGB32", "320x240 RGB32" }, engine.Video_CaptureDevice_Formats());
            // The frame rates keep the device's order rather than being sorted numerically.
            Assert.Equal(new[] { "30", "15", "25" }, engine.Video_CaptureDevice_FrameRates());

            engine.Audio_CaptureDevice_Lines_Fill();
            Assert.Equal(new[] { "Microphone", "Line In", "CD Audio" }, engine.Audio_CaptureDevice_Lines());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Preview_BuildsRunsAndTearsDown(bool audio)
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.Mode = VFVideoCaptureMode.VideoPreview;
            engine.Audio_PlayAudio = audio;
            engine.Audio_OutputDevice = "Default DirectSound Device";
            engine.Start();
            // Engine.Graph gives a text dump of the graph. It is taken right after Start, and the
            // FilterGraph reference is kept so its state can still be checked after Stop.
            string graph = Engine.Graph(engine);
            FilterGraph running = Graph(engine);
            // The pause lets samples reach the renderers, so SamplesReceived is above zero.
            Thread.Sleep(500);

            Assert.Equal(VFVideoCaptureStatus.Preview, engine.Status);
            Assert.Equal(FilterState.Running, running.State);
            // The dump writes each filter as "[name] {class id}", followed by its output pin and
            // "-> [next filter]". Only the prefix is matched because the filter between capture
            // and renderer is not fixed.
            Assert.Contains("[Stand-in Video Capture] {17cca71b-ecd7-11d0-b908-00a0c9223196}\n    out Capture -> [", graph);
            Assert.Contains("-> [Video Mixing Renderer 9] VMR Input0", graph);
            Assert.True(running.Filters.Find(f => f.Name == "Video Mixing Renderer 9").SamplesReceived > 0);
            if (audio)
            {
                Assert.Contains("[Stand-in Audio Capture] {e30629d2-27e5-11ce-875d-00608cb78066}\n    out Capture -> [", graph);
                Assert.Contains("-> [Default DirectSound Device] Input", graph);
                Assert.True(running.Filters.Find(f => f.Name == "Default DirectSound Device").SamplesReceived > 0);
            }

            engine.Stop();
            Assert.Equal(VFVideoCaptureStatus.Stopped, engine.Status);
            Assert.Equal(FilterState.Stopped, running.State);
            // After Stop the engine either drops its graph or empties it, and either outcome
            // passes.
            Assert.True(Graph(engine) == null || Graph(engine).Filters.Count == 0);
            // The device's formats are still listed after the preview.
            Assert.Contains("320x240 RGB24", engine.Video_CaptureDevice_Formats());
        }

        [Fact]
        public void Format_EveryListedFormatGivesFramesOfItsSize()
        {
            // This engine only lists the formats. Each format then gets a fresh engine, so one
            // run's graph cannot influence the next.
            VideoCaptureSlave lister = Engine.Create();
            lister.Video_CaptureDevice_Formats_Fill();
            foreach (string format in lister.Video_CaptureDevice_Formats())
            {
                VideoCaptureSlave engine = Engine.Create();
                engine.Mode = VFVideoCaptureMode.VideoPreview;
                engine.Video_CaptureFormat = format;
                // With UseBest off, the engine must use the format string given on the line above.
                engine.Video_CaptureFormat_UseBest = false;
                engine.Video_FrameRate = 15;
                engine.Start();
                Thread.Sleep(500);
                System.Drawing.Bitmap frame = engine.Frame_GetCurrent();
                // If no frame was grabbed, size becomes "x" and the assertion fails with that text
                // instead of a NullReferenceException.
                string size = frame?.Width + "x" + frame?.Height;
                // The capture filter's frame rate is read before Stop, while the graph is still
                // held.
                double rate = ((VideoCaptureDevice)Graph(engine).Filters.Find(f => f is VideoCaptureDevice)).FrameRate;
                engine.Stop();
                // For example, "320x240 RGB24".Split(' ')[0] gives "320x240", which must equal the
                // grabbed bitmap's size.
                Assert.Equal(format.Split(' ')[0], size);
                // The rate must equal the requested 15 to three decimal places.
                Assert.Equal(15, rate, 3);
            }
        }
    
        [Fact]
        public void TVTuner_ReadApplyAndScanChannels()
        {
            VideoCaptureSlave engine = Engine.Create();
            engine.TVTuner_Name = "Stand-in TV Tuner";
            // Reading fills the modes, countries and formats asserted below from the tuner.
            engine.TVTuner_Read();
            Assert.Equal(new[] { "FM Radio", "TV", "Default" }, engine.TVTuner_Modes());
            Assert.Equal("TV", engine.TVTuner_Mode);
            Assert.Contains("Germany", engine.TVTuner_Countries());
            Assert.Equal("PAL_B", engine.TVTuner_Countries_GetPreferredFormatForCountry("Germany"));
            Assert.Contains("PAL_B", engine.TVTuner_TVFormats());

            engine.TVTuner_Country = "Germany";
            // TVFormat_FromString turns "PAL_B" into VFTVTunerVideoFormat.AS_PAL_B, the value
            // asserted after reading back.
            engine.TVTuner_TVFormat = engine.TVTuner_TVFormat_FromString("PAL_B");
            engine.TVTuner_InputType = "Cable";
            engine.TVTuner_Channel = 30;
            engine.TVTuner_Apply();
            // Reading back after Apply makes the asserts check what the tuner holds, not only what
            // the setters stored.
            engine.TVTuner_Read();
            Assert.Equal("Germany", engine.TVTuner_Country);
            Assert.Equal(VFTVTunerVideoFormat.AS_PAL_B, engine.TVTuner_TVFormat);
            Assert.Equal("Cable", engine.TVTuner_InputType);
            Assert.Equal(30, engine.TVTuner_Channel);
            Assert.Equal(21, engine.TVTuner_ChannelMin);
            Assert.Equal(69, engine.TVTuner_ChannelMax);
            // Cable channels run from 21 to 69 in 8 MHz steps. Channel 30 is 9 steps above 21,
            // giving 471250000 + 9 × 8000000 = 543250000 Hz.
            Assert.Equal(471250000 + 9 * 8000000, engine.TVTuner_Frequency);

            var found = new List<TVTunerTuneChannelsEventArgs>();
            engine.OnTVTunerTuneChannels += (s, e) => found.Add(e);
            engine.Start();
            // The scan raises its events before Stop returns, and the handler collects them in
            // found.
            engine.TVTuner_TuneChannels_Start();
            engine.Stop();
            // There is one event for each channel from 21 to 69 (49 events), plus one more. The
            // last event reports Progress 100.
            Assert.Equal(69 - 21 + 2, found.Count);
            // A signal is reported on every fifth channel, from 25 to 65.
            Assert.Equal(new[] { 25, 30, 35, 40, 45, 50, 55, 60, 65 }, found.Where(e => e.SignalPresent).Select(e => e.Channel));
            Assert.Equal(100, found.Last().Progress);
        }

        [Fact]
        public void TVTunerName_LeavesTheRunningGraph_AndIsReadWhenStopped()
        {
            VideoCaptureSlave engine = Engine.Create();
            // Screen preview runs a graph without the capture device, so the tuner lookup has to
            // work beside an unrelated running graph.
            engine.Mode = VFVideoCaptureMode.ScreenPreview;
            engine.Start();
            FilterGraph graph = Graph(engine);
            engine.Video_CaptureDevice_TV_Tuner_Name();
            // Assert.Same proves the lookup neither rebuilt nor replaced the running graph. Its
            // return value during the run is not checked.
            Assert.Same(graph, Graph(engine));
            engine.Stop();
            Assert.Equal("Stand-in TV Tuner", engine.Video_CaptureDevice_TV_Tuner_Name());
        }

        [Fact]
        public void Crossbar_ListsRoutesAndClears()
        {
            VideoCaptureSlave engine = Engine.Create();
            // Init returns true when the capture device has a crossbar to route.
            Assert.True(engine.Video_CaptureDevice_CrossBar_Init());
            Assert.Equal(new[] { "Video Decoder", "Audio Decoder" }, engine.Video_CaptureDevice_CrossBar_Outputs());
            Assert.Equal(new[] { "Video Tuner", "Video Composite", "Video SVideo" }, engine.Video_CaptureDevice_CrossBar_GetInputsForOutput("Video Decoder"));
            Assert.Equal("Video Tuner", engine.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput("Video Decoder"));

            // The related pair of composite video is the audio line feeding the audio decoder.
            engine.Video_CaptureDevice_CrossBar_GetRelated("Video Composite", "Video Decoder", out string relatedIn, out string relatedOut);
            Assert.Equal("Audio Line", relatedIn);
            Assert.Equal("Audio Decoder", relatedOut);
            Assert.True(engine.Video_CaptureDevice_CrossBar_Connect("Video Composite", "Video Decoder", true));
            Assert.Equal("Video Composite", engine.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput("Video Decoder"));
            Assert.Equal("Audio Line", engine.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput("Audio Decoder"));

            engine.Mode = VFVideoCaptureMode.VideoPreview;
            engine.Start();
            // The routing of output 0 is read while the graph runs, so the routing set before
            // Start must have reached the crossbar filter in the graph.
            Graph(engine).Filters.OfType<CrossbarFilter>().Single().get_IsRoutedTo(0, out int routed);
            engine.Stop();
            Assert.Equal(1, routed);
            engine.Video_CaptureDevice_CrossBar_ClearConnections();
            // After clearing, the tuner can be routed back to the video decoder.
            Assert.True(engine.Video_CaptureDevice_CrossBar_Connect("Video Tuner", "Video Decoder", true));
        }

        [Fact]
        public void Crossbar_RoutesOnlyWithinTheMediaKind()
        {
            // This crossbar is created straight from the registry, without the engine.
            // CanRoute(output, input) returns 0 when the pair is allowed: output 0 accepts input 2
            // but not input 3, and output 1 refuses input 1. Routing output 1 to input 0 fails.
            var crossbar = (IAMCrossbar)FilterRegistry.Create(FilterRegistry.CrossbarClsid);
            Assert.Equal(0, crossbar.CanRoute(0, 2));
            Assert.NotEqual(0, crossbar.CanRoute(0, 3));
            Assert.NotEqual(0, crossbar.CanRoute(1, 1));
            Assert.NotEqual(0, crossbar.Route(1, 0));
            VideoCaptureSlave engine = Engine.Create();
            engine.Video_CaptureDevice_CrossBar_Init();
            // The engine lists only same-kind inputs for the audio decoder, so the video tuner is
            // absent.
            Assert.DoesNotContain("Video Tuner", engine.Video_CaptureDevice_CrossBar_GetInputsForOutput("Audio Decoder"));
        }

        [Fact]
        public void VideoAdjustAndCameraControl_RangesGetSet()
        {
            VideoCaptureSlave engine = Preview();
            // The default must lie strictly inside the range, and automatic control must be
            // offered.
            Assert.True(engine.Video_CaptureDevice_VideoAdjust_GetRanges(VFVideoHardwareAdjustment.Brightness, out int min, out int max, out _, out int def, out bool auto));
            Assert.True(min < def && def < max && auto);
            // false requests manual control, and the read-back below shows both the value and auto
            // turned off.
            Assert.True(engine.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Brightness, max, false));
            Assert.True(engine.Video_CaptureDevice_VideoAdjust_GetValue(VFVideoHardwareAdjustment.Brightness, out int value, out auto));
            Assert.Equal(max, value);
            Assert.False(auto);
            // One step above the maximum is rejected, and the setter returns false.
            Assert.False(engine.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Brightness, max + 1, false));

            Assert.True(engine.Video_CaptureDevice_CameraControl_GetRange(VFCameraControlProperty.Zoom, out min, out max, out _, out _, out _));
            Assert.True(engine.Video_CaptureDevice_CameraControl_Set(VFCameraControlProperty.Zoom, max, VFCameraControlFlags.Manual));
            Assert.True(engine.Video_CaptureDevice_CameraControl_Get(VFCameraControlProperty.Zoom, out value, out VFCameraControlFlags flags));
            // The camera has no Roll control, so asking for its range returns false.
            Assert.False(engine.Video_CaptureDevice_CameraControl_GetRange(VFCameraControlProperty.Roll, out _, out _, out _, out _, out _));
            engine.Stop();
            // These values were captured while previewing and are only asserted after Stop.
            Assert.Equal(max, value);
            Assert.Equal(VFCameraControlFlags.Manual, flags);
        }

        [Fact]
        public void DV_TransportModeAndTimecode()
        {
            VideoCaptureSlave engine = Preview("Stand-in DV Camcorder");
            Assert.True(engine.DV_SendCommand(VFDVCommand.Play));
            Assert.Equal(VFDVCommand.Play, engine.DV_GetMode());
            Assert.True(engine.DV_GetTimecode(out _, out _, out uint s1, out uint f1));
            Thread.Sleep(300);
            Assert.True(engine.DV_GetTimecode(out _, out _, out uint s2, out uint f2));
            Assert.True(engine.DV_SendCommand(VFDVCommand.Pause));
            Assert.Equal(VFDVCommand.Pause, engine.DV_GetMode());
            engine.Stop();
            // Seconds and frames are turned into a frame count at 25 frames a second. The 300 ms
            // pause spans about 7.5 frames, and at least 5 are required. For example, 2 s 10 f (60
            // frames) must be followed by at least 65.
            Assert.True(s2 * 25 + f2 >= s1 * 25 + f1 + 5);
        }

        /// <summary>A filter with property pages of its own and no codec dialogs, as most DirectShow filters (decoders, muxers) are.</summary>
        private class PropertyPagesFilter : StandInFilter, ISpecifyPropertyPages
        {
            public PropertyPagesFilter(string name, Guid classId) : base(name, classId)
            {
            }

            /// <summary>
            /// Reports one property page, the filter's own class id, and returns 0 for success.
            /// This is enough for the Basic dialog check below.
            /// </summary>
            public int GetPages(out Guid[] pages)
            {
                pages = new[] { ClassId };
                return 0;
            }
        }

        [Fact]
        public void DeviceLists_HoldTheChosenDevicesEntries()
        {
            // As the device handlers do: choose the device, then read the lists.
            VideoCaptureSlave engine = Engine.Create();
            engine.Video_CaptureDevice = "Stand-in Video Capture";
            // Choosing the device alone fills the format, rate and audio line lists, without the
            // Fill calls used in the discovery test.
            Assert.Contains("640x480 RGB24", engine.Video_CaptureDevice_Formats());
            Assert.Equal(new[] { "30", "15", "25" }, engine.Video_CaptureDevice_FrameRates());
            Assert.Equal(new[] { "Microphone", "Line In", "CD Audio" }, engine.Audio_CaptureDevice_Lines());

            // The DV camcorder offers no stream formats: the previous device's entries are gone.
            engine.Video_CaptureDevice = "Stand-in DV Camcorder";
            // Switching to a device with no formats empties both lists instead of keeping the
            // previous device's entries.
            Assert.Empty(engine.Video_CaptureDevice_Formats());
            Assert.Empty(engine.Video_CaptureDevice_FrameRates());
        }

        [Fact]
        public void SettingsButtons_FindTheFiltersPropertyPagesAsBasic()
        {
            const string name = "Stand-in Decoder With Property Pages";
            // The filter is registered under a fresh class id with a factory that builds
            // PropertyPagesFilter instances.
            FilterRegistry.Add(name, FilterCategory.LegacyAmFilterCategory, Guid.NewGuid(), (n, id) => new PropertyPagesFilter(n, id));
            try
            {
                // The Settings button handlers ask Basic, then Format.
                Assert.True(VideoCaptureSlave.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Basic));
                Assert.False(VideoCaptureSlave.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Format));
            }
            finally
            {
                // The entry is removed in finally, so later tests that list filters never see it,
                // even when an assertion fails.
                FilterRegistry.Entries.RemoveAll(e => e.Name == name);
            }
        }
    }
}
