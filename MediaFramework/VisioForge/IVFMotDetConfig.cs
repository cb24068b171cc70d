using System;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>Motion detector interface of the video effects filter.</summary>
    public interface IVFMotDetConfig
    {
        /// <summary>Sets (or with null removes) the callback that gets the motion matrix of each compared frame.</summary>
        int SetCallback(MotionCBProc callback);

        /// <summary>
        /// Sets the detector: the channels compared, the highlighting of changed cells (colour and
        /// threshold), the matrix size, the frames between comparisons and the dropping of frames
        /// whose motion is under the threshold; the window handle is notified of motion.
        /// </summary>
        int SetSettings(bool enabled, bool compareRed, bool compareGreen, bool compareBlue, bool compareGreyscale,
            bool highlightEnabled, int highlightColor, int highlightThreshold, int matrixWidth, int matrixHeight,
            int frameInterval, bool dropFramesEnabled, int dropFramesThreshold, IntPtr appHandle);

        /// <summary>Discards the previous frame, so detection restarts with the current settings.</summary>
        int ResetEngine();
    }
}
