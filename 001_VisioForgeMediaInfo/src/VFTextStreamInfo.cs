using System.ComponentModel;

namespace VisioForge.MediaInfo
{
    /// <summary>
    /// Class for some info about text (subtitle/captions) stream.
    /// </summary>
    public class VFTextStreamInfo
    {
        /// <summary>
        /// Gets or sets the codec.
        /// </summary>
        /// <value>The codec.</value>
        [Localizable(false)]
        public string Codec { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        public string Language { get; set; }
    }
}
