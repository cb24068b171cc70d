/*
 * Exposes the LAME MP3 encoder's options as properties: a constant bitrate, VBR switch, range and
 * quality, encoding quality, sample rate, channel mode with forced mono, and flags for the MP3
 * header bits, short blocks, the Xing VBR tag, frequency filtering, ISO compliance and voice
 * encoding.
 */
using VisioForge.Types;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>The settings interface of the LAME MP3 encoder filter.</summary>
    public interface ILameEncoderSettings
    {
        int CBRBitrate { get; set; }

        bool VBRMode { get; set; }

        int VBRMinBitrate { get; set; }

        int VBRMaxBitrate { get; set; }

        int VBRQuality { get; set; }

        int EncodingQuality { get; set; }

        int SampleRate { get; set; }

        VFLameChannelsMode ChannelsMode { get; set; }

        bool ForceMono { get; set; }

        bool Copyright { get; set; }

        bool Original { get; set; }

        bool CrcProtected { get; set; }

        bool DisableShortBlocks { get; set; }

        bool EnableXingVBRTag { get; set; }

        bool KeepAllFrequencies { get; set; }

        bool ModeFixed { get; set; }

        bool StrictIsoCompliance { get; set; }

        bool StrictlyEnforceVBRMinBitrate { get; set; }

        bool VoiceEncodingMode { get; set; }
    }
}
