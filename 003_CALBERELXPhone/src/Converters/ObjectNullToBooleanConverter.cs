using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Ist true wenn a_value null ist
    /// </summary>
    public sealed class ObjectNullToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Element vom Typ Object.</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Boolean der true zurückgibt wenn a_value null ist.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Only null gives true; an empty string or an empty collection gives false.
            return a_value == null;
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
