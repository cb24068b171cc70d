/*
 * Holds a TV channel's signal flag, channel number, frequency and progress figure, each exposed
 * through a property that reads or writes its field with no checks.
 */
namespace VisioForge.VideoCapture
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// As a struct it is copied on assignment, so setting a property on a copy leaves the original
    /// unchanged; a default instance holds false and zeros.
    /// </summary>
    public struct VFTVChannel
    {
        private bool m_bSignalPresent;
        private int m_lChannel;
        private int m_lFrequency;
        private int m_lProgress;
        public bool SignalPresent
        {
            get
            {
                return this.m_bSignalPresent;
            }
            set
            {
                this.m_bSignalPresent = value;
            }
        }
        public int Channel
        {
            get
            {
                return this.m_lChannel;
            }
            set
            {
                this.m_lChannel = value;
            }
        }
        public int Frequency
        {
            get
            {
                return this.m_lFrequency;
            }
            set
            {
                this.m_lFrequency = value;
            }
        }
        public int Progress
        {
            get
            {
                return this.m_lProgress;
            }
            set
            {
                this.m_lProgress = value;
            }
        }
    }
}
