namespace VisioForge.Types
{
    /// <summary>Network streaming kind: Windows Media (ASF) push distribution or RTSP.</summary>
    public enum VFNetworkStreamingFormat
    {
        // WMV (the engine's default), the demo's ASFStreaming and the push distribution are one kind: the engine streams
        // through its WMV branch only for Windows_Media_HTTP_Push_Distribution and through RTSP otherwise.
        Windows_Media_HTTP_Push_Distribution,
        WMV = Windows_Media_HTTP_Push_Distribution,
        ASFStreaming = Windows_Media_HTTP_Push_Distribution,
        RTSPStreaming
    }
}
