// Stand-in for the DirectShow DVD interop and the DVD navigator. The graph builder renders a folder
// that holds VIDEO_TS (or the VIDEO_TS folder itself) when it finds a VIDEO_TS.IFO there; the
// navigator then answers the disc queries from the IFO files (VIDEO_TS.IFO: volume, VMG menu
// attributes and language, title table, parental management; VTS_nn_0.IFO: the title set's menu and
// title attributes). It plays nothing: it stands at the start of title 1, so the current audio and
// subpicture streams are that title's (stream 0, subpicture off), and the player's own state
// (registers, UOPs, decoder caps, default languages, player parental level) answers "invalid
// domain", as every query does when no volume rendered. The disc ID is not the Windows CRC: it is a
// 64-bit FNV-1a checksum over the VIDEO_TS files' names, sizes and dates and the IFO files' contents.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using StandIns;

namespace DirectShowLib.Dvd
{
    public enum DvdVideoCompression { Other, Mpeg1, Mpeg2 }

    public enum DvdAudioAppMode { None, Karaoke, Surround, Other }

    public enum DvdAudioFormat { AC3, MPEG1, MPEG1_DRC, MPEG2, MPEG2_DRC, LPCM, DTS, SDDS, Other }

    public enum DvdAudioLangExt { NotSpecified, Captions, VisuallyImpaired, DirectorComments1, DirectorComments2 }

    public enum DvdSubPictureType { NotSpecified, Language, Other }

    public enum DvdSubPictureCoding { RunLength, Extended, Other }

    public enum DvdSubPictureLangExt
    {
        NotSpecified, CaptionNormal, CaptionBig, CaptionChildren, CCNormal = 5, CCBig, CCChildren, Forced = 9,
        DirectorCommentsNormal = 13, DirectorCommentsBig, DirectorCommentsChildren
    }

    public enum DvdDiscSide { SideA = 1, SideB = 2 }

    [Flags]
    public enum DvdAudioCaps { AC3 = 1, MPEG2 = 2, LPCM = 4, DTS = 8, SDDS = 16 }

    [Flags]
    public enum ValidUOPFlag { None = 0 }

    [Flags]
    public enum DvdParentalLevel { None = 0, Level1 = 0x100, Level2 = 0x200, Level3 = 0x400, Level4 = 0x800, Level5 = 0x1000, Level6 = 0x2000, Level7 = 0x4000, Level8 = 0x8000 }

    [Flags]
    public enum AMDvdGraphFlags { None = 0, HWDecPrefer = 1, HWDecOnly = 2, SWDecPrefer = 4, SWDecOnly = 8, NoVPE = 0x100, DoNotClear = 0x200, VMR9Only = 0x800 }

    public struct DvdVideoAttributes
    {
        public bool panscanPermitted;
        public bool letterboxPermitted;
        public int aspectX;
        public int aspectY;
        public int frameRate;
        public int frameHeight;
        public DvdVideoCompression compression;
        public bool line21Field1InGOP;
        public bool line21Field2InGOP;
        public int sourceResolutionX;
        public int sourceResolutionY;
        public bool isSourceLetterboxed;
        public bool isFilmMode;
    }

    public struct DvdAudioAttributes
    {
        public DvdAudioAppMode AppMode;
        public byte AppModeData;
        public DvdAudioFormat AudioFormat;
        public int Language;
        public DvdAudioLangExt LanguageExtension;
        public bool fHasMultichannelInfo;
        public int dwFrequency;
        public byte bQuantization;
        public byte bNumberOfChannels;
    }

    public struct DvdMultichannelAudioAttributes
    {
        public byte[] Info;
    }

    public struct DvdKaraokeAttributes
    {
        public byte bVersion;
        public bool fMasterOfCeremoniesInGuideVocal1;
        public bool fDuet;
    }

