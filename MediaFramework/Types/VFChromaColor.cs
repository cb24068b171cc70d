namespace VisioForge.Types
{
    /// <summary>Key colour of the chroma-key effect.</summary>
    public enum VFChromaColor
    {
        ckcGreen,
        ckcBlue,
        CHROMA_BLUE = ckcBlue,
        ckcRed
    }
}
