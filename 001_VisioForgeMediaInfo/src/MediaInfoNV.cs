/*
 * Collects media information through DirectShow: the streams of a media file, the disc, menu and
 * title attributes of a DVD, and the names of installed codecs, filters and devices. ReadFileInfo
 * clears the stream lists and duration caches and then calls ReadInfoMain. ReadInfoMain asks a
 * MediaDet object for each stream's media type and passes it to FillMediaType, which appends
 * video, audio or subtitle entries. ReadAdditionalStreams may then replace those entries with the
 * streams a splitter lists, after which missing video durations are taken from audio and
 * FixBitrates estimates a missing bitrate. ReadDVDInfo has ReadDVDInfoMain fill FDVDInfo from a
 * DVD graph and copies it into the DVD_ properties; the DVD_Fill_Title_ methods read the same
 * FDVDInfo later, so they need ReadDVDInfo to have run. ReadFilters fills the name lists that the
 * List_ methods return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DirectShowLib;
using DirectShowLib.Dvd;
using DirectShowLib.DES;
using System.Globalization;
using System.Runtime.InteropServices;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaInfo
{
    /// <summary>
    /// Holds the results of the last read in its fields and properties, and nothing is read until
    /// ReadFileInfo, ReadDVDInfo or ReadFilters is called. Each read clears or overwrites what an
    /// earlier read of the same kind left. Set Filename before the file and DVD reads, because both
    /// take their path from it.
    /// </summary>
    public class MediaInfoNV
    {
        #region Fields

        /// <summary>
        /// Becomes true when ReadAdditionalStreams replaces the MediaDet results with the streams
        /// listed by a splitter's IAMStreamSelect. ReadFileInfo sets it back to false before each
        /// file, so it describes only the most recent file read.
        /// </summary>
        public bool Audio_Streams_AllInOne { get; set; }

        /// <summary>
        /// Number of the current DVD audio stream, from the second out value of GetCurrentAudio.
        /// ReadDVDInfoMain stores it in FDVDInfo and ReadDVDInfo copies it here.
        /// </summary>
        public int DVD_Audio_CurrentStream { get; private set; }

        /// <summary>
        /// Numeric default audio language from GetDefaultAudioLanguage, kept as a code;
        /// LanguageFromIndex can turn such a code into a name.
        /// </summary>
        public int DVD_Audio_DefaultAudioLanguage { get; private set; }

        /// <summary>
        /// Copied as it stands from FDVDInfo.Audio_DefaultAudioLanguageS. ReadDVDInfo does not
        /// build this text with LanguageFromIndex.
        /// </summary>
        public string DVD_Audio_DefaultAudioLanguageS { get; private set; }

        /// <summary>
        /// Text picked in ReadDVDInfo from a fixed set of English literals for the default audio
        /// language extension. It is empty when the enum value matches none of the five cases.
        /// </summary>
        public string DVD_Audio_DefaultAudioLanguageExt { get; private set; }

        /// <summary>
        /// Number of DVD audio streams, from the first out value of GetCurrentAudio.
        /// </summary>
        public int DVD_Audio_StreamsCount { get; private set; }

        /// <summary>
        /// Audio capability flags from the DvdDecoderCaps structure that GetDecoderCaps filled. The
        /// six rate properties below are copied from the same structure, forward ones from its
        /// dFwdMaxRate fields and backward ones from its dBwdMaxRate fields.
        /// </summary>
        public DvdAudioCaps DVD_DecoderCaps_AudioCaps { get; private set; }

        public double DVD_DecoderCaps_BwdMaxRateAudio { get; private set; }

        public double DVD_DecoderCaps_BwdMaxRateSP { get; private set; }

        public double DVD_DecoderCaps_BwdMaxRateVideo { get; private set; }

        public double DVD_DecoderCaps_FwdMaxRateAudio { get; private set; }

        public double DVD_DecoderCaps_FwdMaxRateSP { get; private set; }

        public double DVD_DecoderCaps_FwdMaxRateVideo { get; private set; }

        /// <summary>
        /// First byte of FDVDInfo.Disc_CountryCode, the array handed to GetPlayerParentalLevel;
        /// Byte1 holds the second. ReadDVDInfo reads both by index, so a shorter array throws there
        /// and ends that method's copying.
        /// </summary>
        public byte DVD_Disc_CountryCode_Byte0 { get; private set; }

        public byte DVD_Disc_CountryCode_Byte1 { get; private set; }

        /// <summary>
        /// User operation flags from GetCurrentUOPS. The constructor sets them to zero until a DVD
        /// is read.
        /// </summary>
        public ValidUOPFlag DVD_Disc_CurrentUOPS { get; private set; }

        /// <summary>
        /// Holds "DVD Side A" or "DVD Side B" as literals, or is empty when GetDVDVolumeInfo
        /// reports any other side value.
        /// </summary>
        public string DVD_Disc_DVD_Side { get; private set; }

        /// <summary>
        /// Identifier that GetDiscID returns for the path in Filename.
        /// </summary>
        public long DVD_Disc_ID { get; private set; }

        /// <summary>
        /// Title count from GetDVDVolumeInfo. ReadDVDInfoMain reads titles 1 up to this number into
        /// FDVDInfo.Titles.
        /// </summary>
        public int DVD_Disc_NumOfTitles { get; private set; }

        /// <summary>
        /// Volume count and current volume number, both from GetDVDVolumeInfo.
        /// </summary>
        public int DVD_Disc_NumOfVolumes { get; private set; }

        public int DVD_Disc_Volume { get; private set; }

        /// <summary>
        /// Numeric default menu language from GetDefaultMenuLanguage; the matching text property is
        /// copied from FDVDInfo.Menu_DefaultLanguageS.
        /// </summary>
        public int DVD_Menu_DefaultLanguage { get; private set; }

        public string DVD_Menu_DefaultLanguageS { get; private set; }

        /// <summary>
        /// Menu audio application mode as one of the English literals "None", "Karaoke", "Surround"
        /// or "Other", or empty for any other value. It is set by ReadDVDInfo from the VMG
        /// attributes.
        /// </summary>
        public string DVD_Menu_VMG_Attributes_AudioAttributes_AppMode { get; private set; }

        /// <summary>
        /// AppModeData byte of the VMG menu audio, copied raw with no conversion.
        /// </summary>
        public byte DVD_Menu_VMG_Attributes_AudioAttributes_AppModeData { get; private set; }

        /// <summary>
        /// Menu audio format name: AC3, MPEG1, MPEG1 DRC, MPEG2, MPEG2 DRC, LPCM, DTS, SDDS or
        /// "Other", all as literals. It is empty when the enum value has no case.
        /// </summary>
        public string DVD_Menu_VMG_Attributes_AudioAttributes_AudioFormat { get; private set; }

        /// <summary>
        /// dwFrequency of the VMG menu audio, copied as reported.
        /// </summary>
        public int DVD_Menu_VMG_Attributes_AudioAttributes_Frequency { get; private set; }

        public bool DVD_Menu_VMG_Attributes_AudioAttributes_HasMultichannelInfo { get; private set; }

        /// <summary>
        /// Numeric language of the menu audio. LanguageS below holds its name from
        /// LanguageFromIndex, or "[Unknown language]" when the code is not in that table.
        /// </summary>
        public int DVD_Menu_VMG_Attributes_AudioAttributes_Language { get; private set; }

        public string DVD_Menu_VMG_Attributes_AudioAttributes_LanguageS { get; private set; }

        /// <summary>
        /// Menu audio language extension as an English literal, or empty when unmatched.
        /// </summary>
        public string DVD_Menu_VMG_Attributes_AudioAttributes_LanguageExtension { get; private set; }

        /// <summary>
        /// Channel count and quantization bytes of the VMG menu audio, copied from
        /// bNumberOfChannels and bQuantization.
        /// </summary>
        public byte DVD_Menu_VMG_Attributes_AudioAttributes_NumberOfChannels { get; private set; }

        public byte DVD_Menu_VMG_Attributes_AudioAttributes_Quantization { get; private set; }

        public bool DVD_Menu_VMG_Attributes_AudioPresent { get; private set; }

        /// <summary>
        /// Refers to the same fCompatibleRegion array held in FDVDInfo.Menu_VMG_Attributes. Arrays
        /// are reference types, so this property is not a copy, and a change made through either
        /// one shows in both.
        /// </summary>
        public bool[] DVD_Menu_VMG_Attributes_CompatibleRegion { get; private set; }

        public bool DVD_Menu_VMG_Attributes_SubpicturePresent { get; private set; }

        /// <summary>
        /// Aspect numbers copied as the VMG video attributes report them. Unlike file streams, they
        /// are not passed through the ratio search in GetAspectFromResolution.
        /// </summary>
        public int DVD_Menu_VMG_Attributes_VideoAttributes_AspectX { get; private set; }

        public int DVD_Menu_VMG_Attributes_VideoAttributes_AspectY { get; private set; }

        /// <summary>
        /// VMG menu video compression as "Other", "MPEG1" or "MPEG2", or empty when the value has
        /// no case.
        /// </summary>
        public string DVD_Menu_VMG_Attributes_VideoAttributes_Compression { get; private set; }

        /// <summary>
        /// Frame height and frame rate copied from the VMG video attributes as plain integers.
        /// </summary>
        public int DVD_Menu_VMG_Attributes_VideoAttributes_FrameHeight { get; private set; }

        public int DVD_Menu_VMG_Attributes_VideoAttributes_FrameRate { get; private set; }

        /// <summary>
        /// The VMG video flags and source resolutions below are copied unchanged from
        /// FDVDInfo.Menu_VMG_Attributes.VideoAttributes by ReadDVDInfo.
        /// </summary>
        public bool DVD_Menu_VMG_Attributes_VideoAttributes_IsFilmMode { get; private set; }

        public bool DVD_Menu_VMG_Attributes_VideoAttributes_IsSourceLetterboxed { get; private set; }

        public bool DVD_Menu_VMG_Attributes_VideoAttributes_LetterboxPermitted { get; private set; }

        public bool DVD_Menu_VMG_Attributes_VideoAttributes_Line21Field1InGOP { get; private set; }

        public bool DVD_Menu_VMG_Attributes_VideoAttributes_Line21Field2InGOP { get; private set; }

        public bool DVD_Menu_VMG_Attributes_VideoAttributes_PanscanPermitted { get; private set; }

        public int DVD_Menu_VMG_Attributes_VideoAttributes_SourceResolutionX { get; private set; }

        public int DVD_Menu_VMG_Attributes_VideoAttributes_SourceResolutionY { get; private set; }

        /// <summary>
        /// Player parental level from GetPlayerParentalLevel.
        /// </summary>
        public int DVD_ParentalLevel { get; private set; }

        /// <summary>
        /// Current subpicture stream number and stream count, both from GetCurrentSubpicture.
        /// </summary>
        public int DVD_Subpicture_CurrentStream { get; private set; }

        /// <summary>
        /// Numeric default subpicture language; the S text is copied from FDVDInfo, and Ext holds a
        /// literal chosen from the language extension enum.
        /// </summary>
        public int DVD_Subpicture_DefaultLanguage { get; private set; }

        public string DVD_Subpicture_DefaultLanguageS { get; private set; }

        public string DVD_Subpicture_DefaultLanguageExt { get; private set; }

        /// <summary>
        /// True when GetCurrentSubpicture reported the subpicture as not disabled; ReadDVDInfoMain
        /// stores the negation of that call's third out value.
        /// </summary>
        public bool DVD_Subpicture_Enabled { get; private set; }

        public int DVD_Subpicture_StreamsCount { get; private set; }

        public string DVD_Title_MainAttributes_AppMode { get; private set; }

        /// <summary>
        /// Holds the text the Resources class gives for the chosen title's audio application mode.
        /// DVD_Fill_Title_Audio_Info sets it and the other Title_MainAttributes_AudioAttributes
        /// properties for one title and stream, so they keep the values of the most recent call.
        /// </summary>
        public string DVD_Title_MainAttributes_AudioAttributes_AppMode { get; private set; }

        /// <summary>
        /// Raw AppModeData byte of the chosen title's audio stream.
        /// </summary>
        public byte DVD_Title_MainAttributes_AudioAttributes_AppModeData { get; private set; }

        /// <summary>
        /// Format name of the chosen title's audio stream. The codec names are fixed literals and
        /// only "Other" comes from Resources.
        /// </summary>
        public string DVD_Title_MainAttributes_AudioAttributes_AudioFormat { get; private set; }

        /// <summary>
        /// dwFrequency of the chosen title's audio stream, copied as reported.
        /// </summary>
        public int DVD_Title_MainAttributes_AudioAttributes_Frequency { get; private set; }

        public bool DVD_Title_MainAttributes_AudioAttributes_HasMultichannelInfo { get; private set; }

        /// <summary>
        /// Numeric language of the chosen audio stream; LanguageS holds the name that
        /// LanguageFromIndex gives for it.
        /// </summary>
        public int DVD_Title_MainAttributes_AudioAttributes_Language { get; private set; }

        public string DVD_Title_MainAttributes_AudioAttributes_LanguageS { get; private set; }

        /// <summary>
        /// Resources text for the audio language extension of the chosen stream.
        /// </summary>
        public string DVD_Title_MainAttributes_AudioAttributes_LanguageExtension { get; private set; }

        public byte DVD_Title_MainAttributes_AudioAttributes_NumberOfChannels { get; private set; }

        public byte DVD_Title_MainAttributes_AudioAttributes_Quantization { get; private set; }

        /// <summary>
        /// Multichannel attributes of the chosen title, taken from MultichannelAudioAttributes with
        /// the same stream index as the audio attributes.
        /// </summary>
        public DvdMultichannelAudioAttributes DVD_Title_MainAttributes_MultichannelAudioAttributes { get; private set; }

        /// <summary>
        /// Audio and subpicture stream counts of the chosen title, from ulNumberOfAudioStreams and
        /// ulNumberOfSubpictureStreams. DVD_Fill_Title_Info fills the details of stream 0 only when
        /// the matching count is above zero.
        /// </summary>
        public int DVD_Title_MainAttributes_NumberOfAudioStreams { get; private set; }

        public int DVD_Title_MainAttributes_NumberOfSubpictureStreams { get; private set; }

        /// <summary>
        /// Coding mode of the chosen subpicture stream as a Resources text for run-length, extended
        /// or other; it is set by DVD_Fill_Title_Subpicture_Info.
        /// </summary>
        public string DVD_Title_MainAttributes_SubpictureAttributes_CodingMode { get; private set; }

        /// <summary>
        /// Numeric language of the chosen subpicture stream; LanguageS holds its name from
        /// LanguageFromIndex.
        /// </summary>
        public int DVD_Title_MainAttributes_SubpictureAttributes_Language { get; private set; }

        public string DVD_Title_MainAttributes_SubpictureAttributes_LanguageS { get; private set; }

        /// <summary>
        /// Resources text for the subpicture language extension, covering caption, closed caption,
        /// forced and director comment variants.
        /// </summary>
        public string DVD_Title_MainAttributes_SubpictureAttributes_LanguageExtension { get; private set; }

        /// <summary>
        /// Subpicture type as a Resources text for not specified, language or other.
        /// </summary>
        public string DVD_Title_MainAttributes_SubpictureAttributes_Type { get; private set; }

        /// <summary>
        /// Main video attributes of the chosen title, copied by DVD_Fill_Title_Info from
        /// MainAttributes.VideoAttributes. The aspect numbers stay as reported and are not passed
        /// through the ratio search.
        /// </summary>
        public int DVD_Title_MainAttributes_VideoAttributes_AspectX { get; private set; }

        public int DVD_Title_MainAttributes_VideoAttributes_AspectY { get; private set; }

        /// <summary>
        /// Main video compression: "Other" comes from Resources, and "MPEG1" and "MPEG2" are
        /// literals.
        /// </summary>
        public string DVD_Title_MainAttributes_VideoAttributes_Compression { get; private set; }

        public int DVD_Title_MainAttributes_VideoAttributes_FrameHeight { get; private set; }

        public int DVD_Title_MainAttributes_VideoAttributes_FrameRate { get; private set; }

        public bool DVD_Title_MainAttributes_VideoAttributes_IsFilmMode { get; private set; }

        public bool DVD_Title_MainAttributes_VideoAttributes_IsSourceLetterboxed { get; private set; }

        public bool DVD_Title_MainAttributes_VideoAttributes_LetterboxPermitted { get; private set; }

        public bool DVD_Title_MainAttributes_VideoAttributes_Line21Field1InGOP { get; private set; }

        public bool DVD_Title_MainAttributes_VideoAttributes_Line21Field2InGOP { get; private set; }

        public bool DVD_Title_MainAttributes_VideoAttributes_PanscanPermitted { get; private set; }

        public int DVD_Title_MainAttributes_VideoAttributes_SourceResolutionX { get; private set; }

        public int DVD_Title_MainAttributes_VideoAttributes_SourceResolutionY { get; private set; }

        /// <summary>
        /// Menu audio attributes of the chosen title, set by DVD_Fill_Title_Info. Their texts come
        /// from Resources, while the disc-level menu texts that ReadDVDInfo writes are English
        /// literals.
        /// </summary>
        public string DVD_Title_Menu_Attributes_AudioAttributes_AppMode { get; private set; }

        public byte DVD_Title_Menu_Attributes_AudioAttributes_AppModeData { get; private set; }

        public string DVD_Title_Menu_Attributes_AudioAttributes_AudioFormat { get; private set; }

        public int DVD_Title_Menu_Attributes_AudioAttributes_Frequency { get; private set; }

        public bool DVD_Title_Menu_Attributes_AudioAttributes_HasMultichannelInfo { get; private set; }

        public int DVD_Title_Menu_Attributes_AudioAttributes_Language { get; private set; }

        public string DVD_Title_Menu_Attributes_AudioAttributes_LanguageS { get; private set; }

        public string DVD_Title_Menu_Attributes_AudioAttributes_LanguageExtension { get; private set; }

        public byte DVD_Title_Menu_Attributes_AudioAttributes_NumberOfChannels { get; private set; }

        public byte DVD_Title_Menu_Attributes_AudioAttributes_Quantization { get; private set; }

        /// <summary>
        /// Flags telling whether the title's menu attributes list audio and subpicture, copied from
        /// fAudioPresent and fSubpicturePresent.
        /// </summary>
        public bool DVD_Title_Menu_Attributes_AudioPresent { get; private set; }

        /// <summary>
        /// Refers to the title's own fCompatibleRegion array in FDVDInfo rather than a copy of it.
        /// </summary>
        public bool[] DVD_Title_Menu_Attributes_CompatibleRegion { get; private set; }

        public bool DVD_Title_Menu_Attributes_SubpicturePresent { get; private set; }

        /// <summary>
        /// Menu video attributes of the chosen title, copied one to one from
        /// MenuAttributes.VideoAttributes.
        /// </summary>
        public int DVD_Title_Menu_Attributes_VideoAttributes_AspectX { get; private set; }

        public int DVD_Title_Menu_Attributes_VideoAttributes_AspectY { get; private set; }

        public string DVD_Title_Menu_Attributes_VideoAttributes_Compression { get; private set; }

        public int DVD_Title_Menu_Attributes_VideoAttributes_FrameHeight { get; private set; }

        public int DVD_Title_Menu_Attributes_VideoAttributes_FrameRate { get; private set; }

        public bool DVD_Title_Menu_Attributes_VideoAttributes_IsFilmMode { get; private set; }

        public bool DVD_Title_Menu_Attributes_VideoAttributes_IsSourceLetterboxed { get; private set; }

        public bool DVD_Title_Menu_Attributes_VideoAttributes_LetterboxPermitted { get; private set; }

        public bool DVD_Title_Menu_Attributes_VideoAttributes_Line21Field1InGOP { get; private set; }

        public bool DVD_Title_Menu_Attributes_VideoAttributes_Line21Field2InGOP { get; private set; }

        public bool DVD_Title_Menu_Attributes_VideoAttributes_PanscanPermitted { get; private set; }

        public int DVD_Title_Menu_Attributes_VideoAttributes_SourceResolutionX { get; private set; }

        public int DVD_Title_Menu_Attributes_VideoAttributes_SourceResolutionY { get; private set; }

        /// <summary>
        /// Chapter count that GetNumberOfChapters returned for the chosen title.
        /// </summary>
        public int DVD_Title_NumberOfChapters { get; private set; }

        /// <summary>
        /// Parental levels from GetTitleParentalLevels for the chosen title.
        /// </summary>
        public DvdParentalLevel DVD_Title_ParentalLevel { get; private set; }

        /// <summary>
        /// Time code flags stored for the chosen title in FDVDInfo.
        /// </summary>
        public ulong DVD_Title_TimeCodeFlags { get; private set; }

        /// <summary>
        /// Container name chosen by FillFileFormat from the file extension alone; the file's
        /// content is never inspected for it.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public string FileFormat { get; private set; }

        /// <summary>
        /// Path used by ReadInfoMain, ReadAdditionalStreams and FixBitrates for files. For a DVD it
        /// is the volume path given to RenderDvdVideoVolume and GetDiscID.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Friendly names per DirectShow category, filled by ReadFilters. The List_ methods return
        /// these same list objects, so a later ReadFilters clears and refills lists that a caller
        /// still holds.
        /// </summary>
        private readonly List<string> FList_AudioCodecs;
        private readonly List<string> FList_VideoCodecs;
        private readonly List<string> FList_DirectShowFilters;
        private readonly List<string> FList_TVTuners;
        private readonly List<string> FList_AudioCaptureDevices;
        private readonly List<string> FList_AudioRenderers;
        private readonly List<string> FList_VideoCaptureDevices;

        /// <summary>
        /// Per-stream results appended by FillMediaType in the order the streams were probed. The
        /// streamIndex arguments of the Audio_, Video_ and Text_ accessors index into these lists.
        /// </summary>
        readonly List<VFTextStreamInfo> FSubtitles;
        readonly List<VFVideoStreamInfo> FVideoStreams;
        readonly List<VFAudioStreamInfo> FAudioStreams;

        /// <summary>
        /// DVD data filled by ReadDVDInfoMain and read by ReadDVDInfo and the DVD_Fill_ methods. It
        /// is created once and reused, and only its Titles list is cleared at each DVD read.
        /// </summary>
        readonly VFDVDInfo FDVDInfo;

        /// <summary>
        /// These are durations of the most recent video stream that reported one. They are reused
        /// for the file's streams with none, and ReadFileInfo resets them before each file.
        /// </summary>
        long FDefVideoDurationMSec;
        /// <summary>
        /// Seconds form of the cached video duration. A stream that borrows the cache multiplies it
        /// by its frame rate to get FramesCount.
        /// </summary>
        double FDefVideoDurationDouble;

        /// <summary>
        /// Audio counterpart of the video cache. It is set only from WaveEx audio streams whose
        /// length MediaDet reported.
        /// </summary>
        long FDefAudioDurationMSec;

        /// <summary>
        /// Major type and subtype GUIDs that FillMediaType compares with AMMediaType fields to
        /// recognize subtitle streams and name their codec. Only exact GUID matches count.
        /// </summary>
        readonly Guid MEDIATYPE_Subtitle = new Guid("E487EB08-6B26-4be9-9DD3-993434D313FD");
        readonly Guid MEDIASUBTYPE_UTF8 = new Guid("87C0B230-03A8-4fdf-8010-B27A5848200D");
        readonly Guid MEDIASUBTYPE_SSA = new Guid("3020560F-255A-4ddc-806E-6C5CC6DCD70A");
        readonly Guid MEDIASUBTYPE_ASS = new Guid("326444F7-686F-47ff-A4B2-C8C96307B4C2");
        readonly Guid MEDIASUBTYPE_ASS2 = new Guid("370689E7-B226-4f67-978D-F10BC1A9C6AE");
        readonly Guid MEDIASUBTYPE_USF = new Guid("B753B29A-0A96-45be-985F-68351D9CAB90");
        readonly Guid MEDIASUBTYPE_VOBSUB = new Guid("F7239E31-9599-4e43-8DD5-FBAF75CF37F1");

        /// <summary>
        /// Format type GUID that marks a format block FillMediaType reads as VFSubtitleInfo for the
        /// language and track name.
        /// </summary>
        readonly Guid FORMAT_SubtitleInfo = new Guid("A33D2F7D-96BC-4337-B23B-A8B9FBC295E9");

        /// <summary>
        /// Text duration of the last video stream with a reported length. Later video streams of
        /// the same file that have none are given it.
        /// </summary>
        string FDefVideoDuration = string.Empty;

        /// <summary>
        /// Text duration of the last WaveEx audio stream with a reported length, used in the same
        /// way for audio.
        /// </summary>
        string FDefAudioDuration = string.Empty;

        #endregion


        #region Constructor

        /// <summary>
        /// Sets every string property to empty and three flag properties to zero, so they read as
        /// empty rather than null before any read; numeric and bool properties keep their defaults.
        /// The lists are created once here and afterwards only cleared and refilled.
        /// </summary>
        public MediaInfoNV()
        {
            Filename = string.Empty;
            FileFormat = string.Empty;
            DVD_Title_ParentalLevel = 0;
            DVD_Title_Menu_Attributes_VideoAttributes_Compression = string.Empty;
            DVD_Title_Menu_Attributes_AudioAttributes_LanguageExtension = string.Empty;
            DVD_Title_Menu_Attributes_AudioAttributes_LanguageS = string.Empty;
            DVD_Title_Menu_Attributes_AudioAttributes_AudioFormat = string.Empty;
            DVD_Title_Menu_Attributes_AudioAttributes_AppMode = string.Empty;
            DVD_Title_MainAttributes_VideoAttributes_Compression = string.Empty;
            DVD_Title_MainAttributes_SubpictureAttributes_Type = string.Empty;
            DVD_Title_MainAttributes_SubpictureAttributes_LanguageExtension = string.Empty;
            DVD_Title_MainAttributes_SubpictureAttributes_LanguageS = string.Empty;
            DVD_Title_MainAttributes_SubpictureAttributes_CodingMode = string.Empty;
            DVD_Title_MainAttributes_AudioAttributes_LanguageExtension = string.Empty;
            DVD_Title_MainAttributes_AudioAttributes_LanguageS = string.Empty;
            DVD_Title_MainAttributes_AudioAttributes_AudioFormat = string.Empty;
            DVD_Title_MainAttributes_AudioAttributes_AppMode = string.Empty;
            DVD_Title_MainAttributes_AppMode = string.Empty;
            DVD_Subpicture_DefaultLanguageExt = string.Empty;
            DVD_Subpicture_DefaultLanguageS = string.Empty;
            DVD_Menu_VMG_Attributes_VideoAttributes_Compression = string.Empty;
            DVD_Menu_VMG_Attributes_AudioAttributes_LanguageExtension = string.Empty;
            DVD_Menu_VMG_Attributes_AudioAttributes_LanguageS = string.Empty;
            DVD_Menu_VMG_Attributes_AudioAttributes_AudioFormat = string.Empty;
            DVD_Menu_VMG_Attributes_AudioAttributes_AppMode = string.Empty;
            DVD_Menu_DefaultLanguageS = string.Empty;
            DVD_Disc_DVD_Side = string.Empty;
            DVD_Disc_CurrentUOPS = 0;
            DVD_DecoderCaps_AudioCaps = 0;
            DVD_Audio_DefaultAudioLanguageExt = string.Empty;
            DVD_Audio_DefaultAudioLanguageS = string.Empty;
            Audio_Streams_AllInOne = false;


            try
            {
                FAudioStreams = new List<VFAudioStreamInfo>();
                FSubtitles = new List<VFTextStreamInfo>();
                FVideoStreams = new List<VFVideoStreamInfo>();
                FDVDInfo = new VFDVDInfo();
                FList_AudioCodecs = new List<string>();
                FList_VideoCodecs = new List<string>();
                FList_DirectShowFilters = new List<string>();
                FList_AudioCaptureDevices = new List<string>();
                FList_AudioRenderers = new List<string>();
                FList_TVTuners = new List<string>();
                FList_VideoCaptureDevices = new List<string>();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the stream and name lists when the object is collected. The COM objects this
        /// class creates are locals that the methods creating them release, so none are held in
        /// fields.
        /// </summary>
        ~MediaInfoNV()
        {
            try
            {
                FAudioStreams.Clear();
                FSubtitles.Clear();
                FVideoStreams.Clear();
                FList_AudioCodecs.Clear();
                FList_VideoCodecs.Clear();
                FList_DirectShowFilters.Clear();
            }
            catch { }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Asks DSHelper whether the named audio compressor has a property page of the requested
        /// kind; any exception reads as false. Video_Codec_HasDialog and
        /// DirectShow_Filter_HasDialog are the same call with another category.
        /// </summary>
        public static bool Audio_Codec_HasDialog(string codecName, VFPropertyPage pageType)
        {
            try
            {
                return DSHelper.HaveFilterPropertyPage(codecName, FilterCategory.AudioCompressorCategory, pageType);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows that property page with the given window handle as parent. Failures are swallowed,
        /// so the caller cannot tell a page that was shown from one that failed to open.
        /// </summary>
        public static void Audio_Codec_ShowDialog(IntPtr parent, string codecName, VFPropertyPage pageType)
        {
            try
            {
                DSHelper.ShowFilterPropertyPage(parent, codecName, FilterCategory.AudioCompressorCategory, pageType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts the entries FillMediaType appended. Audio streams whose format block could not be
        /// read are included, because an entry is still added for them.
        /// </summary>
        public int Audio_Streams_Count()
        {
            return FAudioStreams.Count;
        }

        /// <summary>
        /// Audio accessors index the list without a range check, so an index outside 0 to
        /// Audio_Streams_Count() - 1 throws ArgumentOutOfRangeException, unlike the Video_
        /// accessors. The value is nAvgBytesPerSec from the WaveFormatEx header.
        /// </summary>
        public int Audio_Bitrate(int streamIndex)
        {
            return FAudioStreams[streamIndex].Bitrate;
        }

        /// <summary>
        /// wBitsPerSample from the header. An entry whose format was not WaveEx keeps whatever
        /// VFAudioStreamInfo starts with.
        /// </summary>
        public int Audio_BPS(int streamIndex)
        {
            return FAudioStreams[streamIndex].BPS;
        }

        public int Audio_Channels(int streamIndex)
        {
            return FAudioStreams[streamIndex].Channels;
        }

        /// <summary>
        /// Name from EvalAudioCodec for the header's format tag; for example, tag 85 gives "MPEG-1
        /// Layer 3 (MP3)".
        /// </summary>
        public string Audio_Codec(int streamIndex)
        {
            return FAudioStreams[streamIndex].Codec;
        }

        public string Audio_CodecInfo(int streamIndex)
        {
            return FAudioStreams[streamIndex].CodecInfo;
        }

        /// <summary>
        /// Text duration, either from MediaDet for this stream or from the cached audio duration
        /// when the stream's own length is under 10 ms.
        /// </summary>
        public string Audio_Duration(int streamIndex)
        {
            return FAudioStreams[streamIndex].Duration;
        }

        /// <summary>
        /// Milliseconds truncated from the seconds MediaDet reports; for example, 12.75 s gives
        /// 12750.
        /// </summary>
        public long Audio_DurationMSec(int streamIndex)
        {
            return FAudioStreams[streamIndex].DurationMSec;
        }

        /// <summary>
        /// nSamplesPerSec and nChannels from the same WaveFormatEx header.
        /// </summary>
        public int Audio_SampleRate(int streamIndex)
        {
            return FAudioStreams[streamIndex].SampleRate;
        }

        /// <summary>
        /// Copies one audio stream of one title from FDVDInfo into the
        /// DVD_Title_MainAttributes_AudioAttributes properties, turning enum values into Resources
        /// texts and fixed format names. titleIndex counts from 0 in FDVDInfo.Titles, and
        /// streamIndex indexes the title's AudioAttributes and MultichannelAudioAttributes arrays.
        /// An index out of range throws inside the try and is swallowed; properties set before the
        /// throw keep their new values and the rest stay as they were. ReadDVDInfo must run first
        /// so that Titles is filled.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public void DVD_Fill_Title_Audio_Info(int titleIndex, int streamIndex)
        {
            string tmpStr = string.Empty;

            try
            {
                switch (FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].AppMode)
                {
                    case DvdAudioAppMode.None:
                        {
                            tmpStr = Resources.Resources.None;
                            break;
                        }
                    case DvdAudioAppMode.Karaoke:
                        {
                            tmpStr = Resources.Resources.Karaoke;
                            break;
                        }
                    case DvdAudioAppMode.Surround:
                        {
                            tmpStr = Resources.Resources.Surround;
                            break;
                        }
                    case DvdAudioAppMode.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                }

                DVD_Title_MainAttributes_AudioAttributes_AppMode = tmpStr;
                // AppModeData is copied as a raw byte next to the application mode text.
                DVD_Title_MainAttributes_AudioAttributes_AppModeData = FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].AppModeData;

                // Only the "Other" case goes through Resources; the codec names are literals, so
                // they read the same in every language.
                switch (FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].AudioFormat)
                {
                    case DvdAudioFormat.AC3:
                        {
                            tmpStr = "AC3";
                            break;
                        }
                    case DvdAudioFormat.MPEG1:
                        {
                            tmpStr = "MPEG1";
                            break;
                        }
                    case DvdAudioFormat.MPEG1_DRC:
                        {
                            tmpStr = "MPEG1 DRC";
                            break;
                        }
                    case DvdAudioFormat.MPEG2:
                        {
                            tmpStr = "MPEG2";
                            break;
                        }
                    case DvdAudioFormat.MPEG2_DRC:
                        {
                            tmpStr = "MPEG2 DRC";
                            break;
                        }
                    case DvdAudioFormat.LPCM:
                        {
                            tmpStr = "LPCM";
                            break;
                        }
                    case DvdAudioFormat.DTS:
                        {
                            tmpStr = "DTS";
                            break;
                        }
                    case DvdAudioFormat.SDDS:
                        {
                            tmpStr = "SDDS";
                            break;
                        }
                    case DvdAudioFormat.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                }

                DVD_Title_MainAttributes_AudioAttributes_AudioFormat = tmpStr;
                DVD_Title_MainAttributes_AudioAttributes_Language = FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].Language;
                // LanguageFromIndex turns the numeric language into a name, or "[Unknown
                // language]" when the code is not in its table.
                DVD_Title_MainAttributes_AudioAttributes_LanguageS = MediaInfoNV.LanguageFromIndex(FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].Language);

                switch (FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].LanguageExtension)
                {
                    case DvdAudioLangExt.NotSpecified:
                        {
                            tmpStr = Resources.Resources.Not_specified;
                            break;
                        }
                    case DvdAudioLangExt.Captions:
                        {
                            tmpStr = Resources.Resources.Captions;
                            break;
                        }
                    case DvdAudioLangExt.VisuallyImpaired:
                        {
                            tmpStr = Resources.Resources.Visually_impaired;
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments1:
                        {
                            tmpStr = Resources.Resources.Director_comments_1;
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments2:
                        {
                            tmpStr = Resources.Resources.Director_comments_2;
                            break;
                        }
                }

                DVD_Title_MainAttributes_AudioAttributes_LanguageExtension = tmpStr;
                // The remaining fields are copied unchanged from the stream's attributes without
                // scaling.
                DVD_Title_MainAttributes_AudioAttributes_HasMultichannelInfo =
                    FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].fHasMultichannelInfo;
                DVD_Title_MainAttributes_AudioAttributes_Frequency =
                    FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].dwFrequency;
                DVD_Title_MainAttributes_AudioAttributes_Quantization =
                    FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].bQuantization;
                DVD_Title_MainAttributes_AudioAttributes_NumberOfChannels =
                    FDVDInfo.Titles[titleIndex].MainAttributes.AudioAttributes[streamIndex].bNumberOfChannels;
                // Reads MultichannelAudioAttributes with the same streamIndex, so that array has
                // to reach the index used for the audio attributes.
                DVD_Title_MainAttributes_MultichannelAudioAttributes = FDVDInfo.Titles[titleIndex].MainAttributes.MultichannelAudioAttributes[streamIndex];
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies one title's chapter count, menu attributes, main video attributes, stream counts,
        /// time code flags and parental level into the DVD_Title_ properties. It then fills stream
        /// 0's audio and subpicture details through the two helpers. titleIndex is zero-based into
        /// FDVDInfo.Titles, which ReadDVDInfoMain fills for DVD titles 1 upward, so index 0 is
        /// title 1 as long as no earlier title failed to read. An index at or past the end of the
        /// list returns before anything changes.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public void DVD_Fill_Title_Info(int titleIndex)
        {
            try
            {
                // Only the upper bound is tested here. A negative index throws on the first access
                // below, and the catch swallows it.
                if (FDVDInfo.Titles.Count <= titleIndex)
                    return;

                DVD_Title_NumberOfChapters = FDVDInfo.Titles[titleIndex].NumberOfChapters;
                // Refers to the title's region array itself rather than a copy of it.
                DVD_Title_Menu_Attributes_CompatibleRegion = FDVDInfo.Titles[titleIndex].MenuAttributes.fCompatibleRegion;
                DVD_Title_Menu_Attributes_AudioPresent = FDVDInfo.Titles[titleIndex].MenuAttributes.fAudioPresent;
                DVD_Title_Menu_Attributes_SubpicturePresent = FDVDInfo.Titles[titleIndex].MenuAttributes.fSubpicturePresent;
                DVD_Title_Menu_Attributes_VideoAttributes_PanscanPermitted = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.panscanPermitted;
                DVD_Title_Menu_Attributes_VideoAttributes_LetterboxPermitted = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.letterboxPermitted;
                DVD_Title_Menu_Attributes_VideoAttributes_AspectX = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.aspectX;
                DVD_Title_Menu_Attributes_VideoAttributes_AspectY = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.aspectY;
                DVD_Title_Menu_Attributes_VideoAttributes_FrameRate = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.frameRate;
                DVD_Title_Menu_Attributes_VideoAttributes_FrameHeight = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.frameHeight;

                // tmpStr is reset to empty before each later switch, so an enum value with no case
                // gives an empty string instead of the text from the previous switch.
                string tmpStr = string.Empty;

                // Menu video compression: "Other" comes from Resources, and the two MPEG names are
                // literals.
                switch (FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.compression)
                {
                    case DvdVideoCompression.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                    case DvdVideoCompression.Mpeg1:
                        {
                            tmpStr = "MPEG1";
                            break;
                        }
                    case DvdVideoCompression.Mpeg2:
                        {
                            tmpStr = "MPEG2";
                            break;
                        }
                }


                DVD_Title_Menu_Attributes_VideoAttributes_Compression = tmpStr;

                DVD_Title_Menu_Attributes_VideoAttributes_Line21Field1InGOP = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.line21Field1InGOP;
                DVD_Title_Menu_Attributes_VideoAttributes_Line21Field2InGOP = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.line21Field2InGOP;
                DVD_Title_Menu_Attributes_VideoAttributes_SourceResolutionX = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.sourceResolutionX;
                DVD_Title_Menu_Attributes_VideoAttributes_SourceResolutionY = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.sourceResolutionY;
                DVD_Title_Menu_Attributes_VideoAttributes_IsSourceLetterboxed = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.isSourceLetterboxed;
                DVD_Title_Menu_Attributes_VideoAttributes_IsFilmMode = FDVDInfo.Titles[titleIndex].MenuAttributes.VideoAttributes.isFilmMode;
                tmpStr = string.Empty;
                // Menu audio application mode, mapped through Resources as in the audio helper.
                switch (FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.AppMode)
                {
                    case DvdAudioAppMode.None:
                        {
                            tmpStr = Resources.Resources.None;
                            break;
                        }
                    case DvdAudioAppMode.Karaoke:
                        {
                            tmpStr = Resources.Resources.Karaoke;
                            break;
                        }
                    case DvdAudioAppMode.Surround:
                        {
                            tmpStr = Resources.Resources.Surround;
                            break;
                        }
                    case DvdAudioAppMode.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                }

                DVD_Title_Menu_Attributes_AudioAttributes_AppMode = tmpStr;
                DVD_Title_Menu_Attributes_AudioAttributes_AppModeData = FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.AppModeData;
                tmpStr = string.Empty;
                // Menu audio format names follow the same literal and Resources split as the
                // stream helper.
                switch (FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.AudioFormat)
                {
                    case DvdAudioFormat.AC3:
                        {
                            tmpStr = "AC3";
                            break;
                        }
                    case DvdAudioFormat.MPEG1:
                        {
                            tmpStr = "MPEG1";
                            break;
                        }
                    case DvdAudioFormat.MPEG1_DRC:
                        {
                            tmpStr = "MPEG1 DRC";
                            break;
                        }
                    case DvdAudioFormat.MPEG2:
                        {
                            tmpStr = "MPEG2";
                            break;
                        }
                    case DvdAudioFormat.MPEG2_DRC:
                        {
                            tmpStr = "MPEG2 DRC";
                            break;
                        }
                    case DvdAudioFormat.LPCM:
                        {
                            tmpStr = "LPCM";
                            break;
                        }
                    case DvdAudioFormat.DTS:
                        {
                            tmpStr = "DTS";
                            break;
                        }
                    case DvdAudioFormat.SDDS:
                        {
                            tmpStr = "SDDS";
                            break;
                        }
                    case DvdAudioFormat.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                }

                DVD_Title_Menu_Attributes_AudioAttributes_AudioFormat = tmpStr;
                DVD_Title_Menu_Attributes_AudioAttributes_Language = FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.Language;
                // Name of the menu audio language from LanguageFromIndex.
                DVD_Title_Menu_Attributes_AudioAttributes_LanguageS = MediaInfoNV.LanguageFromIndex(FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.Language);
                tmpStr = string.Empty;
                // Menu audio language extension as a Resources text.
                switch (FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.LanguageExtension)
                {
                    case DvdAudioLangExt.NotSpecified:
                        {
                            tmpStr = Resources.Resources.Not_specified;
                            break;
                        }
                    case DvdAudioLangExt.Captions:
                        {
                            tmpStr = Resources.Resources.Captions;
                            break;
                        }
                    case DvdAudioLangExt.VisuallyImpaired:
                        {
                            tmpStr = Resources.Resources.Visually_impaired;
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments1:
                        {
                            tmpStr = Resources.Resources.Director_comments_1;
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments2:
                        {
                            tmpStr = Resources.Resources.Director_comments_2;
                            break;
                        }
                }

                DVD_Title_Menu_Attributes_AudioAttributes_LanguageExtension = tmpStr;
                DVD_Title_Menu_Attributes_AudioAttributes_HasMultichannelInfo = FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.fHasMultichannelInfo;
                DVD_Title_Menu_Attributes_AudioAttributes_Frequency = FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.dwFrequency;
                DVD_Title_Menu_Attributes_AudioAttributes_Quantization = FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.bQuantization;
                DVD_Title_Menu_Attributes_AudioAttributes_NumberOfChannels = FDVDInfo.Titles[titleIndex].MenuAttributes.AudioAttributes.bNumberOfChannels;
                // From here on the title's main video attributes are copied, mapped the same way
                // as the menu ones above.
                DVD_Title_MainAttributes_VideoAttributes_PanscanPermitted = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.panscanPermitted;
                DVD_Title_MainAttributes_VideoAttributes_LetterboxPermitted = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.letterboxPermitted;
                DVD_Title_MainAttributes_VideoAttributes_AspectX = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.aspectX;
                DVD_Title_MainAttributes_VideoAttributes_AspectY = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.aspectY;
                DVD_Title_MainAttributes_VideoAttributes_FrameRate = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.frameRate;
                DVD_Title_MainAttributes_VideoAttributes_FrameHeight = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.frameHeight;
                tmpStr = string.Empty;
                // Main video compression, mapped like the menu compression.
                switch (FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.compression)
                {
                    case DvdVideoCompression.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                    case DvdVideoCompression.Mpeg1:
                        {
                            tmpStr = "MPEG1";
                            break;
                        }
                    case DvdVideoCompression.Mpeg2:
                        {
                            tmpStr = "MPEG2";
                            break;
                        }
                }

                DVD_Title_MainAttributes_VideoAttributes_Compression = tmpStr;
                DVD_Title_MainAttributes_VideoAttributes_Line21Field1InGOP = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.line21Field1InGOP;
                DVD_Title_MainAttributes_VideoAttributes_Line21Field2InGOP = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.line21Field2InGOP;
                DVD_Title_MainAttributes_VideoAttributes_SourceResolutionX = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.sourceResolutionX;
                DVD_Title_MainAttributes_VideoAttributes_SourceResolutionY = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.sourceResolutionY;
                DVD_Title_MainAttributes_VideoAttributes_IsSourceLetterboxed = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.isSourceLetterboxed;
                DVD_Title_MainAttributes_VideoAttributes_IsFilmMode = FDVDInfo.Titles[titleIndex].MainAttributes.VideoAttributes.isFilmMode;
                // Stream counts decide below whether stream 0's details can be read.
                DVD_Title_MainAttributes_NumberOfAudioStreams = FDVDInfo.Titles[titleIndex].MainAttributes.ulNumberOfAudioStreams;
                DVD_Title_MainAttributes_NumberOfSubpictureStreams = FDVDInfo.Titles[titleIndex].MainAttributes.ulNumberOfSubpictureStreams;
                DVD_Title_TimeCodeFlags = FDVDInfo.Titles[titleIndex].TimeCodeFlags;
                DVD_Title_ParentalLevel = FDVDInfo.Titles[titleIndex].ParentalLevel;
                // Stream 0 is filled only when the title lists at least one audio stream, because
                // the helper indexes the attribute arrays directly. Details of other streams need
                // separate calls to the helper with their own index.
                if (DVD_Title_MainAttributes_NumberOfAudioStreams > 0)
                {
                    DVD_Fill_Title_Audio_Info(titleIndex, 0);
                }

                // Stream 0 of the subpictures is filled under the same rule, using the subpicture
                // count.
                if (DVD_Title_MainAttributes_NumberOfSubpictureStreams > 0)
                {
                    DVD_Fill_Title_Subpicture_Info(titleIndex, 0);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies one subpicture stream's type, coding mode, language extension and language from
        /// FDVDInfo into the DVD_Title_MainAttributes_SubpictureAttributes properties. titleIndex
        /// is zero-based into Titles and streamIndex indexes the title's SubpictureAttributes
        /// array. A bad index is swallowed, leaving the properties written before it updated.
        /// tmpStr is reset before each switch, so an unmatched value gives an empty string.
        /// </summary>
        public void DVD_Fill_Title_Subpicture_Info(int titleIndex, int streamIndex)
        {
            try
            {
                string tmpStr = string.Empty;

                // Subpicture type becomes a Resources text for not specified, language or other.
                switch (this.FDVDInfo.Titles[titleIndex].MainAttributes.SubpictureAttributes[streamIndex].Type)
                {
                    case DvdSubPictureType.NotSpecified:
                        {
                            tmpStr = Resources.Resources.Not_specified;
                            break;
                        }
                    case DvdSubPictureType.Language:
                        {
                            tmpStr = Resources.Resources.Language;
                            break;
                        }
                    case DvdSubPictureType.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                }

                this.DVD_Title_MainAttributes_SubpictureAttributes_Type = tmpStr;
                tmpStr = string.Empty;

                // Coding mode becomes a Resources text for run-length, extended or other.
                switch (this.FDVDInfo.Titles[titleIndex].MainAttributes.SubpictureAttributes[streamIndex].CodingMode)
                {
                    case DvdSubPictureCoding.RunLength:
                        {
                            tmpStr = Resources.Resources.Run_length;
                            break;
                        }
                    case DvdSubPictureCoding.Extended:
                        {
                            tmpStr = Resources.Resources.Extended;
                            break;
                        }
                    case DvdSubPictureCoding.Other:
                        {
                            tmpStr = Resources.Resources.Other;
                            break;
                        }
                }

                this.DVD_Title_MainAttributes_SubpictureAttributes_CodingMode = tmpStr;
                tmpStr = string.Empty;

                // Each extension value has its own Resources text: captions, closed captions and
                // director comments in normal, big and children's variants, plus forced.
                switch (this.FDVDInfo.Titles[titleIndex].MainAttributes.SubpictureAttributes[streamIndex].LanguageExtension)
                {
                    case DvdSubPictureLangExt.NotSpecified:
                        {
                            tmpStr = Resources.Resources.Not_specified;
                            break;
                        }
                    case DvdSubPictureLangExt.CaptionNormal:
                        {
                            tmpStr = Resources.Resources.Caption_normal;
                            break;
                        }
                    case DvdSubPictureLangExt.CaptionBig:
                        {
                            tmpStr = Resources.Resources.Caption_big;
                            break;
                        }
                    case DvdSubPictureLangExt.CaptionChildren:
                        {
                            tmpStr = Resources.Resources.Caption_children;
                            break;
                        }
                    case DvdSubPictureLangExt.CCNormal:
                        {
                            tmpStr = Resources.Resources.CC_normal;
                            break;
                        }
                    case DvdSubPictureLangExt.CCBig:
                        {
                            tmpStr = Resources.Resources.CC_big;
                            break;
                        }
                    case DvdSubPictureLangExt.CCChildren:
                        {
                            tmpStr = Resources.Resources.CC_children;
                            break;
                        }
                    case DvdSubPictureLangExt.Forced:
                        {
                            tmpStr = Resources.Resources.Forced;
                            break;
                        }
                    case DvdSubPictureLangExt.DirectorCommentsNormal:
                        {
                            tmpStr = Resources.Resources.Director_comments_normal;
                            break;
                        }
                    case DvdSubPictureLangExt.DirectorCommentsBig:
                        {
                            tmpStr = Resources.Resources.Director_comments_big;
                            break;
                        }
                    case DvdSubPictureLangExt.DirectorCommentsChildren:
                        {
                            tmpStr = Resources.Resources.Director_comments_children;
                            break;
                        }
                }

                this.DVD_Title_MainAttributes_SubpictureAttributes_LanguageExtension = tmpStr;
                this.DVD_Title_MainAttributes_SubpictureAttributes_Language = this.FDVDInfo.Titles[titleIndex].MainAttributes.SubpictureAttributes[streamIndex].Language;
                // Name of the subpicture language from LanguageFromIndex.
                this.DVD_Title_MainAttributes_SubpictureAttributes_LanguageS = MediaInfoNV.LanguageFromIndex(this.FDVDInfo.Titles[titleIndex].MainAttributes.SubpictureAttributes[streamIndex].Language);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the list object held in FDVDInfo itself, so a change a caller makes to it shows
        /// in later calls.
        /// </summary>
        public List<string> DVD_Menu_Languages()
        {
            return FDVDInfo.Menu_Languages;
        }

        /// <summary>
        /// Turns one DirectShow media type into a stream entry. Video with a VideoInfo, VideoInfo2,
        /// MpegVideo or Mpeg2Video format adds a VFVideoStreamInfo, any audio adds a
        /// VFAudioStreamInfo, and the subtitle major type adds a VFTextStreamInfo. With a MediaDet
        /// set on the stream, its length and frame rate are read and cached in the FDef fields;
        /// with mediaDet null, as ReadAdditionalStreams passes it, a stream takes the cached
        /// values. Other major types, and video with another format type, add nothing, so the list
        /// counts can be lower than the number of streams probed.
        /// </summary>
        protected void FillMediaType(AMMediaType mt, IMediaDet mediaDet)
        {
            if (mt == null)
                return;

            try
            {
                // Stays 0 when no MediaDet is given or its length call fails, which makes the
                // under-10 ms test below use the cached duration.
                double dbl_Duration = 0;

                if (mt.majorType == MediaType.Video)
                {
                    VFVideoStreamInfo VideoInfo;
                    double tmpDouble;

                    // Plain VIDEOINFOHEADER format: size, compression code, bitrate and frame time
                    // all come from one header.
                    if (mt.formatType == FormatType.VideoInfo)
                    {
                        VideoInfo = new VFVideoStreamInfo();

                        // get_StreamLength gives seconds as a double and returns 0 on success. The
                        // text rounds the seconds with Convert.ToInt32 while DurationMSec
                        // truncates, so 12.75 s gives 13 for the text and 12750 ms.
                        if (mediaDet != null && mediaDet.get_StreamLength(out dbl_Duration) == 0)
                        {
                            VideoInfo.Duration = SecondsToString(Convert.ToInt32(dbl_Duration));
                            VideoInfo.DurationMSec = (long)(dbl_Duration * 1000);

                            // The frame rate is asked for only on this path, so without a MediaDet
                            // the rate has to come from AvgTimePerFrame below.
                            if (mediaDet.get_FrameRate(out tmpDouble) == 0)
                            {
                                VideoInfo.FrameRate = tmpDouble;
                            }

                            // Caches this stream's duration for later streams of the same file
                            // that have none; the most recent successful stream sets the cache.
                            FDefVideoDuration = VideoInfo.Duration;
                            FDefVideoDurationMSec = VideoInfo.DurationMSec;
                            FDefVideoDurationDouble = dbl_Duration;
                        }

                        // The format block is read only when it has a size and a pointer.
                        // Otherwise the entry is added with only what MediaDet gave.
                        if (mt.formatSize > 0 && mt.formatPtr != IntPtr.Zero)
                        {
                            // Copies the unmanaged header into a managed structure. The
                            // AMMediaType still owns the memory, which the callers free after this
                            // method returns.
                            VideoInfoHeader vih = (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));

                            VideoInfo.Width = vih.BmiHeader.Width;
                            VideoInfo.Height = vih.BmiHeader.Height;
                            // FourCC keeps the raw text that DSHelper.GetFOURCC gives for the
                            // Compression field, while Codec holds EvalFourCC's description of it.
                            VideoInfo.FourCC = DSHelper.GetFOURCC(vih.BmiHeader.Compression);
                            VideoInfo.Codec = EvalFourCC(DSHelper.GetFOURCC(vih.BmiHeader.Compression));
                            VideoInfo.Bitrate = vih.BitRate;

                            // The aspect text is the first fraction up to 100:100 within 0.02
                            // percent of width over height; for example, 1920x1080 gives "16:9"
                            // with AspectW 16 and AspectH 9.
                            VideoInfo.AspectRatioStr = GetAspectFromResolution(vih.BmiHeader.Width, vih.BmiHeader.Height, out VideoInfo.AspectW, out VideoInfo.AspectH);
                            // AspectRatio is the plain quotient of the frame size, so 1920x1080
                            // gives about 1.7778.
                            VideoInfo.AspectRatio = (double)vih.BmiHeader.Width / vih.BmiHeader.Height;

                            // A stream with no duration of its own, under 10 ms, borrows the last
                            // cached video duration. The cache is instance state, reset before
                            // each file.
                            if (dbl_Duration < 0.01)
                            {
                                VideoInfo.Duration = FDefVideoDuration;
                                VideoInfo.DurationMSec = FDefVideoDurationMSec;
                                dbl_Duration = FDefVideoDurationDouble;
                            }

                            // A frame rate still under 0.01 is derived from AvgTimePerFrame, which
                            // DirectShow gives in 100-nanosecond units; for example, 400000 gives
                            // 10000000 / 400000 = 25 fps.
                            if (VideoInfo.FrameRate < 0.01 && vih.AvgTimePerFrame > 0)
                            {
                                VideoInfo.FrameRate = 10000000.0 / vih.AvgTimePerFrame;
                            }

                            // FramesCount truncates seconds times rate, so 60 s at 25 fps gives
                            // 1500. With no duration or no rate it is 0.
                            VideoInfo.FramesCount = (int)(dbl_Duration * VideoInfo.FrameRate);
                        }

                        FVideoStreams.Add(VideoInfo);
                    }
                    else if (mt.formatType == FormatType.VideoInfo2)
                    {
                        VideoInfo = new VFVideoStreamInfo();

                        if (mediaDet != null && mediaDet.get_StreamLength(out dbl_Duration) == 0)
                        {
                            VideoInfo.Duration = SecondsToString(Convert.ToInt32(dbl_Duration));
                            VideoInfo.DurationMSec = (long)(dbl_Duration * 1000);

                            if (mediaDet.get_FrameRate(out tmpDouble) == 0)
                            {
                                VideoInfo.FrameRate = tmpDouble;
                            }

                            FDefVideoDuration = VideoInfo.Duration;
                            FDefVideoDurationMSec = VideoInfo.DurationMSec;
                            FDefVideoDurationDouble = dbl_Duration;
                        }

                        if (mt.formatSize > 0 && mt.formatPtr != IntPtr.Zero)
                        {
                            VideoInfoHeader2 vih = (VideoInfoHeader2)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader2));

                            VideoInfo.Width = vih.BmiHeader.Width;
                            VideoInfo.Height = vih.BmiHeader.Height;
                            VideoInfo.FourCC = DSHelper.GetFOURCC(vih.BmiHeader.Compression);
                            VideoInfo.Codec = EvalFourCC(DSHelper.GetFOURCC(vih.BmiHeader.Compression));
                            VideoInfo.Bitrate = vih.BitRate;


                            // The picture aspect fields are used as given unless they repeat the
                            // frame size.
                            VideoInfo.AspectW = vih.PictAspectRatioX;
                            VideoInfo.AspectH = vih.PictAspectRatioY;

                            // When the aspect fields equal the pixel size, such as 720 and 576 for
                            // a 720x576 frame, the ratio is searched from the resolution instead,
                            // giving "5:4". Otherwise the fields are shown as they stand, such as
                            // "16:9".
                            if (VideoInfo.AspectW == VideoInfo.Width && VideoInfo.AspectH == VideoInfo.Height)
                            {
                                VideoInfo.AspectRatioStr = GetAspectFromResolution(vih.BmiHeader.Width, vih.BmiHeader.Height, out VideoInfo.AspectW, out VideoInfo.AspectH);
                            }
                            else
                            {
                                VideoInfo.AspectRatioStr = vih.PictAspectRatioX.ToString() + ':' + vih.PictAspectRatioY;
                            }

                            try
                            {
                                // AspectRatio follows AspectW over AspectH, whichever way those
                                // were set above.
                                VideoInfo.AspectRatio = (double)VideoInfo.AspectW / VideoInfo.AspectH;
                            }
                            catch
                            {
                                VideoInfo.AspectRatio = 0;
                            }

                            // Borrows the cached video duration under the same rule as the
                            // VideoInfo branch.
                            if (dbl_Duration < 0.01)
                            {
                                VideoInfo.Duration = FDefVideoDuration;
                                VideoInfo.DurationMSec = FDefVideoDurationMSec;
                                dbl_Duration = FDefVideoDurationDouble;
                            }

                            // Same frame-time fallback as above, read from the VIDEOINFOHEADER2
                            // header.
                            if (VideoInfo.FrameRate < 0.01 && vih.AvgTimePerFrame > 0)
                            {
                                VideoInfo.FrameRate = 10000000.0 / vih.AvgTimePerFrame;
                            }

                            VideoInfo.FramesCount = (int)(dbl_Duration * VideoInfo.FrameRate);
                        }

                        FVideoStreams.Add(VideoInfo);
                    }
                    else if (mt.formatType == FormatType.MpegVideo)
                    {
                        VideoInfo = new VFVideoStreamInfo();

                        if (mediaDet != null && mediaDet.get_StreamLength(out dbl_Duration) == 0)
                        {
                            VideoInfo.Duration = SecondsToString(Convert.ToInt32(dbl_Duration));
                            VideoInfo.DurationMSec = (long)(dbl_Duration * 1000);

                            if (mediaDet.get_FrameRate(out tmpDouble) == 0)
                            {
                                VideoInfo.FrameRate = tmpDouble;
                            }

                            FDefVideoDuration = VideoInfo.Duration;
                            FDefVideoDurationMSec = VideoInfo.DurationMSec;
                            FDefVideoDurationDouble = dbl_Duration;
                        }


                        if (mt.formatSize > 0 && mt.formatPtr != IntPtr.Zero)
                        {
                            // Only the leading header is used; no MPEG-1 specific fields are read.
                            MPEG1VideoInfo mp1vi = (MPEG1VideoInfo)Marshal.PtrToStructure(mt.formatPtr, typeof(MPEG1VideoInfo));

                            VideoInfo.Width = mp1vi.hdr.BmiHeader.Width;
                            VideoInfo.Height = mp1vi.hdr.BmiHeader.Height;
                            VideoInfo.FourCC = DSHelper.GetFOURCC(mp1vi.hdr.BmiHeader.Compression);
                            VideoInfo.Codec = EvalFourCC(DSHelper.GetFOURCC(mp1vi.hdr.BmiHeader.Compression));
                            VideoInfo.Bitrate = mp1vi.hdr.BitRate;

                            VideoInfo.AspectRatioStr = GetAspectFromResolution(mp1vi.hdr.BmiHeader.Width, mp1vi.hdr.BmiHeader.Height, out VideoInfo.AspectW, out VideoInfo.AspectH);
                            VideoInfo.AspectRatio = (double)mp1vi.hdr.BmiHeader.Width / mp1vi.hdr.BmiHeader.Height;

                            if (dbl_Duration < 0.01)
                            {
                                VideoInfo.Duration = FDefVideoDuration;
                                VideoInfo.DurationMSec = FDefVideoDurationMSec;
                                dbl_Duration = FDefVideoDurationDouble;
                            }

                            if (VideoInfo.FrameRate < 0.01 && mp1vi.hdr.AvgTimePerFrame > 0)
                            {
                                VideoInfo.FrameRate = 10000000.0 / mp1vi.hdr.AvgTimePerFrame;
                            }

                            VideoInfo.FramesCount = (int)(dbl_Duration * VideoInfo.FrameRate);
                        }

                        FVideoStreams.Add(VideoInfo);
                    }
                    else if (mt.formatType == FormatType.Mpeg2Video)
                    {
                        VideoInfo = new VFVideoStreamInfo();

                        if (mediaDet != null && mediaDet.get_StreamLength(out dbl_Duration) == 0)
                        {
                            VideoInfo.Duration = SecondsToString(Convert.ToInt32(dbl_Duration));
                            VideoInfo.DurationMSec = (long)(dbl_Duration * 1000);

                            if (mediaDet.get_FrameRate(out tmpDouble) == 0)
                            {
                                VideoInfo.FrameRate = tmpDouble;
                            }

                            FDefVideoDuration = VideoInfo.Duration;
                            FDefVideoDurationMSec = VideoInfo.DurationMSec;
                            FDefVideoDurationDouble = dbl_Duration;
                        }


                        if (mt.formatSize > 0 && mt.formatPtr != IntPtr.Zero)
                        {
                            MPEG2VideoInfo vih2 = (MPEG2VideoInfo)Marshal.PtrToStructure(mt.formatPtr, typeof(MPEG2VideoInfo));

                            VideoInfo.Width = vih2.HDR.BmiHeader.Width;
                            VideoInfo.Height = vih2.HDR.BmiHeader.Height;
                            VideoInfo.FourCC = DSHelper.GetFOURCC(vih2.HDR.BmiHeader.Compression);
                            VideoInfo.Codec = EvalFourCC(DSHelper.GetFOURCC(vih2.HDR.BmiHeader.Compression));
                            VideoInfo.Bitrate = vih2.HDR.BitRate;


                            VideoInfo.AspectW = vih2.HDR.PictAspectRatioX;
                            VideoInfo.AspectH = vih2.HDR.PictAspectRatioY;

                            // Same rule as the VideoInfo2 branch: a repeated frame size triggers
                            // the resolution search.
                            if (VideoInfo.AspectW == VideoInfo.Width && VideoInfo.AspectH == VideoInfo.Height)
                            {
                                VideoInfo.AspectRatioStr = GetAspectFromResolution(vih2.HDR.BmiHeader.Width, vih2.HDR.BmiHeader.Height, out VideoInfo.AspectW, out VideoInfo.AspectH);
                            }
                            else
                            {
                                VideoInfo.AspectRatioStr = vih2.HDR.PictAspectRatioX.ToString() + ':' + vih2.HDR.PictAspectRatioY;
                            }


                            try
                            {
                                VideoInfo.AspectRatio = (double)VideoInfo.AspectW / VideoInfo.AspectH;
                            }
                            catch
                            {
                                VideoInfo.AspectRatio = 0;
                            }

                            if (dbl_Duration < 0.01)
                            {
                                VideoInfo.Duration = FDefVideoDuration;
                                VideoInfo.DurationMSec = FDefVideoDurationMSec;
                                dbl_Duration = FDefVideoDurationDouble;
                            }

                            if (VideoInfo.FrameRate < 0.01 && vih2.HDR.AvgTimePerFrame > 0)
                            {
                                VideoInfo.FrameRate = 10000000.0 / vih2.HDR.AvgTimePerFrame;
                            }

                            VideoInfo.FramesCount = (int)(dbl_Duration * VideoInfo.FrameRate);
                        }

                        FVideoStreams.Add(VideoInfo);
                    }
                }
                else if (mt.majorType == MediaType.Audio)
                {
                    // An audio entry is added for every audio stream, even when the format is not
                    // WaveEx; such an entry keeps the defaults of VFAudioStreamInfo.
                    VFAudioStreamInfo AudioInfo = new VFAudioStreamInfo();

                    // Duration, caching and header fields are read only for a WaveEx format with a
                    // block, so MediaDet is not asked for the length of other audio formats.
                    if (mt.formatType == FormatType.WaveEx && mt.formatSize > 0 && mt.formatPtr != IntPtr.Zero)
                    {
                        if (mediaDet != null && mediaDet.get_StreamLength(out dbl_Duration) == 0)
                        {
                            AudioInfo.Duration = SecondsToString(Convert.ToInt32(dbl_Duration));
                            AudioInfo.DurationMSec = (long)(dbl_Duration * 1000);

                            // Updates the audio cache in the same way as the video cache above.
                            FDefAudioDuration = AudioInfo.Duration;
                            FDefAudioDurationMSec = AudioInfo.DurationMSec;
                        }

                        // The format block is read as WAVEFORMATEX, and only its base fields are
                        // used.
                        WaveFormatEx wfe = (WaveFormatEx)Marshal.PtrToStructure(mt.formatPtr, typeof(WaveFormatEx));

                        AudioInfo.Codec = EvalAudioCodec(wfe.wFormatTag);

                        // Under 10 ms the stream takes the cached audio duration, as video streams
                        // do with theirs.
                        if (dbl_Duration < 0.01)
                        {
                            AudioInfo.Duration = FDefAudioDuration;
                            AudioInfo.DurationMSec = FDefAudioDurationMSec;
                        }

                        AudioInfo.SampleRate = wfe.nSamplesPerSec;
                        AudioInfo.Bitrate = wfe.nAvgBytesPerSec;
                        AudioInfo.BPS = wfe.wBitsPerSample;
                        AudioInfo.Channels = wfe.nChannels;
                    }

                    FAudioStreams.Add(AudioInfo);
                }
                else if (mt.majorType == MEDIATYPE_Subtitle)
                {
                    // Codec is named from the subtype. An unlisted subtype leaves Codec at the
                    // entry's default.
                    VFTextStreamInfo TextInfo = new VFTextStreamInfo();

                    if (mt.subType == MEDIASUBTYPE_UTF8)
                    {
                        TextInfo.Codec = "UTF8";
                    }
                    else if (mt.subType == MEDIASUBTYPE_SSA)
                    {
                        TextInfo.Codec = "SSA";
                    }
                    else if (mt.subType == MEDIASUBTYPE_ASS)
                    {
                        TextInfo.Codec = "ASS";
                    }
                    else if (mt.subType == MEDIASUBTYPE_ASS2)
                    {
                        TextInfo.Codec = "ASS2";
                    }
                    else if (mt.subType == MEDIASUBTYPE_USF)
                    {
                        TextInfo.Codec = "USF";
                    }
                    else if (mt.subType == MEDIASUBTYPE_VOBSUB)
                    {
                        TextInfo.Codec = "VOBSUB";
                    }

                    // Language and track name come only from a FORMAT_SubtitleInfo block; IsoLang
                    // is turned into text with ToString.
                    if (mt.formatType == FORMAT_SubtitleInfo && mt.formatSize > 0 && mt.formatPtr != IntPtr.Zero)
                    {
                        VFSubtitleInfo subinfo = (VFSubtitleInfo)Marshal.PtrToStructure(mt.formatPtr, typeof(VFSubtitleInfo));
                        TextInfo.Language = subinfo.IsoLang.ToString();
                        TextInfo.Name = subinfo.TrackName;
                    }

                    FSubtitles.Add(TextInfo);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as Audio_Codec_HasDialog, but looked up in the legacy DirectShow filter category.
        /// </summary>
        public static bool DirectShow_Filter_HasDialog(string filterName, VFPropertyPage pageType)
        {
            try
            {
                return DSHelper.HaveFilterPropertyPage(filterName, FilterCategory.LegacyAmFilterCategory, pageType);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a legacy filter's property page; errors are swallowed as in the codec variant.
        /// </summary>
        public static void DirectShow_Filter_ShowDialog(IntPtr parent, string filterName, VFPropertyPage pageType)
        {
            try
            {
                DSHelper.ShowFilterPropertyPage(parent, filterName, FilterCategory.LegacyAmFilterCategory, pageType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// ReadInfoMain runs this last, after zero video durations were filled from audio, so a
        /// first video stream whose duration came from audio can still get an estimate. Only stream
        /// 0 is considered; later video streams keep the bitrate their header gave.
        /// </summary>
        protected void FixBitrates()
        {
            // With no video entry, as in an audio-only file, the estimate is skipped.
            if (FVideoStreams.Count == 0)
                return;

            // A bitrate from the format header takes precedence, and the file-size estimate is
            // skipped, as it is for a stream with no duration to spread the size over.
            if (FVideoStreams[0].Bitrate > 0 || FVideoStreams[0].DurationMSec <= 0)
                return;

            // This runs only when the first video stream reports no bitrate. The whole file's size
            // is spread over that stream's duration, so audio and container overhead are counted
            // in it.
            // Bitrate is file size in bits divided by duration in seconds, in bits per second of
            // the whole file like the header bitrates. For example, 50,000,000 bytes over 100,000
            // ms gives 4,000,000.
            FVideoStreams[0].Bitrate = new FileInfo(Filename).Length * 8 / (FVideoStreams[0].DurationMSec / 1000.0);
        }

        /// <summary>
        /// Builds a throwaway filter graph, lets it render the file, and turns the returned code
        /// into an error code and a Resources text. Success and the three positive codes listed
        /// below return true; the listed negative codes and any unlisted code return false. If
        /// creating or rendering throws, errorText holds the exception message.
        /// ReadAdditionalStreams treats the same four codes as playable, so the two lists have to
        /// change together.
        /// </summary>
        public static bool IsFilePlayable(string fileName, out VFFilePlaybackError errorCode, out string errorText)
        {
            bool fileIsPlayable = false;

            try
            {
                // A fresh graph is built for each call, so no filters from earlier renders take
                // part.
                IFilterGraph2 graph = new FilterGraph() as IFilterGraph2;

                int hr = graph.RenderFile(fileName, null);

                // Both out values are assigned in every case and in the catch, as C# requires
                // before the method returns.
                switch (hr)
                {
                    case 0: // success
                        errorCode = VFFilePlaybackError.Success;
                        errorText = Resources.Resources.Success;
                        fileIsPlayable = true;
                        break;
                    // These values all map to the generic Failure code.
                    case unchecked((int)0x80000003):
                    case unchecked((int)0x80004003):
                    case unchecked((int)0x80004004):
                    case unchecked((int)0x80040216):
                    case 0x0004022D:
                        errorCode = VFFilePlaybackError.Failure;
                        errorText = Resources.Resources.Failure;
                        break;
                    // Each value from here on has its own enum member and Resources text.
                    case unchecked((int)0x80040217):
                        errorCode = VFFilePlaybackError.NoCombinationOfIntermediateDSFIltersCouldBeFoundToMakeTheConnection;
                        errorText = Resources.Resources.No_combination_of_intermediate_dsFilters_could_be_found_to_make_the_connection;
                        break;
                    case unchecked((int)0x80040241):
                        errorCode = VFFilePlaybackError.TheSourceFilterForThisFileCouldNotBeLoaded;
                        errorText = Resources.Resources.The_source_filter_for_this_file_could_not_be_loaded;
                        break;
                    case unchecked((int)0x80040218):
                        errorCode = VFFilePlaybackError.NoCombinationOfDSFiltersCouldBeFoundToRenderTheStream;
                        errorText = Resources.Resources.No_combination_of_dsFilters_could_be_found_to_render_the_stream;
                        break;
                    case unchecked((int)0x8004022F):
                        errorCode = VFFilePlaybackError.TheFileFormatIsInvalid;
                        errorText = Resources.Resources.The_file_format_is_invalid;
                        break;
                    case unchecked((int)0x80040240):
                        errorCode = VFFilePlaybackError.TheMediaTypeOfThisFileIsNotRecognized;
                        errorText = Resources.Resources.The_media_type_of_this_file_is_not_recognized;
                        break;
                    case unchecked((int)0x80040265):
                        errorCode = VFFilePlaybackError.CannotPlayBackTheFileTheFormatIsNotSupported;
                        errorText = Resources.Resources.Cannot_play_back_the_file__the_format_is_not_supported;
                        break;
                    // These three positive codes still set fileIsPlayable, so the file counts as
                    // playable although the text reports a partial result.
                    case 0x00040258:
                        errorCode = VFFilePlaybackError.PartialSuccessTheAudioWasNotRendered;
                        errorText = Resources.Resources.Partial_success__the_audio_was_not_rendered;
                        fileIsPlayable = true;
                        break;
                    case 0x00040242:
                        errorCode = VFFilePlaybackError.SomeOfTheStreamsInThisMovieAreInAnUnsupportedFormat;
                        errorText = Resources.Resources.Some_of_the_streams_in_this_movie_are_in_an_unsupported_format;
                        fileIsPlayable = true;
                        break;
                    case 0x00040257:
                        errorCode = VFFilePlaybackError.PartialSuccessSomeOfTheStreamsInThisMovieAreInAnUnsupportedFormat;
                        errorText = Resources.Resources.Partial_success__some_of_the_streams_in_this_movie_are_in_an_unsupported_format;
                        fileIsPlayable = true;
                        break;

                    // Any code not listed, positive or negative, is reported as UnknownError and
                    // counts as not playable.
                    default:
                        errorCode = VFFilePlaybackError.UnknownError;
                        errorText = Resources.Resources.Unknown_error;
                        break;
                }

                // The graph is released once the code has been mapped.
                DSHelper.ReleaseCOM(graph);
                graph = null;

            }
            catch (Exception ex)
            {
                errorCode = VFFilePlaybackError.UnknownError;
                errorText = ex.Message;
            }

            return fileIsPlayable;
        }

        /// <summary>
        /// Finds the first fraction i:j, with i and then j running from 1 to 100, whose value is
        /// within 0.02 percent of width over height. It returns the fraction as "i:j" and puts i
        /// and j in the out parameters. Because i runs in the outer loop, the smallest numerator
        /// wins, which for an exact ratio is its reduced form: 1280x720 gives 16:9 and 720x576
        /// gives 5:4.
        /// </summary>
        protected static string GetAspectFromResolution(int width, int height, out int w, out int h)
        {
            // The outs start at 0, so they stay 0 when no fraction fits.
            w = 0;
            h = 0;

            try
            {
                // A zero width or height, or a negative quotient, leaves no fraction in range, so
                // the result is empty.
                double srcRatio = (double)width / height;

                // Up to 10,000 fractions are tried, and the first one that fits ends the search.
                for (int i = 1; i <= 100; i++)
                {
                    for (int j = 1; j <= 100; j++)
                    {
                        double ratio = (double)i / j;

                        // delta is the candidate over the source ratio, so the test accepts 0.9998
                        // to 1.0002 of the source. For 1366x768 the quotient is about 1.7786, so
                        // 16:9 (about 0.05 percent off) is rejected and the search goes on.
                        double delta = ratio / srcRatio;

                        if ((delta * 100 >= 99.98) && (delta * 100 <= 100.02))
                        {
                            w = i;
                            h = j;
                            return i.ToString() + ':' + j;
                        }
                    }
                }

            }
            catch
            {
            }

            // Reached when no fraction fits or the search threw.
            return string.Empty;
        }

        /// <summary>
        /// Builds a DVD graph for the path in Filename, gets IDvdInfo2 and IDvdControl2 from it,
        /// and stores disc, menu, audio, subpicture, parental and per-title answers in FDVDInfo. It
        /// returns true once the graph was built, even if the two interfaces were not both
        /// available and nothing was read. It returns false after releasing the graph when building
        /// it or a disc query threw.
        /// </summary>
        protected bool ReadDVDInfoMain()
        {
            IDvdGraphBuilder pDvdGraph = null;
            AMDvdRenderStatus status = new AMDvdRenderStatus();
            // Interface IDs passed to GetDvdInterface to ask for the two interfaces.
            Guid IID_IDvdControl2 = new Guid("33BC7430-EEC0-11D2-8201-00A0C9D74842");
            Guid IID_IDvdInfo2 = new Guid("34151510-EEC0-11D2-8201-00A0C9D74842");
            object infoObject;
            IDvdInfo2 pDvdInfo;
            object controlObject;
            IDvdControl2 pDvdControl;
            bool inTitle;


            try
            {
                // Titles from any earlier disc are dropped before the new read.
                FDVDInfo.Titles.Clear();

                pDvdGraph = (IDvdGraphBuilder)new DvdGraphBuilder();

                // VMR9Only is added to the flags only when Filter_Supported_VMR9 can create a VMR9
                // filter in a throwaway graph.
                if (Filter_Supported_VMR9())
                {
                    pDvdGraph.RenderDvdVideoVolume(Filename, AMDvdGraphFlags.HWDecPrefer | AMDvdGraphFlags.DoNotClear | AMDvdGraphFlags.VMR9Only, out status);
                }
                else
                {
                    pDvdGraph.RenderDvdVideoVolume(Filename, AMDvdGraphFlags.HWDecPrefer | AMDvdGraphFlags.DoNotClear, out status);
                }

                // The "as" casts give null rather than throwing if the returned object is not of
                // the interface asked for.
                pDvdGraph.GetDvdInterface(IID_IDvdInfo2, out infoObject);
                pDvdInfo = infoObject as IDvdInfo2;

                pDvdGraph.GetDvdInterface(IID_IDvdControl2, out controlObject);
                pDvdControl = controlObject as IDvdControl2;


                // Both interfaces must be present. Otherwise FDVDInfo keeps whatever an earlier
                // read left, apart from the cleared Titles list.
                if ((pDvdInfo != null) && (pDvdControl != null))
                {
                    // Get Disc Info.
                    pDvdInfo.GetDVDVolumeInfo(out FDVDInfo.Disc_NumOfVolumes, out FDVDInfo.Disc_Volume, out FDVDInfo.Disc_DVD_Side, out FDVDInfo.Disc_NumOfTitles);
                    pDvdInfo.GetDefaultMenuLanguage(out FDVDInfo.Menu_DefaultLanguage);
                    pDvdInfo.GetVMGAttributes(out FDVDInfo.Menu_VMG_Attributes);
                    pDvdInfo.GetAllSPRMs(out FDVDInfo.Disc_SPRMs);
                    pDvdInfo.GetAllGPRMs(out FDVDInfo.Disc_GPRMs);
                    pDvdInfo.GetCurrentUOPS(out FDVDInfo.Disc_CurrentUOPS);
                    pDvdInfo.GetDiscID(Filename, out FDVDInfo.Disc_ID);
                    // DvdDecoderCaps is a property, so it is copied into a local for the ref call
                    // and the values written into it are stored back.
                    DvdDecoderCaps decoderCaps = FDVDInfo.DecoderCaps;
                    pDvdInfo.GetDecoderCaps(ref decoderCaps);
                    FDVDInfo.DecoderCaps = decoderCaps;
                    pDvdInfo.GetCurrentAudio(out FDVDInfo.Audio_StreamsCount, out FDVDInfo.Audio_CurrentStream);
                    pDvdInfo.GetDefaultAudioLanguage(out FDVDInfo.Audio_DefaultAudioLanguage, out FDVDInfo.Audio_DefaultAudioLanguageExt);
                    // The third out value of IDvdInfo2's GetCurrentSubpicture is its disabled
                    // flag, so the negation is stored as Subpicture_Enabled.
                    pDvdInfo.GetCurrentSubpicture(out FDVDInfo.Subpicture_StreamsCount, out FDVDInfo.Subpicture_CurrentStream, out inTitle);
                    FDVDInfo.Subpicture_Enabled = !inTitle;
                    pDvdInfo.GetDefaultSubpictureLanguage(out FDVDInfo.Subpicture_DefaultLanguage, out FDVDInfo.Subpicture_DefaultLanguageExt);
                    // Disc_CountryCode is passed in to receive the country code bytes, which
                    // ReadDVDInfo later reads at index 0 and 1.
                    pDvdInfo.GetPlayerParentalLevel(out FDVDInfo.ParentalLevel, FDVDInfo.Disc_CountryCode);

                    // DVD title numbers start at 1, and each title is read in its own try. A title
                    // that throws is left out and the later ones shift down, so title i lands at
                    // index i - 1 only when all earlier titles were read.
                    for (int i = 1; i <= FDVDInfo.Disc_NumOfTitles; i++)
                    {
                        try
                        {
                            VFDVDTitleInfo tmpInfo = new VFDVDTitleInfo();

                            // MainAttributes is created before the call because GetTitleAttributes
                            // writes into an existing object, while MenuAttributes comes back
                            // through out.
                            tmpInfo.MainAttributes = new DvdTitleAttributes();

                            pDvdInfo.GetTitleAttributes(i, out tmpInfo.MenuAttributes, tmpInfo.MainAttributes);
                            pDvdInfo.GetTitleParentalLevels(i, out tmpInfo.ParentalLevel);
                            pDvdInfo.GetNumberOfChapters(i, out tmpInfo.NumberOfChapters);

                            FDVDInfo.Titles.Add(tmpInfo);
                        }
                        catch
                        {
                        }
                    } // for

                }

                // The interfaces and the graph are released once the answers are stored in
                // FDVDInfo.
                DSHelper.ReleaseCOM(pDvdInfo);
                DSHelper.ReleaseCOM(pDvdControl);
                DSHelper.ReleaseCOM(pDvdGraph);
                pDvdGraph = null;

                return true;

            }
            catch
            {
                DSHelper.ReleaseCOM(pDvdGraph);
                return false;
            }
        }

        /// <summary>
        /// Returns the list that ReadFilters fills; it stays empty until ReadFilters has run.
        /// </summary>
        public List<string> List_AudioCodecs()
        {
            return FList_AudioCodecs;
        }

        /// <summary>
        /// Friendly names from the legacy DirectShow filter category.
        /// </summary>
        public List<string> List_DirectShowFilters()
        {
            return FList_DirectShowFilters;
        }

        /// <summary>
        /// Friendly names from the video compressor category.
        /// </summary>
        public List<string> List_VideoCodecs()
        {
            return FList_VideoCodecs;
        }

        public List<string> List_TVTuners()
        {
            return FList_TVTuners;
        }

        /// <summary>
        /// Friendly names from the video input device category.
        /// </summary>
        public List<string> List_VideoCaptureDevices()
        {
            return FList_VideoCaptureDevices;
        }

        /// <summary>
        /// Friendly names from the audio input device category.
        /// </summary>
        public List<string> List_AudioCaptureDevices()
        {
            return FList_AudioCaptureDevices;
        }

        /// <summary>
        /// Returns FList_AudioRenderers, which ReadFilters fills from the audio renderer category.
        /// </summary>
        public List<string> List_AudioOutputDevices()
        {
            return FList_AudioRenderers;
        }

        /// <summary>
        /// Asks a splitter's IAMStreamSelect for its stream list. When that list holds more streams
        /// than FillMediaType has recorded so far, it clears all three stream lists, rebuilds them
        /// from it and sets Audio_Streams_AllInOne. With filterGraph null it renders Filename in a
        /// graph of its own and finds the splitter through DSHelper.FindSplitter; otherwise it
        /// casts the given object itself to IAMStreamSelect. Streams rebuilt here have no MediaDet,
        /// so their durations come from the FDef caches left by the MediaDet loop, which is why it
        /// runs after that loop.
        /// </summary>
        protected void ReadAdditionalStreams(IFilterGraph2 filterGraph)
        {
            IFilterGraph2 Graph = null;
            ICaptureGraphBuilder2 graphBuilder = null;

            IAMStreamSelect pAMStreamSelect = null;

            IBaseFilter m_Splitter = null;

            int StreamsCount, ret;

            // Placeholder for the out value of Info, which replaces it on every stream.
            AMMediaType mT = new AMMediaType();
            AMStreamSelectInfoFlags sF;

            int pdwGroup, plcid;

            string endpointFilter;

            object ppObject, ppUnk;

            try
            {
                if (filterGraph == null)
                {
                    Graph = new FilterGraph() as IFilterGraph2;
                    // The capture graph builder is bound to this graph; both are released at the
                    // end of the method.
                    graphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;

                    graphBuilder.SetFiltergraph(Graph);

                    // RenderFile builds the full playback chain, which puts the source or splitter
                    // into the graph.
                    ret = Graph.RenderFile(Filename, null);

                    bool _fileIsPlayable;
                    // These are the same four codes IsFilePlayable treats as playable. Any other
                    // result skips the splitter lookup and leaves the MediaDet results as they
                    // are.
                    switch (ret)
                    {
                        case 0: // success
                        case 0x00040258:
                        case 0x00040242:
                        case 0x00040257:
                            _fileIsPlayable = true;
                            break;

                        default:
                            _fileIsPlayable = false;
                            break;
                    }

                    if (_fileIsPlayable)
                    {
                        // FindSplitter gives a filter name through its out value, and the graph
                        // then looks that name up.
                        DSHelper.FindSplitter(Graph, out endpointFilter);

                        ret = Graph.FindFilterByName(endpointFilter, out m_Splitter);

                        if (ret == 0)
                        {
                            // The cast queries the splitter for IAMStreamSelect; a splitter
                            // without it gives null and no rebuild happens.
                            pAMStreamSelect = m_Splitter as IAMStreamSelect;

                            if (pAMStreamSelect != null)
                            {
                                ret = 0;
                            }
                            else
                            {
                                ret = unchecked((int)0x80004005);
                            }
                        }
                    }
                }
                else
                {
                    // With a caller's graph, the object passed in must itself expose
                    // IAMStreamSelect; if it does not, nothing changes.
                    pAMStreamSelect = filterGraph as IAMStreamSelect;
                }

                if (pAMStreamSelect != null)
                {
                    pAMStreamSelect.Count(out StreamsCount);

                    // Rebuilds only when the splitter reports more streams than all three lists
                    // hold together. With 1 video and 1 audio found by MediaDet and 4 streams
                    // listed, every list is cleared and refilled; with 2 listed, nothing changes.
                    if ((StreamsCount > 0) && (StreamsCount > (FVideoStreams.Count + FAudioStreams.Count + FSubtitles.Count)))
                    {
                        this.Audio_Streams_AllInOne = true;

                        FAudioStreams.Clear();
                        FVideoStreams.Clear();
                        FSubtitles.Clear();

                        for (int i = 0; i < StreamsCount; i++)
                        {
                            // Info hands over a media type for stream i, which is freed right
                            // after FillMediaType has copied what it needs. endpointFilter is
                            // reused for the stream name, since the filter name is no longer
                            // needed.
                            pAMStreamSelect.Info(i, out mT, out sF, out plcid, out pdwGroup, out endpointFilter, out ppObject, out ppUnk);

                            if (mT != null)
                            {
                                // mediaDet is null here, so durations come from the caches and
                                // frame rates only from AvgTimePerFrame.
                                FillMediaType(mT, null);
                            }

                            DsUtils.FreeAMMediaType(mT);
                            mT = null;

                            ppUnk = null;
                            ppObject = null;
                        }
                    }
                }

                // The splitter, graph and builder are released on the normal path; the
                // stream-select object is the splitter itself, so it is not released separately.
                DSHelper.ReleaseCOM(m_Splitter);
                m_Splitter = null;

                DSHelper.ReleaseCOM(Graph);
                Graph = null;

                DSHelper.ReleaseCOM(graphBuilder);
                graphBuilder = null;
            }
            catch
            {
                // On a throw the same three objects are released. Lists cleared before the throw
                // stay as far as they were rebuilt.
                DSHelper.ReleaseCOM(m_Splitter);
                DSHelper.ReleaseCOM(Graph);
                DSHelper.ReleaseCOM(graphBuilder);
            }
        }

        /// <summary>
        /// Runs ReadDVDInfoMain and copies FDVDInfo's disc, menu, decoder, audio and subpicture
        /// values into the DVD_ properties, turning enum values into text. The texts here are
        /// English literals, while the DVD_Fill_Title_ methods take theirs from Resources. The
        /// return value of ReadDVDInfoMain is not checked, so after a failed read the properties
        /// receive whatever FDVDInfo held before. A throw stops the copying at that point and
        /// leaves the later properties unchanged.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public void ReadDVDInfo()
        {
            try
            {
                ReadDVDInfoMain();

                DVD_Menu_DefaultLanguage = FDVDInfo.Menu_DefaultLanguage;
                DVD_Menu_DefaultLanguageS = FDVDInfo.Menu_DefaultLanguageS;
                // Refers to the VMG region array itself, not a copy of it.
                DVD_Menu_VMG_Attributes_CompatibleRegion = FDVDInfo.Menu_VMG_Attributes.fCompatibleRegion;
                DVD_Menu_VMG_Attributes_AudioPresent = FDVDInfo.Menu_VMG_Attributes.fAudioPresent;
                DVD_Menu_VMG_Attributes_SubpicturePresent = FDVDInfo.Menu_VMG_Attributes.fSubpicturePresent;
                DVD_Menu_VMG_Attributes_VideoAttributes_PanscanPermitted = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.panscanPermitted;
                DVD_Menu_VMG_Attributes_VideoAttributes_LetterboxPermitted = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.letterboxPermitted;
                DVD_Menu_VMG_Attributes_VideoAttributes_AspectX = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.aspectX;
                DVD_Menu_VMG_Attributes_VideoAttributes_AspectY = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.aspectY;
                DVD_Menu_VMG_Attributes_VideoAttributes_FrameRate = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.frameRate;
                DVD_Menu_VMG_Attributes_VideoAttributes_FrameHeight = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.frameHeight;
                // tmpStr is reset before each switch below, so an unmatched value gives an empty
                // string.
                string tmpStr = string.Empty;
                switch (FDVDInfo.Menu_VMG_Attributes.VideoAttributes.compression)
                {
                    case DvdVideoCompression.Other:
                        {
                            tmpStr = "Other";
                            break;
                        }
                    case DvdVideoCompression.Mpeg1:
                        {
                            tmpStr = "MPEG1";
                            break;
                        }
                    case DvdVideoCompression.Mpeg2:
                        {
                            tmpStr = "MPEG2";
                            break;
                        }
                }

                DVD_Menu_VMG_Attributes_VideoAttributes_Compression = tmpStr;
                DVD_Menu_VMG_Attributes_VideoAttributes_Line21Field1InGOP = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.line21Field1InGOP;
                DVD_Menu_VMG_Attributes_VideoAttributes_Line21Field2InGOP = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.line21Field2InGOP;
                DVD_Menu_VMG_Attributes_VideoAttributes_SourceResolutionX = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.sourceResolutionX;
                DVD_Menu_VMG_Attributes_VideoAttributes_SourceResolutionY = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.sourceResolutionY;
                DVD_Menu_VMG_Attributes_VideoAttributes_IsSourceLetterboxed = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.isSourceLetterboxed;
                DVD_Menu_VMG_Attributes_VideoAttributes_IsFilmMode = FDVDInfo.Menu_VMG_Attributes.VideoAttributes.isFilmMode;
                tmpStr = string.Empty;
                // Menu audio application mode as an English literal.
                switch (FDVDInfo.Menu_VMG_Attributes.AudioAttributes.AppMode)
                {
                    case DvdAudioAppMode.None:
                        {
                            tmpStr = "None";
                            break;
                        }
                    case DvdAudioAppMode.Karaoke:
                        {
                            tmpStr = "Karaoke";
                            break;
                        }
                    case DvdAudioAppMode.Surround:
                        {
                            tmpStr = "Surround";
                            break;
                        }
                    case DvdAudioAppMode.Other:
                        {
                            tmpStr = "Other";
                            break;
                        }
                }

                DVD_Menu_VMG_Attributes_AudioAttributes_AppMode = tmpStr;
                DVD_Menu_VMG_Attributes_AudioAttributes_AppModeData = FDVDInfo.Menu_VMG_Attributes.AudioAttributes.AppModeData;
                tmpStr = string.Empty;
                // Menu audio format as a literal, the same names the title methods use.
                switch (FDVDInfo.Menu_VMG_Attributes.AudioAttributes.AudioFormat)
                {
                    case DvdAudioFormat.AC3:
                        {
                            tmpStr = "AC3";
                            break;
                        }
                    case DvdAudioFormat.MPEG1:
                        {
                            tmpStr = "MPEG1";
                            break;
                        }
                    case DvdAudioFormat.MPEG1_DRC:
                        {
                            tmpStr = "MPEG1 DRC";
                            break;
                        }
                    case DvdAudioFormat.MPEG2:
                        {
                            tmpStr = "MPEG2";
                            break;
                        }
                    case DvdAudioFormat.MPEG2_DRC:
                        {
                            tmpStr = "MPEG2 DRC";
                            break;
                        }
                    case DvdAudioFormat.LPCM:
                        {
                            tmpStr = "LPCM";
                            break;
                        }
                    case DvdAudioFormat.DTS:
                        {
                            tmpStr = "DTS";
                            break;
                        }
                    case DvdAudioFormat.SDDS:
                        {
                            tmpStr = "SDDS";
                            break;
                        }
                    case DvdAudioFormat.Other:
                        {
                            tmpStr = "Other";
                            break;
                        }
                }

                DVD_Menu_VMG_Attributes_AudioAttributes_AudioFormat = tmpStr;
                DVD_Menu_VMG_Attributes_AudioAttributes_Language = FDVDInfo.Menu_VMG_Attributes.AudioAttributes.Language;
                // Name of the menu audio language from LanguageFromIndex.
                DVD_Menu_VMG_Attributes_AudioAttributes_LanguageS = MediaInfoNV.LanguageFromIndex(FDVDInfo.Menu_VMG_Attributes.AudioAttributes.Language);
                tmpStr = string.Empty;
                // Menu audio language extension as an English literal.
                switch (FDVDInfo.Menu_VMG_Attributes.AudioAttributes.LanguageExtension)
                {
                    case DvdAudioLangExt.NotSpecified:
                        {
                            tmpStr = "Not specified";
                            break;
                        }
                    case DvdAudioLangExt.Captions:
                        {
                            tmpStr = "Captions";
                            break;
                        }
                    case DvdAudioLangExt.VisuallyImpaired:
                        {
                            tmpStr = "Visually impaired";
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments1:
                        {
                            tmpStr = "Director comments 1";
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments2:
                        {
                            tmpStr = "Director comments 2";
                            break;
                        }
                }

                DVD_Menu_VMG_Attributes_AudioAttributes_LanguageExtension = tmpStr;
                DVD_Menu_VMG_Attributes_AudioAttributes_HasMultichannelInfo = FDVDInfo.Menu_VMG_Attributes.AudioAttributes.fHasMultichannelInfo;
                DVD_Menu_VMG_Attributes_AudioAttributes_Frequency = FDVDInfo.Menu_VMG_Attributes.AudioAttributes.dwFrequency;
                DVD_Menu_VMG_Attributes_AudioAttributes_Quantization = FDVDInfo.Menu_VMG_Attributes.AudioAttributes.bQuantization;
                DVD_Menu_VMG_Attributes_AudioAttributes_NumberOfChannels = FDVDInfo.Menu_VMG_Attributes.AudioAttributes.bNumberOfChannels;
                // Disc values are copied straight from the GetDVDVolumeInfo, GetCurrentUOPS and
                // GetDiscID results.
                DVD_Disc_CurrentUOPS = FDVDInfo.Disc_CurrentUOPS;
                DVD_Disc_ID = FDVDInfo.Disc_ID;
                DVD_Disc_NumOfVolumes = FDVDInfo.Disc_NumOfVolumes;
                DVD_Disc_Volume = FDVDInfo.Disc_Volume;
                tmpStr = string.Empty;
                // Only the two side values have text; any other leaves the property empty.
                switch (FDVDInfo.Disc_DVD_Side)
                {
                    case DvdDiscSide.SideA: // side A
                        {
                            tmpStr = "DVD Side A";
                            break;
                        }
                    case DvdDiscSide.SideB: // side B
                        {
                            tmpStr = "DVD Side B";
                            break;
                        }
                }

                DVD_Disc_DVD_Side = tmpStr;
                DVD_Disc_NumOfTitles = FDVDInfo.Disc_NumOfTitles;
                // Reading indexes 0 and 1 needs Disc_CountryCode to hold two bytes; a shorter
                // array throws and ends the copying here.
                DVD_Disc_CountryCode_Byte0 = FDVDInfo.Disc_CountryCode[0];
                DVD_Disc_CountryCode_Byte1 = FDVDInfo.Disc_CountryCode[1];
                // Decoder capability values come from the structure that ReadDVDInfoMain copied
                // back after GetDecoderCaps.
                DVD_DecoderCaps_AudioCaps = FDVDInfo.DecoderCaps.dwAudioCaps;
                DVD_DecoderCaps_FwdMaxRateVideo = FDVDInfo.DecoderCaps.dFwdMaxRateVideo;
                DVD_DecoderCaps_FwdMaxRateAudio = FDVDInfo.DecoderCaps.dFwdMaxRateAudio;
                DVD_DecoderCaps_FwdMaxRateSP = FDVDInfo.DecoderCaps.dFwdMaxRateSP;
                DVD_DecoderCaps_BwdMaxRateVideo = FDVDInfo.DecoderCaps.dBwdMaxRateVideo;
                DVD_DecoderCaps_BwdMaxRateAudio = FDVDInfo.DecoderCaps.dBwdMaxRateAudio;
                DVD_DecoderCaps_BwdMaxRateSP = FDVDInfo.DecoderCaps.dBwdMaxRateSP;
                DVD_Audio_StreamsCount = FDVDInfo.Audio_StreamsCount;
                DVD_Audio_CurrentStream = FDVDInfo.Audio_CurrentStream;
                DVD_Audio_DefaultAudioLanguage = FDVDInfo.Audio_DefaultAudioLanguage;
                // Copied from FDVDInfo as it stands; this method does not call LanguageFromIndex
                // for it.
                DVD_Audio_DefaultAudioLanguageS = FDVDInfo.Audio_DefaultAudioLanguageS;
                tmpStr = string.Empty;
                // Default audio language extension as an English literal.
                switch (FDVDInfo.Audio_DefaultAudioLanguageExt)
                {
                    case DvdAudioLangExt.NotSpecified:
                        {
                            tmpStr = "Not specified";
                            break;
                        }
                    case DvdAudioLangExt.Captions:
                        {
                            tmpStr = "Captions";
                            break;
                        }
                    case DvdAudioLangExt.VisuallyImpaired:
                        {
                            tmpStr = "Visually impaired";
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments1:
                        {
                            tmpStr = "Director comments 1";
                            break;
                        }
                    case DvdAudioLangExt.DirectorComments2:
                        {
                            tmpStr = "Director comments 2";
                            break;
                        }
                }

                DVD_Audio_DefaultAudioLanguageExt = tmpStr;
                DVD_Subpicture_StreamsCount = FDVDInfo.Subpicture_StreamsCount;
                DVD_Subpicture_CurrentStream = FDVDInfo.Subpicture_CurrentStream;
                // Already negated in ReadDVDInfoMain, so true means the subpicture is not
                // disabled.
                DVD_Subpicture_Enabled = FDVDInfo.Subpicture_Enabled;
                DVD_Subpicture_DefaultLanguage = FDVDInfo.Subpicture_DefaultLanguage;
                DVD_Subpicture_DefaultLanguageS = FDVDInfo.Subpicture_DefaultLanguageS;
                tmpStr = string.Empty;
                // Default subpicture language extension as an English literal for each of the
                // eleven enum cases.
                switch (FDVDInfo.Subpicture_DefaultLanguageExt)
                {
                    case DvdSubPictureLangExt.NotSpecified:
                        {
                            tmpStr = "Not specified";
                            break;
                        }
                    case DvdSubPictureLangExt.CaptionNormal:
                        {
                            tmpStr = "Caption normal";
                            break;
                        }
                    case DvdSubPictureLangExt.CaptionBig:
                        {
                            tmpStr = "Caption big";
                            break;
                        }
                    case DvdSubPictureLangExt.CaptionChildren:
                        {
                            tmpStr = "Caption children";
                            break;
                        }
                    case DvdSubPictureLangExt.CCNormal:
                        {
                            tmpStr = "CC normal";
                            break;
                        }
                    case DvdSubPictureLangExt.CCBig:
                        {
                            tmpStr = "CC big";
                            break;
                        }
                    case DvdSubPictureLangExt.CCChildren:
                        {
                            tmpStr = "CC children";
                            break;
                        }
                    case DvdSubPictureLangExt.Forced:
                        {
                            tmpStr = "Forced";
                            break;
                        }
                    case DvdSubPictureLangExt.DirectorCommentsNormal:
                        {
                            tmpStr = "Director comments normal";
                            break;
                        }
                    case DvdSubPictureLangExt.DirectorCommentsBig:
                        {
                            tmpStr = "Director comments big";
                            break;
                        }
                    case DvdSubPictureLangExt.DirectorCommentsChildren:
                        {
                            tmpStr = "Director comments children";
                            break;
                        }
                }

                DVD_Subpicture_DefaultLanguageExt = tmpStr;
                // Last value copied; reaching it means no earlier step threw.
                DVD_ParentalLevel = FDVDInfo.ParentalLevel;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Entry point for a file, so set Filename first. It clears the three stream lists,
        /// Audio_Streams_AllInOne and the duration caches so nothing carries over from the previous
        /// file, then runs ReadInfoMain. Its boolean result is dropped, so callers check the stream
        /// counts instead.
        /// </summary>
        public void ReadFileInfo()
        {
            try
            {
                FAudioStreams.Clear();
                FSubtitles.Clear();
                FVideoStreams.Clear();
                Audio_Streams_AllInOne = false;
                // Without this reset, a stream of the new file with no duration would borrow the
                // previous file's duration.
                FDefVideoDuration = FDefAudioDuration = string.Empty;
                FDefVideoDurationMSec = FDefAudioDurationMSec = 0;
                FDefVideoDurationDouble = 0;

                ReadInfoMain();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the file named by Filename in four steps: MediaDet streams through FillMediaType,
        /// the splitter pass in ReadAdditionalStreams, filling zero video durations from the
        /// longest audio stream, and FixBitrates. It returns true only when MediaDet opened the
        /// file and reported at least one stream. The later steps still run when it did not, as
        /// long as the file exists. A missing file returns false and leaves the lists as
        /// ReadFileInfo cleared them.
        /// </summary>
        protected bool ReadInfoMain()
        {
            bool res = false;
            // One AMMediaType is reused for every stream. FreeAMMediaType after each FillMediaType
            // releases its format block before the next stream's type fills it.
            AMMediaType mediaType = new AMMediaType();
            IMediaDet mediaDet = null;
            int streamsNumber;
            int i;

            try
            {
                if (File.Exists(Filename))
                {
                    // The container name comes from the extension before any stream is probed.
                    FillFileFormat();

                    mediaDet = new MediaDet() as IMediaDet;

                    // put_Filename opens the file and get_OutputStreams counts its streams; both
                    // must return 0 for the loop to run.
                    if ((mediaDet.put_Filename(Filename) == 0)
                        && (mediaDet.get_OutputStreams(out streamsNumber) == 0))
                    {
                        if (streamsNumber > 0)
                        {
                            for (i = 0; i < streamsNumber; i++)
                            {
                                // A stream whose selection or type query fails is skipped, and
                                // nothing is added for it.
                                if ((mediaDet.put_CurrentStream(i) == 0) && (mediaDet.get_StreamMediaType(mediaType) == 0))
                                {
                                    FillMediaType(mediaType, mediaDet);
                                    DsUtils.FreeAMMediaType(mediaType);
                                }
                            }

                            // mediaDet is released here once its streams are read. When
                            // put_Filename fails, reports zero streams or a read throws, the
                            // finally below releases it.
                            DSHelper.ReleaseCOM(mediaDet);
                            mediaDet = null;

                            res = true;
                        }
                    }

                    // Runs whether or not MediaDet succeeded, using a graph of its own for the
                    // same file.
                    ReadAdditionalStreams(null);

                    // Does all video streams have an Duration?
                    bool AllVideoStreamsHaveDuration = true;

                    // A single video stream at 0 ms is enough to start the fill below.
                    for (i = 0; i < FVideoStreams.Count; i++)
                    {
                        if (FVideoStreams[i].DurationMSec == 0)
                        {
                            AllVideoStreamsHaveDuration = false;
                            break;
                        }
                    }

                    long MaxDurationMS = 0;
                    string MaxDurationST = string.Empty;

                    // Looks for the longest audio duration only when some video stream has none;
                    // audio streams of 60000 and 90000 ms give 90000 and its text.
                    if (AllVideoStreamsHaveDuration == false)
                    {
                        for (i = 0; i < FAudioStreams.Count; i++)
                        {
                            if (FAudioStreams[i].DurationMSec > MaxDurationMS)
                            {
                                MaxDurationMS = FAudioStreams[i].DurationMSec;
                                MaxDurationST = FAudioStreams[i].Duration;
                            }
                        }
                    }

                    // Each video stream still at 0 ms takes that audio duration and a recomputed
                    // frame count, so 90000 ms at 25 fps gives 2250 frames. With no audio duration
                    // the streams stay at 0 and get an empty Duration.
                    if (AllVideoStreamsHaveDuration == false)
                    {
                        for (i = 0; i < FVideoStreams.Count; i++)
                        {
                            if (FVideoStreams[i].DurationMSec == 0)
                            {
                                FVideoStreams[i].DurationMSec = MaxDurationMS;
                                FVideoStreams[i].Duration = MaxDurationST;
                                FVideoStreams[i].FramesCount = (int)(MaxDurationMS / 1000.0 * FVideoStreams[i].FrameRate);
                            }
                        }
                    }

                    // FixBitrates needs the durations set above.
                    FixBitrates();
                }
            }
            catch
            {
            }
            finally
            {
                // Releases the MediaDet when a path above left it set, including a failed open,
                // zero streams or a throw.
                DSHelper.ReleaseCOM(mediaDet);
            }

            return res;
        }

        /// <summary>
        /// Clears every name list, then fills the codec, filter, capture and renderer lists with
        /// friendly names from DsDevice.GetDevicesOfCat, one DirectShow category per list. Names
        /// are kept in enumeration order and duplicates are kept. Because all lists are cleared
        /// first, a throw part way leaves the remaining lists empty rather than holding names from
        /// an earlier call.
        /// </summary>
        public void ReadFilters()
        {
            try
            {
                FList_AudioCodecs.Clear();
                FList_VideoCodecs.Clear();
                FList_DirectShowFilters.Clear();
                FList_AudioCaptureDevices.Clear();
                FList_AudioRenderers.Clear();
                FList_TVTuners.Clear();
                FList_VideoCaptureDevices.Clear();

                // Each category is enumerated separately, and the array is reused for the next
                // one.
                DsDevice[] devs = DsDevice.GetDevicesOfCat(FilterCategory.AudioCompressorCategory);

                foreach (DsDevice t in devs)
                    FList_AudioCodecs.Add(t.FriendlyName);

                devs = DsDevice.GetDevicesOfCat(FilterCategory.VideoCompressorCategory);

                foreach (DsDevice t in devs)
                    FList_VideoCodecs.Add(t.FriendlyName);

                devs = DsDevice.GetDevicesOfCat(FilterCategory.LegacyAmFilterCategory);

                foreach (DsDevice t in devs)
                    FList_DirectShowFilters.Add(t.FriendlyName);

                devs = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice);

                foreach (DsDevice t in devs)
                    FList_AudioCaptureDevices.Add(t.FriendlyName);

                devs = DsDevice.GetDevicesOfCat(FilterCategory.AudioRendererCategory);

                foreach (DsDevice t in devs)
                    FList_AudioRenderers.Add(t.FriendlyName);

                devs = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

                foreach (DsDevice t in devs)
                    FList_VideoCaptureDevices.Add(t.FriendlyName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Formats a count of seconds as hh:mm:ss with at least two digits per part; i is the whole
        /// minutes and j the seconds left over. For 3725 s, i is 62 and j is 5, so the hours are 62
        /// / 60 = 1 and the minutes 62 % 60 = 2, giving "01:02:05".
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        protected static string SecondsToString(int seconds)
        {
            string s;

            try
            {
                int i = (int)(seconds / 60.0);
                int j = seconds - (i * 60);

                // (i / 60.0) > 0 holds for any positive minute count, so every input of a minute
                // or more takes this branch.
                if ((i / 60.0) > 0)
                    s = (i / 60).ToString("00") + ':' + (i % 60).ToString("00") + ':' + j.ToString("00");
                else
                    s = (i).ToString("00" + ':' + j.ToString("00"));
            }
            catch
            {
                s = string.Empty;
            }

            return s;
        }

        /// <summary>
        /// Subtitle entries appended by FillMediaType, including ones whose codec subtype was not
        /// recognized.
        /// </summary>
        public int Text_Streams_Count()
        {
            return FSubtitles.Count;
        }
        /// <summary>
        /// Text accessors have no range check, so an index outside the list throws from the list.
        /// </summary>
        public string Text_Codec(int streamIndex)
        {
            return FSubtitles[streamIndex].Codec;
        }
        public string Text_Language(int streamIndex)
        {
            return FSubtitles[streamIndex].Language;
        }
        public string Text_Name(int streamIndex)
        {
            return FSubtitles[streamIndex].Name;
        }

        /// <summary>
        /// Property page lookup in the video compressor category, with any exception giving false.
        /// </summary>
        public static bool Video_Codec_HasDialog(string codecName, VFPropertyPage pageType)
        {
            try
            {
                return DSHelper.HaveFilterPropertyPage(codecName, FilterCategory.VideoCompressorCategory, pageType);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a video compressor's property page; errors are swallowed.
        /// </summary>
        public static void Video_Codec_ShowDialog(IntPtr parent, string codecName, VFPropertyPage pageType)
        {
            try
            {
                DSHelper.ShowFilterPropertyPage(parent, codecName, FilterCategory.VideoCompressorCategory, pageType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts only video streams whose format type FillMediaType recognized.
        /// </summary>
        public int Video_Streams_Count()
        {
            return FVideoStreams.Count;
        }

        /// <summary>
        /// Video accessors return 0 or an empty string for an index at or past the count. A
        /// negative index is not tested and throws from the list.
        /// </summary>
        public int Video_AspectH(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].AspectH;
            }

            return 0;
        }

        /// <summary>
        /// Either width over height or AspectW over AspectH, depending on the format branch that
        /// filled the entry.
        /// </summary>
        public double Video_AspectRatio(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].AspectRatio;
            }

            return 0;
        }

        /// <summary>
        /// For example "16:9" from the ratio search, or the header's aspect fields as "X:Y"; empty
        /// when the search found no fraction.
        /// </summary>
        public string Video_AspectRatioStr(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].AspectRatioStr;
            }

            return string.Empty;
        }

        public int Video_AspectW(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].AspectW;
            }

            return 0;
        }

        /// <summary>
        /// Header bitrate, or for stream 0 the file-size estimate FixBitrates made when the header
        /// had none.
        /// </summary>
        public double Video_Bitrate(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].Bitrate;
            }

            return 0;
        }

        public string Video_Codec(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].Codec;
            }

            return string.Empty;
        }

        /// <summary>
        /// Text from SecondsToString, borrowed from the cache or from the longest audio stream when
        /// the stream had no length.
        /// </summary>
        public string Video_Duration(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].Duration;
            }

            return string.Empty;
        }

        public long Video_DurationMSec(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].DurationMSec;
            }

            return 0;
        }

        /// <summary>
        /// Raw code text for the stream, before EvalFourCC describes it.
        /// </summary>
        public string Video_FourCC(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].FourCC;
            }

            return string.Empty;
        }

        /// <summary>
        /// From MediaDet when available, else from AvgTimePerFrame; 0 when neither gave a rate.
        /// </summary>
        public double Video_FrameRate(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].FrameRate;
            }

            return 0;
        }

        /// <summary>
        /// Truncated seconds times frame rate, recomputed by ReadInfoMain when the duration came
        /// from audio.
        /// </summary>
        public int Video_FramesCount(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].FramesCount;
            }

            return 0;
        }

        public int Video_Height(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].Height;
            }

            return 0;
        }

        public string Video_MPEGAudioTag(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].MpegAudioTag;
            }

            return string.Empty;
        }

        public int Video_Width(int streamIndex)
        {
            if (streamIndex < FVideoStreams.Count)
            {
                return FVideoStreams[streamIndex].Width;
            }

            return 0;
        }

        /// <summary>
        /// Maps a WAVEFORMATEX format tag to a display name through a fixed table; any tag not
        /// listed gives "Unknown". Decimal and hexadecimal labels are only two ways of writing the
        /// numbers, and some tags share a name, such as 0x215 and 0x216. FillMediaType calls it
        /// with wFormatTag for every WaveEx audio stream.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        protected static string EvalAudioCodec(ushort tag)
        {
            string s;

            try
            {
                switch (tag)
                {
                    case 0: // WAVE_FORMAT_UNKNOWN
                        s = "Microsoft Unknown Wave Format";
                        break;
                    case 1: // WAVE_FORMAT_PCM 
                        s = "Microsoft PCM Format";
                        break;
                    case 2: // MicrosoftADPCM
                        s = "Microsoft ADPCM Format";
                        break;
                    case 3: // IEEE_FLOAT
                        s = "IEEE FLOAT";
                        break;
                    case 4: // VSELP 
                        s = "Compaq Computer VSELP";
                        break;
                    case 5: // IBM_CVSD
                        s = "IBM CVSD";
                        break;
                    case 6: // WAVE_FORMAT_ALAW
                        s = "Microsoft ALAW (CCITT A-Law)";
                        break;
                    case 7: // WAVE_FORMAT_MULAW
                        s = "Microsoft MULAW (CCITT u-Law)";
                        break;
                    case 8: // WAVE_FORMAT_DTS
                        s = "Microsoft DTS";
                        break;
                    case 9: // WAVE_FORMAT_DRM 
                        s = "Microsoft DRM";
                        break;
                    case 16: // OKI_ADPCM 
                        s = "OKI ADPCM";
                        break;
                    case 17: // DVI_ADPCM
                        s = "Intel DVI ADPCM (IMA ADPCM)";
                        break;
                    case 18: // MediaspaceADPCM 
                        s = "Videologic MediaSpace ADPCM";
                        break;
                    case 19: // SierraADPCM 
                        s = "Sierra Semiconductor ADPCM";
                        break;
                    case 20: // G723_ADPCM 
                        s = "Antex Electronics G.723 ADPCM";
                        break;
                    case 21: // DIGISTD 
                        s = "DSP Solutions DigiSTD";
                        break;
                    case 22: // DIGIFIX 
                        s = "DSP Solutions DigiFIX";
                        break;
                    case 23: // DIALOGIC_OKI_ADPC
                        s = "Dialogic OKI ADPCM";
                        break;
                    case 24: // MEDIAVISION_ADPCM 
                        s = "MediaVision ADPCM";
                        break;
                    case 25: // CU_CODEC 
                        s = "Hewlett-Packard CU codec";
                        break;
                    case 32: // YAMAHA_ADPCM 
                        s = "Yamaha ADPCM";
                        break;
                    case 33: // SONARC 
                        s = "Speech Compression SONARC";
                        break;
                    case 34: // DSPGROUP_TRUESPEECH 
                        s = "DSP Group True Speech";
                        break;
                    case 35: // ECHOSC1 
                        s = "Echo Speech EchoSC1";
                        break;
                    case 36: // AUDIOFILE_AF36, 
                        s = "Audiofile AF36";
                        break;
                    case 37: // APTX 
                        s = "Audio Processing Technology APTX";
                        break;
                    case 38: // AUDIOFILE_AF10 
                        s = "AudioFile AF10";
                        break;
                    case 39: // PROSODY_1612 
                        s = "Prosody 1612 codec for CTI Speech Card";
                        break;
                    case 40: // LRC 
                        s = "Merging Technologies S.A. LRC";
                        break;
                    case 48: //WAVE_FORMAT_DOLBY_AC2
                        s = "Dolby Labs AC2";
                        break;
                    case 49: // GSM610
                        s = "Microsoft GSM 6.10";
                        break;
                    case 50: // MSNAUDIO 
                        s = "MSNAudio ";
                        break;
                    case 51: // ANTEX_ADPCME
                        s = "Antex Electronics ADPCME";
                        break;
                    case 52: // CONTROL_RES_VQLPC
                        s = "Control Resources VQLPC";
                        break;
                    case 53: // DIGIREAL
                        s = "DSP Solutions DigiREAL";
                        break;
                    case 54: // DIGIADPCM 
                        s = "DSP Solutions DigiADPCM";
                        break;
                    case 55: // CONTROL_RES_CR10
                        s = "Control Resources CR10";
                        break;
                    case 56: // NMS_VBXADPCM
                        s = "Natural MicroSystems VBXADPCM";
                        break;
                    case 57: // IBM_MULAW_ROLAND_RDAC_IMA 
                        s = "Roland RDAC (Crystal Semiconductor IMA ADPCM)";
                        break;
                    case 58: // ECHOSC3
                        s = "Echo Speech EchoSC3";
                        break;
                    case 59: // WAVE_FORMAT_ROCKWELL_ADPCM
                        s = "Rockwell ADPCM";
                        break;
                    case 60: // WAVEFORMAT_ROCKWELL_DIGITALK 
                        s = "Rockwell Digit LK";
                        break;
                    case 61: // WAVE_FORMAT_XEBEC 
                        s = "Xebec Multimedia Solutions";
                        break;
                    case 64: // ANTEX_ADPCM 
                        s = "Antex Electronics G.721 ADPCM";
                        break;
                    case 65: // ANTEX_G728_CELP
                        s = "Antex Electronics G.728 CELP";
                        break;
                    case 66: // MSG723
                        s = "Microsoft MSG723";
                        break;
                    case 67: // IBM_AVC_ADPCM
                        s = "IBM AVC ADPCM";
                        break;
                    case 80: // WAVE_FORMAT_MPEG
                        s = "MPEG-1 layer 1, 2";
                        break;
                    case 82: // RT24
                        s = "InSoft RT24 (ACM codec is an alternative codec)";
                        break;
                    case 83: // PAC
                        s = "InSoft PAC";
                        break;
                    case 85: // WAVE_FORMAT_MPEGLAYER3
                        s = "MPEG-1 Layer 3 (MP3)";
                        break;
                    case 89: // WAVE_FORMAT_LUCENT_G723
                        s = "Lucent G.723";
                        break;
                    case 96: // WAVE_FORMAT_CIRRUS
                        s = "Cirrus Logic";
                        break;
                    case 97: // ESPCM 
                        s = "ESS Technology ESPCM / Duck DK4 ADPCM";
                        break;
                    case 98: // WAVE_FORMAT_VOXWARE
                        s = "Voxware Metasound / Duck DK3 ADPCM";
                        break;
                    case 99: // WAVE_FORMAT_CANOPUS_ATRAC
                        s = "Canopus Atrac";
                        break;
                    case 100: // WAVE_FORMAT_G726_ADPCM
                        s = "APICOM G.726 ADPCM";
                        break;
                    case 101: // WAVE_FORMAT_G722_ADPCM 
                        s = "APICOM G.722 ADPCM";
                        break;
                    case 102: // WAVE_FORMAT_DSAT
                        s = "Microsoft DSAT";
                        break;
                    case 103: // WAVE_FORMAT_DSAT_DISPLAY
                        s = "Microsoft DSAT Display";
                        break;
                    case 105: // WAVE_FORMAT_VOXWARE_BYTE_ALIGNED
                        s = "Voxware Byte Aligned (bitstream-mode codec)";
                        break;
                    case 112: // WAVE_FORMAT_VOXWARE_AC8 
                        s = "Voxware AC8 (Lernout & Hauspie CELP 4.8 kbps)";
                        break;
                    case 113: // WAVE_FORMAT_VOXWARE_AC10 
                        s = "Voxware AC10 (Lernout & Hauspie CBS 8kbps)";
                        break;
                    case 114: // WAVE_FORMAT_VOXWARE_AC16
                        s = "Voxware AC16 (Lernout & Hauspie CBS 12kbps)";
                        break;
                    case 115: // WAVE_FORMAT_VOXWARE_AC20
                        s = "Voxware AC20 (Lernout & Hauspie CBS 16kbps)";
                        break;
                    case 116: // WAVE_FORMAT_VOXWARE_METAVOICE 
                        s = "Voxware MetaVoice (file and stream oriented)";
                        break;
                    case 117: // WAVE_FORMAT_VOXWARE_METASOUND
                        s = "Voxware MetaSound (file and stream oriented)";
                        break;
                    case 118: // WAVE_FORMAT_VOXWARE_RT29HW 
                        s = "Voxware RT29HW";
                        break;
                    case 119: // WAVE_FORMAT_VOXWARE_VR12 
                        s = "Voxware VR12";
                        break;
                    case 120: // WAVE_FORMAT_VOXWARE_VR18 
                        s = "Voxware VR18";
                        break;
                    case 121: // WAVE_FORMAT_VOXWARE_TQ40
                        s = "Voxware TQ40";
                        break;
                    case 128: // WAVE_FORMAT_SOFTSOUND
                        s = "Softsound";
                        break;
                    case 129: // WAVE_FORMAT_VOXWARE_TQ60 
                        s = "Voxware TQ60";
                        break;
                    case 130: // WAVE_FORMAT_MSRT24
                        s = "Microsoft MSRT24 (ACM codec is an alternative codec)";
                        break;
                    case 131: // WAVE_FORMAT_G729A 
                        s = "AT&T Labs G.729A";
                        break;
                    case 132: // WAVE_FORMAT_MVI_MV12 
                        s = "Motion Pixels MVI MV12";
                        break;
                    case 133: // WAVE_FORMAT_DF_G726 
                        s = "DataFusion Systems G.726";
                        break;
                    case 134: // WAVE_FORMAT_DF_GSM610
                        s = "DataFusion Systems GSM610";
                        break;
                    case 136: // WAVE_FORMAT_ISIAUDIO
                        s = "Iterated Systems ISIAudio";
                        break;
                    case 137: // WAVE_FORMAT_ONLIVE 
                        s = "Onlive";
                        break;
                    case 145: // WAVE_FORMAT_SBC24 
                        s = "Siemens Business Communications SBC24";
                        break;
                    case 146: // WAVE_FORMAT_DOLBY_AC3_SPDIF 
                        s = "Sonic Foundry Dolby AC3 SPDIF";
                        break;
                    case 147: // WAVE_FORMAT_MEDIASONIC_G723
                        s = "MediaSonic G.723";
                        break;
                    case 148: // WAVE_FORMAT_PROSODY_8KBPS 
                        s = "Aculab PLC Prosody 8KBPS";
                        break;
                    case 151: // WAVE_FORMAT_ZYXEL_ADPCM
                        s = "ZyXEL ADPCM";
                        break;
                    case 152: // WAVE_FORMAT_PHILIPS_LPCBB 
                        s = "Philips LPCBB";
                        break;
                    case 153: // WAVE_FORMAT_PACKED
                        s = "Studer Professional Audio AG Packed";
                        break;
                    case 160: // WAVE_FORMAT_MALDEN_PHONYTALK 
                        s = "Malden Electronics PHONYTALK";
                        break;
                    case 0xFF: //AAC
                        s = "AAC";
                        break;
                    case 0x100: // Rhetorex ADPCM
                        s = "Rhetorex ADPCM";
                        break;
                    case 0x101: // IBM mu-law
                        s = "IBM mu-law / BeCubed Software IRAT";
                        break;
                    case 0x102: // IBM A-law
                        s = "IBM A-law";
                        break;
                    case 0x103: // IBM AVC Adaptive Differential Pulse Code Modulation (ADPCM)
                        s = "IBM AVC ADPCM";
                        break;
                    case 0x111: // Vivo G.723
                        s = "Vivo G.723";
                        break;
                    case 0x112: // Vivo Siren
                        s = "Vivo Siren";
                        break;
                    case 0x123: // Digital G.723
                        s = "Digital G.723";
                        break;
                    case 0x125: // Sanyo LD ADPCM 
                        s = "Sanyo LD ADPCM";
                        break;
                    case 0x130: // Sipro Lab Telecom ACELP NET
                        s = "Sipro Lab Telecom ACELP.net";
                        break;
                    case 0x131: // Sipro Lab Telecom ACELP 4800
                        s = "Sipro Lab Telecom ACELP.4800";
                        break;
                    case 0x132: // Sipro Lab Telecom ACELP 8V3
                        s = "Sipro Lab Telecom ACELP.8V3";
                        break;
                    case 0x133: // Sipro Lab Telecom ACELP G.729
                        s = "Sipro Lab Telecom ACELP.G.729";
                        break;
                    case 0x134: // Sipro Lab Telecom ACELP G.729A
                        s = "Sipro Lab Telecom ACELP.G.729A";
                        break;
                    case 0x135: // Sipro Lab Telecom ACELP KELVIN
                        s = "Sipro Lab Telecom ACELP.KELVIN";
                        break;
                    case 0x140: // Dictaphone G.726 ADPCM
                        s = "Dictaphone G.726 ADPCM";
                        break;
                    case 0x150: // Qualcomm PUREVOICE
                        s = "Qualcomm PureVoice";
                        break;
                    case 0x151: // Qualcomm HALFRATE
                        s = "Qualcomm HalfRate";
                        break;
                    case 0x155: // Ring Zero Systems TUBGSM
                        s = "Ring Zero Systems TUB GSM";
                        break;
                    case 0x160: // Windows Media Audio
                        s = "Windows Media Audio V1";
                        break;
                    case 0x161: // Windows Media Audio Pro
                        s = "Windows Media Audio 7/8/9";
                        break;
                    case 0x162: // Windows Media Audio Pro over S/PDIF
                        s = "Windows Media Audio Professional V9";
                        break;
                    case 0x163: // Windows Media Audio Lossless V9
                        s = "Windows Media Audio Lossless V9";
                        break;
                    case 0x170: // UNISYS_NAP_ADPCM
                        s = "UNISYS NAP ADPCM";
                        break;
                    case 0x171: // UNISYS_NAP_ULAW 
                        s = "UNISYS NAP ULAW";
                        break;
                    case 0x172: // UNISYS_NAP_ALAW
                        s = "UNISYS NAP ALAW";
                        break;
                    case 0x173: // UNISYS_NAP_16K
                        s = "UNISYS NAP 16K";
                        break;
                    case 0x200: // Creative Labs ADPCM
                        s = "Creative Labs ADPCM";
                        break;
                    case 0x202: // Creative Labs FASTSPEECH8
                        s = "Creative Labs FastSpeech8";
                        break;
                    case 0x203: // Creative Labs FASTSPEECH10
                        s = "Creative Labs FastSpeech10";
                        break;
                    case 0x210: // UHER ADPCM
                        s = "UHER Informatic ADPCM";
                        break;
                    case 0x215: // Ulead DV
                        s = "Ulead DV ACM";
                        break;
                    case 0x216: // Ulead DV
                        s = "Ulead DV ACM";
                        break;
                    case 0x220: // Quarterdeck
                        s = "Quarterdeck";
                        break;
                    case 0x230: // I-link Worldwide
                        s = "-link Worldwide ILINK VC";
                        break;
                    case 0x240: // Aureal Semiconductor RAW SPORT
                        s = "Aureal Semiconductor RAW SPORT";
                        break;
                    case 0x241: // ESS Technologies ESST AC3 codec
                        s = "ESST AC3";
                        break;
                    case 0x250: // Interactive Products HSX
                        s = "Interactive Products HSX";
                        break;
                    case 0x251: // Interactive Products RPELP
                        s = "Interactive Products RPELP";
                        break;
                    case 0x260: // Consistent Software Conceal
                        s = "Consistent Software CS2";
                        break;
                    case 0x270: // Sony ATRAC
                        s = "Sony ATRAC";
                        break;
                    case 0x300: // Fujitsu codec
                        s = "Fujitsu FM TOWNS SND";
                        break;
                    case 0x400: // DDD codec
                        s = "BTV Digital (Brooktree digital audio format)";
                        break;
                    case 0x401: // Intel Corporation
                        s = "Intel Music Coder (IMC)";
                        break;
                    case 0x402: // Intel Corporation
                        s = "Ligos Indeo Audio";
                        break;
                    case 0x450: // QDesign Corporation
                        s = "QDesign Music";
                        break;
                    case 0x501: // On2, Inc.
                        s = "On2 Audio for Video Codec";
                        break;
                    case 0x680: // AT&T Labs VMDPCM
                        s = "AT&T Labs VME VMPCM";
                        break;
                    case 0x681: // AT&T Labs TPC
                        s = "AT&T Labs TPC";
                        break;
                    case 0x700: // WAVE_FORMAT_YMPEG_ALPHA
                        s = "YMPEG Alpha (dummy for MPEG-2 compressor)";
                        break;
                    case 0x8AE: //ClearJump LiteWave
                        s = "ClearJump LiteWave";
                        break;
                    case 0x1000: // Olivetti GSM 
                        s = "Olivetti GSM";
                        break;
                    case 0x1001: // Olivetti ADPCM
                        s = "Olivetti ADPCM";
                        break;
                    case 0x1002: // Olivetti CELP
                        s = "Olivetti CELP";
                        break;
                    case 0x1003: // Olivetti SBC 
                        s = "Olivetti SBC";
                        break;
                    case 0x1004: // Olivetti OPR
                        s = "Olivetti OPR";
                        break;
                    case 0x1100: // Lernout & Hauspie LH CODEC
                        s = "Lernout & Hauspie codec";
                        break;
                    case 0x1101: // Lernout & Hauspie CELP codec
                        s = "Lernout & Hauspie CELP codec";
                        break;
                    case 0x1102: // Lernout & Hauspie SBC codec
                        s = "Lernout & Hauspie SBC codec";
                        break;
                    case 0x1103: // Lernout & Hauspie SBC codec
                        s = "Lernout & Hauspie SBC codec";
                        break;
                    case 0x1104: // Lernout & Hauspie SBC codec
                        s = "Lernout & Hauspie SBC codec";
                        break;
                    case 0x1400: // Norris
                        s = "Norris Communication";
                        break;
                    case 0x1401: // AT&T ISIAUDIO
                        s = "AT&T Labs ISIAudio";
                        break;
                    case 0x1500: // AT&T SOUNDSPACE MUSICOMPRESS
                        s = "AT&T Labs Soundspace Music Compression";
                        break;
                    case 0x181C: // VoxWare
                        s = "VoxWare RT24 speech codec";
                        break;
                    case 0x181E: // Lucent elemedia
                        s = "Lucent elemedia AX24000P Music codec";
                        break;
                    case 0x1C07: // Lucent SX8300P
                        s = "Lucent SX8300P speech codec";
                        break;
                    case 0x1C0C: // Lucent SX5363S
                        s = "Lucent SX5363S G.723 compliant codec";
                        break;
                    case 0x1F03: // CUSeeMe DigiTalk (ex-Rocwell)
                        s = "CUseeMe DigiTalk (ex-Rocwell)";
                        break;
                    case 0x1FC4: // NCT Soft ALF2CD 
                        s = "NCT Soft ALF2CD ACM";
                        break;
                    case 0x2000: // Dolby AC3 / FAST Multimedia AG DVM
                        s = "Dolby AC3 / FAST Multimedia AG DVM";
                        break;
                    case 0x2001: // Dolby DTS
                        s = "Dolby DTS (Digital Theater System)";
                        break;
                    case 0x2002: // RealAudio 1 / 2 14.4
                        s = "RealAudio 1 / 2 14.4";
                        break;
                    case 0x2003: // RealAudio 1 / 2 28.8
                        s = "RealAudio 1 / 2 28.8";
                        break;
                    case 0x2004: // RealAudio G2 / 8 Cook (low bitrate)
                        s = "RealAudio G2 / 8 Cook (low bitrate)";
                        break;
                    case 0x2005: // RealAudio 3 / 4 / 5 Music (DNET)
                        s = "RealAudio 3 / 4 / 5 Music (DNET)";
                        break;
                    case 0x2006: // RealAudio 10 AAC (RAAC)
                        s = "RealAudio 10 AAC (RAAC)";
                        break;
                    case 0x2007: // RealAudio 10 AAC+ (RACP)
                        s = "RealAudio 10 AAC+ (RACP)";
                        break;
                    case 0x3313: // makeAVIS
                        s = "makeAVIS (ffvfw fake AVI sound from AviSynth scripts)";
                        break;
                    case 0x4143: // Divio
                        s = "Divio MPEG-4 AAC audio";
                        break;
                    case 0x434C: // LEAD Speech codec
                        s = "LEAD Speech";
                        break;
                    case 0x564c: // LEAD Vorbis codec
                        s = "LEAD Vorbis";
                        break;
                    case 0x674f: // Xiph.org vorbis_acm codec
                        s = "Ogg Vorbis (mode 1)";
                        break;
                    case 0x6750: // Xiph.org vorbis_acm codec
                        s = "Ogg Vorbis (mode 2)";
                        break;
                    case 0x6751: // Xiph.org vorbis_acm codec
                        s = "Ogg Vorbis (mode 3)";
                        break;
                    case 0x676f: // Xiph.org vorbis_acm codec
                        s = "Ogg Vorbis (mode 1+)";
                        break;
                    case 0x6770: // Xiph.org vorbis_acm codec
                        s = "Ogg Vorbis (mode 2+)";
                        break;
                    case 0x6771: // Xiph.org vorbis_acm codec
                        s = "Ogg Vorbis (mode 3+)";
                        break;
                    case 0x7A21:  // GSM-AMR
                        s = "GSM-AMR (CBR, no SID)";
                        break;
                    case 0x7A22:  // GSM-AMR
                        s = "GSM-AMR (VBR, including SID)";
                        break;
                    case 0xDFAC: // DebugMode FrameServer
                        s = "DebugMode SonicFoundry Vegas FrameServer ACM Codec";
                        break;
                    case 0xF1AC: //Free Lossless Audio Codec
                        s = "Free Lossless Audio Codec FLAC";
                        break;
                    case 0xFFFE: // WAVE_FORMAT_EXTENSIBLE
                        s = "Extensible wave format";
                        break;
                    case 0xFFFF: // WAVE_FORMAT_DEVELOPMENT
                        s = "In Development / Unregistered";
                        break;
                    // Any tag outside the table, including values between listed ones, gives
                    // "Unknown".
                    default:
                        s = "Unknown";
                        break;
                }
            }
            catch
            {
                s = string.Empty;
            }

            return s;
        }

        /// <summary>
        /// Describes a video compression code by looking it up in a fixed table. A null or empty
        /// code and any unlisted code give "Unknown Codec". FillMediaType calls it with the code
        /// text of each video header.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        protected static string EvalFourCC(string srcFourCC)
        {
            if (!string.IsNullOrEmpty(srcFourCC))
            {
                // Lowercasing with the invariant culture makes "XVID" and "xvid" match the same
                // case.
                string fourCC = srcFourCC.ToLowerInvariant();

                // Matching is on the whole string, so "rle " and "rvx " need their trailing space,
                // and three-character keys such as "dib" and "raw" match only a three-character
                // input.
                switch (fourCC)
                {
                    case "3iv1":
                        return "MPEG4-based codec 3ivx V1";
                    case "3iv2":
                        return "MPEG4-based codec 3ivx V2";
                    case "3iv0":
                        return "MPEG4-based codec 3ivx";
                    case "3ivd":
                        return "FFmpeg DivX ;-) (MS MPEG-4 v3)";
                    case "3ivx":
                        return "MPEG4-based codec 3ivx";
                    case "aasc":
                        return "Autodesk Animator RLE";
                    case "aas4":
                        return "Autodesk Animator RLE";
                    case "abyr":
                        return "Kensington codec";
                    case "adv1":
                        return "Loronix WaveCodec (used in various CCTV products)";
                    case "advj":
                        return "Avid M-JPEG Avid Technology Also known as AVRn";
                    case "aem1":
                        return "Array VideoONE MPEG1-I Capture";
                    case "afl1":
                        return "Autodesk Animator FLI (256 color)";
                    case "aflc":
                        return "Autodesk Animator FLC (256 color)";
                    case "ampg":
                        return "Array VideoONE MPEG";
                    case "anim":
                        return "Intel RDX";
                    case "ap41":
                        return "AngelPotion Definitive (hack MS MP43)";
                    case "asv1":
                        return "ASUS Video";
                    case "asv2":
                        return "ASUS Video 2";
                    case "asvx":
                        return "ASUS Video 2.0";
                    case "aur2":
                        return "Aura 2 - YUV 422";
                    case "aura":
                        return "Aura 1 - YUV 411";
                    case "avrn":
                        return "Avid M-JPEG";
                    case "azpr":
                        return "Quicktime Apple Video";
                    case "bink":
                        return "Bink Video (RAD Game Tools)";
                    case "bitm":
                        return "Microsoft H.261";
                    case "blz0":
                        return "FFmpeg MPEG-4";
                    case "bt20":
                        return "Conexant ProSummer MediaStream";
                    case "btcv":
                        return "Conexant Composite Video";
                    case "btvc":
                        return "Conexant Composite Video";
                    case "bw10":
                        return "Data Translation Broadway MPEG Capture/Compression";
                    case "cc12":
                        return "Intel YUV12";
                    case "cdvc":
                        return "Canopus DV Codec";
                    case "cfcc":
                        return "Conkrete DPS Perception Motion JPEG";
                    case "cgdi":
                        return "Camcorder Video (MS Office 97)";
                    case "cham":
                        return "WinNow Caviara Champagne";
                    case "cjpg":
                        return "Creative Video Blaster Webcam Go JPEG";
                    case "cljr":
                        return "Cirrus Logic YUV 4:1:1";
                    case "clpl":
                        return "Format similar to YV12 but including a level of indirection";
                    case "cmyk":
                        return "Uncompressed CMYK";
                    case "col0":
                        return "FFmpeg DivX ;-) (MS MPEG-4 v3)";
                    case "col1":
                        return "FFmpeg DivX ;-) (MS MPEG-4 v3)";
                    case "cpla":
                        return "Weitek YUV 4:2:0 Planar";
                    case "cram":
                        return "Microsoft Video 1";
                    case "cvid":
                        return "Cinepak by Radius YUV 4:2:2";
                    case "cwlt":
                        return "Microsoft Color WLT DIB";
                    case "cyuv":
                        return "Creative Labs YUV 4:2:2";
                    case "cyuy":
                        return "ATI Technologies YUV";
                    case "d261":
                        return "Intel H.261";
                    case "d263":
                        return "Intel H.263";
                    case "dcam":
                        return "Pinnacle DV25 Codec";
                    case "dib":
                        return "Full Frames (Uncompressed)";
                    case "div1":
                        return "FFmpeg-4 V1 (hacked MS MPEG-4 V1)";
                    case "div2":
                        return "MS MPEG-4 V2";
                    case "div3":
                        return "DivX Low Motion";
                    case "div4":
                        return "DivX Fast Motion";
                    case "div5":
                        return "DivX 5";
                    case "div6":
                        return "DivX 6";
                    case "divx":
                        return "DivX";
                    case "dmb1":
                        return "Matrox Rainbow Runner hardware compression (Motion JPEG)";
                    case "dmb2":
                        return "Motion JPEG codec used by Paradigm";
                    case "dp02":
                        return "DynaPel MPEG-4";
                    case "dps0":
                        return "DPS Reality Motion JPEG";
                    case "dpsc":
                        return "DPS PAR Motion JPEG";
                    case "drwx":
                        return "Pinnacle DV25 Codec";
                    case "dsvd":
                        return "Microsoft DirectShow DV";
                    case "duck":
                        return "True Motion";
                    case "dv25":
                        return "Matrox DVCPRO codec";
                    case "dv50":
                        return "Matrox DVCPRO50 codec";
                    case "dvc":
                        return "MainConcept DV Codec";
                    case "dvcp":
                        return "Sony Digital Video (DV)";
                    case "dvcs":
                        return "MainConcept DV Codec";
                    case "dve2":
                        return "InSoft DVE-2 Videoconferencing Codec";
                    case "dvhd":
                        return "HD DV";
                    case "dvma":
                        return "Darim Vision DVMPEG (dummy for MPEG compressor)";
                    case "dvsd":
                        return "Sony Digital Video";
                    case "dvsl":
                        return "DV compressed in SD (SDL)";
                    case "dvx1":
                        return "Lucent DVX1000SP Video Decoder";
                    case "dvx2":
                        return "Lucent DVX2000S Video Decoder";
                    case "dvx3":
                        return "Lucent DVX3000S Video Decoder";
                    case "dx50":
                        return "DivX 5.0 codec";
                    case "dxtn":
                        return "DirectX Texture";
                    case "dxt1":
                        return "DirectX Compressed Texture (1bit alpha channel)";
                    case "dxt2":
                        return "DirectX Compressed Texture";
                    case "dxt3":
                        return "DirectX Compressed Texture (4bit alpha channel)";
                    case "dxt4":
                        return "DirectX Compressed Texture";
                    case "dxt5":
                        return "DirectX Compressed Texture (3bit alpha channel with interpolation)";
                    case "dxtc":
                        return "DirectX Texture Compression";
                    case "elk0":
                        return "Elsa graphics card codec";
                    case "ekq0":
                        return "Elsa graphics card quick codec";
                    case "em2v":
                        return "Etymonix MPEG-2 I-frame";
                    case "escp":
                        return "Eidos Technologies Escape codec";
                    case "etv1":
                        return "eTreppid Video Codec";
                    case "etv2":
                        return "eTreppid Video Codec";
                    case "etvc":
                        return "eTreppid Video Codec";
                    case "flic":
                        return "Autodesk FLI/FLC Animation";
                    case "fljp":
                        return "Field Encoded M-JPEG";
                    case "frwa":
                        return "Darim Vision Forward Motion JPEG with Alpha-channel";
                    case "frwd":
                        return "Darim Vision Forward Motion JPEG";
                    case "frwt":
                        return "Darim Vision Forward Motion JPEG";
                    case "frwu":
                        return "Darim Vision Forward Uncompressed";
                    case "fvf1":
                        return "Iterated Systems Fractal Video Frame";
                    case "fvfw":
                        return "ff MPEG-4 based on XviD codec";
                    case "gepj":
                        return "White Pine (ex Paradigm Matrix) Motion JPEG Codec";
                    case "glzw":
                        return "Motion LZW by gabest";
                    case "gpeg":
                        return "Motion JPEG by gabest";
                    case "gpjm":
                        return "Microsoft Grayscale WLT DIB";
                    case "grey":
                        return "Apparently a duplicate of Y800";
                    case "gwlt":
                        return "Microsoft Grayscale WLT DIB";
                    case "h260":
                        return "Intel ITU H.260";
                    case "h261":
                        return "Intel ITU H.261";
                    case "h262":
                        return "Intel ITU H.262";
                    case "h263":
                        return "Intel ITU H.263";
                    case "h264":
                        return "Intel ITU H.264";
                    case "h265":
                        return "Intel ITU H.265";
                    case "h266":
                        return "Intel ITU H.266";
                    case "h267":
                        return "Intel ITU H.267";
                    case "h268":
                        return "Intel ITU H.268";
                    case "h269":
                        return "Intel ITU H.263 for POTS-based videoconferencing";
                    case "hfyu":
                        return "Huffman YUV/RGB Lossless";
                    case "hmcr":
                        return "Rendition Motion Compensation Format";
                    case "hmrr":
                        return "Rendition Motion Compensation Format";
                    case "i263":
                        return "Intel H.263";
                    case "i420":
                        return "Intel Indeo 4 H.263";
                    case "ian":
                        return "Indeo 4 (RDX) Codec";
                    case "iclb":
                        return "InSoft CellB Videoconferencing Codec";
                    case "if09":
                        return "Microsoft H.261";
                    case "igor":
                        return "Power DVD";
                    case "ijpg":
                        return "Intergraph JPEG";
                    case "ilvc":
                        return "Intel Layered Video";
                    case "imc1":
                        return "As YV12, except the U and V planes each have the same stride as the Y plane";
                    case "imc2":
                        return "Similar to IMC1, except that the U and V lines are interleaved at half stride boundaries";
                    case "imc3":
                        return "As IMC1, except that U and V are swapped";
                    case "imc4":
                        return "As IMC2, except that U and V are swapped";
                    case "ilvr":
                        return "ITU H.263+ Codec";
                    case "ipdv":
                        return "Giga AVI DV Codec";
                    case "ir21":
                        return "Intel Indeo 2.1";
                    case "iraw":
                        return "Intel Uncompressed UYUV";
                    case "iuyv":
                        return "Interlaced version of UYVY (line order 0,2,4) 1,3,5 etc)";
                    case "iv30":
                        return "Intel Indeo 3";
                    case "iv31":
                        return "Intel Indeo 3.1";
                    case "iv32":
                        return "Intel Indeo 3.2";
                    case "iv33":
                        return "Intel Indeo 3.3";
                    case "iv34":
                        return "Intel Indeo 3.4";
                    case "iv35":
                        return "Intel Indeo 3.5";
                    case "iv36":
                        return "Intel Indeo 3.6";
                    case "iv37":
                        return "Intel Indeo 3.7";
                    case "iv38":
                        return "Intel Indeo 3.8";
                    case "iv39":
                        return "Intel Indeo 3.9";
                    case "iv40":
                        return "Intel Indeo 4.0 Interactive";
                    case "iv41":
                        return "Intel Indeo 4.1 Interactive";
                    case "iv42":
                        return "Intel Indeo 4.2 Interactive";
                    case "iv43":
                        return "Intel Indeo 4.3 Interactive";
                    case "iv44":
                        return "Intel Indeo 4.4 Interactive";
                    case "iv45":
                        return "Intel Indeo 4.5 Interactive";
                    case "iv46":
                        return "Intel Indeo 4.6 Interactive";
                    case "iv47":
                        return "Intel Indeo 4.7 Interactive";
                    case "iv48":
                        return "Intel Indeo 4.8 Interactive";
                    case "iv49":
                        return "Intel Indeo 4.9 Interactive";
                    case "iv50":
                        return "Intel Indeo 5.0 Interactive";
                    case "jbyr":
                        return "Kensington Video Codec";
                    case "jfif":
                        return "Motion JPEG (FFmpeg)";
                    case "jpeg":
                        return "MS Jpeg Still";
                    case "jpgl":
                        return "DIVIO JPEG Light for WebCams (Pegasus Lossless JPEG)";
                    case "kmvc":
                        return "Karl Morton Video Codec";
                    case "l261":
                        return "Lead Technologies H.261";
                    case "l263":
                        return "Lead Technologies H.263";
                    case "lcmw":
                        return "Lead Technologies Motion CMW Codec";
                    case "lead":
                        return "Lead Video Codec";
                    case "lgry":
                        return "Lead Technologies Grayscale Image";
                    case "ljpg":
                        return "LEAD Motion JPEG Codec";
                    case "lsvm":
                        return "Vianet Lighting Strike Vmail (Streaming)";
                    case "lzo1":
                        return "LZO compressed (lossless codec)";
                    case "m261":
                        return "MS H.261";
                    case "m263":
                        return "MS H.263";
                    case "m4s2":
                        return "MS ISO MPEG4 V2";
                    case "mc12":
                        return "ATI Motion Compensation";
                    case "mc24":
                        return "MainConcept Motion JPEG Codec";
                    case "mcam":
                        return "ATI Motion Compensation";
                    case "mdvd":
                        return "Alex MicroDVD Video (hacked MS MPEG-4)";
                    case "mj2c":
                        return "Morgan Multimedia JPEG2000 Compression";
                    case "mjpa":
                        return "Pinnacle Motion JPEG with Alpha-channel";
                    case "mjpb":
                        return "Motion JPEG codec";
                    case "mjpg":
                        return "Motion JPEG";
                    case "mmes":
                        return "Matrox MPEG-2 ES";
                    case "mp2a":
                        return "MPEG2 Audio";
                    case "mp2t":
                        return "MPEG2 Transport";
                    case "mp2v":
                        return "MPEG2 Video";
                    case "mp42":
                        return "MS MPEG-4";
                    case "mp43":
                        return "MS MPEG-4";
                    case "mp4a":
                        return "MPEG4 Audio";
                    case "mp4t":
                        return "MPEG4 Transport";
                    case "mp4v":
                        return "MPEG4 Video";
                    case "mp4s":
                        return "MS MPEG-4";
                    case "mpeg":
                        return "MPEG";
                    case "mpg4":
                        return "MS MPEG-4";
                    case "mpgi":
                        return "Sigma Designs Editable MPEG";
                    case "mpng":
                        return "Motion PNG codec";
                    case "mrca":
                        return "FAST Multimedia MR Codec";
                    case "mrle":
                        return "Microsoft Run Length Encoding";
                    case "mss1":
                        return "Windows Screen Video";
                    case "mss2":
                        return "Windows Media 9";
                    case "msvc":
                        return "Microsoft Video 1";
                    case "mszh":
                        return "Lossless codec (ZIP compression)";
                    case "mtga":
                        return "Motion TGA images (24, 32 bpp)";
                    case "mtx1":
                        return "Matrox MJPEG Codec";
                    case "mtx2":
                        return "Matrox MJPEG Codec";
                    case "mtx3":
                        return "Matrox MJPEG Codec";
                    case "mtx4":
                        return "Matrox MJPEG Codec";
                    case "mtx5":
                        return "Matrox MJPEG Codec";
                    case "mtx6":
                        return "Matrox MJPEG Codec";
                    case "mtx7":
                        return "Matrox MJPEG Codec";
                    case "mtx8":
                        return "Matrox MJPEG Codec";
                    case "mtx9":
                        return "Matrox MJPEG Codec";
                    case "mwv1":
                        return "Aware Motion Wavelets";
                    case "navi":
                        return "nAVI video codec (hacked MS MPEG-4)";
                    case "ntn1":
                        return "Nogatech Video Compression 1";
                    case "nhvu":
                        return "NVidia Texture Format (GEForce 3)";
                    case "nt00":
                        return "NewTek LigtWave HDTV YUV with Alpha-channel";
                    case "nuv1":
                        return "NuppelVideo";
                    case "nv12":
                        return "8-bit Y plane followed by an interleaved U/V plane with 2x2 subsampling";
                    case "nv21":
                        return "As NV12 with U and V reversed in the interleaved plane";
                    case "nvds":
                        return "Nvidia Texture Format";
                    case "nvhs":
                        return "NVidia Texture Format (GEForce 3)";
                    case "nvvu":
                        return "nVidia Texture Compression Format";
                    case "nvs0":
                        return "nVidia Texture Compression Format";
                    case "nvs1":
                        return "Nvidia Texture Compression Format";
                    case "nvs2":
                        return "Nvidia Texture Compression Format";
                    case "nvs3":
                        return "Nvidia Texture Compression Format";
                    case "nvs4":
                        return "Nvidia Texture Compression Format";
                    case "nvs5":
                        return "Nvidia Texture Compression Format";
                    case "nvt0":
                        return "Nvidia Texture Compression Format";
                    case "nvt1":
                        return "Nvidia Texture Compression Format";
                    case "nvt2":
                        return "Nvidia Texture Compression Format";
                    case "nvt3":
                        return "Nvidia Texture Compression Format";
                    case "nvt4":
                        return "Nvidia Texture Compression Format";
                    case "nvt5":
                        return "Nvidia Texture Compression Format";
                    case "pdvc":
                        return "Panasonic DV codec";
                    case "pgvv":
                        return "Radius Video Vision Telecast (adaptive JPEG)";
                    case "phmo":
                        return "IBM Photomotion";
                    case "pim1":
                        return "Pegasus Imaging MPEG-1 codec";
                    case "pim2":
                        return "Pegasus Imaging Codec";
                    case "pimj":
                        return "Pegasus Imaging PICvideo Lossless JPEG";
                    case "pixl":
                        return "MiroVideo XL (Motion JPEG)";
                    case "pvez":
                        return "Horizons Technology PowerEZ codec";
                    case "pvmm":
                        return "PacketVideo Corporation MPEG-4";
                    case "pvw2":
                        return "Pegasus Wavelet Compression";
                    case "qpeg":
                        return "Q-Team QPEG 1.1";
                    case "qpeq":
                        return "Q-Team QPEG 1.1";
                    case "raw":
                        return "Full Frames (Uncompressed)";
                    case "rgb":
                        return "Full Frames (Uncompressed)";
                    case "rgbt":
                        return "Conexant 32Bit";
                    case "rle ":
                        return "Run Length Encoded";
                    case "rle4":
                        return "Run Length Encoded 4bpp";
                    case "rle8":
                        return "Run Length Encoded 8bpp";
                    case "rmp4":
                        return "Sigma MPEG-4 AS";
                    case "rt21":
                        return "Intel RealTime 2.1";
                    case "rv20":
                        return "Real Video G2";
                    case "rv30":
                        return "Real Video 8";
                    case "rvx ":
                        return "Intel RDX";
                    case "s422":
                        return "VideoCap C210 YUV";
                    case "san3":
                        return "Direct DivX 3.11a Copy";
                    case "sdcc":
                        return "Sun Digital Camera";
                    case "sfmc":
                        return "CrystalNet Surface Fitting";
                    case "smsc":
                        return "Radius Proprietary";
                    case "smsd":
                        return "Radius Proprietary";
                    case "smsv":
                        return "WorldConnect Wavelet";
                    case "sp53":
                        return "SunPlus Aiptek MegaCam Codec";
                    case "sp54":
                        return "SunPlus Aiptek MegaCam Codec";
                    case "sp55":
                        return "SunPlus Aiptek MegaCam Codec";
                    case "sp56":
                        return "SunPlus Aiptek MegaCam Codec";
                    case "sp57":
                        return "SunPlus Aiptek MegaCam Codec";
                    case "sp58":
                        return "SunPlus Aiptek MegaCam Codec";
                    case "spig":
                        return "Radius Spigot";
                    case "splc":
                        return "Splash Studios ACM Audio Codec";
                    case "sqz2":
                        return "Microsoft VXTreme Video Codec V2";
                    case "sv10":
                        return "Sorenson Media Video R1";
                    case "stva":
                        return "ST CMOS Imager Data (Bayer)";
                    case "stvb":
                        return "ST CMOS Imager Data (Nudged Bayer)";
                    case "stvc":
                        return "ST CMOS Imager Data (Bunched)";
                    case "stvx":
                        return "ST CMOS Imager Data (Extended)";
                    case "stvy":
                        return "ST CMOS Imager Data (Extended with Correction Data)";
                    case "svq1":
                        return "Sorenson Video (Apple Quicktime 3)";
                    case "svq3":
                        return "Sorenson Video 3 (Apple Quicktime 5)";
                    case "swc1":
                        return "MainConcept Motion JPEG Codec";
                    case "tim2":
                        return "Pinnacle DVI";
                    case "tlms":
                        return "TeraLogic Motion Infraframe Codec A";
                    case "tlst":
                        return "TeraLogic Motion Infraframe Codec B";
                    case "tm20":
                        return "Duck TrueMotion 2.0";
                    case "tm2a":
                        return "Duck TrueMotion Archiver 2.0";
                    case "tm2x":
                        return "TrueMotion 2X";
                    case "tmic":
                        return "TeraLogic Motion Intraframe Codec 2";
                    case "tmot":
                        return "TrueMotion Video Compression";
                    case "tr20":
                        return "Duck TrueMotion RT 2.0";
                    case "tscc":
                        return "TechSmith Screen Capture Codec";
                    case "tv10":
                        return "Tecomac Low-Bit Rate Codec";
                    case "tvjp":
                        return "TrueVision Field Encoded Motion JPEG (Targa emulation)";
                    case "tvmj":
                        return "TrueVision Field Encoded Motion JPEG (Targa emulation)";
                    case "ty2c":
                        return "Trident Decompression Driver";
                    case "ty2n":
                        return "Trident Decompression Driver";
                    case "ty0n":
                        return "Trident Decompression Driver";
                    case "ucod":
                        return "ClearVideo (fractal compression-based codec)";
                    case "ulti":
                        return "IBM Corp. Ultimotion";
                    case "v261":
                        return "Lucent VX2000S";
                    case "v655":
                        return "Vitec YUV 4:2:2";
                    case "vcr1":
                        return "ATI VCR 1.0";
                    case "vcr2":
                        return "ATI VCR 2.0";
                    case "vcr3":
                        return "ATI VCR 3.0";
                    case "vcr4":
                        return "ATI VCR 4.0";
                    case "vcr5":
                        return "ATI VCR 5.0";
                    case "vcr6":
                        return "ATI VCR 6.0";
                    case "vcr7":
                        return "ATI VCR 7.0";
                    case "vcr8":
                        return "ATI VCR 8.0";
                    case "vcr9":
                        return "ATI VCR 9.0";
                    case "vdct":
                        return "Video Maker Pro DIB";
                    case "vdom":
                        return "VDOnet VDOWave";
                    case "vdow":
                        return "VDOLive (H.263)";
                    case "vdst":
                        return "VirtualDub remote frameclient ICM driver";
                    case "vdtz":
                        return "Darim Vision VideoTizer YUV";
                    case "vgpx":
                        return "Alaris VideoGramPixel Codec";
                    case "vifp":
                        return "Virtual Frame API codec (VFAPI)";
                    case "vids":
                        return "YUV 4:2:2 CCIR 601";
                    case "vivo":
                        return "Vivo H.263";
                    case "viv1":
                        return "Vivo H.263";
                    case "viv2":
                        return "Vivo H.263";
                    case "vixl":
                        return "MiroVideo XL (Motion JPEG)";
                    case "vlv1":
                        return "VideoLogic codec";
                    case "vp30":
                        return "On2 VP3";
                    case "vp31":
                        return "On2 VP3";
                    case "vssv":
                        return "Vanguard VSS Video";
                    case "vx1k":
                        return "Lucent VX1000S";
                    case "vx2k":
                        return "Lucent VX2000S";
                    case "vxsp":
                        return "Lucent VX1000SP";
                    case "vyu9":
                        return "ATI Planar YUV";
                    case "vyuy":
                        return "ATI Packed YUV";
                    case "wbvc":
                        return "Winbond W9960";
                    case "wham":
                        return "MS Video 1";
                    case "winx":
                        return "Winnov Software";
                    case "wjpg":
                        return "Winbond JPEG";
                    case "wmv1":
                        return "Windows Media Video 7";
                    case "wmv2":
                        return "Windows Media Video 8";
                    case "wmv3":
                        return "Windows Media Video 9";
                    case "wnv1":
                        return "Winnov Software Compression";
                    case "wnva":
                        return "Winnov hw compress";
                    case "wrpr":
                        return "VideoTools VideoServer Client Codec (wrapper for AviSynth)";
                    case "x263":
                        return "Xirlink H.263";
                    case "xvid":
                        return "XVID MPEG-4";
                    case "xlv0":
                        return "NetXL XL Video Decoder";
                    case "xmpg":
                        return "XING I-Frame MPEG";
                    case "xwv0":
                        return "XiWave Video";
                    case "xwv1":
                        return "XiWave Video";
                    case "xwv2":
                        return "XiWave Video";
                    case "xwv3":
                        return "XiWave Video";
                    case "xwv4":
                        return "XiWave Video";
                    case "xwv5":
                        return "XiWave Video";
                    case "xwv6":
                        return "XiWave Video";
                    case "xwv7":
                        return "XiWave Video";
                    case "xwv8":
                        return "XiWave Video";
                    case "xwv9":
                        return "XiWave Video";
                    case "xxan":
                        return "Origin Video Codec (used in Wing Commander 3 and 4)";
                    case "y41b":
                        return "YUV 4:1:1 Planar";
                    case "y41p":
                        return "YUV 4:1:1 Raw";
                    case "y41t":
                        return "YUV 4:1:1 T";
                    case "y422":
                        return "YUV 422";
                    case "y42b":
                        return "YUV 4:2:2 Planar";
                    case "y42t":
                        return "YUV 4:1:1 T";
                    case "y800":
                        return "Simple grayscale video";
                    case "y8":
                        return "Simple grayscale video";
                    case "yc12":
                        return "Intel YUV12 Codec";
                    case "yunv":
                        return "nVidia YUV";
                    case "yuv8":
                        return "Caviar YUV8";
                    case "yuv9":
                        return "Intel YUV9";
                    case "yuvp":
                        return "YUVP";
                    case "yuy2":
                        return "RAW YUV 4:2:2";
                    case "yuyv":
                        return "Canopus YUV format";
                    case "yv12":
                        return "ATI YVU12 4:2:0 Planar";
                    case "yvu9":
                        return "Brooktree YVU9 Raw";
                    case "yvyu":
                        return "YVYU";
                    case "zlib":
                        return "Lossless codec (ZIP compression)";
                    case "zpeg":
                        return "Metheus Video Zipper";
                    case "zygo":
                        return "ZyGo Video Codec";
                    // A code with the right form but not in the table ends here.
                    default:
                        return "Unknown Codec";
                }
            }
            else
            {
                return "Unknown Codec";
            }
        }

        /// <summary>
        /// Names the container from the file extension only. The extension is upper-cased with the
        /// invariant culture and its dot removed, so "clip.Mp4" gives "MP4" and then "MPEG 4"; MPG
        /// and MPEG both give "MPEG 1/2".
        /// </summary>
        protected void FillFileFormat()
        {
            try
            {
                // A null Filename makes GetExtension return null, and the ToUpper call on it
                // throws into the catch below.
                string ext = Path.GetExtension(Filename).ToUpper(CultureInfo.InvariantCulture).Replace(".", string.Empty);

                switch (ext)
                {
                    case "AVI":
                        FileFormat = "AVI";
                        break;
                    case "MPG":
                        FileFormat = "MPEG 1/2";
                        break;
                    case "MPEG":
                        FileFormat = "MPEG 1/2";
                        break;
                    case "VOB":
                        FileFormat = "VOB";
                        break;
                    case "MP4":
                        FileFormat = "MPEG 4";
                        break;
                    case "M4V":
                        FileFormat = "MPEG-4 Video";
                        break;
                    case "WMV":
                        FileFormat = "Windows Media Video";
                        break;
                    case "ASF":
                        FileFormat = "Windows Media Video (ASF)";
                        break;
                    case "MOV":
                        FileFormat = "QuickTime MOV";
                        break;
                    case "3GP":
                        FileFormat = "QuickTime 3GP";
                        break;
                    case "3G2":
                        FileFormat = "QuickTime 3GP2";
                        break;
                    case "OGM":
                        FileFormat = "OGG Media";
                        break;
                    case "MKV":
                        FileFormat = "Matroska";
                        break;
                    case "RM":
                        FileFormat = "RealMedia";
                        break;
                    case "MP2":
                        FileFormat = "MPEG-1 layer 2";
                        break;
                    case "MP3":
                        FileFormat = "MP3";
                        break;
                    case "OGG":
                        FileFormat = "OGG Vorbis";
                        break;
                    case "WAV":
                        FileFormat = "WAV";
                        break;
                    case "WMA":
                        FileFormat = "Windows Media Audio";
                        break;
                    case "AAC":
                        FileFormat = "AAC";
                        break;
                    case "M4A":
                        FileFormat = "MPEG-4 Audio";
                        break;
                }
            }
            catch
            {
                // If the path handling throws, FileFormat becomes empty.
                FileFormat = string.Empty;
            }
        }

        /// <summary>
        /// Tests whether the filter with the CLSID in EVR_CLSID can be created by adding it to a
        /// throwaway graph; a non-null filter means true. The filter and the graph are released
        /// before returning, and any exception reads as false.
        /// </summary>
        public static bool Filter_Supported_EVR()
        {
            Guid EVR_CLSID = new Guid("FA10746C-9B63-4b6c-BC49-FC300EA5F256");
            bool result = false;

            try
            {
                IFilterGraph2 graph = new FilterGraph() as IFilterGraph2;

                IBaseFilter tmpFilter = FilterGraphTools.AddFilterFromClsid(graph, EVR_CLSID, "EVR");
                if (tmpFilter != null)
                {
                    result = true;
                    DSHelper.ReleaseCOM(tmpFilter);
                }

                DSHelper.ReleaseCOM(graph);
                graph = null;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same test for the CLSID in VMR9_CLSID. ReadDVDInfoMain uses the result to decide whether
        /// to add VMR9Only to its graph flags.
        /// </summary>
        public static bool Filter_Supported_VMR9()
        {
            Guid VMR9_CLSID = new Guid("51b4abf3-748f-4e3b-a276-c828330e926a");
            bool result = false;

            try
            {
                IFilterGraph2 graph = new FilterGraph() as IFilterGraph2;

                IBaseFilter tmpFilter = FilterGraphTools.AddFilterFromClsid(graph, VMR9_CLSID, "VMR9");
                if (tmpFilter != null)
                {
                    result = true;
                    DSHelper.ReleaseCOM(tmpFilter);
                }

                DSHelper.ReleaseCOM(graph);
                graph = null;
            }
            catch
            {
                return false;
            }

            return result;
        }
        /// <summary>
        /// Maps a numeric language code, as the DVD attributes report it, to an English language
        /// name. Many codes share a name; for example, 0x0409 and 0x0809 both give "English". A
        /// code not in the table gives "[Unknown language]". ReadDVDInfo and the DVD_Fill_ methods
        /// use it for their LanguageS properties.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public static string LanguageFromIndex(int index)
        {
            switch (index)
            {
                case 0x0436: { return "Afrikaans"; }
                case 0x041C: { return "Albanian"; }
                case 0x045E: { return "Amharic(Ethiopic)"; }
                case 0x1401: { return "Arabic"; }
                case 0x3C01: { return "Arabic"; }
                case 0x0C01: { return "Arabic"; }
                case 0x0801: { return "Arabic"; }
                case 0x2C01: { return "Arabic"; }
                case 0x3401: { return "Arabic"; }
                case 0x3001: { return "Arabic"; }
                case 0x1001: { return "Arabic"; }
                case 0x1801: { return "Arabic"; }
                case 0x2001: { return "Arabic"; }
                case 0x4001: { return "Arabic"; }
                case 0x0401: { return "Arabic"; }
                case 0x0400: { return "Arabic"; }
                case 0x1C01: { return "Arabic"; }
                case 0x3801: { return "Arabic"; }
                case 0x2401: { return "Arabic"; }
                case 0x042B: { return "Armenian"; }
                case 0x044D: { return "Assamese"; }
                case 0x082C: { return "Azeri(Cyrillic)"; }
                case 0x042C: { return "Azeri(Latin)"; }
                case 0x042D: { return "Basque"; }
                case 0x0423: { return "Belarusian"; }
                case 0x0845: { return "Bengali"; }
                case 0x0445: { return "Bengali"; }
                case 0x0402: { return "Bulgarian"; }
                case 0x0455: { return "Burmese"; }
                case 0x0403: { return "Catalan"; }
                case 0x045C: { return "Cherokee"; }
                case 0x0C04: { return "Chinese(Traditional)"; }
                case 0x1404: { return "Chinese(Simplified)"; }
                case 0x0804: { return "Chinese(Simplified)"; }
                case 0x1004: { return "Chinese(Simplified)"; }
                case 0x0404: { return "Chinese(Traditional)"; }
                case 0x0827: { return "Classic Lithuanian"; }
                case 0x101A: { return "Croatian"; }
                case 0x041A: { return "Croatian"; }
                case 0x0405: { return "Czech"; }
                case 0x0406: { return "Danish"; }
                case 0x0465: { return "Divehi"; }
                case 0x0813: { return "Dutch"; }
                case 0x0413: { return "Dutch"; }
                case 0x0851: { return "Dzongkha"; }
                case 0x0466: { return "Edo"; }
                case 0x0C09: { return "English"; }
                case 0x2809: { return "English"; }
                case 0x1009: { return "English"; }
                case 0x2409: { return "English"; }
                case 0x3C09: { return "English"; }
                case 0x4009: { return "English"; }
                case 0x3809: { return "English"; }
                case 0x1809: { return "English"; }
                case 0x2009: { return "English"; }
                case 0x4409: { return "English"; }
                case 0x1409: { return "English"; }
                case 0x3409: { return "English"; }
                case 0x4809: { return "English"; }
                case 0x1C09: { return "English"; }
                case 0x2C09: { return "English"; }
                case 0x0809: { return "English"; }
                case 0x0409: { return "English"; }
                case 0x3009: { return "English"; }
                case 0x0425: { return "Estonian"; }
                case 0x0438: { return "Faeroese"; }
                case 0x0429: { return "Farsi"; }
                case 0x0464: { return "Filipino"; }
                case 0x040B: { return "Finnish"; }
                case 0x080C: { return "French"; }
                case 0x2C0C: { return "French"; }
                case 0x0C0C: { return "French"; }
                case 0x240C: { return "French"; }
                case 0x300C: { return "French"; }
                case 0x040C: { return "French"; }
                case 0x3C0C: { return "French"; }
                case 0x140C: { return "French"; }
                case 0x340C: { return "French"; }
                case 0x380C: { return "French"; }
                case 0x180C: { return "French"; }
                case 0x200C: { return "French"; }
                case 0x280C: { return "French"; }
                case 0x100C: { return "French"; }
                case 0x1C0C: { return "French"; }
                case 0xE40C: { return "French"; }
                case 0x0462: { return "Frisian"; }
                case 0x0467: { return "Fulfulde"; }
                case 0x083C: { return "Gaelic"; }
                case 0x043C: { return "Gaelic"; }
                case 0x0456: { return "Galician"; }
                case 0x0437: { return "Georgian"; }
                case 0x0C07: { return "German"; }
                case 0x0407: { return "German"; }
                case 0x1407: { return "German"; }
                case 0x1007: { return "German"; }
                case 0x0807: { return "German"; }
                case 0x0408: { return "Greek"; }
                case 0x2008: { return "Greek"; }
                case 0x0474: { return "Guarani"; }
                case 0x0447: { return "Gujarati"; }
                case 0x0468: { return "Hausa"; }
                case 0x0475: { return "Hawaiian"; }
                case 0x040D: { return "Hebrew"; }
                case 0x0439: { return "Hindi"; }
                case 0x040E: { return "Hungarian"; }
                case 0x0469: { return "Ibibio"; }
                case 0x040F: { return "Icelandic"; }
                case 0x0470: { return "Igbo"; }
                case 0x0421: { return "Indonesian"; }
                case 0x045D: { return "Inuktitut"; }
                case 0x0410: { return "Italian"; }
                case 0x0810: { return "Italian"; }
                case 0x0411: { return "Japanese"; }
                case 0x044B: { return "Kannada"; }
                case 0x0471: { return "Kanuri"; }
                case 0x043F: { return "Kazakh"; }
                case 0x0453: { return "Khmer"; }
                case 0x0457: { return "Konkani"; }
                case 0x0412: { return "Korean"; }
                case 0x0812: { return "Korean(Johab)"; }
                case 0x0440: { return "Kyrgyz(Cyrillic)"; }
                case 0x0454: { return "Lao"; }
                case 0x0476: { return "Latin"; }
                case 0x0426: { return "Latvian"; }
                case 0x0427: { return "Lithuanian"; }
                case 0x042F: { return "Macedonian"; }
                case 0x083E: { return "Malay"; }
                case 0x043E: { return "Malay"; }
                case 0x044C: { return "Malayalam"; }
                case 0x043A: { return "Maltese"; }
                case 0x0458: { return "Manipuri"; }
                case 0x044E: { return "Marathi"; }
                case 0x0450: { return "Mongolian(Cyrillic)"; }
                case 0x0080: { return "Mongolian(Mongolian)"; }
                case 0x0861: { return "Nepali"; }
                case 0x0461: { return "Nepali"; }
                case 0x0414: { return "Norwegian"; }
                case 0x0814: { return "Norwegian"; }
                case 0x0448: { return "Oriya"; }
                case 0x0472: { return "Oromo"; }
                case 0x0479: { return "Papiamentu"; }
                case 0x0463: { return "Pashto"; }
                case 0x0415: { return "Polish"; }
                case 0x0416: { return "Portuguese"; }
                case 0x0816: { return "Portuguese"; }
                case 0x0846: { return "Punjabi(Arabic)"; }
                case 0x0446: { return "Punjabi(Gurmukhi)"; }
                case 0x0417: { return "Rhaeto"; }
                case 0x0818: { return "Romanian"; }
                case 0x0418: { return "Romanian"; }
                case 0x0819: { return "Russian"; }
                case 0x0419: { return "Russian"; }
                case 0x043B: { return "Sami"; }
                case 0x044F: { return "Sanskrit"; }
                case 0x0C1A: { return "Serbian(Cyrillic)"; }
                case 0x081A: { return "Serbian(Latin)"; }
                case 0x0459: { return "Sindhi"; }
                case 0x0859: { return "Sindhi"; }
                case 0x045B: { return "Sinhalese"; }
                case 0x041B: { return "Slovak"; }
                case 0x0424: { return "Slovenian"; }
                case 0x0477: { return "Somali"; }
                case 0x042E: { return "Sorbian"; }
                case 0x2C0A: { return "Spanish"; }
                case 0x400A: { return "Spanish"; }
                case 0x340A: { return "Spanish"; }
                case 0x240A: { return "Spanish"; }
                case 0x140A: { return "Spanish"; }
                case 0x1C0A: { return "Spanish"; }
                case 0x300A: { return "Spanish"; }
                case 0x440A: { return "Spanish"; }
                case 0x100A: { return "Spanish"; }
                case 0x480A: { return "Spanish"; }
                case 0x080A: { return "Spanish"; }
                case 0x4C0A: { return "Spanish"; }
                case 0x180A: { return "Spanish"; }
                case 0x3C0A: { return "Spanish"; }
                case 0x280A: { return "Spanish"; }
                case 0x0C0A: { return "Spanish"; }
                case 0x040A: { return "Spanish"; }
                case 0x380A: { return "Spanish"; }
                case 0x200A: { return "Spanish"; }
                case 0x500A: { return "Spanish"; }
                case 0x540A: { return "Spanish"; }
                case 0xE40A: { return "Spanish"; }
                case 0x0430: { return "Sutu"; }
                case 0x0441: { return "Swahili"; }
                case 0x081D: { return "Swedish"; }
                case 0x041D: { return "Swedish"; }
                case 0x045A: { return "Syriac"; }
                case 0x0428: { return "Tajik"; }
                case 0x045F: { return "Tamazight(Berber / Arabic)"; }
                case 0x085F: { return "Tamazight(Latin)"; }
                case 0x0449: { return "Tamil"; }
                case 0x0444: { return "Tatar"; }
                case 0x044A: { return "Telugu"; }
                case 0x041E: { return "Thai"; }
                case 0x0451: { return "Tibetan"; }
                case 0x0873: { return "Tigrigna"; }
                case 0x0473: { return "Tigrigna"; }
                case 0x0431: { return "Tsonga"; }
                case 0x0432: { return "Tswana"; }
                case 0x041F: { return "Turkish"; }
                case 0x0442: { return "Turkmen"; }
                case 0x0422: { return "Ukrainian"; }
                case 0x0820: { return "Urdu"; }
                case 0x0420: { return "Urdu"; }
                case 0x0843: { return "Uzbek(Cyrillic)"; }
                case 0x0443: { return "Uzbek(Latin)"; }
                case 0x0433: { return "Venda"; }
                case 0x042A: { return "Vietnamese"; }
                case 0x0452: { return "Welsh"; }
                case 0x0434: { return "Xhosa"; }
                case 0x0478: { return "Yi"; }
                case 0x043D: { return "Yiddish"; }
                case 0x046A: { return "Yoruba"; }
                case 0x0435: { return "Zulu"; }
            }

            // Any code without a case, including 0 and negative values, ends here.
            return "[Unknown language]";
        }

        #endregion
    }
}
