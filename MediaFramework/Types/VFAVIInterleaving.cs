namespace VisioForge.Types
{
    /// <summary>How audio and video are interleaved in an AVI file.</summary>
    public enum VFAVIInterleaving
    {
        AVI_NOT_INTERLEAVED
    }
}
