// Stand-in for the Media Foundation interop the enhanced video renderer's OSD uses: the mixer
// bitmap interface with its structures and flags.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DirectShowLib.DirectX;

namespace MediaFoundation.EVR
{
    /// <summary>A rectangle in pixels (RECT), made from a System.Drawing rectangle.</summary>
    public class MFRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public static implicit operator MFRect(Rectangle rectangle)
        {
            return new MFRect { left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom };
        }
    }

    [Flags]
    public enum MFVideoAlphaBitmapFlags
    {
        None = 0,
        EntireDDS = 0x00000001,
        SrcColorKey = 0x00000002,
        SrcRect = 0x00000004,
        DestRect = 0x00000008,
        FilterMode = 0x00000010,
        Alpha = 0x00000020,
        BitMask = 0x0000003f
    }

    /// <summary>A rectangle in the mixer's normalized coordinates (0..1).</summary>
    public struct MFVideoNormalizedRect
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
    }

    /// <summary>How the mixer blends the bitmap: which fields apply, color key, source and destination, alpha.</summary>
    public class MFVideoAlphaBitmapParams
    {
        public MFVideoAlphaBitmapFlags dwFlags;
        public int clrSrcKey;
        public MFRect rcSrc;
        public MFVideoNormalizedRect nrcDest;
        public float fAlpha;
        public int dwFilterMode;
    }

    /// <summary>The bitmap the mixer blends over the video: a device context's bitmap or a Direct3D surface.</summary>
    public class MFVideoAlphaBitmap
    {
        public bool GetBitmapFromDC;
        public IntPtr hdc;
        public IDirect3DSurface9 surface;
        public MFVideoAlphaBitmapParams paras;
    }

    [Guid("814c7b20-0fdb-4eec-af8f-f957c8f69edc")]
    public interface IMFVideoMixerBitmap
    {
        int SetAlphaBitmap(MFVideoAlphaBitmap bitmap);
        int ClearAlphaBitmap();
    }
}
