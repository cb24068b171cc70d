namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A pin connection of a device profile: source filter and pin to destination filter and pin, by name.</summary>
    public class DSConnection
    {
        public string SrcFilter { get; set; }

        public string SrcPin { get; set; }

        public string DestFilter { get; set; }

        public string DestPin { get; set; }
    }
}
