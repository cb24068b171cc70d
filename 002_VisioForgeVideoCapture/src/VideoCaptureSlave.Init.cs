/*
 * Prepares a new capture object for use. VideoCaptureSlaveInit first subscribes to the error
 * provider and sets up logging. It then resets a long run of settings to zero, empty or false
 * values and creates the lists and helper objects that later calls fill. It builds and hides an
 * event worker control, then loads WM profiles, trusted filters, device lists, TV formats, country
 * codes and device profiles in a fixed order. DefaultValues runs partway through that sequence and
 * overwrites part of the reset with working values, so where both assign a setting, DefaultValues
 * decides the starting value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// VisioForge VideoCaptureSlave.
    /// </summary>
    /// <family>VideoCapture</family>
    /// <seealso cref="T:System.IDisposable" />
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Special

        #region Init

        [MethodImpl(MethodImplOptions.NoInlining)]
        void VideoCaptureSlaveInit()
        {
            // The handler is attached with +=, so each run of this method on the same instance
            // adds one more subscription.
            VFErrorProvider.OnError += VFErrorProviderOnOnError;

            ConfigureNLog(); // setup logging

            // WMV is the starting streaming format; nothing later in this method changes it.
            Network_Streaming_Format = VFNetworkStreamingFormat.WMV;

            // The WMV profile names and the custom WMV values below all start empty or zero, and
            // DefaultValues changes only WMV_Internal_Profile_Name among them.
            WMV_V8_Profile_Name = string.Empty;
            WMV_Internal_Profile_Name = string.Empty;
            WMV_External_Profile_File_Name = string.Empty;

            WMV_Custom_Video_Width = 0;
            WMV_Custom_Video_StreamPresent = false;
            WMV_Custom_Video_Smoothness = 0;
            WMV_Custom_Video_SizeSameAsInput = false;
            WMV_Custom_Video_Quality = 0;
            WMV_Custom_Video_PeakBufferSizeSeconds = 0;
            WMV_Custom_Video_PeakBitRate = 0;
            WMV_Custom_Video_Height = 0;
            WMV_Custom_Video_KeyFrameInterval = 0;
            WMV_Custom_Video_FrameRate = 0;
            WMV_Custom_Video_Codec = string.Empty;
            WMV_Custom_Video_Buffer_UseDefault = false;
            WMV_Custom_Video_Buffer_Size = 0;
            WMV_Custom_Video_Bitrate = 0;

            WMV_Custom_Profile_Name = string.Empty;
            WMV_Custom_Profile_Language = string.Empty;
            WMV_Custom_Profile_Description = string.Empty;

            WMV_Custom_Audio_StreamPresent = false;
            WMV_Custom_Audio_LanguageID = string.Empty;
            WMV_Custom_Audio_PeakBufferSize = 0;
            WMV_Custom_Audio_PeakBitrate = 0;
            WMV_Custom_Audio_Format = string.Empty;
            WMV_Custom_Audio_Codec = string.Empty;

            Video_Use_Compression_DecodeUncompressedToRGB = false;
            Video_Use_Compression = false;
            Video_Effects_Enabled = false;
            Video_Resize_NewWidth = 0;
            Video_Resize_NewHeight = 0;
            // Bicubic does not last: DefaultValues later sets Video_Resize_Mode to Bilinear, which
            // is the effective starting mode.
            Video_Resize_Mode = VFResizeMode.Bicubic;
            // Letterboxing starts false here but DefaultValues turns it on, so a freshly built
            // instance letterboxes by default.
            Video_Resize_LetterBox = false;
            Video_ResizeOrCrop_Enabled = false;
            Video_Renderer_Deinterlace_UseDefault = false;
            Video_Renderer_Deinterlace_Mode = string.Empty;
            // 25 fps is one of the few non-zero values in this block, and DefaultValues leaves it
            // untouched, so it remains the starting frame rate.
            Video_FrameRate = 25.0; //default frame rate
            Video_Crop_Top = 0;
            Video_Crop_Right = 0;
            Video_Crop_Left = 0;
            Video_Crop_Bottom = 0;
            Video_Codec = string.Empty;
            // This false is overwritten by DefaultValues, which sets both
            // Video_CaptureFormat_UseBest and Audio_CaptureFormat_UseBest to true.
            Video_CaptureFormat_UseBest = false;
            Video_CaptureFormat = string.Empty;
            Video_CaptureDevice_IsAudioSource = false;
            Video_CaptureDevice = string.Empty;
            Video_CaptureDevice_InternalMPEGEncoder_Name = string.Empty;

            // PAL_D is the tuner format until the caller picks another; TVTunerGetTVFormats near
            // the end of this method loads the available formats separately.
            TVTuner_TVFormat = VFTVTunerVideoFormat.PAL_D;
            TVTuner_Name = string.Empty;
            TVTuner_Mode = string.Empty;
            TVTuner_InputType = string.Empty;
            // These zeros are replaced in DefaultValues, which also sets
            // TVTuner_FM_Tuning_StopFrequency, a value this reset never assigns.
            TVTuner_FM_Tuning_Step = 0;
            TVTuner_FM_Tuning_StartFrequency = 0;
            TVTuner_Country = string.Empty;

            Screen_Stretch = false;
            Screen_Flip_Vertical = false;
            Screen_Flip_Horizontal = false;
            Screen_Capture_Top = 0;
            Screen_Capture_Right = 0;
            Screen_Capture_Left = 0;
            Screen_Capture_Grab_Mouse_Cursor = false;
            Screen_Capture_FullScreen = false;
            // A frame rate of 0 is only a placeholder; DefaultValues sets screen capture to 10 fps
            // with a 640 by 480 region.
            Screen_Capture_FrameRate = 0;
            Screen_Capture_Bottom = 0;

            Output_Filename = string.Empty;

            Network_Streaming_WMV_Profile_FileName = string.Empty;
            Network_Streaming_WMV_UseMain_WMV_Settings = false;
            Network_Streaming_URL = string.Empty;
            // Port and client limit start at 0 and become 100 and 10 in DefaultValues.
            Network_Streaming_Network_Port = 0;
            Network_Streaming_WMV_Maximum_Clients = 0;
            Network_Streaming_Enabled = false;
            Network_Streaming_Audio_Enabled = false;

            MultiScreen_Enabled = false;

            MPEG_Video_Decoder = string.Empty;
            MPEG_Audio_Decoder = string.Empty;

            MotionDetection_Matrix_Width = 0;
            MotionDetection_Matrix_Height = 0;
            MotionDetection_Highlight_Threshold = 0;
            MotionDetection_Highlight_Enabled = false;
            MotionDetection_Highlight_Color = 0;
            MotionDetection_FrameInterval = 0;
            MotionDetection_Enabled = false;
            MotionDetection_DropFrames_Threshold = 0;
            MotionDetection_DropFrames_Enabled = false;
            MotionDetection_Compare_Red = false;
            MotionDetection_Compare_Greyscale = false;
            MotionDetection_Compare_Green = false;
            MotionDetection_Compare_Blue = false;

            IP_Camera_URL = string.Empty;

            Custom_Output_Mux_Filter_Name = string.Empty;
            Custom_Output_Mux_Filter_Is_Encoder = false;
            Custom_Output_Audio_Codec_Use_Filters_Category = false;
            Custom_Output_Audio_Codec = string.Empty;
            Custom_Output_Video_Codec = string.Empty;
            Custom_Output_Special_FileWriter_Needed = false;
            Custom_Output_Special_FileWriter_Filter_Name = string.Empty;
            Custom_Output_Video_Codec_Use_Filters_Category = false;

            Debug_Mode = false;
            Debug_Dir = string.Empty;

            DV_Capture_Type2 = false;
            DV_Capture_Audio_SampleRate = 0;
            DV_Capture_Audio_Channels = 0;

            ChromaKey_Enabled = false;

            // Audio and video compression start false here and are both switched to true by
            // DefaultValues.
            Audio_Use_Compression = false;
            Audio_Codec_SampleRate = 0;
            Audio_RecordAudio = false;
            Audio_PlayAudio = false;
            Audio_OutputDevice = string.Empty;

            Audio_LAME_Voice_Encoding_Mode = false;
            Audio_LAME_VBR_Quality = 0;
            Audio_LAME_VBR_Mode = false;
            Audio_LAME_VBR_Min_Bitrate = 0;
            Audio_LAME_VBR_Max_Bitrate = 0;
            Audio_LAME_UseInAVI = false;
            Audio_LAME_Strict_ISO_Compliance = false;
            Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate = false;
            Audio_LAME_Sample_Rate = 0;
            Audio_LAME_Original = false;
            Audio_LAME_Mode_Fixed = false;
            Audio_LAME_Keep_All_Frequencies = false;
            Audio_LAME_Force_Mono = false;
            Audio_LAME_Encoding_Quality = 0;
            Audio_LAME_Enable_Xing_VBR_Tag = false;
            Audio_LAME_Disable_Short_Blocks = false;
            Audio_LAME_CRC_Protected = false;
            Audio_LAME_Copyright = false;
            Audio_LAME_CBR_Bitrate = 0;

            Audio_Effects_Enabled = false;

            Audio_Codec_Name = string.Empty;
            Audio_Codec_Channels = 0;
            Audio_CaptureLine = string.Empty;
            Audio_CaptureFormat_UseBest = false;
            Audio_CaptureFormat = string.Empty;
            Audio_Codec_BPS = 0;
            Audio_CaptureDevice = string.Empty;

            // The AForge motion detection settings get real values here instead of zeros, and
            // DefaultValues does not touch them. This gives a 16 by 16 grid, a difference
            // threshold of 15, objects of at least 10 by 10 and a motion amount of 0.15 for
            // highlighting.
            AForge_Motion_Detection_Enabled = false;
            AForge_Motion_Detection_ProcessorType = AFMotionProcessorType.Grid;
            AForge_Motion_Detection_DetectorType = AFMotionDetectorType.TwoFramesDifference;
            AForge_Motion_Detection_DifferenceThreshold = 15;
            AForge_Motion_Detection_SuppressNoise = true;
            AForge_Motion_Detection_KeepObjectsEdges = false;
            AForge_Motion_Detection_HighlightColor = Color.Red;
            AForge_Motion_Detection_HighlightMotionRegions = true;
            AForge_Motion_Detection_MinObjectsHeight = 10;
            AForge_Motion_Detection_MinObjectsWidth = 10;
            AForge_Motion_Detection_GridHeight = 16;
            AForge_Motion_Detection_GridWidth = 16;
            AForge_Motion_Detection_HighlightMotionGrid = true;
            AForge_Motion_Detection_MotionAmountToHighlight = 0.15f;

            // Vorbis ABR mode with a 128 to 224 range around an average of 192.
            WebM_Audio_Mode = VFVorbisMode.ABR;
            WebM_Audio_MaxBitRate = 224;
            WebM_Audio_AvgBitRate = 192;
            WebM_Audio_MinBitRate = 128;
            WebM_Audio_Quality = 80;

            WebM_Video_Bitrate = 2000; // 2000KBit
            // The thread count follows the machine, so on an 8-core processor WebM encoding starts
            // with 8 threads.
            WebM_Video_ThreadCount = Environment.ProcessorCount;
            WebM_Video_Mode = VP8QualityMode.Realtime;
            WebM_Video_EndUsage = VP8EndUsageMode.Latest;

            SeparateCapture_Enabled = false;
            SeparateCapture_AutostartCapture = false;

            // TVMatrix is filled from GetTvMatrix before any tuner lists exist.
            TVMatrix = GetTvMatrix();
            FVideoRendererDeinterlaceModes = new List<string>();

            FAudioCodecs = new List<string>();
            FVideoCodecs = new List<string>();

            FDSFilters = new List<string>();

            FAudioCaptureDevices = new List<string>();
            FVideoCaptureDevices = new List<string>();
            FAudioOutputDevices = new List<string>();
            FAudioCaptureDeviceFormats = new List<string>();
            FAudioCaptureDeviceLines = new List<string>();

            FTVTunerDevices = new List<string>();
            FTVTunerModes = new List<string>();
            FTVTunerTVFormats = new List<string>();

            FCrossbar = new List<VFCrossBarOutputPin>();
            FCrossbarOutputs = new List<string>();
            FCrossbarInputs = new List<VFCrossBarInputPin>();
            FCrossbarConnections = new List<VFCrossBarConnections>();

            // Both filter lists start empty here; PreloadTrustedFilters runs further down, after
            // the WM internal profiles are loaded.
            FProblemFilters = new List<string>();    // List of blocking DS filters
            FTrustedFilters = new List<string>();    // List of trusted DS filters

            FTempPIPCrossbarInputs = new List<string>();

            FDevicesProfiles = new List<DSDeviceProfile>();

            FSpecMPEG12VidDec = new List<string>();
            FSpecMPEG1AudDec = new List<string>();
            FSpecMPEG12Muxer = new List<string>();
            FSpecMPEG12Splitter = new List<string>();
            FSpecMuxers = new List<string>();
            FSpecAudioEncoders = new List<string>();
            FSpecVideoEncoders = new List<string>();
            FSpecHardwareVideoEncoder = new List<string>();

            FEffectList = new List<VFVideoEffect>();

            FCountryCodes = new List<DSTVCountry>();

            FScreens = new List<DSScreen>();

            // These helper objects are created once per instance, before any loading call that
            // follows.
            dsGraphCB = new VFGraphCallbacks();
            dsTempVidCap = new DSVideoCaptureSource();
            dsAudioEffects = new DSAudioEffects();

            FWMVProfile = new DSWMVCustomProfile();

            FWMVInternalProfiles = new List<string>();
            FWMVInternalProfilesData = new List<string>();

            FWMV8Profiles = new List<DSWMV8Profile>();

            FAdditionalAudioCaptureDevices = new List<string>();
            FAdditionalAudioCaptureDeviceFormats = new List<string>();
            FAdditionalAudioCaptureDeviceInputs = new List<DSAudioInput>();
            FAdditionalAudioCaptureDeviceCodecs = new List<DSCatFilter>();
            FAdditionalAudioCaptureDeviceTees = new List<DSInfTee>();

            BDA_TuningParameters = new VFBDATuningParameters();
            dsOpenCL = new DSOpenCL();

            // In Windows Forms, CreateControl creates a window handle only for a control whose
            // Visible is true, so Visible is set first. The worker is then hidden through
            // SetControlVisible once its handle exists.
            FEventWorker = new VFEventWorker();
            FEventWorker.Visible = true;
            FEventWorker.CreateControl();

            SetControlVisible(FEventWorker, false);

            // The lists these loaders use were allocated above; moving a loader before its list is
            // created would leave it working on a null reference.
            LoadWMInternalProfiles(); // Load internal WM profiles

            PreloadTrustedFilters();

            LoadWMSystemProfiles(); // Load Windows Media profiles

            // These three lists are created just before RefreshLists, so they exist before any of
            // the refresh and loading calls below run.
            FVideoFilters = new List<string>();
            FPIPDevices = new List<VFPIP>();
            FOSDLayers = new List<VFOSDLayer>();

            RefreshLists(true, true, true); // Refresh device lists

            // DefaultValues runs after RefreshLists, and its assignments override the blanket
            // reset earlier in this method.
            DefaultValues(); // Load default values

            TVTunerGetTVFormats(); // Load TV formats

            TVTunerGetTVCountryCodes();// Load Country codes

            // Device profiles load last, after device lists, TV formats and country codes are in
            // place.
            LoadDeviceProfilesFromRES();  // Load device profiles
        }
        #endregion

        #endregion

        #region Support Methods

        /// <summary>
        /// Sets working starting values for a subset of the settings. Settings it does not name
        /// keep whatever VideoCaptureSlaveInit assigned, so a setting added to the reset but not
        /// here starts at zero, empty or false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DefaultValues()
        {
            Screen_Flip_Vertical = false;
            Screen_Flip_Horizontal = false;

            Screen_Stretch = false;

            // The FM sweep runs from 80000000 to 160000000 in steps of 50000, which gives
            // (160000000 − 80000000) / 50000 = 1600 steps.
            TVTuner_FM_Tuning_Step = 50000;
            TVTuner_FM_Tuning_StartFrequency = 80000000;
            TVTuner_FM_Tuning_StopFrequency = 160000000;

            WMV_Internal_Profile_Name = "Windows Media Video V8 512K";

            // These three values give 44100 × 16 × 2 = 1,411,200 bits per second of audio before
            // any compression.
            Audio_Codec_SampleRate = 44100;
            Audio_Codec_BPS = 16;
            Audio_Codec_Channels = 2;
            // LAME starts at 192 in CBR mode, and the VBR range is 128 to 192.
            Audio_LAME_CBR_Bitrate = 192;

            Audio_LAME_Encoding_Quality = 10;
            Audio_LAME_Sample_Rate = 44100;
            Audio_LAME_VBR_Max_Bitrate = 192;

            Audio_LAME_VBR_Min_Bitrate = 128;
            Audio_LAME_VBR_Quality = 10;

            // The output device is chosen by name, so the string has to match a device name
            // exactly.
            Audio_OutputDevice = "DirectSound";

            Audio_PlayAudio = true;
            Audio_RecordAudio = true;

            Debug_Dir = string.Empty;

            DV_Capture_Audio_Channels = 2;

            DV_Capture_Audio_SampleRate = 44100;

            MotionDetection_Highlight_Threshold = 25;

            MotionDetection_Compare_Greyscale = true;

            MotionDetection_DropFrames_Threshold = 5;

            Screen_Capture_FrameRate = 10;

            Screen_Capture_Grab_Mouse_Cursor = true;

            // Left and Top stay 0 from the reset, so the default capture region is 640 by 480 at
            // 10 fps.
            Screen_Capture_Right = 640;
            Screen_Capture_Bottom = 480;

            FScreenZoomRatio = 0;
            FScreenZoomShiftX = 0;
            FScreenZoomShiftY = 0;

            ChromaKey_Enabled = false;
            FChromaKeyColor = VFChromaColor.CHROMA_BLUE;

            FChromaKeyContrastHigh = 70;
            FChromaKeyContrastLow = 110;

            Video_CaptureFormat_UseBest = true;

            Audio_CaptureFormat_UseBest = true;

            // VMR9 is chosen only when Filter_Supported_VMR9 reports support. Otherwise the plain
            // VideoRenderer is used, so every instance starts with one of the two.
            if (!Filter_Supported_VMR9())
                Video_Renderer = VFVideoRenderer.VideoRenderer;
            else
                Video_Renderer = VFVideoRenderer.VMR9;

            Video_Resize_LetterBox = true;

            // Status is forced to Stopped, so a new instance never starts in a running state.
            Status = VFVideoCaptureStatus.Stopped;
            Network_Streaming_Enabled = false;

            Network_Streaming_WMV_Profile_FileName = string.Empty;
            Network_Streaming_WMV_Maximum_Clients = 10;
            Network_Streaming_Network_Port = 100;
            Network_Streaming_URL = string.Empty;

            // Volume starts at 700 and the balance is centred at 0.
            FAudioVolume = 700;
            FAudioBalance = 0;

            Audio_LAME_UseInAVI = false;

            Video_ResizeOrCrop_Enabled = false;
            // This Bilinear replaces the Bicubic set during the reset. Resize and crop stay
            // disabled, with all sizes and margins at 0.
            Video_Resize_Mode = VFResizeMode.Bilinear;
            Video_Resize_NewWidth = 0;
            Video_Resize_NewHeight = 0;

            Video_Crop_Left = 0;
            Video_Crop_Top = 0;
            Video_Crop_Right = 0;
            Video_Crop_Bottom = 0;

            Debug_Mode = false;

            // Video and audio compression and the decoding of uncompressed video to RGB are all
            // enabled by default, reversing the false values from the reset.
            Video_Use_Compression = true;
            Audio_Use_Compression = true;
            Video_Use_Compression_DecodeUncompressedToRGB = true;

            Video_AVI_Interleaving = VFAVIInterleaving.AVI_NOT_INTERLEAVED;

            // An 8 by 8 matrix splits each frame into 64 cells for motion detection, compared in
            // greyscale with a highlight threshold of 25 and a drop-frame threshold of 5.
            MotionDetection_Matrix_Width = 8;
            MotionDetection_Matrix_Height = 8;
        }

        #endregion

    }
}
