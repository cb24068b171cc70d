using System;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A Windows Media 8 system profile: its ID, name and description.</summary>
    public class DSWMV8Profile
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
