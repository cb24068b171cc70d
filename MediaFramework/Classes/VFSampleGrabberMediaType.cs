namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The media type a sample grabber asks for.</summary>
    public enum VFSampleGrabberMediaType
    {
        PCM,
        RGB24,
        RGB32
    }
}
