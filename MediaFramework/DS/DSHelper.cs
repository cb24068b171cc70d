using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib;
using StandIns;
using VisioForge.MediaFramework.Classes;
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
            return FindPin(filter, direction, pin => true);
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

        /// <summary>Whether the named filter of the category has the page: its property pages (Dialog, Basic), or a codec's configuration dialog (Format).</summary>
        public static bool HaveFilterPropertyPage(string name, Guid category, VFPropertyPage page)
        {
            IBaseFilter filter = CreateFilter(name, category);
            try
            {
                if (page != VFPropertyPage.Format)
                    return filter is ISpecifyPropertyPages pages && pages.GetPages(out Guid[] ids) == 0 && ids.Length > 0;

                var dialogs = filter as IAMVfwCompressDialogs;
                return dialogs != null && dialogs.ShowDialog(VfwCompressDialogs.QueryConfig, IntPtr.Zero) == 0;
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
                if (page != VFPropertyPage.Format)
                {
                    if (filter is ISpecifyPropertyPages pages && pages.GetPages(out Guid[] ids) == 0)
                        ComFactory.OleCreatePropertyFrame(parent, name, new object[] { filter }, ids);
                }
                else
                {
                    (filter as IAMVfwCompressDialogs)?.ShowDialog(VfwCompressDialogs.Config, parent);
                }
            }
            finally
            {
                ReleaseCOM(filter);
            }
        }

        /// <summary>The pin number index (1-based) of the filter in the given direction; returns S_OK, or VFW_E_NOT_FOUND with a null pin.</summary>
        public static int GetPin(IBaseFilter filter, PinDirection direction, int index, out IPin pin)
        {
            pin = null;
            if (filter == null || filter.EnumPins(out IEnumPins pins) != 0)
                return VFW_E_NOT_FOUND;

            var next = new IPin[1];
            int count = 0;
            while (pins.Next(1, next, IntPtr.Zero) == 0)
            {
                next[0].QueryDirection(out PinDirection pinDirection);
                if (pinDirection == direction && ++count == index)
                {
                    pin = next[0];
                    return 0;
                }
            }

            return VFW_E_NOT_FOUND;
        }

        /// <summary>The first unconnected pin of the filter in the given direction, or null.</summary>
        public static IPin GetFreePin(IBaseFilter filter, PinDirection direction)
        {
            return FindPin(filter, direction, pin => !IsConnected(pin));
        }

        /// <summary>The first unconnected pin of the direction that offers (or accepts) the major media type, or null.</summary>
        public static IPin GetFreePinWithMediaType(IBaseFilter filter, PinDirection direction, Guid mediaType)
        {
            return FindPin(filter, direction, pin => !IsConnected(pin) && HasMediaType(pin, mediaType, Guid.Empty));
        }

        /// <summary>The first pin of the direction that offers one of the major type / subtype pairs (lists of equal length), or null.</summary>
        public static IPin GetPinWithMediaTypeAndSubtype(IBaseFilter filter, PinDirection direction, List<Guid> majorTypes, List<Guid> subTypes)
        {
            return FindPin(filter, direction, pin =>
            {
                for (int i = 0; i < majorTypes.Count && i < subTypes.Count; i++)
                {
                    if (HasMediaType(pin, majorTypes[i], subTypes[i]))
                        return true;
                }

                return false;
            });
        }

        /// <summary>The first pin of the filter in the direction that matches; null when none does.</summary>
        private static IPin FindPin(IBaseFilter filter, PinDirection direction, Predicate<IPin> match)
        {
            if (filter == null || filter.EnumPins(out IEnumPins pins) != 0)
                return null;

            var pin = new IPin[1];
            while (pins.Next(1, pin, IntPtr.Zero) == 0)
            {
                pin[0].QueryDirection(out PinDirection pinDirection);
                if (pinDirection == direction && match(pin[0]))
                    return pin[0];
            }

            return null;
        }

        private static bool IsConnected(IPin pin)
        {
            return pin.ConnectedTo(out IPin peer) == 0 && peer != null;
        }

        /// <summary>
        /// Whether the pin carries the major type (and the subtype, unless it is empty): its connection type when
        /// connected, else one of its preferred types. A pin that lists no types, or a major type of GUID_NULL, accepts any.
        /// </summary>
        private static bool HasMediaType(IPin pin, Guid majorType, Guid subType)
        {
            var connected = new AMMediaType();
            if (pin.ConnectionMediaType(connected) == 0)
            {
                bool match = connected.majorType == majorType && (subType == Guid.Empty || connected.subType == subType);
                DsUtils.FreeAMMediaType(connected);
                return match;
            }

            if (pin.EnumMediaTypes(out IEnumMediaTypes types) != 0)
                return false;

            var type = new AMMediaType[1];
            bool any = false;
            while (types.Next(1, type, IntPtr.Zero) == 0)
            {
                any = true;
                bool match = (type[0].majorType == majorType || type[0].majorType == Guid.Empty) && (subType == Guid.Empty || type[0].subType == subType);
                DsUtils.FreeAMMediaType(type[0]);
                if (match)
                    return true;
            }

            return !any && subType == Guid.Empty;
        }

        /// <summary>Breaks the pin's connection at both ends; a null or unconnected pin is left as it is.</summary>
        public static void DisconnectPin(IPin pin)
        {
            if (pin == null)
                return;

            if (pin.ConnectedTo(out IPin peer) == 0 && peer != null)
            {
                peer.Disconnect();
                ReleaseCOM(peer);
            }

            pin.Disconnect();
        }

        /// <summary>
        /// Lets go of a pin reference once it has been handed to a downstream filter: the wrapper's hold on the pin is
        /// released, while the connection it made belongs to the graph and stays.
        /// </summary>
        public static void PinDisconnectAndRelease(IPin pin)
        {
            ReleaseCOM(pin);
        }

        /// <summary>The frame size of a video pin, from its connection type, or else from its first preferred type; 0 when unknown.</summary>
        public static void GetPinVideoInfo(IPin pin, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (pin == null)
                return;

            var type = new AMMediaType();
            if (pin.ConnectionMediaType(type) != 0)
            {
                type = null;
                if (pin.EnumMediaTypes(out IEnumMediaTypes types) == 0)
                {
                    var first = new AMMediaType[1];
                    if (types.Next(1, first, IntPtr.Zero) == 0)
                        type = first[0];
                }
            }

            if (type == null)
                return;

            if (type.formatPtr != IntPtr.Zero && type.formatType == FormatType.VideoInfo)
            {
                var header = (VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader));
                width = header.BmiHeader.Width;
                height = Math.Abs(header.BmiHeader.Height);
            }
            else if (type.formatPtr != IntPtr.Zero && (type.formatType == FormatType.VideoInfo2 || type.formatType == FormatType.Mpeg2Video))
            {
                var header = (VideoInfoHeader2)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader2));
                width = header.BmiHeader.Width;
                height = Math.Abs(header.BmiHeader.Height);
            }

            DsUtils.FreeAMMediaType(type);
        }

        /// <summary>Writes the pin's name, direction, owner filter and connection to the debug output.</summary>
        public static void DebugPinInfo(IPin pin)
        {
            if (pin == null)
            {
                Debug.WriteLine("Pin: null");
                return;
            }

            pin.QueryPinInfo(out PinInfo info);
            string filterName = string.Empty;
            if (info.filter != null && info.filter.QueryFilterInfo(out FilterInfo filterInfo) == 0)
                filterName = filterInfo.achName;

            Debug.WriteLine("Pin: " + info.name + " (" + info.dir + ") of filter " + filterName + (IsConnected(pin) ? ", connected" : ", not connected"));
        }

        /// <summary>
        /// Removes the filters that have none of their pins connected, by kind: sources (no input pins), transforms
        /// (inputs and outputs) and renderers (no output pins). Filters without pins are kept.
        /// </summary>
        public static void KillNotConnectedFilters(IFilterGraph2 graph, bool sources, bool transforms, bool renderers)
        {
            if (graph == null || graph.EnumFilters(out IEnumFilters filters) != 0)
                return;

            var remove = new List<IBaseFilter>();
            var filter = new IBaseFilter[1];
            while (filters.Next(1, filter, IntPtr.Zero) == 0)
            {
                bool hasInput = GetPin(filter[0], PinDirection.Input) != null;
                bool hasOutput = GetPin(filter[0], PinDirection.Output) != null;
                if (!hasInput && !hasOutput)
                    continue;

                bool kind = (!hasInput && sources) || (hasInput && hasOutput && transforms) || (!hasOutput && renderers);
                if (kind && FindPin(filter[0], PinDirection.Input, IsConnected) == null && FindPin(filter[0], PinDirection.Output, IsConnected) == null)
                    remove.Add(filter[0]);
            }

            foreach (IBaseFilter item in remove)
            {
                graph.RemoveFilter(item);
                ReleaseCOM(item);
            }
        }

        /// <summary>The FOURCC code of four characters, first character in the lowest byte.</summary>
        public static int MakeFOURCC(string fourcc)
        {
            return fourcc[0] | (fourcc[1] << 8) | (fourcc[2] << 16) | (fourcc[3] << 24);
        }

        /// <summary>Whether a device of the list has the name.</summary>
        public static bool FilterExists(DsDevice[] devices, string name)
        {
            return devices != null && Array.Exists(devices, d => d.Name == name);
        }

        /// <summary>The display name of a crossbar pin's physical connector type.</summary>
        public static string Crossbar_GetPhysicalPinName(PhysicalConnectorType type)
        {
            switch (type)
            {
                case PhysicalConnectorType.Video_Tuner: return "Video Tuner";
                case PhysicalConnectorType.Video_Composite: return "Video Composite";
                case PhysicalConnectorType.Video_SVideo: return "Video SVideo";
                case PhysicalConnectorType.Video_RGB: return "Video RGB";
                case PhysicalConnectorType.Video_YRYBY: return "Video YRYBY";
                case PhysicalConnectorType.Video_SerialDigital: return "Video Serial Digital";
                case PhysicalConnectorType.Video_ParallelDigital: return "Video Parallel Digital";
                case PhysicalConnectorType.Video_SCSI: return "Video SCSI";
                case PhysicalConnectorType.Video_AUX: return "Video AUX";
                case PhysicalConnectorType.Video_1394: return "Video 1394";
                case PhysicalConnectorType.Video_USB: return "Video USB";
                case PhysicalConnectorType.Video_VideoDecoder: return "Video Decoder";
                case PhysicalConnectorType.Video_VideoEncoder: return "Video Encoder";
                case PhysicalConnectorType.Video_SCART: return "Video SCART";
                case PhysicalConnectorType.Video_Black: return "Video Black";
                case PhysicalConnectorType.Audio_Tuner: return "Audio Tuner";
                case PhysicalConnectorType.Audio_Line: return "Audio Line";
                case PhysicalConnectorType.Audio_Mic: return "Audio Microphone";
                case PhysicalConnectorType.Audio_AESDigital: return "Audio AES/EBU Digital";
                case PhysicalConnectorType.Audio_SPDIFDigital: return "Audio S/PDIF";
                case PhysicalConnectorType.Audio_SCSI: return "Audio SCSI";
                case PhysicalConnectorType.Audio_AUX: return "Audio AUX";
                case PhysicalConnectorType.Audio_1394: return "Audio 1394";
                case PhysicalConnectorType.Audio_USB: return "Audio USB";
                case PhysicalConnectorType.Audio_AudioDecoder: return "Audio Decoder";
                default: return "Unknown";
            }
        }

        /// <summary>The name of a VMR-9 deinterlacing technology.</summary>
        public static string VMR9DeinterlaceModeToStr(VMR9DeinterlaceTech technology)
        {
            switch (technology)
            {
                case VMR9DeinterlaceTech.BOBLineReplicate: return "BOB line replicate";
                case VMR9DeinterlaceTech.BOBVerticalStretch: return "BOB vertical stretch";
                case VMR9DeinterlaceTech.MedianFiltering: return "Median filtering";
                case VMR9DeinterlaceTech.EdgeFiltering: return "Edge filtering";
                case VMR9DeinterlaceTech.FieldAdaptive: return "Field adaptive";
                case VMR9DeinterlaceTech.PixelAdaptive: return "Pixel adaptive";
                case VMR9DeinterlaceTech.MotionVectorSteered: return "Motion vector steered";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Draws a 32-bit image into the top left corner of a 32-bit frame of another size (both bottom-up, 4 bytes a
        /// pixel), clipped to the frame.
        /// </summary>
        public static void DrawUncImage(IntPtr source, int sourceWidth, int sourceHeight, IntPtr target, int targetWidth, int targetHeight)
        {
            if (source == IntPtr.Zero || target == IntPtr.Zero)
                return;

            int width = Math.Min(sourceWidth, targetWidth);
            int height = Math.Min(sourceHeight, targetHeight);
            var line = new byte[width * 4];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(source + (sourceHeight - 1 - y) * sourceWidth * 4, line, 0, line.Length);
                Marshal.Copy(line, 0, target + (targetHeight - 1 - y) * targetWidth * 4, line.Length);
            }
        }

        /// <summary>
        /// The kind of a video capture device: DV when one of its output pins carries DV (a DV camcorder through
        /// MSDV), else a usual capture device.
        /// </summary>
        public static VFDeviceType DetectVideoCaptureDeviceType(IBaseFilter filter, string name)
        {
            if (filter == null)
                return VFDeviceType.Usual;

            bool dv = filter is IAMExtTransport
                || FindPin(filter, PinDirection.Output, pin => HasMediaType(pin, MediaType.Interleaved, MediaSubType.dvsd) || HasMediaType(pin, MediaType.Video, MediaSubType.dvsd)) != null;
            return dv ? VFDeviceType.DV : VFDeviceType.Usual;
        }

        /// <summary>Fills the list with the countries a TV tuner knows: name, country code (the international dialling code) and analog standard.</summary>
        public static void TVTunerGetTVCountryCodes(ref List<DSTVCountry> countries)
        {
            if (countries == null)
                countries = new List<DSTVCountry>();

            countries.Clear();
            foreach (var (name, code, standard) in TVCountries)
                countries.Add(new DSTVCountry { Name = name, Code = code, AnalogStandard = standard });
        }

        private static readonly (string, int, string)[] TVCountries =
        {
            ("Argentina", 54, "PAL_N"), ("Australia", 61, "PAL_B"), ("Austria", 43, "PAL_B"), ("Belgium", 32, "PAL_B"),
            ("Brazil", 55, "PAL_M"), ("Bulgaria", 359, "SECAM_D"), ("Canada", 2, "NTSC_M"), ("China", 86, "PAL_D"),
            ("Czech Republic", 420, "PAL_D"), ("Denmark", 45, "PAL_B"), ("Egypt", 20, "PAL_B"), ("Finland", 358, "PAL_B"),
            ("France", 33, "SECAM_L"), ("Germany", 49, "PAL_B"), ("Greece", 30, "PAL_B"), ("Hungary", 36, "PAL_D"),
            ("India", 91, "PAL_B"), ("Ireland", 353, "PAL_I"), ("Israel", 972, "PAL_B"), ("Italy", 39, "PAL_B"),
            ("Japan", 81, "NTSC_M_J"), ("Mexico", 52, "NTSC_M"), ("Netherlands", 31, "PAL_B"), ("New Zealand", 64, "PAL_B"),
            ("Norway", 47, "PAL_B"), ("Poland", 48, "PAL_D"), ("Portugal", 351, "PAL_B"), ("Romania", 40, "PAL_D"),
            ("Russia", 7, "SECAM_D"), ("South Africa", 27, "PAL_I"), ("South Korea", 82, "NTSC_M"), ("Spain", 34, "PAL_B"),
            ("Sweden", 46, "PAL_B"), ("Switzerland", 41, "PAL_B"), ("Turkey", 90, "PAL_B"), ("Ukraine", 380, "SECAM_D"),
            ("United Kingdom", 44, "PAL_I"), ("United States", 1, "NTSC_M")
        };

        private const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
    }
}
