using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The simplest filter wrapper: one named DirectShow filter that Clear takes out of its graph and releases.</summary>
    public class DSSimpleBaseFilter : IDisposable
    {
        /// <summary>The wrapped filter (a field: graph calls hand it out through out parameters).</summary>
        public IBaseFilter Filter;

        /// <summary>The name the filter gets in the graph.</summary>
        public string Name { get; set; }

        /// <summary>Removes the filter from the graph it joined and releases it.</summary>
        public virtual void Clear()
        {
            if (Filter == null)
                return;

            if (Filter.QueryFilterInfo(out FilterInfo info) == 0 && info.pGraph != null)
                info.pGraph.RemoveFilter(Filter);

            DSHelper.ReleaseCOM(Filter);
            Filter = null;
        }

        /// <summary>Clears the filter; the wrapper is not used afterwards.</summary>
        public virtual void Dispose()
        {
            Clear();
            GC.SuppressFinalize(this);
        }
    }
}
