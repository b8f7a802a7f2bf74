using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Wert der Propertie aus a_parameter
    /// </summary>
    public sealed class ConverterParameterToPropertyConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">ViewModelinstanz</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">String des Property-Namen.</param>
        /// <param name="a_culture"></param>
        /// <returns>Wert der Property.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // UnsetValue here lets the binding fall back, while an unknown property name below
            // yields null instead.
            if (a_value == null || a_parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }
            // The parameter is matched by reflection against public instance properties of the
            // runtime type of a_value, and the name is case sensitive.
            var prop = a_value.GetType().GetProperty(a_parameter.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            if (prop == null)
            {
                return null;
            }
            return prop.GetValue(a_value);
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
