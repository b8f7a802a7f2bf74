namespace CALBEREL.XPhone.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents StringToTrimmedStringConverter
    /// </summary>
    public sealed class StringToTrimmedStringConverter : IValueConverter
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
            string stringValue = a_value as string;
            // Non-string values pass through unchanged.
            if (stringValue == null)
            {
                return a_value;
            }

            var customTrimParam = a_parameter as string;
            if (customTrimParam != null)
            {
                // The keyword match is case-insensitive, so "RemoveNewLines" also selects the
                // newline handling.
                var lowerCustomTrimParam = customTrimParam.ToLower();
                switch (lowerCustomTrimParam)
                {
                    case "removenewlines":
                        // Environment.NewLine is replaced first so that "\r\n" becomes a single
                        // replacement, then any lone "\n" is handled.
                        return stringValue.Trim().Replace(Environment.NewLine, string.Empty).Replace("\n", string.Empty);
                    case "hyphenasnewlines":
                        return stringValue.Trim().Replace(Environment.NewLine, "-").Replace('\n', '-');
                    case "spaceasnewlines":
                        return stringValue.Trim().Replace(Environment.NewLine, " ").Replace('\n', ' ');
                    default: // The string is used as custom trim character value
                        // Any other parameter is a set of characters to trim from both ends; a
                        // space is always added, so spaces are trimmed too.
                        List<char> trimList = new List<char>(customTrimParam.ToCharArray()) { ' ' };
                        return stringValue.Trim(trimList.ToArray());
                }
            }

            return stringValue.Trim();
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
