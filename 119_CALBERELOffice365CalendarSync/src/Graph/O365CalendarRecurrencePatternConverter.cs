using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using static CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSyncProperties;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Plain field holder for a single exception entry in a recurrence; it has no behaviour.
    /// </summary>
    public class O365CalendarExceptionInfo
    {
        public DateTime StartDateTime;
        public DateTime EndDateTime;
        public DateTime OriginalStartDate;
        public string Subject;
        public string Location;
        public int OverrideFlags;
        public int BusyStatus;
    }

    /// <summary>
    /// Plain holder for a series pattern with its time offsets and the sets of deleted and modified
    /// instance dates.
    /// </summary>
    public class O365CalendarRecurrencePattern
    {
        public RecurrencePatternBlob_t? RecurrencePattern;
        public DateTime StartTimeOffset;
        public DateTime EndTimeOffset;
        public List<O365CalendarExceptionInfo> ExceptionInfoList;
        public HashSet<DateTime> DeletedInstanceDates;
        public HashSet<DateTime> ModifiedInstanceDates;
    }

    /// <summary>
    /// Functions to read data from GraphAPI objects into the Atlas CalendarSourceAppointment data format for JSON and DB.
    /// </summary>
    public class GraphAppointmentConverter : GraphConverterFunctions
    {
        #region Conversion from GraphAPI Appointment to Atlas SourceAppointment

        /// <summary>
        /// O365 AppointmentDate.Date / Time contain UTC date time
        /// e.g. Start 13. Aug 2019 08:00:00.0000000, End 13. Aug 2019 09:30:00.0000000
        /// specifies appointment from 10:00 - 11:30 in Berlin localtime.
        /// If the appointment has been saved again in a time zone different from that when it was 
        /// originally stored, the appointment times may not coincide in time but must coincide 
        /// in date. For example, assume that the initial start and end time of an appointment
        /// was set to 1:00 PM-1:30 PM in the Eastern Time zone, and then was saved in the 
        /// Pacific Time zone. When retrieved, the appointment's Start and End properties 
        /// return 10:00 - 10:30 in the Pacific Time zone, but in UTC, the appointment's 
        /// times are 12:00 PM to 12:30 PM.
        /// </summary>
        public static CalendarSourceAppointment ConvertAppointment(
            Event a_msGraphAppointment,
            IATLog a_log = null)
        {
            // The verifier supplies a usable log when none is passed, so the catch block can
            // always log.
            var log = ATLogVerifier.Verify(a_log);
            var o365Appointment = a_msGraphAppointment;
            if (null == o365Appointment)
            {
                return null;
            }
            try           
            {
                // Missing subject, location and id become empty strings, but the organizer name
                // and email may stay null.
                var calendarAppointment = new CalendarSourceAppointment
                {
                    BusyState = (int)GraphConverterFunctions.ConvertBusyState(o365Appointment.ShowAs),
                    Subject = o365Appointment.Subject ?? string.Empty,
                    Location = o365Appointment.Location?.DisplayName ?? string.Empty,
                    EntryId = o365Appointment.Id ?? string.Empty,
                    ResponseState = (int)GraphConverterFunctions.ConvertResponseStatus(o365Appointment.ResponseStatus),
                    LastModificationTime = GraphConverterFunctions.ParseDateTimeOffsetToDateTime(o365Appointment.LastModifiedDateTime),
                    StartTime = GraphConverterFunctions.ConvertToDateTimeUTC(o365Appointment.Start, o365Appointment.IsAllDay),
                    EndTime = GraphConverterFunctions.ConvertToDateTimeUTC(o365Appointment.End, o365Appointment.IsAllDay),
                    Private = GraphConverterFunctions.IsSensitivityPrivate(o365Appointment.Sensitivity),
                    Category = GraphConverterFunctions.ConvertCategories(o365Appointment.Categories),
                    AllDayEvent = o365Appointment.IsAllDay ?? false,
                    AppointmentStateFlags = GraphConverterFunctions.GetIsCancelled(o365Appointment.IsCancelled),
                    OrganizerName = o365Appointment.Organizer?.EmailAddress?.Name,
                    OrganizerEmail = o365Appointment.Organizer?.EmailAddress?.Address,
                    RecurrencePattern = GraphAppointmentRecurrenceConverter.Convert(o365Appointment.Recurrence, null),
                    ConferenceGuid = GraphConverterFunctions.GetSingleValueGuidPropertyWithWebAddinFallback(
                           o365Appointment,
                           GraphCalendarSingleValuePropertyConverter.PropertyNameConferenceId,
                           "x-c4bconferenceguid"),
                    ConferenceOwnerGuid = GraphConverterFunctions.GetSingleValueGuidPropertyWithWebAddinFallback(
                            o365Appointment,
                            GraphCalendarSingleValuePropertyConverter.PropertyNameConferenceOwnerGuid,
                            "x-c4bconferenceownerguid")
                };
                // Extension data is always cleared, even if the appointment source had some.
                calendarAppointment.ExtensionData = null;
                string organizerEmail = calendarAppointment.OrganizerEmail;
                calendarAppointment.MessageRecipients = GraphAppointmentAttendeeConverter.Convert(
                    o365Appointment.Attendees,
                    organizerEmail);
                
                // If the appointment is confirmed and the recipient list...
                if (1 ==
                    calendarAppointment.ResponseState &&
                    false == string.IsNullOrWhiteSpace(calendarAppointment.OrganizerEmail) &&
                    (null != calendarAppointment.MessageRecipients &&
                    // ... does not contain the organizer ...
                    !calendarAppointment.MessageRecipients.Any(r =>
                         string.Equals(r.EmailAddress, calendarAppointment.OrganizerEmail, StringComparison.InvariantCultureIgnoreCase))))
                {
                    // ... add the organizer to the recipient list.
                    calendarAppointment.AddMessageRecipient(new CalendarMessageRecipient()
                    {
                        DisplayName = calendarAppointment.OrganizerName ?? calendarAppointment.OrganizerEmail,
                        EmailAddress = calendarAppointment.OrganizerEmail,
                        SmtpAddress = calendarAppointment.OrganizerEmail
                    });
                }
                return calendarAppointment;
            }
            catch (System.Exception exc)
            {
                // Any failure gives null instead of a partial appointment.
                log.ERROR(exc);
            }
            return null;
        } // ConvertAppointment

        /// <summary>
        /// A null sequence throws here. Items that fail to convert are added as null entries, so
        /// the output keeps the same length and order as the input.
        /// </summary>
        public static List<CalendarSourceAppointment> ConvertAppointments(
            IEnumerable<Event> a_microsoftGraphAppointments)
        {
            List<CalendarSourceAppointment> calendarAppointments
                    = new List<CalendarSourceAppointment>();
            foreach (var appt in a_microsoftGraphAppointments)
            {
                calendarAppointments.Add(ConvertAppointment(appt));
            }
            return calendarAppointments;
        }

        /// <summary>
        /// Same as the IEnumerable overload, but takes its items as a params array.
        /// </summary>
        public static List<CalendarSourceAppointment> ConvertAppointments(
            params Event[] a_microsoftGraphAppointments)
        {
            List<CalendarSourceAppointment> calendarAppointments
                    = new List<CalendarSourceAppointment>();
            foreach (var appt in a_microsoftGraphAppointments)
            {
                calendarAppointments.Add(ConvertAppointment(appt));
            }
            return calendarAppointments;
        }

        #endregion
    }
}
