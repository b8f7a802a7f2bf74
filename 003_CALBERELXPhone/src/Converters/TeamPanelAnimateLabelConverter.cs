using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to check whether a labeled item has to be animated.
    /// </summary>
    public sealed class TeamPanelAnimateLabelConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="a_values">The array of values that the source bindings in the MultiBinding produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The pattern must match the tuple built by TeamPanelCustomizedGroupLabelsConverter
            // exactly; any other value, including an unset one, falls through to false.
            if (a_values[0] is Tuple<Point, string, Guid, bool> positionData)
            {
                return positionData.Item4;
            }

            return false;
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
            return new [] { DependencyProperty.UnsetValue};
        }

        #endregion
    }
}
