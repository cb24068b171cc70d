/*
 * Static helpers that take motion-detector, event-argument and buffer parameters as object, cast
 * them to a concrete type, and then set a property, read a value, call a method or copy memory.
 * Each is marked NoInlining, so the JIT keeps it as a separate call instead of folding it into its
 * caller. Passing an object of the wrong type throws InvalidCastException at the cast.
 */
using NLog;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.AForge.VisioForge;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;
using VisioForge.VideoCapture.Resources;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Stores the width on the detector as given, with no range check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMinObjectsWidth(object detector, int width)
        {
            ((AFMotionDetector)detector).MinObjectsWidth = width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMotionAmountToHighlight(object detector, float amount)
        {
            ((AFMotionDetector)detector).MotionAmountToHighlight = amount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProcessorType(object detector, AFMotionProcessorType processorType)
        {
            ((AFMotionDetector)detector).ProcessorType = processorType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitMotionDetector(object detector)
        {
            ((AFMotionDetector)detector).Init();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawUncompressedImage(IntPtr source, int sourceWidth, int sourceHeight, IntPtr target, int targetWidth, int targetHeight)
        {
            // Forwards the source and target pointers and their sizes to DSHelper.DrawUncImage
            // unchanged and in the same order.
            DSHelper.DrawUncImage(source, sourceWidth, sourceHeight, target, targetWidth, targetHeight);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStartTime(object args)
        {
            return ((VideoFrameBufferEventArgs2) args).StartTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetUpdateData(object args)
        {
            return ((VideoFrameBitmapEventArgs)args).UpdateData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOnVideoFrameBitmapResource()
        {
            // Returns the resource value typed as object, so callers must cast it to use it.
            return Resources.Resources.OnVideoFrameBitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBufferLength(object args)
        {
            return ((MotionDetectionInternalEventArgs)args).BufferLen;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyBufferToManaged(IntPtr source, object destination, int startIndex, int length)
        {
            // Copies length bytes from the unmanaged source into the array, starting at
            // startIndex. For example, copying 4096 bytes at index 0 needs an array of at least
            // 4096 elements, or Marshal.Copy throws ArgumentOutOfRangeException.
            Marshal.Copy(source, (byte[])destination, startIndex, length);
        }

        private delegate void ErrorEventDelegate(ErrorsEventArgs args);

        /// <summary>
        /// This delegate carries the pixel format as a separate argument, so it is not bound to
        /// 24-bit frames.
        /// </summary>
        private delegate void FrameBufferDelegate(IntPtr buffer, int bufferLen, int width, int height,
            System.Drawing.Imaging.PixelFormat pixelFormat);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetClassLogger()
        {
            // GetCurrentClassLogger names the logger after the class whose method calls it, which
            // here is VideoCaptureSlave.
            return LogManager.GetCurrentClassLogger();
        }
    }
}
