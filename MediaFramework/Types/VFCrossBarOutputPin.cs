using System.Collections.Generic;

namespace VisioForge.Types
{
    /// <summary>An output pin of a crossbar, the inputs it can be routed to, and the one it is routed to.</summary>
    public class VFCrossBarOutputPin
    {
        public string Name { get; set; }

        public int PinIndex { get; set; }

        public int RelatedPinIndex { get; set; }

        /// <summary>Index of the input pin this output is routed to.</summary>
        public int RoutedTo { get; set; }

        public List<VFCrossBarInputPin> InputPins { get; } = new List<VFCrossBarInputPin>();
    }
}
