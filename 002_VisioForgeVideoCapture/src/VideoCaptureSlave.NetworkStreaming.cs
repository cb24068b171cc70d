/*
 * Builds optional output branches onto DirectShow graphs: an audio-only Windows Media file encoder
 * on the shared capture graph, plus a WMV network encoder and an RTSP streamer on the main filter
 * graph. Each method disposes any encoder left from a previous build, creates a fresh one, copies
 * the class settings into it, initialises it in the graph and then connects the source output
 * pins. The fields dsAudioOutputPin and dsVideoOutputPin are shared between the methods. An output
 * that connects a pin and then releases and nulls it leaves later methods seeing no pin, so they
 * turn that stream off. The network methods end by setting Network_Streaming_URL.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;


namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Slave Video Capture for the Video Capture Source filter
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Private Functions

        /// <summary>
        /// Builds an audio-only encoder that writes to Output_Filename inside dsSharedCaptureGraph.
        /// If Init fails, the method returns silently, and the new encoder stays in dsWMEnc without
        /// being connected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWMAOutput()
        {
            // clean up
            if (dsWMEnc != null)
            {
                // Errors in tearing down the old encoder are swallowed. If Dispose throws, the
                // field is still overwritten by the new instance below, so a new encoder is built
                // every time.
                try
                {
                    ClearWmvEncoder(dsWMEnc);
                    dsWMEnc.Dispose();
                    dsWMEnc = null;
                }
                catch
                {

                }
            }
            
            dsWMEnc = new DSWMVEncoder();
            dsWMEnc.Filename = Output_Filename;
            dsWMEnc.WMV_Custom_Audio_Codec = this.WMV_Custom_Audio_Codec;
            dsWMEnc.WMV_Custom_Audio_Format = this.WMV_Custom_Audio_Format;
            dsWMEnc.WMV_Custom_Audio_Mode = this.WMV_Custom_Audio_Mode;
            dsWMEnc.WMV_Custom_Audio_PeakBitrate = this.WMV_Custom_Audio_PeakBitrate;
            dsWMEnc.WMV_Custom_Audio_PeakBufferSize = this.WMV_Custom_Audio_PeakBufferSize;
            dsWMEnc.WMV_Custom_Audio_LanguageID = this.WMV_Custom_Audio_LanguageID;
            dsWMEnc.WMV_Custom_Audio_StreamPresent = this.WMV_Custom_Audio_StreamPresent;
            dsWMEnc.WMV_Custom_Profile_Description = this.WMV_Custom_Profile_Description;
            dsWMEnc.WMV_Custom_Profile_Language = this.WMV_Custom_Profile_Language;
            dsWMEnc.WMV_Custom_Profile_Name = this.WMV_Custom_Profile_Name;
            dsWMEnc.WMV_External_Profile_File_Name = this.WMV_External_Profile_File_Name;
            dsWMEnc.WMV_Internal_Profile_Name = this.WMV_Internal_Profile_Name;
            dsWMEnc.WMV_Mode = this.WMV_Mode;
            dsWMEnc.WMV_V8_Profile_Name = this.WMV_V8_Profile_Name;
            dsWMEnc.WMVProfile = this.FWMVProfile;
            dsWMEnc.WMVInternalProfilesData = this.FWMVInternalProfilesData;
            dsWMEnc.WMVInternalProfilesNames = this.FWMVInternalProfiles;
            dsWMEnc.WMV8Profiles = this.FWMV8Profiles;
            // Audio is requested only while the source audio pin is still held and recording is
            // enabled. With Audio_RecordAudio false, the encoder is initialised with no stream at
            // all.
            dsWMEnc.AudioPresent = (dsAudioOutputPin != null) && Audio_RecordAudio;
            dsWMEnc.VideoPresent = false;

            if (dsWMEnc.Init(dsSharedCaptureGraph))
            {
                dsWMEnc.ApplyParameters();

                // The audio pin is released and nulled once the encoder has taken it. This means
                // only one output can consume it: a network output that runs later sees a null pin
                // and turns its audio off. On failure the pin is kept and the error logged.
                if (dsWMEnc.AudioPresent)
                {
                    if (dsWMEnc.ConnectAudioIn(dsSharedCaptureGraph, dsAudioOutputPin) != 0)
                    {
                        Logger.Error(GetUnableToConnectWmvAudioToSourceMessage());
                    }
                    else
                    {
                        DSHelper.ReleaseCOM(dsAudioOutputPin);
                        dsAudioOutputPin = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a WMV encoder in dsFilterGraph, not the shared capture graph, for network
        /// clients, with a temporary file as its target. Its settings either mirror the main WMV
        /// settings, including the video ones that the WMA output skips, or come from a profile
        /// file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.ComponentModel.Localizable(false)]
        private void AddWMVNetworkStreaming()
        {
            // clean up
            if (dsWMNetEnc != null)
            {
                try
                {
                    ClearWmvEncoder(dsWMNetEnc);
                    dsWMNetEnc.Dispose();
                    dsWMNetEnc = null;
                }
                catch
                {

                }
            }

            dsWMNetEnc = new DSWMVEncoder();
            dsWMNetEnc.Name = "NetWMVEnc";

            // When true, both the audio and the video custom settings and all profile tables are
            // copied, so the network stream encodes with the main WMV configuration.
            if (Network_Streaming_WMV_UseMain_WMV_Settings)
            {
                dsWMNetEnc.WMV_Custom_Audio_Codec = this.WMV_Custom_Audio_Codec;
                dsWMNetEnc.WMV_Custom_Audio_Format = this.WMV_Custom_Audio_Format;
                dsWMNetEnc.WMV_Custom_Audio_Mode = this.WMV_Custom_Audio_Mode;
                dsWMNetEnc.WMV_Custom_Audio_PeakBitrate = this.WMV_Custom_Audio_PeakBitrate;
                dsWMNetEnc.WMV_Custom_Audio_PeakBufferSize = this.WMV_Custom_Audio_PeakBufferSize;

                dsWMNetEnc.WMV_Custom_Audio_LanguageID = this.WMV_Custom_Audio_LanguageID;
                dsWMNetEnc.WMV_Custom_Audio_StreamPresent = this.WMV_Custom_Audio_StreamPresent;
                dsWMNetEnc.WMV_Custom_Profile_Description = this.WMV_Custom_Profile_Description;
                dsWMNetEnc.WMV_Custom_Profile_Language = this.WMV_Custom_Profile_Language;
                dsWMNetEnc.WMV_Custom_Profile_Name = this.WMV_Custom_Profile_Name;

                dsWMNetEnc.WMV_Custom_Video_Bitrate = this.WMV_Custom_Video_Bitrate;
                dsWMNetEnc.WMV_Custom_Video_Buffer_Size = this.WMV_Custom_Video_Buffer_Size;
                dsWMNetEnc.WMV_Custom_Video_Buffer_UseDefault = this.WMV_Custom_Video_Buffer_UseDefault;
                dsWMNetEnc.WMV_Custom_Video_Codec = this.WMV_Custom_Video_Codec;
                dsWMNetEnc.WMV_Custom_Video_FrameRate = this.WMV_Custom_Video_FrameRate;
                dsWMNetEnc.WMV_Custom_Video_Height = this.WMV_Custom_Video_Height;
                dsWMNetEnc.WMV_Custom_Video_KeyFrameInterval = this.WMV_Custom_Video_KeyFrameInterval;
                dsWMNetEnc.WMV_Custom_Video_Mode = this.WMV_Custom_Video_Mode;
                dsWMNetEnc.WMV_Custom_Video_PeakBitRate = this.WMV_Custom_Video_PeakBitRate;
                dsWMNetEnc.WMV_Custom_Video_PeakBufferSizeSeconds = this.WMV_Custom_Video_PeakBufferSizeSeconds;
                dsWMNetEnc.WMV_Custom_Video_Quality = this.WMV_Custom_Video_Quality;
                dsWMNetEnc.WMV_Custom_Video_SizeSameAsInput = this.WMV_Custom_Video_SizeSameAsInput;
                dsWMNetEnc.WMV_Custom_Video_Smoothness = this.WMV_Custom_Video_Smoothness;
                dsWMNetEnc.WMV_Custom_Video_StreamPresent = this.WMV_Custom_Video_StreamPresent;
                dsWMNetEnc.WMV_Custom_Video_TVSystem = this.WMV_Custom_Video_TVSystem;
                dsWMNetEnc.WMV_Custom_Video_Width = this.WMV_Custom_Video_Width;
                dsWMNetEnc.WMV_External_Profile_File_Name = this.WMV_External_Profile_File_Name;
                dsWMNetEnc.WMV_Internal_Profile_Name = this.WMV_Internal_Profile_Name;

                dsWMNetEnc.WMV_Mode = this.WMV_Mode;
                dsWMNetEnc.WMV_V8_Profile_Name = this.WMV_V8_Profile_Name;
                dsWMNetEnc.WMVProfile = this.FWMVProfile;
                dsWMNetEnc.WMVInternalProfilesData = this.FWMVInternalProfilesData;
                dsWMNetEnc.WMVInternalProfilesNames = this.FWMVInternalProfiles;
                dsWMNetEnc.WMV8Profiles = this.FWMV8Profiles;
            }
            else
            {
                // custom profile
                dsWMNetEnc.WMV_Mode = VisioForge.Types.VFWMVMode.VFWMV_TRANSCODING_PROFILE;
                // Only the mode and the profile file are set in this branch; every other setting
                // keeps the encoder's own default.
                dsWMNetEnc.WMV_External_Profile_File_Name = Network_Streaming_WMV_Profile_FileName;
            }

            // The client limit and the port apply in both branches.
            dsWMNetEnc.Network_Streaming_WMV_Maximum_Clients = Network_Streaming_WMV_Maximum_Clients;
            dsWMNetEnc.Network_Streaming_Network_Port = Network_Streaming_Network_Port;

            // GetTempPath normally ends with a separator, so plain concatenation gives a path such
            // as C:\Temp\netstream.wmv. On an empty result the method returns before Init, leaving
            // dsWMNetEnc created but not in the graph and the URL unchanged.
            string tmpDir = Path.GetTempPath();
            if (string.IsNullOrEmpty(tmpDir))
            {
                Logger.Error(GetUnableToCreateTempWmvFileMessage());
                return;
            }

            dsWMNetEnc.Filename = tmpDir + "netstream.wmv";
            // Audio also needs the pin to be unclaimed; once AddWMAOutput has connected and nulled
            // it, network audio is off.
            dsWMNetEnc.AudioPresent = (dsAudioOutputPin != null) && Network_Streaming_Audio_Enabled;
            // Video is off in the two audio-only modes even when a video pin exists, and off when
            // the pin has already been taken.
            dsWMNetEnc.VideoPresent = (dsVideoOutputPin != null) && (Mode != VisioForge.Types.VFVideoCaptureMode.AudioPreview) && (Mode != VisioForge.Types.VFVideoCaptureMode.AudioCapture);

            dsWMNetEnc.InputVideoWidth = this.VideoInWidth;
            dsWMNetEnc.InputVideoHeight = this.VideoInHeight;

            // On Init failure, nothing is connected and Network_Streaming_URL keeps its previous
            // value.
            if (!dsWMNetEnc.Init(dsFilterGraph))
            {
                return;
            }

            // ApplyNetwork follows ApplyParameters, and both run before any pin is connected.
            dsWMNetEnc.ApplyParameters();
            dsWMNetEnc.ApplyNetwork();

            if (dsWMNetEnc.VideoPresent)
            {
                // A result of 0 means connected. The encoder then holds the link, so the class
                // drops its reference and nulls the field, which leaves a later RTSP build without
                // video. On failure, the pin is kept and only an error is logged.
                if (dsWMNetEnc.ConnectVideoIn(dsFilterGraph, dsVideoOutputPin) == 0)
                {
                    DSHelper.ReleaseCOM(dsVideoOutputPin);
                    dsVideoOutputPin = null;
                }
                else Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_connect_WMV_Encoder__NS__to_video_source);
            }

            if (dsWMNetEnc.AudioPresent)
            {
                // Unlike the WMA output, the audio pin is not released here even when the
                // connection succeeds.
                if (dsWMNetEnc.ConnectAudioIn(dsFilterGraph, dsAudioOutputPin) != 0)
                {
                    Logger.Error(GetUnableToConnectWmvEncoderAudioMessage());
                }

                // Each additional audio device is wired into a further audio input of the same
                // encoder.
                if (FAdditionalAudioCaptureDeviceInputs.Count > 0)
                {
                    // For WMV push output in a preview mode, each device's output passes through
                    // an infinite tee, which is kept in FAdditionalAudioCaptureDeviceTees. In
                    // every other case, the device's output pin is connected directly.
                    if (Output_Format == VisioForge.Types.VFVideoCaptureOutputFormat.WMV_NET_PUSH
                        && (Mode == VisioForge.Types.VFVideoCaptureMode.VideoPreview
                            || Mode == VisioForge.Types.VFVideoCaptureMode.ScreenPreview
                            || Mode == VisioForge.Types.VFVideoCaptureMode.IPPreview
                            || Mode == VisioForge.Types.VFVideoCaptureMode.BDAPreview))
                    {
                        foreach (DSAudioInput input in FAdditionalAudioCaptureDeviceInputs)
                        {
                            IPin outPin;
                            // The Init and ConnectIn results of the tee are not checked, so a
                            // failing tee surfaces only as a failed connect below.
                            input.GetOut(out outPin);

                            DSInfTee tee = new DSInfTee();
                            tee.Name = "WMVEnc_audiotee";

                            tee.Init(dsFilterGraph);
                            tee.ConnectIn(dsFilterGraph, outPin);

                            // outPin is reused: the device pin is released once it feeds the tee,
                            // then the variable receives the tee's output pin.
                            DSHelper.ReleaseCOM(outPin);
                            outPin = null;

                            tee.GetOut(out outPin);

                            FAdditionalAudioCaptureDeviceTees.Add(tee);
                            // A free audio input is looked up again for each device, after the
                            // previous device's connection has been made.
                            IPin encoderAudio = DSHelper.GetFreePinWithMediaType(dsWMNetEnc.Filter, PinDirection.Input, MediaType.Audio);
                            if (dsFilterGraph.Connect(outPin, encoderAudio) != 0)
                            {
                                Logger.Error(GetUnableToConnectAdditionalAudioMessage());
                            }

                            // Both pins are released whether or not the connection succeeded; an
                            // established connection stays in the graph without these references.
                            DSHelper.ReleaseCOM(outPin);
                            outPin = null;

                            DSHelper.ReleaseCOM(encoderAudio);
                            encoderAudio = null;
                        }
                    }
                    else
                    {
                        foreach (DSAudioInput input in FAdditionalAudioCaptureDeviceInputs)
                        {
                            IPin outPin;
                            input.FindOutput(out outPin);

                            IPin encoderAudio = DSHelper.GetFreePinWithMediaType(dsWMNetEnc.Filter, PinDirection.Input, MediaType.Audio);
                            if (dsFilterGraph.Connect(outPin, encoderAudio) != 0)
                            {
                                // The device name is appended to the message so the failing source
                                // can be identified.
                                Logger.Error(VisioForge.VideoCapture.Resources.Resources.Unable_to_connect_additional_audio_source_to_WMV_encoder + input.Name);
                            }

                            DSHelper.ReleaseCOM(outPin);
                            outPin = null;

                            DSHelper.ReleaseCOM(encoderAudio);
                            encoderAudio = null;
                        }
                    }
                }
            }

            // The URL is taken from the encoder whenever Init succeeded, even if some pin
            // connections above failed.
            Network_Streaming_URL = dsWMNetEnc.OutputURL;
        }

        /// <summary>
        /// Follows the same build pattern as the WMV network output, but both Init and InitIntf
        /// must succeed before any parameter is applied or pin connected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.ComponentModel.Localizable(false)]
        private void AddRTSPNetworkStreaming()
        {
            // clean up
            if (dsRTSPStreamer != null)
            {
                try
                {
                    ClearRtspStreamer(dsRTSPStreamer);
                    dsRTSPStreamer.Dispose();
                    dsRTSPStreamer = null;
                }
                catch
                {

                }
            }

            dsRTSPStreamer = new DSRTSPStreamer();
            dsRTSPStreamer.Name = "RTSPStream";
            dsRTSPStreamer.VideoCodec = this.Network_Streaming_RTSP_Video_Codec;
            dsRTSPStreamer.VideoCodecCategory = this.Network_Streaming_RTSP_Video_Codec_Use_Filters_Category;
            dsRTSPStreamer.AudioCodec = this.Network_Streaming_RTSP_Audio_Codec;
            dsRTSPStreamer.AudioCodecCategory = this.Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category;

            dsRTSPStreamer.Port = Network_Streaming_Network_Port;
            // Audio and video are chosen by the same rules as the WMV network output, so a video
            // pin already taken by that output leaves RTSP without video.
            dsRTSPStreamer.AudioEnabled = (dsAudioOutputPin != null) && Network_Streaming_Audio_Enabled;
            dsRTSPStreamer.VideoEnabled = (dsVideoOutputPin != null) && (Mode != VisioForge.Types.VFVideoCaptureMode.AudioPreview) && (Mode != VisioForge.Types.VFVideoCaptureMode.AudioCapture);
        
            if (!dsRTSPStreamer.Init(dsFilterGraph))
            {
                return;
            }

            if (!dsRTSPStreamer.InitIntf())
            {
                return;
            }

            // Parameters are applied only after both initialisation steps, and before any
            // connection.
            dsRTSPStreamer.ApplyParams();

            if (dsRTSPStreamer.VideoEnabled)
            {
                // On success, the video pin is released and nulled as in the WMV network output;
                // on failure, it is kept and the error logged.
                if (dsRTSPStreamer.ConnectVideoIn(dsFilterGraph, dsVideoOutputPin) == 0)
                {
                    DSHelper.ReleaseCOM(dsVideoOutputPin);
                    dsVideoOutputPin = null;
                }
                else Logger.Error("Failed to connect network encoder to the video source");
            }

            if (dsRTSPStreamer.AudioEnabled)
            {
                // The audio pin is not released after this connect, whatever the result.
                if (dsRTSPStreamer.ConnectAudioIn(dsFilterGraph, dsAudioOutputPin) != 0)
                {
                    Logger.Error("Failed to link custom audio source to the internal network encoder");
                }
            }

            // Build runs with dsCaptureBuilder even when a connection above failed.
            dsRTSPStreamer.Build(dsCaptureBuilder);

            Network_Streaming_URL = "rtsp://127.0.0.1:" + Network_Streaming_Network_Port + "/stream";
        }
        #endregion
    }
}
