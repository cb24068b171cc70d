using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A filter wrapper that creates the filter of a category by its friendly name (or by its CLSID written as a string).</summary>
    public class DSCatFilter : DSBaseFilter
    {
        /// <summary>The category the filter is listed in.</summary>
        public Guid FilterCategory { get; set; }

        /// <summary>The friendly name of the filter, or its CLSID.</summary>
        public string FilterName { get; set; }

        /// <summary>Creates the named filter of the category through its moniker and adds it to the graph; false when it is not found.</summary>
        public virtual bool Init(IFilterGraph2 graph)
        {
            if (graph == null || string.IsNullOrEmpty(FilterName))
                return false;

            Guid.TryParse(FilterName, out Guid classId);
            foreach (DsDevice device in DsDevice.GetDevicesOfCat(FilterCategory))
            {
                if (device.Name != FilterName && (classId == Guid.Empty || device.ClassID != classId))
                    continue;

                int hr = graph.AddSourceFilterForMoniker(device.Mon, null, string.IsNullOrEmpty(Name) ? device.Name : Name, out Filter);
                if (hr == 0 && Filter != null)
                    return true;

                Filter = null;
                return classId != Guid.Empty && InitCLSID(graph, classId);
            }

            return classId != Guid.Empty && InitCLSID(graph, classId);
        }
    }
}
