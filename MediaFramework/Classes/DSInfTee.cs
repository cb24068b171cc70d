using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The Infinite Pin Tee: one input, and a new output pin each time the last free one gets connected.</summary>
    public class DSInfTee : DSBaseFilter
    {
        /// <summary>CLSID of the Infinite Pin Tee filter.</summary>
        public static readonly Guid CLSID_InfTee = new Guid("f8388a40-d5bb-11d0-be5a-0080c706568e");

        /// <summary>Creates the tee and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_InfTee);
        }

        /// <summary>Whether the tee is fed and its first output has been connected downstream (so the next output is the one to use).</summary>
        public bool CheckConnection(IFilterGraph2 graph)
        {
            if (Filter == null)
                return false;

            DSHelper.GetPin(Filter, PinDirection.Input, 1, out IPin input);
            DSHelper.GetPin(Filter, PinDirection.Output, 1, out IPin output);
            return input != null && output != null && input.ConnectedTo(out IPin upstream) == 0 && upstream != null
                && output.ConnectedTo(out IPin downstream) == 0 && downstream != null;
        }

        /// <summary>The number of pins of the tee, its input included.</summary>
        public int PinsCount()
        {
            int count = 0;
            if (Filter == null || Filter.EnumPins(out IEnumPins pins) != 0)
                return count;

            var pin = new IPin[1];
            while (pins.Next(1, pin, IntPtr.Zero) == 0)
                count++;
            return count;
        }
    }
}
