using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A picture-in-picture source: its kind, its settings, its place in the output and its filters.</summary>
    public class VFPIP
    {
        public VFPIPSource SourceType { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Transparency { get; set; }

        public bool FlipX { get; set; }

        public bool FlipY { get; set; }

        public string Video_Capture_Device_Name { get; set; }

        public string Video_Capture_Device_Format { get; set; }

        public bool Video_Capture_Device_UseBestFormat { get; set; }

        public double Video_Capture_Device_FrameRate { get; set; }

        public int Screen_Capture_Left { get; set; }

        public int Screen_Capture_Top { get; set; }

        public int Screen_Capture_Right { get; set; }

        public int Screen_Capture_Bottom { get; set; }

        public int Screen_Capture_DisplayIndex { get; set; }

        public double Screen_Capture_FrameRate { get; set; }

        public bool Screen_Capture_FullScreen { get; set; }

        public bool Screen_Capture_Grab_Mouse_Cursor { get; set; }

        public VFIPSource IP_Camera_Type { get; set; }

        public string IP_Camera_URL { get; set; }

        public string IP_Camera_Login { get; set; }

        public string IP_Camera_Password { get; set; }

        public int IP_Camera_Width { get; set; }

        public int IP_Camera_Height { get; set; }

        public bool IP_Camera_Audio_Capture { get; set; }

        public bool IP_Camera_FFMPEG_Capture { get; set; }

        /// <summary>The capture device filter, for a VideoCaptureDevice source.</summary>
        public DSVideoCaptureSource dsVidCapDevice { get; set; }

        /// <summary>The screen capture filter, for a ScreenCapture source.</summary>
        public DSScreenCapture dsScreenSource { get; set; }

        /// <summary>The network source filter, for an IPCamera source.</summary>
        public DSNetworkSource dsIPSource { get; set; }

        /// <summary>The colour converter after the network source.</summary>
        public DSCatFilter dsIPColorConv { get; set; }
    }
}
