/*
 * Collects the Windows Media codecs and formats on the system and turns the chosen stream settings
 * into profile XML text. EnumCodecs queries the profile manager once per major type and fills
 * AudioCodecs and VideoCodecs, from which a caller can pick AudioCodec, AudioFormat and
 * VideoCodec. BuildProfile reads only the settings properties, not the enumerated lists, and
 * stores its result in ProfileData. Save writes whatever ProfileData holds, so BuildProfile has to
 * run first, as SaveProfileToFile does.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using DirectShowLib;
using VisioForge.Types;
using WindowsMediaLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// A custom Windows Media profile: the Windows Media codecs and formats to choose from, the
    /// stream settings, and the profile text (PRX) built from them.
    /// </summary>
    public class DSWMVCustomProfile
    {
        /// <summary>
        /// Filled by EnumCodecs; each entry carries the codec name and every format found under
        /// each stream mode.
        /// </summary>
        public List<WMVAudioCodec> AudioCodecs { get; } = new List<WMVAudioCodec>();

        public List<WMVVideoCodec> VideoCodecs { get; } = new List<WMVVideoCodec>();

        /// <summary>
        /// EnumCodecs sets this to true even when the profile manager offers no codec-info
        /// interface and both lists stay empty.
        /// </summary>
        public bool CodecsEnumerated { get; private set; }

        /// <summary>The profile text built by BuildProfile.</summary>
        public string ProfileData { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Language { get; set; }

        public bool AudioStreamPresent { get; set; }

        /// <summary>
        /// Written as it stands into the codec attribute; null becomes an empty string, and the
        /// same holds for AudioFormat.
        /// </summary>
        public string AudioCodec { get; set; }

        public string AudioFormat { get; set; }

        public VFWMVStreamMode AudioMode { get; set; }

        public int AudioPeakBitrate { get; set; }

        /// <summary>
        /// Multiplied by 1000 into the audio bufferwindow attribute, so 3 becomes 3000.
        /// </summary>
        public byte AudioPeakBufferSize { get; set; }

        /// <summary>
        /// Used as the audio language when set; otherwise Language is used, and an empty string if
        /// both are null.
        /// </summary>
        public string AudioLanguageID { get; set; }

        public bool VideoStreamPresent { get; set; }

        public string VideoCodec { get; set; }

        public VFWMVStreamMode VideoMode { get; set; }

        public int VideoBitrate { get; set; }

        public int VideoPeakBitrate { get; set; }

        public int VideoBufferSize { get; set; }

        /// <summary>
        /// When true, the video bufferwindow is written as -1 and VideoBufferSize is ignored.
        /// </summary>
        public bool VideoBufferUseDefault { get; set; }

        public int VideoPeakBufferSizeSeconds { get; set; }

        public int VideoWidth { get; set; }

        public int VideoHeight { get; set; }

        public double VideoFrameRate { get; set; }

        /// <summary>
        /// Multiplied by 10,000,000 (DirectShow's 100-nanosecond units) into maxkeyframespacing, so
        /// 5 becomes 50,000,000.
        /// </summary>
        public byte VideoKeyFrameInterval { get; set; }

        public byte VideoQuality { get; set; }

        public byte VideoSmoothness { get; set; }

        public VFWMVTVSystem VideoTVSystem { get; set; }

        /// <summary>Lists the Windows Media audio and video codecs and their formats for each stream mode.</summary>
        public void EnumCodecs()
        {
            // Both lists are cleared first, so a second call replaces the earlier results instead
            // of appending to them.
            AudioCodecs.Clear();
            VideoCodecs.Clear();
            WMUtils.WMCreateProfileManager(out IWMProfileManager manager);
            // If the manager does not expose IWMCodecInfo3, both lists stay empty.
            if (manager is IWMCodecInfo3 info)
            {
                foreach (var codec in EnumCodecs(info, MediaType.Audio))
                {
                    var audio = new WMVAudioCodec { Name = codec.Key };
                    audio.Formats.AddRange(codec.Value);
                    AudioCodecs.Add(audio);
                }

                foreach (var codec in EnumCodecs(info, MediaType.Video))
                {
                    var video = new WMVVideoCodec { Name = codec.Key };
                    video.Formats.AddRange(codec.Value);
                    VideoCodecs.Add(video);
                }
            }

            CodecsEnumerated = true;
        }

        /// <summary>
        /// Returns each codec's name paired with its formats, in codec index order; a codec whose
        /// name cannot be read is skipped.
        /// </summary>
        private static List<KeyValuePair<string, List<WMVCodecFormat>>> EnumCodecs(IWMCodecInfo3 info, Guid majorType)
        {
            var result = new List<KeyValuePair<string, List<WMVCodecFormat>>>();
            info.GetCodecInfoCount(majorType, out int count);
            for (int i = 0; i < count; i++)
            {
                int length = 0;
                // The first call passes a null buffer and only reports the length needed; the
                // second call fills a builder of that size.
                info.GetCodecName(majorType, i, null, ref length);
                var name = new StringBuilder(length);
                if (info.GetCodecName(majorType, i, name, ref length) != 0)
                    continue;

                var formats = new List<WMVCodecFormat>();
                // Every stream mode value is visited. VBR enumeration is switched on for any
                // nonzero mode and off for mode 0, so the same format text can appear once per
                // mode, told apart by its Mode.
                foreach (VFWMVStreamMode mode in Enum.GetValues(typeof(VFWMVStreamMode)))
                {
                    info.SetCodecEnumerationSetting(majorType, i, WMUtils.g_wszVBREnabled, (int)mode != 0);
                    // A mode whose format count fails adds nothing, but the remaining modes are
                    // still tried.
                    if (info.GetCodecFormatCount(majorType, i, out int formatCount) != 0)
                        continue;

                    for (int j = 0; j < formatCount; j++)
                    {
                        length = 0;
                        info.GetCodecFormatDesc(majorType, i, j, out object config, null, ref length);
                        var description = new StringBuilder(length);
                        // A format whose description call fails is dropped.
                        if (info.GetCodecFormatDesc(majorType, i, j, out config, description, ref length) == 0)
                            formats.Add(new WMVCodecFormat { Name = description.ToString(), Mode = mode });
                    }
                }

                result.Add(new KeyValuePair<string, List<WMVCodecFormat>>(name.ToString(), formats));
            }

            return result;
        }

        /// <summary>Builds the profile text from the stream settings.</summary>
        public void BuildProfile()
        {
            // The profile root; a null name or description becomes an empty string.
            var profile = new XElement("profile",
                new XAttribute("version", "589824"),
                new XAttribute("storageformat", "1"),
                new XAttribute("name", Name ?? string.Empty),
                new XAttribute("description", Description ?? string.Empty));
            // Stream numbers are handed out in order: audio takes 1 when present, so video gets 2
            // with audio and 1 without.
            int stream = 1;
            if (AudioStreamPresent)
            {
                // The major type is written as an upper-case GUID in braces; enum values such as
                // AudioMode are written by their names.
                profile.Add(new XElement("streamconfig",
                    new XAttribute("majortype", MediaType.Audio.ToString("B").ToUpperInvariant()),
                    new XAttribute("streamnumber", stream++),
                    new XAttribute("streamname", "Audio Stream"),
                    new XAttribute("codec", AudioCodec ?? string.Empty),
                    new XAttribute("format", AudioFormat ?? string.Empty),
                    new XAttribute("mode", AudioMode),
                    new XAttribute("bitrate", AudioPeakBitrate),
                    new XAttribute("bufferwindow", AudioPeakBufferSize * 1000),
                    new XAttribute("rfc1766langid", AudioLanguageID ?? Language ?? string.Empty)));
            }

            if (VideoStreamPresent)
            {
                // Key-frame spacing uses a long multiplier because 255 × 10,000,000 would overflow
                // int. Frame duration is 10,000,000 divided by the frame rate and truncated, so 25
                // fps gives 400000; a rate of zero or below gives 0.
                profile.Add(new XElement("streamconfig",
                    new XAttribute("majortype", MediaType.Video.ToString("B").ToUpperInvariant()),
                    new XAttribute("streamnumber", stream),
                    new XAttribute("streamname", "Video Stream"),
                    new XAttribute("codec", VideoCodec ?? string.Empty),
                    new XAttribute("mode", VideoMode),
                    new XAttribute("bitrate", VideoBitrate),
                    new XAttribute("bufferwindow", VideoBufferUseDefault ? -1 : VideoBufferSize),
                    new XElement("videomediaprops",
                        new XAttribute("maxkeyframespacing", VideoKeyFrameInterval * 10000000L),
                        new XAttribute("quality", VideoQuality),
                        new XAttribute("smoothness", VideoSmoothness),
                        new XAttribute("peakbitrate", VideoPeakBitrate),
                        new XAttribute("peakbufferwindow", VideoPeakBufferSizeSeconds * 1000),
                        new XAttribute("tvsystem", VideoTVSystem)),
                    new XElement("videoinfoheader",
                        new XAttribute("avgtimeperframe", VideoFrameRate > 0 ? ((long)(10000000 / VideoFrameRate)).ToString(CultureInfo.InvariantCulture) : "0"),
                        new XElement("bitmapinfoheader", new XAttribute("biwidth", VideoWidth), new XAttribute("biheight", VideoHeight)))));
            }

            // Stored as indented XML with no declaration; Save writes this exact text.
            ProfileData = profile.ToString();
        }

        /// <summary>Writes the profile text built last to the file.</summary>
        public void Save(string fileName)
        {
            // Written as UTF-16 with a byte-order mark; if BuildProfile has never run, the file is
            // empty.
            File.WriteAllText(fileName, ProfileData ?? string.Empty, Encoding.Unicode);
        }

        /// <summary>Builds the profile and writes it to the file.</summary>
        public void SaveProfileToFile(string fileName)
        {
            // Building first makes the file match the current settings rather than an older
            // ProfileData.
            BuildProfile();
            Save(fileName);
        }
    }
}
