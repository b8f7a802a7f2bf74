/*
 * Holds the static mapping helpers shared by the EWS calendar converters, which inherit from this
 * class and call them unqualified. They translate EWS enums into the calendar model's types:
 * response type, free/busy status, sensitivity, day of week and week index. They also join
 * categories, read GUID extended properties and strip the time from dates. Most of them return a
 * neutral value for null or unlisted input, such as None, Free, false, Undefined, an empty ATGuid
 * or a default the caller gives, instead of throwing, so one odd field does not abort a
 * conversion.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.EWS;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSCalendarConverterFunctions
    {

        /// <summary>
        /// Convert a EWSResponseStatus to Atlas eCalendarResponseStatus enum
        /// </summary>
        /// <param name="a_responseStatus"></param>
        /// <returns></returns>
        public static eCalendarResponseState ConvertResponseStatus(MeetingResponseType? a_responseStatus)
        {
            // A null response type maps to None, and any other value is handed to
            // ConvertResponseType.
            if (a_responseStatus == null)
                return eCalendarResponseState.None;

            return ConvertResponseType(a_responseStatus);
        }

        /// <summary>
        /// Convert a EWSResponseStatus to Atlas eCalendarResponseStatus enum
        /// </summary>
        /// <param name="a_responseTypeValue"></param>
        /// <returns></returns>
        public static eCalendarResponseState ConvertResponseType(MeetingResponseType? a_responseTypeValue)
        {
            MeetingResponseType? responseStatus = a_responseTypeValue;

            if (responseStatus == null)
                return eCalendarResponseState.None;

            if (responseStatus == null)
                return eCalendarResponseState.None;

            // Each listed EWS response maps to its matching state. Organizer becomes Organized,
            // which ConvertAppointment checks to decide whether to add the organizer as a
            // recipient. Unknown and any other value fall to None.
            switch ((MeetingResponseType)responseStatus)
            {
                case MeetingResponseType.Organizer:
                    return eCalendarResponseState.Organized;
                case MeetingResponseType.Tentative:
                    return eCalendarResponseState.Tentative;
                case MeetingResponseType.Accept:
                    return eCalendarResponseState.Accepted;
                case MeetingResponseType.Decline:
                    return eCalendarResponseState.Declined;
                case MeetingResponseType.NoResponseReceived:
                    return eCalendarResponseState.NotResponded;
                default:
                    return eCalendarResponseState.None;
            }
        }
        /// <summary>
        /// Convert a EWSBusyStatus to Atlas eCalendarBusyState enum
        /// </summary>
        /// <param name="a_freeBusyStatus"></param>
        /// <returns></returns>
        public static eCalendarBusyState ConvertBusyState(LegacyFreeBusyStatus? a_freeBusyStatus)
        {
            // Null means no status and is reported as Free. Any other value is unwrapped and
            // passed to the non-nullable overload.
            if (a_freeBusyStatus == null)
                return eCalendarBusyState.Free;

            if (a_freeBusyStatus == null)
                return eCalendarBusyState.Free;

            return ConvertBusyState((LegacyFreeBusyStatus)a_freeBusyStatus);
        }

        /// <summary>
        /// Free is also the answer for any unlisted status, so Free means both free and unknown.
        /// </summary>
        public static eCalendarBusyState ConvertBusyState(LegacyFreeBusyStatus a_freeBusyStatus)
        {
            // NoData gives Free just as Free does, so the result cannot show that no data was
            // available.
            switch (a_freeBusyStatus)
            {
                case LegacyFreeBusyStatus.Tentative:
                    return eCalendarBusyState.Tentative;
                case LegacyFreeBusyStatus.Busy:
                    return eCalendarBusyState.Busy;
                case LegacyFreeBusyStatus.OOF:
                    return eCalendarBusyState.OutOfOffice;
                case LegacyFreeBusyStatus.WorkingElsewhere:
                    return eCalendarBusyState.WorkingElsewhere;
                default:
                    return eCalendarBusyState.Free;
            }
        }

        /// <summary>
        /// Convert a list of EWS Categories to a simple concatenated representation
        /// </summary>
        /// <param name="a_categories"></param>
        /// <returns></returns>
        public static string ConvertCategories(IEnumerable<string> a_categories)
        {
            // A null collection gives null. Otherwise the categories are joined with ';', so
            // ["Red","Blue"] becomes "Red;Blue" and an empty collection gives an empty string. An
            // exception while enumerating is swallowed and also gives null.
            if (a_categories == null)
                return null;
            try
            {
                return (a_categories != null) ? string.Join(";", a_categories) : "";
            }
            catch { }

            return null;
        }

        #region Internal Functions

        /// <summary>
        /// Converts an Exchange web service property to ATGuid.
        /// </summary>
        /// <param name="a_msAppointment">
        /// Exchange web service appointment
        /// </param>
        /// <param name="a_id">
        /// The id.
        /// </param>
        /// <returns>
        /// An ATGuid that represents the Exchange web service property
        /// </returns>
        public static ATGuid ConvertExtendedProperty(
            Item a_msAppointment, string a_id, IATLog a_logger)
        {
            // A null item or an empty property name gives an empty ATGuid without touching the EWS
            // object.
            if (a_msAppointment == null)
                return ATGuid.EmptyGuid();

            if (string.IsNullOrEmpty(a_id))
                return ATGuid.EmptyGuid();

            string value;
            ATGuid id = ATGuid.EmptyGuid();
            try
            {
                // The named string extended property is read through EWSExtendedPropertyConverter.
                // A missing or empty value, text that ATGuid.TryParse rejects, and any exception
                // all end as an empty ATGuid, so callers cannot tell an absent property from a
                // malformed one.
                value = EWSExtendedPropertyConverter.GetExtendedStringPropertyTemplate(a_msAppointment, a_id);

                if (string.IsNullOrEmpty(value))
                    return ATGuid.EmptyGuid();

                // TryParse fills id by reference and returns true on success.
                if (ATGuid.TryParse(value, ref id))
                    return id;
            }
            catch
            {
            }
            return ATGuid.EmptyGuid();
        }

        public static ATGuid ConvertExtendedProperty(Item a_msAppointment, string a_id)
        {
            return ConvertExtendedProperty(a_msAppointment, a_id, null);
        }


        public static bool IsSensitivityPrivate(Sensitivity? a_sensitivityVal)
        {
            // Only Private counts. Normal, Personal and Confidential, as well as null, all give
            // false.
            if (a_sensitivityVal == null)
            return false;

            if (a_sensitivityVal == null)
                return false;

            Sensitivity sensitivityValue = (Sensitivity)a_sensitivityVal;

            if (Sensitivity.Private == sensitivityValue)
                return true;

            return false;
        }

        public static DayOfWeek ConvertToSystemDayOfWeek(DayOfTheWeek? a_ewsDayOfWeek, DayOfWeek a_default = DayOfWeek.Sunday)
        {
            // Null gives the caller's default, which is Sunday unless another day is passed.
            if (a_ewsDayOfWeek == null)
                return a_default;

            return ConvertToSystemDayOfWeek((DayOfTheWeek)a_ewsDayOfWeek, a_default);
        }

        public static DayOfWeek ConvertToSystemDayOfWeek(DayOfTheWeek a_ewsDayOfWeek, DayOfWeek a_default = DayOfWeek.Sunday)
        {
            // The seven named days map one to one. The EWS group values Day, Weekday and
            // WeekendDay fall through to a_default.
            switch (a_ewsDayOfWeek)
            {
                case DayOfTheWeek.Sunday:
                    return DayOfWeek.Sunday;
                case DayOfTheWeek.Monday:
                    return DayOfWeek.Monday;
                case DayOfTheWeek.Tuesday:
                    return DayOfWeek.Tuesday;
                case DayOfTheWeek.Wednesday:
                    return DayOfWeek.Wednesday;
                case DayOfTheWeek.Thursday:
                    return DayOfWeek.Thursday;
                case DayOfTheWeek.Friday:
                    return DayOfWeek.Friday;
                case DayOfTheWeek.Saturday:
                    return DayOfWeek.Saturday;
            }

            return a_default;
        }

        public static DayOfWeekMask ConvertToDayOfWeekMask(DayOfTheWeek a_ewsDayOfWeek, DayOfWeekMask a_default = DayOfWeekMask.None)
        {
            // Each named day maps to its single mask value. Group values give a_default, which is
            // None unless given, so by default they add nothing to a mask.
            switch (a_ewsDayOfWeek)
            {
                case DayOfTheWeek.Sunday:
                    return DayOfWeekMask.Sunday;
                case DayOfTheWeek.Monday:
                    return DayOfWeekMask.Monday;
                case DayOfTheWeek.Tuesday:
                    return DayOfWeekMask.Tuesday;
                case DayOfTheWeek.Wednesday:
                    return DayOfWeekMask.Wednesday;
                case DayOfTheWeek.Thursday:
                    return DayOfWeekMask.Thursday;
                case DayOfTheWeek.Friday:
                    return DayOfWeekMask.Friday;
                case DayOfTheWeek.Saturday:
                    return DayOfWeekMask.Saturday;
            }

            return a_default;
        }

        public static DayOfWeekMask ConvertToDayOfWeekMask(DayOfTheWeekCollection a_ewsDaysOfWeek)
        {
            // The mask starts at None and one value per listed day is OR-ed in, so Monday and
            // Wednesday give Monday|Wednesday. A null collection, or one holding only group
            // values, gives None, and a repeated day leaves the mask unchanged.
            DayOfWeekMask mask = DayOfWeekMask.None;
            if (a_ewsDaysOfWeek != null)
            {
                foreach (DayOfTheWeek day in a_ewsDaysOfWeek)
                {
                    mask |= ConvertToDayOfWeekMask(day);
                }
            }
            return mask;
        }

        public static DayOfWeekInMonthOccurrence_t ConvertWeekIndex(DayOfTheWeekIndex? a_index, DayOfWeekInMonthOccurrence_t a_default = DayOfWeekInMonthOccurrence_t.Undefined)
        {
            // Null or an unlisted index gives a_default, which is Undefined unless given.
            if (a_index != null)
            {
                switch (a_index.Value)
                {
                    case DayOfTheWeekIndex.First:
                        return DayOfWeekInMonthOccurrence_t.First;
                    case DayOfTheWeekIndex.Second:
                        return DayOfWeekInMonthOccurrence_t.Second;
                    case DayOfTheWeekIndex.Third:
                        return DayOfWeekInMonthOccurrence_t.Third;
                    case DayOfTheWeekIndex.Fourth:
                        return DayOfWeekInMonthOccurrence_t.Fourth;
                    case DayOfTheWeekIndex.Last:
                        return DayOfWeekInMonthOccurrence_t.Last;
                }
            }
            return a_default;
        }

        public static DateTime ConvertDate(DateTime a_ewsDate, DateTime a_default = default(DateTime))
        {
            DateTime value = (DateTime)a_ewsDate;
            // Keeps the year, month and day and drops the time of day, so 23:45 becomes midnight
            // of the same day. The result has Kind Unspecified whatever the input Kind, and no
            // zone conversion happens first.
            return new DateTime(value.Year, value.Month, value.Day);
        }

        #endregion Internal Functions
    }
}
