/*
 * Extension methods read appointment, recipient and recurrence data from the Outlook object model
 * and convert it into the calendar database's types. Most of them catch and log failures, so
 * callers get null, false, 0 or a default value instead of an exception. Clip times are read in
 * two layers. The UTC readers fetch raw properties through a PropertyAccessor, and the local
 * readers combine those values with the start or end time zone ID and convert them through
 * TimeZoneInfo. Time zone, accessor and address entry objects are passed to ReleaseSafe after
 * their values are read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.XpSyncOutlookOM.CalendarListing
{
    public static class OMAppointmentLoaderExtensions
    {
        /// <summary>
        /// GetRecipientFlagsSafe reads this property as an int; a value of any other type makes the
        /// cast throw, which is logged and yields 0.
        /// </summary>
        public const string TagRecipientFlags = "http://schemas.microsoft.com/mapi/proptag/0x5FFD0003";

        /// <summary>
        /// GetClipEndUtc and GetClipStartUtc read these two properties as DateTime values and treat
        /// them as UTC.
        /// </summary>
        public const string PidLidClipEndUtc = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82360040";
        public const string PidLidClipStartUtc = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82350040";

        public static List<CalendarMessageRecipient> GetMemberListSafe(this AppointmentItem appointmentItem)
        {
            if (appointmentItem == null) return null;
            try
            {
                var requiredAttendees = appointmentItem.RequiredAttendees;
                var optionalAttendees = appointmentItem.OptionalAttendees;
                // A member list is built only when there are optional attendees, or required
                // attendees other than exactly the organizer string. For example, a meeting whose
                // RequiredAttendees equals Organizer and that has no optional attendees yields
                // null, as does one with no attendees.
                if ((!string.IsNullOrEmpty(requiredAttendees) && requiredAttendees != appointmentItem.Organizer) ||
                    !string.IsNullOrEmpty(optionalAttendees))
                {
                    return OMRecurrencePatternConverter.GetMembersList(appointmentItem);
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        public static string GetStartTimeZoneId(this AppointmentItem a_Appointment)
        {
            if (a_Appointment == null) return null;

            try
            {
                var timeZone = a_Appointment.StartTimeZone;

                if (timeZone != null)
                {
                    // The UTC zone is reported as null, so GetClipStartLocal returns the clip
                    // start unchanged instead of converting it.
                    if (timeZone.ID.Equals("tzone://Microsoft/Utc"))
                    {
                        timeZone.ReleaseSafe();
                        return null;
                    }

                    var tzId = timeZone.ID;
                    timeZone.ReleaseSafe();
                    return tzId;
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
                return null;
            }
        }

        public static DateTime? GetClipStartLocal(this AppointmentItem appointment)
        {
            if (appointment == null)
                return null;

            try
            {
                var clipStartUtc = appointment.GetClipStartUtc();
                if (!clipStartUtc.HasValue)
                    return null;

                // This ID is passed to FindSystemTimeZoneById, so it must be a system time zone
                // ID; an unknown ID throws, which is logged as a warning and yields null rather
                // than the UTC value.
                var tzId = appointment.GetStartTimeZoneId();
                if (string.IsNullOrEmpty(tzId))
                    return clipStartUtc;

                var tz = TimeZoneInfo.FindSystemTimeZoneById(tzId);
                if (tz == null)
                    return clipStartUtc;

                // Example: a clip start of 08:00 UTC in a zone at UTC+2 with no daylight offset
                // gives 10:00.
                return TimeZoneInfo.ConvertTimeFromUtc(clipStartUtc.Value, tz);
            }
            catch (Exception exception)
            {
                Logger.WARNING(exception);
            }
            return null;
        }

        public static DateTime? GetClipEndLocal(this AppointmentItem appointment)
        {
            if (appointment == null)
                return null;

            try
            {
                var clipEndUtc = appointment.GetClipEndUtc();
                if (!clipEndUtc.HasValue)
                    return null;

                // The end time zone is used here, and it can differ from the start zone of the
                // same appointment.
                var tzId = appointment.GetEndTimeZoneId();
                if (string.IsNullOrEmpty(tzId))
                    return clipEndUtc;

                var tz = TimeZoneInfo.FindSystemTimeZoneById(tzId);
                if (tz == null)
                    return clipEndUtc;

                return TimeZoneInfo.ConvertTimeFromUtc(clipEndUtc.Value, tz);
            }
            catch (Exception exception)
            {
                Logger.WARNING(exception);
            }
            return null;
        }

        public static string GetEndTimeZoneId(this AppointmentItem a_Appointment)
        {
            if (a_Appointment == null)
                return null;

            // EndTimeZone is read before the try, so a failure here reaches the caller;
            // GetClipEndLocal catches it there.
            var timeZone = a_Appointment.EndTimeZone;
            if (timeZone == null)
                return null;
            try
            {
                var tzId = timeZone.ID;
                timeZone.ReleaseSafe();
                return tzId;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        public static DateTime? GetClipEndUtc(this AppointmentItem appointment)
        {
            if (appointment == null)
                return null;

            try
            {
                var accessor = appointment.PropertyAccessor;
                if (accessor == null)
                    return null;

                // The unboxing cast needs the property to hold a DateTime; a missing property or a
                // value of another type throws and leads to null after a warning.
                var clipEndUtc = (DateTime) accessor.GetProperty(PidLidClipEndUtc);
                accessor.ReleaseSafe();
                return clipEndUtc;
            }
            catch (Exception exception)
            {
                Logger.WARNING(exception);
            }
            return null;
        }

        public static DateTime? GetClipStartUtc(this AppointmentItem appointment)
        {
            if (appointment == null)
                return null;

            try
            {
                var accessor = appointment.PropertyAccessor;
                if (accessor == null)
                    return null;

                var clipStartUtc = (DateTime) accessor.GetProperty(PidLidClipStartUtc);
                accessor.ReleaseSafe();
                return clipStartUtc;
            }
            catch (Exception exception)
            {
                Logger.WARNING(exception);
            }
            return null;
        }

        public static bool IsDistributionList(this Recipient recipient)
        {
            // With no parser, only the entry type is tested and the distribution list is never
            // opened.
            return GetDistributionListSafe(recipient, null);
        }

        /// <summary>
        /// Returns true exactly when the recipient's address entry is an Exchange distribution
        /// list. A parser, if given, runs on the opened list, and neither its return value nor any
        /// exception it throws changes the result.
        /// </summary>
        public static bool GetDistributionListSafe(this Recipient recipient, Func<ExchangeDistributionList, bool> a_fnListParser)
        {
            if (recipient == null) return false;
            try
            {
                var addressEntry = recipient.AddressEntry;
                if (addressEntry == null) return false;

                const OlAddressEntryUserType distListType = Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeDistributionListAddressEntry;
                if (distListType == addressEntry.AddressEntryUserType)
                {
                    if (a_fnListParser != null)
                    {
                        var distList = addressEntry.GetExchangeDistributionList();
                        if (distList != null)
                        {
                            try
                            {
                                a_fnListParser(distList);
                            }
                            catch (Exception e)
                            {
                                Logger.ERROR(e);
                            }
                        }
                        distList.ReleaseSafe();   
                    }
                    addressEntry.ReleaseSafe();
                    return true;
                }
                addressEntry.ReleaseSafe();
                return false;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }


        public static int GetRecipientFlagsSafe(this Recipient recipient)
        {
            if (recipient == null)
                return 0;
            try
            {
                var accessor = recipient.PropertyAccessor;
                if (accessor == null)
                    return 0;

                // A result of 0 covers both a stored flags value of zero and any failure to read
                // it.
                var flags = (int) accessor.GetProperty(TagRecipientFlags);
                accessor.ReleaseSafe();
                return flags;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return 0;
        }

        /// <summary>
        /// Null patterns and unmapped Outlook types both map to No_Recurrence. Unmapped types are also
        /// logged.
        /// </summary>
        public static RecurrenceType_t GetRecurrenceType(this RecurrencePattern pattern)
        {
            if (pattern == null)
                return RecurrenceType_t.No_Recurrence;

            var type = pattern.RecurrenceType;
            switch (type)
            {
                case OlRecurrenceType.olRecursDaily:
                    // Daily patterns are split by DayOfWeekMask. Exactly Monday to Friday means
                    // every working day, an empty mask means every nth day, and any other mask,
                    // such as Monday plus Wednesday, is treated as a weekly pattern on those days.
                    if (pattern.DayOfWeekMask == OMWorkday)
                        return RecurrenceType_t.Repeat_every_workingday;
                    if( pattern.DayOfWeekMask == 0 )
                        return RecurrenceType_t.Repeat_every_nth_day;
                    if (pattern.DayOfWeekMask != 0)
                        return RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
                    break;
                case OlRecurrenceType.olRecursWeekly:
                    return RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week;
                case OlRecurrenceType.olRecursMonthly:
                    return RecurrenceType_t.Repeat_on_DayOfMonth_of_every_nth_month;
                case OlRecurrenceType.olRecursMonthNth:
                    return RecurrenceType_t.Repeat_on_mth_DayOfWeek_of_every_nth_month;
                case OlRecurrenceType.olRecursYearly:
                    return RecurrenceType_t.Repeat_on_DayOfMonth_of_Month_every_nth_year;
                case OlRecurrenceType.olRecursYearNth:
                    return RecurrenceType_t.Repeat_on_mth_DayOfWeek_in_Month_every_nth_year;
            }
            // Pattern kinds that have no case above fall through to this warning.
            Logger.WARNING($"Recurrence pattern '{type}' not supported.");
            return RecurrenceType_t.No_Recurrence;
        }

        public static RecurrenceEndKind_t GetRecurrenceEndKind(this RecurrencePattern pattern)
        {
            if (pattern == null)
                return RecurrenceEndKind_t.NoEndDate;

            try
            {
                // Any pattern that has an end is reported as ending after a number of occurrences;
                // if reading Occurrences throws, the catch returns NoEndDate.
                if (pattern.NoEndDate)
                    return RecurrenceEndKind_t.NoEndDate;

                var occurrences = pattern.Occurrences;
                return RecurrenceEndKind_t.EndAfterOccurrences;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return RecurrenceEndKind_t.NoEndDate;   // Default value of Microsoft Outlook Calendar.
        }

        public static RecurrencePatternBlob_t? GetRecurrencePatternBlobSafe(this RecurrencePattern a_Pattern, string timeZoneId)
        {
            if (a_Pattern == null)
                return null;
            try
            {
                // Conversion errors are logged as warnings and turned into null.
                return OMRecurrencePatternConverter.GetRecurrencePatternBlob(a_Pattern, timeZoneId);
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return null;
        }

        public static DayOfWeek GetFirstDayOfWeek(this RecurrencePattern pattern)
        {
            // The pattern is not consulted; the current UI culture decides, for example Sunday for
            // en-US and Monday for de-DE.
            return CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
        }

        /// <summary>
        /// Always UNKNOWN, whatever the pattern.
        /// </summary>
        public static CalendarType_t GetCalendarType(this RecurrencePattern pattern)
        {
            return CalendarType_t.UNKNOWN;
        }

        /// <summary>
        /// GetRecurrenceType compares this value for equality with DayOfWeekMask, so a mask that
        /// adds Saturday to these five days no longer counts as every working day.
        /// </summary>
        public const OlDaysOfWeek OMWorkday = OlDaysOfWeek.olMonday | OlDaysOfWeek.olTuesday | OlDaysOfWeek.olWednesday | OlDaysOfWeek.olThursday | OlDaysOfWeek.olFriday;

        /// <summary>
        /// Sends this class's logging to the shared Log.Write sink.
        /// </summary>
        private static IATLog Logger => Log.Write;
    }
}
