/*
 * Static one-line helpers that each take loosely typed object arguments, cast them to one concrete
 * type and forward to a single member or library call. The types are DirectShow, BDA, encoder,
 * crossbar, OpenCL, file, logging or WinForms types, and results come back unchanged, with strings
 * and wrappers boxed as object. The helpers keep no state of their own; all state lives in the
 * objects passed in. Passing an object of the wrong type throws InvalidCastException, and passing
 * null usually throws NullReferenceException at the member access. Status codes and bool results
 * are returned without interpretation, so callers must check them.
 */
namespace VisioForge.VideoCapture
{
    using DirectShowLib;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using VisioForge.MediaFramework;
    using VisioForge.MediaFramework.BDA;
    using VisioForge.MediaFramework.Classes;
    using VisioForge.MediaFramework.DS;
    using VisioForge.MediaFramework.OpenCL;
    using VisioForge.MediaFramework.VisioForge;
    using VisioForge.Types;

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Returns the zero-based index of the first match under the given comparison, or -1 if
        /// there is none. An empty value yields 0, and a null value makes IndexOf throw
        /// ArgumentNullException. Example: "Audio Capture" and "cap" with OrdinalIgnoreCase give 6.
        /// </summary>
        internal static int StringIndexOf(object text, object value, StringComparison comparison)
        {
            return ((string)text).IndexOf((string)value, comparison);
        }

        /// <summary>
        /// Reads the availability flag directly from the screen-capture object; no probing happens
        /// here.
        /// </summary>
        internal static bool IsScreenCaptureIntfAvailable(object screenCapture)
        {
            return ((DSScreenCapture)screenCapture).IntfAvailable;
        }

        /// <summary>
        /// Assigns Top as given, with no range check and no comparison against Bottom.
        /// </summary>
        internal static void SetScreenCaptureTop(object screenCapture, int value)
        {
            ((DSScreenCapture)screenCapture).Top = value;
        }

        internal static int GetScreenCaptureTop(object screenCapture)
        {
            return ((DSScreenCapture)screenCapture).Top;
        }

        /// <summary>
        /// Returns Bottom as stored; this helper does not check it against Top.
        /// </summary>
        internal static int GetScreenCaptureBottom(object screenCapture)
        {
            return ((DSScreenCapture)screenCapture).Bottom;
        }

        /// <summary>
        /// The friendly name is returned boxed as object, so callers must cast it back to string.
        /// </summary>
        internal static object GetDeviceFriendlyName(object device)
        {
            return ((DsDevice)device).FriendlyName;
        }

        /// <summary>
        /// A null line passes the string cast and makes WriteLine emit only the line terminator.
        /// </summary>
        internal static void WriteLineToWriter(object writer, object line)
        {
            ((TextWriter)writer).WriteLine((string)line);
        }

        /// <summary>
        /// Returns the resource string as object with no formatting or substitution, like every
        /// other helper here that ends in Text.
        /// </summary>
        internal static object UnableToCreateOutputFileText()
        {
            return Resources.Resources.Unable_to_create_output_file;
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent. It does throw for a null or empty
        /// path, a missing directory or a file in use.
        /// </summary>
        internal static void DeleteFile(object path)
        {
            File.Delete((string)path);
        }

        /// <summary>
        /// Logs at Debug level through NLog; whether anything is written depends on the logger's
        /// configuration.
        /// </summary>
        internal static void LogDebug(object logger, object message)
        {
            ((NLog.Logger)logger).Debug((string)message);
        }

        /// <summary>
        /// Takes the DSVideoEffectsPro wrapper, whereas SetEffectsSgCallback casts its argument to
        /// the IVFEffectsPro interface instead.
        /// </summary>
        internal static object GetVideoEffectsMainIntf(object effects)
        {
            return ((DSVideoEffectsPro)effects).MainIntf;
        }

        /// <summary>
        /// The callback must be a BufferCBProc delegate. The int status from set_sg_callback_32 is
        /// returned unchanged.
        /// </summary>
        internal static int SetEffectsSgCallback(object effects, object callback)
        {
            return ((IVFEffectsPro)effects).set_sg_callback_32((BufferCBProc)callback);
        }

        /// <summary>
        /// Same pattern as the effects callback, but for the motion-detection config and a
        /// MotionCBProc delegate.
        /// </summary>
        internal static int SetMotionDetectionCallback(object config, object callback)
        {
            return ((IVFMotDetConfig)config).SetCallback((MotionCBProc)callback);
        }

