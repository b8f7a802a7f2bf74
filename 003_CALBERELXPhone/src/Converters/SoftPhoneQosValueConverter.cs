using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert Wert von Eigenschaft an WPF-Target
    /// </summary>
    public sealed class SoftPhoneQosValueConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Element, welcher formatiert werden soll</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Einen formatierten String</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            //Unknown value?
            if (a_value is int)
            {
                var intValue = (int)a_value;
                // Negative numbers mark an unknown QoS value and are shown as a dash, whatever
                // format string is given.
                if (intValue < 0)
                    return "-";
            }
            if (a_value is double)
            {
                var doubleValue = (double)a_value;
                if (doubleValue < 0)
                    return "-";
            }
            if (a_value is float)
            {
                var floatValue = (float)a_value;
                if (floatValue < 0)
                    return "-";
            }

            // The parameter is a composite format string, for example "{0} ms" with 20 gives "20
            // ms".
            if (a_parameter is string)
                return string.Format(a_parameter.ToString(), a_value);

            return a_value;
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
