using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert mehrere Text Parameter und gibt den ersten definierten Wert zurück. 
    /// Call-By-Value
    /// </summary>
    public sealed class MultiStringTakeFirstToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_values">Die Text Parameter</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameterSeparator">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Text des ersten gesetzten Parameter</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameterSeparator, CultureInfo a_culture)
        {
            // A null values array throws here.
            foreach (object item in a_values)
            {
                if (item == null)
                    continue;

                // Values are compared by their ToString text, so a non-string value whose text is
                // not empty is returned as text.
                var str = item.ToString();
                if (!string.IsNullOrEmpty(str))
                    return str;
            }
            // If no value has non-empty text, the result is an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// Nicht Unterstützt
        /// </summary>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
