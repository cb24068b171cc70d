using System.IO;
using System.Linq;
using DirectShowLib.Dvd;
using VisioForge.MediaInfo;
using Xunit;

namespace Tests.MediaInfo
{
    public partial class MediaInfoTests
    {
        /// <summary>Writes an IFO file holding the given bytes (a char each) at the given offsets, zeros elsewhere.</summary>
        private static void Ifo(string file, params object[] parts)
        {
            var ifo = new byte[0x2000];
            for (int i = 0; i < parts.Length; i += 2)
                ((string)parts[i + 1]).Select(c => (byte)c).ToArray().CopyTo(ifo, (int)parts[i]);
            File.WriteAllBytes(file, ifo);
        }

        [Fact]
        public void ReadDVDInfo_ReadsTitlesChaptersAndStreamsFromTheIfoFiles()
        {
            string disc = MediaFiles.TempPath(""), dir = Directory.CreateDirectory(Path.Combine(disc, "VIDEO_TS")).FullName;
            // VMGI: one volume, side A; title table, menu languages and parental management at sectors
            // 1, 2, 3; menu video MPEG-2 PAL 16:9. Titles: 4 chapters, parental ID 1, title set 1;
            // 2 chapters, title set 2. Parental management: 1 country, 2 title sets, levels at 16;
            // title set 1 holds ID 1 at levels 8, 7 and 6.
            Ifo(Path.Combine(dir, "VIDEO_TS.IFO"), 0, "DVDVIDEO-VMG", 0x26, "\0\u0001\0\u0001\u0001",
                0xC4, "\0\0\0\u0001\0\0\0\u0002\0\0\0\u0003", 0x100, "\u005C", 0x800, "\0\u0002",
                0x80A, "\0\u0004\0\u0001\u0001", 0x816, "\0\u0002\0\0\u0002", 0x1008, "de",
                0x1800, "\0\u0001\0\u0002", 0x180C, "\0\u0010", 0x1812, "\0\u0001", 0x1818, "\0\u0001", 0x181E, "\0\u0001");
            // Title set 1: MPEG-2 PAL 16:9, AC-3 stereo "en", subpicture "fr"; title set 2: "de" and "it" audio.
            Ifo(Path.Combine(dir, "VTS_01_0.IFO"), 0x200, "\u005C\0\0\u0001\u0004\u0001en", 0x254, "\0\u0001\u0001\0fr");
            Ifo(Path.Combine(dir, "VTS_02_0.IFO"), 0x202, "\0\u0002\u0004\0de\0\0\0\0\u0004\0it");

            var info = new MediaInfoNV { Filename = disc };
            info.ReadDVDInfo();
            var again = new MediaInfoNV { Filename = dir };
            again.ReadDVDInfo();

            Assert.Equal(2, info.DVD_Disc_NumOfTitles);
            Assert.Equal("DVD Side A", info.DVD_Disc_DVD_Side);
            Assert.Equal("German", MediaInfoNV.LanguageFromIndex(info.DVD_Menu_DefaultLanguage));
            Assert.Equal(625, info.DVD_Menu_VMG_Attributes_VideoAttributes_FrameHeight);
            Assert.Equal(16, info.DVD_Menu_VMG_Attributes_VideoAttributes_AspectX);
            Assert.Equal(1, info.DVD_Audio_StreamsCount);
            Assert.Equal(1, info.DVD_Subpicture_StreamsCount);
            Assert.NotEqual(0, info.DVD_Disc_ID);
            Assert.Equal(info.DVD_Disc_ID, again.DVD_Disc_ID);

            info.DVD_Fill_Title_Info(0);
            Assert.Equal(4, info.DVD_Title_NumberOfChapters);
            Assert.Equal(DvdParentalLevel.Level6 | DvdParentalLevel.Level7 | DvdParentalLevel.Level8, info.DVD_Title_ParentalLevel);
            Assert.Equal("MPEG2", info.DVD_Title_MainAttributes_VideoAttributes_Compression);
            Assert.Equal(576, info.DVD_Title_MainAttributes_VideoAttributes_SourceResolutionY);
            Assert.Equal("AC3", info.DVD_Title_MainAttributes_AudioAttributes_AudioFormat);
            Assert.Equal(2, info.DVD_Title_MainAttributes_AudioAttributes_NumberOfChannels);
            Assert.Equal("English", info.DVD_Title_MainAttributes_AudioAttributes_LanguageS);
            Assert.Equal("French", info.DVD_Title_MainAttributes_SubpictureAttributes_LanguageS);

            info.DVD_Fill_Title_Info(1);
            info.DVD_Fill_Title_Audio_Info(1, 1);
            Assert.Equal(2, info.DVD_Title_NumberOfChapters);
            Assert.Equal(DvdParentalLevel.None, info.DVD_Title_ParentalLevel);
            Assert.Equal(2, info.DVD_Title_MainAttributes_NumberOfAudioStreams);
            Assert.Equal(0, info.DVD_Title_MainAttributes_NumberOfSubpictureStreams);
            Assert.Equal("Italian", info.DVD_Title_MainAttributes_AudioAttributes_LanguageS);
        }
    }
}
