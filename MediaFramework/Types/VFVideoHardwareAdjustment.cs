namespace VisioForge.Types
{
    /// <summary>Video adjustments of a capture device; same numbers as DirectShow's VideoProcAmpProperty (the code casts between them).</summary>
    public enum VFVideoHardwareAdjustment
    {
        Brightness = 0,
        Contrast = 1,
        Hue = 2,
        Saturation = 3,
        Sharpness = 4,
        Gamma = 5,
        ColorEnable = 6,
        WhiteBalance = 7,
        BacklightCompensation = 8,
        Gain = 9
    }
}
