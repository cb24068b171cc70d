/*
 * Builds the video-input end of a DirectShow filter graph for the slave capture object.
 * AddVideoCaptureSource or AddScreenCaptureSource creates the source filter and sets
 * dsVideoOutputPin. AddVideoEffects and AddVideoFilters each connect a new filter to that pin and,
 * on success, replace it with the new filter's output pin, so the pin is the moving tail of the
 * chain and must be set before they run. The methods share dsFilterGraph, dsVideoOutputPin and the
 * input width and height, and they log errors rather than throw for most failures. AddOpenCL
 * reports whether the OpenCL helper is ready and initializes it when it is not.
 */
using DirectShowLib;
using System;
using System.Windows.Forms;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// VideoCaptureSlave is used to create a video capture object to be slave to master object. Not designed to be used directly by developers.
    /// </summary>
    /// <remarks>For internal use only.</remarks>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        private void AddVideoCaptureSource()
        {
            Logger.Debug(ResourceStrings.StringTable.GetString(9374));

            // Both the current and the temporary source are torn down first so a rebuild never
            // leaves two device filters in the graph; the temporary one is replaced by an empty
            // source, which the device queries rebuild. Failures while clearing are swallowed so a
            // broken old source cannot block the new one.
            if (this.dsVidCap != null)
            {
                try
                {
                    this.dsVidCap.Clear();
                    this.dsVidCap.Dispose();
                    this.dsVidCap = null;
                }
                catch
                {
                }
            }

            if (dsTempVidCap != null)
            {
                try
                {
                    dsTempVidCap.Clear();
                    dsTempVidCap.Dispose();
                    dsTempVidCap = new DSVideoCaptureSource();
                }
                catch
                {
                }
            }

            // The new source is configured from the slave's properties before Init. Output_Format
            // is a single enum value, so at most one of the DV and MPEG direct-stream flags is
            // true, and the capture-mode flag is true only in VideoPreview mode.
            this.dsVidCap = new DSVideoCaptureSource();
            this.dsVidCap.DevicesProfiles = this.FDevicesProfiles;
            this.dsVidCap.Name = this.Video_CaptureDevice;
            this.dsVidCap.Path = this.Video_CaptureDevice_Path;
            SetVideoCaptureMode(this.dsVidCap, this.Mode == VFVideoCaptureMode.VideoPreview);
            SetDirectStreamDv(this.dsVidCap, this.Output_Format == VFVideoCaptureOutputFormat.DirectStream_DV);
            SetDirectStreamMpeg(this.dsVidCap, this.Output_Format == VFVideoCaptureOutputFormat.DirectStream_MPEG);
            this.dsVidCap.Filename = this.Output_Filename;
            this.dsVidCap.DVDecoderVideoResolution = this.DV_Decoder_Video_Resolution;
            this.dsVidCap.InternalMPEGEncoder = this.Video_CaptureDevice_InternalMPEGEncoder_Name;
            this.dsVidCap.MPEGAudioDecoder = this.MPEG_Audio_Decoder;
            this.dsVidCap.MPEGVideoDecoder = this.MPEG_Video_Decoder;

            // Init adds the device filter through the capture builder and returns the crossbar in
            // dsVideoCrossBar, which is null for devices without one.
            dsVidCap.Init(this.dsFilterGraph, this.dsCaptureBuilder, out this.dsVideoCrossBar);

            if (this.Debug_Mode)
            {
                Logger.Debug(GetVideoDeviceInitDoneMessage());
            }

            // Routes are applied in list order before InitDevice. The first exception stops the
            // remaining routes, and only one error is logged for the whole list.
            if (this.dsVideoCrossBar != null && this.FCrossbarConnections.Count > 0)
            {
                try
                {
                    for (int i = 0; i < this.FCrossbarConnections.Count; i++)
                    {
                        this.dsVideoCrossBar.Route(this.FCrossbarConnections[i].OutPin, this.FCrossbarConnections[i].InPin);
                    }
                }
                catch
                {
                    Logger.Error(Resources.Resources.Unable_to_apply_crossbar_properties);
                }
            }

            // InitDevice receives the requested capture format and returns the device's transport
            // interface in dsTransport.
            this.dsVidCap.InitDevice(this.dsFilterGraph, out this.dsTransport, this.Video_CaptureFormat);

            if (this.Debug_Mode)
            {
                Logger.Debug(GetVideoDeviceInitDeviceDoneMessage());
            }

            // DV sources take their input size here because the format step below skips DV
            // devices.
            if (this.dsVidCap.DVAvailable)
            {
                this.VideoInWidth = this.dsVidCap.VideoInWidth;
                this.VideoInHeight = this.dsVidCap.VideoInHeight;
            }

            this.dsVideoOutputPin = this.dsVidCap.GetOutPin();

            if (this.Debug_Mode)
            {
                Logger.Debug(GetWeGotVideoOutputPinMessage());
            }

            // If the source exposes no output pin, a fallback search runs and GetOutPin is tried
            // again. A failed search is only logged, so dsVideoOutputPin can still be null after
            // this block.
            if (this.dsVideoOutputPin == null)
            {
                if (!FindVideoSourceOutputPin(this.dsVidCap))
                {
                    Logger.Error(GetUnknownInputMediaFormatMessage());
                }

                this.dsVideoOutputPin = this.dsVidCap.GetOutPin();
            }

            // The `as` cast leaves dsCameraControl null when the device filter does not implement
            // IAMCameraControl.
            this.dsCameraControl = this.dsVidCap.dsVideoIn.Filter as IAMCameraControl;

            // The dropped-frames interface and the format are only handled in VideoPreview and
            // VideoCapture modes, and only when an output pin was found.
            if (this.Mode == VFVideoCaptureMode.VideoPreview || this.Mode == VFVideoCaptureMode.VideoCapture)
            {
                try
                {
                    if (this.dsVideoOutputPin != null)
                    {
                        this.dsVidCap.FindDroppedFramesIntf(dsCaptureBuilder, out dsDroppedFrames);

                        // Screen, DV and IP camera sources keep their own format. All other
                        // devices get the requested format, and then VideoInWidth and
                        // VideoInHeight are read back from the values the source reports after
                        // applying it.
                        if (this.dsVidCap.DeviceType != VFDeviceType.Screen &&
                            this.dsVidCap.DeviceType != VFDeviceType.DV &&
                            this.dsVidCap.DeviceType != VFDeviceType.IPCamera)
                        {
                            if (this.Debug_Mode)
                            {
                                Logger.Debug(Resources.Resources.Applying_video_format);
                            }

                            ApplyVideoSourceFormat(this.dsVidCap, this.Video_CaptureFormat, this.Video_CaptureFormat_UseBest, this.Video_FrameRate);

                            this.VideoInWidth = this.dsVidCap.VideoInWidth;
                            this.VideoInHeight = this.dsVidCap.VideoInHeight;

                            if (this.Debug_Mode)
                            {
                                Logger.Debug(GetDoneMessage());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so graph building continues with
                    // whatever pin and size were obtained.
                    Logger.Error(nameof(AddVideoCaptureSource) + ": " + ex.Message);
                }
            }
            else if (this.Mode == VFVideoCaptureMode.IPPreview || this.Mode == VFVideoCaptureMode.IPCapture)
            {
                // In IP modes the pin is searched directly on the device filter by direction and
                // video media type if the earlier lookups gave nothing.
                if (this.dsVideoOutputPin == null)
                {
                    this.dsVideoOutputPin = this.dsVidCap.dsVideoIn.FindPin(PinDirection.Output, MediaType.Video);
                }
            }

            Logger.Debug(Resources.Resources.VideoInputDoneLA);
        }

        /// <summary>
        /// Nothing is configured and dsVideoOutputPin is left untouched unless both initialization
        /// steps succeed. The closing log message is written in either case.
        /// </summary>
        private void AddScreenCaptureSource()
        {
            Logger.Debug(Resources.Resources.Create_Screencapture);

            this.dsScreenCapture = new DSScreenCapture();

            if (InitScreenCapture(this.dsScreenCapture, this.dsFilterGraph) && InitScreenCaptureInterface(this.dsScreenCapture))
            {
                // A negative index means no display was chosen. The index is then parsed from the
                // first screen's device name after removing a fixed prefix from the string table,
                // and Convert.ToInt32 throws if the remainder is not numeric.
                if (this.Screen_Capture_Display_Index < 0 && Screen.AllScreens.Length > 0)
                {
                    this.Screen_Capture_Display_Index = Convert.ToInt32(Screen.AllScreens[0].DeviceName.Replace(ResourceStrings.StringTable.GetString(9562), string.Empty));
                }

                this.dsScreenCapture.Framerate = this.Screen_Capture_FrameRate;
                this.dsScreenCapture.Grab = this.Screen_Capture_Grab_Mouse_Cursor;
                this.dsScreenCapture.FullScreen = this.Screen_Capture_FullScreen;
                SetScreenCaptureDisplayIndex(this.dsScreenCapture, this.Screen_Capture_Display_Index);
                this.dsScreenCapture.Left = this.Screen_Capture_Left;
                this.dsScreenCapture.Top = this.Screen_Capture_Top;
                this.dsScreenCapture.Right = this.Screen_Capture_Right;
                this.dsScreenCapture.Bottom = this.Screen_Capture_Bottom;
                // Update writes the capture size straight into the backing fields FVideoInWidth
                // and FVideoInHeight.
                this.dsScreenCapture.Update(out this.FVideoInWidth, out this.FVideoInHeight);

                // The previous pin's COM reference is released before the field is pointed at the
                // screen-capture output.
                DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                this.dsVideoOutputPin = null;
                this.dsScreenCapture.GetOut(out this.dsVideoOutputPin);
            }

            Logger.Debug(Resources.Resources.Connected_Screencapture);
        }

        /// <summary>
        /// Returns false when there is no OpenCL helper. It returns true if the helper is already
        /// initiated or Init succeeds. Exceptions are caught and turned into false with their own
        /// log message, so callers only need to check the result.
        /// </summary>
        private bool AddOpenCL()
        {
            bool result;

            try
            {
                if (this.dsOpenCL == null)
                {
                    result = false;
                }
                else if (IsOpenClInitiated(this.dsOpenCL))
                {
                    result = true;
                }
                else if (this.dsOpenCL.Init())
                {
                    result = true;
                }
                else
                {
                    Logger.Error(Resources.Resources.Unable_to_init_OpenCL);
                    result = false;
                }
            }
            catch
            {
                Logger.Error(GetUnableToInitOpenClMessage());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Inserts the effects filter after the current tail pin, then copies the motion-detection
        /// and chroma-key settings into it.
        /// </summary>
        private void AddVideoEffects()
        {
            Logger.Debug(Resources.Resources.Add_VEP);

            this.dsVideoEffects = new DSVideoEffectsPro();

            // If Init fails, everything below is skipped, including the pin swap and the settings.
            if (!this.dsVideoEffects.Init(this.dsFilterGraph))
            {
                Logger.Error(Resources.Resources.nable_to_add_Video_Effects_Pro_filter);
            }
            else
            {
                // A nonzero result counts as a failed connection. The tail pin is then kept
                // unchanged, but the configuration below still runs.
                if (this.dsVideoEffects.ConnectIn(this.dsFilterGraph, this.dsVideoOutputPin) != 0)
                {
                    Logger.Error(Resources.Resources.Unable_to_connect_video_effects_filter);
                }
                else
                {
                    ReleaseComObject(this.dsVideoOutputPin);
                    this.dsVideoOutputPin = null;
                    this.dsVideoEffects.GetOut(out this.dsVideoOutputPin);
                }

                this.dsVideoEffects.InitIntf();

                // Both branches enable the same effects. The OVR renderer or OpenCL additionally
                // subscribe FrameBufferCB32 for 32-bit frames, while every other case only gets
                // the 24-bit callback.
                if (this.Video_Renderer == VFVideoRenderer.OVR || this.OpenCL_Enabled)
                {
                    this.dsVideoEffects.SetEnabled(this.Video_Effects_Enabled, this.MotionDetection_Enabled, this.ChromaKey_Enabled, true, true);
                    this.dsVideoEffects.OnBufferEvent24 += new EventHandler<VideoFrameBufferEventArgs2>(FrameBufferCB24);
                    this.dsVideoEffects.OnBufferEvent32 += new EventHandler<VideoFrameBufferEventArgs2>(FrameBufferCB32);
                }
                else
                {
                    this.dsVideoEffects.SetEnabled(this.Video_Effects_Enabled, this.MotionDetection_Enabled, this.ChromaKey_Enabled, true, true);
                    this.dsVideoEffects.OnBufferEvent24 += new EventHandler<VideoFrameBufferEventArgs2>(FrameBufferCB24);
                }

                // The motion properties take effect only when Motion_Update is called after them.
                // The chroma properties follow the same pattern with Chroma_Update, so new
                // settings must be placed before the matching update call.
                this.dsVideoEffects.MotionAppHandle = IntPtr.Zero;
                this.dsVideoEffects.MotionEnabled = this.MotionDetection_Enabled;
                this.dsVideoEffects.MotionRed = this.MotionDetection_Compare_Red;
                this.dsVideoEffects.MotionGreen = this.MotionDetection_Compare_Green;
                this.dsVideoEffects.MotionBlue = this.MotionDetection_Compare_Blue;
                this.dsVideoEffects.MotionGreyscale = this.MotionDetection_Compare_Greyscale;
                this.dsVideoEffects.MotionCHLEnabled = this.MotionDetection_Highlight_Enabled;
                this.dsVideoEffects.MotionCHLThreshold = this.MotionDetection_Highlight_Threshold;
                this.dsVideoEffects.MotionCHLColor = this.MotionDetection_Highlight_Color;
                this.dsVideoEffects.MotionMWidth = this.MotionDetection_Matrix_Width;
                this.dsVideoEffects.MotionMHeight = this.MotionDetection_Matrix_Height;
                this.dsVideoEffects.MotionDelay = this.MotionDetection_FrameInterval;
                this.dsVideoEffects.MotionDropFramesEnabled = this.MotionDetection_DropFrames_Enabled;
                this.dsVideoEffects.MotionDropFramesThreshold = this.MotionDetection_DropFrames_Threshold;
                // Removing the handler before adding it keeps MotionCB subscribed only once if
                // this sequence runs again on the same instance.
                this.dsVideoEffects.OnMotionEvent -= new EventHandler<MotionDetectionInternalEventArgs>(MotionCB);
                this.dsVideoEffects.OnMotionEvent += new EventHandler<MotionDetectionInternalEventArgs>(MotionCB);
                this.dsVideoEffects.Motion_Update();
                this.dsVideoEffects.ChromaColor = this.FChromaKeyColor;
                this.dsVideoEffects.ChromaContrastHigh = this.FChromaKeyContrastHigh;
                this.dsVideoEffects.ChromaContrastLow = this.FChromaKeyContrastLow;
                this.dsVideoEffects.ChromaImageFilename = this.ChromaKey_ImageFilename;
                this.dsVideoEffects.Chroma_Update();
            }

            Logger.Debug(ResourceStrings.StringTable.GetString(9710));
        }

        /// <summary>
        /// For each configured name, the first device in dsFilters whose trimmed name matches is
        /// added and connected from its first input pin, and its first output pin becomes the new
        /// tail. Names with no matching device are skipped without a log entry. Every `break` ends
        /// the device search for that name only, so processing moves on to the next name.
        /// </summary>
        private void AddVideoFilters()
        {
            for (int i = 0; i < this.FVideoFilters.Count; i++)
            {
                IBaseFilter cFilter = null;

                foreach (DsDevice device in this.dsFilters)
                {
                    if (device.Name.Trim() == this.FVideoFilters[i].Trim())
                    {
                        // The filter is added under the moniker prefix followed by the configured
                        // name, untrimmed.
                        this.dsFilterGraph.AddSourceFilterForMoniker(device.Mon, null, Resources.Resources.MonikerPrefix + this.FVideoFilters[i], out cFilter);

                        if (cFilter == null)
                        {
                            Logger.Error(GetUnableToAddThirdPartyFilterMessage());
                            break;
                        }

                        IPin inPin = DsFindPin.ByDirection(cFilter, PinDirection.Input, 0);

                        if (inPin == null)
                        {
                            Logger.Error(Resources.Resources.Unable_to_get_3rd_party_DirectShow_filter_input_pin);
                            break;
                        }

                        // A nonzero result from Connect means failure. The filter is then removed
                        // and the tail pin is kept, so the next filter in the list attaches to the
                        // same pin. For example, with filters A, B and C where B fails, C is
                        // connected directly after A.
                        if (this.dsFilterGraph.Connect(this.dsVideoOutputPin, inPin) != 0)
                        {
                            Logger.Error(Resources.Resources.Unable_to_connect_3rd_party_DirectShow_filter);
                            ReleaseComObject(inPin);
                            this.dsFilterGraph.RemoveFilter(cFilter);
                            break;
                        }

                        // The old tail pin and the input pin are released only after a successful
                        // connection, because the graph now holds the link between them.
                        DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                        this.dsVideoOutputPin = null;
                        ReleaseComObject(inPin);

                        // The first output pin of the added filter becomes the upstream pin for
                        // the next filter or later graph stage. A missing pin is logged, and the
                        // field is left null.
                        this.dsVideoOutputPin = DsFindPin.ByDirection(cFilter, PinDirection.Output, 0);

                        if (this.dsVideoOutputPin == null)
                        {
                            Logger.Error(Resources.Resources.Unable_to_get_3rd_party_DirectShow_filter_output_pin);
                        }

                        break;
                    }
                }
            }
        }
    }
}
