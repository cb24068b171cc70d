using System;

namespace VisioForge.Types
{
    /// <summary>A DirectShow graph event: its code and first parameter.</summary>
    public class DSEventCodeEventArgs : EventArgs
    {
        public DSEventCodeEventArgs(int eventCode, IntPtr param1)
        {
            EventCode = eventCode;
            Param1 = param1;
        }

        public int EventCode { get; }

        public IntPtr Param1 { get; }
    }
}
