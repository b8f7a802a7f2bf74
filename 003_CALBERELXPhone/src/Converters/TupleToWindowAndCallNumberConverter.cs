namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.XPhone.Model;
    using GalaSoft.MvvmLight;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents TupleToWindowAndCallNumberConverter
    /// </summary>
    public sealed class TupleToWindowAndCallNumberConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts multiple values into a single value. 
        /// </summary>
        /// <param name="a_values">The array of values to convert.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In the designer or with fewer than two bindings, the target stays unset.
            if (ViewModelBase.IsInDesignModeStatic || a_values == null || a_values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            // Mistyped values become null items inside the tuple instead of failing the
            // conversion.
            return Tuple.Create(a_values[0] as Window, a_values[1] as XPCallNumber);
        }

        /// <summary>
        /// Converts a single value into multiple values. 
        /// </summary>
        /// <param name="a_value">The value to convert.</param>
        /// <param name="a_targetTypes">The array of types to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of converted values.
        /// </returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            var tupleToConvert = a_value as Tuple<Window, XPCallNumber>;
            if (tupleToConvert == null)
            {
                // A non-matching value returns null for the whole array rather than one value per
                // target.
                return null;
            }

            return new object[] { tupleToConvert.Item1, tupleToConvert.Item2 };
        }
    }
}
