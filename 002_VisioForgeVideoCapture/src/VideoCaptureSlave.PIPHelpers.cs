/*
 * Static helpers on the partial VideoCaptureSlave class, each taking arguments typed as object,
 * casting them to a concrete GDI+, WinForms, DirectShow, NLog or VisioForge type and doing one
 * call, property read or property write. The regions cover drawing, picture-in-picture layer and
 * source settings, IP camera network sources, filter setup, chroma effects and TV tuning. None of
 * the helpers keeps or shares state, so each can be called on its own and in any order. An
 * argument of the wrong runtime type throws InvalidCastException at the cast, and a null argument
 * throws NullReferenceException wherever a member is used. MethodImplOptions.NoInlining stops the
 * JIT from inlining any of them.
 */
#region Namespaces
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;
using NLog;
using NLog.Config;
#endregion

namespace VisioForge.VideoCapture
{ 
    /// <summary>
    /// Represents VideoCaptureSlave.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    { 
        #region Drawing

        /// <summary>
        /// Draws the source rectangle (srcX, srcY, srcWidth, srcHeight, measured in srcUnit) scaled
        /// into destRect. For example, a 100x50 pixel source drawn into a 200x100 destRect is
        /// doubled on each axis. The ImageAttributes can apply colour adjustments during the draw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawImageWithAttributes(object graphics, object image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, object imageAttributes)
        {
            ((Graphics)graphics).DrawImage((Image)image, destRect, srcX, srcY, srcWidth, srcHeight, srcUnit, (ImageAttributes)imageAttributes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetImageWidth(object image)
        {
            // Width is the image's pixel width.
            return ((Image)image).Width;
        }

        /// <summary>
        /// DrawString places the text's upper-left corner at point, in the Graphics object's
        /// current units and transform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawTextAt(object graphics, object text, object font, object brush, PointF point)
        {
            ((Graphics)graphics).DrawString((string)text, (Font)font, (Brush)brush, point);
        }

        /// <summary>
        /// Dispose releases the brush's GDI+ resources, so a later DrawTextAt with the same brush
        /// fails; dispose only after the last draw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeBrush(object brush)
        {
            ((Brush)brush).Dispose();
        }

        #endregion
        #region PIP

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipCount(object list)
        {
            // The argument must be a List<VFPIP> exactly; a list of any other element type fails
            // the cast.
            return ((List<VFPIP>)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipFilterInitError()
        {
            // The resource text comes back as object; callers needing a string cast it back.
            return Resources.Resources.Unable_to_init_PIP_filter;
        }

        /// <summary>
        /// The layer rectangle is given as left, top, width and height rather than right and
        /// bottom. For example, a 320x240 overlay at (10,20) is passed as 10, 20, 320, 240.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipLayerPosition(object source, int layer, int left, int top, int width, int height)
        {
            ((DSPIPSource)source).SetLayerPosition(layer, left, top, width, height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ConnectPipFilterIn(object filter, object graph, object pin)
        {
            // ConnectIn's int result is returned unchanged. The graph must implement IFilterGraph2
            // and the pin must be an IPin, or a cast throws.
            return ((DSBaseFilter)filter).ConnectIn((IFilterGraph2)graph, (IPin)pin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static VFPIPSource GetPipSourceType(object pip)
        {
            // Returns the enum value directly, unlike the object-typed getters around it, so
            // callers need no cast.
            return ((VFPIP)pip).SourceType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipVideoCaptureDevice(object pip)
        {
            // Returns the dsVidCapDevice field as object, unchanged, including when it is null.
            return ((VFPIP)pip).dsVidCapDevice;
        }

        /// <summary>
        /// A null name is stored as null, while a non-string name throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVideoSourceName(object source, object name)
        {
            ((DSVideoCaptureSource)source).Name = (string)name;
        }

        /// <summary>
        /// Passes the flag straight to the DirectStreamDV property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDirectStreamDv(object source, bool value)
        {
            ((DSVideoCaptureSource)source).DirectStreamDV = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDirectStreamMpeg(object source, bool value)
        {
            ((DSVideoCaptureSource)source).DirectStreamMPEG = value;
        }

        /// <summary>
        /// Stores the encoder name as a string on InternalMPEGEncoder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInternalMpegEncoder(object source, object encoder)
        {
            ((DSVideoCaptureSource)source).InternalMPEGEncoder = (string)encoder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMpegAudioDecoder(object source, object decoder)
        {
            ((DSVideoCaptureSource)source).MPEGAudioDecoder = (string)decoder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipCaptureDeviceFormat(object pip)
        {
            // ApplyVideoSourceFormat casts its format argument to string, so if this field is
            // passed to it, it must hold a string or null.
            return ((VFPIP)pip).Video_Capture_Device_Format;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ApplyVideoSourceFormat(object source, object format, bool useBest, double frameRate)
        {
            // Passes the format string, the useBest flag and the frame rate to ApplyVideoFormat,
            // and returns its bool result.
            return ((DSVideoCaptureSource)source).ApplyVideoFormat((string)format, useBest, frameRate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVideoSourceName(object source)
        {
            return ((DSVideoCaptureSource)source).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            // string.Concat treats null arguments as empty strings. For example, ("Cam", null,
            // "1") gives "Cam1".
            return string.Concat((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVideoOutputPin(object source)
        {
            // Returns the dsVideoOutputPin field as object.
            return ((DSVideoCaptureSource)source).dsVideoOutputPin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FindVideoSourceOutputPin(object source)
        {
            // Returns FindVideoOutputPin's bool result as is.
            return ((DSVideoCaptureSource)source).FindVideoOutputPin();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetVideoSourceInWidth(object source)
        {
            // VideoInWidth is read from the capture source, not from the VFPIP settings.
            return ((DSVideoCaptureSource)source).VideoInWidth;
        }

        /// <summary>
        /// Writes only the VFPIP setting. The layer itself is changed through SetPipLayerPosition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipWidth(object pip, int value)
        {
            ((VFPIP)pip).Width = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipWidth(object pip)
        {
            return ((VFPIP)pip).Width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipScreenSource(object pip)
        {
            // Returns the dsScreenSource field as object.
            return ((VFPIP)pip).dsScreenSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipScreenBottom(object pip)
        {
            // The VFPIP and the DSScreenCapture keep separate Bottom values. Copying one to the
            // other takes this getter followed by SetScreenCaptureBottom.
            return ((VFPIP)pip).Screen_Capture_Bottom;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScreenCaptureBottom(object screen, int value)
        {
            ((DSScreenCapture)screen).Bottom = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetPipScreenFrameRate(object pip)
        {
            // The frame rate is a double, so fractional rates survive the read.
            return ((VFPIP)pip).Screen_Capture_FrameRate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetPipScreenFullScreen(object pip)
        {
            return ((VFPIP)pip).Screen_Capture_FullScreen;
        }

        /// <summary>
        /// Sets FullScreen on the DSScreenCapture object, not on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScreenCaptureFullScreen(object screen, bool value)
        {
            ((DSScreenCapture)screen).FullScreen = value;
        }

        /// <summary>
        /// Passes the flag straight to GrabMouseCursor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScreenCaptureGrabMouseCursor(object screen, bool value)
        {
            ((DSScreenCapture)screen).GrabMouseCursor = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScreenCaptureRight(object screen, int value)
        {
            ((DSScreenCapture)screen).Right = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InitScreenCapture(object screen, object graph)
        {
            // Init receives the graph as IFilterGraph2 and its bool result is returned.
            return ((DSScreenCapture)screen).Init((IFilterGraph2)graph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InitScreenCaptureInterface(object screen)
        {
            // InitIntf is a separate call from Init, taking no graph and returning its own bool.
            return ((DSScreenCapture)screen).InitIntf();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipScreenInitError()
        {
            // Returns the screen-source error message from Resources as object.
            return Resources.Resources.Unable_to_init_PIP_screen_source;
        }

        /// <summary>
        /// Sets transparency and flips for the given layer index. SetPipLayerPosition sets the
        /// rectangle for the same index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipLayerSettings(object source, int layer, int transparency, bool flipX, bool flipY)
        {
            ((DSPIPSource)source).SetLayerSettings(layer, transparency, flipX, flipY);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipTop(object pip)
        {
            // Returns the VFPIP's Top setting.
            return ((VFPIP)pip).Top;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogPinInfo(object pin)
        {
            // Passes the pin, cast to IPin, to DSHelper.DebugPinInfo.
            DSHelper.DebugPinInfo((IPin)pin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimString(object value)
        {
            // Trim removes leading and trailing white space; for example, "  USB Cam \t" becomes
            // "USB Cam". A null value throws NullReferenceException.
            return ((string)value).Trim();
        }

        #endregion
        #region IP Camera

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetIpCameraUrlError()
        {
            // Returns the incorrect-URL message from Resources as object.
            return Resources.Resources.IP_camera_URL_is_incorrect_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipIpSource(object pip)
        {
            // Returns the dsIPSource field as object.
            return ((VFPIP)pip).dsIPSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static VFIPSource GetPipIpCameraType(object pip)
        {
            // Returns the camera type as the VFIPSource enum value.
            return ((VFPIP)pip).IP_Camera_Type;
        }

        /// <summary>
        /// Stores the URL string on the network source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNetworkSourceUrl(object source, object url)
        {
            ((DSNetworkSource)source).URL = (string)url;
        }

        /// <summary>
        /// The protocol is passed as a VFIPHTTPCameraProtocol enum value, with no cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNetworkSourceProtocol(object source, VFIPHTTPCameraProtocol protocol)
        {
            ((DSNetworkSource)source).Protocol = protocol;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipIpCameraLogin(object pip)
        {
            // Returns IP_Camera_Login as object; a setter like SetNetworkSourceUsername casts it
            // back to string.
            return ((VFPIP)pip).IP_Camera_Login;
        }

        /// <summary>
        /// Writes the network source's Username property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNetworkSourceUsername(object source, object username)
        {
            ((DSNetworkSource)source).Username = (string)username;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipIpCameraPassword(object pip)
        {
            // Returns IP_Camera_Password as object.
            return ((VFPIP)pip).IP_Camera_Password;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipIpCameraWidth(object pip)
        {
            // Returns IP_Camera_Width from the VFPIP settings.
            return ((VFPIP)pip).IP_Camera_Width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipIpCameraHeight(object pip)
        {
            // Returns IP_Camera_Height from the VFPIP settings.
            return ((VFPIP)pip).IP_Camera_Height;
        }

        /// <summary>
        /// Writes VideoHeight on the network source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNetworkSourceVideoHeight(object source, int value)
        {
            ((DSNetworkSource)source).VideoHeight = value;
        }

        /// <summary>
        /// Writes Password on the network source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNetworkSourcePassword(object source, object password)
        {
            ((DSNetworkSource)source).Password = (string)password;
        }

        /// <summary>
        /// Writes VideoWidth on the network source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetNetworkSourceVideoWidth(object source, int value)
        {
            ((DSNetworkSource)source).VideoWidth = value;
        }

        /// <summary>
        /// Calls Apply with no arguments. The URL, protocol, credentials and size are set through
        /// the separate setters in this region.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyNetworkSource(object source)
        {
            ((DSNetworkSource)source).Apply();
        }

        #endregion
        #region Filters

        /// <summary>
        /// DSCatFilter names its filter through FilterName, while DSSimpleBaseFilter below uses
        /// Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCatFilterName(object filter, object name)
        {
            ((DSCatFilter)filter).FilterName = (string)name;
        }

        /// <summary>
        /// Writes Name on a DSSimpleBaseFilter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSimpleBaseFilterName(object filter, object name)
        {
            ((DSSimpleBaseFilter)filter).Name = (string)name;
        }

        /// <summary>
        /// The category Guid is a struct, passed and stored by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCatFilterCategory(object filter, Guid category)
        {
            ((DSCatFilter)filter).FilterCategory = category;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipColorConverter(object pip)
        {
            // Returns the dsIPColorConv field as object.
            return ((VFPIP)pip).dsIPColorConv;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InitCatFilter(object filter, object graph)
        {
            // Init receives the graph as IFilterGraph2 and its bool result is returned.
            return ((DSCatFilter)filter).Init((IFilterGraph2)graph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipLeft(object pip)
        {
            // Returns the VFPIP's Left setting.
            return ((VFPIP)pip).Left;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPipHeight(object pip)
        {
            // Returns the VFPIP's Height setting.
            return ((VFPIP)pip).Height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipConnectError()
        {
            // Returns the connect-failure message from Resources as object.
            return Resources.Resources.Unable_to_connect_PIP_filter_to_IP_Camera;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatTwoStrings(object first, object second)
        {
            // Null arguments count as empty strings; for example, ("Error: ", null) gives "Error:
            // ".
            return string.Concat((string)first, (string)second);
        }

        /// <summary>
        /// Clear sets Count to 0 but keeps the list's capacity. It does not dispose the removed
        /// VFPIP objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearPipList(object list)
        {
            ((List<VFPIP>)list).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCrossBarInputPinCount(object list)
        {
            // Returns how many VFCrossBarInputPin entries the list holds.
            return ((List<VFCrossBarInputPin>)list).Count;
        }

        /// <summary>
        /// Writes only the stored VFPIP height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipHeight(object pip, int value)
        {
            ((VFPIP)pip).Height = value;
        }

        /// <summary>
        /// Stores the transparency value on the VFPIP as is, with no range check here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipTransparency(object pip, int value)
        {
            ((VFPIP)pip).Transparency = value;
        }

        /// <summary>
        /// Stores the horizontal flip flag on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipFlipX(object pip, bool value)
        {
            ((VFPIP)pip).FlipX = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipLayerIntf(object source)
        {
            // Returns the PIP source's Intf property as object.
            return ((DSPIPSource)source).Intf;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPipVideoCaptureDeviceName(object pip)
        {
            // Returns Video_Capture_Device_Name as object; StringEquals can compare it with
            // another name.
            return ((VFPIP)pip).Video_Capture_Device_Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object first, object second)
        {
            // The string == operator compares ordinally and is case-sensitive: "Cam" == "cam" is
            // false, two nulls are equal, and null against "" is false.
            return (string)first == (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AddNamedFilter(object graph, Guid category, object name)
        {
            // Passes the graph, category and name to FilterGraphTools.AddFilterByName and returns
            // its result as object.
            return FilterGraphTools.AddFilterByName((IFilterGraph2)graph, category, (string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VideoAdjustSetValue(object source, VFVideoHardwareAdjustment adjustment, int value, bool auto)
        {
            // Forwards the adjustment kind, value and auto flag, and returns
            // VideoAdjust_SetValue's bool result.
            return ((DSVideoCaptureSource)source).VideoAdjust_SetValue(adjustment, value, auto);
        }

        /// <summary>
        /// Stores the audio-capture flag on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipIpCameraAudioCapture(object pip, bool value)
        {
            ((VFPIP)pip).IP_Camera_Audio_Capture = value;
        }

        /// <summary>
        /// A non-string login throws InvalidCastException; null is stored as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipIpCameraLogin(object pip, object login)
        {
            ((VFPIP)pip).IP_Camera_Login = (string)login;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipIpCameraPassword(object pip, object password)
        {
            ((VFPIP)pip).IP_Camera_Password = (string)password;
        }

        /// <summary>
        /// Left and Top together give the layer's origin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipLeft(object pip, int value)
        {
            ((VFPIP)pip).Left = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipTop(object pip, int value)
        {
            ((VFPIP)pip).Top = value;
        }

        /// <summary>
        /// Writes only the VFPIP's stored Bottom value, not a DSScreenCapture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipScreenCaptureBottom(object pip, int value)
        {
            ((VFPIP)pip).Screen_Capture_Bottom = value;
        }

        /// <summary>
        /// Stores Screen_Capture_Right on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipScreenCaptureRight(object pip, int value)
        {
            ((VFPIP)pip).Screen_Capture_Right = value;
        }

        /// <summary>
        /// Stores Screen_Capture_Top on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipScreenCaptureTop(object pip, int value)
        {
            ((VFPIP)pip).Screen_Capture_Top = value;
        }

        /// <summary>
        /// Stores the display index as given, with no range check here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipScreenCaptureDisplayIndex(object pip, int value)
        {
            ((VFPIP)pip).Screen_Capture_DisplayIndex = value;
        }

        /// <summary>
        /// Sets the VFPIP's source type from a VFPIPSource enum value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipSourceType(object pip, VFPIPSource value)
        {
            ((VFPIP)pip).SourceType = value;
        }

        /// <summary>
        /// Stores the device name that GetPipVideoCaptureDeviceName returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipVideoCaptureDeviceName(object pip, object name)
        {
            ((VFPIP)pip).Video_Capture_Device_Name = (string)name;
        }

        /// <summary>
        /// Stores the use-best-format flag on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipVideoCaptureUseBestFormat(object pip, bool value)
        {
            ((VFPIP)pip).Video_Capture_Device_UseBestFormat = value;
        }

        /// <summary>
        /// Stores the frame rate as a double on the VFPIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPipVideoCaptureFrameRate(object pip, double value)
        {
            ((VFPIP)pip).Video_Capture_Device_FrameRate = value;
        }

        /// <summary>
        /// Writes Left on the DSScreenCapture, the counterpart of SetScreenCaptureRight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScreenCaptureLeft(object screen, int value)
        {
            ((DSScreenCapture)screen).Left = value;
        }

        #endregion
        #region Effects

        /// <summary>
        /// Only stores the value on DSVideoEffectsPro. Chroma_Update is a separate call, made
        /// through UpdateVideoEffectsChroma.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVideoEffectsChromaContrastHigh(object effects, int value)
        {
            ((DSVideoEffectsPro)effects).ChromaContrastHigh = value;
        }

        /// <summary>
        /// Calls Chroma_Update with no arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateVideoEffectsChroma(object effects)
        {
            ((DSVideoEffectsPro)effects).Chroma_Update();
        }

        /// <summary>
        /// Sets the chroma colour through a VFChromaColor enum value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVideoEffectsChromaColorMode(object effects, VFChromaColor value)
        {
            ((DSVideoEffectsPro)effects).ChromaColorMode = value;
        }

        #endregion
        #region Misc

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeOnControl(object control, object method, object args)
        {
            // Control.Invoke runs the delegate on the thread that owns the control's handle. It
            // blocks until the delegate returns and gives back its return value, or null for a
            // void delegate. The args array must match the delegate's parameters in count and
            // type.
            return ((Control)control).Invoke((Delegate)method, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLoggingConfiguration(object configuration)
        {
            // Assigning LogManager.Configuration makes NLog use the new configuration, including
            // for loggers that already exist.
            LogManager.Configuration = (LoggingConfiguration)configuration;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static nint GetTvMatrix()
        {
            // Returns SharedResources.TVMatrix() as nint, whose size is 32 or 64 bits depending on
            // the process.
            return SharedResources.TVMatrix();
        }

        /// <summary>
        /// Sets the control's Visible property; a null control throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlVisible(object control, bool value)
        {
            ((Control)control).Visible = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PreloadTrustedFilters()
        {
            // Calls LoadTrustedFilters with no arguments.
            LoadTrustedFilters();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOpenClInitiated(object openCl)
        {
            // Reads the Initiated flag from the DSOpenCL object.
            return ((DSOpenCL)openCl).Initiated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromRuntimeHandle(RuntimeTypeHandle handle)
        {
            // Turns a RuntimeTypeHandle into its Type. For example, typeof(string).TypeHandle
            // gives typeof(string).
            return Type.GetTypeFromHandle(handle);
        }

        #endregion
        #region TV

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTvCountryCode(object country)
        {
            // Returns the country's numeric Code.
            return ((DSTVCountry)country).Code;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTvCountryCount(object list)
        {
            // Returns how many DSTVCountry entries the list holds.
            return ((List<DSTVCountry>)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTvNewInputError()
        {
            // Returns the new-input error message from Resources as object.
            return Resources.Resources.Unable_to_set_TV_Tuner_new_input;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int SetTvTunerChannel(object tuner, int channel, AMTunerSubChannel videoSubChannel, AMTunerSubChannel audioSubChannel)
        {
            // put_Channel returns a COM HRESULT: 0 for success and negative values for failure.
            // Both subchannel arguments use the DirectShow AMTunerSubChannel enum.
            return ((IAMTVTuner)tuner).put_Channel(channel, videoSubChannel, audioSubChannel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTvTunerParametersError()
        {
            // Returns the tuner-parameters error message from Resources as object.
            return Resources.Resources.Unable_to_apply_TV_tuner_parameters;
        }

        /// <summary>
        /// Empties the list, setting Count to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearStringList(object list)
        {
            ((List<string>)list).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTvFormatError()
        {
            // Returns the incorrect-TV-format message from Resources as object.
            return Resources.Resources.Incorrect_TV_format;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsStringNullOrEmpty(object value)
        {
            // Returns true for null and "" but false for " ", since white space counts as content.
            return string.IsNullOrEmpty((string)value);
        }

        #endregion
    }
}
