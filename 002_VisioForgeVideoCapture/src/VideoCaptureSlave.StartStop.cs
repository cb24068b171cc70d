/*
 * Handles the filter-name catalogues, session start and stop, and crossbar routing for the capture
 * control. Special_Filters_Fill caches filter-name lists that Special_Filters later hands out.
 * Start stops any running session, raises the starting event, checks that the output file can be
 * written in file-producing modes, then calls Clear and CaptureMain. Stop tears the graphs down
 * step by step, mostly with failures swallowed, then calls the same Clear and raises the stopped
 * event. The crossbar methods resolve pin names to indexes in FCrossbarOutputs and
 * FCrossbarInputs, update FCrossbar routes and append records to FCrossbarConnections; changes are
 * accepted only while not started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// VisioForge AV VideoCaptureSlave control class.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Method fills special filters names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Special_Filters_Fill()
        {
            // One try covers every fill, so an exception in any step skips all later steps. The
            // lists filled before it keep their new contents, and the later lists keep whatever
            // they held.
            try
            {
                FillSpecialFilters(VFSpecialFilterType.MPEG12Muxer, FDSFilters, ref FSpecMPEG12Muxer);
                FillSpecialFilters(VFSpecialFilterType.MPEG12Splitter, FDSFilters, ref FSpecMPEG12Splitter);
                FillSpecialFilters(VFSpecialFilterType.MPEG12VideoDec, FDSFilters, ref FSpecMPEG12VidDec);
                FillSpecialFilters(VFSpecialFilterType.MPEG1AudioDec, FDSFilters, ref FSpecMPEG1AudDec);
                FillSpecialFilters(VFSpecialFilterType.Muxer, FDSFilters, ref FSpecMuxers);
                FillSpecialFilters(VFSpecialFilterType.AudioEncoder, FDSFilters, ref FSpecAudioEncoders);
                FillSpecialFilters(VFSpecialFilterType.VideoEncoder, FDSFilters, ref FSpecVideoEncoders);
                // The hardware encoder list is not taken from FDSFilters. It is emptied and
                // rebuilt by enumerating devices, so repeated calls do not pile up entries.
                ClearStringList(FSpecHardwareVideoEncoder);

                // Devices are looked up by this fixed category GUID. Each device's friendly name
                // is appended in enumeration order, and if no device is found the list stays
                // empty.
                Guid category = new Guid("{988da4c5-277b-4c89-bee2-c89a7b5125bc}");
                DsDevice[] devices = (DsDevice[])GetDevicesByCategory(category);
                for (int i = 0; i < devices.Length; i++)
                {
                    FSpecHardwareVideoEncoder.Add((string)GetDeviceFriendlyName(devices[i]));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Method returns list of special filters names.
        /// </summary>
        /// <param name="filterType">Filter type</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Special_Filters(VFSpecialFilterType filterType)
        {
            try
            {
                // The cached list instances are returned directly, not copies, so a caller that
                // edits a result changes what later calls return. The lists reflect the last
                // Special_Filters_Fill. An unrecognised type gets a new empty list.
                switch (filterType)
                {
                    case VFSpecialFilterType.MPEG12Muxer:
                        return FSpecMPEG12Muxer;
                    case VFSpecialFilterType.MPEG12Splitter:
                        return FSpecMPEG12Splitter;
                    case VFSpecialFilterType.MPEG12VideoDec:
                        return FSpecMPEG12VidDec;
                    case VFSpecialFilterType.MPEG1AudioDec:
                        return FSpecMPEG1AudDec;
                    case VFSpecialFilterType.Muxer:
                        return FSpecMuxers;
                    case VFSpecialFilterType.AudioEncoder:
                        return FSpecAudioEncoders;
                    case VFSpecialFilterType.VideoEncoder:
                        return FSpecVideoEncoders;
                    case VFSpecialFilterType.HardwareVideoEncoder:
                        return FSpecHardwareVideoEncoder;
                    default:
                        return new List<string>();
                }
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Starts capturing / recording.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            try
            {
                // A session that is already started is stopped first. Any failure there is ignored
                // so the new start goes ahead. Stop also raises the stopped event, so handlers see
                // stopped and then starting.
                try
                {
                    if (Status == VFVideoCaptureStatus.Started)
                    {
                        Stop();
                    }
                }
                catch
                {
                }

                // Because dsDVEventID is set to 1 just before the check, the modal DV reminder
                // appears on every start in either DV mode. It blocks until the user dismisses it.
                dsDVEventID = 1;
                if (dsDVEventID > 0)
                {
                    if (Mode == VFVideoCaptureMode.DVCapture || Mode == VFVideoCaptureMode.DVPreview)
                    {
                        MessageBox.Show("For playing back a DV stream connect your DV camera or recorder.\r\n\r\nMake sure that it is connected and turned on");
                    }
                }

                // startingHandler is raised at the start of every Start, before the output check
                // and before any graph is built.
                if (startingHandler != null)
                {
                    startingHandler(this, new EventArgs());
                }

                // Only these modes get the output-file check. Preview modes skip straight to Clear
                // and CaptureMain.
                if (Mode == VFVideoCaptureMode.VideoCapture || Mode == VFVideoCaptureMode.DVCapture || Mode == VFVideoCaptureMode.AudioCapture || Mode == VFVideoCaptureMode.ScreenCapture || Mode == VFVideoCaptureMode.IPCapture)
                {
                    // With separate capture enabled the output path is not touched here.
                    if (!SeparateCapture_Enabled)
                    {
                        // Any existing file at Output_Filename is deleted, so a previous recording
                        // at that path is lost before the new graph is built.
                        if (File.Exists(Output_Filename))
                        {
                            File.Delete(Output_Filename);
                        }

                        // Writability is probed by appending a line and closing the writer. If
                        // this throws, an error is logged and Start returns without building a
                        // graph. The starting event has already been raised by then, and Status is
                        // left unchanged.
                        try
                        {
                            FileInfo fileInfo = new FileInfo(Output_Filename);
                            StreamWriter streamWriter = fileInfo.AppendText();
                            WriteLineToWriter(streamWriter, ResourceStrings.StringTable.ehvtq2H0N(7632));
                            streamWriter.Close();
                        }
                        catch
                        {
                            Logger.Error((string)UnableToCreateOutputFileText());
                            return;
                        }

                        // The probe file is removed so that capture begins with no file at the
                        // output path.
                        if (File.Exists(Output_Filename))
                        {
                            DeleteFile(Output_Filename);
                        }
                    }
                }

                // Exceptions from Clear or CaptureMain, like any earlier one, are logged with a
                // "Start: " prefix and not rethrown, so the caller never sees them.
                Clear();
                CaptureMain();
            }
            catch (Exception ex)
            {
                LogError(Logger, nameof(Start) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Stops capturing / recording.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            try
            {
                LogDebug(Logger, "Stopping...");
                // Status is set to Stopped before any teardown, so the status already reads
                // stopped even if a later step throws.
                Status = VFVideoCaptureStatus.Stopped;

                // Most teardown steps sit in their own empty catch, so a failure in one still lets
                // the later ones run.
                try
                {
                    if (dsVideoEffects != null)
                    {
                        // The frame buffer handlers are detached first, so no frame callbacks
                        // reach this object while the graph is being dismantled.
                        dsVideoEffects.OnBufferEvent24 -= FrameBufferCB24;
                        dsVideoEffects.OnBufferEvent32 -= FrameBufferCB32;
                    }
                }
                catch
                {
                }

                LogDebug(Logger, "Stopping IP direct capture");
                try
                {
                    if (dsIPHTTPCamDirectCapture != null)
                    {
                        dsIPHTTPCamDirectCapture.DirectCaptureStop();
                    }
                }
                catch
                {
                }

                Logger.Debug("Stopping done");
                FStopTuning = true;
                // dibitmapRendererStoppedHandler is raised only when the DIBitmap renderer is in use.
                if (Video_Renderer == VFVideoRenderer.DIBitmap && dibitmapRendererStoppedHandler != null)
                {
                    dibitmapRendererStoppedHandler(this, new EventArgs());
                }

                Logger.Debug("Destroying voice effects object");
                try
                {
                    // Three callbacks on the effects filter are set to null: the 24-bit sample
                    // callback, the effects callback and the motion-detection callback.
                    if (dsVideoEffects != null)
                    {
                        ((IVFEffectsPro)GetVideoEffectsMainIntf(dsVideoEffects)).set_sg_callback_24(null);
                        SetEffectsSgCallback(GetVideoEffectsMainIntf(dsVideoEffects), null);
                        SetMotionDetectionCallback(dsVideoEffects.MotionIntf, null);
                    }
                }
                catch
                {
                }

                Logger.Debug("Destroying smart tee object");
                try
                {
                    // The SBE encoder is stopped before the SBE source.
                    if (dsSBEEncoder != null)
                    {
                        StopSbeEncoder(dsSBEEncoder);
                    }
                }
                catch
                {
                }

                LogDebug(Logger, "Removing TV source from the graph");
                try
                {
                    if (dsSBESource != null)
                    {
                        StopSbeSource(dsSBESource);
                    }
                }
                catch
                {
                }

                Logger.Debug("Stopping graph");
                try
                {
                    // The graph state is read with a zero timeout, so the call does not wait for a
                    // pending transition. Stop is issued only when the state comes back Running or
                    // Paused.
                    if (dsMediaControl != null)
                    {
                        FilterState state;
                        dsMediaControl.GetState(0, out state);
                        if (state == FilterState.Running || state == FilterState.Paused)
                        {
                            dsMediaControl.Stop();
                        }
                    }
                }
                catch
                {
                }

                LogDebug(Logger, ResourceStrings.StringTable.ehvtq2H0N(7868));
                // This separate-capture block has no try of its own. An exception here skips the
                // rest of the teardown, including clearing the audio filters, Clear and the host
                // repaint, and lands in the outer catch.
                if (SeparateCapture_Enabled && dsGMFMediaControl != null && dsGMFBridge != null)
                {
                    // Passing null for both graphs takes the bridge down. A nonzero HRESULT is
                    // logged, but the second graph is still stopped afterwards.
                    int result = dsGMFBridge.BridgeGraphs(null, null);
                    if (result != 0)
                    {
                        Logger.Error(Resources.Resources.GMF_bridge__Unable_to_bridge_graphs);
                    }

                    FilterState gmfState;
                    dsGMFMediaControl.GetState(0, out gmfState);
                    if (gmfState == FilterState.Running || gmfState == FilterState.Paused)
                    {
                        // IMediaControl.StopWhenReady is called before Stop on the second graph,
                        // and only when that graph reports Running or Paused.
                        dsGMFMediaControl.StopWhenReady();
                        dsGMFMediaControl.Stop();
                    }
                }

                LogDebug(Logger, ResourceStrings.StringTable.ehvtq2H0N(7898));
                LogDebug(Logger, ResourceStrings.StringTable.ehvtq2H0N(7928));
                try
                {
                    if (dsAudioEffects != null)
                    {
                        // Only the audio effect filter list is cleared. The audio effects object
                        // itself is kept.
                        dsAudioEffects.Filters_Clear();
                    }
                }
                catch
                {
                }

                LogDebug(Logger, ResourceStrings.StringTable.ehvtq2H0N(7960));
                // Clear is the same helper Start calls before CaptureMain, so it runs once at the
                // end of a stop and again before the next build.
                Clear();

                LogDebug(Logger, ResourceStrings.StringTable.ehvtq2H0N(7992));
                // The host control is invalidated so it repaints after the graph is gone.
                if (FHost != null)
                {
                    InvalidateControl(FHost);
                }

                Logger.Debug(ResourceStrings.StringTable.ehvtq2H0N(8024));
            }
            catch
            {
            }

            // stoppedHandler is outside the outer try, so it is raised even when teardown throws.
            // An exception from the handler itself is not caught here.
            if (stoppedHandler != null)
            {
                stoppedHandler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Method for test only (not for public use) - method for building graph (test only).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Test()
        {
            // Test has no exception handling, so any failure propagates to the caller. The graph
            // text dumps are written to relative paths, which resolve against the current working
            // directory.
            IPin rendererIn;

            StopMediaControl(dsMediaControl);
            FilterGraphTools.SaveGraphAsText(dsFilterGraph, "output_test.txt");
            AddVideoRenderer();

            // The first input pin of the screen renderer is fetched so its upstream pin can be
            // taken over.
            DSHelper.GetPin((IBaseFilter)GetScreenVideoRenderer(dsMainScreen), PinDirection.Input, 1, out rendererIn);
            // The old dsVideoOutputPin reference is released before ConnectedTo overwrites the
            // variable; otherwise that COM reference would never be released.
            ReleaseComObject(dsVideoOutputPin);
            // ConnectedTo stores the upstream output pin in dsVideoOutputPin, which now holds that
            // reference.
            rendererIn.ConnectedTo(out dsVideoOutputPin);
            // The link is broken so the effects filter can be inserted between the upstream pin
            // and the renderer.
            DSHelper.DisconnectPin(rendererIn);
            DSHelper.ReleaseCOM(rendererIn);

            AddVideoEffects();
            // After AddVideoEffects, the saved upstream pin is connected to the input of
            // dsMainScreen.dsVideoRenderer using the graph's Connect.
            DSHelper.GetPin(dsMainScreen.dsVideoRenderer, PinDirection.Input, 1, out rendererIn);
            dsFilterGraph.Connect(dsVideoOutputPin, rendererIn);
            DSHelper.ReleaseCOM(rendererIn);

            FilterGraphTools.SaveGraphAsText(dsFilterGraph, "output.txt");
            RunMediaControl(dsMediaControl);
            SaveFilterGraphAsText(dsFilterGraph, ResourceStrings.StringTable.ehvtq2H0N(8156));
        }

        /// <summary>
        /// Gets list of video capture devices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Video_CaptureDevices()
        {
            try
            {
                // The stored list is returned itself, not a copy.
                return FVideoCaptureDevices;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Clears crossbar connections (routings).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_CrossBar_ClearConnections()
        {
            // Only the recorded connection list is cleared. The RoutedTo values already written
            // into FCrossbar entries stay as they are.
            FCrossbarConnections.Clear();
        }

        /// <summary>
        /// Connects crossbar input pin to crossbar output pin.
        /// </summary>
        /// <param name="inputPin">Input pin name.</param>
        /// <param name="outputPin">Output pin name.</param>
        /// <param name="connectRelated">Connect related pins.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_CrossBar_Connect(string inputPin, string outputPin, bool connectRelated)
        {
            // The output name is matched with List.IndexOf. Input names are matched through
            // StringEquals in the first loop and with == in the related-pin loop.
            int outputIndex = FCrossbarOutputs.IndexOf(outputPin);
            try
            {
                int inputIndex = -1;
                // Routing changes are refused while the status is Started; the caller must call
                // Stop first.
                if (Status == VFVideoCaptureStatus.Started)
                {
                    Logger.Error(Resources.Resources.You_must_stop_capturing_before_applying_crossbar_parameters);
                    return false;
                }

                // An unknown output name returns false before anything is changed.
                if (outputIndex == -1)
                {
                    return false;
                }

                // The first input whose name matches wins.
                for (int i = 0; i < FCrossbarInputs.Count; i++)
                {
                    if (StringEquals(FCrossbarInputs[i].Name, inputPin))
                    {
                        inputIndex = i;
                        break;
                    }
                }

                if (inputIndex == -1)
                {
                    return false;
                }

                // Example: input "X" at index 2 and output "Y" at index 0 set
                // FCrossbar[0].RoutedTo to 2 and append a record with InPin 2 and OutPin 0.
                // Calling again with the same pair appends a second record.
                FCrossbar[outputIndex].RoutedTo = inputIndex;
                VFCrossBarConnections connection = new VFCrossBarConnections();
                SetConnectionInPin(connection, inputIndex);
                SetConnectionOutPin(connection, outputIndex);
                FCrossbarConnections.Add(connection);

                // The related pair is resolved after the primary route is stored. If the related
                // output is unknown, false is returned, but the primary route and its record
                // remain.
                if (connectRelated)
                {
                    string relatedInput;
                    string relatedOutput;
                    VideoCaptureDeviceCrossBarGetRelatedMain(inputPin, outputPin, out relatedInput, out relatedOutput);
                    outputIndex = FCrossbarOutputs.IndexOf(relatedOutput);
                    if (outputIndex == -1)
                    {
                        return false;
                    }

                    // If no input matches relatedInput, inputIndex still holds the primary input's
                    // index, and that index is what gets routed.
                    for (int i = 0; i < GetCrossBarInputPinCount(FCrossbarInputs); i++)
                    {
                        if (FCrossbarInputs[i].Name == relatedInput)
                        {
                            inputIndex = i;
                            break;
                        }
                    }

                    FCrossbar[outputIndex].RoutedTo = inputIndex;
                    VFCrossBarConnections relatedConnection = new VFCrossBarConnections();
                    relatedConnection.InPin = inputIndex;
                    SetConnectionOutPin(relatedConnection, outputIndex);
                    FCrossbarConnections.Add(relatedConnection);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets connected input pin for output pin name.
        /// </summary>
        /// <param name="outputPin">Output pin name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(string outputPin)
        {
            // An unknown output name yields an empty string.
            int outputIndex = FCrossbarOutputs.IndexOf(outputPin);
            if (outputIndex == -1)
            {
                return string.Empty;
            }

            string inputName;
            try
            {
                // An invalid RoutedTo index, or a null entry, throws here and is turned into an
                // empty string.
                inputName = FCrossbarInputs[FCrossbar[outputIndex].RoutedTo].Name;
            }
            catch
            {
                inputName = string.Empty;
            }

            return inputName;
        }

        /// <summary>
        /// Gets inputs for output pin
        /// </summary>
        /// <param name="outputPin">Output pin</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Video_CaptureDevice_CrossBar_GetInputsForOutput(string outputPin)
        {
            // A new list is built on each call, holding the names of the input pins stored for
            // that output in their stored order. An unknown output or any exception gives an empty
            // list.
            int outputIndex = FCrossbarOutputs.IndexOf(outputPin);
            if (outputIndex == -1)
            {
                return new List<string>();
            }

            try
            {
                List<string> inputs = new List<string>();
                foreach (VFCrossBarInputPin inputPinItem in FCrossbar[outputIndex].InputPins)
                {
                    inputs.Add(inputPinItem.Name);
                }

                return inputs;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Gets related crossbar input and output pins
        /// </summary>
        /// <param name="inputPin">Input pin</param>
        /// <param name="outputPin">Output pin</param>
        /// <param name="relatedInputPin">Related input pin</param>
        /// <param name="relatedOutputPin">Related output pin</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_CrossBar_GetRelated(string inputPin, string outputPin, out string relatedInputPin, out string relatedOutputPin)
        {
            // Both outputs are set to empty first. If the helper throws they stay empty, because
            // the assignments after the call never run.
            relatedInputPin = string.Empty;
            relatedOutputPin = string.Empty;
            try
            {
                string relatedInput;
                string relatedOutput;
                VideoCaptureDeviceCrossBarGetRelatedMain(inputPin, outputPin, out relatedInput, out relatedOutput);
                relatedInputPin = relatedInput;
                relatedOutputPin = relatedOutput;
            }
            catch
            {
            }
        }
    }
}
