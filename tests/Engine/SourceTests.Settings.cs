using System;
using System.IO;
using System.Reflection;
using DirectShowLib;
using StandIns;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace Tests.Engine
{
    public partial class SourceTests
    {
        private static object Field(object owner, string name) => owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        [Fact]
        public void TimeShiftPlayer_RendersWithTheVideoRendererSet()
        {
            string recording = MediaFiles.TempPath(".grf"), next = Path.ChangeExtension(recording, ".sbe"); // the player loads the output's name with .grf
            Start(VFVideoCaptureMode.VideoCapture, e =>
            {
                e.Output_Format = VFVideoCaptureOutputFormat.Sony_SE_Encoder;
                e.Output_Filename = recording;
            }).Stop();
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoCapture, e =>
            {
                e.Output_Format = VFVideoCaptureOutputFormat.Sony_SE_Encoder;
                e.Output_Filename = next;
                e.Video_Renderer = VFVideoRenderer.EVR;
            });
            var player = (FilterGraph)Field(Field(engine, "dsSBESource"), "graph");
            StandInFilter renderer = player.Filters.Find(f => f.Name == "Enhanced Video Renderer");
            engine.Stop();
            File.Delete(recording);
            File.Delete(next);
            Assert.True(renderer?.SamplesReceived > 0, string.Join(", ", player.Filters.ConvertAll(f => f.Name)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RendererDeinterlacing_IsTheModeNamed_UnlessTheDefaultIsUsed(bool useDefault)
        {
            VideoCaptureSlave engine = Start(VFVideoCaptureMode.VideoPreview, e =>
            {
                e.Video_Renderer = VFVideoRenderer.VMR9;
                e.Video_Renderer_Deinterlace_Mode = "BOB vertical stretch";
                e.Video_Renderer_Deinterlace_UseDefault = useDefault;
            }, 100);
            var vmr = (Vmr9Filter)((FilterGraph)Field(engine, "dsFilterGraph")).Filters.Find(f => f.Name == "Video Mixing Renderer 9");
            engine.Stop();
            Assert.Equal(useDefault ? Guid.Empty : Vmr9Filter.BobDeinterlaceMode, vmr.DeinterlaceMode);
        }
    }
}
