namespace VisioForge.Types
{
    /// <summary>Mirroring of a text logo.</summary>
    public enum VFTextFlipMode
    {
        None,
        X,
        Y,
        XAndY
    }
}
