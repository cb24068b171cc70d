namespace VisioForge.Types
{
    /// <summary>Which resize filter implementation to use.</summary>
    public enum VFResizeFilterMode
    {
        DirectX
    }
}
