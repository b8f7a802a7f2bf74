/*
 * Loads appointments for a span given as a number of sync days.
 */
namespace CALBEREL.XpSyncOutlookOM
{
    public interface IAppointmentLoader
    {
        void LoadAppointments(int a_syncDays);
    }
}
