/*
 * COM and Win32 interop declarations: the CLSCTX and REGCLS flag values, the IClassFactory
 * interface and the MSG message structure.
 */
using System; 
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookOM
{
    [Flags]
    internal enum CLSCTX : uint
    {
        INPROC_SERVER = 0x00000001,
        INPROC_HANDLER = 0x00000002,
        LOCAL_SERVER = 0x00000004,
        INPROC_SERVER16 = 0x00000008,
        REMOTE_SERVER = 0x00000010,
        INPROC_HANDLER16 = 0x00000020,
        RESERVED1 = 0x00000040,
        RESERVED2 = 0x00000080,
        RESERVED3 = 0x00000100,
        RESERVED4 = 0x00000200,
        NO_CODE_DOWNLOAD = 0x00000400,
        RESERVED5 = 0x00000800,
        NO_CUSTOM_MARSHAL = 0x00001000,
        ENABLE_CODE_DOWNLOAD = 0x00002000,
        NO_FAILURE_LOG = 0x00004000,
        DISABLE_AAA = 0x00008000,
        ENABLE_AAA = 0x00010000,
        FROM_DEFAULT_CONTEXT = 0x00020000,
        ACTIVATE_32_BIT_SERVER = 0x00040000,
        ACTIVATE_64_BIT_SERVER = 0x00080000
    }

    [Flags]
    internal enum REGCLS : uint
    {
        /// <summary>
        /// SINGLEUSE is zero, meaning none of the other bits is set, so HasFlag(SINGLEUSE) is
        /// always true.
        /// </summary>
        SINGLEUSE = 0,
        MULTIPLEUSE = 1,
        MULTI_SEPARATE = 2,
        SUSPENDED = 4,
        SURROGATE = 8
    }

    /// <summary>
    /// With ComImport on an IUnknown-based interface, the method order must match the native
    /// vtable. PreserveSig returns the HRESULT as an int instead of throwing, so callers must check
    /// for negative values.
    /// </summary>
    [ComImport, ComVisible(false), Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IClassFactory
    {
        [PreserveSig]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);
        [PreserveSig]
        int LockServer(bool fLock);
    }
}

#region windows structures

/// <summary>
/// The field order and types follow the Win32 MSG layout, which the struct keeps through its
/// default sequential layout.
/// </summary>
internal struct MSG
{
    public IntPtr hWnd;
    public uint message;
    public IntPtr wParam;
    public IntPtr lParam;
    public uint time;
    public POINT pt;
}

#endregion
