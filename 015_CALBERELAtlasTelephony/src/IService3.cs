/*
 * Declares an imported COM dual interface that derives from IService2 and lists thirteen dispatch
 * members numbered 1 to 13. Several of them return BSTR text built from a phone command object
 * with a line ID or call handle. Three return a line name through a ref string, and the rest take
 * a parent window handle with optional VARIANT options. Each call runs in the COM object, and
 * declaration order fixes the vtable slots, so the members must not be reordered or removed.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("3BC0DDCD-A6C7-4723-AB36-F1DFBCDE4467"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IService3 : IService2
    {
        /// <summary>
        /// The first four members repeat the signatures and DispIds 1 to 4 of IService, so
        /// late-bound calls by those identifiers use the same numbers on either interface.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SecureLine([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In] bool bEnableHistory, [In] int hwndParent, out bool pbSecure, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SecureTapiLine([In, MarshalAs(UnmanagedType.BStr)] string LineName, [In] bool bEnableHistory, [In] int hwndParent, out bool pbSecure, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new string Fwd2Text([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new void FwdDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// This is the one text method that takes no command object or call handle. All nine of its
        /// inputs are BSTR strings or ints.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string CallHistory2Text([In, MarshalAs(UnmanagedType.BStr)] string LineAddress, [In, MarshalAs(UnmanagedType.BStr)] string LineNumber, [In, MarshalAs(UnmanagedType.BStr)] string PartnerNumber, [In] int CallStateHistory, [In] int CallFlagsHistory, [In, MarshalAs(UnmanagedType.BStr)] string RedirectingNumber, [In] int RedirectingReason, [In, MarshalAs(UnmanagedType.BStr)] string RedirectionNumber, [In] int RedirectionReason);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string CallHistory2Text2([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hCall);
        /// <summary>
        /// pbstrLineName is marshalled both In and Out. The caller's string is passed in and the
        /// callee's string replaces it on return, so C# requires the variable to be assigned before
        /// the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void FindTapiLine([In, MarshalAs(UnmanagedType.BStr)] string LineAddress, [In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr), Out] ref string pbstrLineName, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// SelectLine and SelectTapiLine use the same ref-string pattern but start from a command
        /// object instead of a line address.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SelectLine([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [Out, In, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void SelectTapiLine([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr), Out] ref string pbstrLineName, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Fwd2Text2 and CallHistory2Text3 extend the Fwd2Text and CallHistory2Text2 signatures
        /// with an output format enum and optional VARIANT options.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string Fwd2Text2([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In] enumForwardTextFormat outFmt, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string CallHistory2Text3([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hCall, [In] enumCallHistoryTextFormat outFmt, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Agent2Text takes the parameters of Fwd2Text plus optional Options, and AgentDlg has the
        /// same parameters as FwdDlg.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        string Agent2Text([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AgentDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int LineID, [In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
    }
}
