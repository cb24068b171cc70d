using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>One format of a Windows Media codec: its description and the stream mode it is listed for.</summary>
    public class WMVCodecFormat
    {
        public string Name { get; set; }

        public VFWMVStreamMode Mode { get; set; }
    }
}
