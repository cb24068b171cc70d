namespace VisioForge.Types
{
    /// <summary>File format of a saved frame.</summary>
    public enum VFImageFormat
    {
        BMP,
        JPEG,
        PNG,
        GIF,
        TIFF
    }
}
