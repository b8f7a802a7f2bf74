// Stand-in for Add-in Express (AddinExpress.MSO; not served): the window-handle interface of Office windows. The
// host stand-ins have no native windows, so it is only the declaration the callers cast to.
using System;
using System.Runtime.InteropServices;

namespace AddinExpress.MSO
{
    [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOLEWindow
    {
        void GetWindow(out IntPtr phwnd);
        void ContextSensitiveHelp(bool fEnterMode);
    }
}
