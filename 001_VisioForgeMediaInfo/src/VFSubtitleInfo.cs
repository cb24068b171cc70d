using DirectShowLib;

namespace VisioForge.MediaInfo
{
    /// <summary>
    /// Структура описывает один поток субтитров
    /// </summary>
    public struct VFSubtitleInfo
    {
        /// <summary>
        /// Смещение данного потока субтитров относительно начала видео
        /// </summary>
        public int Offset;

        /// <summary>
        /// Код языка субтитров
        /// </summary>
        public char[] IsoLang;

        /// <summary>
        /// Название дорожки
        /// </summary>
        public string TrackName;
    }
}
