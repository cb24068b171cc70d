namespace VisioForge.MediaFramework.DS
{
    /// <summary>The engine's graph-builder callback object; it holds no settings and accepts every filter the builder picks.</summary>
    public class VFGraphCallbacks
    {
    }
}
