using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// The engine's network (IP camera) source. In the capture graph it gives the camera's video and audio pins; in
    /// direct capture it runs in a graph of its own and writes the camera stream to a file itself.
    /// </summary>
    public class DSNetworkSource : DSBaseFilter
    {
        /// <summary>CLSID of the engine's network source filter.</summary>
        public static readonly Guid CLSID_NetworkSource = new Guid("7c1e37b2-5e0a-4a4b-9f43-2b8d5c1a6e05");

        /// <summary>CLSID of the engine's network source filter that decodes through FFmpeg.</summary>
        public static readonly Guid CLSID_NetworkSourceFFMPEG = new Guid("7c1e37b2-5e0a-4a4b-9f43-2b8d5c1a6e06");

        private IVFNetworkSource intf;
        private IFilterGraph2 directGraph;

        public DSNetworkSource()
        {
            Name = "Network Source";
        }

        public VFIPSource SourceType { get; set; }

        public string URL { get; set; }

        public bool UseFFMPEG { get; set; }

        public VFIPHTTPCameraProtocol Protocol { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>The frame size asked of the camera; 0 for the camera's own.</summary>
        public int VideoWidth { get; set; }

        public int VideoHeight { get; set; }

        public bool DebugEnabled { get; set; }

        public string DebugFilename { get; set; }

        /// <summary>Whether the source writes the stream to a file itself, in a graph of its own.</summary>
        public bool DirectCapture { get; set; }

        public VFIPDirectCaptureMuxer DirectCaptureMuxer { get; set; }

        /// <summary>Creates the source filter (the FFmpeg one when UseFFMPEG) and adds it to the graph.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            return InitCLSID(graph, UseFFMPEG ? CLSID_NetworkSourceFFMPEG : CLSID_NetworkSource);
        }

        /// <summary>Creates the graph of its own that direct capture runs in, with the source filter in it.</summary>
        public bool DirectCaptureInit()
        {
            directGraph = (IFilterGraph2)new FilterGraph();
            if (Init(directGraph))
                return true;

            DSHelper.ReleaseCOM(directGraph);
            directGraph = null;
            return false;
        }

        /// <summary>Gets the filter's settings interface; false when the filter has none.</summary>
        public bool InitIntf()
        {
            intf = Filter as IVFNetworkSource;
            return intf != null;
        }

        /// <summary>Hands the address, protocol, credentials, frame size and debug settings to the filter.</summary>
        public void Apply()
        {
            if (intf == null)
                return;

            intf.SetDebug(DebugEnabled, DebugFilename);
            intf.SetSource(URL, Protocol, Username, Password, VideoWidth, VideoHeight);
        }

        /// <summary>Sets the file direct capture writes, with or without the camera's audio, in the muxer's format.</summary>
        public void DirectCaptureBuild(string fileName, bool audio)
        {
            intf?.SetDirectCapture(fileName, audio, DirectCaptureMuxer == VFIPDirectCaptureMuxer.raw_stream);
        }

        /// <summary>Runs the direct capture graph.</summary>
        public void Start()
        {
            if (directGraph == null)
                return;

            intf?.StartDirectCapture();
            ((IMediaControl)directGraph).Run();
        }

        /// <summary>Stops the direct capture graph; the file is complete afterwards.</summary>
        public void DirectCaptureStop()
        {
            if (directGraph == null)
                return;

            ((IMediaControl)directGraph).Stop();
            intf?.StopDirectCapture();
        }

        /// <inheritdoc />
        public override void Clear()
        {
            intf = null;
            base.Clear();
            if (directGraph != null)
            {
                DSHelper.ReleaseCOM(directGraph);
                directGraph = null;
            }
        }
    }
}
