using System.Collections.Generic;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A Windows Media audio codec.</summary>
    public class WMVAudioCodec
    {
        public string Name { get; set; }

        /// <summary>The codec's formats, each with the stream mode it is listed for.</summary>
        public List<WMVCodecFormat> Formats { get; } = new List<WMVCodecFormat>();
    }
}
