using System.Collections.Generic;
using DirectShowLib;
using DirectShowLib.Dvd;
using VisioForge.MediaInfo.Resources;

namespace VisioForge.MediaInfo
{
    /// <summary>
    /// Class for some info about DVD video stream.
    /// </summary>
    public class VFDVDVideoStream
    {
        /// <summary>
        /// Gets or sets the angles available.
        /// </summary>
        /// <value>The angles available.</value>
        public ulong AnglesAvailable { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public DvdVideoAttributes Attributes { get; set; }

        /// <summary>
        /// Gets or sets the current angle.
        /// </summary>
        /// <value>The current angle.</value>
        public ulong CurrentAngle { get; set; }
    }

    /// <summary>
    /// Class for some info about DVD audio stream.
    /// </summary>
    public class VFDVDAudioStream
    {
        /// <summary>
        /// Gets or sets the audio attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public DvdAudioAttributes Attributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is audio stream enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [is audio stream enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsAudioStreamEnabled { get; set; }

        /// <summary>
        /// Gets or sets the karaoke attributes.
        /// </summary>
        /// <value>The karaoke attributes.</value>
        public DvdKaraokeAttributes KaraokeAttributes { get; set; }

        /// <summary>
        /// Gets or sets the language info.
        /// </summary>
        /// <value>The language.</value>
        public int Language { get; set; }
    }

    /// <summary>
    /// Class for some info about DVD subpicture stream.
    /// </summary>
    public class VFDVDSubpictureStream
    {
        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public DvdSubpictureAttributes Attributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is subpicture stream enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [is subpicture stream enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSubpictureStreamEnabled { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        public int Language { get; set; }
    }

    /// <summary>
    /// Class for some info about DVD title.
    /// </summary>
    public class VFDVDTitleInfo
    {
        /// <summary>
        /// The main attributes
        /// </summary>
        public DvdTitleAttributes MainAttributes;

        /// <summary>
        /// The menu attributes
        /// </summary>
        public DvdMenuAttributes MenuAttributes;

        /// <summary>
        /// The number of chapters
        /// </summary>
        public int NumberOfChapters;

        /// <summary>
        /// The parental level
        /// </summary>
        public DvdParentalLevel ParentalLevel;

        /// <summary>
        /// Gets or sets the time code flags.
        /// </summary>
        /// <value>The time code flags.</value>
        public ulong TimeCodeFlags { get; set; }
    }

    /// <summary>
    /// Class for some info about DVD.
    /// </summary>
    public class VFDVDInfo
    {
        /// <summary>
        /// The audio curr stream
        /// </summary>
        public int Audio_CurrentStream;

        /// <summary>
        /// The audio defa audio lang
        /// </summary>
        public int Audio_DefaultAudioLanguage;

        /// <summary>
        /// The audio defa audio lang ext
        /// </summary>
        public DvdAudioLangExt Audio_DefaultAudioLanguageExt;
        
        /// <summary>
        /// The audio streams
        /// </summary>
        public int Audio_StreamsCount;

        /// <summary>
        /// The disc curr UOPS
        /// </summary>
        public ValidUOPFlag Disc_CurrentUOPS;

        /// <summary>
        /// The dvd side
        /// </summary>
        public DvdDiscSide Disc_DVD_Side;

        /// <summary>
        /// The disc  g P RMs
        /// </summary>
        public GPRMArray Disc_GPRMs;

        /// <summary>
        /// The disc id
        /// </summary>
        public long Disc_ID;

        /// <summary>
        /// The disc num of titles
        /// </summary>
        public int Disc_NumOfTitles;

        /// <summary>
        /// The disc num of volumes
        /// </summary>
        public int Disc_NumOfVolumes;

        /// <summary>
        /// The disc  SP RMs
        /// </summary>
        public SPRMArray Disc_SPRMs;

        /// <summary>
        /// The disc volume
        /// </summary>
        public int Disc_Volume;

        /// <summary>
        /// The menu default language
        /// </summary>
        public int Menu_DefaultLanguage;

        /// <summary>
        /// The menu  V M G_ attributes
        /// </summary>
        public DvdMenuAttributes Menu_VMG_Attributes;

        /// <summary>
        /// The parental level
        /// </summary>
        public int ParentalLevel;

        /// <summary>
        /// The subp curr stream
        /// </summary>
        public int Subpicture_CurrentStream;

        /// <summary>
        /// The subp defa language
        /// </summary>
        public int Subpicture_DefaultLanguage;

        /// <summary>
        /// The subp defa language ext
        /// </summary>
        public DvdSubPictureLangExt Subpicture_DefaultLanguageExt;

        /// <summary>
        /// The subpicture streams
        /// </summary>
        public int Subpicture_StreamsCount;

        /// <summary>
        /// Gets or sets the audio_ default audio language S.
        /// </summary>
        /// <value>The audio_ default audio language S.</value>
        public string Audio_DefaultAudioLanguageS { get; set; }

        /// <summary>
        /// Gets or sets the decoder caps.
        /// </summary>
        /// <value>The decoder caps.</value>
        public DvdDecoderCaps DecoderCaps { get; set; }

        /// <summary>
        /// Gets or sets the disc_ country code.
        /// </summary>
        /// <value>The disc_ country code.</value>
        public byte[] Disc_CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the menu_ default language S.
        /// </summary>
        /// <value>The menu_ default language S.</value>
        public string Menu_DefaultLanguageS { get; set; }

        /// <summary>
        /// Gets or sets the menu_ languages.
        /// </summary>
        /// <value>The menu_ languages.</value>
        public List<string> Menu_Languages { get; set; }

        /// <summary>
        /// Gets or sets the subpicture_ default language S.
        /// </summary>
        /// <value>The subpicture_ default language S.</value>
        public string Subpicture_DefaultLanguageS { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [subpicture_ enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [subpicture_ enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool Subpicture_Enabled { get; set; }

        /// <summary>
        /// Gets or sets the titles.
        /// </summary>
        /// <value>The titles.</value>
        public List<VFDVDTitleInfo> Titles { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VFDVDInfo"/> class.
        /// </summary>
        public VFDVDInfo()
        {
            // The lists start empty rather than null, so callers can add titles and menu languages
            // straight away and enumerate them without a null check.
            Titles = new List<VFDVDTitleInfo>();
            Menu_Languages = new List<string>();
            // The country code starts as a two-byte array of zeros until the reader fills it; an
            // unfilled instance still gives a non-null array of length two.
            Disc_CountryCode = new byte[2];
        }
    }
}