        /// <summary>
        /// The encoder's Stop has no result, while the source's Stop below returns bool.
        /// </summary>
        internal static void StopSbeEncoder(object encoder)
        {
            ((DSSBEEncoder)encoder).Stop();
        }

        internal static bool StopSbeSource(object source)
        {
            return ((DSSBESource)source).Stop();
        }

        /// <summary>
        /// Invalidate only marks the control for repainting; the actual paint happens later through
        /// the control's message loop.
        /// </summary>
        internal static void InvalidateControl(object control)
        {
            ((Control)control).Invalidate();
        }

        /// <summary>
        /// Returns the DirectShow HRESULT from Run. S_FALSE (1) means the graph has not finished
        /// changing state, not that Run failed.
        /// </summary>
        internal static int RunMediaControl(object mediaControl)
        {
            return ((IMediaControl)mediaControl).Run();
        }

        /// <summary>
        /// Writes a text description of the graph's filters to the named file via FilterGraphTools.
        /// </summary>
        internal static void SaveFilterGraphAsText(object filterGraph, object fileName)
        {
            FilterGraphTools.SaveGraphAsText((IFilterGraph2)filterGraph, (string)fileName);
        }

        /// <summary>
        /// Clears the list in place, so every holder of the same list reference sees it empty.
        /// </summary>
        internal static void ClearCrossBarConnections(object connections)
        {
            ((List<VFCrossBarConnections>)connections).Clear();
        }

        /// <summary>
        /// Stores the crossbar input pin index without validating it.
        /// </summary>
        internal static void SetConnectionInPin(object connection, int pin)
        {
            ((VFCrossBarConnections)connection).InPin = pin;
        }

        internal static void SetConnectionOutPin(object connection, int pin)
        {
            ((VFCrossBarConnections)connection).OutPin = pin;
        }

        internal static void ClearCrossBarOutputPins(object pins)
        {
            ((List<VFCrossBarOutputPin>)pins).Clear();
        }

        internal static void SetInputPinRelatedIndex(object pin, int index)
        {
            ((VFCrossBarInputPin)pin).RelatedPinIndex = index;
        }

        /// <summary>
        /// Maps the connector type to a display name through DSHelper and returns it boxed.
        /// </summary>
        internal static object GetPhysicalPinName(PhysicalConnectorType connectorType)
        {
            return DSHelper.Crossbar_GetPhysicalPinName(connectorType);
        }

        /// <summary>
        /// string.Concat calls ToString on each argument and treats null as empty. Example: "Video
        /// ", 2 and null give "Video 2".
        /// </summary>
        internal static object ConcatStrings(object first, object second, object third)
        {
            return string.Concat(first, second, third);
        }

        internal static void SetInputPinName(object pin, object name)
        {
            ((VFCrossBarInputPin)pin).Name = (string)name;
        }

        internal static void SetOutputPinName(object pin, object name)
        {
            ((VFCrossBarOutputPin)pin).Name = (string)name;
        }

        /// <summary>
        /// Records the input index this output pin is routed to; the hardware routing is not
        /// changed here.
        /// </summary>
        internal static void SetOutputPinRoutedTo(object pin, int index)
        {
            ((VFCrossBarOutputPin)pin).RoutedTo = index;
        }

        internal static object GetOutputPinName(object pin)
        {
            return ((VFCrossBarOutputPin)pin).Name;
        }

        /// <summary>
        /// IAMCrossbar.CanRoute takes the output index first, then the input index. It returns S_OK
        /// (0) when the route is possible and S_FALSE (1) when it is not.
        /// </summary>
        internal static int CanCrossbarRoute(object crossbar, int outputPin, int inputPin)
        {
            return ((IAMCrossbar)crossbar).CanRoute(outputPin, inputPin);
        }

        internal static void SetInputPinRealIndex(object pin, int index)
        {
            ((VFCrossBarInputPin)pin).RealPinIndex = index;
        }

        /// <summary>
        /// SetFiltergraph makes the capture graph builder build into the given graph. Without this
        /// call the builder creates its own graph when it first needs one.
        /// </summary>
        internal static int SetCaptureGraphFilterGraph(object captureGraph, object graphBuilder)
        {
            return ((ICaptureGraphBuilder2)captureGraph).SetFiltergraph((IGraphBuilder)graphBuilder);
        }

        /// <summary>
        /// Classification is left entirely to DSHelper, which receives both the filter and its
        /// name.
        /// </summary>
        internal static VFDeviceType DetectVideoCaptureType(object filter, object deviceName)
        {
            return DSHelper.DetectVideoCaptureDeviceType((IBaseFilter)filter, (string)deviceName);
        }

