// Stand-in for the Windows Media Format runtime: a profile manager that loads profiles from their
// PRX text, which the profile keeps (no Windows Media codecs are installed here, so it lists none).
using System;
using System.Text;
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
