using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// Base of the encoder and muxer wrappers: the filters a wrapper adds to its graph (compressors,
    /// muxer, file writer), how they are created and connected, and their removal on Clear.
    /// </summary>
    public abstract class DSEncoderBase : DSBaseFilter
    {
        /// <summary>AVI Mux (Windows).</summary>
        public static readonly Guid AviMuxClsid = new Guid("e2510970-f137-11ce-8b67-00aa00a3f1a6");

        /// <summary>File writer (Windows).</summary>
        public static readonly Guid FileWriterClsid = new Guid("8596e5f0-0da5-11d0-bd21-00a0c911ce86");

        /// <summary>Color Space Converter (Windows).</summary>
        public static readonly Guid ColorSpaceConverterClsid = new Guid("1643e180-90f5-11ce-97d5-00aa0055595a");

        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>Every filter this wrapper added, in the order added.</summary>
        protected readonly List<IBaseFilter> Added = new List<IBaseFilter>();

        /// <summary>The filter that writes the output file (file writer, or a muxer that writes itself).</summary>
        protected IBaseFilter Writer;

        /// <summary>Creates the filter of the CLSID and adds it to the graph.</summary>
        protected IBaseFilter AddByClsid(IFilterGraph2 graph, Guid clsid, string name)
        {
            IBaseFilter filter = FilterGraphTools.AddFilterFromClsid(graph, clsid, name);
            Added.Add(filter);
            return filter;
        }

        /// <summary>Creates the named filter of the category through its moniker and adds it to the graph; null when there is none.</summary>
        protected IBaseFilter AddByName(IFilterGraph2 graph, string name, Guid category)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            foreach (DsDevice device in DsDevice.GetDevicesOfCat(category))
            {
                if (device.Name != name)
                    continue;

                if (graph.AddSourceFilterForMoniker(device.Mon, null, name, out IBaseFilter filter) != 0 || filter == null)
                    return null;

                Added.Add(filter);
                return filter;
            }

            return null;
        }

        /// <summary>A codec by name: from the DirectShow filters when useFilters, else from the compressor category.</summary>
        protected IBaseFilter AddCodec(IFilterGraph2 graph, string name, bool useFilters, Guid compressorCategory)
        {
            return AddByName(graph, name, useFilters ? FilterCategory.LegacyAmFilterCategory : compressorCategory);
        }

        /// <summary>Adds a file writer that writes the file; it becomes the Writer.</summary>
        protected IBaseFilter AddWriter(IFilterGraph2 graph, string fileName)
        {
            Writer = AddByClsid(graph, FileWriterClsid, "File writer");
            DsError.ThrowExceptionForHR(SetFileName(Writer, fileName));
            return Writer;
        }

        /// <summary>Sets the file the filter writes, through its IFileSinkFilter.</summary>
        protected static int SetFileName(IBaseFilter filter, string fileName)
        {
            var sink = filter as IFileSinkFilter;
            return sink == null ? E_NOINTERFACE : sink.SetFileName(fileName, null);
        }

        /// <summary>Connects the pin to the first free input pin of the filter, with the media type when one is given.</summary>
        protected static int ConnectPin(IGraphBuilder graph, IPin pin, IBaseFilter filter, AMMediaType mediaType = null)
        {
            if (pin == null || filter == null)
                return E_POINTER;

            IPin input = DSHelper.GetFreePin(filter, PinDirection.Input);
            if (input == null)
                return VFW_E_NOT_FOUND;

            return mediaType == null ? graph.Connect(pin, input) : graph.ConnectDirect(pin, input, mediaType);
        }

        /// <summary>Connects the first free output pin of one filter to the first free input pin of the next.</summary>
        protected static int ConnectFilters(IGraphBuilder graph, IBaseFilter from, IBaseFilter to, AMMediaType mediaType = null)
        {
            if (from == null || to == null)
                return E_POINTER;

            IPin output = DSHelper.GetFreePin(from, PinDirection.Output);
            return output == null ? VFW_E_NOT_FOUND : ConnectPin(graph, output, to, mediaType);
        }

        /// <summary>The first audio type the output pin offers with the channels, sample rate and bits (0 = any), or null.</summary>
        protected static AMMediaType FindAudioType(IBaseFilter filter, int channels, int sampleRate, int bits)
        {
            IPin output = filter == null ? null : DSHelper.GetFreePin(filter, PinDirection.Output);
            if (output == null || output.EnumMediaTypes(out IEnumMediaTypes types) != 0)
                return null;

            var type = new AMMediaType[1];
            while (types.Next(1, type, IntPtr.Zero) == 0)
            {
                if (type[0].formatType == FormatType.WaveEx && type[0].formatPtr != IntPtr.Zero)
                {
                    var format = (WaveFormatEx)Marshal.PtrToStructure(type[0].formatPtr, typeof(WaveFormatEx));
                    if ((channels <= 0 || format.nChannels == channels) && (sampleRate <= 0 || format.nSamplesPerSec == sampleRate) && (bits <= 0 || format.wBitsPerSample == bits))
                        return type[0];
                }

                DsUtils.FreeAMMediaType(type[0]);
            }

            return null;
        }

        /// <summary>
        /// The pin's first video type with the forced frame rate and, when given, frame size; null when
        /// the pin offers no VIDEOINFOHEADER type.
        /// </summary>
        protected static AMMediaType ForcedVideoType(IPin pin, double frameRate, int width, int height)
        {
            if (pin == null || pin.EnumMediaTypes(out IEnumMediaTypes types) != 0)
                return null;

            var type = new AMMediaType[1];
            while (types.Next(1, type, IntPtr.Zero) == 0)
            {
                if (type[0].formatType == FormatType.VideoInfo && type[0].formatPtr != IntPtr.Zero)
                {
                    var header = (VideoInfoHeader)Marshal.PtrToStructure(type[0].formatPtr, typeof(VideoInfoHeader));
                    if (frameRate > 0)
                        header.AvgTimePerFrame = (long)(10000000 / frameRate);
                    if (width > 0 && height > 0)
                    {
                        header.BmiHeader.Width = width;
                        header.BmiHeader.Height = height;
                        header.BmiHeader.ImageSize = width * height * Math.Max(1, (int)header.BmiHeader.BitCount) / 8;
                    }

                    Marshal.StructureToPtr(header, type[0].formatPtr, false);
                    return type[0];
                }

                DsUtils.FreeAMMediaType(type[0]);
            }

            return null;
        }

        /// <summary>The frame size of the video type the filter's first input pin is connected with; false when not connected.</summary>
        protected static bool GetConnectedVideoSize(IBaseFilter filter, out int width, out int height)
        {
            width = height = 0;
            IPin input = filter == null ? null : DSHelper.GetPin(filter, PinDirection.Input);
            var type = new AMMediaType();
            if (input == null || input.ConnectionMediaType(type) != 0)
                return false;

            try
            {
                if (type.formatPtr == IntPtr.Zero || (type.formatType != FormatType.VideoInfo && type.formatType != FormatType.VideoInfo2))
                    return false;

                BitmapInfoHeader bmi = type.formatType == FormatType.VideoInfo
                    ? ((VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader))).BmiHeader
                    : ((VideoInfoHeader2)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader2))).BmiHeader;
                width = bmi.Width;
                height = Math.Abs(bmi.Height);
                return true;
            }
            finally
            {
                DsUtils.FreeAMMediaType(type);
            }
        }

        /// <summary>Points the writer at another file (while the graph is stopped); returns the HRESULT.</summary>
        public virtual int ChangeFilename(string fileName)
        {
            return Writer == null ? E_POINTER : SetFileName(Writer, fileName);
        }

        /// <summary>Removes every filter the wrapper added from its graph and releases them.</summary>
        public override void Clear()
        {
            foreach (IBaseFilter filter in Added)
            {
                if (filter.QueryFilterInfo(out FilterInfo info) == 0 && info.pGraph != null)
                    info.pGraph.RemoveFilter(filter);

                DSHelper.ReleaseCOM(filter);
            }

            Added.Clear();
            Writer = null;
            Filter = null;
        }
    }
}
