using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The Smart Tee: its first output is the capture branch, its second the preview branch.</summary>
    public class DSSmartTee : DSBaseFilter
    {
        /// <summary>CLSID of the Smart Tee filter.</summary>
        public static readonly Guid CLSID_SmartTee = new Guid("cc58e280-8aa1-11d1-b3f1-00aa003761c5");

        /// <summary>Creates the tee and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_SmartTee);
        }
    }
}
