/*
 * Builds the file-writing side of the DirectShow capture graph. The GMF bridge methods insert a
 * source filter into the capture-side graph, take its free video and audio output pins, and link
 * the audio pin back to the source graph. The AVI, custom and DV methods each create an encoder,
 * copy the instance settings into it, add it to the shared capture graph and feed it the pins held
 * in dsVideoOutputPin and dsAudioOutputPin. When audio is recorded, each Video method leaves the
 * encoder unbuilt, so the matching Audio method must run after it to connect audio and build.
 */
using System;
using System.Runtime.CompilerServices;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
		/// <summary>
		/// Runs only when audio is recorded or the mode is AudioCapture. It connects
		/// dsAudioOutputPin to input 2 of dsGMFSourceGraphSink inside dsFilterGraph. A nonzero
		/// result is logged, and exceptions are logged with the method name, so setup carries on
		/// either way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGMFBridgeConnectAudioInput()
		{
			try
			{
				if (this.Audio_RecordAudio || this.Mode == VFVideoCaptureMode.AudioCapture)
				{
					if (ConnectBaseFilterInput(this.dsGMFSourceGraphSink, this.dsFilterGraph, 2, this.dsAudioOutputPin) != 0)
					{
						LogError(Logger, UnableToConnectGmfAudioOutputPinText());
					}
				}
			}
			catch (Exception ex)
			{
				LogError(Logger, nameof(AddGMFBridgeConnectAudioInput) + ": " + ex.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGMFBridgeGetVideoOutput()
		{
			try
			{
				// Only these four modes produce a video stream to route through the bridge.
				if (this.Mode == VFVideoCaptureMode.VideoCapture
					|| this.Mode == VFVideoCaptureMode.ScreenCapture
					|| this.Mode == VFVideoCaptureMode.DecklinkSourceCapture
					|| this.Mode == VFVideoCaptureMode.IPCapture)
				{
					// The old pin is released before the field is overwritten so its COM reference
					// is not leaked.
					ReleaseComObject(this.dsVideoOutputPin);
					this.dsVideoOutputPin = DSHelper.GetFreePinWithMediaType(this.dsGMFCaptureGraphSink.Filter, PinDirection.Output, MediaType.Video);
					// A null pin is logged but left in the field; the later encoder connection
					// then receives null.
					if (this.dsVideoOutputPin == null)
					{
						Logger.Error((string)UnableToGetGmfVideoOutputPinText());
					}
				}
			}
			catch (Exception ex)
			{
				LogError(Logger, nameof(AddGMFBridgeGetVideoOutput) + ": " + ex.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGMFBridgeGetAudioOutput()
		{
			try
			{
				// Uses the same condition as AddGMFBridgeConnectAudioInput, so the pin fetched
				// here is the one that method connects.
				if (this.Audio_RecordAudio || this.Mode == VFVideoCaptureMode.AudioCapture)
				{
					ReleaseComObject(this.dsAudioOutputPin);
					this.dsAudioOutputPin = (IPin)GetFreePinWithMediaType(this.dsGMFCaptureGraphSink.Filter, PinDirection.Output, MediaType.Audio);
					if (this.dsAudioOutputPin == null)
					{
						LogError(Logger, UnableToGetGmfAudioOutputPinText());
					}
				}
			}
			catch
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddGMFBridgeCapturePart()
		{
			try
			{
				this.dsGMFCaptureGraphSink = new DSBaseFilter();
				// The bridge fills dsGMFCaptureGraphSink.Filter through the out argument.
				// dsGMFSourceGraphSink must already exist, or the catch logs a capture-part
				// failure.
				if (this.dsGMFBridge.InsertSourceFilter(this.dsGMFSourceGraphSink.Filter, this.dsGMFCaptureGraph, out this.dsGMFCaptureGraphSink.Filter) != 0)
				{
					LogError(Logger, Resources.Resources.Unable_to_insert_source_filter_to_GMF_bridge);
				}
			}
			catch
			{
				LogError(Logger, Resources.Resources.Unable_to_add_GMF_bridge__capture_part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAVIOutputAudio()
		{
			// Second half of the AVI setup, after AddAVIOutputVideo has initialised the encoder.
			// Connect and build failures are logged and do not stop the method.
			if (this.dsAVIEnc.ConnectAudioIn(this.dsSharedCaptureGraph, this.dsAudioOutputPin) != 0)
			{
				Logger.Error(Resources.Resources.Unable_to_connect_AVI_output__audio);
			}

			if (!BuildAviGraph(this.dsAVIEnc, this.dsSharedCaptureGraph))
			{
				LogError(Logger, Resources.Resources.Unable_to_build_AVI_graph);
			}

			// The forced size is only known once the graph is built, so it is read after
			// BuildAviGraph.
			if (this.Mode == VFVideoCaptureMode.ScreenCapture)
			{
				this.VideoInWidth = this.dsAVIEnc.ForcedVideoWidth;
				this.VideoInHeight = this.dsAVIEnc.ForcedVideoHeight;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAVIOutputVideo()
		{
			// While flag 280 is enabled, no AVI encoder is created.
			if (SettingsResolver.FeatureFlags.IsEnabled(280))
			{
				return;
			}

			try
			{
				// A previous encoder is cleared and disposed first. Exceptions here are ignored so
				// that teardown cannot block creation of the new encoder.
				if (this.dsAVIEnc != null)
				{
					ClearAviEncoder(this.dsAVIEnc);
					DisposeBaseFilter(this.dsAVIEnc);
					this.dsAVIEnc = null;
				}
			}
			catch
			{
			}

			var aviEncoder = new DSAVIEncoder();
			SetAviFilename(aviEncoder, this.Output_Filename);
			aviEncoder.VideoUseCompression = this.Video_Use_Compression;
			aviEncoder.VideoUseCompressionDecodeUncompressedToRGB = this.Video_Use_Compression_DecodeUncompressedToRGB;
			SetAviAudioEnabled(aviEncoder, this.Audio_RecordAudio);
			this.dsAVIEnc = aviEncoder;

			// The video codec is copied only when compression is on.
			if (this.Video_Use_Compression)
			{
				this.dsAVIEnc.VideoCodec = this.Video_Codec;
			}

			if (this.Audio_RecordAudio)
			{
				this.dsAVIEnc.AudioBPS = this.Audio_Codec_BPS;
				SetAviAudioChannels(this.dsAVIEnc, this.Audio_Codec_Channels);
				SetAviAudioSampleRate(this.dsAVIEnc, this.Audio_Codec_SampleRate);
				SetAviAudioCodec(this.dsAVIEnc, this.Audio_Codec_Name);
				this.dsAVIEnc.AudioUseCompression = this.Audio_Use_Compression;
				this.dsAVIEnc.AudioUseLame = this.Audio_LAME_UseInAVI;

				// The forced screen frame rate is set only inside the audio branch; without audio
				// the encoder keeps its own defaults.
				if (this.Mode == VFVideoCaptureMode.ScreenCapture)
				{
					this.dsAVIEnc.ForceVideoFormat = true;
					this.dsAVIEnc.ForcedVideoFrameRate = this.Screen_Capture_FrameRate;
				}

				if (this.Audio_LAME_UseInAVI)
				{
					this.dsAVIEnc.AudioLameCbrBitrate = this.Audio_LAME_CBR_Bitrate;
					SetAviLameChannelsMode(this.dsAVIEnc, this.Audio_LAME_Channels_Mode);
					this.dsAVIEnc.AudioLameCopyright = this.Audio_LAME_Copyright;
					this.dsAVIEnc.AudioLameCrcProtected = this.Audio_LAME_CRC_Protected;
					SetAviLameDisableShortBlocks(this.dsAVIEnc, this.Audio_LAME_Disable_Short_Blocks);
					SetAviLameEnableXingVbrTag(this.dsAVIEnc, this.Audio_LAME_Enable_Xing_VBR_Tag);
					this.dsAVIEnc.AudioLameEncodingQuality = this.Audio_LAME_Encoding_Quality;
					SetAviLameForceMono(this.dsAVIEnc, this.Audio_LAME_Force_Mono);
					SetAviLameKeepAllFrequencies(this.dsAVIEnc, this.Audio_LAME_Keep_All_Frequencies);
					SetAviLameModeFixed(this.dsAVIEnc, this.Audio_LAME_Mode_Fixed);
					SetAviLameOriginal(this.dsAVIEnc, this.Audio_LAME_Original);
					SetAviLameSampleRate(this.dsAVIEnc, this.Audio_LAME_Sample_Rate);
					this.dsAVIEnc.AudioLameStrictlyEnforceVbrMinBitrate = this.Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate;
					this.dsAVIEnc.AudioLameStrictIsoCompliance = this.Audio_LAME_Strict_ISO_Compliance;
					this.dsAVIEnc.AudioLameVbrMaxBitrate = this.Audio_LAME_VBR_Max_Bitrate;
					SetAviLameVbrMinBitrate(this.dsAVIEnc, this.Audio_LAME_VBR_Min_Bitrate);
					this.dsAVIEnc.AudioLameVbrMode = this.Audio_LAME_VBR_Mode;
					this.dsAVIEnc.AudioLameVbrQuality = this.Audio_LAME_VBR_Quality;
					this.dsAVIEnc.AudioLameVoiceEncodingMode = this.Audio_LAME_Voice_Encoding_Mode;
				}
			}

			// The video pin is released only after a successful connection. On failure the field
			// still holds it.
			if (this.dsAVIEnc.Init(this.dsSharedCaptureGraph))
			{
				this.dsAVIEnc.InitIntf();
				if (this.dsAVIEnc.ConnectVideoIn(this.dsSharedCaptureGraph, this.dsVideoOutputPin) == 0)
				{
					ReleaseComObject(this.dsVideoOutputPin);
					this.dsVideoOutputPin = null;
				}
				else
				{
					LogError(Logger, Resources.Resources.Unable_to_connect_AVI_output__video);
				}
			}

			// Without audio this is the last step, so the graph is built here. With audio,
			// AddAVIOutputAudio builds it after connecting the audio pin.
			if (!this.Audio_RecordAudio)
			{
				this.dsAVIEnc.Build(this.dsSharedCaptureGraph);
				if (this.Mode == VFVideoCaptureMode.ScreenCapture)
				{
					this.VideoInWidth = this.dsAVIEnc.ForcedVideoWidth;
					this.VideoInHeight = this.dsAVIEnc.ForcedVideoHeight;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddCustomVideoOutputAudio()
		{
			// The audio pin is released whatever the connection result, unlike the AVI path. The
			// build uses dsSharedCaptureBuilder rather than the graph.
			this.dsCustomEncoder.ConnectAudioIn(this.dsSharedCaptureGraph, this.dsAudioOutputPin);
			DSHelper.ReleaseCOM(this.dsAudioOutputPin);
			this.dsAudioOutputPin = null;
			BuildCustomEncoder(this.dsCustomEncoder, this.dsSharedCaptureBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddCustomVideoOutputVideo()
		{
			// The inverse of the AVI and DV checks: custom output is set up only while flag 284 is
			// enabled.
			if (!SettingsResolver.FeatureFlags.IsEnabled(284))
			{
				return;
			}

			try
			{
				if (this.dsCustomEncoder != null)
				{
					ClearCustomEncoder(this.dsCustomEncoder);
					this.dsCustomEncoder.Dispose();
					this.dsCustomEncoder = null;
				}
			}
			catch
			{
			}

			var customEncoder = new DSCustomEncoder();
			SetCustomEncodeAudio(customEncoder, this.Audio_RecordAudio);
			customEncoder.AudioBPS = this.Audio_Codec_BPS;
			SetCustomAudioChannels(customEncoder, this.Audio_Codec_Channels);
			customEncoder.AudioSampleRate = this.Audio_Codec_SampleRate;
			SetCustomAudioCodec(customEncoder, this.Custom_Output_Audio_Codec);
			customEncoder.VideoCodec = this.Custom_Output_Video_Codec;
			SetCustomMuxFilterName(customEncoder, this.Custom_Output_Mux_Filter_Name);
			SetCustomSpecialFileWriterFilterName(customEncoder, this.Custom_Output_Special_FileWriter_Filter_Name);
			SetCustomAudioDS(customEncoder, this.Custom_Output_Audio_Codec_Use_Filters_Category);
			// Audio and video compression are always on for custom output, since the selected
			// codecs do the encoding.
			customEncoder.AudioUseCompression = true;
			SetCustomVideoUseCompression(customEncoder, true);
			SetCustomMuxFilterIsEncoder(customEncoder, this.Custom_Output_Mux_Filter_Is_Encoder);
			SetCustomSpecialFileWriterNeeded(customEncoder, this.Custom_Output_Special_FileWriter_Needed);
			SetCustomFilename(customEncoder, this.Output_Filename);
			customEncoder.VideoDS = this.Custom_Output_Video_Codec_Use_Filters_Category;
			this.dsCustomEncoder = customEncoder;

			this.dsCustomEncoder.Init(this.dsSharedCaptureGraph);

			// Init's result is not checked. A failed connection logs a message read from the
			// feature flags.
			if (ConnectCustomVideoIn(this.dsCustomEncoder, this.dsSharedCaptureGraph, this.dsVideoOutputPin) != 0)
			{
				Logger.Error(SettingsResolver.FeatureFlags.GetString(8990));
			}

			// The video pin is released even if the connection failed.
			ReleaseComObject(this.dsVideoOutputPin);
			this.dsVideoOutputPin = null;

			// As in the AVI path, with audio the build is deferred to AddCustomVideoOutputAudio.
			if (!this.Audio_RecordAudio)
			{
				this.dsCustomEncoder.Build(this.dsSharedCaptureBuilder);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddDVOutputAudio()
		{
			// Connection and build results are not checked here; the DV helpers decide how to
			// handle failure.
			ConnectDvAudioIn(this.dsDVEnc, this.dsSharedCaptureGraph, this.dsAudioOutputPin);
			BuildDvEncoder(this.dsDVEnc, this.dsSharedCaptureGraph);

			if (this.Mode == VFVideoCaptureMode.ScreenCapture)
			{
				this.VideoInWidth = this.dsDVEnc.ForcedVideoWidth;
				this.VideoInHeight = this.dsDVEnc.ForcedVideoHeight;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddDVOutputVideo()
		{
			// While flag 288 is enabled, no DV encoder is created.
			if (SettingsResolver.FeatureFlags.IsEnabled(288))
			{
				return;
			}

			// No try block here, so an exception while clearing the old encoder reaches the
			// caller.
			if (this.dsDVEnc != null)
			{
				ClearDvEncoder(this.dsDVEnc);
				DisposeBaseFilter(this.dsDVEnc);
				this.dsDVEnc = null;
			}

			var dvEncoder = new DSDVEncoder();
			dvEncoder.Filename = this.Output_Filename;
			SetDvType2(dvEncoder, this.DV_Capture_Type2);
			SetDvVideoFormat(dvEncoder, this.DV_Capture_Video_Format);
			dvEncoder.AudioEnabled = this.Audio_RecordAudio;
			this.dsDVEnc = dvEncoder;

			if (this.Audio_RecordAudio)
			{
				// This overwrites the instance's own audio codec settings with the DV capture
				// values, and the change persists after this call. For example,
				// DV_Capture_Audio_Channels 2 and DV_Capture_Audio_SampleRate 48000 leave
				// Audio_Codec_Channels 2, Audio_Codec_SampleRate 48000 and Audio_Codec_BPS 0.
				this.Audio_Codec_BPS = 0;
				this.Audio_Codec_Channels = this.DV_Capture_Audio_Channels;
				this.Audio_Codec_SampleRate = this.DV_Capture_Audio_SampleRate;

				if (this.Mode == VFVideoCaptureMode.ScreenCapture)
				{
					this.dsDVEnc.ForceVideoFormat = true;
					SetDvForcedFrameRate(this.dsDVEnc, this.Screen_Capture_FrameRate);
				}
			}

			// If init fails, the video connection is skipped and the pin stays in the field.
			if (InitDvEncoder(this.dsDVEnc, this.dsSharedCaptureGraph))
			{
				if (this.dsDVEnc.ConnectVideoIn(this.dsSharedCaptureGraph, this.dsVideoOutputPin) != 0)
				{
					Logger.Error(Resources.Resources.Unable_to_connect_DV_Encoder);
				}
				else
				{
					DSHelper.ReleaseCOM(this.dsVideoOutputPin);
					this.dsVideoOutputPin = null;
				}
			}

			// Without audio, the DV graph is built here and the forced screen-capture size is read
			// straight after the build.
			if (!this.Audio_RecordAudio)
			{
				BuildDvEncoder(this.dsDVEnc, this.dsSharedCaptureGraph);
				if (this.Mode == VFVideoCaptureMode.ScreenCapture)
				{
					this.VideoInWidth = GetDvForcedVideoWidth(this.dsDVEnc);
					this.VideoInHeight = this.dsDVEnc.ForcedVideoHeight;
				}
			}
		}
	}
}
