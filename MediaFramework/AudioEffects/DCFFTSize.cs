namespace VisioForge.MediaFramework.AudioEffects
{
    /// <summary>FFT size as the audio DSP filter takes it; the value is the size in samples, as in VFFFTSize.</summary>
    public enum DCFFTSize
    {
        FFT_256 = 256,
        FFT_512 = 512,
        FFT_1024 = 1024,
        FFT_2048 = 2048,
        FFT_4096 = 4096,
        FFT_8192 = 8192
    }
}
