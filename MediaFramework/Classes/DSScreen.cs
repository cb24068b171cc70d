using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using MediaFoundation.EVR;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// A video screen: the renderer (Video Renderer, VMR-9 windowless or EVR, or a null renderer) drawing into a
    /// window, with stretch or letterbox, zoom, shift and flips applied to the video position.
    /// </summary>
    public class DSScreen : IDisposable
    {
        /// <summary>CLSID of the Null Renderer.</summary>
        public static readonly Guid CLSID_NullRenderer = new Guid("c1f400a4-3f08-11d3-9f0b-006008039e37");

        public static readonly Guid CLSID_VideoRenderer = new Guid("70e102b0-5556-11ce-97c0-00aa0055595a");

        public static readonly Guid CLSID_VMR9 = new Guid("51b4abf3-748f-4e3b-a276-c828330e926a");

        public static readonly Guid CLSID_EVR = new Guid("fa10746c-9b63-4b6c-bc49-fc300ea5f256");

        private const int WS_CHILD = 0x40000000;
        private const int WS_CLIPSIBLINGS = 0x04000000;
        private const int WS_CLIPCHILDREN = 0x02000000;

        /// <summary>The renderer filter.</summary>
        public IBaseFilter dsVideoRenderer;

        /// <summary>The EVR's mixer bitmap interface (EVR only).</summary>
        public IMFVideoMixerBitmap dsMFMixerBitmap;

        public VFVideoRenderer Renderer { get; set; }

        public IntPtr ScreenHandle { get; set; }

        /// <summary>The window's size.</summary>
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>Whether the whole window is used even when the video is smaller.</summary>
        public bool ForceRect { get; set; }

        public bool Stretch { get; set; }

        public bool FlipHorizontal { get; set; }

        public bool FlipVertical { get; set; }

        /// <summary>Zoom in percent above 100% (0 for none), and the shift of the zoomed picture in pixels.</summary>
        public int ZoomRatio { get; set; }

        public int ZoomShiftX { get; set; }

        public int ZoomShiftY { get; set; }

        /// <summary>VMR-9 deinterlacing: the technology name of the mode to set, unless the renderer's default is used.</summary>
        public string DeinterlaceMode { get; set; }

        public bool DeinterlaceUseDefault { get; set; }

        /// <summary>The video size the renderer is created for.</summary>
        public int InputVideoWidth { get; set; }

        public int InputVideoHeight { get; set; }

        /// <summary>The video size the position is computed from.</summary>
        public int VideoInWidth { get; set; }

        public int VideoInHeight { get; set; }

        /// <summary>Creates the renderer of Renderer and adds it to the graph; extraStreams are the extra VMR-9 inputs to make room for.</summary>
        public void Init_Renderer(IFilterGraph2 graph, int extraStreams)
        {
            switch (Renderer)
            {
                case VFVideoRenderer.VideoRenderer:
                    dsVideoRenderer = FilterGraphTools.AddFilterFromClsid(graph, CLSID_VideoRenderer, "Video Renderer");
                    break;
                case VFVideoRenderer.VMR9:
                    dsVideoRenderer = FilterGraphTools.AddFilterFromClsid(graph, CLSID_VMR9, "Video Mixing Renderer 9");
                    // Deinterlacing is the mixer's, which SetNumberOfStreams loads.
                    bool deinterlace = !DeinterlaceUseDefault && !string.IsNullOrEmpty(DeinterlaceMode);
                    if (dsVideoRenderer is IVMRFilterConfig9 config)
                    {
                        if (extraStreams > 0 || deinterlace)
                            config.SetNumberOfStreams(extraStreams + 1);
                        config.SetRenderingMode(VMR9Mode.Windowless);
                    }

                    (dsVideoRenderer as IVMRWindowlessControl9)?.SetVideoClippingWindow(ScreenHandle);
                    if (deinterlace && dsVideoRenderer is IVMRDeinterlaceControl9 control)
                        SetDeinterlaceMode(control);
                    break;
                case VFVideoRenderer.EVR:
                    dsVideoRenderer = FilterGraphTools.AddFilterFromClsid(graph, CLSID_EVR, "Enhanced Video Renderer");
                    (dsVideoRenderer as IMFVideoDisplayControl)?.SetVideoWindow(ScreenHandle);
                    dsMFMixerBitmap = dsVideoRenderer as IMFVideoMixerBitmap;
                    break;
                default:
                    Init_None(graph);
                    break;
            }
        }

        /// <summary>
        /// VMR-9: sets on the main stream the deinterlacing mode whose technology DeinterlaceMode names, as the engine's
        /// Video_Renderer_Deinterlace_Modes lists them (for the same PAL interlaced sample).
        /// </summary>
        private void SetDeinterlaceMode(IVMRDeinterlaceControl9 control)
        {
            var sample = new VMR9VideoDesc
            {
                dwSize = Marshal.SizeOf(typeof(VMR9VideoDesc)), dwSampleWidth = 768, dwSampleHeight = 576, dwFourCC = DSHelper.MakeFOURCC("YV12"),
                SampleFormat = VMR9SampleFormat.FieldInterleavedEvenFirst,
                InputSampleFreq = new VMR9Frequency { dwNumerator = 25000, dwDenominator = 1000 },
                OutputFrameFreq = new VMR9Frequency { dwNumerator = 50000, dwDenominator = 1000 }
            };
            int count = 0;
            control.GetNumberOfDeinterlaceModes(ref sample, ref count, null);
            var modes = new Guid[Math.Max(0, count)];
            control.GetNumberOfDeinterlaceModes(ref sample, ref count, modes);
            var caps = new VMR9DeinterlaceCaps { dwSize = Marshal.SizeOf(typeof(VMR9DeinterlaceCaps)) };
            foreach (Guid mode in modes)
            {
                if (control.GetDeinterlaceModeCaps(mode, ref sample, ref caps) == 0 && DSHelper.VMR9DeinterlaceModeToStr(caps.DeinterlaceTechnology) == DeinterlaceMode)
                {
                    control.SetDeinterlaceMode(0, mode);
                    return;
                }
            }
        }

        /// <summary>Adds a null renderer, which consumes the video without showing it.</summary>
        public void Init_None(IFilterGraph2 graph)
        {
            dsVideoRenderer = FilterGraphTools.AddFilterFromClsid(graph, CLSID_NullRenderer, "Null Renderer");
        }

        /// <summary>The renderer's input pin number index (1-based).</summary>
        public int GetInPin(int index, out IPin pin)
        {
            return DSHelper.GetPin(dsVideoRenderer, PinDirection.Input, index, out pin);
        }

        /// <summary>Connects the pin to the renderer's first free input; returns the HRESULT.</summary>
        public int ConnectIn(IFilterGraph2 graph, IPin pin)
        {
            IPin input = dsVideoRenderer == null ? null : DSHelper.GetFreePin(dsVideoRenderer, PinDirection.Input);
            if (input == null || pin == null)
                return unchecked((int)0x80040216);

            return graph.Connect(pin, input);
        }

        /// <summary>Applies the window and position to the renderer of Renderer.</summary>
        public void UpdateRenderer(IFilterGraph2 graph)
        {
            switch (Renderer)
            {
                case VFVideoRenderer.VideoRenderer:
                    Update_VR(graph);
                    break;
                case VFVideoRenderer.VMR9:
                    Update_VMR9(graph);
                    break;
                case VFVideoRenderer.EVR:
                    Update_EVR(graph);
                    break;
            }
        }

        /// <summary>Video Renderer: makes its window a child of the screen window, at the video position.</summary>
        public void Update_VR(IFilterGraph2 graph)
        {
            var window = dsVideoRenderer as IVideoWindow ?? graph as IVideoWindow;
            if (window == null || ScreenHandle == IntPtr.Zero)
                return;

            window.put_Owner(ScreenHandle);
            window.put_WindowStyle(WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN);
            GetDestination(out int left, out int top, out int right, out int bottom);
            window.SetWindowPosition(left, top, right - left, bottom - top);
            window.put_Visible(-1);
        }

        /// <summary>VMR-9 windowless: sets the source and destination rectangles (a flip swaps the source edges).</summary>
        public void Update_VMR9(IFilterGraph2 graph)
        {
            if (!(dsVideoRenderer is IVMRWindowlessControl9 control))
                return;

            GetDestination(out int left, out int top, out int right, out int bottom);
            var source = new DsRect { left = 0, top = 0, right = VideoInWidth, bottom = VideoInHeight };
            if (FlipHorizontal)
            {
                source.left = VideoInWidth;
                source.right = 0;
            }

            if (FlipVertical)
            {
                source.top = VideoInHeight;
                source.bottom = 0;
            }

            control.SetVideoPosition(source, new DsRect { left = left, top = top, right = right, bottom = bottom });
        }

        /// <summary>EVR: sets the normalized source rectangle (flips swap its edges) and the destination rectangle.</summary>
        public void Update_EVR(IFilterGraph2 graph)
        {
            if (!(dsVideoRenderer is IMFVideoDisplayControl control))
                return;

            GetDestination(out int left, out int top, out int right, out int bottom);
            var source = new MFVideoNormalizedRect
            {
                left = FlipHorizontal ? 1 : 0,
                right = FlipHorizontal ? 0 : 1,
                top = FlipVertical ? 1 : 0,
                bottom = FlipVertical ? 0 : 1
            };
            control.SetVideoPosition(source, new MFRect { left = left, top = top, right = right, bottom = bottom });
        }

        /// <summary>The video's rectangle in the window: stretched, or letterboxed to the video's aspect, then zoomed and shifted.</summary>
        private void GetDestination(out int left, out int top, out int right, out int bottom)
        {
            double width = Width;
            double height = Height;
            if (!Stretch && !ForceRect && VideoInWidth > 0 && VideoInHeight > 0 && Width > 0 && Height > 0)
            {
                double scale = Math.Min((double)Width / VideoInWidth, (double)Height / VideoInHeight);
                width = VideoInWidth * scale;
                height = VideoInHeight * scale;
            }

            double zoom = 1 + ZoomRatio / 100.0;
            width *= zoom;
            height *= zoom;
            left = (int)Math.Round((Width - width) / 2) + ZoomShiftX;
            top = (int)Math.Round((Height - height) / 2) + ZoomShiftY;
            right = left + (int)Math.Round(width);
            bottom = top + (int)Math.Round(height);
        }

        /// <summary>Removes the renderer from its graph and releases it.</summary>
        public void Clear()
        {
            if (dsVideoRenderer == null)
                return;

            if (dsVideoRenderer.QueryFilterInfo(out FilterInfo info) == 0 && info.pGraph != null)
                info.pGraph.RemoveFilter(dsVideoRenderer);

            DSHelper.ReleaseCOM(dsVideoRenderer);
            dsVideoRenderer = null;
            dsMFMixerBitmap = null;
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
