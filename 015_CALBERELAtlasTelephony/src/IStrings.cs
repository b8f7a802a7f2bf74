/*
 * Exposes a read-only COM string collection as a .NET enumerable, with indexed item reads, a
 * count, and an enumerator built from the server's.
 */
namespace CALBEREL.Atlas.Telephony {
  using System;
  using System.Runtime.InteropServices;
  using System.Runtime.CompilerServices;
  using System.Collections;

  /// CALBEREL.Atlas.Telephony.IStrings
  /// Guid: CB97F0C8-CFE1-11D3-AD69-0000E86AC553
  [TypeLibType(((short)(4160)))]
  [Guid("CB97F0C8-CFE1-11D3-AD69-0000E86AC553")]
  [ComImport()]
  public interface IStrings : System.Collections.IEnumerable {

    /// <summary>
    /// DispId 0 makes this indexer the default member, so late-bound callers can index the object
    /// directly.
    /// </summary>
    [DispId(0)]
    string this[[In()] int Index] {
      [DispId(0)]
      [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      get;
    }

    [DispId(1)]
    int Count {
      [DispId(1)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      get;
    }
    
    /// <summary>
    /// DispId -4 is the COM new-enumerator id. The custom marshaler wraps the IEnumVARIANT the
    /// server returns as a .NET IEnumerator, which foreach then uses.
    /// </summary>
    [DispId(-4)]
    [TypeLibFunc(((short)(1)))]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
        "CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d5" +
        "0a3a")]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    new System.Collections.IEnumerator GetEnumerator();
  }
}
