// Stand-in for the Stream Buffer Source the time-shift player plays back with: set to a sink it gives an
// output for each stream connected to the sink; loaded from the recording's name it gives its video and
// audio; while the player graph runs it pushes them (generated) to the renderers.
using System;
using DirectShowLib;
using DirectShowLib.SBE;

namespace StandIns.EngineFilters
{
    public class TimeShiftSource : SourceFilter, IStreamBufferSource, IFileSourceFilter
    {
        private string fileName;

        public TimeShiftSource(string name, Guid classId) : base(name, classId)
        {
        }

        public int SetStreamSink(IStreamBufferSink sink)
        {
            var standIn = sink as StandInFilter;
            if (standIn == null || Pins.Count > 0)
                return HResults.Fail;

            foreach (StandInPin input in standIn.Pins.FindAll(p => p.ConnectedType != null))
                AddPin("Output " + (Pins.Count + 1), PinDirection.Output, input.ConnectedType);
            return 0;
        }

        public int Load(string fileName, AMMediaType mediaType)
        {
            if (string.IsNullOrEmpty(fileName) || Pins.Count > 0)
                return HResults.InvalidArgument;

            this.fileName = fileName;
            AddPin("DVR Out - 1", PinDirection.Output, Frames.VideoType(320, 240, 24, FrameRate));
            var audio = new WaveFormatEx { wFormatTag = 1, nChannels = 2, nSamplesPerSec = 44100, wBitsPerSample = 16, nBlockAlign = 4, nAvgBytesPerSec = 176400 };
            AddPin("DVR Out - 2", PinDirection.Output, StandInPin.MakeType(MediaType.Audio, MediaSubType.PCM, FormatType.WaveEx, audio));
            return 0;
        }

        public int GetCurFile(out string fileName, AMMediaType mediaType)
        {
            fileName = this.fileName;
            return fileName == null ? HResults.Fail : 0;
        }
    }
}
