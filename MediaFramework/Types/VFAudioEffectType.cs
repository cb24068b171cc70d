namespace VisioForge.Types
{
    /// <summary>Audio effects that can be added to the chain; the filter's own type (DCFilterType) is this value plus one.</summary>
    public enum VFAudioEffectType
    {
        Amplify,
        BandPass,
        ChannelOrder,
        DS_Chorus,
        DS_Compressor,
        DS_Distortion,
        DS_Echo,
        DS_Flanger,
        DS_Gargle,
        DS_ParamEQ,
        DS_Reverb,
        DS_WavesReverb,
        DynamicAmplify,
        EchoDelay,
        Equalizer,
        Flanger,
        HighPass,
        LowPass,
        Notch,
        ParametricEQ,
        PhaseInvert,
        Phaser,
        PitchScale,
        PitchShift,
        Sound3D,
        Tempo,
        TrebleEnhancer,
        TrueBass
    }
}
