/*
 * Wires the window's controls to the VideoCapture1 engine and keeps the two in step. Form1_Load
 * fills every list from the engine through Fill, which selects the first entry and so fires each
 * list's selection handler in turn. After that, selection handlers push the chosen name into the
 * engine or enable the settings button matching it, and the settings buttons open a codec's or
 * filter's own property page. Sliders and check boxes resend their whole effect, logo or tuner
 * setting to the engine on each change, keyed by fixed integer IDs. Engine events reach the
 * controls only through the window's Dispatcher.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using VisioForge.Types;
using VisioForge.VideoCapture.WPF;

namespace Main_Demo
{
    /// <summary>
    /// The handlers HookUpEvents wires that the other files do not hold. Lists are filled from the engine, a
    /// settings button opens the filter's dialog, a slider or box sets the engine value it is named for.
    /// </summary>
    public partial class Window1 : Window
    {
        // Audio effect IDs: the order AddAudioEffects adds them in.
        private const int AmplifyID = 0, EqualizerID = 1, DynAmplifyID = 2, EchoID = 3, TrueBassID = 4, Sound3DID = 5;

        // Text logo effect ID (1, 2, 11 to 16 and 18 are taken by btStart_Click).
        private const int TextLogoID = 17;

        /// <summary>
        /// Font of the text logo. Only btFont_Click replaces it and only
        /// btTextLogoUpdateParams_Click reads it, so a new font appears on the video only after the
        /// next logo update.
        /// </summary>
        private System.Drawing.Font textLogoFont = new System.Drawing.Font("Arial", 32);

        /// <summary>
        /// Text colour of the text logo. It is chosen in the same font dialog but kept apart from
        /// the font, because a System.Drawing.Font carries no colour.
        /// </summary>
        private System.Drawing.Color textLogoFontColor = System.Drawing.Color.White;

        /// <summary>
        /// Delegate type whose signature matches AFMotionDelegateMethod: it takes a single float
        /// level.
        /// </summary>
        private delegate void AFMotionDelegate(float level);

        /// <summary>
        /// Shows a level on pbAFMotionLevel scaled by 100, so a level of 0.37 is drawn as 37. It
        /// sets a WPF control, so it must run on the UI thread.
        /// </summary>
        private void AFMotionDelegateMethod(float level)
        {
            pbAFMotionLevel.Value = level * 100;
        }

        /// <summary>
        /// Runs once when the window loads, before any capture. Each Fill call selects the first
        /// entry of its boxes, so the selection handlers of those boxes run during this method.
        /// Examples are the device, codec and tuner handlers, which push that first choice into the
        /// engine.
        /// </summary>
        private void Form1_Load(object sender, RoutedEventArgs e)
        {
            // The one device list feeds both the main video input box and the picture-in-picture
            // source box.
            Fill(VideoCapture1.Video_CaptureDevices(), cbVideoInputDevice, cbPIPDevice);
            Fill(VideoCapture1.Audio_CaptureDevices(), cbAudioInputDevice);
            Fill(VideoCapture1.Audio_OutputDevices(), cbAudioOutputDevice);
            Fill(VideoCapture1.Video_Codecs(), cbVideoCodecs, cbCustomVideoCodecs, cbRTSPVideoCodec);
            Fill(VideoCapture1.Audio_Codecs(), cbAudioCodecs, cbAudioCodecs2, cbCustomAudioCodecs, cbRTSPAudioCodec);
            // One DirectShow filter list serves the effect filter box, the custom output filter,
            // muxer and file writer boxes, and the two RTSP filter boxes.
            Fill(VideoCapture1.DirectShow_Filters(), cbFilters, cbCustomDSFilterV, cbCustomDSFilterA, cbCustomMuxer, cbCustomFilewriter, cbRTSPVideoCodecDS, cbRTSPAudioCodecDS);
            Fill(VideoCapture1.Special_Filters(VFSpecialFilterType.HardwareVideoEncoder), cbMPEGEncoder);

            // Index 0 of the decoder lists is the default decoder (an empty name, see btStart_Click).
            Fill(VideoCapture1.Special_Filters(VFSpecialFilterType.MPEG2_Video_Decoders), cbMPEGVideoDecoder, cbIPVideoDecoder);
            Fill(VideoCapture1.Special_Filters(VFSpecialFilterType.MPEG_Audio_Decoders), cbMPEGAudioDecoder, cbIPAudioDecoder);
            Fill(VideoCapture1.TVTuner_Devices(), cbTVTuner);
            Fill(VideoCapture1.TVTuner_Modes(), cbTVMode);
            Fill(VideoCapture1.TVTuner_Countries(), cbTVCountry);
            Fill(VideoCapture1.TVTuner_TVFormats(), cbTVSystem);
            Fill(VideoCapture1.Audio_Effects_Equalizer_Presets(), cbAudEqualizerPreset);
            Fill(VideoCapture1.WMV_Custom_Audio_Codecs(), cbWMVAudioCodec);
            Fill(VideoCapture1.WMV_Custom_Video_Codecs(), cbWMVVideoCodec);

            // Default paths: output.avi in the user's Documents folder, and screenshots in the
            // Pictures folder.
            edOutput.Text = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "output.avi");
            edScreenshotsFolder.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        }

        /// <summary>
        /// Appends every item to each box in turn and never clears a box first, so callers that
        /// refill a box call Items.Clear before Fill. An empty list leaves the box with no
        /// selection (SelectedIndex -1), and Selected then returns an empty string for it.
        /// </summary>
        private static void Fill(System.Collections.Generic.List<string> items, params ComboBox[] boxes)
        {
            foreach (ComboBox box in boxes)
            {
                foreach (string item in items)
                {
                    box.Items.Add(item);
                }

                if (box.Items.Count > 0)
                {
                    // Setting SelectedIndex raises the box's SelectionChanged event, so a handler
                    // wired to the box runs at once with the first item.
                    box.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Gives the selected entry as a string, or an empty string when nothing is selected or the
        /// entry is not a string. The handlers therefore never pass null to the engine.
        /// </summary>
        private static string Selected(ComboBox box)
        {
            return box.SelectedItem as string ?? string.Empty;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Capture is stopped first so that it has ended before Dispose releases the control.
            VideoCapture1.Stop();
            VideoCapture1.Dispose();
        }

        private void btStop_Click(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Stop();
        }

        private void btPause_Click(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Pause();
        }

        private void btResume_Click(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Resume();
        }

        private void VideoCapture1_OnError(object sender, ErrorsEventArgs e)
        {
            // The message is posted to the window's Dispatcher, so the log is changed on the UI
            // thread whatever thread raised the event. BeginInvoke does not wait for the append to
            // finish.
            Dispatcher.BeginInvoke(new Action(() => mmLog.AppendText(e.Message + Environment.NewLine)));
        }

        private void VideoCapture1_OnMotion(object sender, MotionDetectionEventArgs e)
        {
            // Posted to the UI thread like the error log. Here e.Level goes to the bar unscaled,
            // unlike the level shown by AFMotionDelegateMethod.
            Dispatcher.BeginInvoke(new Action(() => pbMotionLevel.Value = e.Level));
        }

        private void VideoCapture1_OnTVTunerTuneChannels(object sender, TVTunerTuneChannelsEventArgs e)
        {
            // Each event reports one step of the channel scan. The progress bar is updated every
            // time, but a channel is listed only when a signal was found on it. btStartTune_Click
            // empties the list before the scan.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                pbChannels.Value = e.Progress;
                if (e.SignalPresent)
                {
                    cbTVChannel.Items.Add(e.Channel.ToString());
                }
            }));
        }

        #region Dialogs of codecs and filters

        private static bool VideoCodecHasDialog(string name)
        {
            // True when either property page exists. This matches VideoCodecShowDialog, so a
            // settings button enabled by this test always opens some page.
            return VideoCapture.Video_Codec_Has_Dialog(name, VFPropertyPage.Basic) || VideoCapture.Video_Codec_Has_Dialog(name, VFPropertyPage.Format);
        }

        private static void VideoCodecShowDialog(string name)
        {
            // The Basic page is preferred and the Format page is the fallback. When the codec has
            // neither, nothing is shown. IntPtr.Zero passes no owner window.
            if (VideoCapture.Video_Codec_Has_Dialog(name, VFPropertyPage.Basic))
                VideoCapture.Video_Codec_Show_Dialog(IntPtr.Zero, name, VFPropertyPage.Basic);
            else if (VideoCapture.Video_Codec_Has_Dialog(name, VFPropertyPage.Format))
                VideoCapture.Video_Codec_Show_Dialog(IntPtr.Zero, name, VFPropertyPage.Format);
        }

        private static bool AudioCodecHasDialog(string name)
        {
            // Same test as for video codecs: true when either the Basic or the Format page exists.
            return VideoCapture.Audio_Codec_Has_Dialog(name, VFPropertyPage.Basic) || VideoCapture.Audio_Codec_Has_Dialog(name, VFPropertyPage.Format);
        }

        private static void AudioCodecShowDialog(string name)
        {
            // Basic page first, then Format, and nothing when the codec has neither.
            if (VideoCapture.Audio_Codec_Has_Dialog(name, VFPropertyPage.Basic))
                VideoCapture.Audio_Codec_Show_Dialog(IntPtr.Zero, name, VFPropertyPage.Basic);
            else if (VideoCapture.Audio_Codec_Has_Dialog(name, VFPropertyPage.Format))
                VideoCapture.Audio_Codec_Show_Dialog(IntPtr.Zero, name, VFPropertyPage.Format);
        }

        private static bool FilterHasDialog(string name)
        {
            // Used for DirectShow filters, muxers, file writers, decoders and the audio capture
            // device alike: true when either page exists.
            return VideoCapture.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Basic) || VideoCapture.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Format);
        }

        private static void FilterShowDialog(string name)
        {
            // Basic page first, then Format, and nothing when the filter has neither.
            if (VideoCapture.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Basic))
                VideoCapture.DirectShow_Filter_Show_Dialog(IntPtr.Zero, name, VFPropertyPage.Basic);
            else if (VideoCapture.DirectShow_Filter_Has_Dialog(name, VFPropertyPage.Format))
                VideoCapture.DirectShow_Filter_Show_Dialog(IntPtr.Zero, name, VFPropertyPage.Format);
        }

        private void cbVideoCodecs_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selected returns an empty string when nothing is chosen, and the button state then
            // comes from asking the engine about an empty name.
            btVideoSettings.IsEnabled = VideoCodecHasDialog(Selected(cbVideoCodecs));
        }

        private void btVideoSettings_Click(object sender, RoutedEventArgs e)
        {
            // The button reads the codec name from the box's Text, while the enable test reads
            // SelectedItem.
            VideoCodecShowDialog(cbVideoCodecs.Text);
        }

        private void cbUncVideo_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so "!= true" keeps the codec list enabled both when the box is
            // unchecked and when it is indeterminate.
            cbVideoCodecs.IsEnabled = cbUncVideo.IsChecked != true;
        }

        private void cbAudioCodecs_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            btAudioSettings.IsEnabled = AudioCodecHasDialog(Selected(cbAudioCodecs));
        }

        private void btAudioSettings_Click(object sender, RoutedEventArgs e)
        {
            AudioCodecShowDialog(cbAudioCodecs.Text);
        }

        private void cbAudioCodecs2_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as the first audio codec box, for the second audio codec box and its own
            // settings button.
            btAudioSettings2.IsEnabled = AudioCodecHasDialog(Selected(cbAudioCodecs2));
        }

        private void btAudioSettings2_Click(object sender, RoutedEventArgs e)
        {
            AudioCodecShowDialog(cbAudioCodecs2.Text);
        }

        // The custom-output handlers below also serve the RTSP tab: the sender tells which pair is meant.
        private void cbCustomVideoCodecs_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender == cbRTSPVideoCodec ? btRTSPVideoCodecSettings : btCustomVideoCodecSettings).IsEnabled = VideoCodecHasDialog(Selected((ComboBox)sender));
        }

        /// <summary>
        /// The sender picks the list: the RTSP settings button reads the RTSP codec box, and any
        /// other sender reads the custom-output codec box.
        /// </summary>
        private void btCustomVideoCodecSettings_Click(object sender, RoutedEventArgs e)
        {
            VideoCodecShowDialog((sender == btRTSPVideoCodecSettings ? cbRTSPVideoCodec : cbCustomVideoCodecs).Text);
        }

        /// <summary>
        /// The sender decides which button is updated: the RTSP DirectShow video box drives the
        /// RTSP button, and any other box drives the custom-output button.
        /// </summary>
        private void cbCustomDSFilterV_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender == cbRTSPVideoCodecDS ? btRTSPVideoCodecDSSettings : btCustomDSFiltersVSettings).IsEnabled = FilterHasDialog(Selected((ComboBox)sender));
        }

        private void btCustomDSFiltersVSettings_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the enable handler: the RTSP button opens the filter chosen in the RTSP
            // DirectShow video box.
            FilterShowDialog((sender == btRTSPVideoCodecDSSettings ? cbRTSPVideoCodecDS : cbCustomDSFilterV).Text);
        }

        /// <summary>
        /// Same pairing for audio codecs: the RTSP audio codec box drives the RTSP settings button,
        /// and any other box drives the custom one.
        /// </summary>
        private void cbCustomAudioCodecs_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender == cbRTSPAudioCodec ? btRTSPAudioCodecSettings : btCustomAudioCodecSettings).IsEnabled = AudioCodecHasDialog(Selected((ComboBox)sender));
        }

        private void btCustomAudioCodecSettings_Click(object sender, RoutedEventArgs e)
        {
            // The RTSP button opens the RTSP audio codec's page, and any other sender opens the
            // custom audio codec's page.
            AudioCodecShowDialog((sender == btRTSPAudioCodecSettings ? cbRTSPAudioCodec : cbCustomAudioCodecs).Text);
        }

        /// <summary>
        /// Same pairing for the DirectShow audio filter boxes of the RTSP and custom outputs.
        /// </summary>
        private void cbCustomDSFilterA_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender == cbRTSPAudioCodecDS ? btRTSPAudioCodecDSSettings : btCustomDSFiltersASettings).IsEnabled = FilterHasDialog(Selected((ComboBox)sender));
        }

        private void btCustomDSFiltersASettings_Click(object sender, RoutedEventArgs e)
        {
            // Opens the page of the filter chosen in whichever audio filter box belongs to the
            // clicked button.
            FilterShowDialog((sender == btRTSPAudioCodecDSSettings ? cbRTSPAudioCodecDS : cbCustomDSFilterA).Text);
        }

        private void cbCustomMuxer_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // The muxer box and the file writer box below both come from the DirectShow filter
            // list, so both use the filter dialog helpers.
            btCustomMuxerSettings.IsEnabled = FilterHasDialog(Selected(cbCustomMuxer));
        }

        private void btCustomMuxerSettings_Click(object sender, RoutedEventArgs e)
        {
            FilterShowDialog(cbCustomMuxer.Text);
        }

        private void cbCustomFilewriter_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            btCustomFilewriterSettings.IsEnabled = FilterHasDialog(Selected(cbCustomFilewriter));
        }

        private void btCustomFilewriterSettings_Click(object sender, RoutedEventArgs e)
        {
            FilterShowDialog(cbCustomFilewriter.Text);
        }

        private void cbUseSpecialFilewriter_Checked(object sender, RoutedEventArgs e)
        {
            // "== true" treats an indeterminate check box as unchecked, which leaves the file
            // writer list disabled.
            cbCustomFilewriter.IsEnabled = cbUseSpecialFilewriter.IsChecked == true;
        }

        private void cbMPEGEncoder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The encoder name reaches the engine on every selection change. It is an empty string
            // when nothing is selected.
            VideoCapture1.Video_CaptureDevice_InternalMPEGEncoder_Name = Selected(cbMPEGEncoder);
        }

        private void btMPEGEncoderShowDialog_Click(object sender, RoutedEventArgs e)
        {
            // The engine opens the dialog for the encoder name stored by
            // cbMPEGEncoder_SelectionChanged.
            VideoCapture1.Video_CaptureDevice_InternalMPEGEncoder_ShowDialog();
        }

        private void cbMPEGVideoDecoder_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is excluded, so the default decoder entry never enables the settings button.
            // Any other entry enables it only if the filter has a page.
            btMPEGVidDecSetting.IsEnabled = cbMPEGVideoDecoder.SelectedIndex > 0 && FilterHasDialog(Selected(cbMPEGVideoDecoder));
        }

        private void btMPEGVidDecSetting_Click(object sender, RoutedEventArgs e)
        {
            // The same index guard as the enable test, so a click on index 0 does nothing.
            if (cbMPEGVideoDecoder.SelectedIndex > 0)
                FilterShowDialog(cbMPEGVideoDecoder.Text);
        }

        private void cbMPEGAudioDecoder_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 of the audio decoder list is excluded in the same way as for the video
            // decoder.
            btMPEGAudDecSettings.IsEnabled = cbMPEGAudioDecoder.SelectedIndex > 0 && FilterHasDialog(Selected(cbMPEGAudioDecoder));
        }

        private void btMPEGAudDecSettings_Click(object sender, RoutedEventArgs e)
        {
            // The same index guard as the enable test of the audio decoder box.
            if (cbMPEGAudioDecoder.SelectedIndex > 0)
                FilterShowDialog(cbMPEGAudioDecoder.Text);
        }

        #endregion

        #region Output: WMV, file names

        // The WMV output takes an external profile file, or the custom codec settings when rbWMVCustom is checked.
        private void FillWMVSettings()
        {
            // "== true" treats an indeterminate radio button as unchecked, which selects the
            // external profile branch.
            if (rbWMVCustom.IsChecked == true)
            {
                VideoCapture1.WMV_Mode = VFWMVMode.VFWMV_CUSTOM_PROFILE;
                VideoCapture1.WMV_Custom_Video_Codec = cbWMVVideoCodec.Text;
                // The box value is multiplied by 1000 before it reaches the engine, so "500"
                // becomes 500000. Text that is not a whole number makes Convert.ToInt32 throw a
                // FormatException.
                VideoCapture1.WMV_Custom_Video_Bitrate = Convert.ToInt32(edWMVVideoBitrate.Text) * 1000;
                VideoCapture1.WMV_Custom_Audio_Codec = cbWMVAudioCodec.Text;
                // The format names come from cbWMVAudioFormat, which
                // cbWMVAudioCodec_SelectedIndexChanged refills for the current codec.
                VideoCapture1.WMV_Custom_Audio_Format = cbWMVAudioFormat.Text;
            }
            else
            {
                VideoCapture1.WMV_Mode = VFWMVMode.VFWMV_EXTERNAL_PROFILE;
                // Only the profile file name is sent in this branch. The custom codec settings are
                // left as they were.
                VideoCapture1.WMV_External_Profile_File_Name = edWMVProfile.Text;
            }
        }

        private void btSelectWM_Click(object sender, RoutedEventArgs e)
        {
            // The filter lists only .prx files. The profile box changes only when the dialog
            // returns true, so Cancel keeps the old path.
            OpenFileDialog dlg = new OpenFileDialog { Filter = "WM profiles|*.prx" };
            if (dlg.ShowDialog() == true)
                edWMVProfile.Text = dlg.FileName;
        }

        private void cbWMVVideoMode_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list index is cast straight to VFWMVStreamMode, so the items must be listed in
            // the enum's order. With nothing selected, the value cast is -1.
            VideoCapture1.WMV_Custom_Video_Mode = (VFWMVStreamMode)cbWMVVideoMode.SelectedIndex;
        }

        private void cbWMVAudioMode_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same index-to-enum cast as the video mode, so the audio mode list must follow
            // VFWMVStreamMode's order too.
            VideoCapture1.WMV_Custom_Audio_Mode = (VFWMVStreamMode)cbWMVAudioMode.SelectedIndex;
        }

        private void cbWMVAudioCodec_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is cleared first because Fill only appends. Fill then selects the codec's
            // first format.
            cbWMVAudioFormat.Items.Clear();
            Fill(VideoCapture1.WMV_Custom_Audio_Formats(Selected(cbWMVAudioCodec)), cbWMVAudioFormat);
        }

        private void btSelectOutput_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens at the current output path, and the box changes only on OK.
            SaveFileDialog dlg = new SaveFileDialog { FileName = edOutput.Text };
            if (dlg.ShowDialog() == true)
                edOutput.Text = dlg.FileName;
        }

        private void btSelectWMVProfileNetwork_Click(object sender, RoutedEventArgs e)
        {
            // The network streaming profile is picked the same way as the file output profile, but
            // into its own box.
            OpenFileDialog dlg = new OpenFileDialog { Filter = "WM profiles|*.prx" };
            if (dlg.ShowDialog() == true)
                edNetworkStreamingWMVProfile.Text = dlg.FileName;
        }

        private void btRefreshClients_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the client list from scratch. The loop re-reads the client count on every
            // pass.
            lbNetworkClients.Items.Clear();
            for (int i = 0; i < VideoCapture1.Network_Streaming_WMV_Clients_GetCount(); i++)
            {
                int port;
                string address, dnsName;
                VideoCapture1.Network_Streaming_WMV_Clients_GetInfo(i, out port, out address, out dnsName);
                // Each entry has the form "address:port dnsName", with the port number turned into
                // text by the string concatenation.
                lbNetworkClients.Items.Add(address + ":" + port + " " + dnsName);
            }
        }

        // The label next to the network URL opens that URL with the shell's default player.
        private void linkLabel1_LinkClicked(object sender, MouseButtonEventArgs e)
        {
            // An empty box starts nothing. Otherwise Process.Start hands the text to the shell,
            // which opens it with the program registered for it.
            if (edNetworkURL.Text != string.Empty)
                System.Diagnostics.Process.Start(edNetworkURL.Text);
        }

        #endregion

        #region Text and graphic logo

        private static System.Drawing.Color ToDrawingColor(Shape shape)
        {
            // The shape's Fill must be a SolidColorBrush, or the cast throws an
            // InvalidCastException. The alpha, red, green and blue bytes are copied one for one.
            Color c = ((SolidColorBrush)shape.Fill).Color;
            return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        private static void PickColor(Shape shape)
        {
            // The WinForms colour dialog opens with the shape's current colour. The swatch is
            // repainted only on OK, so Cancel leaves it unchanged.
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog { Color = ToDrawingColor(shape) };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                shape.Fill = new SolidColorBrush(Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B));
        }

        /// <summary>
        /// All six text logo swatches only change their own Fill. The new colours reach the engine
        /// at the next btTextLogoUpdateParams_Click.
        /// </summary>
        private void pnTextLogoGradColor1_MouseDown(object sender, MouseButtonEventArgs e) => PickColor(pnTextLogoGradColor1);

        private void pnTextLogoGradColor2_MouseDown(object sender, MouseButtonEventArgs e) => PickColor(pnTextLogoGradColor2);

        private void pnTextLogoInnerColor_MouseDown(object sender, MouseButtonEventArgs e) => PickColor(pnTextLogoInnerColor);

        private void pnTextLogoOuterColor_MouseDown(object sender, MouseButtonEventArgs e) => PickColor(pnTextLogoOuterColor);

        private void pnTextLogoShapeColor_MouseDown(object sender, MouseButtonEventArgs e) => PickColor(pnTextLogoShapeColor);

        private void pnTextLogoBGColor_MouseDown(object sender, MouseButtonEventArgs e) => PickColor(pnTextLogoBGColor);

        private void btFont_Click(object sender, RoutedEventArgs e)
        {
            // ShowColor adds a colour picker to the font dialog. Font and colour are both replaced
            // only when the dialog returns OK.
            System.Windows.Forms.FontDialog dlg = new System.Windows.Forms.FontDialog { Font = textLogoFont, Color = textLogoFontColor, ShowColor = true };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textLogoFont = dlg.Font;
                textLogoFontColor = dlg.Color;
            }
        }

        private void cbTextLogo_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Turning the check box on or off resends the whole text logo, with enabled taken from
            // the box.
            btTextLogoUpdateParams_Click(sender, e);
        }

        /// <summary>
        /// Sends the text logo in a fixed order, all under TextLogoID: the base text and font, then
        /// gradient, effect and shape, and finally Update. Update comes last, so the engine
        /// receives every part before it is told to refresh.
        /// </summary>
        private void btTextLogoUpdateParams_Click(object sender, RoutedEventArgs e)
        {
            bool enabled = cbTextLogo.IsChecked == true;
            // The font size is truncated to an int, so 32.5 points become 32. A position box
            // holding anything but a whole number makes Convert.ToInt32 throw before anything is
            // sent.
            VideoCapture1.Video_Effects_Text_Logo(TextLogoID, 0, 0, enabled, edTextLogo.Text, Convert.ToInt32(edTextLogoLeft.Text), Convert.ToInt32(edTextLogoTop.Text), cbTextLogoTranspBG.IsChecked == true,
                textLogoFont.Name, (int)textLogoFont.Size, textLogoFont.Bold, textLogoFont.Italic, textLogoFont.Underline, textLogoFont.Strikeout, textLogoFontColor, ToDrawingColor(pnTextLogoBGColor));
            VideoCapture1.Video_Effects_Text_Logo_Parameters_Gradient(TextLogoID, cbTextLogoGradientEnabled.IsChecked == true, VFTextGradientMode.Vertical, ToDrawingColor(pnTextLogoGradColor1), ToDrawingColor(pnTextLogoGradColor2));
            // The effect modes are listed in the order None, Inner, Outer, InnerAndOuter.
            VideoCapture1.Video_Effects_Text_Logo_Parameters_Effect(TextLogoID, (VFTextEffectMode)Math.Max(0, cbTextLogoEffectMode.SelectedIndex), ToDrawingColor(pnTextLogoInnerColor), ToDrawingColor(pnTextLogoOuterColor), 1, 1);
            // The shape is always a rectangle. Its four numeric arguments are always 0, and only
            // its on/off state and colour come from the form.
            VideoCapture1.Video_Effects_Text_Logo_Parameters_Shape(TextLogoID, cbTextLogoShapeEnabled.IsChecked == true, VFTextShapeType.Rectangle, 0, 0, 0, 0, ToDrawingColor(pnTextLogoShapeColor));
            VideoCapture1.Video_Effects_Text_Logo_Parameters_Update(TextLogoID, enabled);
        }

        private void UpdateGraphicLogo()
        {
            // With no file chosen, nothing is sent to the engine.
            if (edGraphicLogoFilename.Text == string.Empty)
                return;

            // When the logo is shown always, start and stop are passed as 0 and the time boxes are
            // not parsed at all.
            bool always = cbGraphicLogoShowAlways.IsChecked == true;
            // The logo always uses the fixed ID 18. Left and top go through Convert.ToUInt32, so a
            // negative number throws an OverflowException. The transparency slider is truncated to
            // an int. The colour key is passed as a WPF Color, unlike the text logo, which
            // converts its colours.
            VideoCapture1.Video_Effects_Picture_Logo_Ex(edGraphicLogoFilename.Text, 18, always ? 0 : Convert.ToInt32(edGraphicLogoStartTime.Text), always ? 0 : Convert.ToInt32(edGraphicLogoStopTime.Text),
                cbGraphicLogo.IsChecked == true, Convert.ToUInt32(edGraphicLogoLeft.Text), Convert.ToUInt32(edGraphicLogoTop.Text), null, (int)tbGraphicLogoTransp.Value,
                ((SolidColorBrush)pnGraphicLogoColorKey.Fill).Color, cbGraphicLogoUseColorKey.IsChecked == true);
        }

        /// <summary>
        /// Each graphic logo control resends the full logo through UpdateGraphicLogo.
        /// btSelectImage_Click only fills in the file name box.
        /// </summary>
        private void cbGraphicLogo_CheckedChanged(object sender, RoutedEventArgs e) => UpdateGraphicLogo();

        private void cbGraphicLogoShowAlways_CheckedChanged(object sender, RoutedEventArgs e) => UpdateGraphicLogo();

        private void tbGraphicLogoTransp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => UpdateGraphicLogo();

        private void cbGraphicLogoUseColorKey_Checked(object sender, RoutedEventArgs e) => UpdateGraphicLogo();

        private void pnGraphicLogoColorKey_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // UpdateGraphicLogo runs even when the dialog is cancelled. In that case it just
            // resends the unchanged colour.
            PickColor(pnGraphicLogoColorKey);
            UpdateGraphicLogo();
        }

        private void btSelectImage_Click(object sender, RoutedEventArgs e)
        {
            // Only the box is filled here. The logo reaches the engine when one of the graphic
            // logo handlers next runs UpdateGraphicLogo.
            OpenFileDialog dlg = new OpenFileDialog { Filter = "Images|*.bmp;*.jpg;*.png;*.gif" };
            if (dlg.ShowDialog() == true)
                edGraphicLogoFilename.Text = dlg.FileName;
        }

        #endregion

        #region Video effects, chroma key, filters

        private void tbLightness_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Effects 11 to 16 each belong to one control and are resent whole on every change.
            // Lightness, contrast and darkness count as on only above 0, so moving the slider to 0
            // switches the effect off.
            VideoCapture1.Video_Effect_Ex(11, 0, 0, tbLightness.Value > 0, VFVideoEffectType.LightnessPlus, tbLightness.Value);
        }

        private void tbSaturation_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Saturation is the reverse case: it counts as on only below 255, so at 255 the effect
            // is switched off.
            VideoCapture1.Video_Effect_Ex(12, 0, 0, tbSaturation.Value < 255, VFVideoEffectType.SaturationExtended, tbSaturation.Value);
        }

        private void tbContrast_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Video_Effect_Ex(13, 0, 0, tbContrast.Value > 0, VFVideoEffectType.Contrast, tbContrast.Value);
        }

        private void tbDarkness_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Video_Effect_Ex(14, 0, 0, tbDarkness.Value > 0, VFVideoEffectType.Darkness, tbDarkness.Value);
        }

        private void cbGreyscale_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Greyscale and invert take no value. The check box only switches them on or off.
            VideoCapture1.Video_Effect_Ex(15, 0, 0, cbGreyscale.IsChecked == true, VFVideoEffectType.Grayscale);
        }

        private void cbInvert_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Video_Effect_Ex(16, 0, 0, cbInvert.IsChecked == true, VFVideoEffectType.Invert);
        }

        private void tbChromaKeyContrastLow_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to an int before it reaches the engine.
            VideoCapture1.ChromaKey_ContrastLow = (int)tbChromaKeyContrastLow.Value;
        }

        private void tbChromaKeyContrastHigh_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.ChromaKey_ContrastHigh = (int)tbChromaKeyContrastHigh.Value;
        }

        private void btChromaKeySelectBGImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog { Filter = "Images|*.bmp;*.jpg;*.png" };
            if (dlg.ShowDialog() == true)
                VideoCapture1.ChromaKey_ImageFilename = edChromaKeyImage.Text = dlg.FileName;
        }

        private void cbFilters_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            btFilterSettings.IsEnabled = FilterHasDialog(Selected(cbFilters));
        }

        private void btFilterSettings_Click(object sender, RoutedEventArgs e)
        {
            FilterShowDialog(cbFilters.Text);
        }

        private void btFilterAdd_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex -1 means no filter is chosen, so nothing is added.
            if (cbFilters.SelectedIndex == -1)
                return;

            // The engine is told first and the list box second, so the list shows what the engine
            // was asked to hold. Adding the same filter twice lists it twice.
            VideoCapture1.Video_Filters_Add(cbFilters.Text);
            lbFilters.Items.Add(cbFilters.Text);
        }

        private void lbFilters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check runs first, so the string cast is never applied to an empty
            // selection.
            btFilterSettings2.IsEnabled = lbFilters.SelectedItem != null && FilterHasDialog((string)lbFilters.SelectedItem);
        }

        private void btFilterSettings2_Click(object sender, RoutedEventArgs e)
        {
            if (lbFilters.SelectedItem != null)
                FilterShowDialog((string)lbFilters.SelectedItem);
        }

        private void btFilterDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lbFilters.SelectedItem == null)
                return;

            // The filter is removed from the engine by name, then from the list box.
            VideoCapture1.Video_Filters_Delete((string)lbFilters.SelectedItem);
            lbFilters.Items.Remove(lbFilters.SelectedItem);
        }

        private void btFilterDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears the engine's filters and the list together so the two stay matched.
            VideoCapture1.Video_Filters_Clear();
            lbFilters.Items.Clear();
        }

        #endregion

        #region Audio effects

        // Added in the order of the ID constants above; the sliders then tune them by ID.
        private void AddAudioEffects()
        {
            // Clearing first makes the effects added next take IDs 0 to 5 in add order, which is
            // what the ID constants assume. Each effect starts on or off according to its check
            // box.
            VideoCapture1.Audio_Effects_Clear();
            VideoCapture1.Audio_Effects_Add(VFAudioEffectType.Amplify, cbAudAmplifyEnabled.IsChecked == true);
            VideoCapture1.Audio_Effects_Add(VFAudioEffectType.Equalizer, cbAudEqualizerEnabled.IsChecked == true);
            VideoCapture1.Audio_Effects_Add(VFAudioEffectType.DynamicAmplify, cbAudDynamicAmplifyEnabled.IsChecked == true);
            VideoCapture1.Audio_Effects_Add(VFAudioEffectType.EchoDelay, cbAudEchoEnabled.IsChecked == true);
            VideoCapture1.Audio_Effects_Add(VFAudioEffectType.TrueBass, cbAudTrueBassEnabled.IsChecked == true);
            VideoCapture1.Audio_Effects_Add(VFAudioEffectType.Sound3D, cbAudSound3DEnabled.IsChecked == true);

            // The slider handlers ignore their arguments, so null is passed. These calls push
            // every current slider value into the fresh effects.
            tbAudAmplifyAmp_Scroll(null, null);
            tbAudDynAmp_Scroll(null, null);
            tbAudDelay_Scroll(null, null);
            tbAudTrueBass_Scroll(null, null);
            tbAud3DSound_Scroll(null, null);
            // The ten equalizer sliders are sent as bands 0 to 9.
            for (int i = 0; i < 10; i++)
                SetEqualizerBand(i);

            // The preset picked before the equalizer existed is applied now (the sliders then show its bands).
            cbAudEqualizerPreset_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Maps a band index to its slider. The index must be from 0 to 9, or the array lookup
        /// throws an IndexOutOfRangeException. The array is built anew on each call.
        /// </summary>
        private Slider EqualizerBand(int index)
        {
            return new[] { tbAudEq0, tbAudEq1, tbAudEq2, tbAudEq3, tbAudEq4, tbAudEq5, tbAudEq6, tbAudEq7, tbAudEq8, tbAudEq9 }[index];
        }

        private void SetEqualizerBand(int index)
        {
            // The slider value is truncated to an int before it is sent.
            VideoCapture1.Audio_Effects_Equalizer_Band_Set(EqualizerID, index, (int)EqualizerBand(index).Value);
        }

        private void cbAudAmplifyEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The enable handlers switch an effect that is already added on or off by its ID,
            // without adding it again.
            VideoCapture1.Audio_Effects_Enable(AmplifyID, cbAudAmplifyEnabled.IsChecked == true);
        }

        private void tbAudAmplifyAmp_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only the amplify level comes from the slider. The last argument is always false.
            VideoCapture1.Audio_Effects_Amplify(AmplifyID, (int)tbAudAmplifyAmp.Value, false);
        }

        private void cbAudEqualizerEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Audio_Effects_Enable(EqualizerID, cbAudEqualizerEnabled.IsChecked == true);
        }

        private void tbAudEq0_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(0);

        private void tbAudEq1_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(1);

        private void tbAudEq2_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(2);

        private void tbAudEq3_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(3);

        private void tbAudEq4_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(4);

        private void tbAudEq5_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(5);

        private void tbAudEq6_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(6);

        private void tbAudEq7_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(7);

        private void tbAudEq8_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(8);

        private void tbAudEq9_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => SetEqualizerBand(9);

        private void cbAudEqualizerPreset_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // The preset is set by its name. When no preset is selected, the name is an empty
            // string.
            VideoCapture1.Audio_Effects_Equalizer_Preset_Set(EqualizerID, Selected(cbAudEqualizerPreset));
            // The bands are then read back, so the sliders show the preset's values.
            btAudEqRefresh_Click(sender, e);
        }

        // Reads the bands back from the engine into the sliders.
        private void btAudEqRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Setting a slider's Value raises its ValueChanged event, so a handler on the slider
            // runs for each band read back.
            for (int i = 0; i < 10; i++)
                EqualizerBand(i).Value = VideoCapture1.Audio_Effects_Equalizer_Band_Get(EqualizerID, i);
        }

        private void cbAudDynamicAmplifyEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Audio_Effects_Enable(DynAmplifyID, cbAudDynamicAmplifyEnabled.IsChecked == true);
        }

        private void tbAudDynAmp_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Attack, amount and release are always sent together, so a change to any one of the
            // three sliders resends all three.
            VideoCapture1.Audio_Effects_DynamicAmplify(DynAmplifyID, (int)tbAudAttack.Value, (int)tbAudDynAmp.Value, (int)tbAudRelease.Value);
        }

        private void tbAudAttack_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => tbAudDynAmp_Scroll(sender, e);

        private void tbAudRelease_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => tbAudDynAmp_Scroll(sender, e);

        private void cbAudEchoEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Audio_Effects_Enable(EchoID, cbAudEchoEnabled.IsChecked == true);
        }

        private void tbAudDelay_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The echo count is the list index plus one, so index 0 means 1 echo and index 9 means
            // 10. With nothing selected, -1 + 1 sends 0.
            VideoCapture1.Audio_Effects_EchoDelay(EchoID, (int)tbAudDelayGain.Value, (int)tbAudDelay.Value, cbAudEchoHighPass.IsChecked == true, cbAudKillMain.IsChecked == true, Convert.ToByte(edAudNumEchos.SelectedIndex + 1));
        }

        private void tbAudDelayGain_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e) => tbAudDelay_Scroll(sender, e);

        /// <summary>
        /// The check boxes and the echo count list reuse the delay handler with null arguments,
        /// which it never reads.
        /// </summary>
        private void cbAudEchoHighPass_CheckedChanged(object sender, RoutedEventArgs e) => tbAudDelay_Scroll(null, null);

        private void cbAudKillMain_CheckedChanged(object sender, RoutedEventArgs e) => tbAudDelay_Scroll(null, null);

        // The echo count list holds 1 to 10.
        private void edAudNumEchos_SelectedItemChanged(object sender, SelectionChangedEventArgs e) => tbAudDelay_Scroll(null, null);

        private void cbAudSound3DEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Audio_Effects_Enable(Sound3DID, cbAudSound3DEnabled.IsChecked == true);
        }

        private void tbAud3DSound_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Audio_Effects_Sound3D(Sound3DID, (int)tbAud3DSound.Value);
        }

        private void cbAudTrueBassEnabled_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Audio_Effects_Enable(TrueBassID, cbAudTrueBassEnabled.IsChecked == true);
        }

        private void tbAudTrueBass_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only the bass level comes from the slider. The other two arguments are always 200
            // and false.
            VideoCapture1.Audio_Effects_TrueBass(TrueBassID, 200, false, (int)tbAudTrueBass.Value);
        }

        #endregion

        #region Motion detection, screenshots

        private void btMotDetUpdateSettings_Click(object sender, RoutedEventArgs e)
        {
            // Every motion detection property is set first and MotionDetection_Update is called
            // last, so the engine receives the settings together. A non-numeric interval or matrix
            // box throws before Update is reached.
            VideoCapture1.MotionDetection_Compare_Red = cbCompareRed.IsChecked == true;
            VideoCapture1.MotionDetection_Compare_Green = cbCompareGreen.IsChecked == true;
            VideoCapture1.MotionDetection_Compare_Blue = cbCompareBlue.IsChecked == true;
            VideoCapture1.MotionDetection_Compare_Greyscale = cbCompareGreyscale.IsChecked == true;
            VideoCapture1.MotionDetection_Highlight_Enabled = cbMotDetHLEnabled.IsChecked == true;
            VideoCapture1.MotionDetection_Highlight_Threshold = (int)tbMotDetHLThreshold.Value;
            VideoCapture1.MotionDetection_FrameInterval = Convert.ToInt32(edMotDetFrameInterval.Text);
            VideoCapture1.MotionDetection_DropFrames_Enabled = cbMotDetDropFramesEnabled.IsChecked == true;
            VideoCapture1.MotionDetection_DropFrames_Threshold = (int)tbMotDetDropFramesThreshold.Value;
            VideoCapture1.MotionDetection_Matrix_Width = Convert.ToInt32(edMotDetMatrixWidth.Text);
            VideoCapture1.MotionDetection_Matrix_Height = Convert.ToInt32(edMotDetMatrixHeight.Text);
            VideoCapture1.MotionDetection_Update();
        }

        private void btSelectScreenshotsFolder_Click(object sender, RoutedEventArgs e)
        {
            // The WinForms folder dialog opens at the current folder, and the box changes only on
            // OK.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = edScreenshotsFolder.Text };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                edScreenshotsFolder.Text = dlg.SelectedPath;
        }

        // The image types are listed in the order of VFImageFormat: BMP, JPEG, PNG, GIF, TIFF.
        private void btSaveScreenshot_Click(object sender, RoutedEventArgs e)
        {
            // The list index is cast to VFImageFormat. Math.Max turns "nothing selected" (-1) into
            // 0, the first format.
            VFImageFormat format = (VFImageFormat)Math.Max(0, cbImageType.SelectedIndex);
            // The name is the local time to the second, so two saves within the same second
            // produce the same name. The extension is the format's enum member name in lower case.
            string filename = System.IO.Path.Combine(edScreenshotsFolder.Text, DateTime.Now.ToString("yyyyMMdd_HHmmss") + "." + format.ToString().ToLowerInvariant());
            // The quality slider value is passed for every format, not only JPEG.
            VideoCapture1.Frame_Save(filename, format, (int)tbJPEGQuality.Value);
        }

        private void tbJPEGQuality_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The label only echoes the slider as a whole number. The value is read again when a
            // screenshot is saved.
            lbJPEGQuality.Content = ((int)tbJPEGQuality.Value).ToString();
        }

        #endregion

        #region Devices, crossbar, TV tuner, DV, adjustments

        /// <summary>
        /// Choosing a video device sets it in the engine and then rebuilds everything that depends
        /// on the device. This covers the settings button, the formats, the frame rates, the
        /// crossbar lists and the matching TV tuner.
        /// </summary>
        private void cbVideoInputDevice_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.Video_CaptureDevice = Selected(cbVideoInputDevice);
            btVideoCaptureDeviceSettings.IsEnabled = VideoCapture1.Video_CaptureDevice_SettingsDialog_Exists();

            cbVideoInputFormat.Items.Clear();
            // Both lists are cleared before Fill because it only appends. Fill then selects the
            // first format, which raises the format box's selection event.
            Fill(VideoCapture1.Video_CaptureDevice_Formats(), cbVideoInputFormat);
            cbFramerate.Items.Clear();
            Fill(VideoCapture1.Video_CaptureDevice_FrameRates(), cbFramerate);

            cbCrossbarOutput.Items.Clear();
            cbCrossbarVideoInput.Items.Clear();
            // The crossbar lists stay empty unless CrossBar_Init returns true. That same result
            // also enables or disables cbCrossBarAvailable.
            cbCrossBarAvailable.IsEnabled = VideoCapture1.Video_CaptureDevice_CrossBar_Init();
            if (cbCrossBarAvailable.IsEnabled)
            {
                Fill(VideoCapture1.Video_CaptureDevice_CrossBar_Outputs(), cbCrossbarOutput);
                // The video input list holds the inputs that can feed the crossbar output named
                // "Video Decoder".
                Fill(VideoCapture1.Video_CaptureDevice_CrossBar_GetInputsForOutput("Video Decoder"), cbCrossbarVideoInput);
            }

            // Selects the tuner name the engine reports for this device in cbTVTuner.
            cbTVTuner.SelectedItem = VideoCapture1.Video_CaptureDevice_TV_Tuner_Name();
        }

        private void btVideoCaptureDeviceSettings_Click(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Video_CaptureDevice_SettingsDialog_Show();
        }

        private void btSignal_Click(object sender, RoutedEventArgs e)
        {
            // The engine is asked about the signal on each click, and the answer is shown in a
            // message box.
            MessageBox.Show(VideoCapture1.Video_CaptureDevice_SignalPresent() ? "Signal present" : "No signal");
        }

        private void cbVideoInputFormat_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.Video_CaptureFormat = Selected(cbVideoInputFormat);
        }

        private void cbUseBestVideoInputFormat_CheckedChanged(object sender, RoutedEventArgs e)
        {
            cbVideoInputFormat.IsEnabled = cbUseBestVideoInputFormat.IsChecked != true;
        }

        private void cbAudioInputDevice_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.Audio_CaptureDevice = Selected(cbAudioInputDevice);
            // The audio device's settings page is found through the DirectShow filter helpers,
            // using the device name as the filter name.
            btAudioInputDeviceSettings.IsEnabled = FilterHasDialog(VideoCapture1.Audio_CaptureDevice);

            cbAudioInputFormat.Items.Clear();
            // Formats and input lines are cleared and refilled for the new device. Fill selects
            // the first of each.
            Fill(VideoCapture1.Audio_CaptureDevice_Formats(), cbAudioInputFormat);
            cbAudioInputLine.Items.Clear();
            Fill(VideoCapture1.Audio_CaptureDevice_Lines(), cbAudioInputLine);
        }

        private void btAudioInputDeviceSettings_Click(object sender, RoutedEventArgs e)
        {
            FilterShowDialog(cbAudioInputDevice.Text);
        }

        private void cbUseAudioInputFromVideoCaptureDevice_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The input box is disabled from the value read back from the engine, not from the
            // check box.
            VideoCapture1.Video_CaptureDevice_IsAudioSource = cbUseAudioInputFromVideoCaptureDevice.IsChecked == true;
            cbAudioInputDevice.IsEnabled = !VideoCapture1.Video_CaptureDevice_IsAudioSource;
        }

        private void cbAudioInputLine_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.Audio_CaptureLine = Selected(cbAudioInputLine);
        }

        private void cbAudioInputFormat_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.Audio_CaptureFormat = Selected(cbAudioInputFormat);
        }

        private void cbUseBestAudioInputFormat_CheckedChanged(object sender, RoutedEventArgs e)
        {
            cbAudioInputFormat.IsEnabled = cbUseBestAudioInputFormat.IsChecked != true;
        }

        private void cbAudioOutputDevice_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.Audio_OutputDevice = Selected(cbAudioOutputDevice);
        }

        private void tbAudioVolume_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Audio_OutputDevice_Volume = (int)tbAudioVolume.Value;
        }

        private void tbAudioBalance_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Audio_OutputDevice_Balance = (int)tbAudioBalance.Value;
        }

        private void cbCrossbarOutput_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lists the inputs that can feed the chosen output and selects the one the engine
            // reports as connected to it.
            string output = Selected(cbCrossbarOutput);
            cbCrossbarInput.Items.Clear();
            foreach (string input in VideoCapture1.Video_CaptureDevice_CrossBar_GetInputsForOutput(output))
                cbCrossbarInput.Items.Add(input);
            cbCrossbarInput.SelectedItem = VideoCapture1.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(output);
        }

        // The chosen pair is connected by btConnect_Click.
        private void cbCrossbarInput_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Connect is enabled only while an input is chosen. Clearing the input list makes the
            // index -1, which disables Connect again.
            btConnect.IsEnabled = cbCrossbarInput.SelectedIndex != -1;
        }

        private void btConnect_Click(object sender, RoutedEventArgs e)
        {
            // The related flag comes from cbConnectRelated.
            VideoCapture1.Video_CaptureDevice_CrossBar_Connect(cbCrossbarInput.Text, cbCrossbarOutput.Text, cbConnectRelated.IsChecked == true);
        }

        private void cbTVTuner_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tuner name is set first and TVTuner_Read is called next, so the properties read
            // below belong to the new tuner.
            VideoCapture1.TVTuner_Name = Selected(cbTVTuner);
            VideoCapture1.TVTuner_Read();
            cbTVMode.SelectedItem = VideoCapture1.TVTuner_Mode;
            // Only the exact text "Cable" selects index 0. Any other input type selects index 1.
            cbTVInput.SelectedIndex = VideoCapture1.TVTuner_InputType == "Cable" ? 0 : 1;
            cbTVCountry.SelectedItem = VideoCapture1.TVTuner_Country;
            edChannel.Text = VideoCapture1.TVTuner_Channel.ToString();
        }

        private void cbTVMode_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each tuner setting is applied as soon as it changes.
            VideoCapture1.TVTuner_Mode = Selected(cbTVMode);
            VideoCapture1.TVTuner_Apply();
        }

        // The inputs are listed in the order Cable, Antenna: the engine's two input type names.
        private void cbTVInput_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.TVTuner_InputType = cbTVInput.SelectedIndex == 0 ? "Cable" : "Antenna";
            VideoCapture1.TVTuner_Apply();
        }

        private void cbTVCountry_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.TVTuner_Country = Selected(cbTVCountry);
            // The TV system follows the country's preferred format. Setting SelectedItem raises
            // the system box's selection event, which applies the format as well.
            cbTVSystem.SelectedItem = VideoCapture1.TVTuner_Countries_GetPreferredFormatForCountry(VideoCapture1.TVTuner_Country);
            VideoCapture1.TVTuner_Apply();
        }

        private void cbTVSystem_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            VideoCapture1.TVTuner_TVFormat = VideoCapture1.TVTuner_TVFormat_FromString(Selected(cbTVSystem));
            VideoCapture1.TVTuner_Apply();
        }

        private void btStartTune_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the channel list raises the channel box's selection event with index -1,
            // which cbTVChannel_SelectedIndexChanged ignores. The bar restarts from 0 before the
            // scan starts.
            cbTVChannel.Items.Clear();
            pbChannels.Value = 0;
            VideoCapture1.TVTuner_TuneChannels_Start();
        }

        private void btStopTune_Click(object sender, RoutedEventArgs e)
        {
            VideoCapture1.TVTuner_TuneChannels_Stop();
        }

        private void cbTVChannel_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 occurs when the list is cleared for a new scan. Returning here keeps the
            // empty selection from being applied as a channel.
            if (cbTVChannel.SelectedIndex == -1)
                return;

            edChannel.Text = Selected(cbTVChannel);
            // The chosen channel is tuned at once, through the same path as the "use this channel"
            // button.
            btUseThisChannel_Click(sender, e);
        }

        private void btUseThisChannel_Click(object sender, RoutedEventArgs e)
        {
            // Text that is not a whole number makes Convert.ToInt32 throw a FormatException, and
            // in that case nothing is applied.
            VideoCapture1.TVTuner_Channel = Convert.ToInt32(edChannel.Text);
            VideoCapture1.TVTuner_Apply();
        }

        /// <summary>
        /// Each DV button sends one transport command to the device.
        /// </summary>
        private void btDVRewind_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.Rew);

        private void btDVPause_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.Pause);

        private void btDVPlay_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.Play);

        private void btDVStop_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.Stop);

        private void btDVFF_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.FF);

        private void btDVStepRev_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.StepRev);

        private void btDVStepFWD_Click(object sender, RoutedEventArgs e) => VideoCapture1.DV_SendCommand(VFDVCommand.StepFwd);

        private void tbAdjBrightness_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each adjustment slider sends its value truncated to an int. The last argument is
            // always false.
            VideoCapture1.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Brightness, (int)tbAdjBrightness.Value, false);
        }

        private void tbAdjHue_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Hue, (int)tbAdjHue.Value, false);
        }

        private void tbAdjContrast_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Contrast, (int)tbAdjContrast.Value, false);
        }

        private void tbAdjSaturation_Scroll(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VideoCapture1.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Saturation, (int)tbAdjSaturation.Value, false);
        }

        private void btScreenCaptureUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The screen capture origin and the mouse cursor flag are sent together. Non-numeric
            // boxes throw before anything is sent.
            VideoCapture1.Screen_Capture_UpdateParameters(Convert.ToInt32(edScreenLeft.Text), Convert.ToInt32(edScreenTop.Text), cbScreenCapture_GrabMouseCursor.IsChecked == true);
        }

        #endregion

        #region PIP, screens, zoom

        private void cbPIPDevice_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Adding a picture-in-picture source is allowed only while a device is selected.
            btPIPAddDevice.IsEnabled = cbPIPDevice.SelectedIndex != -1;
        }

        private void cbPIPFormatUseBest_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The format box is disabled while the best format is used.
            edPIPFormat.IsEnabled = cbPIPFormatUseBest.IsChecked != true;
        }

        // Uses the same rectangle boxes as the IP camera and screen sources.
        private void btPIPAddDevice_Click(object sender, RoutedEventArgs e)
        {
            VideoCapture1.PIP_Sources_Add_VideoCaptureDevice(cbPIPDevice.Text, edPIPFormat.Text, cbPIPFormatUseBest.IsChecked == true, Convert.ToDouble(edPIPFrameRate.Text),
                Convert.ToInt32(edPIPScreenCapLeft.Text), Convert.ToInt32(edPIPScreenCapTop.Text), Convert.ToInt32(edPIPScreenCapWidth.Text), Convert.ToInt32(edPIPScreenCapHeight.Text));
            // The name is listed in cbPIPDevices after the engine call returns.
            cbPIPDevices.Items.Add(cbPIPDevice.Text);
        }

        // Reads the device list again from the engine.
        private void btPIPUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first because Fill only appends. Fill selects the first device again.
            cbPIPDevice.Items.Clear();
            Fill(VideoCapture1.Video_CaptureDevices(), cbPIPDevice);
        }

        private void UpdateMultiScreen(int id, CheckBox stretch, CheckBox flipHorizontal, CheckBox flipVertical)
        {
            // The screen ID runs from 0 to 2 for screens 1 to 3. Each call sends all three flags
            // of that screen.
            VideoCapture1.MultiScreen_SetParameters(id, stretch.IsChecked == true, flipHorizontal.IsChecked == true, flipVertical.IsChecked == true);
        }

        /// <summary>
        /// Any of a screen's three check boxes resends the whole set for that screen.
        /// </summary>
        private void cbStretch1_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(0, cbStretch1, cbFlipHorizontal1, cbFlipVertical1);

        private void cbFlipVertical1_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(0, cbStretch1, cbFlipHorizontal1, cbFlipVertical1);

        private void cbFlipHorizontal1_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(0, cbStretch1, cbFlipHorizontal1, cbFlipVertical1);

        private void cbStretch2_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(1, cbStretch2, cbFlipHorizontal2, cbFlipVertical2);

        private void cbFlipVertical2_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(1, cbStretch2, cbFlipHorizontal2, cbFlipVertical2);

        private void cbFlipHorizontal2_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(1, cbStretch2, cbFlipHorizontal2, cbFlipVertical2);

        private void cbStretch3_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(2, cbStretch3, cbFlipHorizontal3, cbFlipVertical3);

        private void cbFlipVertical3_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(2, cbStretch3, cbFlipHorizontal3, cbFlipVertical3);

        private void cbFlipHorizontal3_CheckedChanged(object sender, RoutedEventArgs e) => UpdateMultiScreen(2, cbStretch3, cbFlipHorizontal3, cbFlipVertical3);

        private void cbStretch_Checked(object sender, RoutedEventArgs e)
        {
            // Stretch.Fill stretches the video to the control and ignores the aspect ratio.
            VideoCapture1.Stretch = Stretch.Fill;
        }

        private void cbStretch_Unchecked(object sender, RoutedEventArgs e)
        {
            // Stretch.Uniform scales the video to fit while keeping its aspect ratio.
            VideoCapture1.Stretch = Stretch.Uniform;
        }

        // Runs up to twice per click (Click and Checked/Unchecked); it sets both flips from the boxes, so a rerun changes nothing.
        private void cbScreenFlip_CheckedChanged(object sender, RoutedEventArgs e)
        {
            VideoCapture1.Screen_Flip_Vertical = cbScreenFlipVertical.IsChecked == true;
            VideoCapture1.Screen_Flip_Horizontal = cbScreenFlipHorizontal.IsChecked == true;
            VideoCapture1.Screen_Update();
        }

        private void Zoom(int ratio, int shiftX, int shiftY)
        {
            // The zoom ratio never drops below 0. From 50, one zoom out gives 0, and a second one
            // stays at 0 instead of going to -50.
            VideoCapture1.Screen_Zoom_Ratio = Math.Max(0, VideoCapture1.Screen_Zoom_Ratio + ratio);
            // The shifts have no bound and add up with each click.
            VideoCapture1.Screen_Zoom_ShiftX += shiftX;
            VideoCapture1.Screen_Zoom_ShiftY += shiftY;
            // Screen_Update is called after both changes so they are shown together.
            VideoCapture1.Screen_Update();
        }

        /// <summary>
        /// Zooming steps the ratio by 50. Each shift button moves by 20, with negative values for
        /// up and left.
        /// </summary>
        private void btZoomIn_Click(object sender, RoutedEventArgs e) => Zoom(50, 0, 0);

        private void btZoomOut_Click(object sender, RoutedEventArgs e) => Zoom(-50, 0, 0);

        private void btZoomShiftUp_Click(object sender, RoutedEventArgs e) => Zoom(0, 0, -20);

        private void btZoomShiftDown_Click(object sender, RoutedEventArgs e) => Zoom(0, 0, 20);

        private void btZoomShiftLeft_Click(object sender, RoutedEventArgs e) => Zoom(0, -20, 0);

        private void btZoomShiftRight_Click(object sender, RoutedEventArgs e) => Zoom(0, 20, 0);

        #endregion
    }
}
