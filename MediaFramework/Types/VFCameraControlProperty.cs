namespace VisioForge.Types
{
    /// <summary>Camera control properties; same numbers as DirectShow's CameraControlProperty.</summary>
    public enum VFCameraControlProperty
    {
        Pan = 0,
        Tilt = 1,
        Roll = 2,
        Zoom = 3,
        Exposure = 4,
        Iris = 5,
        Focus = 6
    }
}
