// Stand-in for the file parsers Windows would load for a media file: reads the real RIFF headers of
// AVI and WAV files (streams, formats, durations). Used by the stand-in media detector and RenderFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DirectShowLib;

namespace StandIns
{
    /// <summary>
    /// Parses only the RIFF headers of WAV and AVI files into MediaStream records. Open checks the
    /// path, reads the RIFF tag and form, and hands the rest to ReadWave, which adds an audio
    /// stream for each data chunk that follows a fmt chunk, or to ReadAvi, which walks the hdrl and
    /// strl lists and turns each strh and the strf after it into a video or audio stream. A missing
    /// file gives NotFound, and no streams or a truncated header gives InvalidFileFormat.
    /// ReadAviChunk later reopens Path and counts one stream's db and dc chunks through nested
    /// LISTs.
    /// </summary>
    public class MediaStream
    {
        public AMMediaType Type;
        public double Length;
        public double FrameRate;
    }

    public class MediaFile
    {
        public readonly List<MediaStream> Streams = new List<MediaStream>();

        /// <summary>Media subtype of the whole file (Avi or WAVE).</summary>
        public Guid Container;

        /// <summary>The file the headers were read from.</summary>
        public string Path;

        /// <summary>Reads the file's headers; the HRESULT tells a missing, unknown or broken file.</summary>
        public static int Open(string path, out MediaFile file)
        {
            file = null;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return HResults.NotFound;

            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    if (reader.BaseStream.Length < 12 || Tag(reader) != "RIFF")
                        return HResults.UnknownFileType;

                    reader.ReadInt32();
                    string form = Tag(reader);
                    var result = new MediaFile();
                    // Other RIFF forms and non-RIFF files give UnknownFileType, whereas DirectShow
                    // on Windows also opens formats such as MPEG-1 through other parsers.
                    if (form == "WAVE")
                        result.ReadWave(reader);
                    else if (form == "AVI ")
                        result.ReadAvi(reader, reader.BaseStream.Length);
                    else
                        return HResults.UnknownFileType;

                    if (result.Streams.Count == 0)
                        return HResults.InvalidFileFormat;

                    result.Path = path;
                    file = result;
                    return 0;
                }
            }
            catch (EndOfStreamException)
            {
                return HResults.InvalidFileFormat;
            }
        }

        private static string Tag(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }

        private static WaveFormatEx ReadWaveFormat(BinaryReader reader)
        {
            return new WaveFormatEx
            {
                wFormatTag = reader.ReadUInt16(),
                nChannels = reader.ReadInt16(),
                nSamplesPerSec = reader.ReadInt32(),
                nAvgBytesPerSec = reader.ReadInt32(),
                nBlockAlign = reader.ReadInt16(),
                wBitsPerSample = reader.ReadInt16()
            };
        }

        private void ReadWave(BinaryReader reader)
        {
            Container = MediaSubType.WAVE;
            WaveFormatEx format = null;
            while (reader.BaseStream.Length - reader.BaseStream.Position >= 8)
            {
                string id = Tag(reader);
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = ReadWaveFormat(reader);
                }
                else if (id == "data" && format != null)
                {
                    Streams.Add(new MediaStream
                    {
                        Type = AudioType(format),
                        Length = format.nAvgBytesPerSec > 0 ? (double)size / format.nAvgBytesPerSec : 0
                    });
                }
                reader.BaseStream.Position = next;
            }
        }

        private static AMMediaType AudioType(WaveFormatEx format)
        {
            return StandInPin.MakeType(MediaType.Audio, Fourcc.Make(format.wFormatTag), FormatType.WaveEx, format);
        }

        /// <summary>The data of the AVI stream's chunk of the index (its frame), walking the movi list; null when there is none.</summary>
        public byte[] ReadAviChunk(int stream, int index)
        {
            using (var reader = new BinaryReader(File.OpenRead(Path)))
            {
                reader.BaseStream.Position = 12;
                return FindChunk(reader, reader.BaseStream.Length, stream.ToString("00"), ref index);
            }
        }

        private static byte[] FindChunk(BinaryReader reader, long end, string prefix, ref int index)
        {
            while (end - reader.BaseStream.Position >= 8)
            {
                string id = Tag(reader);
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "LIST")
                {
                    reader.ReadInt32();
                    byte[] found = FindChunk(reader, next, prefix, ref index);
                    if (found != null)
                        return found;
                }
                else if (id.StartsWith(prefix) && (id.EndsWith("db") || id.EndsWith("dc")) && index-- == 0)
                    return reader.ReadBytes(size);
                reader.BaseStream.Position = next;
            }
            return null;
        }

        private void ReadAvi(BinaryReader reader, long end)
        {
            Container = MediaSubType.Avi;
            string streamType = null;
            int scale = 0, rate = 0, length = 0;
            while (end - reader.BaseStream.Position >= 8)
            {
                string id = Tag(reader);
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "LIST")
                {
                    string list = Tag(reader);
                    if (list == "hdrl" || list == "strl")
                        ReadAvi(reader, next);
                }
                else if (id == "strh")
                {
                    streamType = Tag(reader);
                    reader.ReadBytes(16);
                    scale = reader.ReadInt32();
                    rate = reader.ReadInt32();
                    reader.ReadInt32();
                    length = reader.ReadInt32();
                }
                else if (id == "strf" && streamType != null)
                {
                    double seconds = rate > 0 ? (double)length * scale / rate : 0;
                    if (streamType == "vids")
                    {
                        var header = new VideoInfoHeader
                        {
                            AvgTimePerFrame = rate > 0 ? 10000000L * scale / rate : 0,
                            BmiHeader = new BitmapInfoHeader
                            {
                                Size = reader.ReadInt32(),
                                Width = reader.ReadInt32(),
                                Height = reader.ReadInt32(),
                                Planes = reader.ReadInt16(),
                                BitCount = reader.ReadInt16(),
                                Compression = reader.ReadInt32(),
                                ImageSize = reader.ReadInt32()
                            }
                        };
                        Guid sub = header.BmiHeader.Compression == 0
                            ? (header.BmiHeader.BitCount == 32 ? MediaSubType.RGB32 : MediaSubType.RGB24)
                            : Fourcc.Make(header.BmiHeader.Compression);
                        Streams.Add(new MediaStream
                        {
                            Type = StandInPin.MakeType(MediaType.Video, sub, FormatType.VideoInfo, header),
                            Length = seconds,
                            FrameRate = scale > 0 ? (double)rate / scale : 0
                        });
                    }
                    else if (streamType == "auds")
                    {
                        Streams.Add(new MediaStream { Type = AudioType(ReadWaveFormat(reader)), Length = seconds });
                    }
                    streamType = null;
                }
                reader.BaseStream.Position = next;
            }
        }
    }
}
