/*
 * Formats DateTime values as short text relative to the current day. The binding entry point reads
 * a format name and an optional time zone from the converter parameter, converts the value to
 * local time and dispatches to one of the static formatters. Those formatters are also public, so
 * other converters can call them directly. Relative wording comes from comparing calendar dates
 * with DateTime.Now.Date, so a result changes when the local day changes. The words themselves
 * come from localized resources and the current culture.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
    public sealed class XPDateTimeToDisplayStringConverter : IValueConverter
    {
        /// <summary>
        /// Default format name, chosen when the parameter is missing or blank; it has no case of
        /// its own and is handled by the switch's default branch.
        /// </summary>
        public const string OptimizedDate = "OptimizedDate";

        /// <summary>
        /// returns if date is today, yesterday, weekday, otherwise returns long date string
        /// </summary>
        public const string OptimizedDateLong = "OptimizedDateLong";

        /// <summary>
        /// returns long date formats
        /// </summary>
        public const string DateLong = "DateLong";

        /// <summary>
        /// returns long date formats
        /// </summary>
        public const string DateLongWithoutWeekday = "DateLongWithoutWeekday";

        /// <summary>
        /// Only the culture's short time.
        /// </summary>
        public const string TimeOnly = "TimeOnly";

        /// <summary>
        /// Like the default, but shows the today text instead of the time for today's values.
        /// </summary>
        public const string DoNotGetTimeForToday = "DoNotGetTimeForToday";

        /// <summary>
        /// Weighted toward upcoming days: weekday names for the next few days, short dates
        /// otherwise.
        /// </summary>
        public const string OptimizedDateOnlyFuture = "OptimizedDateOnlyFuture";

        /// <summary>
        /// "ddd. dd.MM.yyyy"
        /// </summary>
        public const string AbbreviatedDayNameShortDate = "AbbreviatedDayNameShortDate";

        /// <summary>
        /// Custom format pattern for the culture's full weekday name.
        /// </summary>
        private const string WeekdayNameFormatString = "dddd";

        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Non-DateTime values, including null, show as an empty string rather than being
            // passed through.
            return a_value is DateTime ?
                Convert((DateTime)a_value, GetParameterType(a_parameter, out var timeZone), timeZone)
                : string.Empty;
        }

        public static string Convert(DateTime a_dateTime, string a_parameter, TimeZoneInfo a_timeZoneInfo)
        {
            string returnValue;
            DateTime localDateTime = ConvertToLocalDateTime(a_dateTime, a_timeZoneInfo);

            // Format names not listed here, OptimizedDate among them, fall to the default relative
            // format, which shows the time for today.
            switch (a_parameter)
            {
                case TimeOnly:
                    returnValue = GetTimeString(localDateTime);
                    break;

                case OptimizedDateLong:
                    returnValue = GetLongDateString(localDateTime, false);
                    break;

                case DateLong:
                    returnValue = GetDateLongString(localDateTime);
                    break;

                case DateLongWithoutWeekday:
                    returnValue = GetDayMonthYearString(localDateTime, CultureInfo.CurrentCulture);
                    break;

                case DoNotGetTimeForToday:
                    returnValue = GetDateString(localDateTime, false);
                    break;

                case OptimizedDateOnlyFuture:
                    returnValue = GetDateOptimizedFutureString(ConvertToLocalDateTime(a_dateTime, a_timeZoneInfo));
                    break;

                case AbbreviatedDayNameShortDate:
                    returnValue = GetAbbreviatedDayNameShortDatestring(localDateTime);
                    break;

                default:
                    returnValue = GetDateString(localDateTime, true);
                    break;
            }

            return returnValue;
        }

        private static string GetParameterType(object a_parameter , out TimeZoneInfo a_timeZoneInfo)
        {
            var localParameter = a_parameter;

            // An object array carries the format name in slot 0 and an optional TimeZoneInfo in
            // slot 1; an empty array leaves the name null, which becomes OptimizedDate below. Any
            // other parameter object is used through its ToString.
            if (a_parameter is object[] parameters)
            {
                localParameter = parameters.Length > 0 ? parameters[0] : null;

                if (parameters.Length >= 2 && parameters[1] is TimeZoneInfo info)
                {
                    a_timeZoneInfo = info;
                }
                else
                {
                    a_timeZoneInfo = null;
                }
            }
            else
            {
                a_timeZoneInfo = null;
            }

            var type = localParameter != null ? localParameter.ToString() : string.Empty;

            return string.IsNullOrWhiteSpace(type) ? OptimizedDate : type;
        }

        public static string GetLocalDateString(DateTime a_dateTime, TimeZoneInfo a_timeZoneInfo, bool a_getTimeForToday = true)
        {
            return GetDateString(ConvertToLocalDateTime(a_dateTime, a_timeZoneInfo), a_getTimeForToday);
        }

        public static string GetLocalLongDateString(DateTime a_dateTime, TimeZoneInfo a_timeZoneInfo)
        {
            return GetLongDateString(ConvertToLocalDateTime(a_dateTime, a_timeZoneInfo));
        }

        public static string GetLocalTimeStringIfNotToday(DateTime a_dateTime, TimeZoneInfo a_timeZoneInfo)
        {
            var localTime = ConvertToLocalDateTime(a_dateTime, a_timeZoneInfo);

            return IsToday(localTime) ? string.Empty : GetTimeString(localTime);
        }

        public static string GetDateString(DateTime a_dateTime, bool a_getTimeForToday = true)
        {
            // Both sides are cut to dates, so TotalDays is a whole number: 0 for today, 1 for
            // yesterday, -1 for tomorrow.
            TimeSpan diff = DateTime.Now.Date - a_dateTime.Date;

            if (diff.TotalDays < 0) // in the future
            {
                if (diff.TotalDays < -1) // two days or more into the future
                {
                    return a_dateTime.ToLongDateString();
                }

                //tomorrow
                return ResX.Ids_Tomorrow;
            }
            else
            {
                if (diff.TotalDays < 1)
                {
                    if (a_getTimeForToday)
                    {
                        return GetTimeString(a_dateTime);
                    }

                    return ResX.Ids_Today;
                }

                if (diff.TotalDays < 2)
                {
                    return ResX.Ids_Yesterday;
                }

                // Two to four days back gives the weekday name. For example, a value from three
                // days ago shows that day's name, while one from five days back switches to the
                // short date.
                if (diff.TotalDays < 5)
                {
                    return GetWeekDayName(a_dateTime);
                }

                return a_dateTime.ToShortDateString();
            }
        }

        public static string GetDateOptimizedFutureString(DateTime a_dateTime)
        {
            TimeSpan diff = DateTime.Now.Date - a_dateTime.Date;

            if (diff.TotalDays < 0) // in the future
            {
                // Here two to four days ahead give the weekday name and five or more the short
                // date, whereas GetDateString gives the long date to anything past tomorrow.
                if (diff.TotalDays < -4) // five days or more into the future
                {
                    return a_dateTime.ToShortDateString();
                }

                if (diff.TotalDays < -1) // two days or more into the future
                {
                    return GetWeekDayName(a_dateTime);
                }

                //tomorrow
                return ResX.Ids_Tomorrow;
            }
            else
            {
                if (diff.TotalDays < 1)
                {
                    return ResX.Ids_Today;
                }

                // Every day before today shows the short date, with no yesterday text.
                return a_dateTime.ToShortDateString();
            }
        }

        public static string GetLongDateString(DateTime a_dateTime, bool a_getTimeForToday = true, bool a_addAbbreviatedDayName=false)
        {
            TimeSpan diff = DateTime.Now.Date - a_dateTime.Date;

            // This method has no future branch: a negative difference also lands here, so
            // tomorrow's values show as a time or as the today text.
            if (diff.TotalDays < 1)
            {
                if (a_getTimeForToday)
                {
                    return GetTimeString(a_dateTime);
                }

                return ResX.Ids_Today;
            }

            if (diff.TotalDays < 2)
            {
                return ResX.Ids_Yesterday;
            }

            if (diff.TotalDays < 5)
            {
                return GetWeekDayName(a_dateTime);
            }

            // Beyond four days the result is either the abbreviated-day form or the culture
            // pattern from GetDayMonthYearPattern.
            return (a_addAbbreviatedDayName)
                ? GetAbbreviatedDayNameShortDatestring(a_dateTime)
                : GetDayMonthYearString(a_dateTime, CultureInfo.CurrentCulture);
        }

        private static string GetAbbreviatedDayNameShortDatestring(DateTime a_dateTime)
        {
            // Gives the abbreviated weekday name, a literal dot, a space and the short date, all
            // in the current culture.
            return $"{a_dateTime:ddd}. {a_dateTime.ToShortDateString()}";
        }

        /// <summary>
        ///   converts to local dateTime
        /// </summary>
        /// <returns> local date Time</returns>
        public static DateTime ConvertToLocalDateTime(DateTime a_dateTime , TimeZoneInfo a_timeZoneInfo = null)
        {
            // Local values are kept as they are. Otherwise, without a zone, ToLocalTime treats an
            // Unspecified value as UTC and converts it to the machine's zone. With a zone,
            // ConvertTimeFromUtc likewise treats the value as UTC and converts it to that zone.
            return a_dateTime.Kind == DateTimeKind.Local 
                ? a_dateTime 
                : a_timeZoneInfo == null 
                    ? a_dateTime.ToLocalTime() 
                    : TimeZoneInfo.ConvertTimeFromUtc(a_dateTime, a_timeZoneInfo);
        }

        /// <summary>
        /// Also true for any future date, since its day difference is negative, so
        /// GetLocalTimeStringIfNotToday returns empty text for those as well.
        /// </summary>
        private static bool IsToday(DateTime a_dateTime)
        {
            var diff = DateTime.Now.Date - a_dateTime.Date;

            return diff.TotalDays < 1;
        }

        public static string GetTimeString(DateTime a_dateTime)
        {
            return a_dateTime.ToShortTimeString();
        }

        private static string GetDayMonthYearString(DateTime a_dateTime, CultureInfo a_cultureInfo)
        {
            return a_dateTime.ToString(GetDayMonthYearPattern(a_cultureInfo));
        }

        private static string GetDateLongString(DateTime a_dateTime)
        {
            return a_dateTime.ToLongDateString();
        }

        private static string GetDayMonthYearPattern(CultureInfo a_cultureInfo)
        {
            // Only the language part of the culture is checked. English and French put the day
            // first without a dot, Italian puts the month first, and every other language gets the
            // day followed by a dot. For the fifth of a month, "d. MMMM yyyy" gives "5. " followed
            // by the month name and the year.
            switch (a_cultureInfo.TwoLetterISOLanguageName)
            {
                case "en":
                    return "d MMMM yyyy";

                case "fr":
                    return "d MMMM yyyy";

                case "it":
                    return "MMMM d, yyyy";

                default:
                    // de          
                    return "d. MMMM yyyy";
            }
        }

        private static string GetWeekDayName(DateTime a_dateTime)
        {
            return a_dateTime.ToString(WeekdayNameFormatString);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
