/*
 * Builds the IP-camera part of a DirectShow capture graph and the LAME MP3 encoder stage.
 * AddIPCameraSource configures a network source filter from the IP_Camera_* settings and adds it
 * to dsFilterGraph. It then chains an optional video decoder, a colour-conversion filter and an
 * optional audio decoder, leaving the last free output pins in dsVideoOutputPin and
 * dsAudioOutputPin for later stages. AddIPCameraSourceDirectCapture configures a separate source
 * that writes straight to Output_Filename through a muxer instead of exposing pins. AddLAMEOutput
 * consumes dsAudioOutputPin in dsSharedCaptureGraph and, unless dumping, puts the encoder's output
 * pin in its place.
 */
namespace VisioForge.VideoCapture
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    using DirectShowLib;

    using VisioForge.MediaFramework.Classes;
    using VisioForge.MediaFramework.DS;
    using VisioForge.MediaFramework.VisioForge;
    using VisioForge.Types;

    #region Public Classes

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Methods

        /// <summary>
        /// The add ip camera source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddIPCameraSource()
        {
            // An empty URL logs an error and returns before anything is added to dsFilterGraph;
            // dsIPHTTPCam then refers to the new, unconfigured object and no pins are set.
            dsIPHTTPCam = new DSNetworkSource();
            if (string.IsNullOrEmpty(this.IP_Camera_URL))
            {
                LogError(Logger, Resources.Resources.IP_Camera_URL_is_incorrect);
                return;
            }

            // Source type, URL, FFmpeg use and debug settings are set before InitNetworkSource
            // adds the filter to the graph; protocol and credentials are set only after that step
            // succeeds.
            dsIPHTTPCam.SourceType = this.IP_Camera_Type;
            SetNetworkSourceUrl(dsIPHTTPCam, this.IP_Camera_URL);
            SetNetworkUseFFmpeg(dsIPHTTPCam, this.IP_Camera_FFMPEG_Capture);
            dsIPHTTPCam.DebugEnabled = this.IP_Camera_Debug_Enabled;
            dsIPHTTPCam.DebugFilename = this.IP_Camera_Debug_Filename;
            if (!InitNetworkSource(dsIPHTTPCam, dsFilterGraph))
            {
                // The message is built by concatenation: the add-filter error text, then "(", the
                // camera type's enum name such as H264_RTSP, then ")".
                Logger.Error(string.Concat(new object[] { GetIpCaptureAddFilterError(), '(', this.IP_Camera_Type, ')' }));
                return;
            }

            // Each camera type maps to one protocol: MJPEG_FFMPEG to HTTP_MJPEG, ASF_RTSP to
            // RTSP_HTTP, H264_RTSP to RTSP_TCP, MJPEG to MJPEG, and DVSINPUT to DV_Source. Each
            // case also copies login, password, width and height, some through setter helpers and
            // some by direct assignment. A type not listed leaves protocol and credentials unset.
            switch (this.IP_Camera_Type)
            {
                case VFIPSource.MJPEG_FFMPEG:
                    SetNetworkSourceProtocol(dsIPHTTPCam, VFIPHTTPCameraProtocol.HTTP_MJPEG);
                    SetNetworkSourceUsername(dsIPHTTPCam, this.IP_Camera_Login);
                    SetNetworkSourcePassword(dsIPHTTPCam, this.IP_Camera_Password);
                    SetNetworkSourceVideoWidth(dsIPHTTPCam, this.IP_Camera_Width);
                    dsIPHTTPCam.VideoHeight = this.IP_Camera_Height;
                    break;
                case VFIPSource.ASF_RTSP:
                    dsIPHTTPCam.Protocol = VFIPHTTPCameraProtocol.RTSP_HTTP;
                    dsIPHTTPCam.Username = this.IP_Camera_Login;
                    SetNetworkSourcePassword(dsIPHTTPCam, this.IP_Camera_Password);
                    SetNetworkSourceVideoWidth(dsIPHTTPCam, this.IP_Camera_Width);
                    SetNetworkSourceVideoHeight(dsIPHTTPCam, this.IP_Camera_Height);
                    break;
                case VFIPSource.H264_RTSP:
                    dsIPHTTPCam.Protocol = VFIPHTTPCameraProtocol.RTSP_TCP;
                    SetNetworkSourceUsername(dsIPHTTPCam, this.IP_Camera_Login);
                    SetNetworkSourcePassword(dsIPHTTPCam, this.IP_Camera_Password);
                    dsIPHTTPCam.VideoWidth = this.IP_Camera_Width;
                    SetNetworkSourceVideoHeight(dsIPHTTPCam, this.IP_Camera_Height);
                    break;
                case VFIPSource.MJPEG:
                    SetNetworkSourceProtocol(dsIPHTTPCam, VFIPHTTPCameraProtocol.MJPEG);
                    SetNetworkSourceUsername(dsIPHTTPCam, this.IP_Camera_Login);
                    dsIPHTTPCam.Password = this.IP_Camera_Password;
                    dsIPHTTPCam.VideoWidth = this.IP_Camera_Width;
                    SetNetworkSourceVideoHeight(dsIPHTTPCam, this.IP_Camera_Height);
                    break;
                case VFIPSource.DVSINPUT:
                    dsIPHTTPCam.Protocol = VFIPHTTPCameraProtocol.DV_Source;
                    SetNetworkSourceUsername(dsIPHTTPCam, this.IP_Camera_Login);
                    dsIPHTTPCam.Password = this.IP_Camera_Password;
                    dsIPHTTPCam.VideoWidth = this.IP_Camera_Width;
                    dsIPHTTPCam.VideoHeight = this.IP_Camera_Height;
                    break;
            }

            // InitIntf must succeed before ApplyNetworkSource pushes the settings. On failure the
            // method returns before any pin lookup, so both pin fields keep their earlier values.
            if (!dsIPHTTPCam.InitIntf())
            {
                Logger.Error((string)ConcatStrings(new object[] { Resources.Resources.Unable_to_init_IP_capture_source_filter_interface, '(', this.IP_Camera_Type, ')' }));
                return;
            }

            ApplyNetworkSource(dsIPHTTPCam);
            // The previous video pin is released before the field is overwritten, so its COM
            // reference is not kept. The audio pin is looked up only when IP_Camera_Audio_Capture
            // is set; otherwise dsAudioOutputPin is left as it was.
            ReleaseComObject(dsVideoOutputPin);
            dsVideoOutputPin = (IPin)FindFreePinByMediaType(dsIPHTTPCam, PinDirection.Output, MediaType.Video);
            if (this.IP_Camera_Audio_Capture)
            {
                DSHelper.ReleaseCOM(dsAudioOutputPin);
                dsAudioOutputPin = (IPin)FindFreePinByMediaType(dsIPHTTPCam, PinDirection.Output, MediaType.Audio);
            }

            // The method continues when at least one usable pin exists. With audio capture off, a
            // missing video pin aborts. With audio capture on, it aborts only if both the video
            // and the audio pin are missing.
            if (dsVideoOutputPin == null && (!this.IP_Camera_Audio_Capture || dsAudioOutputPin == null))
            {
                LogError(Logger, GetIpCameraVideoPinError());
                return;
            }

            if (dsVideoOutputPin != null)
            {
                // A named decoder is inserted only when FFmpeg capture is off and Video_Decoder is
                // non-empty. Connection is tried by video media type first, then through
                // ConnectPipFilterIn; whichever succeeds, dsVideoOutputPin moves to the decoder's
                // video output. If Init or both connects fail, the error is logged and the source
                // pin stays in use.
                if (!this.IP_Camera_FFMPEG_Capture && !IsStringNullOrEmpty(this.Video_Decoder))
                {
                    dsVideoDecoder = new DSCatFilter
                    {
                        FilterCategory = FilterCategory.LegacyAmFilterCategory,
                        FilterName = this.Video_Decoder
                    };
                    if (!dsVideoDecoder.Init(dsFilterGraph))
                    {
                        Logger.Error(Resources.Resources.Unable_to_create_video_decoder_filter);
                    }
                    else if (dsVideoDecoder.ConnectInByMediaType(dsFilterGraph, dsVideoOutputPin, MediaType.Video) == 0)
                    {
                        DSHelper.ReleaseCOM(dsVideoOutputPin);
                        dsVideoOutputPin = (IPin)FindFreePinByMediaType(dsVideoDecoder, PinDirection.Output, MediaType.Video);
                    }
                    else if (ConnectPipFilterIn(dsVideoDecoder, dsFilterGraph, dsVideoOutputPin) != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_connect_video_decoder_to_IP_camera);
                    }
                    else
                    {
                        ReleaseComObject(dsVideoOutputPin);
                        dsVideoOutputPin = dsVideoDecoder.GetFreePinByMediaType(PinDirection.Output, MediaType.Video);
                    }
                }

                // The configured size is used only when both dimensions are non-zero. For example,
                // width 1280 with height 0 falls through to reading the size from the current
                // output pin, which is the decoder's output after a successful decoder connection.
                if ((this.IP_Camera_Height != 0) && (this.IP_Camera_Width != 0))
                {
                    this.FVideoInWidth = this.IP_Camera_Width;
                    this.FVideoInHeight = this.IP_Camera_Height;
                }
                else
                {
                    DSHelper.GetPinVideoInfo(dsVideoOutputPin, out this.FVideoInWidth, out this.FVideoInHeight);
                }

                dsColorConv = new DSCatFilter();
                // The same string is passed both to the simple base filter name helper and to
                // FilterName, and the filter is searched for in the legacy filter category. The
                // Init result is not checked; only a failed connect is logged.
                string colorConverterName = "1643e180-90f5-11ce-97d5-00aa0055595a";
                SetSimpleBaseFilterName(dsColorConv, colorConverterName);
                dsColorConv.FilterName = colorConverterName;
                dsColorConv.FilterCategory = FilterCategory.LegacyAmFilterCategory;
                dsColorConv.Init(dsFilterGraph);
                // On a successful connection the output pin advances to the converter's output;
                // otherwise the error is logged and dsVideoOutputPin remains the pin from before
                // the converter.
                if (dsColorConv.ConnectIn(dsFilterGraph, dsVideoOutputPin) == 0)
                {
                    DSHelper.ReleaseCOM(dsVideoOutputPin);
                    dsColorConv.GetOut(out dsVideoOutputPin);
                }
                else
                {
                    LogError(Logger, GetColorConverterConnectError());
                }
            }

            // Audio decoding is skipped when there is no audio pin, when FFmpeg capture is on, or
            // when Audio_Decoder is empty; in those cases the audio pin found on the source is
            // left as the output.
            if (dsAudioOutputPin == null || this.IP_Camera_FFMPEG_Capture || string.IsNullOrEmpty(this.Audio_Decoder))
            {
                return;
            }

            dsAudioDecoder = new DSCatFilter
            {
                FilterCategory = FilterCategory.LegacyAmFilterCategory
            };
            SetCatFilterName(dsAudioDecoder, this.Audio_Decoder);
            if (!InitCatFilter(dsAudioDecoder, dsFilterGraph))
            {
                LogError(Logger, GetAudioDecoderCreateError());
                return;
            }

            // Uses the same two-step connection as the video decoder: first by audio media type,
            // then a plain ConnectIn. On success dsAudioOutputPin becomes the decoder's free audio
            // output; if both fail, the source audio pin is kept.
            if (dsAudioDecoder.ConnectInByMediaType(dsFilterGraph, dsAudioOutputPin, MediaType.Audio) == 0)
            {
                DSHelper.ReleaseCOM(dsAudioOutputPin);
                dsAudioOutputPin = dsAudioDecoder.GetFreePinByMediaType(PinDirection.Output, MediaType.Audio);
            }
            else if (dsAudioDecoder.ConnectIn(dsFilterGraph, dsAudioOutputPin) != 0)
            {
                LogError(Logger, GetAudioDecoderConnectError());
            }
            else
            {
                ReleaseComObject(dsAudioOutputPin);
                dsAudioOutputPin = (IPin)FindFreePinByMediaType(dsAudioDecoder, PinDirection.Output, MediaType.Audio);
            }
        }

        /// <summary>
        ///     The add ip camera source direct capture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddIPCameraSourceDirectCapture()
        {
            // Here the source writes the stream itself instead of exposing pins to this graph, so
            // dsVideoOutputPin and dsAudioOutputPin are not touched. FFmpeg is turned off here
            // whatever IP_Camera_FFMPEG_Capture says.
            this.dsIPHTTPCamDirectCapture = new DSNetworkSource();
            if (IsStringNullOrEmpty(this.IP_Camera_URL))
            {
                Logger.Error(Resources.Resources.IP_Camera_URL_is_incorrect);
                return;
            }

            this.dsIPHTTPCamDirectCapture.SourceType = this.IP_Camera_Type;
            SetNetworkSourceUrl(this.dsIPHTTPCamDirectCapture, this.IP_Camera_URL);
            SetNetworkUseFFmpeg(this.dsIPHTTPCamDirectCapture, false);
            SetNetworkDebugEnabled(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Debug_Enabled);
            this.dsIPHTTPCamDirectCapture.DebugFilename = this.IP_Camera_Debug_Filename;
            SetNetworkDirectCapture(this.dsIPHTTPCamDirectCapture, true);

            // Uncompressed output selects the raw_stream muxer; every other Output_Format selects
            // asf_mux.
            if (this.Output_Format == VFVideoCaptureOutputFormat.Uncompressed)
            {
                SetNetworkDirectCaptureMuxer(this.dsIPHTTPCamDirectCapture, VFIPDirectCaptureMuxer.raw_stream);
            }
            else
            {
                SetNetworkDirectCaptureMuxer(this.dsIPHTTPCamDirectCapture, VFIPDirectCaptureMuxer.asf_mux);
            }

            if (!InitNetworkDirectCapture(this.dsIPHTTPCamDirectCapture))
            {
                LogError(Logger, ConcatStrings(new object[] { GetIpCaptureAddFilterError(), '(', this.IP_Camera_Type, ')' }));
                return;
            }

            // Uses the same type-to-protocol mapping as AddIPCameraSource; only the mix of setter
            // helpers and direct assignments differs.
            switch (this.IP_Camera_Type)
            {
                case VFIPSource.MJPEG_FFMPEG:
                    SetNetworkSourceProtocol(this.dsIPHTTPCamDirectCapture, VFIPHTTPCameraProtocol.HTTP_MJPEG);
                    SetNetworkSourceUsername(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Login);
                    SetNetworkSourcePassword(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Password);
                    this.dsIPHTTPCamDirectCapture.VideoWidth = this.IP_Camera_Width;
                    this.dsIPHTTPCamDirectCapture.VideoHeight = this.IP_Camera_Height;
                    break;
                case VFIPSource.ASF_RTSP:
                    this.dsIPHTTPCamDirectCapture.Protocol = VFIPHTTPCameraProtocol.RTSP_HTTP;
                    SetNetworkSourceUsername(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Login);
                    this.dsIPHTTPCamDirectCapture.Password = this.IP_Camera_Password;
                    this.dsIPHTTPCamDirectCapture.VideoWidth = this.IP_Camera_Width;
                    SetNetworkSourceVideoHeight(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Height);
                    break;
                case VFIPSource.H264_RTSP:
                    this.dsIPHTTPCamDirectCapture.Protocol = VFIPHTTPCameraProtocol.RTSP_TCP;
                    this.dsIPHTTPCamDirectCapture.Username = this.IP_Camera_Login;
                    SetNetworkSourcePassword(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Password);
                    SetNetworkSourceVideoWidth(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Width);
                    SetNetworkSourceVideoHeight(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Height);
                    break;
                case VFIPSource.MJPEG:
                    this.dsIPHTTPCamDirectCapture.Protocol = VFIPHTTPCameraProtocol.MJPEG;
                    SetNetworkSourceUsername(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Login);
                    SetNetworkSourcePassword(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Password);
                    this.dsIPHTTPCamDirectCapture.VideoWidth = this.IP_Camera_Width;
                    this.dsIPHTTPCamDirectCapture.VideoHeight = this.IP_Camera_Height;
                    break;
                case VFIPSource.DVSINPUT:
                    this.dsIPHTTPCamDirectCapture.Protocol = VFIPHTTPCameraProtocol.DV_Source;
                    this.dsIPHTTPCamDirectCapture.Username = this.IP_Camera_Login;
                    this.dsIPHTTPCamDirectCapture.Password = this.IP_Camera_Password;
                    SetNetworkSourceVideoWidth(this.dsIPHTTPCamDirectCapture, this.IP_Camera_Width);
                    this.dsIPHTTPCamDirectCapture.VideoHeight = this.IP_Camera_Height;
                    break;
            }

            if (!InitNetworkInterface(this.dsIPHTTPCamDirectCapture))
            {
                Logger.Error((string)ConcatStrings(new object[] { Resources.Resources.Unable_to_init_IP_capture_source_filter_interface, '(', this.IP_Camera_Type, ')' }));
                return;
            }

            // Settings are applied before BuildNetworkDirectCapture, which receives the output
            // file name and whether audio is recorded.
            this.dsIPHTTPCamDirectCapture.Apply();
            BuildNetworkDirectCapture(this.dsIPHTTPCamDirectCapture, this.Output_Filename, this.Audio_RecordAudio);
        }

        /// <summary>
        /// The add lame output.
        /// </summary>
        /// <param name="dump">
        /// The dump.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddLAMEOutput(bool dump)
        {
            // Any earlier encoder is cleared and disposed so that a repeated call does not leave
            // two in place. Exceptions during this teardown are swallowed, and the field is
            // replaced either way.
            try
            {
                if (this.dsLameEnc != null)
                {
                    ClearLameEncoder(this.dsLameEnc);
                    this.dsLameEnc.Dispose();
                    this.dsLameEnc = null;
                }
            }
            catch
            {
            }

            // Every Audio_LAME_* setting is copied onto the new encoder before Init. The encoder
            // is stored in dsLameEnc before Init, so even after a failed Init it is reachable by
            // the next call's teardown.
            DSLameEncoder encoder = new DSLameEncoder();
            SetLameFileName(encoder, this.Output_Filename);
            encoder.AddDump = dump;
            SetLameCbrBitrate(encoder, this.Audio_LAME_CBR_Bitrate);
            encoder.ChannelsMode = this.Audio_LAME_Channels_Mode;
            SetLameCopyright(encoder, this.Audio_LAME_Copyright);
            encoder.CrcProtected = this.Audio_LAME_CRC_Protected;
            SetLameDisableShortBlocks(encoder, this.Audio_LAME_Disable_Short_Blocks);
            encoder.EnableXingVBRTag = this.Audio_LAME_Enable_Xing_VBR_Tag;
            SetLameEncodingQuality(encoder, this.Audio_LAME_Encoding_Quality);
            SetLameForceMono(encoder, this.Audio_LAME_Force_Mono);
            SetLameKeepAllFrequencies(encoder, this.Audio_LAME_Keep_All_Frequencies);
            encoder.ModeFixed = this.Audio_LAME_Mode_Fixed;
            SetLameOriginal(encoder, this.Audio_LAME_Original);
            encoder.SampleRate = this.Audio_LAME_Sample_Rate;
            SetLameStrictVbrMinBitrate(encoder, this.Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate);
            SetLameStrictIsoCompliance(encoder, this.Audio_LAME_Strict_ISO_Compliance);
            SetLameVbrMaxBitrate(encoder, this.Audio_LAME_VBR_Max_Bitrate);
            encoder.VBRMinBitrate = this.Audio_LAME_VBR_Min_Bitrate;
            encoder.VBRMode = this.Audio_LAME_VBR_Mode;
            encoder.VBRQuality = this.Audio_LAME_VBR_Quality;
            SetLameVoiceEncodingMode(encoder, this.Audio_LAME_Voice_Encoding_Mode);
            this.dsLameEnc = encoder;

            // If Init fails, the method returns with dsAudioOutputPin untouched and the encoder
            // left unconnected.
            if (!this.dsLameEnc.Init(this.dsSharedCaptureGraph))
            {
                return;
            }

            // The current audio pin is consumed: it is connected to the encoder, then released and
            // set to null, so no later stage can reuse it. The connect result is not checked.
            ConnectLameIn(this.dsLameEnc, this.dsSharedCaptureGraph, this.dsAudioOutputPin);
            DSHelper.ReleaseCOM(this.dsAudioOutputPin);
            this.dsAudioOutputPin = null;
            BuildLameEncoder(this.dsLameEnc, this.dsSharedCaptureGraph);

            // With dump set, dsAudioOutputPin stays null after this method, so no later stage gets
            // an audio pin from here; otherwise the field becomes the encoder's output pin.
            if (!dump)
            {
                this.dsLameEnc.GetOut(out this.dsAudioOutputPin);
            }
        }
        #endregion
    }
    #endregion
}
