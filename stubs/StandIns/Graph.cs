// Stand-in for the Windows filter graph manager and capture graph builder: holds the filters and
// connections the code makes, renders files and pins with stand-in filters, and keeps the state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using DirectShowLib;

namespace StandIns
{
    /// <summary>The source filter for a file: one output pin carrying the file's byte stream.</summary>
    public class FileSourceFilter : StandInFilter
    {
        public FileSourceFilter(string name) : base(name, FilterRegistry.AsyncReaderClsid)
        {
        }

        public MediaFile File { get; private set; }

        public string FileName { get; private set; }

        public int Load(string fileName)
        {
            int hr = MediaFile.Open(fileName, out MediaFile file);
            if (hr != 0)
                return hr;

            File = file;
            FileName = fileName;
            AddPin("Output", PinDirection.Output, new AMMediaType { majorType = MediaType.Stream, subType = file.Container });
            return 0;
        }
    }

    /// <summary>The AVI splitter or WAVE parser: one output pin for each stream of the file upstream.</summary>
    public class SplitterFilter : StandInFilter, IAMStreamSelect
    {
        private MediaFile file;

        public SplitterFilter(string name, Guid classId) : base(name, classId)
        {
            Guid container = classId == FilterRegistry.AviSplitterClsid ? MediaSubType.Avi : MediaSubType.WAVE;
            AddPin("Input", PinDirection.Input, new AMMediaType { majorType = MediaType.Stream, subType = container });
        }

        protected internal override void OnInputConnected(StandInPin pin)
        {
            file = (pin.Peer.Owner as FileSourceFilter)?.File;
            if (file == null || file.Container != pin.MediaTypes[0].subType)
                return;

            for (int i = 0; i < file.Streams.Count; i++)
                AddPin("Stream " + i, PinDirection.Output, file.Streams[i].Type);
        }

        public int Count(out int streams)
        {
            streams = file?.Streams.Count ?? 0;
            return 0;
        }

        public int Info(int index, out AMMediaType mediaType, out AMStreamSelectInfoFlags flags, out int lcid, out int group, out string name, out object obj, out object unk)
        {
            mediaType = null;
            flags = AMStreamSelectInfoFlags.Enabled;
            lcid = 0;
            group = index;
            name = null;
            obj = null;
            unk = null;
            if (file == null || index < 0 || index >= file.Streams.Count)
                return HResults.Fail;

            mediaType = new AMMediaType();
            StandInPin.CopyType(file.Streams[index].Type, mediaType);
            name = "Stream " + index;
            return 0;
        }
    }
}

namespace DirectShowLib
{
    using StandIns;

    public class FilterGraph : IFilterGraph2, IMediaControl
    {
        public readonly List<StandInFilter> Filters = new List<StandInFilter>();

        public FilterState State { get; private set; }

        public int AddFilter(IBaseFilter filter, string name)
        {
            var standIn = filter as StandInFilter;
            if (standIn == null)
                return HResults.NoInterface;

            string unique = name ?? standIn.Name;
            for (int i = 1; Filters.Exists(f => f.Name == unique); i++)
                unique = (name ?? standIn.Name) + " " + i.ToString("0000");

            Filters.Add(standIn);
            standIn.JoinFilterGraph(this, unique);
            return 0;
        }

        public int RemoveFilter(IBaseFilter filter)
        {
            var standIn = filter as StandInFilter;
            if (standIn == null || !Filters.Remove(standIn))
                return HResults.NotFound;

            foreach (StandInPin pin in standIn.Pins)
            {
                if (pin.Peer != null)
                    (pin.Direction == PinDirection.Output ? pin : pin.Peer).Disconnect();
            }
            standIn.JoinFilterGraph(null, null);
            return 0;
        }

        public int EnumFilters(out IEnumFilters enumerator)
        {
            enumerator = new Enumerator<IBaseFilter>(Filters.ConvertAll(f => (IBaseFilter)f));
            return 0;
        }

