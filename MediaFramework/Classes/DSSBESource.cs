using System;
using DirectShowLib;
using DirectShowLib.SBE;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>The time-shift player: a graph of its own that plays back, through the Stream Buffer Source, what the stream buffer sink records.</summary>
    public class DSSBESource
    {
        /// <summary>CLSID of the Stream Buffer Source filter.</summary>
        public static readonly Guid CLSID_StreamBufferSource = new Guid("c9f5fe02-f851-4eb5-99ee-ad602af1e619");

        private IFilterGraph2 graph;
        private IBaseFilter source;

        /// <summary>The renderer the player renders video with.</summary>
        public VFVideoRenderer VideoRenderer { get; set; }

        /// <summary>The recording's registry key name, shared with the sink.</summary>
        public string RegKeyName { get; private set; }

        public IntPtr ScreenHandle { get; private set; }

        public int ScreenWidth { get; private set; }

        public int ScreenHeight { get; private set; }

        /// <summary>Builds the player graph: the source set to the sink (or loaded from the file), its outputs rendered; returns the HRESULT.</summary>
        public int Init(string fileName, IStreamBufferSink sink, string regKeyName, IntPtr screenHandle, int screenWidth, int screenHeight)
        {
            RegKeyName = regKeyName;
            ScreenHandle = screenHandle;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            try
            {
                graph = (IFilterGraph2)new FilterGraph();
                source = FilterGraphTools.AddFilterFromClsid(graph, CLSID_StreamBufferSource, "StreamBufferSource");
                int hr = sink != null ? ((IStreamBufferSource)source).SetStreamSink(sink)
                    : source is IFileSourceFilter file ? file.Load(fileName, null) : unchecked((int)0x80004002);
                if (hr != 0)
                    return hr;

                source.EnumPins(out IEnumPins pins);
                var pin = new IPin[1];
                var outputs = new System.Collections.Generic.List<IPin>();
                while (pins.Next(1, pin, IntPtr.Zero) == 0)
                    outputs.Add(pin[0]);

                // The video goes to the renderer of VideoRenderer, placed in the player's window; the other streams are rendered.
                var screen = new DSScreen { Renderer = VideoRenderer, ScreenHandle = screenHandle, Width = screenWidth, Height = screenHeight, Stretch = true };
                screen.Init_Renderer(graph, 0);
                foreach (IPin output in outputs)
                {
                    if (screen.ConnectIn(graph, output) != 0)
                    {
                        graph.Render(output);
                        continue;
                    }

                    DSHelper.GetPinVideoInfo(output, out int width, out int height);
                    screen.VideoInWidth = width;
                    screen.VideoInHeight = height;
                }

                screen.UpdateRenderer(graph);

                return 0;
            }
            catch (Exception e)
            {
                return e.HResult != 0 ? e.HResult : unchecked((int)0x80004005);
            }
        }

        /// <summary>Runs the player (or pauses it when play is false).</summary>
        public void Play(bool play)
        {
            if (play)
                Start();
            else
                Pause();
        }

        /// <summary>Runs the player graph; returns the HRESULT.</summary>
        public int Start()
        {
            return graph is IMediaControl control ? control.Run() : unchecked((int)0x80004005);
        }

        /// <summary>Stops the player graph.</summary>
        public bool Stop()
        {
            return graph is IMediaControl control && control.Stop() == 0;
        }

        public bool Pause()
        {
            return graph is IMediaControl control && control.Pause() == 0;
        }

        public bool Resume()
        {
            return Start() == 0;
        }

        /// <summary>Seeks to the position in seconds.</summary>
        public bool SetPosition(int position)
        {
            return graph is IMediaSeeking seeking
                && seeking.SetPositions(position * 10000000L, AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning) == 0;
        }

        /// <summary>The recorded length in seconds.</summary>
        public int GetDuration()
        {
            return graph is IMediaSeeking seeking && seeking.GetDuration(out long duration) == 0 ? (int)(duration / 10000000) : 0;
        }

        /// <summary>The playing position in seconds.</summary>
        public int GetPosition()
        {
            return graph is IMediaSeeking seeking && seeking.GetCurrentPosition(out long position) == 0 ? (int)(position / 10000000) : 0;
        }

        public int Duration => GetDuration();

        public int Position => GetPosition();
    }
}
