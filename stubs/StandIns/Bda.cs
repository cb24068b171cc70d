// Stand-in for the digital TV (BDA) filters Windows provides: the network provider (tuned through a tune
// request whose locator holds the carrier frequency, and which holds the DVB ONID, TSID and SID; while
// the graph runs it gives the tuner a generated signal), the tuner (packs the signal into 188-byte
// transport stream packets) and receiver (passes them on), and the MPEG-2 demultiplexer, whose video and
// audio outputs give the programme while the graph runs (it does not read the packets).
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

    public class BdaTuneRequest : IDVBTuneRequest
    {
        public ILocator Locator = new BdaLocator();
        public int ONID = -1, TSID = -1, SID = -1;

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

        public int put_ONID(int onid)
        {
            ONID = onid;
            return 0;
        }

        public int put_TSID(int tsid)
        {
            TSID = tsid;
            return 0;
        }

        public int put_SID(int sid)
        {
            SID = sid;
            return 0;
        }

        /// <summary>A copy with a locator of its own, as the network provider keeps and gives a request.</summary>
        public BdaTuneRequest Copy()
        {
            var copy = (BdaTuneRequest)MemberwiseClone();
            Locator.get_CarrierFrequency(out int frequency);
            copy.Locator = new BdaLocator { Frequency = frequency };
            return copy;
        }
    }

    /// <summary>The network provider: holds the tune request it was given, and feeds the tuner.</summary>
    public class BdaNetworkProvider : SourceFilter, ITuner
    {
        private BdaTuneRequest request = new BdaTuneRequest();

        public BdaNetworkProvider(string name, Guid classId) : base(name, classId)
        {
            AddPin("Antenna Out", PinDirection.Output, new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.Mpeg2Transport });
        }

        /// <summary>A copy of the current tune request, as the provider gives it.</summary>
        public int get_TuneRequest(out ITuneRequest tuneRequest)
        {
            tuneRequest = request.Copy();
            return 0;
        }

        public int put_TuneRequest(ITuneRequest tuneRequest)
        {
            if (!(tuneRequest is BdaTuneRequest given) || given.Locator == null)
                return HResults.InvalidArgument;

            request = given.Copy();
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

        private int counter;

        public BdaTuner(string name, Guid classId) : base(name, classId)
        {
            AddPin("Input0", PinDirection.Input, new AMMediaType { majorType = MediaType.Stream });
            AddPin("MPEG2 Transport", PinDirection.Output, new AMMediaType { majorType = MediaType.Stream, subType = MediaSubType.Mpeg2Transport });
        }

        /// <summary>The tuner packs the signal into transport stream packets (sync byte, PID 0x100, continuity counter, 184 bytes of payload); the receiver passes them on.</summary>
        protected internal override void Receive(StandInPin input, Sample sample)
        {
            if (ClassId != Clsid)
            {
                base.Receive(input, sample);
                return;
            }

            var packets = new byte[(sample.Length + 183) / 184 * 188];
            for (int i = 0, o = 0; i < sample.Length; i += 184, o += 188)
            {
                packets[o] = 0x47;
                packets[o + 1] = 0x01;
                packets[o + 3] = (byte)(0x10 | (counter++ & 0x0F));
                Buffer.BlockCopy(sample.Data, i, packets, o + 4, Math.Min(184, sample.Length - i));
            }

            Deliver(new Sample { Data = packets, Length = packets.Length, Start = sample.Start, Stop = sample.Stop, Type = sample.Type });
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

        /// <summary>The packets stop here: the outputs give the programme themselves.</summary>
        protected internal override void Receive(StandInPin input, Sample sample)
        {
        }
    }
}
