/*
 * Builds the calendar entries the Outlook sync tests read, in the default calendar folder, after
 * Application.Reset. All entries are placed relative to tomorrow.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GroupwareSync.Tests
{
    /// <summary>
    /// Fills the Outlook stand-in's calendar: a single meeting tomorrow, an all-day event the day after and a daily
    /// series from tomorrow on (5 times) whose third instance moved to 13:00.
    /// </summary>
    internal static class OutlookCalendar
    {
        /// <summary>
        /// Computed once, when the class is first used, so later comparisons see the same day that
        /// Fill used.
        /// </summary>
        internal static readonly DateTime Day1 = DateTime.Today.AddDays(1);

        internal static void Fill()
        {
            // Reset runs before the folder is fetched, so each fill starts from the Application's
            // reset state.
            Outlook.Application.Reset();
            var calendar = new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            // Add creates an item but does not save it; callers save it after setting extra fields
            // such as AllDayEvent or the recurrence.
            Outlook.AppointmentItem Add(string a_subject, DateTime a_start, DateTime a_end)
            {
                var item = (Outlook.AppointmentItem)calendar.Items.Add();
                item.Subject = a_subject;
                item.Start = a_start;
                item.End = a_end;
                return item;
            }

            Add("Review", Day1.AddHours(9), Day1.AddHours(10)).Save();
            // The all-day entry runs from midnight of the day after tomorrow to the following
            // midnight.
            var holiday = Add("Holiday", Day1.AddDays(1), Day1.AddDays(2));
            holiday.AllDayEvent = true;
            holiday.Save();
            var standup = Add("Standup", Day1.AddHours(8), Day1.AddHours(8).AddMinutes(15));
            var pattern = standup.GetRecurrencePattern();
            pattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursDaily;
            pattern.Occurrences = 5;
            pattern.NoEndDate = false;
            // Five daily occurrences starting on Day1 end on Day1 + 4, which matches
            // PatternEndDate.
            pattern.PatternEndDate = Day1.AddDays(4);
            standup.Save();
            // The series is saved before an occurrence is fetched; the third one (Day1 + 2) moves
            // from 08:00 to 13:00 and keeps its 15 minutes.
            var moved = pattern.GetOccurrence(Day1.AddDays(2));
            moved.Start = Day1.AddDays(2).AddHours(13);
            moved.End = moved.Start.AddMinutes(15);
            moved.Save();
        }
    }
}
