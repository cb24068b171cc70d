/*
 * Builds a picture-in-picture compositor in the DirectShow capture graph, fed by the main video
 * output pin and by each configured extra source: a capture device, a screen capture or an IP
 * camera. AddPIPDevices connects the main pin to the compositor first, then wires each source in
 * list order to its own layer and input, and finally sizes the composed frame by the PIP mode. The
 * shared field dsVideoOutputPin is reused as a scratch pin for each source and ends up holding the
 * compositor's output, so later graph building continues from the composed video.
 * PIP_Sources_Clear empties the source list that AddPIPDevices reads.
 */
using DirectShowLib;
using System;
using System.Linq;

using VisioForge.MediaFramework.Classes;
using VisioForge.Types;

using VFIPHTTPCameraProtocol = VisioForge.MediaFramework.VisioForge.VFIPHTTPCameraProtocol;

namespace VisioForge.VideoCapture
{ 
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Wires every entry of FPIPDevices into a new DSPIPSource filter and replaces
        /// dsVideoOutputPin with that filter's output. It must run after the main video output pin
        /// exists and before anything downstream is connected to dsVideoOutputPin. Most failures
        /// log and return at once, which abandons the sources not yet wired and leaves
        /// dsVideoOutputPin not pointing at the compositor output. An IP camera whose source filter
        /// fails Init is skipped instead. An exception while wiring one source is swallowed and the
        /// loop moves on to the next source.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddPIPDevices()
        {
            IAMCrossbar crossbar = null;
            int outputWidth = 0;
            int outputHeight = 0;

            // The method returns without touching the graph unless this check passes.
            if (!SettingsResolver.FeatureFlags.eWgirByVv(24))
            {
                return;
            }

            try
            {
                // With no PIP sources, no compositor is created and dsVideoOutputPin stays the
                // main video output.
                if (this.FPIPDevices.Count > 0)
                {
                    try
                    {
                        this.dsPIP = new DSPIPSource();
                        if (!this.dsPIP.Init(this.dsFilterGraph))
                        {
                            Logger.Error((string)GetPipFilterInitError());
                            return;
                        }

                        this.dsPIP.InitIntf();
                        // Layer 0 holds the main video. It gets 255 in the slot that PIP layers
                        // fill from their Transparency, and no flipping.
                        this.dsPIP.SetLayerSettings(0, 255, false, false);
                        // In Overlay mode, the output frame keeps the main video size and the PIP
                        // layers are drawn on top of it. In the stacked modes, the running output
                        // size starts from the main video size and grows as each layer is placed.
                        if (this.PIP_Mode == VFPIPMode.Overlay)
                        {
                            this.dsPIP.SetLayerPosition(0, 0, 0, this.FVideoInWidth, this.FVideoInHeight);
                            this.dsPIP.SetOutputSettings(this.FVideoInWidth, this.FVideoInHeight, this.FPIPBGColor, this.FPIPBGImageFilename, this.Video_FrameRate);
                        }
                        else
                        {
                            this.dsPIP.SetLayerPosition(0, 0, 0, this.FVideoInWidth, this.FVideoInHeight);
                            outputWidth = this.VideoInWidth;
                            outputHeight = this.VideoInHeight;
                        }

                        // The main video pin is the compositor's first input. Layers after it use
                        // input index layer + 1.
                        int hr = ConnectPipFilterIn(this.dsPIP, this.dsFilterGraph, this.dsVideoOutputPin);
                        if (hr != 0)
                        {
                            LogError(Logger, Resources.Resources.Unable_to_connect_PIP_filter_to_video_output_pin);
                            return;
                        }

                        // The main pin is released and nulled once connected, so the field is free
                        // to act as a scratch pin for the sources below.
                        VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                        this.dsVideoOutputPin = null;

                        for (int pipSourcesCounter = 0; pipSourcesCounter < this.FPIPDevices.Count; pipSourcesCounter++)
                        {
                            try
                            {
                                VFPIP pip = this.FPIPDevices[pipSourcesCounter];

                                if (pip.SourceType == VFPIPSource.VideoCaptureDevice)
                                {
                                    // The device is prepared as a preview-only source. Capture
                                    // mode, DV and MPEG direct streams, the output filename and
                                    // the internal MPEG encoder are all switched off, while the
                                    // decoders are copied from this instance.
                                    SetVideoSourceName(pip.dsVidCapDevice, pip.Video_Capture_Device_Name);
                                    pip.dsVidCapDevice.DevicesProfiles = this.FDevicesProfiles;
                                    pip.dsVidCapDevice.VideoCaptureMode = false;
                                    SetDirectStreamDv(pip.dsVidCapDevice, false);
                                    SetDirectStreamMpeg(pip.dsVidCapDevice, false);
                                    pip.dsVidCapDevice.Filename = string.Empty;
                                    pip.dsVidCapDevice.DVDecVideoRes = this.DV_Decoder_Video_Resolution;
                                    SetInternalMpegEncoder(pip.dsVidCapDevice, string.Empty);
                                    SetMpegAudioDecoder(pip.dsVidCapDevice, this.MPEG_Audio_Decoder);
                                    pip.dsVidCapDevice.MPEGVideoDecoder = this.MPEG_Video_Decoder;

                                    // Init hands back a crossbar interface that is not needed
                                    // here, so it is released at once.
                                    if (pip.dsVidCapDevice.Init(this.dsFilterGraph, this.dsCaptureBuilder, out crossbar))
                                    {
                                        ReleaseComObject(crossbar);
                                        crossbar = null;

                                        IAMExtTransport extTransport;
                                        // A failed format setup is only logged. The device is
                                        // still wired in with whatever format it has.
                                        if (pip.dsVidCapDevice.InitDevice(this.dsFilterGraph, out extTransport, (string)GetPipCaptureDeviceFormat(pip)))
                                        {
                                            ApplyVideoSourceFormat(pip.dsVidCapDevice, pip.Video_Capture_Device_Format, pip.Video_Capture_Device_UseBestFormat, pip.Video_Capture_Device_FrameRate);
                                        }
                                        else
                                        {
                                            Logger.Error(Resources.Resources.Unable_to_apply_PIP_device_video_format);
                                        }

                                        VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(extTransport);
                                        extTransport = null;
                                    }
                                    else
                                    {
                                        Logger.Error(string.Concat(Resources.Resources.Unable_to_init_PIP_device, SettingsResolver.FeatureFlags.ehvtq2H0N(60), GetVideoSourceName(pip.dsVidCapDevice)));
                                    }

                                    // If the device did not expose its output pin during init, the
                                    // pin is searched for. If it is still missing, the device is
                                    // cleared and the whole method stops.
                                    if (GetVideoOutputPin(pip.dsVidCapDevice) == null)
                                    {
                                        FindVideoSourceOutputPin(pip.dsVidCapDevice);
                                    }

                                    if (pip.dsVidCapDevice.dsVideoOutputPin == null)
                                    {
                                        LogError(Logger, Resources.Resources.Unable_to_find_PIP_device_video_output_pin);
                                        pip.dsVidCapDevice.Clear();
                                        return;
                                    }

                                    // Source i uses layer i + 1 and compositor input i + 2. This
                                    // keeps layer 0 and the first input for the main video.
                                    this.dsPIP.SetLayerSettings(pipSourcesCounter + 1, pip.Transparency, pip.FlipX, pip.FlipY);
                                    if (this.PIP_Mode == VFPIPMode.Overlay)
                                    {
                                        this.dsPIP.SetLayerPosition(pipSourcesCounter + 1, pip.Left, pip.Top, pip.Width, pip.Height);
                                    }
                                    else
                                    {
                                        // In the stacked modes, the configured Width and Height
                                        // are replaced by the device's native size, which the
                                        // layout pass below reads.
                                        pip.Width = GetVideoSourceInWidth(pip.dsVidCapDevice);
                                        pip.Height = pip.dsVidCapDevice.VideoInHeight;
                                    }

                                    hr = this.dsPIP.ConnectInX(this.dsFilterGraph, pipSourcesCounter + 2, (IPin)GetVideoOutputPin(pip.dsVidCapDevice));
                                    if (hr != 0)
                                    {
                                        LogError(Logger, Resources.Resources.Unable_to_connect_PIP_filter_to_Video_Capture_Source + (string)GetVideoSourceName(pip.dsVidCapDevice));
                                        return;
                                    }

                                    // This resets the shared scratch pin before the next source.
                                    // The device's own pin was passed directly and is not stored
                                    // in this field.
                                    ReleaseComObject(this.dsVideoOutputPin);
                                    this.dsVideoOutputPin = null;
                                }
                                else if (pip.SourceType == VFPIPSource.ScreenCapture)
                                {
                                    // The capture rectangle, frame rate, display, full-screen flag
                                    // and cursor grabbing are copied from the PIP entry before the
                                    // screen filter is initialised.
                                    SetScreenCaptureBottom(pip.dsScreenSource, GetPipScreenBottom(pip));
                                    pip.dsScreenSource.FrameRate = GetPipScreenFrameRate(pip);
                                    SetScreenCaptureFullScreen(pip.dsScreenSource, GetPipScreenFullScreen(pip));
                                    SetScreenCaptureGrabMouseCursor(pip.dsScreenSource, pip.Screen_Capture_Grab_Mouse_Cursor);
                                    pip.dsScreenSource.Left = pip.Screen_Capture_Left;
                                    SetScreenCaptureRight(pip.dsScreenSource, pip.Screen_Capture_Right);
                                    pip.dsScreenSource.Top = pip.Screen_Capture_Top;
                                    pip.dsScreenSource.DisplayIndex = pip.Screen_Capture_DisplayIndex;

                                    // An init failure here is only logged. The code still asks the
                                    // filter for its output pin and tries to connect it.
                                    if (InitScreenCapture(pip.dsScreenSource, this.dsFilterGraph))
                                    {
                                        if (InitScreenCaptureInterface(pip.dsScreenSource))
                                        {
                                            int screenWidth;
                                            int screenHeight;
                                            // Update reports the screen size, but this method does
                                            // not use that size. Layer sizing comes from the pin
                                            // format or from the PIP entry.
                                            pip.dsScreenSource.Update(out screenWidth, out screenHeight);
                                        }
                                        else
                                        {
                                            Logger.Error(Resources.Resources.Unable_to_get_filter_interface_for_PIP_screen_source);
                                        }
                                    }
                                    else
                                    {
                                        LogError(Logger, GetPipScreenInitError());
                                    }

                                    this.dsPIP.SetLayerSettings(pipSourcesCounter + 1, pip.Transparency, pip.FlipX, pip.FlipY);

                                    IPin pPIPOutputPin;
                                    pip.dsScreenSource.GetOut(out pPIPOutputPin);

                                    if (this.PIP_Mode != VFPIPMode.Overlay)
                                    {
                                        int videoInWidth;
                                        int videoInHeight;
                                        // In the stacked modes, the layer size is taken from the
                                        // video format on the screen filter's output pin.
                                        VisioForge.MediaFramework.DS.DSHelper.GetPinVideoInfo(pPIPOutputPin, out videoInWidth, out videoInHeight);
                                        pip.Width = videoInWidth;
                                        pip.Height = videoInHeight;
                                    }
                                    else
                                    {
                                        this.dsPIP.SetLayerPosition(pipSourcesCounter + 1, pip.Left, pip.Top, pip.Width, pip.Height);
                                    }

                                    LogPinInfo(pPIPOutputPin);

                                    hr = this.dsPIP.ConnectInX(this.dsFilterGraph, pipSourcesCounter + 2, pPIPOutputPin);

                                    // The local pin reference is released right after the connect
                                    // attempt, whether or not it succeeded, so no COM reference is
                                    // left behind on either path.
                                    VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(pPIPOutputPin);
                                    pPIPOutputPin = null;

                                    if (hr != 0)
                                    {
                                        Logger.Error(Resources.Resources.Unable_to_connect_PIP_filter_to_Screen_Capture_Source);
                                        return;
                                    }

                                    ReleaseComObject(this.dsVideoOutputPin);
                                    this.dsVideoOutputPin = null;
                                }
                                else if (pip.SourceType == VFPIPSource.IPCamera)
                                {
                                    // A URL that is empty after trimming stops the whole method,
                                    // not just this source.
                                    if ((string)TrimString(pip.IP_Camera_URL) == string.Empty)
                                    {
                                        LogError(Logger, GetIpCameraUrlError());
                                        return;
                                    }

                                    pip.dsIPSource.SourceType = GetPipIpCameraType(pip);
                                    SetNetworkSourceUrl(pip.dsIPSource, pip.IP_Camera_URL);
                                    pip.dsIPSource.UseFFMPEG = pip.IP_Camera_FFMPEG_Capture;

                                    // When the IP source filter cannot be initialised, this source
                                    // is skipped and the loop continues. It gets no layer
                                    // connection.
                                    if (!pip.dsIPSource.Init(this.dsFilterGraph))
                                    {
                                        continue;
                                    }

                                    // Login, password and requested size are applied only when the
                                    // camera type maps to one of the five listed protocols. Any
                                    // other type keeps the filter's defaults.
                                    bool knownSource = true;
                                    switch (GetPipIpCameraType(pip))
                                    {
                                        case VFIPSource.Auto:
                                            pip.dsIPSource.Protocol = VFIPHTTPCameraProtocol.AUTO;
                                            break;
                                        case VFIPSource.HTTP:
                                            pip.dsIPSource.Protocol = VFIPHTTPCameraProtocol.HTTP;
                                            break;
                                        case VFIPSource.RTSP:
                                            pip.dsIPSource.Protocol = VFIPHTTPCameraProtocol.RTSP;
                                            break;
                                        case VFIPSource.MMS:
                                            pip.dsIPSource.Protocol = VFIPHTTPCameraProtocol.MMS;
                                            break;
                                        case VFIPSource.RTMP:
                                            pip.dsIPSource.Protocol = VFIPHTTPCameraProtocol.RTMP;
                                            break;
                                        default:
                                            knownSource = false;
                                            break;
                                    }

                                    if (knownSource)
                                    {
                                        pip.dsIPSource.Username = (string)GetPipIpCameraLogin(pip);
                                        pip.dsIPSource.Password = pip.IP_Camera_Password;
                                        pip.dsIPSource.VideoWidth = pip.IP_Camera_Width;
                                        pip.dsIPSource.VideoHeight = pip.IP_Camera_Height;
                                    }

                                    if (pip.dsIPSource.InitIntf())
                                    {
                                        ApplyNetworkSource(pip.dsIPSource);

                                        // The camera's video output pin is stored in the shared
                                        // field. Any reference left in that field is released
                                        // first so it is not leaked.
                                        VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                                        this.dsVideoOutputPin = pip.dsIPSource.GetFreePinByMediaType(PinDirection.Output, MediaType.Video);
                                        if (this.dsVideoOutputPin == null)
                                        {
                                            Logger.Error(Resources.Resources.Unable_to_get_IP_camera_output_video_pin__Please_contact_support);
                                            return;
                                        }

                                        // The camera's video is routed through an extra filter
                                        // from the legacy DirectShow category before it reaches
                                        // the compositor. That filter is kept on the PIP entry in
                                        // dsIPColorConv.
                                        DSCatFilter dsPIPColorConv = new DSCatFilter();
                                        SetCatFilterName(dsPIPColorConv, SettingsResolver.FeatureFlags.ehvtq2H0N(68));
                                        SetSimpleBaseFilterName(dsPIPColorConv, SettingsResolver.FeatureFlags.ehvtq2H0N(114));
                                        SetCatFilterCategory(dsPIPColorConv, FilterCategory.LegacyAmFilterCategory);
                                        pip.dsIPColorConv = dsPIPColorConv;

                                        InitCatFilter(pip.dsIPColorConv, this.dsFilterGraph);

                                        hr = pip.dsIPColorConv.ConnectIn(this.dsFilterGraph, this.dsVideoOutputPin);
                                        if (hr != 0)
                                        {
                                            LogError(Logger, Resources.Resources.Unable_to_connect_IP_camera_output_video_pin_to_Color_Space_filter__Please_contact_support);
                                            return;
                                        }

                                        VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(this.dsVideoOutputPin);
                                        // After this call, the shared field holds the extra
                                        // filter's output pin instead of the camera pin. That pin
                                        // is the one sized and connected below.
                                        pip.dsIPColorConv.GetOut(out this.dsVideoOutputPin);
                                    }
                                    else
                                    {
                                        // If the interface init fails, only a log entry is
                                        // written. The code still tries to size and connect
                                        // whatever dsVideoOutputPin holds.
                                        LogError(Logger, Resources.Resources.Unable_to_init_IP_capture_source_filter_interface);
                                    }

                                    this.dsPIP.SetLayerSettings(pipSourcesCounter + 1, pip.Transparency, pip.FlipX, pip.FlipY);
                                    if (this.PIP_Mode != VFPIPMode.Overlay)
                                    {
                                        int videoInWidth;
                                        int videoInHeight;
                                        VisioForge.MediaFramework.DS.DSHelper.GetPinVideoInfo(this.dsVideoOutputPin, out videoInWidth, out videoInHeight);
                                        pip.Width = videoInWidth;
                                        pip.Height = videoInHeight;
                                    }
                                    else
                                    {
                                        this.dsPIP.SetLayerPosition(pipSourcesCounter + 1, pip.Left, pip.Top, pip.Width, pip.Height);
                                    }

                                    // The pin is released and nulled before the result is checked,
                                    // so it is dropped on both success and failure.
                                    hr = this.dsPIP.ConnectInX(this.dsFilterGraph, pipSourcesCounter + 2, this.dsVideoOutputPin);

                                    ReleaseComObject(this.dsVideoOutputPin);
                                    this.dsVideoOutputPin = null;

                                    if (hr != 0)
                                    {
                                        Logger.Error(string.Concat(GetPipConnectError(), pip.dsIPSource.URL));
                                        return;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        // This is the stacked layout pass. Each layer is placed after the previous
                        // one, starting from the main video's size. Vertical example: with a
                        // 640x480 main video and layers of 320x240 and 800x600, layer 1 goes at
                        // (0,480) and layer 2 at (0,720). The output becomes 800 wide, the widest
                        // layer, and 480+240+600 = 1320 high. Horizontal mode does the same along
                        // the x axis and keeps the tallest height.
                        if (this.PIP_Mode != VFPIPMode.Overlay)
                        {
                            for (int pipSourcesCounter = 0; pipSourcesCounter < this.FPIPDevices.Count; pipSourcesCounter++)
                            {
                                try
                                {
                                    VFPIP pip = this.FPIPDevices[pipSourcesCounter];

                                    if (this.PIP_Mode == VFPIPMode.Vertical)
                                    {
                                        // Vertical stacking places the layer at x = 0 below
                                        // everything so far and widens the output if this layer is
                                        // wider.
                                        this.dsPIP.SetLayerPosition(pipSourcesCounter + 1, 0, outputHeight, pip.Width, pip.Height);
                                        outputHeight += pip.Height;

                                        if (pip.Width > outputWidth)
                                        {
                                            outputWidth = pip.Width;
                                        }
                                    }
                                    else if (this.PIP_Mode == VFPIPMode.Horizontal)
                                    {
                                        // Horizontal stacking places the layer at y = 0 to the
                                        // right of everything so far and raises the output height
                                        // if this layer is taller.
                                        this.dsPIP.SetLayerPosition(pipSourcesCounter + 1, outputWidth, 0, pip.Width, pip.Height);
                                        outputWidth += pip.Width;

                                        if (pip.Height > outputHeight)
                                        {
                                            outputHeight = pip.Height;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // The composed size is written back to FVideoInWidth and
                            // FVideoInHeight, so the rest of the graph sees the compositor's frame
                            // size rather than the main video's.
                            this.dsPIP.SetOutputSettings(outputWidth, outputHeight, this.FPIPBGColor, this.FPIPBGImageFilename, this.Video_FrameRate);
                            this.FVideoInWidth = outputWidth;
                            this.FVideoInHeight = outputHeight;
                        }

                        // A custom output size (PIP_CustomOutputSize_Set) replaces the one set above.
                        if (this.FPIPCustomWidth > 0 && this.FPIPCustomHeight > 0)
                        {
                            // The custom size replaces whichever size was set above, in every
                            // mode, and becomes the reported input size too. It applies only when
                            // both dimensions are positive.
                            this.dsPIP.SetOutputSettings(this.FPIPCustomWidth, this.FPIPCustomHeight, this.FPIPBGColor, this.FPIPBGImageFilename, this.Video_FrameRate);
                            this.FVideoInWidth = this.FPIPCustomWidth;
                            this.FVideoInHeight = this.FPIPCustomHeight;
                        }

                        // From here on, dsVideoOutputPin is the compositor output, and the rest of
                        // the graph is built from it.
                        this.dsPIP.GetOut(out this.dsVideoOutputPin);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions outside the per-source loop are logged with the method name
                        // as a prefix rather than rethrown.
                        LogError(Logger, nameof(AddPIPDevices) + ": " + ex.Message);
                    }
                }
            }
            catch
            {
            }

            ReleaseComObject(crossbar);
        }

        /// <summary>
        /// Passes the PIP source list to ClearPipList. When the list is empty, AddPIPDevices builds
        /// no compositor and leaves the main output pin in place.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PIP_Sources_Clear()
        {
            ClearPipList(this.FPIPDevices);
        }
    } 
}
