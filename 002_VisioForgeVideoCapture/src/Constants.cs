namespace VisioForge.VideoCapture
{
    /// <summary>Fixed names the engine gives to filters it adds to a graph.</summary>
    internal static class Constants
    {
        /// <summary>Graph name of the Video Mixing Renderer 9.</summary>
        internal const string VMR9_Renderer = "Video Mixing Renderer 9";
    }
}
