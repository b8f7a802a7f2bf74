using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// CoClass interface of the telephony event container: its default interface, no source events.
    /// </summary>
    [ComImport, Guid("1C490D4E-FA0E-4C0C-B8BA-93C811B1A124"), CoClass(typeof(TelephonyEventClass))]
    public interface TelephonyEvent : ITelephonyEvent2
    {
    }
}
