using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The engine's resize filter: crops, resizes (optionally letterboxed) and rotates the video.</summary>
    public class DSResize : DSBaseFilter
    {
        /// <summary>CLSID of the engine's software resize filter.</summary>
        public static readonly Guid CLSID_Resize = new Guid("7c1e37b2-5e0a-4a4b-9f43-2b8d5c1a6e01");

        /// <summary>CLSID of the engine's DirectX resize / rotate filter.</summary>
        public static readonly Guid CLSID_ResizeDirectX = new Guid("7c1e37b2-5e0a-4a4b-9f43-2b8d5c1a6e02");

        private IVFResize intf;

        public DSResize()
        {
            Name = "Resize";
        }

        /// <summary>Which resize filter Init creates; null for the software one.</summary>
        public VFResizeFilterMode? FilterMode { get; set; }

        public int CropLeft { get; set; }

        public int CropTop { get; set; }

        public int CropRight { get; set; }

        public int CropBottom { get; set; }

        /// <summary>The output size.</summary>
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>The input frame size.</summary>
        public int SrcWidth { get; set; }

        public int SrcHeight { get; set; }

        public bool LetterBox { get; set; }

        public VFResizeMode Mode { get; set; }

        public VFRotateMode RotateMode { get; set; }

        /// <summary>Creates the resize filter of the filter mode and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, FilterMode == VFResizeFilterMode.DirectX ? CLSID_ResizeDirectX : CLSID_Resize);
        }

        /// <summary>Gets the filter's settings interface; false when the filter has none.</summary>
        public bool InitIntf()
        {
            intf = Filter as IVFResize;
            return intf != null;
        }

        /// <summary>Hands the crop, size and rotation to the filter and applies them.</summary>
        public void Update()
        {
            if (intf == null)
                return;

            intf.SetCrop(CropLeft, CropTop, CropRight, CropBottom);
            if (Width > 0 && Height > 0)
                intf.SetResize(SrcWidth, SrcHeight, Width, Height, Mode, LetterBox);
            intf.SetRotate(RotateMode);
            intf.Apply();
        }

        /// <inheritdoc />
        public override void Clear()
        {
            intf = null;
            base.Clear();
        }
    }
}
