/*
 * Adds audio effect filters to the shared dsAudioEffects collection and changes the settings of
 * one filter at a time, chosen by its position. Audio_Effects_Add builds a filter of the chosen
 * kind and hands it to the collection. Each setter takes an id, compares it with Filters_Count,
 * and writes its values onto the filter that Filters_Get returns for that id. Ids therefore run
 * from zero up to one less than the count, and after Audio_Effects_Clear no id is in range until
 * filters are added again. Most setters wrap their work in a try block with an empty catch, so a
 * bad id, a missing collection or a failing property set ends the call silently. Three setters
 * first consult SettingsResolver.FeatureFlags and may return without touching any filter.
 */
namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave
    {
        #region Audio Effects

        /// <summary>
        /// Creates one filter of the requested type with the given starting enabled state and
        /// passes it to dsAudioEffects. Nothing is returned, so the caller must track which
        /// position the new filter occupies to reach it through the setters. Unlike the setters,
        /// there is no try block here, so an exception from building or adding the filter reaches
        /// the caller.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_Add(VisioForge.Types.VFAudioEffectType type, bool enabled)
        {
            VisioForge.MediaFramework.AudioEffects.VFDSPFilter filter = new VisioForge.MediaFramework.AudioEffects.VFDSPFilter();
            // The effect type's underlying integer is raised by one to pick the filter type. A
            // VFAudioEffectType whose value is 0 becomes the DCFilterType whose value is 1, and a
            // value of 5 becomes 6, so the two enums have to stay aligned with this offset.
            filter.FilterType = (VisioForge.MediaFramework.AudioEffects.DCFilterType)((int)type + 1);
            // This sets only the initial state; Audio_Effects_Enable later writes the same
            // property.
            filter.EnabledDefault = enabled;
            // Start and stop times are both set through helpers with -1 before the filter is
            // added, so the filter already carries them when the collection receives it.
            SetFilterStartTime(filter, -1);
            SetFilterStopTime(filter, -1);
            this.dsAudioEffects.Filters_Add(filter);
        }

        /// <summary>
        /// Changes amplify volume
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_Amplify(int id, int volume, bool separate)
        {
            try
            {
                // Only the upper bound is tested, so a negative id passes this check and goes on
                // to Filters_Get, where anything it raises is caught below. A null dsAudioEffects
                // also throws here, and the exception is swallowed, so the call does nothing.
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    // Each write fetches the filter again by id. If one write throws, the earlier
                    // ones stay applied and the later ones are skipped, because the empty catch
                    // undoes nothing.
                    this.dsAudioEffects.Filters_Get(id).Amplify_Separate = separate;
                    this.dsAudioEffects.Filters_Get(id).Amplify_Volume = volume;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes bandpass cut-off values for the audio filter
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_BandPass(int id, float cutOffHigh, float cutOffLow, bool separate)
        {
            try
            {
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    // Both cut-offs are written as given, with no check that the high value
                    // exceeds the low one.
                    this.dsAudioEffects.Filters_Get(id).BandPass_CutOffHigh = cutOffHigh;
                    this.dsAudioEffects.Filters_Get(id).BandPass_CutOffLow = cutOffLow;
                    this.dsAudioEffects.Filters_Get(id).BandPass_Separate = separate;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes Channel Mixer parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_ChannelOrder(int id, byte order)
        {
            try
            {
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    // The order byte is passed straight through, with no range check here.
                    this.dsAudioEffects.Filters_Get(id).ChannelOrder_Order = order;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes all audio effects
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_Clear()
        {
            // This is the only method in this file that guards against a missing collection, so
            // clearing is a no-op when dsAudioEffects is null.
            if (this.dsAudioEffects != null)
            {
                this.dsAudioEffects.Filters_RemoveAll();
            }
        }

        /// <summary>
        /// Get audio effects count
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Audio_Effects_Count()
        {
            // There is no null check or try block here. With a null dsAudioEffects this throws
            // NullReferenceException to the caller, whereas the setters swallow the same
            // exception.
            return this.dsAudioEffects.Filters_Count();
        }

        /// <summary>
        /// Changes DS Chorus audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Chorus(int id, float delay, float depth, float feedback, float frequency, int phase, bool waveformTriangle, float wetDryMix)
        {
            // When feature flag 4 is set, the chorus settings are ignored and the call returns
            // before the id is even checked.
            if (SettingsResolver.FeatureFlags.IsSet(4))
            {
                return;
            }

            try
            {
                // An out-of-range id leaves every chorus setting unchanged; the seven values are
                // written only as a group.
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_Delay = delay;
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_Depth = depth;
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_Feedback = feedback;
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_Frequency = frequency;
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_Phase = phase;
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_WaveForm_Triangle = waveformTriangle;
                    this.dsAudioEffects.Filters_Get(id).DS_Chorus_WetDryMix = wetDryMix;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS Compressor audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Compressor(int id, float attack, float gain, float preDelay, float ratio, float release, float threshold)
        {
            try
            {
                // This is the early-return form of the bound check. Ids equal to or above the
                // count leave at once, and the rest fall through to the writes, so the behaviour
                // matches the setters that wrap their writes in an if.
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                this.dsAudioEffects.Filters_Get(id).DS_Compressor_Attack = attack;
                this.dsAudioEffects.Filters_Get(id).DS_Compressor_Gain = gain;
                this.dsAudioEffects.Filters_Get(id).DS_Compressor_PreDelay = preDelay;
                this.dsAudioEffects.Filters_Get(id).DS_Compressor_Ratio = ratio;
                this.dsAudioEffects.Filters_Get(id).DS_Compressor_Release = release;
                this.dsAudioEffects.Filters_Get(id).DS_Compressor_Threshold = threshold;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS Distortion audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Distortion(int id, float edge, float gain, float postEQBandwidth, float postEQCenterFrequency, float preLowpassCutoff)
        {
            try
            {
                // With no filters added, the count is zero, so every id returns here.
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                this.dsAudioEffects.Filters_Get(id).DS_Distortion_Edge = edge;
                this.dsAudioEffects.Filters_Get(id).DS_Distortion_Gain = gain;
                this.dsAudioEffects.Filters_Get(id).DS_Distortion_PostEQBandwidth = postEQBandwidth;
                this.dsAudioEffects.Filters_Get(id).DS_Distortion_PostEQCenterFrequency = postEQCenterFrequency;
                this.dsAudioEffects.Filters_Get(id).DS_Distortion_PreLowpassCutoff = preLowpassCutoff;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS Echo audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Echo(int id, float feedback, float leftDelay, float rightDelay, bool panDelayUseMax, float wetDryMix)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                this.dsAudioEffects.Filters_Get(id).DS_Echo_Feedback = feedback;
                this.dsAudioEffects.Filters_Get(id).DS_Echo_LeftDelay = leftDelay;
                // The pan-delay flag is set through a helper that receives the filter itself
                // rather than through a property. It runs between the left-delay and right-delay
                // writes, so if it throws, the right delay and wet/dry mix are not written.
                SetEchoPanDelayUseMax(this.dsAudioEffects.Filters_Get(id), panDelayUseMax);
                this.dsAudioEffects.Filters_Get(id).DS_Echo_RightDelay = rightDelay;
                this.dsAudioEffects.Filters_Get(id).DS_Echo_WetDryMix = wetDryMix;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS Flanger audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Flanger(int id, float delay, float depth, float feedback, float frequency, int phase, bool waveformTriangle, float wetDryMix)
        {
            // This guard runs the opposite way from the chorus and reverb guards: flanger settings
            // are applied only while flag 8 is set, and without that flag the call returns at
            // once.
            if (!SettingsResolver.FeatureFlags.IsSet(8))
            {
                return;
            }

            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                this.dsAudioEffects.Filters_Get(id).DS_Flanger_Delay = delay;
                this.dsAudioEffects.Filters_Get(id).DS_Flanger_Depth = depth;
                this.dsAudioEffects.Filters_Get(id).DS_Flanger_Feedback = feedback;
                this.dsAudioEffects.Filters_Get(id).DS_Flanger_Frequency = frequency;
                this.dsAudioEffects.Filters_Get(id).DS_Flanger_Phase = phase;
                this.dsAudioEffects.Filters_Get(id).DS_Flanger_Waveform_Triangle = waveformTriangle;
                this.dsAudioEffects.Filters_Get(id).DS_Flanger_WetDryMix = wetDryMix;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS Gargle audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Gargle(int id, int rateHz, bool waveFormTriangle)
        {
            try
            {
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    // Rate and waveform are written together; a failure on the rate write leaves
                    // the waveform unchanged.
                    this.dsAudioEffects.Filters_Get(id).DS_Gargle_RateHz = rateHz;
                    this.dsAudioEffects.Filters_Get(id).DS_Gargle_WaveForm_Triangle = waveFormTriangle;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS ParamEQ audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_ParamEQ(int id, float bandwidth, float center, float gain)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                // Bandwidth, center and gain are written with no range check in this method.
                this.dsAudioEffects.Filters_Get(id).DS_ParamEQ_Bandwidth = bandwidth;
                this.dsAudioEffects.Filters_Get(id).DS_ParamEQ_Center = center;
                this.dsAudioEffects.Filters_Get(id).DS_ParamEQ_Gain = gain;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS I3DL2 Reverb audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_Reverb(int id, float decayHFRatio, float decayTime, float density, float diffusion, float HFReference, string preset, int quality, int reflections, float reflectionsDelay, int reverb, float reverbDelay, int room, int roomHF, float roomRollOffFactor)
        {
            // When flag 12 is set, the call returns before any reverb property is written.
            if (SettingsResolver.FeatureFlags.IsSet(12))
            {
                return;
            }

            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                this.dsAudioEffects.Filters_Get(id).DS_Reverb_DecayHFRatio = decayHFRatio;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_DecayTime = decayTime;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Density = density;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Diffusion = diffusion;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_HFReference = HFReference;
                // The preset string is stored as given, and no null or empty check is made here.
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Preset = preset;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Quality = quality;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Reflections = reflections;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_ReflectionsDelay = reflectionsDelay;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Reverb = reverb;
                // Reverb delay goes through a helper that takes the filter, while the other reverb
                // values are plain property sets. Because it sits in the middle of the sequence, a
                // failure here skips the room, roomHF and rolloff writes.
                SetReverbDelay(this.dsAudioEffects.Filters_Get(id), reverbDelay);
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_Room = room;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_RoomHF = roomHF;
                this.dsAudioEffects.Filters_Get(id).DS_Reverb_RoomRolloffFactor = roomRollOffFactor;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes DS Waves reverb audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DS_WavesReverb(int id, float highFreqRTRatio, float inGain, float reverbMix, float reverbTime)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                // All four Waves reverb values are written in sequence under the same position
                // check as the DS setters.
                this.dsAudioEffects.Filters_Get(id).DS_WavesReverb_HighFreqRTRatio = highFreqRTRatio;
                this.dsAudioEffects.Filters_Get(id).DS_WavesReverb_InGain = inGain;
                this.dsAudioEffects.Filters_Get(id).DS_WavesReverb_ReverbMix = reverbMix;
                this.dsAudioEffects.Filters_Get(id).DS_WavesReverb_ReverbTime = reverbTime;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes Dynamic Amplify audio effect parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_DynamicAmplify(int id, int attackTime, int maxAmplification, int releaseTime)
        {
            try
            {
                // Attack time, maximum amplification and release time are ints written as given,
                // with no bounds enforced in this method.
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    this.dsAudioEffects.Filters_Get(id).DynamicAmplify_AttackTime = attackTime;
                    this.dsAudioEffects.Filters_Get(id).DynamicAmplify_MaxAmplification = maxAmplification;
                    this.dsAudioEffects.Filters_Get(id).DynamicAmplify_ReleaseTime = releaseTime;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets current amplification
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double Audio_Effects_DynamicAmplify_GetCurrentAmp(int id)
        {
            try
            {
                // The same position check guards the read, so an out-of-range id never reaches
                // Filters_Get.
                if (id < this.dsAudioEffects.Filters_Count())
                {
                    return this.dsAudioEffects.Filters_Get(id).DynamicAmplify_CurrentAmplification;
                }

                // Zero is returned both for an out-of-range id and for any exception below. A
                // caller therefore cannot tell a missing filter or a failure from a real
                // amplification of zero.
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Changes echo delay parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_EchoDelay(int id, int delayAmp, int delay, bool highpass, bool killMain, byte numDelays)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                // Delay is written before delayAmp even though the parameters arrive in the
                // opposite order. The order matters only if a write throws, which leaves every
                // later value unset.
                this.dsAudioEffects.Filters_Get(id).EchoDelay_Delay = delay;
                this.dsAudioEffects.Filters_Get(id).EchoDelay_DelayAmp = delayAmp;
                this.dsAudioEffects.Filters_Get(id).EchoDelay_Highpass = highpass;
                this.dsAudioEffects.Filters_Get(id).EchoDelay_KillMain = killMain;
                // Because numDelays is a byte, the count of delays can only range from 0 to 255.
                this.dsAudioEffects.Filters_Get(id).EchoDelay_NumDelays = numDelays;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enables/disables the selected audio effect
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_Enable(int id, bool enable)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                // This overwrites the EnabledDefault value that Audio_Effects_Add set when the
                // filter was created, so the most recent call decides the state.
                this.dsAudioEffects.Filters_Get(id).EnabledDefault = enable;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes equalizer parameters
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_Effects_Equalizer(int id, VisioForge.Types.VFFFTSize fftSize, bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }

                // The FFT size is stored as the enum value passed in, without checking that it is
                // a defined member.
                this.dsAudioEffects.Filters_Get(id).Equalizer_FFTSize = fftSize;
                this.dsAudioEffects.Filters_Get(id).Equalizer_Separate = separate;
            }
            catch
            {
            }
        }

        #endregion
    }
}
