using VisioForge.MediaInfo.Resources;

namespace VisioForge.MediaInfo
{
    /// <summary>
    /// Class for some info about audio stream.
    /// </summary>
    public class VFAudioStreamInfo
    {
        /// <summary>
        /// Gets or sets audio bitrate.
        /// </summary>
        /// <value>The bitrate.</value>
        public int Bitrate { get; set; }

        /// <summary>
        /// Gets or sets number of audio channels.
        /// </summary>
        /// <value>The channels.</value>
        public int Channels { get; set; }

        /// <summary>
        /// Gets or sets audio sample rate.
        /// </summary>
        /// <value>The samplerate.</value>
        public int SampleRate { get; set; }

        /// <summary>
        /// Gets or sets avg bytes per second.
        /// </summary>
        /// <value>The BPS.</value>
        public int BPS { get; set; }

        /// <summary>
        /// Gets or sets audio codec.
        /// </summary>
        /// <value>The codec.</value>
        public string Codec { get; set; }

        /// <summary>
        /// Gets or sets audio codec info.
        /// </summary>
        /// <value>The codec info.</value>
        public string CodecInfo { get; set; }

        /// <summary>
        /// Gets or sets duration of the stream as formatted string.
        /// </summary>
        /// <value>The duration.</value>
        public string Duration { get; set; }

        /// <summary>
        /// Gets or sets duration of the stream in msec.
        /// </summary>
        /// <value>The duration MSEC.</value>
        public long DurationMSec { get; set; }
    }
}
