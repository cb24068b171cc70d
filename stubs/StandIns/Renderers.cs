// Stand-in for the video renderers that need a Windows host (Video Mixing Renderer 9, Enhanced Video
// Renderer): they accept video and the window and position they are given, keep the OSD bitmap, and
// draw nothing. The VMR-9 offers one software deinterlacing mode (BOB, vertical stretch).
using System;
using DirectShowLib;
using MediaFoundation.EVR;

namespace StandIns
{
    public class Vmr9Filter : StandInFilter, IVMRFilterConfig9, IVMRWindowlessControl9, IVMRMixerBitmap9, IVMRDeinterlaceControl9
    {
        /// <summary>The BOB (vertical stretch) deinterlacing device's GUID.</summary>
        public static readonly Guid BobDeinterlaceMode = new Guid("335aa36e-7884-43a4-9c91-7f87faf3e37e");

        public Vmr9Filter(string name, Guid classId) : base(name, classId)
        {
            AddPin("VMR Input0", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
        }

        public Guid DeinterlaceMode { get; private set; }

        /// <summary>The OSD bitmap the mixer blends (its flags say Disable when cleared).</summary>
        public VMR9AlphaBitmap AlphaBitmap { get; private set; }

        public int SetNumberOfStreams(int maxStreams)
        {
            if (maxStreams < 1 || maxStreams > 16)
                return HResults.InvalidArgument;

            for (int i = Pins.Count; i < maxStreams; i++)
                AddPin("VMR Input" + i, PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
            return 0;
        }

        public int SetRenderingMode(VMR9Mode mode) => 0;

        public int SetVideoPosition(DsRect source, DsRect destination) => 0;

        public int SetVideoClippingWindow(IntPtr hwnd) => 0;

        public int RepaintVideo(IntPtr hwnd, IntPtr hdc) => 0;

        public int DisplayModeChanged() => 0;

        public int SetAlphaBitmap(ref VMR9AlphaBitmap bitmap)
        {
            AlphaBitmap = bitmap;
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

        public int SetDeinterlaceMode(int streamId, Guid mode)
        {
            DeinterlaceMode = mode;
            return 0;
        }
    }

    public class EvrFilter : StandInFilter, IMFVideoMixerBitmap, IMFVideoDisplayControl
    {
        public EvrFilter(string name, Guid classId) : base(name, classId)
        {
            AddPin("EVR Input0", PinDirection.Input, new AMMediaType { majorType = MediaType.Video });
        }

        public int SetVideoWindow(IntPtr hwndVideo) => 0;

        public int SetVideoPosition(MFVideoNormalizedRect source, MFRect destination) => 0;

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
    }
}
