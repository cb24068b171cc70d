namespace VisioForge.Types
{
    /// <summary>What the engine captures or previews.</summary>
    public enum VFVideoCaptureMode
    {
        // Preview of a video capture device. SourcePreview is the demo's name. VideoCaptureMode, VideoPreviewOnly,
        // VideoAudioPreview and VideoPreviewAndOverlayEffects are other names the engine reads for it (the capture source's
        // VideoCaptureMode flag is set from Mode == VideoPreview in two places and Mode == VideoCaptureMode in the third).
        VideoPreview,
        SourcePreview = VideoPreview,
        VideoCaptureMode = VideoPreview,
        VideoPreviewOnly = VideoPreview,
        VideoAudioPreview = VideoPreview,
        VideoPreviewAndOverlayEffects = VideoPreview,
        // Capture from a video capture device (with preview). The demo's SourcePreviewAndCapture, SourceCapture and
        // SourcePreviewAndCaptureAndPause all write Output_Filename from the device; the engine's other names for it are
        // the separate-capture checks (VideoCaptureAndPreview, VideoCaptureAndPreview_Slave) and the video modes of
        // SeparateCapture_ChangeFilenameOnTheFly (VideoOnly, VideoAudio).
        VideoCapture,
        SourcePreviewAndCapture = VideoCapture,
        SourceCapture = VideoCapture,
        SourcePreviewAndCaptureAndPause = VideoCapture,
        VideoCaptureAndPreview = VideoCapture,
        VideoCaptureAndPreview_Slave = VideoCapture,
        VideoOnly = VideoCapture,
        VideoAudio = VideoCapture,
        AudioPreview,
        // Audio capture; the engine still previews the video device when it is the audio source.
        AudioCapture,
        VideoPreview_AudioCapture = AudioCapture,
        VideoPreview_AudioCapture_Slave = AudioCapture,
        ScreenPreview,
        ScreenCapture,
        ScreenPreviewAndCapture = ScreenCapture,
        IPPreview,
        IPCapture,
        IPPreviewAndCapture = IPCapture,
        // BDASourcePreview is another name for BDAPreview that nothing in the engine reads; TimeShiftPreview sets the
        // BDA source's VideoCaptureMode flag, which the video source gets from VideoPreview.
        BDAPreview,
        BDASourcePreview = BDAPreview,
        TimeShiftPreview = BDAPreview,
        // DecklinkSourceCapture stands where BDACapture does in the engine's lists of separate-capture modes.
        BDACapture,
        BDAPreviewAndCapture = BDACapture,
        DecklinkSourceCapture = BDACapture,
        DVPreview,
        DVCapture
    }
}
