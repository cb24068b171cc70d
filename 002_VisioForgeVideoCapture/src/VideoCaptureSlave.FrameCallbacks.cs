/*
 * Handles the slave capture object's per-frame sample-grabber callbacks, its license-key format
 * checks, crossbar pin lookup and teardown. Audio buffers feed the VU meter and a user buffer
 * event. 24-bit video frames pass through AForge motion detection, are copied into a reused
 * managed buffer, and go to raw-buffer and bitmap events that may write changes back to the native
 * frame. 32-bit frames go through OpenCL effects and into the WPF shared map only while capture is
 * started. Dispose releases the event worker, temporary capture source and audio effects, each
 * guarded separately so that one failure does not stop the rest.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Slave part of video capture support.
    /// Should not be used in your code. Please use VideoCapture class.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Check.
        /// </summary>
        /// <param name="s">String.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ChkStr(string s)
        {
            // Result codes: 1 means the key failed ValidateKey or an unexpected exception
            // occurred, 3 means the hex prefix or a check pair did not match, and 0 means every
            // check passed.
            int ret;

            try
            {
                ret = 1;

                if (!ValidateKey(s))
                {
                    return ret;
                }

                // Dashes are dropped and the key is upper-cased so the fixed offsets below index
                // the hex digits alone, whatever case the caller used.
                string t = s.Replace("-", string.Empty).ToUpper(CultureInfo.InvariantCulture);

                // From here on a failed check returns 3, which separates a malformed or mismatched
                // key from one rejected by ValidateKey.
                ret = 3;

                long i;
                try
                {
                    // The first 8 hex digits become the seed for every GetSDByte call; because
                    // they are parsed as Int32, a leading digit of 8 to F gives a negative value,
                    // which is then sign-extended into the long.
                    i = Convert.ToInt32("0x" + t.Substring(0, 8), 16);
                }
                catch
                {
                    // A non-hex prefix, or a key shorter than 8 characters, lands here and returns
                    // 3.
                    return ret;
                }

                // If the stripped key is shorter than 20 characters, one of these Substring calls
                // throws, and the outer catch turns that into 1 rather than 3.
                string r = t.Substring(10, 2);

                byte b = GetSDByte(i, 1, 154, 161);

                if (r != b.ToString("x2"))
                {
                    return ret;
                }

                r = t.Substring(12, 2);

                b = GetSDByte(i, 11, 242, 121);

                if (r != b.ToString("x2"))
                {
                    return ret;
                }

                r = t.Substring(16, 2);

                b = GetSDByte(i, 13, 14, 211);

                // The expected byte is upper-cased here to match the upper-cased key text.
                if (r != b.ToString("x2").ToUpper(CultureInfo.InvariantCulture))
                {
                    return ret;
                }

                r = t.Substring(18, 2);

                b = GetSDByte(i, 1, 131, 27);

                if (r != b.ToString("x2").ToUpper(CultureInfo.InvariantCulture))
                {
                    return ret;
                }

                // Only a key whose four two-digit groups all match the bytes derived from the seed
                // reaches 0.
                ret = 0;
            }
            catch
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Check ex.
        /// </summary>
        /// <param name="s">String.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ChkStrEx(string s)
        {
            // Uses the same result codes and key validation as ChkStr, but colons are removed
            // instead of dashes.
            int ret;

            try
            {
                ret = 1;

                if (!ValidateKey(s))
                {
                    return ret;
                }

                String t = s.Replace(":", string.Empty).ToUpper(CultureInfo.InvariantCulture);

                ret = 3;

                long i;
                try
                {
                    // Here the 8-digit prefix is parsed as Int64, so it is never negative, unlike
                    // in ChkStr.
                    i = Convert.ToInt64("0x" + t.Substring(0, 8), 16);
                }
                catch
                {
                    return ret;
                }

                // The checked groups sit at offsets 10, 14, 16 and 18 of the stripped key, and the
                // GetSDByte arguments differ from ChkStr, so a key valid for one method need not
                // be valid for the other.
                string r = t.Substring(10, 2);

                byte b = GetSDByte(i, 1, 15, 161);

                if (r != b.ToString("x2"))
                {
                    return ret;
                }

                r = t.Substring(14, 2);

                b = GetSDByte(i, 111, 22, 121);

                if (r != b.ToString("x2"))
                {
                    return ret;
                }

                r = t.Substring(16, 2);

                b = GetSDByte(i, 131, 14, 211);

                if (r != b.ToString("x2").ToUpper(CultureInfo.InvariantCulture))
                {
                    return ret;
                }

                r = t.Substring(18, 2);

                b = GetSDByte(i, 1, 13, 127);

                if (r != b.ToString("x2").ToUpper(CultureInfo.InvariantCulture))
                {
                    return ret;
                }

                ret = 0;
            }
            catch
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Check ex.
        /// </summary>
        /// <param name="s">String.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ChkStrExx(string s)
        {
            // Same result codes, separator handling and checked offsets as ChkStrEx, but dashes
            // are stripped as in ChkStr and each GetSDByte call gets its own argument set.
            int ret;

            try
            {
                ret = 1;

                if (!ValidateKey(s))
                {
                    return ret;
                }

                string t = s.Replace("-", string.Empty).ToUpper(CultureInfo.InvariantCulture);

                ret = 3;

                long i;
                try
                {
                    i = Convert.ToInt64("0x" + t.Substring(0, 8), 16);
                }
                catch
                {
                    return ret;
                }

                string r = t.Substring(10, 2);

                byte b = GetSDByte(i, 12, 15, 161);

                if (r != b.ToString("x2"))
                {
                    return ret;
                }

                r = t.Substring(14, 2);

                b = GetSDByte(i, 121, 22, 121);

                if (r != b.ToString("x2"))
                {
                    return ret;
                }

                r = t.Substring(16, 2);

                b = GetSDByte(i, 131, 141, 211);

                if (r != b.ToString("x2").ToUpper(CultureInfo.InvariantCulture))
                {
                    return ret;
                }

                r = t.Substring(18, 2);

                b = GetSDByte(i, 19, 13, 127);

                if (r != b.ToString("x2").ToUpper(CultureInfo.InvariantCulture))
                {
                    return ret;
                }

                ret = 0;
            }
            catch
            {
                // Any exception outside the prefix parse, including a too-short key, gives 1.
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Get active crossbar pair.
        /// </summary>
        /// <param name="inputPin">Input pin.</param>
        /// <param name="outputPin">Output pin</param>
        /// <param name="relatedInputPin">Related input pin.</param>
        /// <param name="relatedOutputPin">Related output pin.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VideoCaptureDeviceCrossBarGetRelatedMain(string inputPin, string outputPin,
            out string relatedInputPin, out string relatedOutputPin)
        {
            // Both outputs start empty, so an unknown output pin, an unmatched input pin or any
            // exception leaves the caller with empty strings instead of stale values.
            relatedInputPin = string.Empty;
            relatedOutputPin = string.Empty;

            // The output name's position in FCrossbarOutputs is used directly as an index into
            // FCrossbar, so the two lists must stay in the same order.
            int outputIndex = FCrossbarOutputs.IndexOf(outputPin);

            if (outputIndex == -1)
            {
                return;
            }

            try
            {
                int relatedOutputIndex = FCrossbar[outputIndex].RelatedPinIndex;

                relatedOutputPin = FCrossbarOutputs[relatedOutputIndex];

                // Inputs are found by a linear search on Name, and the first match wins if names
                // repeat.
                int relatedInputIndex = -1;
                int k = 0;

                while (k < FCrossbarInputs.Count)
                {
                    if (FCrossbarInputs[k].Name == inputPin)
                    {
                        relatedInputIndex = GetCrossBarRelatedPinIndex(FCrossbarInputs[k]);
                        break;
                    }

                    k++;
                }

                // GetCrossBarRelatedPinIndex returning -1 means the input has no related pin, so
                // relatedInputPin stays empty while relatedOutputPin may already be set.
                if (relatedInputIndex != -1)
                {
                    relatedInputPin = FCrossbarInputs[relatedInputIndex].Name;
                }
            }
            catch
            {
            }
        }

        /// <inheritdoc/>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Exceptions from teardown are swallowed so that disposing never throws to the caller.
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="disposing">Set to true to dispose resources.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Dispose(bool disposing)
        {
            // Clear runs before the fields below are released.
            this.Clear();

            try
            {
                FWMVProfile = null;
            }
            catch
            {

            }

            try
            {
                if (FEventWorker != null)
                {
                    // The handlers are detached before the worker is disposed, so the worker can
                    // no longer raise events into this instance.
                    FEventWorker.OnDSEventCode -= new EventHandler<DSEventCodeEventArgs>(FEventWorker_OnDSEventCode);
                    FEventWorker.OnDeviceLost -= deviceLostHandler;
                    ClearEventWorker(FEventWorker);
                    FEventWorker.Dispose();
                    FEventWorker = null;
                }
            }
            catch
            {

            }

            try
            {
                // Each resource is nulled after disposal, so a second Dispose call skips the
                // blocks that already ran.
                if (dsTempVidCap != null)
                {
                    ClearVideoCaptureSource(dsTempVidCap);
                    dsTempVidCap.Dispose();
                    dsTempVidCap = null;
                }
            }
            catch
            {
            }

            try
            {
                if (dsAudioEffects != null)
                {
                    ClearAudioEffects(dsAudioEffects);
                    dsAudioEffects.Dispose();
                    dsAudioEffects = null;
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Audio buffer callback.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AudioFrameCB(object sender, SampleGrabberBufferCBEventArgs e)
        {
            // A null buffer pointer gives nothing to measure or forward, so the frame is dropped.
            if (e.Buffer == IntPtr.Zero)
            {
                return;
            }

            // The VU meter sees the raw buffer only when the option is on and its filter exists.
            if (Audio_VUMeter_Enabled)
            {
                if (dsVUMeter != null)
                {
                    ProcessVuMeterBuffer(dsVUMeter, e.Buffer, e.BufferLen);
                }
            }

            if (audioFrameBufferHandler != null)
            {
                // The audio format passed to subscribers comes from the main audio sample grabber
                // at the time of each callback.
                audioFrameBufferHandler(this, new AudioFrameBufferEventArgs(e.Buffer, e.BufferLen,
                    dsAudioSampleGrabberMain.SampleRate, dsAudioSampleGrabberMain.Channels,
                    dsAudioSampleGrabberMain.BitsPerSample, 1));
            }
        }

        /// <summary>
        /// Video frame callback (32-bit).
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FrameBufferCB32(object sender, VideoFrameBufferEventArgs2 e)
        {
            try
            {
                if (e.Buffer == IntPtr.Zero)
                {
                    return;
                }

                // Both GPU effects and WPF output are skipped unless Status equals Started.
                if (Status != VFVideoCaptureStatus.Started)
                {
                    return;
                }

                if (OpenCL_Enabled && dsOpenCL != null)
                {
                    // The managed copy is reused across frames and reallocated only when the frame
                    // size changes, for example when the resolution switches.
                    if (FCurrentFrameBuffer32 == null)
                    {
                        FCurrentFrameBuffer32 = new byte[e.BufferLen];
                    }
                    else if (FCurrentFrameBuffer32.Length != e.BufferLen)
                    {
                        FCurrentFrameBuffer32 = new byte[e.BufferLen];
                    }

                    Marshal.Copy(e.Buffer, FCurrentFrameBuffer32, 0, e.BufferLen);

                    // The OpenCL buffers are checked against the current frame size on every
                    // frame, before any effect runs.
                    CheckOpenClBuffers(dsOpenCL, FCurrentFrameBuffer32, new Size(e.Width, e.Height));

                    if (dsOpenCL.Effects.Count > 0)
                    {
                        // Effects read the managed copy and write into the native buffer, and
                        // UpdateData marks the frame as changed for the caller.
                        ProcessOpenClImage(dsOpenCL, FCurrentFrameBuffer32, e.Buffer, e.Width, e.Height);
                        e.UpdateData = true;
                    }
                }

                // For WPF output the native frame, after any OpenCL changes, is copied into WPFMap
                // and the WPF handler is then signalled to redraw.
                if (Video_Renderer == VFVideoRenderer.WPF)
                {
                    if (WPFMap != IntPtr.Zero)
                    {
                        CopyFrameMemory(WPFMap, e.Buffer, e.BufferLen);
                        if (wpfFrameHandler != null)
                        {
                            wpfFrameHandler(this, new EventArgs());
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Add Aforge motion detector to filter chain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAForgeMotionDetector()
        {
            // Any existing detector is always cleaned up first, so each call rebuilds it from the
            // current settings, and disabling the option leaves none.
            if (FAFMotDet != null)
            {
                CleanMotionDetector(FAFMotDet);
                FAFMotDet = null;
            }

            if (AForge_Motion_Detection_Enabled && FAFMotDet == null)
            {
                VisioForge.MediaFramework.AForge.VisioForge.AFMotionDetector motionDetector
                    = new VisioForge.MediaFramework.AForge.VisioForge.AFMotionDetector();
                SetMotionDetectorType(motionDetector, AForge_Motion_Detection_DetectorType);
                SetMotionDifferenceThreshold(motionDetector, AForge_Motion_Detection_DifferenceThreshold);
                SetMotionGridHeight(motionDetector, AForge_Motion_Detection_GridHeight);
                motionDetector.GridWidth = AForge_Motion_Detection_GridWidth;
                SetMotionHighlightColor(motionDetector, AForge_Motion_Detection_HighlightColor);
                SetMotionHighlightGrid(motionDetector, AForge_Motion_Detection_HighlightMotionGrid);
                SetMotionHighlightRegions(motionDetector, AForge_Motion_Detection_HighlightMotionRegions);
                SetMotionKeepObjectsEdges(motionDetector, AForge_Motion_Detection_KeepObjectsEdges);
                motionDetector.MinObjectsHeight = AForge_Motion_Detection_MinObjectsHeight;
                SetMinObjectsWidth(motionDetector, AForge_Motion_Detection_MinObjectsWidth);
                SetMotionAmountToHighlight(motionDetector, AForge_Motion_Detection_MotionAmountToHighlight);
                SetProcessorType(motionDetector, AForge_Motion_Detection_ProcessorType);
                motionDetector.SuppressNoise = AForge_Motion_Detection_SuppressNoise;
                FAFMotDet = motionDetector;
                // Removing the handler before adding it keeps it attached only once.
                this.FAFMotDet.OnMotionDetection -= afMotionDetectionHandler;
                this.FAFMotDet.OnMotionDetection += afMotionDetectionHandler;
                InitMotionDetector(this.FAFMotDet);
            }
        }

        /// <summary>
        /// Aforge data.
        /// </summary>
        /// <param name="data">Data buffer.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAForgeData(ref VideoFrameBufferEventArgs2 data)
        {
            // Frames pass unchanged when detection is off or no detector has been built by
            // AddAForgeMotionDetector.
            if ((!this.AForge_Motion_Detection_Enabled) ||
                (this.FAFMotDet == null))
            {
                return;
            }

            this.FAFMotDet.ProcessFrame(ref data);
        }

        /// <summary>
        /// Video frame callback (24-bit).
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FrameBufferCB24(object sender, VideoFrameBufferEventArgs2 e)
        {
            bool keepFrame;

            try
            {
                if (e.Buffer == IntPtr.Zero)
                {
                    return;
                }

                // The frame's size and pixel format are stored in fields so other members can read
                // the latest frame's geometry.
                int width = FCurrentFrameWidth = e.Width;
                int height = FCurrentFrameHeight = e.Height;
                PixelFormat pixelFormat = FCurrentFrameFormat = e.PixelFormat;

                if (this.dsDVEventID > 0)
                {
                    DrawUncompressedImage(TVMatrix, 120, 30, e.Buffer, width, height);
                }

                // Motion detection runs on the native buffer before the managed copy is taken, so
                // any highlighting it draws appears in what the handlers receive.
                OnAForgeData(ref e);

                // The managed buffer is refilled on every frame even without subscribers, so
                // FCurrentFrameBuffer always holds the latest frame.
                if (FCurrentFrameBuffer == null)
                {
                    FCurrentFrameBuffer = new byte[e.BufferLen];
                }
                else if (FCurrentFrameBuffer.Length != e.BufferLen)
                {
                    FCurrentFrameBuffer = new byte[e.BufferLen];
                }

                Marshal.Copy(e.Buffer, FCurrentFrameBuffer, 0, e.BufferLen);

                if ((videoFrameBufferHandler == null) && (videoFrameBitmapHandler == null))
                {
                    return;
                }

                #region Raw notification for user proccessing

                if (videoFrameBufferHandler != null)
                {
                    keepFrame = false;

                    // The handler gets this object's own buffer by reference, so its edits are
                    // visible to the bitmap step below.
                    var rawArgs = new VideoFrameBufferEventArgs(ref this.FCurrentFrameBuffer, e.BufferLen, width,
                        height, pixelFormat, e.StartTime, e.StopTime, ref keepFrame);

                    this.videoFrameBufferHandler(this, rawArgs);

                    // Changes are copied back to the native frame only when the handler sets
                    // UpdateData.
                    if (rawArgs.UpdateData)
                    {
                        Marshal.Copy(this.FCurrentFrameBuffer, 0, e.Buffer, e.BufferLen);
                    }
                }

                #endregion

                #region Bitmap processing

                if (videoFrameBitmapHandler != null)
                {
                    try
                    {
                        // The bitmap is reused while width, height and pixel format match, and is
                        // replaced, with the old one disposed, when any of them changes, for
                        // example after a 640x480 to 1280x720 switch.
                        if (this.FCurrentFrame != null)
                        {
                            if ((this.FCurrentFrame.Width != width) || (this.FCurrentFrame.Height != height))
                            {
                                // dispose previous bitmap
                                this.FCurrentFrame.Dispose();
                                this.FCurrentFrame = null;

                                // create new bitmap
                                this.FCurrentFrame = new Bitmap(width, height, pixelFormat);
                            }
                            else if (FCurrentFrame.PixelFormat != pixelFormat)
                            {
                                // dispose previous bitmap
                                this.FCurrentFrame.Dispose();
                                this.FCurrentFrame = null;

                                // create new bitmap
                                this.FCurrentFrame = new Bitmap(width, height, pixelFormat);
                            }
                        }
                        else
                        {
                            this.FCurrentFrame = new Bitmap(width, height, pixelFormat);
                        }

                        // The bitmap is filled from the managed buffer, so it includes any changes
                        // made by the raw handler.
                        ImageHelper.ByteArrayToBitmap(this.FCurrentFrameBuffer, width, height, pixelFormat, ref this.FCurrentFrame);

                        keepFrame = false;
                        var bitmapArgs = new VideoFrameBitmapEventArgs(ref this.FCurrentFrame, ref keepFrame);
                        this.videoFrameBitmapHandler(this, bitmapArgs);

                        // When both handlers set UpdateData, this bitmap write-back runs last and
                        // decides the final native frame.
                        if (bitmapArgs.UpdateData)
                        {
                            ImageHelper.BitmapToIntPtr(ref this.FCurrentFrame, width, height, pixelFormat,
                                                       e.Buffer, e.BufferLen);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in the bitmap step is logged with its message and does not
                        // stop the callback.
                        LogError(Logger, nameof(FrameBufferCB24) + ": " + ex.Message);
                    }
                }

                #endregion
            }
            catch
            {
                // Any other failure in the callback is logged with a fixed text, without the
                // exception detail.
                LogError(Logger, "FrameBufferCB24 -> Cast");
            }
        }
    }
}
