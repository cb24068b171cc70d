namespace VisioForge.Types
{
    /// <summary>Camera control flags; same numbers as DirectShow's CameraControlFlags (the code casts between them).</summary>
    public enum VFCameraControlFlags
    {
        None = 0,
        Auto = 1,
        Manual = 2
    }
}
