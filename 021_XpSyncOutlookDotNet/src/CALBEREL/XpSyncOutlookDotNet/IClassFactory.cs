/*
 * Declares the standard COM class-factory interface and the REGCLS flags passed when registering a
 * class object, so managed code can implement a factory that COM calls through IUnknown.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CALBEREL.XpSyncOutlookDotNet
{
    // see https://www.pinvoke.net/default.aspx/userenv.registerclassobjects
    [ComImport]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000001-0000-0000-C000-000000000046")]
    interface IClassFactory
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the int return value, so a failure code is not turned
        /// into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int LockServer(bool fLock);
    }

    [Flags]
    enum REGCLS : uint
    {
        SINGLEUSE = 0,

        MULTIPLEUSE = 1,

        MULTI_SEPARATE = 2,

        SUSPENDED = 4,

        SURROGATE = 8
    }
}
