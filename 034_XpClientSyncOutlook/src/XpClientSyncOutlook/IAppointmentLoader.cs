/*
 * Declares a loader that takes a day count, plus an enum naming three load methods.
 */
namespace XpClientSyncOutlook
{
    public enum AppointmentLoadMethod
    {
        Default,
        Filter,
        Table
    }

    public interface IAppointmentLoader
    {
        void LoadAppointments(int a_syncDays);
    }
}
