namespace VisioForge.MediaFramework.DS
{
    /// <summary>The pin count of a VFPinList as a method, for the callers that write Count().</summary>
    public static class VFPinListExtensions
    {
        public static int Count(this VFPinList pinList)
        {
            return pinList.Count;
        }
    }
}
