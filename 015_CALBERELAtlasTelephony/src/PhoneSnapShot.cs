using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// CoClass interface of the snapshot: its default interface with the PhoneCmd events. `new
    /// PhoneSnapShot()` creates a PhoneSnapShotClass.
    /// </summary>
    [ComImport, Guid("ACB020DC-4939-46F1-B583-2C7A9FE2E7EF"), CoClass(typeof(PhoneSnapShotClass))]
    public interface PhoneSnapShot : IPhoneSnapShot2, _IPhoneCmdEvents_Event
    {
    }
}
