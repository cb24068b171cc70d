using System;

namespace VisioForge.Types
{
    /// <summary>An error reported by the engine.</summary>
    public class ErrorsEventArgs : EventArgs
    {
        public ErrorsEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
