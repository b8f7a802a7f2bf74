/*
 * Shows an element when at least one bound value is the bool true; non-bool entries are skipped,
 * and a null or all-false array collapses it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public class BooleanListOneOfThemToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_values == null) return Visibility.Collapsed;

            return (a_values.OfType<bool>().Any(a_bval => a_bval)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // Converting back is not supported; UnsetValue leaves the source untouched.
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
