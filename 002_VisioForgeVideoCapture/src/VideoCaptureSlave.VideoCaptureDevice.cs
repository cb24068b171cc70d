/*
 * Queries and configures the selected DirectShow video capture device: crossbar routing, video
 * formats, frame rates, device type, audio output pins, property pages, dropped-frame counters and
 * signal state. The crossbar, format and frame-rate methods share a temporary capture source
 * (dsTempVidCap) and its graph (dsFilterGraph, dsCaptureBuilder), which stay alive between calls.
 * That source is rebuilt only when Video_CaptureDevice names a different device, and only while
 * the engine is Stopped. Video_CaptureDevice_CrossBar_Init fills FCrossbar, FCrossbarInputs and
 * FCrossbarOutputs, and Video_CaptureDevice_CrossBar_Outputs returns the list that call filled.
 * Device type detection and the audio-pin check build their own short-lived graphs, while
 * dropped-frame counts and signal presence read the live capture source dsVidCap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Slave video capture engine.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Methods

        /// <summary>
        /// Init cross bar.
        /// </summary>
        /// <returns>true - if success, false - fail.</returns>
        public bool Video_CaptureDevice_CrossBar_Init()
        {
            // Result is true only when a crossbar interface was obtained and enumeration finished;
            // the outer catch sets it back to false if enumeration fails.
            bool Result;
            DirectShowLib.IAMCrossbar crossBar = null;

            try
            {
                // The four lists are cleared before any early return, so a failed call leaves them
                // empty instead of holding the previous device's pins.
                this.FCrossbar.Clear();
                this.FCrossbarOutputs.Clear();
                this.FCrossbarInputs.Clear();
                this.FCrossbarConnections.Clear();
                List<string> pinNames = new List<string>();
                Result = false;
                // Errors while building the temporary graph are caught here; crossBar then stays
                // null, enumeration is skipped and the method returns false.
                try
                {
                    if (string.IsNullOrEmpty(this.Video_CaptureDevice))
                    {
                        return false;
                    }

                    if (this.Status != VFVideoCaptureStatus.Stopped)
                    {
                        // Crossbar data is read only while the engine status is Stopped.
                        return false;
                    }

                    // When the name matches, the existing graph is reused and only the crossbar
                    // interface is fetched again in the else branch.
                    if (this.dsTempVidCap.Name != this.Video_CaptureDevice) // Temp source changed, let's reconnect.
                    {
                        // An empty name means no temporary source was built yet, so there is no
                        // old graph or builder to release.
                        if (!string.IsNullOrEmpty(this.dsTempVidCap.Name))
                        {
                            // The old graph and builder are released before the fields are
                            // overwritten; replacing them first would lose the only references to
                            // them.
                            this.dsTempVidCap.Clear();

                            if (this.dsFilterGraph != null)
                            {
                                DSHelper.ReleaseCOM(this.dsFilterGraph);
                                this.dsFilterGraph = null;
                            }

                            if (this.dsCaptureBuilder != null)
                            {
                                ReleaseComObject(this.dsCaptureBuilder);
                                this.dsCaptureBuilder = null;
                            }
                        }

                        this.dsTempVidCap = new DSVideoCaptureSource();
                        this.dsFilterGraph = new FilterGraph() as IFilterGraph2;

                        // The builder is bound to the new graph with SetFiltergraph, so the Init
                        // call below builds into that same graph.
                        this.dsCaptureBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
                        this.dsCaptureBuilder.SetFiltergraph(this.dsFilterGraph);

                        this.dsMediaControl = this.dsFilterGraph as IMediaControl;
                        this.dsMediaEvent = this.dsFilterGraph as IMediaEvent;
                        // FillVidCap receives the source by ref and sets it up from the engine's
                        // settings; this must happen before Init.
                        this.FillVidCap(ref this.dsTempVidCap);

                        this.dsTempVidCap.TempMode = true;

                        // Init adds the device to the graph and returns its crossbar through the
                        // out parameter; crossBar stays null if none is returned.
                        this.dsTempVidCap.Init(this.dsFilterGraph, this.dsCaptureBuilder, out crossBar);
                    }
                    else
                    {
                        this.dsTempVidCap.GetCrossbarIntf(this.dsFilterGraph, this.dsCaptureBuilder, out crossBar);
                    }
                }
                catch
                {
                }

                if (crossBar != null)
                {
                    Result = true;
                    // get_PinCounts returns the output count first and the input count second.
                    crossBar.get_PinCounts(out int numberOfOutputs, out int numberOfInputs);
                    pinNames.Clear();

                    // First pass: builds the flat input list, giving each input a name that is
                    // unique among the inputs.
                    for (int i = 0; i < numberOfInputs; i++)
                    {
                        VFCrossBarInputPin crossbarInputPin = new VFCrossBarInputPin { PinIndex = i };

                        crossBar.get_CrossbarPinInfo(true, i, out int relatedPin, out PhysicalConnectorType pinType);
                        crossbarInputPin.RelatedPinIndex = relatedPin;

                        // A repeated name gets a number: if two inputs both map to "X", the first
                        // keeps "X" and the second becomes "X 2", a third "X 3". Numbering runs
                        // from 2 to 20; if all of those are taken, the pin keeps the plain name.
                        string pinName = (string)GetPhysicalPinName(pinType);
                        if (pinNames.IndexOf(pinName) == -1)
                        {
                            pinNames.Add(pinName);
                        }
                        else
                        {
                            for (int j = 2; j <= 20; j++)
                            {
                                if (pinNames.IndexOf(pinName + ' ' + j) == -1)
                                {
                                    pinName = pinName + ' ' + j;
                                    pinNames.Add(pinName);
                                    break;
                                }
                            }
                        }
                        
                        crossbarInputPin.Name = pinName;
                        this.FCrossbarInputs.Add(crossbarInputPin);
                    }

                    // Second pass: for each output, records its name, the input it is currently
                    // routed to, and the inputs it can route to.
                    for (int i = 0; i < numberOfOutputs; i++)
                    {
                        VFCrossBarOutputPin crossbarOutput = new VFCrossBarOutputPin { PinIndex = i };

                        crossBar.get_CrossbarPinInfo(false, i, out int relatedPin, out PhysicalConnectorType pinType);
                        crossbarOutput.Name = (string)GetPhysicalPinName(pinType);

                        crossbarOutput.RelatedPinIndex = relatedPin;
                        // get_IsRoutedTo returns the index of the input currently connected to
                        // output i; SetOutputPinRoutedTo stores it on the output.
                        crossBar.get_IsRoutedTo(i, out int routedInput);

                        SetOutputPinRoutedTo(crossbarOutput, routedInput);

                        // Output names go into FCrossbarOutputs without the duplicate numbering
                        // that inputs get, so two outputs of the same connector type have the same
                        // name.
                        this.FCrossbarOutputs.Add(crossbarOutput.Name);
                        // The pinNames list restarts for every output, so each output numbers its
                        // inputs the same way as FCrossbarInputs does. Names then match across
                        // outputs.
                        pinNames.Clear();

                        for (int j = 0; j < numberOfInputs; j++)
                        {
                            // New pin objects are created for each output, so the same crossbar
                            // input appears as a separate object in each output's InputPins list.
                            VFCrossBarInputPin crossbarInputPin = new VFCrossBarInputPin { PinIndex = j };

                            crossBar.get_CrossbarPinInfo(true, j, out relatedPin, out pinType);
                            crossbarInputPin.RelatedPinIndex = relatedPin;

                            string pinName = (string)GetPhysicalPinName(pinType);
                            if (pinNames.IndexOf(pinName) == -1)
                            {
                                pinNames.Add(pinName);
                            }
                            else
                            {
                                for (int k = 2; k <= 20; k++)
                                {
                                    if (pinNames.IndexOf(pinName + ' ' + k) == -1)
                                    {
                                        pinName = pinName + ' ' + k;
                                        pinNames.Add(pinName);
                                        break;
                                    }
                                }
                            }

                            crossbarInputPin.Name = pinName;
                            // A return value of 0 means input j can be routed to output i; inputs
                            // that cannot be routed are left out of this output's list.
                            if (CanCrossbarRoute(crossBar, i, j) == 0)
                            {
                                crossbarInputPin.CanRoute = true;
                                // Once unroutable inputs are skipped, positions in InputPins no
                                // longer match crossbar indices. If input 1 is skipped, inputs 0
                                // and 2 sit at positions 0 and 1, so j is passed on as the pin's
                                // real index.
                                SetInputPinRealIndex(crossbarInputPin, j);
                                crossbarOutput.InputPins.Add(crossbarInputPin);
                            }
                        }

                        this.FCrossbar.Add(crossbarOutput);
                    }
                }
                pinNames.Clear();
                // Only the crossbar interface is released here; the temporary source and its graph
                // stay in fields for later calls.
                ReleaseComObject(crossBar);
            }
            catch
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// List of capture device crossbar outputs
        /// </summary>
        /// <returns></returns>
        public List<string> Video_CaptureDevice_CrossBar_Outputs()
        {
            try
            {
                // Returns the field itself rather than a copy, so it reflects the latest
                // Video_CaptureDevice_CrossBar_Init call and changes when that method runs again.
                return this.FCrossbarOutputs;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Device type detect.
        /// </summary>
        /// <returns></returns>
        public VFDeviceType Video_CaptureDevice_Detect_Type()
        {
            // Builds a private graph instead of using the shared temporary one; the finally block
            // releases everything whether detection succeeds or throws.
            VFDeviceType Result;

            IFilterGraph2 filterGraph = null;
            ICaptureGraphBuilder2 capBuilder = null;
            IBaseFilter filterObject = null;
            DsDevice dev;
            DsDevice[] devices;
            int num;

            try
            {
                filterGraph = new FilterGraph() as IFilterGraph2;

                capBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
                capBuilder.SetFiltergraph(filterGraph);

                devices = this.dsVideoCaptureDevices;
                num = 0;
                // Searches the device list by friendly name and stops at the first match. If no
                // name matches, filterObject stays null and null is passed to
                // DetectVideoCaptureType.
                while (num < devices.Length)
                {
                    dev = devices[num];
                    if (dev.Name == this.Video_CaptureDevice)
                    {
                        filterGraph.AddSourceFilterForMoniker(dev.Mon, null, this.Video_CaptureDevice, out filterObject);
                        break;
                    }
                    num++;
                }

                // There is no catch, so exceptions reach the caller after the finally block has
                // released the COM objects.
                Result = DetectVideoCaptureType(filterObject, this.Video_CaptureDevice);
            }
            finally
            {
                DSHelper.ReleaseCOM(filterObject);
                DSHelper.ReleaseCOM(capBuilder);
                ReleaseComObject(filterGraph);
            }
            return Result;
        }

        /// <summary>
        /// Get list of capture device video resolutions (frame formats).
        /// </summary>
        public void Video_CaptureDevice_Formats_Fill()
        {
            // Uses the same rebuild rule as the crossbar method, but calls InitSimple with only
            // the graph and does not reassign dsMediaControl or dsMediaEvent. All errors are
            // swallowed.
            try
            {
                if (string.IsNullOrEmpty(this.Video_CaptureDevice))
                {
                    return;
                }

                if (this.Status != VFVideoCaptureStatus.Stopped)
                {
                    return;
                }

                // If the device is unchanged, nothing is rebuilt and the formats already read by
                // the temporary source are kept.
                if (this.dsTempVidCap.Name != this.Video_CaptureDevice)
                {
                    if (!string.IsNullOrEmpty(this.dsTempVidCap.Name))
                    {
                        this.dsTempVidCap.Clear();

                        if (this.dsFilterGraph != null)
                        {
                            DSHelper.ReleaseCOM(this.dsFilterGraph);
                            this.dsFilterGraph = null;
                        }

                        if (this.dsCaptureBuilder != null)
                        {
                            ReleaseComObject(this.dsCaptureBuilder);
                            this.dsCaptureBuilder = null;
                        }
                    }
                    this.dsTempVidCap = new DSVideoCaptureSource();
                    this.dsFilterGraph = new FilterGraph() as IFilterGraph2;
                    this.dsCaptureBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
                    this.dsCaptureBuilder.SetFiltergraph(this.dsFilterGraph);
                    this.FillVidCap(ref this.dsTempVidCap);
                    this.dsTempVidCap.TempMode = true;
                    this.dsTempVidCap.InitSimple(this.dsFilterGraph);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// List of capture device formats.
        /// </summary>
        /// <returns></returns>
        public List<string> Video_CaptureDevice_Formats()
        {
            try
            {
                // The list is filled for the chosen device first (Video_CaptureDevice_Formats_Fill
                // rebuilds the temporary source only when the device changed).
                this.Video_CaptureDevice_Formats_Fill();
                // If the fill call returned early (no device selected, or engine not Stopped),
                // this returns whatever list the current temporary source already holds.
                return this.dsTempVidCap.VideoFormats;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Get list of capture device frame rates.
        /// </summary>
        public void Video_CaptureDevice_FrameRates_Fill()
        {
            // Same rebuild logic as the formats fill, but the source is set up through
            // InitSimpleGraph, and the old graph is released with ReleaseComObject rather than
            // DSHelper.ReleaseCOM.
            try
            {
                if (string.IsNullOrEmpty(this.Video_CaptureDevice))
                {
                    return;
                }

                if (this.Status != VFVideoCaptureStatus.Stopped)
                {
                    return;
                }

                // The rebuild happens only when the selected device differs from the one the
                // temporary source was built for.
                if (this.dsTempVidCap.Name != this.Video_CaptureDevice)
                {
                    if (!string.IsNullOrEmpty(this.dsTempVidCap.Name))
                    {
                        this.dsTempVidCap.Clear();

                        if (this.dsFilterGraph != null)
                        {
                            ReleaseComObject(this.dsFilterGraph);
                            this.dsFilterGraph = null;
                        }

                        if (this.dsCaptureBuilder != null)
                        {
                            ReleaseComObject(this.dsCaptureBuilder);
                            this.dsCaptureBuilder = null;
                        }
                    }
                    this.dsTempVidCap = new DSVideoCaptureSource();

                    this.dsFilterGraph = new FilterGraph() as IFilterGraph2;
                    this.dsCaptureBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;

                    this.dsCaptureBuilder.SetFiltergraph(this.dsFilterGraph);

                    this.FillVidCap(ref dsTempVidCap);

                    this.dsTempVidCap.TempMode = true;
                    InitSimpleGraph(this.dsTempVidCap, this.dsFilterGraph);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// List of supported frames rates.
        /// </summary>
        /// <returns></returns>
        public List<string> Video_CaptureDevice_FrameRates()
        {
            try
            {
                // The list is filled for the chosen device first. If the temporary source is
                // missing, the error is caught and an empty list is returned.
                this.Video_CaptureDevice_FrameRates_Fill();
                // The frame-rate list belongs to the temporary source, not to the live capture
                // source.
                return this.dsTempVidCap.VideoFrameRates;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Get the capture device name by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string Video_CaptureDevice_GetDevicePath(int index)
        {
            // Both ends are checked: with 3 devices, index 3 or -1 returns an empty string instead
            // of throwing.
            if (index >= this.dsVideoCaptureDevices.Length || index < 0)
            {
                return string.Empty;
            }
            return this.dsVideoCaptureDevices[index].DevicePath;
        }

        /// <summary>
        /// Gets dropped frames count from device.
        /// </summary>
        /// <param name="dropped">Dropped frames.</param>
        /// <param name="notDropped">Not dropped frames.</param>
        public void Video_CaptureDevice_Get_DroppedFramesCountFromDevice(out int dropped, out int notDropped)
        {
            // Both counts default to 0 and stay 0 when there is no live capture source, no
            // dropped-frames interface, or either query throws.
            dropped = 0;
            notDropped = 0;

            try
            {
                // Reads the live capture source dsVidCap, not the temporary source used for format
                // queries.
                if (this.dsVidCap != null)
                {
                    if (this.dsDroppedFrames != null)
                    {
                        this.dsDroppedFrames.GetNumDropped(out dropped);
                        this.dsDroppedFrames.GetNumNotDropped(out notDropped);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Check capture device audio output.
        /// </summary>
        /// <returns>true if audio is on.</returns>
        public bool Video_CaptureDevice_HasInternalAudioOutput()
        {
            bool Result = false;
            DirectShowLib.IBaseFilter filter = null;
            IFilterGraph2 graphBuilder = null;

            try
            {
                // Uses a private graph, separate from the shared temporary graph, so the check
                // does not change that graph's state.
                graphBuilder = new FilterGraph() as IFilterGraph2;

                if (!string.IsNullOrEmpty(Video_CaptureDevice))
                {
                    // Adds the device to the graph by its friendly name from the video input
                    // device category.
                    filter = FilterGraphTools.AddFilterByName(graphBuilder, FilterCategory.VideoInputDevice, this.Video_CaptureDevice);

                    // enum all pins
                    VFPinList pins = new VFPinList(filter);

                    VFEnumMediaType mtype = new VFEnumMediaType();

                    // Only output pins are checked. The inner loop stops at the first matching
                    // media type, and the outer check then stops the pin scan.
                    for (int i = 0; i < pins.Count; i++)
                    {
                        if (pins[i].dir == PinDirection.Output)
                        {
                            mtype.Assign(pins[i]);

                            for (int j = 0; j < mtype.Count; j++)
                            {
                                // The major type is compared with the audio, analog audio, MIDI
                                // and interleaved constants and with two fixed GUIDs; any one
                                // match counts as audio output.
                                if (mtype.Items(j).majorType == MediaType.Audio || mtype.Items(j).majorType == MediaType.AnalogAudio || mtype.Items(j).majorType == MediaType.Midi || mtype.Items(j).majorType == MediaType.Interleaved || mtype.Items(j).majorType == new Guid(@"e436eb83-524f-11ce-9f53-0020af0ba770") || mtype.Items(j).majorType == new Guid(@"e436eb85-524f-11ce-9f53-0020af0ba770"))
                                {
                                    Result = true;
                                    break;
                                }
                            }

                            if (Result)
                            {
                                break;
                            }
                        }
                    }

                    // The pin list and media type enumeration are cleared inside the try, before
                    // the filter they were built from is released in the finally block.
                    pins.Clear();
                    ClearEnumMediaTypes(mtype);
                }
            }
            catch
            {
            }
            finally
            {
                // The filter and graph are released after the pin and media type lists are
                // cleared, and also when an exception occurs.
                DSHelper.ReleaseCOM(filter);
                ReleaseComObject(graphBuilder);
            }

            return Result;
        }

        /// <summary>
        /// Opens a dialog-style property page, identified by a fixed page GUID, for the filter
        /// named by Video_CaptureDevice_InternalMPEGEncoder_Name. IntPtr.Zero is passed as the
        /// parent window handle, and errors are swallowed.
        /// </summary>
        public void Video_CaptureDevice_InternalMPEGEncoder_ShowDialog()
        {
            try
            {
                Guid propguid = new Guid("441BA072-D2DC-4b1d-9458-C8B7C12F8ADD");
                ShowFilterPropertyPage(IntPtr.Zero, this.Video_CaptureDevice_InternalMPEGEncoder_Name, propguid, VFPropertyPage.Dialog);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks for settings dialog exists.
        /// </summary>
        /// <returns></returns>
        public bool Video_CaptureDevice_SettingsDialog_Exists()
        {
            try
            {
                // Looks up the device by name in the video input category; any exception during
                // the lookup gives false.
                return DSHelper.HaveFilterPropertyPage(this.Video_CaptureDevice, FilterCategory.VideoInputDevice, VFPropertyPage.Dialog);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Show settings dialog.
        /// </summary>
        public void Video_CaptureDevice_SettingsDialog_Show()
        {
            try
            {
                // Shows the capture device's own dialog-style property page with no parent window;
                // failures are swallowed, so nothing tells the caller whether a page appeared.
                ShowFilterPropertyPage(IntPtr.Zero, this.Video_CaptureDevice, FilterCategory.VideoInputDevice, VFPropertyPage.Dialog);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Check for video signal is present.
        /// </summary>
        /// <returns></returns>
        public bool Video_CaptureDevice_SignalPresent()
        {
            // Returns false when no live capture source exists, so callers cannot tell a missing
            // source from a missing signal.
            if (this.dsVidCap == null)
            {
                return false;
            }
            return this.dsVidCap.SignalPresent();
        }

        #endregion
    }
}
