// Stand-in for the capture hardware and the plain Windows DirectShow filters: a video capture device
// (formats, video adjustments, camera control, dropped frames) with an analog crossbar and TV tuner
// upstream, an audio capture device with input lines, a DV camcorder (transport and timecode), and
// the Infinite Pin Tee, Smart Tee, Null Renderer, Sample Grabber, Color Space Converter and AVI
// Decompressor. A device keeps its settings between the filters made for it, as hardware does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace StandIns
{
    public static partial class FilterRegistry
    {
        public static readonly Guid InfTeeClsid = new Guid("f8388a40-d5bb-11d0-be5a-0080c706568e");
        public static readonly Guid SmartTeeClsid = new Guid("cc58e280-8aa1-11d1-b3f1-00aa003761c5");
        public static readonly Guid NullRendererClsid = new Guid("c1f400a4-3f08-11d3-9f0b-006008039e37");
        public static readonly Guid SampleGrabberClsid = new Guid("c1f400a0-3f08-11d3-9f0b-006008039e37");
        public static readonly Guid ColorSpaceConverterClsid = new Guid("1643e180-90f5-11ce-97d5-00aa0055595a");
        public static readonly Guid AviDecompressorClsid = new Guid("cf49d4e0-1115-11ce-b03a-0020af0ba770");
        public static readonly Guid TVTunerClsid = new Guid("266eee40-6c63-11cf-8a03-00aa006ecb65");
        public static readonly Guid CrossbarClsid = new Guid("71f96460-78f3-11d0-a18c-00a0c9118956");
        public static readonly Guid DVCamcorderClsid = new Guid("17cca71b-ecd7-11d0-b908-00a0c9223197");

        static partial void RegisterDevices()
        {
            var tuner = new TunerState();
            var camera = new CameraState();
            var crossbar = new CrossbarState();
            var tape = new TapeState();
            Add("Stand-in Video Capture", FilterCategory.VideoInputDevice, new Guid("17cca71b-ecd7-11d0-b908-00a0c9223196"), (n, id) => new VideoCaptureDevice(n, id, camera, crossbar, tuner));
            Add("Stand-in Audio Capture", FilterCategory.AudioInputDevice, new Guid("e30629d2-27e5-11ce-875d-00608cb78066"), (n, id) => new AudioCaptureDevice(n, id));
            Add("Stand-in DV Camcorder", FilterCategory.VideoInputDevice, DVCamcorderClsid, (n, id) => new DVCamcorder(n, id, tape));
            Add("Stand-in TV Tuner", FilterCategory.AMKSTVTuner, TVTunerClsid, (n, id) => new TVTunerFilter(n, id, tuner));
            Add("Stand-in Crossbar", FilterCategory.AMKSCrossbar, CrossbarClsid, (n, id) => new CrossbarFilter(n, id, crossbar));
            Add("Infinite Pin Tee Filter", FilterCategory.LegacyAmFilterCategory, InfTeeClsid, (n, id) => new TeeFilter(n, id, false));
            Add("Smart Tee", FilterCategory.LegacyAmFilterCategory, SmartTeeClsid, (n, id) => new TeeFilter(n, id, true));
            Add("Null Renderer", FilterCategory.LegacyAmFilterCategory, NullRendererClsid, (n, id) => Sink(n, id, Guid.Empty));
            Add("SampleGrabber", FilterCategory.LegacyAmFilterCategory, SampleGrabberClsid, (n, id) => new SampleGrabberFilter(n, id));
            // Both converters are plain pass-throughs here, since the output offers the exact type
            // the input connected with. The real filters change the format, to another colour
            // space or from compressed to uncompressed video.
            Add("Color Space Converter", FilterCategory.LegacyAmFilterCategory, ColorSpaceConverterClsid, (n, id) => new TransformFilter(n, id, MediaType.Video));
            Add("AVI Decompressor", FilterCategory.LegacyAmFilterCategory, AviDecompressorClsid, (n, id) => new TransformFilter(n, id, MediaType.Video));
        }
    }

    /// <summary>A filter with one input and one output of a major type; the output offers what the input got.</summary>
    public class TransformFilter : StandInFilter
    {
        public TransformFilter(string name, Guid classId, Guid majorType) : base(name, classId)
        {
            Input = AddPin("Input", PinDirection.Input, new AMMediaType { majorType = majorType });
            Output = AddPin("Output", PinDirection.Output, new AMMediaType { majorType = majorType });
        }

        public StandInPin Input { get; }

        public StandInPin Output { get; }

        protected internal override void OnInputConnected(StandInPin pin)
        {
            Output.MediaTypes.Clear();
            Output.MediaTypes.Add(pin.ConnectedType);
        }

        /// <summary>Passes the processed copy of the sample on.</summary>
        protected void Deliver(Sample sample, byte[] data)
        {
            Deliver(new Sample { Data = data, Length = data.Length, Start = sample.Start, Stop = sample.Stop, Type = sample.Type });
        }
    }

    /// <summary>The video capture device: a capture pin whose format IAMStreamConfig sets, video adjustments and camera control.</summary>
    public class VideoCaptureDevice : SourceFilter, IAMStreamConfig, IAMVideoProcAmp, IAMCameraControl, IAMDroppedFrames
    {
        private readonly CameraState camera;
        private readonly CrossbarState crossbar;
        private readonly TunerState tuner;
        private readonly List<AMMediaType> caps = new List<AMMediaType>();
        private readonly StandInPin capture;

        public VideoCaptureDevice(string name, Guid classId, CameraState camera, CrossbarState crossbar, TunerState tuner) : base(name, classId)
        {
            this.camera = camera;
            this.crossbar = crossbar;
            this.tuner = tuner;
            foreach (Guid sub in new[] { MediaSubType.RGB24, MediaSubType.RGB32 })
            {
                foreach (int width in new[] { 640, 320 })
                    caps.Add(VideoType(sub, width, width * 3 / 4, 400000));
            }
            capture = AddPin("Capture", PinDirection.Output, caps[0]);
            AddPin("Analog Video In", PinDirection.Input, new AMMediaType { majorType = MediaType.AnalogVideo });
            FrameRate = 25;
        }

        public static AMMediaType VideoType(Guid sub, int width, int height, long interval)
        {
            int bits = sub == MediaSubType.RGB32 ? 32 : 24;
            var header = new VideoInfoHeader
            {
                AvgTimePerFrame = interval,
                BmiHeader = new BitmapInfoHeader
                {
                    Size = 40, Width = width, Height = height, Planes = 1, BitCount = (short)bits, ImageSize = width * height * bits / 8
                }
            };
            AMMediaType type = StandInPin.MakeType(MediaType.Video, sub, FormatType.VideoInfo, header);
            type.fixedSizeSamples = true;
            type.sampleSize = header.BmiHeader.ImageSize;
            return type;
        }

        /// <summary>Adds the crossbar and TV tuner the device sits behind, connected upstream (as the capture graph builder does).</summary>
        public void AddUpstream(IFilterGraph graph)
        {
            StandInPin input = Pins.Find(p => p.Direction == PinDirection.Input);
            if (graph == null || input.Peer != null)
                return;

            StandInFilter bar = FilterRegistry.Create(FilterRegistry.CrossbarClsid), tv = FilterRegistry.Create(FilterRegistry.TVTunerClsid);
            graph.AddFilter(bar, null);
            graph.AddFilter(tv, null);
            bar.Pins.Find(p => p.Name == "Video Decoder Out").Connect(input, null);
            tv.Pins.Find(p => p.Name == "Analog Video").Connect(bar.Pins.Find(p => p.Name == "Video Tuner In"), null);
        }

        public int SetFormat(AMMediaType mediaType)
        {
            if (mediaType == null || mediaType.formatPtr == IntPtr.Zero)
                return HResults.InvalidArgument;
            if (capture.Peer != null)
                return HResults.WrongState;

            BitmapInfoHeader wanted = TestPattern.Header(mediaType);
            var header = (VideoInfoHeader)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));
            AMMediaType match = caps.Find(t => t.subType == mediaType.subType && TestPattern.Header(t).Width == wanted.Width && TestPattern.Header(t).Height == wanted.Height);
            if (match == null || header.AvgTimePerFrame < 333333 || header.AvgTimePerFrame > 666667)
                return HResults.InvalidArgument;

            var chosen = new AMMediaType();
            StandInPin.CopyType(mediaType, chosen);
            capture.MediaTypes.Clear();
            capture.MediaTypes.Add(chosen);
            FrameRate = 10000000.0 / header.AvgTimePerFrame;
            return 0;
        }

        public int GetNumberOfCapabilities(out int count, out int size)
        {
            count = caps.Count;
            size = Marshal.SizeOf(typeof(VideoStreamConfigCaps));
            return 0;
        }

        public int GetStreamCaps(int index, out AMMediaType mediaType, IntPtr streamConfigCaps)
        {
            mediaType = null;
            if (index < 0 || index >= caps.Count)
                return HResults.InvalidArgument;

            mediaType = new AMMediaType();
            StandInPin.CopyType(caps[index], mediaType);
            BitmapInfoHeader header = TestPattern.Header(caps[index]);
            var size = new System.Drawing.Size(header.Width, header.Height);
            var range = new VideoStreamConfigCaps
            {
                guid = FormatType.VideoInfo, VideoStandard = AnalogVideoStandard.None, InputSize = size, MinCroppingSize = size, MaxCroppingSize = size,
                MinOutputSize = size, MaxOutputSize = size, MinFrameInterval = 333333, MaxFrameInterval = 666666,
                MinBitsPerSecond = header.ImageSize * 8 * 15, MaxBitsPerSecond = header.ImageSize * 8 * 30
            };
            if (streamConfigCaps != IntPtr.Zero)
                Marshal.StructureToPtr(range, streamConfigCaps, false);
            return 0;
        }

        public int GetRange(VideoProcAmpProperty property, out int min, out int max, out int steppingDelta, out int defaultValue, out VideoProcAmpFlags capsFlags)
        {
            return camera.Range((int)property, out min, out max, out steppingDelta, out defaultValue, out capsFlags);
        }

        public int Set(VideoProcAmpProperty property, int value, VideoProcAmpFlags flags) => camera.Set((int)property, value, (int)flags);

        public int Get(VideoProcAmpProperty property, out int value, out VideoProcAmpFlags flags)
        {
            int hr = camera.Get((int)property, out value, out int f);
            flags = (VideoProcAmpFlags)f;
            return hr;
        }

        public int GetRange(Enum property, out int min, out int max, out int steppingDelta, out int defaultValue, out CameraControlFlags capsFlags)
        {
            int hr = camera.Range(100 + Convert.ToInt32(property), out min, out max, out steppingDelta, out defaultValue, out VideoProcAmpFlags f);
            capsFlags = (CameraControlFlags)f;
            return hr;
        }

        public int Set(Enum property, int value, Enum flags) => camera.Set(100 + Convert.ToInt32(property), value, Convert.ToInt32(flags));

        public int Get(Enum property, out int value, out CameraControlFlags flags)
        {
            int hr = camera.Get(100 + Convert.ToInt32(property), out value, out int f);
            flags = (CameraControlFlags)f;
            return hr;
        }

        public int GetNumDropped(out int dropped)
        {
            // Always reports no dropped frames, where a real capture driver counts the frames it
            // lost.
            dropped = 0;
            return 0;
        }

        public int GetNumNotDropped(out int notDropped)
        {
            notDropped = (int)FramesPushed;
            return 0;
        }
    }

    /// <summary>The device's video adjustments (keys 0-9) and camera controls (100 + property): ranges and the values set.</summary>
    public class CameraState
    {
        private readonly Dictionary<int, int[]> ranges = new Dictionary<int, int[]>
        {
            { 0, new[] { -64, 64, 1, 0 } }, { 1, new[] { 0, 100, 1, 50 } }, { 2, new[] { -180, 180, 1, 0 } }, { 3, new[] { 0, 100, 1, 64 } },
            { 4, new[] { 0, 7, 1, 3 } }, { 5, new[] { 100, 500, 1, 100 } }, { 7, new[] { 2800, 6500, 10, 4600 } }, { 8, new[] { 0, 2, 1, 1 } },
            { 100, new[] { -180, 180, 1, 0 } }, { 101, new[] { -90, 90, 1, 0 } }, { 103, new[] { 100, 400, 10, 100 } },
            { 104, new[] { -11, -2, 1, -6 } }, { 106, new[] { 0, 250, 5, 125 } }
        };

        private readonly Dictionary<int, int[]> values = new Dictionary<int, int[]>();

        public int Range(int key, out int min, out int max, out int step, out int defaultValue, out VideoProcAmpFlags flags)
        {
            min = max = step = defaultValue = 0;
            flags = VideoProcAmpFlags.None;
            if (!ranges.TryGetValue(key, out int[] r))
                return HResults.NotFound;

            min = r[0];
            max = r[1];
            step = r[2];
            defaultValue = r[3];
            flags = VideoProcAmpFlags.Auto | VideoProcAmpFlags.Manual;
            return 0;
        }

        public int Set(int key, int value, int flags)
        {
            lock (values)
            {
                if (!ranges.TryGetValue(key, out int[] r))
                    return HResults.NotFound;
                if (value < r[0] || value > r[1])
                    return HResults.InvalidArgument;

                values[key] = new[] { value, flags == 0 ? (int)VideoProcAmpFlags.Manual : flags };
                return 0;
            }
        }

        public int Get(int key, out int value, out int flags)
        {
            lock (values)
            {
                value = flags = 0;
                if (!ranges.TryGetValue(key, out int[] r))
                    return HResults.NotFound;

                int[] v = values.TryGetValue(key, out int[] set) ? set : new[] { r[3], (int)VideoProcAmpFlags.Auto };
                value = v[0];
                flags = v[1];
                return 0;
            }
        }
    }

    /// <summary>The routing of the device's crossbar: output i carries input Routes[i].</summary>
    public class CrossbarState
    {
        public static readonly PhysicalConnectorType[] Inputs =
        {
            PhysicalConnectorType.Video_Tuner, PhysicalConnectorType.Video_Composite, PhysicalConnectorType.Video_SVideo,
            PhysicalConnectorType.Audio_Tuner, PhysicalConnectorType.Audio_Line
        };

        public static readonly PhysicalConnectorType[] Outputs = { PhysicalConnectorType.Video_VideoDecoder, PhysicalConnectorType.Audio_AudioDecoder };

        /// <summary>The pin of the other media kind that goes with a pin (tuner video with tuner audio, composite and S-video with line audio).</summary>
        public static readonly int[] RelatedInputs = { 3, 4, 4, 0, 1 };

        public readonly int[] Routes = { 0, 3 };
    }

    /// <summary>The analog crossbar: routes a video input to the video decoder output and an audio input to the audio output.</summary>
    public class CrossbarFilter : StandInFilter, IAMCrossbar
    {
        private readonly CrossbarState state;

        public CrossbarFilter(string name, Guid classId, CrossbarState state) : base(name, classId)
        {
            this.state = state;
            foreach (PhysicalConnectorType input in CrossbarState.Inputs)
                AddPin(input.ToString().Replace("_", " ") + " In", PinDirection.Input, new AMMediaType { majorType = IsVideo(input) ? MediaType.AnalogVideo : MediaType.AnalogAudio });
            AddPin("Video Decoder Out", PinDirection.Output, new AMMediaType { majorType = MediaType.AnalogVideo });
            AddPin("Audio Decoder Out", PinDirection.Output, new AMMediaType { majorType = MediaType.AnalogAudio });
        }

        private static bool IsVideo(PhysicalConnectorType type) => type < PhysicalConnectorType.Audio_Tuner;

        public int get_PinCounts(out int outputPinCount, out int inputPinCount)
        {
            outputPinCount = CrossbarState.Outputs.Length;
            inputPinCount = CrossbarState.Inputs.Length;
            return 0;
        }

        public int CanRoute(int outputPinIndex, int inputPinIndex)
        {
            if (outputPinIndex < 0 || outputPinIndex >= CrossbarState.Outputs.Length || inputPinIndex < 0 || inputPinIndex >= CrossbarState.Inputs.Length)
                return HResults.InvalidArgument;
            return IsVideo(CrossbarState.Outputs[outputPinIndex]) == IsVideo(CrossbarState.Inputs[inputPinIndex]) ? 0 : HResults.False;
        }

        public int Route(int outputPinIndex, int inputPinIndex)
        {
            int hr = CanRoute(outputPinIndex, inputPinIndex);
            if (hr != 0)
                return hr == HResults.False ? HResults.Fail : hr;

            state.Routes[outputPinIndex] = inputPinIndex;
            return 0;
        }

        public int get_IsRoutedTo(int outputPinIndex, out int inputPinIndex)
        {
            inputPinIndex = -1;
            if (outputPinIndex < 0 || outputPinIndex >= state.Routes.Length)
                return HResults.InvalidArgument;
            inputPinIndex = state.Routes[outputPinIndex];
            return 0;
        }

        public int get_CrossbarPinInfo(bool isInputPin, int pinIndex, out int pinIndexRelated, out PhysicalConnectorType physicalType)
        {
            pinIndexRelated = -1;
            physicalType = 0;
            PhysicalConnectorType[] pins = isInputPin ? CrossbarState.Inputs : CrossbarState.Outputs;
            if (pinIndex < 0 || pinIndex >= pins.Length)
                return HResults.InvalidArgument;

            physicalType = pins[pinIndex];
            pinIndexRelated = isInputPin ? CrossbarState.RelatedInputs[pinIndex] : 1 - pinIndex;
            return 0;
        }
    }

    /// <summary>The tuner's settings: mode, country, input type, channel, format. Stations are heard on every fifth channel.</summary>
    public class TunerState
    {
        public AMTunerModeType Mode = AMTunerModeType.TV;
        public int Country = 1;
        public int Channel = 4;
        public TunerInputType[] InputTypes = { TunerInputType.Antenna };
        public AnalogVideoStandard Format = AnalogVideoStandard.NTSC_M;
        public int FMFrequency = 100000000;

        public bool Ntsc => Format <= AnalogVideoStandard.NTSC_433 || Format == AnalogVideoStandard.PAL_M;

        /// <summary>Broadcast channels: VHF/UHF 2-69 at 6 MHz (NTSC lands), UHF 21-69 at 8 MHz (elsewhere).</summary>
        public void ChannelRange(out int min, out int max)
        {
            min = Mode == AMTunerModeType.FMRadio ? 87500000 : Ntsc ? 2 : 21;
            max = Mode == AMTunerModeType.FMRadio ? 108000000 : 69;
        }

        public int VideoFrequency => Mode != AMTunerModeType.TV ? 0 : Ntsc ? 55250000 + (Channel - 2) * 6000000 : 471250000 + (Channel - 21) * 8000000;
    }

    /// <summary>The analog TV tuner: the channel plan of its country and format, and the signal of the tuned channel.</summary>
    public class TVTunerFilter : StandInFilter, IAMTVTuner, IAMAnalogVideoDecoder
    {
        private readonly TunerState state;

        public TVTunerFilter(string name, Guid classId, TunerState state) : base(name, classId)
        {
            this.state = state;
            AddPin("Analog Video", PinDirection.Output, new AMMediaType { majorType = MediaType.AnalogVideo });
        }

        public int put_Channel(int channel, AMTunerSubChannel videoSubChannel, AMTunerSubChannel audioSubChannel)
        {
            state.ChannelRange(out int min, out int max);
            if (channel < min || channel > max)
                return HResults.InvalidArgument;
            if (state.Mode == AMTunerModeType.FMRadio)
                state.FMFrequency = channel;
            else
                state.Channel = channel;
            return 0;
        }

        public int get_Channel(out int channel, out AMTunerSubChannel videoSubChannel, out AMTunerSubChannel audioSubChannel)
        {
            channel = state.Mode == AMTunerModeType.FMRadio ? state.FMFrequency : state.Channel;
            videoSubChannel = audioSubChannel = AMTunerSubChannel.Default;
            return 0;
        }

        public int ChannelMinMax(out int channelMin, out int channelMax)
        {
            state.ChannelRange(out channelMin, out channelMax);
            return 0;
        }

        public int put_CountryCode(int countryCode)
        {
            // Any country code is taken and changes nothing else, because the channel range
            // follows only the mode and TV format. A real tuner loads the channel plan of the
            // country.
            state.Country = countryCode;
            return 0;
        }

        public int get_CountryCode(out int countryCode)
        {
            countryCode = state.Country;
            return 0;
        }

        public int SignalPresent(out AMTunerSignalStrength signalStrength)
        {
            bool station = state.Mode == AMTunerModeType.FMRadio ? state.FMFrequency / 100000 % 10 == 0 : state.Channel % 5 == 0;
            signalStrength = station ? AMTunerSignalStrength.SignalPresent : AMTunerSignalStrength.NoSignal;
            return 0;
        }

        public int put_Mode(AMTunerModeType mode)
        {
            if (mode != AMTunerModeType.TV && mode != AMTunerModeType.FMRadio && mode != AMTunerModeType.Default)
                return HResults.InvalidArgument;
            state.Mode = mode == AMTunerModeType.Default ? AMTunerModeType.TV : mode;
            return 0;
        }

        public int get_Mode(out AMTunerModeType mode)
        {
            mode = state.Mode;
            return 0;
        }

        public int GetAvailableModes(out AMTunerModeType modes)
        {
            modes = AMTunerModeType.TV | AMTunerModeType.FMRadio;
            return 0;
        }

        public int get_AvailableTVFormats(out AnalogVideoStandard standards)
        {
            standards = AnalogVideoStandard.NTSC_M | AnalogVideoStandard.NTSC_M_J | AnalogVideoStandard.PAL_B | AnalogVideoStandard.PAL_D
                | AnalogVideoStandard.PAL_I | AnalogVideoStandard.SECAM_D | AnalogVideoStandard.SECAM_L;
            return 0;
        }

        public int put_TVFormat(AnalogVideoStandard standard)
        {
            get_AvailableTVFormats(out AnalogVideoStandard available);
            if (standard == AnalogVideoStandard.None || (available & standard) != standard)
                return HResults.InvalidArgument;
            state.Format = standard;
            return 0;
        }

        public int get_TVFormat(out AnalogVideoStandard standard)
        {
            standard = state.Format;
            return 0;
        }

        public int get_NumInputConnections(out int count)
        {
            count = state.InputTypes.Length;
            return 0;
        }

        public int put_InputType(int index, TunerInputType inputType)
        {
            if (index < 0 || index >= state.InputTypes.Length)
                return HResults.InvalidArgument;
            state.InputTypes[index] = inputType;
            return 0;
        }

        public int get_InputType(int index, out TunerInputType inputType)
        {
            inputType = TunerInputType.Antenna;
            if (index < 0 || index >= state.InputTypes.Length)
                return HResults.InvalidArgument;
            inputType = state.InputTypes[index];
            return 0;
        }

        public int get_ConnectInput(out int index)
        {
            index = 0;
            return 0;
        }

        public int get_VideoFrequency(out int frequency)
        {
            frequency = state.VideoFrequency;
            return 0;
        }

        public int get_AudioFrequency(out int frequency)
        {
            frequency = state.Mode == AMTunerModeType.FMRadio ? state.FMFrequency : state.VideoFrequency + (state.Ntsc ? 4500000 : 5500000);
            return 0;
        }
    }

    /// <summary>The audio capture device: a PCM capture pin (formats through IAMStreamConfig) and one input pin per line.</summary>
    public class AudioCaptureDevice : SourceFilter, IAMStreamConfig
    {
        private readonly List<AMMediaType> caps = new List<AMMediaType>();
        private readonly StandInPin capture;

        public AudioCaptureDevice(string name, Guid classId) : base(name, classId)
        {
            foreach (int[] f in new[] { new[] { 44100, 16, 2 }, new[] { 48000, 16, 2 }, new[] { 22050, 16, 1 }, new[] { 8000, 8, 1 } })
                caps.Add(AudioType(f[0], f[1], f[2]));
            capture = AddPin("Capture", PinDirection.Output, caps[0]);
            foreach (string line in new[] { "Microphone", "Line In", "CD Audio" })
                AddPin(line, PinDirection.Input, new AMMediaType { majorType = MediaType.AnalogAudio });
        }

        public static AMMediaType AudioType(int rate, int bits, int channels)
        {
            var format = new WaveFormatEx { wFormatTag = 1, nChannels = (short)channels, nSamplesPerSec = rate, wBitsPerSample = (short)bits, nBlockAlign = (short)(channels * bits / 8) };
            format.nAvgBytesPerSec = rate * format.nBlockAlign;
            AMMediaType type = StandInPin.MakeType(MediaType.Audio, MediaSubType.PCM, FormatType.WaveEx, format);
            type.fixedSizeSamples = true;
            type.sampleSize = format.nBlockAlign;
            return type;
        }

        public int SetFormat(AMMediaType mediaType)
        {
            // Any WaveEx format is taken, including rates, sample sizes and channel counts absent
            // from caps, where a real device refuses formats it cannot capture.
            if (mediaType == null || mediaType.formatPtr == IntPtr.Zero || mediaType.formatType != FormatType.WaveEx)
                return HResults.InvalidArgument;
            if (capture.Peer != null)
                return HResults.WrongState;

            var chosen = new AMMediaType();
            StandInPin.CopyType(mediaType, chosen);
            capture.MediaTypes.Clear();
            capture.MediaTypes.Add(chosen);
            return 0;
        }

        public int GetNumberOfCapabilities(out int count, out int size)
        {
            count = caps.Count;
            size = Marshal.SizeOf(typeof(AudioStreamConfigCaps));
            return 0;
        }

        public int GetStreamCaps(int index, out AMMediaType mediaType, IntPtr streamConfigCaps)
        {
            mediaType = null;
            if (index < 0 || index >= caps.Count)
                return HResults.InvalidArgument;

            mediaType = new AMMediaType();
            StandInPin.CopyType(caps[index], mediaType);
            var format = (WaveFormatEx)Marshal.PtrToStructure(caps[index].formatPtr, typeof(WaveFormatEx));
            if (streamConfigCaps != IntPtr.Zero)
            {
                Marshal.StructureToPtr(new AudioStreamConfigCaps
                {
                    guid = MediaType.Audio, MinimumChannels = 1, MaximumChannels = 2, ChannelsGranularity = 1, MinimumBitsPerSample = 8, MaximumBitsPerSample = 16,
                    BitsPerSampleGranularity = 8, MinimumSampleFrequency = format.nSamplesPerSec, MaximumSampleFrequency = format.nSamplesPerSec, SampleFrequencyGranularity = 1
                }, streamConfigCaps, false);
            }
            return 0;
        }
    }

    /// <summary>The tape of the DV camcorder: the transport mode, and the position, which moves while the tape plays or records.</summary>
    public class TapeState
    {
        private readonly Stopwatch moving = new Stopwatch();
        private ExtTransportModes mode = ExtTransportModes.Stop;

        public ExtTransportModes Mode
        {
            get => mode;
            set
            {
                mode = value;
                if (value == ExtTransportModes.Play || value == ExtTransportModes.Record)
                    moving.Start();
                else
                    moving.Stop();
            }
        }

        /// <summary>Frames played since the start of the tape (25 per second).</summary>
        public long Frame => moving.ElapsedMilliseconds / 40;
    }

    /// <summary>The DV camcorder: a DV video output, its tape transport and the timecode reader.</summary>
    public class DVCamcorder : SourceFilter, IAMExtTransport, IAMTimecodeReader
    {
        private readonly TapeState tape;

        public DVCamcorder(string name, Guid classId, TapeState tape) : base(name, classId)
        {
            this.tape = tape;
            var header = new VideoInfoHeader { AvgTimePerFrame = 400000, BmiHeader = new BitmapInfoHeader { Size = 40, Width = 720, Height = 576, Planes = 1, BitCount = 24, Compression = 0x64737664, ImageSize = 144000 } };
            AddPin("DV Vid Out", PinDirection.Output, StandInPin.MakeType(MediaType.Video, MediaSubType.dvsd, FormatType.VideoInfo, header));
        }

        public int get_Mode(out ExtTransportModes mode)
        {
            mode = tape.Mode;
            return 0;
        }

        public int put_Mode(ExtTransportModes mode)
        {
            // Every mode is accepted, and only Play and Record move the position. Rewind and fast
            // forward leave the tape where it stopped, unlike a real deck.
            tape.Mode = mode;
            return 0;
        }

        /// <summary>The tape position as a BCD hh:mm:ss:ff timecode.</summary>
        public int GetTimecode(TimeCodeSample timecodeSample)
        {
            long frame = tape.Frame;
            int[] parts = { (int)(frame / 90000 % 24), (int)(frame / 1500 % 60), (int)(frame / 25 % 60), (int)(frame % 25) };
            int code = 0;
            foreach (int part in parts)
                code = (code << 8) | ((part / 10) << 4) | (part % 10);
            timecodeSample.timecode = new TimeCode { wFrameRate = 25, dwFrames = code };
            timecodeSample.qwTick = frame * 400000;
            return 0;
        }
    }

    /// <summary>The Infinite Pin Tee (a new output each time the last free one connects) or the Smart Tee (Capture and Preview outputs).</summary>
    public class TeeFilter : StandInFilter
    {
        private readonly bool smart;

        public TeeFilter(string name, Guid classId, bool smart) : base(name, classId)
        {
            this.smart = smart;
            AddPin("Input", PinDirection.Input);
            if (smart)
            {
                AddPin("Capture", PinDirection.Output);
                AddPin("Preview", PinDirection.Output);
            }
            else
            {
                AddPin("Output1", PinDirection.Output);
            }
        }

        protected internal override void OnInputConnected(StandInPin pin)
        {
            foreach (StandInPin output in Pins.FindAll(p => p.Direction == PinDirection.Output && p.Peer == null))
            {
                output.MediaTypes.Clear();
                output.MediaTypes.Add(pin.ConnectedType);
            }
        }

        protected internal override void OnOutputConnected(StandInPin pin)
        {
            if (!smart && !Pins.Exists(p => p.Direction == PinDirection.Output && p.Peer == null))
            {
                StandInPin input = Pins[0];
                AddPin("Output" + Pins.Count, PinDirection.Output, input.ConnectedType == null ? new AMMediaType[0] : new[] { input.ConnectedType });
            }
        }
    }

    /// <summary>The Sample Grabber: passes samples on and hands each buffer to the callback.</summary>
    public class SampleGrabberFilter : StandInFilter, ISampleGrabber
    {
        private readonly StandInPin input;
        private ISampleGrabberCB callback;
        private int method;
        private bool oneShot, done;

        public SampleGrabberFilter(string name, Guid classId) : base(name, classId)
        {
            input = AddPin("Input", PinDirection.Input);
            AddPin("Output", PinDirection.Output);
        }

        public int SetOneShot(bool oneShot)
        {
            this.oneShot = oneShot;
            return 0;
        }

        public int SetMediaType(AMMediaType mediaType)
        {
            input.MediaTypes.Clear();
            if (mediaType != null)
                input.MediaTypes.Add(new AMMediaType { majorType = mediaType.majorType, subType = mediaType.subType, formatType = mediaType.formatType });
            return 0;
        }

        public int GetConnectedMediaType(AMMediaType mediaType) => input.ConnectionMediaType(mediaType);

        /// <summary>
        /// The flag is ignored and no copy of the last sample is kept, whereas the real Sample
        /// Grabber buffers it for GetCurrentBuffer when asked to.
        /// </summary>
        public int SetBufferSamples(bool bufferThem) => 0;

        public int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback)
        {
            this.callback = callback;
            method = whichMethodToCallback;
            return 0;
        }

        protected internal override void OnInputConnected(StandInPin pin)
        {
            StandInPin output = Pins[1];
            output.MediaTypes.Clear();
            output.MediaTypes.Add(pin.ConnectedType);
        }

        protected internal override void Receive(StandInPin pin, Sample sample)
        {
            if (done)
                return;

            ISampleGrabberCB cb = callback;
            if (cb != null)
            {
                GCHandle handle = GCHandle.Alloc(sample.Data, GCHandleType.Pinned);
                try
                {
                    // Both callbacks get a pinned pointer to the data. The real filter hands
                    // SampleCB the media sample object itself rather than its buffer.
                    if (method == 1)
                        cb.BufferCB(sample.Start / 10000000.0, handle.AddrOfPinnedObject(), sample.Length);
                    else
                        cb.SampleCB(sample.Start / 10000000.0, handle.AddrOfPinnedObject());
                }
                finally
                {
                    handle.Free();
                }
            }

            // In one-shot mode every later sample is dropped silently and no end of stream is
            // signalled, where the real grabber ends the stream after the first sample.
            done = oneShot;
            Deliver(sample);
        }
    }
}
