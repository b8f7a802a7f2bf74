/*
 * Converts Graph events that are exceptions of a recurring series into Atlas RecurrenceException
 * records, checking each one against its series master. The public entry points check their inputs
 * and pass the work to the protected ConvertException overload. That overload checks both event
 * types and fills the record through LoadMasterData and LoadExceptionData. It then either marks
 * the record cancelled or overwrites the fields that differ from the master. ConvertExceptions
 * returns one flat list, while ConvertExceptionsEx splits the results into cancelled and changed
 * lists. Errors are logged and turned into null results, not thrown.
 */
using System;
using System.Collections.Generic;

using Microsoft.Graph;

using CALBEREL.Atlas.Log;
using UserPresenceDB = CALBEREL.Atlas.UserPresence.CalendarDatabase;
using UserPresenceRP = CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Functions to read data from GraphAPI Exception objects into the Atlas RecurrenceException model for JSON and DB.
    /// </summary>
    public class GraphRecurrenceExceptionConverter : GraphConverterFunctions
    {
        /// <summary>
        /// Protected, so the class is used through its static members and through subclasses.
        /// </summary>
        protected GraphRecurrenceExceptionConverter()
        {
        }

        #region Conversion from GraphAPI RecurrenceException to atlas RecurrenceException

        /// <summary>
        /// Returns null without logging when the master is missing. Otherwise it reads the master's
        /// attendee count and hands everything to the protected overload, which also handles a null
        /// exception event.
        /// </summary>
        public static UserPresenceRP.RecurrenceException ConvertException(
            Event appException,

            Event appMaster,

            string organizerEmail,

            IATLog a_log = null)
        {
            if (null == appMaster)
            {
                return null;
            }

            int attendeesCount = appMaster.GetAttendeesCountSafe();
            return ConvertException(appException, appMaster, organizerEmail, attendeesCount, a_log);
        }

        protected static UserPresenceRP.RecurrenceException ConvertException(
            Event appException,

            Event appMaster,

            string organizerEmail,

            int a_nMasterAttendees,

            IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);
            if (null == appException)
            {
                log.WARNING("InvalidParameter: AppointmentException == null.");
                return null;
            }
            if (null == appMaster)
            {
                log.WARNING("InvalidParameter: AppointmentMaster == null.");
                return null;
            }

            // The exception event must have type Exception and the master must have type
            // SeriesMaster. Any other pairing is logged as a warning and yields null.
            EventType eventType = appException.GetEventTypeSafe();
            if (EventType.Exception != eventType)
            {
                log.WARNING("InvalidParameter: Exception appointment not of AppoinmentType.Exception.");
                return null;
            }

            eventType = appMaster.GetEventTypeSafe();
            if (EventType.SeriesMaster != eventType)
            {
                log.WARNING("InvalidParameter: Master appointment not of AppoinmentType.RecurringMaster.");
                return null;
            }

            try
            {
                var recEx = new UserPresenceRP.RecurrenceException();

                // The exception's own data is loaded before the cancellation check, so a cancelled
                // record still carries its subject, date, modification time and flags.
                LoadMasterData(recEx, appMaster, log);
                LoadExceptionData(recEx, appException, log);

                // A cancelled occurrence returns here, before any field is compared with the
                // master.
                if (true == appException.GetIsCancelledSafe())
                {
                    recEx.Cancelled = true;
                    return recEx;
                }

                recEx.Cancelled = false;

                if (appMaster.Start != appException.Start)
                {
                    // Replaces the date-only ChangedDate set by LoadExceptionData with the full
                    // UTC start from ConvertUTCSafe. This happens only when the two Start values
                    // compare unequal.
                    recEx.ChangedDate = GraphCalendarExtensionFunctions.ConvertUTCSafe(appException.Start);
                }

                if (appMaster.Location != appException.Location)
                {
                    recEx.ChangedLocation = appException.GetLocationSafe();
                }

                if (appMaster.OriginalStartTimeZone != appException.OriginalStartTimeZone)
                {
                    recEx.ChangedTimezoneName = appException.OriginalStartTimeZone;
                }

                if (appMaster.Subject != appException.Subject)
                {
                    // Overwrites the empty-string default from LoadExceptionData with the raw
                    // Subject, which may be null.
                    recEx.ChangedSubject = appException.Subject;
                }

                var exeptionAttendees = appException.GetAttendeesSafe();
                if (null != exeptionAttendees)
                {
                    exeptionAttendees.GetCountSafe();
                    // Attendees are converted with the organizer email passed in by the caller.
                    // The result replaces ChangedMembers only when the attendee list is not null.
                    recEx.ChangedMembers = exeptionAttendees.ConvertSafe(organizerEmail, log);
                }
                return recEx;
            }
            catch (System.Exception exc)
            {
                log.WARNING(exc);
            }
            return null;
        }

        /// <summary>
        /// A null or empty input list returns null, not an empty list. The master's attendee count
        /// is read once and reused for every item.
        /// </summary>
        public static List<UserPresenceRP.RecurrenceException> ConvertExceptions(
           List<Event> appExeptions,

           Event appMaster,

           string organizerEmail,

           IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);
            if (null == appExeptions)
            {
                return null;
            }

            if (1 > appExeptions.Count)
            {
                return null;
            }

            if (null == appMaster)
            {
                log.WARNING("InvalidParameter: Master appointment == null.");
                return null;
            }

            try
            {
                List<UserPresenceRP.RecurrenceException> converted = new List<UserPresenceRP.RecurrenceException>();
                int attendeesCount = appMaster.GetAttendeesCountSafe();
                foreach (var exc in appExeptions)
                {
                    // Items that fail conversion come back as null and are left out. The result
                    // can therefore be shorter than the input, or empty if every item fails.
                    var rec = ConvertException(exc, appMaster, organizerEmail, attendeesCount, log);
                    if (null != rec)
                    {
                        converted.Add(rec);
                    }
                }
                return converted;
            }
            catch (System.Exception exc)
            {
                log.ERROR(exc);
            }
            return null;
        }

        /// <summary>
        /// Returns (null, null) for a null or empty input, a missing master, or an error thrown
        /// inside the loop.
        /// </summary>
        public static (List<UserPresenceRP.RecurrenceException> cancelled, List<UserPresenceRP.RecurrenceException> changed)
        ConvertExceptionsEx(
           List<Event> appExeptions,

           Event appMaster,

           string organizerEmail,

           IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);
            if (null == appExeptions)
            {
                return (null, null);
            }

            if (1 > appExeptions.Count)
            {
                return (null, null);
            }

            if (null == appMaster)
            {
                log.WARNING("InvalidParameter: Master appointment == null.");
                return (null, null);
            }

            try
            {
                List<UserPresenceRP.RecurrenceException> cancelled = new List<UserPresenceRP.RecurrenceException>();
                List<UserPresenceRP.RecurrenceException> changed = new List<UserPresenceRP.RecurrenceException>();                
                foreach (var exc in appExeptions)
                {
                    // Calls the public overload, so the master's attendee count is read again for
                    // each item.
                    var rec = ConvertException(exc, appMaster, organizerEmail, log);
                    if (null != rec)
                    {
                        // Records are sorted by their Cancelled flag. Because cancelled records
                        // return early in ConvertException, entries in the cancelled list hold
                        // only the fields set by LoadExceptionData.
                        if (true == rec.Cancelled)
                        {
                            cancelled.Add(rec);
                        }
                        else
                        {
                            changed.Add(rec);
                        }
                    }
                }
                return (cancelled, changed);
            }
            catch (System.Exception exc)
            {
                log.ERROR(exc);
            }
            return (null, null);
        }

        /// <summary>
        /// Only checks that both arguments are non-null and returns true. It writes nothing to
        /// recEx.
        /// </summary>
        public static bool LoadMasterData(UserPresenceRP.RecurrenceException recEx, Event appMaster, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            if (null == recEx)
            {
                return false;
            }

            if (null == appMaster)
            {
                return false;
            }

            try
            {
                return true;
            }
            catch (System.Exception exc)
            {
                log.WARNING(exc);
            }
            return false;
        }

        public static bool LoadExceptionData(UserPresenceRP.RecurrenceException recEx, Event appEx, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);
            if (null == recEx)
            {
                return false;
            }

            if (null == appEx)
            {
                return false;
            }

            try
            {
                recEx.ChangedSubject = appEx.Subject ?? string.Empty;
                // The start is converted to UTC with the all-day flag taken into account, and only
                // the date part is kept. For example, a start of 08:00 on some day becomes
                // midnight of that same day.
                DateTime exceptionStartTimeSubject = ConvertToDateTimeUTC(appEx.Start, appEx.IsAllDay);
                recEx.ChangedDate = exceptionStartTimeSubject.Date;
                // The last-modified timestamp is converted from a DateTimeOffset to a DateTime by
                // the shared helper in GraphConverterFunctions.
                recEx.LastModificationTime = GraphConverterFunctions.ParseDateTimeOffsetToDateTime(appEx.LastModifiedDateTime);
                // A null IsAllDay is stored as false.
                recEx.ChangedAllDayEvent = appEx.IsAllDay.GetValueOrDefault();
                // AppointmentFlags is derived from the nullable IsCancelled value by the shared
                // GetIsCancelled helper. ConvertAppointment uses the same helper for
                // AppointmentStateFlags.
                recEx.AppointmentFlags = GraphConverterFunctions.GetIsCancelled(appEx.IsCancelled);
                return true;
            }
            catch (System.Exception exc)
            {
                log.WARNING(exc);
            }
            return false;
        }
        #endregion
    }
}
