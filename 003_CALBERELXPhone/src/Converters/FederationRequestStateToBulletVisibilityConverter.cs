using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Federation;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter which converts the <see cref="FederationContactRequestState.New"/> to <see cref="Visibility.Visible"/>.
    /// </summary>
    public sealed class FederationRequestStateToBulletVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts the <see cref="FederationContactRequestState.New"/> to <see cref="Visibility.Visible"/>.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equals on the boxed enum is used so that a value of any other type yields Collapsed
            // rather than throwing.
            return (value != null && value.Equals(FederationContactRequestState.New)) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Converts a binding target value to the source binding value.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
        #endregion
    }
}