    public struct DvdSubpictureAttributes
    {
        public DvdSubPictureType Type;
        public DvdSubPictureCoding CodingMode;
        public int Language;
        public DvdSubPictureLangExt LanguageExtension;
    }

    public struct DvdMenuAttributes
    {
        public bool[] fCompatibleRegion;
        public DvdVideoAttributes VideoAttributes;
        public bool fAudioPresent;
        public DvdAudioAttributes AudioAttributes;
        public bool fSubpicturePresent;
        public DvdSubpictureAttributes SubpictureAttributes;
    }

    public class DvdTitleAttributes
    {
        public DvdVideoAttributes VideoAttributes;
        public int ulNumberOfAudioStreams;
        public DvdAudioAttributes[] AudioAttributes = new DvdAudioAttributes[8];
        public DvdMultichannelAudioAttributes[] MultichannelAudioAttributes = new DvdMultichannelAudioAttributes[8];
        public int ulNumberOfSubpictureStreams;
        public DvdSubpictureAttributes[] SubpictureAttributes = new DvdSubpictureAttributes[32];
    }

    public struct DvdDecoderCaps
    {
        public int dwSize;
        public DvdAudioCaps dwAudioCaps;
        public double dFwdMaxRateVideo;
        public double dFwdMaxRateAudio;
        public double dFwdMaxRateSP;
        public double dBwdMaxRateVideo;
        public double dBwdMaxRateAudio;
        public double dBwdMaxRateSP;
    }

    public class GPRMArray
    {
        public short[] registers = new short[16];
    }

    public class SPRMArray
    {
        public short[] registers = new short[24];
    }

    public class AMDvdRenderStatus
    {
        public int hrVPEStatus;
        public bool bDvdVolInvalid;
        public bool bDvdVolUnknown;
        public bool bNoLine21In;
        public bool bNoLine21Out;
        public int iNumStreams;
        public int iNumStreamsFailed;
    }

    public interface IDvdGraphBuilder
    {
        int RenderDvdVideoVolume(string path, AMDvdGraphFlags flags, out AMDvdRenderStatus status);
        int GetDvdInterface(Guid riid, out object obj);
    }

    public interface IDvdControl2
    {
    }

    public interface IDvdInfo2
    {
        int GetDVDVolumeInfo(out int numOfVolumes, out int volume, out DvdDiscSide side, out int numOfTitles);
        int GetDefaultMenuLanguage(out int language);
        int GetVMGAttributes(out DvdMenuAttributes attributes);
        int GetAllSPRMs(out SPRMArray registers);
        int GetAllGPRMs(out GPRMArray registers);
        int GetCurrentUOPS(out ValidUOPFlag flags);
        int GetDiscID(string path, out long discId);
        int GetDecoderCaps(ref DvdDecoderCaps caps);
        int GetCurrentAudio(out int streamsAvailable, out int currentStream);
        int GetDefaultAudioLanguage(out int language, out DvdAudioLangExt extension);
        int GetCurrentSubpicture(out int streamsAvailable, out int currentStream, out bool isDisabled);
        int GetDefaultSubpictureLanguage(out int language, out DvdSubPictureLangExt extension);
        int GetPlayerParentalLevel(out int parentalLevel, byte[] countryCode);
        int GetTitleAttributes(int title, out DvdMenuAttributes menu, DvdTitleAttributes titleAttributes);
        int GetTitleParentalLevels(int title, out DvdParentalLevel levels);
        int GetNumberOfChapters(int title, out int chapters);
    }

    /// <summary>The DVD graph builder. A path without a VIDEO_TS.IFO does not render, and the navigator then knows no disc.</summary>
    public class DvdGraphBuilder : IDvdGraphBuilder
    {
        private readonly DvdNavigator navigator = new DvdNavigator();

        public int RenderDvdVideoVolume(string path, AMDvdGraphFlags flags, out AMDvdRenderStatus status)
        {
            status = new AMDvdRenderStatus();
            if (path != null && navigator.Load(DvdNavigator.Folder(path)))
                return 0;
            status.bDvdVolInvalid = true;
            return HResults.NotFound;
        }

