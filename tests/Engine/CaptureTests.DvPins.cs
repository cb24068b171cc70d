using System.Threading;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class CaptureTests
    {
        [Fact]
        public void DvType1_VideoTakesTheDvMuxFirstInput()
        {
            string file = Temp(".avi");
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.DV, file);
            engine.Start();
            Thread.Sleep(300);
            string graph = Engine.Graph(engine);
            engine.Stop();

            Assert.Contains("[DV Video Encoder] {13aa3650-bb6f-11d0-afb9-00aa00b67a42}\n    in  Input\n    out Output -> [DV Mux] Input 01", graph.Replace("\r", ""));
            Assert.Contains("out Capture -> [DV Mux] Input 02", graph);
            Assert.True(Size(file) > 0, graph);
        }
    }
}
