namespace VisioForge.Types
{
    /// <summary>Background shape drawn behind a text logo.</summary>
    public enum VFTextShapeType
    {
        Rectangle,
        Ellipse
    }
}
