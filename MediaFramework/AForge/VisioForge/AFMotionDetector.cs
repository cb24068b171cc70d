using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using VisioForge.Types;

namespace VisioForge.MediaFramework.AForge.VisioForge
{
    /// <summary>
    /// Motion detector over RGB frames: each frame is compared with the previous one (a pixel moved
    /// when its brightness changed by DifferenceThreshold or more), the motion is marked on the frame
    /// as the processor type says, and OnMotionDetection reports the share of the frame in motion.
    /// </summary>
    public class AFMotionDetector : IDisposable
    {
        private byte[] frame;
        private byte[] previous;
        private byte[] current;
        private byte[] motion;
        private byte[] scratch;
        private int width;
        private int height;

        public AFMotionDetectorType DetectorType { get; set; } = AFMotionDetectorType.TwoFramesDifference;

        /// <summary>Brightness change (0-255) from which a pixel counts as moved.</summary>
        public int DifferenceThreshold { get; set; } = 15;

        /// <summary>Removes isolated moved pixels (an opening of the motion mask).</summary>
        public bool SuppressNoise { get; set; } = true;

        /// <summary>With SuppressNoise, grows the motion back to the objects' edges after the opening.</summary>
        public bool KeepObjectsEdges { get; set; }

        public AFMotionProcessorType ProcessorType { get; set; }

        public Color HighlightColor { get; set; } = Color.Red;

        /// <summary>Grid processing: number of cells across and down.</summary>
        public int GridWidth { get; set; } = 16;

        public int GridHeight { get; set; } = 16;

        /// <summary>Grid processing: whether cells with enough motion are highlighted.</summary>
        public bool HighlightMotionGrid { get; set; } = true;

        /// <summary>Grid processing: share of a cell in motion (0-1) from which it is highlighted.</summary>
        public float MotionAmountToHighlight { get; set; } = 0.15f;

        /// <summary>Region processing: whether the moving objects are framed.</summary>
        public bool HighlightMotionRegions { get; set; } = true;

        /// <summary>Region processing: smallest size of a moving object, in pixels.</summary>
        public int MinObjectsWidth { get; set; } = 10;

        public int MinObjectsHeight { get; set; } = 10;

        /// <summary>Raised after each processed frame with the share of the frame in motion.</summary>
        public event EventHandler<AFMotionDetectionEventArgs> OnMotionDetection;

        /// <summary>Starts detection afresh: the next frame becomes the reference.</summary>
        public void Init()
        {
            previous = null;
        }

        /// <summary>Drops the frames held.</summary>
        public void Dispose()
        {
            frame = previous = current = motion = scratch = null;
        }

        /// <summary>Detects and marks the motion in the 24- or 32-bit RGB frame, then reports its level.</summary>
        public void ProcessFrame(ref VideoFrameBufferEventArgs2 data)
        {
            int bytesPerPixel = Image.GetPixelFormatSize(data.PixelFormat) / 8;
            if (data.Buffer == IntPtr.Zero || data.Width <= 0 || data.Height <= 0 || bytesPerPixel < 3)
                return;

            int stride = Math.Max(data.BufferLen / data.Height, data.Width * bytesPerPixel);
            if (stride * data.Height > data.BufferLen)
                return;

            if (width != data.Width || height != data.Height || frame == null || frame.Length != data.BufferLen)
            {
                width = data.Width;
                height = data.Height;
                frame = new byte[data.BufferLen];
                current = new byte[width * height];
                motion = new byte[width * height];
                scratch = new byte[width * height];
                previous = null;
            }

            Marshal.Copy(data.Buffer, frame, 0, data.BufferLen);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0, p = y * stride; x < width; x++, p += bytesPerPixel)
                    current[y * width + x] = (byte)((frame[p] * 114 + frame[p + 1] * 587 + frame[p + 2] * 299) / 1000);
            }

            if (previous == null)
            {
                previous = (byte[])current.Clone();
                OnMotionDetection?.Invoke(this, new AFMotionDetectionEventArgs(0));
                return;
            }

            int moved = 0;
            for (int i = 0; i < current.Length; i++)
            {
                motion[i] = (byte)(Math.Abs(current[i] - previous[i]) >= DifferenceThreshold ? 1 : 0);
                previous[i] = current[i];
            }

            if (SuppressNoise)
            {
                Morph(motion, scratch, false);
                Morph(scratch, motion, true);
                if (KeepObjectsEdges)
                {
                    Morph(motion, scratch, true);
                    Buffer.BlockCopy(scratch, 0, motion, 0, motion.Length);
                }
            }

            foreach (byte m in motion)
                moved += m;

