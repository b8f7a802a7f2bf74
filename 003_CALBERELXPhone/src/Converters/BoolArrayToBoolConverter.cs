/*
 * Combines the bool values of a multi-binding into one bool, as a logical OR or a logical AND,
 * chosen by the converter parameter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert Wert von Eigenschaft an WPF-Target
    /// </summary>
    public sealed class BoolArrayToBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_values">Liste von Eigenschaften</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Bool</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_values == null)
            {
                return DependencyProperty.UnsetValue;
            }
            
            // A missing parameter defaults to "any"; the text is compared after ToLower, so "Any"
            // or "ALL" also match.
            if (a_parameter == null || a_parameter.ToString().ToLower() == "any")
            {
                // OfType<bool> drops entries that are not bools, such as UnsetValue, so {true,
                // UnsetValue} gives true here and also under "all"; with no bools left, "any"
                // yields false and "all" yields true.
                return a_values.OfType<bool>().Any(a_element => a_element);
            }
            if (a_parameter.ToString().ToLower() == "all")
            {
                return a_values.OfType<bool>().All(a_element => a_element);
            }
            // Any other parameter text gives UnsetValue.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Nicht Unterstützt
        /// </summary>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return null;
        }
    }
}
