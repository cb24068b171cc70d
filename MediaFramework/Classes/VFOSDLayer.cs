using System;
using System.Drawing;
using System.Drawing.Imaging;
using DirectShowLib.DirectX;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>An on-screen-display layer: a transparent bitmap drawn over the video, and its Direct3D surface.</summary>
    public class VFOSDLayer : IDisposable
    {
        public VFOSDLayer(int width, int height)
        {
            Width = width;
            Height = height;
            Bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics = Graphics.FromImage(Bitmap);
            Graphics.Clear(Color.Transparent);
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>Opacity of the layer, 0 (transparent) to 255 (opaque).</summary>
        public int Transparency { get; set; } = 255;

        /// <summary>The layer's picture; draw on it through Graphics.</summary>
        public Bitmap Bitmap { get; }

        public Graphics Graphics { get; }

        /// <summary>The Direct3D surface the layer is copied to for the renderer's alpha bitmap.</summary>
        public IDirect3DSurface9 Surface { get; set; }

        /// <summary>The same surface as Surface, under the name the OSD update code uses.</summary>
        public IDirect3DSurface9 OSD_Surface
        {
            get => Surface;
            set => Surface = value;
        }

        public void Dispose()
        {
            Graphics.Dispose();
            Bitmap.Dispose();
        }
    }
}
