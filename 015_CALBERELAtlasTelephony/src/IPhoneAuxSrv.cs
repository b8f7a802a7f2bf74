/*
 * Declares a managed view of an IUnknown-based COM interface. A COM object cast to it is called
 * straight through its vtable, and none of its members has a managed body. Its calls pass integer
 * event IDs with optional VARIANT keys. They read back keys, flags and data as three out VARIANTs,
 * test an ID for a bool, and include a start call with optional options and a parameterless end
 * call. No member sets PreserveSig, so a failing HRESULT from the object surfaces as an exception
 * rather than as a return value.
 */
#pragma warning disable 1591

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// The Guid must equal the native interface's IID, because casting an object to this type
    /// issues QueryInterface with it, and a mismatch throws InvalidCastException.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("CB41AC93-6B1E-403B-A305-66CE38BF25D8")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPhoneAuxSrv
    {
        /// <summary>
        /// Under InterfaceIsIUnknown, vtable slots follow declaration order, so reordering,
        /// inserting or removing a member here misroutes every call after it. If Keys is omitted,
        /// C# passes Type.Missing, which marshals as a VARIANT marking the argument as not
        /// supplied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CltRegisterEvent([System.Runtime.InteropServices.In] int EventID, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Keys);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CltUnregisterEvent([System.Runtime.InteropServices.In] int EventID, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Keys);

        /// <summary>
        /// Each out object receives whatever VARIANT the object fills in, and nothing here fixes
        /// its runtime type, so callers must check it before casting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CltGetEventData([System.Runtime.InteropServices.In] int EventID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pKeys, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pFlags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pData);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool CltIsEventActive([System.Runtime.InteropServices.In] int EventID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CltStartBatch([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CltEndBatch();
    }
}
