namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The settings interface of the engine's RTSP server sink filter.</summary>
    public interface IVFRTSPSink
    {
        /// <summary>The port the server listens on; the stream is served as rtsp://host:port/stream.</summary>
        int Port { get; set; }
    }
}
