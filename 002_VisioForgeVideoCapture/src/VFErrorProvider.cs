using System;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>Process-wide channel for errors reported outside an engine instance; every engine forwards them to its own OnError.</summary>
    internal static class VFErrorProvider
    {
        /// <summary>Raised for each error reported.</summary>
        internal static event EventHandler<ErrorsEventArgs> OnError;
    }
}
