using System;
using System.Collections.Generic;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// The engine's built-in data: the device profiles, the Windows Media profiles and the overlay image
    /// drawn while a DV event is shown. Their contents are hidden, so each is the empty set of its shape.
    /// </summary>
    internal static class SharedResources
    {
        /// <summary>The device profiles as an XML document: one empty root.</summary>
        internal static string DeviceProfiles()
        {
            return "<DeviceProfiles />";
        }

        /// <summary>Fills the internal Windows Media profiles, by name and profile data: none here.</summary>
        internal static void LoadWMInternalProfiles(ref List<string> names, ref List<string> data)
        {
            if (names == null)
                names = new List<string>();
            if (data == null)
                data = new List<string>();
        }

        /// <summary>The Windows Media 8 system profiles, by name and description: none here.</summary>
        internal static void WMV8Profiles(out List<string> names, out List<string> descriptions)
        {
            names = new List<string>();
            descriptions = new List<string>();
        }

        /// <summary>The 120 × 30 RGB32 overlay image: none here, so nothing is drawn.</summary>
        internal static IntPtr TVMatrix()
        {
            return IntPtr.Zero;
        }
    }
}
