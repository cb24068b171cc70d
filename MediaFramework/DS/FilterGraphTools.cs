using System;
using System.IO;
using System.Text;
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

        /// <summary>Creates the filter of the category with the friendly name and adds it to the graph under that name; null when there is none.</summary>
        public static IBaseFilter AddFilterByName(IGraphBuilder graphBuilder, Guid deviceCategory, string friendlyName)
        {
            if (graphBuilder == null)
                throw new ArgumentNullException(nameof(graphBuilder));

            foreach (DsDevice device in DsDevice.GetDevicesOfCat(deviceCategory))
            {
                if (device.Name != friendlyName)
                    continue;

                if (graphBuilder is IFilterGraph2 graph2)
                {
                    int hr = graph2.AddSourceFilterForMoniker(device.Mon, null, friendlyName, out IBaseFilter added);
                    DsError.ThrowExceptionForHR(hr);
                    return added;
                }

                Guid iid = typeof(IBaseFilter).GUID;
                device.Mon.BindToObject(null, null, ref iid, out object bound);
                var filter = (IBaseFilter)bound;
                DsError.ThrowExceptionForHR(graphBuilder.AddFilter(filter, friendlyName));
                return filter;
            }

            return null;
        }

        /// <summary>Disconnects and removes every filter of the graph.</summary>
        public static void RemoveAllFilters(IGraphBuilder graphBuilder)
        {
            if (graphBuilder == null)
                throw new ArgumentNullException(nameof(graphBuilder));

            DsError.ThrowExceptionForHR(graphBuilder.EnumFilters(out IEnumFilters filters));
            var all = new System.Collections.Generic.List<IBaseFilter>();
            var filter = new IBaseFilter[1];
            while (filters.Next(1, filter, IntPtr.Zero) == 0)
                all.Add(filter[0]);

            foreach (IBaseFilter item in all)
            {
                DsError.ThrowExceptionForHR(graphBuilder.RemoveFilter(item));
                DSHelper.ReleaseCOM(item);
            }
        }

        /// <summary>Writes the graph as text: each filter with its pins, and what each connected output pin feeds.</summary>
        public static void SaveGraphAsText(IGraphBuilder graphBuilder, string fileName)
        {
            if (graphBuilder == null)
                throw new ArgumentNullException(nameof(graphBuilder));

            var text = new StringBuilder();
            DsError.ThrowExceptionForHR(graphBuilder.EnumFilters(out IEnumFilters filters));
            var filter = new IBaseFilter[1];
            while (filters.Next(1, filter, IntPtr.Zero) == 0)
            {
                filter[0].QueryFilterInfo(out FilterInfo info);
                filter[0].GetClassID(out Guid classId);
                text.AppendLine("[" + info.achName + "] " + classId.ToString("B"));

                filter[0].EnumPins(out IEnumPins pins);
                var pin = new IPin[1];
                while (pins.Next(1, pin, IntPtr.Zero) == 0)
                {
                    pin[0].QueryPinInfo(out PinInfo pinInfo);
                    string line = "    " + (pinInfo.dir == PinDirection.Input ? "in  " : "out ") + pinInfo.name;
                    if (pinInfo.dir == PinDirection.Output && pin[0].ConnectedTo(out IPin peer) == 0 && peer != null)
                    {
                        peer.QueryPinInfo(out PinInfo peerInfo);
                        peerInfo.filter.QueryFilterInfo(out FilterInfo peerFilter);
                        line += " -> [" + peerFilter.achName + "] " + peerInfo.name;
                    }

                    text.AppendLine(line);
                }
            }

            File.WriteAllText(fileName, text.ToString());
        }

        /// <summary>
        /// Saves the graph to a file. The graph's persistent storage format needs a Windows host; the file gets the
        /// graph's text description.
        /// </summary>
        public static void SaveGraphFile(IGraphBuilder graphBuilder, string fileName)
        {
            SaveGraphAsText(graphBuilder, fileName);
        }
    }
}
