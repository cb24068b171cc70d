using System;
using DirectShowLib;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// AVI output: optional video compressor (with a colour converter in front), optional audio
    /// compressor or LAME encoder, the AVI muxer and the file writer.
    /// </summary>
    public class DSAVIEncoder : DSEncoderBase
    {
        private IBaseFilter videoConverter;
        private IBaseFilter videoCompressor;
        private IBaseFilter audioCompressor;
        private DSLameEncoder lame;
        private IBaseFilter videoEntry;

        public DSAVIEncoder()
        {
            Name = "AVI Mux";
        }

        public string Filename { get; set; }

        public bool VideoUseCompression { get; set; }

        /// <summary>Converts the video to RGB before the compressor.</summary>
        public bool VideoUseCompressionDecodeUncompressedToRGB { get; set; }

        public string VideoCodec { get; set; }

        /// <summary>Connects the video with ForcedVideoFrameRate instead of the source's rate.</summary>
        public bool ForceVideoFormat { get; set; }

        public double ForcedVideoFrameRate { get; set; }

        /// <summary>The frame width the video was connected with (known after Build).</summary>
        public int ForcedVideoWidth { get; set; }

        /// <summary>The frame height the video was connected with (known after Build).</summary>
        public int ForcedVideoHeight { get; set; }

        public bool AudioEnabled { get; set; }

        public bool AudioUseCompression { get; set; }

        public string AudioCodec { get; set; }

        public int AudioBPS { get; set; }

        public int AudioChannels { get; set; }

        public int AudioSampleRate { get; set; }

        /// <summary>Encodes the audio with the LAME encoder instead of AudioCodec.</summary>
        public bool AudioUseLame { get; set; }

        public int AudioLameCbrBitrate { get; set; }

        public bool AudioLameVbrMode { get; set; }

        public int AudioLameVbrMinBitrate { get; set; }

        public int AudioLameVbrMaxBitrate { get; set; }

        public int AudioLameVbrQuality { get; set; }

        public int AudioLameEncodingQuality { get; set; }

        public int AudioLameSampleRate { get; set; }

        public VFLameChannelsMode AudioLameChannelsMode { get; set; }

        public bool AudioLameForceMono { get; set; }

        public bool AudioLameCopyright { get; set; }

        public bool AudioLameOriginal { get; set; }

        public bool AudioLameCrcProtected { get; set; }

        public bool AudioLameDisableShortBlocks { get; set; }

        public bool AudioLameEnableXingVbrTag { get; set; }

        public bool AudioLameKeepAllFrequencies { get; set; }

        public bool AudioLameModeFixed { get; set; }

        public bool AudioLameStrictIsoCompliance { get; set; }

        public bool AudioLameStrictlyEnforceVbrMinBitrate { get; set; }

        public bool AudioLameVoiceEncodingMode { get; set; }

        /// <summary>Adds the muxer, the file writer and the compressors the settings ask for.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                Filter = AddByClsid(graph, AviMuxClsid, Name);
                Writer = AddByClsid(graph, FileWriterClsid, "File writer");

                if (VideoUseCompression)
                {
                    videoCompressor = AddByName(graph, VideoCodec, FilterCategory.VideoCompressorCategory);
                    if (videoCompressor != null && VideoUseCompressionDecodeUncompressedToRGB)
                        videoConverter = AddByClsid(graph, ColorSpaceConverterClsid, "Color Space Converter");
                }

                videoEntry = videoConverter ?? videoCompressor ?? Filter;

                if (AudioEnabled && AudioUseLame)
                {
                    lame = new DSLameEncoder
                    {
                        CBRBitrate = AudioLameCbrBitrate,
                        VBRMode = AudioLameVbrMode,
                        VBRMinBitrate = AudioLameVbrMinBitrate,
                        VBRMaxBitrate = AudioLameVbrMaxBitrate,
                        VBRQuality = AudioLameVbrQuality,
                        EncodingQuality = AudioLameEncodingQuality,
                        SampleRate = AudioLameSampleRate,
                        ChannelsMode = AudioLameChannelsMode,
                        ForceMono = AudioLameForceMono,
                        Copyright = AudioLameCopyright,
                        Original = AudioLameOriginal,
                        CrcProtected = AudioLameCrcProtected,
                        DisableShortBlocks = AudioLameDisableShortBlocks,
                        EnableXingVBRTag = AudioLameEnableXingVbrTag,
                        KeepAllFrequencies = AudioLameKeepAllFrequencies,
                        ModeFixed = AudioLameModeFixed,
                        StrictIsoCompliance = AudioLameStrictIsoCompliance,
                        StrictlyEnforceVBRMinBitrate = AudioLameStrictlyEnforceVbrMinBitrate,
                        VoiceEncodingMode = AudioLameVoiceEncodingMode
                    };
                    if (!lame.Init(graph))
                        return false;
                }
                else if (AudioEnabled && AudioUseCompression)
                {
                    audioCompressor = AddByName(graph, AudioCodec, FilterCategory.AudioCompressorCategory);
                }

                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Sets the output file on the file writer's IFileSinkFilter.</summary>
        public bool InitIntf()
        {
            return Writer != null && SetFileName(Writer, Filename) == 0;
        }

        /// <summary>Connects the video pin to the first video filter, with the forced frame rate when asked.</summary>
        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            AMMediaType type = ForceVideoFormat ? ForcedVideoType(pin, ForcedVideoFrameRate, 0, 0) : null;
            try
            {
                return ConnectPin(graph, pin, videoEntry, type);
            }
            finally
            {
                DsUtils.FreeAMMediaType(type);
            }
        }

        /// <summary>Connects the audio pin to the audio encoder, or to the muxer when the audio is not compressed.</summary>
        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, lame?.Filter ?? audioCompressor ?? Filter);
        }

        /// <summary>Connects the compressors to the muxer and the muxer to the file writer; reads back the video frame size.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            if (videoConverter != null)
                ConnectFilters(graph, videoConverter, videoCompressor);
            if (videoCompressor != null)
                ConnectFilters(graph, videoCompressor, Filter);

            if (lame != null)
            {
                ConnectFilters(graph, lame.Filter, Filter);
            }
            else if (audioCompressor != null)
            {
                AMMediaType type = FindAudioType(audioCompressor, AudioChannels, AudioSampleRate, AudioBPS);
                ConnectFilters(graph, audioCompressor, Filter, type);
                DsUtils.FreeAMMediaType(type);
            }

            if (GetConnectedVideoSize(videoEntry, out int width, out int height))
            {
                ForcedVideoWidth = width;
                ForcedVideoHeight = height;
            }

            return ConnectFilters(graph, Filter, Writer) == 0;
        }

        public override void Clear()
        {
            lame?.Clear();
            lame = null;
            base.Clear();
            videoConverter = videoCompressor = audioCompressor = videoEntry = null;
        }
    }
}
