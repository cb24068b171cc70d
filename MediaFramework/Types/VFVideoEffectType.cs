namespace VisioForge.Types
{
    /// <summary>Video effect types; the number is the effect type code of the native effects filter (the code stores (int)value).</summary>
    public enum VFVideoEffectType
    {
        // Codes the engine sets by number: 0 text logo, 1 picture logo, 7-12 colour filters, 19 marble, 27 shake down,
        // 30-32 denoise, 33-35 deinterlace. The types below take the free codes.
        LightnessPlus = 2,
        Darkness = 3,
        Contrast = 4,
        SaturationExtended = 5,
        Grayscale = 6,
        Invert = 13
    }
}
