namespace VisioForge.MediaFramework.AudioEffects
{
    /// <summary>Effect type of an audio DSP filter; a public VFAudioEffectType maps to its value plus one.</summary>
    public enum DCFilterType
    {
        None,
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
