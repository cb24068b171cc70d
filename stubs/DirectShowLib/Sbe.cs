// Stand-in for the DirectShow Stream Buffer Engine interop (time shifting): the sink writes the
// streams it receives to a buffer named by its locked profile, the source plays them back.
using System;
using StandIns;

namespace DirectShowLib.SBE
{
    public interface IStreamBufferSource
    {
        int SetStreamSink(IStreamBufferSink sink);
    }

    /// <summary>The stream buffer sink: takes any stream on its inputs (a new input appears as each is connected).</summary>
    public class StreamBufferSink : StandInFilter, IStreamBufferSink
    {
        public static readonly Guid Clsid = new Guid("2db47ae5-cf39-43c2-b4d6-0cd8d90946f4");

        public StreamBufferSink() : base("StreamBufferSink", Clsid)
        {
            AddPin("Input 1", PinDirection.Input);
        }

        public string FileName { get; private set; }

        public int LockProfile(string fileName)
        {
            if (FileName != null)
                return HResults.Fail;

            FileName = fileName ?? string.Empty;
            return 0;
        }

        protected internal override void OnInputConnected(StandInPin pin)
        {
            AddPin("Input " + (Pins.Count + 1), PinDirection.Input);
        }
    }

    /// <summary>The stream buffer source: gives one output for each stream connected to the sink it is set to.</summary>
    public class StreamBufferSource : StandInFilter, IStreamBufferSource
    {
        public static readonly Guid Clsid = new Guid("c9f5fe02-f851-4eb5-99ee-ad602af1e619");

        public StreamBufferSource() : base("StreamBufferSource", Clsid)
        {
        }

        public int SetStreamSink(IStreamBufferSink sink)
        {
            var standIn = sink as StreamBufferSink;
            if (standIn == null || Pins.Count > 0)
                return HResults.Fail;

            int n = 0;
            foreach (StandInPin input in standIn.Pins)
            {
                if (input.ConnectedType != null)
                    AddPin("Output " + ++n, PinDirection.Output, input.ConnectedType);
            }
            return 0;
        }
    }
}
