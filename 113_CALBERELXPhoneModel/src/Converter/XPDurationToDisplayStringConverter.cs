using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XP duration to string converter.
    /// converts a duration in seconds to a string for display, e.g. in the call history journal.
    /// if value is not of type int or zero, an empty string is returned.
    /// <example>
    /// the converter parameter selects "Short" (default) or "Long" format.<para/>
    /// in columns displaying call durations short format is used to save space.<para/>
    /// in columns displaying chat durations long format is used for better readability.<para/>
    /// rules:<para/>
    ///   - duration = 1s to 59s ==> x seconds<para/>
    ///   - short: duration = 60s and more ==> x minutes<para/>
    ///   - long: duration = 60s and more ==> x minutes y seconds<para/>
    /// </example>
    /// </summary>
    public sealed class XPDurationToDisplayStringConverter : IValueConverter
    {
        /// <summary>
        /// Parameter values compared exactly and case-sensitively; anything else falls back to
        /// Short.
        /// </summary>
        public const string Short = "Short";
        public const string Long = "Long";
        public const string Default = Short;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;

            string conversionType = GetParameterType(parameter);
            // value holds the seconds connected?
            if (value is int)
            {
                var secondsConnected = (int)value;
                // Zero seconds gives an empty cell, not "0 seconds".
                if (secondsConnected == 0)
                {
                    result = string.Empty;
                }
                else
                {
                    switch (conversionType)
                    {
                        case Short: result = GetDurationStringShort(secondsConnected); break;
                        case Long: result = GetDurationStringLong(secondsConnected); break;
                    }
                }

            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        internal static string GetDurationStringShort(int secondsConnected)
        {
            if (secondsConnected <= 0) return string.Empty;

            if (secondsConnected < 60)
            {
                // 1 sec to 59 secs
                return ResX.Ids_JournalDuration_Sec(secondsConnected);
            }

            // 1 min to more
            return ResX.Ids_JournalDuration_Min((int)Math.Floor((double)secondsConnected / 60));
        }

        internal static string GetDurationStringLong(int secondsConnected)
        {
            if (secondsConnected <= 0) return string.Empty;

            if (secondsConnected < 60)
            {
                // 1 sec to 59 secs
                return ResX.Ids_JournalDuration_Sec(secondsConnected);
            }

            // precise minutes and seconds
            int minutes = (int)Math.Floor((double)secondsConnected / 60);
            // For example 125 seconds gives 2 minutes 5 seconds; 120 seconds has no seconds part
            // and uses the minutes-only text.
            int seconds = secondsConnected % 60;

            return seconds != 0 ? ResX.Ids_JournalDuration_MinSec(minutes, seconds) : ResX.Ids_JournalDuration_Min(minutes);
        }

        /// <summary>
        /// A null or unknown parameter selects Default, so the switch in Convert always matches.
        /// </summary>
        private static string GetParameterType(object parameter)
        {
            string conversionType = parameter != null ? parameter.ToString() : string.Empty;
            return (conversionType == Long || conversionType == Short) ? conversionType : Default;
        }
    }
}
