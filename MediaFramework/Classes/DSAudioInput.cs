using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>An audio capture device, created by its name in the audio input category.</summary>
    public class DSAudioInput : DSCatFilter
    {
        /// <summary>The device's free audio output pin (or its first free output); false when there is none.</summary>
        public bool FindOutput(out IPin pin)
        {
            pin = null;
            if (Filter == null)
                return false;

            pin = DSHelper.GetFreePinWithMediaType(Filter, PinDirection.Output, MediaType.Audio) ?? DSHelper.GetFreePin(Filter, PinDirection.Output);
            return pin != null;
        }
    }
}
