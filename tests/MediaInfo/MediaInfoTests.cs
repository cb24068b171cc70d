/*
 * Runs MediaInfoNV against files made by MediaFiles and against IFO files built byte by byte, and
 * checks each value it reports against what those headers hold. Read sets Filename and then calls
 * ReadFileInfo, the order every file test needs. The nested Rules class derives from MediaInfoNV
 * only to reach its protected duration and aspect helpers. The DVD tests build a VIDEO_TS folder,
 * call ReadDVDInfo, and then call DVD_Fill_Title_Info for each title before reading its values.
 */
using System.IO;
using System.Linq;
using DirectShowLib.Dvd;
using VisioForge.MediaInfo;
using VisioForge.Types;
using Xunit;

namespace Tests.MediaInfo
{
    public class MediaInfoTests
    {
        /// <summary>Opens the library's protected rules to the tests.</summary>
        private class Rules : MediaInfoNV
        {
            public static string Seconds(int seconds) => SecondsToString(seconds);

            public static string Aspect(int width, int height, out int w, out int h) => GetAspectFromResolution(width, height, out w, out h);
        }

        private static MediaInfoNV Read(string file)
        {
            var info = new MediaInfoNV { Filename = file };
            info.ReadFileInfo();
            return info;
        }

        [Fact]
        public void ReadFileInfo_Wav_GivesTheAudioStreamOfTheHeader()
        {
            // A 3-second, 2-channel, 44100 Hz, 16-bit file holds 529200 data bytes at 176400 bytes
            // a second.
            MediaInfoNV info = Read(MediaFiles.Wav(2, 44100, 16, 3));

            Assert.Equal("WAV", info.FileFormat);
            Assert.Equal(0, info.Video_Streams_Count());
            Assert.Equal(1, info.Audio_Streams_Count());
            Assert.Equal(2, info.Audio_Channels(0));
            Assert.Equal(44100, info.Audio_SampleRate(0));
            Assert.Equal(16, info.Audio_BPS(0));
            // The expected bitrate equals the byte rate in the header, 44100 * 2 * 16 / 8.
            Assert.Equal(176400, info.Audio_Bitrate(0));
            Assert.Equal("Microsoft PCM Format", info.Audio_Codec(0));
            // 529200 / 176400 = 3 s, which is 3000 ms and shows as 00:03.
            Assert.Equal(3000, info.Audio_DurationMSec(0));
            Assert.Equal("00:03", info.Audio_Duration(0));
        }

        [Fact]
        public void ReadFileInfo_Avi_GivesVideoAndAudioStreams()
        {
            string file = MediaFiles.Avi(320, 240, 25, 50, 2);
            MediaInfoNV info = Read(file);

            Assert.Equal("AVI", info.FileFormat);
            Assert.Equal(1, info.Video_Streams_Count());
            Assert.Equal(320, info.Video_Width(0));
            Assert.Equal(240, info.Video_Height(0));
            // A rate of 25 over a scale of 1 gives 25 fps; 50 frames at 25 fps last 2000 ms, and
            // 320:240 reduces to 4:3.
            Assert.Equal(25, info.Video_FrameRate(0), 3);
            Assert.Equal(50, info.Video_FramesCount(0));
            Assert.Equal(2000, info.Video_DurationMSec(0));
            Assert.Equal("MJPG", info.Video_FourCC(0));
            Assert.Equal("4:3", info.Video_AspectRatioStr(0));
            Assert.Equal(1, info.Audio_Streams_Count());
            // The audio stream's 88200 units at 44100 a second also last 2000 ms.
            Assert.Equal(2000, info.Audio_DurationMSec(0));
            // The header gives no bitrate, so the file size in bits over the duration fills it in.
            Assert.Equal(new FileInfo(file).Length * 8 / 2.0, info.Video_Bitrate(0), 3);
        }

        [Fact]
        public void ReadFileInfo_VideoWithoutDuration_TakesTheLongestAudioDuration()
        {
            // The video header has no frames and the audio lasts 3 s, so the video takes 3000 ms
            // from the audio, and 3 s at 25 fps gives the 75 frames.
            MediaInfoNV info = Read(MediaFiles.Avi(320, 240, 25, 0, 3));

            Assert.Equal(3000, info.Video_DurationMSec(0));
            Assert.Equal("00:03", info.Video_Duration(0));
            Assert.Equal(75, info.Video_FramesCount(0));

            // With no duration at all, the bitrate is left unknown.
            Assert.Equal(0, Read(MediaFiles.Avi(320, 240, 25, 0, 0)).Video_Bitrate(0));
        }

