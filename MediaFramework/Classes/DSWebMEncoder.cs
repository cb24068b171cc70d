/*
 * Places a WebM encoding chain into a DirectShow graph: a VP8 video encoder, an optional Vorbis
 * audio encoder, the WebM muxer and a file writer. The calls go in order. Init adds the filters,
 * InitIntf passes the settings through the encoders' settings interfaces, ConnectVideoIn and
 * ConnectAudioIn attach upstream pins, and Build links the encoders to the muxer and the muxer to
 * the writer. The encoder references are held between these calls and dropped by Clear. The WebM_,
 * FilenameWebM and Audio_RecordAudio properties are aliases that read and write the same values as
 * the plain ones.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>WebM output: the VP8 video encoder, the Vorbis audio encoder, the WebM muxer and the file writer.</summary>
    public class DSWebMEncoder : DSEncoderBase
    {
        /// <summary>WebM Muxer (third-party filter).</summary>
        public static readonly Guid WebMMuxClsid = new Guid("8dbc9025-5862-4545-b08c-efbd622f9b1a");

        /// <summary>WebM VP8 Encoder (third-party filter).</summary>
        public static readonly Guid VP8EncoderClsid = new Guid("dab3fcae-d080-47ce-b91e-97c0ac188abf");

        /// <summary>Vorbis Encoder (third-party filter).</summary>
        public static readonly Guid VorbisEncoderClsid = new Guid("afaf0ca4-880d-4bdc-81fe-aa583cbf7741");

        /// <summary>
        /// Set by Init and null before it and after Clear; audioEncoder also stays null when
        /// AudioEnabled was false at Init time.
        /// </summary>
        private IBaseFilter videoEncoder;
        private IBaseFilter audioEncoder;

        public DSWebMEncoder()
        {
            // Name is also the name the muxer filter gets in the graph.
            Name = "WebM Muxer";
        }

        public string Filename { get; set; }

        /// <summary>The same as Filename.</summary>
        public string FilenameWebM
        {
            get => Filename;
            set => Filename = value;
        }

        /// <summary>
        /// Read by Init: the Vorbis encoder is added only when this is true at that moment.
        /// </summary>
        public bool AudioEnabled { get; set; }

        /// <summary>The same as AudioEnabled.</summary>
        public bool Audio_RecordAudio
        {
            get => AudioEnabled;
            set => AudioEnabled = value;
        }

        /// <summary>Video bitrate, kbit/s.</summary>
        public int VideoBitrate { get; set; }

        public int WebM_Bitrate
        {
            get => VideoBitrate;
            set => VideoBitrate = value;
        }

        public VP8QualityMode VideoMode { get; set; }

        public VP8QualityMode WebM_Mode
        {
            get => VideoMode;
            set => VideoMode = value;
        }

        public VP8EndUsageMode VideoEndUsage { get; set; }

        public VP8EndUsageMode WebM_EndUsage
        {
            get => VideoEndUsage;
            set => VideoEndUsage = value;
        }

        public int VideoThreadCount { get; set; }

        public int WebM_Threads
        {
            get => VideoThreadCount;
            set => VideoThreadCount = value;
        }

        /// <summary>
        /// These audio values reach the encoder only through InitIntf, and only when an audio
        /// encoder was added.
        /// </summary>
        public VFVorbisMode AudioMode { get; set; }

        public int AudioQuality { get; set; }

        public int AudioAvgBitRate { get; set; }

        public int AudioMinBitRate { get; set; }

        public int AudioMaxBitRate { get; set; }

        /// <summary>Sets the Vorbis quality.</summary>
        public void SetAudioQuality(int quality)
        {
            // Takes effect at the next InitIntf, like setting AudioQuality directly.
            AudioQuality = quality;
        }

        /// <summary>Adds the encoders, the muxer and the file writer.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            // Any failure while adding a filter clears what was built and returns false instead of
            // throwing.
            try
            {
                videoEncoder = AddByClsid(graph, VP8EncoderClsid, "VP8 Encoder");
                if (AudioEnabled)
                    audioEncoder = AddByClsid(graph, VorbisEncoderClsid, "Vorbis Encoder");
                // The muxer is kept in the base Filter field, which Build connects to Writer.
                Filter = AddByClsid(graph, WebMMuxClsid, Name);
                AddWriter(graph, Filename);
                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Hands the settings to the encoders through their settings interfaces.</summary>
        public bool InitIntf()
        {
            // Returns false when the VP8 filter is missing or lacks the settings interface, and
            // the audio settings are then not applied.
            var video = videoEncoder as IVP8EncoderSettings;
            if (video == null)
                return false;

            video.TargetBitrate = VideoBitrate;
            video.Deadline = VideoMode;
            video.EndUsage = VideoEndUsage;
            video.ThreadCount = VideoThreadCount;

            // Without an audio encoder, applying the video settings alone counts as success.
            if (audioEncoder == null)
                return true;

            var audio = audioEncoder as IVorbisEncoderSettings;
            if (audio == null)
                return false;

            audio.Mode = AudioMode;
            audio.Quality = AudioQuality;
            audio.AvgBitrate = AudioAvgBitRate;
            audio.MinBitrate = AudioMinBitRate;
            audio.MaxBitrate = AudioMaxBitRate;
            return true;
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, videoEncoder);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, audioEncoder);
        }

        /// <summary>Connects the encoders to the muxer and the muxer to the file writer.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            // Results are OR-ed, so any nonzero result fails. The muxer-to-writer link is
            // attempted only if the encoder links succeeded.
            int hr = ConnectFilters(graph, videoEncoder, Filter);
            if (audioEncoder != null)
                hr |= ConnectFilters(graph, audioEncoder, Filter);
            return hr == 0 && ConnectFilters(graph, Filter, Writer) == 0;
        }

        public override void Clear()
        {
            // Base cleanup runs first, then both encoder references are dropped so a later Init
            // starts fresh.
            base.Clear();
            videoEncoder = audioEncoder = null;
        }
    }
}
