namespace VisioForge.Types
{
    /// <summary>Container written by the FFMPEG encoder (the demo's list order).</summary>
    public enum VFFFMPEGOutputFormat
    {
        flv,
        asf,
        mov,
        mpg,
        mpv,
        mp4,
        avi,
        webm,
        ogg
    }
}
