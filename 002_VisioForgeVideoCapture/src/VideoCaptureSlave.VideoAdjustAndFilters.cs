using DirectShowLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.BDA;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Class VideoCapture_Slave (not started video capture with preview).
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Get video capture device TV tuner name. You can specify video capture device or 
        /// get value from the Video_CaptureDevice property.
        /// </summary>
        /// <returns></returns>
        public string Video_CaptureDevice_TV_Tuner_Name()
        {
            string result = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(Video_CaptureDevice))
                {
                    return result;
                }

                // A name is only looked up while the engine is not running (Stopped), as the
                // other device queries do: the temporary graph is built in the engine's graph
                // fields. While it runs, and when no device is set, an empty string is returned.
                if (this.Status != VFVideoCaptureStatus.Stopped)
                {
                    return result;
                }

                // A temporary source already built for this same device is reused, and its tuner
                // name is returned without rebuilding the graph.
                if ((string)GetVideoSourceName(dsTempVidCap) == Video_CaptureDevice)
                {
                    return dsTempVidCap.TVTuner;
                }

                // A temporary source built for a different device is cleared. Its graph and
                // builder are released before new ones are created, so the old COM objects are not
                // held.
                if (!string.IsNullOrEmpty((string)GetVideoSourceName(dsTempVidCap)))
                {
                    dsTempVidCap.Clear();

                    if (dsFilterGraph != null)
                    {
                        DSHelper.ReleaseCOM(dsFilterGraph);
                        dsFilterGraph = null;
                    }

                    if (dsCaptureBuilder != null)
                    {
                        DSHelper.ReleaseCOM(dsCaptureBuilder);
                        dsCaptureBuilder = null;
                    }
                }

                dsTempVidCap = new DSVideoCaptureSource();
                dsFilterGraph = new FilterGraph() as IFilterGraph2;
                dsCaptureBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;

                dsCaptureBuilder.SetFiltergraph(dsFilterGraph as IGraphBuilder);

                this.FillVidCap(ref dsTempVidCap);
                // TempMode is set after FillVidCap has copied the settings, and before InitSimple
                // builds the source into the new graph.
                dsTempVidCap.TempMode = true;

                dsTempVidCap.InitSimple(dsFilterGraph);

                result = dsTempVidCap.TVTuner;
            }
            catch // ignore any exceptions here
            {
            }

            return result;
        }

        /// <summary>
        /// Get current video capture device video adjustment values ranges.
        /// </summary>
        /// <param name="adjustType">Adjust type</param>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        /// <param name="steppingDelta">Setting delta value</param>
        /// <param name="default">Default value</param>
        /// <param name="auto">Is auto adjustment supported</param>
        /// <returns></returns>
        public bool Video_CaptureDevice_VideoAdjust_GetRanges(VFVideoHardwareAdjustment adjustType, out int min, out int max, out int steppingDelta, out int @default, out bool auto)
        {
            bool res = false;

            min = 0;
            max = 0;
            steppingDelta = 0;
            @default = 0;
            auto = false;

            IFilterGraph2 filterGraph = null;
            IBaseFilter device = null;
            IAMVideoProcAmp cameraControl = null;

            try
            {
                // When a capture source already exists, the ranges come from it. Otherwise a
                // throwaway graph is built just to query the device by name.
                if (dsVidCap != null)
                {
                    res = dsVidCap.VideoAdjust_GetRanges(adjustType, out min, out max, out steppingDelta, out @default, out auto);
                }
                else
                {
                    filterGraph = new FilterGraph() as IFilterGraph2;

                    device = FilterGraphTools.AddFilterByName(filterGraph, FilterCategory.VideoInputDevice, this.Video_CaptureDevice);
                    if (device == null)
                    {
                        DSHelper.ReleaseCOM(filterGraph);
                        return res;
                    }

                    cameraControl = device as IAMVideoProcAmp;
                    if (cameraControl == null)
                    {
                        DSHelper.ReleaseCOM(device);
                        DSHelper.ReleaseCOM(filterGraph);
                        return false;
                    }

                    DirectShowLib.VideoProcAmpFlags controlFlags;
                    // This cast assumes that the VFVideoHardwareAdjustment values line up
                    // one-to-one with DirectShow's VideoProcAmpProperty values.
                    VideoProcAmpProperty p = (VideoProcAmpProperty)adjustType;

                    int hr = cameraControl.GetRange(p, out min, out max, out steppingDelta, out @default, out controlFlags);
                    // Auto is true only when GetRange reports the auto flag.
                    // The min, max, delta and default values are filled even when hr is not zero,
                    // but the method then returns false.
                    if ((controlFlags & VideoProcAmpFlags.Auto) != 0)
                    {
                        auto = true;
                    }

                    if (hr == 0)
                    {
                        res = true;
                    }

                    DSHelper.ReleaseCOM(device);
                    DSHelper.ReleaseCOM(filterGraph);
                    DSHelper.ReleaseCOM(cameraControl);
                }
            }
            catch // ignore all errors here
            {
            }

            return res;
        }

        /// <summary>
        /// Get current video capture device video adjustment value.
        /// </summary>
        /// <param name="adjustType">Adjust type</param>
        /// <param name="value">Adjust value</param>
        /// <param name="auto">Is auto enabled</param>
        /// <returns></returns>
        public bool Video_CaptureDevice_VideoAdjust_GetValue(VFVideoHardwareAdjustment adjustType, out int value, out bool auto)
        {
            value = 0;
            auto = false;

            // Values can only be read from an existing capture source. Without one the method
            // returns false, with value 0 and auto false.
            if (dsVidCap != null)
            {
                return dsVidCap.VideoAdjust_GetValue(adjustType, out value, out auto);
            }

            return false;
        }

        /// <summary>
        /// Set current video capture device video adjustment value.
        /// </summary>
        /// <param name="adjustType">Adjust type</param>
        /// <param name="value">Adjust value</param>
        /// <param name="auto">Is auto enabled</param>
        /// <returns></returns>
        public bool Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment adjustType, int value, bool auto)
        {
            // The && short-circuits, so with no capture source this returns false and makes no
            // call.
            return dsVidCap != null && dsVidCap.VideoAdjust_SetValue(adjustType, value, auto);
        }

        /// <summary>
		/// Get valid video codecs.
		/// </summary>
		/// <returns>Video codecs list</returns>
		public List<string> Video_Codecs()
        {
            return this.FVideoCodecs;
        }

        /// <summary>
        /// Is codec has property page.
        /// </summary>
        /// <param name="name">Codec name</param>
        /// <param name="pageType">Page type</param>
        /// <returns></returns>
        public static bool Video_Codec_Has_Dialog(string name, VFPropertyPage pageType)
        {
            try
            {
                return DSHelper.HaveFilterPropertyPage(name, FilterCategory.VideoCompressorCategory, pageType);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Show codec property page.
        /// </summary>
        /// <param name="parent">Parent window handle</param>
        /// <param name="name">Codec name</param>
        /// <param name="pageType">Page type</param>
        public static void Video_Codec_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType)
        {
            try
            {
                DSHelper.ShowFilterPropertyPage(parent, name, FilterCategory.VideoCompressorCategory, pageType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Add video filter name.
        /// </summary>
        /// <param name="name"></param>
        public void Video_Filters_Add(string name)
        {
            this.FVideoFilters.Add(name);
        }

        /// <summary>
        /// Remove all filters names.
        /// </summary>
        public void Video_Filters_Clear()
        {
            this.FVideoFilters.Clear();
        }

        /// <summary>
        /// Delete filter name.
        /// Returns TRUE if success.
        /// </summary>
        /// <param name="name">Filter name.</param>
        /// <returns></returns>
        public bool Video_Filters_Delete(string name)
        {
            int index = FVideoFilters.IndexOf(name);
            // Only the first matching name is removed, so a name that was added twice stays in the
            // list once.
            if (index != -1)
            {
                this.FVideoFilters.Remove(name);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fill all available in system video deinterlace modes for VMR9.
        /// </summary>
        public void Video_Renderer_Deinterlace_Modes_Fill()
        {
            int hr;

            IFilterGraph2 filterGraph = null;
            IBaseFilter VMR = null;

            // Under Mono the method returns at once, without clearing the list.
            if (Helper.IsMono) return;

            try
            {
                // The list is cleared first, so any early return below leaves it empty rather than
                // holding modes from an earlier call.
                this.FVideoRendererDeinterlaceModes.Clear();
                if (this.Video_Renderer != VFVideoRenderer.VMR9) // only vmr9
                {
                    this.FVideoRendererDeinterlaceModes.Clear();
                    return;
                }

                Guid vmr9CLSID = new Guid("{51B4ABF3-748F-4E3B-A276-C828330E926A}");
                filterGraph = new FilterGraph() as IFilterGraph2;

                VMR = FilterGraphTools.AddFilterFromClsid(filterGraph, vmr9CLSID, Constants.VMR9_Renderer);
                if (VMR == null) return;

                DirectShowLib.IVMRFilterConfig9 FilterConfig = VMR as DirectShowLib.IVMRFilterConfig9;
                if (FilterConfig == null) return;

                // Windowless mode and one stream are set before the deinterlace control is
                // queried, so the renderer is configured when modes are asked for.
                FilterConfig.SetRenderingMode(DirectShowLib.VMR9Mode.Windowless);
                FilterConfig.SetNumberOfStreams(1);

                DirectShowLib.IVMRDeinterlaceControl9 deinterlaceControl = VMR as DirectShowLib.IVMRDeinterlaceControl9;
                if (deinterlaceControl == null) return;

                // A sample PAL-sized interlaced stream is described: 768x576, YV12, even field
                // first. With 25000/1000 = 25 input frames per second and 50000/1000 = 50 output
                // frames per second, there is one output frame per field.
                DirectShowLib.VMR9VideoDesc VideoDescription = new DirectShowLib.VMR9VideoDesc();
                VideoDescription.dwSize = Marshal.SizeOf(typeof(DirectShowLib.VMR9VideoDesc));
                VideoDescription.dwSampleWidth = 768;
                VideoDescription.dwSampleHeight = 576;
                VideoDescription.SampleFormat = DirectShowLib.VMR9SampleFormat.FieldInterleavedEvenFirst;
                VideoDescription.dwFourCC = DSHelper.MakeFOURCC("YV12");
                VideoDescription.InputSampleFreq.dwNumerator = 25000;
                VideoDescription.InputSampleFreq.dwDenominator = 1000;

                VideoDescription.OutputFrameFreq.dwNumerator = 50000;
                VideoDescription.OutputFrameFreq.dwDenominator = 1000;

                int deinterlaceModesLength = 0;
                // The first call passes a null array, so it only returns the number of modes. The
                // second call fills an array of that size.
                hr = deinterlaceControl.GetNumberOfDeinterlaceModes(ref VideoDescription, ref deinterlaceModesLength, null);

                if ((hr != 0) || (deinterlaceModesLength <= 0)) return;

                Guid[] deinterlaceModes = new Guid[deinterlaceModesLength];

                deinterlaceControl.GetNumberOfDeinterlaceModes(ref VideoDescription, ref deinterlaceModesLength, deinterlaceModes);

                DirectShowLib.VMR9DeinterlaceCaps deinterlaceCaps = new DirectShowLib.VMR9DeinterlaceCaps();
                deinterlaceCaps.dwSize = Marshal.SizeOf(typeof(DirectShowLib.VMR9DeinterlaceCaps));

                for (int i = 0; i < deinterlaceModesLength; i++)
                {
                    deinterlaceControl.GetDeinterlaceModeCaps(deinterlaceModes[i], ref VideoDescription, ref deinterlaceCaps);

                    string sMode = DSHelper.VMR9DeinterlaceModeToStr(deinterlaceCaps.DeinterlaceTechnology);

                    // Different mode GUIDs can map to the same technology string, so each string
                    // is added only once.
                    if (this.FVideoRendererDeinterlaceModes.IndexOf(sMode) == -1)
                    {
                        this.FVideoRendererDeinterlaceModes.Add(sMode);
                    }
                }
            }
            finally
            {
                DSHelper.ReleaseCOM(VMR);
                DSHelper.ReleaseCOM(filterGraph);
            }
        }

        /// <summary>
        /// Get list supported deinterlace modes for VMR9.
        /// Deinterlace modes filled only for VMR9.
        /// </summary>
        /// <returns></returns>
        public List<string> Video_Renderer_Deinterlace_Modes()
        {
            return this.FVideoRendererDeinterlaceModes;
        }

        /// <summary>
        /// Apply BDA parameters in the current device. 
        /// </summary>
        public void BDA_SetParameters()
        {
            if (Helper.IsMono) return;

            try
            {
                if (dsBDASource != null)
                {
                    // The graph is stopped before new tuning parameters are applied, and stopped
                    // again afterwards before it is rewired.
                    dsMediaControl.Stop();

                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, "af_init.grf");

                    dsBDASource.TuningParameters = this.BDA_TuningParameters;
                    dsBDASource.ApplyTuningParameters(dsFilterGraph);

                    dsMediaControl.Stop();

                    // The two lists are matched by index: each pair is one accepted (major type,
                    // subtype) combination. Here that means MPEG-2 video or H.264 video on the
                    // demux output.
                    List<Guid> majorTypes = new List<Guid>();
                    List<Guid> minorTypes = new List<Guid>();

                    majorTypes.Add(MediaType.Video);
                    minorTypes.Add(MediaSubType.Mpeg2Video);

                    majorTypes.Add(MediaType.Video);
                    minorTypes.Add(MediaSubType.H264);

                    IPin pinOut;

                    pinOut = DSHelper.GetPinWithMediaTypeAndSubtype(dsBDASource.dsMPEGDemux.Filter, PinDirection.Output, majorTypes, minorTypes);
                    DisconnectDemuxOutputPin(pinOut);
                    DSHelper.ReleaseCOM(pinOut);

                    // Filters left unconnected after the demux output pin is disconnected are
                    // removed, so that the renderer and effects filter can be added to a trimmed
                    // graph.
                    DSHelper.KillNotConnectedFilters(dsFilterGraph, false, true, true);

                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, "af_kill.grf");
                    AddVideoRenderer();

                    dsVideoEffects = new DSVideoEffectsPro();
                    dsVideoEffects.Init(dsFilterGraph);
                    dsVideoEffects.InitIntf();

                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, "af0.grf");

                    // RenderStream lets the capture builder insert whatever intermediate filters
                    // are needed: first from the demux output into the effects filter, then from
                    // the effects filter into the main screen renderer.
                    dsCaptureBuilder.RenderStream(null, null, ((DSBaseFilter)dsBDASource.dsMPEGDemux).Filter, null, ((DSBaseFilter)dsVideoEffects).Filter);
                    dsCaptureBuilder.RenderStream(null, null, ((DSBaseFilter)dsVideoEffects).Filter, null, (IBaseFilter)GetScreenVideoRenderer(dsMainScreen));

                    dsMainScreen.UpdateRenderer(dsFilterGraph);
                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, "af_final.grf");

                    dsMediaControl.Run();

                    // The graph runs for one second before it is stopped, so that the pin
                    // connections made by the render calls are in place when the renderer's input
                    // pin is read below.
                    Thread.Sleep(1000);

                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, "af1.grf");

                    DirectShowLib.IPin pinIn;

                    dsMediaControl.Stop();
                    DSHelper.GetPin(dsMainScreen.dsVideoRenderer, PinDirection.Input, 1, out pinIn);

                    // Any output pin kept from an earlier call is released before ConnectedTo
                    // overwrites the field, so the old COM reference does not leak.
                    DSHelper.ReleaseCOM(dsVideoOutputPin);
                    // The pin that fed the renderer is kept in dsVideoOutputPin. The renderer is
                    // then disconnected, removed and disposed, which leaves that upstream pin free
                    // for another consumer.
                    pinIn.ConnectedTo(out dsVideoOutputPin);

                    DSHelper.DisconnectPin(pinIn);
                    DSHelper.ReleaseCOM(pinIn);

                    dsFilterGraph.RemoveFilter((IBaseFilter)GetScreenVideoRenderer(dsMainScreen));
                    dsMainScreen.Clear();

                    dsMainScreen.Dispose();
                    dsMainScreen = null;

                    FilterGraphTools.SaveGraphAsText(dsFilterGraph, "af_end.grf");

                    // The graph is run and then stopped again once the renderer is gone, so it
                    // ends in a stopped state with the new topology.
                    dsMediaControl.Run();
                    dsMediaControl.Stop();
                }
            }
            catch (Exception ex)
            {
                LogError(Logger, nameof(BDA_SetParameters) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Get current adapter parameters.
        /// </summary>
        public void BDA_GetParameters()
        {
            try
            {
                if (dsBDASource != null)
                {
                    // The source's tuning state is refreshed before being copied, so
                    // BDA_TuningParameters reflects the adapter and not the last values set.
                    RefreshBdaTune(dsBDASource);
                    BDA_TuningParameters = dsBDASource.TuningParameters;
                }
            }
            catch // ignore all errors here
            {
            }
        }

        /// <summary>
        /// Start separate capturing. This method start video separate video capturing from video capture device using external graph. 
        /// </summary>
        public bool SeparateCapture_Start()
        {
            try
            {
                if ((this.SeparateCapture_Enabled) && (dsGMFMediaControl != null))
                {
                    if ((this.Mode == VFVideoCaptureMode.VideoCaptureAndPreview) || (this.Mode == VFVideoCaptureMode.VideoCaptureAndPreview_Slave)
                        || (this.Mode == VFVideoCaptureMode.VideoPreview_AudioCapture) || (this.Mode == VFVideoCaptureMode.VideoCapture)                        
                        || (this.Mode == VFVideoCaptureMode.VideoPreview_AudioCapture_Slave))
                    {
                        // For capture modes, the output file is deleted and a test write is made
                        // to check that the path can be written. The test file is then deleted
                        // before the graph runs.
                        if (File.Exists(this.Output_Filename))
                        {
                            File.Delete(this.Output_Filename);
                        }
                        try
                        {
                            FileInfo fi = new FileInfo(this.Output_Filename);
                            StreamWriter sw = fi.AppendText();
                            sw.WriteLine(string.Empty);
                            sw.Close();
                        }
                        catch
                        {
                            Logger.Error(UnableToCreateOutputFileText());
                            return false;
                        }

                        if (File.Exists(this.Output_Filename))
                        {
                            File.Delete(this.Output_Filename);
                        }
                    }

                    // Failures to run the graph or to bridge the graphs are logged, and the
                    // method returns false.
                    int hr = dsGMFMediaControl.Run();
                    if (hr != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_run_GMF_graph);
                        return false;
                    }

                    // The bridge connects the source graph's sink to the capture graph's sink, so
                    // samples flow into the separate recording graph.
                    hr = dsGMFBridge.BridgeGraphs(dsGMFSourceGraphSink.Filter, dsGMFCaptureGraphSink.Filter);
                    if (hr != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_bridge_graphs_in_GMF);
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Logger.Error(UnableToStartSeparateCaptureText());
                return false;
            }
        }
    }
}
