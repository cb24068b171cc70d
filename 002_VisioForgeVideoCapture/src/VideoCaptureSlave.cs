/*
 * Holds the state of a sealed, disposable capture class built on DirectShowLib. The state covers
 * DirectShow filter graphs and their control interfaces, wrapper objects for sources, encoders,
 * tees, resizers and renderers, cached lists of device and codec names, event-handler delegates,
 * and many plain settings for audio, video, output formats, tuners and motion detection. The file
 * declares fields only. Because the class is partial, every declaration of the class shares these
 * same instance fields. Unless an initializer says otherwise, each field starts at its type's
 * default: null, 0, false, or the enum's zero value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DirectShowLib;
using DirectShowLib.BDA;
using VisioForge.Types;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.MediaFramework.AForge.VisioForge;

using VisioForge.MediaFramework.Classes;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Windows Forms control held by the instance. Being readonly, it can be assigned only in
        /// its declaration or in a constructor, so it stays the same object for the instance's
        /// whole lifetime.
        /// </summary>
        private readonly Control FHost;

        /// <summary>
        /// Delegate fields that store event subscribers. Each one is null until a handler is added.
        /// Invoking a null delegate throws NullReferenceException, so any raise has to go through a
        /// null check such as ?.Invoke.
        /// </summary>
        private EventHandler<ErrorsEventArgs> errorsHandler;
        private EventHandler<EventArgs> deviceLostHandler;
        private EventHandler<AudioFrameBufferEventArgs> audioFrameBufferHandler;
        private EventHandler<VideoFrameBufferEventArgs> videoFrameBufferHandler;
        private EventHandler<VideoFrameBitmapEventArgs> videoFrameBitmapHandler;
        private EventHandler<VUMeterEventArgs> audioVuMeterHandler;
        private EventHandler<MotionDetectionEventArgs> motionDetectedHandler;
        private EventHandler<TVTunerTuneChannelsEventArgs> tuneChannelsHandler;
        private EventHandler<EventArgs> startingHandler;
        private EventHandler<EventArgs> stoppedHandler;
        private EventHandler<EventArgs> mainScreenParametersHandler;
        private EventHandler<EventArgs> wpfRendererReadyHandler;
        private EventHandler<EventArgs> wpfFrameHandler;
        private EventHandler<EventArgs> dibitmapRendererStoppedHandler;
        private EventHandler<AFMotionDetectionEventArgs> afMotionDetectionHandler;

        /// <summary>
        /// These initializers set the same values the fields would get by default, so debugging
        /// starts off and has no directory.
        /// </summary>
        private string debugDir = null;
        private bool debugMode = false;

        private int FTVTunerChannel;
        private VFBDATuningParameters FBDATuningParameters;
        private DSACMEncoder dsACMEnc;

        /// <summary>
        /// In DirectShowLib a DsDevice wraps a COM moniker for one enumerated device and implements
        /// IDisposable. Every array of them holds COM references until each element is disposed.
        /// </summary>
        private DsDevice[] dsAudioCaptureDevices;
        private DsDevice[] dsAudioCodecs;
        private DSAudioInput dsAudioIn;
        private DSInfTee dsAudioInfTee;
        /// <summary>
        /// IAMAudioInputMixer is the DirectShow interface for a capture device's input line
        /// settings, such as enable, volume and balance.
        /// </summary>
        private IAMAudioInputMixer dsAudioInMixer;
        private DSAudioOutput dsAudioOut;
        private DsDevice[] dsAudioOutputDevices;
        private IPin dsAudioOutputPin;
        private DSSmartTee dsAudioSmartTee;
        private DSAVIEncoder dsAVIEnc;
        /// <summary>
        /// Bridge controller plus a second, separate filter graph with its own builder and
        /// IMediaControl. In DirectShow each graph runs, pauses and stops on its own, so this
        /// graph's state can differ from dsFilterGraph's.
        /// </summary>
        private IGMFBridgeController dsGMFBridge;
        private DSBaseFilter dsGMFSourceGraphSink;
        private DSBaseFilter dsGMFCaptureGraphSink;
        private IFilterGraph2 dsGMFCaptureGraph;
        private ICaptureGraphBuilder2 dsGMFCaptureGraphBuilder;
        private IMediaControl dsGMFMediaControl;
        /// <summary>
        /// A further graph/builder pair, distinct from both dsFilterGraph and the GMF capture
        /// graph.
        /// </summary>
        private IFilterGraph2 dsSharedCaptureGraph;
        private ICaptureGraphBuilder2 dsSharedCaptureBuilder;
        private DSWebMEncoder dsWebMEnc;
        /// <summary>
        /// A DirectShow ICaptureGraphBuilder2 builds nothing on its own. It must first be given a
        /// graph through SetFiltergraph before its RenderStream or FindInterface calls can work on
        /// that graph.
        /// </summary>
        private ICaptureGraphBuilder2 dsCaptureBuilder;
        private DSCustomEncoder dsCustomEncoder;
        private DSAudioEffects dsAudioEffects;
        private DSDVEncoder dsDVEnc;
        private int dsDVEventID;
        private DsDevice[] dsFilters;
        /// <summary>
        /// Main filter graph. The control interfaces below (IMediaControl, IMediaEvent,
        /// IMediaSeeking) are DirectShow interfaces of a filter graph manager, and Run, Pause and
        /// Stop go through IMediaControl.
        /// </summary>
        private IFilterGraph2 dsFilterGraph;
        /// <summary>
        /// IAMCrossbar routes the physical inputs of analog capture hardware, for example composite
        /// or S-Video, to its outputs.
        /// </summary>
        private IAMCrossbar dsVideoCrossBar;
        /// <summary>
        /// IAMCameraControl exposes camera properties such as pan, tilt, zoom, exposure and focus.
        /// IAMDroppedFrames reports counts of dropped and delivered frames.
        /// </summary>
        private IAMCameraControl dsCameraControl;
        private IAMDroppedFrames dsDroppedFrames;
        /// <summary>
        /// IAMExtTransport drives an external transport such as a DV tape deck (play, stop,
        /// rewind).
        /// </summary>
        private IAMExtTransport dsTransport;
        private VFGraphCallbacks dsGraphCB;
        private DSNetworkSource dsIPHTTPCam;
        private DSNetworkSource dsIPHTTPCamDirectCapture;
        private DSCatFilter dsColorConv;
        private DSLameEncoder dsLameEnc;
        private IMediaControl dsMediaControl;
        private IMediaEvent dsMediaEvent;
        private IMediaSeeking dsMediaSeeking;
        private DSPIPSource dsPIP;
        private DSResize dsResize;
        /// <summary>
        /// Rotation uses the same wrapper type as resizing, held in a separate field.
        /// </summary>
        private DSResize dsRotate;
        private DSBaseFilter dsResizeDec;
        private DSSampleGrabber dsAudioSampleGrabberMain;
        private VUMeter dsVUMeter;
        private DSScreenCapture dsScreenCapture;
        private DSInfTee dsScreenInfTee;
        private DSInfTee dsSGInfTee;
        private DSNullRenderer dsSGNullRenderer;
        private DSVideoCaptureSource dsTempVidCap;
        private DsDevice[] dsTVTunerList;
        private DSVideoCaptureSource dsVidCap;
        private MediaFramework.BDA.DSBDASource dsBDASource;
        private DsDevice[] dsVideoCaptureDevices;
        private DsDevice[] dsVideoCodecs;
        private DSFFMPEGEncoder dsFFMPEG;
        private DSSBEEncoder dsSBEEncoder;
        private DSSBESource dsSBESource;
        private DSCatFilter dsVideoDecoder;
        private DSCatFilter dsAudioDecoder;
        private DSMSMPEGEncoder dsMSMPEG;
        private DSVideoEffectsPro dsVideoEffects;
        private MediaFramework.OpenCL.DSOpenCL dsOpenCL;
        private DSInfTee dsVideoInfTee;
        private IPin dsVideoOutputPin;
        private IPin dsVideoRendererIn;
        private IPin dsVideoOutputRenPin;
        private DSSmartTee dsVideoSmartTee;
        private DSWMVEncoder dsWMEnc;
        private DSWMVEncoder dsWMNetEnc;
        private DSRTSPStreamer dsRTSPStreamer;
        /// <summary>
        /// Audio balance and volume are plain ints, and their ranges are not constrained here.
        /// </summary>
        private int FAudioBalance;
        private List<string> FAudioCaptureDeviceFormats;
        private List<string> FAudioCaptureDeviceLines;
        private List<string> FAudioCaptureDevices;
        private List<string> FAudioCodecs;
        private List<string> FAudioOutputDevices;
        private int FAudioVolume;
        private int FChromaKeyContrastHigh;
        private int FChromaKeyContrastLow;
        private VFChromaColor FChromaKeyColor;
        private List<DSTVCountry> FCountryCodes;
        private List<VFCrossBarOutputPin> FCrossbar;
        private List<VFCrossBarConnections> FCrossbarConnections;
        private List<VFCrossBarInputPin> FCrossbarInputs;
        private List<string> FCrossbarOutputs;
        /// <summary>
        /// Latest frame kept both as a Bitmap and as raw byte arrays. A Bitmap holds GDI+ resources
        /// and implements IDisposable, so replacing it without disposing the old one leaves those
        /// resources to the finalizer.
        /// </summary>
        private Bitmap FCurrentFrame;
        private byte[] FCurrentFrameBuffer;
        private byte[] FCurrentFrameBuffer32;
        /// <summary>
        /// A byte array carries no size or layout of its own. For a PixelFormat such as
        /// Format24bppRgb, a 640-pixel-wide row takes 640*3 = 1920 bytes, and GDI+ strides are
        /// rounded up to a multiple of 4.
        /// </summary>
        private int FCurrentFrameWidth;
        private int FCurrentFrameHeight;
        private System.Drawing.Imaging.PixelFormat FCurrentFrameFormat;
        /// <summary>
        /// Unmanaged pointer. The garbage collector neither tracks nor frees what an IntPtr points
        /// to, and it starts as IntPtr.Zero.
        /// </summary>
        private IntPtr TVMatrix;
        /// <summary>
        /// Direct3D 9 display mode and presentation parameters are structs, so assignment copies
        /// them. The two Direct3D 9 COM interfaces further down are references instead.
        /// </summary>
        private DirectShowLib.DirectX.D3DDISPLAYMODE FD3DDisplayMode;
        private DirectShowLib.DirectX.D3DPRESENT_PARAMETERS FD3DPresentParameters;
        private List<DSDeviceProfile> FDevicesProfiles;
        private List<string> FDSFilters;
        private List<VFVideoEffect> FEffectList;
        private VFEventWorker FEventWorker;
        /// <summary>
        /// The field initializer runs before any constructor body, so the merit manager exists for
        /// every instance from the start and, being readonly, is never replaced.
        /// </summary>
        private readonly VFMeritManager FMeritManager = new VFMeritManager();
        /// <summary>
        /// The only public member in this declaration. It is exposed as a field, not a property, so
        /// outside code can read or overwrite it directly.
        /// </summary>
        public DSScreen dsMainScreen;
        private byte[] FMotionBuffer;
        private List<VFOSDLayer> FOSDLayers;
        private DirectShowLib.DirectX.IDirect3D9 FDirect3D9;
        private DirectShowLib.DirectX.IDirect3DDevice9 FDirect3DDevice;
        private List<VFPIP> FPIPDevices;
        private Color FPIPBGColor;
        private string FPIPBGImageFilename;
        private int FPIPCustomWidth;
        private int FPIPCustomHeight;
        private List<string> FProblemFilters;
        private List<DSScreen> FScreens;
        private int FScreenZoomRatio;
        private int FScreenZoomShiftX;
        private int FScreenZoomShiftY;
        private string FSerial;
        private List<string> FSpecMPEG12VidDec;
        private List<string> FSpecMPEG1AudDec;
        private List<string> FSpecMPEG12Muxer;
        private List<string> FSpecMPEG12Splitter;
        private List<string> FSpecMuxers;
        private List<string> FSpecAudioEncoders;
        private List<string> FSpecVideoEncoders;
        private List<string> FSpecHardwareVideoEncoder;
        /// <summary>
        /// Plain bool flag, with no volatile or lock in its declaration.
        /// </summary>
        private bool FStopTuning;
        private List<string> FTempPIPCrossbarInputs;
        private List<string> FTrustedFilters;
        private VFTVTunerSubChannel FTVTunerVideoSubChannel;
        private VFTVTunerSubChannel FTVTunerAudioSubChannel;
        private int FTVTunerChannelMax;
        private int FTVTunerChannelMin;
        private List<string> FTVTunerDevices;
        private List<string> FTVTunerModes;
        private bool FTVTunerSignal;
        private List<string> FTVTunerTVFormats;
        private int FTVTunerVideoFrequency;
        private List<string> FVideoCaptureDevices;
        private List<string> FVideoCodecs;
        private List<string> FVideoFilters;
        private int FVideoInHeight;
        private int FVideoInWidth;
        private List<string> FVideoRendererDeinterlaceModes;
        private List<DSWMV8Profile> FWMV8Profiles;
        private List<string> FWMVInternalProfiles;
        private List<string> FWMVInternalProfilesData;
        private DSWMVCustomProfile FWMVProfile;
        private AFMotionDetector FAFMotDet;
        /// <summary>
        /// Five separate lists for additional audio capture devices: names, formats, inputs, tees
        /// and codecs. Nothing in their types ties entries together, so code that pairs them by
        /// index must keep their counts and order in step.
        /// </summary>
        private List<string> FAdditionalAudioCaptureDevices;
        private List<string> FAdditionalAudioCaptureDeviceFormats;
        private List<DSAudioInput> FAdditionalAudioCaptureDeviceInputs;
        private List<DSInfTee> FAdditionalAudioCaptureDeviceTees;
        private List<DSCatFilter> FAdditionalAudioCaptureDeviceCodecs;

        /// <summary>
        /// Audio settings start at defaults: a 0 bitrate, sample rate and channel count, and null
        /// codec, format and device names.
        /// </summary>
        private int audioBitrate;
        private int audioSampleRate;
        private string audioCodecName;
        private int audioChannels;
        private string audioFormatName;
        private string audioInputName;
        private bool audioMuted;
        private string audioOutputName;
        private bool audioLoopback;
        private int videoBrightness;
        private VFLameChannelsMode lameChannelsMode;
        /// <summary>
        /// Run-state flags, all false until set, so a new instance reports neither capture, preview
        /// nor pause.
        /// </summary>
        private bool captureStarted;
        private bool previewStarted;
        private bool recordingPaused;
        private bool flipHorizontal;
        private int frameCounter;
        private bool useGpu;
        private bool hasAudio;
        private bool hasVideo;
        private bool overlayEnabled;
        private int overlayOpacity;
        private bool audioLameEnforceVbrMinBitrate;
        private bool audioLameStrictIsoCompliance;
        private bool audioLameUseInAvi;
        private int audioLameVbrMaxBitrate;
        private int audioLameVbrMinBitrate;
        private bool audioLameVbrMode;
        private int audioLameVbrQuality;
        private bool audioLameVoiceEncodingMode;
        private string audioOutputDevice;
        private bool audioPlayAudio;
        private bool audioRecordAudio;
        private bool audioUseCompression;
        private bool audioVuMeterEnabled;
        private bool chromaKeyEnabled;
        private string chromaKeyImageFilename;
        private string customOutputAudioCodec;
        private bool customOutputAudioCodecUseFiltersCategory;
        private bool customOutputMuxFilterIsEncoder;
        private string customOutputMuxFilterName;
        private string customOutputSpecialFileWriterFilterName;
        private bool customOutputSpecialFileWriterNeeded;
        private string customOutputVideoCodec;
        private bool customOutputVideoCodecUseFiltersCategory;
        private int dvCaptureAudioChannels;
        private int dvCaptureAudioSampleRate;
        private bool dvCaptureType2;
        private VFDVVideoFormat dvCaptureVideoFormat;
        private VFDVVideoResolution dvDecoderVideoResolution;
        private bool frameSaveResize;
        private int frameSaveResizeHeight;
        private int frameSaveResizeWidth;
        /// <summary>
        /// A double defaulting to 0.0, not 1.0. A ratio applied before assignment therefore scales
        /// to zero.
        /// </summary>
        private double frameSaveZoomRatio;
        private VFIPSource ipCameraType;
        private string ipCameraUrl;
        private string ipCameraLogin;
        private string ipCameraPassword;
        private bool ipCameraAudioCapture;
        private bool ipCameraFfmpegCapture;
        private int ipCameraWidth;
        private int ipCameraHeight;
        private bool ipCameraDebugEnabled;
        private string ipCameraDebugFilename;
        private VFVideoCaptureMode captureMode;
        private bool motionDetectionCompareBlue;
        private bool motionDetectionCompareGreen;
        private bool motionDetectionCompareGreyscale;
        private bool motionDetectionCompareRed;
        private bool motionDetectionDropFramesEnabled;
        private int motionDetectionDropFramesThreshold;
        private bool motionDetectionEnabled;
        private int motionDetectionFrameInterval;
        private int motionDetectionHighlightColor;
        private bool videoDenoise;
        private int pipX;
        private int pipY;
        private int pipWidth;
        private string pipTitle;
        private string pipImagePath;
        private bool pipEnabled;
        private bool pipBorder;
        private bool pipShadow;
        private VFNetworkStreamingFormat networkStreamingFormat;
        private int networkPort;
        private int networkBufferMs;
        private string networkPath;
        private bool networkSecure;
        private string outputFileName;
        private string outputFilePath;
        private bool outputOverwrite;
        private string outputPrefix;
        private bool outputSplitEnabled;
        private string outputSuffix;
        private VFVideoCaptureOutputFormat outputFormat;
        private VFPIPMode pipMode;
        private int pipZOrder;
        /// <summary>
        /// Defaults to 0.0, not 1.0, until set.
        /// </summary>
        private double playbackSpeed;
        private bool playbackPaused;
        private bool playbackLoop;
        private int frameWidth;
        private int frameHeight;
        /// <summary>
        /// Both start at 0. If used as a ratio, 30000/1001 gives about 29.97 frames per second.
        /// While the denominator is 0, int division throws DivideByZeroException, and double
        /// division of 0 by 0 gives NaN.
        /// </summary>
        private int frameRateNumerator;
        private int frameRateDenominator;
        private bool keyColorEnabled;
        private bool alphaBlending;
        private bool chromaKeyEnabled2;
        /// <summary>
        /// Enum fields begin at the member whose underlying value is 0, whatever that member is
        /// named.
        /// </summary>
        private VFVideoCaptureStatus captureStatus;
        private string statusMessage;
        private int zoomLevel;
        private int zoomPanX;
        private int zoomPanY;
        private int rotationAngle;
        private string tunerName;
        private string tunerCountry;
        private string tunerChannelName;
        private VFTVTunerVideoFormat tunerVideoFormat;
        private bool tunerAutoScan;
        private VFAVIInterleaving aviInterleaving;
        private string aviCodecName;
        private string aviInfoTitle;
        private string aviInfoAuthor;
        private bool aviIndexEnabled;
        private string aviComment;
        private bool aviSeekable;
        private string mp4Title;
        private int mp4Bitrate;
        private int mp4KeyFrameInterval;
        private int mp4Profile;
        private int mp4Level;
        private double mp4QualityScale;
        private VFVideoRenderer videoRendererType;
        private string videoRendererName;
        private bool rendererVsync;
        private bool rendererOverlay;
        private bool rendererDeinterlace;
        private bool rendererFullRange;
        private VFResizeMode resizeMode;
        private int resizeWidth;
        private int resizeHeight;
        private VFRotateMode rotateMode;
        private bool rotateFlip;
        private bool rotateAutoFit;
        private bool rotateKeepSize;
        private string wmvTitle;
        private string wmvAuthor;
        private VFWMVStreamMode wmvStreamMode;
        private int wmvBitrate;
        /// <summary>
        /// Byte-typed WMV settings only hold 0 to 255. A larger int must be cast, and in an
        /// unchecked context (byte)300 wraps to 44.
        /// </summary>
        private byte wmvQuality;
        private string wmvProfileName;
        private bool wmvMultiPass;
        private string wmvCopyright;
        private string wmvRating;
        private string wmvDescription;
        private int wmvBufferWindow;
        private int wmvKeyFrameSpacing;
        private bool wmvVariableBitrate;
        private string wmvLanguage;
        /// <summary>
        /// Frame rate stored as a double here, unlike the integer numerator/denominator pair above.
        /// </summary>
        private double wmvFrameRate;
        private int wmvAudioBitrate;
        private byte wmvAudioQuality;
        private VFWMVStreamMode wmvAudioStreamMode;
        private int wmvChannels;
        private byte wmvPeakLevel;
        private byte wmvAudioDepth;
        private bool wmvSilenceSuppress;
        private byte wmvPadding;
        private bool wmvSpeechMode;
        private VFWMVTVSystem wmvTvSystem;
        private int wmvOutputWidth;
        private string wmvOutputPath;
        private int wmvOutputHeight;
        private string wmvSourceName;
        private VFWMVMode wmvMode;
        private string wmvModeLabel;
        private bool wmvLiveMode;
        private int wmvLatency;
        private int wmvRecoveryRetries;
        private int ffmpegThreads;
        private int ffmpegCrf;
        private int ffmpegPreset;
        private int ffmpegGop;
        private int ffmpegBFrames;
        private int ffmpegRefFrames;
        private int ffmpegMaxRate;
        private int ffmpegBufSize;
        private int ffmpegPassLogId;
        private bool ffmpegFastStart;
        private VFFFMPEGTVSystem ffmpegTvSystem;
        private VFFFMPEGOutputFormat ffmpegOutputFormat;
        private bool ffmpegHardwareAccel;
        private AFMotionProcessorType motionProcessorType;
        private AFMotionDetectorType motionDetectorType;
        private int motionThreshold;
        private bool motionEnabled;
        private bool motionDrawBoxes;
        private Color motionBoxColor;
        private bool motionRecordOnMotion;
        private int motionMinArea;
        private int motionMaxArea;
        private int motionSensitivity;
        private int motionCooldownMs;
        private bool motionNotify;
        /// <summary>
        /// Vorbis quality is a float, while the bitrate bounds are ints with no ordering enforced
        /// between minimum, nominal and maximum.
        /// </summary>
        private float vorbisQuality;
        private VFVorbisMode vorbisMode;
        private int vorbisBitrateMin;
        private int vorbisBitrateMax;
        private int vorbisBitrateNominal;
        private int vp8Threads;
        private int vp8Lag;
        private int vp8KeyFrameMax;
        private VP8QualityMode vp8QualityMode;
        private VP8EndUsageMode vp8EndUsageMode;
        private string vp8OutputName;
        private string vp8Label;
        private VFBDAType bdaTunerType;
        private bool bdaEnabled;
        private bool bdaScanning;
        private string bdaNetworkName;
        private string bdaSpectrumName;
        private VFSBEOutputFormat sbeOutputFormat;
        private bool sbeEnabled;
        /// <summary>
        /// Native handle and buffer pointers start as IntPtr.Zero. Any memory or handle later
        /// stored in them is outside the garbage collector's care.
        /// </summary>
        private IntPtr nativeHandle;
        private int sbeQuality;
        private int sbeKeyFrame;
        private IntPtr nativeBuffer;

        /// <summary>
        /// Static and readonly, so a single logger serves all instances. NLog's
        /// GetCurrentClassLogger names it after this class's full name, and the static initializer
        /// runs once before the type is first used.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
