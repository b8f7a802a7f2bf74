using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Tasks;

namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// ICalendarSynchronizerCallback defines the interface for the 365 sync worker to callback the using object
    /// </summary>
    public interface ICalendarSynchronizerCallback
    {
        /// <summary>
        /// Each hook returns a bool to the worker.
        /// </summary>
        bool OnBeforeExecuteTask(CalendarTaskBase a_task);

        bool OnAfterExecuteTask(CalendarTaskBase a_task);

        /// <summary>
        /// Receives the appointment list produced by a finished task.
        /// </summary>
        bool OnTaskFinished(CalendarAppointmentListData a_appointmentList);

        bool OnTimeoutNotification(object a_arg);
    }
}
