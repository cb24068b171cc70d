namespace VisioForge.Types
{
    /// <summary>How the Windows Media encoder gets its profile.</summary>
    public enum VFWMVMode
    {
        VFWMV_EXTERNAL_PROFILE,
        VFWMV_INTERNAL_PROFILE,
        VFWMV_CUSTOM_PROFILE,
        VFWMV_V8_PROFILE,
        VFWMV_TRANSCODING_PROFILE
    }
}
