namespace VisioForge.Types
{
    /// <summary>GPU (OpenCL) video effects.</summary>
    public enum VFOpenCLEffectType
    {
        Brightness,
        Grayscale,
        Invert
    }
}
