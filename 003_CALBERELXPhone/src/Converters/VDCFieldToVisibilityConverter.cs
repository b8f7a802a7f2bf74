namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.Atlas.Journal;
    using CALBEREL.Atlas.VDir.Contacts;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents VDCFieldToVisibilityConverter
    /// </summary>
    public sealed class VDCFieldToVisibilityConverter : IValueConverter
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
            VDCField field = a_value as VDCField;
            if (field != null)
            {
                // A field is hidden when flagged empty or when its value is null or empty; a
                // whitespace-only value stays visible.
                if (field.IsEmpty || String.IsNullOrEmpty(field.Value))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            // Values that are not a VDCField are hidden.
            return Visibility.Collapsed;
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
