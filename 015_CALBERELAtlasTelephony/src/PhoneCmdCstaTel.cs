using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// CoClass interface of the CSTA telephony driver: its default interface with the PhoneCmd events.
    /// </summary>
    [ComImport, Guid("221525EF-E71C-46A6-90A8-CABD47ECADD5"), CoClass(typeof(PhoneCmdCstaTelClass))]
    public interface PhoneCmdCstaTel : IPhoneCmd3, _IPhoneCmdEvents_Event
    {
    }
}
