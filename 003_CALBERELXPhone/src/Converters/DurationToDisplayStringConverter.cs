/*
 * Formats a call duration for display as minutes and seconds, with hours in front when the span
 * has any. Values that are not a TimeSpan count as zero, and zero gives an empty string. A
 * parameter of "s" selects a compact h:mm:ss form. Otherwise a localized hour abbreviation from
 * the resources follows the hour digit.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    public sealed class DurationToDisplayStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The designer shows a fixed sample duration instead of bound data.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return string.Format("{0:%h}:{0:mm}:{0:ss}", TimeSpan.Parse("12:14:28.1200112"));

            var value = a_value is TimeSpan ? (TimeSpan)a_value : TimeSpan.Zero;
            return ProcessTime(value, a_parameter as string);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        static string ProcessTime(TimeSpan a_value, string a_param)
        {
            if (a_value != TimeSpan.Zero)
            {
                try
                {
                    // Only the Hours component is checked, so days are dropped. For example,
                    // 1.02:03:04 has Hours=2 and formats as "2", the plural abbreviation, then "
                    // 03:04".
                    switch (a_value.Hours)
                    {
                        case 0: return string.Format("{0:mm}:{0:ss}", a_value);
                        // Exactly one hour uses the singular abbreviation resource, while the
                        // default case uses the plural one. For example, 1:05:09 without "s" gives
                        // "1", the singular abbreviation, then " 05:09".
                        case 1:
                            return
                                string.Format(a_param == "s" ? "{0:%h}:{0:mm}:{0:ss}" : "{0:%h}{1} {0:mm}:{0:ss}",
                                    a_value,
                                    Resource.Principal_ConversationHourAbbrevation);
                        default:
                            return
                                string.Format(a_param == "s" ? "{0:%h}:{0:mm}:{0:ss}" : "{0:%h}{1} {0:mm}:{0:ss}",
                                    a_value,
                                    Resource.Principal_ConversationHoursAbbrevation);
                    }
                }
                catch (Exception)
                {
                }
            }
            // a zero duration is not shown as "00:00"
            return string.Empty;
        }

        #endregion
    }
}
