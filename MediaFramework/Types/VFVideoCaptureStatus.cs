namespace VisioForge.Types
{
    /// <summary>Whether the engine's graph is running.</summary>
    public enum VFVideoCaptureStatus
    {
        // The engine sets and reads Started for "running" and Stopped for "not running": Start sets Started, Stop and the
        // constructor set Stopped. The other names are the same two values under other names.
        Preview = 0,
        vcsWorking = Preview,
        Started = Preview,
        vcsStart = Preview,
        vcsCapturing = Preview,
        NoSource = Preview,
        Free = Preview,
        Stopped = 1,
        vcsStopped = Stopped,
        vcsStarted = Stopped,
        Usual = Stopped
    }
}
