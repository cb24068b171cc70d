namespace VisioForge.Types
{
    /// <summary>Whether the engine's graph is running.</summary>
    public enum VFVideoCaptureStatus
    {
        // Start sets Preview and Stop sets vcsStopped; the constructor sets Usual. Every other name the engine reads means
        // one of the two: the live-update checks (effects, crossbar, tuner) use vcsWorking, Started, vcsStart,
        // vcsCapturing, NoSource, Free and the number 0 for "running", and adding an OpenCL effect uses Stopped for
        // "not running". vcsStarted is read only by the device queries (formats, frame rates, crossbar, TV tuner name) that build a
        // temporary graph of their own in the engine's graph field, so it means "not running".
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
