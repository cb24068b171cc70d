namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>A video effect the engine keeps in its list; smp holds the settings handed to the effects filter.</summary>
    public class VFVideoEffect
    {
        public VFVideoEffectSimple smp;
    }
}
