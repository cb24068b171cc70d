// Stand-in for the video renderers that need a Windows host (Video Mixing Renderer 9, Enhanced Video
// Renderer): they accept video, keep the settings, positions and OSD bitmap they are given, and draw
// nothing. The VMR-9 offers one software deinterlacing mode (BOB, vertical stretch).
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using MediaFoundation.EVR;

namespace StandIns
{
    public class Vmr9Filter : StandInFilter, IVMRFilterConfig9, IVMRWindowlessControl9, IVMRMixerBitmap9, IVMRDeinterlaceControl9
    {
        /// <summary>The BOB (vertical stretch) deinterlacing device's GUID.</summary>
        public static readonly Guid BobDeinterlaceMode = new Guid("335aa36e-7884-43a4-9c91-7f87faf3e37e");

        private VMR9AlphaBitmap alphaBitmap;
        private DsRect sourceRect = new DsRect();
        private DsRect destinationRect = new DsRect();

        public Vmr9Filter(string name, Guid classId) : base(name, classId)
        {
            AddPin("VMR Input0", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
        }

        public int Streams { get; private set; } = 1;

        public VMR9Mode Mode { get; private set; } = VMR9Mode.Windowed;

        public IntPtr ClippingWindow { get; private set; }

        public VMR9AspectRatioMode AspectRatioMode { get; private set; }

        public int BorderColor { get; private set; }

        public Guid DeinterlaceMode { get; private set; } = BobDeinterlaceMode;

        public VMR9DeinterlacePrefs DeinterlacePrefs { get; private set; } = VMR9DeinterlacePrefs.NextBest;

        public int SetNumberOfStreams(int maxStreams)
        {
            if (maxStreams < 1 || maxStreams > 16)
                return HResults.InvalidArgument;

            Streams = maxStreams;
            for (int i = Pins.Count; i < maxStreams; i++)
                AddPin("VMR Input" + i, PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
            return 0;
        }

        public int GetNumberOfStreams(out int maxStreams)
        {
            maxStreams = Streams;
            return 0;
        }

        public int SetRenderingMode(VMR9Mode mode)
        {
            Mode = mode;
            return 0;
        }

        public int GetRenderingMode(out VMR9Mode mode)
        {
            mode = Mode;
            return 0;
        }

        /// <summary>The size of the connected video (from its VIDEOINFOHEADER), or 0 x 0 when nothing is connected.</summary>
        public int GetNativeVideoSize(out int width, out int height, out int aspectRatioWidth, out int aspectRatioHeight)
        {
            width = height = 0;
            AMMediaType type = Pins[0].ConnectedType;
            if (type != null && type.formatType == FormatType.VideoInfo && type.formatPtr != IntPtr.Zero)
            {
                var header = (VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader));
                width = header.BmiHeader.Width;
                height = Math.Abs(header.BmiHeader.Height);
            }

            aspectRatioWidth = width;
            aspectRatioHeight = height;
            return 0;
        }

        public int SetVideoPosition(DsRect source, DsRect destination)
        {
            if (source != null)
                sourceRect = new DsRect(source.left, source.top, source.right, source.bottom);
            if (destination != null)
                destinationRect = new DsRect(destination.left, destination.top, destination.right, destination.bottom);
            return 0;
        }

        public int GetVideoPosition(DsRect source, DsRect destination)
        {
            if (source != null)
            {
                source.left = sourceRect.left;
                source.top = sourceRect.top;
                source.right = sourceRect.right;
                source.bottom = sourceRect.bottom;
            }
            if (destination != null)
            {
                destination.left = destinationRect.left;
                destination.top = destinationRect.top;
                destination.right = destinationRect.right;
                destination.bottom = destinationRect.bottom;
            }
            return 0;
        }

        public int SetAspectRatioMode(VMR9AspectRatioMode mode)
        {
            AspectRatioMode = mode;
            return 0;
        }

        public int SetVideoClippingWindow(IntPtr hwnd)
        {
            ClippingWindow = hwnd;
            return 0;
        }

        public int RepaintVideo(IntPtr hwnd, IntPtr hdc) => 0;

        public int DisplayModeChanged() => 0;

        public int SetBorderColor(int color)
        {
            BorderColor = color;
            return 0;
        }

        public int SetAlphaBitmap(ref VMR9AlphaBitmap bitmap)
        {
            alphaBitmap = bitmap;
            return 0;
        }

        public int UpdateAlphaBitmapParameters(ref VMR9AlphaBitmap bitmap)
        {
            alphaBitmap = bitmap;
            return 0;
        }

        public int GetAlphaBitmapParameters(out VMR9AlphaBitmap bitmap)
        {
            bitmap = alphaBitmap;
            return 0;
        }

        public int GetNumberOfDeinterlaceModes(ref VMR9VideoDesc videoDescription, ref int numberOfModes, Guid[] modes)
        {
            if (modes != null && numberOfModes > 0)
                modes[0] = BobDeinterlaceMode;
            numberOfModes = 1;
            return 0;
        }

        public int GetDeinterlaceModeCaps(Guid mode, ref VMR9VideoDesc videoDescription, ref VMR9DeinterlaceCaps caps)
        {
            if (mode != BobDeinterlaceMode)
                return HResults.InvalidArgument;

            caps.DeinterlaceTechnology = VMR9DeinterlaceTech.BOBVerticalStretch;
            caps.dwNumPreviousOutputFrames = caps.dwNumForwardRefSamples = caps.dwNumBackwardRefSamples = 0;
            return 0;
        }

        public int GetDeinterlaceMode(int streamId, out Guid mode)
        {
            mode = DeinterlaceMode;
            return 0;
        }

        public int SetDeinterlaceMode(int streamId, Guid mode)
        {
            DeinterlaceMode = mode;
            return 0;
        }

        public int GetDeinterlacePrefs(out VMR9DeinterlacePrefs prefs)
        {
            prefs = DeinterlacePrefs;
            return 0;
        }

        public int SetDeinterlacePrefs(VMR9DeinterlacePrefs prefs)
        {
            DeinterlacePrefs = prefs;
            return 0;
        }
    }

