namespace VisioForge.Types
{
    /// <summary>Rate control of a custom Windows Media stream.</summary>
    public enum VFWMVStreamMode
    {
        CBR,
        VBRQuality,
        VBRBitrate,
        VBRPeakBitrate
    }
}
