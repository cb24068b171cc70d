/*
 * Holds the custom WMV encoding settings and a network streaming address that a caller fills in,
 * plus a set of static helpers. Each helper takes loosely typed object arguments, casts them to
 * one concrete wrapper or DirectShow interface type, and then reads a property, sets one, or calls
 * one method. The helpers cover crossbar routing, screen capture and renderer setup, effects, WMV
 * encoding, RTSP streaming, tees, pin lookup and graph connections, plus getters for localized
 * status and error messages. The helpers keep no state of their own and act only on the object
 * passed in. A wrong argument type makes the cast throw InvalidCastException, and a null target
 * fails at the member access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.Types;
using VisioForge.VideoCapture.Resources;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {

        /// <summary>
        /// Plain auto-property with no validation. It is separate from the encoder's own
        /// Network_Streaming_URL, which GetWmvEncoderNetworkStreamingUrl reads, and nothing in this
        /// code copies one into the other.
        /// </summary>
        public string Network_Streaming_URL { get; set; }

        /// <summary>
        /// Holds the custom profile's audio format as free text. SetWmvEncoderCustomAudioFormat
        /// copies a string of this kind onto an encoder unchanged.
        /// </summary>
        public string WMV_Custom_Audio_Format { get; set; }

        /// <summary>
        /// Holds the custom audio stream's mode as a VFWMVStreamMode value.
        /// SetWmvEncoderCustomAudioMode passes the same enum type straight to the encoder.
        /// </summary>
        public VFWMVStreamMode WMV_Custom_Audio_Mode { get; set; }

        /// <summary>
        /// Stores any int, including zero or negative, because no range check happens here.
        /// </summary>
        public int WMV_Custom_Audio_PeakBitrate { get; set; }

        /// <summary>
        /// Typed as byte, so it only holds 0 to 255, unlike WMV_Custom_Video_Buffer_Size, which is
        /// an int.
        /// </summary>
        public byte WMV_Custom_Audio_PeakBufferSize { get; set; }

        /// <summary>
        /// This flag matches the encoder's WMV_Custom_Audio_StreamPresent, which
        /// SetWmvEncoderCustomAudioStreamPresent sets.
        /// </summary>
        public bool WMV_Custom_Audio_StreamPresent { get; set; }

        /// <summary> The wmv custom profile language. </summary>
        public string WMV_Custom_Profile_Language { get; set; }

        /// <summary> The name of the WMV custom profile. </summary>
        public string WMV_Custom_Profile_Name { get; set; }

        /// <summary>
        /// WMV - Set the Expected Video Bitrate for custom WMV profile.
        /// </summary>
        public int WMV_Custom_Video_Bitrate { get; set; }

        /// <summary>
        /// WMV - Set the Video Buffer Size for custom WMV profile.
        /// </summary>
        public int WMV_Custom_Video_Buffer_Size { get; set; }

        /// <summary>
        /// WMV - Use Buffer Size default options for custom WMV profile.
        /// </summary>
        public bool WMV_Custom_Video_Buffer_UseDefault { get; set; }

        /// <summary>
        /// WMV - Select the video codec to use for custom WMV profile.
        /// </summary>
        public string WMV_Custom_Video_Codec { get; set; }

        /// <summary>
        /// WMV - Specify the frame rate within a custom WMV profile.
        /// </summary>
        public double WMV_Custom_Video_FrameRate { get; set; }

        /// <summary>
        /// Stores any int with no check for zero or negative values, and
        /// SetWmvEncoderCustomVideoHeight forwards such a value unchanged.
        /// </summary>
        public int WMV_Custom_Video_Height { get; set; }

        /// <summary>
        /// Key frame (I-frame) interval (in seconds), for network streaming.
        /// </summary>
        public byte WMV_Custom_Video_KeyFrameInterval { get; set; }

        /// <summary>
        /// WMV - Peak video bit rate for custom WMV profile.
        /// </summary>
        public int WMV_Custom_Video_PeakBitRate { get; set; }

        /// <summary>
        /// WMV - Video quality for custom WMV profile.
        /// </summary>
        public byte WMV_Custom_Video_Quality { get; set; }

        /// <summary>
        /// WMV - Video smoothness for custom WMV profile.
        /// </summary>
        public byte WMV_Custom_Video_Smoothness { get; set; }

        /// <summary>
        /// WMV - Indicates whether video should be encoded presence when using custom profile.
        /// </summary>
        public bool WMV_Custom_Video_StreamPresent { get; set; }

        /// <summary>
        /// Like the height, stores any int with no check, and SetWmvEncoderCustomVideoWidth
        /// forwards it unchanged.
        /// </summary>
        public int WMV_Custom_Video_Width { get; set; }

        /// <summary>
        /// File name of the external WMV profile (for network streaming).
        /// </summary>
        public string WMV_External_Profile_File_Name { get; set; }

        /// <summary>
        /// The name of the internal WMV profile (for network streaming).
        /// </summary>
        public string WMV_Internal_Profile_Name { get; set; }

        /// <summary>
        /// Network streaming: WMV encoding mode.
        /// </summary>
        public VFWMVMode WMV_Mode { get; set; }


        /// <summary> Gets or sets the height of the video in. </summary>
        public int VideoInHeight { get => FVideoInHeight; set => FVideoInHeight = value; }

        /// <summary> Gets or sets the width of the video in. </summary>
        /// <value> The width of the video in. </value>
        public int VideoInWidth { get => FVideoInWidth; set => FVideoInWidth = value; }

        /// <summary>
        /// Accepts only a VFCrossBarConnections instance and returns its OutPin index.
        /// </summary>
        internal static int GetCrossBarOutPin(object connections)
        {
            return ((VFCrossBarConnections)connections).OutPin;
        }

        /// <summary>
        /// Returns the HRESULT from IAMCrossbar.Route, where zero means success. The output index
        /// comes first, so RouteCrossbar(cb, 0, 2) sends crossbar input 2 to output 0.
        /// </summary>
        internal static int RouteCrossbar(object crossbar, int outputPin, int inputPin)
        {
            return ((IAMCrossbar)crossbar).Route(outputPin, inputPin);
        }

        /// <summary>
        /// Like the other message getters, returns a string from the generated resources class
        /// boxed as object. The text follows the current UI culture.
        /// </summary>
        internal static object GetVideoDeviceInitDeviceDoneMessage()
        {
            return Resources.Resources.Video_capture_device_InitDevice___done;
        }

        internal static object GetWeGotVideoOutputPinMessage()
        {
            return Resources.Resources.We_got_video_output_pin;
        }

        internal static object GetUnknownInputMediaFormatMessage()
        {
            return Resources.Resources.Unknown_input_media_format;
        }

        /// <summary>
        /// The cast needs a DSVideoCaptureSource, and any other source type throws before
        /// DeviceType is read.
        /// </summary>
        internal static VFDeviceType GetCaptureSourceDeviceType(object source)
        {
            return ((DSVideoCaptureSource)source).DeviceType;
        }

        /// <summary>
        /// Reads only the height from the capture source.
        /// </summary>
        internal static int GetCaptureSourceVideoInHeight(object source)
        {
            return ((DSVideoCaptureSource)source).VideoInHeight;
        }

        internal static object GetDoneMessage()
        {
            return Resources.Resources.Done;
        }

        /// <summary>
        /// Returns the Screen[] array boxed as object, so callers must cast it back before
        /// indexing.
        /// </summary>
        internal static object GetAllScreens()
        {
            return Screen.AllScreens;
        }

        /// <summary>
        /// Expects a single Screen, such as one element of the array from GetAllScreens.
        /// </summary>
        internal static object GetScreenDeviceName(object screen)
        {
            return ((Screen)screen).DeviceName;
        }

        /// <summary>
        /// Sets the frame rate as a double with no check for zero or negative values.
        /// </summary>
        internal static void SetScreenCaptureFrameRate(object screenCapture, double value)
        {
            ((DSScreenCapture)screenCapture).FrameRate = value;
        }

        /// <summary>
        /// No check here ties the index to the number of screens returned by GetAllScreens.
        /// </summary>
        internal static void SetScreenCaptureDisplayIndex(object screenCapture, int value)
        {
            ((DSScreenCapture)screenCapture).DisplayIndex = value;
        }

        internal static object GetUnableToInitOpenClMessage()
        {
            return Resources.Resources.Unable_to_init_OpenCL;
        }

        /// <summary>
        /// Sets the boolean straight onto the DSVideoEffectsPro instance.
        /// </summary>
        internal static void SetEffectsMotionGrayscale(object effects, bool value)
        {
            ((DSVideoEffectsPro)effects).MotionGrayscale = value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetEffectsMotionMatrixHeight(object effects, int value)
        {
            ((DSVideoEffectsPro)effects).MotionMatrixHeight = value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetEffectsChromaContrastLow(object effects, int value)
        {
            ((DSVideoEffectsPro)effects).ChromaContrastLow = value;
        }

        /// <summary>
        /// The value must be a string or null. A null is stored as null, and any other type throws
        /// on the cast.
        /// </summary>
        internal static void SetEffectsChromaImageFilename(object effects, object value)
        {
            ((DSVideoEffectsPro)effects).ChromaImageFilename = (string)value;
        }

        internal static object GetUnableToAddThirdPartyFilterMessage()
        {
            return Resources.Resources.Unable_to_add_3rd_party_DirectShow_filter;
        }

        /// <summary>
        /// Uses DirectShowLib's DsFindPin.ByDirection. The index counts only pins of the given
        /// direction, starting at zero, and the pin comes back as object.
        /// </summary>
        internal static object FindPinByDirection(object filter, PinDirection direction, int index)
        {
            return DsFindPin.ByDirection((IBaseFilter)filter, direction, index);
        }

        /// <summary>
        /// Calls Clear on the encoder and has no other effect here.
        /// </summary>
        internal static void ClearWmvEncoder(object encoder)
        {
            ((DSWMVEncoder)encoder).Clear();
        }

        /// <summary>
        /// Sets Filename from the value, which must be a string or null.
        /// </summary>
        internal static void SetWmvEncoderFilename(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).Filename = (string)value;
        }

        /// <summary>
        /// Sets the encoder's audio stream mode directly.
        /// </summary>
        internal static void SetWmvEncoderCustomAudioMode(object encoder, VFWMVStreamMode value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Audio_Mode = value;
        }

        /// <summary>
        /// Sets the encoder's RFC 1766 language tag property, for example "en-us", from a string
        /// argument.
        /// </summary>
        internal static void SetWmvEncoderCustomAudioLanguageId(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Audio_rfc1766langid = (string)value;
        }

        /// <summary>
        /// Sets the boolean directly on the encoder.
        /// </summary>
        internal static void SetWmvEncoderCustomAudioStreamPresent(object encoder, bool value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Audio_StreamPresent = value;
        }

        /// <summary>
        /// Sets the overall WMV mode enum on the encoder.
        /// </summary>
        internal static void SetWmvEncoderMode(object encoder, VFWMVMode value)
        {
            ((DSWMVEncoder)encoder).WMV_Mode = value;
        }

        /// <summary>
        /// The value must be a DSWMVCustomProfile or null, and any other type throws
        /// InvalidCastException.
        /// </summary>
        internal static void SetWmvEncoderProfile(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMVProfile = (DSWMVCustomProfile)value;
        }

        /// <summary>
        /// Sets the encoder's AudioPresent flag.
        /// </summary>
        internal static void SetWmvEncoderAudioPresent(object encoder, bool value)
        {
            ((DSWMVEncoder)encoder).AudioPresent = value;
        }

        /// <summary>
        /// Sets the encoder's VideoPresent flag.
        /// </summary>
        internal static void SetWmvEncoderVideoPresent(object encoder, bool value)
        {
            ((DSWMVEncoder)encoder).VideoPresent = value;
        }

        /// <summary>
        /// Sets the audio format from a string argument.
        /// </summary>
        internal static void SetWmvEncoderCustomAudioFormat(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Audio_Format = (string)value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetWmvEncoderCustomAudioPeakBitrate(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Audio_PeakBitrate = value;
        }

        /// <summary>
        /// Sets the profile name from a string argument.
        /// </summary>
        internal static void SetWmvEncoderCustomProfileName(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Profile_Name = (string)value;
        }

        /// <summary>
        /// Passes the double frame rate through unchanged.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoFrameRate(object encoder, double value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_FrameRate = value;
        }

        internal static void SetWmvEncoderCustomVideoHeight(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Height = value;
        }

        /// <summary>
        /// The byte type limits the interval to 0 to 255.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoKeyFrameInterval(object encoder, byte value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_KeyFrameInterval = value;
        }

        /// <summary>
        /// Sets the encoder's video stream flag.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoStreamPresent(object encoder, bool value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_StreamPresent = value;
        }

        internal static void SetWmvEncoderCustomVideoWidth(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Width = value;
        }

        /// <summary>
        /// Sets the external profile path from a string argument.
        /// </summary>
        internal static void SetWmvEncoderExternalProfileFileName(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_External_Profile_File_Name = (string)value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetWmvEncoderNetworkMaxClients(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).Network_Streaming_Maximum_Clients = value;
        }

        /// <summary>
        /// Returns the localized message about failing to create the temporary WMV file.
        /// </summary>
        internal static object GetUnableToCreateTempWmvFileMessage()
        {
            return Resources.Resources.Unable_to_create_temp_WMV_file_for_WMV_network_translation__NS;
        }

        /// <summary>
        /// Sets only InputVideoWidth, and no matching height setter appears in this code.
        /// </summary>
        internal static void SetWmvEncoderInputVideoWidth(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).InputVideoWidth = value;
        }

        /// <summary>
        /// Casts the graph to IFilterGraph2 and returns the encoder's Init result as a bool, not as
        /// an HRESULT.
        /// </summary>
        internal static bool InitWmvEncoder(object encoder, object graph)
        {
            return ((DSWMVEncoder)encoder).Init((IFilterGraph2)graph);
        }

        /// <summary>
        /// Returns the int from ConnectVideoIn unchanged, and the pin argument must support IPin.
        /// </summary>
        internal static int ConnectWmvEncoderVideoIn(object encoder, object graph, object pin)
        {
            return ((DSWMVEncoder)encoder).ConnectVideoIn((IFilterGraph2)graph, (IPin)pin);
        }

        /// <summary>
        /// Returns the localized message for an audio connection failure on the WMV encoder.
        /// </summary>
        internal static object GetUnableToConnectWmvEncoderAudioMessage()
        {
            return Resources.Resources.Unable_to_connect_WMV_Encoder__NS__to_audio_source;
        }

        /// <summary>
        /// IFilterGraph2.Connect can add intermediate filters between the two pins to make the
        /// link. It returns an HRESULT, where zero means success.
        /// </summary>
        internal static int ConnectFilterGraphPins(object graph, object outputPin, object inputPin)
        {
            return ((IFilterGraph2)graph).Connect((IPin)outputPin, (IPin)inputPin);
        }

        /// <summary>
        /// Returns the localized message for failing to connect an additional audio source.
        /// </summary>
        internal static object GetUnableToConnectAdditionalAudioMessage()
        {
            return Resources.Resources.Unable_to_connect_additional_audio_source_to_WMV_encoder;
        }

        /// <summary>
        /// Reads the URL from the encoder object, not from this class's Network_Streaming_URL
        /// property.
        /// </summary>
        internal static object GetWmvEncoderNetworkStreamingUrl(object encoder)
        {
            return ((DSWMVEncoder)encoder).Network_Streaming_URL;
        }

        /// <summary>
        /// Calls Clear on the streamer.
        /// </summary>
        internal static void ClearRtspStreamer(object streamer)
        {
            ((DSRTSPStreamer)streamer).Clear();
        }

        /// <summary>
        /// Sets the VideoDS flag.
        /// </summary>
        internal static void SetRtspStreamerVideoDs(object streamer, bool value)
        {
            ((DSRTSPStreamer)streamer).VideoDS = value;
        }

        /// <summary>
        /// Sets the audio codec name from a string argument.
        /// </summary>
        internal static void SetRtspStreamerAudioCodec(object streamer, object value)
        {
            ((DSRTSPStreamer)streamer).AudioCodec = (string)value;
        }

        /// <summary>
        /// Sets the AudioDS flag.
        /// </summary>
        internal static void SetRtspStreamerAudioDs(object streamer, bool value)
        {
            ((DSRTSPStreamer)streamer).AudioDS = value;
        }

        /// <summary>
        /// Passes the port through with no check that it lies within 0 to 65535.
        /// </summary>
        internal static void SetRtspStreamerNetworkPort(object streamer, int value)
        {
            ((DSRTSPStreamer)streamer).NetworkPort = value;
        }

        /// <summary>
        /// Sets the AudioEnabled flag.
        /// </summary>
        internal static void SetRtspStreamerAudioEnabled(object streamer, bool value)
        {
            ((DSRTSPStreamer)streamer).AudioEnabled = value;
        }

        /// <summary>
        /// Sets the VideoEnabled flag.
        /// </summary>
        internal static void SetRtspStreamerVideoEnabled(object streamer, bool value)
        {
            ((DSRTSPStreamer)streamer).VideoEnabled = value;
        }

        /// <summary>
        /// Apply is a separate call with no arguments, and none of the setters above invoke it.
        /// </summary>
        internal static void ApplyRtspStreamer(object streamer)
        {
            ((DSRTSPStreamer)streamer).Apply();
        }

        /// <summary>
        /// Returns the streamer's current AudioEnabled flag.
        /// </summary>
        internal static bool IsRtspStreamerAudioEnabled(object streamer)
        {
            return ((DSRTSPStreamer)streamer).AudioEnabled;
        }

        /// <summary>
        /// Returns the int from ConnectAudioIn unchanged.
        /// </summary>
        internal static int ConnectRtspAudioIn(object streamer, object graph, object pin)
        {
            return ((DSRTSPStreamer)streamer).ConnectAudioIn((IFilterGraph2)graph, (IPin)pin);
        }

        /// <summary>
        /// Returns the localized message for failing to connect the WMV encoder to an audio source.
        /// </summary>
        internal static object GetUnableToConnectWmvAudioToSourceMessage()
        {
            return Resources.Resources.Unable_to_connect_WMV_Encoder_to_audio_source;
        }

        /// <summary>
        /// Needs exactly a List&lt;DSAudioInput&gt;, so an array or another collection type throws
        /// even if it holds the same items.
        /// </summary>
        internal static int GetAudioInputCount(object inputs)
        {
            return ((List<DSAudioInput>)inputs).Count;
        }

        /// <summary>
        /// Reads the Name of a DSSimpleBaseFilter.
        /// </summary>
        internal static object GetSimpleBaseFilterName(object filter)
        {
            return ((DSSimpleBaseFilter)filter).Name;
        }

        /// <summary>
        /// The byte type limits the value to 0 to 255.
        /// </summary>
        internal static void SetWmvEncoderCustomAudioPeakBufferSize(object encoder, byte value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Audio_PeakBufferSize = value;
        }

        /// <summary>
        /// Sets the profile language from a string argument.
        /// </summary>
        internal static void SetWmvEncoderCustomProfileLanguage(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Profile_Language = (string)value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoBufferSize(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Buffer_Size = value;
        }

        /// <summary>
        /// Sets the flag for using the default video buffer.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoBufferUseDefault(object encoder, bool value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Buffer_UseDefault = value;
        }

        /// <summary>
        /// Sets the codec name from a string argument.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoCodec(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Codec = (string)value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoBitrate(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Bitrate = value;
        }

        /// <summary>
        /// Passes the int through with no range check.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoPeakBitRate(object encoder, int value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_PeakBitRate = value;
        }

        /// <summary>
        /// The byte type limits quality to 0 to 255.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoQuality(object encoder, byte value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Quality = value;
        }

        /// <summary>
        /// The byte type limits smoothness to 0 to 255.
        /// </summary>
        internal static void SetWmvEncoderCustomVideoSmoothness(object encoder, byte value)
        {
            ((DSWMVEncoder)encoder).WMV_Custom_Video_Smoothness = value;
        }

        /// <summary>
        /// Sets the internal profile name from a string argument.
        /// </summary>
        internal static void SetWmvEncoderInternalProfileName(object encoder, object value)
        {
            ((DSWMVEncoder)encoder).WMV_Internal_Profile_Name = (string)value;
        }

        /// <summary>
        /// Returns the localized message for failing to connect the WMV encoder to a video source.
        /// </summary>
        internal static object GetUnableToConnectWmvVideoMessage()
        {
            return Resources.Resources.Unable_to_connect_WMV_Encoder_to_video_source;
        }

        /// <summary>
        /// Sets horizontal flipping on the DSScreen.
        /// </summary>
        internal static void SetScreenFlipHorizontal(object screen, bool value)
        {
            ((DSScreen)screen).FlipHorizontal = value;
        }

        /// <summary>
        /// Sets the Stretch flag.
        /// </summary>
        internal static void SetScreenStretch(object screen, bool value)
        {
            ((DSScreen)screen).Stretch = value;
        }

        /// <summary>
        /// Passes the int shift through unchanged.
        /// </summary>
        internal static void SetScreenZoomShiftX(object screen, int value)
        {
            ((DSScreen)screen).ZoomShiftX = value;
        }

        /// <summary>
        /// Sets the deinterlace mode from a string argument, which may be null.
        /// </summary>
        internal static void SetScreenDeinterlaceMode(object screen, object value)
        {
            ((DSScreen)screen).DeinterlaceMode = (string)value;
        }

        /// <summary>
        /// Passes the int through unchanged.
        /// </summary>
        internal static void SetScreenVideoInWidth(object screen, int value)
        {
            ((DSScreen)screen).VideoInWidth = value;
        }

        /// <summary>
        /// Passes the int through unchanged.
        /// </summary>
        internal static void SetScreenVideoInHeight(object screen, int value)
        {
            ((DSScreen)screen).VideoInHeight = value;
        }

        /// <summary>
        /// The number of extra streams is passed through as an int, with no range check here.
        /// </summary>
        internal static void InitScreenRenderer(object screen, object graph, int extraStreams)
        {
            ((DSScreen)screen).Init_Renderer((IFilterGraph2)graph, extraStreams);
        }

        /// <summary>
        /// Casts the graph to IFilterGraph2 and calls Init_None.
        /// </summary>
        internal static void InitScreenNone(object screen, object graph)
        {
            ((DSScreen)screen).Init_None((IFilterGraph2)graph);
        }

        /// <summary>
        /// Calls UpdateKernelFirst on the DSOpenCL object.
        /// </summary>
        internal static void UpdateOpenClKernelFirst(object openCl)
        {
            ((DSOpenCL)openCl).UpdateKernelFirst();
        }

        /// <summary>
        /// The media event object must support IMediaEventEx. A COM object that does not expose
        /// that interface makes the cast throw.
        /// </summary>
        internal static void SetEventWorkerMediaEventEx(object worker, object mediaEvent)
        {
            ((VFEventWorker)worker).MediaEventEx = (IMediaEventEx)mediaEvent;
        }

        /// <summary>
        /// The method does the same work as SetNotifyWindow on the interface.
        /// </summary>
        internal static int SetNotifyWindow(object mediaEvent, IntPtr windowHandle, int message, IntPtr instanceData)
        {
            // Returns the HRESULT unchanged. DirectShow posts the given message to the window when
            // graph events are queued, with instanceData passed back as the lParam.
            return ((IMediaEventEx)mediaEvent).SetNotifyWindow(windowHandle, message, instanceData);
        }

        /// <summary>
        /// Returns the localized status message for adding an audio source.
        /// </summary>
        internal static object GetAddingAudioSourceMessage()
        {
            return Resources.Resources.Adding_audio_source;
        }

        /// <summary>
        /// Returns the tee's Init result as a bool.
        /// </summary>
        internal static bool InitInfTee(object tee, object graph)
        {
            return ((DSInfTee)tee).Init((IFilterGraph2)graph);
        }

        /// <summary>
        /// Returns an int from ConnectIn, unlike the Init helpers, which return bool.
        /// </summary>
        internal static int ConnectInfTeeIn(object tee, object graph, object pin)
        {
            return ((DSInfTee)tee).ConnectIn((IFilterGraph2)graph, (IPin)pin);
        }

        /// <summary>
        /// Returns the localized message for failing to connect the video output pin to the tee.
        /// </summary>
        internal static object GetUnableToConnectVideoOutputMessage()
        {
            return Resources.Resources.Unable_to_connect_VideoOutput_pin_to_VideoInfTee_input__NS;
        }

        /// <summary>
        /// Returns the localized message for a network streaming audio connection failure.
        /// </summary>
        internal static object GetNetworkStreamingAudioConnectMessage()
        {
            return Resources.Resources.Network_streaming__Unable_to_connect_writer_to_source__audio___NS;
        }

        /// <summary>
        /// Returns the localized message for the Smart Tee connection failure.
        /// </summary>
        internal static object GetSmartTeeConnectMessage()
        {
            return Resources.Resources.Unable_to_connect_Smart_Tee_filter_to_video_capture_device__2nd_step__capture;
        }

        /// <summary>
        /// Returns the localized status message for adding the audio smart tee.
        /// </summary>
        internal static object GetAddingAudioSmartTeeMessage()
        {
            return Resources.Resources.Adding_audio_smart_tee;
        }

        /// <summary>
        /// Returns the Smart Tee's Init result as a bool.
        /// </summary>
        internal static bool InitSmartTee(object tee, object graph)
        {
            return ((DSSmartTee)tee).Init((IFilterGraph2)graph);
        }

        /// <summary>
        /// Returns the localized status message for finishing the audio smart tee.
        /// </summary>
        internal static object GetAudioSmartTeeDoneMessage()
        {
            return Resources.Resources.Audio_smart_tee_adding_done;
        }

        /// <summary>
        /// Returns the localized message for failing to add the audio output filter.
        /// </summary>
        internal static object GetCantAddAudioOutputFilterMessage()
        {
            return Resources.Resources.Can_t_add_audio_output_filter_;
        }

        /// <summary>
        /// Returns the localized status message for finishing the audio output.
        /// </summary>
        internal static object GetAddingAudioOutputDoneMessage()
        {
            return Resources.Resources.Adding_audio_output___Done;
        }

        /// <summary>
        /// Needs exactly a List&lt;DSScreen&gt;, and any other collection type throws on the cast.
        /// </summary>
        internal static int GetScreenCount(object screens)
        {
            return ((List<DSScreen>)screens).Count;
        }

        /// <summary>
        /// Returns the int from ConnectIn unchanged.
        /// </summary>
        internal static int ConnectScreenIn(object screen, object graph, object pin)
        {
            return ((DSScreen)screen).ConnectIn((IFilterGraph2)graph, (IPin)pin);
        }

        /// <summary>
        /// Casts the graph to IFilterGraph2 and calls Update_VR.
        /// </summary>
        internal static void UpdateScreenVr(object screen, object graph)
        {
            ((DSScreen)screen).Update_VR((IFilterGraph2)graph);
        }

        /// <summary>
        /// Casts the graph to IFilterGraph2 and calls Update_EVR.
        /// </summary>
        internal static void UpdateScreenEvr(object screen, object graph)
        {
            ((DSScreen)screen).Update_EVR((IFilterGraph2)graph);
        }

        /// <summary>
        /// Returns the localized message for failing to get the IBasicAudio interface.
        /// </summary>
        internal static object GetUnableToGetBasicAudioMessage()
        {
            return Resources.Resources.Unable_to_get_IBasicAudio_interface;
        }
    }
}
