using System;
using System.Collections.Generic;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>How a known capture device (TV card) is built: its capabilities, companion filters and pin connections.</summary>
    public class DSDeviceProfile
    {
        /// <summary>Device name as the device lists it.</summary>
        public string Device { get; set; }

        /// <summary>Marketing name of the device.</summary>
        public string OfficialName { get; set; }

        public string ID { get; set; }

        public bool TV { get; set; }

        public bool Radio { get; set; }

        public bool BDA { get; set; }

        public bool MPEG2 { get; set; }

        /// <summary>Media Center (MCE) device.</summary>
        public bool MCE { get; set; }

        /// <summary>Names of the device's companion filters.</summary>
        public string TVTuner { get; set; }

        public string TVAudio { get; set; }

        public string Crossbar { get; set; }

        public string Mux { get; set; }

        public string VideoEncoder { get; set; }

        public string AudioEncoder { get; set; }

        /// <summary>Connections of the source part of the graph.</summary>
        public List<DSConnection> ConnectionsSrc { get; } = new List<DSConnection>();

        /// <summary>Connections of the encoder part of the graph.</summary>
        public List<DSConnection> ConnectionsEnc { get; } = new List<DSConnection>();

        /// <summary>Reads a profile flag: "1", "true" or "yes" (any case) is true.</summary>
        public static bool StringToBool(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            value = value.Trim();
            return value == "1"
                || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase);
        }
    }
}
