using System.Drawing;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The engine's picture-in-picture mixer: one layer per input pin, drawn into one output frame.</summary>
    public interface IVFPIP
    {
        int SetLayerPosition(int layer, int left, int top, int width, int height);

        int SetLayerSettings(int layer, int transparency, bool flipX, bool flipY);

        int SetOutputSettings(int width, int height, Color backgroundColor, string backgroundImage, double frameRate);
    }
}
