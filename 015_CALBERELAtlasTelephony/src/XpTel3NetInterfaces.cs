/*
 * Declares two more COM interfaces. The first is IUnknown-only and has one method that takes an
 * int and returns a bool. The second is a dual collection whose items come back as IProperties.
 * ILines derives from IEnumerable and maps GetEnumerator to DispId -4, so a C# foreach walks the
 * COM enumerator, while the DispId 0 indexer, Count, Add and Remove give indexed access. In both
 * interfaces, declaration order fixes each vtable slot.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{

    /// <summary>
    /// Casting an object to this type sends this Guid in QueryInterface, so it must match the
    /// native IID, or the cast throws InvalidCastException.
    /// </summary>
    [Guid("A27EABDE-A519-4788-9B73-CD05CEA112BE")]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IObjLicenseSimple
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool get_Verify([In] int hash);
    }

    [Guid("9214B380-042C-11D5-AD6B-0000E86AC553")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ILines : IEnumerable
    {
        /// <summary>
        /// DispId 0 is the COM default member, so late-bound clients reach this indexer without
        /// naming it.
        /// </summary>
        [DispId(0)]
        IProperties this[[In] int Index]
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Add();

        [DispId(2)]
        int Count
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Remove([In] int Index);

        /// <summary>
        /// DispId -4 is the standard new-enumerator ID. The custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, and FRestricted marks the member as not meant to be
        /// called directly by scripting clients.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();

        /// <summary>
        /// get_StringStream and set_StringStream share DispId 4 as the getter and setter of one
        /// property, each taking an Index and optional Options. The setter's value comes last, as
        /// pVal.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_StringStream([In] int Index, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void set_StringStream([In] int Index, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
    }
}
