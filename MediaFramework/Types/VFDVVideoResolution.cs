namespace VisioForge.Types
{
    /// <summary>Output size of the DV decoder: full, half, quarter or smallest (DC) frame.</summary>
    public enum VFDVVideoResolution
    {
        dvrFull,
        dvrHalf,
        dvrQuarter,
        dvrSD
    }
}
