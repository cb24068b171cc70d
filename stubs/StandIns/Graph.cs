// Stand-in for the Windows filter graph manager and capture graph builder: holds the filters and
// connections the code makes, renders files and pins with stand-in filters, and keeps the state.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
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

    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEventEx, IMediaSeeking
    {
        public readonly List<StandInFilter> Filters = new List<StandInFilter>();

        private readonly Queue<KeyValuePair<EventCode, IntPtr>> events = new Queue<KeyValuePair<EventCode, IntPtr>>();
        private readonly Stopwatch clock = new Stopwatch();
        private long startPosition;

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

        public int Connect(IPin pinOut, IPin pinIn)
        {
            // Unlike DirectShow's Connect, which can insert intermediate transform filters when
            // the pins do not connect directly, this stub only tries the direct connection with no
            // media type, so a mismatch fails.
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
            // Unlike DirectShow, which searches the registered filters for one that accepts the
            // pin, this stub picks one of four fixed filters from the pin's first media type and
            // returns CannotRender for anything else.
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
            // The bind context is ignored here; only a stub device moniker yields a filter, and
            // any other moniker gives Fail.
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

            lock (events)
            {
                if (state == FilterState.Running)
                    clock.Start();
                else
                    clock.Stop();
                State = state;
                Monitor.PulseAll(events);
            }
            return 0;
        }

        public int Run() => SetState(FilterState.Running);

        public int Pause() => SetState(FilterState.Paused);

        public int Stop() => SetState(FilterState.Stopped);

        /// <summary>
        /// In DirectShow, StopWhenReady pauses the graph and lets the filters cue data before
        /// stopping; this stub stops at once, exactly as Stop does.
        /// </summary>
        public int StopWhenReady() => SetState(FilterState.Stopped);

        public int GetState(int msTimeout, out FilterState state)
        {
            // The timeout is ignored and S_OK is always returned, because this stub changes state
            // at once; DirectShow can instead report that a transition is still in progress.
            state = State;
            return 0;
        }

        public int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int msTimeout)
        {
            eventCode = 0;
            param1 = param2 = IntPtr.Zero;
            lock (events)
            {
                if (events.Count == 0 && msTimeout != 0)
                    Monitor.Wait(events, msTimeout);
                if (events.Count == 0)
                    return HResults.Abort;

                KeyValuePair<EventCode, IntPtr> next = events.Dequeue();
                eventCode = next.Key;
                param1 = next.Value;
                return 0;
            }
        }

        /// <summary>Waits while the graph runs for completion (or an abort); a graph that does not run returns at once.</summary>
        public int WaitForCompletion(int msTimeout, out EventCode eventCode)
        {
            eventCode = 0;
            var deadline = Stopwatch.StartNew();
            lock (events)
            {
                while (true)
                {
                    if (State != FilterState.Running)
                        return HResults.WrongState;

                    foreach (KeyValuePair<EventCode, IntPtr> e in events)
                    {
                        if (e.Key == EventCode.Complete || e.Key == EventCode.UserAbort || e.Key == EventCode.ErrorAbort)
                        {
                            eventCode = e.Key;
                            return 0;
                        }
                    }

                    int left = msTimeout < 0 ? Timeout.Infinite : msTimeout - (int)deadline.ElapsedMilliseconds;
                    if (msTimeout >= 0 && left <= 0)
                        return HResults.Abort;
                    Monitor.Wait(events, left);
                }
            }
        }

        /// <summary>
        /// Nothing is freed here, unlike DirectShow, which releases memory that event parameters
        /// hold; this stub's GetEvent always sets param2 to zero and passes its queued value in
        /// param1.
        /// </summary>
        public int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2) => 0;

        /// <summary>
        /// The window and message are ignored, so no notification is ever posted; callers must poll
        /// GetEvent or WaitForCompletion instead, whereas DirectShow posts the message when events
        /// arrive.
        /// </summary>
        public int SetNotifyWindow(IntPtr hwnd, int message, IntPtr instanceData) => 0;

        /// <summary>The longest stream of the files and seekable sources in the graph, in 100 ns units; a graph without them has none.</summary>
        public int GetDuration(out long duration)
        {
            double seconds = -1;
            foreach (StandInFilter filter in Filters)
            {
                if (filter is FileSourceFilter source && source.File != null)
                    source.File.Streams.ForEach(s => seconds = Math.Max(seconds, s.Length));
                else if (filter is IMediaSeeking seeking && seeking.GetDuration(out long length) == 0)
                    seconds = Math.Max(seconds, length / 10000000.0);
            }

            duration = seconds < 0 ? 0 : (long)(seconds * 10000000);
            return seconds < 0 ? HResults.NotImplemented : 0;
        }

        /// <summary>The time the graph has run since the last seek, in 100 ns units.</summary>
        public int GetCurrentPosition(out long current)
        {
            lock (events)
                current = startPosition + clock.Elapsed.Ticks;
            return 0;
        }

        /// <summary>
        /// The stop position and its flags are ignored and only the current position is set, unlike
        /// DirectShow, which honours both.
        /// </summary>
        public int SetPositions(DsLong current, AMSeekingSeekingFlags currentFlags, DsLong stop, AMSeekingSeekingFlags stopFlags)
        {
            if (current == null || (currentFlags & AMSeekingSeekingFlags.PositioningBitsMask) == AMSeekingSeekingFlags.NoPositioning)
                return 0;

            long position;
            lock (events)
            {
                long now = startPosition + clock.Elapsed.Ticks;
                AMSeekingSeekingFlags mode = currentFlags & AMSeekingSeekingFlags.PositioningBitsMask;
                startPosition = position = mode == AMSeekingSeekingFlags.AbsolutePositioning ? (long)current : now + (long)current;
                if (clock.IsRunning)
                    clock.Restart();
                else
                    clock.Reset();
            }

            // The sources that seek themselves play on from there.
            Filters.FindAll(f => f is IMediaSeeking).ForEach(f => ((IMediaSeeking)f).SetPositions(position, AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning));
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
            if (this.graph == null)
                this.graph = new FilterGraph();
            graph = this.graph;
            return 0;
        }

        /// <summary>
        /// Finds the interface on the filter, on its pins of the category and type, then on the filters up- and
        /// downstream of it, then anywhere in the graph (the whole graph when no filter is given).
        /// </summary>
        public int FindInterface(DsGuid category, DsGuid type, IBaseFilter filter, Guid riid, out object found)
        {
            found = null;
            var start = filter as StandInFilter;
            var candidates = new List<object>();
            if (start != null)
            {
                (start as VideoCaptureDevice)?.AddUpstream(start.Graph);
                candidates.Add(start);
                candidates.AddRange(start.Pins.FindAll(p => Matches(p, category, type)));
                candidates.AddRange(Neighbours(start, PinDirection.Input));
                candidates.AddRange(Neighbours(start, PinDirection.Output));
            }
            if (graph is FilterGraph all)
                candidates.AddRange(all.Filters);

            found = riid == Guid.Empty ? null : candidates.Find(c => Array.Exists(c.GetType().GetInterfaces(), i => i.GUID == riid));
            return found == null ? HResults.NoInterface : 0;
        }

        /// <summary>
        /// Connects the source's output pin of the category and type (or the given pin) to the renderer, through the
        /// compressor when one is given; without a renderer the stream is rendered with the default one.
        /// </summary>
        public int RenderStream(DsGuid category, DsGuid type, object source, IBaseFilter compressor, IBaseFilter renderer)
        {
            GetFiltergraph(out IGraphBuilder g);
            var pin = source as StandInPin ?? Free(source as StandInFilter, PinDirection.Output, category, type);
            if (pin == null)
                return HResults.NoInterface;

            int hr;
            if (compressor is StandInFilter codec)
            {
                hr = g.Connect(pin, Free(codec, PinDirection.Input, null, null));
                if (hr != 0)
                    return hr;
                pin = Free(codec, PinDirection.Output, null, null);
                if (pin == null)
                    return renderer == null ? 0 : HResults.NoInterface;
            }

            if (renderer == null)
                return g.Render(pin);

            StandInPin input = (renderer as StandInFilter)?.Pins.Find(p => p.Direction == PinDirection.Input && p.Peer == null && (pin.MediaTypes.Count == 0 || pin.MediaTypes.Exists(p.Accepts)));
            return input == null ? HResults.NoAcceptableTypes : g.Connect(pin, input);
        }

        private static StandInPin Free(StandInFilter filter, PinDirection direction, DsGuid category, DsGuid type)
        {
            return filter?.Pins.Find(p => p.Direction == direction && p.Peer == null && Matches(p, category, type));
        }

        /// <summary>A pin matches the capture category unless it is the preview pin, and the preview category unless it is the capture pin.</summary>
        private static bool Matches(StandInPin pin, DsGuid category, DsGuid type)
        {
            Guid cat = category, major = type;
            if (cat == PinCategory.Capture && pin.Name == "Preview" || cat == PinCategory.Preview && pin.Name == "Capture")
                return false;
            return major == Guid.Empty || pin.MediaTypes.Count == 0 || pin.MediaTypes.Exists(t => t.majorType == major);
        }

        private static IEnumerable<StandInFilter> Neighbours(StandInFilter filter, PinDirection direction)
        {
            var seen = new HashSet<StandInFilter> { filter };
            var queue = new Queue<StandInFilter>(seen);
            while (queue.Count > 0)
            {
                foreach (StandInPin pin in queue.Dequeue().Pins)
                {
                    if (pin.Direction == direction && pin.Peer != null && seen.Add(pin.Peer.Owner))
                    {
                        queue.Enqueue(pin.Peer.Owner);
                        yield return pin.Peer.Owner;
                    }
                }
            }
        }
    }
}
