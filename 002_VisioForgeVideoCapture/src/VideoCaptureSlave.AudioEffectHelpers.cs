/*
 * Connects the capture object to its native pieces: a static constructor sets up the class logger,
 * and a motion callback copies each unmanaged motion buffer into a reused managed byte array
 * before raising the public motion event. All other members are one-line static adapters. Each
 * casts its object arguments to a concrete DirectShow, DSP, OSD, WinForms or GDI+ type, then reads
 * or writes one member or forwards one call. The only state touched here is the static Logger and
 * the instance field FMotionBuffer. The adapters keep no state and do no range checks, so any
 * value is passed straight to the underlying object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DirectShowLib;
using DirectShowLib.DirectX;

using MediaFoundation.EVR;

using NLog;

using VisioForge.MediaFramework.AudioEffects;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// VisioForge Video Capture Slave SDK for .NET library
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Runs once, before the first use of the type, so Logger is already set when any instance
        /// or static helper such as LogError is reached.
        /// </summary>
        static VideoCaptureSlave()
        {
            // NLog names this logger after the enclosing class, VideoCaptureSlave.
            Logger = LogManager.GetCurrentClassLogger();
        }

        #region Motion Detection

        /// <summary>
        /// Motion detection output CB
        /// </summary>
        private void MotionCB(object sender, MotionDetectionInternalEventArgs e)
        {
            // Any exception is discarded, including one thrown by a motion subscriber, so no
            // failure leaves this callback.
            try
            {
                // An empty frame carries nothing to copy, so the method returns before it
                // allocates or raises an event.
                if (e.BufferLen == 0)
                {
                    return;
                }

                // A zero pointer would make Marshal.Copy throw, so the frame is skipped instead.
                if (e.Buffer == IntPtr.Zero)
                {
                    return;
                }

                // The array is reused while the length stays the same. For example, two 1024-byte
                // frames share one array, and a following 2048-byte frame replaces it. A negative
                // length makes the allocation throw, and the catch below absorbs that.
                if (FMotionBuffer == null || FMotionBuffer.Length != e.BufferLen)
                {
                    FMotionBuffer = new byte[e.BufferLen];
                }

                // Copies exactly BufferLen bytes from unmanaged memory into the start of
                // FMotionBuffer, overwriting what the previous callback stored there.
                System.Runtime.InteropServices.Marshal.Copy(e.Buffer, FMotionBuffer, 0, e.BufferLen);

                // With no subscriber the copy has still been made, but no event args are built.
                if (motionDetectedHandler != null)
                {
                    // FMotionBuffer is passed by ref, so the args constructor receives the field
                    // itself; e.Similarity is forwarded unchanged.
                    motionDetectedHandler(this, new MotionDetectionEventArgs(e.Similarity, ref FMotionBuffer));
                }
            }
            catch (Exception) /* Reduce crash in some situation. */
            {
            }
        }
        #endregion 

        #region DSP audio helpers

        /// <summary>
        /// Every DSP helper below follows this pattern. The filter argument must be a VFDSPFilter,
        /// or the cast throws InvalidCastException; a null argument throws NullReferenceException
        /// when the member is reached. The value is stored without range checks.
        /// </summary>
        internal static void SetFilterStartTime(object filter, int value)
        {
            ((VFDSPFilter)filter).StartTime = value;
        }

        internal static void SetFilterStopTime(object filter, int value)
        {
            ((VFDSPFilter)filter).StopTime = value;
        }

        /// <summary>
        /// effects must be a DSAudioEffects and filter a VFDSPFilter; Filters_Add alone decides
        /// where the filter goes and how duplicates are handled.
        /// </summary>
        internal static void AddFilter(object effects, object filter)
        {
            ((DSAudioEffects)effects).Filters_Add((VFDSPFilter)filter);
        }

        internal static int GetFilterCount(object effects)
        {
            // Together with GetFilter, this lets callers walk the filters by index from 0 to count
            // minus 1.
            return ((DSAudioEffects)effects).Filters_Count();
        }

        internal static object GetFilter(object effects, int index)
        {
            // The filter is returned as object, so callers pass it back into the Set helpers,
            // which cast it again; index checking is left to Filters_Get.
            return ((DSAudioEffects)effects).Filters_Get(index);
        }

        internal static void SetAmplifyVolume(object filter, int value)
        {
            ((VFDSPFilter)filter).Amplify_Volume = value;
        }

        internal static void SetBandPassCutOffHigh(object filter, float value)
        {
            ((VFDSPFilter)filter).BandPass_CutOffHigh = value;
        }

        internal static void SetBandPassCutOffLow(object filter, float value)
        {
            ((VFDSPFilter)filter).BandPass_CutOffLow = value;
        }

        internal static void SetBandPassSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).BandPass_Separate = value;
        }

        /// <summary>
        /// Removes every filter from the collection through Filters_Clear; filters obtained earlier
        /// through GetFilter are not touched here.
        /// </summary>
        internal static void ClearFilters(object effects)
        {
            ((DSAudioEffects)effects).Filters_Clear();
        }

        internal static void SetChorusDelay(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Chorus_Delay = value;
        }

        internal static void SetChorusFeedback(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Chorus_Feedback = value;
        }

        internal static void SetChorusPhase(object filter, int value)
        {
            ((VFDSPFilter)filter).DS_Chorus_Phase = value;
        }

        /// <summary>
        /// A boolean selects the chorus waveform: true sets the triangle flag, and false clears it.
        /// </summary>
        internal static void SetChorusWaveformTriangle(object filter, bool value)
        {
            ((VFDSPFilter)filter).DS_Chorus_Waveform_Triangle = value;
        }

        internal static void SetChorusWetDryMix(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Chorus_WetDryMix = value;
        }

        internal static void SetCompressorGain(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Compressor_Gain = value;
        }

        internal static void SetCompressorRatio(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Compressor_Ratio = value;
        }

        internal static void SetCompressorThreshold(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Compressor_Threshold = value;
        }

        internal static void SetDistortionGain(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Distortion_Gain = value;
        }

        internal static void SetDistortionPreLowpassCutoff(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Distortion_PreLowpassCutoff = value;
        }

        internal static void SetEchoPanDelayUseMax(object filter, bool value)
        {
            ((VFDSPFilter)filter).DS_Echo_PanDelay_UseMax = value;
        }

        internal static void SetFlangerDepth(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Flanger_Depth = value;
        }

        internal static void SetFlangerFeedback(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Flanger_Feedback = value;
        }

        internal static void SetFlangerFrequency(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Flanger_Frequency = value;
        }

        internal static void SetFlangerWetDryMix(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Flanger_WetDryMix = value;
        }

        internal static void SetGargleRateHz(object filter, int value)
        {
            ((VFDSPFilter)filter).DS_Gargle_RateHz = value;
        }

        internal static void SetParamEqCenter(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_ParamEQ_Center = value;
        }

        internal static void SetReverbDensity(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Reverb_Density = value;
        }

        internal static void SetReverbDiffusion(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Reverb_Diffusion = value;
        }

        internal static void SetReverbHFReference(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Reverb_HFReference = value;
        }

        internal static void SetReverbReflections(object filter, int value)
        {
            ((VFDSPFilter)filter).DS_Reverb_Reflections = value;
        }

        internal static void SetReverbReflectionsDelay(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Reverb_ReflectionsDelay = value;
        }

        internal static void SetReverbDelay(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Reverb_ReverbDelay = value;
        }

        internal static void SetReverbRoomHF(object filter, int value)
        {
            ((VFDSPFilter)filter).DS_Reverb_RoomHF = value;
        }

        internal static void SetReverbRoomRolloffFactor(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_Reverb_RoomRolloffFactor = value;
        }

        internal static void SetWavesReverbInGain(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_WavesReverb_InGain = value;
        }

        internal static void SetWavesReverbMix(object filter, float value)
        {
            ((VFDSPFilter)filter).DS_WavesReverb_ReverbMix = value;
        }

        internal static void SetEchoDelay(object filter, int value)
        {
            ((VFDSPFilter)filter).EchoDelay_Delay = value;
        }

        internal static void SetEchoDelayAmp(object filter, int value)
        {
            ((VFDSPFilter)filter).EchoDelay_DelayAmp = value;
        }

        internal static void SetEchoHighpass(object filter, bool value)
        {
            ((VFDSPFilter)filter).EchoDelay_Highpass = value;
        }

        internal static void SetEnabled(object filter, bool value)
        {
            ((VFDSPFilter)filter).Enabled = value;
        }

        /// <summary>
        /// preset must be a string or null. A null passes through the cast unchanged, while any
        /// other type throws InvalidCastException before SetEqualizer_Preset is called.
        /// </summary>
        internal static void SetEqualizerPreset(object filter, object preset)
        {
            ((VFDSPFilter)filter).SetEqualizer_Preset((string)preset);
        }

        internal static void SetFlangerDelay(object filter, float value)
        {
            ((VFDSPFilter)filter).Flanger_Delay = value;
        }

        internal static void SetFlangerPhaseInvert(object filter, bool value)
        {
            ((VFDSPFilter)filter).Flanger_PhaseInvert = value;
        }

        internal static void SetHighPassCutOff(object filter, int value)
        {
            ((VFDSPFilter)filter).HighPass_CutOff = value;
        }

        internal static void SetLowPassCutOff(object filter, int value)
        {
            ((VFDSPFilter)filter).LowPass_CutOff = value;
        }

        internal static void SetLowPassSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).LowPass_Separate = value;
        }

        internal static void SetNotchSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).Notch_Separate = value;
        }

        internal static void SetParametricEQFrequency(object filter, float value)
        {
            ((VFDSPFilter)filter).ParametricEQ_Frequency = value;
        }

        internal static void SetParametricEQGain(object filter, float value)
        {
            ((VFDSPFilter)filter).ParametricEQ_Gain = value;
        }

        internal static void SetPhaseInvert(object filter, bool value)
        {
            ((VFDSPFilter)filter).PhaseInvert_Invert = value;
        }

        internal static void SetPhaseInvertSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).PhaseInvert_Separate = value;
        }

        internal static void SetPhaserFrequency(object filter, float value)
        {
            ((VFDSPFilter)filter).Phaser_Frequency = value;
        }

        /// <summary>
        /// The byte parameter limits the stage count to 0 to 255 before it reaches the filter.
        /// </summary>
        internal static void SetPhaserStages(object filter, byte value)
        {
            ((VFDSPFilter)filter).Phaser_Stages = value;
        }

        /// <summary>
        /// The FFT size is passed as a DCFFTSize enum value rather than a raw number.
        /// </summary>
        internal static void SetPitchScaleFFTSize(object filter, DCFFTSize value)
        {
            ((VFDSPFilter)filter).PitchScale_FFTSize = value;
        }

        internal static void SetPitchScaleSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).PitchScale_Separate = value;
        }

        internal static void SetSound3DVolume(object filter, int value)
        {
            ((VFDSPFilter)filter).Sound3D_Volume = value;
        }

        internal static void SetTempo(object filter, int value)
        {
            ((VFDSPFilter)filter).Tempo_Tempo = value;
        }

        internal static void SetTrebleEnhancerFrequency(object filter, int value)
        {
            ((VFDSPFilter)filter).TrebleEnhancer_Frequency = value;
        }

        internal static void SetTrebleEnhancerSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).TrebleEnhancer_Separate = value;
        }

        internal static void SetTrebleEnhancerVolume(object filter, int value)
        {
            ((VFDSPFilter)filter).TrebleEnhancer_Volume = value;
        }

        internal static void SetTrueBassSeparate(object filter, bool value)
        {
            ((VFDSPFilter)filter).TrueBass_Separate = value;
        }

        internal static void SetTrueBassVolume(object filter, int value)
        {
            ((VFDSPFilter)filter).TrueBass_Volume = value;
        }
        #endregion

        #region OSD helpers

        /// <summary>
        /// Releasing the COM reference is handed entirely to DSHelper.ReleaseCOM.
        /// </summary>
        internal static void ReleaseComObject(object comObject)
        {
            DSHelper.ReleaseCOM(comObject);
        }

        internal static object GetOsdSurface(object layer)
        {
            // The OSD helpers below expect a VFOSDLayer and read or write one of its members
            // directly.
            return ((VFOSDLayer)layer).Surface;
        }

        internal static int GetControlWidth(object control)
        {
            // Control.Width and Control.Height are in pixels; control must be a WinForms Control.
            return ((Control)control).Width;
        }

        internal static int GetControlHeight(object control)
        {
            return ((Control)control).Height;
        }

        /// <summary>
        /// surface must implement IDirect3DSurface9, or the cast throws before the layer is
        /// changed.
        /// </summary>
        internal static void SetOsdSurface(object layer, object surface)
        {
            ((VFOSDLayer)layer).Surface = (IDirect3DSurface9)surface;
        }

        internal static object CreateGraphicsFromImage(object image)
        {
            // Graphics.FromImage throws for images with an indexed pixel format. The caller owns
            // the returned Graphics and releases it through DisposeGraphics.
            return Graphics.FromImage((Image)image);
        }

        internal static object GetOsdBitmap(object layer)
        {
            // The layer's own Bitmap is returned, not a copy, so drawing on it changes the layer.
            return ((VFOSDLayer)layer).Bitmap;
        }

        internal static int GetOsdLeft(object layer)
        {
            return ((VFOSDLayer)layer).Left;
        }

        internal static int GetOsdTop(object layer)
        {
            return ((VFOSDLayer)layer).Top;
        }

        internal static int GetOsdWidth(object layer)
        {
            return ((VFOSDLayer)layer).Width;
        }

        internal static int GetOsdHeight(object layer)
        {
            return ((VFOSDLayer)layer).Height;
        }

        /// <summary>
        /// Once disposed, the image must not be passed to CreateGraphicsFromImage again.
        /// </summary>
        internal static void DisposeImage(object image)
        {
            ((Image)image).Dispose();
        }

        internal static void DisposeGraphics(object graphics)
        {
            ((Graphics)graphics).Dispose();
        }

        internal static Color GetGreenYellowColor()
        {
            // Returned as a Color value, unlike the other helpers, which return object.
            return Color.GreenYellow;
        }

        internal static object GetScreenVideoRenderer(object screen)
        {
            // Exposes the screen's dsVideoRenderer field so callers can query the renderer in use.
            return ((DSScreen)screen).dsVideoRenderer;
        }

        /// <summary>
        /// logger must be an NLog Logger and message a string, for example the text returned by the
        /// Get...ErrorText helpers.
        /// </summary>
        internal static void LogError(object logger, object message)
        {
            ((Logger)logger).Error((string)message);
        }

        internal static object GetVmr9AlphaBitmapErrorText()
        {
            // The resource text is returned as object so it can be passed straight to LogError.
            return Resources.Resources.Unable_to_set_OSD_alpha_bitmap__VMR_9;
        }

        internal static Color GetWhiteColor()
        {
            return Color.White;
        }

        /// <summary>
        /// The mixer bitmap interface of the screen, used with SetEvrAlphaBitmap and
        /// ClearEvrAlphaBitmap.
        /// </summary>
        internal static object GetMixerBitmap(object screen)
        {
            // Reads the dsMFMixerBitmap field, which may be unset if the screen never obtained the
            // interface; no null check is made here.
            return ((DSScreen)screen).dsMFMixerBitmap;
        }

        internal static int SetEvrAlphaBitmap(object mixerBitmap, object bitmap)
        {
            // The int is the status code from SetAlphaBitmap; under COM convention zero (S_OK)
            // means success, so callers can log GetEvrAlphaBitmapErrorText on any other value.
            return ((IMFVideoMixerBitmap)mixerBitmap).SetAlphaBitmap((MFVideoAlphaBitmap)bitmap);
        }

        /// <summary>
        /// Removes the layers from the list only; it does not dispose their bitmaps, graphics or
        /// surfaces.
        /// </summary>
        internal static void ClearOsdLayers(object layers)
        {
            ((List<VFOSDLayer>)layers).Clear();
        }

        internal static object ToDsRect2(Rectangle rect)
        {
            // Uses DirectShowLib's explicit conversion from Rectangle to DsRect, then boxes the
            // resulting struct as object.
            return (DsRect)rect;
        }

        internal static object GetMixerBitmapErrorText()
        {
            // The resource text is returned as object so it can be passed straight to LogError.
            return Resources.Resources.Unable_to_get_VMR_9_Mixer_Bitmap_interface;
        }

        internal static int ClearEvrAlphaBitmap(object mixerBitmap)
        {
            // Removes the alpha bitmap that SetEvrAlphaBitmap set and returns the call's status
            // code.
            return ((IMFVideoMixerBitmap)mixerBitmap).ClearAlphaBitmap();
        }

        internal static object GetEvrAlphaBitmapErrorText()
        {
            return Resources.Resources.Unable_to_set_OSD_alpha_bitmap__EVR;
        }

        internal static void SetOsdLeft(object layer, int value)
        {
            ((VFOSDLayer)layer).Left = value;
        }

        internal static object GetOsdGraphics(object layer)
        {
            // Returns the layer's own Graphics, so it is not disposed through DisposeGraphics here
            // unless the layer is being released too.
            return ((VFOSDLayer)layer).Graphics;
        }
        #endregion
    }
}
