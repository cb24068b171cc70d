using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>RTSP streaming: the chosen video and audio codecs feed the engine's RTSP server sink.</summary>
    public class DSRTSPStreamer : DSEncoderBase
    {
        /// <summary>The engine's RTSP server sink filter.</summary>
        public static readonly Guid RTSPSinkClsid = new Guid("9187b6be-b228-414e-99ef-2c02c9715d2f");

        private IBaseFilter videoCodec;
        private IBaseFilter audioCodec;
        private IVFRTSPSink sink;

        public DSRTSPStreamer()
        {
            Name = "RTSP Sink";
        }

        public bool VideoEnabled { get; set; }

        public string VideoCodec { get; set; }

        /// <summary>The video codec is a DirectShow filter (not from the compressor category).</summary>
        public bool VideoCodecCategory { get; set; }

        /// <summary>The same as VideoCodecCategory.</summary>
        public bool VideoDS
        {
            get => VideoCodecCategory;
            set => VideoCodecCategory = value;
        }

        public bool AudioEnabled { get; set; }

        public string AudioCodec { get; set; }

        /// <summary>The audio codec is a DirectShow filter (not from the compressor category).</summary>
        public bool AudioCodecCategory { get; set; }

        /// <summary>The same as AudioCodecCategory.</summary>
        public bool AudioDS
        {
            get => AudioCodecCategory;
            set => AudioCodecCategory = value;
        }

        public int Port { get; set; }

        /// <summary>The same as Port.</summary>
        public int NetworkPort
        {
            get => Port;
            set => Port = value;
        }

        /// <summary>Adds the codecs of the enabled streams and the RTSP sink.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                if (VideoEnabled)
                    videoCodec = AddCodec(graph, VideoCodec, VideoCodecCategory, FilterCategory.VideoCompressorCategory);
                if (AudioEnabled)
                    audioCodec = AddCodec(graph, AudioCodec, AudioCodecCategory, FilterCategory.AudioCompressorCategory);
                Filter = AddByClsid(graph, RTSPSinkClsid, Name);
                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Gets the sink's settings interface; false when it has none.</summary>
        public bool InitIntf()
        {
            sink = Filter as IVFRTSPSink;
            return sink != null;
        }

        /// <summary>Hands the port to the sink.</summary>
        public void ApplyParams()
        {
            if (sink != null)
                sink.Port = Port;
        }

        /// <summary>The same as ApplyParams.</summary>
        public void Apply()
        {
            ApplyParams();
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, videoCodec ?? Filter);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, audioCodec ?? Filter);
        }

        /// <summary>Connects the codecs to the sink, in the builder's graph.</summary>
        public bool Build(ICaptureGraphBuilder2 builder)
        {
            if (builder.GetFiltergraph(out IGraphBuilder graph) != 0)
                return false;

            int hr = videoCodec != null ? ConnectFilters(graph, videoCodec, Filter) : 0;
            if (audioCodec != null)
                hr |= ConnectFilters(graph, audioCodec, Filter);
            return hr == 0;
        }

        public override void Clear()
        {
            base.Clear();
            videoCodec = audioCodec = null;
            sink = null;
        }
    }
}
