// Stand-in for the GMFBridge controller, which joins a sink filter in one graph to a source filter in
// another, so that a capture graph can be started and stopped while the preview graph runs. The
// bridge keeps its streams, the two filters it inserted and which pair is currently bridged.
using System;
using System.Collections.Generic;
using StandIns;

namespace DirectShowLib
{
    /// <summary>What a bridge stream carries: uncompressed data, the multiplexer's inputs, or anything.</summary>
    public enum eFormatType
    {
        eUncompressed,
        eMuxInputs,
        eAny
    }

    public interface IGMFBridgeController
    {
        int AddStream(bool isVideo, eFormatType allowedTypes, bool discardUnconnected);
        int InsertSinkFilter(IFilterGraph graph, out IBaseFilter filter);
        int InsertSourceFilter(IBaseFilter sinkFilter, IFilterGraph graph, out IBaseFilter filter);
        int BridgeGraphs(IBaseFilter sinkFilter, IBaseFilter sourceFilter);
    }

    public class GMFBridgeController : IGMFBridgeController
    {
        /// <summary>The streams added so far: true for video, false for audio.</summary>
        public readonly List<bool> Streams = new List<bool>();

        public IBaseFilter BridgedSink { get; private set; }

        public IBaseFilter BridgedSource { get; private set; }

        public int AddStream(bool isVideo, eFormatType allowedTypes, bool discardUnconnected)
        {
            Streams.Add(isVideo);
            return 0;
        }

        /// <summary>Adds a sink filter with one input pin per stream to the graph.</summary>
        public int InsertSinkFilter(IFilterGraph graph, out IBaseFilter filter)
        {
            filter = null;
            if (graph == null || Streams.Count == 0)
                return HResults.Fail;

            var sink = new BridgeSink(this);
            for (int i = 0; i < Streams.Count; i++)
                sink.AddPin("Input " + (i + 1), PinDirection.Input, new AMMediaType { majorType = Streams[i] ? MediaType.Video : MediaType.Audio });

            int hr = graph.AddFilter(sink, sink.Name);
            if (hr == 0)
                filter = sink;
            return hr;
        }

        /// <summary>Adds a source filter to the graph with an output pin for each input of the sink, of the type it is connected with.</summary>
        public int InsertSourceFilter(IBaseFilter sinkFilter, IFilterGraph graph, out IBaseFilter filter)
        {
            filter = null;
            var sink = sinkFilter as StandInFilter;
            if (sink == null || graph == null)
                return HResults.Fail;

            var source = new StandInFilter("GMFBridge Source", Guid.Empty);
            int n = 0;
            foreach (StandInPin input in sink.Pins.FindAll(p => p.Direction == PinDirection.Input))
                source.AddPin("Output " + ++n, PinDirection.Output, input.ConnectedType ?? input.MediaTypes[0]);

            int hr = graph.AddFilter(source, source.Name);
            if (hr == 0)
                filter = source;
            return hr;
        }

        /// <summary>Joins the sink to the source; two nulls take the bridge down.</summary>
        public int BridgeGraphs(IBaseFilter sinkFilter, IBaseFilter sourceFilter)
        {
            if ((sinkFilter == null) != (sourceFilter == null))
                return HResults.Fail;

            BridgedSink = sinkFilter;
            BridgedSource = sourceFilter;
            return 0;
        }

        /// <summary>The bridge's sink: while bridged, what reaches its input n leaves the bridged source's output n.</summary>
        private class BridgeSink : StandInFilter
        {
            private readonly GMFBridgeController bridge;

            public BridgeSink(GMFBridgeController bridge) : base("GMFBridge Sink", Guid.Empty)
            {
                this.bridge = bridge;
            }

            protected internal override void Receive(StandInPin input, Sample sample)
            {
                var source = bridge.BridgedSource as StandInFilter;
                if (bridge.BridgedSink != this || source == null)
                    return;

                int index = Pins.FindAll(p => p.Direction == PinDirection.Input).IndexOf(input);
                List<StandInPin> outputs = source.Pins.FindAll(p => p.Direction == PinDirection.Output);
                StandInPin peer = index < outputs.Count ? outputs[index].Peer : null;
                if (peer != null && peer.Owner.State != FilterState.Stopped)
                    peer.Owner.Receive(peer, sample);
            }
        }
    }
}
