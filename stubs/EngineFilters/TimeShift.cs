// Stand-in for the Stream Buffer Source the time-shift player plays back with: loaded from a recording's
// name (or set to the sink that records it) it gives an output with each recorded stream's media type,
// and while the player graph runs it pushes the recorded samples at their recorded times, from the first one
// at or after the position the graph seeks to; its duration is the recording's. A name with no recording
// fails to load. The recording is the Stream Buffer sink's (StreamBufferWriter, StandIns/Writers.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DirectShowLib;
using DirectShowLib.SBE;

namespace StandIns.EngineFilters
{
    public class TimeShiftSource : StandInFilter, IStreamBufferSource, IFileSourceFilter, IMediaSeeking
    {
        private readonly List<KeyValuePair<int, Sample>> samples = new List<KeyValuePair<int, Sample>>();
        private readonly Stopwatch clock = new Stopwatch();
        private string fileName;
        private Timer timer;
        private int next;
        private long position;

        public TimeShiftSource(string name, Guid classId) : base(name, classId)
        {
        }

        public int SetStreamSink(IStreamBufferSink sink)
        {
            return Load((sink as StreamBufferSink)?.FileName, null);
        }

        public int Load(string fileName, AMMediaType mediaType)
        {
            if (string.IsNullOrEmpty(fileName) || Pins.Count > 0)
                return HResults.InvalidArgument;
            if (!File.Exists(fileName))
                return HResults.NotFound;

            var types = new List<AMMediaType>();
            StreamBufferWriter.Read(fileName, types, samples);
            this.fileName = fileName;
            foreach (AMMediaType type in types)
                AddPin("DVR Out - " + (Pins.Count + 1), PinDirection.Output, type);
            return 0;
        }

        public int GetCurFile(out string fileName, AMMediaType mediaType)
        {
            fileName = this.fileName;
            return fileName == null ? HResults.Fail : 0;
        }

        public override int Run(long start)
        {
            int hr = base.Run(start);
            clock.Start();
            timer = timer ?? new Timer(_ => Push(), null, 0, 10);
            return hr;
        }

        public override int Pause()
        {
            clock.Stop();
            return base.Pause();
        }

        public override int Stop()
        {
            timer?.Dispose();
            timer = null;
            clock.Reset();
            next = 0;
            position = 0;
            return base.Stop();
        }

        /// <summary>The recording's length: its last sample's time less its first's.</summary>
        public int GetDuration(out long duration)
        {
            duration = samples.Count == 0 ? 0 : samples[samples.Count - 1].Value.Start - samples[0].Value.Start;
            return 0;
        }

        /// <summary>The graph keeps the position it plays at.</summary>
        public int GetCurrentPosition(out long current)
        {
            current = 0;
            return HResults.NotImplemented;
        }

        /// <summary>Plays on from the first recorded sample at or after the (absolute) position.</summary>
        public int SetPositions(DsLong current, AMSeekingSeekingFlags currentFlags, DsLong stop, AMSeekingSeekingFlags stopFlags)
        {
            lock (this)
            {
                position = current;
                next = samples.FindIndex(s => s.Value.Start - samples[0].Value.Start >= position);
                next = next < 0 ? samples.Count : next;
                if (clock.IsRunning)
                    clock.Restart();
                else
                    clock.Reset();
            }
            return 0;
        }

        /// <summary>Pushes, each through its stream's output, the recorded samples whose time (from the first one's) has come, counting from the position.</summary>
        private void Push()
        {
            if (State != FilterState.Running || !Monitor.TryEnter(this))
                return;

            try
            {
                while (next < samples.Count && samples[next].Value.Start - samples[0].Value.Start <= position + clock.Elapsed.Ticks)
                {
                    KeyValuePair<int, Sample> sample = samples[next++];
                    StandInPin peer = Pins[sample.Key].Peer;
                    if (peer != null && peer.Owner.State != FilterState.Stopped)
                        peer.Owner.Take(peer, sample.Value);
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
