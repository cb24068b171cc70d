namespace VisioForge.Types
{
    /// <summary>Draw quality of a text logo.</summary>
    public enum VFTextDrawMode
    {
        SystemDefault,
        HighSpeed,
        HighQuality
    }
}
