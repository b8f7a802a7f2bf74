using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;

namespace CALBEREL.XpFaxShared.COM
{

/// <summary>
/// The type-info half of IDispatch (the first two of its methods), used by <see cref="DispatchUtil"/>.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("00020400-0000-0000-C000-000000000046")]
internal interface IDispatchInfo
{
    [PreserveSig]
    int GetTypeInfoCount(out int typeInfoCount);

    [PreserveSig]
    int GetTypeInfo(int typeInfoIndex, int lcid,
        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(TypeToTypeInfoMarshaler))] out Type typeInfo);
}

} // end of namespace CALBEREL.XpFaxShared.COM