        public int GetDvdInterface(Guid riid, out object obj)
        {
            obj = navigator;
            return 0;
        }
    }

    /// <summary>The DVD navigator: answers the disc queries from the IFO files of the volume rendered; without one every query fails and leaves its values empty.</summary>
    public class DvdNavigator : IDvdInfo2, IDvdControl2
    {
        private const int NoDisc = HResults.DvdInvalidDomain;
        private string folder;
        private byte[] vmg;

        /// <summary>The VIDEO_TS folder under the path, or the path itself.</summary>
        public static string Folder(string path) => Directory.Exists(Path.Combine(path, "VIDEO_TS")) ? Path.Combine(path, "VIDEO_TS") : path;

        internal bool Load(string dir)
        {
            string file = Path.Combine(dir, "VIDEO_TS.IFO");
            byte[] ifo = File.Exists(file) ? File.ReadAllBytes(file) : null;
            if (ifo == null || Encoding.ASCII.GetString(ifo, 0, 12) != "DVDVIDEO-VMG")
                return false;
            folder = dir;
            vmg = ifo;
            return true;
        }

        private static int Word(byte[] ifo, int at) => ifo[at] << 8 | ifo[at + 1];

        /// <summary>The byte offset of the table whose sector number is at the given place.</summary>
        private static int Table(byte[] ifo, int at) => (Word(ifo, at) << 16 | Word(ifo, at + 2)) * 2048;

        /// <summary>The title's entry in the title table (TT_SRPT): type, angles, chapters, parental ID, title set, its title there.</summary>
        private int Title(int title) => Table(vmg, 0xC4) + 8 + (title - 1) * 12;

        /// <summary>The title set information (VTS_nn_0.IFO) of the title's title set.</summary>
        private byte[] Vts(int title) => File.ReadAllBytes(Path.Combine(folder, $"VTS_{vmg[Title(title) + 6]:00}_0.IFO"));

        /// <summary>A language code (ISO 639) as the LCID of its language, default sublanguage; 0 when the code is not set.</summary>
        private static int Lcid(byte[] ifo, int at, bool set)
        {
            try { return set ? new CultureInfo(Encoding.ASCII.GetString(ifo, at, 2)).LCID & 0x3FF | 0x400 : 0; }
            catch (ArgumentException) { return 0; }
        }

        private static DvdVideoAttributes Video(byte[] ifo, int at)
        {
            bool pal = (ifo[at] & 0x30) == 0x10, wide = (ifo[at] & 0x0C) == 0x0C;
            int size = ifo[at + 1] >> 2 & 3;
            return new DvdVideoAttributes
            {
                compression = ifo[at] >> 6 < 2 ? (DvdVideoCompression)(ifo[at] >> 6) + 1 : DvdVideoCompression.Other,
                aspectX = wide ? 16 : 4,
                aspectY = wide ? 9 : 3,
                panscanPermitted = (ifo[at] & 2) == 0,
                letterboxPermitted = (ifo[at] & 1) == 0,
                frameRate = pal ? 50 : 60,
                frameHeight = pal ? 625 : 525,
                line21Field1InGOP = (ifo[at + 1] & 0x80) != 0,
                line21Field2InGOP = (ifo[at + 1] & 0x40) != 0,
                sourceResolutionX = size == 0 ? 720 : size == 1 ? 704 : 352,
                sourceResolutionY = (pal ? 576 : 480) / (size == 3 ? 2 : 1),
                isSourceLetterboxed = (ifo[at + 1] & 2) != 0,
                isFilmMode = (ifo[at + 1] & 1) != 0,
            };
        }

