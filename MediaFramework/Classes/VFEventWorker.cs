using System;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    /// <summary>
    /// A hidden window that receives the filter graph's event notifications (the graph posts its notify message to
    /// Handle), reads the queued events and raises them; a lost device is also raised as OnDeviceLost.
    /// </summary>
    public class VFEventWorker : Control
    {
        /// <summary>The message the graph posts when events are queued (WM_APP + 0x81).</summary>
        public const int WM_GRAPHNOTIFY = 0x8081;

        /// <summary>The graph's event interface.</summary>
        public IMediaEventEx MediaEventEx { get; set; }

        /// <summary>Raised for each graph event.</summary>
        public event EventHandler<DSEventCodeEventArgs> OnDSEventCode;

        /// <summary>Raised when the graph reports a lost device.</summary>
        public event EventHandler<EventArgs> OnDeviceLost;

        /// <summary>Sets the graph's event interface.</summary>
        public void SetMediaEventEx(IMediaEventEx mediaEvent)
        {
            MediaEventEx = mediaEvent;
        }

        /// <summary>Reads and raises every queued graph event.</summary>
        public void ProcessEvents()
        {
            IMediaEventEx events = MediaEventEx;
            if (events == null)
                return;

            while (events.GetEvent(out EventCode code, out IntPtr param1, out IntPtr param2, 0) == 0)
            {
                events.FreeEventParams(code, param1, param2);
                OnDSEventCode?.Invoke(this, new DSEventCodeEventArgs((int)code, param1));
                if (code == EventCode.DeviceLost)
                    OnDeviceLost?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GRAPHNOTIFY)
                ProcessEvents();

            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MediaEventEx?.SetNotifyWindow(IntPtr.Zero, 0, IntPtr.Zero);
                MediaEventEx = null;
            }

            base.Dispose(disposing);
        }
    }
}
