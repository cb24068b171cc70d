using System;

namespace VisioForge.Types
{
    /// <summary>Progress of a TV tuner channel scan: one channel tried.</summary>
    public class TVTunerTuneChannelsEventArgs : EventArgs
    {
        public TVTunerTuneChannelsEventArgs(bool signalPresent, int channel, int frequency, int progress)
        {
            SignalPresent = signalPresent;
            Channel = channel;
            Frequency = frequency;
            Progress = progress;
        }

        public bool SignalPresent { get; }

        /// <summary>Channel number (or FM frequency) tried; -1 when the scan ends.</summary>
        public int Channel { get; }

        public int Frequency { get; }

        /// <summary>Percent of the scan done.</summary>
        public int Progress { get; }
    }
}
