// Stand-in for the encoders, multiplexers and writers Windows (and the SDK samples) give a capture
// graph: the WM ASF Writer (writes what reaches its audio and video inputs to its file and sends it to
// the network sinks added to it), the DV muxer, WAV Dest (writes a RIFF WAVE, Writer.cs), the WebM and
// MPEG muxers, the MPEG encoders and the Stream Buffer sink (records its streams' types and samples,
// which the time-shift player reads back). No real compression: encoders pass the samples on, the
// other muxers join their inputs into one stream, writers append what reaches them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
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
    /// it to its file and sends it to the network sinks added to it.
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

        /// <summary>Writes the data to the file, and sends it to the network sinks' clients.</summary>
        protected internal override void Receive(StandInPin input, Sample sample)
        {
            base.Receive(input, sample);
            lock (Sinks)
                Sinks.ForEach(s => (s as WMWriterNetworkSink)?.Send(sample.Data, sample.Length));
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

    /// <summary>
    /// The Stream Buffer sink: records what reaches it to the file its profile was locked to, in a plain
    /// layout of its own: the number of streams and each one's media type (major type, subtype, format
    /// type, format block), then each sample: its stream's number, start and stop times, length and data.
    /// </summary>
    public class StreamBufferWriter : StreamBufferSink
    {
        private BinaryWriter writer;

        protected internal override void Receive(StandInPin input, Sample sample)
        {
            lock (this)
            {
                List<StandInPin> streams = Pins.FindAll(p => p.ConnectedType != null);
                if (writer == null && !string.IsNullOrEmpty(FileName))
                {
                    writer = new BinaryWriter(new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read));
                    writer.Write(streams.Count);
                    foreach (StandInPin pin in streams)
                    {
                        AMMediaType type = pin.ConnectedType;
                        var format = new byte[type.formatPtr == IntPtr.Zero ? 0 : type.formatSize];
                        if (format.Length > 0)
                            Marshal.Copy(type.formatPtr, format, 0, format.Length);
                        writer.Write(type.majorType.ToByteArray());
                        writer.Write(type.subType.ToByteArray());
                        writer.Write(type.formatType.ToByteArray());
                        writer.Write(format.Length);
                        writer.Write(format);
                    }
                }
                if (writer == null)
                    return;

                writer.Write(streams.IndexOf(input));
                writer.Write(sample.Start);
                writer.Write(sample.Stop);
                writer.Write(sample.Length);
                writer.Write(sample.Data, 0, sample.Length);
            }
        }

        public override int Stop()
        {
            lock (this)
            {
                writer?.Dispose();
                writer = null;
            }
            return base.Stop();
        }

        /// <summary>Reads a recording: its streams' media types, and its samples with their streams' numbers.</summary>
        public static void Read(string fileName, List<AMMediaType> types, List<KeyValuePair<int, Sample>> samples)
        {
            using (var reader = new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                for (int count = reader.ReadInt32(); types.Count < count;)
                {
                    var type = new AMMediaType { majorType = new Guid(reader.ReadBytes(16)), subType = new Guid(reader.ReadBytes(16)), formatType = new Guid(reader.ReadBytes(16)) };
                    byte[] format = reader.ReadBytes(reader.ReadInt32());
                    type.formatSize = format.Length;
                    if (format.Length > 0)
                    {
                        type.formatPtr = Marshal.AllocCoTaskMem(format.Length);
                        Marshal.Copy(format, 0, type.formatPtr, format.Length);
                    }
                    types.Add(type);
                }
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    int stream = reader.ReadInt32();
                    var sample = new Sample { Start = reader.ReadInt64(), Stop = reader.ReadInt64(), Type = types[stream] };
                    sample.Data = reader.ReadBytes(reader.ReadInt32());
                    sample.Length = sample.Data.Length;
                    samples.Add(new KeyValuePair<int, Sample>(stream, sample));
                }
            }
        }
    }
}
