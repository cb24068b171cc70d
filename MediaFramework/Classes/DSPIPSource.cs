using System;
using System.Drawing;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The engine's picture-in-picture mixer: input pin n+1 feeds layer n, and the layers are drawn into one output.</summary>
    public class DSPIPSource : DSBaseFilter
    {
        /// <summary>CLSID of the engine's picture-in-picture filter.</summary>
        public static readonly Guid CLSID_PIP = new Guid("7c1e37b2-5e0a-4a4b-9f43-2b8d5c1a6e04");

        public DSPIPSource()
        {
            Name = "PIP";
        }

        /// <summary>The mixer's settings interface, once InitIntf found it.</summary>
        public IVFPIP Intf { get; private set; }

        /// <summary>Creates the mixer and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_PIP);
        }

        /// <summary>Gets the mixer's settings interface; false when the filter has none.</summary>
        public bool InitIntf()
        {
            Intf = Filter as IVFPIP;
            return Intf != null;
        }

        /// <summary>Places the layer in the output frame.</summary>
        public void SetLayerPosition(int layer, int left, int top, int width, int height)
        {
            Intf?.SetLayerPosition(layer, left, top, width, height);
        }

        /// <summary>Sets the layer's transparency (0 to 255, 255 opaque) and flips.</summary>
        public void SetLayerSettings(int layer, int transparency, bool flipX, bool flipY)
        {
            Intf?.SetLayerSettings(layer, transparency, flipX, flipY);
        }

        /// <summary>Sets the output frame size, background colour or image, and frame rate.</summary>
        public void SetOutputSettings(int width, int height, Color backgroundColor, string backgroundImage, double frameRate)
        {
            Intf?.SetOutputSettings(width, height, backgroundColor, backgroundImage, frameRate);
        }

        /// <inheritdoc />
        public override void Clear()
        {
            Intf = null;
            base.Clear();
        }
    }
}
