/*
 * Declares a contract that converts one calendar source appointment and returns a bool.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public interface IO365CalendarRecConverter
    {
        bool Convert(CalendarSourceAppointment calendarAppointment);
    }
}
