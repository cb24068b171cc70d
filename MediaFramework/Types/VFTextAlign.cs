namespace VisioForge.Types
{
    /// <summary>Horizontal alignment of a text logo (stored as its number in the effect).</summary>
    public enum VFTextAlign
    {
        Left,
        Center,
        Right
    }
}
