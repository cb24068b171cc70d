using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>Main interface of the video effects filter: frame callbacks, feature switches and chroma key.</summary>
    public interface IVFEffectsPro
    {
        /// <summary>Sets (or with null removes) the callback that gets each frame as 24-bit RGB.</summary>
        int set_sg_callback_24(BufferCBProc callback);

        /// <summary>Sets (or with null removes) the callback that gets each frame as 32-bit RGB.</summary>
        int set_sg_callback_32(BufferCBProc callback);

        /// <summary>Switches the filter's features: effects, motion detection, chroma key and the two frame callbacks.</summary>
        int set_enabled(bool effects, bool motionDetection, bool chromaKey, bool callback24, bool callback32);

        /// <summary>Sets the chroma key: the key colour, the contrast range keyed out and the background image.</summary>
        int set_chroma_settings(VFChromaColor color, int contrastLow, int contrastHigh, string imageFilename);
    }
}
