namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The engine's network (IP camera) source filter: the stream address and credentials, and direct capture to a file.</summary>
    public interface IVFNetworkSource
    {
        int SetSource(string url, VFIPHTTPCameraProtocol protocol, string username, string password, int width, int height);

        int SetDebug(bool enabled, string fileName);

        int SetDirectCapture(string fileName, bool audio, bool rawStream);

        int StartDirectCapture();

        int StopDirectCapture();
    }
}
