namespace VisioForge.Types
{
    /// <summary>Rate control of the Vorbis (WebM audio) encoder.</summary>
    public enum VFVorbisMode
    {
        WebMAudioNormalQuality,
        ABR,
        WebMAudioConstantBitRate
    }
}
