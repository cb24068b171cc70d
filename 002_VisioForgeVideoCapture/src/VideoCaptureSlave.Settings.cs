using System;
using System.Drawing;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// The settings the engine reads and the host sets: state, output, sources, renderer, tuner,
    /// screen capture, encoders and motion detection. Where the engine reads or writes a field for a
    /// setting (the tuner's channel, range and frequency, the BDA tuning parameters), the property
    /// keeps its value there.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>Creates the engine: logging, default settings and the device lists.</summary>
        public VideoCaptureSlave()
        {
            VideoCaptureSlaveInit();
        }

        /// <summary>Creates the engine that shows its video (and OSD) in the host control.</summary>
        public VideoCaptureSlave(System.Windows.Forms.Control host) : this()
        {
            FHost = host;
        }

        #region State and output

        /// <summary>Current state of the engine.</summary>
        public VFVideoCaptureStatus Status { get; set; }

        /// <summary>The file the capture is written to.</summary>
        public string Output_Filename { get; set; }

        /// <summary>The output format of the capture.</summary>
        public VFVideoCaptureOutputFormat Output_Format { get; set; }

        /// <summary>Capture into a second graph joined by the GMF bridge, so capture starts and stops apart from preview.</summary>
        public bool SeparateCapture_Enabled { get; set; }

        /// <summary>Starts the separate capture as soon as the preview runs.</summary>
        public bool SeparateCapture_AutostartCapture { get; set; }

        /// <summary>Process frames through the OpenCL effects.</summary>
        public bool OpenCL_Enabled { get; set; }

        /// <summary>Render to the additional screens as well as to the main one.</summary>
        public bool MultiScreen_Enabled { get; set; }

        /// <summary>Shared memory the WPF renderer reads frames from; IntPtr.Zero while there is none.</summary>
        internal IntPtr WPFMap { get; set; }

        #endregion

        #region Video source

        /// <summary>Name of the video capture device.</summary>
        public string Video_CaptureDevice { get; set; }

        /// <summary>Device path of the video capture device, to tell apart devices of one name.</summary>
        public string Video_CaptureDevice_Path { get; set; }

        /// <summary>The video capture device also delivers the audio.</summary>
        public bool Video_CaptureDevice_IsAudioSource { get; set; }

        /// <summary>Name of the device's internal MPEG encoder.</summary>
        public string Video_CaptureDevice_InternalMPEGEncoder_Name { get; set; }

        /// <summary>Video format of the capture device, as listed by the device.</summary>
        public string Video_CaptureFormat { get; set; }

        /// <summary>Let the engine choose the device's best video format.</summary>
        public bool Video_CaptureFormat_UseBest { get; set; }

        /// <summary>Frame rate of the video source, in frames per second.</summary>
        public double Video_FrameRate { get; set; }

        /// <summary>Video decoder after an IP camera source.</summary>
        public string Video_Decoder { get; set; }

        /// <summary>MPEG video decoder for MPEG sources.</summary>
        public string MPEG_Video_Decoder { get; set; }

        /// <summary>MPEG audio decoder for MPEG sources.</summary>
        public string MPEG_Audio_Decoder { get; set; }

        #endregion

        #region Video processing and renderer

        /// <summary>The video renderer.</summary>
        public VFVideoRenderer Video_Renderer { get; set; }

        /// <summary>Deinterlace mode of the video renderer.</summary>
        public string Video_Renderer_Deinterlace_Mode { get; set; }

        /// <summary>Use the renderer's default deinterlace mode.</summary>
        public bool Video_Renderer_Deinterlace_UseDefault { get; set; }

        /// <summary>Stretch the video to the screen.</summary>
        public bool Screen_Stretch { get; set; }

        /// <summary>Flip the video horizontally on the screen.</summary>
        public bool Screen_Flip_Horizontal { get; set; }

        /// <summary>Flip the video vertically on the screen.</summary>
        public bool Screen_Flip_Vertical { get; set; }

        /// <summary>Apply the video effects.</summary>
        public bool Video_Effects_Enabled { get; set; }

        /// <summary>Resize or crop the video.</summary>
        public bool Video_ResizeOrCrop_Enabled { get; set; }

        /// <summary>Resize method.</summary>
        public VFResizeMode Video_Resize_Mode { get; set; }

        /// <summary>New video width.</summary>
        public int Video_Resize_NewWidth { get; set; }

        /// <summary>New video height.</summary>
        public int Video_Resize_NewHeight { get; set; }

        /// <summary>Keep the aspect ratio with black bars when resizing.</summary>
        public bool Video_Resize_LetterBox { get; set; }

        /// <summary>Pixels cropped at the left.</summary>
        public int Video_Crop_Left { get; set; }

        /// <summary>Pixels cropped at the top.</summary>
        public int Video_Crop_Top { get; set; }

        /// <summary>Pixels cropped at the right.</summary>
        public int Video_Crop_Right { get; set; }

        /// <summary>Pixels cropped at the bottom.</summary>
        public int Video_Crop_Bottom { get; set; }

        /// <summary>Video rotation.</summary>
        public VFRotateMode Video_Rotation { get; set; }

        /// <summary>Picture-in-picture layout.</summary>
        public VFPIPMode PIP_Mode { get; set; }

        #endregion

        #region Video encoding

        /// <summary>Video codec for AVI and SBE output.</summary>
        public string Video_Codec { get; set; }

        /// <summary>Compress the video.</summary>
        public bool Video_Use_Compression { get; set; }

        /// <summary>Decode uncompressed video to RGB before compression.</summary>
        public bool Video_Use_Compression_DecodeUncompressedToRGB { get; set; }

        /// <summary>AVI interleaving.</summary>
        public VFAVIInterleaving Video_AVI_Interleaving { get; set; }

        #endregion

        #region Audio

        /// <summary>Name of the audio capture device.</summary>
        public string Audio_CaptureDevice { get; set; }

        /// <summary>Audio format of the capture device, as listed by the device.</summary>
        public string Audio_CaptureFormat { get; set; }

        /// <summary>Let the engine choose the device's best audio format.</summary>
        public bool Audio_CaptureFormat_UseBest { get; set; }

        /// <summary>Input line of the audio capture device.</summary>
        public string Audio_CaptureLine { get; set; }

        /// <summary>Audio decoder after an IP camera source.</summary>
        public string Audio_Decoder { get; set; }

        /// <summary>Apply the audio effects.</summary>
        public bool Audio_Effects_Enabled { get; set; }

        /// <summary>Deliver audio frames through the sample grabber.</summary>
        public bool Audio_Sample_Grabber_Enabled { get; set; }

        /// <summary>Audio codec.</summary>
        public string Audio_Codec_Name { get; set; }

        /// <summary>Bits per sample of the encoded audio.</summary>
        public int Audio_Codec_BPS { get; set; }

        /// <summary>Channels of the encoded audio.</summary>
        public int Audio_Codec_Channels { get; set; }

        /// <summary>Sample rate of the encoded audio, in Hz.</summary>
        public int Audio_Codec_SampleRate { get; set; }

        /// <summary>LAME constant bitrate, in kbit/s.</summary>
        public int Audio_LAME_CBR_Bitrate { get; set; }

        /// <summary>LAME channels mode.</summary>
        public VFLameChannelsMode Audio_LAME_Channels_Mode { get; set; }

        /// <summary>LAME output sample rate, in Hz.</summary>
        public int Audio_LAME_Sample_Rate { get; set; }

        /// <summary>LAME encoding quality.</summary>
        public int Audio_LAME_Encoding_Quality { get; set; }

        /// <summary>LAME: set the CRC protection bit.</summary>
        public bool Audio_LAME_CRC_Protected { get; set; }

        /// <summary>LAME: set the copyright bit.</summary>
        public bool Audio_LAME_Copyright { get; set; }

        /// <summary>LAME: set the original bit.</summary>
        public bool Audio_LAME_Original { get; set; }

        /// <summary>LAME: disable short blocks.</summary>
        public bool Audio_LAME_Disable_Short_Blocks { get; set; }

        /// <summary>LAME: write the Xing VBR tag.</summary>
        public bool Audio_LAME_Enable_Xing_VBR_Tag { get; set; }

        /// <summary>LAME: encode as mono.</summary>
        public bool Audio_LAME_Force_Mono { get; set; }

        /// <summary>LAME: keep all frequencies.</summary>
        public bool Audio_LAME_Keep_All_Frequencies { get; set; }

        /// <summary>LAME: fixed mode.</summary>
        public bool Audio_LAME_Mode_Fixed { get; set; }

        #endregion

        #region Screen capture

        /// <summary>Left edge of the captured screen area.</summary>
        public int Screen_Capture_Left { get; set; }

        /// <summary>Top edge of the captured screen area.</summary>
        public int Screen_Capture_Top { get; set; }

        /// <summary>Right edge of the captured screen area.</summary>
        public int Screen_Capture_Right { get; set; }

        /// <summary>Bottom edge of the captured screen area.</summary>
        public int Screen_Capture_Bottom { get; set; }

        /// <summary>Capture the whole screen.</summary>
        public bool Screen_Capture_FullScreen { get; set; }

        /// <summary>Draw the mouse cursor into the capture.</summary>
        public bool Screen_Capture_Grab_Mouse_Cursor { get; set; }

        /// <summary>Frame rate of the screen capture.</summary>
        public double Screen_Capture_FrameRate { get; set; }

        /// <summary>Index of the captured display; below 0 selects the first display.</summary>
        public int Screen_Capture_Display_Index { get; set; }

        #endregion

        #region TV tuner

        /// <summary>Name of the TV tuner.</summary>
        public string TVTuner_Name { get; set; }

        /// <summary>Tuner mode, as listed by the tuner ("Default", "TV", "FM Radio", ...).</summary>
        public string TVTuner_Mode { get; set; }

        /// <summary>Tuner input type: "Cable" or "Antenna".</summary>
        public string TVTuner_InputType { get; set; }

        /// <summary>Country of the tuner, by name.</summary>
        public string TVTuner_Country { get; set; }

        /// <summary>TV format of the tuner.</summary>
        public VFTVTunerVideoFormat TVTuner_TVFormat { get; set; }

        /// <summary>TV channel; -1 tunes TVTuner_Frequency instead.</summary>
        public int TVTuner_Channel
        {
            get { return this.FTVTunerChannel; }
            set { this.FTVTunerChannel = value; }
        }

        /// <summary>Lowest channel of the tuner, as read from it.</summary>
        public int TVTuner_ChannelMin
        {
            get { return this.FTVTunerChannelMin; }
        }

        /// <summary>Highest channel of the tuner, as read from it.</summary>
        public int TVTuner_ChannelMax
        {
            get { return this.FTVTunerChannelMax; }
        }

        /// <summary>Frequency of the tuner, in Hz.</summary>
        public int TVTuner_Frequency
        {
            get { return this.FTVTunerVideoFrequency; }
            set { this.FTVTunerVideoFrequency = value; }
        }

        /// <summary>First frequency of the FM scan, in Hz.</summary>
        public int TVTuner_FM_Tuning_StartFrequency { get; set; }

        /// <summary>Last frequency of the FM scan, in Hz.</summary>
        public int TVTuner_FM_Tuning_StopFrequency { get; set; }

        /// <summary>Step of the FM scan, in Hz.</summary>
        public int TVTuner_FM_Tuning_Step { get; set; }

        #endregion

        #region BDA source

        /// <summary>Name of the BDA source (tuner) filter.</summary>
        public string BDA_Source_Name { get; set; }

        /// <summary>Name of the BDA receiver filter.</summary>
        public string BDA_Receiver_Name { get; set; }

        /// <summary>Standard of the BDA source.</summary>
        public VFBDAType BDA_SourceType { get; set; }

        /// <summary>Tuning parameters of the BDA source.</summary>
        public VFBDATuningParameters BDA_TuningParameters
        {
            get { return this.FBDATuningParameters; }
            set { this.FBDATuningParameters = value; }
        }

        #endregion

        #region Network streaming

        /// <summary>Stream over the network while capturing or previewing.</summary>
        public bool Network_Streaming_Enabled { get; set; }

        /// <summary>Stream the audio as well.</summary>
        public bool Network_Streaming_Audio_Enabled { get; set; }

        /// <summary>Network streaming format.</summary>
        public VFNetworkStreamingFormat Network_Streaming_Format { get; set; }

        /// <summary>Network port of the stream.</summary>
        public int Network_Streaming_Network_Port { get; set; }

        /// <summary>Maximum number of WMV streaming clients.</summary>
        public int Network_Streaming_WMV_Maximum_Clients { get; set; }

        /// <summary>WMV profile file of the stream.</summary>
        public string Network_Streaming_WMV_Profile_FileName { get; set; }

        /// <summary>Stream with the main WMV settings instead of the profile file.</summary>
        public bool Network_Streaming_WMV_UseMain_WMV_Settings { get; set; }

        /// <summary>RTSP video codec.</summary>
        public string Network_Streaming_RTSP_Video_Codec { get; set; }

        /// <summary>Take the RTSP video codec from the DirectShow filters category.</summary>
        public bool Network_Streaming_RTSP_Video_Codec_Use_Filters_Category { get; set; }

        /// <summary>RTSP audio codec.</summary>
        public string Network_Streaming_RTSP_Audio_Codec { get; set; }

        /// <summary>Take the RTSP audio codec from the DirectShow filters category.</summary>
        public bool Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category { get; set; }

        #endregion

        #region WMV

        /// <summary>Name of the Windows Media 8 system profile.</summary>
        public string WMV_V8_Profile_Name { get; set; }

        /// <summary>Number of additional audio streams of the external profile.</summary>
        public int WMV_External_Profile_Additional_Audio_Streams_Count { get; set; }

        /// <summary>Description of the custom profile.</summary>
        public string WMV_Custom_Profile_Description { get; set; }

        /// <summary>Audio codec of the custom profile.</summary>
        public string WMV_Custom_Audio_Codec { get; set; }

        /// <summary>Language of the custom profile's audio.</summary>
        public string WMV_Custom_Audio_LanguageID { get; set; }

        /// <summary>Video stream mode of the custom profile.</summary>
        public VFWMVStreamMode WMV_Custom_Video_Mode { get; set; }

        /// <summary>Peak buffer size of the custom profile's video, in seconds.</summary>
        public int WMV_Custom_Video_PeakBufferSizeSeconds { get; set; }

        /// <summary>The custom profile's video keeps the input frame size.</summary>
        public bool WMV_Custom_Video_SizeSameAsInput { get; set; }

        /// <summary>TV system of the custom profile's video.</summary>
        public VFWMVTVSystem WMV_Custom_Video_TVSystem { get; set; }

        #endregion

        #region WebM

        /// <summary>VP8 target bitrate, in kbit/s.</summary>
        public int WebM_Video_Bitrate { get; set; }

        /// <summary>VP8 quality mode.</summary>
        public VP8QualityMode WebM_Video_Mode { get; set; }

        /// <summary>VP8 end usage.</summary>
        public VP8EndUsageMode WebM_Video_EndUsage { get; set; }

        /// <summary>VP8 encoder threads.</summary>
        public int WebM_Video_ThreadCount { get; set; }

        /// <summary>Vorbis mode.</summary>
        public VFVorbisMode WebM_Audio_Mode { get; set; }

        /// <summary>Vorbis quality.</summary>
        public int WebM_Audio_Quality { get; set; }

        /// <summary>Vorbis minimum bitrate, in kbit/s.</summary>
        public int WebM_Audio_MinBitRate { get; set; }

        /// <summary>Vorbis average bitrate, in kbit/s.</summary>
        public int WebM_Audio_AvgBitRate { get; set; }

        /// <summary>Vorbis maximum bitrate, in kbit/s.</summary>
        public int WebM_Audio_MaxBitRate { get; set; }

        #endregion

        #region FFMPEG

        /// <summary>FFMPEG container.</summary>
        public VFFFMPEGOutputFormat FFMPEG_OutputFormat { get; set; }

        /// <summary>FFMPEG TV system.</summary>
        public VFFFMPEGTVSystem FFMPEG_TVSystem { get; set; }

        /// <summary>FFMPEG video bitrate, in bit/s.</summary>
        public int FFMPEG_VideoBitrate { get; set; }

        /// <summary>FFMPEG minimum video bitrate, in bit/s.</summary>
        public int FFMPEG_VideoMinBitrate { get; set; }

        /// <summary>FFMPEG maximum video bitrate, in bit/s.</summary>
        public int FFMPEG_VideoMaxBitrate { get; set; }

        /// <summary>FFMPEG video buffer size.</summary>
        public int FFMPEG_VideoBufferSize { get; set; }

        /// <summary>FFMPEG video width.</summary>
        public int FFMPEG_VideoWidth { get; set; }

        /// <summary>FFMPEG video height.</summary>
        public int FFMPEG_VideoHeight { get; set; }

        /// <summary>FFMPEG aspect ratio, width part.</summary>
        public int FFMPEG_AspectRatioW { get; set; }

        /// <summary>FFMPEG aspect ratio, height part.</summary>
        public int FFMPEG_AspectRatioH { get; set; }

        /// <summary>FFMPEG interlaced video.</summary>
        public bool FFMPEG_Interlace { get; set; }

        /// <summary>FFMPEG audio bitrate, in bit/s.</summary>
        public int FFMPEG_AudioBitrate { get; set; }

        /// <summary>FFMPEG audio channels.</summary>
        public int FFMPEG_AudioChannels { get; set; }

        /// <summary>FFMPEG audio sample rate, in Hz.</summary>
        public int FFMPEG_AudioSampleRate { get; set; }

        #endregion

        #region SBE player

        /// <summary>Window the SBE player renders into.</summary>
        public IntPtr SBE_Player_Screen_Handle { get; set; }

        /// <summary>Width of the SBE player's window area.</summary>
        public int SBE_Player_Screen_Width { get; set; }

        /// <summary>Height of the SBE player's window area.</summary>
        public int SBE_Player_Screen_Height { get; set; }

        #endregion

        #region Motion detection

        /// <summary>Highlight the motion found by the effects filter's motion detection.</summary>
        public bool MotionDetection_Highlight_Enabled { get; set; }

        /// <summary>Motion level from which a cell is highlighted.</summary>
        public int MotionDetection_Highlight_Threshold { get; set; }

        /// <summary>Columns of the motion detection grid.</summary>
        public int MotionDetection_Matrix_Width { get; set; }

        /// <summary>Rows of the motion detection grid.</summary>
        public int MotionDetection_Matrix_Height { get; set; }

        /// <summary>Run the AForge motion detector on the frames.</summary>
        public bool AForge_Motion_Detection_Enabled { get; set; }

        /// <summary>AForge motion detector.</summary>
        public AFMotionDetectorType AForge_Motion_Detection_DetectorType { get; set; }

        /// <summary>AForge motion processor.</summary>
        public AFMotionProcessorType AForge_Motion_Detection_ProcessorType { get; set; }

        /// <summary>Difference a pixel needs between frames to count as motion.</summary>
        public int AForge_Motion_Detection_DifferenceThreshold { get; set; }

        /// <summary>Suppress noise in the difference image.</summary>
        public bool AForge_Motion_Detection_SuppressNoise { get; set; }

        /// <summary>Keep the edges of moving objects.</summary>
        public bool AForge_Motion_Detection_KeepObjectsEdges { get; set; }

        /// <summary>Color of the motion highlighting.</summary>
        public Color AForge_Motion_Detection_HighlightColor { get; set; }

        /// <summary>Highlight the motion regions.</summary>
        public bool AForge_Motion_Detection_HighlightMotionRegions { get; set; }

        /// <summary>Highlight the grid cells with motion.</summary>
        public bool AForge_Motion_Detection_HighlightMotionGrid { get; set; }

        /// <summary>Share of a grid cell that must move before the cell is highlighted.</summary>
        public float AForge_Motion_Detection_MotionAmountToHighlight { get; set; }

        /// <summary>Columns of the AForge grid.</summary>
        public int AForge_Motion_Detection_GridWidth { get; set; }

        /// <summary>Rows of the AForge grid.</summary>
        public int AForge_Motion_Detection_GridHeight { get; set; }

        /// <summary>Smallest width of a moving object.</summary>
        public int AForge_Motion_Detection_MinObjectsWidth { get; set; }

        /// <summary>Smallest height of a moving object.</summary>
        public int AForge_Motion_Detection_MinObjectsHeight { get; set; }

        #endregion

        #region Events

        /// <summary>Raised when the engine reports an error.</summary>
        public event EventHandler<ErrorsEventArgs> OnError
        {
            add { this.errorsHandler += value; }
            remove { this.errorsHandler -= value; }
        }

        /// <summary>Raised when the effects filter's motion detection reports motion.</summary>
        public event EventHandler<MotionDetectionEventArgs> OnMotion
        {
            add { this.motionDetectedHandler += value; }
            remove { this.motionDetectedHandler -= value; }
        }

        /// <summary>Raised for each channel or frequency while the tuner scans.</summary>
        public event EventHandler<TVTunerTuneChannelsEventArgs> OnTVTunerTuneChannels
        {
            add { this.tuneChannelsHandler += value; }
            remove { this.tuneChannelsHandler -= value; }
        }

        /// <summary>Raised when the AForge motion detector reports motion.</summary>
        public event EventHandler<AFMotionDetectionEventArgs> OnAForgeMotionDetection
        {
            add { this.afMotionDetectionHandler += value; }
            remove { this.afMotionDetectionHandler -= value; }
        }

        /// <summary>Raised with the audio level of each channel while the VU meter is enabled.</summary>
        public event EventHandler<VUMeterEventArgs> OnAudioVUMeter
        {
            add { this.audioVuMeterHandler += value; }
            remove { this.audioVuMeterHandler -= value; }
        }

        #endregion
    }
}
