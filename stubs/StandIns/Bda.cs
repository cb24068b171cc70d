// Stand-in for the digital TV (BDA) filters Windows provides: the network provider (tuned through a tune
// request whose locator holds the carrier frequency), the tuner and receiver (pass the transport stream
// on), and the MPEG-2 demultiplexer, whose video and audio outputs give the programme while the graph runs.
using System;
using DirectShowLib;
using DirectShowLib.BDA;

namespace StandIns
{
    public class BdaLocator : ILocator
    {
        public int Frequency = -1;

        public int get_CarrierFrequency(out int frequency)
        {
            frequency = Frequency;
            return 0;
        }

        public int put_CarrierFrequency(int frequency)
        {
            Frequency = frequency;
            return 0;
        }
    }

    public class BdaTuneRequest : ITuneRequest
    {
        public ILocator Locator = new BdaLocator();

        public int get_Locator(out ILocator locator)
        {
            locator = Locator;
            return 0;
        }

        public int put_Locator(ILocator locator)
        {
            Locator = locator;
            return 0;
        }
    }

    /// <summary>The network provider: holds the tune request it was given, and feeds the tuner.</summary>
    public class BdaNetworkProvider : StandInFilter, ITuner
    {
        private BdaTuneRequest request = new BdaTuneRequest();

        public BdaNetworkProvider(string name, Guid classId) : base(name, classId)
        {
            AddPin("Antenna Out", PinDirection.Output, new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.Mpeg2Transport });
        }

        /// <summary>A copy of the current tune request, as the provider gives it.</summary>
        public int get_TuneRequest(out ITuneRequest tuneRequest)
        {
            request.Locator.get_CarrierFrequency(out int frequency);
            var copy = new BdaTuneRequest();
            copy.Locator.put_CarrierFrequency(frequency);
            tuneRequest = copy;
            return 0;
        }

        public int put_TuneRequest(ITuneRequest tuneRequest)
        {
            if (tuneRequest == null || tuneRequest.get_Locator(out ILocator locator) != 0 || locator == null)
                return HResults.InvalidArgument;

            locator.get_CarrierFrequency(out int frequency);
            request = new BdaTuneRequest();
            request.Locator.put_CarrierFrequency(frequency);
            return 0;
        }
    }

    /// <summary>A BDA tuner or receiver: one transport stream in, one out.</summary>
    public class BdaTuner : StandInFilter
    {
        public const string DefaultName = "Stand-in BDA DVB-T Tuner";
        public const string ReceiverName = "Stand-in BDA Digital Capture";
        public static readonly Guid Clsid = new Guid("5b3f8e1a-2c4d-4e6f-8a9b-0c1d2e3f4a51");
        public static readonly Guid ReceiverClsid = new Guid("5b3f8e1a-2c4d-4e6f-8a9b-0c1d2e3f4a52");

        public BdaTuner(string name, Guid classId) : base(name, classId)
        {
            AddPin("Input0", PinDirection.Input, new AMMediaType { majorType = MediaType.Stream });
            AddPin("MPEG2 Transport", PinDirection.Output, new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.Mpeg2Transport });
        }
    }

    /// <summary>The MPEG-2 demultiplexer: a video and an audio output that carry the programme while the graph runs.</summary>
    public class Mpeg2Demultiplexer : SourceFilter
    {
        public Mpeg2Demultiplexer(string name, Guid classId) : base(name, classId)
        {
            AddPin("MPEG-2 Stream", PinDirection.Input, new AMMediaType { majorType = MediaType.Stream });
            var video = new VideoInfoHeader { AvgTimePerFrame = 400000, BmiHeader = new BitmapInfoHeader { Size = 40, Width = 720, Height = 576, Planes = 1, BitCount = 24, ImageSize = 720 * 576 * 3 } };
            AddPin("Video", PinDirection.Output, StandInPin.MakeType(MediaType.Video, MediaSubType.Mpeg2Video, FormatType.VideoInfo, video));
            var audio = new WaveFormatEx { wFormatTag = 1, nChannels = 2, nSamplesPerSec = 48000, wBitsPerSample = 16, nBlockAlign = 4, nAvgBytesPerSec = 192000 };
            AddPin("Audio", PinDirection.Output, StandInPin.MakeType(MediaType.Audio, MediaSubType.Mpeg2Audio, FormatType.WaveEx, audio));
        }
    }
}
