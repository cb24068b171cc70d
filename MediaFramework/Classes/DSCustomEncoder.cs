using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// Output through filters chosen by name: video and audio codecs (from the compressor categories
    /// or from all DirectShow filters), a muxer, and the standard or a special file writer (none when
    /// the muxer writes the file itself).
    /// </summary>
    public class DSCustomEncoder : DSEncoderBase
    {
        private IBaseFilter videoCodec;
        private IBaseFilter audioCodec;

        public DSCustomEncoder()
        {
            Name = "Custom muxer";
        }

        public string Filename { get; set; }

        public bool VideoUseCompression { get; set; }

        public string VideoCodec { get; set; }

        /// <summary>The video codec is a DirectShow filter (not from the compressor category).</summary>
        public bool VideoDS { get; set; }

        public bool AudioEnabled { get; set; }

        public bool AudioUseCompression { get; set; }

        public string AudioCodec { get; set; }

        /// <summary>The audio codec is a DirectShow filter (not from the compressor category).</summary>
        public bool AudioDS { get; set; }

        public int AudioBPS { get; set; }

        public int AudioChannels { get; set; }

        public int AudioSampleRate { get; set; }

        public string MuxFilterName { get; set; }

        /// <summary>The muxer encodes the streams itself: no separate codecs.</summary>
        public bool MuxFilterIsEncoder { get; set; }

        /// <summary>The file is written by the named special writer instead of the standard file writer.</summary>
        public bool SpecialFileWriterNeeded { get; set; }

        public string SpecialFileWriterFilterName { get; set; }

        /// <summary>Adds the codecs, the muxer and the writer, and sets the output file.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                Filter = AddByName(graph, MuxFilterName, FilterCategory.LegacyAmFilterCategory);
                if (Filter == null)
                    return false;

                if (!MuxFilterIsEncoder)
                {
                    if (VideoUseCompression)
                        videoCodec = AddCodec(graph, VideoCodec, VideoDS, FilterCategory.VideoCompressorCategory);
                    if (AudioEnabled && AudioUseCompression)
                        audioCodec = AddCodec(graph, AudioCodec, AudioDS, FilterCategory.AudioCompressorCategory);
                }

                if (SpecialFileWriterNeeded)
                {
                    Writer = AddByName(graph, SpecialFileWriterFilterName, FilterCategory.LegacyAmFilterCategory);
                    return Writer != null && SetFileName(Writer, Filename) == 0;
                }

                if (Filter is IFileSinkFilter)
                {
                    Writer = Filter;
                    return SetFileName(Writer, Filename) == 0;
                }

                AddWriter(graph, Filename);
                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, videoCodec ?? Filter);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return AudioEnabled ? ConnectPin(graph, pin, audioCodec ?? Filter) : 0;
        }

        /// <summary>Connects the codecs to the muxer and the muxer to the writer, in the builder's graph.</summary>
        public bool Build(ICaptureGraphBuilder2 builder)
        {
            if (builder.GetFiltergraph(out IGraphBuilder graph) != 0)
                return false;

            if (videoCodec != null)
                ConnectFilters(graph, videoCodec, Filter);

            if (audioCodec != null)
            {
                AMMediaType type = FindAudioType(audioCodec, AudioChannels, AudioSampleRate, AudioBPS);
                ConnectFilters(graph, audioCodec, Filter, type);
                DsUtils.FreeAMMediaType(type);
            }

            return Writer == Filter || ConnectFilters(graph, Filter, Writer) == 0;
        }

        public override void Clear()
        {
            base.Clear();
            videoCodec = audioCodec = null;
        }
    }
}
