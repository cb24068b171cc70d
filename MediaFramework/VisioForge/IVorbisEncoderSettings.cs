using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The settings interface of the Vorbis audio encoder filter.</summary>
    public interface IVorbisEncoderSettings
    {
        VFVorbisMode Mode { get; set; }

        int Quality { get; set; }

        int AvgBitrate { get; set; }

        int MinBitrate { get; set; }

        int MaxBitrate { get; set; }
    }
}
