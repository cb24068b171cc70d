#pragma warning disable 0618
namespace VisioForge.VideoCapture
{
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using DirectShowLib;
    using VisioForge.MediaFramework;
    using VisioForge.MediaFramework.Classes;
    using VisioForge.MediaFramework.DS;
    using VisioForge.MediaFramework.OpenCL;
    using VisioForge.Types;

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Stops separate capture
        /// </summary>
        /// <returns>True if operation succeeded (Separate capture was stopped)</returns>
        /// <remarks>
        /// Use it to stop the separate capture.
        /// </remarks>
        public bool SeparateCapture_Stop()
        {
            // Any exception in the steps below is logged with the stop-failure text and reported
            // as false.
            try
            {
                if (this.SeparateCapture_Enabled)
                {
                    int hr;
                    FilterState fs;

                    // Without the capture graph's media control there is nothing to stop, so the
                    // call reports failure before touching the bridge.
                    if (this.dsGMFMediaControl == null)
                    {
                        return false;
                    }

                    // Passing null for both ends disconnects the source graph from the capture
                    // graph, so no samples flow while the capture graph stops. A nonzero HRESULT
                    // is only logged and the stop still goes ahead.
                    hr = this.dsGMFBridge.BridgeGraphs(null, null);
                    if (hr != 0)
                    {
                        Logger.Error(UnableToBridgeGmfGraphsText());
                    }

                    // A timeout of 0 asks for the current state without waiting. Only a Running or
                    // Paused graph is stopped, so stopping an already stopped graph is skipped.
                    this.dsGMFMediaControl.GetState(0, out fs);
                    if (fs == FilterState.Running || fs == FilterState.Paused)
                    {
                        this.dsGMFMediaControl.Stop();
                    }

                    // True means separate capture was enabled and the media control existed;
                    // bridge errors logged above do not change this result.
                    return true;
                }

                return false;
            }
            catch
            {
                Logger.Error(Resources.Resources.Unable_to_stop_separate_capture);
                return false;
            }
        }

