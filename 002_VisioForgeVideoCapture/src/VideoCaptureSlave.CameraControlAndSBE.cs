/*
 * Supplies runtime controls and graph-building helpers for a DirectShow capture engine: OpenCL
 * effect toggling, a list of extra audio inputs, camera control get/set/range, SBE playback, and
 * private steps that add the audio source, audio effects, WebM output and the GMF bridge source
 * side. The public methods check their interop object for null first and return false (or 0) when
 * it does not exist, so they can be called safely before the graph is built. The private helpers
 * share two pin fields, dsAudioOutputPin and dsVideoOutputPin. A step that connects a pin
 * downstream either releases it or replaces it with the next filter's output, so each later step
 * attaches to the current end of the chain. AddAudioSource must set dsAudioOutputPin before
 * AddAudioEffects or AddWebMOutputAudio use it. AddWebMOutputVideo creates the dsWebMEnc that
 * AddWebMOutputAudio uses, and AddGMFBridgeSourcePart creates the dsGMFSourceGraphSink that
 * AddGMFBridgeConnectVideoInput connects.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.Types;
using VisioForge.VideoCapture;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region OpenCL features
        /// <summary>
        /// Returns false only when no OpenCL object exists. It returns true even when no effect
        /// matches the name, so an unknown name is silently ignored. Names are compared with exact,
        /// case-sensitive string equality.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool OpenCL_UpdateEffect(string name, bool enabled)
        {
            if (dsOpenCL == null)
            {
                return false;
            }

            foreach (VFOpenCLEffectBase effect in dsOpenCL.Effects)
            {
                if (effect.Name == name)
                {
                    effect.Enabled = enabled;

                    // The effect keeps its parameters. The kernel is rebuilt while the engine is
                    // Started (running); otherwise Start builds it from the effects.
                    if (Status == VFVideoCaptureStatus.Started)
                    {
                        dsOpenCL.UpdateKernel();
                    }

                    // Only the first effect with the given name is changed; any later effect
                    // sharing that name keeps its current Enabled state.
                    break;
                }
            }

            return true;
        }
        #endregion

        #region Additional audio capture devices
        /// <summary>
        /// Adds additional audio capture source using device name and format.
        /// </summary>
        /// <param name="name">Device name.</param>
        /// <param name="format">Format name.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Additional_Audio_CaptureDevice_Add(string name, string format)
        {
            // The device and format lists are parallel: entry i of one belongs to entry i of the
            // other, so every add and clear must touch both lists.
            FAdditionalAudioCaptureDevices.Add(name);
            FAdditionalAudioCaptureDeviceFormats.Add(format);
        }

        /// <summary>
        /// Adds additional audio capture source using device name.
        /// </summary>
        /// <param name="name">Device name.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Additional_Audio_CaptureDevice_Add(string name)
        {
            FAdditionalAudioCaptureDevices.Add(name);
            // An empty format keeps the lists aligned. For example, Add("A", "X") then Add("B")
            // gives devices [A, B] and formats [X, ""].
            FAdditionalAudioCaptureDeviceFormats.Add(string.Empty);
        }

        /// <summary>
        /// Clear list of additional audio capture sources.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Additional_Audio_CaptureDevice_Clear()
        {
            FAdditionalAudioCaptureDevices.Clear();
            FAdditionalAudioCaptureDeviceFormats.Clear();
        }
        #endregion

        #region Camera control
        /// <summary>
        /// Camera control - set parameter.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_CameraControl_Set(VFCameraControlProperty property, int value, VFCameraControlFlags flags)
        {
            // Returns false without logging when no camera control interface is held, for example
            // before the device has been opened.
            if (dsCameraControl == null)
            {
                return false;
            }

            int r;

            // A zero result is treated as success. Any other value is appended to the error text,
            // logged, and turned into false.
            r = dsCameraControl.Set(property, value, flags);

            if (r == 0)
            {
                // After a successful set, the calling thread is blocked for 500 ms before
                // returning true; a failed set returns at once. Called from a UI thread, this
                // stalls the UI for half a second.
                System.Threading.Thread.Sleep(500);
                return true;
            }

            Logger.Error(string.Concat(UnableToSetCameraControlPropertyText(), r));

            return false;
        }

        /// <summary>
        /// Camera control - get parameter.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_CameraControl_Get(VFCameraControlProperty property, out int value, out VFCameraControlFlags flags)
        {
            // The out parameters are preset so they have defined values on the early null return.
            value = 0;
            flags = 0;

            if (dsCameraControl == null)
            {
                return false;
            }

            CameraControlFlags cflags;
            // On a nonzero result, value and flags still hold whatever Get wrote, so callers must
            // check the return value before using them.
            int r = dsCameraControl.Get(property, out value, out cflags);

            // The cast keeps the numeric flag bits unchanged between the DirectShowLib enum and
            // the VF enum.
            flags = (VFCameraControlFlags)cflags;

            if (r != 0)
            {
                Logger.Error(string.Concat(UnableToGetCameraControlValueText(), r));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Camera control - get parameter range.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_CameraControl_GetRange(VFCameraControlProperty property, out int min, out int max, out int step, out int default_, out VFCameraControlFlags flags)
        {
            // Presets every out value to zero so the early return leaves defined results,
            // following the same pattern as the Get method.
            min = 0;
            max = 0;
            step = 0;
            default_ = 0;
            flags = 0;

            if (dsCameraControl == null)
            {
                return false;
            }

            CameraControlFlags cflags;
            // The range call fills min, max, step and default in one call; a nonzero result is
            // logged and returns false.
            int r = dsCameraControl.GetRange(property, out min, out max, out step, out default_, out cflags);

            flags = (VFCameraControlFlags)cflags;

            if (r != 0)
            {
                Logger.Error(string.Concat(UnableToGetCameraControlRangeText(), r));

                return false;
            }

            return true;
        }
        #endregion                    

        #region SBE player
        /// <summary>
        /// Start SBE playback.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool SBE_Player_Start()
        {
            if (dsSBESource == null)
            {
                return false;
            }

            // Start reports an integer code, compared here against zero, while the other SBE calls
            // return bool directly.
            return (dsSBESource.Start() == 0);            
        }

        /// <summary>
        /// Stop SBE playback.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool SBE_Player_Stop()
        {
            if (dsSBESource == null)
            {
                return false;
            }

            return dsSBESource.Stop();            
        }

        /// <summary>
        /// Pause SBE playback.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool SBE_Player_Pause()
        {
            if (dsSBESource == null)
            {
                return false;
            }

            return dsSBESource.Pause();            
        }

        /// <summary>
        /// Resume SBE playback.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool SBE_Player_Resume()
        {
            if (dsSBESource == null)
            {
                return false;
            }

            return dsSBESource.Resume();            
        }

        /// <summary>
        /// Sets SBE playback position.
        /// </summary>
        /// <param name="position">Playback position.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool SBE_Player_SetPosition(int position)
        {
            if (dsSBESource == null)
            {
                return false;
            }

            // The position is passed through unchanged; its unit is whatever dsSBESource uses for
            // Position and Duration.
            return dsSBESource.SetPosition(position);            
        }

        /// <summary>
        /// Return duration of SBE playback.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int SBE_Player_GetDuration()
        {
            // Returns 0 when no SBE source exists, which callers cannot tell apart from a real
            // zero duration.
            if (dsSBESource != null)
            {
                return dsSBESource.Duration;
            }

            return 0;
        }

        /// <summary>
        /// Get current SBE playback position.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int SBE_Player_GetPosition()
        {
            if (dsSBESource != null)
            {
                return dsSBESource.Position;
            }

            return 0;
        }
        #endregion

        #region Internal methods

        // Audio effects connector
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddAudioEffects()
        {
            // Needs dsAudioEffects and dsAudioOutputPin to be set already. Each failure is only
            // logged. When the connection does not happen, dsAudioOutputPin is left as it was, so
            // later steps attach straight to the source.
            Logger.Debug(VisioForge.VideoCapture.Resources.Resources.Audio_Effects_connection);

            if (dsAudioEffects.Init(dsFilterGraph))
            {
                if (dsAudioEffects.InitIntf())
                {
                    dsAudioEffects.Filters_Fill();
                    // A nonzero result means the DSP filter could not be connected to the current
                    // audio output pin.
                    if (ConnectPipFilterIn(dsAudioEffects, dsFilterGraph, dsAudioOutputPin) != 0)
                    {
                        Logger.Error((string)UnableToConnectDspText());
                    }
                    else
                    {
                        // The old pin has now been connected into the effects filter. It is
                        // released and replaced with the filter's output, so later audio steps
                        // attach after the effects.
                        DSHelper.ReleaseCOM(dsAudioOutputPin);
                        dsAudioOutputPin = null;
                        dsAudioEffects.GetOut(out dsAudioOutputPin);
                    }
                }
                else
                {
                    Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_get_DSP_filter_interface);
                }
            }
            else
            {
                Logger.Error((string)UnableToCreateDspFilterText());
            }

            // This message is logged even when one of the steps above failed.
            Logger.Debug(VisioForge.VideoCapture.Resources.Resources.Audio_Effects_added);
        }

        // Add additional audio inputs to graph
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddAdditionalAudioSources()
        {
            // Only the device names are used here; the parallel format list is not read. New
            // inputs are appended to FAdditionalAudioCaptureDeviceInputs, and existing entries are
            // kept.
            foreach (string deviceName in FAdditionalAudioCaptureDevices)
            {
                DSAudioInput audioinput = new DSAudioInput()
                                             {
                                                 FilterCategory = FilterCategory.AudioInputDevice,
                                                 FilterName = deviceName
                                             };
                SetSimpleBaseFilterName(audioinput, deviceName);
                audioinput.Filter = FilterGraphTools.AddFilterByName(dsFilterGraph, FilterCategory.AudioInputDevice, deviceName);
                FAdditionalAudioCaptureDeviceInputs.Add(audioinput);
            }
        }

        // Find audio source
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddAudioSource()
        {
            // Returns early when an audio output pin has already been found, so repeated calls do
            // not add a second audio source.
            if (dsAudioOutputPin != null)
            {
                return;
            }

            // In this mode, audio comes from the video capture device itself instead of a separate
            // audio device.
            if (Video_CaptureDevice_IsAudioSource)
            {
                // Creates the video source here if video setup has not done so yet. Its settings
                // come from the current Mode, Output_Format, Output_Filename, DV resolution and
                // internal MPEG encoder name, and it is then added to the graph and initialized.
                if (dsVidCap == null)
                {
                    DSVideoCaptureSource videoCaptureSource = new DSVideoCaptureSource();
                    videoCaptureSource.DevicesProfiles = this.FDevicesProfiles;
                    SetVideoSourceName(videoCaptureSource, Video_CaptureDevice);
                    // The preview flag is true only in VideoPreview mode.
                    SetVideoCaptureMode(videoCaptureSource, Mode == VFVideoCaptureMode.VideoPreview);
                    videoCaptureSource.DirectStreamDV = Output_Format == VFVideoCaptureOutputFormat.DirectStream_DV;
                    videoCaptureSource.DirectStreamMPEG = Output_Format == VFVideoCaptureOutputFormat.DirectStream_MPEG;
                    SetVideoCaptureFilename(videoCaptureSource, Output_Filename);
                    SetVideoCaptureDvResolution(videoCaptureSource, DV_Decoder_Video_Resolution);
                    SetInternalMpegEncoder(videoCaptureSource, Video_CaptureDevice_InternalMPEGEncoder_Name);
                    dsVidCap = videoCaptureSource;

                    InitSimpleGraph(dsVidCap, dsFilterGraph);
                    InitVideoCaptureDevice(dsVidCap, dsFilterGraph);
                }

                // The audio output must be looked up on the device before its pin can be read; a
                // null pin is only logged.
                dsVidCap.FindAudioOutput();
                dsAudioOutputPin = (IPin)GetVideoCaptureAudioOutputPin(dsVidCap);

                if (dsAudioOutputPin == null)
                {
                    Logger.Error((string)UnableToFindAudioOutputPinText());
                }

                // Always returns in the device-audio case, so Audio_CaptureDevice is never used as
                // a fallback.
                return;
            }

            if (string.IsNullOrEmpty(Audio_CaptureDevice))
            {
                Logger.Error((string)InputAudioDeviceNotFoundText());
                return;
            }

            try
            {
                // Any previous audio input is cleared and disposed first. Exceptions during
                // cleanup are swallowed so the new input is still created.
                if (dsAudioIn != null)
                {
                    dsAudioIn.Clear();
                    dsAudioIn.Dispose();
                    dsAudioIn = null;
                }
            }
            catch { }

            dsAudioIn = new DSAudioInput()
                           {
                               FilterCategory = FilterCategory.AudioInputDevice,
                               FilterName = Audio_CaptureDevice
                           };
            SetSimpleBaseFilterName(dsAudioIn, Audio_CaptureDevice);
            dsAudioIn.Filter = FilterGraphTools.AddFilterByName(dsFilterGraph, FilterCategory.AudioInputDevice, Audio_CaptureDevice);
            // FindOutput writes the device's output pin straight into the shared dsAudioOutputPin
            // that later audio steps read.
            dsAudioIn.FindOutput(out dsAudioOutputPin);
        }

        // Add WebM output audio
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddWebMOutputAudio()
        {
			// Uses the dsWebMEnc created by AddWebMOutputVideo. When audio is recorded, the graph
			// is built only here, after the audio pin has been connected.
			dsWebMEnc.ConnectAudioIn(dsSharedCaptureGraph, dsAudioOutputPin);
            BuildWebMGraph(dsWebMEnc, dsSharedCaptureGraph);
        }

        // Add WebM output video
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddWebMOutputVideo()
        {
            // Any earlier encoder is cleared and disposed; exceptions are swallowed so a new
            // encoder can still be created.
            try
            {
                if (dsWebMEnc != null)
                {
                    dsWebMEnc.Clear();
                    dsWebMEnc.Dispose();
                    dsWebMEnc = null;
                }
            }
            catch { }

            // The encoder takes the output file name, the audio flag and the video bitrate, mode,
            // end usage and thread count from the current properties.
            dsWebMEnc = new DSWebMEncoder()
            {
                FilenameWebM = Output_Filename, 
                Audio_RecordAudio = Audio_RecordAudio,
                WebM_Bitrate = WebM_Video_Bitrate,
                WebM_Mode = WebM_Video_Mode,
                WebM_EndUsage = WebM_Video_EndUsage,
                WebM_Threads = WebM_Video_ThreadCount
            };
            
            // Audio encoder settings are applied only when audio is recorded; otherwise they keep
            // the encoder's own values.
            if (Audio_RecordAudio)
            {
                dsWebMEnc.AudioMode = WebM_Audio_Mode;
                dsWebMEnc.SetAudioQuality(WebM_Audio_Quality);
                dsWebMEnc.AudioAvgBitRate = WebM_Audio_AvgBitRate;
                dsWebMEnc.AudioMinBitRate = WebM_Audio_MinBitRate;
                dsWebMEnc.AudioMaxBitRate = WebM_Audio_MaxBitRate;
            }
            
            // If Init fails, nothing is connected and dsVideoOutputPin is kept. The graph is still
            // built below when no audio is recorded.
            if (dsWebMEnc.Init(dsSharedCaptureGraph))
            {
                InitWebMInterface(dsWebMEnc);
                ConnectWebMVideoInput(dsWebMEnc, dsSharedCaptureGraph, dsVideoOutputPin);
                // After the video pin has been connected into the encoder, it is released and
                // cleared so no later step tries to reuse it.
                ReleaseComObject(dsVideoOutputPin);
                dsVideoOutputPin = null;
            }

            // Without audio, video is the only input, so the WebM graph is built now. With audio,
            // AddWebMOutputAudio builds it after connecting the audio pin.
            if (!Audio_RecordAudio)
            {
                BuildWebMGraph(dsWebMEnc, dsSharedCaptureGraph);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddGMFBridgeSourcePart()
        {
            try
            {
                // Creates a new bridge controller, which is stored in dsGMFBridge for later bridge
                // steps.
                dsGMFBridge = (IGMFBridgeController)new GMFBridgeController();

                int ret;

                // The four capture modes each add a muxed video stream to the bridge.
                if (Mode == VFVideoCaptureMode.VideoCapture ||
                    Mode == VFVideoCaptureMode.ScreenCapture ||
                    Mode == VFVideoCaptureMode.DecklinkSourceCapture ||
                    Mode == VFVideoCaptureMode.IPCapture)
                {
                    // The first argument is true in this video block and false in the audio block
                    // below. A failure is only logged, and the method carries on.
                    ret = dsGMFBridge.AddStream(true, eFormatType.eMuxInputs, true);
                    if (ret != 0)
                    {
                        Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_add_GMF_bridge_video_stream);
                    }
                }

                // An audio stream is added when audio is recorded, or in AudioPreview mode.
                // AudioPreview is not one of the four modes above, so in that mode the bridge gets
                // only an audio stream.
                if (Audio_RecordAudio || Mode == VFVideoCaptureMode.AudioPreview)
                {
                    ret = dsGMFBridge.AddStream(false, eFormatType.eMuxInputs, true);
                    if (ret != 0)
                    {
                        Logger.Error((string)UnableToAddGmfAudioStreamText());
                    }
                }

                // A new wrapper receives the sink filter through its Filter field as the out
                // argument of InsertSinkFilter.
                dsGMFSourceGraphSink = new DSBaseFilter();

                ret = dsGMFBridge.InsertSinkFilter(dsFilterGraph, out dsGMFSourceGraphSink.Filter);
                if (ret != 0)
                {
                    Logger.Error((string)UnableToInsertGmfSinkFilterText());
                }
            }
            catch
            {
                // Any exception is logged and swallowed, so dsGMFBridge and dsGMFSourceGraphSink
                // may be left only partly set up.
                Logger.Error((string)UnexpectedGmfBridgeAddErrorText());
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AddGMFBridgeConnectVideoInput()
        {
            try
            {
                int ret;

                // Each branch connects to sink input 1 with the same call; IP capture is handled
                // in its own branch.
                if (Mode == VFVideoCaptureMode.VideoCapture
                    || Mode == VFVideoCaptureMode.ScreenCapture
                    || Mode == VFVideoCaptureMode.DecklinkSourceCapture)
                {
                    ret = dsGMFSourceGraphSink.ConnectInX(dsFilterGraph, 1, dsVideoOutputPin);
                    if (ret != 0)
                    {
                        Logger.Error((string)UnableToConnectGmfVideoOutputPinText());
                    }
                }
                else if (Mode == VFVideoCaptureMode.IPCapture)
                {
                    ret = dsGMFSourceGraphSink.ConnectInX(dsFilterGraph, 1, dsVideoOutputPin);
                    if (ret != 0)
                    {
                        Logger.Error((string)UnableToConnectGmfVideoOutputPinText());
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and not rethrown. Modes other than
                // the four listed do nothing here.
                LogError(Logger, nameof(AddGMFBridgeConnectVideoInput) + ": " + ex.Message);
            }
        }
        #endregion
    }
}
