using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The engine's FFMPEG encoder filter: encodes and writes the file itself, video on input 1, audio on input 2.</summary>
    public class DSFFMPEGEncoder : DSBaseFilter
    {
        /// <summary>The engine's FFMPEG encoder filter.</summary>
        public static readonly Guid FFMPEGEncoderClsid = new Guid("54fbf372-c9de-410a-b296-d8414168c1cd");

        private IVFFFMPEGEncoder settings;

        public DSFFMPEGEncoder()
        {
            Name = "FFMPEG Encoder";
        }

        public string FileName { get; set; }

        public VFFFMPEGOutputFormat OutputFormat { get; set; }

        public bool Audio_RecordAudio { get; set; }

        public int VideoBitrate { get; set; }

        public int VideoMinRate { get; set; }

        public int VideoMaxRate { get; set; }

        public int VideoBufferSize { get; set; }

        public int VideoWidth { get; set; }

        public int VideoHeight { get; set; }

        public int AspectRatioW { get; set; }

        public int AspectRatioH { get; set; }

        public bool Interlace { get; set; }

        public VFFFMPEGTVSystem TVSystem { get; set; }

        public int AudioBitrate { get; set; }

        public int AudioChannels { get; set; }

        public int AudioSampleRate { get; set; }

        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, FFMPEGEncoderClsid);
        }

        /// <summary>Gets the filter's settings interface; false when it has none.</summary>
        public bool InitIntf()
        {
            settings = Filter as IVFFFMPEGEncoder;
            return settings != null;
        }

        /// <summary>Connects the pin to input number index (1 video, 2 audio).</summary>
        public int Pin_Connect(IFilterGraph2 graph, int index, IPin pin)
        {
            return ConnectInX(graph, index, pin);
        }

        /// <summary>Hands the output, video and audio settings to the filter and applies them.</summary>
        public void Update()
        {
            if (settings == null)
                return;

            settings.SetOutput(FileName, OutputFormat);
            settings.SetVideo(VideoBitrate, VideoMinRate, VideoMaxRate, VideoBufferSize, VideoWidth, VideoHeight, AspectRatioW, AspectRatioH, Interlace, TVSystem);
            settings.SetAudio(Audio_RecordAudio, AudioBitrate, AudioChannels, AudioSampleRate);
            settings.Update();
        }

        public override void Clear()
        {
            settings = null;
            base.Clear();
        }
    }
}
