// Stand-in for the DirectShow DVD interop and the DVD navigator. There is no disc here: the
// navigator answers every query with the "invalid domain" failure and leaves the values empty.
using System;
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
        NotSpecified, Forced, CaptionNormal, CaptionBig, CaptionChildren, CCNormal, CCBig, CCChildren,
        DirectorCommentsNormal, DirectorCommentsBig, DirectorCommentsChildren
    }

    public enum DvdDiscSide { SideA = 1, SideB = 2 }

    [Flags]
    public enum DvdAudioCaps { AC3 = 1, MPEG2 = 2, LPCM = 4, DTS = 8, SDDS = 16 }

    [Flags]
    public enum ValidUOPFlag { None = 0 }

    [Flags]
    public enum DvdParentalLevel { None = 0 }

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

    /// <summary>The DVD graph builder. With no disc the volume does not render and the navigator knows no disc.</summary>
    public class DvdGraphBuilder : IDvdGraphBuilder
    {
        private readonly DvdNavigator navigator = new DvdNavigator();

        public int RenderDvdVideoVolume(string path, AMDvdGraphFlags flags, out AMDvdRenderStatus status)
        {
            status = new AMDvdRenderStatus { bDvdVolInvalid = true };
            return HResults.NotFound;
        }

        public int GetDvdInterface(Guid riid, out object obj)
        {
            obj = navigator;
            return 0;
        }
    }

    /// <summary>The DVD navigator without a disc: every query fails and leaves its values empty.</summary>
    public class DvdNavigator : IDvdInfo2, IDvdControl2
    {
        private const int NoDisc = HResults.DvdInvalidDomain;

        public int GetDVDVolumeInfo(out int numOfVolumes, out int volume, out DvdDiscSide side, out int numOfTitles)
        {
            numOfVolumes = volume = numOfTitles = 0;
            side = 0;
            return NoDisc;
        }

        public int GetDefaultMenuLanguage(out int language)
        {
            language = 0;
            return NoDisc;
        }

        public int GetVMGAttributes(out DvdMenuAttributes attributes)
        {
            attributes = new DvdMenuAttributes { fCompatibleRegion = new bool[8] };
            return NoDisc;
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

        public int GetDiscID(string path, out long discId)
        {
            discId = 0;
            return NoDisc;
        }

        public int GetDecoderCaps(ref DvdDecoderCaps caps) => NoDisc;

        public int GetCurrentAudio(out int streamsAvailable, out int currentStream)
        {
            streamsAvailable = currentStream = 0;
            return NoDisc;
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
            return NoDisc;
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
            return NoDisc;
        }

        public int GetTitleParentalLevels(int title, out DvdParentalLevel levels)
        {
            levels = DvdParentalLevel.None;
            return NoDisc;
        }

        public int GetNumberOfChapters(int title, out int chapters)
        {
            chapters = 0;
            return NoDisc;
        }
    }
}
