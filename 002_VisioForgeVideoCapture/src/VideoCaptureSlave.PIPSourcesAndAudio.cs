using System;
using System.Collections.Generic;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// What the WPF control hands on and the engine holds without a public member: the zoom of the main screen,
    /// the picture-in-picture source list and output size, the audio lists, volume and balance, the audio codec
    /// dialogs, and the WPF renderer's two events (renderer ready, frame copied into WPFMap).
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>Zoom of the main screen in percent above 100 (0 for none); applied by Screen_Update or the next start.</summary>
        public int Screen_Zoom_Ratio { get { return FScreenZoomRatio; } set { FScreenZoomRatio = value; } }

        public int Screen_Zoom_ShiftX { get { return FScreenZoomShiftX; } set { FScreenZoomShiftX = value; } }

        public int Screen_Zoom_ShiftY { get { return FScreenZoomShiftY; } set { FScreenZoomShiftY = value; } }

        /// <summary>Output frame size of the PIP filter; AddPIPDevices sets it on the filter at the next start.</summary>
        public void PIP_CustomOutputSize_Set(int width, int height)
        {
            FPIPCustomWidth = width;
            FPIPCustomHeight = height;
        }

        /// <summary>Adds a capture device to the PIP source list; the graph build reads it at the next start.</summary>
        public void PIP_Sources_Add_VideoCaptureDevice(string deviceName, string format, bool useBestFormat, double frameRate, int left, int top, int width, int height)
        {
            FPIPDevices.Add(new VFPIP { SourceType = VFPIPSource.VideoCaptureDevice, Video_Capture_Device_Name = deviceName, Video_Capture_Device_Format = format, Video_Capture_Device_UseBestFormat = useBestFormat, Video_Capture_Device_FrameRate = frameRate, Left = left, Top = top, Width = width, Height = height, Transparency = 255, dsVidCapDevice = new DSVideoCaptureSource() });
        }

        /// <summary>Adds an IP camera, with the IP_Camera_* settings, to the PIP source list.</summary>
        public void PIP_Sources_Add_IPCamera(int left, int top, int width, int height)
        {
            FPIPDevices.Add(new VFPIP { SourceType = VFPIPSource.IPCamera, IP_Camera_Type = IP_Camera_Type, IP_Camera_URL = IP_Camera_URL, IP_Camera_Login = IP_Camera_Login, IP_Camera_Password = IP_Camera_Password, IP_Camera_Width = IP_Camera_Width, IP_Camera_Height = IP_Camera_Height, IP_Camera_Audio_Capture = IP_Camera_Audio_Capture, IP_Camera_FFMPEG_Capture = IP_Camera_FFMPEG_Capture, Left = left, Top = top, Width = width, Height = height, Transparency = 255, dsIPSource = new DSNetworkSource(), dsVidCapDevice = new DSVideoCaptureSource() });
        }

        /// <summary>Adds a screen source, with the Screen_Capture_* settings, to the PIP source list.</summary>
        public void PIP_Sources_Add_ScreenSource(int left, int top, int width, int height)
        {
            FPIPDevices.Add(new VFPIP { SourceType = VFPIPSource.ScreenCapture, Screen_Capture_Left = Screen_Capture_Left, Screen_Capture_Top = Screen_Capture_Top, Screen_Capture_Right = Screen_Capture_Right, Screen_Capture_Bottom = Screen_Capture_Bottom, Screen_Capture_DisplayIndex = Screen_Capture_Display_Index, Screen_Capture_FrameRate = Screen_Capture_FrameRate, Screen_Capture_FullScreen = Screen_Capture_FullScreen, Screen_Capture_Grab_Mouse_Cursor = Screen_Capture_Grab_Mouse_Cursor, Left = left, Top = top, Width = width, Height = height, Transparency = 255, dsScreenSource = new DSScreenCapture(), dsVidCapDevice = new DSVideoCaptureSource() });
        }

        /// <summary>Transparency and flips of PIP layer <paramref name="index"/> (0 is the main source); set on the running PIP filter.</summary>
        public void PIP_Sources_SetSourceSettings(int index, int transparency, bool flipX, bool flipY)
        {
            if (index > 0 && index <= FPIPDevices.Count)
            {
                FPIPDevices[index - 1].Transparency = transparency;
                FPIPDevices[index - 1].FlipX = flipX;
                FPIPDevices[index - 1].FlipY = flipY;
            }

            dsPIP?.SetLayerSettings(index, transparency, flipX, flipY);
        }

        public List<string> Audio_CaptureDevices() => FAudioCaptureDevices;

        public List<string> Audio_OutputDevices() => FAudioOutputDevices;

        public List<string> Audio_Codecs() => FAudioCodecs;

        public List<string> DirectShow_Filters() => FDSFilters;

        /// <summary>Volume of the audio renderer; while it runs, read from and set on it.</summary>
        public int Audio_OutputDevice_Volume { get { return dsAudioOut != null ? GetAudioVolume(dsAudioOut) : FAudioVolume; } set { FAudioVolume = value; if (dsAudioOut != null) SetAudioVolume(dsAudioOut, value); } }

        public int Audio_OutputDevice_Balance { get { return dsAudioOut != null ? GetAudioBalance(dsAudioOut) : FAudioBalance; } set { FAudioBalance = value; if (dsAudioOut != null) dsAudioOut.Balance = value; } }

        public static bool Audio_Codec_Has_Dialog(string name, VFPropertyPage pageType)
        {
            try { return DSHelper.HaveFilterPropertyPage(name, FilterCategory.AudioCompressorCategory, pageType); } catch { return false; }
        }

        public static void Audio_Codec_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType)
        {
            try { DSHelper.ShowFilterPropertyPage(parent, name, FilterCategory.AudioCompressorCategory, pageType); } catch { }
        }

        /// <summary>Raised when the WPF renderer is set up (VideoInWidth/VideoInHeight known): the host sets WPFMap.</summary>
        internal event EventHandler<EventArgs> OnWPFRendererReady { add { wpfRendererReadyHandler += value; } remove { wpfRendererReadyHandler -= value; } }

        /// <summary>Raised after a frame was copied into WPFMap.</summary>
        internal event EventHandler<EventArgs> OnWPFFrame { add { wpfFrameHandler += value; } remove { wpfFrameHandler -= value; } }
    }
}