        private static DvdAudioAttributes Audio(byte[] ifo, int at)
        {
            int coding = ifo[at] >> 5, quantization = ifo[at + 1] >> 6;
            return new DvdAudioAttributes
            {
                AppMode = (DvdAudioAppMode)(ifo[at] & 3),
                AppModeData = ifo[at + 7],
                AudioFormat = (DvdAudioFormat)(new[] { 0, 8, 1, 3, 5, 7, 6, 8 }[coding] + ((coding == 2 || coding == 3) && quantization == 1 ? 1 : 0)),
                Language = Lcid(ifo, at + 2, (ifo[at] & 0x0C) == 4),
                LanguageExtension = (DvdAudioLangExt)ifo[at + 5],
                fHasMultichannelInfo = (ifo[at] & 0x10) != 0,
                dwFrequency = (ifo[at + 1] & 0x30) == 0 ? 48000 : 96000,
                bQuantization = (byte)(coding == 4 ? 16 + quantization * 4 : 0),
                bNumberOfChannels = (byte)((ifo[at + 1] & 7) + 1),
            };
        }

        private static DvdSubpictureAttributes Subpicture(byte[] ifo, int at) => new DvdSubpictureAttributes
        {
            Type = (DvdSubPictureType)(ifo[at] & 3),
            CodingMode = (DvdSubPictureCoding)Math.Min(ifo[at] >> 5, 2),
            Language = Lcid(ifo, at + 2, (ifo[at] & 3) == 1),
            LanguageExtension = (DvdSubPictureLangExt)ifo[at + 5],
        };

        /// <summary>The menu attributes at 0x100 of a VMGI or VTSI, with the regions of the VMG category.</summary>
        private DvdMenuAttributes Menu(byte[] ifo) => new DvdMenuAttributes
        {
            fCompatibleRegion = Enumerable.Range(0, 8).Select(i => (vmg[0x23] >> i & 1) == 0).ToArray(),
            VideoAttributes = Video(ifo, 0x100),
            fAudioPresent = Word(ifo, 0x102) > 0,
            AudioAttributes = Audio(ifo, 0x104),
            fSubpicturePresent = Word(ifo, 0x154) > 0,
            SubpictureAttributes = Subpicture(ifo, 0x156),
        };

        public int GetDVDVolumeInfo(out int numOfVolumes, out int volume, out DvdDiscSide side, out int numOfTitles)
        {
            numOfVolumes = volume = numOfTitles = 0;
            side = 0;
            if (vmg == null)
                return NoDisc;
            numOfVolumes = Word(vmg, 0x26);
            volume = Word(vmg, 0x28);
            side = (DvdDiscSide)vmg[0x2A];
            numOfTitles = Word(vmg, Table(vmg, 0xC4));
            return 0;
        }

        /// <summary>The language of the first language unit of the VMG menus (VMGM_PGCI_UT); 0 when the disc has no menus.</summary>
        public int GetDefaultMenuLanguage(out int language)
        {
            language = 0;
            if (vmg == null)
                return NoDisc;
            int units = Table(vmg, 0xC8);
            language = Lcid(vmg, units + 8, units != 0);
            return 0;
        }

        public int GetVMGAttributes(out DvdMenuAttributes attributes)
        {
            attributes = new DvdMenuAttributes { fCompatibleRegion = new bool[8] };
            if (vmg == null)
                return NoDisc;
            attributes = Menu(vmg);
            return 0;
        }

        public int GetAllSPRMs(out SPRMArray registers)
        {
            registers = new SPRMArray();
            return NoDisc;
        }

        public int GetAllGPRMs(out GPRMArray registers)
        {
            registers = new GPRMArray();
            return NoDisc;
        }

        public int GetCurrentUOPS(out ValidUOPFlag flags)
        {
            flags = ValidUOPFlag.None;
            return NoDisc;
        }

