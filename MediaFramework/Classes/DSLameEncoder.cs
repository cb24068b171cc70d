using System;
using DirectShowLib;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// The LAME MP3 encoder filter: encodes the connected audio with its settings; with AddDump it
    /// also writes the MP3 stream to FileName, otherwise its output pin feeds the next stage.
    /// </summary>
    public class DSLameEncoder : DSEncoderBase
    {
        /// <summary>LAME Audio Encoder (third-party filter).</summary>
        public static readonly Guid LameEncoderClsid = new Guid("0b01ccf0-b888-4f45-867c-739b627d3777");

        public DSLameEncoder()
        {
            Name = "LAME Audio Encoder";
        }

        public string FileName { get; set; }

        /// <summary>Whether the encoder writes the file itself (a file writer after it).</summary>
        public bool AddDump { get; set; }

        public int CBRBitrate { get; set; }

        public bool VBRMode { get; set; }

        public int VBRMinBitrate { get; set; }

        public int VBRMaxBitrate { get; set; }

        public int VBRQuality { get; set; }

        public int EncodingQuality { get; set; }

        public int SampleRate { get; set; }

        public VFLameChannelsMode ChannelsMode { get; set; }

        public bool ForceMono { get; set; }

        public bool Copyright { get; set; }

        public bool Original { get; set; }

        public bool CrcProtected { get; set; }

        public bool DisableShortBlocks { get; set; }

        public bool EnableXingVBRTag { get; set; }

        public bool KeepAllFrequencies { get; set; }

        public bool ModeFixed { get; set; }

        public bool StrictIsoCompliance { get; set; }

        public bool StrictlyEnforceVBRMinBitrate { get; set; }

        public bool VoiceEncodingMode { get; set; }

        /// <summary>Adds the encoder (and, with AddDump, the file writer) to the graph and applies the settings.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                Filter = AddByClsid(graph, LameEncoderClsid, Name);
                if (AddDump)
                    AddWriter(graph, FileName);

                return ApplySettings();
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Hands the settings to the filter through its settings interface.</summary>
        private bool ApplySettings()
        {
            var settings = Filter as ILameEncoderSettings;
            if (settings == null)
                return false;

            settings.CBRBitrate = CBRBitrate;
            settings.VBRMode = VBRMode;
            settings.VBRMinBitrate = VBRMinBitrate;
            settings.VBRMaxBitrate = VBRMaxBitrate;
            settings.VBRQuality = VBRQuality;
            settings.EncodingQuality = EncodingQuality;
            settings.SampleRate = SampleRate;
            settings.ChannelsMode = ChannelsMode;
            settings.ForceMono = ForceMono;
            settings.Copyright = Copyright;
            settings.Original = Original;
            settings.CrcProtected = CrcProtected;
            settings.DisableShortBlocks = DisableShortBlocks;
            settings.EnableXingVBRTag = EnableXingVBRTag;
            settings.KeepAllFrequencies = KeepAllFrequencies;
            settings.ModeFixed = ModeFixed;
            settings.StrictIsoCompliance = StrictIsoCompliance;
            settings.StrictlyEnforceVBRMinBitrate = StrictlyEnforceVBRMinBitrate;
            settings.VoiceEncodingMode = VoiceEncodingMode;
            return true;
        }

        /// <summary>With AddDump, connects the encoder to the file writer; without it there is nothing to build.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            return !AddDump || ConnectFilters(graph, Filter, Writer) == 0;
        }
    }
}
