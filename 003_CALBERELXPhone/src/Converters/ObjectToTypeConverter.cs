/*
 * Shows the full type name of a bound object, optionally placed inside a format string given as
 * the converter parameter; a null value gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    [ValueConversion(typeof(object), typeof(string))]
    public class ObjectToTypeConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value != null)
            {
                if (a_parameter == null)
                {
                    return a_value.GetType().FullName;
                }
                else
                {
                    // The parameter is used as a composite format string, e.g. "Type: {0}" with a
                    // string value gives "Type: System.String".
                    return string.Format(a_parameter.ToString(), a_value.GetType().FullName);
                }
            }

            return null;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
