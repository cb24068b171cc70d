using System;

namespace VisioForge.MediaFramework.VisioForge
{
    /// <summary>
    /// Motion callback of the motion detector: the motion matrix (one byte per cell, row by row)
    /// and the similarity of the frame to the previous one.
    /// </summary>
    public delegate void MotionCBProc(IntPtr matrix, int matrixLen, int similarity);
}