        /// <summary>
        /// Pause separate capture
        /// </summary>
        /// <returns>True if operation succeeded (Separate capture was paused)</returns>
        /// <remarks>
        /// Use it to pause the separate capture.
        /// </remarks>
        public bool SeparateCapture_Pause()
        {
            try
            {
                // Pause succeeds only when separate capture is enabled and its media control
                // exists; otherwise the method falls through to false.
                if (this.SeparateCapture_Enabled)
                {
                    if (this.dsGMFMediaControl != null)
                    {
                        // Unbridging comes before Pause so the source graph stops feeding the
                        // capture graph. The HRESULT of this call is not checked.
                        this.dsGMFBridge.BridgeGraphs(null, null);
                        this.dsGMFMediaControl.Pause();
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                Logger.Error(Resources.Resources.Unable_to_pause_separate_capture);
                return false;
            }
        }

        /// <summary>
        /// Resume separate capture
        /// </summary>
        /// <returns>True if operation succeeded (Separate capture was resumed)</returns>
        /// <remarks>
        /// Use it to resume the separate capture.
        /// </remarks>
        public bool SeparateCapture_Resume()
        {
            try
            {
                // Resume needs both separate capture enabled and the media control present, and it
                // mirrors the tail of the filename change: run first, then bridge.
                if (this.SeparateCapture_Enabled && this.dsGMFMediaControl != null)
                {
                    // The capture graph is started before the bridge is reconnected, so it is
                    // ready to take samples once the source sink is linked to it. A failed Run is
                    // logged but does not stop the bridging.
                    int hr = this.dsGMFMediaControl.Run();
                    if (hr != 0)
                    {
                        Logger.Error(Resources.Resources.Unable_to_run_GMF_graph);
                    }

                    // Links the source graph's sink filter to the capture graph's sink filter. The
                    // method still returns true if either HRESULT was nonzero, because both are
                    // only logged.
                    hr = this.dsGMFBridge.BridgeGraphs(this.dsGMFSourceGraphSink.Filter, this.dsGMFCaptureGraphSink.Filter);
                    if (hr != 0)
                    {
                        Logger.Error(UnableToBridgeGmfGraphsText());
                    }

                    return true;
                }

                return false;
            }
            catch
            {
                Logger.Error(Resources.Resources.Unable_to_resume_separate_capture);
                return false;
            }
        }

        /// <summary>
        /// Changes filename on-the-fly (during capture).
        /// </summary>
        /// <param name="filename">New filename.</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool SeparateCapture_ChangeFilenameOnTheFly(string filename)
        {
            try
            {
                if (this.SeparateCapture_Enabled && this.dsGMFMediaControl != null)
                {
                    // The write test below runs only in these five video modes. In any other mode
                    // the method moves straight to unbridging and switching the file.
                    if (this.Mode == VFVideoCaptureMode.VideoOnly
                        || this.Mode == VFVideoCaptureMode.VideoAudio
                        || this.Mode == VFVideoCaptureMode.VideoAudioPreview
                        || this.Mode == VFVideoCaptureMode.VideoPreviewOnly
                        || this.Mode == VFVideoCaptureMode.VideoPreviewAndOverlayEffects)
                    {
                        // Any existing file at the new path is deleted first. This means a name
                        // that is already taken is overwritten without warning.
                        if (File.Exists(filename))
                        {
                            File.Delete(filename);
                        }

                        FileInfo fi;
                        StreamWriter sw;
                        // Creating and writing a small text file checks that the path is valid and
                        // writable before the running graph is disturbed. If this fails, the
                        // method returns false while the graphs are still bridged and running.
                        try
                        {
                            fi = new FileInfo(filename);
                            sw = fi.CreateText();
                            sw.WriteLine("Helper file for Talnovan DirectShow .NET components! May be deleted at any time.");
                            sw.Close();
                        }
                        catch
                        {
                            Logger.Error(Resources.Resources.Unable_to_create_output_file);
                            return false;
                        }

                        // The test file is removed again so the encoder can create the real output
                        // file at this path.
                        if (File.Exists(filename))
                        {
                            File.Delete(filename);
                        }
                    }

                    // The capture graph must be unbridged and stopped before its writer filter can
                    // take a new filename. This follows the same sequence as SeparateCapture_Stop.
                    int hr = this.dsGMFBridge.BridgeGraphs(null, null);
                    if (hr != 0)
                    {
                        Logger.Error(UnableToBridgeGmfGraphsText());
                    }

                    FilterState fs;
                    this.dsGMFMediaControl.GetState(0, out fs);
                    if (fs == FilterState.Paused || fs == FilterState.Running)
                    {
                        this.dsGMFMediaControl.Stop();
                    }

                    // The encoder object to rename is picked by the output format. AVI_DivX and
                    // Custom_AVI share dsAVIEnc, and ASF and Custom_ASF share dsWMEnc. A format
                    // not listed here changes no filename, but the graph is still restarted and
                    // rebridged below.
                    switch (this.Output_Format)
                    {
                        case VFVideoCaptureOutputFormat.AVI_DivX:
                            this.dsAVIEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.ASF:
                            this.dsWMEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.DV:
                            this.dsDVEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.Custom_AVI:
                            this.dsAVIEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.Custom_ACM:
                            this.dsACMEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.Custom_ASF:
                            this.dsWMEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.Lame_MP3:
                            this.dsLameEnc.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.Custom_ACM_Custom_WMV8:
                            this.dsCustomEncoder.ChangeFilename(filename);
                            break;
                        // WMV7 is not renamed in place. Instead the capture graph is emptied and
                        // rebuilt, with its bridge sink, video and audio outputs and a new FFMPEG
                        // branch that writes to the new file.
                        case VFVideoCaptureOutputFormat.WMV7:
                            try
                            {
                                // Errors from removing the filters are swallowed so the rebuild
                                // below still runs.
                                if (this.dsGMFCaptureGraph != null)
                                {
                                    FilterGraphTools.RemoveAllFilters(this.dsGMFCaptureGraph);
                                }
                            }
                            catch
                            {
                            }

                            // The old capture sink is cleared and disposed before
                            // AddGMFBridgeCapturePart runs, since the rebridge further down uses
                            // dsGMFCaptureGraphSink.Filter.
                            this.dsGMFCaptureGraphSink.Clear();
                            this.dsGMFCaptureGraphSink.Dispose();

                            this.AddGMFBridgeCapturePart();
                            this.AddGMFBridgeGetVideoOutput();
                            this.AddGMFBridgeGetAudioOutput();

                            // The previous FFMPEG writer is released before AddFFMPEGVideo adds
                            // one for the new filename. An audio branch is added only when
                            // Audio_RecordAudio is set.
                            this.dsFFMPEG.Clear();
                            this.dsFFMPEG.Dispose();
                            this.AddFFMPEGVideo(filename);
                            if (this.Audio_RecordAudio)
                            {
                                this.AddFFMPEGAudio();
                            }

                            break;
                        case VFVideoCaptureOutputFormat.MPEG1:
                            this.dsMSMPEG.ChangeFilename(filename);
                            break;
                        case VFVideoCaptureOutputFormat.WebM:
                            this.dsWebMEnc.ChangeFilename(filename);
                            break;
                    }

                    // The capture graph is restarted with the new target and then bridged to the
                    // source again, in the same order as SeparateCapture_Resume. The Run result is
                    // not checked.
                    this.dsGMFMediaControl.Run();
                    hr = this.dsGMFBridge.BridgeGraphs(this.dsGMFSourceGraphSink.Filter, this.dsGMFCaptureGraphSink.Filter);
                    if (hr != 0)
                    {
                        Logger.Error(GmfBridgeUnableToBridgeGraphsText());
                    }

                    // True is returned after the restart even if bridging failed; that failure
                    // only shows up in the log.
                    return true;
                }

                return false;
            }
            catch
            {
                Logger.Error(Resources.Resources.Unable_to_change_file_name_for_separate_capture);
                return false;
            }
        }

        /// <summary>
        /// Initializes OpenCL effects.
        /// </summary>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_Init()
        {
            // Delegates entirely to AddOpenCL. The Add and Update methods below return false until
            // dsOpenCL exists.
            return this.AddOpenCL();
        }

        /// <summary>
        /// Clears all added OpenCL effects.
        /// </summary>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_ClearEffects()
        {
            // Returns true whenever dsOpenCL exists, even when its Effects list is null and
            // nothing was cleared. The kernel is not rebuilt here.
            if (this.dsOpenCL != null)
            {
                if (this.dsOpenCL.Effects != null)
                {
                    this.dsOpenCL.Effects.Clear();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect</param>
        /// <param name="type">Type of effect</param>
        /// <param name="enabled">Active or not?</param>
        /// <param name="parameters">Parameters for effect</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled, object[] parameters)
        {
            // Both a missing OpenCL object and a null parameter array give false before any effect
            // is created. An empty array is accepted and adds an effect with no parameters.
            if (this.dsOpenCL == null)
            {
                return false;
            }

            if (parameters == null)
            {
                return false;
            }

            var effect = new VFOpenCLEffectBase(name, type, enabled);

            // Parameters are copied in array order. For example, {5, 0.5f} gives Parameters[0] = 5
            // and Parameters[1] = 0.5f. Effects are appended, so adding the same name twice keeps
            // both entries.
            foreach (object param in parameters)
            {
                effect.Parameters.Add(param);
            }

            this.dsOpenCL.Effects.Add(effect);

            // The kernel is rebuilt at once only while Status is Stopped. In any other status the
            // new effect just sits in the list.
            if (this.Status == VFVideoCaptureStatus.Stopped)
            {
                this.dsOpenCL.UpdateKernel();
            }

            return true;
        }

        /// <summary>
        /// Updates existing OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect for update.</param>
        /// <param name="enabled">Active or not?</param>
        /// <param name="parameters">Parameters for update. If null, the existing parameters are cleared.</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_UpdateEffect(string name, bool enabled, object[] parameters)
        {
            if (this.dsOpenCL == null)
            {
                return false;
            }

            // Names are matched with ordinal string equality. Only the first effect with that name
            // is changed, because of the break, and the method returns true even when no effect
            // matches.
            foreach (var effect in this.dsOpenCL.Effects)
            {
                if (effect.Name == name)
                {
                    effect.Enabled = enabled;

                    // If the effect has no Parameters list, the new values are dropped and only
                    // Enabled changes. When the list exists it is always emptied, so a null
                    // parameter array leaves the effect with no parameters.
                    if (effect.Parameters != null)
                    {
                        effect.Parameters.Clear();

                        if (parameters != null)
                        {
                            foreach (object param in parameters)
                            {
                                effect.Parameters.Add(param);
                            }
                        }
                    }

                    // The kernel is rebuilt while the engine is Started (running); otherwise Start
                    // builds it from the effects.
                    if (this.Status == VFVideoCaptureStatus.Started)
                    {
                        this.dsOpenCL.UpdateKernel();
                    }

                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect</param>
        /// <param name="type">Type of effect</param>
        /// <param name="enabled">Active or not?</param>
        /// <param name="parameter">Parameter for effect</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled, int parameter)
        {
            // Same as the array overload, but it stores exactly one boxed int parameter. Here
            // there is no null check to fail on.
            if (this.dsOpenCL == null)
            {
                return false;
            }

            var effect = new VFOpenCLEffectBase(name, type, enabled);

            effect.Parameters.Add(parameter);

            this.dsOpenCL.Effects.Add(effect);

            // The kernel is rebuilt only when the engine is Stopped, as in the other Add
            // overloads.
            if (this.Status == VFVideoCaptureStatus.Stopped)
            {
                this.dsOpenCL.UpdateKernel();
            }

            return true;
        }

        /// <summary>
        /// Updates existing OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect for update.</param>
        /// <param name="enabled">Active or not?</param>
        /// <param name="parameter">Parameters for update.</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_UpdateEffect(string name, bool enabled, int parameter)
        {
            if (this.dsOpenCL == null)
            {
                return false;
            }

            // Unlike the array overload, Parameters is used without a null check and is replaced
            // by the single int value. For example, an effect with {3, 7} ends up with
            // {parameter}.
            foreach (VFOpenCLEffectBase effect in this.dsOpenCL.Effects)
            {
                if (effect.Name == name)
                {
                    effect.Enabled = enabled;
                    effect.Parameters.Clear();
                    effect.Parameters.Add(parameter);
                    // UpdateKernel is called only while Status is Started, so changes made in
                    // other states are left for a later kernel build.
                    if (this.Status == VFVideoCaptureStatus.Started)
                    {
                        this.dsOpenCL.UpdateKernel();
                    }

                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect</param>
        /// <param name="type">Type of effect</param>
        /// <param name="enabled">Active or not?</param>
        /// <param name="parameter">Parameter for effect</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled, float parameter)
        {
            // Float version of the single-parameter add. The value is boxed as float, so an effect
            // that reads an int parameter gets a different runtime type than the int overload
            // would give.
            if (this.dsOpenCL == null)
            {
                return false;
            }

            var effect = new VFOpenCLEffectBase(name, type, enabled);
            effect.Parameters.Add(parameter);
            this.dsOpenCL.Effects.Add(effect);
            if (this.Status == VFVideoCaptureStatus.Stopped)
            {
                this.dsOpenCL.UpdateKernel();
            }

            return true;
        }

        /// <summary>
        /// Updates existing OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect for update.</param>
        /// <param name="enabled">Active or not?</param>
        /// <param name="parameter">Parameters for update.</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_UpdateEffect(string name, bool enabled, float parameter)
        {
            if (this.dsOpenCL == null)
            {
                return false;
            }

            // Replaces the parameters of the first effect with this name with one float value. The
            // method returns true whether or not an effect was found.
            foreach (VFOpenCLEffectBase effect in this.dsOpenCL.Effects)
            {
                if (effect.Name == name)
                {
                    effect.Enabled = enabled;
                    effect.Parameters.Clear();
                    effect.Parameters.Add(parameter);
                    // The kernel is rebuilt only in the Started status, as in the other Update
                    // overloads.
                    if (this.Status == VFVideoCaptureStatus.Started)
                    {
                        this.dsOpenCL.UpdateKernel();
                    }

                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds OpenCL effect.
        /// </summary>
        /// <param name="name">Name of effect</param>
        /// <param name="type">Type of effect</param>
        /// <param name="enabled">Active or not?</param>
        /// <returns>Returns true if operation succeeded.</returns>
        public bool OpenCL_AddEffect(string name, VFOpenCLEffectType type, bool enabled)
        {
            // Adds an effect with no parameters, for effect types that need none. It returns false
            // only when OpenCL has not been set up.
            if (this.dsOpenCL == null)
            {
                return false;
            }

            var effect = new VFOpenCLEffectBase(name, type, enabled);
            this.dsOpenCL.Effects.Add(effect);

            // The kernel is rebuilt immediately only when Status is Stopped.
            if (this.Status == VFVideoCaptureStatus.Stopped)
            {
                this.dsOpenCL.UpdateKernel();
            }

            return true;
        }
    }
}
