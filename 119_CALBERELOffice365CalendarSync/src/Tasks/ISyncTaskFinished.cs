/*
 * Contract for tasks that report completion through a synchronizer callback.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    public interface ISyncTaskFinished
    {
        void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback);
    }
}
