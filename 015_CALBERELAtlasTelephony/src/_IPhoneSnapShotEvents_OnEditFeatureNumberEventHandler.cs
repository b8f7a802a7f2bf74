/*
 * Declares a delegate, hidden from COM, with the same parameters as
 * _IPhoneSnapShotEvents.OnEditFeatureNumber, so a managed method can handle that callback.
 */
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
   [ComVisible(false)]
   public delegate void _IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler([In][MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [In] int LineID, [In] enumFeatures Feature, [In][Out][MarshalAs(UnmanagedType.BStr)] ref string pNumber, [In][Out] ref bool pChanged);
}
