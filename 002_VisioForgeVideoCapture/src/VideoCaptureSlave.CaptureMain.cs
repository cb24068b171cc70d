/*
 * Builds one DirectShow filter graph for the current Mode and output settings, then runs it. The
 * graph is built in a fixed order: the source, video processing, audio source and audio
 * processing, network streaming tees, smart tees, file writers, the audio renderer and the video
 * renderer. Stages pass work along through the shared pin fields dsVideoOutputPin,
 * dsVideoOutputRenPin and dsAudioOutputPin. In most stages shown, the current pin is connected to
 * a new filter's input, the old reference is released, and the field is pointed at one of that
 * filter's outputs, so each stage sees the pin left by the one before it. Many stage failures are
 * only logged and construction goes on. An exception that escapes ends in an error dialog and
 * Stop. Status becomes Started only after Run succeeds.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;
using Size = System.Drawing.Size;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Slave video capture class.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Capture runner function/method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CaptureMain()
        {
            // Used only by the debug dump after a successful Run.
            string filename;

            // Everything below runs inside this try. Any exception that no inner try catches skips
            // the rest of the build and reaches the handler at the end, which hands cleanup of the
            // partly built graph to Stop.
            try
            {
                Logger.Debug(Resources.Resources.CaptureMain__Begin);

                // release COM
                try
                {
                    // This releases an audio input mixer left over from a previous run before a
                    // new graph is built. Failures are ignored.
                    DSHelper.ReleaseCOM(dsAudioInMixer);
                }
                catch
                {
                }

                // Failures here are swallowed, such as an empty rate list making the [0] index
                // throw, or an entry that does not convert. Video_FrameRate then keeps its old
                // value and the build carries on.
                try
                {
                    // A rate below 0.1, such as the default 0, is treated as unset. The device's
                    // rate list is filled and its first entry is used. If that entry is "30",
                    // Video_FrameRate becomes 30.0.
                    if (Video_FrameRate < 0.1)
                    {
                        Video_CaptureDevice_FrameRates_Fill();

                        Video_FrameRate = Convert.ToDouble(Video_CaptureDevice_FrameRates()[0]);
                    }
                }
                catch
                {
                }

                // The OpenCL kernel is refreshed only when OpenCL is enabled and its filter object
                // already exists. Any exception is ignored, and the graph is still built.
                try
                {
                    if (OpenCL_Enabled)
                    {
                        if (dsOpenCL != null)
                        {
                            UpdateOpenClKernelFirst(dsOpenCL);
                        }
                    }
                }
                catch
                {
                }

                // Leading and trailing whitespace is removed from the device name before the
                // source-adding steps below read it.
                Video_CaptureDevice = Video_CaptureDevice.Trim();

                // Audio capture mode forces recording on. The audio source, audio smart tee and
                // audio writer steps further down test Audio_RecordAudio, so they run even if the
                // caller left it false.
                if (Mode == VFVideoCaptureMode.AudioCapture)
                {
                    Audio_RecordAudio = true;
                }

                // Create Filter Graph
                Logger.Debug(Resources.Resources.Creating_filter_graph);
                // A new graph and capture builder are created on each call. SetFiltergraph binds
                // the builder to this graph, so the builder's helper calls act on it.
                dsFilterGraph = (IFilterGraph2) new FilterGraph();
                dsCaptureBuilder = (ICaptureGraphBuilder2) new CaptureGraphBuilder2();

                dsCaptureBuilder.SetFiltergraph((IGraphBuilder) dsFilterGraph);

                // The 'as' casts give null when the graph does not expose an interface.
                // dsMediaControl is used later for Run.
                dsMediaControl = dsFilterGraph as IMediaControl;
                dsMediaSeeking = dsFilterGraph as IMediaSeeking;
                dsMediaEvent = dsFilterGraph as IMediaEvent;

                // The worker is given IMediaEventEx, and the result is checked through the
                // worker's MediaEventEx property, which is null if the cast failed.
                FEventWorker.SetMediaEventEx(dsFilterGraph as IMediaEventEx);
                if (FEventWorker.MediaEventEx == null)
                {
                    Logger.Error(Resources.Resources.Unable_to_query_IMediaEventEx_interface);
                }
                else
                {
                    // Graph events are posted to the event worker's window handle under message id
                    // WM_GRAPHNOTIFY, so that worker has to own a live window before the graph
                    // runs. If IMediaEventEx cannot be queried, the capture carries on without
                    // event notifications and only logs an error.
                    FEventWorker.MediaEventEx.SetNotifyWindow(FEventWorker.Handle, VFEventWorker.WM_GRAPHNOTIFY, IntPtr.Zero);
                }

                // DirectShow event codes and device-loss notices raised by the event worker are
                // routed to these two handlers.
                FEventWorker.OnDSEventCode += FEventWorker_OnDSEventCode;
                FEventWorker.OnDeviceLost += deviceLostHandler;

                Logger.Debug(Resources.Resources.Configuring_graph);
                // dsSharedCaptureGraph and dsSharedCaptureBuilder name the graph that receives the
                // capture-side filters. With separate capture in a capture mode, that is a second
                // graph joined to the main one through the GMF bridge, and its media control is
                // kept so capture can be started on its own. In every other case it is the main
                // graph.
                if (SeparateCapture_Enabled == true)
                {
                    if (Mode == VFVideoCaptureMode.BDACapture || Mode == VFVideoCaptureMode.IPCapture ||
                        Mode == VFVideoCaptureMode.ScreenCapture || Mode == VFVideoCaptureMode.VideoCapture)
                    {
                        // The bridge's source-side part goes into the main graph before the second
                        // graph exists. The second graph's own part is added later by
                        // AddGMFBridgeCapturePart.
                        AddGMFBridgeSourcePart();

                        dsGMFCaptureGraph = (IFilterGraph2) new FilterGraph();
                        dsGMFCaptureGraphBuilder = (ICaptureGraphBuilder2) new CaptureGraphBuilder2();

                        dsGMFCaptureGraphBuilder.SetFiltergraph((IGraphBuilder) dsGMFCaptureGraph);
                        dsGMFMediaControl = dsGMFCaptureGraph as IMediaControl;

                        dsSharedCaptureGraph = dsGMFCaptureGraph;
                        dsSharedCaptureBuilder = dsGMFCaptureGraphBuilder;
                    }
                    else
                    {
                        // Separate capture is enabled, but this mode (preview or audio) has no
                        // capture graph of its own, so the shared fields fall back to the main
                        // graph.
                        dsSharedCaptureGraph = dsFilterGraph;
                        dsSharedCaptureBuilder = dsCaptureBuilder;
                    }
                }
                else
                {
                    // Without separate capture, the writers and the preview share the main graph
                    // and builder.
                    dsSharedCaptureGraph = dsFilterGraph;
                    dsSharedCaptureBuilder = dsCaptureBuilder;
                }

                Logger.Debug(Resources.Resources.Adding_capture_sources);
                // The source filter is picked by mode. The audio-only modes add the video capture
                // device only when Video_CaptureDevice_IsAudioSource is set, meaning that device
                // is also the audio source. Otherwise those modes add no source here, and their
                // audio source is added in the audio section.
                if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.VideoPreview ||
                    ((Mode == VFVideoCaptureMode.AudioCapture || Mode == VFVideoCaptureMode.AudioPreview) &&
                     Video_CaptureDevice_IsAudioSource))
                {
                    AddVideoCaptureSource();
                }
                else if (Mode == VFVideoCaptureMode.ScreenCapture || Mode == VFVideoCaptureMode.ScreenPreview)
                {
                    AddScreenCaptureSource();
                }
                else if (Mode == VFVideoCaptureMode.IPCapture || Mode == VFVideoCaptureMode.IPPreview)
                {
                    AddIPCameraSource();
                }
                else if (Mode == VFVideoCaptureMode.BDACapture || Mode == VFVideoCaptureMode.BDAPreview)
                {
                    AddBDASource();
                }

                // Sources are in place. dsVideoOutputPin (and possibly dsAudioOutputPin) now holds
                // the source's output that the next stages extend.
                Logger.Debug(Resources.Resources.Adding_capture_sources___Done);

                // The video processing chain is skipped for audio modes. IP modes get it only if
                // the IP source produced a video pin. Other modes always get it.
                if ((Mode != VFVideoCaptureMode.AudioCapture) && (Mode != VFVideoCaptureMode.AudioPreview))
                {
                    if (((Mode == VFVideoCaptureMode.IPCapture || Mode == VFVideoCaptureMode.IPPreview) && dsVideoOutputPin != null) ||
                        (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.VideoPreview ||
                         Mode == VFVideoCaptureMode.BDACapture || Mode == VFVideoCaptureMode.BDAPreview ||
                         Mode == VFVideoCaptureMode.ScreenCapture || Mode == VFVideoCaptureMode.ScreenPreview))
                    {
                        // PIP, resize, rotate, effects, filters and the motion detector are added
                        // in this order. They all work on the video pin left by the stages before
                        // them.
                        if (FPIPDevices.Count > 0)
                        {
                            AddPIPDevices();
                        }

                        if (Video_ResizeOrCrop_Enabled == true)
                        {
                            AddResize();
                        }

                        if (Video_Rotation != VFRotateMode.rNone)
                        {
                            AddRotate();
                        }

                        // Graph dumps are written before and after AddVideoEffects as
                        // initial_nocpu.ini and initial.ini, so the effect of that step can be
                        // seen by comparing them.
                        if (Debug_Mode == true)
                        {
                            FilterGraphTools.SaveGraphAsText(dsFilterGraph, Debug_Dir + "\\" + "initial_nocpu.ini");
                        }

                        // Video effects are not inserted for BDA sources or for Sony_SE_Encoder
                        // output. For those, the effects setup near the end finds no
                        // dsVideoEffects and does nothing.
                        if (Mode != VFVideoCaptureMode.BDACapture &&
                            Mode != VFVideoCaptureMode.BDAPreview &&
                            Output_Format != VFVideoCaptureOutputFormat.Sony_SE_Encoder)
                        {
                            AddVideoEffects();
                        }

                        if (Debug_Mode == true)
                        {
                            FilterGraphTools.SaveGraphAsText(dsFilterGraph, Debug_Dir + "\\" + "initial.ini");
                        }

                        // This is only a log entry. The build continues without OpenCL processing.
                        if (OpenCL_Enabled == true && dsOpenCL == null)
                        {
                            Logger.Error(Resources.Resources.Warning__OpenCL_not_initiated_but_preview_or_capture_started);
                        }

                        // AddVideoFilters and AddAForgeMotionDetector run whenever the chain
                        // condition above holds.
                        AddVideoFilters();
                        AddAForgeMotionDetector();
                    }
                }

                // The audio section runs when audio is recorded, played or streamed. If all three
                // are off, dsAudioOutputPin keeps whatever the source step set.
                Logger.Debug(Resources.Resources.Adding_audio_sources);
                if ((Audio_RecordAudio == true) || (Audio_PlayAudio == true) || (Network_Streaming_Audio_Enabled == true))
                {
                    // No separate audio source is added for IP modes when IP_Camera_Audio_Capture
                    // is set, or for BDA modes. Audio processing below still runs if the source
                    // step already produced an audio pin.
                    if ((!IP_Camera_Audio_Capture) ||
                        ((Mode != VFVideoCaptureMode.IPPreview) && (Mode != VFVideoCaptureMode.IPCapture)))
                    {
                        if ((Mode != VFVideoCaptureMode.BDAPreview && Mode != VFVideoCaptureMode.BDACapture))
                        {
                            // A separate audio device is added unless a video capture source
                            // exists, reports DV, and is flagged as the audio source. In that
                            // case, the capture source's own audio pin is used instead.
                            if (dsVidCap == null || dsVidCap.DVAvailable == false || Video_CaptureDevice_IsAudioSource == false)
                            {
                                if (Debug_Mode == true)
                                {
                                    Logger.Debug(Resources.Resources.Adding_audio_sources);
                                }

                                AddAudioSource();

                                // Extra audio capture devices are added only after the main audio
                                // source, and only when the list is non-empty.
                                if (FAdditionalAudioCaptureDevices.Count > 0)
                                {
                                    AddAdditionalAudioSources();
                                }

                                if (Debug_Mode == true)
                                {
                                    Logger.Debug(Resources.Resources.Done);
                                }
                            }
                            else
                            {
                                // The current audio pin reference is released first. The DV
                                // capture source's audio output then becomes the audio pin for the
                                // steps below.
                                DSHelper.ReleaseCOM(dsAudioOutputPin);
                                dsAudioOutputPin = null;
                                dsAudioOutputPin = dsVidCap.dsAudioOutputPin;
                            }
                        }
                    }

                    // Audio processing needs an audio pin. If no source produced one, the grabber,
                    // effects and VU meter are all skipped even when enabled.
                    if (dsAudioOutputPin != null)
                    {
                        // The sample grabber is inserted when either the VU meter or the grabber
                        // is enabled. The VU meter step below is tested separately and comes after
                        // audio effects.
                        if (Audio_VUMeter_Enabled == true || Audio_Sample_Grabber_Enabled == true)
                        {
                            AddAudioSampleGrabber();
                        }

                        if (Audio_Effects_Enabled == true)
                        {
                            AddAudioEffects();
                        }

                        if (Audio_VUMeter_Enabled == true)
                        {
                            AddAudioVUMeter();
                        }
                    }
                }


                // add network streaming

                Logger.Debug(Resources.Resources.Configuring_network_streaming);

                int res;
                // When streaming is on, an infinite tee is put after the current video pin so one
                // stream can feed several branches. The tee's outputs are handed out by index in
                // the steps below.
                if (Network_Streaming_Enabled == true)
                {
                    if (dsVideoOutputPin != null && (Mode != VFVideoCaptureMode.AudioCapture && Mode != VFVideoCaptureMode.AudioPreview))
                    {
                        // A tee left from an earlier run is cleared and disposed before a new one
                        // replaces it. Errors during that teardown are ignored.
                        try
                        {
                            if (dsVideoInfTee != null)
                            {
                                dsVideoInfTee.Clear();
                                dsVideoInfTee.Dispose();
                                dsVideoInfTee = null;
                            }
                        }
                        catch
                        {
                        }

                        dsVideoInfTee = new DSInfTee {Name = Resources.Resources.Network_Streaming};

                        dsVideoInfTee.Init(dsFilterGraph);
                        // A failed connect is only logged. The old pin is still released, and
                        // output 1 is still fetched from the unconnected tee.
                        res = dsVideoInfTee.ConnectIn(dsFilterGraph, dsVideoOutputPin);
                        if (res != 0)
                        {
                            Logger.Error(Resources.Resources.Unable_to_connect_VideoOutput_pin_to_VideoInfTee_input__NS);
                        }
                        DSHelper.ReleaseCOM(dsVideoOutputPin);
                        dsVideoOutputPin = null;

                        // Output 1 of the video tee becomes the video pin, which is the pin the
                        // streaming filters added next are expected to use.
                        dsVideoInfTee.GetOutPin(1, out dsVideoOutputPin);
                    }

                    // The audio side is teed the same way, but only when audio streaming is on.
                    // Output 1 becomes the audio pin for the streaming filters.
                    if (dsAudioOutputPin != null && Network_Streaming_Audio_Enabled == true)
                    {
                        dsAudioInfTee = new DSInfTee()
                        {
                            Name = "Network streaming"
                        };

                        dsAudioInfTee.Init(dsFilterGraph);
                        res = dsAudioInfTee.ConnectIn(dsFilterGraph, dsAudioOutputPin);
                        if (res != 0)
                        {
                            Logger.Error(Resources.Resources.Unable_to_connect_AudioOutput_pin_to_AudioInfTee_input);
                        }
                        DSHelper.ReleaseCOM(dsAudioOutputPin);
                        dsAudioOutputPin = null;

                        dsAudioInfTee.GetOutPin(1, out dsAudioOutputPin);
                    }

                    // Windows Media HTTP push gets the WMV streaming path. Every other streaming
                    // format goes through AddRTSPNetworkStreaming.
                    if (Network_Streaming_Format == VFNetworkStreamingFormat.Windows_Media_HTTP_Push_Distribution)
                        AddWMVNetworkStreaming();
                    else
                        AddRTSPNetworkStreaming();

                    // With the streaming branch now attached to output 1, both the writer pin and
                    // the renderer pin move to output 2 of the video tee.
                    if (dsVideoInfTee != null)
                    {
                        DSHelper.ReleaseCOM(dsVideoOutputPin);
                        dsVideoOutputPin = null;
                        dsVideoInfTee.GetOutPin(2, out dsVideoOutputPin);

                        DSHelper.ReleaseCOM(dsVideoOutputRenPin);
                        dsVideoOutputRenPin = null;
                        dsVideoInfTee.GetOutPin(2, out dsVideoOutputRenPin);
                    }

                    // This is checked only when a video tee exists. If CheckConnection fails, both
                    // pins fall back to output 1 and an error is logged. If it succeeds, both stay
                    // on output 2.
                    if (dsVideoOutputPin != null && Mode != VFVideoCaptureMode.AudioCapture && Mode != VFVideoCaptureMode.AudioPreview && dsVideoInfTee != null)
                    {
                        if (dsVideoInfTee.CheckConnection(dsFilterGraph) == false)
                        {
                            DSHelper.ReleaseCOM(dsVideoOutputPin);
                            dsVideoOutputPin = null;
                            dsVideoInfTee.GetOutPin(1, out dsVideoOutputPin);

                            Logger.Error(Resources.Resources.Unable_to_connect_writer_to_source__NS);

                            DSHelper.ReleaseCOM(dsVideoOutputRenPin);
                            dsVideoOutputRenPin = null;
                            dsVideoInfTee.GetOutPin(1, out dsVideoOutputRenPin);
                        }
                        else
                        {
                            DSHelper.ReleaseCOM(dsVideoOutputPin);
                            dsVideoOutputPin = null;
                            dsVideoInfTee.GetOutPin(2, out dsVideoOutputPin);

                            DSHelper.ReleaseCOM(dsVideoOutputRenPin);
                            dsVideoOutputRenPin = null;
                            dsVideoInfTee.GetOutPin(2, out dsVideoOutputRenPin);
                        }
                    }

                    // If the audio tee reports no connection, the audio pin falls back to output 1
                    // and an error is logged. Otherwise it moves to output 2, which feeds the
                    // writer and renderer steps below.
                    if (dsAudioOutputPin != null && Network_Streaming_Audio_Enabled)
                    {
                        if (dsAudioInfTee.CheckConnection(dsFilterGraph) == false)
                        {
                            DSHelper.ReleaseCOM(dsAudioOutputPin);
                            dsAudioOutputPin = null;
                            dsAudioInfTee.GetOutPin(1, out dsAudioOutputPin);

                            Logger.Error(Resources.Resources.Unable_to_connect_AudioOutput_pin_to_AudioInfTee_input__NS);
                        }
                        else
                        {
                            DSHelper.ReleaseCOM(dsAudioOutputPin);
                            dsAudioOutputPin = null;
                            dsAudioInfTee.GetOutPin(2, out dsAudioOutputPin);
                        }
                    }
                }

                Logger.Debug(Resources.Resources.Configuring_network_streaming___Done);

                // add smart tee filter

                if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.ScreenCapture ||
                    Mode == VFVideoCaptureMode.IPCapture || Mode == VFVideoCaptureMode.BDACapture)
                {
                    // Smart tees are used only in capture modes with streaming off. With streaming
                    // on, the infinite tee has already supplied separate pins.
                    if (Network_Streaming_Enabled == false)
                    {
                        // MPEG-2 TS outputs skip the smart tee: VideoCapture with MPEG2 or Elecard
                        // AVC, and IPCapture with the two MPEG-4 TS formats. Both fields then
                        // refer to the same pin object.
                        if ((Mode == VFVideoCaptureMode.VideoCapture && (Output_Format == VFVideoCaptureOutputFormat.MP2_TS_MPEG2 || Output_Format == VFVideoCaptureOutputFormat.MP2_TS_Elecard_AVC)) || (Mode == VFVideoCaptureMode.IPCapture && (Output_Format == VFVideoCaptureOutputFormat.MP2_TS_MPEG4_AAC || Output_Format == VFVideoCaptureOutputFormat.MP2_TS_MPEG4_H264)))
                        {
                            dsVideoOutputRenPin = dsVideoOutputPin;
                        }
                        else
                        {
                            // The smart tee splits the source into a capture branch and a renderer
                            // branch. On a failed connect only an error is logged, and
                            // dsVideoOutputPin and dsVideoOutputRenPin are left as they were.
                            dsVideoSmartTee = new DSSmartTee
                            {
                                Name = "Main smart tee"
                            };

                            dsVideoSmartTee.Init(dsFilterGraph);
                            res = dsVideoSmartTee.ConnectIn(dsFilterGraph, dsVideoOutputPin);
                            if (res != 0)
                            {
                                Logger.Error(Resources.Resources.Unable_to_connect_VideoOutput_to_SmartTee__NS);
                            }
                            else
                            {
                                // After a successful connect, the source pin reference is dropped
                                // and output 2 of the smart tee becomes the renderer pin.
                                DSHelper.ReleaseCOM(dsVideoOutputPin);
                                dsVideoOutputPin = null;
                                dsVideoSmartTee.GetOutPin(2, out dsVideoOutputRenPin);
                            }
                        }
                    }

                    // This test excludes all four TS formats in any mode. It also requires
                    // streaming to be off. When it passes, the writer pin comes from the smart
                    // tee's GetOut, so the smart tee must have been created above.
                    if (Output_Format != VFVideoCaptureOutputFormat.MP2_TS_MPEG2 && Output_Format != VFVideoCaptureOutputFormat.MP2_TS_Elecard_AVC && Output_Format != VFVideoCaptureOutputFormat.MP2_TS_MPEG4_AAC && Output_Format != VFVideoCaptureOutputFormat.MP2_TS_MPEG4_H264 && Network_Streaming_Enabled == false)
                    {
                        DSHelper.ReleaseCOM(dsVideoOutputPin);
                        dsVideoOutputPin = null;
                        dsVideoSmartTee.GetOut(out dsVideoOutputPin);
                    }

                    // The video pin is connected into the GMF bridge. The bridge's capture part is
                    // created here only when audio is not recorded. Otherwise it is created in the
                    // audio section below, after the audio input has been connected.
                    if (SeparateCapture_Enabled == true)
                    {
                        AddGMFBridgeConnectVideoInput();
                        if (Audio_RecordAudio == false)
                        {
                            if (dsGMFCaptureGraphSink == null)
                            {
                                AddGMFBridgeCapturePart();
                            }
                        }
                    }
                }
                else if ((Mode == VFVideoCaptureMode.VideoPreview || Mode == VFVideoCaptureMode.ScreenPreview ||
                          Mode == VFVideoCaptureMode.IPPreview || Mode == VFVideoCaptureMode.BDAPreview ||
                          Mode == VFVideoCaptureMode.AudioPreview || Mode == VFVideoCaptureMode.AudioCapture ||
                          (Mode == VFVideoCaptureMode.VideoCapture && Output_Format == VFVideoCaptureOutputFormat.ASF_WMV)))
                {
                    // Preview and audio modes, and VideoCapture with ASF_WMV when not caught by
                    // the branch above, get no smart tee. Only a log entry is made.
                    Logger.Debug(Resources.Resources.Connect_of_AudioOutput_to_video_and_video_smart_tee__Video_is_encoding_);
                }
                Logger.Debug(Resources.Resources.Configuring_smart_tee___Done);


                // add audio smart-tee
                if (Debug_Mode == true)
                {
                    Logger.Debug(Resources.Resources.Adding_audio_stream);
                }

                // An audio smart tee is added in capture modes unless audio is being streamed.
                // Streamed audio already has tee outputs.
                if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.ScreenCapture
                    || Mode == VFVideoCaptureMode.AudioCapture || Mode == VFVideoCaptureMode.IPCapture
                    || Mode == VFVideoCaptureMode.BDACapture)
                {
                    if (!Network_Streaming_Enabled || !Network_Streaming_Audio_Enabled)
                    {
                        // The audio smart tee is needed only when audio is both recorded and
                        // played, so the recording and the playback can each get a branch.
                        if (Audio_RecordAudio && Audio_PlayAudio && (dsAudioOutputPin != null))
                        {
                            // These checks mirror the video TS exclusions, so the TS formats get
                            // no audio smart tee either.
                            if (Mode != VFVideoCaptureMode.VideoCapture || (Output_Format != VFVideoCaptureOutputFormat.MP2_TS_MPEG2 && Output_Format != VFVideoCaptureOutputFormat.MP2_TS_Elecard_AVC))
                            {
                                if (Mode != VFVideoCaptureMode.IPCapture || (Output_Format != VFVideoCaptureOutputFormat.MP2_TS_MPEG4_AAC && Output_Format != VFVideoCaptureOutputFormat.MP2_TS_MPEG4_H264))
                                {
                                    if (Debug_Mode == true)
                                    {
                                        Logger.Debug(Resources.Resources.Adding_audio_smart_tee);
                                    }

                                    dsAudioSmartTee = new DSSmartTee
                                    {
                                        Name = "Audio smart tee"
                                    };
                                    dsAudioSmartTee.Init(dsFilterGraph);
                                    // The connect result is not checked. The old audio pin is
                                    // released, and output 1 of the audio tee becomes the pin used
                                    // for the writer.
                                    dsAudioSmartTee.ConnectIn(dsFilterGraph, dsAudioOutputPin);
                                    DSHelper.ReleaseCOM(dsAudioOutputPin);
                                    dsAudioOutputPin = null;
                                    dsAudioSmartTee.GetOutPin(1, out dsAudioOutputPin);

                                    if (Debug_Mode == true)
                                    {
                                        Logger.Debug(Resources.Resources.Done);
                                    }
                                }
                            }
                        }
                    }

                    Logger.Debug(Resources.Resources.Configuring_audio_smart_tee___Done);


                    // With separate capture, recorded audio also goes through the bridge. The
                    // capture part is created here if the video branch did not create it, and the
                    // bridge's audio output then becomes the writer input.
                    if (Audio_RecordAudio == true)
                    {
                        Logger.Debug(Resources.Resources.Adding_audio_stream_to_output_file);
                        if (SeparateCapture_Enabled == true)
                        {
                            AddGMFBridgeConnectAudioInput();
                            if (dsGMFCaptureGraphSink == null)
                            {
                                AddGMFBridgeCapturePart();
                            }

                            AddGMFBridgeGetAudioOutput();
                        }
                    }
                }

                Logger.Debug(Resources.Resources.Adding_audio_stream_to_output_format);

                // This is the video writer, chosen by Output_Format. Formats with no case, such as
                // MP3, WMA, WAV or the MPEG-2 TS formats, add no video writer here. With separate
                // capture, the bridge's video output is fetched first.
                if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.ScreenCapture ||
                    Mode == VFVideoCaptureMode.IPCapture || Mode == VFVideoCaptureMode.BDACapture)
                {
                    if (SeparateCapture_Enabled == true)
                    {
                        AddGMFBridgeGetVideoOutput();
                    }

                    // DirectStream_DV and DirectStream_MPEG get no writer here: the source writes its own
                    // stream to Output_Filename (DSVideoCaptureSource.InitDevice, DSBDASource.Init).
                    switch (Output_Format)
                    {
                        case VFVideoCaptureOutputFormat.AVI_MPEG4:
                        case VFVideoCaptureOutputFormat.AVI_DivX:
                            AddAVIOutputVideo();
                            break;
                        case VFVideoCaptureOutputFormat.ASF_WMV:
                            AddWMVOutputVideo();
                            break;
                        case VFVideoCaptureOutputFormat.Custom_FFDShow_Video:
                            AddCustomVideoOutputVideo();
                            break;
                        case VFVideoCaptureOutputFormat.DV_File_Output:
                            AddDVOutputVideo();
                            break;
                        // The MPEG-4 TS formats write through the IP camera's direct capture, and
                        // only in IPCapture mode. In other modes these cases add nothing.
                        case VFVideoCaptureOutputFormat.MP2_TS_MPEG4_AAC:
                            if (Mode == VFVideoCaptureMode.IPCapture)
                                AddIPCameraSourceDirectCapture();
                            break;
                        case VFVideoCaptureOutputFormat.MP2_TS_MPEG4_H264:
                            if (Mode == VFVideoCaptureMode.IPCapture)
                                AddIPCameraSourceDirectCapture();
                            break;
                        case VFVideoCaptureOutputFormat.FFMPEG_MPEG4:
                            AddFFMPEGVideo(Output_Filename);
                            break;
                        case VFVideoCaptureOutputFormat.WEBM:
                            AddWebMOutputVideo();
                            break;
                        case VFVideoCaptureOutputFormat.Window_Media:
                            AddMSMPEGVideo();
                            break;
                        case VFVideoCaptureOutputFormat.Sony_SE_Encoder:
                            AddSBEVideo();
                            break;
                    }
                }


                // add audio output format

                Logger.Debug(Resources.Resources.Adding_audio_stream_to_output_format);

                // This is the audio writer, added only when recording. It runs after the video
                // writer, so a format that muxes both streams already has its video part in the
                // graph.
                if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.ScreenCapture ||
                    Mode == VFVideoCaptureMode.AudioCapture || Mode == VFVideoCaptureMode.IPCapture ||
                    Mode == VFVideoCaptureMode.BDACapture)
                {
                    if (Audio_RecordAudio == true)
                    {
                        switch (Output_Format)
                        {
                            // AVI_MPEG4 and AVI_DivX share the same AVI audio step. Formats with
                            // no case, such as the MPEG-2 TS formats, get no audio writer here.
                            case VFVideoCaptureOutputFormat.AVI_MPEG4:
                                AddAVIOutputAudio();
                                break;
                            case VFVideoCaptureOutputFormat.AVI_DivX:
                                AddAVIOutputAudio();
                                break;
                            case VFVideoCaptureOutputFormat.ASF_WMV:
                                AddWMVOutputAudio();
                                break;
                            case VFVideoCaptureOutputFormat.Custom_FFDShow_Video:
                                AddCustomVideoOutputAudio();
                                break;
                            case VFVideoCaptureOutputFormat.MP3_MPEG3:
                                AddLAMEOutput(true);
                                break;
                            case VFVideoCaptureOutputFormat.WMA:
                                AddWMAOutput();
                                break;
                            case VFVideoCaptureOutputFormat.WAV_PCM:
                                AddPCMOutput();
                                break;
                            case VFVideoCaptureOutputFormat.DV_File_Output:
                                AddDVOutputAudio();
                                break;
                            case VFVideoCaptureOutputFormat.FFMPEG_MPEG4:
                                AddFFMPEGAudio();
                                break;
                            case VFVideoCaptureOutputFormat.WEBM:
                                AddWebMOutputAudio();
                                break;
                            case VFVideoCaptureOutputFormat.Window_Media:
                                AddMSMPEGAudio();
                                break;
                            case VFVideoCaptureOutputFormat.Sony_SE_Encoder:
                                AddSBEAudio();
                                break;
                        }

                        if (Debug_Mode == true)
                        {
                            Logger.Debug(Resources.Resources.Adding_audio_stream_to_output_file____Done);
                        }
                    }
                }

                Logger.Debug(Resources.Resources.Adding_audio_stream_to_output_format___Done);


                // add audio output

                if (Audio_PlayAudio)
                {
                    if (Debug_Mode == true)
                    {
                        Logger.Debug(Resources.Resources.Adding_audio_output);
                    }

                    dsAudioOut = new DSAudioOutput {FilterCategory = FilterCategory.AudioRendererCategory, FilterName = Audio_OutputDevice};

                    dsAudioOut.Init(dsFilterGraph);

                    if (dsAudioOut.Filter != null)
                    {
                        ConnectAudioRenderer();
                    }
                    else
                    {
                        Logger.Error(Resources.Resources.Unable_to_select_audio_output_device__Device_not_selected);
                    }

                    if (Debug_Mode == true)
                    {
                        Logger.Debug(Resources.Resources.Adding_audio_output___Done);
                    }
                }


                // add video output

                Logger.Debug(Resources.Resources.Updating_video_renderer);

                if (Debug_Mode == true)
                {
                    Logger.Debug(Resources.Resources.Updating_video_renderer);
                }

                // Preview modes feed the renderer from dsVideoOutputPin, because no smart tee was
                // inserted for them. IPPreview is included only if the source produced a video
                // pin. Audio modes get no video renderer.
                if (Mode == VFVideoCaptureMode.VideoPreview || Mode == VFVideoCaptureMode.ScreenPreview ||
                    ((Mode == VFVideoCaptureMode.IPPreview && dsVideoOutputPin != null) ||
                     Mode == VFVideoCaptureMode.BDAPreview))
                {
                    Logger.Debug(Resources.Resources.Connect_video_renderer_to_video_output_pin__Main_screen);
                    AddVideoRenderer();

                    // With no extra screens, only the main screen is connected. Otherwise
                    // ConfigureMultiscreen receives the pin to share among the screens.
                    if (FScreens.Count == 0)
                    {
                        res = dsMainScreen.ConnectIn(dsFilterGraph, dsVideoOutputPin);

                        if (res != 0)
                        {
                            Logger.Error(Resources.Resources.Unable_to_connect_main_screen_filter_to_video_output_pin);
                        }
                    }
                    else
                    {
                        ConfigureMultiscreen(dsVideoOutputPin);
                    }
                }
                else if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.ScreenCapture ||
                         Mode == VFVideoCaptureMode.IPCapture || Mode == VFVideoCaptureMode.BDACapture)
                {
                    Logger.Debug(Resources.Resources.Connect_video_renderer_to_video_output_reference_pin__Main_screen);

                    // When streaming, outputs 1 and 2 of the video tee were given to the streaming
                    // and writer branches, so the renderer takes output 3.
                    if (Network_Streaming_Enabled && dsVideoInfTee != null)
                    {
                        DSHelper.ReleaseCOM( dsVideoOutputRenPin);
                        dsVideoOutputRenPin = null;
                        dsVideoInfTee.GetOutPin(3, out dsVideoOutputRenPin);
                    }

                    AddVideoRenderer();

                    if (FScreens.Count == 0)
                    {
                        // Unlike the preview branch, the result of this connect is not checked or
                        // logged.
                        dsMainScreen.ConnectIn(dsFilterGraph, dsVideoOutputRenPin);
                    }
                    else
                    {
                        ConfigureMultiscreen(dsVideoOutputRenPin);
                    }
                }

                // The renderer is updated only when a main screen and its renderer exist in a
                // non-audio mode. The input size is copied in before each renderer-specific
                // update. Renderer values without a case are left alone, and exceptions are
                // ignored.
                if (dsMainScreen != null && GetScreenVideoRenderer(dsMainScreen) != null &&
                    Mode != VFVideoCaptureMode.AudioCapture && Mode != VFVideoCaptureMode.AudioPreview)
                {
                    Logger.Debug(Resources.Resources.Updating_main_screen);
                    try
                    {
                        switch (Video_Renderer)
                        {
                            case VFVideoRenderer.VideoRenderer:
                                dsMainScreen.VideoInWidth = VideoInWidth;
                                dsMainScreen.VideoInHeight = VideoInHeight;
                                UpdateScreenVr(dsMainScreen, dsFilterGraph);
                                break;
                            case VFVideoRenderer.VMR9:
                                dsMainScreen.VideoInWidth = VideoInWidth;
                                dsMainScreen.VideoInHeight = VideoInHeight;
                                dsMainScreen.Update_VMR9(dsFilterGraph);
                                break;
                            case VFVideoRenderer.EVR:
                                dsMainScreen.VideoInWidth = VideoInWidth;
                                dsMainScreen.VideoInHeight = VideoInHeight;
                                UpdateScreenEvr(dsMainScreen, dsFilterGraph);
                                break;
                        }
                    }
                    catch
                    {
                    }
                }

                if (Debug_Mode == true)
                {
                    Logger.Debug(Resources.Resources.Updating_video_renderer___Done);
                }

                // configure video effects
                Logger.Debug(Resources.Resources.Configuring_video_effects);

                // The dropped-frames interface is looked up only in VideoCapture and VideoPreview,
                // the modes whose source is the capture device held in dsVidCap.
                if (Mode != VFVideoCaptureMode.AudioCapture && Mode != VFVideoCaptureMode.AudioPreview)
                {
                    if (Mode != VFVideoCaptureMode.ScreenCapture && Mode != VFVideoCaptureMode.ScreenPreview &&
                        Mode != VFVideoCaptureMode.IPCapture && Mode != VFVideoCaptureMode.IPPreview &&
                        Mode != VFVideoCaptureMode.BDACapture && Mode != VFVideoCaptureMode.BDAPreview)
                    {
                        dsVidCap.FindDroppedFramesIntf(dsCaptureBuilder, out dsDroppedFrames);
                    }


                    // Each entry of FEffectList is attached to the effects delegate in list order.
                    // A failure is logged with the entry's index and the loop goes on. With three
                    // effects where the second throws, index 1 is logged and the third is still
                    // attached.
                    if (Video_Effects_Enabled == true && dsVideoEffects != null)
                    {
                        if (Debug_Mode == true)
                        {
                            Logger.Debug(Resources.Resources.Initiating_video_effects);
                        }

                        for (int i = 0; i < FEffectList.Count; i++)
                        {
                            try
                            {
                                if (dsVideoEffects.EffectsIntf != null)
                                {
                                    dsVideoEffects.EffectsIntf.effect += FEffectList[i].smp;
                                }
                            }
                            catch
                            {
                                Logger.Error(Resources.Resources.Unable_to_add_video_effect__ + i);
                            }
                        }

                        if (Debug_Mode == true)
                        {
                            Logger.Debug(Resources.Resources.Initiating_video_effects___Done);
                        }
                    }
                }



                Logger.Debug(Resources.Resources.Configuring_audio_volume_and_balance);

                // here - audio volume and balance
                try
                {
                    // Volume and balance are applied only after InitIntf succeeds on the renderer.
                    // Any exception here is ignored, so an audio control failure never stops the
                    // capture from starting.
                    if (dsAudioOut != null)
                    {
                        if (!dsAudioOut.InitIntf(dsFilterGraph))
                        {
                            Logger.Error(Resources.Resources.Unable_to_configure_balance_control__Device_not_initialized);
                        }
                        else
                        {
                            dsAudioOut.Volume = FAudioVolume;
                            dsAudioOut.Balance = FAudioBalance;
                        }
                    }
                }
                catch
                {
                }

                Logger.Debug(Resources.Resources.Configuring_audio_volume_and_balance___Done);

                // -- Debugging mode --

                if (Debug_Mode == true)
                {
                    Logger.Debug(Resources.Resources.Run);

                    string debugFilename = Debug_Dir + '\\' + Resources.Resources.DebugGrf_Filename.Replace("#", "capturemode");

                    FilterGraphTools.SaveGraphFile(dsFilterGraph, debugFilename);

                    debugFilename = Debug_Dir + '\\' + Resources.Resources.DebugTXT_Filename.Replace("#", "capturemode");

                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, debugFilename);
                }

                Logger.Debug(Resources.Resources.Run);


                // The Sony SE encoder is started before the graph runs. Its source side is started
                // only after Run succeeds, using the same three-part test.
                if (dsSBEEncoder != null && IsSbeIntfAvailable(dsSBEEncoder) && Output_Format == VFVideoCaptureOutputFormat.Sony_SE_Encoder)
                {
                    StartSbeEncoder(dsSBEEncoder);
                }

                Logger.Debug(Resources.Resources.Run11);

                // run graph
                res = dsMediaControl.Run();
                // A negative result from Run is a failure: Stop is called and Status is not set.
                // Non-negative codes count as success, including S_FALSE, which means the graph is
                // still changing state.
                if (res < 0)
                {
                    Logger.Error(Resources.Resources.Unable_to_start_streaming__ + res);
                    Stop();
                    return;
                }


                Logger.Debug(Resources.Resources.DXRunned);

                if (dsSBEEncoder != null && IsSbeIntfAvailable(dsSBEEncoder) && Output_Format == VFVideoCaptureOutputFormat.Sony_SE_Encoder)
                {
                    dsSBESource.Start();
                }

                Logger.Debug(Resources.Resources.Run__Done);


                try
                {
                    // IP camera direct capture is started only after the graph is running. An
                    // exception here is logged and the start still counts as successful.
                    if (dsIPHTTPCamDirectCapture != null)
                    {
                        dsIPHTTPCamDirectCapture.Start();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(Resources.Resources.Exception + ex.Message);
                }

                Logger.Debug(Resources.Resources.Check_separate_capture);
                // Auto-start applies only when the bridged capture graph was actually built, since
                // dsGMFMediaControl is set only in that branch.
                if (SeparateCapture_Enabled == true && dsGMFMediaControl != null)
                {
                    if (SeparateCapture_AutostartCapture == true)
                    {
                        SeparateCapture_Start();
                    }
                }

                Logger.Debug(Resources.Resources.Call_OnStart);
                Logger.Debug(Resources.Resources.Run_was_successful);

                // The status becomes Started whenever no exception was thrown and Run did not
                // return a negative result.
                Status = VFVideoCaptureStatus.Started;

                // After a successful start, the graph is dumped again under the "capturemode_last"
                // names. Failures while saving are ignored and do not affect Status.
                try
                {
                    if (Debug_Mode == true)
                    {
                        filename = Debug_Dir + '\\' + Resources.Resources.DebugGrf_Filename.Replace("#", "capturemode_last");
                        FilterGraphTools.SaveGraphFile(dsFilterGraph, filename);

                        filename = Debug_Dir + '\\' + Resources.Resources.log_last.Replace("#", "capturemode");
                        FilterGraphTools.SaveGraphAsText(dsFilterGraph, filename);
                    }
                }
                catch
                {
                }

                Logger.Debug(Resources.Resources.Run__End);
            }
            catch (Exception ex)
            {
                // Any exception not caught by an inner try is logged twice, shown in a modal
                // message box that blocks this thread until dismissed, and followed by Stop.
                // Status is not set to Started.
                Logger.Error(Resources.Resources.Unknown_error__Capture);
                Logger.Error(Resources.Resources.Exception + ex.Message);
                System.Windows.Forms.MessageBox.Show(Resources.Resources.Exception + ex.Message);

                Stop();
            }
        }
    }
}
