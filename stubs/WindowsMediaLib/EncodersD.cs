// Stand-in for the Windows Media Format interop the WMV encoder wrappers call: the profile manager,
// the codec information it gives, and the writer's sink list, as plain C# interfaces.
using System;
using System.Text;

namespace WindowsMediaLib
{
    public interface IWMProfile
    {
    }

    public interface IWMProfileManager
    {
        int LoadProfileByData(string profileData, out IWMProfile profile);
    }

    /// <summary>The codecs and formats the profile manager knows of, per major type.</summary>
    public interface IWMCodecInfo3
    {
        int GetCodecInfoCount(Guid majorType, out int count);
        int GetCodecName(Guid majorType, int codecIndex, StringBuilder name, ref int length);
        int GetCodecFormatCount(Guid majorType, int codecIndex, out int count);
        int GetCodecFormatDesc(Guid majorType, int codecIndex, int formatIndex, out object streamConfig, StringBuilder description, ref int length);
        int SetCodecEnumerationSetting(Guid majorType, int codecIndex, string name, object value);
    }

    /// <summary>The writer's sink list, reached through the WM ASF Writer filter.</summary>
    public interface IWMWriterAdvanced
    {
        int AddSink(IWMWriterNetworkSink sink);
        int RemoveSink(IWMWriterNetworkSink sink);
    }
}
