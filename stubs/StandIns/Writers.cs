// Stand-in for the encoders, multiplexers and writers Windows (and the SDK samples) give a capture
// graph: the WM ASF Writer (writes what reaches its audio and video inputs to its file and keeps the
// network sinks added to it), the DV muxer, WAV Dest, the WebM and MPEG muxers, the MPEG encoders and
// the Stream Buffer sink. No real compression and no real container: encoders pass the samples on,
// muxers join their inputs into one stream, writers append what reaches them.
using System;
using System.Collections.Generic;
using DirectShowLib;
using DirectShowLib.SBE;
using WindowsMediaLib;

namespace StandIns
{
    public static partial class FilterRegistry
    {
        public static readonly Guid AsfWriterClsid = new Guid("7c23220e-55bb-11d3-8b16-00c04fb6bd3d");

        static partial void RegisterWriters()
        {
            Guid legacy = FilterCategory.LegacyAmFilterCategory;
            Add("WM ASF Writer", legacy, AsfWriterClsid, (n, id) => new AsfWriterFilter(n, id));
            Add("DV Muxer", legacy, new Guid("129d7e40-c10d-11d0-afb9-00aa00b67a42"), (n, id) => new MuxFilter(n, id, "Output", new AMMediaType { majorType = MediaType.Interleaved, subType = MediaSubType.dvsd }));
            Add("WAV Dest", legacy, new Guid("83bcaeba-6e6d-4e0e-aa49-66a894ae887c"), (n, id) => new MuxFilter(n, id, "Out", new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.WAVE }));
            Add("WebM Muxer", legacy, new Guid("8dbc9025-5862-4545-b08c-efbd622f9b1a"), (n, id) => new MuxFilter(n, id, "Output", new AMMediaType { majorType = MediaType.Stream }));
            Add("MPEG-2 Multiplexer", legacy, new Guid("b95a4311-5803-4e65-bbde-d7244a7589df"), (n, id) => new MuxFilter(n, id, "Output", new AMMediaType { majorType = MediaType.Stream }));
            Add("Microsoft MPEG-2 Video Encoder", legacy, new Guid("edeae818-c3ec-4e4d-a771-104bcabca3a7"), (n, id) => Codec(n, id, MediaType.Video));
            Add("Microsoft MPEG-2 Audio Encoder", legacy, new Guid("a061fcbc-89a0-4db2-8e8b-d2070daa7077"), (n, id) => Codec(n, id, MediaType.Audio));
            Add("Stream Buffer Sink", legacy, StreamBufferSink.Clsid, (n, id) => new StreamBufferWriter());
        }
    }

    /// <summary>
    /// The WM ASF Writer: one audio and one video input, configured by a profile; appends what reaches
    /// it to its file and keeps the network sinks added to it.
    /// </summary>
    public class AsfWriterFilter : FileWriterFilter, IConfigAsfWriter, IWMWriterAdvanced
    {
        public readonly List<IWMWriterNetworkSink> Sinks = new List<IWMWriterNetworkSink>();

        public AsfWriterFilter(string name, Guid classId) : base(name, classId)
        {
            Pins.Clear();
            AddPin("Audio Input 01", PinDirection.Input, new AMMediaType { majorType = MediaType.Audio });
            AddPin("Video Input 01", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
        }

        /// <summary>The profile the writer was configured with: a WMProfile, or a system profile's Guid.</summary>
        public object Profile { get; private set; }

        public int ConfigureFilterUsingProfileGuid(Guid profileGuid)
        {
            Profile = profileGuid;
            return 0;
        }

        public int ConfigureFilterUsingProfile(object profile)
        {
            if (!(profile is WMProfile))
                return HResults.InvalidArgument;

            Profile = profile;
            return 0;
        }

        public int AddSink(IWMWriterNetworkSink sink)
        {
            if (sink == null)
                return HResults.InvalidArgument;

            lock (Sinks)
                Sinks.Add(sink);
            return 0;
        }

        public int RemoveSink(IWMWriterNetworkSink sink)
        {
            lock (Sinks)
                return Sinks.Remove(sink) ? 0 : HResults.NotFound;
        }
    }

    /// <summary>The Stream Buffer sink: records what reaches it to the file its profile was locked to.</summary>
    public class StreamBufferWriter : StreamBufferSink
    {
        private System.IO.FileStream stream;

        protected internal override void Receive(StandInPin input, Sample sample)
        {
            lock (this)
            {
                if (stream == null && !string.IsNullOrEmpty(FileName))
                    stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                stream?.Write(sample.Data, 0, sample.Length);
            }
        }

        public override int Stop()
        {
            lock (this)
            {
                stream?.Dispose();
                stream = null;
            }
            return base.Stop();
        }
    }
}
