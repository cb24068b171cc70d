namespace VisioForge.Types
{
    /// <summary>Video renderer of the preview.</summary>
    public enum VFVideoRenderer
    {
        None,
        VideoRenderer,
        VMR9,
        VideoMixingRenderer9 = VMR9,
        EVR,
        EnhancedVideoRenderer = EVR,
        // The engine draws WPF output itself from the 32-bit frame callback, which it hooks for OVR, raises the completed
        // event for WPF and the disconnected event for DIBitmap: one renderer under three names.
        WPF,
        OVR = WPF,
        DIBitmap = WPF
    }
}
