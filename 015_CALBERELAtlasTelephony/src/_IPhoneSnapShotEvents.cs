/*
 * Declares a dispatch-only COM event interface with two callbacks, one per DispId, each handing
 * over a PhoneSnapShot and a call or line identifier plus in/out number and flag arguments that a
 * handler may overwrite.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
   [ComImport]
   [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   [TypeLibType(TypeLibTypeFlags.FDispatchable)]
   [Guid("82A83F9F-561B-4D7C-9A5E-5E68120056F8")]
   public interface _IPhoneSnapShotEvents
   {
      /// <summary>
      /// Number and name are BSTRs marshalled in and out, so strings a handler assigns are returned
      /// to the caller along with pChanged.
      /// </summary>
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      [DispId(1)]
      void OnEditCallNumber([In][MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [In] int hCall, [In] enumCallNumbers NumberType, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string pNumber, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string pName, [In][Out] ref bool pChanged);

      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      [DispId(2)]
      void OnEditFeatureNumber([In][MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [In] int LineID, [In] enumFeatures Feature, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string pNumber, [In][Out] ref bool pChanged);
   }
}
