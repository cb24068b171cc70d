using System;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib;
using StandIns;
using VisioForge.Types;

namespace VisioForge.MediaFramework.DS
{
    /// <summary>DirectShow helpers shared by the media information library and the capture engine.</summary>
    public static class DSHelper
    {
        /// <summary>Releases a COM object; managed objects (the stand-ins) are left to the collector.</summary>
        public static void ReleaseCOM(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
                Marshal.ReleaseComObject(obj);
        }

        /// <summary>The four characters of a FOURCC code, lowest byte first.</summary>
        public static string GetFOURCC(int code)
        {
            var chars = new StringBuilder(4);
            for (int i = 0; i < 4; i++)
                chars.Append((char)((code >> (8 * i)) & 0xFF));
            return chars.ToString();
        }

        /// <summary>
        /// Finds the splitter of a rendered file: the filter connected downstream of the source
        /// filter (the one filter without input pins). Returns false when there is none.
        /// </summary>
        public static bool FindSplitter(IFilterGraph2 graph, out string name)
        {
            name = string.Empty;
            graph.EnumFilters(out IEnumFilters filters);
            var filter = new IBaseFilter[1];
            while (filters.Next(1, filter, IntPtr.Zero) == 0)
            {
                if (GetPin(filter[0], PinDirection.Input) != null)
                    continue;

                IPin output = GetPin(filter[0], PinDirection.Output);
                if (output == null || output.ConnectedTo(out IPin downstream) != 0)
                    continue;

                downstream.QueryPinInfo(out PinInfo info);
                info.filter.QueryFilterInfo(out FilterInfo filterInfo);
                name = filterInfo.achName;
                return true;
            }

            return false;
        }

        /// <summary>The first pin of the filter in the given direction, or null.</summary>
        public static IPin GetPin(IBaseFilter filter, PinDirection direction)
        {
            filter.EnumPins(out IEnumPins pins);
            var pin = new IPin[1];
            while (pins.Next(1, pin, IntPtr.Zero) == 0)
            {
                pin[0].QueryDirection(out PinDirection pinDirection);
                if (pinDirection == direction)
                    return pin[0];
            }

            return null;
        }

        /// <summary>Creates the named filter of the category, or returns null when no such filter exists.</summary>
        private static IBaseFilter CreateFilter(string name, Guid category)
        {
            foreach (DsDevice device in DsDevice.GetDevicesOfCat(category))
            {
                if (device.Name != name)
                    continue;

                Guid iid = typeof(IBaseFilter).GUID;
                device.Mon.BindToObject(null, null, ref iid, out object filter);
                return filter as IBaseFilter;
            }

            return null;
        }

        /// <summary>Whether the named filter of the category has the page: its property pages, or a codec's configuration or about dialog.</summary>
        public static bool HaveFilterPropertyPage(string name, Guid category, VFPropertyPage page)
        {
            IBaseFilter filter = CreateFilter(name, category);
            try
            {
                if (page == VFPropertyPage.Dialog)
                    return filter is ISpecifyPropertyPages pages && pages.GetPages(out Guid[] ids) == 0 && ids.Length > 0;

                var dialogs = filter as IAMVfwCompressDialogs;
                return dialogs != null && dialogs.ShowDialog(page == VFPropertyPage.Format ? VfwCompressDialogs.QueryConfig : VfwCompressDialogs.QueryAbout, IntPtr.Zero) == 0;
            }
            finally
            {
                ReleaseCOM(filter);
            }
        }

        /// <summary>Shows the page of the named filter of the category, owned by the parent window.</summary>
        public static void ShowFilterPropertyPage(IntPtr parent, string name, Guid category, VFPropertyPage page)
        {
            IBaseFilter filter = CreateFilter(name, category);
            try
            {
                if (page == VFPropertyPage.Dialog)
                {
                    if (filter is ISpecifyPropertyPages pages && pages.GetPages(out Guid[] ids) == 0)
                        ComFactory.OleCreatePropertyFrame(parent, name, new object[] { filter }, ids);
                }
                else
                {
                    (filter as IAMVfwCompressDialogs)?.ShowDialog(page == VFPropertyPage.Format ? VfwCompressDialogs.Config : VfwCompressDialogs.About, parent);
                }
            }
            finally
            {
                ReleaseCOM(filter);
            }
        }
    }
}
