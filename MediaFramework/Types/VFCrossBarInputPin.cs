namespace VisioForge.Types
{
    /// <summary>An input pin of a crossbar.</summary>
    public class VFCrossBarInputPin
    {
        public string Name { get; set; }

        /// <summary>Index among the crossbar's input pins.</summary>
        public int PinIndex { get; set; }

        /// <summary>Index of the pin among all the crossbar's pins.</summary>
        public int RealPinIndex { get; set; }

        /// <summary>Index of the related (audio/video) pin.</summary>
        public int RelatedPinIndex { get; set; }

        /// <summary>Whether the output pin that lists this input can be routed to it.</summary>
        public bool CanRoute { get; set; }
    }
}