    public class EvrFilter : StandInFilter, IMFVideoMixerBitmap, IMFVideoDisplayControl
    {
        public EvrFilter(string name, Guid classId) : base(name, classId)
        {
            AddPin("EVR Input0", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
        }

        public IntPtr VideoWindow { get; private set; }

        public MFVideoNormalizedRect SourceRect { get; private set; }

        public MFRect DestinationRect { get; private set; }

        public int SetVideoWindow(IntPtr hwndVideo)
        {
            VideoWindow = hwndVideo;
            return 0;
        }

        public int SetVideoPosition(MFVideoNormalizedRect source, MFRect destination)
        {
            SourceRect = source;
            DestinationRect = destination;
            return 0;
        }

        public int RepaintVideo() => 0;

        /// <summary>The OSD bitmap the mixer blends, or null when cleared.</summary>
        public MFVideoAlphaBitmap AlphaBitmap { get; private set; }

        public int SetAlphaBitmap(MFVideoAlphaBitmap bitmap)
        {
            if (bitmap == null)
                return HResults.InvalidArgument;

            AlphaBitmap = bitmap;
            return 0;
        }

        public int ClearAlphaBitmap()
        {
            AlphaBitmap = null;
            return 0;
        }

        public int UpdateAlphaBitmapParameters(MFVideoAlphaBitmapParams parameters)
        {
            if (AlphaBitmap == null)
                return HResults.WrongState;

            AlphaBitmap.paras = parameters;
            return 0;
        }

        public int GetAlphaBitmapParameters(MFVideoAlphaBitmapParams parameters)
        {
            MFVideoAlphaBitmapParams current = AlphaBitmap?.paras;
            if (current == null || parameters == null)
                return HResults.WrongState;

            parameters.dwFlags = current.dwFlags;
            parameters.clrSrcKey = current.clrSrcKey;
            parameters.rcSrc = current.rcSrc;
            parameters.nrcDest = current.nrcDest;
            parameters.fAlpha = current.fAlpha;
            parameters.dwFilterMode = current.dwFilterMode;
            return 0;
        }
    }
}
