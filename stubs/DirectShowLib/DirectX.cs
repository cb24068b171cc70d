// Stand-in for the Direct3D 9 interop the OSD uses. There is no Direct3D here: Direct3DCreate9
// returns a managed stand-in whose device creates plain memory surfaces, and FillD3DSurfaceFromBitmap
// copies a bitmap's pixels into such a surface.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DirectShowLib.DirectX
{
    public enum D3DFORMAT
    {
        UNKNOWN = 0,
        R8G8B8 = 20,
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        R5G6B5 = 23,
        X1R5G5B5 = 24
    }

    public enum D3DPOOL
    {
        DEFAULT = 0,
        MANAGED = 1,
        SYSTEMMEM = 2,
        SCRATCH = 3
    }

    public enum D3DSWAPEFFECT
    {
        DISCARD = 1,
        FLIP = 2,
        COPY = 3
    }

    public enum D3DDEVTYPE
    {
        HAL = 1,
        REF = 2,
        SW = 3,
        NULLREF = 4
    }

    [Flags]
    public enum CreateFlags
    {
        FPU_PRESERVE = 0x02,
        MULTITHREADED = 0x04,
        SOFTWARE_VERTEXPROCESSING = 0x20,
        HARDWARE_VERTEXPROCESSING = 0x40,
        MIXED_VERTEXPROCESSING = 0x80
    }

    public struct D3DDISPLAYMODE
    {
        public uint Width;
        public uint Height;
        public uint RefreshRate;
        public D3DFORMAT Format;
    }

    public struct D3DPRESENT_PARAMETERS
    {
        public uint BackBufferWidth;
        public uint BackBufferHeight;
        public D3DFORMAT BackBufferFormat;
        public uint BackBufferCount;
        public D3DSWAPEFFECT SwapEffect;
        public IntPtr hDeviceWindow;
        public bool Windowed;
    }

    public struct D3DSURFACE_DESC
    {
        public D3DFORMAT Format;
        public D3DPOOL Pool;
        public uint Width;
        public uint Height;
    }

    public struct D3DLOCKED_RECT
    {
        public int Pitch;
        public IntPtr pBits;
    }

    public interface IDirect3D9
    {
        int GetAdapterDisplayMode(uint adapter, out D3DDISPLAYMODE mode);
        int CreateDevice(uint adapter, D3DDEVTYPE deviceType, IntPtr focusWindow, CreateFlags behaviorFlags, ref D3DPRESENT_PARAMETERS presentationParameters, out object device);
    }

    public interface IDirect3DDevice9
    {
        int CreateOffscreenPlainSurface(uint width, uint height, D3DFORMAT format, D3DPOOL pool, out object surface, object sharedHandle);
    }

    public interface IDirect3DSurface9
    {
        int GetDesc(out D3DSURFACE_DESC description);
        int LockRect(out D3DLOCKED_RECT lockedRect, IntPtr rect, int flags);
        int UnlockRect();
    }

    public static class Direct3D
    {
        /// <summary>Creates the Direct3D 9 object (the stand-in: one adapter showing a 1920 x 1080, 32-bit desktop).</summary>
        public static IDirect3D9 Direct3DCreate9(uint sdkVersion)
        {
            return new Direct3D9();
        }

        /// <summary>Copies the bitmap's pixels (as 32-bit ARGB) into the surface, clipped to the smaller of the two.</summary>
        public static void FillD3DSurfaceFromBitmap(IDirect3DSurface9 surface, ref Bitmap bitmap)
        {
            if (surface == null || bitmap == null || surface.GetDesc(out D3DSURFACE_DESC desc) != 0)
                return;

            int width = Math.Min((int)desc.Width, bitmap.Width);
            int height = Math.Min((int)desc.Height, bitmap.Height);
            if (width <= 0 || height <= 0 || surface.LockRect(out D3DLOCKED_RECT locked, IntPtr.Zero, 0) != 0)
                return;

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    Marshal.Copy(row, 0, locked.pBits + y * locked.Pitch, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
                surface.UnlockRect();
            }
        }
    }

    /// <summary>The stand-in Direct3D 9 object.</summary>
    public class Direct3D9 : IDirect3D9
    {
        public int GetAdapterDisplayMode(uint adapter, out D3DDISPLAYMODE mode)
        {
            mode = new D3DDISPLAYMODE { Width = 1920, Height = 1080, RefreshRate = 60, Format = D3DFORMAT.X8R8G8B8 };
            return adapter == 0 ? 0 : unchecked((int)0x8876086c);
        }

        public int CreateDevice(uint adapter, D3DDEVTYPE deviceType, IntPtr focusWindow, CreateFlags behaviorFlags, ref D3DPRESENT_PARAMETERS presentationParameters, out object device)
        {
            // Adapter, device type, focus window and behavior flags are ignored, and creation
            // always succeeds, where real Direct3D 9 checks them and can fail. The presentation
            // parameters are only stored.
            device = new Direct3DDevice9(presentationParameters);
            return 0;
        }
    }

    /// <summary>The stand-in Direct3D 9 device: creates memory surfaces.</summary>
    public class Direct3DDevice9 : IDirect3DDevice9
    {
        public Direct3DDevice9(D3DPRESENT_PARAMETERS parameters)
        {
            Parameters = parameters;
        }

        public D3DPRESENT_PARAMETERS Parameters { get; }

        public int CreateOffscreenPlainSurface(uint width, uint height, D3DFORMAT format, D3DPOOL pool, out object surface, object sharedHandle)
        {
            surface = new Direct3DSurface9(width, height, format, pool);
            return 0;
        }
    }

    /// <summary>The stand-in surface: 32-bit pixels in managed memory, pinned while locked.</summary>
    public class Direct3DSurface9 : IDirect3DSurface9
    {
        private readonly D3DSURFACE_DESC desc;
        private GCHandle pin;

        public Direct3DSurface9(uint width, uint height, D3DFORMAT format, D3DPOOL pool)
        {
            desc = new D3DSURFACE_DESC { Width = width, Height = height, Format = format, Pool = pool };
            // The format is only recorded: every surface gets 4 bytes per pixel, even for a 16-bit
            // format such as R5G6B5. Pool and shared handle change nothing.
            Pixels = new byte[width * height * 4];
        }

        public byte[] Pixels { get; }

        public int GetDesc(out D3DSURFACE_DESC description)
        {
            description = desc;
            return 0;
        }

        public int LockRect(out D3DLOCKED_RECT lockedRect, IntPtr rect, int flags)
        {
            // The rect and flags are ignored, so the whole surface is always locked, while
            // Direct3D locks just the given rectangle.
            lockedRect = default(D3DLOCKED_RECT);
            if (pin.IsAllocated)
                return unchecked((int)0x8876086c);

            pin = GCHandle.Alloc(Pixels, GCHandleType.Pinned);
            // Pitch here is always width times 4. Real Direct3D may pad rows past that, which is
            // why callers must step by Pitch and not by width.
            lockedRect = new D3DLOCKED_RECT { Pitch = (int)desc.Width * 4, pBits = pin.AddrOfPinnedObject() };
            return 0;
        }

        public int UnlockRect()
        {
            if (!pin.IsAllocated)
                return unchecked((int)0x8876086c);

            pin.Free();
            return 0;
        }
    }
}
