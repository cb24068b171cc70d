namespace VisioForge.Types
{
    /// <summary>TV system of DV video written by the DV encoder.</summary>
    public enum VFDVVideoFormat
    {
        dvf_DVPAL,
        dvf_DVNTSC
    }
}
