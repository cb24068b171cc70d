using System;
using DirectShowLib;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// DV AVI output: the DV video encoder, then for type 1 the DV muxer (video and audio interleaved
    /// in one stream) or for type 2 separate streams, the AVI muxer and the file writer.
    /// </summary>
    public class DSDVEncoder : DSEncoderBase
    {
        /// <summary>DV Video Encoder (Windows).</summary>
        public static readonly Guid DVEncoderClsid = new Guid("13aa3650-bb6f-11d0-afb9-00aa00b67a42");

        /// <summary>DV Muxer (Windows).</summary>
        public static readonly Guid DVMuxClsid = new Guid("129d7e40-c10d-11d0-afb9-00aa00b67a42");

        private IBaseFilter dvEncoder;
        private IBaseFilter dvMux;

        public DSDVEncoder()
        {
            Name = "AVI Mux";
        }

        public string Filename { get; set; }

        /// <summary>Type 2 DV AVI (separate audio stream) instead of type 1 (interleaved).</summary>
        public bool Type2 { get; set; }

        /// <summary>PAL or NTSC DV: gives the frame size.</summary>
        public VFDVVideoFormat VideoFormat { get; set; }

        public bool AudioEnabled { get; set; }

        /// <summary>Connects the video in the DV frame size and ForcedVideoFrameRate.</summary>
        public bool ForceVideoFormat { get; set; }

        public double ForcedVideoFrameRate { get; set; }

        /// <summary>The DV frame width (known after Init).</summary>
        public int ForcedVideoWidth { get; private set; }

        /// <summary>The DV frame height (known after Init).</summary>
        public int ForcedVideoHeight { get; private set; }

        /// <summary>Adds the DV encoder, the DV muxer for type 1, the AVI muxer and the file writer.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            ForcedVideoWidth = 720;
            ForcedVideoHeight = VideoFormat == VFDVVideoFormat.dvf_DVNTSC ? 480 : 576;
            try
            {
                dvEncoder = AddByClsid(graph, DVEncoderClsid, "DV Video Encoder");
                if (!Type2)
                    dvMux = AddByClsid(graph, DVMuxClsid, "DV Mux");
                Filter = AddByClsid(graph, AviMuxClsid, Name);
                AddWriter(graph, Filename);
                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Connects the video to the DV encoder and, for type 1, the encoder to the DV muxer, whose first input is the video.</summary>
        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            AMMediaType type = ForceVideoFormat ? ForcedVideoType(pin, ForcedVideoFrameRate, ForcedVideoWidth, ForcedVideoHeight) : null;
            try
            {
                int hr = ConnectPin(graph, pin, dvEncoder, type);
                return hr != 0 || dvMux == null ? hr : ConnectFilters(graph, dvEncoder, dvMux);
            }
            finally
            {
                DsUtils.FreeAMMediaType(type);
            }
        }

        /// <summary>Connects the audio to the DV muxer (type 1) or to the AVI muxer (type 2).</summary>
        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return AudioEnabled ? ConnectPin(graph, pin, dvMux ?? Filter) : 0;
        }

        /// <summary>Connects the DV muxer (type 1) or the DV encoder (type 2) through the AVI muxer to the file writer.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            int hr = ConnectFilters(graph, dvMux ?? dvEncoder, Filter);
            return hr == 0 && ConnectFilters(graph, Filter, Writer) == 0;
        }

        public override void Clear()
        {
            base.Clear();
            dvEncoder = dvMux = null;
        }
    }
}