        [Fact]
        public void ReadFileInfo_MissingFile_LeavesTheListsEmpty()
        {
            // TempPath only makes a name; the file is never created.
            MediaInfoNV info = Read(MediaFiles.TempPath(".avi"));

            Assert.Equal(string.Empty, info.FileFormat);
            Assert.Equal(0, info.Video_Streams_Count());
            Assert.Equal(0, info.Audio_Streams_Count());
        }

        [Fact]
        public void IsFilePlayable_MapsTheRenderResult()
        {
            // Each case pairs an error code with its text: a valid WAV, a missing file, a text
            // file and a cut-down WAV.
            Assert.True(MediaInfoNV.IsFilePlayable(MediaFiles.Wav(1, 8000, 8, 1), out VFFilePlaybackError code, out string text));
            Assert.Equal(VFFilePlaybackError.Success, code);
            Assert.Equal("Success", text);

            Assert.False(MediaInfoNV.IsFilePlayable(MediaFiles.TempPath(".avi"), out code, out text));
            Assert.Equal(VFFilePlaybackError.Failure, code);
            Assert.Equal("Failure", text);

            string notMedia = MediaFiles.TempPath(".txt");
            File.WriteAllText(notMedia, "not a media file");
            Assert.False(MediaInfoNV.IsFilePlayable(notMedia, out code, out text));
            Assert.Equal(VFFilePlaybackError.TheMediaTypeOfThisFileIsNotRecognized, code);
            Assert.Equal("The media type of this file is not recognized", text);

            string broken = MediaFiles.Wav(1, 8000, 8, 1);
            // Keeping 20 bytes leaves the 12-byte RIFF/WAVE header and the 8-byte id and size of
            // the fmt chunk, but none of its body, so the result is the invalid-format code rather
            // than the unrecognized-type code.
            File.WriteAllBytes(broken, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(File.ReadAllBytes(broken), 20)));
            Assert.False(MediaInfoNV.IsFilePlayable(broken, out code, out text));
            Assert.Equal(VFFilePlaybackError.TheFileFormatIsInvalid, code);
        }

        [Fact]
        public void ReadFilters_ListsTheRegisteredDevicesAndCodecs()
        {
            var info = new MediaInfoNV();
            info.ReadFilters();

            // Device and codec names come from the registered filters; PCM must appear among the
            // audio codecs but not among the DirectShow filters, and no TV tuner is expected.
            Assert.Contains("Stand-in Video Capture", info.List_VideoCaptureDevices());
            Assert.Contains("Stand-in Audio Capture", info.List_AudioCaptureDevices());
            Assert.Contains("Default DirectSound Device", info.List_AudioOutputDevices());
            Assert.Contains("MJPEG Compressor", info.List_VideoCodecs());
            Assert.Contains("PCM", info.List_AudioCodecs());
            Assert.Contains("AVI Splitter", info.List_DirectShowFilters());
            Assert.DoesNotContain("PCM", info.List_DirectShowFilters());
            Assert.Empty(info.List_TVTuners());
        }

        [Fact]
        public void ReadDVDInfo_WithoutADisc_RunsThroughWithEmptyValues()
        {
            // With no disc at the path, reading and filling title 0 must not throw, and the values
            // stay zero or empty.
            var info = new MediaInfoNV { Filename = "/nonexistent/VIDEO_TS" };
            info.ReadDVDInfo();
            info.DVD_Fill_Title_Info(0);

            Assert.Equal(0, info.DVD_Disc_NumOfTitles);
            Assert.Empty(info.DVD_Menu_Languages());
            Assert.Equal(0, info.DVD_Disc_CountryCode_Byte0);
        }

