using System.Threading;
using VisioForge.MediaInfo;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class CaptureTests
    {
        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.AVI, VFVideoCaptureMode.VideoCapture, ".avi")]
        [InlineData(VFVideoCaptureOutputFormat.WAV_PCM, VFVideoCaptureMode.AudioCapture, ".wav")]
        public void CapturedFileReadsBackWithTheCapturedStreams(VFVideoCaptureOutputFormat format, VFVideoCaptureMode mode, string extension)
        {
            string file = Temp(extension);
            VideoCaptureSlave engine = Capture(format, file, mode);
            engine.Audio_Codec_Name = "PCM";
            engine.Video_CaptureFormat = "320x240 RGB24";
            engine.Video_CaptureFormat_UseBest = false;
            engine.Video_FrameRate = 15;
            engine.Start();
            Thread.Sleep(1000);
            engine.Stop();

            var info = new MediaInfoNV { Filename = file };
            info.ReadFileInfo();
            if (mode == VFVideoCaptureMode.VideoCapture)
                Assert.Equal(new object[] { 1, 320, 240, 15.0, true }, new object[] { info.Video_Streams_Count(), info.Video_Width(0), info.Video_Height(0), System.Math.Round(info.Video_FrameRate(0), 3), info.Video_DurationMSec(0) > 300 });
            else
                Assert.Equal(0, info.Video_Streams_Count());
            Assert.Equal(new object[] { 1, 44100, 2, true }, new object[] { info.Audio_Streams_Count(), info.Audio_SampleRate(0), info.Audio_Channels(0), info.Audio_DurationMSec(0) > 300 });
        }
    }
}
