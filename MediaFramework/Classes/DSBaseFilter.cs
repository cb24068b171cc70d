using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A filter wrapper created by CLSID, with its input and output pins found and connected by position or media type.</summary>
    public class DSBaseFilter : DSSimpleBaseFilter
    {
        protected const int E_POINTER = unchecked((int)0x80004003);
        protected const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);

        /// <summary>Creates the filter of the CLSID and adds it to the graph under Name; false when either step fails.</summary>
        public virtual bool InitCLSID(IFilterGraph2 graph, Guid clsid)
        {
            try
            {
                Filter = FilterGraphTools.AddFilterFromClsid(graph, clsid, Name);
                return true;
            }
            catch (Exception)
            {
                Filter = null;
                return false;
            }
        }

        /// <summary>Connects the pin to the first free input pin of the filter; returns the HRESULT.</summary>
        public virtual int ConnectIn(IFilterGraph2 graph, IPin pin)
        {
            if (Filter == null || pin == null)
                return E_POINTER;

            IPin input = DSHelper.GetFreePin(Filter, PinDirection.Input);
            return input == null ? VFW_E_NOT_FOUND : graph.Connect(pin, input);
        }

        /// <summary>Connects the pin to the filter's input pin number index (1-based); returns the HRESULT.</summary>
        public virtual int ConnectInX(IFilterGraph2 graph, int index, IPin pin)
        {
            if (Filter == null || pin == null)
                return E_POINTER;

            DSHelper.GetPin(Filter, PinDirection.Input, index, out IPin input);
            return input == null ? VFW_E_NOT_FOUND : graph.Connect(pin, input);
        }

        /// <summary>Connects the pin to the first free input pin that accepts the media type; returns the HRESULT.</summary>
        public virtual int ConnectInByMediaType(IFilterGraph2 graph, IPin pin, Guid mediaType)
        {
            if (Filter == null || pin == null)
                return E_POINTER;

            IPin input = DSHelper.GetFreePinWithMediaType(Filter, PinDirection.Input, mediaType) ?? DSHelper.GetFreePin(Filter, PinDirection.Input);
            if (input == null)
                return VFW_E_NOT_FOUND;

            return graph.Connect(pin, input);
        }

        /// <summary>The first free output pin of the filter; false when there is none.</summary>
        public virtual bool GetOut(out IPin pin)
        {
            pin = Filter == null ? null : DSHelper.GetFreePin(Filter, PinDirection.Output);
            return pin != null;
        }

        /// <summary>The output pin number index (1-based); false when there is none.</summary>
        public virtual bool GetOutPin(int index, out IPin pin)
        {
            pin = null;
            return Filter != null && DSHelper.GetPin(Filter, PinDirection.Output, index, out pin) == 0;
        }

        /// <summary>The first pin of the direction (connected or not) that carries the major type, or null.</summary>
        public IPin FindPin(PinDirection direction, Guid mediaType)
        {
            return Filter == null ? null : DSHelper.GetPinWithMediaTypeAndSubtype(Filter, direction, new System.Collections.Generic.List<Guid> { mediaType }, new System.Collections.Generic.List<Guid> { Guid.Empty });
        }

        /// <summary>The first unconnected pin of the direction whose media types include the major type, or null.</summary>
        public IPin GetFreePinByMediaType(PinDirection direction, Guid mediaType)
        {
            return Filter == null ? null : DSHelper.GetFreePinWithMediaType(Filter, direction, mediaType);
        }
    }
}
