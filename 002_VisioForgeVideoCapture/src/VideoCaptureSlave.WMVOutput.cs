/*
 * Builds the WMV encoder branch and the main video renderer of a DirectShow capture graph.
 * AddWMVOutputVideo disposes any earlier encoder, builds a new one from the class's WMV settings,
 * stores it in dsWMEnc, initializes it and connects the video output pin. AddWMVOutputAudio uses
 * that dsWMEnc, so it has to run after the video step, and attaches the main audio pin plus any
 * extra audio sources. A shared output pin that connects is released and its field set to null, so
 * later steps see it as used. AddVideoRenderer fills the screen settings from the host control and
 * then picks a renderer by capture mode.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DirectShowLib;

using NLog;

using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Add output audio
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWMVOutputAudio()
        {
            // A nonzero result is a failure; the main audio pin is then kept, and only a
            // successful connect releases it and clears the field.
            if (dsWMEnc.ConnectAudioIn(dsSharedCaptureGraph, dsAudioOutputPin) != 0)
            {
                Logger.Error(GetUnableToConnectWmvAudioToSourceMessage());
            }
            else
            {
                DSHelper.ReleaseCOM(dsAudioOutputPin);
                dsAudioOutputPin = null;
            }

            // Extra audio sources are wired only when at least one was added; each one gets its
            // own free audio input pin on the encoder.
            if (FAdditionalAudioCaptureDeviceInputs.Count > 0)
            {
                // With network streaming on, extra sources are reached through their tee filters
                // rather than through the capture inputs directly.
                if (Network_Streaming_Enabled)
                {
                    foreach (DSInfTee infTee in FAdditionalAudioCaptureDeviceTees)
                    {
                        IPin teeOutPin = null;
                        IPin encoderInPin = null;

                        // connect source
                        encoderInPin = DSHelper.GetFreePinWithMediaType(dsWMEnc.Filter, PinDirection.Input, MediaType.Audio);

                        // Connect runs from the tee's output pin to the encoder's input pin, from
                        // source to sink.
                        infTee.GetOutPin(2, out teeOutPin);
                        int status = dsFilterGraph.Connect(teeOutPin, encoderInPin);

                        // A failed connect is logged and the loop goes on to the next tee, so one
                        // bad source does not stop the others.
                        if (status != 0)
                        {
                            Logger.Error(GetUnableToConnectAdditionalAudioMessage());
                        }

                        // Both pins are released after every attempt, whether or not the connect
                        // worked.
                        DSHelper.ReleaseCOM(teeOutPin);
                        teeOutPin = null;
                        DSHelper.ReleaseCOM(encoderInPin);
                        encoderInPin = null;
                    }
                }
                else
                {
                    foreach (DSAudioInput input in FAdditionalAudioCaptureDeviceInputs)
                    {
                        IPin pinAudioSource = null;

                        IPin pinWMAudioInput = null;
                        // The source's output pin is looked up on each pass and released at the
                        // end of that pass.
                        input.FindOutput(out pinAudioSource);

                        pinWMAudioInput = DSHelper.GetFreePinWithMediaType(dsWMEnc.Filter, PinDirection.Input, MediaType.Audio);

                        int hr = dsFilterGraph.Connect(pinAudioSource, pinWMAudioInput);

                        // The error message ends with the input's name so the failing device can
                        // be told apart from the others.
                        if (hr != 0)
                        {
                            Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_connect_additional_audio_source_to_WMV_encoder + input.Name);
                        }

                        ReleaseComObject(pinAudioSource);
                        pinAudioSource = null;
                        DSHelper.ReleaseCOM(pinWMAudioInput);
                        pinWMAudioInput = null;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWMVOutputVideo()
        {
            // This count is reset to 1 on every rebuild, whatever it held before.
            WMV_External_Profile_Additional_Audio_Streams_Count = 1;

            // The class's own custom size is overwritten, not just the encoder's copy. For
            // example, a 1280x720 input replaces a custom 640x480 with 1280x720, and that value
            // stays after this call.
            if ((WMV_Custom_Video_SizeSameAsInput))
            {
                WMV_Custom_Video_Width = VideoInWidth;
                WMV_Custom_Video_Height = VideoInHeight;
            }

            // Any earlier encoder is cleared and disposed before a new one is made, and errors
            // from that teardown are ignored so the rebuild still goes ahead.
            try
            {
                if (dsWMEnc != null)
                {
                    dsWMEnc.Clear();
                    DisposeBaseFilter(dsWMEnc);
                    dsWMEnc = null;
                }
            }
            catch
            {
            }

            var encoder = new DSWMVEncoder { Name = @"WMVEncoder" };

            encoder.FileName = Output_Filename;

            // Every WMV setting is copied onto the new encoder, so changes made after this call do
            // not reach it until the next rebuild.
            encoder.WMV_Custom_Audio_Codec = WMV_Custom_Audio_Codec;
            encoder.WMV_Custom_Audio_Format = WMV_Custom_Audio_Format;
            encoder.WMV_Custom_Audio_Mode = WMV_Custom_Audio_Mode;
            encoder.WMV_Custom_Audio_PeakBitrate = WMV_Custom_Audio_PeakBitrate;
            encoder.WMV_Custom_Audio_PeakBufferSize = WMV_Custom_Audio_PeakBufferSize;
            encoder.WMV_Custom_Audio_LanguageID = WMV_Custom_Audio_LanguageID;
            encoder.WMV_Custom_Audio_StreamPresent = WMV_Custom_Audio_StreamPresent;
            encoder.WMV_Custom_Profile_Description = WMV_Custom_Profile_Description;
            encoder.WMV_Custom_Profile_Language = WMV_Custom_Profile_Language;
            encoder.WMV_Custom_Profile_Name = WMV_Custom_Profile_Name;
            encoder.WMV_Custom_Video_Buffer_Size = WMV_Custom_Video_Buffer_Size;
            encoder.WMV_Custom_Video_Buffer_UseDefault = WMV_Custom_Video_Buffer_UseDefault;
            encoder.WMV_Custom_Video_Codec = WMV_Custom_Video_Codec;
            encoder.WMV_Custom_Video_Bitrate = WMV_Custom_Video_Bitrate;
            encoder.WMV_Custom_Video_FrameRate = WMV_Custom_Video_FrameRate;
            encoder.WMV_Custom_Video_Height = WMV_Custom_Video_Height;
            encoder.WMV_Custom_Video_KeyFrameInterval = WMV_Custom_Video_KeyFrameInterval;
            encoder.WMV_Custom_Video_Mode = WMV_Custom_Video_Mode;
            encoder.WMV_Custom_Video_PeakBitRate = WMV_Custom_Video_PeakBitRate;
            encoder.WMV_Custom_Video_PeakBufferSizeSeconds = WMV_Custom_Video_PeakBufferSizeSeconds;
            encoder.WMV_Custom_Video_Quality = WMV_Custom_Video_Quality;
            encoder.WMV_Custom_Video_StreamPresent = WMV_Custom_Video_StreamPresent;
            encoder.WMV_Custom_Video_SizeSameAsInput = WMV_Custom_Video_SizeSameAsInput;
            encoder.WMV_Custom_Video_Smoothness = WMV_Custom_Video_Smoothness;
            encoder.WMV_Custom_Video_TVSystem = WMV_Custom_Video_TVSystem;
            encoder.WMV_Custom_Video_Width = WMV_Custom_Video_Width;
            encoder.WMV_External_Profile_File_Name = WMV_External_Profile_File_Name;
            encoder.WMV_Internal_Profile_Name = WMV_Internal_Profile_Name;
            encoder.WMV_Mode = WMV_Mode;
            encoder.WMV_V8_Profile_Name = WMV_V8_Profile_Name;

            encoder.WMVCustomProfile = FWMVProfile;
            encoder.WMVInternalProfilesData = FWMVInternalProfilesData;
            encoder.WMVInternalProfilesNames = FWMVInternalProfiles;
            encoder.WMV8Profiles = FWMV8Profiles;


            // Audio is encoded only when a main audio pin exists and audio recording is on. A
            // present pin with recording off gives a video-only file.
            encoder.AudioPresent = (dsAudioOutputPin != null) && Audio_RecordAudio;
            // The video stream depends only on whether a video output pin is still available.
            encoder.VideoPresent = dsVideoOutputPin != null;

            encoder.InputVideoWidth = VideoInWidth;
            encoder.InputVideoHeight = VideoInHeight;

            // The field is set before initialization, so the encoder stays in dsWMEnc even when
            // InitWmvEncoder fails and this method returns early.
            dsWMEnc = encoder;

            if (!InitWmvEncoder(dsWMEnc, dsSharedCaptureGraph))
            {
                return;
            }

            // Parameters are applied only after a successful init and before any pin is connected.
            dsWMEnc.ApplyParameters();

            if (dsWMEnc.VideoPresent)
            {
                int hr = dsWMEnc.ConnectVideoIn(dsSharedCaptureGraph, dsVideoOutputPin);

                // On failure the method returns with the video pin still held in dsVideoOutputPin.
                if (hr != 0)
                {
                    Logger.Error(GetUnableToConnectWmvVideoMessage());
                    return;
                }
                DSHelper.ReleaseCOM(dsVideoOutputPin);

                dsVideoOutputPin = null;
            }
        }

        /// <summary>
        /// Fill main video parameters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainScreenFillParameters()
        {
            // The screen object is created once and reused, so later calls only refresh its
            // settings.
            if (dsMainScreen == null)
            {
                dsMainScreen = new DSScreen();
            }

            // mainScreenParametersHandler is raised before the screen settings below are filled in, so a
            // listener sees the old values.
            if (mainScreenParametersHandler != null)
            {
                mainScreenParametersHandler(this, new EventArgs());
            }

            dsMainScreen.ForceRect = false;

            // With a host control, the renderer takes that control's size and window handle.
            // Without one, it gets a zero size and no window.
            if (FHost != null)
            {
                dsMainScreen.Width = FHost.Width;
                dsMainScreen.Height = FHost.Height;

                dsMainScreen.ScreenHandle = FHost.Handle;
            }
            else
            {
                dsMainScreen.Width = 0;
                dsMainScreen.Height = 0;

                dsMainScreen.ScreenHandle = IntPtr.Zero;
            }

            // Flip, stretch, zoom and deinterlace settings are copied on every call, so they
            // reflect the current property values.
            dsMainScreen.FlipHorizontal = Screen_Flip_Horizontal;
            dsMainScreen.FlipVertical = Screen_Flip_Vertical;
            dsMainScreen.Stretch = Screen_Stretch;
            dsMainScreen.ZoomRatio = FScreenZoomRatio;
            dsMainScreen.ZoomShiftX = FScreenZoomShiftX;
            dsMainScreen.ZoomShiftY = FScreenZoomShiftY;
            dsMainScreen.DeinterlaceMode = Video_Renderer_Deinterlace_Mode;
            dsMainScreen.DeinterlaceUseDefault = Video_Renderer_Deinterlace_UseDefault;
        }

        /// <summary>
        /// Add main screen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddVideoRenderer()
        {
            // Video handlers are added before the screen settings are filled, and filling them
            // raises the parameters event.
            AddVideoHandlers();

            MainScreenFillParameters();

            // The listed preview and capture modes all get the selected renderer sized to the
            // input video. The picture-in-picture device count is passed so the renderer can allow
            // for those extra streams.
            switch (Mode)
            {
                case VFVideoCaptureMode.VideoPreview:
                case VFVideoCaptureMode.VideoCapture:
                case VFVideoCaptureMode.ScreenPreview:
                case VFVideoCaptureMode.ScreenCapture:
                case VFVideoCaptureMode.IPPreview:
                case VFVideoCaptureMode.IPCapture:
                case VFVideoCaptureMode.BDAPreview:
                case VFVideoCaptureMode.BDACapture:
                    {
                        dsMainScreen.Renderer = Video_Renderer;

                        dsMainScreen.InputVideoWidth = VideoInWidth;
                        dsMainScreen.InputVideoHeight = VideoInHeight;

                        InitScreenRenderer(dsMainScreen, dsFilterGraph, FPIPDevices.Count);

                        // For the WPF renderer the renderer-ready event fires here, right after
                        // the renderer is set up.
                        if (Video_Renderer == VFVideoRenderer.WPF && wpfRendererReadyHandler != null)
                        {
                            wpfRendererReadyHandler(this, new EventArgs());
                        }
                    }

                    break;
                // Any other mode sets up no visible renderer. InitScreenNone is called only when
                // the video pin was not used by the encoder, which leaves that pin with a sink.
                default:
                    if (dsVideoOutputPin != null)
                    {
                        InitScreenNone(dsMainScreen, dsFilterGraph);
                    }

                    break;
            }
        }

        #endregion
    }
}
