using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The settings interface of the engine's FFMPEG encoder filter (input 1 video, input 2 audio).</summary>
    public interface IVFFFMPEGEncoder
    {
        int SetOutput(string fileName, VFFFMPEGOutputFormat format);

        int SetVideo(int bitrate, int minRate, int maxRate, int bufferSize, int width, int height, int aspectRatioW, int aspectRatioH, bool interlace, VFFFMPEGTVSystem tvSystem);

        int SetAudio(bool enabled, int bitrate, int channels, int sampleRate);

        /// <summary>Applies the settings given.</summary>
        int Update();
    }
}
