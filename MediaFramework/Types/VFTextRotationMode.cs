namespace VisioForge.Types
{
    /// <summary>Rotation of a text logo.</summary>
    public enum VFTextRotationMode
    {
        None,
        Angle90,
        Angle180,
        Angle270
    }
}
