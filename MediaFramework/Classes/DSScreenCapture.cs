using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The engine's screen capture source: a region (or the whole) of one display, at a frame rate.</summary>
    public class DSScreenCapture : DSBaseFilter
    {
        /// <summary>CLSID of the engine's screen capture source filter.</summary>
        public static readonly Guid CLSID_ScreenCapture = new Guid("7c1e37b2-5e0a-4a4b-9f43-2b8d5c1a6e03");

        private IVFScreenCapture intf;

        public DSScreenCapture()
        {
            Name = "Screen Capture";
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public bool FullScreen { get; set; }

        public int DisplayIndex { get; set; }

        public double FrameRate { get; set; }

        /// <summary>The frame rate, under the name the capture setup uses.</summary>
        public double Framerate
        {
            get => FrameRate;
            set => FrameRate = value;
        }

        public bool GrabMouseCursor { get; set; }

        /// <summary>Whether the mouse cursor is drawn, under the name the capture setup uses.</summary>
        public bool Grab
        {
            get => GrabMouseCursor;
            set => GrabMouseCursor = value;
        }

        /// <summary>Whether the filter's settings interface was found.</summary>
        public bool IntfAvailable => intf != null;

        /// <summary>Creates the screen capture filter and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_ScreenCapture);
        }

        /// <summary>Gets the filter's settings interface; false when the filter has none.</summary>
        public bool InitIntf()
        {
            intf = Filter as IVFScreenCapture;
            return intf != null;
        }

        /// <summary>Hands the region, display, frame rate and cursor setting to the filter and returns the frame size it captures.</summary>
        public void Update(out int width, out int height)
        {
            width = Right - Left;
            height = Bottom - Top;
            if (intf == null)
                return;

            intf.SetRect(Left, Top, Right, Bottom, FullScreen, DisplayIndex);
            if (FrameRate > 0)
                intf.SetFrameRate(FrameRate);
            intf.SetGrabMouseCursor(GrabMouseCursor);
            intf.GetOutputSize(out width, out height);
        }

        /// <inheritdoc />
        public override void Clear()
        {
            intf = null;
            base.Clear();
        }
    }
}
