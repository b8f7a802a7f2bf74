using CALBEREL.XPhone.Properties;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to represent a time string out of a <see cref="DateTime"/> value.
    /// </summary>
    public class DateTimeToTimeStringConverter : IValueConverter
    {
        /// <summary>
        /// Non-DateTime input and DateTime.MinValue both produce an empty string.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            DateTime time;

            if (a_value is DateTime)
            {
                time = (DateTime)a_value;
            }
            else
            {
                return string.Empty;
            }

            // If no time is given return just an empty string.
            if (time == DateTime.MinValue)
            { 
                return string.Empty;
            }

            // Uses the current thread culture's short time pattern, not the binding culture.
            return string.Format("{0} {1}", time.ToShortTimeString(), Resource.InfoWhenAvailableToaster_Time);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // We can not convert back a localized time string to a time value.
            return DependencyProperty.UnsetValue;
        }
    }
}
