using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using VisioForge.Types;

namespace VisioForge.MediaFramework.OpenCL
{
    /// <summary>
    /// The GPU effects of 32-bit RGB frames. The kernel is built from the enabled effects, in their
    /// order, by UpdateKernel; here it runs on the CPU, pixel by pixel, as the kernel would on the
    /// device.
    /// </summary>
    public class DSOpenCL
    {
        // The kernel: each enabled effect's type and parameter, as they were when it was built.
        private volatile (VFOpenCLEffectType Type, int Value)[] kernel = new (VFOpenCLEffectType, int)[0];

        private byte[] workBuffer;

        /// <summary>The effects, in the order they are applied.</summary>
        public List<VFOpenCLEffectBase> Effects { get; } = new List<VFOpenCLEffectBase>();

        /// <summary>Whether Init has run.</summary>
        public bool Initiated { get; private set; }

        /// <summary>Prepares the effects and builds the kernel; true when ready.</summary>
        public bool Init()
        {
            UpdateKernel();
            Initiated = true;
            return true;
        }

        /// <summary>Rebuilds the kernel from the effects enabled now; frames processed after this use it.</summary>
        public void UpdateKernel()
        {
            kernel = Effects.FindAll(e => e.Enabled)
                .ConvertAll(e => (e.Type, e.Parameters.Count > 0 ? Convert.ToInt32(e.Parameters[0]) : 0))
                .ToArray();
        }

        /// <summary>Builds the kernel for a new run: the working buffer of the last run is dropped.</summary>
        public void UpdateKernelFirst()
        {
            workBuffer = null;
            UpdateKernel();
        }

        /// <summary>Makes the working buffer fit a frame of the buffer's length and the size.</summary>
        public void CheckBuffers(byte[] frame, Size size)
        {
            int length = Math.Min(frame.Length, size.Width * size.Height * 4);
            if (workBuffer == null || workBuffer.Length != length)
                workBuffer = new byte[length];
        }

        /// <summary>Applies the kernel to the 32-bit frame and writes the result to the output buffer.</summary>
        public void ProcessImage(byte[] frame, IntPtr output, int width, int height)
        {
            var steps = kernel;
            int length = Math.Min(frame.Length, width * height * 4);
            if (workBuffer == null || workBuffer.Length != length)
                workBuffer = new byte[length];

            Buffer.BlockCopy(frame, 0, workBuffer, 0, length);
            foreach (var step in steps)
                Apply(step.Type, step.Value, workBuffer);

            Marshal.Copy(workBuffer, 0, output, length);
        }

        /// <summary>Runs one effect over the BGRA pixels; alpha is left as it is.</summary>
        private static void Apply(VFOpenCLEffectType type, int offset, byte[] pixels)
        {
            switch (type)
            {
                case VFOpenCLEffectType.Brightness:
                    for (int i = 0; i < pixels.Length; i += 4)
                    {
                        pixels[i] = Clamp(pixels[i] + offset);
                        pixels[i + 1] = Clamp(pixels[i + 1] + offset);
                        pixels[i + 2] = Clamp(pixels[i + 2] + offset);
                    }

                    break;

                case VFOpenCLEffectType.Grayscale:
                    for (int i = 0; i < pixels.Length; i += 4)
                    {
                        byte luma = Clamp((pixels[i] * 114 + pixels[i + 1] * 587 + pixels[i + 2] * 299) / 1000);
                        pixels[i] = pixels[i + 1] = pixels[i + 2] = luma;
                    }

                    break;

                case VFOpenCLEffectType.Invert:
                    for (int i = 0; i < pixels.Length; i += 4)
                    {
                        pixels[i] = (byte)(255 - pixels[i]);
                        pixels[i + 1] = (byte)(255 - pixels[i + 1]);
                        pixels[i + 2] = (byte)(255 - pixels[i + 2]);
                    }

                    break;
            }
        }

        private static byte Clamp(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }
    }
}
