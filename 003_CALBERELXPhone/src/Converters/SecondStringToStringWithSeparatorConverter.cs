/*
 * Builds one line of display text for a WPF multi-binding from its second value, prefixed by a
 * spaced separator when the first value is not blank. The first value only decides whether the
 * prefix appears, and conversion back is not supported.
 */
using System;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class SecondStringToStringWithSeparatorConverter : IMultiValueConverter
    {
        public object Convert(object[] a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            object[] values = a_value;
            if (values == null)
                return string.Empty;

            string[] strings = Array.ConvertAll(values, a_obj => a_obj == null ? string.Empty : a_obj.ToString());
            // With fewer than two values or a blank second value, the result is empty whatever the
            // first value is.
            if (strings.Length < 2 || string.IsNullOrWhiteSpace(strings[1]))
                return string.Empty;

            if (string.IsNullOrWhiteSpace(strings[0]))
                return strings[1];

            // Example: a null or non-string parameter gives "|", so "A" and "B" return " | B". An
            // empty-string parameter returns just "B".
            string separator = a_parameter as string ?? "|";
            if (!string.IsNullOrEmpty(separator))
            {
                separator = " " + separator + " ";
            }
            return separator + strings[1];
        }

        public object[] ConvertBack(object a_value, Type[] a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return new object[] { System.Windows.DependencyProperty.UnsetValue };
        }
    }
}
