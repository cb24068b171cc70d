namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The engine's screen capture source filter: the captured region and display, frame rate and cursor.</summary>
    public interface IVFScreenCapture
    {
        int SetRect(int left, int top, int right, int bottom, bool fullScreen, int displayIndex);

        int SetFrameRate(double frameRate);

        int SetGrabMouseCursor(bool grab);

        int GetOutputSize(out int width, out int height);
    }
}