            float level = (float)moved / motion.Length;
            bool drawn;
            switch (ProcessorType)
            {
                case AFMotionProcessorType.Grid:
                    drawn = HighlightMotionGrid && MarkGrid(stride, bytesPerPixel);
                    break;
                case AFMotionProcessorType.HighlightMotionInRegionsProcessing:
                    drawn = HighlightMotionRegions && MarkRegions(stride, bytesPerPixel);
                    break;
                default:
                    drawn = MarkArea(stride, bytesPerPixel);
                    break;
            }

            if (drawn)
            {
                Marshal.Copy(frame, 0, data.Buffer, data.BufferLen);
                data.UpdateData = true;
            }

            OnMotionDetection?.Invoke(this, new AFMotionDetectionEventArgs(level));
        }

        /// <summary>3x3 erosion (a pixel stays only when all its neighbours moved) or dilation (when any did).</summary>
        private void Morph(byte[] source, byte[] target, bool dilate)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte result = dilate ? (byte)0 : (byte)1;
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        int ny = Math.Min(Math.Max(y + dy, 0), height - 1);
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            int nx = Math.Min(Math.Max(x + dx, 0), width - 1);
                            byte value = source[ny * width + nx];
                            if (dilate ? value == 1 : value == 0)
                                result = value;
                        }
                    }

                    target[y * width + x] = result;
                }
            }
        }

        /// <summary>Paints every moved pixel in the highlight colour.</summary>
        private bool MarkArea(int stride, int bytesPerPixel)
        {
            bool drawn = false;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (motion[y * width + x] == 0)
                        continue;

                    SetPixel(y * stride + x * bytesPerPixel);
                    drawn = true;
                }
            }

            return drawn;
        }

        /// <summary>Shades (every other pixel) the grid cells whose share of moved pixels passes MotionAmountToHighlight.</summary>
        private bool MarkGrid(int stride, int bytesPerPixel)
        {
            int columns = Math.Max(1, Math.Min(GridWidth, width));
            int rows = Math.Max(1, Math.Min(GridHeight, height));
            bool drawn = false;
            for (int row = 0; row < rows; row++)
            {
                int top = row * height / rows, bottom = (row + 1) * height / rows;
                for (int column = 0; column < columns; column++)
                {
                    int left = column * width / columns, right = (column + 1) * width / columns;
                    int moved = 0;
                    for (int y = top; y < bottom; y++)
                    {
                        for (int x = left; x < right; x++)
                            moved += motion[y * width + x];
                    }

                    if ((float)moved / ((bottom - top) * (right - left)) <= MotionAmountToHighlight)
                        continue;

                    for (int y = top; y < bottom; y++)
                    {
                        for (int x = left + (y & 1); x < right; x += 2)
                            SetPixel(y * stride + x * bytesPerPixel);
                    }

                    drawn = true;
                }
            }

            return drawn;
        }

        /// <summary>Frames each moving object (8-connected moved pixels) at least MinObjectsWidth by MinObjectsHeight in size.</summary>
        private bool MarkRegions(int stride, int bytesPerPixel)
        {
            Array.Clear(scratch, 0, scratch.Length);
            var stack = new Stack<int>();
            bool drawn = false;
            for (int start = 0; start < motion.Length; start++)
            {
                if (motion[start] == 0 || scratch[start] != 0)
                    continue;

                int left = width, top = height, right = -1, bottom = -1;
                scratch[start] = 1;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int index = stack.Pop();
                    int x = index % width, y = index / width;
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                    top = Math.Min(top, y);
                    bottom = Math.Max(bottom, y);
                    for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, height - 1); ny++)
                    {
                        for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, width - 1); nx++)
                        {
                            int next = ny * width + nx;
                            if (motion[next] == 1 && scratch[next] == 0)
                            {
                                scratch[next] = 1;
                                stack.Push(next);
                            }
                        }
                    }
                }

                if (right - left + 1 < MinObjectsWidth || bottom - top + 1 < MinObjectsHeight)
                    continue;

                for (int x = left; x <= right; x++)
                {
                    SetPixel(top * stride + x * bytesPerPixel);
                    SetPixel(bottom * stride + x * bytesPerPixel);
                }

                for (int y = top; y <= bottom; y++)
                {
                    SetPixel(y * stride + left * bytesPerPixel);
                    SetPixel(y * stride + right * bytesPerPixel);
                }

                drawn = true;
            }

            return drawn;
        }

        private void SetPixel(int offset)
        {
            frame[offset] = HighlightColor.B;
            frame[offset + 1] = HighlightColor.G;
            frame[offset + 2] = HighlightColor.R;
        }
    }
}
