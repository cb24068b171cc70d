namespace VisioForge.Types
{
    /// <summary>Kind of a picture-in-picture source.</summary>
    public enum VFPIPSource
    {
        VideoCaptureDevice,
        ScreenCapture,
        IPCamera
    }
}
