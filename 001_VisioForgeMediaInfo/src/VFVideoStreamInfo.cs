using System.ComponentModel;

namespace VisioForge.MediaInfo
{
    /// <summary>
    /// Class for some info about video stream.
    /// </summary>
    public class VFVideoStreamInfo
    {
        /// <summary>
        /// The aspect W
        /// </summary>
        public int AspectW;

        /// <summary>
        /// The aspect H
        /// </summary>
        public int AspectH;

        /// <summary>
        /// Gets or sets the bitrate.
        /// </summary>
        /// <value>The bitrate.</value>
        public double Bitrate { get; set; }

        /// <summary>
        /// Gets or sets the frame rate.
        /// </summary>
        /// <value>The frame rate.</value>
        public double FrameRate { get; set; }

        /// <summary>
        /// Gets or sets the aspect ratio.
        /// </summary>
        /// <value>The aspect ratio.</value>
        public double AspectRatio { get; set; }

        /// <summary>
        /// Gets or sets the duration MSEC.
        /// </summary>
        /// <value>The duration MSEC.</value>
        public long DurationMSec { get; set; }

        /// <summary>
        /// Gets or sets the codec.
        /// </summary>
        /// <value>The codec.</value>
        [Localizable(false)]
        public string Codec { get; set; }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public string Duration { get; set; }

        /// <summary>
        /// Gets or sets the FourCC.
        /// </summary>
        /// <value>The FourCC.</value>
        public string FourCC { get; set; }

        /// <summary>
        /// Gets or sets the MpegAudioTag.
        /// </summary>
        /// <value>The MpegAudioTag.</value>
        public string MpegAudioTag { get; set; }

        /// <summary>
        /// Gets or sets the aspect ratio string.
        /// </summary>
        /// <value>The aspect ratio string.</value>
        public string AspectRatioStr { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the frames count.
        /// </summary>
        /// <value>The frame count.</value>
        public int FramesCount { get; set; }
    }
}
