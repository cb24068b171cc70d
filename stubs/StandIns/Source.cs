// Stand-in for a live source (a capture device, the screen, the digital TV chain): while the graph
// runs it pushes generated samples through each connected output pin — a moving test pattern in the
// connection's video format, and a sine tone in its audio format, a quarter period later from channel
// to channel.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using DirectShowLib;

namespace StandIns
{
    public class SourceFilter : StandInFilter
    {
        private Timer timer;
        private long frame;
        private long audioPosition;

        public SourceFilter(string name, Guid classId) : base(name, classId)
        {
        }

        /// <summary>How many frame times the source has pushed since it was made.</summary>
        public long FramesPushed { get; private set; }

        /// <summary>Video frames per second the source pushes when the format gives no rate.</summary>
        public double FrameRate { get; set; } = 25;

        public override int Run(long start)
        {
            int hr = base.Run(start);
            if (timer == null)
                timer = new Timer(_ => Tick(), null, 0, (int)(1000 / FrameRate));
            return hr;
        }

        public override int Pause()
        {
            StopTimer();
            return base.Pause();
        }

        public override int Stop()
        {
            StopTimer();
            return base.Stop();
        }

        private void StopTimer()
        {
            timer?.Dispose();
            timer = null;
        }

        /// <summary>Pushes one video frame and the audio of one frame's time through the connected outputs.</summary>
        private void Tick()
        {
            if (State != FilterState.Running || !Monitor.TryEnter(this))
                return;

            try
            {
                long duration = (long)(10000000 / FrameRate);
                long start = frame * duration;
                foreach (StandInPin pin in Pins.ToArray())
                {
                    StandInPin peer = pin.Peer;
                    AMMediaType type = pin.ConnectedType;
                    if (pin.Direction != PinDirection.Output || peer == null || type == null)
                        continue;

                    byte[] data = type.majorType == MediaType.Audio
                        ? TestPattern.Audio(type, audioPosition, duration)
                        : TestPattern.Video(type, (int)frame);
                    peer.Owner.Take(peer, new Sample { Data = data, Length = data.Length, Start = start, Stop = start + duration, Type = type });
                }

                audioPosition += duration;
                frame++;
                FramesPushed++;
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>Generated media: a test pattern with a bar that moves from frame to frame, and a 440 Hz tone.</summary>
    public static class TestPattern
    {
        /// <summary>The frame size and bit depth of a video media type (VideoInfo or VideoInfo2 format blocks).</summary>
        public static BitmapInfoHeader Header(AMMediaType type)
        {
            if (type.formatPtr == IntPtr.Zero)
                return new BitmapInfoHeader { Width = 320, Height = 240, BitCount = 24 };
            if (type.formatType == FormatType.VideoInfo2)
                return ((VideoInfoHeader2)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader2))).BmiHeader;
            return ((VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader))).BmiHeader;
        }

        public static byte[] Video(AMMediaType type, int frame)
        {
            BitmapInfoHeader header = Header(type);
            int width = Math.Max(1, header.Width), height = Math.Abs(header.Height);
            int bytesPerPixel = Math.Max(1, header.BitCount / 8);
            int stride = (width * bytesPerPixel + 3) & ~3;
            var data = new byte[stride * Math.Max(1, height)];
            int bar = (frame * 8) % width;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte value = (byte)(Math.Abs(x - bar) < width / 16 ? 255 : (x * 255 / width + y) & 0xFF);
                    int offset = y * stride + x * bytesPerPixel;
                    for (int b = 0; b < bytesPerPixel; b++)
                        data[offset + b] = b == 3 ? (byte)255 : value;
                }
            }
            return data;
        }

        public static byte[] Audio(AMMediaType type, long start, long duration)
        {
            var format = type.formatPtr == IntPtr.Zero
                ? new WaveFormatEx { nChannels = 2, nSamplesPerSec = 44100, wBitsPerSample = 16, nBlockAlign = 4 }
                : (WaveFormatEx)Marshal.PtrToStructure(type.formatPtr, typeof(WaveFormatEx));
            int channels = Math.Max((short)1, format.nChannels);
            int bytes = Math.Max(1, format.wBitsPerSample / 8);
            long first = start * format.nSamplesPerSec / 10000000;
            int count = (int)(duration * format.nSamplesPerSec / 10000000);
            var data = new byte[count * channels * bytes];
            for (int i = 0; i < count; i++)
            {
                for (int c = 0; c < channels; c++)
                {
                    double value = Math.Sin(2 * Math.PI * 440 * (first + i) / format.nSamplesPerSec - c * Math.PI / 2) * 0.5;
                    int offset = (i * channels + c) * bytes;
                    if (bytes == 1)
                        data[offset] = (byte)(128 + value * 127);
                    else
                        BitConverter.GetBytes((short)(value * short.MaxValue)).CopyTo(data, offset + bytes - 2);
                }
            }
            return data;
        }
    }
}
