/*
 * Contract for passing a calendar appointment list onward, returning a bool.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;



namespace CALBEREL.ClientSync.EWS.Output
{
  public interface IEWSCalendarDataOutput
  {
    bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);
  }
}
