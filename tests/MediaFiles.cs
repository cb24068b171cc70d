/*
 * Builds small RIFF files byte by byte. Chunk writes one id, size and data; List puts a form or
 * list type in front of chunks already built; and Riff wraps the body in the outer RIFF chunk. Wav
 * and Avi fill in the headers the MediaInfo tests read back, and their data is all zeros.
 */
using System.IO;
using System.Text;

namespace Tests
{
    /// <summary>Writes small WAV and AVI files with known headers for the tests.</summary>
    public static class MediaFiles
    {
        public static string TempPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
        }

        /// <summary>
        /// The size counts the data only; odd-length data gets a pad byte that the size leaves out,
        /// so 3 data bytes take 8 + 3 + 1 = 12 bytes.
        /// </summary>
        private static void Chunk(BinaryWriter w, string id, byte[] data)
        {
            w.Write(Encoding.ASCII.GetBytes(id));
            w.Write(data.Length);
            w.Write(data);
            if ((data.Length & 1) == 1)
                w.Write((byte)0);
        }

        private static byte[] Bytes(System.Action<BinaryWriter> write)
        {
            using (var stream = new MemoryStream())
            using (var w = new BinaryWriter(stream))
            {
                write(w);
                w.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Has no size of its own; the LIST or RIFF chunk that wraps it counts the type and the
        /// chunks.
        /// </summary>
        private static byte[] List(string type, params byte[][] chunks)
        {
            return Bytes(w =>
            {
                w.Write(Encoding.ASCII.GetBytes(type));
                foreach (byte[] c in chunks)
                    w.Write(c);
            });
        }

        private static byte[] Chunk(string id, byte[] data) => Bytes(w => Chunk(w, id, data));

        /// <summary>
        /// Tag 1 is PCM; 2 channels at 44100 Hz and 16 bits give a byte rate of 176400 and a block
        /// align of 4.
        /// </summary>
        private static byte[] WaveFormat(short channels, int rate, short bits) => Bytes(w =>
        {
            w.Write((ushort)1);
            w.Write(channels);
            w.Write(rate);
            w.Write(rate * channels * bits / 8);
            w.Write((short)(channels * bits / 8));
            w.Write(bits);
        });

        private static void Riff(string path, string form, params byte[][] chunks)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                byte[] body = List(form, chunks);
                Chunk(w, "RIFF", body);
            }
        }

        /// <summary>A PCM WAV file of the given length.</summary>
        public static string Wav(short channels, int rate, short bits, double seconds)
        {
            string path = TempPath(".wav");
            // The integer byte rate is scaled by seconds: 176400 * 3 = 529200 data bytes.
            int size = (int)(rate * channels * bits / 8 * seconds);
            Riff(path, "WAVE", Chunk("fmt ", WaveFormat(channels, rate, bits)), Chunk("data", new byte[size]));
            return path;
        }

        /// <summary>
        /// 56 bytes: the type, 16 zero bytes, scale, rate, a zero start, the length, and 20 zero
        /// bytes; rate/scale is units per second, and length counts those units.
        /// </summary>
        private static byte[] StreamHeader(string type, int scale, int rate, int length) => Bytes(w =>
        {
            w.Write(Encoding.ASCII.GetBytes(type));
            w.Write(new byte[16]);
            w.Write(scale);
            w.Write(rate);
            w.Write(0);
            w.Write(length);
            w.Write(new byte[20]);
        });

        /// <summary>An AVI file with an MJPG video stream and a 16-bit PCM stereo audio stream.</summary>
        public static string Avi(int width, int height, int fps, int frames, int audioSeconds)
        {
            string path = TempPath(".avi");
            byte[] bitmap = Bytes(w =>
            {
                w.Write(40);
                w.Write(width);
                w.Write(height);
                w.Write((short)1);
                w.Write((short)24);
                w.Write(Encoding.ASCII.GetBytes("MJPG"));
                w.Write(width * height * 3);
                w.Write(new byte[16]);
            });
            byte[] mainHeader = Bytes(w => w.Write(new byte[56]));
            Riff(path, "AVI ",
                Chunk("LIST", List("hdrl",
                    Chunk("avih", mainHeader),
                    Chunk("LIST", List("strl", Chunk("strh", StreamHeader("vids", 1, fps, frames)), Chunk("strf", bitmap))),
                    Chunk("LIST", List("strl", Chunk("strh", StreamHeader("auds", 4, 44100 * 4, 44100 * audioSeconds)), Chunk("strf", WaveFormat(2, 44100, 16)))))),
                Chunk("LIST", List("movi", Chunk("00dc", new byte[1000]))));
            return path;
        }
    }
}
