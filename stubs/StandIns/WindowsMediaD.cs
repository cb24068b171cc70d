// Stand-in for the Windows Media Format runtime: a profile manager that loads and saves profiles
// as their PRX text (no Windows Media codecs are installed here, so it lists none).
using System;
using System.Text;
using System.Text.RegularExpressions;
using WindowsMediaLib;

namespace StandIns
{
    public class WMProfile : IWMProfile
    {
        public WMProfile(string data)
        {
            Data = data;
        }

        public string Data { get; }

        public int GetName(StringBuilder name, ref int length)
        {
            Match match = Regex.Match(Data ?? string.Empty, "name=\"([^\"]*)\"");
            return CopyString(match.Success ? match.Groups[1].Value : string.Empty, name, ref length);
        }

        /// <summary>Copies the text as the Windows Media functions do: a null buffer asks for the length.</summary>
        internal static int CopyString(string text, StringBuilder target, ref int length)
        {
            if (target == null)
            {
                length = text.Length + 1;
                return 0;
            }

            if (length < text.Length + 1)
                return unchecked((int)0x8007007A);

            target.Clear().Append(text);
            length = text.Length + 1;
            return 0;
        }
    }

    public class WMProfileManager : IWMProfileManager, IWMCodecInfo3
    {
        public int LoadProfileByData(string profileData, out IWMProfile profile)
        {
            profile = null;
            if (string.IsNullOrEmpty(profileData) || !profileData.TrimStart().StartsWith("<profile", StringComparison.OrdinalIgnoreCase))
                return unchecked((int)0xC00D0BC6);

            profile = new WMProfile(profileData);
            return 0;
        }

        public int SaveProfile(IWMProfile profile, StringBuilder profileData, ref int length)
        {
            return WMProfile.CopyString((profile as WMProfile)?.Data ?? string.Empty, profileData, ref length);
        }

        public int GetCodecInfoCount(Guid majorType, out int count)
        {
            count = 0;
            return 0;
        }

        public int GetCodecName(Guid majorType, int codecIndex, StringBuilder name, ref int length) => HResults.Fail;

        public int GetCodecFormatCount(Guid majorType, int codecIndex, out int count)
        {
            count = 0;
            return HResults.Fail;
        }

        public int GetCodecFormatDesc(Guid majorType, int codecIndex, int formatIndex, out object streamConfig, StringBuilder description, ref int length)
        {
            streamConfig = null;
            return HResults.Fail;
        }

        public int SetCodecEnumerationSetting(Guid majorType, int codecIndex, string name, object value) => HResults.Fail;
    }
}
