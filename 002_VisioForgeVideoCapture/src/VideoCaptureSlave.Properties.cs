/*
 * Exposes the capture settings of VideoCaptureSlave as public properties, each backed by a private
 * field of the same partial class. Most accessors just read or write their field, with no
 * validation, so any value, including zero, negative or null, is accepted as given. A few setters
 * also act at once. The chroma key contrast and color setters copy the value into dsVideoEffects
 * and call Chroma_Update when that object exists. The debug setters call ConfigureNLog after
 * storing the new value. Every accessor is marked NoInlining, so the JIT compiles each one as its
 * own method instead of folding it into callers.
 */
namespace VisioForge.VideoCapture
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Imaging;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using VisioForge.MediaFramework;
	using VisioForge.MediaFramework.Classes;
	using VisioForge.Types;
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		/// <summary>
		/// Only stores the flag; nothing in this setter applies it to an encoder that is already
		/// running.
		/// </summary>
		public bool Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate
		{
			// NoInlining keeps this getter a separate call frame, so it shows in stack traces and
			// profiles.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameEnforceVbrMinBitrate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameEnforceVbrMinBitrate = value;
			}
		}
		public bool Audio_LAME_Strict_ISO_Compliance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameStrictIsoCompliance;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameStrictIsoCompliance = value;
			}
		}
		public bool Audio_LAME_UseInAVI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameUseInAvi;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameUseInAvi = value;
			}
		}
		/// <summary>
		/// The VBR maximum and minimum bitrates are stored independently, and neither setter
		/// compares them. A minimum above the maximum is accepted here without complaint.
		/// </summary>
		public int Audio_LAME_VBR_Max_Bitrate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameVbrMaxBitrate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameVbrMaxBitrate = value;
			}
		}
		/// <summary>
		/// No range check is made, so zero or negative values pass through unchanged.
		/// </summary>
		public int Audio_LAME_VBR_Min_Bitrate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameVbrMinBitrate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameVbrMinBitrate = value;
			}
		}
		public bool Audio_LAME_VBR_Mode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameVbrMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameVbrMode = value;
			}
		}
		/// <summary>
		/// Stored as a raw int with no clamping to any quality scale.
		/// </summary>
		public int Audio_LAME_VBR_Quality
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameVbrQuality;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameVbrQuality = value;
			}
		}
		public bool Audio_LAME_Voice_Encoding_Mode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameVoiceEncodingMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameVoiceEncodingMode = value;
			}
		}
		/// <summary>
		/// Localizable(false) tells the Windows Forms designer not to treat this device name as
		/// localizable resource text.
		/// </summary>
		[Localizable(false)]
		public string Audio_OutputDevice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioOutputDevice;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioOutputDevice = value;
			}
		}
		/// <summary>
		/// Playback and recording are separate flags. Setting one does not change the other.
		/// </summary>
		public bool Audio_PlayAudio
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioPlayAudio;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioPlayAudio = value;
			}
		}
		public bool Audio_RecordAudio
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioRecordAudio;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioRecordAudio = value;
			}
		}
		/// <summary>
		/// Toggles compression only in the stored state; the codec choice lives in other
		/// properties.
		/// </summary>
		public bool Audio_Use_Compression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioUseCompression;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioUseCompression = value;
			}
		}
		public bool Audio_VUMeter_Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioVuMeterEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioVuMeterEnabled = value;
			}
		}
		/// <summary>
		/// Unlike most setters here, this one pushes the change live. The backing field is written
		/// first, so the value is kept even when no effects object exists yet.
		/// </summary>
		public int ChromaKey_ContrastHigh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.FChromaKeyContrastHigh;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.FChromaKeyContrastHigh = value;
				// When dsVideoEffects is null, for example before the effects object is created,
				// only the field is updated and no filter call is made.
				if (this.dsVideoEffects != null)
				{
					this.dsVideoEffects.ChromaContrastHigh = value;
					// Chroma_Update runs after each single change. Setting ContrastLow to 10 and
					// then ContrastHigh to 200 while effects are present calls it twice, once per
					// setter.
					this.dsVideoEffects.Chroma_Update();
				}
			}
		}
		/// <summary>
		/// Mirrors ChromaKey_ContrastHigh: store, then forward to dsVideoEffects and refresh if it
		/// exists. The setter does not check that low stays below high.
		/// </summary>
		public int ChromaKey_ContrastLow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.FChromaKeyContrastLow;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.FChromaKeyContrastLow = value;
				if (this.dsVideoEffects != null)
				{
					this.dsVideoEffects.ChromaContrastLow = value;
					this.dsVideoEffects.Chroma_Update();
				}
			}
		}
		/// <summary>
		/// Unlike the contrast and color setters, this one only stores the flag and does not touch
		/// dsVideoEffects.
		/// </summary>
		public bool ChromaKey_Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.chromaKeyEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.chromaKeyEnabled = value;
			}
		}
		public VFChromaColor ChromaKey_Color
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.FChromaKeyColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Field first, then the live effects object, so a later read of ChromaKey_Color
				// returns the new value whether or not the forward happened.
				this.FChromaKeyColor = value;
				if (this.dsVideoEffects != null)
				{
					this.dsVideoEffects.ChromaColor = value;
					this.dsVideoEffects.Chroma_Update();
				}
			}
		}
		/// <summary>
		/// Only the path string is stored. The file is not opened or checked for existence here.
		/// </summary>
		public string ChromaKey_ImageFilename
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.chromaKeyImageFilename;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.chromaKeyImageFilename = value;
			}
		}
		/// <summary>
		/// Holds the codec name as given; null and empty strings are not rejected.
		/// </summary>
		public string Custom_Output_Audio_Codec
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputAudioCodec;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputAudioCodec = value;
			}
		}
		public bool Custom_Output_Audio_Codec_Use_Filters_Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputAudioCodecUseFiltersCategory;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputAudioCodecUseFiltersCategory = value;
			}
		}
		/// <summary>
		/// A plain flag stored beside Custom_Output_Mux_Filter_Name; the setter does not compare
		/// the two.
		/// </summary>
		public bool Custom_Output_Mux_Filter_Is_Encoder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputMuxFilterIsEncoder;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputMuxFilterIsEncoder = value;
			}
		}
		public string Custom_Output_Mux_Filter_Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputMuxFilterName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputMuxFilterName = value;
			}
		}
		/// <summary>
		/// Stored independently of Custom_Output_Special_FileWriter_Needed; setting a name does not
		/// set that flag.
		/// </summary>
		public string Custom_Output_Special_FileWriter_Filter_Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputSpecialFileWriterFilterName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputSpecialFileWriterFilterName = value;
			}
		}
		public bool Custom_Output_Special_FileWriter_Needed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputSpecialFileWriterNeeded;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputSpecialFileWriterNeeded = value;
			}
		}
		public string Custom_Output_Video_Codec
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputVideoCodec;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputVideoCodec = value;
			}
		}
		public bool Custom_Output_Video_Codec_Use_Filters_Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customOutputVideoCodecUseFiltersCategory;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customOutputVideoCodecUseFiltersCategory = value;
			}
		}
		/// <summary>
		/// Localizable(false) keeps the designer from treating this directory path as localizable
		/// text.
		/// </summary>
		[Localizable(false)]
		public string Debug_Dir
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.debugDir;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The field is assigned before the logging setup runs, so ConfigureNLog is called
				// with the new directory already in place.
				this.debugDir = value;
				// Every assignment reconfigures logging, even when the same directory is set
				// again.
				this.ConfigureNLog();
			}
		}
		/// <summary>
		/// Setting Debug_Dir and then Debug_Mode causes two ConfigureNLog calls, one per setter.
		/// </summary>
		public bool Debug_Mode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.debugMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.debugMode = value;
				// Same order as Debug_Dir: store first, then reconfigure.
				this.ConfigureNLog();
			}
		}
		/// <summary>
		/// Channel count and sample rate are stored as raw ints without checking them against a
		/// supported set.
		/// </summary>
		public int DV_Capture_Audio_Channels
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dvCaptureAudioChannels;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.dvCaptureAudioChannels = value;
			}
		}
		public int DV_Capture_Audio_SampleRate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dvCaptureAudioSampleRate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.dvCaptureAudioSampleRate = value;
			}
		}
		public bool DV_Capture_Type2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dvCaptureType2;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.dvCaptureType2 = value;
			}
		}
		/// <summary>
		/// Holds an enum value; any VFDVVideoFormat value, including undefined numeric casts, is
		/// stored without checks.
		/// </summary>
		public VFDVVideoFormat DV_Capture_Video_Format
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dvCaptureVideoFormat;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.dvCaptureVideoFormat = value;
			}
		}
		public VFDVVideoResolution DV_Decoder_Video_Resolution
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dvDecoderVideoResolution;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.dvDecoderVideoResolution = value;
			}
		}
		/// <summary>
		/// The resize flag and the width and height below are independent, so a width or height of
		/// zero can be stored while resizing is on.
		/// </summary>
		public bool Frame_Save_Resize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.frameSaveResize;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.frameSaveResize = value;
			}
		}
		public int Frame_Save_Resize_Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.frameSaveResizeHeight;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.frameSaveResizeHeight = value;
			}
		}
		public int Frame_Save_Resize_Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.frameSaveResizeWidth;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.frameSaveResizeWidth = value;
			}
		}
		/// <summary>
		/// A double with no bounds check, so zero or negative ratios are kept as given.
		/// </summary>
		public double Frame_Save_ZoomRatio
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.frameSaveZoomRatio;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.frameSaveZoomRatio = value;
			}
		}
		/// <summary>
		/// The camera type is stored without being checked against the URL or the FFMPEG flag.
		/// </summary>
		public VFIPSource IP_Camera_Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraType = value;
			}
		}
		/// <summary>
		/// The URL string is kept exactly as passed; no parsing or format check happens in this
		/// setter.
		/// </summary>
		public string IP_Camera_URL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraUrl = value;
			}
		}
		public string IP_Camera_Login
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraLogin;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraLogin = value;
			}
		}
		/// <summary>
		/// The password string is held in a field and returned by the getter unchanged.
		/// </summary>
		public string IP_Camera_Password
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraPassword;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraPassword = value;
			}
		}
		public bool IP_Camera_Audio_Capture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraAudioCapture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraAudioCapture = value;
			}
		}
		/// <summary>
		/// A plain flag; the setter does not change IP_Camera_Type or any other IP setting.
		/// </summary>
		public bool IP_Camera_FFMPEG_Capture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraFfmpegCapture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraFfmpegCapture = value;
			}
		}
		/// <summary>
		/// Width and height are stored separately with no check that either is positive.
		/// </summary>
		public int IP_Camera_Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraWidth;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraWidth = value;
			}
		}
		public int IP_Camera_Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraHeight;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraHeight = value;
			}
		}
		/// <summary>
		/// Enabling debug here does not call ConfigureNLog, unlike Debug_Mode, and the debug
		/// filename is not validated.
		/// </summary>
		public bool IP_Camera_Debug_Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraDebugEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraDebugEnabled = value;
			}
		}
		public string IP_Camera_Debug_Filename
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ipCameraDebugFilename;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ipCameraDebugFilename = value;
			}
		}
		/// <summary>
		/// Changing the mode only updates the field. No graph is rebuilt or restarted by this
		/// setter.
		/// </summary>
		public VFVideoCaptureMode Mode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.captureMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.captureMode = value;
			}
		}
		/// <summary>
		/// Each color-channel and greyscale comparison flag is stored on its own; the setters allow
		/// all to be off or several to be on.
		/// </summary>
		public bool MotionDetection_Compare_Blue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionCompareBlue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionCompareBlue = value;
			}
		}
		public bool MotionDetection_Compare_Green
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionCompareGreen;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionCompareGreen = value;
			}
		}
		public bool MotionDetection_Compare_Greyscale
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionCompareGreyscale;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionCompareGreyscale = value;
			}
		}
		public bool MotionDetection_Compare_Red
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionCompareRed;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionCompareRed = value;
			}
		}
		/// <summary>
		/// The drop-frames flag and its threshold are separate settings; the threshold is kept even
		/// while the flag is off.
		/// </summary>
		public bool MotionDetection_DropFrames_Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionDropFramesEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionDropFramesEnabled = value;
			}
		}
		/// <summary>
		/// The threshold is an int with no range check.
		/// </summary>
		public int MotionDetection_DropFrames_Threshold
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionDropFramesThreshold;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionDropFramesThreshold = value;
			}
		}
		public bool MotionDetection_Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionEnabled = value;
			}
		}
		/// <summary>
		/// Zero or negative intervals are accepted as given.
		/// </summary>
		public int MotionDetection_FrameInterval
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionFrameInterval;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionFrameInterval = value;
			}
		}
		/// <summary>
		/// The color is kept as a raw int without conversion to any color type.
		/// </summary>
		public int MotionDetection_Highlight_Color
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.motionDetectionHighlightColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.motionDetectionHighlightColor = value;
			}
		}
	}
}
