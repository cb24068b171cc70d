// Stand-in for what Windows runs behind the DirectShow interfaces: a plain managed filter with pins.
// Filters of the stand-in registry derive from it; the stand-in graph adds, connects and runs them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace StandIns
{
    public class StandInFilter : IBaseFilter
    {
        public readonly List<StandInPin> Pins = new List<StandInPin>();

        public StandInFilter(string name, Guid classId)
        {
            Name = name;
            ClassId = classId;
        }

        public string Name { get; internal set; }

        public Guid ClassId { get; }

        public IFilterGraph Graph { get; private set; }

        public FilterState State { get; private set; }

        public StandInPin AddPin(string name, PinDirection direction, params AMMediaType[] types)
        {
            var pin = new StandInPin(this, name, direction, types);
            Pins.Add(pin);
            return pin;
        }

        public int GetClassID(out Guid classId)
        {
            classId = ClassId;
            return 0;
        }

        public virtual int Stop()
        {
            State = FilterState.Stopped;
            return 0;
        }

        public virtual int Pause()
        {
            State = FilterState.Paused;
            return 0;
        }

        public virtual int Run(long start)
        {
            State = FilterState.Running;
            return 0;
        }

        public int GetState(int milliSecsTimeout, out FilterState state)
        {
            state = State;
            return 0;
        }

        public int EnumPins(out IEnumPins enumerator)
        {
            enumerator = new Enumerator<IPin>(Pins.ConvertAll(p => (IPin)p));
            return 0;
        }

        public int FindPin(string id, out IPin pin)
        {
            pin = Pins.Find(p => p.Name == id);
            return pin == null ? HResults.NotFound : 0;
        }

        public int QueryFilterInfo(out FilterInfo info)
        {
            info = new FilterInfo { achName = Name, pGraph = Graph };
            return 0;
        }

        public int JoinFilterGraph(IFilterGraph graph, string name)
        {
            Graph = graph;
            if (name != null)
                Name = name;
            return 0;
        }

        /// <summary>Called when an input pin of this filter gets connected; splitters add their outputs here.</summary>
        protected internal virtual void OnInputConnected(StandInPin pin)
        {
        }

        /// <summary>Called when an output pin of this filter gets connected; the Infinite Pin Tee adds a free output here.</summary>
        protected internal virtual void OnOutputConnected(StandInPin pin)
        {
        }

        private long samplesReceived;

        /// <summary>How many samples have reached this filter's input pins (what a renderer has shown).</summary>
        public long SamplesReceived => System.Threading.Interlocked.Read(ref samplesReceived);

        /// <summary>Hands a sample to an input pin of this filter, counting it.</summary>
        public void Take(StandInPin input, Sample sample)
        {
            System.Threading.Interlocked.Increment(ref samplesReceived);
            Receive(input, sample);
        }

        /// <summary>A sample reached an input pin while the graph runs; by default it passes on downstream.</summary>
        protected internal virtual void Receive(StandInPin input, Sample sample)
        {
            Deliver(sample);
        }

        /// <summary>Sends a sample through every connected output pin to the filter downstream.</summary>
        public void Deliver(Sample sample)
        {
            foreach (StandInPin pin in Pins.ToArray())
            {
                StandInPin peer = pin.Peer;
                if (pin.Direction == PinDirection.Output && peer != null && peer.Owner.State != FilterState.Stopped)
                    peer.Owner.Take(peer, sample);
            }
        }
    }

    /// <summary>One media sample: its data, its time stamps (100 ns units) and the type of the connection it travels on.</summary>
    public class Sample
    {
        public byte[] Data;
        public int Length;
        public long Start;
        public long Stop;
        public AMMediaType Type;

        /// <summary>Where a file writer puts the data: -1 appends it, else the offset in the file (a muxer's header, rewritten at stop).</summary>
        public long Position = -1;
    }

    public class StandInPin : IPin
    {
        public StandInPin(StandInFilter owner, string name, PinDirection direction, AMMediaType[] types)
        {
            Owner = owner;
            Name = name;
            Direction = direction;
            MediaTypes = new List<AMMediaType>(types);
        }

        public StandInFilter Owner { get; }

        public string Name { get; }

        public PinDirection Direction { get; }

        /// <summary>The types the pin offers (output) or accepts (input); an empty list accepts any.</summary>
        public List<AMMediaType> MediaTypes { get; }

        public StandInPin Peer { get; private set; }

        public AMMediaType ConnectedType { get; private set; }

        public bool Accepts(AMMediaType type)
        {
            return MediaTypes.Count == 0 || MediaTypes.Exists(t => t.majorType == type.majorType || t.majorType == Guid.Empty);
        }

        public int Connect(IPin receivePin, AMMediaType mediaType)
        {
            var input = receivePin as StandInPin;
            if (input == null || Direction != PinDirection.Output || input.Direction != PinDirection.Input)
                return HResults.InvalidDirection;
            if (Peer != null || input.Peer != null)
                return HResults.AlreadyConnected;

            AMMediaType type = mediaType ?? MediaTypes.Find(input.Accepts);
            if (type == null || !input.Accepts(type))
                return HResults.NoAcceptableTypes;

            Peer = input;
            input.Peer = this;
            ConnectedType = input.ConnectedType = type;
            input.Owner.OnInputConnected(input);
            Owner.OnOutputConnected(this);
            return 0;
        }

        public int Disconnect()
        {
            if (Peer == null)
                return 1;

            Peer.Peer = null;
            Peer.ConnectedType = null;
            Peer = null;
            ConnectedType = null;
            return 0;
        }

        public int ConnectedTo(out IPin pin)
        {
            pin = Peer;
            return Peer == null ? HResults.NotConnected : 0;
        }

        public int ConnectionMediaType(AMMediaType mediaType)
        {
            if (ConnectedType == null)
                return HResults.NotConnected;

            CopyType(ConnectedType, mediaType);
            return 0;
        }

        public int QueryPinInfo(out PinInfo info)
        {
            info = new PinInfo { filter = Owner, dir = Direction, name = Name };
            return 0;
        }

        public int QueryDirection(out PinDirection direction)
        {
            direction = Direction;
            return 0;
        }

        public int QueryId(out string id)
        {
            id = Name;
            return 0;
        }

        public int EnumMediaTypes(out IEnumMediaTypes enumerator)
        {
            enumerator = new Enumerator<AMMediaType>(MediaTypes.ConvertAll(t => { var c = new AMMediaType(); CopyType(t, c); return c; }));
            return 0;
        }

        /// <summary>Copies a media type, with a copy of its format block that the receiver frees.</summary>
        public static void CopyType(AMMediaType source, AMMediaType target)
        {
            target.majorType = source.majorType;
            target.subType = source.subType;
            target.fixedSizeSamples = source.fixedSizeSamples;
            target.temporalCompression = source.temporalCompression;
            target.sampleSize = source.sampleSize;
            target.formatType = source.formatType;
            target.formatSize = source.formatSize;
            target.formatPtr = IntPtr.Zero;
            if (source.formatSize > 0 && source.formatPtr != IntPtr.Zero)
            {
                var block = new byte[source.formatSize];
                Marshal.Copy(source.formatPtr, block, 0, block.Length);
                target.formatPtr = Marshal.AllocCoTaskMem(block.Length);
                Marshal.Copy(block, 0, target.formatPtr, block.Length);
            }
        }

        /// <summary>Makes a media type whose format block holds the given structure.</summary>
        public static AMMediaType MakeType(Guid major, Guid sub, Guid formatType, object format)
        {
            var type = new AMMediaType { majorType = major, subType = sub, formatType = formatType };
            if (format != null)
            {
                type.formatSize = Marshal.SizeOf(format);
                type.formatPtr = Marshal.AllocCoTaskMem(type.formatSize);
                Marshal.StructureToPtr(format, type.formatPtr, false);
            }
            return type;
        }
    }

    /// <summary>The enumerator behind IEnumPins, IEnumFilters and IEnumMediaTypes.</summary>
    public class Enumerator<T> : IEnumPins, IEnumFilters, IEnumMediaTypes
    {
        private readonly List<T> items;
        private int position;

        public Enumerator(List<T> items)
        {
            this.items = items;
        }

        private int Next(int count, Array target, IntPtr fetched)
        {
            int n = 0;
            while (n < count && position < items.Count)
                target.SetValue(items[position++], n++);
            if (fetched != IntPtr.Zero)
                Marshal.WriteInt32(fetched, n);
            return n == count ? 0 : 1;
        }

        public int Next(int count, IPin[] pins, IntPtr fetched) => Next(count, (Array)pins, fetched);

        public int Next(int count, IBaseFilter[] filters, IntPtr fetched) => Next(count, (Array)filters, fetched);

        public int Next(int count, AMMediaType[] types, IntPtr fetched) => Next(count, (Array)types, fetched);

        public int Reset()
        {
            position = 0;
            return 0;
        }
    }

    /// <summary>The HRESULT values the stand-ins return.</summary>
    public static class HResults
    {
        public const int False = 1;
        public const int Fail = unchecked((int)0x80004005);
        public const int NoInterface = unchecked((int)0x80004002);
        public const int NotFound = unchecked((int)0x80040216);
        public const int InvalidFileFormat = unchecked((int)0x8004022F);
        public const int UnknownFileType = unchecked((int)0x80040240);
        public const int NotConnected = unchecked((int)0x80040209);
        public const int AlreadyConnected = unchecked((int)0x80040204);
        public const int InvalidDirection = unchecked((int)0x80040208);
        public const int NoAcceptableTypes = unchecked((int)0x80040207);
        public const int CannotRender = unchecked((int)0x80040218);
        public const int DvdInvalidDomain = unchecked((int)0x80040277);
        public const int WrongState = unchecked((int)0x80040227);
        public const int Abort = unchecked((int)0x80004004);
        public const int NotImplemented = unchecked((int)0x80004001);
        public const int InvalidArgument = unchecked((int)0x80070057);
    }
}
