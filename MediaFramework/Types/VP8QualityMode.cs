namespace VisioForge.Types
{
    /// <summary>Speed/quality setting of the VP8 (WebM video) encoder.</summary>
    public enum VP8QualityMode
    {
        Realtime,
        Good,
        Best
    }
}
