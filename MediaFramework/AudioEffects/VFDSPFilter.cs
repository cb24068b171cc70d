using System;
using VisioForge.Types;

namespace VisioForge.MediaFramework.AudioEffects
{
    /// <summary>
    /// One effect of the audio effects (DSP) filter: its type, when it is enabled, and the settings
    /// of each effect type (only those of FilterType are used). The filter reads the object it was
    /// handed, so settings changed while it runs take effect on the next buffer. The amplify volume, the dynamic
    /// amplifier's maximum and the 3D sound and true bass volumes are in thousandths (an amplify volume of 1000
    /// leaves the sound as it is).
    /// </summary>
    public class VFDSPFilter
    {
        /// <summary>The effect applied.</summary>
        public DCFilterType FilterType;

        /// <summary>Whether the effect is applied (within its time window, when one is set).</summary>
        public bool EnabledDefault;

        /// <summary>Start and stop of the window in which the effect is applied, in milliseconds of stream time; -1 sets no window.</summary>
        public int StartTime = -1;

        public int StopTime = -1;

        /// <summary>The channel the channel-related effects work on.</summary>
        public byte Channel;

        public int Amplify_Volume;
        public bool Amplify_Separate;

        public float BandPass_CutOffHigh;
        public float BandPass_CutOffLow;
        public bool BandPass_Separate;

        public byte ChannelOrder_Order;

        public float DS_Chorus_Delay;
        public float DS_Chorus_Depth;
        public float DS_Chorus_Feedback;
        public float DS_Chorus_Frequency;
        public int DS_Chorus_Phase;
        public bool DS_Chorus_WaveForm_Triangle;
        public float DS_Chorus_WetDryMix;

        public float DS_Compressor_Attack;
        public float DS_Compressor_Gain;
        public float DS_Compressor_PreDelay;
        public float DS_Compressor_Ratio;
        public float DS_Compressor_Release;
        public float DS_Compressor_Threshold;

        public float DS_Distortion_Edge;
        public float DS_Distortion_Gain;
        public float DS_Distortion_PostEQBandwidth;
        public float DS_Distortion_PostEQCenterFrequency;
        public float DS_Distortion_PreLowpassCutoff;

        public float DS_Echo_Feedback;
        public float DS_Echo_LeftDelay;
        public float DS_Echo_RightDelay;
        public bool DS_Echo_PanDelay_UseMax;
        public float DS_Echo_WetDryMix;

        public float DS_Flanger_Delay;
        public float DS_Flanger_Depth;
        public float DS_Flanger_Feedback;
        public float DS_Flanger_Frequency;
        public int DS_Flanger_Phase;
        public bool DS_Flanger_Waveform_Triangle;
        public float DS_Flanger_WetDryMix;

        public int DS_Gargle_RateHz;
        public bool DS_Gargle_WaveForm_Triangle;

        public float DS_ParamEQ_Bandwidth;
        public float DS_ParamEQ_Center;
        public float DS_ParamEQ_Gain;

        public float DS_Reverb_DecayHFRatio;
        public float DS_Reverb_DecayTime;
        public float DS_Reverb_Density;
        public float DS_Reverb_Diffusion;
        public float DS_Reverb_HFReference;
        public string DS_Reverb_Preset;
        public int DS_Reverb_Quality;
        public int DS_Reverb_Reflections;
        public float DS_Reverb_ReflectionsDelay;
        public int DS_Reverb_Reverb;
        public float DS_Reverb_ReverbDelay;
        public int DS_Reverb_Room;
        public int DS_Reverb_RoomHF;
        public float DS_Reverb_RoomRolloffFactor;

        public float DS_WavesReverb_HighFreqRTRatio;
        public float DS_WavesReverb_InGain;
        public float DS_WavesReverb_ReverbMix;
        public float DS_WavesReverb_ReverbTime;

        public int DynamicAmplify_AttackTime;
        public int DynamicAmplify_MaxAmplification;
        public int DynamicAmplify_ReleaseTime;

