namespace VisioForge.Types
{
    /// <summary>Tuner sub-channel; same numbers as DirectShow's AMTunerSubChannel (the code casts ints to it).</summary>
    public enum VFTVTunerSubChannel
    {
        NoTune = -2,
        Default = -1
    }
}
