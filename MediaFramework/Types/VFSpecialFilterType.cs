/*
 * Names the roles used to pick groups of filters: muxers, splitters, audio and video encoders, and
 * families of decoders.
 */
namespace VisioForge.Types
{
    /// <summary>Groups of filters the engine looks up by role.</summary>
    public enum VFSpecialFilterType
    {
        MPEG12Muxer,
        MPEG12Splitter,
        MPEG12VideoDec,
        MPEG1AudioDec,
        Muxer,
        AudioEncoder,
        VideoEncoder,
        HardwareVideoEncoder,
        MPEG2_Video_Decoders,
        MPEG_Audio_Decoders,
        DV_Decoders,
        Audio_Decoders,
        WMASF_Audio_Decoders,
        WAV_Audio_Decoders,
        UncompressedVideo_Decoders
    }
}
