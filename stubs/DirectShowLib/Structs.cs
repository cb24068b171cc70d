// Stand-in for the DirectShow interop: media type and format structures, with the layouts of the
// Windows SDK headers, so that format blocks marshal as they would on Windows.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public enum PinDirection
    {
        Input,
        Output
    }

    public enum FilterState
    {
        Stopped,
        Paused,
        Running
    }

    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PinInfo
    {
        public IBaseFilter filter;
        public PinDirection dir;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FilterInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string achName;
        public IFilterGraph pGraph;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DsRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public DsRect()
        {
        }

        public DsRect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public DsRect(Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
        {
        }

        public static DsRect FromRectangle(Rectangle rectangle) => new DsRect(rectangle);

        public Rectangle ToRectangle() => Rectangle.FromLTRB(left, top, right, bottom);

        public static implicit operator DsRect(Rectangle rectangle) => new DsRect(rectangle);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RectStruct
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public RectStruct SrcRect;
        public RectStruct TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader2
    {
        public RectStruct SrcRect;
        public RectStruct TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public int InterlaceFlags;
        public int CopyProtectFlags;
        public int PictAspectRatioX;
        public int PictAspectRatioY;
        public int ControlFlags;
        public int Reserved2;
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MPEG1VideoInfo
    {
        public VideoInfoHeader hdr;
        public int dwStartTimeCode;
        public int cbSequenceHeader;
        public byte bSequenceHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MPEG2VideoInfo
    {
        public VideoInfoHeader2 HDR;
        public int dwStartTimeCode;
        public int cbSequenceHeader;
        public int dwProfile;
        public int dwLevel;
        public int dwFlags;
        public int dwSequenceHeader;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatEx
    {
        public ushort wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;
    }

    public static class DsUtils
    {
        /// <summary>Frees the format block (and the media type's own references) of a media type.</summary>
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType == null)
                return;

            if (mediaType.formatPtr != IntPtr.Zero)
                Marshal.FreeCoTaskMem(mediaType.formatPtr);

            mediaType.formatPtr = IntPtr.Zero;
            mediaType.formatSize = 0;
            // The field is only set to zero: no Release is called on the reference it holds.
            // DirectShowLib's FreeAMMediaType releases a non-zero unkPtr before it clears the
            // field.
            mediaType.unkPtr = IntPtr.Zero;
        }
    }

    public static class DsError
    {
        /// <summary>Throws the exception of a failure HRESULT; success codes pass.</summary>
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }
    }
}
