/*
 * Lets a caller drive a DV tape deck through the DirectShow external transport, read its timecode,
 * check whether certain renderer and muxer filters can be created, and fetch the latest captured
 * frame. DV_GetMode and DV_SendCommand translate between VFDVCommand and ExtTransportModes in
 * opposite directions through dsTransport. Both need dsVidCap and dsTransport to be set before
 * they do any work. The two renderer probes are static and build a private filter graph, which
 * they release before returning, so no capture has to be configured first. The frame methods share
 * the cached FCurrentFrame bitmap with FCurrentFrameBuffer, FCurrentFrameWidth,
 * FCurrentFrameHeight and FCurrentFrameFormat, rebuilding the bitmap when size or format no longer
 * match and refilling it in place otherwise.
 */
using DirectShowLib;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video Capture object for DirectShow, DS version
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region DV Support
        /// <summary>
        /// Gets the DV mode
        /// </summary>
        /// <returns></returns>
        public VFDVCommand DV_GetMode()
        {
            // Without both the capture object and its transport interface there is no deck to ask,
            // so the method reports Stop, which a caller cannot tell apart from a deck that really
            // is stopped.
            if (dsVidCap == null || dsTransport == null)
            {
                return VFDVCommand.Stop;
            }

            ExtTransportModes etm;

            // get_Mode fills etm with the deck's current transport mode, and the switch below
            // translates it into the matching VFDVCommand.
            dsTransport.get_Mode(out etm);

            switch (etm)
            {
                case ExtTransportModes.Play:
                    return VFDVCommand.Play;
                case ExtTransportModes.Stop:
                    return VFDVCommand.Stop;
                // The freeze modes come back under the library's pause names: Freeze as Pause,
                // RecordFreeze as RecordPause and RevFreeze as RevPause, the reverse of the
                // mapping in DV_SendCommand.
                case ExtTransportModes.Freeze:
                    return VFDVCommand.Pause;
                case ExtTransportModes.Rew:
                    return VFDVCommand.Rew;
                case ExtTransportModes.FF:
                    return VFDVCommand.FF;
                case ExtTransportModes.StepFwd:
                    return VFDVCommand.StepFwd;
                case ExtTransportModes.StepRev:
                    return VFDVCommand.StepRev;
                case ExtTransportModes.Record:
                    return VFDVCommand.Record;
                case ExtTransportModes.RecordFreeze:
                    return VFDVCommand.RecordPause;
                // Thaw and RecordStrobe have no VFDVCommand counterpart, so they break out of the
                // switch and end at the final return as Stop.
                case ExtTransportModes.Thaw:
                case ExtTransportModes.RecordStrobe:
                    break;

                case ExtTransportModes.PlayFastestFwd:
                    return VFDVCommand.PlayFastestFwd;
                case ExtTransportModes.PlaySlowestFwd:
                    return VFDVCommand.PlaySlowestFwd;
                case ExtTransportModes.PlayFastestRev:
                    return VFDVCommand.PlayFastestRev;
                case ExtTransportModes.PlaySlowestRev:
                    return VFDVCommand.PlaySlowestRev;
                case ExtTransportModes.PlaySlowFwd6:
                    return VFDVCommand.PlaySlowFwd6;
                case ExtTransportModes.PlaySlowFwd5:
                    return VFDVCommand.PlaySlowFwd5;
                case ExtTransportModes.PlaySlowFwd4:
                    return VFDVCommand.PlaySlowFwd4;
                case ExtTransportModes.PlaySlowFwd3:
                    return VFDVCommand.PlaySlowFwd3;
                case ExtTransportModes.PlaySlowFwd2:
                    return VFDVCommand.PlaySlowFwd2;
                case ExtTransportModes.PlaySlowFwd1:
                    return VFDVCommand.PlaySlowFwd1;
                case ExtTransportModes.PlayFastFwd1:
                    return VFDVCommand.PlayFastFwd1;
                case ExtTransportModes.PlayFastFwd2:
                    return VFDVCommand.PlayFastFwd2;
                case ExtTransportModes.PlayFastFwd3:
                    return VFDVCommand.PlayFastFwd3;
                case ExtTransportModes.PlayFastFwd4:
                    return VFDVCommand.PlayFastFwd4;
                case ExtTransportModes.PlayFastFwd5:
                    return VFDVCommand.PlayFastFwd5;
                case ExtTransportModes.PlayFastFwd6:
                    return VFDVCommand.PlayFastFwd6;
                case ExtTransportModes.PlaySlowRev6:
                    return VFDVCommand.PlaySlowRev6;
                case ExtTransportModes.PlaySlowRev5:
                    return VFDVCommand.PlaySlowRev5;
                case ExtTransportModes.PlaySlowRev4:
                    return VFDVCommand.PlaySlowRev4;
                case ExtTransportModes.PlaySlowRev3:
                    return VFDVCommand.PlaySlowRev3;
                case ExtTransportModes.PlaySlowRev2:
                    return VFDVCommand.PlaySlowRev2;
                case ExtTransportModes.PlaySlowRev1:
                    return VFDVCommand.PlaySlowRev1;
                case ExtTransportModes.PlayFastRev1:
                    return VFDVCommand.PlayFastRev1;
                case ExtTransportModes.PlayFastRev2:
                    return VFDVCommand.PlayFastRev2;
                case ExtTransportModes.PlayFastRev3:
                    return VFDVCommand.PlayFastRev3;
                case ExtTransportModes.PlayFastRev4:
                    return VFDVCommand.PlayFastRev4;
                case ExtTransportModes.PlayFastRev5:
                    return VFDVCommand.PlayFastRev5;
                case ExtTransportModes.PlayFastRev6:
                    return VFDVCommand.PlayFastRev6;
                case ExtTransportModes.RevPlay:
                    return VFDVCommand.RevPlay;
                case ExtTransportModes.RevFreeze:
                    return VFDVCommand.RevPause;
                // Wind and RewFastest, like any mode not named here, also fall through to Stop;
                // for example, a deck reporting RewFastest reads as Stop, not Rew.
                case ExtTransportModes.Wind:
                case ExtTransportModes.RewFastest:
                    break;

                default:
                    break;
            }

            // Reached only for modes without a case of their own. Every value this method returns
            // by name has a case in DV_SendCommand, so a mode read here can be sent back
            // unchanged.
            return VFDVCommand.Stop;
        }

        /// <summary>
        /// Get timecode
        /// </summary>
        /// <param name="hours">Hours</param>
        /// <param name="minutes">Minutes</param>
        /// <param name="seconds">Seconds</param>
        /// <param name="frames">Frames</param>
        /// <returns>Operation result</returns>
        public bool DV_GetTimecode(out uint hours, out uint minutes, out uint seconds, out uint frames)
        {
            // The out parameters must be assigned on every path, so without a capture object they
            // are zeroed, and false tells the caller the zeros are not a real timecode.
            if (dsVidCap == null)
            {
                hours = 0;
                minutes = 0;
                seconds = 0;
                frames = 0;

                return false;
            }

            // The result and the four parts come straight from the capture object's own timecode
            // query; unlike the transport methods, this one does not need dsTransport.
            return dsVidCap.DVGetTimecode(out hours, out minutes, out seconds,
                out frames);
        }

        /// <summary>
        /// Send DV command
        /// </summary>
        /// <param name="command">Command to perform</param>
        /// <returns>Operation result</returns>
        public bool DV_SendCommand(VFDVCommand command)
        {
            ExtTransportModes etm;
            int hr;

            // Same precondition as DV_GetMode: both objects are needed, and false here means no
            // command reached the deck.
            if (dsVidCap == null || dsTransport == null)
            {
                return false;
            }

            switch (command)
            {
                case VFDVCommand.Play:
                    etm = ExtTransportModes.Play;
                    break;
                case VFDVCommand.Stop:
                    etm = ExtTransportModes.Stop;
                    break;
                case VFDVCommand.Pause:
                    // Pause is sent as Freeze, RecordPause as RecordFreeze and RevPause as
                    // RevFreeze, matching the names DV_GetMode gives those modes when it reads
                    // them back.
                    etm = ExtTransportModes.Freeze;
                    break;
                case VFDVCommand.Rew:
                    etm = ExtTransportModes.Rew;
                    break;
                case VFDVCommand.FF:
                    etm = ExtTransportModes.FF;
                    break;
                case VFDVCommand.StepFwd:
                    etm = ExtTransportModes.StepFwd;
                    break;
                case VFDVCommand.StepRev:
                    etm = ExtTransportModes.StepRev;
                    break;
                case VFDVCommand.PlayFastestFwd:
                    etm = ExtTransportModes.PlayFastestFwd;
                    break;
                case VFDVCommand.PlaySlowestFwd:
                    etm = ExtTransportModes.PlaySlowestFwd;
                    break;
                case VFDVCommand.PlayFastestRev:
                    etm = ExtTransportModes.PlayFastestRev;
                    break;
                case VFDVCommand.PlaySlowestRev:
                    etm = ExtTransportModes.PlaySlowestRev;
                    break;
                case VFDVCommand.Record:
                    etm = ExtTransportModes.Record;
                    break;
                case VFDVCommand.RecordPause:
                    etm = ExtTransportModes.RecordFreeze;
                    break;
                case VFDVCommand.PlaySlowFwd6:
                    etm = ExtTransportModes.PlaySlowFwd6;
                    break;
                case VFDVCommand.PlaySlowFwd5:
                    etm = ExtTransportModes.PlaySlowFwd5;
                    break;
                case VFDVCommand.PlaySlowFwd4:
                    etm = ExtTransportModes.PlaySlowFwd4;
                    break;
                case VFDVCommand.PlaySlowFwd3:
                    etm = ExtTransportModes.PlaySlowFwd3;
                    break;
                case VFDVCommand.PlaySlowFwd2:
                    etm = ExtTransportModes.PlaySlowFwd2;
                    break;
                case VFDVCommand.PlaySlowFwd1:
                    etm = ExtTransportModes.PlaySlowFwd1;
                    break;
                case VFDVCommand.PlayFastFwd1:
                    etm = ExtTransportModes.PlayFastFwd1;
                    break;
                case VFDVCommand.PlayFastFwd2:
                    etm = ExtTransportModes.PlayFastFwd2;
                    break;
                case VFDVCommand.PlayFastFwd3:
                    etm = ExtTransportModes.PlayFastFwd3;
                    break;
                case VFDVCommand.PlayFastFwd4:
                    etm = ExtTransportModes.PlayFastFwd4;
                    break;
                case VFDVCommand.PlayFastFwd5:
                    etm = ExtTransportModes.PlayFastFwd5;
                    break;
                case VFDVCommand.PlayFastFwd6:
                    etm = ExtTransportModes.PlayFastFwd6;
                    break;
                case VFDVCommand.PlaySlowRev6:
                    etm = ExtTransportModes.PlaySlowRev6;
                    break;
                case VFDVCommand.PlaySlowRev5:
                    etm = ExtTransportModes.PlaySlowRev5;
                    break;
                case VFDVCommand.PlaySlowRev4:
                    etm = ExtTransportModes.PlaySlowRev4;
                    break;
                case VFDVCommand.PlaySlowRev3:
                    etm = ExtTransportModes.PlaySlowRev3;
                    break;
                case VFDVCommand.PlaySlowRev2:
                    etm = ExtTransportModes.PlaySlowRev2;
                    break;
                case VFDVCommand.PlaySlowRev1:
                    etm = ExtTransportModes.PlaySlowRev1;
                    break;
                case VFDVCommand.PlayFastRev1:
                    etm = ExtTransportModes.PlayFastRev1;
                    break;
                case VFDVCommand.PlayFastRev2:
                    etm = ExtTransportModes.PlayFastRev2;
                    break;
                case VFDVCommand.PlayFastRev3:
                    etm = ExtTransportModes.PlayFastRev3;
                    break;
                case VFDVCommand.PlayFastRev4:
                    etm = ExtTransportModes.PlayFastRev4;
                    break;
                case VFDVCommand.PlayFastRev5:
                    etm = ExtTransportModes.PlayFastRev5;
                    break;
                case VFDVCommand.PlayFastRev6:
                    etm = ExtTransportModes.PlayFastRev6;
                    break;
                case VFDVCommand.RevPlay:
                    etm = ExtTransportModes.RevPlay;
                    break;
                case VFDVCommand.RevPause:
                    etm = ExtTransportModes.RevFreeze;
                    break;
                // Any command without a case is sent as Play rather than rejected, so the deck
                // starts playing and the method can still return true.
                default:
                    etm = ExtTransportModes.Play;
                    break;
            }

            // put_Mode returns an HRESULT, and only exactly zero (S_OK) counts as success, so a
            // nonzero success code such as S_FALSE is reported as false.
            hr = dsTransport.put_Mode(etm);

            return hr == 0;
        }
        #endregion
        /// <summary>
        /// Check Matroska muxer
        /// </summary>
        /// <returns>Operation result</returns>
        public bool Filter_Exists_Matroska_Muxer()
        {
            // Unlike the two renderer probes below, this check is an instance method because it
            // reads this object's dsFilters; the name string is passed unchanged to
            // CheckFilterExists.
            return CheckFilterExists(dsFilters, "Matroska Muxer");
        }
        /// <summary>
        /// Is EVR filter available / supported by OS
        /// </summary>
        /// <returns>Operation result</returns>
        public static bool Filter_Supported_EVR()
        {
            Guid evrClsid;
            bool result;

            // The filter is requested by this fixed class ID, and the probe's answer depends only
            // on whether an object for it can be added to a graph.
            evrClsid = new Guid("{FA10746C-9B63-4B6C-BC49-FC300EA5F256}");

            result = false;
            IFilterGraph2 pgraph = null;

            try
            {
                // A new empty graph exists only for this probe, so the check touches no running
                // graph and works before any capture is set up.
                pgraph = (IFilterGraph2)new FilterGraph();

                IBaseFilter evrFilter = (IBaseFilter)AddFilterToGraph(pgraph, evrClsid, "EVR");
                // Availability means the helper handed back a filter. Casting a null result gives
                // null, but an object without IBaseFilter makes the cast throw, which the catch
                // turns into false.
                if (evrFilter != null)
                {
                    result = true;
                }

                // On the success path both COM objects are released. If an exception is thrown
                // after creation, the catch releases the graph and returns false.
                DSHelper.ReleaseCOM(evrFilter);
                DSHelper.ReleaseCOM(pgraph);
            }
            catch
            {
                // evrFilter is declared inside the try, so it is out of reach here and only the
                // graph can be released.
                DSHelper.ReleaseCOM(pgraph);
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Is VMR9 filter available / supported by OS
        /// </summary>
        /// <returns>Operation result</returns>
        public static bool Filter_Supported_VMR9()
        {
            Guid vmr9Clsid;
            bool result;

            // Same probe as Filter_Supported_EVR with another fixed class ID, but the filter is
            // added through FilterGraphTools.AddFilterFromClsid, which already returns
            // IBaseFilter, so no cast is needed.
            vmr9Clsid = new Guid("{51B4ABF3-748F-4E3B-A276-C828330E926A}");

            result = false;
            IFilterGraph2 pgraph = null;

            try
            {
                pgraph = (IFilterGraph2)new FilterGraph();

                IBaseFilter vmr9Filter = FilterGraphTools.AddFilterFromClsid(pgraph, vmr9Clsid, "VMR9");
                if (vmr9Filter != null)
                {
                    result = true;
                }

                // Both objects are released before returning, so the probe leaves no COM
                // references of its own behind.
                DSHelper.ReleaseCOM(vmr9Filter);
                DSHelper.ReleaseCOM(pgraph);
            }
            catch
            {
                // As in the EVR probe, vmr9Filter lives only inside the try, so a failure releases
                // just the graph and reports the renderer as unavailable.
                DSHelper.ReleaseCOM(pgraph);
                result = false;
            }

            return result;
        }
        #region Frame grabbing

        /// <summary>
        /// Get current frame as Bitmap. Returned bitmap disposed by player - do not dispose it manually (for example, in using(...) section).
        /// </summary>
        /// <returns>Current frame bitmap</returns>
        public Bitmap Frame_GetCurrent()
        {
            try
            {
                // FCurrentFrame is a single bitmap kept across calls and refilled in place, so a
                // caller still holding a result from an earlier call sees its pixels replaced by
                // this call.
                if (FCurrentFrame != null)
                {
                    // The cached bitmap is reused only while it matches the current size and pixel
                    // format. Example: cached 640x480 at Format24bppRgb while the frame is now
                    // 1280x720; the width differs, so the old bitmap is disposed and a 1280x720
                    // one is created below. Any bitmap returned earlier is disposed along with it.
                    if ((FCurrentFrame.Width != FCurrentFrameWidth) ||
                        (FCurrentFrame.Height != FCurrentFrameHeight) ||
                            (FCurrentFrame.PixelFormat != FCurrentFrameFormat))
                    {
                        FCurrentFrame.Dispose();
                        FCurrentFrame = null;
                    }
                    else
                    {
                        // ByteArrayToBitmap takes the bitmap by ref, so it writes the buffer's
                        // pixels into it and may leave a different bitmap in the field, which is
                        // what gets returned.
                        ImageHelper.ByteArrayToBitmap(FCurrentFrameBuffer, FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat, ref FCurrentFrame);

                        return FCurrentFrame;
                    }
                }

                // Reached after a mismatch or when no frame was ever cached. A zero width or
                // height makes the Bitmap constructor throw, and the catch then returns null.
                if (FCurrentFrame == null)
                {
                    FCurrentFrame = new Bitmap(FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat);
                }

                ImageHelper.ByteArrayToBitmap(FCurrentFrameBuffer, FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat, ref FCurrentFrame);

                return FCurrentFrame;
            }
            catch
            {
                // Any failure, in allocation or in the copy, gives null instead of an exception,
                // so callers must check the result before use.
                return null;
            }

        }

        /// <summary>
        /// Copy current frame to clipboard
        /// </summary>
        public void Frame_CopyToClipboard()
        {
            try
            {
                // Same cache check as Frame_GetCurrent, so copying to the clipboard also refreshes
                // the bitmap Frame_GetCurrent returned, and disposes it when the size or format
                // changed.
                if (FCurrentFrame != null)
                {
                    if ((FCurrentFrame.Width != FCurrentFrameWidth) ||
                           (FCurrentFrame.Height != FCurrentFrameHeight) ||
                            (FCurrentFrame.PixelFormat != FCurrentFrameFormat))
                    {
                        FCurrentFrame.Dispose();
                        FCurrentFrame = null;
                    }
                    else
                    {
                        ImageHelper.ByteArrayToBitmap(FCurrentFrameBuffer, FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat, ref FCurrentFrame);

                        // The clipboard receives the shared cached bitmap itself, just refilled
                        // from the current buffer.
                        Clipboard.SetDataObject(FCurrentFrame);

                        return;
                    }
                }

                if (FCurrentFrame == null)
                {
                    FCurrentFrame = new Bitmap(FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat);
                }

                ImageHelper.ByteArrayToBitmap(FCurrentFrameBuffer, FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat, ref FCurrentFrame);

                // Clipboard access must happen on an STA thread. Failures here, including that
                // one, are logged, so the engine's error event tells the caller the copy did not
                // happen.
                Clipboard.SetDataObject(FCurrentFrame);

            }
            catch (Exception ex)
            {
                // The method name comes from nameof, so renaming the method keeps its log entries
                // in step with it.
                LogError(Logger, nameof(Frame_CopyToClipboard) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the buffer field itself, not a copy, so the caller shares the same array that
        /// the frame methods pass to ByteArrayToBitmap with the width, height and format fields,
        /// and sees any later writes to it.
        /// </summary>
        public byte[] Frame_GetCurrentAsBuffer()
        {
            try
            {
                return FCurrentFrameBuffer;
            }
            catch
            {
            }

            return null;
        }

        #endregion
    }
}
