/*
 * Yields true only when both bound values, checked state first and keyboard focus second, are
 * true.
 */
using System;
using System.Windows;
using System.Windows.Data;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Converters
{
    public sealed class CheckedAndKeyboardFocusedToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            // If either value is not yet resolved, UnsetValue is passed on so the target keeps its
            // default rather than the casts below running on it.
            if (a_values == null || a_values.Length < 2
                || a_values[0] == DependencyProperty.UnsetValue
                || a_values[1] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            var checkedValue = (bool)a_values[0];
            var focusValue = (bool)a_values[1];

            return checkedValue && focusValue;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return null;
        }
    }
}
