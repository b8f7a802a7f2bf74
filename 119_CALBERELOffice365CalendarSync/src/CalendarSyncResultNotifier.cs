/*
 * Process-wide singleton that hands newly produced appointment lists to any subscribers. Internal
 * code passes the list to NewAppointmentData, which wraps it in NewAppointmentDataEventArgs and
 * raises NewAppointmentDataCreated synchronously on the caller's thread. Handler exceptions are
 * logged and never reach the caller; when one handler throws, handlers after it in the invocation
 * list are not called.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.CalendarSync
{
    class CalendarSyncResultNotifier
    {
        #region singleton
        private CalendarSyncResultNotifier() { }
        /// <summary>
        /// Created once when the class is first used; the private constructor blocks any other
        /// instances.
        /// </summary>
        public static readonly CalendarSyncResultNotifier Instance = new CalendarSyncResultNotifier();
        #endregion singleton

        internal void NewAppointmentData(CalendarAppointmentListData a_calendarSourceAppointments)
        {
            RaiseNewAppointmentDataCreated(a_calendarSourceAppointments);
        }

        public event EventHandler<NewAppointmentDataEventArgs> NewAppointmentDataCreated;
        private void RaiseNewAppointmentDataCreated(CalendarAppointmentListData a_appointmentListData)
        {
            try
            {
                CalendarSyncResultNotifier.NewAppointmentDataEventArgs args = new CalendarSyncResultNotifier.NewAppointmentDataEventArgs();
                args.NewAppointmentData = a_appointmentListData;
                // Every handler receives the same list instance, not a copy, and with no
                // subscribers nothing happens.
                NewAppointmentDataCreated?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                Log.Office365CalendarSync.ERROR(ex);
            }
        }

        internal class NewAppointmentDataEventArgs : EventArgs
        {
            public CalendarAppointmentListData NewAppointmentData { get; set; }
        } // class NewAppointmentDataEventArgs
    } // class CalendarSyncResultNotifier
} // namespace
