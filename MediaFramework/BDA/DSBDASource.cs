using System;
using DirectShowLib;
using DirectShowLib.BDA;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.BDA
{
    /// <summary>
    /// A digital TV (BDA) source: the network provider of the source type, the named tuner and receiver, and the MPEG-2
    /// demultiplexer whose video and audio outputs start the capture chains; tuned through the network provider. In
    /// direct-stream capture (DIRECT_SHOW_TS_MPEG) the transport stream is written to Filename beside the demultiplexer.
    /// </summary>
    public class DSBDASource
    {
        public static readonly Guid CLSID_DVBTNetworkProvider = new Guid("216c62df-6d7f-4e9a-8571-05f14edb766a");
        public static readonly Guid CLSID_DVBSNetworkProvider = new Guid("fa4b375a-45b4-4d45-8440-263957b11623");
        public static readonly Guid CLSID_DVBCNetworkProvider = new Guid("dc0c0fe7-0485-4266-b93f-68fbf80ed834");
        public static readonly Guid CLSID_ATSCNetworkProvider = new Guid("0dad2fdd-5fd7-11d3-8f50-00c04f7971e2");
        public static readonly Guid CLSID_MPEG2Demultiplexer = new Guid("afb6c280-2c41-11d3-8a60-0000f81e0e4a");

        private DSBaseFilter networkProvider;
        private DSCatFilter tuner;
        private DSCatFilter receiver;

        public string Name { get; set; }

        public string Receiver_Name { get; set; }

        public VFBDAType SourceType { get; set; }

        public VFBDATuningParameters TuningParameters { get; set; }

        public string DebugDir { get; set; }

        public bool DebugMode { get; set; }

        public bool VideoCaptureMode { get; set; }

        public bool DirectStreamMPEG { get; set; }

        public string Filename { get; set; }

        public string MPEGAudioDecoder { get; set; }

        public string MPEGVideoDecoder { get; set; }

        public bool PlayAudio { get; set; }

        /// <summary>The MPEG-2 demultiplexer.</summary>
        public DSBaseFilter dsMPEGDemux;

        public IPin dsVideoOutputPin;

        public IPin dsAudioOutputPin;

        /// <summary>Builds provider → tuner → receiver → demultiplexer in the graph, tunes, and finds the demultiplexer's outputs.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            networkProvider = new DSBaseFilter { Name = "Network Provider" };
            if (!networkProvider.InitCLSID(graph, ProviderClsid()))
                return false;

            tuner = new DSCatFilter { Name = Name, FilterName = Name, FilterCategory = FilterCategory.BDASourceFiltersCategory };
            if (!tuner.Init(graph) || !Connect(graph, networkProvider, tuner))
                return false;

            DSBaseFilter last = tuner;
            if (!string.IsNullOrEmpty(Receiver_Name))
            {
                receiver = new DSCatFilter { Name = Receiver_Name, FilterName = Receiver_Name, FilterCategory = FilterCategory.BDAReceiverComponentsCategory };
                if (receiver.Init(graph) && Connect(graph, tuner, receiver))
                    last = receiver;
            }

            // VideoCaptureMode is set for preview (Mode == BDAPreview), which writes no file.
            if (!last.GetOut(out IPin stream))
                return false;
            if (DirectStreamMPEG && !VideoCaptureMode && !string.IsNullOrEmpty(Filename))
                stream = DSVideoCaptureSource.WriteStream(graph, stream, Filename);

            dsMPEGDemux = new DSBaseFilter { Name = "MPEG-2 Demultiplexer" };
            if (!dsMPEGDemux.InitCLSID(graph, CLSID_MPEG2Demultiplexer) || dsMPEGDemux.ConnectIn(graph, stream) != 0)
                return false;

            TuneSet(graph);
            dsVideoOutputPin = dsMPEGDemux.GetFreePinByMediaType(PinDirection.Output, MediaType.Video);
            dsAudioOutputPin = PlayAudio ? dsMPEGDemux.GetFreePinByMediaType(PinDirection.Output, MediaType.Audio) : null;
            return true;
        }

        private static bool Connect(IFilterGraph2 graph, DSBaseFilter from, DSBaseFilter to)
        {
            return from.GetOut(out IPin output) && to.ConnectIn(graph, output) == 0;
        }

        private Guid ProviderClsid()
        {
            switch (SourceType)
            {
                case VFBDAType.DVB_S: return CLSID_DVBSNetworkProvider;
                case VFBDAType.DVB_C: return CLSID_DVBCNetworkProvider;
                case VFBDAType.ATSC: return CLSID_ATSCNetworkProvider;
                default: return CLSID_DVBTNetworkProvider;
            }
        }

        /// <summary>Tunes to TuningParameters.</summary>
        public void ApplyTuningParameters(IFilterGraph2 graph)
        {
            TuneSet(graph);
        }

        /// <summary>Puts the frequency and, for DVB, the ONID, TSID and SID of TuningParameters into the network provider's tune request.</summary>
        public void TuneSet(IFilterGraph2 graph)
        {
            if (TuningParameters == null || !(networkProvider?.Filter is ITuner providerTuner))
                return;

            if (providerTuner.get_TuneRequest(out ITuneRequest request) != 0 || request == null || request.get_Locator(out ILocator locator) != 0 || locator == null)
                return;

            locator.put_CarrierFrequency(TuningParameters.Frequency);
            request.put_Locator(locator);
            if (request is IDVBTuneRequest dvb)
            {
                dvb.put_ONID(TuningParameters.ONID);
                dvb.put_TSID(TuningParameters.TSID);
                dvb.put_SID(TuningParameters.SID);
            }

            providerTuner.put_TuneRequest(request);
        }

        /// <summary>Reads the tuned frequency back into TuningParameters.</summary>
        public void TuneGet()
        {
            if (!(networkProvider?.Filter is ITuner providerTuner))
                return;

            if (providerTuner.get_TuneRequest(out ITuneRequest request) == 0 && request != null && request.get_Locator(out ILocator locator) == 0 && locator != null
                && locator.get_CarrierFrequency(out int frequency) == 0)
            {
                if (TuningParameters == null)
                    TuningParameters = new VFBDATuningParameters();
                TuningParameters.Frequency = frequency;
            }
        }

        /// <summary>Releases the demultiplexer's output pins and takes the demultiplexer, receiver, tuner and network provider out of the graph.</summary>
        public void Clear()
        {
            DSHelper.ReleaseCOM(dsVideoOutputPin);
            DSHelper.ReleaseCOM(dsAudioOutputPin);
            dsVideoOutputPin = dsAudioOutputPin = null;
            dsMPEGDemux?.Clear();
            receiver?.Clear();
            tuner?.Clear();
            networkProvider?.Clear();
        }

        /// <summary>Clears the source; it is not used afterwards.</summary>
        public void Dispose()
        {
            Clear();
            dsMPEGDemux = null;
            receiver = tuner = null;
            networkProvider = null;
        }
    }
}
