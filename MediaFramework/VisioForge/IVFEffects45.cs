using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>Effects interface of the video effects filter: the list of video effects it draws.</summary>
    public interface IVFEffects45
    {
        /// <summary>The filter's effect list: <c>effect += settings</c> adds an effect, <c>effect -= id</c> removes one.</summary>
        VFVideoEffectList effect { get; set; }

        /// <summary>Replaces the settings of the listed effect with the same ID.</summary>
        VFVideoEffectSimple effect_settings { set; }

        /// <summary>Removes all effects.</summary>
        int clear_effects();
    }
}
