namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.XPhone.Model;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents JournalSubFilterToStringConverter
    /// </summary>
    public class JournalSubFilterToStringConverter : IValueConverter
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
            // Any value that is not an XPJournalSubFilter, including null, shows the fixed text
            // "All", which is not taken from the localized resources.
            var subFilter = a_value as XPJournalSubFilter;
            if (subFilter != null)
            {
                return subFilter.Description;
            }

            return "All";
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
