using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// An audio compressor (ACM or DirectShow, by name) whose output, in the chosen channels, sample
    /// rate and bits, goes to a WAV file through the WAV writer and a file writer.
    /// </summary>
    public class DSACMEncoder : DSEncoderBase
    {
        /// <summary>WAV Dest, the RIFF/WAVE muxer (SDK sample filter).</summary>
        public static readonly Guid WavDestClsid = new Guid("83bcaeba-6e6d-4e0e-aa49-66a894ae887c");

        private IBaseFilter wavDest;

        public DSACMEncoder()
        {
            Name = "Audio encoder";
        }

        /// <summary>Name of the audio compressor.</summary>
        public string EncoderName { get; set; }

        /// <summary>Bits per sample of the output (0 = the compressor's choice).</summary>
        public int BPS { get; set; }

        public int Channels { get; set; }

        public int SampleRate { get; set; }

        public string FileName { get; set; }

        /// <summary>Whether the output is written to FileName.</summary>
        public bool AddFileWriter { get; set; }

        /// <summary>Adds the compressor and, with AddFileWriter, the WAV writer and the file writer.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                Filter = AddByName(graph, EncoderName, FilterCategory.AudioCompressorCategory);
                if (Filter == null)
                    return false;

                if (AddFileWriter)
                {
                    wavDest = AddByClsid(graph, WavDestClsid, "WAV Dest");
                    AddWriter(graph, FileName);
                }

                return true;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>Connects the compressor in the chosen format to the WAV writer, and that to the file writer.</summary>
        public bool Build(IFilterGraph2 graph)
        {
            if (!AddFileWriter)
                return true;

            AMMediaType type = FindAudioType(Filter, Channels, SampleRate, BPS);
            try
            {
                return ConnectFilters(graph, Filter, wavDest, type) == 0 && ConnectFilters(graph, wavDest, Writer) == 0;
            }
            finally
            {
                DsUtils.FreeAMMediaType(type);
            }
        }

        public override void Clear()
        {
            base.Clear();
            wavDest = null;
        }
    }
}
