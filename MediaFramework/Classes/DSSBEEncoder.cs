using System;
using DirectShowLib;
using DirectShowLib.SBE;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// Stream Buffer Engine recording: the video (and audio) encoder feed the Stream Buffer sink,
    /// which records under RegKeyName; Start locks its profile to FileName, the playback source reads it.
    /// </summary>
    public class DSSBEEncoder : DSEncoderBase
    {
        /// <summary>Stream Buffer Sink (Windows).</summary>
        public static readonly Guid StreamBufferSinkClsid = new Guid("2db47ae5-cf39-43c2-b4d6-0cd8d90946f4");

        private IBaseFilter videoCodec;
        private IBaseFilter audioCodec;
        private IStreamBufferSink sink;

        public DSSBEEncoder()
        {
            Name = "Stream Buffer Sink";
            RegKeyName = @"SOFTWARE\StreamBuffer\" + Guid.NewGuid().ToString("B");
        }

        public string FileName { get; set; }

        /// <summary>The registry key the sink and the playback source share.</summary>
        public string RegKeyName { get; set; }

        public string VideoCodec { get; set; }

        public VFSBEOutputFormat VideoSBEFormat { get; set; }

        public bool AudioEnabled { get; set; }

        /// <summary>The audio goes to the sink as it is, not through AudioCodec.</summary>
        public bool AudioSBEEnabled { get; set; }

        public string AudioCodec { get; set; }

        /// <summary>Adds the encoders and the Stream Buffer sink.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                videoCodec = AddByName(graph, VideoCodec, FilterCategory.VideoCompressorCategory) ?? AddByName(graph, VideoCodec, FilterCategory.LegacyAmFilterCategory);
                if (AudioEnabled && !AudioSBEEnabled)
                    audioCodec = AddByName(graph, AudioCodec, FilterCategory.AudioCompressorCategory);
                Filter = AddByClsid(graph, StreamBufferSinkClsid, Name);
                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>True once InitIntf found the sink's IStreamBufferSink.</summary>
        public bool IntfAvailable => sink != null;

        /// <summary>Gets the sink's IStreamBufferSink; false when it has none.</summary>
        public bool InitIntf()
        {
            sink = Filter as IStreamBufferSink;
            return sink != null;
        }

        /// <summary>Connects the pin to the video (index 1) or audio (index 2) path.</summary>
        public int Pin_Connect(IFilterGraph2 graph, int index, IPin pin)
        {
            return ConnectPin(graph, pin, (index == 1 ? videoCodec : audioCodec) ?? Filter);
        }

        /// <summary>Connects the encoders to the sink.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            int hr = videoCodec != null ? ConnectFilters(graph, videoCodec, Filter) : 0;
            if (audioCodec != null)
                hr |= ConnectFilters(graph, audioCodec, Filter);
            return hr == 0;
        }

        /// <summary>Locks the sink's profile to FileName, before the graph runs.</summary>
        public int Start()
        {
            return sink == null ? unchecked((int)0x80004003) : sink.LockProfile(FileName);
        }

        /// <summary>Ends the recording: takes the filters out of the graph.</summary>
        public void Stop()
        {
            Clear();
        }

        public override void Clear()
        {
            base.Clear();
            videoCodec = audioCodec = null;
            sink = null;
        }
    }
}
