/*
 * Copies every setting from the window's controls into VideoCapture1 and then starts capture, all
 * inside the Start button handler. The steps run in order: reset the log and zoom, turn the mode
 * combo into a capture mode, set the source for that mode, then pick the output format and apply
 * its settings. After that come crossbar, OpenCL, effects, chroma key, motion detection,
 * streaming, renderer, resize and crop, rotation, decoders, audio effects and PIP. Every property
 * is assigned before Start, and the streaming URL is read back only after Start.
 */
using System;
using System.Text;

using VisioForge.VideoCapture.WPF;
using VisioForge.Types;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Main_Demo
{
    public partial class Window1 : Window
    {
        private void btStart_Click(object sender, RoutedEventArgs e)
        {
            // Clears the log box so it shows only messages from this run.
            mmLog.Clear();
            
            // add main source item to pip devices cb
            if (cbPIPDevices.Items.Count > 0 && cbPIPDevices.Items.IndexOf("Main source") == -1)
                cbPIPDevices.Items.Insert(0, "Main source");

            // zoom
            VideoCapture1.Screen_Zoom_Ratio = 0; // no zoom level (zoom)
            // With the ratio reset above, every start begins unzoomed and unshifted, whatever the
            // zoom was in the previous session.
            VideoCapture1.Screen_Zoom_ShiftX = 0; // no X shift (zoom)
            VideoCapture1.Screen_Zoom_ShiftY = 0; // no Y shift (zoom)

            // IsChecked is a nullable bool, so comparing it with true turns an unchecked or
            // indeterminate box into false. The same checkbox sets both the general and the IP
            // camera debug flags.
            VideoCapture1.Debug_Mode = cbDebugMode.IsChecked == true;
            VideoCapture1.IP_Camera_Debug_Enabled = cbDebugMode.IsChecked == true;

            // Clears the effect list before any other setting is made. It is cleared again after
            // Video_Effects_Enabled is set, so each start rebuilds the effects from scratch.
            VideoCapture1.Video_Effects_Clear();

            // Maps combo positions 0 to 9 onto capture modes. Any other index, such as -1 when
            // nothing is selected, leaves Mode at whatever value it already held.
            switch (cbMode.SelectedIndex)
            {
                case 0:
                    VideoCapture1.Mode = VFVideoCaptureMode.SourcePreview;
                    break;

                case 1:
                    VideoCapture1.Mode = VFVideoCaptureMode.SourcePreviewAndCapture;
                    break;

                case 2:
                    VideoCapture1.Mode = VFVideoCaptureMode.SourcePreviewAndCaptureAndPause;
                    break;

                case 3:
                    VideoCapture1.Mode = VFVideoCaptureMode.SourceCapture;
                    break;

                case 4:
                    VideoCapture1.Mode = VFVideoCaptureMode.ScreenPreview;
                    break;

                case 5:
                    VideoCapture1.Mode = VFVideoCaptureMode.ScreenPreviewAndCapture;
                    break;

                case 6:
                    VideoCapture1.Mode = VFVideoCaptureMode.IPPreview;
                    break;

                case 7:
                    VideoCapture1.Mode = VFVideoCaptureMode.IPPreviewAndCapture;
                    break;

                case 8:
                    VideoCapture1.Mode = VFVideoCaptureMode.BDAPreview;
                    break;

                case 9:
                    VideoCapture1.Mode = VFVideoCaptureMode.BDAPreviewAndCapture;
                    break;
            }

            // Branches on the Mode that resulted, not on the combo index, so an unmatched index
            // still configures the source for the mode kept from before.
            switch (VideoCapture1.Mode)
            {
                case VFVideoCaptureMode.ScreenPreview:
                case VFVideoCaptureMode.ScreenPreviewAndCapture:
                    // The frame rate is parsed as a double in the current culture and narrowed to
                    // float. Whether "29.97" or "29,97" is accepted depends on the system's
                    // decimal separator.
                    VideoCapture1.Screen_Capture_FrameRate = (float)Convert.ToDouble(edScreenFrameRate.Text);
                    // The four edge values below are assigned even when full screen is chosen, so
                    // all four fields must hold integers in either case.
                    VideoCapture1.Screen_Capture_FullScreen = rbScreenFullScreen.IsChecked == true;
                    VideoCapture1.Screen_Capture_Top = Convert.ToInt32(edScreenTop.Text);
                    VideoCapture1.Screen_Capture_Bottom = Convert.ToInt32(edScreenBottom.Text);
                    VideoCapture1.Screen_Capture_Left = Convert.ToInt32(edScreenLeft.Text);
                    VideoCapture1.Screen_Capture_Right = Convert.ToInt32(edScreenRight.Text);
                    VideoCapture1.Screen_Capture_Grab_Mouse_Cursor = cbScreenCapture_GrabMouseCursor.IsChecked == true;
                    // The display index comes from the combo's Text, not from SelectedIndex, so
                    // the listed entries must be plain integers.
                    VideoCapture1.Screen_Capture_Display_Index = Convert.ToInt32(cbScreenCaptureDisplayIndex.Text);
                    break;

                case VFVideoCaptureMode.IPPreview:
                case VFVideoCaptureMode.IPPreviewAndCapture:
                    // URL, login and password are copied verbatim from the text boxes. No trimming
                    // or validation happens here.
                    VideoCapture1.IP_Camera_URL = edIPUrl.Text;
                    // Positions 0 to 5 select the camera type. Any other index leaves
                    // IP_Camera_Type unchanged from its earlier value.
                    switch (cbIPCameraType.SelectedIndex)
                    {
                        case 0:
                            VideoCapture1.IP_Camera_Type = VFIPSource.AxisMJPG;
                            break;

                        case 1:
                            VideoCapture1.IP_Camera_Type = VFIPSource.AxisMJPGAlt;
                            break;

                        case 2:
                            VideoCapture1.IP_Camera_Type = VFIPSource.AxisMJPGNoAudio;
                            break;

                        case 3:
                            VideoCapture1.IP_Camera_Type = VFIPSource.OpenDMLVideo;
                            break;

                        case 4:
                            VideoCapture1.IP_Camera_Type = VFIPSource.RTSP;
                            break;

                        case 5:
                            VideoCapture1.IP_Camera_Type = VFIPSource.HTTPMJPG;
                            break;
                    }
                    VideoCapture1.IP_Camera_Audio_Capture = cbIPAudioCapture.IsChecked == true;
                    VideoCapture1.IP_Camera_Login = edIPLogin.Text;
                    VideoCapture1.IP_Camera_Password = edIPPassword.Text;
                    VideoCapture1.IP_Camera_Width = Convert.ToInt32(edIPWidth.Text);
                    VideoCapture1.IP_Camera_Height = Convert.ToInt32(edIPHeight.Text);
                    // The decoding method comes from the radio button: FFMPEG when that radio is
                    // checked, otherwise false.
                    VideoCapture1.IP_Camera_FFMPEG_Capture = rbIPFFMPEGDecoding.IsChecked == true;

                    // An index below 1 covers both no selection (-1) and the first entry (0), and
                    // either one sets an empty decoder name. Only entries from position 1 onward
                    // pass their text through.
                    if (cbIPVideoDecoder.SelectedIndex < 1)
                        VideoCapture1.Video_Decoder = string.Empty;
                    else
                        VideoCapture1.Video_Decoder = cbIPVideoDecoder.Text;

                    // Same rule as the video decoder: position 0 or no selection gives an empty
                    // audio decoder name.
                    if (cbIPAudioDecoder.SelectedIndex < 1)
                        VideoCapture1.Audio_Decoder = string.Empty;
                    else
                        VideoCapture1.Audio_Decoder = cbIPAudioDecoder.Text;
                    break;

                case VFVideoCaptureMode.BDAPreview:
                case VFVideoCaptureMode.BDAPreviewAndCapture:
                    VideoCapture1.BDA_Receiver_Name = cbBDAReceiver.Text;
                    // The standard is cast straight from SelectedIndex, so the combo's item order
                    // must match the VFBDAType value order. With no selection the cast gives -1,
                    // which matches no named value.
                    VideoCapture1.BDA_SourceType = (VFBDAType)cbBDADeviceStandard.SelectedIndex;
                    VideoCapture1.BDA_Source_Name = cbBDASourceDevice.Text;
                    // The tuning fields are read only for DVB-T. For other standards the frequency
                    // and ID boxes are ignored and the earlier tuning values stay in place.
                    if (VideoCapture1.BDA_SourceType == VFBDAType.dtDVBT)
                    {
                        // Frequency, ONID, SID and TSID are all parsed as Int32, so each box must
                        // contain a whole number.
                        VideoCapture1.BDA_TuningParameters.Frequency = Convert.ToInt32(edDVBTFrequency.Text);
                        VideoCapture1.BDA_TuningParameters.ONID = Convert.ToInt32(edDVBTONID.Text);
                        VideoCapture1.BDA_TuningParameters.SID = Convert.ToInt32(edDVBTSID.Text);
                        VideoCapture1.BDA_TuningParameters.TSID = Convert.ToInt32(edDVBTTSID.Text);
                    }
                    break;

                // This branch handles every mode not listed above, which is the four Source modes
                // selected by combo positions 0 to 3.
                default:
                    // main source
                    VideoCapture1.Video_CaptureDevice = cbVideoInputDevice.Text;
                    // Device names are taken from the combos' displayed Text, so the shown string
                    // must match the name the capture component expects.
                    VideoCapture1.Audio_CaptureDevice = cbAudioInputDevice.Text;
                    VideoCapture1.Audio_OutputDevice = cbAudioOutputDevice.Text;
                    VideoCapture1.Audio_CaptureFormat = cbAudioInputFormat.Text;
                    // Capture format and input line are also passed as display text.
                    VideoCapture1.Audio_CaptureLine = cbAudioInputLine.Text;

                    // When checked, audio comes from the video capture device itself rather than
                    // from the separate audio input combo.
                    VideoCapture1.Video_CaptureDevice_IsAudioSource = cbUseAudioInputFromVideoCaptureDevice.IsChecked == true;
                    break;
            }

            // Only these five modes set Output_Filename. In any other mode the property keeps
            // whatever value it had before.
            if (VideoCapture1.Mode == VFVideoCaptureMode.ScreenPreviewAndCapture ||
                VideoCapture1.Mode == VFVideoCaptureMode.SourcePreviewAndCapture ||
                VideoCapture1.Mode == VFVideoCaptureMode.SourceCapture ||
                VideoCapture1.Mode == VFVideoCaptureMode.IPPreviewAndCapture ||
                VideoCapture1.Mode == VFVideoCaptureMode.BDAPreviewAndCapture)
                VideoCapture1.Output_Filename = edOutput.Text;

            // audio
            VideoCapture1.Audio_RecordAudio = cbRecordAudio.IsChecked == true;
            // Recording audio and playing it back are set independently from two separate
            // checkboxes.
            VideoCapture1.Audio_PlayAudio = cbPlayAudio.IsChecked == true;

            // The frame rate is applied only when an entry is selected. Otherwise Video_FrameRate
            // keeps its previous value.
            if (cbFramerate.SelectedIndex != -1)
                VideoCapture1.Video_FrameRate = Convert.ToDouble(cbFramerate.Text);

            // Positions 0 to 14 map to output formats. An unmatched index leaves Output_Format as
            // it was, and the next switch then applies settings for that kept format.
            switch (cbOutputFormat.SelectedIndex)
            {
                case 0:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.AVI;
                    break;

                case 1:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.MOV;
                    break;

                case 2:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.WMV;
                    // Cases 2 (WMV) and 6 (MPEG1) both call FillWMVSettings right after the format
                    // is assigned.
                    FillWMVSettings();
                    break;

                case 3:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.DV;
                    break;

                case 4:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.MPEG2;
                    break;

                case 5:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.MP3Enc;
                    break;

                case 6:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.MPEG1;
                    FillWMVSettings();
                    break;

                case 7:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.Custom;
                    break;

                case 8:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.OGG;
                    break;

                case 9:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.MPEG4;
                    break;

                case 10:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.K3G;
                    break;

                case 11:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.ThreeG2;
                    break;

                case 12:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.WEBM;
                    break;

                case 13:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.FFMPEG;
                    break;

                case 14:
                    VideoCapture1.Output_Format = VFVideoCaptureOutputFormat.M4A;
                    break;
            }

            // Formats without a case here (WMV, OGG, K3G, ThreeG2 and M4A) get no further format
            // settings from this switch.
            switch (VideoCapture1.Output_Format)
            {
                case VFVideoCaptureOutputFormat.AVI:
                case VFVideoCaptureOutputFormat.MOV:
                    VideoCapture1.Audio_Codec_Name = cbAudioCodecs.Text;
                    // Channels, bits per sample and sample rate are parsed from combo text, for
                    // example "2", "16" and "44100".
                    VideoCapture1.Audio_Codec_Channels = Convert.ToInt32(cbChannels.Text);
                    VideoCapture1.Audio_Codec_BPS = Convert.ToInt32(cbBPS.Text);
                    VideoCapture1.Audio_Codec_SampleRate = Convert.ToInt32(cbSampleRate.Text);
                    VideoCapture1.Video_Codec = cbVideoCodecs.Text;
                    VideoCapture1.Audio_LAME_UseInAVI = cbUseLameInAVI.IsChecked == true;
                    // The checkbox names uncompressed output, so the value is inverted. Checked
                    // turns compression off, and unchecked or indeterminate turns it on.
                    VideoCapture1.Video_Use_Compression = cbUncVideo.IsChecked != true;
                    VideoCapture1.Video_Use_Compression_DecodeUncompressedToRGB = cbDecodeToRGB.IsChecked == true;
                    // Audio compression follows the same inverted rule as video, using its own
                    // checkbox.
                    VideoCapture1.Audio_Use_Compression = cbUncAudio.IsChecked != true;
                    break;

                case VFVideoCaptureOutputFormat.MPEG1:
                    // For MPEG1, the profile file name is taken from the WMV profile edit box.
                    VideoCapture1.WMV_External_Profile_File_Name = edWMVProfile.Text;
                    break;

                case VFVideoCaptureOutputFormat.DV:
                    // DV audio channels and sample rate are parsed from their own combos, separate
                    // from the AVI ones.
                    VideoCapture1.DV_Capture_Audio_Channels = Convert.ToInt32(cbDVChannels.Text);
                    VideoCapture1.DV_Capture_Audio_SampleRate = Convert.ToInt32(cbDVSampleRate.Text);
                    // PAL is chosen only when its radio is checked. Any other state falls through
                    // to NTSC.
                    if (rbDVPAL.IsChecked == true)
                        VideoCapture1.DV_Capture_Video_Format = VFDVVideoFormat.dvf_DVPAL;
                    else
                        VideoCapture1.DV_Capture_Video_Format = VFDVVideoFormat.dvf_DVNTSC;
                    // Type 2 is true only when its radio is checked, otherwise false.
                    VideoCapture1.DV_Capture_Type2 = rbDVType2.IsChecked == true;
                    break;

                case VFVideoCaptureOutputFormat.Custom:
                    // video
                    if (rbCustomUseVideoCodecsCat.IsChecked == true)
                    {
                        // With the codec-category radio checked, the name comes from the codec
                        // list and the filters-category flag is false.
                        VideoCapture1.Custom_Output_Video_Codec = cbCustomVideoCodecs.Text;
                        VideoCapture1.Custom_Output_Video_Codec_Use_Filters_Category = false;
                    }
                    else
                    {
                        // Otherwise the name comes from the filter list and the flag is true,
                        // which records which list the name belongs to.
                        VideoCapture1.Custom_Output_Video_Codec = cbCustomDSFilterV.Text;
                        VideoCapture1.Custom_Output_Video_Codec_Use_Filters_Category = true;
                    }

                    // audio
                    if (rbCustomUseAudioCodecsCat.IsChecked == true)
                    {
                        // The audio side repeats the video rule: codec list with the flag false.
                        VideoCapture1.Custom_Output_Audio_Codec = cbCustomAudioCodecs.Text;
                        VideoCapture1.Custom_Output_Audio_Codec_Use_Filters_Category = false;
                    }
                    else
                    {
                        // Or the filter list with the flag true.
                        VideoCapture1.Custom_Output_Audio_Codec = cbCustomDSFilterA.Text;
                        VideoCapture1.Custom_Output_Audio_Codec_Use_Filters_Category = true;
                    }

                    // mux
                    VideoCapture1.Custom_Output_Mux_Filter_Name = cbCustomMuxer.Text;
                    // Tells the component whether the chosen mux filter also acts as the encoder.
                    VideoCapture1.Custom_Output_Mux_Filter_Is_Encoder = cbCustomMuxFilterIsEncoder.IsChecked == true;

                    // filewriter
                    VideoCapture1.Custom_Output_Special_FileWriter_Needed = cbUseSpecialFilewriter.IsChecked == true;
                    // The file writer name is assigned even when the special-writer checkbox is
                    // off. The Needed flag above records whether it applies.
                    VideoCapture1.Custom_Output_Special_FileWriter_Filter_Name = cbCustomFilewriter.Text;
                    break;

                case VFVideoCaptureOutputFormat.MPEG4:
                    // The internal encoder name is set only when an encoder is selected. Otherwise
                    // the previous name is kept.
                    if (cbMPEGEncoder.SelectedIndex != -1)
                        VideoCapture1.Video_CaptureDevice_InternalMPEGEncoder_Name = cbMPEGEncoder.Text;
                    break;

                case VFVideoCaptureOutputFormat.MPEG2:
                    // MPEG2 writes the same Audio_Codec properties as AVI and MOV, but reads them
                    // from the second set of combos suffixed with 2.
                    VideoCapture1.Audio_Codec_Channels = Convert.ToInt32(cbChannels2.Text);
                    VideoCapture1.Audio_Codec_BPS = Convert.ToInt32(cbBPS2.Text);
                    VideoCapture1.Audio_Codec_SampleRate = Convert.ToInt32(cbSampleRate2.Text);
                    VideoCapture1.Audio_Codec_Name = cbAudioCodecs2.Text;
                    break;

                case VFVideoCaptureOutputFormat.MP3Enc:
                    // LAME bitrates and sample rate are parsed as integers from the combos' text.
                    VideoCapture1.Audio_LAME_CBR_Bitrate = Convert.ToInt32(cbLameCBRBitrate.Text);
                    VideoCapture1.Audio_LAME_VBR_Min_Bitrate = Convert.ToInt32(cbLameVBRMin.Text);
                    VideoCapture1.Audio_LAME_VBR_Max_Bitrate = Convert.ToInt32(cbLameVBRMax.Text);
                    VideoCapture1.Audio_LAME_Sample_Rate = Convert.ToInt32(cbLameSampleRate.Text);
                    // Slider values are doubles and are truncated toward zero by the int cast, so
                    // 4.8 becomes 4.
                    VideoCapture1.Audio_LAME_VBR_Quality = (int)tbLameVBRQuality.Value;
                    VideoCapture1.Audio_LAME_Encoding_Quality = (int)tbLameEncodingQuality.Value;

                    // The channel mode is checked in this order: standard stereo, joint stereo,
                    // dual channels. When none of these radios is checked, the result is mono.
                    if (rbLameStandardStereo.IsChecked == true)
                        VideoCapture1.Audio_LAME_Channels_Mode = VFLameChannelsMode.lcmStereo;
                    else
                        if (rbLameJointStereo.IsChecked == true)
                            VideoCapture1.Audio_LAME_Channels_Mode = VFLameChannelsMode.lcmJoinStereo;
                        else
                            if (rbLameDualChannels.IsChecked == true)
                                VideoCapture1.Audio_LAME_Channels_Mode = VFLameChannelsMode.lcmDualChannels;
                            else
                                VideoCapture1.Audio_LAME_Channels_Mode = VFLameChannelsMode.lcmMono;
                    // True only when the VBR radio is checked, otherwise false.
                    VideoCapture1.Audio_LAME_VBR_Mode = rbLameVBR.IsChecked == true;
                    VideoCapture1.Audio_LAME_Copyright = cbLameCopyright.IsChecked == true;
                    VideoCapture1.Audio_LAME_Original = cbLameOriginal.IsChecked == true;
                    VideoCapture1.Audio_LAME_CRC_Protected = cbLameCRCProtected.IsChecked == true;
                    VideoCapture1.Audio_LAME_Force_Mono = cbLameForceMono.IsChecked == true;
                    // Each remaining LAME flag is read directly from its checkbox, with unchecked
                    // or indeterminate giving false.
                    VideoCapture1.Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate = cbLameStrictlyEnforceVBRMinBitrate.IsChecked == true;
                    VideoCapture1.Audio_LAME_Voice_Encoding_Mode = cbLameVoiceEncodingMode.IsChecked == true;
                    VideoCapture1.Audio_LAME_Keep_All_Frequencies = cbLameKeepAllFrequencies.IsChecked == true;
                    VideoCapture1.Audio_LAME_Strict_ISO_Compliance = cbLameStrictISOCompilance.IsChecked == true;
                    VideoCapture1.Audio_LAME_Disable_Short_Blocks = cbLameDisableShortBlocks.IsChecked == true;
                    VideoCapture1.Audio_LAME_Enable_Xing_VBR_Tag = cbLameEnableXingVBRTag.IsChecked == true;
                    VideoCapture1.Audio_LAME_Mode_Fixed = cbLameModeFixed.IsChecked == true;

                    break;

                case VFVideoCaptureOutputFormat.WEBM:
                    // The WebM video bitrate and thread count are taken as plain integers with no
                    // scaling.
                    VideoCapture1.WebM_Video_Bitrate = Convert.ToInt32(edWebMVideoBitrate.Text);
                    VideoCapture1.WebM_Video_ThreadCount = Convert.ToInt32(edWebMVideoThreadCount.Text);
                    // Positions 0 to 2 select the end-usage mode. Any other index leaves the
                    // previous value.
                    switch (cbWebMVideoEndUsageMode.SelectedIndex)
                    {
                        case 0: VideoCapture1.WebM_Video_EndUsage = VP8EndUsageMode.Automatic; break;
                        case 1: VideoCapture1.WebM_Video_EndUsage = VP8EndUsageMode.ConstantBitRate; break;
                        case 2: VideoCapture1.WebM_Video_EndUsage = VP8EndUsageMode.VariableBitRate; break;
                    }

                    // Positions 0 to 2 select the quality mode. An unmatched index leaves it
                    // unchanged.
                    switch (cbWebMVideoQuality.SelectedIndex)
                    {
                        case 0: VideoCapture1.WebM_Video_Mode = VP8QualityMode.Realtime; break;
                        case 1: VideoCapture1.WebM_Video_Mode = VP8QualityMode.Good; break;
                        case 2: VideoCapture1.WebM_Video_Mode = VP8QualityMode.Best; break;
                    }

                    // The audio quality and the minimum, maximum and average bitrates are all
                    // parsed, even though the mode below chooses between quality and constant
                    // bitrate.
                    VideoCapture1.WebM_Audio_Quality = Convert.ToInt32(edWebMAudioQuality.Text);
                    VideoCapture1.WebM_Audio_MinBitRate = Convert.ToInt32(cbWebMAudioMinimum.Text);
                    VideoCapture1.WebM_Audio_MaxBitRate = Convert.ToInt32(cbWebMAudioMaximum.Text);
                    VideoCapture1.WebM_Audio_AvgBitRate = Convert.ToInt32(cbWebMAudioAverage.Text);

                    // The quality radio selects normal-quality Vorbis. Any other state selects
                    // constant bitrate.
                    if (rbWebMAudioQuality.IsChecked == true)
                        VideoCapture1.WebM_Audio_Mode = VFVorbisMode.WebMAudioNormalQuality;
                    else
                        VideoCapture1.WebM_Audio_Mode = VFVorbisMode.WebMAudioConstantBitRate;

                    break;

                case VFVideoCaptureOutputFormat.FFMPEG:
                    // Nine container formats map to positions 0 to 8. Any other index keeps the
                    // previous FFMPEG_OutputFormat.
                    switch (cbFFOutputFormat.SelectedIndex)
                    {
                        case 0: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.flv; break;
                        case 1: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.asf; break;
                        case 2: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.mov; break;
                        case 3: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.mpg; break;
                        case 4: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.mpv; break;
                        case 5: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.mp4; break;
                        case 6: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.avi; break;
                        case 7: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.webm; break;
                        case 8: VideoCapture1.FFMPEG_OutputFormat = VFFFMPEGOutputFormat.ogg; break;
                    }

                    // Position 0 writes a ratio of 0:1, while positions 1 to 3 write 1:1, 4:3 and
                    // 16:9.
                    switch (cbFFAspectRatio.SelectedIndex)
                    {
                        case 0:
                            VideoCapture1.FFMPEG_AspectRatioW = 0;
                            VideoCapture1.FFMPEG_AspectRatioH = 1;
                            break;

                        case 1:
                            VideoCapture1.FFMPEG_AspectRatioW = 1;
                            VideoCapture1.FFMPEG_AspectRatioH = 1;
                            break;

                        case 2:
                            VideoCapture1.FFMPEG_AspectRatioW = 4;
                            VideoCapture1.FFMPEG_AspectRatioH = 3;
                            break;

                        case 3:
                            VideoCapture1.FFMPEG_AspectRatioW = 16;
                            VideoCapture1.FFMPEG_AspectRatioH = 9;
                            break;
                    }

                    // Positions 0 to 3 map to the four TV system values. Other indexes leave the
                    // setting unchanged.
                    switch (cbFFConstaint.SelectedIndex)
                    {
                        case 0: VideoCapture1.FFMPEG_TVSystem = VFFFMPEGTVSystem.ffortNone; break; // None
                        case 1: VideoCapture1.FFMPEG_TVSystem = VFFFMPEGTVSystem.ffortNTSC; break; // NTSC
                        case 2: VideoCapture1.FFMPEG_TVSystem = VFFFMPEGTVSystem.ffortPAL; break; // PAL
                        case 3: VideoCapture1.FFMPEG_TVSystem = VFFFMPEGTVSystem.ffortDVD; break; // DVD
                    }

                    // Width and height are parsed as integers from the edit boxes.
                    VideoCapture1.FFMPEG_VideoWidth = Convert.ToInt32(edFFVideoWidth.Text);
                    VideoCapture1.FFMPEG_VideoHeight = Convert.ToInt32(edFFVideoHeight.Text);

                    // Video bitrates are entered in kilobits and multiplied by 1000, so "2000"
                    // becomes 2,000,000. Inputs above 2,147,483 overflow Int32 and wrap, because
                    // C# arithmetic is unchecked by default.
                    VideoCapture1.FFMPEG_VideoBitrate = Convert.ToInt32(edFFTargetBitrate.Text) * 1000;
                    VideoCapture1.FFMPEG_VideoMaxBitrate = Convert.ToInt32(edFFVideoBitrateMax.Text) * 1000;
                    VideoCapture1.FFMPEG_VideoMinBitrate = Convert.ToInt32(edFFVideoBitrateMin.Text) * 1000;
                    // The buffer size is not multiplied, so it is passed exactly as typed.
                    VideoCapture1.FFMPEG_VideoBufferSize = Convert.ToInt32(edFFVBVBufferSize.Text);

                    VideoCapture1.FFMPEG_AudioChannels = Convert.ToInt32(cbFFAudioChannels.Text);
                    VideoCapture1.FFMPEG_AudioSampleRate = Convert.ToInt32(cbFFAudioSampleRate.Text);
                    // The audio bitrate is also entered in kilobits, so "128" becomes 128,000.
                    VideoCapture1.FFMPEG_AudioBitrate = Convert.ToInt32(cbFFAudioBitrate.Text) * 1000;

                    // The interlace flag comes straight from its checkbox.
                    VideoCapture1.FFMPEG_Interlace = cbFFVideoInterlace.IsChecked == true;

                    break;
            }

            // crossbar
            if (cbCrossBarAvailable.IsEnabled)
                if (rbCrossbarSimple.IsChecked == true && cbCrossbarVideoInput.SelectedIndex != -1)
                {
                    // Runs only when the crossbar checkbox is enabled, simple mode is chosen and
                    // an input is selected. Existing connections are cleared first, then the
                    // chosen input is connected to "Video Decoder".
                    VideoCapture1.Video_CaptureDevice_CrossBar_ClearConnections();
                    VideoCapture1.Video_CaptureDevice_CrossBar_Connect(cbCrossbarVideoInput.Text, "Video Decoder", true);
                }

            // OpenCL
            VideoCapture1.OpenCL_Enabled = cbOpenCLEnabled.IsChecked == true;
            // OpenCL is initialized and its effect list cleared before effects are added, so
            // repeated starts don't stack duplicates.
            if (VideoCapture1.OpenCL_Enabled == true)
            {
                VideoCapture1.OpenCL_Init();

                VideoCapture1.OpenCL_ClearEffects();

                // Brightness is always added as enabled, using the slider's truncated value.
                // Grayscale and Invert are added every time too, with only their enabled flag
                // taken from the checkboxes.
                VideoCapture1.OpenCL_AddEffect("Brightness", VFOpenCLEffectType.Brightness, true, (int)slOCLBrightness.Value);
                VideoCapture1.OpenCL_AddEffect("Grayscale", VFOpenCLEffectType.Grayscale, cbOCLGrayscale.IsChecked == true);
                VideoCapture1.OpenCL_AddEffect("Invert", VFOpenCLEffectType.Invert, cbOCLInvert.IsChecked == true);
            }

            // video effects
            VideoCapture1.Video_Effects_Enabled = cbEffects.IsChecked == true;
            // This second clear follows setting Video_Effects_Enabled, and every effect below is
            // added after it.
            VideoCapture1.Video_Effects_Clear();

            // Deinterlacing is skipped in the two screen modes. It uses effect ID 1 with start and
            // stop times of 0.
            if (cbDeinterlace.IsChecked == true && VideoCapture1.Mode != VFVideoCaptureMode.ScreenPreview && VideoCapture1.Mode != VFVideoCaptureMode.ScreenPreviewAndCapture)
            {
                if (rbDeintBlendEnabled.IsChecked == true)
                    VideoCapture1.Video_Effects_Deinterlace_Blend(1, 0, 0, true, Convert.ToByte(edDeintBlendThreshold1.Text), Convert.ToByte(edDeintBlendThreshold2.Text), Convert.ToInt32(edDeintBlendConstants1.Text) / 10.0, Convert.ToInt32(edDeintBlendConstants2.Text) / 10.0);
                else
                    if (rbDeintCAVTEnabled.IsChecked == true)
                        VideoCapture1.Video_Effects_Deinterlace_CAVT(1, 0, 0, true, Convert.ToByte(edDeintCAVTThreshold.Text));
                    else
                        VideoCapture1.Video_Effects_Deinterlace_Triangle(1, 0, 0, true, Convert.ToByte(edDeintTriangleWeight.Text));
            }

            // Denoise is skipped for screen capture, like deinterlacing, and uses effect ID 2.
            // CAST is used when its radio is checked, otherwise Mosquito.
            if (cbDenoise.IsChecked == true && VideoCapture1.Mode != VFVideoCaptureMode.ScreenPreview && VideoCapture1.Mode != VFVideoCaptureMode.ScreenPreviewAndCapture)
            {
                if (rbDenoiseCAST.IsChecked == true)
                    VideoCapture1.Video_Effects_Denoise_CAST(2, 0, 0, true);
                else
                    VideoCapture1.Video_Effects_Denoise_Mosquito(2, 0, 0, true);
            }

            // Each adjustment is added only when it differs from its neutral value: above 0 for
            // lightness, contrast and darkness, and below 255 for saturation. They use IDs 11 to
            // 14.
            if (tbLightness.Value > 0)
                VideoCapture1.Video_Effect_Ex(11, 0, 0, true, VFVideoEffectType.LightnessPlus, tbLightness.Value);
            if (tbSaturation.Value < 255)
                VideoCapture1.Video_Effect_Ex(12, 0, 0, true, VFVideoEffectType.SaturationExtended, tbSaturation.Value);
            if (tbContrast.Value > 0)
                VideoCapture1.Video_Effect_Ex(13, 0, 0, true, VFVideoEffectType.Contrast, tbContrast.Value);
            if (tbDarkness.Value > 0)
                VideoCapture1.Video_Effect_Ex(14, 0, 0, true, VFVideoEffectType.Darkness, tbDarkness.Value);

            // The guard has already established that IsChecked is true, so the bool cast yields
            // true. Greyscale uses ID 15 and Invert uses ID 16.
            if (cbGreyscale.IsChecked == true)
                VideoCapture1.Video_Effect_Ex(15, 0, 0, (bool)cbGreyscale.IsChecked, VFVideoEffectType.Grayscale);

            if (cbInvert.IsChecked == true)
                VideoCapture1.Video_Effect_Ex(16, 0, 0, (bool)cbInvert.IsChecked, VFVideoEffectType.Invert);

            // The logo uses effect ID 18. "Show always" passes start and stop times of 0,
            // otherwise both times are parsed from the edit boxes.
            if (cbGraphicLogo.IsChecked == true)
            {
                // Left and top go through Convert.ToUInt32, so negative text throws. The color key
                // panel's Fill is cast to SolidColorBrush, which throws InvalidCastException if
                // the panel holds any other brush type.
                if (cbGraphicLogoShowAlways.IsChecked == true)
                    VideoCapture1.Video_Effects_Picture_Logo_Ex(
                        edGraphicLogoFilename.Text, // filename
                        18, // effect ID
                        0, // start time
                        0, // stop time
                        (bool)cbGraphicLogo.IsChecked, // enabled
                        Convert.ToUInt32(edGraphicLogoLeft.Text), // left
                        Convert.ToUInt32(edGraphicLogoTop.Text), // top
                        null, // image
                        (int)tbGraphicLogoTransp.Value, // transparency level
                        ((SolidColorBrush)pnGraphicLogoColorKey.Fill).Color, // clorKeyColor
                        cbGraphicLogoUseColorKey.IsChecked == true
                        );
                else
                    VideoCapture1.Video_Effects_Picture_Logo_Ex(
                        edGraphicLogoFilename.Text, // filename
                        18, // effect ID
                        Convert.ToInt32(edGraphicLogoStartTime.Text), // start time
                        Convert.ToInt32(edGraphicLogoStopTime.Text), // stop time
                        (bool)cbGraphicLogo.IsChecked, // enabled
                        Convert.ToUInt32(edGraphicLogoLeft.Text), // left
                        Convert.ToUInt32(edGraphicLogoTop.Text), // top
                        null, // image
                        (int)tbGraphicLogoTransp.Value, // transparency level
                        ((SolidColorBrush)pnGraphicLogoColorKey.Fill).Color, // clorKeyColor
                        cbGraphicLogoUseColorKey.IsChecked == true
                        );
            }

            // The text logo is set up by reusing the update button's handler, which receives this
            // handler's own sender and arguments.
            if (cbTextLogo.IsChecked == true)
                btTextLogoUpdateParams_Click(sender, e);

            // chroma key
            VideoCapture1.ChromaKey_Enabled = cbChromaKeyEnabled.IsChecked == true;
            // Both contrast sliders are truncated to int. The image file name is copied even when
            // chroma key is disabled.
            VideoCapture1.ChromaKey_ContrastHigh = (int)tbChromaKeyContrastHigh.Value;
            VideoCapture1.ChromaKey_ContrastLow = (int)tbChromaKeyContrastLow.Value;
            VideoCapture1.ChromaKey_ImageFilename = edChromaKeyImage.Text;
            // Green is checked first, then blue. When neither radio is checked, the key color is
            // red.
            if (rbChromaKeyGreen.IsChecked == true)
                VideoCapture1.ChromaKey_Color = VFChromaColor.ckcGreen;
            else
                if (rbChromaKeyBlue.IsChecked == true)
                    VideoCapture1.ChromaKey_Color = VFChromaColor.ckcBlue;
                else
                    VideoCapture1.ChromaKey_Color = VFChromaColor.ckcRed;

            // AForge motion detection
            VideoCapture1.AForge_Motion_Detection_Enabled = cbAFMotionDetection.IsChecked == true;
            // Highlight mode is used when its checkbox is checked. Otherwise the processor type is
            // MotionArea.
            if (cbAFMotionHighlight.IsChecked == true)
                VideoCapture1.AForge_Motion_Detection_ProcessorType = AFMotionProcessorType.HighlightMotionRegions;
            else
                VideoCapture1.AForge_Motion_Detection_ProcessorType = AFMotionProcessorType.MotionArea;

            // network streaming
            VideoCapture1.Network_Streaming_Enabled = cbNetworkStreaming.IsChecked == true;
            // Every streaming property below is set only when streaming is enabled. When it is
            // disabled, they keep their earlier values.
            if (VideoCapture1.Network_Streaming_Enabled == true)
            {
                if (rbNetworkWMV.IsChecked == true)
                {
                    VideoCapture1.Network_Streaming_Format = VFNetworkStreamingFormat.ASFStreaming;

                    // When streaming reuses the main WMV settings, FillWMVSettings runs again
                    // here, even if the output format isn't WMV.
                    VideoCapture1.Network_Streaming_WMV_UseMain_WMV_Settings = rbNetworkStreamingUseMainWMVSettings.IsChecked == true;
                    if (VideoCapture1.Network_Streaming_WMV_UseMain_WMV_Settings == true)
                        FillWMVSettings();

                    VideoCapture1.Network_Streaming_WMV_Profile_FileName = edNetworkStreamingWMVProfile.Text;
                    VideoCapture1.Network_Streaming_WMV_Maximum_Clients = Convert.ToInt32(edMaximumClients.Text);
                    // WMV and RTSP streaming both write the same Network_Streaming_Network_Port
                    // property, each from its own edit box.
                    VideoCapture1.Network_Streaming_Network_Port = Convert.ToInt32(edWMVNetworkPort.Text);
                }
                else
                {
                    VideoCapture1.Network_Streaming_Format = VFNetworkStreamingFormat.RTSPStreaming;

                    // RTSP video codec selection follows the same pattern as the custom format:
                    // the codec list sets the flag false, the other list sets it true.
                    if (rbRTSPVideoCodecsCat.IsChecked == true)
                    {
                        VideoCapture1.Network_Streaming_RTSP_Video_Codec = cbRTSPVideoCodec.Text;
                        VideoCapture1.Network_Streaming_RTSP_Video_Codec_Use_Filters_Category = false;
                    }
                    else
                    {
                        VideoCapture1.Network_Streaming_RTSP_Video_Codec = cbRTSPVideoCodecDS.Text;
                        VideoCapture1.Network_Streaming_RTSP_Video_Codec_Use_Filters_Category = true;
                    }

                    // The audio codec follows the same two-list rule as video.
                    if (rbRTSPAudioCodecsCat.IsChecked == true)
                    {
                        VideoCapture1.Network_Streaming_RTSP_Audio_Codec = cbRTSPAudioCodec.Text;
                        VideoCapture1.Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category = false;
                    }
                    else
                    {
                        VideoCapture1.Network_Streaming_RTSP_Audio_Codec = cbRTSPAudioCodecDS.Text;
                        VideoCapture1.Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category = true;
                    }

                    // The RTSP port is parsed from its own edit box.
                    VideoCapture1.Network_Streaming_Network_Port = Convert.ToInt32(edRTSPServerPort.Text);
                }

                // Streaming audio is applied for both WMV and RTSP.
                VideoCapture1.Network_Streaming_Audio_Enabled = cbNetworkStreamingAudioEnabled.IsChecked == true;
            }

            // format
            VideoCapture1.Audio_CaptureFormat_UseBest = cbUseBestAudioInputFormat.IsChecked == true;
            // The "use best" flags and the explicit format text are all assigned. The format
            // string is copied even when "use best" is checked.
            VideoCapture1.Video_CaptureFormat_UseBest = cbUseBestVideoInputFormat.IsChecked == true;
            VideoCapture1.Video_CaptureFormat = cbVideoInputFormat.Text;

            // renderer
            if (rbWPF.IsChecked == true)
                VideoCapture1.Video_Renderer = VFVideoRendererWPF.WPF;
            else
                VideoCapture1.Video_Renderer = VFVideoRendererWPF.MadVR;

            // Stretching
            if (cbStretch.IsChecked == true)
                VideoCapture1.Stretch = System.Windows.Media.Stretch.Fill;
            else
                VideoCapture1.Stretch = System.Windows.Media.Stretch.Uniform;

            // resizing
            VideoCapture1.Video_ResizeOrCrop_Enabled = false;
            // The resize-or-crop flag is first set to false above. Resize or crop can each turn it
            // on, so it ends up true when either checkbox is checked.
            if (cbResize.IsChecked == true)
            {
                VideoCapture1.Video_ResizeOrCrop_Enabled = true;
                VideoCapture1.Video_Resize_NewWidth = Convert.ToInt32(edResizeWidth.Text);
                VideoCapture1.Video_Resize_NewHeight = Convert.ToInt32(edResizeHeight.Text);
                VideoCapture1.Video_Resize_LetterBox = cbResizeLetterbox.IsChecked == true;
                // Positions 0 to 3 select the resize algorithm. Any other index keeps the previous
                // mode.
                switch (cbResizeMode.SelectedIndex)
                {
                    case 0: VideoCapture1.Video_Resize_Mode = VFResizeMode.rmFast; break;
                    case 1: VideoCapture1.Video_Resize_Mode = VFResizeMode.rmBilinear; break;
                    case 2: VideoCapture1.Video_Resize_Mode = VFResizeMode.rmBicubic; break;
                    case 3: VideoCapture1.Video_Resize_Mode = VFResizeMode.rmSuperSampling; break;
                }
            }
            else // clear settings
            {
                // With resize off, width, height and letterbox are reset to 0 and false, so stale
                // sizes are not carried over.
                VideoCapture1.Video_Resize_NewWidth = 0;
                VideoCapture1.Video_Resize_NewHeight = 0;
                VideoCapture1.Video_Resize_LetterBox = false;
            }

            // cropping
            if (cbCrop.IsChecked == true)
            {
                // Crop sets the shared flag to true even when resize is off. The four margins are
                // parsed as integers.
                VideoCapture1.Video_ResizeOrCrop_Enabled = true;
                VideoCapture1.Video_Crop_Left = Convert.ToInt32(edCropLeft.Text);
                VideoCapture1.Video_Crop_Top = Convert.ToInt32(edCropTop.Text);
                VideoCapture1.Video_Crop_Right = Convert.ToInt32(edCropRight.Text);
                VideoCapture1.Video_Crop_Bottom = Convert.ToInt32(edCropBottom.Text);
            }
            else // clear settings
            {
                // With crop off, all four margins are zeroed.
                VideoCapture1.Video_Crop_Left = 0;
                VideoCapture1.Video_Crop_Top = 0;
                VideoCapture1.Video_Crop_Right = 0;
                VideoCapture1.Video_Crop_Bottom = 0;
            }

            // rotation
            switch (cbRotate.SelectedIndex)
            {
                // Positions 0 to 3 give no rotation, 90, 180 and 270. An unmatched index keeps the
                // earlier rotation.
                case 0: VideoCapture1.Video_Rotation = VFRotateMode.rmNone; break;
                case 1: VideoCapture1.Video_Rotation = VFRotateMode.rm90; break;
                case 2: VideoCapture1.Video_Rotation = VFRotateMode.rm180; break;
                case 3: VideoCapture1.Video_Rotation = VFRotateMode.rm270; break;
            }

            // MPEG decoders use the same rule as the IP decoders: position 0 or no selection gives
            // an empty name.
            if (cbMPEGVideoDecoder.SelectedIndex < 1)
                VideoCapture1.MPEG_Video_Decoder = string.Empty;
            else
                VideoCapture1.MPEG_Video_Decoder = cbMPEGVideoDecoder.Text;

            if (cbMPEGAudioDecoder.SelectedIndex < 1)
                VideoCapture1.MPEG_Audio_Decoder = string.Empty;
            else
                VideoCapture1.MPEG_Audio_Decoder = cbMPEGAudioDecoder.Text;

            // dv decoder options
            if (rbDVResFull.IsChecked == true)
                VideoCapture1.DV_Decoder_Video_Resolution = VFDVVideoResolution.dvrFull;
            else
                if (rbDVResHalf.IsChecked == true)
                    VideoCapture1.DV_Decoder_Video_Resolution = VFDVVideoResolution.dvrHalf;
                else
                    if (rbDVResQuarter.IsChecked == true)
                        VideoCapture1.DV_Decoder_Video_Resolution = VFDVVideoResolution.dvrQuarter;
                    else
                        VideoCapture1.DV_Decoder_Video_Resolution = VFDVVideoResolution.dvrSD;

            // motion detection
            VideoCapture1.MotionDetection_Enabled = cbMotDetEnabled.IsChecked == true;
            // The settings handler is called with null sender and arguments, so it must not
            // dereference either one.
            if (VideoCapture1.MotionDetection_Enabled)
            {
                // for settings
                btMotDetUpdateSettings_Click(null, null);
            }

            // audio effects
            VideoCapture1.Audio_Effects_Enabled = cbAudioEffectsEnabled.IsChecked == true;
            // Audio effects are added only when the feature is enabled. When it is disabled,
            // AddAudioEffects is not called at all.
            if (VideoCapture1.Audio_Effects_Enabled == true)
            {
                AddAudioEffects();
            }

            // pip
            VideoCapture1.PIP_Mode = (VFPIPMode)cbPIPMode.SelectedIndex;

            // separate capture
            VideoCapture1.SeparateCapture_Enabled = cbSeparateCaptureEnabled.IsChecked == true;

            // Start runs only after every property above is assigned. The streaming URL is read
            // into edNetworkURL after this call, because it is produced by starting the capture.
            VideoCapture1.Start();

            // network streaming url
            edNetworkURL.Text = VideoCapture1.Network_Streaming_URL;
        }
    }
}