        /// <summary>The amplification the dynamic amplifier applies now, written by the filter.</summary>
        public double DynamicAmplify_CurrentAmplification;

        public int EchoDelay_Delay;
        public int EchoDelay_DelayAmp;
        public bool EchoDelay_Highpass;
        public bool EchoDelay_KillMain;
        public byte EchoDelay_NumDelays;

        public VFFFTSize Equalizer_FFTSize;
        public bool Equalizer_Separate;

        /// <summary>The gains of the equalizer bands, in dB.</summary>
        public readonly int[] Equalizer_Bands = new int[VFEqualizerPresets.BandCount];

        public float Flanger_Delay;
        public float Flanger_Frequency;
        public bool Flanger_PhaseInvert;
        public bool Flanger_Separate;

        public int HighPass_CutOff;
        public bool HighPass_Separate;

        public int LowPass_CutOff;
        public bool LowPass_Separate;

        public int Notch_CutOff;
        public bool Notch_Separate;

        public float ParametricEQ_Frequency;
        public float ParametricEQ_Gain;
        public float ParametricEQ_Q;
        public bool ParametricEQ_Separate;

        public bool PhaseInvert_Invert;
        public bool PhaseInvert_Separate;

        public byte Phaser_Depth;
        public byte Phaser_DryWetRatio;
        public byte Phaser_Feedback;
        public float Phaser_Frequency;
        public bool Phaser_Separate;
        public byte Phaser_Stages;
        public float Phaser_StartPhase;

        /// <summary>The FFT size of the pitch scaler, given in either FFT size enum (the public or the filter's own).</summary>
        public Enum PitchScale_FFTSize;
        public int PitchScale_Pitch;
        public byte PitchScale_Quality;
        public bool PitchScale_Separate;

        public int PitchShift_Pitch;

        public int Sound3D_Volume;

        public int Tempo_Value;

        public int TrebleEnhancer_Frequency;
        public bool TrebleEnhancer_Separate;
        public int TrebleEnhancer_Volume;

        public int TrueBass_Frequency;
        public bool TrueBass_Separate;
        public int TrueBass_Volume;

        /// <summary>The name of the equalizer preset last applied.</summary>
        private string equalizerPreset;

        /// <summary>Same as EnabledDefault.</summary>
        public bool Enabled
        {
            get => EnabledDefault;
            set => EnabledDefault = value;
        }

        /// <summary>Same as DS_Chorus_WaveForm_Triangle.</summary>
        public bool DS_Chorus_Waveform_Triangle
        {
            get => DS_Chorus_WaveForm_Triangle;
            set => DS_Chorus_WaveForm_Triangle = value;
        }

        /// <summary>Same as Flanger_PhaseInvert.</summary>
        public bool Flanger_Phase
        {
            get => Flanger_PhaseInvert;
            set => Flanger_PhaseInvert = value;
        }

        /// <summary>Same as Tempo_Value.</summary>
        public int Tempo_Tempo
        {
            get => Tempo_Value;
            set => Tempo_Value = value;
        }

        /// <summary>The equalizer preset: setting a name applies its band gains.</summary>
        public string EqualizerPreset
        {
            get => equalizerPreset;
            set => SetEqualizer_Preset(value);
        }

        /// <summary>The gain of the equalizer band, in dB.</summary>
        public int GetEqualizer_Band(int index)
        {
            return Equalizer_Bands[index];
        }

        /// <summary>Sets the gain of the equalizer band, in dB.</summary>
        public void SetEqualizer_Band(int index, int value)
        {
            Equalizer_Bands[index] = value;
        }

        /// <summary>Applies the band gains of the named preset; an unknown name (or null) changes nothing.</summary>
        public void SetEqualizer_Preset(string name)
        {
            int[] bands = VFEqualizerPresets.Get(name);
            if (bands == null)
                return;

            Array.Copy(bands, Equalizer_Bands, bands.Length);
            equalizerPreset = name;
        }
    }
}
