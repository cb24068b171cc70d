/*
 * Checks that the mode, status and output-format names the demo sets are aliases of the values the
 * engine compares against, so a value set under one name takes the branch written under the other.
 * Each theory row pairs a combined preview-and-capture mode with the capture mode it must equal.
 */
using VisioForge.Types;
using Xunit;

namespace Tests.Engine
{
    /// <summary>The names the demo sets and the names the engine reads meet in one value.</summary>
    public class NameJoinTests
    {
        [Theory]
        [InlineData(VFVideoCaptureMode.SourcePreview, VFVideoCaptureMode.VideoPreview)]
        [InlineData(VFVideoCaptureMode.SourcePreviewAndCapture, VFVideoCaptureMode.VideoCapture)]
        [InlineData(VFVideoCaptureMode.ScreenPreviewAndCapture, VFVideoCaptureMode.ScreenCapture)]
        [InlineData(VFVideoCaptureMode.IPPreviewAndCapture, VFVideoCaptureMode.IPCapture)]
        [InlineData(VFVideoCaptureMode.BDAPreviewAndCapture, VFVideoCaptureMode.BDACapture)]
        public void DemoModes_ReachTheEngineBranch(VFVideoCaptureMode demo, VFVideoCaptureMode engine)
        {
            Assert.Equal(engine, demo);
        }

        [Fact]
        public void StatusAndFormatNames_Meet()
        {
            Assert.Equal(VFVideoCaptureStatus.Preview, VFVideoCaptureStatus.vcsWorking);
            Assert.Equal(VFVideoCaptureStatus.vcsStopped, VFVideoCaptureStatus.Stopped);
            // Aliasing must not merge these pairs, or a stopped engine and a working one, or
            // preview and capture, would take the same branch.
            Assert.NotEqual(VFVideoCaptureStatus.vcsStopped, VFVideoCaptureStatus.vcsWorking);
            Assert.NotEqual(VFVideoCaptureMode.VideoPreview, VFVideoCaptureMode.VideoCapture);
            Assert.Equal(VFVideoCaptureOutputFormat.WEBM, VFVideoCaptureOutputFormat.WebM);
            Assert.Equal(VFVideoCaptureOutputFormat.DirectStream_DV, VFVideoCaptureOutputFormat.DV_AVI);
        }
    }
}
