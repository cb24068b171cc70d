// Stand-in for the multiplexer and file writer Windows would use for a capture file: the mux takes
// any number of streams (a new input appears as each is connected); the AVI Mux writes them as a RIFF
// AVI (a strh/strf per stream from its connected type, or its first sample's where the connection has
// no format, the samples as chunks of the movi list, an idx1 index), WAV Dest as a RIFF WAVE, and the
// other muxers join them into one byte stream. The file writer takes any stream, creates the file it is
// given when the graph starts and appends the data that reaches it, or writes it where the sample says
// (the RIFF header and sizes, given again at stop).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib;

namespace StandIns
{
    public class MuxFilter : StandInFilter
    {
        private readonly StandInPin output;
        private AMMediaType[] types;
        private int[] chunks;
        private long[] sizes;
        private MemoryStream index;
        private long data;

        public MuxFilter(string name, Guid classId) : this(name, classId, "AVI Out", new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.Avi })
        {
        }

        /// <summary>A muxer whose output gives the type (a byte stream, or an interleaved stream for the DV muxer).</summary>
        public MuxFilter(string name, Guid classId, string output, AMMediaType type) : base(name, classId)
        {
            AddPin("Input 01", PinDirection.Input);
            this.output = AddPin(output, PinDirection.Output, type);
        }

        private bool Avi => output.MediaTypes[0].subType == MediaSubType.Avi;

        private List<StandInPin> Streams => Pins.FindAll(p => p.Direction == PinDirection.Input && p.ConnectedType != null);

        protected internal override void OnInputConnected(StandInPin pin)
        {
            int inputs = Pins.FindAll(p => p.Direction == PinDirection.Input).Count;
            AddPin("Input " + (inputs + 1).ToString("00"), PinDirection.Input);
        }

        /// <summary>
        /// The AVI Mux and WAV Dest write their header before the first sample that reaches them once the
        /// writer runs, then the samples (AVI: as indexed chunks); the other muxers pass the samples on.
        /// </summary>
        protected internal override void Receive(StandInPin input, Sample sample)
        {
            if (!Avi && output.MediaTypes[0].subType != MediaSubType.WAVE)
            {
                base.Receive(input, sample);
                return;
            }

            lock (this)
            {
                if (State == FilterState.Stopped || (chunks == null && output.Peer?.Owner.State != FilterState.Running))
                    return;
                int stream = Streams.IndexOf(input);
                bool first = chunks == null;
                if (first)
                {
                    types = new AMMediaType[Streams.Count];
                    chunks = new int[types.Length];
                    sizes = new long[types.Length];
                    index = new MemoryStream();
                }

                // A stream's format is its connection's or, where that has none (the stand-in compressors
                // pass the samples on), its first sample's.
                types[stream] = types[stream] ?? (input.ConnectedType.formatPtr != IntPtr.Zero ? input.ConnectedType : sample.Type);
                if (first)
                    Deliver(Header(), -1);
                chunks[stream]++;
                sizes[stream] += sample.Length;
                if (Avi)
                {
                    string id = stream.ToString("00") + (types[stream].majorType == MediaType.Audio ? "wb" : "dc");
                    byte[] chunk = Chunk(id, sample.Data);
                    index.Write(Join(Tag(id), Ints(0x10, (int)data + 4, sample.Length)), 0, 16);
                    data += chunk.Length;
                    Deliver(chunk, -1);
                }
                else
                {
                    data += sample.Length;
                    Deliver(sample);
                }
            }
        }

        /// <summary>Ends the file: the AVI index, then the header with the sizes and counts at the file's start (the graph stops the filters in the order they were added, the mux before its writer).</summary>
        public override int Stop()
        {
            lock (this)
            {
                if (chunks != null)
                {
                    if (Avi)
                        Deliver(Chunk("idx1", index.ToArray()), -1);
                    Deliver(Header(), 0);
                    chunks = null;
                    data = 0;
                }
                return base.Stop();
            }
        }

