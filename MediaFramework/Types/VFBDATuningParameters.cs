namespace VisioForge.Types
{
    /// <summary>Tuning parameters of a digital (BDA) TV source.</summary>
    public class VFBDATuningParameters
    {
        /// <summary>Carrier frequency in kHz.</summary>
        public int Frequency { get; set; }

        /// <summary>Original network ID.</summary>
        public int ONID { get; set; }

        /// <summary>Service (program) ID.</summary>
        public int SID { get; set; }

        /// <summary>Transport stream ID.</summary>
        public int TSID { get; set; }
    }
}
