using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>An audio renderer, created by its name in the audio renderer category, with its volume and balance.</summary>
    public class DSAudioOutput : DSCatFilter
    {
        private IBasicAudio basicAudio;

        /// <summary>Gets the renderer's volume control (from the renderer, or else from the graph); false when there is none.</summary>
        public bool InitIntf(IFilterGraph2 graph)
        {
            basicAudio = Filter as IBasicAudio ?? graph as IBasicAudio;
            return basicAudio != null;
        }

        /// <summary>Volume from 0 (silent) to 1000 (full), set as the renderer's attenuation in hundredths of a decibel.</summary>
        public int Volume
        {
            get
            {
                if (basicAudio == null || basicAudio.get_Volume(out int attenuation) != 0)
                    return 0;

                return attenuation <= -10000 ? 0 : (int)Math.Round(1000 * Math.Pow(10, attenuation / 2000.0));
            }

            set
            {
                int attenuation = value <= 0 ? -10000 : Math.Max(-10000, Math.Min(0, (int)Math.Round(2000 * Math.Log10(value / 1000.0))));
                basicAudio?.put_Volume(attenuation);
            }
        }

        /// <summary>Balance from -10000 (left only) through 0 (centre) to 10000 (right only).</summary>
        public int Balance
        {
            get => basicAudio != null && basicAudio.get_Balance(out int balance) == 0 ? balance : 0;
            set => basicAudio?.put_Balance(Math.Max(-10000, Math.Min(10000, value)));
        }

        /// <inheritdoc />
        public override void Clear()
        {
            basicAudio = null;
            base.Clear();
        }
    }
}
