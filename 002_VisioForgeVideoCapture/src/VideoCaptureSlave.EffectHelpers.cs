/*
 * Static helpers for the partial VideoCaptureSlave class, each doing one step on untyped
 * arguments: a cast to a concrete type, then a single property read or write, call, or event
 * subscription. The targets are the slave itself, effect objects, WinForms controls, GDI+ images,
 * and DirectShow and Windows Media COM interfaces. Other helpers return localized error messages
 * and effect names from the resource class as object. The helpers share no state, and none depends
 * on another being called first. The cast is the only check, so an argument of the wrong type
 * throws InvalidCastException, and a null argument fails with NullReferenceException on the first
 * member access.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using DirectShowLib;
using Microsoft.Win32;
using WindowsMediaLib;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Implements the slave video capture object for VisioForge Video Capture SDK .Net. The VideoCaptureSlave object is the slave object to the main VideoCapture object for video capture.
    /// This object is used to reuse existing capture device for making temporary snapshot.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Helpers

        /// <summary>
        /// Status and Mode are read through the cast reference, so the value is the slave's current
        /// state at the moment of the call.
        /// </summary>
        internal static VFVideoCaptureStatus ReadStatus(object slave)
        {
            return ((VideoCaptureSlave)slave).Status;
        }

        internal static VFVideoCaptureMode ReadMode(object slave)
        {
            return ((VideoCaptureSlave)slave).Mode;
        }

        /// <summary>
        /// The message is looked up each call, so it follows the resource culture in effect at that
        /// time.
        /// </summary>
        internal static object GetTvTuneErrorMessage()
        {
            return Resources.Resources.Unable_to_tune_TV_channel;
        }

        /// <summary>
        /// string.Concat(object, object) treats a null argument as an empty string, so
        /// ConcatObjects(null, "x") returns "x" rather than throwing.
        /// </summary>
        internal static object ConcatObjects(object first, object second)
        {
            return string.Concat(first, second);
        }

        /// <summary>
        /// The TV tuner reads below (channel max and min, FM start frequency and step) are plain
        /// int properties passed through without range checks.
        /// </summary>
        internal static int ReadTvChannelMax(object slave)
        {
            return ((VideoCaptureSlave)slave).TVTuner_ChannelMax;
        }

        internal static int ReadFmStartFrequency(object slave)
        {
            return ((VideoCaptureSlave)slave).TVTuner_FM_Tuning_StartFrequency;
        }

        internal static int ReadFmTuningStep(object slave)
        {
            return ((VideoCaptureSlave)slave).TVTuner_FM_Tuning_Step;
        }

        internal static object GetFmTuneErrorMessage()
        {
            return Resources.Resources.Unable_to_tune_FM_channel;
        }

        internal static int ReadTvChannelMin(object slave)
        {
            return ((VideoCaptureSlave)slave).TVTuner_ChannelMin;
        }

        /// <summary>
        /// GetEffectsInterface and IsIntfAvailable take the DSVideoEffectsPro wrapper, while
        /// ClearEffects, SetEffectSettings and AddEffectListener need an object that implements
        /// IVFEffects45; passing the wrapper to those three throws InvalidCastException unless it
        /// implements that interface too.
        /// </summary>
        internal static object GetEffectsInterface(object effects)
        {
            return ((DSVideoEffectsPro)effects).EffectsIntf;
        }

        internal static void ClearEffects(object effects)
        {
            ((IVFEffects45)effects).clear_effects();
        }

        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        /// <summary>
        /// Plain assignment replaces any delegate already stored in effect_settings, so only the
        /// last handler set here stays attached.
        /// </summary>
        internal static void SetEffectSettings(object effects, VFVideoEffectSimple handler)
        {
            ((IVFEffects45)effects).effect_settings = handler;
        }

        /// <summary>
        /// The argument must be a List&lt;VFVideoEffect&gt;; an empty list gives 0.
        /// </summary>
        internal static int GetEffectCount(object effects)
        {
            return ((List<VFVideoEffect>)effects).Count;
        }

        internal static bool IsIntfAvailable(object effects)
        {
            return ((DSVideoEffectsPro)effects).IntfAvailable;
        }

        /// <summary>
        /// The handler is combined with any already attached, so adding the same handler twice
        /// makes it run twice per event.
        /// </summary>
        internal static void AddEffectListener(object effects, VFVideoEffectSimple handler)
        {
            ((IVFEffects45)effects).effect += handler;
        }

        /// <summary>
        /// The effect-name getters below return localized resource strings; the value seen depends
        /// on the current UI culture.
        /// </summary>
        internal static object GetDeinterlaceCavtEffectName()
        {
            return Resources.Resources.E_Video_Effects_Deinterlace_CAVT;
        }

        internal static object GetDeinterlaceTriangleName()
        {
            return Resources.Resources.E_Video_Effects_Deinterlace_Triangle;
        }

        internal static object GetDenoiseAdaptiveName()
        {
            return Resources.Resources.E_Video_Effects_Denoise_Adaptive;
        }

        internal static object GetDenoiseCastParametersName()
        {
            return Resources.Resources.E_Video_Effects_Denoise_CAST_Parameters;
        }

        internal static object GetPictureLogoName()
        {
            return Resources.Resources.E_Video_Effects_Picture_Logo;
        }

        /// <summary>
        /// Bitmap.GetHbitmap creates a new GDI bitmap on each call; the caller owns the returned
        /// handle and frees it with the GDI DeleteObject call declared below.
        /// </summary>
        internal static IntPtr GetBitmapHandle(object bitmap)
        {
            return ((Bitmap)bitmap).GetHbitmap();
        }

        /// <summary>
        /// DeleteObject releases a GDI handle such as the one from GetBitmapHandle; it returns
        /// false if the handle is not valid.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The explicit IntPtr to int conversion throws OverflowException in a 64-bit process when
        /// the value does not fit in 32 bits.
        /// </summary>
        internal static int IntPtrToInt(IntPtr value)
        {
            return (int)value;
        }

        internal static object GetPictureLogoExName()
        {
            return Resources.Resources.E_Video_Effects_Picture_Logo_Ex;
        }

        internal static object GetTextLogoName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo;
        }

        internal static object GetTextLogoPlusName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus;
        }

        internal static object GetTextLogoPlusEffectParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Effect;
        }

        internal static object GetTextLogoPlusGradientParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Gradient;
        }

        internal static object GetTextLogoPlusRectParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Rect;
        }

        internal static object GetTextLogoPlusRotateParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Rotate;
        }

        internal static object GetTextLogoPlusShapeParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Shape;
        }

        internal static object GetTextLogoPlusTextParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Text;
        }

        internal static object GetTextLogoPlusTransparencyParametersName()
        {
            return Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Transparency;
        }

        internal static object GetEffectExName()
        {
            return Resources.Resources.E_Video_Effect_Ex;
        }

        internal static object GetFilterRedName()
        {
            return Resources.Resources.E_Video_Effects_Filter_Red;
        }

        internal static object GetFilterGreenName()
        {
            return Resources.Resources.E_Video_Effects_Filter_Green;
        }

        internal static object GetMarbleName()
        {
            return Resources.Resources.E_Video_Effects_Marble;
        }

        /// <summary>
        /// Graphics.GetHdc locks the Graphics object until ReleaseHdc is called with the same
        /// handle; drawing through that Graphics in between throws.
        /// </summary>
        internal static IntPtr GetGraphicsDeviceContext(object graphics)
        {
            return ((Graphics)graphics).GetHdc();
        }

        /// <summary>
        /// Reading Control.Handle creates the window handle if it does not exist yet, so calling
        /// this early forces window creation.
        /// </summary>
        internal static IntPtr GetControlHandle(object control)
        {
            return ((Control)control).Handle;
        }

        /// <summary>
        /// The Graphics from PaintEventArgs is owned by the paint event and is only valid during
        /// the handler that received it.
        /// </summary>
        internal static object GetPaintGraphics(object paintEventArgs)
        {
            return ((PaintEventArgs)paintEventArgs).Graphics;
        }

        internal static Rectangle GetControlClientRectangle(object control)
        {
            return ((Control)control).ClientRectangle;
        }

        /// <summary>
        /// The DsRect keeps the same left, top, right and bottom edges as the Rectangle, so a
        /// Rectangle at (10, 20) with size 100 by 50 gives right 110 and bottom 70.
        /// </summary>
        internal static object ToDsRect(Rectangle rectangle)
        {
            return DsRect.FromRectangle(rectangle);
        }

        /// <summary>
        /// Both arguments must be DsRect values boxed as object, such as those from ToDsRect; the
        /// HRESULT from SetVideoPosition is returned as is (0 on success, negative on failure) and
        /// is not turned into an exception.
        /// </summary>
        internal static int SetWindowlessVideoPosition(object windowlessControl, object source, object destination)
        {
            return ((IVMRWindowlessControl9)windowlessControl).SetVideoPosition((DsRect)source, (DsRect)destination);
        }

        /// <summary>
        /// The handler object must be an EventHandler; a delegate of any other type throws
        /// InvalidCastException before it is attached.
        /// </summary>
        internal static void AddMoveHandler(object control, object handler)
        {
            ((Control)control).Move += (EventHandler)handler;
        }

        /// <summary>
        /// SystemEvents.DisplaySettingsChanged is static, so it keeps a reference to the handler
        /// and its target until RemoveDisplaySettingsChangedHandler is called with an equal
        /// delegate.
        /// </summary>
        internal static void AddDisplaySettingsChangedHandler(object handler)
        {
            SystemEvents.DisplaySettingsChanged += (EventHandler)handler;
        }

        /// <summary>
        /// Removal matches by delegate equality; removing a handler that was never added does
        /// nothing.
        /// </summary>
        internal static void RemovePaintHandler(object control, object handler)
        {
            ((Control)control).Paint -= (PaintEventHandler)handler;
        }

        internal static void RemoveResizeHandler(object control, object handler)
        {
            ((Control)control).Resize -= (EventHandler)handler;
        }

        /// <summary>
        /// This must receive a delegate equal to the one passed to
        /// AddDisplaySettingsChangedHandler, or the subscription stays in place.
        /// </summary>
        internal static void RemoveDisplaySettingsChangedHandler(object handler)
        {
            SystemEvents.DisplaySettingsChanged -= (EventHandler)handler;
        }

        internal static object GetWmvAudioCodecName(object codec)
        {
            return ((WMVAudioCodec)codec).Name;
        }

        /// <summary>
        /// The file name is cast to string, so a non-string name throws InvalidCastException before
        /// any save is tried.
        /// </summary>
        internal static void SaveWmvProfileToFile(object profile, object fileName)
        {
            ((DSWMVCustomProfile)profile).SaveProfileToFile((string)fileName);
        }

        internal static object GetWmvProfileDescription(object profile)
        {
            return ((DSWMV8Profile)profile).Description;
        }

        /// <summary>
        /// The address and mask are cast to string and forwarded; the returned HRESULT is not
        /// checked here.
        /// </summary>
        internal static int AddWmvAccessEntry(object addressAccess, AEType entryType, object address, object mask)
        {
            return ((IWMAddressAccess2)addressAccess).AddAccessEntryEx(entryType, (string)address, (string)mask);
        }

        internal static object GetWmvAddressAccess(object encoder)
        {
            return ((DSWMVEncoder)encoder).dsWMAddressAccess2;
        }

        /// <summary>
        /// The index picks an existing entry within the given AEType list, and failure comes back
        /// as an HRESULT, not as an exception.
        /// </summary>
        internal static int RemoveWmvAccessEntry(object addressAccess, AEType entryType, int index)
        {
            return ((IWMAddressAccess2)addressAccess).RemoveAccessEntry(entryType, index);
        }

        internal static object GetWmvNetworkSink(object encoder)
        {
            return ((DSWMVEncoder)encoder).dsWMWriterNetworkSink;
        }

        /// <summary>
        /// Convert.ToInt32(string) returns 0 for null, throws FormatException for text such as
        /// "12a", and throws OverflowException for values beyond the int range.
        /// </summary>
        internal static int ParseInt(object value)
        {
            return Convert.ToInt32((string)value);
        }

        internal static object GetDeviceName(object device)
        {
            return ((DsDevice)device).Name;
        }

        internal static PinInfo GetPinInfo(object pinList, int index)
        {
            return ((VFPinList)pinList).PinInfo(index);
        }

        internal static void ClearPinList(object pinList)
        {
            ((VFPinList)pinList).Clear();
        }

        /// <summary>
        /// The filter name is cast to string and passed to DSHelper together with the category GUID
        /// and the page kind; the parent handle sets the window that owns the page.
        /// </summary>
        internal static void ShowFilterPropertyPage(IntPtr parentHandle, object filterName, Guid category, VFPropertyPage page)
        {
            DSHelper.ShowFilterPropertyPage(parentHandle, (string)filterName, category, page);
        }

        internal static object GetAudioVolumeErrorMessage()
        {
            return Resources.Resources.Unable_to_set_audio_recording_volume;
        }

        internal static object GetAudioAutoGainErrorMessage()
        {
            return Resources.Resources.Unable_to_set_audio_recording_volume__auto_gain_not_supported;
        }

        internal static int GetAudioBalance(object audioOutput)
        {
            return ((DSAudioOutput)audioOutput).Balance;
        }

        internal static int GetAudioVolume(object audioOutput)
        {
            return ((DSAudioOutput)audioOutput).Volume;
        }

        /// <summary>
        /// The value is written unchanged; no range check is made here.
        /// </summary>
        internal static void SetAudioVolume(object audioOutput, int volume)
        {
            ((DSAudioOutput)audioOutput).Volume = volume;
        }

        /// <summary>
        /// The string != operator compares ordinally and case-sensitively and allows null: two
        /// nulls compare equal, and null vs "" compares unequal.
        /// </summary>
        internal static bool IsStringNotEqual(object first, object second)
        {
            return (string)first != (string)second;
        }

        internal static void ClearVideoCaptureSource(object source)
        {
            ((DSVideoCaptureSource)source).Clear();
        }

        /// <summary>
        /// TempMode is set on the capture source before InitSimpleGraph when the source is used in
        /// temporary mode.
        /// </summary>
        internal static void SetTempMode(object source, bool tempMode)
        {
            ((DSVideoCaptureSource)source).TempMode = tempMode;
        }

        /// <summary>
        /// The graph must implement IFilterGraph2; the bool result from InitSimple is passed back
        /// unchanged.
        /// </summary>
        internal static bool InitSimpleGraph(object source, object filterGraph)
        {
            return ((DSVideoCaptureSource)source).InitSimple((IFilterGraph2)filterGraph);
        }

        internal static void FindCaptureAudioOutput(object source)
        {
            ((DSVideoCaptureSource)source).FindAudioOutput();
        }

        internal static object GetDeviceMoniker(object device)
        {
            return ((DsDevice)device).Mon;
        }

        internal static object GetMediaTypeItem(object mediaTypes, int index)
        {
            return ((VFEnumMediaType)mediaTypes).Items(index);
        }

        /// <summary>
        /// Guid equality compares all 128 bits, so two GUIDs are equal only if every byte matches.
        /// </summary>
        internal static bool AreGuidsEqual(Guid first, Guid second)
        {
            return first == second;
        }

        internal static int CountPins(object pinList)
        {
            return ((VFPinList)pinList).Count();
        }

        internal static object GetDeviceFormatsErrorMessage()
        {
            return Resources.Resources.Unable_to_get_video_capture_device_formats;
        }

        internal static bool HasFilterPropertyPage(object filterName, Guid category, VFPropertyPage page)
        {
            return DSHelper.HaveFilterPropertyPage((string)filterName, category, page);
        }

        /// <summary>
        /// Math.Round(double) rounds halves to the nearest even number: 2.5 gives 2, 3.5 gives 4,
        /// and -2.5 gives -2.
        /// </summary>
        internal static double RoundValue(double value)
        {
            return Math.Round(value);
        }

        /// <summary>
        /// put_Mode returns an HRESULT that is passed through; a device that does not support the
        /// mode reports it only through that value.
        /// </summary>
        internal static int SetExtTransportMode(object transport, ExtTransportModes mode)
        {
            return ((IAMExtTransport)transport).put_Mode(mode);
        }

        internal static bool CheckFilterExists(object devices, object filterName)
        {
            return DSHelper.FilterExists((DsDevice[])devices, (string)filterName);
        }

        internal static object AddFilterToGraph(object graphBuilder, Guid clsid, object filterName)
        {
            return FilterGraphTools.AddFilterFromClsid((IGraphBuilder)graphBuilder, clsid, (string)filterName);
        }

        internal static PixelFormat GetImagePixelFormat(object image)
        {
            return ((Image)image).PixelFormat;
        }

        internal static int GetImageHeight(object image)
        {
            return ((Image)image).Height;
        }

        /// <summary>
        /// Clipboard.SetImage needs an STA thread and throws ThreadStateException otherwise; a null
        /// image throws ArgumentNullException.
        /// </summary>
        internal static void SetClipboardImage(object image)
        {
            Clipboard.SetImage((Image)image);
        }

        /// <summary>
        /// string.Replace throws for a null or empty oldValue, and a null newValue removes every
        /// match: Replace("a-b-c", "-", null) gives "abc".
        /// </summary>
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object GetBmpImageFormat()
        {
            return ImageFormat.Bmp;
        }

        internal static object GetPngImageFormat()
        {
            return ImageFormat.Png;
        }

        /// <summary>
        /// The MIME type is cast to string and looked up through ImageHelper; the result is
        /// returned as object for use with SaveImageWithEncoder.
        /// </summary>
        internal static object GetImageEncoderInfo(object mimeType)
        {
            return ImageHelper.GetEncoderInfo((string)mimeType);
        }

        /// <summary>
        /// The encoder must be an ImageCodecInfo and the parameters an EncoderParameters;
        /// Image.Save throws ExternalException when GDI+ cannot write the file.
        /// </summary>
        internal static void SaveImageWithEncoder(object image, object fileName, object encoder, object encoderParameters)
        {
            ((Image)image).Save((string)fileName, (ImageCodecInfo)encoder, (EncoderParameters)encoderParameters);
        }

        /// <summary>
        /// The motion setters below only store values on the effects wrapper; UpdateMotion is the
        /// call that runs Motion_Update after they are set.
        /// </summary>
        internal static void SetMotionRed(object effects, bool value)
        {
            ((DSVideoEffectsPro)effects).MotionRed = value;
        }

        internal static void SetMotionChlEnabled(object effects, bool value)
        {
            ((DSVideoEffectsPro)effects).MotionCHLEnabled = value;
        }

        internal static void SetMotionChlColor(object effects, int value)
        {
            ((DSVideoEffectsPro)effects).MotionCHLColor = value;
        }

        internal static void SetMotionMatrixWidth(object effects, int value)
        {
            ((DSVideoEffectsPro)effects).MotionMatrixWidth = value;
        }

        internal static void SetMotionFrameInterval(object effects, int value)
        {
            ((DSVideoEffectsPro)effects).MotionFrameInterval = value;
        }

        internal static void SetMotionDropFramesEnabled(object effects, bool value)
        {
            ((DSVideoEffectsPro)effects).MotionDropFramesEnabled = value;
        }

        /// <summary>
        /// Calling this after the SetMotion setters passes the stored values on through
        /// Motion_Update.
        /// </summary>
        internal static void UpdateMotion(object effects)
        {
            ((DSVideoEffectsPro)effects).Motion_Update();
        }

        /// <summary>
        /// Handle, width, height and flip are set one at a time on the DSScreen;
        /// UpdateScreenRenderer then passes the screen to UpdateRenderer with the filter graph.
        /// </summary>
        internal static void SetScreenHandle(object screen, IntPtr handle)
        {
            ((DSScreen)screen).ScreenHandle = handle;
        }

        internal static void SetScreenHeight(object screen, int height)
        {
            ((DSScreen)screen).Height = height;
        }

        /// <summary>
        /// Clearing empties the list in place, so every reference to the same List&lt;DSScreen&gt;
        /// sees zero screens afterwards.
        /// </summary>
        internal static void ClearScreens(object screens)
        {
            ((List<DSScreen>)screens).Clear();
        }

        internal static void SetScreenFlipVertical(object screen, bool flip)
        {
            ((DSScreen)screen).FlipVertical = flip;
        }

        internal static void SetScreenWidth(object screen, int width)
        {
            ((DSScreen)screen).Width = width;
        }

        /// <summary>
        /// The graph must implement IFilterGraph2, or the cast fails before UpdateRenderer is
        /// reached.
        /// </summary>
        internal static void UpdateScreenRenderer(object screen, object filterGraph)
        {
            ((DSScreen)screen).UpdateRenderer((IFilterGraph2)filterGraph);
        }

        /// <summary>
        /// IMediaControl.Stop returns an HRESULT (S_FALSE when the graph has not fully stopped
        /// yet); it is returned as is for the caller to check.
        /// </summary>
        internal static int StopMediaControl(object mediaControl)
        {
            return ((IMediaControl)mediaControl).Stop();
        }

        /// <summary>
        /// GetDevicesOfCat returns a DsDevice array boxed as object, suitable for
        /// CheckFilterExists, which casts it back to DsDevice[].
        /// </summary>
        internal static object GetDevicesByCategory(Guid category)
        {
            return DsDevice.GetDevicesOfCat(category);
        }

        #endregion
    }
}
