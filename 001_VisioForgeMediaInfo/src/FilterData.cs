using System.Collections.Generic;

namespace VisioForge.MediaInfo
{
    ///<summary>
    /// Static dictinaries for mapping filter names and guids.
    ///</summary>
    internal static class FilterData
    {
        ///<summary>
        /// Filter lookup by name.
        ///</summary>
        internal static Dictionary<string, int> GNames;

        ///<summary>
        /// Filter lookup by GUID.
        ///</summary>
        internal static Dictionary<string, int> GGuids;
    }
}
