using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The settings interface of the WebM VP8 video encoder filter.</summary>
    public interface IVP8EncoderSettings
    {
        /// <summary>Target bitrate, kbit/s.</summary>
        int TargetBitrate { get; set; }

        VP8QualityMode Deadline { get; set; }

        VP8EndUsageMode EndUsage { get; set; }

        int ThreadCount { get; set; }
    }
}
