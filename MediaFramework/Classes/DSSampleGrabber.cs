using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The Sample Grabber: passes the stream through and raises OnBufferCB with each buffer; for audio it reports the format.</summary>
    public class DSSampleGrabber : DSBaseFilter, ISampleGrabberCB
    {
        /// <summary>CLSID of the Sample Grabber filter.</summary>
        public static readonly Guid CLSID_SampleGrabber = new Guid("c1f400a0-3f08-11d3-9f0b-006008039e37");

        private ISampleGrabber grabber;

        public DSSampleGrabber()
        {
            Name = "Sample Grabber";
        }

        /// <summary>Raised with each buffer that passes, when MethodToCall is 1.</summary>
        public event EventHandler<SampleGrabberBufferCBEventArgs> OnBufferCB;

        /// <summary>The type the grabber accepts.</summary>
        public VFSampleGrabberMediaType GrabberMediaType { get; set; }

        /// <summary>Whether the grabber stops the stream after the first sample.</summary>
        public bool OneShot { get; set; }

        /// <summary>Whether the grabber keeps a copy of the last sample.</summary>
        public bool BufferSamples { get; set; }

        /// <summary>Which callback the grabber calls: 0 SampleCB, 1 BufferCB.</summary>
        public int MethodToCall { get; set; }

        /// <summary>Whether the audio format values below have been read from the connection.</summary>
        public bool MediaTypeFilled { get; set; }

        public int SampleRate { get; private set; }

        public int Channels { get; private set; }

        public int BitsPerSample { get; private set; }

        public int BlockAlign { get; private set; }

        public int BytesPerSecond { get; private set; }

        /// <summary>Creates the grabber and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, CLSID_SampleGrabber);
        }

        /// <summary>Gets the grabber's interface; false when the filter has none.</summary>
        public bool InitIntf()
        {
            grabber = Filter as ISampleGrabber;
            return grabber != null;
        }

        /// <summary>Sets the media type of GrabberMediaType as the only type the grabber accepts.</summary>
        public void SetMediaType()
        {
            if (grabber == null)
                return;

            var type = new AMMediaType
            {
                majorType = GrabberMediaType == VFSampleGrabberMediaType.PCM ? MediaType.Audio : MediaType.Video,
                subType = GrabberMediaType == VFSampleGrabberMediaType.PCM ? MediaSubType.PCM : GrabberMediaType == VFSampleGrabberMediaType.RGB24 ? MediaSubType.RGB24 : MediaSubType.RGB32,
                formatType = GrabberMediaType == VFSampleGrabberMediaType.PCM ? FormatType.WaveEx : FormatType.VideoInfo
            };
            grabber.SetMediaType(type);
        }

        /// <summary>Hands the one-shot and buffering settings and this wrapper's callback to the grabber.</summary>
        public void ApplyParameters()
        {
            if (grabber == null)
                return;

            grabber.SetOneShot(OneShot);
            grabber.SetBufferSamples(BufferSamples);
            grabber.SetCallback(this, MethodToCall);
        }

        /// <summary>Reads the audio format of the grabber's connection into SampleRate, Channels, BitsPerSample, BlockAlign and BytesPerSecond.</summary>
        public void FillMediaType()
        {
            if (grabber == null)
                return;

            var type = new AMMediaType();
            if (grabber.GetConnectedMediaType(type) != 0)
                return;

            if (type.formatType == FormatType.WaveEx && type.formatPtr != IntPtr.Zero)
            {
                var format = (WaveFormatEx)Marshal.PtrToStructure(type.formatPtr, typeof(WaveFormatEx));
                SampleRate = format.nSamplesPerSec;
                Channels = format.nChannels;
                BitsPerSample = format.wBitsPerSample;
                BlockAlign = format.nBlockAlign;
                BytesPerSecond = format.nAvgBytesPerSec;
                MediaTypeFilled = true;
            }

            DsUtils.FreeAMMediaType(type);
        }

        int ISampleGrabberCB.SampleCB(double sampleTime, IntPtr sample)
        {
            return 0;
        }

        int ISampleGrabberCB.BufferCB(double sampleTime, IntPtr buffer, int bufferLength)
        {
            OnBufferCB?.Invoke(this, new SampleGrabberBufferCBEventArgs(buffer, bufferLength));
            return 0;
        }

        /// <inheritdoc />
        public override void Clear()
        {
            grabber?.SetCallback(null, MethodToCall);
            grabber = null;
            base.Clear();
        }
    }
}
