// Stand-in for the DirectShow filter mapper: enumerates the stand-in registry's filters whose pins
// take and give the asked media types, at or above the asked merit, as monikers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using StandIns;

namespace DirectShowLib
{
    /// <summary>Filter merits.</summary>
    public enum Merit
    {
        Preferred = 0x800000,
        Normal = 0x600000,
        Unlikely = 0x400000,
        DoNotUse = 0x200000,
        SwCompressor = 0x100000,
        HwCompressor = 0x100050
    }

    /// <summary>A pin medium (REGPINMEDIUM).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RegPinMedium
    {
        public Guid clsMedium;
        public int dw1;
        public int dw2;
    }

    public interface IFilterMapper2
    {
        int EnumMatchingFilters(out IEnumMoniker enumerator, int flags, bool exactMatch, Merit merit,
            bool inputNeeded, int inputTypesCount, Guid[] inputTypes, RegPinMedium mediumIn, DsGuid pinCategoryIn,
            bool render, bool outputNeeded, int outputTypesCount, Guid[] outputTypes, RegPinMedium mediumOut, DsGuid pinCategoryOut);
    }

    public class FilterMapper2 : IFilterMapper2
    {
        /// <summary>
        /// Only merit and the input and output media types filter the result here. The flags,
        /// exactMatch, both mediums, both pin categories and render are taken but never read, so a
        /// wildcard type matches even when exactMatch is true. The Windows filter mapper applies
        /// all of these arguments.
        /// </summary>
        public int EnumMatchingFilters(out IEnumMoniker enumerator, int flags, bool exactMatch, Merit merit,
            bool inputNeeded, int inputTypesCount, Guid[] inputTypes, RegPinMedium mediumIn, DsGuid pinCategoryIn,
            bool render, bool outputNeeded, int outputTypesCount, Guid[] outputTypes, RegPinMedium mediumOut, DsGuid pinCategoryOut)
        {
            var found = new List<IMoniker>();
            foreach (Registration entry in FilterRegistry.Entries)
            {
                if (entry.Merit < (int)merit)
                    continue;

                StandInFilter filter = entry.Create();
                if (inputNeeded && !HasPin(filter, PinDirection.Input, inputTypesCount, inputTypes))
                    continue;
                if (outputNeeded && !HasPin(filter, PinDirection.Output, outputTypesCount, outputTypes))
                    continue;

                found.Add(new DsDevice.DeviceMoniker(entry));
            }

            enumerator = new MonikerEnumerator(found);
            return 0;
        }

        /// <summary>True when a pin of the direction takes one of the (major, sub) pairs; Guid.Empty matches any.</summary>
        private static bool HasPin(StandInFilter filter, PinDirection direction, int count, Guid[] pairs)
        {
            foreach (StandInPin pin in filter.Pins)
            {
                if (pin.Direction != direction)
                    continue;
                if (count == 0 || pairs == null || pin.MediaTypes.Count == 0)
                    return true;

                for (int i = 0; i < count && 2 * i + 1 < pairs.Length; i++)
                {
                    Guid major = pairs[2 * i], sub = pairs[2 * i + 1];
                    if (pin.MediaTypes.Exists(t => Match(major, t.majorType) && Match(sub, t.subType)))
                        return true;
                }
            }
            return false;
        }

        private static bool Match(Guid asked, Guid offered) => asked == Guid.Empty || offered == Guid.Empty || asked == offered;
    }

    /// <summary>The moniker enumerator the mapper returns.</summary>
    public class MonikerEnumerator : IEnumMoniker
    {
        private readonly List<IMoniker> items;
        private int position;

        public MonikerEnumerator(List<IMoniker> items)
        {
            this.items = items;
        }

        public int Next(int celt, IMoniker[] rgelt, IntPtr pceltFetched)
        {
            int n = 0;
            while (n < celt && position < items.Count)
                rgelt[n++] = items[position++];
            if (pceltFetched != IntPtr.Zero)
                Marshal.WriteInt32(pceltFetched, n);
            return n == celt ? 0 : 1;
        }

        public int Skip(int celt)
        {
            position = Math.Min(items.Count, position + celt);
            return position < items.Count ? 0 : 1;
        }

        public void Reset() => position = 0;

        public void Clone(out IEnumMoniker ppenum) => ppenum = new MonikerEnumerator(items) { position = position };
    }
}
