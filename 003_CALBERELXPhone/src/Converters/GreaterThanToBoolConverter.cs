/*
 * Tests whether a numeric bound value is greater than the threshold given as the converter
 * parameter, and returns a bool. A missing parameter, or any value type other than double, int or
 * float, throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Compares a double, int or float with the parameter parsed as the same type, using the
    /// invariant culture.
    /// </summary>
    public sealed class GreaterThanToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_parameter != null)
            {
                if (a_value is double)
                {
                    var doubleValue = (double) a_value;
                    // For example, value 2.5 with parameter "2" gives true. The parameter text
                    // must parse as a double, or Parse throws.
                    return doubleValue > double.Parse(a_parameter.ToString(), CultureInfo.InvariantCulture);
                }
                if (a_value is int)
                {
                    var integerValue = (int) a_value;
                    // Unlike the double and float branches, the int parameter is parsed with the
                    // current thread culture, not the invariant one.
                    return integerValue > int.Parse(a_parameter.ToString());
                }
                if (a_value is float)
                {
                    var floatValue = (float) a_value;
                    return floatValue > float.Parse(a_parameter.ToString(), CultureInfo.InvariantCulture);
                }
            }
            throw new Exception("Invalid value passed to GreatherThanToBoolConverter");
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion // IValueConverter Members
    }
}
