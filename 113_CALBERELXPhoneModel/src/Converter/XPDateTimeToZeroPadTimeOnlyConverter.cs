using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XP date time to time converter.
    /// converts a day time value to a time string for display with zero padded hours,
    /// e.g. 0:08 to 00:08.</summary>
    /// <example>
    /// as display date in call history journal.
    /// </example>
    public sealed class XPDateTimeToZeroPadTimeOnlyConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a DateTime gives an empty string, never UnsetValue.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            string result = string.Empty;

            if (a_value is DateTime dt)
            {
                var converted = XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime(dt);
                // The culture's short time pattern is widened so hours always have two digits,
                // e.g. "H:mm" becomes "HH:mm" and 0:08 shows as 00:08; patterns already using "hh"
                // would become "hhhh".
                var format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Replace("h", "hh").Replace("H", "HH");

                result = converted.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            }

            return result;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
