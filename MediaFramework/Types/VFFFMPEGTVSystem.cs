namespace VisioForge.Types
{
    /// <summary>TV-system constraint of the FFMPEG encoder.</summary>
    public enum VFFFMPEGTVSystem
    {
        ffortNone,
        ffortNTSC,
        ffortPAL,
        ffortDVD
    }
}
