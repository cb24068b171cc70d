/*
 * Controls a running DirectShow capture graph. It saves the latest raw frame buffer as an image
 * file, pushes motion-detection settings to the effects filter, and manages a list of extra render
 * screens. It also swaps the output file name while the graph is stopped, pauses and resumes,
 * re-enumerates device, codec and filter categories, moves the screen-capture region, refreshes
 * the main renderer and stores a license key. The methods work on graph interfaces and fields that
 * the rest of the partial class sets up, and many of them quietly return when those are null.
 * Several methods catch exceptions and either log them or discard them, so callers often get no
 * error back.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System;

using System.Runtime.CompilerServices;

using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Methods

        /// <summary>
        /// Turns FCurrentFrameBuffer into a bitmap, optionally scales a copy, and writes it to
        /// disk. Nothing is saved and nothing is logged when there is no buffer yet or the file
        /// name is null or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        public void Frame_Save(string filename, VFImageFormat format, int quality)
        {
            Bitmap savedBitmap = null;

            if ((FCurrentFrameBuffer == null) || String.IsNullOrEmpty(filename))
            {
                return;
            }

            // Each "%d" becomes the local time down to hundredths of a second, so repeated saves
            // get distinct names unless two fall within the same hundredth.
            filename = filename.Replace("%d", System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-ff"));

            try
            {
                // FCurrentFrame is a cached bitmap reused across calls while its width, height and
                // pixel format still match the buffer; on any mismatch the old one is disposed
                // first so its GDI memory is released before a new one is allocated.
                if (FCurrentFrame == null || FCurrentFrame.Width != FCurrentFrameWidth || FCurrentFrame.Height != FCurrentFrameHeight || FCurrentFrame.PixelFormat != FCurrentFrameFormat)
                {
                    if (FCurrentFrame != null)
                    {
                        FCurrentFrame.Dispose();
                        FCurrentFrame = null;
                    }

                    FCurrentFrame = new Bitmap(FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat);
                }

                // The buffer is copied into the cached bitmap, which is passed by ref.
                ImageHelper.ByteArrayToBitmap(FCurrentFrameBuffer, FCurrentFrameWidth, FCurrentFrameHeight, FCurrentFrameFormat, ref FCurrentFrame);

                Bitmap bitmap = FCurrentFrame;
                ImageFormat imageFormat = ImageFormat.Bmp;

                // Any format value not listed below keeps the Bmp default.
                switch (format)
                {
                    case VFImageFormat.BMP:
                        imageFormat = ImageFormat.Bmp;
                        break;
                    case VFImageFormat.JPEG:
                        imageFormat = ImageFormat.Jpeg;
                        break;
                    case VFImageFormat.PNG:
                        imageFormat = ImageFormat.Png;
                        break;
                    case VFImageFormat.GIF:
                        imageFormat = ImageFormat.Gif;
                        break;
                    case VFImageFormat.TIFF:
                        imageFormat = ImageFormat.Tiff;
                        break;
                }

                // Scaling happens only when the flag is set and both target sizes are positive;
                // otherwise the cached frame itself is saved. DrawImage stretches to the target
                // rectangle without keeping the aspect ratio, so a 640x480 frame saved at 320x320
                // is squeezed horizontally.
                if (Frame_Save_Resize && Frame_Save_Resize_Height > 0 && Frame_Save_Resize_Width > 0)
                {
                    savedBitmap = new Bitmap(Frame_Save_Resize_Width, Frame_Save_Resize_Height);
                    Graphics graphics = Graphics.FromImage(savedBitmap);
                    graphics.DrawImage(bitmap, 0, 0, Frame_Save_Resize_Width, Frame_Save_Resize_Height);
                    graphics.Dispose();
                }
                else
                {
                    savedBitmap = bitmap;
                }

                // Only JPEG gets an explicit encoder with a Quality parameter; the other formats
                // are written with GDI+ default settings and ignore the quality argument.
                if (format != VFImageFormat.JPEG)
                {
                    savedBitmap.Save(filename, imageFormat);
                }
                else
                {
                    System.Drawing.Imaging.ImageCodecInfo encoder = ImageHelper.GetEncoder("image/jpeg");
                    EncoderParameters encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                    savedBitmap.Save(filename, encoder, encoderParams);
                    encoderParams.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Save or conversion failures are logged, not rethrown.
                LogError(Logger, nameof(Frame_Save) + ": " + ex.Message);
            }
            finally
            {
                // The cached FCurrentFrame must outlive this call, so only a separately created
                // scaled copy is disposed here.
                if (savedBitmap != null && savedBitmap != FCurrentFrame)
                {
                    savedBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies every motion-detection property onto the effects filter and then resets its
        /// engine, so it must be called after those properties change. It does nothing if the
        /// effects filter is absent or its interface is not available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MotionDetection_Update()
        {
            if (dsVideoEffects == null)
            {
                return;
            }

            if (!dsVideoEffects.IntfAvailable)
            {
                return;
            }

            dsVideoEffects.MotionEnabled = MotionDetection_Enabled;

            dsVideoEffects.MotionRed = MotionDetection_Compare_Red;
            dsVideoEffects.MotionGreen = MotionDetection_Compare_Green;
            dsVideoEffects.MotionBlue = MotionDetection_Compare_Blue;
            dsVideoEffects.MotionGrayscale = MotionDetection_Compare_Greyscale;
            dsVideoEffects.MotionCHLEnable = MotionDetection_Highlight_Enabled;
            dsVideoEffects.MotionCHL = MotionDetection_Highlight_Color;
            dsVideoEffects.MotionCHLThreshold = MotionDetection_Highlight_Threshold;
            dsVideoEffects.MotionMatrixWidth = MotionDetection_Matrix_Width;
            dsVideoEffects.MotionMatrixHeight = MotionDetection_Matrix_Height;
            dsVideoEffects.MotionFrameInterval = MotionDetection_FrameInterval;

            dsVideoEffects.MotionDropFramesEnabled = MotionDetection_DropFrames_Enabled;
            dsVideoEffects.MotionDropFramesThreshold = MotionDetection_DropFrames_Threshold;

            // The reset comes after all values are assigned, so the engine restarts with the
            // complete new set.
            dsVideoEffects.ResetEngine();
        }

        /// <summary>
        /// Appends a screen description; its position in FScreens becomes the id used by the other
        /// MultiScreen methods, starting at 0. The renderer is not updated here, and the same
        /// handle can be added twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_AddScreen(IntPtr screenHandle, int width, int height)
        {
            DSScreen screen;
            screen = new DSScreen();
            screen.Width = width;
            screen.Height = height;
            screen.ScreenHandle = screenHandle;
            FScreens.Add(screen);
        }

        /// <summary>
        /// Removes all screens, so every previously returned id becomes invalid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_Clear()
        {
            FScreens.Clear();
        }

        /// <summary>
        /// An id outside 0..Count-1 is ignored silently. A valid id gets the new stretch and flip
        /// flags and has its renderer updated against dsFilterGraph at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_SetParameters(int id, bool stretch, bool flipHorizontal, bool flipVertical)
        {
            if (id < 0)
            {
                return;
            }

            if (id < FScreens.Count)
            {
                FScreens[id].Stretch = stretch;
                FScreens[id].FlipHorizontal = flipHorizontal;
                FScreens[id].FlipVertical = flipVertical;
                FScreens[id].UpdateRenderer(dsFilterGraph);
            }
        }

        /// <summary>
        /// Out-of-range ids are ignored; for a valid id both sizes are set before a single renderer
        /// update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_UpdateSize(int id, int width, int height)
        {
            if (id < 0)
            {
                return;
            }

            if (id < FScreens.Count)
            {
                FScreens[id].Width = width;
            }

            if (id < FScreens.Count)
            {
                FScreens[id].Height = height;
            }

            if (id < FScreens.Count)
            {
                FScreens[id].UpdateRenderer(dsFilterGraph);
            }
        }

        /// <summary>
        /// Renames the writer's output file by stopping the graph, waiting for it to finish,
        /// changing the name and running the graph again. It returns false if the media control,
        /// media event or writer interface is missing, or if the writer rejects the name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OutputFilename_ChangeOnTheFly(string filename)
        {
            if (dsMediaControl == null)
            {
                return false;
            }

            if (dsMediaEvent == null)
            {
                return false;
            }

            if (dsAVIEnc == null)
            {
                return false;
            }

            FilterState filterState;
            dsMediaControl.GetState(0, out filterState);

            int hr = 0;

            if (filterState == FilterState.Running || filterState == FilterState.Paused)
            {
                hr = dsMediaControl.Stop();
            }

            EventCode ev;
            // A timeout of -1 waits with no time limit for the completion event, so the writer has
            // finished with the current file before it is renamed.
            dsMediaEvent.WaitForCompletion(-1, out ev);

            // The results of Stop and Run are not checked, so true means only that the writer
            // accepted the new name.
            hr = dsAVIEnc.ChangeFilename(filename);

            // A name the writer rejects leaves the graph stopped, so the old file is not opened
            // again and overwritten.
            if (hr != 0)
            {
                return false;
            }

            // Otherwise the graph is always started again after the rename, even if it was paused
            // or stopped before the call.
            hr = dsMediaControl.Run();

            return true;
        }

        /// <summary>
        /// Pauses the graph if one exists; any exception from the call is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause()
        {
            try
            {
                if (dsMediaControl != null)
                {
                    dsMediaControl.Pause();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the name lists for each requested group, clearing each list first so repeated
        /// calls do not duplicate entries. The DsDevice arrays are kept alongside the names. An
        /// exception partway is logged and leaves the later lists cleared or partly filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        public void RefreshLists(bool devices, bool codecs, bool filters)
        {
            try
            {
                if (devices)
                {
                    #region Devices

                    FVideoCaptureDevices.Clear();
                    FAudioCaptureDevices.Clear();
                    FTVTunerDevices.Clear();
                    FAudioOutputDevices.Clear();

                    // For these four device categories every device is added, so a name's index
                    // matches its entry in the stored DsDevice array.
                    dsVideoCaptureDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

                    foreach (DsDevice device in dsVideoCaptureDevices)
                    {
                        FVideoCaptureDevices.Add(device.Name);
                    }

                    dsAudioCaptureDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice);

                    foreach (DsDevice device in dsAudioCaptureDevices)
                    {
                        FAudioCaptureDevices.Add(device.Name);
                    }

                    dsTVTunerList = DsDevice.GetDevicesOfCat(FilterCategory.AMKSTVTuner);
                    foreach (DsDevice d in dsTVTunerList)
                    {
                        FTVTunerDevices.Add(d.Name);
                    }

                    dsAudioOutputDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioRendererCategory);
                    foreach (DsDevice device in dsAudioOutputDevices)
                    {
                        FAudioOutputDevices.Add(device.Name);
                    }



                    #endregion
                }

                if (codecs)
                {
                    #region Codecs

                    FVideoCodecs.Clear();
                    dsVideoCodecs = DsDevice.GetDevicesOfCat(FilterCategory.VideoCompressorCategory);
                    foreach (DsDevice device in dsVideoCodecs)
                    {
                        // Entries whose names contain this text (ordinal, case-sensitive) are
                        // skipped, so indexes in FVideoCodecs can differ from those in
                        // dsVideoCodecs.
                        if (device.Name.IndexOf("AVI Compressor", System.StringComparison.Ordinal) == -1)
                        {
                            FVideoCodecs.Add(device.Name);
                        }
                    }

                    // Create list of audio codecs
                    FAudioCodecs.Clear();
                    dsAudioCodecs = DsDevice.GetDevicesOfCat(FilterCategory.AudioCompressorCategory);
                    foreach (DsDevice device in dsAudioCodecs)
                    {
                        // The same kind of case-sensitive name filter applies to audio
                        // compressors.
                        if (device.Name.IndexOf("Wave In", System.StringComparison.Ordinal) == -1)
                        {
                            FAudioCodecs.Add(device.Name);
                        }
                    }

                    #endregion
                }

                if (filters)
                {
                    #region Filters
                    FDSFilters.Clear();
                    dsFilters = DsDevice.GetDevicesOfCat(FilterCategory.LegacyAmFilterCategory);
                    foreach (DsDevice device in dsFilters)
                    {
                        // Filters whose names contain this text are left out of FDSFilters.
                        if (device.Name.IndexOf("AVI Splitter", System.StringComparison.Ordinal) == -1)
                        {
                            FDSFilters.Add(device.Name);
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogError(Logger, nameof(RefreshLists) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Run also starts a graph that is stopped, not only one that is paused; exceptions are
        /// discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume()
        {
            try
            {
                if (dsMediaControl != null)
                {
                    dsMediaControl.Run();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves the screen-capture rectangle to a new top-left corner while keeping its current
        /// size, and updates the cursor-grab flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Screen_Capture_UpdateParameters(int left, int top, bool grabMouseCursor)
        {
            int width, height;

            try
            {
                if (dsScreenCapture == null)
                {
                    return;
                }

                // Comparison is against the stored values, so a call with an unchanged position
                // and flag does nothing.
                if ((left == Screen_Capture_Left) && (top == Screen_Capture_Top) && (Screen_Capture_Grab_Mouse_Cursor == grabMouseCursor))
                {
                    return;
                }

                if (!dsScreenCapture.IntfAvailable)
                {
                    return;
                }

                // Size comes from the stored rectangle: with left 100, right 740, top 50 and
                // bottom 530 it is 640x480, and moving to (200, 0) gives right 840 and bottom 480.
                width = Screen_Capture_Right - Screen_Capture_Left;
                height = Screen_Capture_Bottom - Screen_Capture_Top;

                dsScreenCapture.Left = left;
                dsScreenCapture.Top = top;

                dsScreenCapture.Right = left + width;
                dsScreenCapture.Bottom = top + height;

                // Stored values are read back from the filter after assignment, so they hold
                // whatever the filter kept.
                Screen_Capture_Left = dsScreenCapture.Left;
                Screen_Capture_Top = dsScreenCapture.Top;

                Screen_Capture_Right = dsScreenCapture.Right;
                Screen_Capture_Bottom = dsScreenCapture.Bottom;

                // The cursor setting is sent to the filter only when it differs from the stored
                // one.
                if (Screen_Capture_Grab_Mouse_Cursor != grabMouseCursor)
                {
                    Screen_Capture_Grab_Mouse_Cursor = grabMouseCursor;
                    dsScreenCapture.GrabMouseCursor = Screen_Capture_Grab_Mouse_Cursor;
                }

                // The width and height returned by Update overwrite the locals and are not used
                // afterwards.
                dsScreenCapture.Update(out width, out height);
            }
            catch (Exception ex)
            {
                LogError(Logger, nameof(Screen_Capture_UpdateParameters) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Refills the main screen parameters and then reapplies them to the renderer; any
        /// exception is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Screen_Update()
        {
            try
            {
                MainScreenFillParameters();
                dsMainScreen.UpdateRenderer(dsFilterGraph);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only stores the key; nothing here checks it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLicenseKey(string licenseKey)
        {
            FSerial = licenseKey;
        }

        #endregion
    }
}
