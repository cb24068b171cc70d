// Stand-in for the DirectShow interop: the interfaces of capture devices (stream formats, crossbar,
// TV tuner, video decoder, video adjustments, camera control, dropped frames, DV transport, audio
// input lines) with their enums and capability structures, in the DirectShow shapes.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    [Flags]
    public enum AnalogVideoStandard
    {
        None = 0,
        NTSC_M = 0x00000001,
        NTSC_M_J = 0x00000002,
        NTSC_433 = 0x00000004,
        PAL_B = 0x00000010,
        PAL_D = 0x00000020,
        PAL_G = 0x00000040,
        PAL_H = 0x00000080,
        PAL_I = 0x00000100,
        PAL_M = 0x00000200,
        PAL_N = 0x00000400,
        PAL_60 = 0x00000800,
        SECAM_B = 0x00001000,
        SECAM_D = 0x00002000,
        SECAM_G = 0x00004000,
        SECAM_H = 0x00008000,
        SECAM_K = 0x00010000,
        SECAM_K1 = 0x00020000,
        SECAM_L = 0x00040000,
        SECAM_L1 = 0x00080000,
        PAL_N_COMBO = 0x00100000
    }

    public enum PhysicalConnectorType
    {
        Video_Tuner = 1,
        Video_Composite,
        Video_SVideo,
        Video_RGB,
        Video_YRYBY,
        Video_SerialDigital,
        Video_ParallelDigital,
        Video_SCSI,
        Video_AUX,
        Video_1394,
        Video_USB,
        Video_VideoDecoder,
        Video_VideoEncoder,
        Video_SCART,
        Video_Black,
        Audio_Tuner = 0x1000,
        Audio_Line,
        Audio_Mic,
        Audio_AESDigital,
        Audio_SPDIFDigital,
        Audio_SCSI,
        Audio_AUX,
        Audio_1394,
        Audio_USB,
        Audio_AudioDecoder
    }

    [Flags]
    public enum AMTunerModeType
    {
        Default = 0x0000,
        TV = 0x0001,
        FMRadio = 0x0002,
        AMRadio = 0x0004,
        Dss = 0x0008,
        DTV = 0x0010
    }

    public enum AMTunerSignalStrength
    {
        HasNoSignalStrength = -1,
        NoSignal = 0,
        SignalPresent = 1
    }

    public enum AMTunerSubChannel
    {
        NoTune = -2,
        Default = -1
    }

    public enum TunerInputType
    {
        Cable,
        Antenna
    }

    public enum VideoProcAmpProperty
    {
        Brightness,
        Contrast,
        Hue,
        Saturation,
        Sharpness,
        Gamma,
        ColorEnable,
        WhiteBalance,
        BacklightCompensation,
        Gain
    }

    [Flags]
    public enum VideoProcAmpFlags
    {
        None = 0,
        Auto = 0x0001,
        Manual = 0x0002
    }

    public enum CameraControlProperty
    {
        Pan,
        Tilt,
        Roll,
        Zoom,
        Exposure,
        Iris,
        Focus
    }

    [Flags]
    public enum CameraControlFlags
    {
        None = 0,
        Auto = 0x0001,
        Manual = 0x0002
    }

    /// <summary>DV/VCR transport modes (ED_MODE_*).</summary>
    public enum ExtTransportModes
    {
        PlayFastestFwd = 130,
        PlaySlowestFwd = 131,
        PlayFastestRev = 132,
        PlaySlowestRev = 133,
        Wind = 220,
        RewFastest = 221,
        RevPlay = 222,
        PlaySlowFwd6 = 290,
        PlaySlowFwd5 = 291,
        PlaySlowFwd4 = 292,
        PlaySlowFwd3 = 293,
        PlaySlowFwd2 = 294,
        PlaySlowFwd1 = 295,
        PlayFastFwd1 = 296,
        PlayFastFwd2 = 297,
        PlayFastFwd3 = 298,
        PlayFastFwd4 = 299,
        PlayFastFwd5 = 300,
        PlayFastFwd6 = 301,
        PlaySlowRev6 = 302,
        PlaySlowRev5 = 303,
        PlaySlowRev4 = 304,
        PlaySlowRev3 = 305,
        PlaySlowRev2 = 306,
        PlaySlowRev1 = 307,
        PlayFastRev1 = 308,
        PlayFastRev2 = 309,
        PlayFastRev3 = 310,
        PlayFastRev4 = 311,
        PlayFastRev5 = 312,
        PlayFastRev6 = 313,
        RevFreeze = 314,
        Play = 0x1000 + 200,
        Stop = 0x1000 + 201,
        Freeze = 0x1000 + 202,
        Thaw = 0x1000 + 203,
        FF = 0x1000 + 204,
        Rew = 0x1000 + 205,
        Record = 0x1000 + 206,
        RecordStrobe = 0x1000 + 207,
        StepFwd = 0x1000 + 208,
        RecordFreeze = 0x1000 + 808,
        StepRev = 0x1000 + 809
    }

    /// <summary>What a video capture pin can produce for one of its media types (VIDEO_STREAM_CONFIG_CAPS).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class VideoStreamConfigCaps
    {
        public Guid guid;
        public AnalogVideoStandard VideoStandard;
        public Size InputSize;
        public Size MinCroppingSize;
        public Size MaxCroppingSize;
        public int CropGranularityX;
        public int CropGranularityY;
        public int CropAlignX;
        public int CropAlignY;
        public Size MinOutputSize;
        public Size MaxOutputSize;
        public int OutputGranularityX;
        public int OutputGranularityY;
        public int StretchTapsX;
        public int StretchTapsY;
        public int ShrinkTapsX;
        public int ShrinkTapsY;
        public long MinFrameInterval;
        public long MaxFrameInterval;
        public int MinBitsPerSecond;
        public int MaxBitsPerSecond;
    }

    /// <summary>What an audio capture pin can produce for one of its media types (AUDIO_STREAM_CONFIG_CAPS).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AudioStreamConfigCaps
    {
        public Guid guid;
        public int MinimumChannels;
        public int MaximumChannels;
        public int ChannelsGranularity;
        public int MinimumBitsPerSample;
        public int MaximumBitsPerSample;
        public int BitsPerSampleGranularity;
        public int MinimumSampleFrequency;
        public int MaximumSampleFrequency;
        public int SampleFrequencyGranularity;
    }

    /// <summary>
    /// Like every interface in these stubs, this one has no ComImport or InterfaceType attribute,
    /// unlike DirectShowLib's. A capture filter's COM object therefore cannot be cast to it, and
    /// only managed classes that implement it can stand behind it.
    /// </summary>
    [Guid("c6e13340-30ac-11d0-a18c-00a0c9118956")]
    public interface IAMStreamConfig
    {
        /// <summary>
        /// This stub declares no GetFormat, which DirectShowLib's IAMStreamConfig has alongside
        /// these three methods.
        /// </summary>
        int SetFormat(AMMediaType mediaType);
        int GetNumberOfCapabilities(out int count, out int size);
        int GetStreamCaps(int index, out AMMediaType mediaType, IntPtr streamConfigCaps);
    }

    [Guid("c6e13380-30ac-11d0-a18c-00a0c9118956")]
    public interface IAMCrossbar
    {
        int get_PinCounts(out int outputPinCount, out int inputPinCount);
        int CanRoute(int outputPinIndex, int inputPinIndex);
        int Route(int outputPinIndex, int inputPinIndex);
        int get_IsRoutedTo(int outputPinIndex, out int inputPinIndex);
        int get_CrossbarPinInfo(bool isInputPin, int pinIndex, out int pinIndexRelated, out PhysicalConnectorType physicalType);
    }

    [Guid("211a8766-03ac-11d1-8d13-00aa00bd8339")]
    public interface IAMTVTuner
    {
        /// <summary>
        /// DirectShowLib's IAMTVTuner also declares tuning-space, logon, notification-callback,
        /// AutoTune, StoreAutoTune and put_ConnectInput members, which this stub leaves out.
        /// </summary>
        int put_Channel(int channel, AMTunerSubChannel videoSubChannel, AMTunerSubChannel audioSubChannel);
        int get_Channel(out int channel, out AMTunerSubChannel videoSubChannel, out AMTunerSubChannel audioSubChannel);
        int ChannelMinMax(out int channelMin, out int channelMax);
        int put_CountryCode(int countryCode);
        int get_CountryCode(out int countryCode);
        int SignalPresent(out AMTunerSignalStrength signalStrength);
        int put_Mode(AMTunerModeType mode);
        int get_Mode(out AMTunerModeType mode);
        int GetAvailableModes(out AMTunerModeType modes);
        int get_AvailableTVFormats(out AnalogVideoStandard standards);
        int get_TVFormat(out AnalogVideoStandard standard);
        int get_NumInputConnections(out int count);
        int put_InputType(int index, TunerInputType inputType);
        int get_InputType(int index, out TunerInputType inputType);
        int get_ConnectInput(out int index);
        int get_VideoFrequency(out int frequency);
        int get_AudioFrequency(out int frequency);
    }

    [Guid("c6e13350-30ac-11d0-a18c-00a0c9118956")]
    public interface IAMAnalogVideoDecoder
    {
        /// <summary>
        /// DirectShowLib's IAMAnalogVideoDecoder goes on with the horizontal-lock, VCR-locking,
        /// line-count and output-enable members, which this stub does not declare.
        /// </summary>
        int get_AvailableTVFormats(out AnalogVideoStandard standards);
        int put_TVFormat(AnalogVideoStandard standard);
        int get_TVFormat(out AnalogVideoStandard standard);
    }

    [Guid("c6e13360-30ac-11d0-a18c-00a0c9118956")]
    public interface IAMVideoProcAmp
    {
        int GetRange(VideoProcAmpProperty property, out int min, out int max, out int steppingDelta, out int defaultValue, out VideoProcAmpFlags capsFlags);
        int Set(VideoProcAmpProperty property, int value, VideoProcAmpFlags flags);
        int Get(VideoProcAmpProperty property, out int value, out VideoProcAmpFlags flags);
    }

    /// <summary>
    /// Camera control. The property and flags passed in are any enum holding the CameraControlProperty and
    /// CameraControlFlags values (the engine passes its own enums of the same values).
    /// </summary>
    [Guid("c6e13370-30ac-11d0-a18c-00a0c9118956")]
    public interface IAMCameraControl
    {
        /// <summary>
        /// Here the property and flags are typed as Enum. DirectShowLib types them as
        /// CameraControlProperty and CameraControlFlags, so an enum of another type would not
        /// compile against the library.
        /// </summary>
        int GetRange(Enum property, out int min, out int max, out int steppingDelta, out int defaultValue, out CameraControlFlags capsFlags);
        int Set(Enum property, int value, Enum flags);
        int Get(Enum property, out int value, out CameraControlFlags flags);
    }

    [Guid("c6e13344-30ac-11d0-a18c-00a0c9118956")]
    public interface IAMDroppedFrames
    {
        /// <summary>
        /// DirectShowLib's IAMDroppedFrames also has GetDroppedInfo and GetAverageFrameSize, which
        /// are missing here.
        /// </summary>
        int GetNumDropped(out int dropped);
        int GetNumNotDropped(out int notDropped);
    }

    [Guid("a03cd5f0-3045-11cf-8c44-00aa006b6814")]
    public interface IAMExtTransport
    {
        /// <summary>
        /// Only the mode pair is declared here. The DirectShowLib interface also carries
        /// capability, status, media-state and other transport members.
        /// </summary>
        int get_Mode(out ExtTransportModes mode);
        int put_Mode(ExtTransportModes mode);
    }

    /// <summary>
    /// Empty in this stub, while DirectShowLib's IAMAudioInputMixer declares the enable, mono,
    /// mix-level, pan, loudness, treble and bass members of an input line.
    /// </summary>
    [Guid("54c39221-8380-11d0-b3f0-00aa003761c5")]
    public interface IAMAudioInputMixer
    {
    }
}
