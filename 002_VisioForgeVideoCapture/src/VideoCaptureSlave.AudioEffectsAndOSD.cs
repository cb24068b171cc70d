#if (!DISABLE_VIDEO_CAPTURE && !DISABLE_ALL)
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NLog;
using System.Windows.Forms;
using VisioForge.MediaFramework.AudioEffects;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;
using VisioForge.MediaFramework;
using VisioForge.VideoCapture.Resources;
using DirectShowLib;
using System.Drawing;
using DirectShowLib.DirectX;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using MediaFoundation.EVR;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Gets equalizer band value.
        /// </summary>
        /// <param name="id">Audio effect (filter) ID</param>
        /// <param name="index">Band index</param>
        /// <returns>Band value</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Audio_Effects_Equalizer_Band_Get(int id, int index)
        {
            try
            {
                return id >= this.dsAudioEffects.Filters_Count()
                    ? 0
                    : this.dsAudioEffects[id].GetEqualizer_Band(index);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Sets equalizer band value.
        /// </summary>
        /// <param name="id">Audio effect (filter) ID</param>
        /// <param name="index">Band index</param>
        /// <param name="value">Band value</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Equalizer_Band_Set(int id, int index, int value)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }
                this.dsAudioEffects[id].SetEqualizer_Band((ushort)index, (sbyte)value);
            }
            catch (Exception ex)
            {
                Logger.Error(nameof(Audio_Effects_Equalizer_Band_Set) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Gets all Graphic Equalizer preset names.
        /// </summary>
        /// <returns>Preset names.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Audio_Effects_Equalizer_Presets()
        {
            return this.dsAudioEffects.EqualizerPresets;
        }

        /// <summary>
        /// Sets selected preset for equalizer.
        /// </summary>
        /// <param name="id">Audio effect (filter) ID</param>
        /// <param name="name">Name of the preset</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Equalizer_Preset_Set(int id, string name)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }
                this.dsAudioEffects.Filters_Get(id).EqualizerPreset = name;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Flanger(
          int id,
          float delay,
          float frequency,
          bool phaseInvert,
          bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].Flanger_Delay = delay;
                this.dsAudioEffects.Filters_Get(id).Flanger_Frequency = frequency;
                this.dsAudioEffects[id].Flanger_Phase = phaseInvert;
                this.dsAudioEffects.Filters_Get(id).Flanger_Separate = separate;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_HighPass(int id, int cutOff, bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].HighPass_CutOff = cutOff;
                this.dsAudioEffects.Filters_Get(id).HighPass_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets audio effect LowPass filter.
        /// </summary>
        /// <param name="id">Audio effect (filter) ID, not channel ID</param>
        /// <param name="cutOff">Cut-off level</param>
        /// <param name="separate">TRUE - set separate cut off, FALSE - set cut off to all channels</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_LowPass(int id, int cutOff, bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }
                this.dsAudioEffects[id].LowPass_CutOff = cutOff;
                this.dsAudioEffects.Filters_Get(id).LowPass_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets audio effect Notch filter.
        /// </summary>
        /// <param name="id">Audio effect (filter) ID, not channel ID</param>
        /// <param name="cutOff">Cut-off level</param>
        /// <param name="separate">TRUE - set separate cut off, FALSE - set cut off to all channels</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Notch(int id, int cutOff, bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }
                this.dsAudioEffects.Filters_Get(id).Notch_CutOff = cutOff;
                this.dsAudioEffects[id].Notch_Separate = separate;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_ParametricEQ(
          int id,
          float frequency,
          float gain,
          float q,
          bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].ParametricEQ_Frequency = frequency;
                this.dsAudioEffects.Filters_Get(id).ParametricEQ_Gain = gain;
                this.dsAudioEffects[id].ParametricEQ_Q = q;
                this.dsAudioEffects[id].ParametricEQ_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets audio effect PhaseInvert filter.
        /// </summary>
        /// <param name="id">Audio effect (filter) ID, not channel ID</param>
        /// <param name="invert">TRUE - enables phase invert filter, FALSE - disables phase invert filter</param>
        /// <param name="separate">TRUE - perform inversion separately for each channel, FALSE - perform inversion over all channels</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_PhaseInvert(int id, bool invert, bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                {
                    return;
                }
                this.dsAudioEffects.Filters_Get(id).PhaseInvert_Invert = invert;
                this.dsAudioEffects[id].PhaseInvert_Separate = separate;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Phaser(int id, byte depth, byte dryWetRatio, byte feedback, float frequency,
            bool separate, byte stages, float startPhase)
        {
            if (Environment.OSVersion.Version.Major < 6)
                return;

            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                    return;
                this.dsAudioEffects.Filters_Get(id).Phaser_Depth = depth;
                this.dsAudioEffects.Filters_Get(id).Phaser_DryWetRatio = dryWetRatio;
                this.dsAudioEffects.Filters_Get(id).Phaser_Feedback = feedback;
                this.dsAudioEffects.Filters_Get(id).Phaser_Frequency = frequency;
                this.dsAudioEffects[id].Phaser_Separate = separate;
                this.dsAudioEffects.Filters_Get(id).Phaser_Stages = stages;
                this.dsAudioEffects.Filters_Get(id).Phaser_StartPhase = startPhase;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_PitchScale(
          int id,
          VFFFTSize fftSize,
          int pitch,
          byte quality,
          bool separate)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects.Filters_Get(id).PitchScale_FFTSize = fftSize;
                this.dsAudioEffects[id].PitchScale_Pitch = pitch;
                this.dsAudioEffects.Filters_Get(id).PitchScale_Quality = quality;
                this.dsAudioEffects[id].PitchScale_Separate = separate;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_PitchShift(int id, int pitch)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects.Filters_Get(id).PitchShift_Pitch = pitch;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_SetCurrentChannel(int id, byte channel)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].Channel = channel;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Sound3D(int id, int volume)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].Sound3D_Volume = volume;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Tempo(int id, int tempo)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects.Filters_Get(id).Tempo_Value = tempo;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_TrebleEnhancer(int id, int frequency, bool separate, int volume)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].TrebleEnhancer_Frequency = frequency;
                this.dsAudioEffects.Filters_Get(id).TrebleEnhancer_Separate = separate;
                this.dsAudioEffects[id].TrebleEnhancer_Volume = volume;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_TrueBass(int id, int frequency, bool separate, int volume)
        {
            try
            {
                if (id >= this.dsAudioEffects.Filters_Count())
                
                    return;
                this.dsAudioEffects[id].TrueBass_Frequency = frequency;
                this.dsAudioEffects.Filters_Get(id).TrueBass_Separate = separate;
                this.dsAudioEffects[id].TrueBass_Volume = volume;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Destroy()
        {
            try
            {
                if (this.FDirect3D9 != null)
                {
                    Marshal.ReleaseComObject(this.FDirect3D9);
                    this.FDirect3D9 = null;
                }
                if (this.FDirect3DDevice == null)
                {
                    return true;
                }
                Marshal.ReleaseComObject(this.FDirect3DDevice);
                this.FDirect3DDevice = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Init()
        {
            try
            {
                FDirect3D9 = Direct3D.Direct3DCreate9(32);
                if (this.FDirect3D9 == null)
                    return false;
                if (this.FHost == null)
                    return false;
                object ppReturnedDeviceInterface;
                FD3DDisplayMode = new D3DDISPLAYMODE();
                this.FDirect3D9.GetAdapterDisplayMode(0, out this.FD3DDisplayMode);
                this.FD3DPresentParameters = new D3DPRESENT_PARAMETERS()
                {
                    Windowed = true,
                    SwapEffect = D3DSWAPEFFECT.DISCARD,
                    BackBufferFormat = this.FD3DDisplayMode.Format,
                    hDeviceWindow = this.FHost.Handle
                };
                this.FDirect3D9.CreateDevice(0, D3DDEVTYPE.HAL, IntPtr.Zero, CreateFlags.SOFTWARE_VERTEXPROCESSING, ref this.FD3DPresentParameters, out ppReturnedDeviceInterface);
                this.FDirect3DDevice = ppReturnedDeviceInterface as IDirect3DDevice9;
                return true;
            }
            catch
            {
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Apply(int id)
        {
            try
            {
                if (this.FHost == null)
                    return false;

                VFOSDLayer osdLayer = this.FOSDLayers[id];

                if (osdLayer.OSD_Surface == null)
                {
                    object surface;
                    this.FDirect3DDevice.CreateOffscreenPlainSurface((uint)this.FHost.Width, (uint)this.FHost.Height, D3DFORMAT.A8R8G8B8, D3DPOOL.SYSTEMMEM, out surface, null);
                    osdLayer.OSD_Surface = surface as IDirect3DSurface9;
                }

                int width = this.FHost.Width / 2 * 2;
                int height = this.FHost.Height / 2 * 2;
                Bitmap osdBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                Graphics graphics = Graphics.FromImage(osdBitmap);
                try
                {
                    graphics.DrawImage((Image)GetOsdBitmap(osdLayer), GetOsdLeft(osdLayer), GetOsdTop(osdLayer), GetOsdWidth(osdLayer), GetOsdHeight(osdLayer));
                    Direct3D.FillD3DSurfaceFromBitmap(osdLayer.OSD_Surface, ref osdBitmap);
                }
                finally
                {
                    osdBitmap.Dispose();
                    graphics.Dispose();
                }

                if (this.Video_Renderer == VFVideoRenderer.VideoMixingRenderer9)

                {
                    VMR9AlphaBitmap alphaBitmap = new VMR9AlphaBitmap();
                    alphaBitmap.dwFlags = VMR9AlphaBitmapFlags.EntireDDS;
                    alphaBitmap.hdc = IntPtr.Zero;
                    alphaBitmap.pDDS = osdLayer.OSD_Surface;
                    alphaBitmap.clrSrcKey = Color.GreenYellow.ToArgb();
                    alphaBitmap.fAlpha = osdLayer.Transparency / 255f;
                    alphaBitmap.rSrc = new System.Drawing.Rectangle(0, 0, 0, 0);
                    alphaBitmap.rDest.left = 0;
                    alphaBitmap.rDest.top = 0;
                    alphaBitmap.rDest.right = 1;
                    alphaBitmap.rDest.bottom = 1;

                    IVMRMixerBitmap9 mixerBitmap = GetScreenVideoRenderer(this.dsMainScreen) as IVMRMixerBitmap9;

                    if (mixerBitmap == null)
                    {
                        Logger.Error(Resources.Resources.Unable_to_get_VMR_9_Mixer_Bitmap_interface);
                        return true;
                    }

                    int hr = mixerBitmap.SetAlphaBitmap(ref alphaBitmap);

                    if (hr != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_set_OSD_alpha_bitmap);
                    }
                }
                else if (this.Video_Renderer == VFVideoRenderer.EnhancedVideoRenderer)
                {
                    MFVideoAlphaBitmap bitmap = new MFVideoAlphaBitmap();
                    bitmap.GetBitmapFromDC = false;
                    bitmap.paras = new MFVideoAlphaBitmapParams();
                    bitmap.surface = osdLayer.OSD_Surface;
                    bitmap.paras.clrSrcKey = Color.White.ToArgb();
                    bitmap.paras.fAlpha = osdLayer.Transparency / 255f;

                    bitmap.paras.rcSrc = new System.Drawing.Rectangle(0, 0, 0, 0);

                    bitmap.paras.dwFilterMode = 1;
                    bitmap.paras.nrcDest = new MFVideoNormalizedRect()
                    {
                        left = 0,
                        top = 0,
                        right = 1,
                        bottom = 1
                    };
                    bitmap.paras.dwFlags = MFVideoAlphaBitmapFlags.EntireDDS | MFVideoAlphaBitmapFlags.Alpha;

                    int hr = SetEvrAlphaBitmap(GetMixerBitmap(this.dsMainScreen), bitmap);

                    if (hr != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_set_OSD_alpha_bitmap__EVR);
                    }
                }

                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
#endif