        [Fact]
        public void Dialogs_AndRendererProbes_ReturnThroughTheRegistry()
        {
            Assert.True(MediaInfoNV.Video_Codec_HasDialog("MJPEG Compressor", VFPropertyPage.Format));
            Assert.True(MediaInfoNV.Audio_Codec_HasDialog("PCM", VFPropertyPage.Dialog));
            Assert.False(MediaInfoNV.Video_Codec_HasDialog("No such codec", VFPropertyPage.Format));
            Assert.False(MediaInfoNV.DirectShow_Filter_HasDialog("AVI Splitter", VFPropertyPage.Dialog));
            // Showing a dialog with a zero owner handle must return without throwing.
            MediaInfoNV.Video_Codec_ShowDialog(System.IntPtr.Zero, "MJPEG Compressor", VFPropertyPage.Format);
            Assert.True(MediaInfoNV.Filter_Supported_VMR9());
            Assert.True(MediaInfoNV.Filter_Supported_EVR());
            Assert.Equal("Afrikaans", MediaInfoNV.LanguageFromIndex(0x0436));
            // An index that matches no language gives the placeholder text.
            Assert.Equal("[Unknown language]", MediaInfoNV.LanguageFromIndex(-1));
        }

        [Theory]
        [InlineData(3725, "01:02:05")]
        [InlineData(125, "00:02:05")]
        [InlineData(45, "00:45")]
        public void SecondsToString_FormatsWholeSeconds(int seconds, string expected)
        {
            // 3725 s is 1 h 2 min 5 s; the rows show the hour field for 125 s but not for 45 s,
            // nor for the 3 s shown as 00:03 above.
            Assert.Equal(expected, Rules.Seconds(seconds));
        }

        [Theory]
        [InlineData(1920, 1080, "16:9")]
        [InlineData(720, 576, "5:4")]
        [InlineData(1366, 768, "")]
        public void GetAspectFromResolution_FindsTheSmallestRatio(int width, int height, string expected)
        {
            // 1920x1080 reduces by 120 to 16:9 and 720x576 by 144 to 5:4; 1366x768 reduces only to
            // 683:384 and is expected to give an empty string.
            Assert.Equal(expected, Rules.Aspect(width, height, out _, out _));
        }

        /// <summary>Writes an IFO file holding the given bytes (a char each) at the given offsets, zeros elsewhere.</summary>
        private static void Ifo(string file, params object[] parts)
        {
            // parts alternate an int offset and a string, so they must come in pairs; each char is
            // cast to one byte and copied in at its offset.
            var ifo = new byte[0x2000];
            for (int i = 0; i < parts.Length; i += 2)
                ((string)parts[i + 1]).Select(c => (byte)c).ToArray().CopyTo(ifo, (int)parts[i]);
            File.WriteAllBytes(file, ifo);
        }

        [Fact]
        public void ReadDVDInfo_ReadsTitlesChaptersAndStreamsFromTheIfoFiles()
        {
            // A temp name with no extension becomes the disc root, and VIDEO_TS is created inside
            // it.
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

            // The same disc is read once from its root and once from its VIDEO_TS folder; both
            // reads must give the same non-zero disc ID.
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

            // Title values are valid only after DVD_Fill_Title_Info for that title. Index 0 is the
            // first title: 4 chapters and parental ID 1, held at levels 8, 7 and 6, which combine
            // as flags.
            info.DVD_Fill_Title_Info(0);
            Assert.Equal(4, info.DVD_Title_NumberOfChapters);
            Assert.Equal(DvdParentalLevel.Level6 | DvdParentalLevel.Level7 | DvdParentalLevel.Level8, info.DVD_Title_ParentalLevel);
            Assert.Equal("MPEG2", info.DVD_Title_MainAttributes_VideoAttributes_Compression);
            Assert.Equal(576, info.DVD_Title_MainAttributes_VideoAttributes_SourceResolutionY);
            Assert.Equal("AC3", info.DVD_Title_MainAttributes_AudioAttributes_AudioFormat);
            Assert.Equal(2, info.DVD_Title_MainAttributes_AudioAttributes_NumberOfChannels);
            Assert.Equal("English", info.DVD_Title_MainAttributes_AudioAttributes_LanguageS);
            Assert.Equal("French", info.DVD_Title_MainAttributes_SubpictureAttributes_LanguageS);

            // The second title has no parental ID, so its level is None;
            // DVD_Fill_Title_Audio_Info(1, 1) selects its second audio stream, which must read as
            // Italian.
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
