namespace VisioForge.MediaFramework.Classes
{
    /// <summary>A country a TV tuner knows: name, country code and analog standard.</summary>
    public class DSTVCountry
    {
        public string Name { get; set; }

        /// <summary>The tuner's country code (the international dialling code).</summary>
        public int Code { get; set; }

        /// <summary>Analog TV standard name, e.g. "PAL_B".</summary>
        public string AnalogStandard { get; set; }
    }
}
