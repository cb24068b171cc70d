using System;
using System.Drawing.Imaging;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// The video effects filter: video effects, motion detection, chroma key, and the frame
    /// callbacks (24- and 32-bit RGB) that it raises as events. Motion and chroma settings are set
    /// on the wrapper and reach the filter through Motion_Update and Chroma_Update.
    /// </summary>
    public class DSVideoEffectsPro : DSBaseFilter
    {
        /// <summary>CLSID of the video effects filter.</summary>
        public static readonly Guid CLSID_VideoEffectsPro = new Guid("584bc432-4596-44ae-9d18-d28c52a0e2d8");

        // The delegates handed to the filter are held here, so they live as long as the filter may call them.
        private readonly BufferCBProc bufferCallback24;
        private readonly BufferCBProc bufferCallback32;
        private readonly MotionCBProc motionCallback;

        public DSVideoEffectsPro()
        {
            Name = "VisioForge Video Effects Pro";
            bufferCallback24 = (buffer, length, width, height, start, stop) => RaiseBuffer(OnBufferEvent24, PixelFormat.Format24bppRgb, buffer, length, width, height, start, stop);
            bufferCallback32 = (buffer, length, width, height, start, stop) => RaiseBuffer(OnBufferEvent32, PixelFormat.Format32bppRgb, buffer, length, width, height, start, stop);
            motionCallback = (matrix, length, similarity) => OnMotionEvent?.Invoke(this, new MotionDetectionInternalEventArgs(matrix, length, similarity));
        }

        /// <summary>Raised with each frame as 24-bit RGB.</summary>
        public event EventHandler<VideoFrameBufferEventArgs2> OnBufferEvent24;

        /// <summary>Raised with each frame as 32-bit RGB.</summary>
        public event EventHandler<VideoFrameBufferEventArgs2> OnBufferEvent32;

        /// <summary>Raised with the motion matrix of each compared frame.</summary>
        public event EventHandler<MotionDetectionInternalEventArgs> OnMotionEvent;

        /// <summary>The filter's effects interface (null before InitIntf).</summary>
        public IVFEffects45 EffectsIntf { get; private set; }

        /// <summary>The filter's main interface: frame callbacks, feature switches, chroma key.</summary>
        public IVFEffectsPro MainIntf { get; private set; }

        /// <summary>The filter's motion detector interface.</summary>
        public IVFMotDetConfig MotionIntf { get; private set; }

        /// <summary>Whether InitIntf found the filter's interfaces.</summary>
        public bool IntfAvailable { get; private set; }

        public bool MotionEnabled { get; set; }

        public bool MotionRed { get; set; }

        public bool MotionGreen { get; set; }

        public bool MotionBlue { get; set; }

        public bool MotionGreyscale { get; set; }

        /// <summary>Same as MotionGreyscale.</summary>
        public bool MotionGrayscale
        {
            get => MotionGreyscale;
            set => MotionGreyscale = value;
        }

        /// <summary>Whether cells whose motion passes MotionCHLThreshold are highlighted.</summary>
        public bool MotionCHLEnabled { get; set; }

        /// <summary>Same as MotionCHLEnabled.</summary>
        public bool MotionCHLEnable
        {
            get => MotionCHLEnabled;
            set => MotionCHLEnabled = value;
        }

        /// <summary>The highlight colour (a packed RGB value).</summary>
        public int MotionCHLColor { get; set; }

        /// <summary>Same as MotionCHLColor.</summary>
        public int MotionCHL
        {
            get => MotionCHLColor;
            set => MotionCHLColor = value;
        }

        public int MotionCHLThreshold { get; set; }

        /// <summary>Number of cells across the motion matrix.</summary>
        public int MotionMatrixWidth { get; set; }

        /// <summary>Same as MotionMatrixWidth.</summary>
        public int MotionMWidth
        {
            get => MotionMatrixWidth;
            set => MotionMatrixWidth = value;
        }

        /// <summary>Number of cells down the motion matrix.</summary>
        public int MotionMatrixHeight { get; set; }

        /// <summary>Same as MotionMatrixHeight.</summary>
        public int MotionMHeight
        {
            get => MotionMatrixHeight;
            set => MotionMatrixHeight = value;
        }

        /// <summary>Frames between two compared frames.</summary>
        public int MotionFrameInterval { get; set; }

        /// <summary>Same as MotionFrameInterval.</summary>
        public int MotionDelay
        {
            get => MotionFrameInterval;
            set => MotionFrameInterval = value;
        }

        public bool MotionDropFramesEnabled { get; set; }

        public int MotionDropFramesThreshold { get; set; }

        /// <summary>Window notified of motion; IntPtr.Zero for none.</summary>
        public IntPtr MotionAppHandle { get; set; }

        public VFChromaColor ChromaColor { get; set; }

        /// <summary>Same as ChromaColor.</summary>
        public VFChromaColor ChromaColorMode
        {
            get => ChromaColor;
            set => ChromaColor = value;
        }

        public int ChromaContrastLow { get; set; }

        public int ChromaContrastHigh { get; set; }

        /// <summary>The image shown where the key colour is; null or empty for none.</summary>
        public string ChromaImageFilename { get; set; }

        /// <summary>Creates the filter and adds it to the graph; false when that fails.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_VideoEffectsPro);
        }

        /// <summary>Gets the filter's interfaces and sets its frame and motion callbacks; false when the filter lacks them.</summary>
        public bool InitIntf()
        {
            EffectsIntf = Filter as IVFEffects45;
            MainIntf = Filter as IVFEffectsPro;
            MotionIntf = Filter as IVFMotDetConfig;
            IntfAvailable = EffectsIntf != null && MainIntf != null && MotionIntf != null;
            if (!IntfAvailable)
                return false;

            MainIntf.set_sg_callback_24(bufferCallback24);
            MainIntf.set_sg_callback_32(bufferCallback32);
            MotionIntf.SetCallback(motionCallback);
            return true;
        }

        /// <summary>Switches the filter's features: effects, motion detection, chroma key and the 24- and 32-bit frame callbacks.</summary>
        public void SetEnabled(bool effects, bool motionDetection, bool chromaKey, bool callback24, bool callback32)
        {
            MainIntf?.set_enabled(effects, motionDetection, chromaKey, callback24, callback32);
        }

        /// <summary>Hands the Motion settings to the filter.</summary>
        public void Motion_Update()
        {
            MotionIntf?.SetSettings(MotionEnabled, MotionRed, MotionGreen, MotionBlue, MotionGreyscale,
                MotionCHLEnabled, MotionCHLColor, MotionCHLThreshold, MotionMatrixWidth, MotionMatrixHeight,
                MotionFrameInterval, MotionDropFramesEnabled, MotionDropFramesThreshold, MotionAppHandle);
        }

        /// <summary>Hands the Motion settings to the filter and restarts its detection from the next frame.</summary>
        public void ResetEngine()
        {
            Motion_Update();
            MotionIntf?.ResetEngine();
        }

        /// <summary>Hands the Chroma settings to the filter.</summary>
        public void Chroma_Update()
        {
            MainIntf?.set_chroma_settings(ChromaColor, ChromaContrastLow, ChromaContrastHigh, ChromaImageFilename);
        }

        /// <summary>Removes the callbacks, forgets the interfaces and takes the filter out of its graph.</summary>
        public override void Clear()
        {
            if (IntfAvailable)
            {
                MainIntf.set_sg_callback_24(null);
                MainIntf.set_sg_callback_32(null);
                MotionIntf.SetCallback(null);
            }

            EffectsIntf = null;
            MainIntf = null;
            MotionIntf = null;
            IntfAvailable = false;
            base.Clear();
        }

        private int RaiseBuffer(EventHandler<VideoFrameBufferEventArgs2> handler, PixelFormat format, IntPtr buffer, int length, int width, int height, long start, long stop)
        {
            if (handler == null)
                return 0;

            var args = new VideoFrameBufferEventArgs2(buffer, length, width, height, format, start, stop);
            handler(this, args);
            return args.UpdateData ? 1 : 0;
        }
    }
}
