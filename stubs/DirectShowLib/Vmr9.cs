// Stand-in for the DirectShow interop: the Video Mixing Renderer 9 interfaces (configuration,
// windowless control, mixer bitmap, deinterlacing) with their structures and enums.
using System;
using System.Runtime.InteropServices;
using DirectShowLib.DirectX;

namespace DirectShowLib
{
    [Flags]
    public enum VMR9Mode
    {
        Windowed = 0x1,
        Windowless = 0x2,
        Renderless = 0x4
    }

    [Flags]
    public enum VMR9AlphaBitmapFlags
    {
        None = 0,
        Disable = 0x1,
        hDC = 0x2,
        EntireDDS = 0x4,
        SrcColorKey = 0x8,
        SrcRect = 0x10,
        FilterMode = 0x20
    }

    public enum VMR9SampleFormat
    {
        None = 0,
        ProgressiveFrame = 2,
        FieldInterleavedEvenFirst = 3,
        FieldInterleavedOddFirst = 4,
        FieldSingleEven = 5,
        FieldSingleOdd = 6
    }

    [Flags]
    public enum VMR9DeinterlaceTech
    {
        Unknown = 0,
        BOBLineReplicate = 0x1,
        BOBVerticalStretch = 0x2,
        MedianFiltering = 0x4,
        EdgeFiltering = 0x10,
        FieldAdaptive = 0x20,
        PixelAdaptive = 0x40,
        MotionVectorSteered = 0x80
    }

    /// <summary>A rectangle in the renderer's normalized coordinates (0..1).</summary>
    public struct NormalizedRect
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
    }

    public struct VMR9Frequency
    {
        public int dwNumerator;
        public int dwDenominator;
    }

    /// <summary>The bitmap the VMR-9 mixer blends over the video (OSD).</summary>
    public struct VMR9AlphaBitmap
    {
        public VMR9AlphaBitmapFlags dwFlags;
        public IntPtr hdc;
        public IDirect3DSurface9 pDDS;
        public DsRect rSrc;
        public NormalizedRect rDest;
        public float fAlpha;
        public int clrSrcKey;
        public int dwFilterMode;
    }

    /// <summary>Describes a video stream to the deinterlacer.</summary>
    public struct VMR9VideoDesc
    {
        public int dwSize;
        public int dwSampleWidth;
        public int dwSampleHeight;
        public VMR9SampleFormat SampleFormat;
        public int dwFourCC;
        public VMR9Frequency InputSampleFreq;
        public VMR9Frequency OutputFrameFreq;
    }

    /// <summary>The video description in the layout the enhanced video renderer's deinterlacer takes (same as VMR9VideoDesc).</summary>
    public struct VideoDescriptionEVR
    {
        public int dwSize;
        public int dwSampleWidth;
        public int dwSampleHeight;
        public VMR9SampleFormat SampleFormat;
        public int dwFourCC;
        public VMR9Frequency InputSampleFreq;
        public VMR9Frequency OutputFrameFreq;
    }

    public struct VMR9DeinterlaceCaps
    {
        public int dwSize;
        public int dwNumPreviousOutputFrames;
        public int dwNumForwardRefSamples;
        public int dwNumBackwardRefSamples;
        public VMR9DeinterlaceTech DeinterlaceTechnology;
    }

    [Guid("5a804648-4f66-4867-9c43-4f5c822cf1b8")]
    public interface IVMRFilterConfig9
    {
        int SetNumberOfStreams(int maxStreams);
        int SetRenderingMode(VMR9Mode mode);
    }

    [Guid("8f537d09-f85e-4414-b23b-502e54c79927")]
    public interface IVMRWindowlessControl9
    {
        int SetVideoPosition(DsRect source, DsRect destination);
        int SetVideoClippingWindow(IntPtr hwnd);
        int RepaintVideo(IntPtr hwnd, IntPtr hdc);
        int DisplayModeChanged();
    }

    /// <summary>
    /// Only SetAlphaBitmap is declared. The Windows interface also has UpdateAlphaBitmapParameters
    /// and GetAlphaBitmapParameters.
    /// </summary>
    [Guid("ced175e5-1935-4820-81bd-ff6ad00c9108")]
    public interface IVMRMixerBitmap9
    {
        int SetAlphaBitmap(ref VMR9AlphaBitmap bitmap);
    }

    /// <summary>
    /// Three of the Windows interface's seven methods are declared. GetDeinterlaceMode,
    /// GetDeinterlacePrefs, SetDeinterlacePrefs and GetActualDeinterlaceMode are absent.
    /// </summary>
    [Guid("a215fb8d-13c2-4f7f-993c-003d6271a459")]
    public interface IVMRDeinterlaceControl9
    {
        int GetNumberOfDeinterlaceModes(ref VMR9VideoDesc videoDescription, ref int numberOfModes, Guid[] modes);
        int GetDeinterlaceModeCaps(Guid mode, ref VMR9VideoDesc videoDescription, ref VMR9DeinterlaceCaps caps);
        int SetDeinterlaceMode(int streamId, Guid mode);
    }
}
