namespace CALBEREL.XPhone.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;

    /// <summary>
    /// Represents StringToStringWithSeparatorConverter
    /// </summary>
    public sealed class StringToStringWithSeparatorConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Null, non-string or whitespace-only input gives an empty string, so no lone
            // separator is shown.
            string firstName = a_value as string;
            if (string.IsNullOrWhiteSpace(firstName))
            {
                return string.Empty;
            }

            string separator = (a_parameter as string) ?? "|";

            // For example "Anna" with the default separator gives "| Anna"; the separator is not
            // padded on the left.
            return separator + " " + firstName;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>A converted value.If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
