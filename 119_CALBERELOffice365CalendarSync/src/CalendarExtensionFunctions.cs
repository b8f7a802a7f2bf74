/*
 * Counts the entries of a calendar appointment list as an extension method, treating a missing
 * list or missing collection as empty.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.CalendarSync
{
    public static class CalendarExtensionFunctions
    {

        /// <summary>
        /// Adds the complex and plain counts, e.g. 2 complex plus 3 plain gives 5.
        /// </summary>
        public static int GetCountSafe(this CalendarAppointmentListData mailAppointmentListData)
        {
            // An extension method can be called on a null reference, so this yields 0 instead of
            // throwing.
            if (mailAppointmentListData == null)
            {
                return 0;
            }

            int complexCount = 0;
            if (mailAppointmentListData.ComplexAppointments != null)
            {
                complexCount = mailAppointmentListData.ComplexAppointments.Count;
            }

            int appointmentCount = 0;
            if (mailAppointmentListData.Appointments != null)
            {
                appointmentCount = mailAppointmentListData.Appointments.Count;
            }

            return complexCount + appointmentCount;
        }

    }
}
