namespace VisioForge.Types
{
    /// <summary>Which settings page of a filter or codec to show.</summary>
    public enum VFPropertyPage
    {
        /// <summary>The filter's own property pages.</summary>
        Dialog,

        /// <summary>The codec's configuration (format) dialog.</summary>
        Format,

        /// <summary>The filter's own property pages, as Dialog.</summary>
        Basic
    }
}
