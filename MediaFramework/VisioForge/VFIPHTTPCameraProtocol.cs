namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>Protocol the network source filter uses to read an IP camera.</summary>
    public enum VFIPHTTPCameraProtocol
    {
        AUTO,
        HTTP,
        RTSP,
        MMS,
        RTMP,
        HTTP_MJPEG,
        MJPEG,
        RTSP_HTTP,
        RTSP_TCP,
        DV_Source
    }
}
