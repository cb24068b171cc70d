// Stand-in for the DirectShow interop: graph events, seeking, the GUID and position wrappers the
// interfaces take, and the pin finder, as the project calls them.
using System;

namespace DirectShowLib
{
    /// <summary>A GUID passed where the interface takes an optional GUID (null for none).</summary>
    public class DsGuid
    {
        private readonly Guid guid;

        public DsGuid(Guid guid)
        {
            this.guid = guid;
        }

        public static readonly DsGuid Empty = new DsGuid(Guid.Empty);

        public static implicit operator DsGuid(Guid guid) => new DsGuid(guid);

        public static implicit operator Guid(DsGuid value) => value?.guid ?? Guid.Empty;

        public override string ToString() => guid.ToString();
    }

    /// <summary>A time value passed where the interface takes an optional one (null to leave it).</summary>
    public class DsLong
    {
        private readonly long value;

        public DsLong(long value)
        {
            this.value = value;
        }

        public static implicit operator DsLong(long value) => new DsLong(value);

        public static implicit operator long(DsLong value) => value?.value ?? 0;
    }

    /// <summary>Pin categories of capture filters.</summary>
    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
    }

    /// <summary>Filter graph event codes (EC_*).</summary>
    public enum EventCode
    {
        Complete = 0x01,
        UserAbort = 0x02,
        ErrorAbort = 0x03,
        Time = 0x04,
        Repaint = 0x05,
        StErrStopped = 0x06,
        StErrStPlaying = 0x07,
        ErrorStPlaying = 0x08,
        PaletteChanged = 0x09,
        VideoSizeChanged = 0x0a,
        QualityChange = 0x0b,
        ShuttingDown = 0x0c,
        ClockChanged = 0x0d,
        Paused = 0x0e,
        OpeningFile = 0x10,
        BufferingData = 0x11,
        FullScreenLost = 0x12,
        Activate = 0x13,
        NeedRestart = 0x14,
        WindowDestroyed = 0x15,
        DisplayChanged = 0x16,
        Starvation = 0x17,
        OleEvent = 0x18,
        NotifyWindow = 0x19,
        StreamControlStopped = 0x1a,
        StreamControlStarted = 0x1b,
        EndOfSegment = 0x1c,
        SegmentStarted = 0x1d,
        LengthChanged = 0x1e,
        DeviceLost = 0x1f,
        StepComplete = 0x24,
        TimeCodeAvailable = 0x30,
        ExtDeviceModeChange = 0x31,
        StateChange = 0x32,
        GraphChanged = 0x50,
        ClockUnset = 0x51,
        VMRRenderDeviceSet = 0x53,
        VMRSurfaceFlipped = 0x54,
        VMRReconnectionFailed = 0x55,
        PreprocessComplete = 0x56,
        CodecApiEvent = 0x57,
        WMTIndexEvent = 0x0251,
        WMTEvent = 0x0252,
        Built = 0x0300,
        Unbuilt = 0x0301
    }

    public interface IMediaEvent
    {
        int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int msTimeout);
        int WaitForCompletion(int msTimeout, out EventCode eventCode);
        int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2);
    }

    public interface IMediaEventEx : IMediaEvent
    {
        int SetNotifyWindow(IntPtr hwnd, int message, IntPtr instanceData);
    }

    [Flags]
    public enum AMSeekingSeekingFlags
    {
        NoPositioning = 0x00,
        AbsolutePositioning = 0x01,
        RelativePositioning = 0x02,
        IncrementalPositioning = 0x03,
        PositioningBitsMask = 0x03
    }

    public interface IMediaSeeking
    {
        int GetDuration(out long duration);
        int GetCurrentPosition(out long current);
        int SetPositions(DsLong current, AMSeekingSeekingFlags currentFlags, DsLong stop, AMSeekingSeekingFlags stopFlags);
    }

    /// <summary>Finds the pins of a filter by direction.</summary>
    public static class DsFindPin
    {
        /// <summary>The index-th pin of the given direction, or null.</summary>
        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
        {
            // A null filter or a failed EnumPins gives null in this stub, whereas DirectShowLib
            // throws: ArgumentNullException for the null filter, and the HRESULT as an exception
            // for the failed call.
            if (filter == null || filter.EnumPins(out IEnumPins pins) != 0)
                return null;

            var one = new IPin[1];
            while (pins.Next(1, one, IntPtr.Zero) == 0)
            {
                // Unlike DirectShowLib, this stub releases neither the pins it skips nor the
                // enumerator. The library frees each non-matching pin and the enumerator with
                // Marshal.ReleaseComObject.
                if (one[0].QueryDirection(out PinDirection d) == 0 && d == direction && index-- == 0)
                    return one[0];
            }
            return null;
        }
    }
}
