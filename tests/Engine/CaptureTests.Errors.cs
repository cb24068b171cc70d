using System.Collections.Generic;
using System.Threading;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class CaptureTests
    {
        [Theory]
        [InlineData("No such camera", null, "Unknown input media format!")]
        [InlineData(null, "missing-folder/out.avi", "Unable to create output file")]
        public void OnError_ReceivesTheErrorsTheEngineLogs(string device, string file, string error)
        {
            VideoCaptureSlave engine = Capture(VFVideoCaptureOutputFormat.AVI, file == null ? Temp(".avi") : System.IO.Path.Combine(Temp(""), file));
            engine.Video_CaptureDevice = device ?? engine.Video_CaptureDevice;
            var errors = new List<string>();
            engine.OnError += (sender, e) => errors.Add(e.Message);
            engine.Start();
            Thread.Sleep(300);
            engine.Stop();
            Assert.Contains(error, errors);
        }
    }
}
