/*
 * Mirrors the native device-broadcast header layout, in field order, for reading device-change
 * messages through interop.
 */
using System.Runtime.InteropServices;
namespace VisioForge.VideoCapture
{

    /// DEV_BROADCAST_HDR structure
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct VFDevBroadcastHdr
    {
        /// <summary>
        /// Byte size of the full structure.
        /// </summary>
        public int DbchSize;
        public int DbchDevicetype;
        public int DbchReserved;
    }
}
