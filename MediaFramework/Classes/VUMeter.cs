using System;
using System.Runtime.InteropServices;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// Audio level meter over PCM buffers of the format set on it. Twenty times a second of audio it
    /// raises OnAudioVUMeter with the peak of each channel, from 0 (-60 dBFS or less) to 100 (0 dBFS).
    /// </summary>
    public class VUMeter
    {
        private const int ReportsPerSecond = 20;
        private const double RangeDb = 60;

        private double[] peaks = new double[0];
        private int bytesSinceReport;
        private bool started;

        public int SampleRate { get; set; }

        public int Channels { get; set; }

        public int BitsPerSample { get; set; }

        /// <summary>Bytes of one sample frame (all channels).</summary>
        public int BlockAlign { get; set; }

        public int BytesPerSecond { get; set; }

        /// <summary>Raised with the levels of each channel.</summary>
        public event EventHandler<VUMeterEventArgs> OnAudioVUMeter;

        /// <summary>Starts metering with the format set now.</summary>
        public void Start()
        {
            peaks = new double[Math.Max(Channels, 1)];
            bytesSinceReport = 0;
            started = true;
        }

        /// <summary>Measures a buffer of PCM samples (8-bit unsigned, or 16-, 24- or 32-bit signed, channels interleaved).</summary>
        public void Process(IntPtr buffer, int bufferLen)
        {
            int bytesPerSample = BitsPerSample / 8;
            int channels = peaks.Length;
            int blockAlign = BlockAlign > 0 ? BlockAlign : channels * bytesPerSample;
            if (!started || buffer == IntPtr.Zero || bufferLen <= 0 || bytesPerSample < 1 || bytesPerSample > 4 || blockAlign < channels * bytesPerSample)
                return;

            var data = new byte[bufferLen];
            Marshal.Copy(buffer, data, 0, bufferLen);

            int reportBytes = Math.Max((BytesPerSecond > 0 ? BytesPerSecond : SampleRate * blockAlign) / ReportsPerSecond, blockAlign);
            for (int frame = 0; frame + blockAlign <= bufferLen; frame += blockAlign)
            {
                for (int channel = 0; channel < channels; channel++)
                {
                    double sample = Math.Abs(ReadSample(data, frame + channel * bytesPerSample, bytesPerSample));
                    if (sample > peaks[channel])
                        peaks[channel] = sample;
                }

                bytesSinceReport += blockAlign;
                if (bytesSinceReport >= reportBytes)
                    Report();
            }
        }

        /// <summary>The sample at the offset, scaled to -1..1.</summary>
        private static double ReadSample(byte[] data, int offset, int bytesPerSample)
        {
            switch (bytesPerSample)
            {
                case 1:
                    return (data[offset] - 128) / 128.0;
                case 2:
                    return BitConverter.ToInt16(data, offset) / 32768.0;
                case 3:
                    return ((data[offset] << 8 | data[offset + 1] << 16 | data[offset + 2] << 24) >> 8) / 8388608.0;
                default:
                    return BitConverter.ToInt32(data, offset) / 2147483648.0;
            }
        }

        private void Report()
        {
            var levels = new int[peaks.Length];
            for (int channel = 0; channel < peaks.Length; channel++)
            {
                double db = peaks[channel] > 0 ? 20 * Math.Log10(peaks[channel]) : -RangeDb;
                levels[channel] = (int)Math.Round(100 * Math.Max(0, Math.Min(1, 1 + db / RangeDb)));
                peaks[channel] = 0;
            }

            bytesSinceReport = 0;
            OnAudioVUMeter?.Invoke(this, new VUMeterEventArgs(levels));
        }
    }
}
