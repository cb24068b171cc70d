using System.Reflection;
using DirectShowLib;
using DirectShowLib.BDA;
using StandIns;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class SourceTests
    {
        [Fact]
        public void BDA_TuneRequestHoldsTheDvbIds()
        {
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.BDAPreview, e => e.BDA_TuningParameters = new VFBDATuningParameters { Frequency = 586000, ONID = 8916, TSID = 4161, SID = 4228 }, 100);
            var graph = (FilterGraph)typeof(VideoCaptureSlave).GetField("dsFilterGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            ((ITuner)graph.Filters.Find(f => f is BdaNetworkProvider)).get_TuneRequest(out ITuneRequest tuned);
            engine.Stop();

            var request = (BdaTuneRequest)tuned;
            Assert.Equal(new[] { 8916, 4161, 4228 }, new[] { request.ONID, request.TSID, request.SID });
        }
    }
}