        /// <summary>FNV-1a over each file of the VIDEO_TS folder in name order: its name, size and date, and an IFO's contents.</summary>
        public int GetDiscID(string path, out long discId)
        {
            string dir = path == null ? folder : Folder(path);
            discId = 0;
            if (dir == null || !File.Exists(Path.Combine(dir, "VIDEO_TS.IFO")))
                return NoDisc;
            ulong id = 14695981039346656037;
            foreach (FileInfo file in new DirectoryInfo(dir).GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal))
            {
                byte[] head = Encoding.UTF8.GetBytes(file.Name + file.Length + file.LastWriteTimeUtc.Ticks);
                foreach (byte b in file.Extension == ".IFO" ? head.Concat(File.ReadAllBytes(file.FullName)) : head)
                    id = (id ^ b) * 1099511628211;
            }
            discId = (long)id;
            return 0;
        }

        public int GetDecoderCaps(ref DvdDecoderCaps caps) => NoDisc;

        public int GetCurrentAudio(out int streamsAvailable, out int currentStream)
        {
            streamsAvailable = currentStream = 0;
            if (vmg == null)
                return NoDisc;
            streamsAvailable = Word(Vts(1), 0x202);
            return 0;
        }

        public int GetDefaultAudioLanguage(out int language, out DvdAudioLangExt extension)
        {
            language = 0;
            extension = DvdAudioLangExt.NotSpecified;
            return NoDisc;
        }

        public int GetCurrentSubpicture(out int streamsAvailable, out int currentStream, out bool isDisabled)
        {
            streamsAvailable = currentStream = 0;
            isDisabled = true;
            if (vmg == null)
                return NoDisc;
            streamsAvailable = Word(Vts(1), 0x254);
            return 0;
        }

        public int GetDefaultSubpictureLanguage(out int language, out DvdSubPictureLangExt extension)
        {
            language = 0;
            extension = DvdSubPictureLangExt.NotSpecified;
            return NoDisc;
        }

        public int GetPlayerParentalLevel(out int parentalLevel, byte[] countryCode)
        {
            parentalLevel = 0;
            return NoDisc;
        }

        public int GetTitleAttributes(int title, out DvdMenuAttributes menu, DvdTitleAttributes titleAttributes)
        {
            menu = new DvdMenuAttributes { fCompatibleRegion = new bool[8] };
            if (vmg == null)
                return NoDisc;
            byte[] vts = Vts(title);
            menu = Menu(vts);
            titleAttributes.VideoAttributes = Video(vts, 0x200);
            titleAttributes.ulNumberOfAudioStreams = Word(vts, 0x202);
            for (int i = 0; i < titleAttributes.ulNumberOfAudioStreams; i++)
                titleAttributes.AudioAttributes[i] = Audio(vts, 0x204 + i * 8);
            titleAttributes.ulNumberOfSubpictureStreams = Word(vts, 0x254);
            for (int i = 0; i < titleAttributes.ulNumberOfSubpictureStreams; i++)
                titleAttributes.SubpictureAttributes[i] = Subpicture(vts, 0x256 + i * 6);
            return 0;
        }

        public int GetTitleParentalLevels(int title, out DvdParentalLevel levels)
        {
            levels = DvdParentalLevel.None;
            if (vmg == null)
                return NoDisc;
            // VMG_PTL_MAIT: for its first country, the parental ID masks of levels 8 down to 1, each
            // for the VMG and every title set; a level holds the title when it shares the title's ID.
            int table = Table(vmg, 0xCC), entry = Title(title);
            for (int level = 1; table != 0 && level <= 8; level++)
                if ((Word(vmg, table + Word(vmg, table + 12) + ((8 - level) * (Word(vmg, table + 2) + 1) + vmg[entry + 6]) * 2) & Word(vmg, entry + 4)) != 0)
                    levels |= (DvdParentalLevel)(0x80 << level);
            return 0;
        }

        public int GetNumberOfChapters(int title, out int chapters)
        {
            chapters = 0;
            if (vmg == null)
                return NoDisc;
            chapters = Word(vmg, Title(title) + 2);
            return 0;
        }
    }
}
