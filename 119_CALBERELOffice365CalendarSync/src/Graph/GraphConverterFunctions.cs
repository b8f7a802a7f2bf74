/*
 * Converts Microsoft Graph calendar event data into the CALBEREL calendar model: response and
 * free/busy enums, categories, weekday and week-index recurrence values, dates and UTC times, and
 * GUID, binary and time values read from single-value extended properties. Every method is static
 * and keeps no state, so calls can happen in any order. The property readers hand the lookup to
 * GraphCalendarSingleValuePropertyConverter and then parse the string it returns. Most helpers
 * turn null, unknown or unparsable input into a neutral result (None, Free, an empty GUID, null or
 * a default DateTime) instead of throwing, and some log the caught exception first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;
using DayOfWeek = System.DayOfWeek;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Static conversion helpers; they inherit from GraphTaskDefines, which supplies the name-id
    /// builders used by the integer overloads below.
    /// </summary>
    public class GraphConverterFunctions : GraphTaskDefines
    {
        #region Methods

        /// <summary>
        /// A missing status object counts as no response, so callers can pass an event's
        /// ResponseStatus straight through without a null check.
        /// </summary>
        public static eCalendarResponseState ConvertResponseStatus(ResponseStatus a_responseStatus)
        {
            if (a_responseStatus == null)
            {
                return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.None;
            }

            return ConvertResponseType(a_responseStatus.Response);
        }

        public static eCalendarResponseState ConvertResponseType(ResponseType? a_responseTypeValue)
        {
            if (a_responseTypeValue.HasValue == false)
            {
                return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.None;
            }

            if (a_responseTypeValue.HasValue == false)
            {
                return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.None;
            }

            ResponseType responseType = a_responseTypeValue.Value;

            // Only the five listed Graph responses map to a real state; ResponseType.None and any
            // value not listed fall through to None.
            switch (responseType)
            {
                case ResponseType.Organizer: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.Organized;
                case ResponseType.TentativelyAccepted: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.Tentative;
                case ResponseType.Accepted: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.Accepted;
                case ResponseType.Declined: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.Declined;
                case ResponseType.NotResponded: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.NotResponded;

                default: break;
            }

            return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarResponseState.None;
        }

        /// <summary>
        /// A null status is treated as Free, which is the same result the non-nullable overload
        /// gives for unknown values.
        /// </summary>
        public static eCalendarBusyState ConvertBusyState(FreeBusyStatus? a_freeBusyStatus)
        {
            if (a_freeBusyStatus.HasValue == false)
            {
                return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.Free;
            }

            if (a_freeBusyStatus.HasValue == false)
            {
                return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.Free;
            }

            return ConvertBusyState(a_freeBusyStatus.Value);
        }

        public static eCalendarBusyState ConvertBusyState(FreeBusyStatus a_freeBusyStatus)
        {
            // FreeBusyStatus.Free and any value not listed here, including Unknown, end at the
            // Free return below.
            switch (a_freeBusyStatus)
            {
                case FreeBusyStatus.Tentative: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.Tentative;
                case FreeBusyStatus.Busy: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.Busy;
                case FreeBusyStatus.Oof: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.OutOfOffice;
                case FreeBusyStatus.WorkingElsewhere: return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.WorkingElsewhere;

                default: break;
            }

            return CALBEREL.Atlas.UserPresence.CalendarSync.eCalendarBusyState.Free;
        }

        /// <summary>
        /// Joins the categories into one semicolon-separated string, for example "Red", "Blue"
        /// gives "Red;Blue"; an empty sequence gives "" and a null sequence gives null.
        /// </summary>
        public static string ConvertCategories(IEnumerable<string> a_categories)
        {
            if (a_categories == null)
            {
                return null;
            }

            // An exception thrown while the sequence is enumerated is swallowed, and null is
            // returned as if there were no categories.
            try
            {
                return a_categories != null ? string.Join(";", a_categories) : "";
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Reads the extended property named by a_id and parses it as an ATGuid; the empty GUID is
        /// the single signal for a null event, an empty id, a missing or unparsable value, or an
        /// exception during lookup.
        /// </summary>
        public static ATGuid GetSingleValueGuidProperty(Event a_msGraphAppointment, string a_id)
        {
            if (a_msGraphAppointment == null)
            {
                return ATGuid.EmptyGuid();
            }

            if (string.IsNullOrEmpty(a_id))
            {
                return ATGuid.EmptyGuid();
            }

            ATGuid guid = default(ATGuid);

            try
            {
                // Passes null as the third argument to the property converter; the value is parsed
                // only when TryParse succeeds, and otherwise control reaches the empty-GUID
                // return.
                string value = GraphCalendarSingleValuePropertyConverter.GetSingleValueProperty(a_msGraphAppointment, a_id, null);
                if (ATGuid.TryParse(value, ref guid))
                {
                    return guid;
                }
            }
            catch
            {
            }

            return ATGuid.EmptyGuid();
        }

        /// <summary>
        /// Gets the single value guid property with web add-in fallback.
        /// First tries the extended property, then falls back to the web add-in custom property
        /// if the extended property is not available.
        /// </summary>
        /// <param name="a_msGraphAppointment">The Microsoft Graph appointment</param>
        /// <param name="a_primaryId">Primary ID for the extended property lookup</param>
        /// <param name="a_webAddinPropertyName">Name of web add-in custom property</param>
        /// <returns>The GUID value from the extended property or web add-in custom property, or empty GUID if not found</returns>
        public static ATGuid GetSingleValueGuidPropertyWithWebAddinFallback(Event a_msGraphAppointment, string a_primaryId, string a_webAddinPropertyName)
        {
            // First try the extended property
            ATGuid guid = GetSingleValueGuidProperty(a_msGraphAppointment, a_primaryId);
            ATGuid webAddinGuid = default(ATGuid);

            // The web add-in property is consulted only when the primary lookup produced the empty
            // GUID; if that value is also empty or unparsable, the empty primary GUID is returned.
            if (guid == ATGuid.EmptyGuid())
            {
                // Fall back to web add-in custom property
                string webAddinValue = GraphCalendarSingleValuePropertyConverter.GetWebAddinCustomProperty(a_msGraphAppointment, a_webAddinPropertyName, null);
                if (!string.IsNullOrEmpty(webAddinValue) && ATGuid.TryParse(webAddinValue, ref webAddinGuid))
                {
                    return webAddinGuid;
                }
            }

            return guid;
        }

        /// <summary>
        /// Reads a string-valued extended property and decodes it as Base64 into raw bytes; null
        /// means no event, no id, an empty value or a failed decode.
        /// </summary>
        public static byte[] GetSingleValueBinaryProperty(Event a_msGraphAppointment, string a_id, IATLog a_log)
        {
            if (a_msGraphAppointment == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(a_id))
            {
                return null;
            }

            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                string value = GraphCalendarSingleValuePropertyConverter.GetSingleValueProperty(a_msGraphAppointment, a_id, null);
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }

                // Text that is not valid Base64 makes FromBase64String throw a FormatException,
                // which the catch below logs as an error before null is returned.
                return Convert.FromBase64String(value);
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Builds the textual property id from the numeric tag with CreateSingleValueBinaryNameId,
        /// then follows the string-id path above.
        /// </summary>
        public static byte[] GetSingleValueBinaryProperty(Event a_msGraphAppointment, int a_id, IATLog a_log)
        {
            string id = CreateSingleValueBinaryNameId(a_id);
            return GetSingleValueBinaryProperty(a_msGraphAppointment, id, a_log);
        }

        /// <summary>
        /// Returns the raw time text of an extended property without parsing it; ConvertSysTime
        /// turns the result into a DateTime.
        /// </summary>
        public static string GetSingleValueSysTimeProperty(Event a_msGraphAppointment, string a_id, IATLog a_log)
        {
            if (a_msGraphAppointment == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(a_id))
            {
                return null;
            }

            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                string value = GraphCalendarSingleValuePropertyConverter.GetSingleValueProperty(a_msGraphAppointment, a_id, null);
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }

                // Values shorter than five characters are treated as absent, which matches the
                // length threshold in ConvertSysTime.
                if (value.Length < 5)
                {
                    return null;
                }

                return value;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Numeric-tag overload: the id comes from CreateSingleValueSysTimeNameId, and the lookup
        /// and checks are the same as above.
        /// </summary>
        public static string GetSingleValueSysTimeProperty(Event a_msGraphAppointment, int a_id, IATLog a_log)
        {
            string id = CreateSingleValueSysTimeNameId(a_id);
            return GetSingleValueSysTimeProperty(a_msGraphAppointment, id, a_log);
        }

        /// <summary>
        /// Parses time text whose final character decides the handling: a trailing digit means the
        /// whole string is parsed, while any other trailing character is stripped first and is kept
        /// only as a zone marker.
        /// </summary>
        public static DateTime? ConvertSysTime(string sysTime, IATLog a_logger)
        {
            IATLog log = ATLogVerifier.Verify(a_logger);

            try
            {
                if (string.IsNullOrWhiteSpace(sysTime))
                {
                    return null;
                }

                int len = sysTime.Length;
                if (len < 5)
                {
                    DateTime? dt = null;
                    return dt;
                }

                // Takes the last character only; for text ending in "Z" the zone is "Z", and for
                // text ending in seconds the zone is a digit and TryParse succeeds.
                string zone = sysTime.Substring(len-1);
                if (int.TryParse(zone, out int result))
                {
                    // With a numeric ending the text is parsed whole by DateTime.Parse under the
                    // current culture, and the Kind is whatever the parser assigns.
                    return DateTime.Parse(sysTime);
                }
                else
                {
                    DateTime dt = DateTime.Parse(sysTime.Substring(0, len - 1));

                    // Only "z" or "Z" (the comparison ignores case) relabels the result as UTC
                    // without shifting its clock value; any other trailing letter is dropped and
                    // the time is returned with the Kind the parser gave it.
                    if (string.Compare(zone, "z", true) == 0)
                    {
                        return DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                    }
                    else
                    {
                        return dt;
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures are logged as warnings rather than errors and end in a null
                // result.
                log.WARNING(ex);
            }

            return null;
        }

        /// <summary>
        /// Overload without a logger; it passes null to ATLogVerifier.Verify in the main overload.
        /// </summary>
        public static DateTime? ConvertSysTime(string sysTime)
        {
            return ConvertSysTime(sysTime, null);
        }

        /// <summary>
        /// Only Sensitivity.Private counts as private; Normal, Personal, Confidential and null all
        /// return false.
        /// </summary>
        public static bool IsSensitivityPrivate(Sensitivity? a_sensitivityVal)
        {
            if (a_sensitivityVal.HasValue == false)
            {
                return false;
            }

            if (a_sensitivityVal.HasValue == false)
            {
                return false;
            }

            Sensitivity val = a_sensitivityVal.Value;

            if (Sensitivity.Private == val)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null Graph weekday gives a_default, Sunday unless the caller supplies another day.
        /// </summary>
        public static DayOfWeek ConvertToSystemDayOfWeek(Microsoft.Graph.DayOfWeek? a_graphDayOfWeek, DayOfWeek a_default = DayOfWeek.Sunday)
        {
            if (a_graphDayOfWeek.HasValue == false)
            {
                return a_default;
            }

            return ConvertToSystemDayOfWeek(a_graphDayOfWeek.Value, a_default);
        }

        /// <summary>
        /// Maps each Graph weekday one-to-one onto System.DayOfWeek; a value outside the seven days
        /// returns a_default.
        /// </summary>
        public static DayOfWeek ConvertToSystemDayOfWeek(Microsoft.Graph.DayOfWeek a_graphDayOfWeek, DayOfWeek a_default = DayOfWeek.Sunday)
        {
            switch (a_graphDayOfWeek)
            {
                case Microsoft.Graph.DayOfWeek.Sunday: return DayOfWeek.Sunday;
                case Microsoft.Graph.DayOfWeek.Monday: return DayOfWeek.Monday;
                case Microsoft.Graph.DayOfWeek.Tuesday: return DayOfWeek.Tuesday;
                case Microsoft.Graph.DayOfWeek.Wednesday: return DayOfWeek.Wednesday;
                case Microsoft.Graph.DayOfWeek.Thursday: return DayOfWeek.Thursday;
                case Microsoft.Graph.DayOfWeek.Friday: return DayOfWeek.Friday;
                case Microsoft.Graph.DayOfWeek.Saturday: return DayOfWeek.Saturday;
                default: break;
            }

            return a_default;
        }

        /// <summary>
        /// Maps a single Graph weekday to its flag in DayOfWeekMask, so several days can be
        /// combined with bitwise OR.
        /// </summary>
        public static DayOfWeekMask ConvertToDayOfWeekMask(Microsoft.Graph.DayOfWeek a_graphDayOfWeek, DayOfWeekMask a_default = DayOfWeekMask.None)
        {
            switch (a_graphDayOfWeek)
            {
                case Microsoft.Graph.DayOfWeek.Sunday: return DayOfWeekMask.Sunday;
                case Microsoft.Graph.DayOfWeek.Monday: return DayOfWeekMask.Monday;
                case Microsoft.Graph.DayOfWeek.Tuesday: return DayOfWeekMask.Tuesday;
                case Microsoft.Graph.DayOfWeek.Wednesday: return DayOfWeekMask.Wednesday;
                case Microsoft.Graph.DayOfWeek.Thursday: return DayOfWeekMask.Thursday;
                case Microsoft.Graph.DayOfWeek.Friday: return DayOfWeekMask.Friday;
                case Microsoft.Graph.DayOfWeek.Saturday: return DayOfWeekMask.Saturday;
                default: break;
            }

            return a_default;
        }

        /// <summary>
        /// ORs the flag of each listed day into one mask, so Monday and Wednesday give Monday |
        /// Wednesday; a null or empty list gives None, and a repeated day changes nothing because
        /// OR is idempotent.
        /// </summary>
        public static DayOfWeekMask ConvertToDayOfWeekMask(IEnumerable<Microsoft.Graph.DayOfWeek> a_graphDaysOfWeek)
        {
            DayOfWeekMask mask = DayOfWeekMask.None;
            if (a_graphDaysOfWeek != null)
            {
                foreach (Microsoft.Graph.DayOfWeek day in a_graphDaysOfWeek)
                {
                    mask |= ConvertToDayOfWeekMask(day);
                }
            }

            return mask;
        }

        /// <summary>
        /// Maps Graph's monthly week position (First through Fourth, or Last) onto the recurrence
        /// occurrence enum; null or an unlisted value gives a_default.
        /// </summary>
        public static DayOfWeekInMonthOccurrence_t ConvertWeekIndex(WeekIndex? a_index, DayOfWeekInMonthOccurrence_t a_default = DayOfWeekInMonthOccurrence_t.Undefined)
        {
            if (a_index.HasValue)
            {
                switch (a_index.Value)
                {
                    case WeekIndex.First: return DayOfWeekInMonthOccurrence_t.First;
                    case WeekIndex.Second: return DayOfWeekInMonthOccurrence_t.Second;
                    case WeekIndex.Third: return DayOfWeekInMonthOccurrence_t.Third;
                    case WeekIndex.Fourth: return DayOfWeekInMonthOccurrence_t.Fourth;
                    case WeekIndex.Last: return DayOfWeekInMonthOccurrence_t.Last;
                    default: break;
                }
            }

            return a_default;
        }

        /// <summary>
        /// Builds a date at midnight with DateTimeKind.Unspecified from the Graph year, month and
        /// day; a null date returns a_default.
        /// </summary>
        public static DateTime ConvertDate(Microsoft.Graph.Date a_graphDate, DateTime a_default = default(DateTime))
        {
            Microsoft.Graph.Date graphDate = a_graphDate;
            if (graphDate == null)
            {
                return a_default;
            }

            // There is no try block here, so a component that the DateTime constructor rejects
            // raises ArgumentOutOfRangeException to the caller.
            DateTime dt = new DateTime(graphDate.Year, graphDate.Month, graphDate.Day);
            return dt;
        }

        /// <summary>
        /// Converts a Graph date-time and zone pair to a UTC DateTime; a null object, empty text or
        /// unparsable text all give default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertToDateTimeUTC(DateTimeTimeZone a_dateTimeTimeZone, bool? a_isAllDay)
        {
            if (a_dateTimeTimeZone == null)
            {
                return default(DateTime);
            }

            if (string.IsNullOrEmpty(a_dateTimeTimeZone.DateTime))
            {
                return default(DateTime);
            }

            try
            {
                string zone = a_dateTimeTimeZone.TimeZone;
                if(string.IsNullOrEmpty(zone))
                {
                    // Normalises a null zone to an empty string so the UTC comparison below works
                    // on a plain value.
                    zone = "";
                }

#pragma warning disable CA1416 // Validate platform compatibility
                if (DateTime.TryParse(a_dateTimeTimeZone.DateTime, out DateTime result))
                {
                    // A value the parser already marked as UTC is returned unchanged.
                    if(result.Kind == DateTimeKind.Utc)
                    {
                        return result;
                    }
                    else if (string.Compare(zone, "UTC", true) == 0)
                    {
                        // When the zone name is UTC in any letter case, the parsed clock value is
                        // already UTC, so only its Kind is changed and no shift is applied.
                        return DateTime.SpecifyKind(result, DateTimeKind.Utc);
                    }

                    // Any other zone name is not applied: ToUniversalTime treats an Unspecified
                    // value as the machine's local time, so a time stamped for another zone is
                    // converted with the local offset.
                    return result.ToUniversalTime();
                }
#pragma warning restore CA1416 // Validate platform compatibility
            }
            catch (Exception)
            {
            }

            return default(DateTime);
        }

        /// <summary>
        /// Converts a Graph date-time and zone pair to UTC, with all-day events handled separately;
        /// parse failure or a null object gives default(DateTime).
        /// </summary>
        public static DateTime ConvertToDateTimeUTCOldVersion(DateTimeTimeZone a_dateTimeTimeZone, bool? a_isAllDay)
        {
            if (a_dateTimeTimeZone == null)
            {
                return default(DateTime);
            }

#pragma warning disable CA1416
            if (a_dateTimeTimeZone.DateTime != null  && DateTime.TryParse(a_dateTimeTimeZone.DateTime, out DateTime dt))
            {
                // For all-day events the zone is ignored and the value is converted from the
                // machine's local time with ToUniversalTime.
                if(a_isAllDay.HasValue && a_isAllDay.Value)
                {
                    return dt.ToUniversalTime();
                }
                else
                {
                    string str = a_dateTimeTimeZone.TimeZone;
                    // The UTC check here is an exact, case-sensitive match, so "utc" falls to the
                    // local-time conversion below.
                    if(str == "UTC")
                    {
                        return DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                    }
                    else
                    {
                        return dt.ToUniversalTime();
                    }
                }
            }
#pragma warning restore CA1416
            return default(DateTime);
        }

        /// <summary>
        /// Drops the offset and returns the clock time it was recorded in, with
        /// DateTimeKind.Unspecified; null gives default(DateTime).
        /// </summary>
        protected static DateTime ParseDateTimeOffsetToDateTime(DateTimeOffset? a_dateTimeOffset)
        {
            if(a_dateTimeOffset.HasValue == false)
            {
                return default(DateTime);
            }

            return a_dateTimeOffset.Value.DateTime;
        }

        /// <summary>
        /// Turns the nullable cancelled flag into an integer: true gives 4, while false or null
        /// give 0.
        /// </summary>
        protected static int GetIsCancelled(bool? refIsCancelled)
        {
            if(refIsCancelled.HasValue == false)
            {
                return 0;
            }

            if(refIsCancelled.Value)
            {
                return 4;
            }

            return 0;
        }

        #endregion
    }
}
