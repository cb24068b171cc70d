namespace VisioForge.VideoCapture
{
    /// <summary>Wrapper the engine puts around literal strings in its log messages.</summary>
    internal static class DSProperties
    {
        /// <summary>Returns the text as it is.</summary>
        internal static string ID(string text)
        {
            return text;
        }
    }
}
