/*
 * Static helpers that take DirectShow filter wrappers, graphs, pins and strings typed as object,
 * cast each one to its concrete wrapper or interface, and then set one property, call one method
 * or read one value. They cover the AVI, custom, DV, LAME and ACM encoders, the network and BDA
 * sources, the resize filter, the sample grabber, the VU meter and the video capture source. A few
 * more return resource strings or join strings. The class holds no state of its own, and the
 * helpers impose no call order, so the caller decides when to configure, Init, Build or Clear each
 * object. A target of the wrong runtime type makes the cast throw InvalidCastException, and a null
 * target casts cleanly but throws NullReferenceException at the member access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.Types;
using VisioForge.MediaFramework.BDA;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.VideoCapture.Resources;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video Capture Slave
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// The argument must be a DSSimpleBaseFilter or a type derived from it, because the cast
        /// accepts nothing else.
        /// </summary>
        internal static void DisposeBaseFilter(object filter)
        {
            ((DSSimpleBaseFilter)filter).Dispose();
        }

        /// <summary>
        /// The filename arrives as object and is cast with (string). A null value therefore sets a
        /// null filename without throwing, while any non-string value throws InvalidCastException.
        /// </summary>
        internal static void SetAviFilename(object encoder, object value)
        {
            ((DSAVIEncoder)encoder).Filename = (string)value;
        }

        internal static void SetAviAudioEnabled(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioEnabled = value;
        }

        /// <summary>
        /// The channel count is passed through unchanged, and this helper does no range check.
        /// </summary>
        internal static void SetAviAudioChannels(object encoder, int value)
        {
            ((DSAVIEncoder)encoder).AudioChannels = value;
        }

        internal static void SetAviAudioSampleRate(object encoder, int value)
        {
            ((DSAVIEncoder)encoder).AudioSampleRate = value;
        }

        /// <summary>
        /// The codec is identified by a string name. As with the filename, null passes through the
        /// cast.
        /// </summary>
        internal static void SetAviAudioCodec(object encoder, object value)
        {
            ((DSAVIEncoder)encoder).AudioCodec = (string)value;
        }

        /// <summary>
        /// These LAME options are set on the AVI encoder's AudioLame-prefixed properties. They are
        /// separate from the standalone DSLameEncoder helpers further down, so setting one group
        /// does not affect the other.
        /// </summary>
        internal static void SetAviLameChannelsMode(object encoder, VFLameChannelsMode value)
        {
            ((DSAVIEncoder)encoder).AudioLameChannelsMode = value;
        }

        internal static void SetAviLameDisableShortBlocks(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioLameDisableShortBlocks = value;
        }

        internal static void SetAviLameEnableXingVbrTag(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioLameEnableXingVbrTag = value;
        }

        internal static void SetAviLameForceMono(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioLameForceMono = value;
        }

        internal static void SetAviLameKeepAllFrequencies(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioLameKeepAllFrequencies = value;
        }

        internal static void SetAviLameModeFixed(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioLameModeFixed = value;
        }

        internal static void SetAviLameOriginal(object encoder, bool value)
        {
            ((DSAVIEncoder)encoder).AudioLameOriginal = value;
        }

        internal static void SetAviLameSampleRate(object encoder, int value)
        {
            ((DSAVIEncoder)encoder).AudioLameSampleRate = value;
        }

        /// <summary>
        /// Only the VBR minimum is exposed for the AVI encoder's LAME audio. The maximum is set
        /// only on the standalone LAME encoder below.
        /// </summary>
        internal static void SetAviLameVbrMinBitrate(object encoder, int value)
        {
            ((DSAVIEncoder)encoder).AudioLameVbrMinBitrate = value;
        }

        /// <summary>
        /// The custom encoder is built from an ICaptureGraphBuilder2, unlike the DV and LAME
        /// builders, which take an IFilterGraph2. Passing a plain filter graph here throws
        /// InvalidCastException.
        /// </summary>
        internal static void BuildCustomEncoder(object encoder, object captureGraphBuilder)
        {
            ((DSCustomEncoder)encoder).Build((ICaptureGraphBuilder2)captureGraphBuilder);
        }

        internal static void ClearCustomEncoder(object encoder)
        {
            ((DSCustomEncoder)encoder).Clear();
        }

        internal static void SetCustomAudioEnabled(object encoder, bool value)
        {
            ((DSCustomEncoder)encoder).AudioEnabled = value;
        }

        internal static void SetCustomAudioChannels(object encoder, int value)
        {
            ((DSCustomEncoder)encoder).AudioChannels = value;
        }

        internal static void SetCustomAudioCodec(object encoder, object value)
        {
            ((DSCustomEncoder)encoder).AudioCodec = (string)value;
        }

        /// <summary>
        /// The mux and special file writer filter names are passed as strings to DSCustomEncoder,
        /// and it uses them itself. This class does not look them up.
        /// </summary>
        internal static void SetCustomMuxFilterName(object encoder, object value)
        {
            ((DSCustomEncoder)encoder).MuxFilterName = (string)value;
        }

        internal static void SetCustomSpecialFileWriterFilterName(object encoder, object value)
        {
            ((DSCustomEncoder)encoder).SpecialFileWriterFilterName = (string)value;
        }

        internal static void SetCustomAudioDS(object encoder, bool value)
        {
            ((DSCustomEncoder)encoder).AudioDS = value;
        }

        internal static void SetCustomVideoUseCompression(object encoder, bool value)
        {
            ((DSCustomEncoder)encoder).VideoUseCompression = value;
        }

        internal static void SetCustomMuxFilterIsEncoder(object encoder, bool value)
        {
            ((DSCustomEncoder)encoder).MuxFilterIsEncoder = value;
        }

        internal static void SetCustomSpecialFileWriterNeeded(object encoder, bool value)
        {
            ((DSCustomEncoder)encoder).SpecialFileWriterNeeded = value;
        }

        internal static void SetCustomFilename(object encoder, object value)
        {
            ((DSCustomEncoder)encoder).Filename = (string)value;
        }

        internal static int ConnectCustomVideoIn(object encoder, object graph, object pin)
        {
            // The int returned by DSCustomEncoder.ConnectVideoIn is handed back untouched, so its
            // meaning is whatever that method defines.
            return ((DSCustomEncoder)encoder).ConnectVideoIn((IFilterGraph2)graph, (IPin)pin);
        }

        internal static int ConnectDvAudioIn(object encoder, object graph, object pin)
        {
            // The DV encoder's audio input is connected through the same pattern as the video
            // input above: cast the graph and pin, then return the int result as is.
            return ((DSDVEncoder)encoder).ConnectAudioIn((IFilterGraph2)graph, (IPin)pin);
        }

        internal static bool BuildDvEncoder(object encoder, object graph)
        {
            // The bool from Build is returned as is. The result of InitDvEncoder below is likewise
            // passed through without being checked here.
            return ((DSDVEncoder)encoder).Build((IFilterGraph2)graph);
        }

        internal static void ClearDvEncoder(object encoder)
        {
            ((DSDVEncoder)encoder).Clear();
        }

        internal static void SetDvType2(object encoder, bool value)
        {
            ((DSDVEncoder)encoder).Type2 = value;
        }

        internal static void SetDvVideoFormat(object encoder, VFDVVideoFormat value)
        {
            ((DSDVEncoder)encoder).VideoFormat = value;
        }

        /// <summary>
        /// The frame rate is a double passed straight to ForcedVideoFrameRate, with no validation
        /// in this helper.
        /// </summary>
        internal static void SetDvForcedFrameRate(object encoder, double value)
        {
            ((DSDVEncoder)encoder).ForcedVideoFrameRate = value;
        }

        internal static bool InitDvEncoder(object encoder, object graph)
        {
            return ((DSDVEncoder)encoder).Init((IFilterGraph2)graph);
        }

        internal static int GetDvForcedVideoWidth(object encoder)
        {
            // ForcedVideoWidth is read back from the DV encoder, and no matching setter is offered
            // here.
            return ((DSDVEncoder)encoder).ForcedVideoWidth;
        }

        internal static void SetNetworkUseFFmpeg(object source, bool value)
        {
            ((DSNetworkSource)source).UseFFMPEG = value;
        }

        internal static bool InitNetworkSource(object source, object graph)
        {
            // Init takes the filter graph cast to IFilterGraph2. A graph object that does not
            // implement that interface throws InvalidCastException before Init runs.
            return ((DSNetworkSource)source).Init((IFilterGraph2)graph);
        }

        internal static object FindFreePinByMediaType(object filter, PinDirection direction, Guid mediaType)
        {
            // The target is cast to DSBaseFilter, so any wrapper derived from it works. The pin
            // found is returned as object, so the caller must cast it back before use.
            return ((DSBaseFilter)filter).GetFreePinByMediaType(direction, mediaType);
        }

        internal static object GetIpCameraVideoPinError()
        {
            // Each of these error helpers returns a resource string as object, so the caller can
            // pass it along without referencing the resource class directly.
            return Resources.Resources.Unable_to_get_IP_camera_output_video_pin__Please_contact_support;
        }

        internal static object GetColorConverterConnectError()
        {
            return Resources.Resources.Unable_to_connect_Color_Space_Converter_filter_to_IP_Camera_source_filter;
        }

        internal static object GetAudioDecoderConnectError()
        {
            return Resources.Resources.Unable_to_connect_audio_decoder_to_IP_camera;
        }

        internal static object GetAudioDecoderCreateError()
        {
            return Resources.Resources.Unable_to_create_audio_decoder_filter;
        }

        internal static object ConcatStrings(object values)
        {
            // The values argument must be an object[]. string.Concat turns null elements into
            // empty text and calls ToString on the others, so { "a", 1, null } gives "a1". A null
            // array throws ArgumentNullException.
            return string.Concat((object[])values);
        }

        internal static object GetIpCaptureAddFilterError()
        {
            return Resources.Resources.Unable_to_add_IP_capture_source_filter;
        }

        internal static void SetNetworkDebugEnabled(object source, bool value)
        {
            ((DSNetworkSource)source).DebugEnabled = value;
        }

        internal static void SetNetworkDirectCapture(object source, bool value)
        {
            ((DSNetworkSource)source).DirectCapture = value;
        }

        /// <summary>
        /// The muxer choice is a VFIPDirectCaptureMuxer value that is stored on the source
        /// unchanged.
        /// </summary>
        internal static void SetNetworkDirectCaptureMuxer(object source, VFIPDirectCaptureMuxer value)
        {
            ((DSNetworkSource)source).DirectCaptureMuxer = value;
        }

        internal static bool InitNetworkDirectCapture(object source)
        {
            // The bool from DirectCaptureInit is returned as is. Any effect of the DirectCapture
            // and DirectCaptureMuxer properties set above depends on DSNetworkSource.
            return ((DSNetworkSource)source).DirectCaptureInit();
        }

        internal static bool InitNetworkInterface(object source)
        {
            // InitIntf is the interface-level init of the network source, a separate call from
            // InitNetworkSource, which takes a graph.
            return ((DSNetworkSource)source).InitIntf();
        }

        internal static void BuildNetworkDirectCapture(object source, object filename, bool value)
        {
            ((DSNetworkSource)source).DirectCaptureBuild((string)filename, value);
        }

        internal static void ClearLameEncoder(object encoder)
        {
            ((DSLameEncoder)encoder).Clear();
        }

        internal static void SetLameFileName(object encoder, object value)
        {
            ((DSLameEncoder)encoder).FileName = (string)value;
        }

        /// <summary>
        /// The bitrate and quality values are forwarded without any range check, so out-of-range
        /// numbers reach DSLameEncoder unchanged.
        /// </summary>
        internal static void SetLameCbrBitrate(object encoder, int value)
        {
            ((DSLameEncoder)encoder).CBRBitrate = value;
        }

        internal static void SetLameCopyright(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).Copyright = value;
        }

        internal static void SetLameDisableShortBlocks(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).DisableShortBlocks = value;
        }

        internal static void SetLameEncodingQuality(object encoder, int value)
        {
            ((DSLameEncoder)encoder).EncodingQuality = value;
        }

        internal static void SetLameForceMono(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).ForceMono = value;
        }

        internal static void SetLameKeepAllFrequencies(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).KeepAllFrequencies = value;
        }

        internal static void SetLameOriginal(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).Original = value;
        }

        /// <summary>
        /// StrictlyEnforceVBRMinBitrate is exposed here, but this group has no helper that sets a
        /// VBR minimum on the standalone encoder. Only the AVI encoder's LAME settings include one.
        /// </summary>
        internal static void SetLameStrictVbrMinBitrate(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).StrictlyEnforceVBRMinBitrate = value;
        }

        internal static void SetLameStrictIsoCompliance(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).StrictIsoCompliance = value;
        }

        internal static void SetLameVbrMaxBitrate(object encoder, int value)
        {
            ((DSLameEncoder)encoder).VBRMaxBitrate = value;
        }

        internal static void SetLameVoiceEncodingMode(object encoder, bool value)
        {
            ((DSLameEncoder)encoder).VoiceEncodingMode = value;
        }

        internal static int ConnectLameIn(object encoder, object graph, object pin)
        {
            // The upstream pin is connected into the LAME encoder, and the int result is returned
            // unchanged.
            return ((DSLameEncoder)encoder).ConnectIn((IFilterGraph2)graph, (IPin)pin);
        }

        internal static bool BuildLameEncoder(object encoder, object graph)
        {
            return ((DSLameEncoder)encoder).Build((IFilterGraph2)graph);
        }

        internal static void ClearAcmEncoder(object encoder)
        {
            ((DSACMEncoder)encoder).Clear();
        }

        /// <summary>
        /// The value is written to the ACM encoder's BPS property as an int, unconverted. Whatever
        /// unit BPS uses is defined by DSACMEncoder, not by this helper.
        /// </summary>
        internal static void SetAcmBitsPerSecond(object encoder, int value)
        {
            ((DSACMEncoder)encoder).BPS = value;
        }

        internal static void SetAcmFileName(object encoder, object value)
        {
            ((DSACMEncoder)encoder).FileName = (string)value;
        }

        internal static bool InitAcmEncoder(object encoder, object graph)
        {
            return ((DSACMEncoder)encoder).Init((IFilterGraph2)graph);
        }

        internal static bool InitResizeInterface(object resize)
        {
            // The bool from the resize filter's InitIntf is returned as is, just like the network
            // and grabber InitIntf helpers.
            return ((DSResize)resize).InitIntf();
        }

        /// <summary>
        /// The crop values are set only for the top and bottom, and only a width is set for the
        /// target size. No helper here sets a height or side crops.
        /// </summary>
        internal static void SetResizeCropBottom(object resize, int value)
        {
            ((DSResize)resize).CropBottom = value;
        }

        internal static void SetResizeCropTop(object resize, int value)
        {
            ((DSResize)resize).CropTop = value;
        }

        internal static void SetResizeWidth(object resize, int value)
        {
            ((DSResize)resize).Width = value;
        }

        internal static void SetResizeMode(object resize, VFResizeMode value)
        {
            ((DSResize)resize).Mode = value;
        }

        internal static bool InitResizeClsid(object filter, object graph, Guid clsid)
        {
            // Despite the name, this helper casts to DSBaseFilter rather than DSResize, so it
            // creates any DSBaseFilter-derived wrapper from the given CLSID in the graph.
            return ((DSBaseFilter)filter).InitCLSID((IFilterGraph2)graph, clsid);
        }

        internal static void SetResizeFilterMode(object resize, VFResizeFilterMode value)
        {
            ((DSResize)resize).FilterMode = value;
        }

        internal static bool InitSampleGrabber(object grabber, object graph)
        {
            return ((DSSampleGrabber)grabber).Init((IFilterGraph2)graph);
        }

        internal static bool InitSampleGrabberInterface(object grabber)
        {
            return ((DSSampleGrabber)grabber).InitIntf();
        }

        internal static void SetGrabberMediaType(object grabber)
        {
            ((DSSampleGrabber)grabber).SetMediaType();
        }

        internal static void SetGrabberMethodToCall(object grabber, int value)
        {
            ((DSSampleGrabber)grabber).MethodToCall = value;
        }

        internal static void SetGrabberMediaTypeFilled(object grabber, bool value)
        {
            ((DSSampleGrabber)grabber).MediaTypeFilled = value;
        }

        internal static void ApplyGrabberParameters(object grabber)
        {
            ((DSSampleGrabber)grabber).ApplyParameters();
        }

        internal static int GetGrabberSampleRate(object grabber)
        {
            // The audio format values are read back from the grabber as ints. This class copies
            // nothing between the grabber and the VU meter, so the caller has to pass, for
            // example, the channel count and bytes per second to the meter setters itself.
            return ((DSSampleGrabber)grabber).SampleRate;
        }

        internal static void SetVuMeterChannels(object meter, int value)
        {
            ((VUMeter)meter).Channels = value;
        }

        internal static int GetGrabberBytesPerSecond(object grabber)
        {
            return ((DSSampleGrabber)grabber).BytesPerSecond;
        }

        internal static void SetVuMeterBytesPerSecond(object meter, int value)
        {
            ((VUMeter)meter).BytesPerSecond = value;
        }

        internal static int GetGrabberBitsPerSample(object grabber)
        {
            return ((DSSampleGrabber)grabber).BitsPerSample;
        }

        internal static int GetGrabberBlockAlign(object grabber)
        {
            return ((DSSampleGrabber)grabber).BlockAlign;
        }

        internal static void SetBdaDebugMode(object source, bool value)
        {
            ((DSBDASource)source).DebugMode = value;
        }

        internal static void SetBdaVideoCaptureMode(object source, bool value)
        {
            ((DSBDASource)source).VideoCaptureMode = value;
        }

        internal static void SetBdaPlayAudio(object source, bool value)
        {
            ((DSBDASource)source).PlayAudio = value;
        }

        internal static object GetBdaVideoOutputPin(object source)
        {
            // The source's dsVideoOutputPin field is returned directly as object, and the audio
            // pin below is returned the same way. Callers cast the result back to a pin type.
            return ((DSBDASource)source).dsVideoOutputPin;
        }

        internal static object GetBdaAudioOutputPin(object source)
        {
            return ((DSBDASource)source).dsAudioOutputPin;
        }

        internal static void DisposeVideoCaptureSource(object source)
        {
            ((DSVideoCaptureSource)source).Dispose();
        }

        internal static void SetVideoCaptureDevicePath(object source, object value)
        {
            ((DSVideoCaptureSource)source).DevicePath = (string)value;
        }

        internal static object GetVideoDeviceInitDoneMessage()
        {
            return Resources.Resources.Video_capture_device_Init___done;
        }

        internal static int GetCrossBarConnectionCount(object connections)
        {
            // Only a List<VFCrossBarConnections> is accepted. Any other collection, even a
            // List<object>, throws InvalidCastException, and an empty list returns 0.
            return ((List<VFCrossBarConnections>)connections).Count;
        }
    }
}
