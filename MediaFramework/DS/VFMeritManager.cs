using System;
using StandIns;

namespace VisioForge.MediaFramework.DS
{
    /// <summary>Reads and changes the merit of a registered DirectShow filter, found by name.</summary>
    public class VFMeritManager
    {
        /// <summary>Merit of the filter with this name (in the category given as a GUID string, or any); 0 when none.</summary>
        public uint GetFilterMerit(string name, string category)
        {
            Registration entry = Find(name, category);
            return entry == null ? 0 : (uint)entry.Merit;
        }

        /// <summary>Sets the merit of the filter with this name; false when no such filter is registered.</summary>
        public bool SetFilterMerit(string name, string category, uint merit)
        {
            Registration entry = Find(name, category);
            if (entry == null)
                return false;

            entry.Merit = (int)merit;
            return true;
        }

        private static Registration Find(string name, string category)
        {
            if (!string.IsNullOrEmpty(category) && Guid.TryParse(category, out Guid categoryId))
                return FilterRegistry.Find(categoryId, name);

            return FilterRegistry.Entries.Find(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
