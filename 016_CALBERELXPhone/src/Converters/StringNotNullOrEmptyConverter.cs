/*
 * Turns any bound value into a bool that is true when the value's string form is neither null nor
 * empty. The binding is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class StringNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A null value gives false. A value that is not a string gives true unless its
            // ToString returns null or "".
            return !string.IsNullOrEmpty(a_value?.ToString());
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
