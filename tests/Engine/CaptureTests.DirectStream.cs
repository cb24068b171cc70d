using System.Threading;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class CaptureTests
    {
        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.DVAVI, "Stand-in DV Camcorder", VFVideoCaptureMode.VideoCapture)]
        [InlineData(VFVideoCaptureOutputFormat.DirectStream_MPEG, "Stand-in Video Capture", VFVideoCaptureMode.VideoCapture)]
        [InlineData(VFVideoCaptureOutputFormat.DIRECT_SHOW_TS_MPEG, "", VFVideoCaptureMode.BDACapture)]
        public void DirectStreamCaptureWritesTheSourceStream_GrowingWithTime(VFVideoCaptureOutputFormat format, string device, VFVideoCaptureMode mode)
        {
            string file = Temp(".out");
            VideoCaptureSlave engine = Capture(format, file, mode);
            engine.Video_CaptureDevice = device;
            engine.BDA_Source_Name = DirectShowLib.DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.BDASourceFiltersCategory)[0].Name;
            engine.Start();
            Thread.Sleep(400);
            long first = Size(file);
            Thread.Sleep(400);
            long second = Size(file);
            string graph = Engine.Graph(engine);
            engine.Stop();

            Assert.Contains("-> [Direct stream writer] in", graph);
            Assert.True(first > 0 && second > first, first + " " + second + "\n" + graph);
        }
    }
}
