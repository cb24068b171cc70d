using System;
using DirectShowLib;
using StandIns;

namespace VisioForge.MediaFramework.DS
{
    /// <summary>Graph building helpers: add filters by CLSID or by name.</summary>
    public static class FilterGraphTools
    {
        /// <summary>Creates the filter of the CLSID and adds it to the graph; throws when either step fails.</summary>
        public static IBaseFilter AddFilterFromClsid(IGraphBuilder graphBuilder, Guid clsid, string name)
        {
            if (graphBuilder == null)
                throw new ArgumentNullException(nameof(graphBuilder));

            var filter = (IBaseFilter)ComFactory.CreateInstance(clsid);
            int hr = graphBuilder.AddFilter(filter, name);
            DsError.ThrowExceptionForHR(hr);
            return filter;
        }
    }
}
