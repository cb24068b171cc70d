using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>MPEG output through the Microsoft MPEG video and audio encoders, an MPEG muxer and the file writer.</summary>
    public class DSMSMPEGEncoder : DSEncoderBase
    {
        /// <summary>Microsoft MPEG-2 Video Encoder.</summary>
        public static readonly Guid VideoEncoderClsid = new Guid("edeae818-c3ec-4e4d-a771-104bcabca3a7");

        /// <summary>Microsoft MPEG-2 Audio Encoder.</summary>
        public static readonly Guid AudioEncoderClsid = new Guid("a061fcbc-89a0-4db2-8e8b-d2070daa7077");

        /// <summary>MPEG program stream muxer.</summary>
        public static readonly Guid MuxClsid = new Guid("b95a4311-5803-4e65-bbde-d7244a7589df");

        private IBaseFilter videoEncoder;
        private IBaseFilter audioEncoder;

        public DSMSMPEGEncoder()
        {
            Name = "MPEG Muxer";
        }

        public string FileName { get; set; }

        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                videoEncoder = AddByClsid(graph, VideoEncoderClsid, "MPEG Video Encoder");
                audioEncoder = AddByClsid(graph, AudioEncoderClsid, "MPEG Audio Encoder");
                Filter = AddByClsid(graph, MuxClsid, Name);
                AddWriter(graph, FileName);
                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Connects the pin to the video (index 1) or audio (index 2) encoder.</summary>
        public int Pin_Connect(IFilterGraph2 graph, int index, IPin pin)
        {
            return ConnectPin(graph, pin, index == 1 ? videoEncoder : audioEncoder);
        }

        /// <summary>Connects the connected encoders to the muxer and the muxer to the file writer.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            int hr = ConnectFilters(graph, videoEncoder, Filter);
            if (audioEncoder != null && DSHelper.GetPin(audioEncoder, PinDirection.Input).ConnectedTo(out _) == 0)
                hr |= ConnectFilters(graph, audioEncoder, Filter);
            return hr == 0 && ConnectFilters(graph, Filter, Writer) == 0;
        }

        public override void Clear()
        {
            base.Clear();
            videoEncoder = audioEncoder = null;
        }
    }
}
