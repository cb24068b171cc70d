using System.Collections.Generic;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A Windows Media video codec and its formats.</summary>
    public class WMVVideoCodec
    {
        public string Name { get; set; }

        public List<WMVCodecFormat> Formats { get; } = new List<WMVCodecFormat>();
    }
}
