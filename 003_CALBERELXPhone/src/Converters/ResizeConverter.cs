/*
 * Scales or offsets a numeric bound value by the converter parameter. A parameter that starts with
 * a sign is added, and any other parameter is a multiplier. Both the value and the parameter are
 * parsed as doubles in the invariant culture, and a null value or parameter throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ResizeConverter : IValueConverter
    {
        #region IValueConverter

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null) throw new ArgumentNullException("a_value");
            if (a_parameter == null) throw new ArgumentNullException("a_parameter");

            // Parses through ToString with the invariant culture, so the decimal separator does not
            // depend on the UI locale.
            var inputValue = double.Parse(System.Convert.ToString(a_value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);

            // For example, value 100 with "+10" gives 110, and with "-10" gives 90.
            if (a_parameter.ToString().StartsWith("+") || a_parameter.ToString().StartsWith("-"))
            {
                var addValue = double.Parse(a_parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                return inputValue + addValue;
            }
            // For example, a parameter of "0.5" halves the value and "2" doubles it. A non-numeric
            // parameter makes Parse throw.
            var mulValue = double.Parse(a_parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return inputValue * mulValue;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion // IValueConverter
    }
}
