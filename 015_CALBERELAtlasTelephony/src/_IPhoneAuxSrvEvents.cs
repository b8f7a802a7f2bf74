/*
 * Declares a dispatch-only callback interface with two notifications, identified by DispId 1 and
 * 2, plus one delegate per notification with the same parameter list. Handlers written against
 * these delegates receive the same arguments that the COM source passes through the interface.
 */
namespace CALBEREL.Atlas.Telephony {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [ComImport, Guid("25AC9DCE-549C-4A3B-8029-325977E8D9E6"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IPhoneAuxSrvEvents
    {
        /// <summary>
        /// A dispatch interface is called by DispId, so changing these numbers breaks the binding
        /// to the source's calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)]
        void OnAuxSrvEventsActive([In] int EventID, [In] bool bActive);
        /// <summary>
        /// Keys, Flags and Data arrive as VARIANTs boxed as object, and the handler must check
        /// their runtime types.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        void OnAuxSrvEventsChange([In] int EventID, [In, MarshalAs(UnmanagedType.Struct)] object Keys, [In, MarshalAs(UnmanagedType.Struct)] object Flags, [In, MarshalAs(UnmanagedType.Struct)] object Data);
    }

    /// <summary>
    /// ComVisible(false) keeps these delegates out of COM export, so they are used only from
    /// managed code.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler([In] int EventID, [In] bool bActive);

    [ComVisible(false)]
    public delegate void _IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler([In] int EventID, [In, MarshalAs(UnmanagedType.Struct)] object Keys, [In, MarshalAs(UnmanagedType.Struct)] object Flags, [In, MarshalAs(UnmanagedType.Struct)] object Data);
}
