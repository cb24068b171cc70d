namespace VisioForge.Types
{
    /// <summary>How the AForge motion detector marks the motion it found.</summary>
    public enum AFMotionProcessorType
    {
        // The demo's names stand beside the engine's: MotionArea and HighlightMotionRegions are the demo's.
        MotionAreaHighlighting,
        MotionArea = MotionAreaHighlighting,
        HighlightMotionInRegionsProcessing,
        HighlightMotionRegions = HighlightMotionInRegionsProcessing,
        Grid
    }
}
