namespace VisioForge.Types
{
    /// <summary>Channel mode of the LAME MP3 encoder, in LAME's own order.</summary>
    public enum VFLameChannelsMode
    {
        lcmStereo,
        lcmJoinStereo,
        lcmDualChannels,
        lcmMono
    }
}
