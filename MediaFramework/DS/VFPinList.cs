using System;
using System.Collections.Generic;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    /// <summary>The pins of a filter, as PinInfo (filter, direction, name), in the filter's pin order.</summary>
    public class VFPinList : IDisposable
    {
        /// <summary>The pins' information, in the filter's pin order.</summary>
        public List<DirectShowLib.PinInfo> list = new List<DirectShowLib.PinInfo>();

        /// <summary>Reads the pins of the filter; a null filter gives an empty list.</summary>
        public VFPinList(IBaseFilter filter)
        {
            if (filter == null || filter.EnumPins(out IEnumPins pins) != 0 || pins == null)
                return;

            var pin = new IPin[1];
            while (pins.Next(1, pin, IntPtr.Zero) == 0 && pin[0] != null)
            {
                if (pin[0].QueryPinInfo(out DirectShowLib.PinInfo info) == 0)
                    list.Add(info);

                DSHelper.ReleaseCOM(pin[0]);
                pin[0] = null;
            }

            DSHelper.ReleaseCOM(pins);
        }

        /// <summary>Number of pins (also callable as Count(), see VFPinListExtensions).</summary>
        public int Count => list.Count;

        public DirectShowLib.PinInfo this[int index] => list[index];

        public DirectShowLib.PinInfo PinInfo(int index)
        {
            return list[index];
        }

        /// <summary>Releases the filter references the pin infos hold and empties the list.</summary>
        public void Clear()
        {
            foreach (DirectShowLib.PinInfo info in list)
                DSHelper.ReleaseCOM(info.filter);

            list.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
