namespace VisioForge.Types
{
    /// <summary>How picture-in-picture sources are laid out; the demo casts its list index to it.</summary>
    public enum VFPIPMode
    {
        Overlay,
        Horizontal,
        Vertical
    }
}
