using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts a string to a <see cref="Visibility" /> enumeration value.
    /// If the string is null or empty then <see cref="Visibility.Hidden" /> is returned,
    /// otherwise <see cref="Visibility.Visible" /> is returned.
    /// </summary>
    /// <remarks>
    /// Possible <paramref name="a_parameter"></paramref> values:
    /// - i, invert, inverted = return <see cref="Visibility.Visible" /> if <paramref name="a_value"></paramref>
    /// is null or empty and <see cref="Visibility.Hidden" /> if otherwise.
    /// - collapse, collapsed = return <see cref="Visibility.Collapsed" /> instead of <see cref="Visibility.Hidden" />
    /// - invert-collapse, invert-collapsed = return <see cref="Visibility.Visible" /> if <paramref name="a_value"></paramref>
    /// is null or empty and <see cref="Visibility.Collapsed" /> if otherwise.
    /// </remarks>
    public sealed class StringToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Parameter checks are case-insensitive. Whitespace-only strings count as empty in every
        /// mode, and non-string values are treated as empty too.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var parameter = a_parameter as string;

            if (parameter != null)
            {
                if (parameter.Equals("i", StringComparison.OrdinalIgnoreCase) ||
                    parameter.Equals("invert", StringComparison.OrdinalIgnoreCase) ||
                    parameter.Equals("inverted", StringComparison.OrdinalIgnoreCase))
                {
                    return string.IsNullOrWhiteSpace(a_value as string) ? Visibility.Visible : Visibility.Hidden;
                }
                if (parameter.Equals("collapse", StringComparison.OrdinalIgnoreCase) ||
                    parameter.Equals("collapsed", StringComparison.OrdinalIgnoreCase))
                {
                    return string.IsNullOrWhiteSpace(a_value as string) ? Visibility.Collapsed : Visibility.Visible;
                }
                if (parameter.Equals("invert-collapse", StringComparison.OrdinalIgnoreCase) ||
                    parameter.Equals("invert-collapsed", StringComparison.OrdinalIgnoreCase))
                {
                    return string.IsNullOrWhiteSpace(a_value as string) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            // No parameter or an unrecognised one falls back to Hidden for empty text and Visible
            // otherwise.
            return string.IsNullOrWhiteSpace(a_value as string) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
