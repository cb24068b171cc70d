// Stand-ins for the encoder filters whose settings interfaces the engine declares: the LAME MP3
// encoder, the WebM VP8 and Vorbis encoders (they keep their settings and pass the samples on: no
// real compression), the engine's FFMPEG encoder (writes what reaches its video and audio inputs to
// the file it is given) and its RTSP server sink (while the graph runs it listens on the port, on
// 127.0.0.1 only, and sends the samples that reach it to each client that connected, through the
// shared StandIns/LoopbackServer.cs).
using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace StandIns.EngineFilters
{
    public static partial class Registration
    {
        static partial void RegisterEncoders()
        {
            Guid legacy = FilterCategory.LegacyAmFilterCategory;
            FilterRegistry.Add("LAME Audio Encoder", legacy, new Guid("0b01ccf0-b888-4f45-867c-739b627d3777"), (n, id) => Coder(new LameEncoderFilter(n, id), MediaType.Audio));
            FilterRegistry.Add("WebM VP8 Encoder", legacy, new Guid("dab3fcae-d080-47ce-b91e-97c0ac188abf"), (n, id) => Coder(new VP8EncoderFilter(n, id), MediaType.Video));
            FilterRegistry.Add("Vorbis Encoder", legacy, new Guid("afaf0ca4-880d-4bdc-81fe-aa583cbf7741"), (n, id) => Coder(new VorbisEncoderFilter(n, id), MediaType.Audio));
            FilterRegistry.Add("FFMPEG Encoder", legacy, new Guid("54fbf372-c9de-410a-b296-d8414168c1cd"), (n, id) => new FFMPEGEncoderFilter(n, id));
            FilterRegistry.Add("RTSP Sink", legacy, new Guid("9187b6be-b228-414e-99ef-2c02c9715d2f"), (n, id) => new RTSPSinkFilter(n, id));
        }

        private static StandInFilter Coder(StandInFilter filter, Guid majorType)
        {
            filter.AddPin("Input", PinDirection.Input, new AMMediaType { majorType = majorType });
            filter.AddPin("Output", PinDirection.Output, new AMMediaType { majorType = majorType });
            return filter;
        }
    }

    public class LameEncoderFilter : StandInFilter, ILameEncoderSettings
    {
        public LameEncoderFilter(string name, Guid classId) : base(name, classId)
        {
        }

        public int CBRBitrate { get; set; }
        public bool VBRMode { get; set; }
        public int VBRMinBitrate { get; set; }
        public int VBRMaxBitrate { get; set; }
        public int VBRQuality { get; set; }
        public int EncodingQuality { get; set; }
        public int SampleRate { get; set; }
        public VFLameChannelsMode ChannelsMode { get; set; }
        public bool ForceMono { get; set; }
        public bool Copyright { get; set; }
        public bool Original { get; set; }
        public bool CrcProtected { get; set; }
        public bool DisableShortBlocks { get; set; }
        public bool EnableXingVBRTag { get; set; }
        public bool KeepAllFrequencies { get; set; }
        public bool ModeFixed { get; set; }
        public bool StrictIsoCompliance { get; set; }
        public bool StrictlyEnforceVBRMinBitrate { get; set; }
        public bool VoiceEncodingMode { get; set; }
    }

    public class VP8EncoderFilter : StandInFilter, IVP8EncoderSettings
    {
        public VP8EncoderFilter(string name, Guid classId) : base(name, classId)
        {
        }

        public int TargetBitrate { get; set; }
        public VP8QualityMode Deadline { get; set; }
        public VP8EndUsageMode EndUsage { get; set; }
        public int ThreadCount { get; set; }
    }

    public class VorbisEncoderFilter : StandInFilter, IVorbisEncoderSettings
    {
        public VorbisEncoderFilter(string name, Guid classId) : base(name, classId)
        {
        }

        public VFVorbisMode Mode { get; set; }
        public int Quality { get; set; }
        public int AvgBitrate { get; set; }
        public int MinBitrate { get; set; }
        public int MaxBitrate { get; set; }
    }

    /// <summary>The FFMPEG encoder: video on input 1, audio on input 2; writes both to the file set by SetOutput.</summary>
    public class FFMPEGEncoderFilter : FileWriterFilter, IVFFFMPEGEncoder
    {
        public FFMPEGEncoderFilter(string name, Guid classId) : base(name, classId)
        {
            Pins.Clear();
            AddPin("Video", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
            AddPin("Audio", PinDirection.Input, new AMMediaType { majorType = MediaType.Audio });
        }

        public VFFFMPEGOutputFormat Format { get; private set; }

        public int SetOutput(string fileName, VFFFMPEGOutputFormat format)
        {
            Format = format;
            return SetFileName(fileName, null);
        }

        public int SetVideo(int bitrate, int minRate, int maxRate, int bufferSize, int width, int height, int aspectRatioW, int aspectRatioH, bool interlace, VFFFMPEGTVSystem tvSystem) => 0;

        public int SetAudio(bool enabled, int bitrate, int channels, int sampleRate) => 0;

        public int Update() => FileName == null ? HResults.Fail : 0;
    }

    /// <summary>The RTSP server sink: one input per stream; serves what reaches it to the clients on 127.0.0.1:Port.</summary>
    public class RTSPSinkFilter : StandInFilter, IVFRTSPSink
    {
        private readonly LoopbackServer server = new LoopbackServer();

        public RTSPSinkFilter(string name, Guid classId) : base(name, classId)
        {
            AddPin("Input 1", PinDirection.Input);
        }

        public int Port { get; set; }

        protected override void OnInputConnected(StandInPin pin)
        {
            AddPin("Input " + (Pins.Count + 1), PinDirection.Input);
        }

        public override int Run(long start)
        {
            if (Port > 0)
                server.Start(Port);
            return base.Run(start);
        }

        public override int Stop()
        {
            server.Stop();
            return base.Stop();
        }

        protected override void Receive(StandInPin input, Sample sample)
        {
            server.Send(sample.Data, sample.Length);
        }
    }
}
