// Stand-in registration of the engine's own native filters: the stand-in filter registry calls
// Register when this assembly is beside it.
namespace StandIns.EngineFilters
{
    public static partial class Registration
    {
        public static void Register()
        {
            RegisterEffects();
            RegisterSources();
            RegisterEncoders();
        }

        /// <summary>The video and audio effects filters (Effects.cs).</summary>
        static partial void RegisterEffects();

        /// <summary>The screen, network, PIP, resize and BDA filters (Sources.cs).</summary>
        static partial void RegisterSources();

        /// <summary>The LAME, WebM, FFMPEG encoders and the RTSP sink (Encoders.cs).</summary>
        static partial void RegisterEncoders();
    }
}
