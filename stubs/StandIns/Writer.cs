// Stand-in for the multiplexer and file writer Windows would use for a capture file: the mux takes
// any number of streams (a new input appears as each is connected) and gives one byte stream; the
// file writer takes any stream, creates the file it is given when the graph starts and appends the data
// that reaches it.
using System;
using System.IO;
using DirectShowLib;

namespace StandIns
{
    public class MuxFilter : StandInFilter
    {
        public MuxFilter(string name, Guid classId) : this(name, classId, "AVI Out", new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.Avi })
        {
        }

        /// <summary>A muxer whose output gives the type (a byte stream, or an interleaved stream for the DV muxer).</summary>
        public MuxFilter(string name, Guid classId, string output, AMMediaType type) : base(name, classId)
        {
            AddPin("Input 01", PinDirection.Input);
            AddPin(output, PinDirection.Output, type);
        }

        protected internal override void OnInputConnected(StandInPin pin)
        {
            int inputs = Pins.FindAll(p => p.Direction == PinDirection.Input).Count;
            AddPin("Input " + (inputs + 1).ToString("00"), PinDirection.Input);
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

        /// <summary>Appends the data that reaches the writer while the graph runs.</summary>
        protected internal override void Receive(StandInPin input, Sample sample)
        {
            lock (this)
                stream?.Write(sample.Data, 0, sample.Length);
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
