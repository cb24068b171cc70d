/*
 * Connects the window's controls, and the capture component VideoCapture1, to their handler
 * methods in the partial class Window1. The constructor builds the XAML tree with
 * InitializeComponent and only then calls HookUpEvents. As a result, the control fields are set
 * before any += runs, and values given in markup do not reach the handlers. Subscriptions are
 * grouped by tab and made once per window instance. Some handlers are shared between two controls
 * or between two events of one control, so they must tell the cases apart by sender or by the
 * control's current state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using VisioForge.VideoCapture.WPF;
using VisioForge.Types;

namespace Main_Demo
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Builds the visual tree, then wires events; the order of these two calls matters for the
        /// reasons given on each.
        /// </summary>
        public Window1()
        {
            // Assigns the named control fields; before this call they are null, so any += in
            // HookUpEvents would throw NullReferenceException.
            InitializeComponent();
            // Because this runs after InitializeComponent, initial IsChecked, SelectedIndex and
            // Value from the markup do not invoke handlers. Calling HookUpEvents a second time
            // would attach every handler again, so each would then run twice per event.
            HookUpEvents();
        }

        /// <summary>
        /// Only adds subscriptions and never removes any. The controls and the component are owned
        /// by this window, so the delegates live exactly as long as the window does.
        /// </summary>
        private void HookUpEvents()
        {
            // Form1_Load runs when WPF raises Loaded, after layout, which is later than this
            // constructor; work needing rendered controls belongs there, not here. Window_Closed
            // runs after the window has closed.
            Loaded += Form1_Load;
            Closed += Window_Closed;

            // Output format: AVI
            cbVideoCodecs.SelectionChanged += cbVideoCodecs_SelectedIndexChanged;
            // SelectionChanged also fires when SelectedIndex or Items are changed from code, so
            // filling a codec list can call these handlers before the user touches it.
            btVideoSettings.Click += btVideoSettings_Click;
            // Checked and Unchecked both go to one handler, so it runs on every toggle, whether
            // the toggle comes from the user or from code, and must read IsChecked to know the new
            // state.
            cbUncVideo.Checked += cbUncVideo_Checked;
            cbUncVideo.Unchecked += cbUncVideo_Checked;
            cbAudioCodecs.SelectionChanged += cbAudioCodecs_SelectedIndexChanged;
            btAudioSettings.Click += btAudioSettings_Click;

            // Output format: WMV
            btSelectWM.Click += btSelectWM_Click;
            // The three WMV mode and codec lists each have their own handler, so changing one list
            // does not run the others' logic.
            cbWMVVideoMode.SelectionChanged += cbWMVVideoMode_SelectedIndexChanged;
            cbWMVAudioMode.SelectionChanged += cbWMVAudioMode_SelectedIndexChanged;
            cbWMVAudioCodec.SelectionChanged += cbWMVAudioCodec_SelectedIndexChanged;

            // Output format: audio
            cbAudioCodecs2.SelectionChanged += cbAudioCodecs2_SelectedIndexChanged;
            btAudioSettings2.Click += btAudioSettings2_Click;

            // Output format: custom
            cbCustomVideoCodecs.SelectionChanged += cbCustomVideoCodecs_SelectedIndexChanged;
            btCustomVideoCodecSettings.Click += btCustomVideoCodecSettings_Click;
            // DirectShow filter lists and their settings buttons are paired one to one; each
            // button handler works on whatever its list currently has selected.
            cbCustomDSFilterV.SelectionChanged += cbCustomDSFilterV_SelectedIndexChanged;
            btCustomDSFiltersVSettings.Click += btCustomDSFiltersVSettings_Click;
            cbCustomAudioCodecs.SelectionChanged += cbCustomAudioCodecs_SelectedIndexChanged;
            btCustomAudioCodecSettings.Click += btCustomAudioCodecSettings_Click;
            cbCustomDSFilterA.SelectionChanged += cbCustomDSFilterA_SelectedIndexChanged;
            btCustomDSFiltersASettings.Click += btCustomDSFiltersASettings_Click;
            cbCustomMuxer.SelectionChanged += cbCustomMuxer_SelectedIndexChanged;
            btCustomMuxerSettings.Click += btCustomMuxerSettings_Click;
            cbCustomFilewriter.SelectionChanged += cbCustomFilewriter_SelectedIndexChanged;
            btCustomFilewriterSettings.Click += btCustomFilewriterSettings_Click;
            // Same Checked plus Unchecked pattern as cbUncVideo: one handler, state read from
            // IsChecked.
            cbUseSpecialFilewriter.Checked += cbUseSpecialFilewriter_Checked;
            cbUseSpecialFilewriter.Unchecked += cbUseSpecialFilewriter_Checked;

            // Labels have no Click event, so MouseDown makes this one clickable; it fires on
            // press, not release, and for any mouse button.
            label251.MouseDown += label251_MouseDown;
            btSelectOutput.Click += btSelectOutput_Click;

            // Text logo
            pnTextLogoGradColor1.MouseDown += pnTextLogoGradColor1_MouseDown;
            pnTextLogoGradColor2.MouseDown += pnTextLogoGradColor2_MouseDown;
            pnTextLogoInnerColor.MouseDown += pnTextLogoInnerColor_MouseDown;
            pnTextLogoOuterColor.MouseDown += pnTextLogoOuterColor_MouseDown;
            pnTextLogoShapeColor.MouseDown += pnTextLogoShapeColor_MouseDown;
            pnTextLogoBGColor.MouseDown += pnTextLogoBGColor_MouseDown;
            // Wired to Click rather than Checked, so the handler runs only on user interaction
            // (mouse or keyboard), never when IsChecked is set from code. WPF toggles the box
            // before raising Click, so the handler sees the new value.
            cbTextLogo.Click += cbTextLogo_CheckedChanged;
            btFont.Click += btFont_Click;
            btTextLogoUpdateParams.Click += btTextLogoUpdateParams_Click;

            // Graphic logo
            cbGraphicLogo.Checked += cbGraphicLogo_CheckedChanged;
            cbGraphicLogo.Unchecked += cbGraphicLogo_CheckedChanged;
            btSelectImage.Click += btSelectImage_Click;
            cbGraphicLogoShowAlways.Checked += cbGraphicLogoShowAlways_CheckedChanged;
            cbGraphicLogoShowAlways.Unchecked += cbGraphicLogoShowAlways_CheckedChanged;
            // ValueChanged fires for every intermediate value while the thumb is dragged and also
            // when Value is assigned from code, so the handler can run many times per gesture.
            tbGraphicLogoTransp.ValueChanged += tbGraphicLogoTransp_ValueChanged;
            cbGraphicLogoUseColorKey.Checked += cbGraphicLogoUseColorKey_Checked;
            cbGraphicLogoUseColorKey.Unchecked += cbGraphicLogoUseColorKey_Checked;
            pnGraphicLogoColorKey.MouseDown += pnGraphicLogoColorKey_MouseDown;

            // Video effects
            tbLightness.ValueChanged += tbLightness_Scroll;
            tbSaturation.ValueChanged += tbSaturation_Scroll;
            tbContrast.ValueChanged += tbContrast_Scroll;
            tbDarkness.ValueChanged += tbDarkness_Scroll;
            cbGreyscale.Click += cbGreyscale_CheckedChanged;
            cbInvert.Click += cbInvert_CheckedChanged;

            // OpenCL
            slOCLBrightness.ValueChanged += slOCLBrightness_ValueChanged;
            // Each OpenCL option uses the shared Checked plus Unchecked pattern, so it reacts to
            // code changes of IsChecked as well as user clicks.
            cbOCLGrayscale.Checked += cbOCLGrayscale_Checked;
            cbOCLGrayscale.Unchecked += cbOCLGrayscale_Checked;
            cbOCLInvert.Checked += cbOCLInvert_Checked;
            cbOCLInvert.Unchecked += cbOCLInvert_Checked;

            // Chroma key
            tbChromaKeyContrastLow.ValueChanged += tbChromaKeyContrastLow_Scroll;
            tbChromaKeyContrastHigh.ValueChanged += tbChromaKeyContrastHigh_Scroll;
            btChromaKeySelectBGImage.Click += btChromaKeySelectBGImage_Click;

            // AForge motion detection
            cbAFMotionDetection.Checked += cbAFMotionDetection_Checked;
            cbAFMotionDetection.Unchecked += cbAFMotionDetection_Checked;
            cbAFMotionHighlight.Checked += cbAFMotionHighlight_Checked;
            cbAFMotionHighlight.Unchecked += cbAFMotionHighlight_Checked;

            // DirectShow filters
            cbFilters.SelectionChanged += cbFilters_SelectedIndexChanged;
            btFilterSettings.Click += btFilterSettings_Click;
            // Add, per-entry settings, delete and delete-all act on the filter chain shown in
            // lbFilters; lbFilters_SelectionChanged fires whenever its selection moves, including
            // when entries are removed.
            btFilterAdd.Click += btFilterAdd_Click;
            btFilterSettings2.Click += btFilterSettings2_Click;
            btFilterDelete.Click += btFilterDelete_Click;
            btFilterDeleteAll.Click += btFilterDeleteAll_Click;
            lbFilters.SelectionChanged += lbFilters_SelectionChanged;

            // Audio effects
            cbAudAmplifyEnabled.Click += cbAudAmplifyEnabled_CheckedChanged;
            tbAudAmplifyAmp.ValueChanged += tbAudAmplifyAmp_Scroll;
            cbAudEqualizerEnabled.Click += cbAudEqualizerEnabled_CheckedChanged;
            // Each of the ten equalizer band sliders has its own handler, so the band a handler
            // changes is fixed by which method it is, not by sender.
            tbAudEq0.ValueChanged += tbAudEq0_Scroll;
            tbAudEq1.ValueChanged += tbAudEq1_Scroll;
            tbAudEq2.ValueChanged += tbAudEq2_Scroll;
            tbAudEq3.ValueChanged += tbAudEq3_Scroll;
            tbAudEq4.ValueChanged += tbAudEq4_Scroll;
            tbAudEq5.ValueChanged += tbAudEq5_Scroll;
            tbAudEq6.ValueChanged += tbAudEq6_Scroll;
            tbAudEq7.ValueChanged += tbAudEq7_Scroll;
            tbAudEq8.ValueChanged += tbAudEq8_Scroll;
            tbAudEq9.ValueChanged += tbAudEq9_Scroll;
            cbAudEqualizerPreset.SelectionChanged += cbAudEqualizerPreset_SelectedIndexChanged;
            btAudEqRefresh.Click += btAudEqRefresh_Click;
            cbAudDynamicAmplifyEnabled.Click += cbAudDynamicAmplifyEnabled_CheckedChanged;
            tbAudDynAmp.ValueChanged += tbAudDynAmp_Scroll;
            tbAudAttack.ValueChanged += tbAudAttack_Scroll;
            tbAudRelease.ValueChanged += tbAudRelease_Scroll;
            // Unlike the neighboring effect boxes, which use Click, echo reacts through Checked
            // and Unchecked, so setting IsChecked from code also runs its handler.
            cbAudEchoEnabled.Checked += cbAudEchoEnabled_CheckedChanged;
            cbAudEchoEnabled.Unchecked += cbAudEchoEnabled_CheckedChanged;
            tbAudDelay.ValueChanged += tbAudDelay_Scroll;
            tbAudDelayGain.ValueChanged += tbAudDelayGain_Scroll;
            cbAudEchoHighPass.Click += cbAudEchoHighPass_CheckedChanged;
            cbAudKillMain.Click += cbAudKillMain_CheckedChanged;
            // edAudNumEchos is a selector, so its handler runs on SelectionChanged like the lists
            // above, including changes made from code.
            edAudNumEchos.SelectionChanged += edAudNumEchos_SelectedItemChanged;
            cbAudSound3DEnabled.Click += cbAudSound3DEnabled_CheckedChanged;
            tbAud3DSound.ValueChanged += tbAud3DSound_Scroll;
            cbAudTrueBassEnabled.Click += cbAudTrueBassEnabled_CheckedChanged;
            tbAudTrueBass.ValueChanged += tbAudTrueBass_Scroll;

            // Network streaming
            btSelectWMVProfileNetwork.Click += btSelectWMVProfileNetwork_Click;
            btRefreshClients.Click += btRefreshClients_Click;
            // The RTSP codec lists and buttons reuse the handlers of the custom output format tab.
            // A change to one of those handlers affects both tabs, and the handler can only
            // distinguish the two through sender.
            cbRTSPVideoCodec.SelectionChanged += cbCustomVideoCodecs_SelectedIndexChanged;
            btRTSPVideoCodecSettings.Click += btCustomVideoCodecSettings_Click;
            cbRTSPVideoCodecDS.SelectionChanged += cbCustomDSFilterV_SelectedIndexChanged;
            btRTSPVideoCodecDSSettings.Click += btCustomDSFiltersVSettings_Click;
            cbRTSPAudioCodec.SelectionChanged += cbCustomAudioCodecs_SelectedIndexChanged;
            btRTSPAudioCodecSettings.Click += btCustomAudioCodecSettings_Click;
            cbRTSPAudioCodecDS.SelectionChanged += cbCustomDSFilterA_SelectedIndexChanged;
            btRTSPAudioCodecDSSettings.Click += btCustomDSFiltersASettings_Click;

            // Motion detection
            btMotDetUpdateSettings.Click += btMotDetUpdateSettings_Click;

            // Screenshots
            btSelectScreenshotsFolder.Click += btSelectScreenshotsFolder_Click;
            btSaveScreenshot.Click += btSaveScreenshot_Click;
            tbJPEGQuality.ValueChanged += tbJPEGQuality_Scroll;

            // Video input
            cbVideoInputDevice.SelectionChanged += cbVideoInputDevice_SelectedIndexChanged;
            btVideoCaptureDeviceSettings.Click += btVideoCaptureDeviceSettings_Click;
            btSignal.Click += btSignal_Click;
            cbVideoInputFormat.SelectionChanged += cbVideoInputFormat_SelectedIndexChanged;
            cbUseBestVideoInputFormat.Click += cbUseBestVideoInputFormat_CheckedChanged;

            // Audio input and output
            cbAudioInputDevice.SelectionChanged += cbAudioInputDevice_SelectedIndexChanged;
            btAudioInputDeviceSettings.Click += btAudioInputDeviceSettings_Click;
            // Click-only, like cbTextLogo: programmatic changes to IsChecked on these "use best"
            // and "from video device" boxes do not reach their handlers.
            cbUseAudioInputFromVideoCaptureDevice.Click += cbUseAudioInputFromVideoCaptureDevice_CheckedChanged;
            cbAudioInputLine.SelectionChanged += cbAudioInputLine_SelectedIndexChanged;
            cbAudioInputFormat.SelectionChanged += cbAudioInputFormat_SelectedIndexChanged;
            cbUseBestAudioInputFormat.Click += cbUseBestAudioInputFormat_CheckedChanged;
            cbAudioOutputDevice.SelectionChanged += cbAudioOutputDevice_SelectedIndexChanged;
            tbAudioVolume.ValueChanged += tbAudioVolume_Scroll;
            tbAudioBalance.ValueChanged += tbAudioBalance_Scroll;

            // Crossbar
            cbCrossbarInput.SelectionChanged += cbCrossbarInput_SelectedIndexChanged;
            cbCrossbarOutput.SelectionChanged += cbCrossbarOutput_SelectedIndexChanged;
            btConnect.Click += btConnect_Click;

            // TV tuner
            cbTVTuner.SelectionChanged += cbTVTuner_SelectedIndexChanged;
            cbTVMode.SelectionChanged += cbTVMode_SelectedIndexChanged;
            cbTVInput.SelectionChanged += cbTVInput_SelectedIndexChanged;
            cbTVCountry.SelectionChanged += cbTVCountry_SelectedIndexChanged;
            // Tuning is started and stopped by separate buttons;
            // VideoCapture1_OnTVTunerTuneChannels is attached to the component further down to
            // report progress of that tuning.
            btStartTune.Click += btStartTune_Click;
            btStopTune.Click += btStopTune_Click;
            cbTVChannel.SelectionChanged += cbTVChannel_SelectedIndexChanged;
            cbTVSystem.SelectionChanged += cbTVSystem_SelectedIndexChanged;
            btUseThisChannel.Click += btUseThisChannel_Click;

            // MPEG encoder and decoders
            cbMPEGEncoder.SelectionChanged += cbMPEGEncoder_SelectionChanged;
            btMPEGEncoderShowDialog.Click += btMPEGEncoderShowDialog_Click;
            cbMPEGVideoDecoder.SelectionChanged += cbMPEGVideoDecoder_SelectedIndexChanged;
            btMPEGVidDecSetting.Click += btMPEGVidDecSetting_Click;
            cbMPEGAudioDecoder.SelectionChanged += cbMPEGAudioDecoder_SelectedIndexChanged;
            btMPEGAudDecSettings.Click += btMPEGAudDecSettings_Click;

            // DV camcorder control
            btDVRewind.Click += btDVRewind_Click;
            btDVPause.Click += btDVPause_Click;
            btDVPlay.Click += btDVPlay_Click;
            btDVStop.Click += btDVStop_Click;
            btDVFF.Click += btDVFF_Click;
            btDVStepRev.Click += btDVStepRev_Click;
            btDVStepFWD.Click += btDVStepFWD_Click;

            // Video adjustments
            tbAdjBrightness.ValueChanged += tbAdjBrightness_Scroll;
            tbAdjHue.ValueChanged += tbAdjHue_Scroll;
            tbAdjContrast.ValueChanged += tbAdjContrast_Scroll;
            tbAdjSaturation.ValueChanged += tbAdjSaturation_Scroll;

            // Screen capture
            btScreenCaptureUpdate.Click += btScreenCaptureUpdate_Click;

            // IP camera
            cbIPVideoDecoder.SelectionChanged += cbIPVideoDecoder_SelectionChanged;
            btIPVideoDecoderSettings.Click += btIPVideoDecoderSettings_Click;
            cbIPAudioDecoder.SelectionChanged += cbIPAudioDecoder_SelectionChanged;
            btIPAudioDecoderSettings.Click += btIPAudioDecoderSettings_Click;

            // BDA
            btDVBTTune.Click += btDVBTTune_Click;

            // Picture-in-picture
            cbPIPDevice.SelectionChanged += cbPIPDevice_SelectedIndexChanged;
            // Checked plus Unchecked to one handler; it runs on each change of the "use best
            // format" state for the picture-in-picture device.
            cbPIPFormatUseBest.Checked += cbPIPFormatUseBest_CheckedChanged;
            cbPIPFormatUseBest.Unchecked += cbPIPFormatUseBest_CheckedChanged;
            btPIPAddDevice.Click += btPIPAddDevice_Click;
            btPIPAddIPCamera.Click += btPIPAddIPCamera_Click;
            btPIPAddScreenCapture.Click += btPIPAddScreenCapture_Click;
            btPIPDevicesClear.Click += btPIPDevicesClear_Click;
            btPIPUpdate.Click += btPIPUpdate_Click;
            btPIPSetOutputSize.Click += btPIPSetOutputSize_Click;
            btPIPSet.Click += btPIPSet_Click;

            // Additional screens
            cbStretch1.Click += cbStretch1_CheckedChanged;
            cbFlipVertical1.Click += cbFlipVertical1_CheckedChanged;
            cbFlipHorizontal1.Click += cbFlipHorizontal1_CheckedChanged;
            cbStretch2.Click += cbStretch2_CheckedChanged;
            cbFlipVertical2.Click += cbFlipVertical2_CheckedChanged;
            cbFlipHorizontal2.Click += cbFlipHorizontal2_CheckedChanged;
            cbStretch3.Click += cbStretch3_CheckedChanged;
            cbFlipVertical3.Click += cbFlipVertical3_CheckedChanged;
            cbFlipHorizontal3.Click += cbFlipHorizontal3_CheckedChanged;

            // Display
            cbStretch.Checked += cbStretch_Checked;
            // cbStretch is the only box here with different handlers for Checked and Unchecked, so
            // each handler already knows the new state.
            cbStretch.Unchecked += cbStretch_Unchecked;
            // cbScreenFlip_CheckedChanged is attached to Checked, Unchecked and Click on both flip
            // boxes. One user click raises Click plus either Checked or Unchecked, so the handler
            // runs twice per click and has to give the same result when it runs again.
            cbScreenFlipVertical.Checked += cbScreenFlip_CheckedChanged;
            cbScreenFlipVertical.Click += cbScreenFlip_CheckedChanged;
            cbScreenFlipVertical.Unchecked += cbScreenFlip_CheckedChanged;
            cbScreenFlipHorizontal.Unchecked += cbScreenFlip_CheckedChanged;
            cbScreenFlipHorizontal.Checked += cbScreenFlip_CheckedChanged;
            cbScreenFlipHorizontal.Click += cbScreenFlip_CheckedChanged;

            // Zoom
            btZoomShiftUp.Click += btZoomShiftUp_Click;
            btZoomShiftDown.Click += btZoomShiftDown_Click;
            btZoomShiftLeft.Click += btZoomShiftLeft_Click;
            btZoomShiftRight.Click += btZoomShiftRight_Click;
            btZoomIn.Click += btZoomIn_Click;
            btZoomOut.Click += btZoomOut_Click;

            // Separate capture
            btSeparateCaptureStart.Click += btSeparateCaptureStart_Click;
            btSeparateCaptureStop.Click += btSeparateCaptureStop_Click;
            btSeparateCaptureChangeFilename.Click += btSeparateCaptureChangeFilename_Click;
            btSeparateCapturePause.Click += btSeparateCapturePause_Click;
            btSeparateCaptureResume.Click += btSeparateCaptureResume_Click;

            // Main controls
            btResume.Click += btResume_Click;
            btPause.Click += btPause_Click;
            btStop.Click += btStop_Click;
            btStart.Click += btStart_Click;

            // These are events of the capture component, not routed WPF events, so they are
            // attached with += like ordinary .NET events and carry the component's own argument
            // types.
            VideoCapture1.OnTVTunerTuneChannels += VideoCapture1_OnTVTunerTuneChannels;
            VideoCapture1.OnError += VideoCapture1_OnError;
            VideoCapture1.OnMotion += VideoCapture1_OnMotion;
            VideoCapture1.OnAForgeMotionDetection += VideoCapture1_OnAForgeMotionDetection;

            // A handler named after a link label is attached to a WPF Label's MouseDown. This
            // compiles only if its parameters accept MouseButtonEventArgs or one of its base
            // types.
            label129.MouseDown += linkLabel1_LinkClicked;
        }
    }
}
