/*
 * Tears down a DirectShow-based capture session held in the fields of VideoCaptureSlave. Event
 * handlers are detached and both filter graphs are emptied first. Then pins, control interfaces,
 * filter wrappers, encoders, tees and sources are cleared, disposed or released, and each field is
 * set to null. Each resource sits in its own try with an empty catch, so a failure on one leaves
 * the later steps running, and Logger.Debug calls mark progress between steps. The capture
 * builder, the filter graphs, the host and the current frame are handled at the very end, after
 * the objects that lived inside the graphs.
 */
using System;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Clear resources used by VideoCapture when it is no longer needed
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Clear()
        {
            // Clear runs top to bottom with no early return. Wrappers are null-checked before use,
            // and the COM releases sit inside catches, so fields that a partly built session never
            // set are either passed over or their failures absorbed.
            Logger.Debug("Clear started");

            // RemoveHandlers is called first and is the only call outside a try. If it throws,
            // Clear exits before anything else is released.
            RemoveHandlers();

            Logger.Debug("VideoCaptureSlave.Clear() - dsWebMEnc.Dispose Complete");

            try
            {
                // Both handlers are taken off FEventWorker before ClearEventWorker runs on it. The
                // three lines share one try, so if FEventWorker is null the first unsubscribe
                // throws and ClearEventWorker is skipped.
                FEventWorker.OnDSEventCode -= FEventWorker_OnDSEventCode;
                FEventWorker.OnDeviceLost -= deviceLostHandler;
                ClearEventWorker(FEventWorker);
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - DS.Release dsCaptureBuilder");

            try
            {
                // dsFFMPEG is cleared and its field dropped, but it is not disposed here.
                // dsSBEEncoder just below and dsMSMPEG further down follow the same pattern.
                if (dsFFMPEG != null)
                {
                    dsFFMPEG.Clear();
                    dsFFMPEG = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsFFMPEG released");

            try
            {
                if (dsSBEEncoder != null)
                {
                    dsSBEEncoder.Clear();
                    dsSBEEncoder = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsGMFCaptureGraph.Dispose Complete");

            try
            {
                if (dsFilterGraph != null)
                {
                    // This empties the main filter graph while its reference is still held. The
                    // graph object itself is released only near the end of the method, after the
                    // filter wrappers below have been cleared and disposed.
                    VisioForge.MediaFramework.DS.FilterGraphTools.RemoveAllFilters(dsFilterGraph);
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsStreamsInterleaver.Dispose");

            try
            {
                if (dsGMFCaptureGraph != null)
                {
                    // The GMF capture graph is emptied the same way. It and its builder are
                    // likewise released only near the end.
                    RemoveAllGraphFilters(dsGMFCaptureGraph);
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioOutputPin.Dispose Complete");

            try
            {
                // From here on, pins and interfaces are released without a null check. If a
                // release throws, the catch skips the assignment after it, so the field keeps its
                // old reference.
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsAudioOutputPin);
                dsAudioOutputPin = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsVideoOutputPin.Dispose Complete");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsVideoOutputPin);
                dsVideoOutputPin = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioInMixer.Dispose Complete");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsAudioInMixer);
                dsAudioInMixer = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsDVEnc.Dispose Complete");

            try
            {
                // The control, seeking, event, crossbar, camera-control, dropped-frames and
                // transport references are released one by one after both graphs were emptied
                // above. Each has its own try, so one failed release does not block the next.
                ReleaseComObject(dsMediaControl);
                dsMediaControl = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMediaControl released");

            try
            {
                ReleaseComObject(dsGMFMediaControl);
                dsGMFMediaControl = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsGMFMediaControl released");

            try
            {
                ReleaseComObject(dsMediaSeeking);
                dsMediaSeeking = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMediaSeeking released");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsMediaEvent);
                dsMediaEvent = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMediaEvent released");

            try
            {
                ReleaseComObject(dsVideoCrossBar);
                dsVideoCrossBar = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsVideoCrossBar released");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsCameraControl);
                dsCameraControl = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsCameraControl released");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsDroppedFrames);
                dsDroppedFrames = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - DS.Release dsMediaControl");

            try
            {
                ReleaseComObject(dsTransport);
                dsTransport = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsTransport released");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsGMFBridge);
                dsGMFBridge = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsCaptureBuilder.Release");

            // additional audio capture inputs
            try
            {
                // Each additional audio input is cleared, disposed and nulled in place. Nulling
                // instead of removing keeps the slots in the list until the Clear after the loop,
                // and the count is asked for again on each pass. Because the loop and that Clear
                // share one try, a throw on one input stops the rest. With three inputs and a
                // failure on the second, the third is never cleared or disposed, and the list
                // keeps all three slots, the first now null.
                if (GetAudioInputCount(FAdditionalAudioCaptureDeviceInputs) > 0)
                {
                    for (int i = 0; i < GetAudioInputCount(FAdditionalAudioCaptureDeviceInputs); i++)
                    {
                        FAdditionalAudioCaptureDeviceInputs[i].Clear();
                        FAdditionalAudioCaptureDeviceInputs[i].Dispose();
                        FAdditionalAudioCaptureDeviceInputs[i] = null;
                    }

                    FAdditionalAudioCaptureDeviceInputs.Clear();
                }
            }
            catch { }

            Logger.Debug("AudioOutput.Dispose Complete");

            try
            {
                // The tee list is handled the same way, with ClearInfTee and then
                // DisposeBaseFilter for each entry. Entries are nulled in place so Count stays
                // fixed during the loop, and the list is emptied once at the end. A throw part way
                // through leaves the later tees and the list untouched.
                if (FAdditionalAudioCaptureDeviceTees.Count > 0)
                {
                    for (int i = 0; i < FAdditionalAudioCaptureDeviceTees.Count; i++)
                    {
                        ClearInfTee(FAdditionalAudioCaptureDeviceTees[i]);
                        DisposeBaseFilter(FAdditionalAudioCaptureDeviceTees[i]);
                        FAdditionalAudioCaptureDeviceTees[i] = null;
                    }

                    FAdditionalAudioCaptureDeviceTees.Clear();
                }
            }
            catch { }

            Logger.Debug("AudioCaptureSlave.Dispose Complete");

            try
            {
                if (dsIPHTTPCam != null)
                {
                    // The dsIPHTTPCam source is cleared before it goes to DisposeBaseFilter. Many
                    // wrappers below repeat this clear-then-dispose order; some call their own
                    // Dispose instead of DisposeBaseFilter.
                    dsIPHTTPCam.Clear();
                    DisposeBaseFilter(dsIPHTTPCam);
                    dsIPHTTPCam = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsIPHTTPCam released");

            try
            {
                if (dsIPHTTPCamDirectCapture != null)
                {
                    // Direct capture is stopped before the object is cleared and disposed. If
                    // DirectCaptureStop throws, the catch skips Clear and Dispose and the field
                    // stays set.
                    dsIPHTTPCamDirectCapture.DirectCaptureStop();
                    dsIPHTTPCamDirectCapture.Clear();
                    dsIPHTTPCamDirectCapture.Dispose();
                    dsIPHTTPCamDirectCapture = null;
                }
            }
            catch { }

            Logger.Debug("IPHTTPCam.Dispose Complete");

            try
            {
                // Source-side wrappers (audio input, then video and audio decoders) are released
                // here, ahead of the sinks, encoders and tees further down.
                if (dsAudioIn != null)
                {
                    dsAudioIn.Clear();
                    DisposeBaseFilter(dsAudioIn);
                    dsAudioIn = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioIn released");

            try
            {
                if (dsVideoDecoder != null)
                {
                    dsVideoDecoder.Clear();
                    DisposeBaseFilter(dsVideoDecoder);
                    dsVideoDecoder = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsVideoDecoder released");

            try
            {
                if (dsAudioDecoder != null)
                {
                    dsAudioDecoder.Clear();
                    dsAudioDecoder.Dispose();
                    dsAudioDecoder = null;
                }
            }
            catch { }

            Logger.Debug("Clear - finish");

            try
            {
                if (dsGMFCaptureGraphSink != null)
                {
                    // The two GMF sinks are released after both GMF graphs were emptied above, but
                    // before the GMF graph and builder themselves at the end. The capture sink
                    // goes through ClearBaseFilter and then its own Dispose. The source sink uses
                    // its own Clear and then DisposeBaseFilter.
                    ClearBaseFilter(dsGMFCaptureGraphSink);
                    dsGMFCaptureGraphSink.Dispose();
                    dsGMFCaptureGraphSink = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsFilterGraph");

            try
            {
                if (dsGMFSourceGraphSink != null)
                {
                    dsGMFSourceGraphSink.Clear();
                    DisposeBaseFilter(dsGMFSourceGraphSink);
                    dsGMFSourceGraphSink = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsGMFSourceGraphSink.Release");

            try
            {
                if (dsAudioOut != null)
                {
                    dsAudioOut.Clear();
                    dsAudioOut.Dispose();
                    dsAudioOut = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioOut.Release");

            try
            {
                if (dsPIP != null)
                {
                    // dsPIP is cleared through ClearPipSource rather than its own Clear, then
                    // disposed. The per-device entries in FPIPDevices are handled separately
                    // further down.
                    ClearPipSource(dsPIP);
                    dsPIP.Dispose();
                    dsPIP = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsThumbnailProvider.Dispose Complete");

            try
            {
                if (dsVideoEffects != null)
                {
                    dsVideoEffects.Clear();
                    DisposeBaseFilter(dsVideoEffects);
                    dsVideoEffects = null;
                }
            }
            catch { }

            Logger.Debug("VideoEffects.Dispose Complete");

            try
            {
                if (dsACMEnc != null)
                {
                    dsACMEnc.Clear();
                    dsACMEnc.Dispose();
                    dsACMEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsACMEnc released");

            try
            {
                if (dsLameEnc != null)
                {
                    dsLameEnc.Clear();
                    dsLameEnc.Dispose();
                    dsLameEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsWMEnc.Dispose Complete");

            try
            {
                if (dsAVIEnc != null)
                {
                    // dsAVIEnc, dsWebMEnc and dsDVEnc each go through a dedicated helper
                    // (ClearAviEncoder, ClearWebMEncoder, ClearDvEncoder) in place of a Clear call
                    // on the wrapper. Their disposal differs: DisposeBaseFilter for dsAVIEnc, and
                    // Dispose for the other two.
                    ClearAviEncoder(dsAVIEnc);
                    DisposeBaseFilter(dsAVIEnc);
                    dsAVIEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAVIEnc released");

            try
            {
                if (dsWebMEnc != null)
                {
                    ClearWebMEncoder(dsWebMEnc);
                    dsWebMEnc.Dispose();
                    dsWebMEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsWebMEnc released");

            try
            {
                if (dsCustomEncoder != null)
                {
                    dsCustomEncoder.Clear();
                    DisposeBaseFilter(dsCustomEncoder);
                    dsCustomEncoder = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsCustomEncoder released");

            try
            {
                if (dsDVEnc != null)
                {
                    ClearDvEncoder(dsDVEnc);
                    dsDVEnc.Dispose();
                    dsDVEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsSBEEncoder.Dispose Complete");

            try
            {
                if (dsColorConv != null)
                {
                    dsColorConv.Clear();
                    DisposeBaseFilter(dsColorConv);
                    dsColorConv = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsColorConv released");

            try
            {
                if (dsWMEnc != null)
                {
                    dsWMEnc.Clear();
                    dsWMEnc.Dispose();
                    dsWMEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsWMEnc released");

            try
            {
                if (dsMSMPEG != null)
                {
                    dsMSMPEG.Clear();
                    dsMSMPEG = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMSMPEG released");

            try
            {
                if (dsWMNetEnc != null)
                {
                    // The network sink attached to dsWMNetEnc is closed in its own inner try. A
                    // failing CloseNetworkSink therefore does not reach the outer catch, and the
                    // sink reference is still released and nulled and the encoder cleared and
                    // disposed. Without the inner try, one close error would leave the encoder and
                    // its sink in place.
                    if (dsWMNetEnc.dsWMWriterNetworkSink != null)
                    {
                        try
                        {
                            CloseNetworkSink(GetWmvNetworkSink(dsWMNetEnc));
                        }
                        catch { }

                        // This release runs whether or not the close above succeeded. The sink
                        // field is nulled before dsWMNetEnc itself is cleared.
                        ReleaseComObject(dsWMNetEnc.dsWMWriterNetworkSink);
                        dsWMNetEnc.dsWMWriterNetworkSink = null;
                    }

                    dsWMNetEnc.Clear();
                    DisposeBaseFilter(dsWMNetEnc);
                    dsWMNetEnc = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsRTSPStreamer.Dispose Complete");

            try
            {
                if (dsRTSPStreamer != null)
                {
                    dsRTSPStreamer.Clear();
                    dsRTSPStreamer.Dispose();
                    dsRTSPStreamer = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsRTSPStreamer released");

            try
            {
                if (dsVideoInfTee != null)
                {
                    // Tees are emptied with ClearInfTee or ClearSmartTee before disposal. The
                    // sample-grabber, audio and screen tees further down follow the same order.
                    ClearInfTee(dsVideoInfTee);
                    dsVideoInfTee.Dispose();
                    dsVideoInfTee = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsVideoInfTee released");

            try
            {
                if (dsScreenCapture != null)
                {
                    dsScreenCapture.Clear();
                    DisposeBaseFilter(dsScreenCapture);
                    dsScreenCapture = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsScreenCapture released");

            try
            {
                if (dsVideoSmartTee != null)
                {
                    ClearSmartTee(dsVideoSmartTee);
                    DisposeBaseFilter(dsVideoSmartTee);
                    dsVideoSmartTee = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsVideoSmartTee released");

            try
            {
                if (dsAudioSmartTee != null)
                {
                    dsAudioSmartTee.Clear();
                    DisposeBaseFilter(dsAudioSmartTee);
                    dsAudioSmartTee = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioSmartTee released");

            try
            {
                if (dsResize != null)
                {
                    dsResize.Clear();
                    DisposeBaseFilter(dsResize);
                    dsResize = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsResize released");

            try
            {
                if (dsRotate != null)
                {
                    // dsRotate is passed to ClearResize and then disposed. dsResize and
                    // dsResizeDec next to it call their own Clear and go through
                    // DisposeBaseFilter.
                    ClearResize(dsRotate);
                    dsRotate.Dispose();
                    dsRotate = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMediaEvent.Dispose Complete");

            try
            {
                if (dsResizeDec != null)
                {
                    dsResizeDec.Clear();
                    DisposeBaseFilter(dsResizeDec);
                    dsResizeDec = null;
                }
            }
            catch { }

            // audio capture handlers
            Logger.Debug("Clear Audio Capture Handlers");

            try
            {
                // The audio sample-grabber chain is taken down in this order: the grabber itself,
                // then its tee dsSGInfTee, then dsSGNullRenderer.
                if (dsAudioSampleGrabberMain != null)
                {
                    dsAudioSampleGrabberMain.Clear();
                    dsAudioSampleGrabberMain.Dispose();
                    dsAudioSampleGrabberMain = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioSampleGrabberMain released");

            try
            {
                if (dsSGInfTee != null)
                {
                    ClearInfTee(dsSGInfTee);
                    DisposeBaseFilter(dsSGInfTee);
                    dsSGInfTee = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsSGInfTee released");

            try
            {
                if (dsSGNullRenderer != null)
                {
                    dsSGNullRenderer.Clear();
                    DisposeBaseFilter(dsSGNullRenderer);
                    dsSGNullRenderer = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsSGNullRenderer released");

            try
            {
                if (dsAudioInfTee != null)
                {
                    ClearInfTee(dsAudioInfTee);
                    DisposeBaseFilter(dsAudioInfTee);
                    dsAudioInfTee = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsAudioInfTee released");

            try
            {
                if (dsScreenInfTee != null)
                {
                    ClearInfTee(dsScreenInfTee);
                    DisposeBaseFilter(dsScreenInfTee);
                    dsScreenInfTee = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsScreenInfTee released");

            try
            {
                // Only each device's dsVidCapDevice is cleared. The devices are not disposed, and
                // FPIPDevices keeps its entries after Clear. The emptiness test reads Count, while
                // the loop bound comes from GetPipCount, and a throw on one device stops the loop
                // for the rest.
                if (FPIPDevices.Count > 0)
                {
                    for (int i = 0; i < GetPipCount(FPIPDevices); i++)
                        FPIPDevices[i].dsVidCapDevice.Clear();
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - PIP devices released");

            // release VideoRenderer
            Logger.Debug("VideoCaptureSlave.Clear() - video renderer release started");

            try
            {
                // The renderer's input and output pins are released before the capture source and
                // main screen that follow.
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsVideoRendererIn);
                dsVideoRendererIn = null;
            }
            catch { }

            Logger.Debug("VideoRenderer.ClearComplete(VR)");

            try
            {
                VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(dsVideoOutputRenPin);
                dsVideoOutputRenPin = null;
            }
            catch { }

            Logger.Debug("VideoRenderer.ClearComplete(VR2)");

            try
            {
                if (dsVidCap != null)
                {
                    // The main capture source is cleared through ClearVideoCaptureSource, then
                    // disposed and nulled.
                    ClearVideoCaptureSource(dsVidCap);
                    dsVidCap.Dispose();
                    dsVidCap = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsVidCap released");

            try
            {
                if (dsBDASource != null)
                {
                    // dsBDASource has its own pair of helpers, ClearBdaSource and
                    // DisposeBdaSource, rather than the wrapper's Clear and Dispose.
                    ClearBdaSource(dsBDASource);
                    DisposeBdaSource(dsBDASource);
                    dsBDASource = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsBDASource released");

            try
            {
                if (dsTempVidCap != null)
                {
                    // dsTempVidCap is only passed to ClearVideoCaptureSource. It is neither
                    // disposed nor set to null here, so the field keeps its reference after Clear
                    // returns.
                    ClearVideoCaptureSource(dsTempVidCap);
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMediaControl.Stop() Complete");

            try
            {
                // WPFMap is zeroed inside the try but ahead of the null check, so it is reset even
                // when there is no main screen.
                WPFMap = IntPtr.Zero;

                if (dsMainScreen != null)
                {
                    ClearScreen(dsMainScreen);
                    dsMainScreen.Dispose();
                    dsMainScreen = null;
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsMainScreen released");

            try
            {
                // The builder and graphs are released last among the COM references, after their
                // filters were removed and the filter wrappers disposed above. The main builder
                // and graph go first, then the GMF builder and graph.
                ReleaseComObject(dsCaptureBuilder);
                dsCaptureBuilder = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsCaptureBuilder released");

            try
            {
                ReleaseComObject(dsFilterGraph);
                dsFilterGraph = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsFilterGraph.Release");

            try
            {
                ReleaseComObject(dsGMFCaptureGraphBuilder);
                dsGMFCaptureGraphBuilder = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsGMFCaptureGraphBuilder released");

            try
            {
                ReleaseComObject(dsGMFCaptureGraph);
                dsGMFCaptureGraph = null;
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - dsIDVEncDev.Dispose");

            try
            {
                if (FHost != null)
                {
                    // FHost is invalidated only after the renderer pins and main screen have been
                    // released. A null host is skipped.
                    FHost.Invalidate();
                }
            }
            catch { }

            Logger.Debug("VideoCaptureSlave.Clear() - host invalidated");

            try
            {
                // The current frame is disposed last and its field nulled, so later code reading
                // FCurrentFrame sees null rather than a disposed object.
                if (FCurrentFrame != null)
                {
                    FCurrentFrame.Dispose();
                    FCurrentFrame = null;
                }
            }
            catch { }

            Logger.Debug("Clear started FFMPEG");
        }
    }
}
