namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The Null Renderer, which ends a branch whose samples are only grabbed.</summary>
    public class DSNullRenderer : DSBaseFilter
    {
    }
}
