namespace VisioForge.Types
{
    /// <summary>FFT size of the equalizer and pitch-scale audio effects; the value is the size in samples.</summary>
    public enum VFFFTSize
    {
        FFT_256 = 256,
        FFT_512 = 512,
        FFT_1024 = 1024,
        FFT_2048 = 2048,
        FFT_4096 = 4096,
        FFT_8192 = 8192
    }
}
