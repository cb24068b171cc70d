namespace VisioForge.Types
{
    /// <summary>Direction of a text logo's colour gradient.</summary>
    public enum VFTextGradientMode
    {
        // Same order as System.Drawing.Drawing2D.LinearGradientMode.
        Horizontal,
        Vertical,
        ForwardDiagonal,
        BackwardDiagonal
    }
}
