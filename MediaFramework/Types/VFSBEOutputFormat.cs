namespace VisioForge.Types
{
    /// <summary>Video format written by the stream buffer (SBE) encoder.</summary>
    public enum VFSBEOutputFormat
    {
        MPEG2
    }
}
