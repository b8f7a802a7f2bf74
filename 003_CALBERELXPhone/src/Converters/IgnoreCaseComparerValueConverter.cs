using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// IMultiValueConverter performing case-insensitive comparison of values.
    /// </summary>
    public sealed class IgnoreCaseComparerValueConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the MultiBinding produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values are compared as strings, so 5 and "5" are equal. Fewer than two values
            // or a null first value give false; a null second value never equals a non-null first
            // one.
            return (values.Length >= 2) && (values[0] != null) && values[0].ToString()?.Equals(values[1]?.ToString(), StringComparison.OrdinalIgnoreCase) == true;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types that the source should convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
