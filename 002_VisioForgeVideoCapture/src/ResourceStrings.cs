namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Stand-in for the engine's hidden string table: each number names a hidden string. Nothing is
    /// decoded here and no text is held, so every string is empty.
    /// </summary>
    internal static class ResourceStrings
    {
        /// <summary>The hidden strings, by number.</summary>
        internal static class StringTable
        {
            /// <summary>The hidden string of the number: always empty here.</summary>
            internal static string GetString(int id)
            {
                return string.Empty;
            }

            /// <summary>The hidden string of the number, under its obfuscated name: always empty here.</summary>
            internal static string ehvtq2H0N(int id)
            {
                return string.Empty;
            }
        }
    }
}
