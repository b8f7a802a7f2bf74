using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
   /// <summary>
   /// Must match the OnEditCallNumber signature exactly, including ref parameters, so handler
   /// edits flow back.
   /// </summary>
   [ComVisible(false)]
   public delegate void _IPhoneSnapShotEvents_OnEditCallNumberEventHandler([In][MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [In] int hCall, [In] enumCallNumbers NumberType, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string pNumber, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string pName, [In][Out] ref bool pChanged);
}