        internal static void ClearEnumMediaTypes(object mediaTypes)
        {
            ((VFEnumMediaType)mediaTypes).Clear();
        }

        /// <summary>
        /// On VMR-9 this must happen before any input pin connects. It switches the renderer into
        /// mixing mode, which allows at most 16 streams.
        /// </summary>
        internal static int SetVmrStreamCount(object filterConfig, int count)
        {
            return ((IVMRFilterConfig9)filterConfig).SetNumberOfStreams(count);
        }

        /// <summary>
        /// Returns the unmanaged size in bytes, for example 4 for typeof(int). Generic types make
        /// Marshal.SizeOf throw ArgumentException.
        /// </summary>
        internal static int GetMarshalSize(Type type)
        {
            return Marshal.SizeOf(type);
        }

        /// <summary>
        /// Applies tuning with the graph supplied, whereas RefreshBdaTune below calls TuneGet with
        /// no graph.
        /// </summary>
        internal static void SetBdaTune(object source, object filterGraph)
        {
            ((DSBDASource)source).TuneSet((IFilterGraph2)filterGraph);
        }

        /// <summary>
        /// Casts to IPin and leaves the disconnection to DSHelper.
        /// </summary>
        internal static void DisconnectPin(object pin)
        {
            DSHelper.DisconnectPin((IPin)pin);
        }

        internal static void RefreshBdaTune(object source)
        {
            ((DSBDASource)source).TuneGet();
        }

        /// <summary>
        /// File.Exists never throws. It returns false for a null, empty or invalid path and when
        /// access is denied.
        /// </summary>
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// BridgeGraphs takes the sink filter first, then the source filter. Its int status is
        /// returned unchanged.
        /// </summary>
        internal static int BridgeGmfGraphs(object bridge, object sinkFilter, object sourceFilter)
        {
            return ((IGMFBridgeController)bridge).BridgeGraphs((IBaseFilter)sinkFilter, (IBaseFilter)sourceFilter);
        }

        internal static object UnableToStartSeparateCaptureText()
        {
            return Resources.Resources.Unable_to_start_separate_capture;
        }

        internal static object UnableToBridgeGmfGraphsText()
        {
            return Resources.Resources.Unable_to_bridge_graphs_in_GMF;
        }

        internal static object UnableToStopSeparateCaptureText()
        {
            return Resources.Resources.Unable_to_stop_separate_capture;
        }

        /// <summary>
        /// AppendText returns a UTF-8 StreamWriter and creates the file if it is missing. The
        /// caller owns the writer and should close it, for example with CloseWriter.
        /// </summary>
        internal static object CreateAppendWriter(object fileInfo)
        {
            return ((FileInfo)fileInfo).AppendText();
        }

        /// <summary>
        /// Close flushes buffered text and releases the underlying file handle.
        /// </summary>
        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        /// <summary>
        /// This and the next three helpers look alike, but each casts to its own encoder class. The
        /// helper must therefore match the encoder actually held, or an InvalidCastException
        /// follows.
        /// </summary>
        internal static int ChangeAviFilename(object encoder, object fileName)
        {
            return ((DSAVIEncoder)encoder).ChangeFilename((string)fileName);
        }

        internal static int ChangeWmvFilename(object encoder, object fileName)
        {
            return ((DSWMVEncoder)encoder).ChangeFilename((string)fileName);
        }

        internal static int ChangeDvFilename(object encoder, object fileName)
        {
            return ((DSDVEncoder)encoder).ChangeFilename((string)fileName);
        }

        internal static int ChangeCustomFilename(object encoder, object fileName)
        {
            return ((DSCustomEncoder)encoder).ChangeFilename((string)fileName);
        }

        /// <summary>
        /// Calls Clear on the DSBaseFilter wrapper; what that releases is up to the wrapper.
        /// </summary>
        internal static void ClearBaseFilter(object filter)
        {
            ((DSBaseFilter)filter).Clear();
        }

        internal static object GmfBridgeUnableToBridgeGraphsText()
        {
            return Resources.Resources.GMF_bridge__Unable_to_bridge_graphs;
        }

        /// <summary>
        /// Empties the effect list in place; the effects themselves are not disposed here.
        /// </summary>
        internal static void ClearOpenClEffects(object effects)
        {
            ((List<VFOpenCLEffectBase>)effects).Clear();
        }

        internal static object GetOpenClEffectName(object effect)
        {
            return ((VFOpenCLEffectBase)effect).Name;
        }

        /// <summary>
        /// Rebuilds the OpenCL kernel from the wrapper's current state.
        /// </summary>
        internal static void UpdateOpenClKernel(object openCl)
        {
            ((DSOpenCL)openCl).UpdateKernel();
        }

