// Stand-in for the DirectShow Stream Buffer Engine interop (time shifting): the source's interface, and
// the Stream Buffer sink, which keeps the name its profile is locked to and takes any number of streams.
// The sink records them in StandIns/Writers.cs; the time-shift player's source (EngineFilters/TimeShift.cs)
// plays the recording back.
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
}
