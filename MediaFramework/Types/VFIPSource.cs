namespace VisioForge.Types
{
    /// <summary>Kind of IP camera stream.</summary>
    public enum VFIPSource
    {
        // The engine switches on these in two places: the main IP source (MJPEG, MJPEG_FFMPEG, ASF_RTSP, H264_RTSP,
        // DVSINPUT) and the picture-in-picture IP source (Auto, HTTP, RTSP, MMS, RTMP). The demo's names (two lists for
        // the same combo box) join the engine's by the protocol they name.
        Auto,
        HTTP,
        MJPEG = HTTP,
        AxisMJPG = HTTP,
        AxisMJPGAlt = HTTP,
        AxisMJPGNoAudio = HTTP,
        HTTP_WEBCAM = HTTP,
        RTSP,
        H264_RTSP = RTSP,
        MMS,
        RTMP,
        MJPEG_FFMPEG,
        HTTPMJPG = MJPEG_FFMPEG,
        HTTP_M = MJPEG_FFMPEG,
        ASF_RTSP,
        DVSINPUT,
        OpenDMLVideo,
        MPEG2_TS,
        VLC_UDP
    }
}
