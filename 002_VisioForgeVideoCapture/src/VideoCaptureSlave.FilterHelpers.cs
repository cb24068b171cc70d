using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.DES;
using NLog;
using NLog.Config;
using NLog.Targets;
using VisioForge.MediaFramework.AForge.VisioForge;
using VisioForge.MediaFramework.BDA;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.Types;
using WindowsMediaLib;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Helpers of the slave: clearing the filter wrappers, motion detector and device profile
    /// setters, frame and audio processing steps, SBE steps, logging setup and error forwarding.
    /// Like the other helpers, they take object arguments and cast them to the wrapper type.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Clearing

        internal static void ClearInfTee(object tee)
        {
            ((DSInfTee)tee).Clear();
        }

        internal static void ClearSmartTee(object tee)
        {
            ((DSSmartTee)tee).Clear();
        }

        internal static void ClearResize(object resize)
        {
            ((DSResize)resize).Clear();
        }

        internal static void ClearScreen(object screen)
        {
            ((DSScreen)screen).Clear();
        }

        internal static void ClearPipSource(object pip)
        {
            ((DSPIPSource)pip).Clear();
        }

        internal static void ClearAudioEffects(object effects)
        {
            ((DSAudioEffects)effects).Clear();
        }

        internal static void ClearFfmpegEncoder(object encoder)
        {
            ((DSFFMPEGEncoder)encoder).Clear();
        }

        internal static void ClearMsMpegEncoder(object encoder)
        {
            ((DSMSMPEGEncoder)encoder).Clear();
        }

        internal static void ClearBdaSource(object source)
        {
            ((DSBDASource)source).Clear();
        }

        internal static void DisposeBdaSource(object source)
        {
            ((DSBDASource)source).Dispose();
        }

        /// <summary>
        /// Detaches the worker from the graph's event interface, so no event of the graph being
        /// torn down reaches it. The worker itself stays for the next graph.
        /// </summary>
        internal static void ClearEventWorker(object worker)
        {
            ((VFEventWorker)worker).SetMediaEventEx(null);
        }

        /// <summary>Disconnects the network sink's clients and closes it.</summary>
        internal static void CloseNetworkSink(object sink)
        {
            IWMWriterNetworkSink networkSink = (IWMWriterNetworkSink)sink;
            networkSink.Disconnect();
            networkSink.Close();
        }

        /// <summary>Removes every filter of the graph.</summary>
        internal static void RemoveAllGraphFilters(object graph)
        {
            FilterGraphTools.RemoveAllFilters((IGraphBuilder)graph);
        }

        /// <summary>Breaks the connection of a demultiplexer output pin, so the chain behind it becomes unconnected.</summary>
        internal static void DisconnectDemuxOutputPin(object pin)
        {
            DSHelper.DisconnectPin((IPin)pin);
        }

        /// <summary>Detaches the motion handler from the detector and disposes it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanMotionDetector(object detector)
        {
            AFMotionDetector motionDetector = (AFMotionDetector)detector;
            motionDetector.OnMotionDetection -= afMotionDetectionHandler;
            motionDetector.Dispose();
        }

        #endregion

        #region Setters

        internal static void SetMotionDetectorType(object detector, AFMotionDetectorType detectorType)
        {
            ((AFMotionDetector)detector).DetectorType = detectorType;
        }

        internal static void SetMotionDifferenceThreshold(object detector, int threshold)
        {
            ((AFMotionDetector)detector).DifferenceThreshold = threshold;
        }

        internal static void SetMotionGridHeight(object detector, int height)
        {
            ((AFMotionDetector)detector).GridHeight = height;
        }

        internal static void SetMotionHighlightColor(object detector, Color color)
        {
            ((AFMotionDetector)detector).HighlightColor = color;
        }

        internal static void SetMotionHighlightGrid(object detector, bool value)
        {
            ((AFMotionDetector)detector).HighlightMotionGrid = value;
        }

        internal static void SetMotionHighlightRegions(object detector, bool value)
        {
            ((AFMotionDetector)detector).HighlightMotionRegions = value;
        }

        internal static void SetMotionKeepObjectsEdges(object detector, bool value)
        {
            ((AFMotionDetector)detector).KeepObjectsEdges = value;
        }

        internal static void SetDeviceProfileId(object profile, string value)
        {
            ((DSDeviceProfile)profile).ID = value;
        }

        internal static void SetDeviceProfileTv(object profile, bool value)
        {
            ((DSDeviceProfile)profile).TV = value;
        }

        internal static void SetDeviceProfileRadio(object profile, bool value)
        {
            ((DSDeviceProfile)profile).Radio = value;
        }

        internal static void SetDeviceProfileBda(object profile, bool value)
        {
            ((DSDeviceProfile)profile).BDA = value;
        }

        internal static void SetDeviceProfileMpeg2(object profile, bool value)
        {
            ((DSDeviceProfile)profile).MPEG2 = value;
        }

        internal static void SetDeviceProfileTvTuner(object profile, string value)
        {
            ((DSDeviceProfile)profile).TVTuner = value;
        }

        internal static void SetDeviceProfileTvAudio(object profile, string value)
        {
            ((DSDeviceProfile)profile).TVAudio = value;
        }

        internal static void SetDeviceProfileMux(object profile, string value)
        {
            ((DSDeviceProfile)profile).Mux = value;
        }

        internal static void SetDeviceProfileVideoEncoder(object profile, string value)
        {
            ((DSDeviceProfile)profile).VideoEncoder = value;
        }

        internal static void SetWmv8ProfileDescription(object profile, string description)
        {
            ((DSWMV8Profile)profile).Description = description;
        }

        internal static void SetCustomEncodeAudio(object encoder, bool value)
        {
            ((DSCustomEncoder)encoder).AudioEnabled = value;
        }

        internal static int GetCrossBarRelatedPinIndex(object pin)
        {
            return ((VFCrossBarInputPin)pin).RelatedPinIndex;
        }

        #endregion

        #region Frame and audio steps

        /// <summary>Feeds an audio buffer to the VU meter, which raises the levels it measures.</summary>
        internal static void ProcessVuMeterBuffer(object meter, IntPtr buffer, int bufferLen)
        {
            ((VUMeter)meter).Process(buffer, bufferLen);
        }

        internal static void CheckOpenClBuffers(object openCL, byte[] frame, Size size)
        {
            ((DSOpenCL)openCL).CheckBuffers(frame, size);
        }

        /// <summary>Runs the OpenCL effects on the frame and writes the result into the output buffer.</summary>
        internal static void ProcessOpenClImage(object openCL, byte[] frame, IntPtr output, int width, int height)
        {
            ((DSOpenCL)openCL).ProcessImage(frame, output, width, height);
        }

        /// <summary>Copies a frame of the given length into the WPF shared memory.</summary>
        internal static unsafe void CopyFrameMemory(IntPtr target, IntPtr source, int length)
        {
            Buffer.MemoryCopy((void*)source, (void*)target, length, length);
        }

        /// <summary>
        /// The frame of the file's first video stream at the time in seconds, through the media
        /// detector; null when the file has no video stream or no frame can be decoded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFrameFromFile(string filename, int time)
        {
            IMediaDet detector = new MediaDet();
            if (detector.put_Filename(filename) != 0 || detector.get_OutputStreams(out int streams) != 0)
            {
                return null;
            }

            for (int i = 0; i < streams; i++)
            {
                int width = 0;
                int height = 0;
                AMMediaType mediaType = new AMMediaType();
                if (detector.put_CurrentStream(i) != 0 || detector.get_StreamMediaType(mediaType) != 0)
                {
                    continue;
                }

                try
                {
                    if (mediaType.majorType != MediaType.Video || mediaType.formatType != FormatType.VideoInfo || mediaType.formatPtr == IntPtr.Zero)
                    {
                        continue;
                    }

                    VideoInfoHeader header = (VideoInfoHeader)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));
                    width = header.BmiHeader.Width;
                    height = Math.Abs(header.BmiHeader.Height);
                }
                finally
                {
                    DsUtils.FreeAMMediaType(mediaType);
                }

                // The detector returns a BITMAPINFOHEADER followed by the 24-bit DIB rows.
                if (detector.GetBitmapBits(time, out int size, IntPtr.Zero, width, height) != 0 || size <= 0)
                {
                    return null;
                }

                IntPtr buffer = Marshal.AllocCoTaskMem(size);
                try
                {
                    if (detector.GetBitmapBits(time, out size, buffer, width, height) != 0)
                    {
                        return null;
                    }

                    int headerSize = Marshal.ReadInt32(buffer);
                    byte[] pixels = new byte[size - headerSize];
                    Marshal.Copy(buffer + headerSize, pixels, 0, pixels.Length);

                    Bitmap bitmap = null;
                    ImageHelper.ByteArrayToBitmap(pixels, width, height, PixelFormat.Format24bppRgb, ref bitmap);
                    return bitmap;
                }
                finally
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
            }

            return null;
        }

        #endregion

        #region SBE

        internal static bool IsSbeIntfAvailable(object encoder)
        {
            return ((DSSBEEncoder)encoder).IntfAvailable;
        }

        /// <summary>Starts the Stream Buffer sink before the graph runs; returns the HRESULT.</summary>
        internal static int StartSbeEncoder(object encoder)
        {
            return ((DSSBEEncoder)encoder).Start();
        }

        /// <summary>Connects the video output pin to the SBE encoder's video input; returns the HRESULT.</summary>
        internal static int ConnectSbeVideoInput(object encoder, object graph, object pin)
        {
            return ((DSSBEEncoder)encoder).Pin_Connect((IFilterGraph2)graph, 1, (IPin)pin);
        }

        #endregion

        #region Messages, logging and errors

        internal static string GetMainRendererConnectError()
        {
            return Resources.Resources.Can_t_connect_main_video_renderer_to_Inf_Tee;
        }

        internal static string GetAdditionalRendererConnectError()
        {
            return Resources.Resources.Can_t_connect_additional_video_renderer;
        }

        /// <summary>
        /// Sets up logging from Debug_Mode and Debug_Dir: in debug mode with a directory, every
        /// message goes to a log file there. In every mode each error logged is raised through
        /// VFErrorProvider.OnError.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigureNLog()
        {
            LoggingConfiguration configuration = new LoggingConfiguration();
            if (this.debugMode && !string.IsNullOrEmpty(this.debugDir))
            {
                FileTarget file = new FileTarget("file")
                {
                    FileName = Path.Combine(this.debugDir, "VideoCapture.log"),
                    Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception}"
                };
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
            }

            configuration.AddRule(LogLevel.Error, LogLevel.Fatal, new MethodCallTarget("errors", (e, args) => VFErrorProvider.Raise(e.FormattedMessage)));

            SetLoggingConfiguration(configuration);
        }

        /// <summary>Hands an error reported through VFErrorProvider on to this instance's OnError.</summary>
        private void VFErrorProviderOnOnError(object sender, ErrorsEventArgs e)
        {
            this.errorsHandler?.Invoke(this, e);
        }

        #endregion
    }
}
