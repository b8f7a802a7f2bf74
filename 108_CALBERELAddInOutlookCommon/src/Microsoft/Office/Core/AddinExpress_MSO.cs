/*
 * Declares a slice of the Office COMAddIn and COMAddIns dispatch interfaces as type-equivalent,
 * embeddable interop types. An add-in can then enumerate the loaded add-ins, pick one by index or
 * ProgID, and read its ProgId or exposed Object. Only the members listed here can be called. Their
 * DispIds must match the Office type library.
 */
namespace Microsoft.Office.Core {
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport]
    [DefaultMember("Description")]
    [Guid("000C033A-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface COMAddIn : _IMsoDispObj {
        [DispId(0)]
        string Description { [DispId(0)] [return:MarshalAs(UnmanagedType.BStr)]get; [DispId(0)] [param:In()] [param:MarshalAs(UnmanagedType.BStr)]set; }
        [DispId(3)]
        string ProgId { [DispId(3)] [return:MarshalAs(UnmanagedType.BStr)]get; }
        [DispId(7)]
        object Object { [DispId(7)] [return:MarshalAs(UnmanagedType.IDispatch)]get; [DispId(7)] [param:In()] [param:MarshalAs(UnmanagedType.IDispatch)]set; }
    }

    [ComImport]
    [Guid("000C0339-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface COMAddIns : _IMsoDispObj, IEnumerable {
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        COMAddIn Item([In()] [MarshalAs(UnmanagedType.Struct)] ref object Index);
        [DispId(1)]
        int Count { [DispId(1)]get; }
    }
}
