using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// A video capture device: the device filter (dsVideoIn) in the graph, its output pins, formats and frame rates
    /// (IAMStreamConfig), video adjustments (IAMVideoProcAmp), and the crossbar and TV tuner found through the capture
    /// graph builder. In direct-stream capture (DV or MPEG) the device's own stream is written to Filename beside the
    /// chain that goes on from the output pin.
    /// </summary>
    public class DSVideoCaptureSource : DSBaseFilter
    {
        private IFilterGraph2 graph;
        private ICaptureGraphBuilder2 builder;

        /// <summary>The device filter.</summary>
        public DSCatFilter dsVideoIn = new DSCatFilter { FilterCategory = FilterCategory.VideoInputDevice };

        public IPin dsVideoOutputPin;

        public IPin dsAudioOutputPin;

        public string Path { get; set; }

        /// <summary>The device path, under the name the PIP setup uses.</summary>
        public string DevicePath
        {
            get => Path;
            set => Path = value;
        }

        public string Filename { get; set; }

        public bool VideoCaptureMode { get; set; }

        public bool DirectStreamDV { get; set; }

        public bool DirectStreamMPEG { get; set; }

        public string InternalMPEGEncoder { get; set; }

        public string MPEGAudioDecoder { get; set; }

        public string MPEGVideoDecoder { get; set; }

        /// <summary>Whether this is a temporary, query-only instance.</summary>
        public bool TempMode { get; set; }

        public List<DSDeviceProfile> DevicesProfiles { get; set; }

        public VFDVVideoResolution DVDecoderVideoResolution { get; set; }

        public VFDVVideoResolution DVDecoderResolution
        {
            get => DVDecoderVideoResolution;
            set => DVDecoderVideoResolution = value;
        }

        public VFDVVideoResolution DVDecVideoRes
        {
            get => DVDecoderVideoResolution;
            set => DVDecoderVideoResolution = value;
        }

        public VFDeviceType DeviceType { get; private set; }

        /// <summary>Whether the device delivers DV.</summary>
        public bool DVAvailable { get; private set; }

        /// <summary>The name of the device's TV tuner filter, or empty.</summary>
        public string TVTuner { get; private set; } = string.Empty;

        /// <summary>The device's formats, as "width x height FOURCC".</summary>
        public List<string> VideoFormats { get; } = new List<string>();

        /// <summary>The device's frame rates, as numbers.</summary>
        public List<string> VideoFrameRates { get; } = new List<string>();

        public int VideoInWidth { get; private set; }

        public int VideoInHeight { get; private set; }

        /// <summary>Adds the device to the graph, reads its formats and tuner, and returns its crossbar (null when it has none).</summary>
        public bool Init(IFilterGraph2 graph, ICaptureGraphBuilder2 builder, out IAMCrossbar crossbar)
        {
            crossbar = null;
            this.graph = graph;
            this.builder = builder;
            dsVideoIn.FilterName = Name;
            dsVideoIn.Name = Name;
            if (!dsVideoIn.Init(graph))
                return false;

            Filter = dsVideoIn.Filter;
            DeviceType = DSHelper.DetectVideoCaptureDeviceType(Filter, Name);
            DVAvailable = DeviceType == VFDeviceType.DV;
            GetCrossbarIntf(graph, builder, out crossbar);
            GetTVTunerInterfaces(builder, out IAMTVTuner tuner);
            TVTuner = tuner is IBaseFilter tunerFilter && tunerFilter.QueryFilterInfo(out FilterInfo info) == 0 ? info.achName : string.Empty;
            FillFormats();
            return true;
        }

        /// <summary>Init with a capture graph builder of its own on the graph.</summary>
        public bool InitSimple(IFilterGraph2 graph)
        {
            var own = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            own.SetFiltergraph(graph);
            return Init(graph, own, out _);
        }

        /// <summary>
        /// Applies the format (when one is named), finds the output pins and, for direct-stream capture, joins the file
        /// writer (throws when it cannot); returns the device's DV transport, if any.
        /// </summary>
        public bool InitDevice(IFilterGraph2 graph, out IAMExtTransport transport, string format)
        {
            transport = Filter as IAMExtTransport;
            if (Filter == null)
                return false;

            if (!string.IsNullOrEmpty(format))
                ApplyVideoFormat(format, false, 0);

            FindVideoOutputPin();
            if (DVAvailable)
                FindAudioOutput();

            // VideoCaptureMode is set for preview (Mode == VideoPreview), which writes no file.
            if ((DirectStreamDV || DirectStreamMPEG) && !VideoCaptureMode && !string.IsNullOrEmpty(Filename) && dsVideoOutputPin != null)
                dsVideoOutputPin = WriteStream(graph, dsVideoOutputPin, Filename);
            return dsVideoOutputPin != null;
        }

        /// <summary>
        /// Writes the pin's stream as it comes to the file: an Infinite Pin Tee on the pin feeds a file writer; returns
        /// the tee's next output, from which the stream goes on.
        /// </summary>
        internal static IPin WriteStream(IFilterGraph2 graph, IPin pin, string fileName)
        {
            var tee = new DSInfTee { Name = "Direct stream tee" };
            IBaseFilter writer = FilterGraphTools.AddFilterFromClsid(graph, DSEncoderBase.FileWriterClsid, "Direct stream writer");
            DsError.ThrowExceptionForHR(((IFileSinkFilter)writer).SetFileName(fileName, null));
            tee.Init(graph);
            DsError.ThrowExceptionForHR(tee.ConnectIn(graph, pin));
            tee.GetOut(out IPin output);
            DsError.ThrowExceptionForHR(graph.Connect(output, DSHelper.GetFreePin(writer, PinDirection.Input)));
            tee.GetOut(out output);
            return output;
        }

        public bool InitDeviceSimple(IFilterGraph2 graph)
        {
            return InitDevice(graph, out _, string.Empty);
        }

        public IPin GetOutPin()
        {
            return dsVideoOutputPin;
        }

        /// <summary>Finds the free video (or interleaved DV) output pin and reads the video size from it.</summary>
        public bool FindVideoOutputPin()
        {
            if (Filter == null)
                return false;

            dsVideoOutputPin = DSHelper.GetFreePinWithMediaType(Filter, PinDirection.Output, MediaType.Video)
                ?? DSHelper.GetFreePinWithMediaType(Filter, PinDirection.Output, MediaType.Interleaved);
            if (dsVideoOutputPin == null)
                return false;

            DSHelper.GetPinVideoInfo(dsVideoOutputPin, out int width, out int height);
            if (width > 0 && height > 0)
            {
                VideoInWidth = width;
                VideoInHeight = height;
            }

            return true;
        }

        /// <summary>Finds the device's free audio output pin.</summary>
        public void FindAudioOutput()
        {
            dsAudioOutputPin = Filter == null ? null : DSHelper.GetFreePinWithMediaType(Filter, PinDirection.Output, MediaType.Audio);
        }

        public void FindDroppedFramesIntf(ICaptureGraphBuilder2 builder, out IAMDroppedFrames droppedFrames)
        {
            droppedFrames = Find<IAMDroppedFrames>(builder, PinCategory.Capture) ?? Filter as IAMDroppedFrames;
        }

        public void GetCrossbarIntf(IFilterGraph2 graph, ICaptureGraphBuilder2 builder, out IAMCrossbar crossbar)
        {
            crossbar = Find<IAMCrossbar>(builder, null);
        }

        public void GetTVTunerInterfaces(ICaptureGraphBuilder2 builder, out IAMTVTuner tuner)
        {
            tuner = Find<IAMTVTuner>(builder, null);
        }

        /// <summary>The device's TV tuner, TV audio and analog video decoder interfaces (null where missing).</summary>
        public void GetTVTunerInterfaces(ICaptureGraphBuilder2 builder, out IAMTVTuner tuner, out object tvAudio, out IAMAnalogVideoDecoder decoder)
        {
            tuner = Find<IAMTVTuner>(builder, null);
            tvAudio = null;
            if (builder != null && Filter != null)
                builder.FindInterface(null, null, Filter, new Guid("83ec1c30-23d1-11d1-99e6-00a0c9560266"), out tvAudio);
            decoder = Find<IAMAnalogVideoDecoder>(builder, null);
        }

        private T Find<T>(ICaptureGraphBuilder2 builder, DsGuid category) where T : class
        {
            if (Filter == null)
                return null;

            if (builder != null && builder.FindInterface(category, null, Filter, typeof(T).GUID, out object found) == 0 && found is T result)
                return result;

            return Filter as T;
        }

        /// <summary>Whether the tuner reports a signal; devices without a tuner always have one.</summary>
        public bool SignalPresent()
        {
            GetTVTunerInterfaces(builder, out IAMTVTuner tuner);
            return tuner == null || (tuner.SignalPresent(out AMTunerSignalStrength strength) == 0 && strength != AMTunerSignalStrength.NoSignal);
        }

        public bool VideoAdjust_GetRanges(VFVideoHardwareAdjustment adjustment, out int min, out int max, out int steppingDelta, out int defaultValue, out bool auto)
        {
            min = max = steppingDelta = defaultValue = 0;
            auto = false;
            if (!(Filter is IAMVideoProcAmp procAmp) || procAmp.GetRange((VideoProcAmpProperty)adjustment, out min, out max, out steppingDelta, out defaultValue, out VideoProcAmpFlags flags) != 0)
                return false;

            auto = (flags & VideoProcAmpFlags.Auto) != 0;
            return true;
        }

        public bool VideoAdjust_GetValue(VFVideoHardwareAdjustment adjustment, out int value, out bool auto)
        {
            value = 0;
            auto = false;
            if (!(Filter is IAMVideoProcAmp procAmp) || procAmp.Get((VideoProcAmpProperty)adjustment, out value, out VideoProcAmpFlags flags) != 0)
                return false;

            auto = (flags & VideoProcAmpFlags.Auto) != 0;
            return true;
        }

        public bool VideoAdjust_SetValue(VFVideoHardwareAdjustment adjustment, int value, bool auto)
        {
            return Filter is IAMVideoProcAmp procAmp && procAmp.Set((VideoProcAmpProperty)adjustment, value, auto ? VideoProcAmpFlags.Auto : VideoProcAmpFlags.Manual) == 0;
        }

        /// <summary>The DV tape's timecode (BCD hh:mm:ss:ff); false when the device has no timecode reader.</summary>
        public bool DVGetTimecode(out uint hours, out uint minutes, out uint seconds, out uint frames)
        {
            hours = minutes = seconds = frames = 0;
            var sample = new TimeCodeSample();
            if (!(Filter is IAMTimecodeReader reader) || reader.GetTimecode(sample) != 0)
                return false;

            int code = sample.timecode.dwFrames;
            hours = Bcd(code >> 24);
            minutes = Bcd(code >> 16);
            seconds = Bcd(code >> 8);
            frames = Bcd(code);
            return true;
        }

        private static uint Bcd(int value)
        {
            return (uint)(((value >> 4) & 0x0F) * 10 + (value & 0x0F));
        }

        /// <summary>Sets the named format (or, with useBest, the largest one) and the frame rate (when above 0) on the capture pin.</summary>
        public bool ApplyVideoFormat(string format, bool useBest, double frameRate)
        {
            IAMStreamConfig config = Find<IAMStreamConfig>(builder, PinCategory.Capture);
            if (config == null || config.GetNumberOfCapabilities(out int count, out int size) != 0)
                return false;

            AMMediaType chosen = null;
            int bestArea = -1;
            IntPtr caps = Marshal.AllocCoTaskMem(Math.Max(size, 256));
            try
            {
                for (int i = 0; i < count; i++)
                {
                    if (config.GetStreamCaps(i, out AMMediaType type, caps) != 0 || !ReadHeader(type, out VideoInfoHeader header))
                        continue;

                    int area = header.BmiHeader.Width * Math.Abs(header.BmiHeader.Height);
                    bool match = useBest ? area > bestArea : FormatName(type, header) == format;
                    if (match && (chosen == null || useBest))
                    {
                        if (chosen != null)
                            DsUtils.FreeAMMediaType(chosen);
                        chosen = type;
                        bestArea = area;
                    }
                    else
                    {
                        DsUtils.FreeAMMediaType(type);
                    }
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(caps);
            }

            if (chosen == null)
                return false;

            ReadHeader(chosen, out VideoInfoHeader chosenHeader);
            if (frameRate > 0)
            {
                chosenHeader.AvgTimePerFrame = (long)(10000000 / frameRate);
                Marshal.StructureToPtr(chosenHeader, chosen.formatPtr, false);
            }

            int hr = config.SetFormat(chosen);
            if (hr == 0)
            {
                VideoInWidth = chosenHeader.BmiHeader.Width;
                VideoInHeight = Math.Abs(chosenHeader.BmiHeader.Height);
            }

            DsUtils.FreeAMMediaType(chosen);
            return hr == 0;
        }

        /// <summary>Reads the capture pin's formats and frame rates into VideoFormats and VideoFrameRates.</summary>
        private void FillFormats()
        {
            VideoFormats.Clear();
            VideoFrameRates.Clear();
            IAMStreamConfig config = Find<IAMStreamConfig>(builder, PinCategory.Capture);
            if (config == null || config.GetNumberOfCapabilities(out int count, out int size) != 0)
                return;

            IntPtr caps = Marshal.AllocCoTaskMem(Math.Max(size, 256));
            try
            {
                for (int i = 0; i < count; i++)
                {
                    if (config.GetStreamCaps(i, out AMMediaType type, caps) != 0)
                        continue;

                    if (ReadHeader(type, out VideoInfoHeader header))
                    {
                        string name = FormatName(type, header);
                        if (!VideoFormats.Contains(name))
                            VideoFormats.Add(name);

                        var range = (VideoStreamConfigCaps)Marshal.PtrToStructure(caps, typeof(VideoStreamConfigCaps));
                        foreach (long interval in new[] { range.MinFrameInterval, range.MaxFrameInterval, header.AvgTimePerFrame })
                        {
                            if (interval <= 0)
                                continue;

                            string rate = Math.Round(10000000.0 / interval, 3).ToString(CultureInfo.CurrentCulture);
                            if (!VideoFrameRates.Contains(rate))
                                VideoFrameRates.Add(rate);
                        }
                    }

                    DsUtils.FreeAMMediaType(type);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(caps);
            }
        }

        private static bool ReadHeader(AMMediaType type, out VideoInfoHeader header)
        {
            header = null;
            if (type == null || type.formatPtr == IntPtr.Zero || type.formatType != FormatType.VideoInfo)
                return false;

            header = (VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader));
            return true;
        }

        private static string FormatName(AMMediaType type, VideoInfoHeader header)
        {
            string fourcc = type.subType == MediaSubType.RGB24 ? "RGB24" : type.subType == MediaSubType.RGB32 ? "RGB32" : DSHelper.GetFOURCC(header.BmiHeader.Compression);
            return header.BmiHeader.Width + "x" + Math.Abs(header.BmiHeader.Height) + " " + fourcc;
        }

        /// <summary>Releases the pins and removes the device from the graph.</summary>
        public override void Clear()
        {
            DSHelper.ReleaseCOM(dsVideoOutputPin);
            DSHelper.ReleaseCOM(dsAudioOutputPin);
            dsVideoOutputPin = null;
            dsAudioOutputPin = null;
            dsVideoIn.Clear();
            Filter = null;
            graph = null;
            builder = null;
        }
    }
}
