using VisioForge.MediaFramework.AudioEffects;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>Interface of the audio effects (DSP) filter: the chain of effects it applies, in order.</summary>
    public interface IVFAudioEffects
    {
        /// <summary>Appends the effect to the chain; the filter reads its settings on each buffer.</summary>
        int add_filter(VFDSPFilter filter);

        /// <summary>Removes all effects from the chain.</summary>
        int clear_filters();
    }
}
