namespace VisioForge.Types
{
    /// <summary>Digital TV (BDA) standard of a tuner; the demo casts its standards list index to it, so the order is the list order.</summary>
    public enum VFBDAType
    {
        DVB_T,
        dtDVBT = DVB_T,
        DVB_S,
        DVB_C,
        ATSC
    }
}
