using System;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>Process-wide channel for errors reported outside an engine instance; every engine forwards them to its own OnError.</summary>
    internal static class VFErrorProvider
    {
        /// <summary>Raised for each error reported.</summary>
        internal static event EventHandler<ErrorsEventArgs> OnError;

        /// <summary>Raises OnError with the message; ConfigureNLog's rule calls it for each error logged.</summary>
        internal static void Raise(string message)
        {
            OnError?.Invoke(null, new ErrorsEventArgs(message));
        }
    }
}