        public int FindFilterByName(string name, out IBaseFilter filter)
        {
            filter = Filters.Find(f => f.Name == name);
            return filter == null ? HResults.NotFound : 0;
        }

        public int ConnectDirect(IPin pinOut, IPin pinIn, AMMediaType mediaType)
        {
            return pinOut == null ? HResults.Fail : pinOut.Connect(pinIn, mediaType);
        }

        public int Disconnect(IPin pin)
        {
            return pin == null ? HResults.Fail : pin.Disconnect();
        }

        public int Connect(IPin pinOut, IPin pinIn)
        {
            return ConnectDirect(pinOut, pinIn, null);
        }

        /// <summary>Connects the pin to a renderer (or splitter) for its media type, and renders on downstream.</summary>
        public int Render(IPin pinOut)
        {
            var pin = pinOut as StandInPin;
            if (pin == null || pin.Direction != PinDirection.Output || pin.MediaTypes.Count == 0)
                return HResults.CannotRender;

            AMMediaType type = pin.MediaTypes[0];
            Guid classId;
            if (type.majorType == MediaType.Video)
                classId = FilterRegistry.VideoRendererClsid;
            else if (type.majorType == MediaType.Audio)
                classId = FilterRegistry.AudioRendererClsid;
            else if (type.subType == MediaSubType.Avi)
                classId = FilterRegistry.AviSplitterClsid;
            else if (type.subType == MediaSubType.WAVE)
                classId = FilterRegistry.WaveParserClsid;
            else
                return HResults.CannotRender;

            StandInFilter next = FilterRegistry.Create(classId);
            AddFilter(next, null);
            int hr = pin.Connect(next.Pins.Find(p => p.Direction == PinDirection.Input), null);
            if (hr != 0)
            {
                RemoveFilter(next);
                return hr;
            }

            foreach (StandInPin output in next.Pins.FindAll(p => p.Direction == PinDirection.Output))
            {
                hr = Render(output);
                if (hr < 0)
                    return hr;
            }
            return 0;
        }

        public int RenderFile(string file, string playList)
        {
            int hr = AddSourceFilter(file, null, out IBaseFilter source);
            if (hr != 0)
                return hr;

            return Render(((StandInFilter)source).Pins[0]);
        }

        public int AddSourceFilter(string fileName, string filterName, out IBaseFilter filter)
        {
            filter = null;
            var source = new FileSourceFilter(filterName ?? fileName);
            int hr = source.Load(fileName);
            if (hr != 0)
                return hr;

            AddFilter(source, filterName ?? fileName);
            filter = source;
            return 0;
        }

        public int AddSourceFilterForMoniker(IMoniker moniker, IBindCtx bindContext, string filterName, out IBaseFilter filter)
        {
            filter = (moniker as DsDevice.DeviceMoniker)?.Entry.Create();
            return filter == null ? HResults.Fail : AddFilter(filter, filterName);
        }

        private int SetState(FilterState state)
        {
            foreach (StandInFilter filter in Filters)
            {
                if (state == FilterState.Running)
                    filter.Run(0);
                else if (state == FilterState.Paused)
                    filter.Pause();
                else
                    filter.Stop();
            }
            State = state;
            return 0;
        }

        public int Run() => SetState(FilterState.Running);

        public int Pause() => SetState(FilterState.Paused);

        public int Stop() => SetState(FilterState.Stopped);

        public int StopWhenReady() => SetState(FilterState.Stopped);

        public int GetState(int msTimeout, out FilterState state)
        {
            state = State;
            return 0;
        }
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private IGraphBuilder graph;

        public int SetFiltergraph(IGraphBuilder graph)
        {
            this.graph = graph;
            return 0;
        }

        public int GetFiltergraph(out IGraphBuilder graph)
        {
            graph = this.graph;
            return graph == null ? HResults.Fail : 0;
        }
    }
}
