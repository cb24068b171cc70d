/*
 * Holds the media types a DirectShow pin offers, finding the pin from a PinInfo by filter,
 * direction and name. Assign locates the pin, adds each enumerated AMMediaType to the list, and
 * releases the enumerator and the pin. The list owns these media types until Clear frees them;
 * Assign calls Clear before refilling.
 */
using System;
using System.Collections.Generic;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    /// <summary>The media types a pin offers.</summary>
    public class VFEnumMediaType
    {
        private readonly List<AMMediaType> items = new List<AMMediaType>();

        public int Count => items.Count;

        /// <summary>
        /// Throws for an index outside 0 to Count-1.
        /// </summary>
        public AMMediaType Items(int index)
        {
            return items[index];
        }

        /// <summary>Reads the media types of the pin the info names (found on its filter by direction and name).</summary>
        public void Assign(PinInfo info)
        {
            // Types from an earlier Assign are freed first.
            Clear();

            IPin pin = FindPin(info);
            // If no pin matches, the list stays empty.
            if (pin == null)
                return;

            if (pin.EnumMediaTypes(out IEnumMediaTypes types) == 0 && types != null)
            {
                var type = new AMMediaType[1];
                while (types.Next(1, type, IntPtr.Zero) == 0 && type[0] != null)
                {
                    items.Add(type[0]);
                    // Reset so that the end of enumeration shows as a null entry rather than the
                    // previous type.
                    type[0] = null;
                }

                DSHelper.ReleaseCOM(types);
            }

            DSHelper.ReleaseCOM(pin);
        }

        /// <summary>Frees the media types and empties the list.</summary>
        public void Clear()
        {
            foreach (AMMediaType type in items)
                DsUtils.FreeAMMediaType(type);

            items.Clear();
        }

        /// <summary>
        /// Returns the first pin on the filter with the same direction and name, which the caller
        /// has to release; every other pin is released here. Returns null when nothing matches or
        /// the filter cannot list its pins.
        /// </summary>
        private static IPin FindPin(PinInfo info)
        {
            if (info.filter == null || info.filter.EnumPins(out IEnumPins pins) != 0 || pins == null)
                return null;

            IPin found = null;
            var pin = new IPin[1];
            while (found == null && pins.Next(1, pin, IntPtr.Zero) == 0 && pin[0] != null)
            {
                if (pin[0].QueryPinInfo(out PinInfo current) == 0 && current.dir == info.dir && current.name == info.name)
                    found = pin[0];
                else
                    DSHelper.ReleaseCOM(pin[0]);

                pin[0] = null;
            }

            DSHelper.ReleaseCOM(pins);
            return found;
        }
    }
}
