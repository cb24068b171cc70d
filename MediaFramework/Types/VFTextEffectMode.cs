namespace VisioForge.Types
{
    /// <summary>Border effect around the letters of a text logo.</summary>
    public enum VFTextEffectMode
    {
        None,
        Inner,
        Outer,
        InnerAndOuter
    }
}
