// Stand-in for COM class creation and the OLE property frame, which need a Windows host: classes are
// created from the stand-in registry, and the property frame returns at once.
using System;
using System.Runtime.InteropServices;

namespace StandIns
{
    public static class ComFactory
    {
        /// <summary>Creates the class registered under the CLSID, or throws as CoCreateInstance fails.</summary>
        public static object CreateInstance(Guid classId)
        {
            object instance = FilterRegistry.Create(classId);
            if (instance == null)
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            return instance;
        }

        /// <summary>Shows the property pages of the objects; there is no window here, so it returns S_OK.</summary>
        public static int OleCreatePropertyFrame(IntPtr owner, string caption, object[] objects, Guid[] pages)
        {
            return 0;
        }
    }
}
