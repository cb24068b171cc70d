namespace VisioForge.Types
{
    /// <summary>Rate control of the VP8 (WebM video) encoder.</summary>
    public enum VP8EndUsageMode
    {
        // Latest (the engine's default) is the demo's first choice, Automatic.
        Automatic,
        Latest = Automatic,
        ConstantBitRate,
        VariableBitRate
    }
}
