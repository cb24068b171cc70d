namespace VisioForge.Types
{
    /// <summary>TV system of a custom Windows Media video stream.</summary>
    public enum VFWMVTVSystem
    {
        PAL,
        NTSC
    }
}
