namespace VisioForge.Types
{
    /// <summary>Interpolation used when resizing video.</summary>
    public enum VFResizeMode
    {
        // The demo's rm* names stand beside the engine's.
        NearestNeighbor,
        rmFast = NearestNeighbor,
        Bilinear,
        rmBilinear = Bilinear,
        Bicubic,
        rmBicubic = Bicubic,
        SuperSampling,
        rmSuperSampling = SuperSampling
    }
}
