using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DirectShowLib;
using VisioForge.Types;
using WindowsMediaLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// Windows Media output through the WM ASF Writer: configured with an external profile file, a
    /// Windows Media 8 system profile, an internal profile or a custom profile built from the
    /// WMV_Custom settings; for network streaming it also serves the stream through a network sink.
    /// </summary>
    public class DSWMVEncoder : DSEncoderBase
    {
        /// <summary>WM ASF Writer (Windows).</summary>
        public static readonly Guid WMAsfWriterClsid = new Guid("7c23220e-55bb-11d3-8b16-00c04fb6bd3d");

        /// <summary>The network sink that serves the stream (after ApplyNetwork).</summary>
        public IWMWriterNetworkSink dsWMWriterNetworkSink;

        /// <summary>The network sink's client access lists (after ApplyNetwork).</summary>
        public IWMAddressAccess2 dsWMAddressAccess2;

        public DSWMVEncoder()
        {
            Name = "WM ASF Writer";
        }

        public string Filename { get; set; }

        /// <summary>The same as Filename.</summary>
        public string FileName
        {
            get => Filename;
            set => Filename = value;
        }

        public bool AudioPresent { get; set; }

        public bool VideoPresent { get; set; }

        public int InputVideoWidth { get; set; }

        public int InputVideoHeight { get; set; }

        public VFWMVMode WMV_Mode { get; set; }

        public string WMV_External_Profile_File_Name { get; set; }

        public string WMV_Internal_Profile_Name { get; set; }

        public string WMV_V8_Profile_Name { get; set; }

        /// <summary>Names of the internal profiles; WMVInternalProfilesData holds their profile text at the same index.</summary>
        public List<string> WMVInternalProfilesNames { get; set; }

        public List<string> WMVInternalProfilesData { get; set; }

        public List<DSWMV8Profile> WMV8Profiles { get; set; }

        /// <summary>The custom profile the WMV_Custom settings are built into.</summary>
        public DSWMVCustomProfile WMVProfile { get; set; }

        /// <summary>The same as WMVProfile.</summary>
        public DSWMVCustomProfile WMVCustomProfile
        {
            get => WMVProfile;
            set => WMVProfile = value;
        }

        public string WMV_Custom_Profile_Name { get; set; }

        public string WMV_Custom_Profile_Description { get; set; }

        public string WMV_Custom_Profile_Language { get; set; }

        public bool WMV_Custom_Audio_StreamPresent { get; set; }

        public string WMV_Custom_Audio_Codec { get; set; }

        public string WMV_Custom_Audio_Format { get; set; }

        public VFWMVStreamMode WMV_Custom_Audio_Mode { get; set; }

        public int WMV_Custom_Audio_PeakBitrate { get; set; }

        public byte WMV_Custom_Audio_PeakBufferSize { get; set; }

        public string WMV_Custom_Audio_LanguageID { get; set; }

        /// <summary>The same as WMV_Custom_Audio_LanguageID.</summary>
        public string WMV_Custom_Audio_rfc1766langid
        {
            get => WMV_Custom_Audio_LanguageID;
            set => WMV_Custom_Audio_LanguageID = value;
        }

        public bool WMV_Custom_Video_StreamPresent { get; set; }

        public string WMV_Custom_Video_Codec { get; set; }

        public VFWMVStreamMode WMV_Custom_Video_Mode { get; set; }

        public int WMV_Custom_Video_Bitrate { get; set; }

        public int WMV_Custom_Video_PeakBitRate { get; set; }

        public int WMV_Custom_Video_Buffer_Size { get; set; }

        public bool WMV_Custom_Video_Buffer_UseDefault { get; set; }

        public int WMV_Custom_Video_PeakBufferSizeSeconds { get; set; }

        public bool WMV_Custom_Video_SizeSameAsInput { get; set; }

        public int WMV_Custom_Video_Width { get; set; }

        public int WMV_Custom_Video_Height { get; set; }

        public double WMV_Custom_Video_FrameRate { get; set; }

        public byte WMV_Custom_Video_KeyFrameInterval { get; set; }

        public byte WMV_Custom_Video_Quality { get; set; }

        public byte WMV_Custom_Video_Smoothness { get; set; }

        public VFWMVTVSystem WMV_Custom_Video_TVSystem { get; set; }

        public int Network_Streaming_WMV_Maximum_Clients { get; set; }

        /// <summary>The same as Network_Streaming_WMV_Maximum_Clients.</summary>
        public int Network_Streaming_Maximum_Clients
        {
            get => Network_Streaming_WMV_Maximum_Clients;
            set => Network_Streaming_WMV_Maximum_Clients = value;
        }

        public int Network_Streaming_Network_Port { get; set; }

        /// <summary>The URL the stream is served at (after ApplyNetwork).</summary>
        public string Network_Streaming_URL { get; private set; }

        /// <summary>The same as Network_Streaming_URL.</summary>
        public string OutputURL => Network_Streaming_URL;

        /// <summary>Adds the WM ASF Writer to the graph and sets the output file.</summary>
        public bool Init(IFilterGraph2 graph)
        {
            try
            {
                Filter = AddByClsid(graph, WMAsfWriterClsid, Name);
                Writer = Filter;
                return SetFileName(Writer, Filename) == 0;
            }
            catch (Exception)
            {
                Clear();
                return false;
            }
        }

        /// <summary>
        /// Configures the writer with the profile WMV_Mode selects: the external (or transcoding) profile file, the
        /// system (V8) or internal profile of the name, or the custom profile; false when it cannot be applied.
        /// </summary>
        public bool ApplyParameters()
        {
            var config = Filter as IConfigAsfWriter;
            if (config == null)
                return false;

            string data;
            int internalIndex = WMVInternalProfilesNames?.IndexOf(WMV_Internal_Profile_Name) ?? -1;
            DSWMV8Profile v8 = WMV8Profiles?.Find(p => p.Name == WMV_V8_Profile_Name);
            if (WMV_Mode == VFWMVMode.VFWMV_EXTERNAL_PROFILE || WMV_Mode == VFWMVMode.VFWMV_TRANSCODING_PROFILE)
            {
                if (!File.Exists(WMV_External_Profile_File_Name))
                    return false;
                data = File.ReadAllText(WMV_External_Profile_File_Name);
            }
            else if (WMV_Mode == VFWMVMode.VFWMV_V8_PROFILE)
            {
                return v8 != null && config.ConfigureFilterUsingProfileGuid(v8.ID) == 0;
            }
            else if (WMV_Mode == VFWMVMode.VFWMV_INTERNAL_PROFILE)
            {
                if (internalIndex < 0 || WMVInternalProfilesData == null || internalIndex >= WMVInternalProfilesData.Count)
                    return false;
                data = WMVInternalProfilesData[internalIndex];
            }
            else
            {
                data = BuildCustomProfile();
            }

            WMUtils.WMCreateProfileManager(out IWMProfileManager manager);
            return manager.LoadProfileByData(data, out IWMProfile profile) == 0 && config.ConfigureFilterUsingProfile(profile) == 0;
        }

        /// <summary>Builds the custom profile from the WMV_Custom settings and returns its text.</summary>
        private string BuildCustomProfile()
        {
            DSWMVCustomProfile profile = WMVProfile ?? new DSWMVCustomProfile();
            profile.Name = WMV_Custom_Profile_Name;
            profile.Description = WMV_Custom_Profile_Description;
            profile.Language = WMV_Custom_Profile_Language;
            profile.AudioStreamPresent = AudioPresent && WMV_Custom_Audio_StreamPresent;
            profile.AudioCodec = WMV_Custom_Audio_Codec;
            profile.AudioFormat = WMV_Custom_Audio_Format;
            profile.AudioMode = WMV_Custom_Audio_Mode;
            profile.AudioPeakBitrate = WMV_Custom_Audio_PeakBitrate;
            profile.AudioPeakBufferSize = WMV_Custom_Audio_PeakBufferSize;
            profile.AudioLanguageID = WMV_Custom_Audio_LanguageID;
            profile.VideoStreamPresent = VideoPresent && WMV_Custom_Video_StreamPresent;
            profile.VideoCodec = WMV_Custom_Video_Codec;
            profile.VideoMode = WMV_Custom_Video_Mode;
            profile.VideoBitrate = WMV_Custom_Video_Bitrate;
            profile.VideoPeakBitrate = WMV_Custom_Video_PeakBitRate;
            profile.VideoBufferSize = WMV_Custom_Video_Buffer_Size;
            profile.VideoBufferUseDefault = WMV_Custom_Video_Buffer_UseDefault;
            profile.VideoPeakBufferSizeSeconds = WMV_Custom_Video_PeakBufferSizeSeconds;
            profile.VideoWidth = WMV_Custom_Video_SizeSameAsInput ? InputVideoWidth : WMV_Custom_Video_Width;
            profile.VideoHeight = WMV_Custom_Video_SizeSameAsInput ? InputVideoHeight : WMV_Custom_Video_Height;
            profile.VideoFrameRate = WMV_Custom_Video_FrameRate;
            profile.VideoKeyFrameInterval = WMV_Custom_Video_KeyFrameInterval;
            profile.VideoQuality = WMV_Custom_Video_Quality;
            profile.VideoSmoothness = WMV_Custom_Video_Smoothness;
            profile.VideoTVSystem = WMV_Custom_Video_TVSystem;
            profile.BuildProfile();
            return profile.ProfileData;
        }

        /// <summary>Opens a network sink on the port, adds it to the writer and reads back the stream URL.</summary>
        public bool ApplyNetwork()
        {
            var writer = Filter as IWMWriterAdvanced;
            if (writer == null)
                return false;

            WMUtils.WMCreateWriterNetworkSink(out IWMWriterNetworkSink sink);
            sink.SetMaximumClients(Network_Streaming_WMV_Maximum_Clients);
            sink.SetNetworkProtocol(NetProtocol.HTTP);
            int port = Network_Streaming_Network_Port;
            int hr = sink.Open(ref port);
            if (hr != 0)
                return false;

            int length = 0;
            sink.GetHostURL(null, ref length);
            var url = new StringBuilder(length);
            sink.GetHostURL(url, ref length);
            Network_Streaming_URL = url.ToString();

            dsWMWriterNetworkSink = sink;
            dsWMAddressAccess2 = sink as IWMAddressAccess2;
            return writer.AddSink(sink) == 0;
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectInByMediaType(graph, pin, MediaType.Video);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectInByMediaType(graph, pin, MediaType.Audio);
        }

        /// <summary>Closes the network sink (when open) and removes the writer.</summary>
        public override void Clear()
        {
            if (dsWMWriterNetworkSink != null)
            {
                (Filter as IWMWriterAdvanced)?.RemoveSink(dsWMWriterNetworkSink);
                dsWMWriterNetworkSink.Close();
                dsWMWriterNetworkSink = null;
                dsWMAddressAccess2 = null;
            }

            base.Clear();
        }
    }
}
