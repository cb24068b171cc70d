namespace VisioForge.Types
{
    /// <summary>Kind of video source a capture device is.</summary>
    public enum VFDeviceType
    {
        Usual,
        DV,
        Screen,
        IPCamera
    }
}
