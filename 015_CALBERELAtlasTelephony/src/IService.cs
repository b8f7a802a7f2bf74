/*
 * Declares an imported COM dual interface with four methods that take a phone command object or a
 * line name, and the runtime dispatches each call to the COM object. Declaration order fixes the
 * vtable slots, so the members must keep their order.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("9AB22CBB-E676-4884-B332-108C80295B3C"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), ComImport]
    public interface IService
    {
        /// <summary>
        /// The callee writes pbSecure. Options is marshalled as a VARIANT and may be left out by
        /// the caller.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SecureLine([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In] bool bEnableHistory, [In] int hwndParent, out bool pbSecure, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// This method has the same outputs and options as SecureLine, but it names the line with a
        /// BSTR string instead of a command object and line ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void SecureTapiLine([In, MarshalAs(UnmanagedType.BStr)] string LineName, [In] bool bEnableHistory, [In] int hwndParent, out bool pbSecure, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        string Fwd2Text([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FwdDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
    }
}
