namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Stand-in for the engine's hidden settings: each number names a hidden string or flag. Nothing is
    /// decoded here and no text is held, so every string is empty and every flag is off.
    /// </summary>
    internal static class SettingsResolver
    {
        /// <summary>The hidden strings and flags, by number.</summary>
        internal static class FeatureFlags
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

            /// <summary>Whether the hidden flag of the number is on: always off here.</summary>
            internal static bool IsEnabled(int id)
            {
                return false;
            }

            /// <summary>Whether the hidden flag of the number is set: never here.</summary>
            internal static bool IsSet(int id)
            {
                return false;
            }

            /// <summary>The hidden flag of the number, under its obfuscated name: always off here.</summary>
            internal static bool eWgirByVv(int id)
            {
                return false;
            }
        }
    }
}
