/*
 * Builds the display text for a journal meeting from a multi-binding. The slots are start time,
 * end time and an optional time zone, in that order. The times are first shifted with
 * XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime and then formatted by ConvertTimes.
 * DateTime.MinValue counts as no time in both steps.
 */
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Properties;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to represent a journal time string out of a <see cref="DateTime"/> value.
    /// </summary>
    public class JournalMeetingTimeStringConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            DateTime? startTime = null;
            DateTime? endTime = null;

            // A missing slot or a value that is not a DateTime leaves the time null, so a short or
            // null array is tolerated.
            if (a_values?.Length > 0)
            {
                var timeValue = a_values[0];
                if (timeValue is DateTime time)
                {
                    startTime = time;
                }
            }

            if (a_values?.Length > 1)
            {
                var timeValue = a_values[1];
                if (timeValue is DateTime time)
                {
                    endTime = time;
                }
            }

            if (a_values?.Length > 2)
            {
                // The zone conversion runs only when a TimeZoneInfo is in the third slot. Null or
                // MinValue times are left unconverted.
                if (a_values[2] is TimeZoneInfo timeZone)
                {
                    if (startTime.HasValue && startTime != DateTime.MinValue)
                    {
                        startTime = XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime(startTime.Value, timeZone);
                    }
                    if (endTime.HasValue && endTime != DateTime.MinValue)
                    {
                        endTime = XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime(endTime.Value, timeZone);
                    }
                }
            }

            return ConvertTimes(startTime, endTime);
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            // We need a value.
            return new object[] { DependencyProperty.UnsetValue };
        }

        private string ConvertTimes(DateTime? a_startTime, DateTime? a_endTime)
        {
            var startValueString = "";
            string endValueString = null;
            // Without a usable start time the result is an empty string, even if an end time was
            // supplied.
            if (a_startTime.HasValue && a_startTime.Value != DateTime.MinValue)
            {
                var startTimeDatePart = XPDateTimeToDisplayStringConverter.GetDateString(a_startTime.Value, false);
                var startTimeHourPart = XPDateTimeToDisplayStringConverter.GetTimeString(a_startTime.Value);
                startValueString = string.Format("{0} | {1}", startTimeDatePart, startTimeHourPart);

                if (a_endTime.HasValue && a_endTime.Value != DateTime.MinValue)
                {
                    // The end time shows only its time part, with no date.
                    endValueString = XPDateTimeToDisplayStringConverter.GetTimeString(a_endTime.Value);
                }
            }
            else
            {
                return string.Empty;
            }

            // With both times set the text reads "date | start", then the EndTime label, the end
            // time and the Time label.
            if (!string.IsNullOrEmpty(endValueString))
            {
                return string.Format("{0} {1} {2} {3}", startValueString, Resource.Principal_JournalMeeting_EndTime,
                    endValueString, Resource.InfoWhenAvailableToaster_Time);
            }

            // With only a start time the text is "date | start" followed by the Time label.
            return string.Format("{0} {1}", startValueString, Resource.InfoWhenAvailableToaster_Time);
        }
    }
}
