/*
 * Event handlers for the main window that pass control values to the VideoCapture1 component for
 * motion detection, OpenCL effects, IP camera decoders, separate capture, picture-in-picture
 * sources and DVB-T tuning. Most handlers read WPF controls, convert their text or state, and
 * either set component properties or call one component method. The picture-in-picture handlers
 * keep cbPIPDevices in step with the component's source list, because btPIPSet_Click uses a combo
 * index as the source index. Numeric text boxes are parsed with Convert, so any parse failure
 * throws out of the handler and stops it partway.
 */
namespace Main_Demo
{
	public partial class Window1 : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		private void VideoCapture1_OnAForgeMotionDetection(object sender, VisioForge.Types.AFMotionDetectionEventArgs e)
		{
			// BeginInvoke queues AFMotionDelegateMethod on the window's dispatcher and returns
			// without waiting. Only the motion level is copied into the argument array, not the
			// whole event args.
			this.Dispatcher.BeginInvoke(new Main_Demo.Window1.AFMotionDelegate(this.AFMotionDelegateMethod), new object[] { e.Level });
		}
		private void cbAFMotionDetection_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			// IsChecked is a nullable bool, so comparing with true turns the indeterminate state
			// (null) into false.
			this.VideoCapture1.AForge_Motion_Detection_Enabled = (this.cbAFMotionDetection.IsChecked == true);
		}
		private void cbAFMotionHighlight_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			// Checked selects region-based highlighting; unchecked or indeterminate falls back to
			// area highlighting.
			if (this.cbAFMotionHighlight.IsChecked == true)
			{
				this.VideoCapture1.AForge_Motion_Detection_ProcessorType = VisioForge.Types.AFMotionProcessorType.HighlightMotionInRegionsProcessing;
				return;
			}
			this.VideoCapture1.AForge_Motion_Detection_ProcessorType = VisioForge.Types.AFMotionProcessorType.MotionAreaHighlighting;
		}
		private void slOCLBrightness_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
		{
			// The cast truncates the slider value, so 42.7 becomes 42. The effect is always passed
			// as enabled, and only its level changes.
			this.VideoCapture1.OpenCL_UpdateEffect("Brightness", true, (int)this.slOCLBrightness.Value);
		}
		private void cbOCLGrayscale_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.OpenCL_UpdateEffect("Grayscale", this.cbOCLGrayscale.IsChecked == true);
		}
		private void cbOCLInvert_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.OpenCL_UpdateEffect("Invert", this.cbOCLInvert.IsChecked == true);
		}
		private void cbIPVideoDecoder_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Index 0 and index -1 (nothing selected) both disable the settings button. Item 0 is
			// the same entry that btPIPAddIPCamera_Click turns into an empty decoder name.
			if (this.cbIPVideoDecoder.SelectedIndex < 1)
			{
				this.btIPVideoDecoderSettings.IsEnabled = false;
				return;
			}
			string dname = this.cbIPVideoDecoder.Text;
			// The combo's displayed text is used as the DirectShow filter name. The button is
			// enabled if the filter offers either a Basic or a Format property page.
			this.btIPVideoDecoderSettings.IsEnabled = (VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Basic) || VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Format));
		}
		private void cbIPAudioDecoder_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (this.cbIPAudioDecoder.SelectedIndex < 1)
			{
				this.btIPAudioDecoderSettings.IsEnabled = false;
				return;
			}
			string dname = this.cbIPAudioDecoder.Text;
			// Same rule as the video decoder: enabled when the named filter has a Basic or a
			// Format page.
			this.btIPAudioDecoderSettings.IsEnabled = (VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Basic) || VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Format));
		}
		private void btIPVideoDecoderSettings_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.cbIPVideoDecoder.SelectedIndex > 0)
			{
				string dname = this.cbIPVideoDecoder.Text;
				// At most one dialog opens per click. The Basic page wins over Format, and
				// IntPtr.Zero gives the dialog no owner window.
				if (VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Basic))
				{
					VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Show_Dialog(System.IntPtr.Zero, dname, VisioForge.Types.VFPropertyPage.Basic);
					return;
				}
				if (VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Format))
				{
					VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Show_Dialog(System.IntPtr.Zero, dname, VisioForge.Types.VFPropertyPage.Format);
				}
			}
		}
		private void btIPAudioDecoderSettings_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.cbIPAudioDecoder.SelectedIndex > 0)
			{
				string dname = this.cbIPAudioDecoder.Text;
				// Same Basic-then-Format order as the video decoder settings button.
				if (VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Basic))
				{
					VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Show_Dialog(System.IntPtr.Zero, dname, VisioForge.Types.VFPropertyPage.Basic);
					return;
				}
				if (VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Has_Dialog(dname, VisioForge.Types.VFPropertyPage.Format))
				{
					VisioForge.VideoCapture.WPF.VideoCapture.DirectShow_Filter_Show_Dialog(System.IntPtr.Zero, dname, VisioForge.Types.VFPropertyPage.Format);
				}
			}
		}
		private void btSeparateCaptureStart_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.SeparateCapture_Start();
		}
		private void btSeparateCaptureStop_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.SeparateCapture_Stop();
		}
		private void btSeparateCaptureChangeFilename_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.SeparateCapture_ChangeFilenameOnTheFly(this.edNewFilename.Text);
		}
		private void btPIPAddIPCamera_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The camera properties are set on the component before PIP_Sources_Add_IPCamera,
			// which then adds a source from them. If a later conversion throws, the properties
			// already assigned stay changed and no source is added.
			this.VideoCapture1.IP_Camera_URL = this.edIPUrl.Text;
			// Only indexes 0 to 5 are mapped. Any other index leaves IP_Camera_Type at its
			// previous value.
			switch (this.cbIPCameraType.SelectedIndex)
			{
			case 0:
				this.VideoCapture1.IP_Camera_Type = VisioForge.Types.VFIPSource.MPEG2_TS;
				break;
			case 1:
				this.VideoCapture1.IP_Camera_Type = VisioForge.Types.VFIPSource.VLC_UDP;
				break;
			case 2:
				this.VideoCapture1.IP_Camera_Type = VisioForge.Types.VFIPSource.RTSP;
				break;
			case 3:
				this.VideoCapture1.IP_Camera_Type = VisioForge.Types.VFIPSource.HTTP;
				break;
			case 4:
				this.VideoCapture1.IP_Camera_Type = VisioForge.Types.VFIPSource.HTTP_M;
				break;
			case 5:
				this.VideoCapture1.IP_Camera_Type = VisioForge.Types.VFIPSource.HTTP_WEBCAM;
				break;
			}
			this.VideoCapture1.IP_Camera_Audio_Capture = this.cbIPAudioCapture.IsChecked == true;
			this.VideoCapture1.IP_Camera_Login = this.edIPLogin.Text;
			this.VideoCapture1.IP_Camera_Password = this.edIPPassword.Text;
			this.VideoCapture1.IP_Camera_Width = System.Convert.ToInt32(this.edIPWidth.Text);
			this.VideoCapture1.IP_Camera_Height = System.Convert.ToInt32(this.edIPHeight.Text);
			this.VideoCapture1.IP_Camera_FFMPEG_Capture = this.rbIPFFMPEGDecoding.IsChecked == true;
			// An index below 1 clears the decoder to an empty string, matching the disabled
			// settings button.
			if (this.cbIPVideoDecoder.SelectedIndex < 1)
			{
				this.VideoCapture1.Video_Decoder = string.Empty;
			}
			else
			{
				this.VideoCapture1.Video_Decoder = this.cbIPVideoDecoder.Text;
			}
			if (this.cbIPAudioDecoder.SelectedIndex < 1)
			{
				this.VideoCapture1.Audio_Decoder = string.Empty;
			}
			else
			{
				this.VideoCapture1.Audio_Decoder = this.cbIPAudioDecoder.Text;
			}
			// The position and size come from the edPIPScreenCap boxes, which the screen source
			// handler uses too.
			this.VideoCapture1.PIP_Sources_Add_IPCamera(System.Convert.ToInt32(this.edPIPScreenCapLeft.Text), System.Convert.ToInt32(this.edPIPScreenCapTop.Text), System.Convert.ToInt32(this.edPIPScreenCapWidth.Text), System.Convert.ToInt32(this.edPIPScreenCapHeight.Text));
			// The combo entry is appended in the same order as the component's source list, so
			// entry n names PIP source n.
			this.cbPIPDevices.Items.Add("IP Capture");
		}
		private void btPIPAddScreenCapture_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The text is parsed as a double and then narrowed, so "29.97" becomes 29.97f.
			this.VideoCapture1.Screen_Capture_FrameRate = (float)System.Convert.ToDouble(this.edScreenFrameRate.Text);
			this.VideoCapture1.Screen_Capture_FullScreen = this.rbScreenFullScreen.IsChecked == true;
			this.VideoCapture1.Screen_Capture_Top = System.Convert.ToInt32(this.edScreenTop.Text);
			this.VideoCapture1.Screen_Capture_Bottom = System.Convert.ToInt32(this.edScreenBottom.Text);
			this.VideoCapture1.Screen_Capture_Left = System.Convert.ToInt32(this.edScreenLeft.Text);
			this.VideoCapture1.Screen_Capture_Right = System.Convert.ToInt32(this.edScreenRight.Text);
			this.VideoCapture1.Screen_Capture_Grab_Mouse_Cursor = this.cbScreenCapture_GrabMouseCursor.IsChecked == true;
			// The display index is parsed from the combo's text, not from its SelectedIndex.
			this.VideoCapture1.Screen_Capture_Display_Index = System.Convert.ToInt32(this.cbScreenCaptureDisplayIndex.Text);
			this.VideoCapture1.PIP_Sources_Add_ScreenSource(System.Convert.ToInt32(this.edPIPScreenCapLeft.Text), System.Convert.ToInt32(this.edPIPScreenCapTop.Text), System.Convert.ToInt32(this.edPIPScreenCapWidth.Text), System.Convert.ToInt32(this.edPIPScreenCapHeight.Text));
			this.cbPIPDevices.Items.Add("Screen Capture");
		}
		private void btPIPDevicesClear_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Both lists are cleared together so combo indexes stay aligned with the component's
			// source indexes.
			this.VideoCapture1.PIP_Sources_Clear();
			this.cbPIPDevices.Items.Clear();
		}
		private void btPIPSetOutputSize_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.PIP_CustomOutputSize_Set(System.Convert.ToInt32(this.edPIPOutputWidth.Text), System.Convert.ToInt32(this.edPIPOutputHeight.Text));
		}
		private void btPIPSet_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// SelectedIndex is -1 when no entry is chosen. In that case only the message box is
			// shown.
			if (this.cbPIPDevices.SelectedIndex != -1)
			{
				// The transparency slider value is truncated to an int before it is passed.
				this.VideoCapture1.PIP_Sources_SetSourceSettings(this.cbPIPDevices.SelectedIndex, (int)this.tbPIPTransparency.Value, false, false);
				return;
			}
			System.Windows.MessageBox.Show("Select device!");
		}
		private void btSeparateCapturePause_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.SeparateCapture_Pause();
		}
		private void btSeparateCaptureResume_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.VideoCapture1.SeparateCapture_Resume();
		}
		private void label251_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Process.Start with a URL string opens the page in whatever handler the system has
			// registered for it.
			System.Diagnostics.Process.Start("http://www.xiph.org/dshow/");
		}
		private void btDVBTTune_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Tuning happens only when the BDA source type is DVB-T. For any other type the click
			// does nothing.
			if (this.VideoCapture1.BDA_SourceType == VisioForge.Types.VFBDAType.DVB_T)
			{
				this.VideoCapture1.BDA_TuningParameters.Frequency = System.Convert.ToInt32(this.edDVBTFrequency.Text);
				this.VideoCapture1.BDA_TuningParameters.ONID = System.Convert.ToInt32(this.edDVBTONID.Text);
				this.VideoCapture1.BDA_TuningParameters.SID = System.Convert.ToInt32(this.edDVBTSID.Text);
				this.VideoCapture1.BDA_TuningParameters.TSID = System.Convert.ToInt32(this.edDVBTTSID.Text);
				// The four fields are written first and then applied together by
				// BDA_SetParameters. Calling it earlier would apply the old values.
				this.VideoCapture1.BDA_SetParameters();
			}
		}
	}
}