        /// <summary>
        /// The cast requires exactly List&lt;object&gt;. Because generic lists are not covariant, a
        /// List&lt;string&gt; passed here throws InvalidCastException.
        /// </summary>
        internal static void ClearObjectList(object list)
        {
            ((List<object>)list).Clear();
        }

        /// <summary>
        /// Only sets the flag on the effect object; this helper does not call UpdateOpenClKernel.
        /// </summary>
        internal static void SetOpenClEffectEnabled(object effect, bool enabled)
        {
            ((VFOpenCLEffectBase)effect).Enabled = enabled;
        }

        internal static object UnableToSetCameraControlPropertyText()
        {
            return Resources.Resources.Unable_to_set_camera_control_property__Error_code;
        }

        internal static object UnableToGetCameraControlValueText()
        {
            return Resources.Resources.Unable_to_get_camera_control_property_value__Error_code;
        }

        internal static object UnableToGetCameraControlRangeText()
        {
            return Resources.Resources.Unable_to_get_camera_control_property_value_range__Error_code;
        }

        /// <summary>
        /// Start returns int, while Pause, Resume, Stop and SetPosition return bool, so each result
        /// has to be tested in its own way.
        /// </summary>
        internal static int StartSbeSource(object source)
        {
            return ((DSSBESource)source).Start();
        }

        internal static bool PauseSbeSource(object source)
        {
            return ((DSSBESource)source).Pause();
        }

        internal static bool ResumeSbeSource(object source)
        {
            return ((DSSBESource)source).Resume();
        }

        /// <summary>
        /// Position and duration are plain ints whose units are defined by DSSBESource.
        /// </summary>
        internal static bool SetSbeSourcePosition(object source, int position)
        {
            return ((DSSBESource)source).SetPosition(position);
        }

        internal static int GetSbeSourceDuration(object source)
        {
            return ((DSSBESource)source).GetDuration();
        }

        internal static int GetSbeSourcePosition(object source)
        {
            return ((DSSBESource)source).GetPosition();
        }

        internal static object UnableToConnectDspText()
        {
            return Resources.Resources.Unable_to_connect_DSP;
        }

        internal static object UnableToCreateDspFilterText()
        {
            return Resources.Resources.Unable_to_create_DSP_filter;
        }

        internal static object InputAudioDeviceNotFoundText()
        {
            return Resources.Resources.Input_audio_device_not_found;
        }

        /// <summary>
        /// Sets the capture-mode flag on the source wrapper only.
        /// </summary>
        internal static void SetVideoCaptureMode(object source, bool videoCaptureMode)
        {
            ((DSVideoCaptureSource)source).VideoCaptureMode = videoCaptureMode;
        }

        internal static void SetVideoCaptureFilename(object source, object fileName)
        {
            ((DSVideoCaptureSource)source).Filename = (string)fileName;
        }

        internal static void SetVideoCaptureDvResolution(object source, VFDVVideoResolution resolution)
        {
            ((DSVideoCaptureSource)source).DVDecVideoRes = resolution;
        }

        /// <summary>
        /// InitDeviceSimple receives the graph and reports success as bool.
        /// </summary>
        internal static bool InitVideoCaptureDevice(object source, object filterGraph)
        {
            return ((DSVideoCaptureSource)source).InitDeviceSimple((IFilterGraph2)filterGraph);
        }

        /// <summary>
        /// Returns the public field dsAudioOutputPin boxed as object.
        /// </summary>
        internal static object GetVideoCaptureAudioOutputPin(object source)
        {
            return ((DSVideoCaptureSource)source).dsAudioOutputPin;
        }

        internal static object UnableToFindAudioOutputPinText()
        {
            return Resources.Resources.Unable_to_find_audio_input_device__output_pin___2;
        }

        /// <summary>
        /// Build receives the graph and reports success as bool; the AVI variant below follows the
        /// same shape.
        /// </summary>
        internal static bool BuildWebMGraph(object encoder, object filterGraph)
        {
            return ((DSWebMEncoder)encoder).Build((IFilterGraph2)filterGraph);
        }

        internal static void ClearWebMEncoder(object encoder)
        {
            ((DSWebMEncoder)encoder).Clear();
        }

        internal static void SetWebMFilename(object encoder, object fileName)
        {
            ((DSWebMEncoder)encoder).Filename = (string)fileName;
        }

        internal static void SetWebMAudioEnabled(object encoder, bool enabled)
        {
            ((DSWebMEncoder)encoder).AudioEnabled = enabled;
        }

