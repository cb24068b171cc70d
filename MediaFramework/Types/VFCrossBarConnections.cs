namespace VisioForge.Types
{
    /// <summary>A crossbar route: input pin index to output pin index.</summary>
    public class VFCrossBarConnections
    {
        public int InPin { get; set; }

        public int OutPin { get; set; }
    }
}
