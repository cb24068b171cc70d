using System;

namespace VisioForge.Types
{
    /// <summary>An audio buffer passing through the graph, with its format.</summary>
    public class AudioFrameBufferEventArgs : EventArgs
    {
        public AudioFrameBufferEventArgs(IntPtr data, int dataSize, int sampleRate, int channels, int bitsPerSample, int frameCount)
        {
            Data = data;
            DataSize = dataSize;
            SampleRate = sampleRate;
            Channels = channels;
            BitsPerSample = bitsPerSample;
            FrameCount = frameCount;
        }

        public IntPtr Data { get; }

        public int DataSize { get; }

        public int SampleRate { get; }

        public int Channels { get; }

        public int BitsPerSample { get; }

        /// <summary>Number of buffers the event carries (the engine raises one per call).</summary>
        public int FrameCount { get; }
    }
}