        /// <summary>
        /// This and the other WebM setters assign properties directly with no validation, so any
        /// int or enum value passes through.
        /// </summary>
        internal static void SetWebMVideoBitrate(object encoder, int bitrate)
        {
            ((DSWebMEncoder)encoder).VideoBitrate = bitrate;
        }

        internal static void SetWebMVideoMode(object encoder, VP8QualityMode mode)
        {
            ((DSWebMEncoder)encoder).VideoMode = mode;
        }

        internal static void SetWebMVideoEndUsage(object encoder, VP8EndUsageMode mode)
        {
            ((DSWebMEncoder)encoder).VideoEndUsage = mode;
        }

        internal static void SetWebMVideoThreadCount(object encoder, int count)
        {
            ((DSWebMEncoder)encoder).VideoThreadCount = count;
        }

        internal static void SetWebMAudioQuality(object encoder, int quality)
        {
            ((DSWebMEncoder)encoder).AudioQuality = quality;
        }

        internal static void SetWebMAudioMinBitRate(object encoder, int bitrate)
        {
            ((DSWebMEncoder)encoder).AudioMinBitRate = bitrate;
        }

        internal static void SetWebMAudioMaxBitRate(object encoder, int bitrate)
        {
            ((DSWebMEncoder)encoder).AudioMaxBitRate = bitrate;
        }

        /// <summary>
        /// InitIntf reports success as bool.
        /// </summary>
        internal static bool InitWebMInterface(object encoder)
        {
            return ((DSWebMEncoder)encoder).InitIntf();
        }

        /// <summary>
        /// Connects the given pin to the encoder's video input in the graph and returns an int
        /// status.
        /// </summary>
        internal static int ConnectWebMVideoInput(object encoder, object filterGraph, object pin)
        {
            return ((DSWebMEncoder)encoder).ConnectVideoIn((IFilterGraph2)filterGraph, (IPin)pin);
        }

        /// <summary>
        /// isVideo selects a video or an audio stream, and discardUnconnected is passed to
        /// AddStream unchanged. The int status is returned.
        /// </summary>
        internal static int AddGmfBridgeStream(object bridge, bool isVideo, eFormatType formatType, bool discardUnconnected)
        {
            return ((IGMFBridgeController)bridge).AddStream(isVideo, formatType, discardUnconnected);
        }

        internal static object UnableToAddGmfAudioStreamText()
        {
            return Resources.Resources.Unable_to_add_GMF_bridge_audio_stream;
        }

        internal static object UnableToInsertGmfSinkFilterText()
        {
            return Resources.Resources.Unable_to_insert_GMF_bridge_sink_filter;
        }

        internal static object UnexpectedGmfBridgeAddErrorText()
        {
            return Resources.Resources.Unexpected_error_while_adding_GMF_bridge;
        }

        internal static object UnableToConnectGmfVideoOutputPinText()
        {
            return Resources.Resources.Unable_to_connect_GMF_bridge_to_video_output_pin;
        }

        /// <summary>
        /// The index selects which input of the DSBaseFilter receives the pin through ConnectInX.
        /// </summary>
        internal static int ConnectBaseFilterInput(object filter, object filterGraph, int index, object pin)
        {
            return ((DSBaseFilter)filter).ConnectInX((IFilterGraph2)filterGraph, index, (IPin)pin);
        }

        internal static object UnableToConnectGmfAudioOutputPinText()
        {
            return Resources.Resources.Unable_to_connect_GMF_bridge_to_audio_output_pin;
        }

        internal static object UnableToGetGmfVideoOutputPinText()
        {
            return Resources.Resources.Unable_to_get_video_output_pin_from_GMF_bridge;
        }

        /// <summary>
        /// Returns the pin from DSHelper boxed as object; the direction and media type are passed
        /// through unchanged.
        /// </summary>
        internal static object GetFreePinWithMediaType(object filter, PinDirection direction, Guid mediaType)
        {
            return DSHelper.GetFreePinWithMediaType((IBaseFilter)filter, direction, mediaType);
        }

        internal static object UnableToGetGmfAudioOutputPinText()
        {
            return Resources.Resources.Unable_to_get_audio_output_pin_from_GMF_bridge;
        }

        internal static bool BuildAviGraph(object encoder, object filterGraph)
        {
            return ((DSAVIEncoder)encoder).Build((IFilterGraph2)filterGraph);
        }

        /// <summary>
        /// Calls Clear on the AVI encoder wrapper, mirroring ClearWebMEncoder.
        /// </summary>
        internal static void ClearAviEncoder(object encoder)
        {
            ((DSAVIEncoder)encoder).Clear();
        }
    }
}
