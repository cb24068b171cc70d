/*
 * Wraps one VideoCaptureSlave in a WPF UserControl and shows its preview in an Image. Almost every
 * public member passes straight through to the slave, so the slave holds all the settings and the
 * control keeps only display state: the Image, a WriteableBitmap and an unmanaged frame buffer.
 * When the slave raises its renderer-ready event, CreateMap sizes the bitmap and a Bgr32 buffer
 * from the slave's input size and gives the buffer's address to the slave. Each frame event then
 * copies that buffer into the bitmap on the UI thread. Stop and Dispose release the buffer, and
 * flips and zoom are drawn as a render transform on the Image that only CreateMap and
 * Screen_Update rebuild.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VisioForge.Types;

namespace VisioForge.VideoCapture.WPF
{
    /// <summary>Renderer choice of the WPF control: the engine's WPF output, or a window renderer (the engine's EVR).</summary>
    public enum VFVideoRendererWPF
    {
        /// <summary>
        /// Video_Renderer maps this value to VFVideoRenderer.WPF, and reads this value back only
        /// when the slave's renderer is exactly WPF.
        /// </summary>
        WPF,
        /// <summary>
        /// Video_Renderer stores VFVideoRenderer.EVR for this value, and reads this value back for
        /// any slave renderer other than WPF.
        /// </summary>
        MadVR
    }

    /// <summary>
    /// The WPF capture control: it holds one <see cref="VideoCaptureSlave"/> and hands each member on to it. Frames
    /// are shown in an Image: when the engine's WPF renderer is set up, the control gives it a frame buffer (WPFMap),
    /// and after each frame the engine copied there, the buffer is written into the Image's bitmap.
    /// </summary>
    public class VideoCapture : UserControl, IDisposable
    {
        /// <summary>
        /// Created with the control and never replaced, so every member that passes through always
        /// reaches the same slave; Dispose releases it.
        /// </summary>
        private readonly VideoCaptureSlave FSlave = new VideoCaptureSlave();

        /// <summary>
        /// Uniform by default; the Stretch property changes this and also tells the slave whether
        /// its own screen stretches.
        /// </summary>
        private readonly Image FImage = new Image { Stretch = Stretch.Uniform };

        /// <summary>
        /// Sized by CreateMap to the slave's input width and height in Bgr32. It is null until the
        /// first renderer-ready event. After FreeMap it stays set as the Image's Source, but
        /// ShowFrame stops writing to it once the buffer is gone.
        /// </summary>
        private WriteableBitmap FBitmap;

        /// <summary>
        /// Unmanaged buffer of width × height × 4 bytes that the slave fills with frames through
        /// WPFMap. IntPtr.Zero means there is no buffer, and FreeMap resets it to zero after
        /// freeing it.
        /// </summary>
        private IntPtr FMap = IntPtr.Zero;

        /// <summary>
        /// The slave's renderer events are wired once here for the control's whole life; they never
        /// need detaching because the control owns the slave.
        /// </summary>
        public VideoCapture()
        {
            // A centre origin makes the negative scales from ShowScreenSettings mirror the picture
            // about its middle, and makes the zoom grow from the centre instead of from the
            // top-left corner.
            FImage.RenderTransformOrigin = new Point(0.5, 0.5);
            // Applies the slave's current flip and zoom values straight away, so the orientation
            // is already right before any buffer exists.
            ShowScreenSettings();
            Content = FImage;
            // Keeps a zoomed or shifted picture from drawing outside the control's area.
            ClipToBounds = true;

            // The renderer is set up inside Start on the UI thread; frames arrive on the engine's thread.
            FSlave.OnWPFRendererReady += (sender, e) => Dispatcher.Invoke(new Action(CreateMap));
            // BeginInvoke queues the copy and returns, so the engine thread never waits on the UI.
            // A copy that was queued but runs after FreeMap finds FMap zero and does nothing.
            FSlave.OnWPFFrame += (sender, e) => Dispatcher.BeginInvoke(new Action(ShowFrame));
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, which blocks the engine thread that
        /// raised the ready event until the buffer exists and WPFMap is set. Any earlier buffer is
        /// freed first, so a repeated ready event does not leave the old block allocated. Example:
        /// a 640×480 input gives a 640×480 Bgr32 bitmap and a 1,228,800-byte buffer.
        /// </summary>
        private void CreateMap()
        {
            FreeMap();
            // The size is read at ready time. If it is zero or negative, no buffer is made, WPFMap
            // stays zero from the FreeMap above, and ShowFrame copies nothing until the next ready
            // event.
            int width = FSlave.VideoInWidth, height = FSlave.VideoInHeight;
            if (width <= 0 || height <= 0)
                return;

            // At 96 DPI one bitmap pixel equals one device-independent unit. Bgr32 is 4 bytes per
            // pixel, which matches the buffer size below and the stride used in ShowFrame.
            FBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
            FImage.Source = FBitmap;
            // The garbage collector does not move memory from AllocHGlobal, so the address stays
            // valid for the engine's thread until FreeMap releases it.
            FMap = Marshal.AllocHGlobal(width * height * 4);
            FSlave.WPFMap = FMap;
            // Reapplied because the caller may have changed flip or zoom settings on the slave
            // since the constructor ran.
            ShowScreenSettings();
        }

        /// <summary>Shows the flips and the zoom (percent above 100, shift in pixels) handed on to the engine on the image.</summary>
        private void ShowScreenSettings()
        {
            // The 32-bit frames are bottom-up DIBs, so the picture is turned upright unless flipped vertically.
            double zoom = 1 + FSlave.Screen_Zoom_Ratio / 100.0;
            // In the group the scale comes before the translate, so the shift in pixels is not
            // itself multiplied by the zoom. Example: Screen_Zoom_Ratio 50 with no flips gives a
            // scale of (1.5, -1.5); turning on Screen_Flip_Vertical gives (1.5, 1.5); turning on
            // Screen_Flip_Horizontal as well gives (-1.5, 1.5).
            FImage.RenderTransform = new TransformGroup { Children = { new ScaleTransform(FSlave.Screen_Flip_Horizontal ? -zoom : zoom, FSlave.Screen_Flip_Vertical ? zoom : -zoom), new TranslateTransform(FSlave.Screen_Zoom_ShiftX, FSlave.Screen_Zoom_ShiftY) } };
        }

        /// <summary>
        /// Copies the whole buffer on every frame, with a stride of width × 4 bytes and a buffer
        /// size of width × height × 4. These are the same figures CreateMap allocated from, since
        /// the bitmap and buffer are always made together. WritePixels needs the UI thread, which
        /// the BeginInvoke in the constructor provides.
        /// </summary>
        private void ShowFrame()
        {
            // Both checks cover frames queued before the first buffer exists or after Stop. Once
            // FreeMap has run, the zero pointer turns the copy into a no-op.
            if (FBitmap != null && FMap != IntPtr.Zero)
                FBitmap.WritePixels(new Int32Rect(0, 0, FBitmap.PixelWidth, FBitmap.PixelHeight), FMap, FBitmap.PixelWidth * FBitmap.PixelHeight * 4, FBitmap.PixelWidth * 4);
        }

        /// <summary>
        /// Can be called more than once: a later call finds FMap zero, frees nothing and only
        /// clears the slave's pointer again.
        /// </summary>
        private void FreeMap()
        {
            // The slave's pointer is cleared before the memory is released, so the slave never
            // holds the address of a block that has been freed.
            FSlave.WPFMap = IntPtr.Zero;
            if (FMap != IntPtr.Zero)
                Marshal.FreeHGlobal(FMap);
            FMap = IntPtr.Zero;
        }

        /// <summary>
        /// Releases the slave first and the frame buffer after it; the bitmap stays as the Image's
        /// Source.
        /// </summary>
        public void Dispose()
        {
            FSlave.Dispose();
            FreeMap();
        }

        /// <summary>
        /// Handlers are attached directly to the slave's event, so the control keeps no handler
        /// list of its own, and removing a handler needs the same delegate instance.
        /// </summary>
        public event EventHandler<ErrorsEventArgs> OnError { add => FSlave.OnError += value; remove => FSlave.OnError -= value; }

        public event EventHandler<MotionDetectionEventArgs> OnMotion { add => FSlave.OnMotion += value; remove => FSlave.OnMotion -= value; }

        public event EventHandler<AFMotionDetectionEventArgs> OnAForgeMotionDetection { add => FSlave.OnAForgeMotionDetection += value; remove => FSlave.OnAForgeMotionDetection -= value; }

        /// <summary>
        /// The tuning scan raises this once per channel or frequency step, with the signal flag,
        /// the channel or frequency, the tuned frequency and a progress percent. It then raises it
        /// once more with channel -1, frequency -1 and progress 100 when the scan ends or is
        /// stopped. That last event is not raised if the scan hits an exception, which is only
        /// logged.
        /// </summary>
        public event EventHandler<TVTunerTuneChannelsEventArgs> OnTVTunerTuneChannels { add => FSlave.OnTVTunerTuneChannels += value; remove => FSlave.OnTVTunerTuneChannels -= value; }

        /// <summary>How the picture fills the control; the engine's own screen stretches for Fill.</summary>
        public Stretch Stretch
        {
            get => FImage.Stretch;
            // Only Fill turns the slave's own screen stretch on. Uniform, UniformToFill and None
            // all turn it off and leave the fitting to the Image.
            set { FImage.Stretch = value; FSlave.Screen_Stretch = value == Stretch.Fill; }
        }

        public VFVideoRendererWPF Video_Renderer
        {
            // Any slave renderer other than WPF reads back as MadVR, so setting a value and
            // reading it back round-trips only for these two choices.
            get => FSlave.Video_Renderer == VFVideoRenderer.WPF ? VFVideoRendererWPF.WPF : VFVideoRendererWPF.MadVR;
            set => FSlave.Video_Renderer = value == VFVideoRendererWPF.WPF ? VFVideoRenderer.WPF : VFVideoRenderer.EVR;
        }

        /// <summary>
        /// amount is 0 when left out, so effects that need an amount must pass one.
        /// </summary>
        public void Video_Effect_Ex(int id, int startTime, int stopTime, bool enabled, VFVideoEffectType effect, double amount = 0) => FSlave.Video_Effect_Ex(id, startTime, stopTime, enabled, effect, amount);

        /// <summary>
        /// The slave takes System.Drawing types, so the WPF colour key is rebuilt as a
        /// System.Drawing.Color with the same alpha, red, green and blue. The bitmap is passed on
        /// as given.
        /// </summary>
        public void Video_Effects_Picture_Logo_Ex(string filename, int id, int startTime, int stopTime, bool enabled, uint x, uint y, System.Drawing.Bitmap bitmap, int transparencyLevel, Color colorKey, bool useColorKey)
            => FSlave.Video_Effects_Picture_Logo_Ex(filename, id, startTime, stopTime, enabled, x, y, bitmap, transparencyLevel, System.Drawing.Color.FromArgb(colorKey.A, colorKey.R, colorKey.G, colorKey.B), useColorKey);

        public bool AForge_Motion_Detection_Enabled { get => FSlave.AForge_Motion_Detection_Enabled; set => FSlave.AForge_Motion_Detection_Enabled = value; }

        public AFMotionProcessorType AForge_Motion_Detection_ProcessorType { get => FSlave.AForge_Motion_Detection_ProcessorType; set => FSlave.AForge_Motion_Detection_ProcessorType = value; }

        public string Audio_CaptureDevice { get => FSlave.Audio_CaptureDevice; set => FSlave.Audio_CaptureDevice = value; }

        public List<string> Audio_CaptureDevice_Formats() => FSlave.Audio_CaptureDevice_Formats();

        public List<string> Audio_CaptureDevice_Lines() => FSlave.Audio_CaptureDevice_Lines();

        public List<string> Audio_CaptureDevices() => FSlave.Audio_CaptureDevices();

        public string Audio_CaptureFormat { get => FSlave.Audio_CaptureFormat; set => FSlave.Audio_CaptureFormat = value; }

        public bool Audio_CaptureFormat_UseBest { get => FSlave.Audio_CaptureFormat_UseBest; set => FSlave.Audio_CaptureFormat_UseBest = value; }

        public string Audio_CaptureLine { get => FSlave.Audio_CaptureLine; set => FSlave.Audio_CaptureLine = value; }

        public int Audio_Codec_BPS { get => FSlave.Audio_Codec_BPS; set => FSlave.Audio_Codec_BPS = value; }

        public int Audio_Codec_Channels { get => FSlave.Audio_Codec_Channels; set => FSlave.Audio_Codec_Channels = value; }

        /// <summary>
        /// Static members call the slave's static methods, so they can be used without a control
        /// instance.
        /// </summary>
        public static bool Audio_Codec_Has_Dialog(string name, VFPropertyPage pageType) => VideoCaptureSlave.Audio_Codec_Has_Dialog(name, pageType);

        public string Audio_Codec_Name { get => FSlave.Audio_Codec_Name; set => FSlave.Audio_Codec_Name = value; }

        public int Audio_Codec_SampleRate { get => FSlave.Audio_Codec_SampleRate; set => FSlave.Audio_Codec_SampleRate = value; }

        public static void Audio_Codec_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType) => VideoCaptureSlave.Audio_Codec_Show_Dialog(parent, name, pageType);

        public List<string> Audio_Codecs() => FSlave.Audio_Codecs();

        public string Audio_Decoder { get => FSlave.Audio_Decoder; set => FSlave.Audio_Decoder = value; }

        public void Audio_Effects_Add(VisioForge.Types.VFAudioEffectType type, bool enabled) => FSlave.Audio_Effects_Add(type, enabled);

        public void Audio_Effects_Amplify(int id, int volume, bool separate) => FSlave.Audio_Effects_Amplify(id, volume, separate);

        public void Audio_Effects_Clear() => FSlave.Audio_Effects_Clear();

        public void Audio_Effects_DynamicAmplify(int id, int attackTime, int maxAmplification, int releaseTime) => FSlave.Audio_Effects_DynamicAmplify(id, attackTime, maxAmplification, releaseTime);

        public void Audio_Effects_EchoDelay(int id, int delayAmp, int delay, bool highpass, bool killMain, byte numDelays) => FSlave.Audio_Effects_EchoDelay(id, delayAmp, delay, highpass, killMain, numDelays);

        public void Audio_Effects_Enable(int id, bool enable) => FSlave.Audio_Effects_Enable(id, enable);

        public bool Audio_Effects_Enabled { get => FSlave.Audio_Effects_Enabled; set => FSlave.Audio_Effects_Enabled = value; }

        public int Audio_Effects_Equalizer_Band_Get(int id, int index) => FSlave.Audio_Effects_Equalizer_Band_Get(id, index);

        public void Audio_Effects_Equalizer_Band_Set(int id, int index, int value) => FSlave.Audio_Effects_Equalizer_Band_Set(id, index, value);

        public void Audio_Effects_Equalizer_Preset_Set(int id, string name) => FSlave.Audio_Effects_Equalizer_Preset_Set(id, name);

        public List<string> Audio_Effects_Equalizer_Presets() => FSlave.Audio_Effects_Equalizer_Presets();

        public void Audio_Effects_Sound3D(int id, int volume) => FSlave.Audio_Effects_Sound3D(id, volume);

        public void Audio_Effects_TrueBass(int id, int frequency, bool separate, int volume) => FSlave.Audio_Effects_TrueBass(id, frequency, separate, volume);

        public int Audio_LAME_CBR_Bitrate { get => FSlave.Audio_LAME_CBR_Bitrate; set => FSlave.Audio_LAME_CBR_Bitrate = value; }

        public bool Audio_LAME_CRC_Protected { get => FSlave.Audio_LAME_CRC_Protected; set => FSlave.Audio_LAME_CRC_Protected = value; }

        public VFLameChannelsMode Audio_LAME_Channels_Mode { get => FSlave.Audio_LAME_Channels_Mode; set => FSlave.Audio_LAME_Channels_Mode = value; }

        public bool Audio_LAME_Copyright { get => FSlave.Audio_LAME_Copyright; set => FSlave.Audio_LAME_Copyright = value; }

        public bool Audio_LAME_Disable_Short_Blocks { get => FSlave.Audio_LAME_Disable_Short_Blocks; set => FSlave.Audio_LAME_Disable_Short_Blocks = value; }

        public bool Audio_LAME_Enable_Xing_VBR_Tag { get => FSlave.Audio_LAME_Enable_Xing_VBR_Tag; set => FSlave.Audio_LAME_Enable_Xing_VBR_Tag = value; }

        public int Audio_LAME_Encoding_Quality { get => FSlave.Audio_LAME_Encoding_Quality; set => FSlave.Audio_LAME_Encoding_Quality = value; }

        public bool Audio_LAME_Force_Mono { get => FSlave.Audio_LAME_Force_Mono; set => FSlave.Audio_LAME_Force_Mono = value; }

        public bool Audio_LAME_Keep_All_Frequencies { get => FSlave.Audio_LAME_Keep_All_Frequencies; set => FSlave.Audio_LAME_Keep_All_Frequencies = value; }

        public bool Audio_LAME_Mode_Fixed { get => FSlave.Audio_LAME_Mode_Fixed; set => FSlave.Audio_LAME_Mode_Fixed = value; }

        public bool Audio_LAME_Original { get => FSlave.Audio_LAME_Original; set => FSlave.Audio_LAME_Original = value; }

        public int Audio_LAME_Sample_Rate { get => FSlave.Audio_LAME_Sample_Rate; set => FSlave.Audio_LAME_Sample_Rate = value; }

        public bool Audio_LAME_Strict_ISO_Compliance { get => FSlave.Audio_LAME_Strict_ISO_Compliance; set => FSlave.Audio_LAME_Strict_ISO_Compliance = value; }

        public bool Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate { get => FSlave.Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate; set => FSlave.Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate = value; }

        public bool Audio_LAME_UseInAVI { get => FSlave.Audio_LAME_UseInAVI; set => FSlave.Audio_LAME_UseInAVI = value; }

        public int Audio_LAME_VBR_Max_Bitrate { get => FSlave.Audio_LAME_VBR_Max_Bitrate; set => FSlave.Audio_LAME_VBR_Max_Bitrate = value; }

        public int Audio_LAME_VBR_Min_Bitrate { get => FSlave.Audio_LAME_VBR_Min_Bitrate; set => FSlave.Audio_LAME_VBR_Min_Bitrate = value; }

        public bool Audio_LAME_VBR_Mode { get => FSlave.Audio_LAME_VBR_Mode; set => FSlave.Audio_LAME_VBR_Mode = value; }

        public int Audio_LAME_VBR_Quality { get => FSlave.Audio_LAME_VBR_Quality; set => FSlave.Audio_LAME_VBR_Quality = value; }

        public bool Audio_LAME_Voice_Encoding_Mode { get => FSlave.Audio_LAME_Voice_Encoding_Mode; set => FSlave.Audio_LAME_Voice_Encoding_Mode = value; }

        public string Audio_OutputDevice { get => FSlave.Audio_OutputDevice; set => FSlave.Audio_OutputDevice = value; }

        public int Audio_OutputDevice_Balance { get => FSlave.Audio_OutputDevice_Balance; set => FSlave.Audio_OutputDevice_Balance = value; }

        public int Audio_OutputDevice_Volume { get => FSlave.Audio_OutputDevice_Volume; set => FSlave.Audio_OutputDevice_Volume = value; }

        public List<string> Audio_OutputDevices() => FSlave.Audio_OutputDevices();

        public bool Audio_PlayAudio { get => FSlave.Audio_PlayAudio; set => FSlave.Audio_PlayAudio = value; }

        public bool Audio_RecordAudio { get => FSlave.Audio_RecordAudio; set => FSlave.Audio_RecordAudio = value; }

        public bool Audio_Use_Compression { get => FSlave.Audio_Use_Compression; set => FSlave.Audio_Use_Compression = value; }

        public string BDA_Receiver_Name { get => FSlave.BDA_Receiver_Name; set => FSlave.BDA_Receiver_Name = value; }

        public void BDA_SetParameters() => FSlave.BDA_SetParameters();

        public VFBDAType BDA_SourceType { get => FSlave.BDA_SourceType; set => FSlave.BDA_SourceType = value; }

        public string BDA_Source_Name { get => FSlave.BDA_Source_Name; set => FSlave.BDA_Source_Name = value; }

        public VFBDATuningParameters BDA_TuningParameters { get => FSlave.BDA_TuningParameters; set => FSlave.BDA_TuningParameters = value; }

        public VFChromaColor ChromaKey_Color { get => FSlave.ChromaKey_Color; set => FSlave.ChromaKey_Color = value; }

        public int ChromaKey_ContrastHigh { get => FSlave.ChromaKey_ContrastHigh; set => FSlave.ChromaKey_ContrastHigh = value; }

        public int ChromaKey_ContrastLow { get => FSlave.ChromaKey_ContrastLow; set => FSlave.ChromaKey_ContrastLow = value; }

        public bool ChromaKey_Enabled { get => FSlave.ChromaKey_Enabled; set => FSlave.ChromaKey_Enabled = value; }

        public string ChromaKey_ImageFilename { get => FSlave.ChromaKey_ImageFilename; set => FSlave.ChromaKey_ImageFilename = value; }

        public string Custom_Output_Audio_Codec { get => FSlave.Custom_Output_Audio_Codec; set => FSlave.Custom_Output_Audio_Codec = value; }

        public bool Custom_Output_Audio_Codec_Use_Filters_Category { get => FSlave.Custom_Output_Audio_Codec_Use_Filters_Category; set => FSlave.Custom_Output_Audio_Codec_Use_Filters_Category = value; }

        public bool Custom_Output_Mux_Filter_Is_Encoder { get => FSlave.Custom_Output_Mux_Filter_Is_Encoder; set => FSlave.Custom_Output_Mux_Filter_Is_Encoder = value; }

        public string Custom_Output_Mux_Filter_Name { get => FSlave.Custom_Output_Mux_Filter_Name; set => FSlave.Custom_Output_Mux_Filter_Name = value; }

        public string Custom_Output_Special_FileWriter_Filter_Name { get => FSlave.Custom_Output_Special_FileWriter_Filter_Name; set => FSlave.Custom_Output_Special_FileWriter_Filter_Name = value; }

        public bool Custom_Output_Special_FileWriter_Needed { get => FSlave.Custom_Output_Special_FileWriter_Needed; set => FSlave.Custom_Output_Special_FileWriter_Needed = value; }

        public string Custom_Output_Video_Codec { get => FSlave.Custom_Output_Video_Codec; set => FSlave.Custom_Output_Video_Codec = value; }

        public bool Custom_Output_Video_Codec_Use_Filters_Category { get => FSlave.Custom_Output_Video_Codec_Use_Filters_Category; set => FSlave.Custom_Output_Video_Codec_Use_Filters_Category = value; }

        public int DV_Capture_Audio_Channels { get => FSlave.DV_Capture_Audio_Channels; set => FSlave.DV_Capture_Audio_Channels = value; }

        public int DV_Capture_Audio_SampleRate { get => FSlave.DV_Capture_Audio_SampleRate; set => FSlave.DV_Capture_Audio_SampleRate = value; }

        public bool DV_Capture_Type2 { get => FSlave.DV_Capture_Type2; set => FSlave.DV_Capture_Type2 = value; }

        public VFDVVideoFormat DV_Capture_Video_Format { get => FSlave.DV_Capture_Video_Format; set => FSlave.DV_Capture_Video_Format = value; }

        public VFDVVideoResolution DV_Decoder_Video_Resolution { get => FSlave.DV_Decoder_Video_Resolution; set => FSlave.DV_Decoder_Video_Resolution = value; }

        public bool DV_SendCommand(VFDVCommand command) => FSlave.DV_SendCommand(command);

        /// <summary>
        /// Also decides whether Video_Effects_Clear logs the exceptions it catches; with this off,
        /// those exceptions are dropped without a trace.
        /// </summary>
        public bool Debug_Mode { get => FSlave.Debug_Mode; set => FSlave.Debug_Mode = value; }

        public static bool DirectShow_Filter_Has_Dialog(string name, VFPropertyPage pageType) => VideoCaptureSlave.DirectShow_Filter_Has_Dialog(name, pageType);

        public static void DirectShow_Filter_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType) => VideoCaptureSlave.DirectShow_Filter_Show_Dialog(parent, name, pageType);

        public List<string> DirectShow_Filters() => FSlave.DirectShow_Filters();

        public int FFMPEG_AspectRatioH { get => FSlave.FFMPEG_AspectRatioH; set => FSlave.FFMPEG_AspectRatioH = value; }

        public int FFMPEG_AspectRatioW { get => FSlave.FFMPEG_AspectRatioW; set => FSlave.FFMPEG_AspectRatioW = value; }

        public int FFMPEG_AudioBitrate { get => FSlave.FFMPEG_AudioBitrate; set => FSlave.FFMPEG_AudioBitrate = value; }

        public int FFMPEG_AudioChannels { get => FSlave.FFMPEG_AudioChannels; set => FSlave.FFMPEG_AudioChannels = value; }

        public int FFMPEG_AudioSampleRate { get => FSlave.FFMPEG_AudioSampleRate; set => FSlave.FFMPEG_AudioSampleRate = value; }

        public bool FFMPEG_Interlace { get => FSlave.FFMPEG_Interlace; set => FSlave.FFMPEG_Interlace = value; }

        public VFFFMPEGOutputFormat FFMPEG_OutputFormat { get => FSlave.FFMPEG_OutputFormat; set => FSlave.FFMPEG_OutputFormat = value; }

        public VFFFMPEGTVSystem FFMPEG_TVSystem { get => FSlave.FFMPEG_TVSystem; set => FSlave.FFMPEG_TVSystem = value; }

        public int FFMPEG_VideoBitrate { get => FSlave.FFMPEG_VideoBitrate; set => FSlave.FFMPEG_VideoBitrate = value; }

        public int FFMPEG_VideoBufferSize { get => FSlave.FFMPEG_VideoBufferSize; set => FSlave.FFMPEG_VideoBufferSize = value; }

        public int FFMPEG_VideoHeight { get => FSlave.FFMPEG_VideoHeight; set => FSlave.FFMPEG_VideoHeight = value; }

        public int FFMPEG_VideoMaxBitrate { get => FSlave.FFMPEG_VideoMaxBitrate; set => FSlave.FFMPEG_VideoMaxBitrate = value; }

        public int FFMPEG_VideoMinBitrate { get => FSlave.FFMPEG_VideoMinBitrate; set => FSlave.FFMPEG_VideoMinBitrate = value; }

        public int FFMPEG_VideoWidth { get => FSlave.FFMPEG_VideoWidth; set => FSlave.FFMPEG_VideoWidth = value; }

        public void Frame_Save(string filename, VFImageFormat format, int quality) => FSlave.Frame_Save(filename, format, quality);

        public bool IP_Camera_Audio_Capture { get => FSlave.IP_Camera_Audio_Capture; set => FSlave.IP_Camera_Audio_Capture = value; }

        public bool IP_Camera_Debug_Enabled { get => FSlave.IP_Camera_Debug_Enabled; set => FSlave.IP_Camera_Debug_Enabled = value; }

        public bool IP_Camera_FFMPEG_Capture { get => FSlave.IP_Camera_FFMPEG_Capture; set => FSlave.IP_Camera_FFMPEG_Capture = value; }

        public int IP_Camera_Height { get => FSlave.IP_Camera_Height; set => FSlave.IP_Camera_Height = value; }

        public string IP_Camera_Login { get => FSlave.IP_Camera_Login; set => FSlave.IP_Camera_Login = value; }

        public string IP_Camera_Password { get => FSlave.IP_Camera_Password; set => FSlave.IP_Camera_Password = value; }

        public VFIPSource IP_Camera_Type { get => FSlave.IP_Camera_Type; set => FSlave.IP_Camera_Type = value; }

        public string IP_Camera_URL { get => FSlave.IP_Camera_URL; set => FSlave.IP_Camera_URL = value; }

        public int IP_Camera_Width { get => FSlave.IP_Camera_Width; set => FSlave.IP_Camera_Width = value; }

        public string MPEG_Audio_Decoder { get => FSlave.MPEG_Audio_Decoder; set => FSlave.MPEG_Audio_Decoder = value; }

        public string MPEG_Video_Decoder { get => FSlave.MPEG_Video_Decoder; set => FSlave.MPEG_Video_Decoder = value; }

        /// <summary>
        /// The tuning scan runs only when this is VideoPreview (or the slave reports AudioPreview)
        /// and the slave's status is Started. Otherwise it logs an error and returns without
        /// raising any events.
        /// </summary>
        public VFVideoCaptureMode Mode { get => FSlave.Mode; set => FSlave.Mode = value; }

        public bool MotionDetection_Compare_Blue { get => FSlave.MotionDetection_Compare_Blue; set => FSlave.MotionDetection_Compare_Blue = value; }

        public bool MotionDetection_Compare_Green { get => FSlave.MotionDetection_Compare_Green; set => FSlave.MotionDetection_Compare_Green = value; }

        public bool MotionDetection_Compare_Greyscale { get => FSlave.MotionDetection_Compare_Greyscale; set => FSlave.MotionDetection_Compare_Greyscale = value; }

        public bool MotionDetection_Compare_Red { get => FSlave.MotionDetection_Compare_Red; set => FSlave.MotionDetection_Compare_Red = value; }

        public bool MotionDetection_DropFrames_Enabled { get => FSlave.MotionDetection_DropFrames_Enabled; set => FSlave.MotionDetection_DropFrames_Enabled = value; }

        public int MotionDetection_DropFrames_Threshold { get => FSlave.MotionDetection_DropFrames_Threshold; set => FSlave.MotionDetection_DropFrames_Threshold = value; }

        public bool MotionDetection_Enabled { get => FSlave.MotionDetection_Enabled; set => FSlave.MotionDetection_Enabled = value; }

        public int MotionDetection_FrameInterval { get => FSlave.MotionDetection_FrameInterval; set => FSlave.MotionDetection_FrameInterval = value; }

        public bool MotionDetection_Highlight_Enabled { get => FSlave.MotionDetection_Highlight_Enabled; set => FSlave.MotionDetection_Highlight_Enabled = value; }

        public int MotionDetection_Highlight_Threshold { get => FSlave.MotionDetection_Highlight_Threshold; set => FSlave.MotionDetection_Highlight_Threshold = value; }

        public int MotionDetection_Matrix_Height { get => FSlave.MotionDetection_Matrix_Height; set => FSlave.MotionDetection_Matrix_Height = value; }

        public int MotionDetection_Matrix_Width { get => FSlave.MotionDetection_Matrix_Width; set => FSlave.MotionDetection_Matrix_Width = value; }

        public void MotionDetection_Update() => FSlave.MotionDetection_Update();

        public void MultiScreen_SetParameters(int id, bool stretch, bool flipHorizontal, bool flipVertical) => FSlave.MultiScreen_SetParameters(id, stretch, flipHorizontal, flipVertical);

        public bool Network_Streaming_Audio_Enabled { get => FSlave.Network_Streaming_Audio_Enabled; set => FSlave.Network_Streaming_Audio_Enabled = value; }

        public bool Network_Streaming_Enabled { get => FSlave.Network_Streaming_Enabled; set => FSlave.Network_Streaming_Enabled = value; }

        public VFNetworkStreamingFormat Network_Streaming_Format { get => FSlave.Network_Streaming_Format; set => FSlave.Network_Streaming_Format = value; }

        public int Network_Streaming_Network_Port { get => FSlave.Network_Streaming_Network_Port; set => FSlave.Network_Streaming_Network_Port = value; }

        public string Network_Streaming_RTSP_Audio_Codec { get => FSlave.Network_Streaming_RTSP_Audio_Codec; set => FSlave.Network_Streaming_RTSP_Audio_Codec = value; }

        public bool Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category { get => FSlave.Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category; set => FSlave.Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category = value; }

        public string Network_Streaming_RTSP_Video_Codec { get => FSlave.Network_Streaming_RTSP_Video_Codec; set => FSlave.Network_Streaming_RTSP_Video_Codec = value; }

        public bool Network_Streaming_RTSP_Video_Codec_Use_Filters_Category { get => FSlave.Network_Streaming_RTSP_Video_Codec_Use_Filters_Category; set => FSlave.Network_Streaming_RTSP_Video_Codec_Use_Filters_Category = value; }

        public string Network_Streaming_URL { get => FSlave.Network_Streaming_URL; set => FSlave.Network_Streaming_URL = value; }

        public int Network_Streaming_WMV_Clients_GetCount() => FSlave.Network_Streaming_WMV_Clients_GetCount();

        public void Network_Streaming_WMV_Clients_GetInfo(int index, out int port, out string networkAddress, out string dnsName) => FSlave.Network_Streaming_WMV_Clients_GetInfo(index, out port, out networkAddress, out dnsName);

        public int Network_Streaming_WMV_Maximum_Clients { get => FSlave.Network_Streaming_WMV_Maximum_Clients; set => FSlave.Network_Streaming_WMV_Maximum_Clients = value; }

        public string Network_Streaming_WMV_Profile_FileName { get => FSlave.Network_Streaming_WMV_Profile_FileName; set => FSlave.Network_Streaming_WMV_Profile_FileName = value; }

        public bool Network_Streaming_WMV_UseMain_WMV_Settings { get => FSlave.Network_Streaming_WMV_UseMain_WMV_Settings; set => FSlave.Network_Streaming_WMV_UseMain_WMV_Settings = value; }

        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled, object[] parameters) => FSlave.OpenCL_AddEffect(name, type, enabled, parameters);

        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled, int parameter) => FSlave.OpenCL_AddEffect(name, type, enabled, parameter);

        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled, float parameter) => FSlave.OpenCL_AddEffect(name, type, enabled, parameter);

        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled) => FSlave.OpenCL_AddEffect(name, type, enabled);

        public bool OpenCL_ClearEffects() => FSlave.OpenCL_ClearEffects();

        public bool OpenCL_Enabled { get => FSlave.OpenCL_Enabled; set => FSlave.OpenCL_Enabled = value; }

        public bool OpenCL_Init() => FSlave.OpenCL_Init();

        public bool OpenCL_UpdateEffect(string name, bool enabled, object[] parameters) => FSlave.OpenCL_UpdateEffect(name, enabled, parameters);

        public bool OpenCL_UpdateEffect(string name, bool enabled, int parameter) => FSlave.OpenCL_UpdateEffect(name, enabled, parameter);

        public bool OpenCL_UpdateEffect(string name, bool enabled, float parameter) => FSlave.OpenCL_UpdateEffect(name, enabled, parameter);

        public bool OpenCL_UpdateEffect(string name, bool enabled) => FSlave.OpenCL_UpdateEffect(name, enabled);

        public string Output_Filename { get => FSlave.Output_Filename; set => FSlave.Output_Filename = value; }

        public VFVideoCaptureOutputFormat Output_Format { get => FSlave.Output_Format; set => FSlave.Output_Format = value; }

        public void PIP_CustomOutputSize_Set(int width, int height) => FSlave.PIP_CustomOutputSize_Set(width, height);

        public VFPIPMode PIP_Mode { get => FSlave.PIP_Mode; set => FSlave.PIP_Mode = value; }

        public void PIP_Sources_Add_IPCamera(int left, int top, int width, int height) => FSlave.PIP_Sources_Add_IPCamera(left, top, width, height);

        public void PIP_Sources_Add_ScreenSource(int left, int top, int width, int height) => FSlave.PIP_Sources_Add_ScreenSource(left, top, width, height);

        public void PIP_Sources_Add_VideoCaptureDevice(string deviceName, string format, bool useBestFormat, double frameRate, int left, int top, int width, int height) => FSlave.PIP_Sources_Add_VideoCaptureDevice(deviceName, format, useBestFormat, frameRate, left, top, width, height);

        public void PIP_Sources_Clear() => FSlave.PIP_Sources_Clear();

        public void PIP_Sources_SetSourceSettings(int index, int transparency, bool flipX, bool flipY) => FSlave.PIP_Sources_SetSourceSettings(index, transparency, flipX, flipY);

        public void Pause() => FSlave.Pause();

        public void Resume() => FSlave.Resume();

        public int Screen_Capture_Bottom { get => FSlave.Screen_Capture_Bottom; set => FSlave.Screen_Capture_Bottom = value; }

        public int Screen_Capture_Display_Index { get => FSlave.Screen_Capture_Display_Index; set => FSlave.Screen_Capture_Display_Index = value; }

        public double Screen_Capture_FrameRate { get => FSlave.Screen_Capture_FrameRate; set => FSlave.Screen_Capture_FrameRate = value; }

        public bool Screen_Capture_FullScreen { get => FSlave.Screen_Capture_FullScreen; set => FSlave.Screen_Capture_FullScreen = value; }

        public bool Screen_Capture_Grab_Mouse_Cursor { get => FSlave.Screen_Capture_Grab_Mouse_Cursor; set => FSlave.Screen_Capture_Grab_Mouse_Cursor = value; }

        public int Screen_Capture_Left { get => FSlave.Screen_Capture_Left; set => FSlave.Screen_Capture_Left = value; }

        public int Screen_Capture_Right { get => FSlave.Screen_Capture_Right; set => FSlave.Screen_Capture_Right = value; }

        public int Screen_Capture_Top { get => FSlave.Screen_Capture_Top; set => FSlave.Screen_Capture_Top = value; }

        public void Screen_Capture_UpdateParameters(int left, int top, bool grabMouseCursor) => FSlave.Screen_Capture_UpdateParameters(left, top, grabMouseCursor);

        /// <summary>
        /// The flip and zoom setters only store the value in the slave. The Image's transform picks
        /// up the change at the next Screen_Update or the next CreateMap, not at once.
        /// </summary>
        public bool Screen_Flip_Horizontal { get => FSlave.Screen_Flip_Horizontal; set => FSlave.Screen_Flip_Horizontal = value; }

        public bool Screen_Flip_Vertical { get => FSlave.Screen_Flip_Vertical; set => FSlave.Screen_Flip_Vertical = value; }

        /// <summary>
        /// Pushes the slave's screen settings to the engine and then rebuilds the Image's
        /// transform. It is the only public member that shows changed flips or zoom without a new
        /// renderer-ready event.
        /// </summary>
        public void Screen_Update()
        {
            FSlave.Screen_Update();
            ShowScreenSettings();
        }

        /// <summary>
        /// A percent added to a scale of 1: 0 shows the frame at its fitted size, and 100 shows it
        /// at twice that size.
        /// </summary>
        public int Screen_Zoom_Ratio { get => FSlave.Screen_Zoom_Ratio; set => FSlave.Screen_Zoom_Ratio = value; }

        /// <summary>
        /// Shift in the Image's units, applied after scaling; positive X moves the picture right
        /// and positive Y moves it down.
        /// </summary>
        public int Screen_Zoom_ShiftX { get => FSlave.Screen_Zoom_ShiftX; set => FSlave.Screen_Zoom_ShiftX = value; }

        public int Screen_Zoom_ShiftY { get => FSlave.Screen_Zoom_ShiftY; set => FSlave.Screen_Zoom_ShiftY = value; }

        public bool SeparateCapture_ChangeFilenameOnTheFly(string filename) => FSlave.SeparateCapture_ChangeFilenameOnTheFly(filename);

        public bool SeparateCapture_Enabled { get => FSlave.SeparateCapture_Enabled; set => FSlave.SeparateCapture_Enabled = value; }

        public bool SeparateCapture_Pause() => FSlave.SeparateCapture_Pause();

        public bool SeparateCapture_Resume() => FSlave.SeparateCapture_Resume();

        public bool SeparateCapture_Start() => FSlave.SeparateCapture_Start();

        public bool SeparateCapture_Stop() => FSlave.SeparateCapture_Stop();

        public List<string> Special_Filters(VFSpecialFilterType filterType) => FSlave.Special_Filters(filterType);

        /// <summary>
        /// With the WPF renderer, the slave raises its ready event during Start, and CreateMap
        /// finishes before that event returns. From then until Stop, the buffer exists.
        /// </summary>
        public void Start() => FSlave.Start();

        /// <summary>
        /// Frees the buffer after the slave stops, so a later Start gets a fresh buffer sized to
        /// the input at that time.
        /// </summary>
        public void Stop()
        {
            FSlave.Stop();
            FreeMap();
        }

        public void TVTuner_Apply() => FSlave.TVTuner_Apply();

        public int TVTuner_Channel { get => FSlave.TVTuner_Channel; set => FSlave.TVTuner_Channel = value; }

        public List<string> TVTuner_Countries() => FSlave.TVTuner_Countries();

        /// <summary>
        /// Looks up the exact, case-sensitive country name in the slave's country table and returns
        /// that entry's analog standard. It returns an empty string when no entry matches, and the
        /// first entry wins if a name appears twice.
        /// </summary>
        public string TVTuner_Countries_GetPreferredFormatForCountry(string country) => FSlave.TVTuner_Countries_GetPreferredFormatForCountry(country);

        public string TVTuner_Country { get => FSlave.TVTuner_Country; set => FSlave.TVTuner_Country = value; }

        /// <summary>
        /// Returns the slave's own list object, not a copy, so any edit the caller makes changes
        /// the slave's list.
        /// </summary>
        public List<string> TVTuner_Devices() => FSlave.TVTuner_Devices();

        public string TVTuner_InputType { get => FSlave.TVTuner_InputType; set => FSlave.TVTuner_InputType = value; }

        public string TVTuner_Mode { get => FSlave.TVTuner_Mode; set => FSlave.TVTuner_Mode = value; }

        /// <summary>
        /// Like TVTuner_Devices, this returns the slave's own list object; TVTuner_TVFormats does
        /// the same.
        /// </summary>
        public List<string> TVTuner_Modes() => FSlave.TVTuner_Modes();

        public string TVTuner_Name { get => FSlave.TVTuner_Name; set => FSlave.TVTuner_Name = value; }

        /// <summary>
        /// Any exception from the read is caught and logged with the method name as a prefix, and
        /// never reaches the caller.
        /// </summary>
        public void TVTuner_Read() => FSlave.TVTuner_Read();

        public VFTVTunerVideoFormat TVTuner_TVFormat { get => FSlave.TVTuner_TVFormat; set => FSlave.TVTuner_TVFormat = value; }

        /// <summary>
        /// Matches exact, case-sensitive names, so "PAL_B" gives AS_PAL_B. Any unlisted string logs
        /// an error and gives AS_NONE. The result of GetPreferredFormatForCountry can be passed
        /// straight in, and a country with no table entry ends as AS_NONE.
        /// </summary>
        public VFTVTunerVideoFormat TVTuner_TVFormat_FromString(string format) => FSlave.TVTuner_TVFormat_FromString(format);

        public List<string> TVTuner_TVFormats() => FSlave.TVTuner_TVFormats();

        /// <summary>
        /// Runs the whole scan on the calling thread and returns only when it ends. It does nothing
        /// without a tuner name, a built capture graph and an IAMTVTuner on the video input, and
        /// any exception from the slave call is swallowed. In FM mode with a channel maximum above
        /// 1000, it steps frequencies from the FM start value to the stop value; otherwise it steps
        /// channel numbers. Progress example: for channels 2 to 69, channel 35 gives (35 − 2) × 100
        /// / 67 = 49.
        /// </summary>
        public void TVTuner_TuneChannels_Start() => FSlave.TVTuner_TuneChannels_Start();

        /// <summary>
        /// Only sets a flag that the scan reads at the start of each step, so the current step
        /// finishes and the closing progress-100 event still fires. The scan resets the flag when
        /// it starts, so a Stop before a scan does not cancel it. Because the scan blocks its own
        /// thread, this must be called from another thread or from the scan's event handler.
        /// </summary>
        public void TVTuner_TuneChannels_Stop() => FSlave.TVTuner_TuneChannels_Stop();

        public string Video_CaptureDevice { get => FSlave.Video_CaptureDevice; set => FSlave.Video_CaptureDevice = value; }

        public void Video_CaptureDevice_CrossBar_ClearConnections() => FSlave.Video_CaptureDevice_CrossBar_ClearConnections();

        public bool Video_CaptureDevice_CrossBar_Connect(string inputPin, string outputPin, bool connectRelated) => FSlave.Video_CaptureDevice_CrossBar_Connect(inputPin, outputPin, connectRelated);

        public string Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(string outputPin) => FSlave.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(outputPin);

        public List<string> Video_CaptureDevice_CrossBar_GetInputsForOutput(string outputPin) => FSlave.Video_CaptureDevice_CrossBar_GetInputsForOutput(outputPin);

        public bool Video_CaptureDevice_CrossBar_Init() => FSlave.Video_CaptureDevice_CrossBar_Init();

        public List<string> Video_CaptureDevice_CrossBar_Outputs() => FSlave.Video_CaptureDevice_CrossBar_Outputs();

        public List<string> Video_CaptureDevice_Formats() => FSlave.Video_CaptureDevice_Formats();

        public List<string> Video_CaptureDevice_FrameRates() => FSlave.Video_CaptureDevice_FrameRates();

        public string Video_CaptureDevice_InternalMPEGEncoder_Name { get => FSlave.Video_CaptureDevice_InternalMPEGEncoder_Name; set => FSlave.Video_CaptureDevice_InternalMPEGEncoder_Name = value; }

        public void Video_CaptureDevice_InternalMPEGEncoder_ShowDialog() => FSlave.Video_CaptureDevice_InternalMPEGEncoder_ShowDialog();

        public bool Video_CaptureDevice_IsAudioSource { get => FSlave.Video_CaptureDevice_IsAudioSource; set => FSlave.Video_CaptureDevice_IsAudioSource = value; }

        public bool Video_CaptureDevice_SettingsDialog_Exists() => FSlave.Video_CaptureDevice_SettingsDialog_Exists();

        public void Video_CaptureDevice_SettingsDialog_Show() => FSlave.Video_CaptureDevice_SettingsDialog_Show();

        public bool Video_CaptureDevice_SignalPresent() => FSlave.Video_CaptureDevice_SignalPresent();

        public string Video_CaptureDevice_TV_Tuner_Name() => FSlave.Video_CaptureDevice_TV_Tuner_Name();

        public bool Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment adjustType, int value, bool auto) => FSlave.Video_CaptureDevice_VideoAdjust_SetValue(adjustType, value, auto);

        public List<string> Video_CaptureDevices() => FSlave.Video_CaptureDevices();

        public string Video_CaptureFormat { get => FSlave.Video_CaptureFormat; set => FSlave.Video_CaptureFormat = value; }

        public bool Video_CaptureFormat_UseBest { get => FSlave.Video_CaptureFormat_UseBest; set => FSlave.Video_CaptureFormat_UseBest = value; }

        public string Video_Codec { get => FSlave.Video_Codec; set => FSlave.Video_Codec = value; }

        public static bool Video_Codec_Has_Dialog(string name, VFPropertyPage pageType) => VideoCaptureSlave.Video_Codec_Has_Dialog(name, pageType);

        public static void Video_Codec_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType) => VideoCaptureSlave.Video_Codec_Show_Dialog(parent, name, pageType);

        public List<string> Video_Codecs() => FSlave.Video_Codecs();

        public int Video_Crop_Bottom { get => FSlave.Video_Crop_Bottom; set => FSlave.Video_Crop_Bottom = value; }

        public int Video_Crop_Left { get => FSlave.Video_Crop_Left; set => FSlave.Video_Crop_Left = value; }

        public int Video_Crop_Right { get => FSlave.Video_Crop_Right; set => FSlave.Video_Crop_Right = value; }

        public int Video_Crop_Top { get => FSlave.Video_Crop_Top; set => FSlave.Video_Crop_Top = value; }

        public string Video_Decoder { get => FSlave.Video_Decoder; set => FSlave.Video_Decoder = value; }

        /// <summary>
        /// Clears the effects in the engine's effects filter when that filter exists, then empties
        /// the slave's effect list even when it does not. Exceptions are caught and are logged only
        /// when Debug_Mode is on.
        /// </summary>
        public void Video_Effects_Clear() => FSlave.Video_Effects_Clear();

        public void Video_Effects_Deinterlace_Blend(int id, int startTime, int stopTime, bool enabled, byte threshold1, byte threshold2, double constants1, double constants2) => FSlave.Video_Effects_Deinterlace_Blend(id, startTime, stopTime, enabled, threshold1, threshold2, constants1, constants2);

        public void Video_Effects_Deinterlace_CAVT(int id, int startTime, int stopTime, bool enabled, byte threshold) => FSlave.Video_Effects_Deinterlace_CAVT(id, startTime, stopTime, enabled, threshold);

        public void Video_Effects_Deinterlace_Triangle(int id, int startTime, int stopTime, bool enabled, byte weight) => FSlave.Video_Effects_Deinterlace_Triangle(id, startTime, stopTime, enabled, weight);

        public void Video_Effects_Denoise_CAST(int id, int startTime, int stopTime, bool enabled) => FSlave.Video_Effects_Denoise_CAST(id, startTime, stopTime, enabled);

        public void Video_Effects_Denoise_Mosquito(int id, int startTime, int stopTime, bool enabled) => FSlave.Video_Effects_Denoise_Mosquito(id, startTime, stopTime, enabled);

        public bool Video_Effects_Enabled { get => FSlave.Video_Effects_Enabled; set => FSlave.Video_Effects_Enabled = value; }

        /// <summary>
        /// This overload also takes background transparency and a background colour; the overload
        /// below has neither parameter.
        /// </summary>
        public void Video_Effects_Text_Logo(int id, int startTime, int stopTime, bool enabled, string text, int x, int y, bool transparentBg, string fontName, int fontSize, bool fontBold, bool fontItalic, bool fontUnderline, bool fontStrikeOut, System.Drawing.Color fontColor, System.Drawing.Color backgroundColor) => FSlave.Video_Effects_Text_Logo(id, startTime, stopTime, enabled, text, x, y, transparentBg, fontName, fontSize, fontBold, fontItalic, fontUnderline, fontStrikeOut, fontColor, backgroundColor);

        public void Video_Effects_Text_Logo(int id, int startTime, int stopTime, bool enabled, string text, int x, int y, string fontName, int fontSize, bool bold, bool italic, bool underline, bool strikeOut, System.Drawing.Color fontColor) => FSlave.Video_Effects_Text_Logo(id, startTime, stopTime, enabled, text, x, y, fontName, fontSize, bold, italic, underline, strikeOut, fontColor);

        public void Video_Effects_Text_Logo_Parameters_Effect(int id, VFTextEffectMode mode, System.Drawing.Color innerColor, System.Drawing.Color outerColor, int innerSize, int outerSize) => FSlave.Video_Effects_Text_Logo_Parameters_Effect(id, mode, innerColor, outerColor, innerSize, outerSize);

        public void Video_Effects_Text_Logo_Parameters_Gradient(int id, bool gradientEnabled, VFTextGradientMode mode, System.Drawing.Color color1, System.Drawing.Color color2) => FSlave.Video_Effects_Text_Logo_Parameters_Gradient(id, gradientEnabled, mode, color1, color2);

        public void Video_Effects_Text_Logo_Parameters_Shape(int id, bool shapeEnabled, VFTextShapeType type, int x, int y, int width, int height, System.Drawing.Color color) => FSlave.Video_Effects_Text_Logo_Parameters_Shape(id, shapeEnabled, type, x, y, width, height, color);

        public void Video_Effects_Text_Logo_Parameters_Update(int id, bool enabled) => FSlave.Video_Effects_Text_Logo_Parameters_Update(id, enabled);

        public void Video_Filters_Add(string name) => FSlave.Video_Filters_Add(name);

        public void Video_Filters_Clear() => FSlave.Video_Filters_Clear();

        public bool Video_Filters_Delete(string name) => FSlave.Video_Filters_Delete(name);

        public double Video_FrameRate { get => FSlave.Video_FrameRate; set => FSlave.Video_FrameRate = value; }

        public bool Video_ResizeOrCrop_Enabled { get => FSlave.Video_ResizeOrCrop_Enabled; set => FSlave.Video_ResizeOrCrop_Enabled = value; }

        public bool Video_Resize_LetterBox { get => FSlave.Video_Resize_LetterBox; set => FSlave.Video_Resize_LetterBox = value; }

        public VFResizeMode Video_Resize_Mode { get => FSlave.Video_Resize_Mode; set => FSlave.Video_Resize_Mode = value; }

        public int Video_Resize_NewHeight { get => FSlave.Video_Resize_NewHeight; set => FSlave.Video_Resize_NewHeight = value; }

        public int Video_Resize_NewWidth { get => FSlave.Video_Resize_NewWidth; set => FSlave.Video_Resize_NewWidth = value; }

        public VFRotateMode Video_Rotation { get => FSlave.Video_Rotation; set => FSlave.Video_Rotation = value; }

        public bool Video_Use_Compression { get => FSlave.Video_Use_Compression; set => FSlave.Video_Use_Compression = value; }

        public bool Video_Use_Compression_DecodeUncompressedToRGB { get => FSlave.Video_Use_Compression_DecodeUncompressedToRGB; set => FSlave.Video_Use_Compression_DecodeUncompressedToRGB = value; }

        public string WMV_Custom_Audio_Codec { get => FSlave.WMV_Custom_Audio_Codec; set => FSlave.WMV_Custom_Audio_Codec = value; }

        public List<string> WMV_Custom_Audio_Codecs() => FSlave.WMV_Custom_Audio_Codecs();

        public string WMV_Custom_Audio_Format { get => FSlave.WMV_Custom_Audio_Format; set => FSlave.WMV_Custom_Audio_Format = value; }

        public List<string> WMV_Custom_Audio_Formats(string codecName) => FSlave.WMV_Custom_Audio_Formats(codecName);

        public VFWMVStreamMode WMV_Custom_Audio_Mode { get => FSlave.WMV_Custom_Audio_Mode; set => FSlave.WMV_Custom_Audio_Mode = value; }

        public int WMV_Custom_Video_Bitrate { get => FSlave.WMV_Custom_Video_Bitrate; set => FSlave.WMV_Custom_Video_Bitrate = value; }

        public string WMV_Custom_Video_Codec { get => FSlave.WMV_Custom_Video_Codec; set => FSlave.WMV_Custom_Video_Codec = value; }

        public List<string> WMV_Custom_Video_Codecs() => FSlave.WMV_Custom_Video_Codecs();

        public VFWMVStreamMode WMV_Custom_Video_Mode { get => FSlave.WMV_Custom_Video_Mode; set => FSlave.WMV_Custom_Video_Mode = value; }

        public string WMV_External_Profile_File_Name { get => FSlave.WMV_External_Profile_File_Name; set => FSlave.WMV_External_Profile_File_Name = value; }

        public VFWMVMode WMV_Mode { get => FSlave.WMV_Mode; set => FSlave.WMV_Mode = value; }

        public int WebM_Audio_AvgBitRate { get => FSlave.WebM_Audio_AvgBitRate; set => FSlave.WebM_Audio_AvgBitRate = value; }

        public int WebM_Audio_MaxBitRate { get => FSlave.WebM_Audio_MaxBitRate; set => FSlave.WebM_Audio_MaxBitRate = value; }

        public int WebM_Audio_MinBitRate { get => FSlave.WebM_Audio_MinBitRate; set => FSlave.WebM_Audio_MinBitRate = value; }

        public VFVorbisMode WebM_Audio_Mode { get => FSlave.WebM_Audio_Mode; set => FSlave.WebM_Audio_Mode = value; }

        public int WebM_Audio_Quality { get => FSlave.WebM_Audio_Quality; set => FSlave.WebM_Audio_Quality = value; }

        public int WebM_Video_Bitrate { get => FSlave.WebM_Video_Bitrate; set => FSlave.WebM_Video_Bitrate = value; }

        public VP8EndUsageMode WebM_Video_EndUsage { get => FSlave.WebM_Video_EndUsage; set => FSlave.WebM_Video_EndUsage = value; }

        public VP8QualityMode WebM_Video_Mode { get => FSlave.WebM_Video_Mode; set => FSlave.WebM_Video_Mode = value; }

        public int WebM_Video_ThreadCount { get => FSlave.WebM_Video_ThreadCount; set => FSlave.WebM_Video_ThreadCount = value; }

    }
}
