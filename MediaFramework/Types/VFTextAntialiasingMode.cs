namespace VisioForge.Types
{
    /// <summary>Antialiasing of a text logo.</summary>
    public enum VFTextAntialiasingMode
    {
        // Same order as System.Drawing.Text.TextRenderingHint.
        SystemDefault,
        SingleBitPerPixelGridFit,
        SingleBitPerPixel,
        AntiAliasGridFit,
        AntiAlias,
        ClearTypeGridFit
    }
}
