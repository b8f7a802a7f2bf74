/*
 * Null-tolerant extension methods over Microsoft Graph calendar types (Event, EmailAddress,
 * Attendee, DateTimeTimeZone, PatternedRecurrence) and over IGraphDataConverter, so sync code can
 * read fields or run conversions without null checks at each call site. Each method checks its
 * receiver and key arguments first and returns a fallback instead of dereferencing: null, false,
 * 0, default(DateTime), ATGuid.EmptyGuid() or EventType.SingleInstance. Where there is real work,
 * it is handed to the Graph converter classes or O365CalendarDefines, and several of those calls
 * sit in try/catch blocks that either log through the logger from ATLogVerifier.Verify or swallow
 * the exception. Overloads without a logger or compare id forward null to the full version. No
 * state is kept between calls, so the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XPGraphAPILibrary;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    // --------------------------------------------------------------------------------

    public static class GraphCalendarExtensionFunctions
    {
        // --------------------------------------------------------------------------------

        public static string GetNameSafe(this EmailAddress organizer)
        {
            // A missing organizer yields null instead of a NullReferenceException, so callers must
            // still handle a null name.
            if (organizer == null) {
                return null;
            }
            return organizer.Name;
        }

        // --------------------------------------------------------------------------------

        public static string GetAddressSafe(this EmailAddress organizer)
        {
            if (organizer == null) {
                return null;
            }
            return organizer.Address;
        }

        // --------------------------------------------------------------------------------

        /* 
         * Helper functions
         */

        // --------------------------------------------------------------------------------

        public static string GetMasterIdSafe(this Event appointment)
        {
            // A null event gives null; a non-recurring event may also carry no SeriesMasterId, so
            // null does not tell the two apart.
            if (appointment == null) {
                return null;
            }
            return appointment.SeriesMasterId;
        }

        /// <summary>
        /// Serves two checks: with a null compare id it only tests that a series master id is
        /// present; otherwise it also requires an exact match. Example: SeriesMasterId "abc" with
        /// compare null gives true, with "abc" gives true, and with "ABC" gives false, because
        /// string.Equals is ordinal and case-sensitive.
        /// </summary>
        public static bool IsMasterIdValid(this Event appointment, string a_compareId)
        {
            if (appointment == null) {
                return false;
            }

            try {
                var seriesMasterId = appointment.SeriesMasterId;
                // An empty or whitespace master id always fails, even when the compare id is the
                // same whitespace string.
                if (string.IsNullOrWhiteSpace(seriesMasterId)) {
                    return false;
                }

                if (a_compareId == null) {
                    return true;
                }

                // condition true, if seriesMasterId is equal to a_compareId
                var isValid = seriesMasterId.Equals(a_compareId);
                return isValid;
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Presence-only check: true when the event has any non-blank series master id.
        /// </summary>
        public static bool IsMasterIdValid(this Event appointment)
        {
            return IsMasterIdValid(appointment, null);
        }

        // --------------------------------------------------------------------------------

        public static string GetIdSafe(this Event appointment)
        {
            if (appointment == null) {
                return null;
            }
            return appointment.Id;
        }

        /// <summary>
        /// Same rules as IsMasterIdValid, applied to the event's own Id: blank ids fail, a null
        /// compare id tests presence only, and any other compare id must match exactly and
        /// case-sensitively.
        /// </summary>
        public static bool IsIdValid(this Event appointment, string a_compareId)
        {
            if (appointment == null) {
                return false;
            }

            try {
                var id = appointment.Id;
                if (string.IsNullOrWhiteSpace(id)) {
                    return false;
                }

                if (a_compareId == null) {
                    return true;
                }

                // condition true, if id is equal to a_compareId
                var isValid = id.Equals(a_compareId);
                return isValid;
            }
            catch (Exception) {
            }
            return false;
        }

        public static bool IsIdValid(this Event appointment)
        {
            return IsIdValid(appointment, null);
        }

        // --------------------------------------------------------------------------------

        public static bool IsUTCSafe(this TimeZoneInfo tzInfo)
        {
            // A null zone or one with an empty Id counts as UTC, so missing zone data is read as
            // UTC time.
            if (tzInfo == null) {
                return true;
            }
            if (string.IsNullOrEmpty(tzInfo.Id)) {
                return true;
            }
            // Exact, case-sensitive match on the Id "UTC"; other ids are not treated as UTC here,
            // even if their offset is zero.
            return tzInfo.Id == "UTC";
        }

        // --------------------------------------------------------------------------------

        public static RecurrencePatternBlob_t? ConvertSafe(this PatternedRecurrence recurrence)
        {
            if (recurrence == null) {
                return null;
            }
            // The second converter argument is always passed as null.
            return GraphAppointmentRecurrenceConverter.Convert(recurrence, null);
        }

        /// <summary>
        /// Reads Recurrence from the event and converts it the same way as ConvertSafe on
        /// PatternedRecurrence; a null event or a non-recurring event gives null.
        /// </summary>
        public static RecurrencePatternBlob_t? ConvertRecurrenceSafe(this Event appointment)
        {
            if (appointment == null) {
                return null;
            }
            var recurrence = appointment.Recurrence;
            if (recurrence == null) {
                return null;
            }
            return GraphAppointmentRecurrenceConverter.Convert(recurrence, null);
        }

        // --------------------------------------------------------------------------------

        public static CalendarSourceAppointment ConvertSafe(this Event appointment)
        {
            if (appointment == null) {
                return null;
            }
            // Null in, null out; otherwise conversion is left entirely to
            // GraphAppointmentConverter with a null second argument.
            return GraphAppointmentConverter.ConvertAppointment(appointment, null);
        }

        // --------------------------------------------------------------------------------

        public static List<CalendarMessageRecipient> AddSafe(this List<CalendarMessageRecipient> targetList, List<CalendarMessageRecipient> listToAdd)
        {
            // Returns whichever list is non-null, and null if both are. When targetList is null,
            // the caller's listToAdd instance itself is returned, so later adds to the result also
            // change that list.
            if (targetList == null) {
                return listToAdd;
            }
            if (listToAdd == null) {
                return targetList;
            }
            // The target list is changed in place and returned, so the caller's original list
            // grows too.
            targetList.AddRange(listToAdd);
            return targetList;
        }

        public static string GetLocationSafe(this Event appointment)
        {
            if (appointment == null) {
                return null;
            }
            var location = appointment.Location;
            // No location object gives null; a present location may still have a null DisplayName.
            if (location == null) {
                return null;
            }
            return location.DisplayName;
        }

        public static string GetSubjectSafe(this Event appointment)
        {
            if (appointment == null) {
                return null;
            }
            return appointment.Subject;
        }

        public static bool GetIsCancelledSafe(this Event appointment)
        {
            if (appointment == null) {
                return false;
            }
            var isCancelled = appointment.IsCancelled;
            // An unset IsCancelled is read as not cancelled.
            if (!isCancelled.HasValue) {
                return false;
            }
            return isCancelled.Value;
        }

        /// <summary>
        /// A null event or an unset Type falls back to SingleInstance, so unknown events are
        /// handled as non-recurring single entries.
        /// </summary>
        public static EventType GetEventTypeSafe(this Event appointment)
        {
            if (appointment == null) {
                return EventType.SingleInstance;
            }
            var type = appointment.Type;
            if (!type.HasValue) {
                return EventType.SingleInstance;
            }
            return type.Value;
        }

        public static DateTime ConvertUTCSafe(this DateTimeTimeZone dtTZ, bool? isAllDay)
        {
            if (dtTZ == null) {
                // A null DateTimeTimeZone gives DateTime.MinValue (Kind Unspecified), so callers
                // that need a real time must check for that value.
                return default(DateTime);
            }
            return GraphConverterFunctions.ConvertToDateTimeUTC(dtTZ, isAllDay);
        }

        /// <summary>
        /// Passes a null isAllDay through to GraphConverterFunctions.ConvertToDateTimeUTC.
        /// </summary>
        public static DateTime ConvertUTCSafe(this DateTimeTimeZone dtTZ)
        {
            return ConvertUTCSafe(dtTZ, null);
        }

        /// <summary>
        /// organizerEmail and the optional log are forwarded unchanged to
        /// GraphAppointmentAttendeeConverter; only a null attendee is caught here.
        /// </summary>
        public static CalendarMessageRecipient ConvertSafe(this Attendee attendee, string organizerEmail, IATLog a_log = null)
        {
            if (attendee == null) {
                return null;
            }
            return GraphAppointmentAttendeeConverter.Convert(attendee, organizerEmail, a_log);
        }

        /// <summary>
        /// A null sequence gives null, not an empty list.
        /// </summary>
        public static List<CalendarMessageRecipient> ConvertSafe(this IEnumerable<Attendee> attendees, string organizerEmail, IATLog a_log = null)
        {
            if (attendees == null) {
                return null;
            }
            return GraphAppointmentAttendeeConverter.Convert(attendees, organizerEmail, a_log);
        }

        public static IEnumerable<Attendee> GetAttendeesSafe(this Event appointment)
        {
            if (appointment == null) {
                return null;
            }
            return appointment.Attendees;
        }

        /// <summary>
        /// Count() enumerates the sequence, and any exception during enumeration is swallowed; 0
        /// therefore means either no attendees or a failed count.
        /// </summary>
        public static int GetCountSafe(this IEnumerable<Attendee> attendees)
        {
            if (attendees == null) {
                return 0;
            }
            try {
                return attendees.Count();
            }
            catch (Exception) 
            {
            }
            return 0;
        }

        /// <summary>
        /// Same as GetAttendeesSafe followed by GetCountSafe, with the same rule that 0 can also
        /// mean the count failed.
        /// </summary>
        public static int GetAttendeesCountSafe(this Event appointment)
        {
            if (appointment == null) {
                return 0;
            }

            var attendees = appointment.Attendees;
            if (attendees == null) {
                return 0;
            }

            try {
                return attendees.Count();
            }
            catch (Exception) 
            {
            }
            return 0;
        }

        /// <summary>
        /// Byte-pattern conversion is only available on IO365GraphDataConverter, so the plain
        /// interface is cast first. A null converter or null data gives null without logging. A
        /// converter that does not implement the extended interface logs a warning and gives null,
        /// and a failing conversion logs the exception as an error and gives null.
        /// </summary>
        public static O365CalendarRecurrencePattern ConvertPatternSafe(this IGraphDataConverter graphDataConverter, byte[] patternData, IATLog a_logger)
        {
            if (graphDataConverter == null) {
                return null;
            }

            if (patternData == null) {
                return null;
            }

            // The logger is obtained before the cast so that the missing-interface warning can be
            // written.
            var logger = ATLogVerifier.Verify(a_logger);

            var extGraphDataConverter = graphDataConverter as IO365GraphDataConverter;
            if (extGraphDataConverter == null) {
                logger.WARNING("graphDataConverter does not implement IO365GraphDataConverter.");
                return null;
            }

            try {
                var pattern = extGraphDataConverter.ConvertPattern(patternData);
                return pattern;
            }
            catch (Exception ex) {
                logger.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Logger-less overload: passes null, which ATLogVerifier.Verify receives in place of a
        /// logger.
        /// </summary>
        public static O365CalendarRecurrencePattern ConvertPatternSafe(this IGraphDataConverter graphDataConverter, byte[] patternData)
        {
            return ConvertPatternSafe(graphDataConverter, patternData, null);
        }

        /// <summary>
        /// Only the converter and the appointment object are null-checked; seriesMaster and
        /// additionalArg go to ConvertPattern as given. False covers a missing input, a false
        /// result from the converter and a logged exception alike.
        /// </summary>
        public static bool ConvertPatternSafe(this IGraphDataConverter graphDataConverter, object objCalendarAppointment, Event seriesMaster, object additionalArg, IATLog a_logger)
        {
            if (graphDataConverter == null) {
                return false;
            }

            if (objCalendarAppointment == null) {
                return false;
            }

            var logger = ATLogVerifier.Verify(a_logger);

            try {
                var isSuccess = graphDataConverter.ConvertPattern(objCalendarAppointment, seriesMaster, additionalArg);
                return isSuccess;
            }
            catch (Exception ex) {
                logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Forwards with a null logger.
        /// </summary>
        public static bool ConvertPatternSafe(this IGraphDataConverter graphDataConverter, object objCalendarAppointment, Event seriesMaster, object additionalArg)
        {
            return ConvertPatternSafe(graphDataConverter, objCalendarAppointment, seriesMaster, additionalArg, null);
        }

        /// <summary>
        /// Same guard and error pattern as the boolean ConvertPatternSafe, but calls
        /// ConvertAppointment on the converter.
        /// </summary>
        public static bool ConvertAppointmentSafe(this IGraphDataConverter graphDataConverter, object objCalendarAppointment, Event seriesMaster, object additionalArg, IATLog a_logger)
        {
            if (graphDataConverter == null) {
                return false;
            }

            if (objCalendarAppointment == null) {
                return false;
            }

            var logger = ATLogVerifier.Verify(a_logger);

            try {
                var isSuccess = graphDataConverter.ConvertAppointment(objCalendarAppointment, seriesMaster, additionalArg);
                return isSuccess;
            }
            catch (Exception ex) {
                logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Forwards with a null logger.
        /// </summary>
        public static bool ConvertAppointmentSafe(this IGraphDataConverter graphDataConverter, object objCalendarAppointment, Event seriesMaster, object additionalArg)
        {
            return ConvertAppointmentSafe(graphDataConverter, objCalendarAppointment, seriesMaster, additionalArg, null);
        }

        /// <summary>
        /// Any failure, including a null event, becomes ATGuid.EmptyGuid() without logging, so an
        /// empty guid covers both a missing property and a failed read.
        /// </summary>
        public static ATGuid GetSingleValueGuidPropertySafe(this Event graphEvent, string a_id)
        {
            if (graphEvent == null) {
                return ATGuid.EmptyGuid();
            }

            try {
                return GraphConverterFunctions.GetSingleValueGuidProperty(graphEvent, a_id);
            }
            catch (Exception) {
            }
            return ATGuid.EmptyGuid();
        }

        /// <summary>
        /// The fallback between the primary id and the web add-in property name is done by
        /// GraphConverterFunctions; this wrapper only adds the null check and turns exceptions into
        /// an empty guid.
        /// </summary>
        public static ATGuid GetSingleValueGuidPropertySafeWithWebAddinFallback(this Event graphEvent, string a_primaryId, string a_webAddinPropertyName)
        {
            if (graphEvent == null) {
                return ATGuid.EmptyGuid();
            }

            try {
                return GraphConverterFunctions.GetSingleValueGuidPropertyWithWebAddinFallback(graphEvent, a_primaryId, a_webAddinPropertyName);
            }
            catch (Exception) {
            }
            return ATGuid.EmptyGuid();
        }

        /// <summary>
        /// String-id overload; unlike the guid readers, exceptions are logged as errors before null
        /// is returned.
        /// </summary>
        public static byte[] GetSingleValueBinaryPropertySafe(this Event graphEvent, string a_id, IATLog a_log)
        {
            if (graphEvent == null) {
                return null;
            }

            var logger = ATLogVerifier.Verify(a_log);

            try {
                return GraphConverterFunctions.GetSingleValueBinaryProperty(graphEvent, a_id, logger);
            }
            catch (Exception ex) {
                logger.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Integer-id overload with the same null and logging rules as the string-id version.
        /// </summary>
        public static byte[] GetSingleValueBinaryPropertySafe(this Event graphEvent, int a_id, IATLog a_log)
        {
            if (graphEvent == null) {
                return null;
            }

            var logger = ATLogVerifier.Verify(a_log);

            try {
                return GraphConverterFunctions.GetSingleValueBinaryProperty(graphEvent, a_id, logger);
            }
            catch (Exception ex) {
                logger.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Forwards with a null logger.
        /// </summary>
        public static byte[] GetSingleValueBinaryPropertySafe(this Event graphEvent, int a_id)
        {
            return GetSingleValueBinaryPropertySafe(graphEvent, a_id, null);
        }

        /// <summary>
        /// Returns the system-time property in the string form given by GraphConverterFunctions; a
        /// null event or a logged exception gives null.
        /// </summary>
        public static string GetSingleValueSysTimePropertySafe(this Event graphEvent, int a_id, IATLog a_log)
        {
            if (graphEvent == null) {
                return null;
            }

            var logger = ATLogVerifier.Verify(a_log);

            try {
                return GraphConverterFunctions.GetSingleValueSysTimeProperty(graphEvent, a_id, logger);
            }
            catch (Exception ex) {
                logger.ERROR(ex);
            }
            return null;
        }

        // --------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------
        // --------------------------------------------------------------------------------

        public static Dictionary<DateTime, RecurrenceException> ToDateMap(this List<RecurrenceException> recurrenceExceptions)
        {
            if (recurrenceExceptions == null) {
                return null;
            }
            if (recurrenceExceptions.Count < 1) {
                return null;
            }
            try {
                var dateMap = new Dictionary<DateTime, RecurrenceException>();
                foreach (var rec in recurrenceExceptions) {
                    // Null entries are skipped, so a list holding only nulls gives an empty
                    // dictionary instead of null.
                    if (rec == null) {
                        continue;
                    }
                    var recDate = rec.OriginalDate.Date;
                    // The indexer assigns rather than Add, so duplicate days overwrite instead of
                    // throwing.
                    dateMap[recDate] = rec;
                }
                return dateMap;
            }
            catch {
            }
            return null;
        }

        // --------------------------------------------------------------------------------

        public static DateTime? ConvertUTCSafe(this DateTime dt, string tzName, IATLog logger)
        {
            // Thin pass-through to O365CalendarDefines for a zone given by name; the nullable
            // result comes straight from there.
            return O365CalendarDefines.ConvertUTC(dt, tzName, logger);
        }

        public static DateTime? ConvertUtcSafe(this DateTime dt, TimeZoneInfo tzInfo, IATLog logger)
        {
            // TimeZoneInfo variant of the UTC conversion, also passed straight to
            // O365CalendarDefines.
            return O365CalendarDefines.ConvertUtc(dt, tzInfo, logger);
        }

        public static DateTime? ConvertLocalTimeSafe(this DateTime dt, string tzName, IATLog logger)
        {
            // Converts toward local time for a zone given by name; any handling of an unknown name
            // or a null result is left to O365CalendarDefines.
            return O365CalendarDefines.ConvertLocalTime(dt, tzName, logger);
        }

        public static DateTime? ConvertLocalTimeSafe(this DateTime dt, TimeZoneInfo tzInfo, IATLog logger)
        {
            // TimeZoneInfo variant of the local-time conversion.
            return O365CalendarDefines.ConvertLocalTime(dt, tzInfo, logger);
        }

        public static bool GetValueSafe(this bool? boolValue)
        {
            // An unset nullable bool is read as false; otherwise the stored value is returned.
            if (!boolValue.HasValue) {
                return false;
            }

            return boolValue.HasValue && boolValue.Value;
        }

    }
}