        /// <summary>
        /// The RIFF header up to the samples, with the sizes and counts so far: for AVI the hdrl list (avih, a
        /// strl for each stream) padded with a JUNK chunk to 2048 bytes, so that it keeps its size as the streams'
        /// formats become known, and the movi list's start; for WAVE the fmt chunk and the data chunk's start.
        /// </summary>
        private byte[] Header()
        {
            List<StandInPin> streams = Streams;
            var hdrl = new List<byte[]> { Tag("hdrl"), null };
            int interval = 0, frames = 0, width = 0, height = 0;
            for (int i = 0; i < streams.Count; i++)
            {
                AMMediaType type = types[i] ?? streams[i].ConnectedType;
                bool audio = type.majorType == MediaType.Audio;
                var wave = audio && type.formatPtr != IntPtr.Zero ? (WaveFormatEx)Marshal.PtrToStructure(type.formatPtr, typeof(WaveFormatEx)) : new WaveFormatEx();
                var video = !audio && type.formatType == FormatType.VideoInfo && type.formatPtr != IntPtr.Zero ? (VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader)) : new VideoInfoHeader();
                int scale = audio ? wave.nBlockAlign : (int)video.AvgTimePerFrame;
                if (!audio && frames == 0)
                {
                    interval = scale;
                    frames = chunks[i];
                    width = video.BmiHeader.Width;
                    height = Math.Abs(video.BmiHeader.Height);
                }
                int length = audio ? (int)(sizes[i] / Math.Max(1, scale)) : chunks[i];
                byte[] strh = Join(Tag(audio ? "auds" : "vids"), Ints(0, 0, 0, 0, scale, audio ? wave.nAvgBytesPerSec : 10000000, 0, length, 0, -1, audio ? scale : 0, 0, 0));
                hdrl.Add(Chunk("LIST", Tag("strl"), Chunk("strh", strh), Chunk("strf", Format(type))));
            }
            hdrl[1] = Chunk("avih", Ints(interval / 10, 0, 0, 0x10, frames, 0, streams.Count, 0, width, height, 0, 0, 0, 0));

            byte[] head = Avi ? Chunk("LIST", hdrl.ToArray()) : Chunk("fmt ", Format(types[0]));
            if (Avi)
                head = Join(head, Chunk("JUNK", new byte[2048 - 12 - head.Length - 8 - 12]));
            byte[] start = Avi ? Join(Tag("LIST"), Ints((int)data + 4), Tag("movi")) : Join(Tag("data"), Ints((int)data));
            int riff = 4 + head.Length + start.Length + (int)data + (Avi ? 8 + (int)index.Length : 0);
            return Join(Tag("RIFF"), Ints(riff), Tag(Avi ? "AVI " : "WAVE"), head, start);
        }

        /// <summary>A type's format block as a RIFF file keeps it: the BITMAPINFOHEADER of a VideoInfo block, a whole WAVEFORMATEX.</summary>
        private static byte[] Format(AMMediaType type)
        {
            int skip = type.formatType == FormatType.VideoInfo ? 48 : 0;
            var block = new byte[Math.Max(0, type.formatSize - skip)];
            if (block.Length > 0)
                Marshal.Copy(type.formatPtr + skip, block, 0, block.Length);
            return block;
        }

        private static byte[] Chunk(string id, params byte[][] parts)
        {
            byte[] content = Join(parts);
            return Join(Tag(id), Ints(content.Length), content, new byte[content.Length & 1]);
        }

        private static byte[] Join(params byte[][] parts)
        {
            var joined = new MemoryStream();
            foreach (byte[] part in parts)
                joined.Write(part, 0, part.Length);
            return joined.ToArray();
        }

        private static byte[] Tag(string id) => Encoding.ASCII.GetBytes(id);

        private static byte[] Ints(params int[] values)
        {
            var bytes = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private void Deliver(byte[] bytes, long position)
        {
            Deliver(new Sample { Data = bytes, Length = bytes.Length, Position = position, Type = output.ConnectedType });
        }
    }

    public class FileWriterFilter : StandInFilter, IFileSinkFilter
    {
        private FileStream stream;

        public FileWriterFilter(string name, Guid classId) : base(name, classId)
        {
            AddPin("in", PinDirection.Input);
        }

        public string FileName { get; private set; }

        public int SetFileName(string fileName, AMMediaType mediaType)
        {
            if (string.IsNullOrEmpty(fileName))
                return HResults.InvalidArgument;
            if (stream != null)
                return HResults.WrongState;

            FileName = fileName;
            return 0;
        }

        public int GetCurFile(out string fileName, AMMediaType mediaType)
        {
            fileName = FileName;
            return FileName == null ? HResults.Fail : 0;
        }

        /// <summary>Appends the data that reaches the writer while the graph runs, or writes it at the sample's position.</summary>
        protected internal override void Receive(StandInPin input, Sample sample)
        {
            lock (this)
            {
                if (stream != null)
                    stream.Position = sample.Position < 0 ? stream.Length : sample.Position;
                stream?.Write(sample.Data, 0, sample.Length);
            }
        }

        public override int Pause()
        {
            Open();
            return base.Pause();
        }

        public override int Run(long start)
        {
            Open();
            return base.Run(start);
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

        private void Open()
        {
            if (stream == null && FileName != null)
                stream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        }
    }
}
