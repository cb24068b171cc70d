namespace VisioForge.Types
{
    /// <summary>How the AForge motion detector compares frames.</summary>
    public enum AFMotionDetectorType
    {
        TwoFramesDifference
    }
}
