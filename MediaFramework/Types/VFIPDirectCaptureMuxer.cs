namespace VisioForge.Types
{
    /// <summary>How an IP camera stream is written when it is captured directly.</summary>
    public enum VFIPDirectCaptureMuxer
    {
        asf_mux,
        raw_stream
    }
}
