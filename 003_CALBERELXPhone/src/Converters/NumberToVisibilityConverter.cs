/*
 * Hides an element while a numeric bound value is at or below the threshold given as the
 * parameter, and shows it when the value is above. Double, int and float values are compared with
 * the parameter parsed as the same type. A missing parameter or any other value type throws. The
 * designer always shows the element.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
    public sealed class NumberToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (ViewModelBase.IsInDesignModeStatic)
                return Visibility.Visible;

            if (a_parameter != null)
            {
                if (a_value is double)
                {
                    var doubleValue = (double)a_value;
                    // For example, 0.0 with parameter "0" collapses and 0.5 shows, because
                    // equality counts as collapsed.
                    return doubleValue <= double.Parse(a_parameter.ToString(), CultureInfo.InvariantCulture)
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                }
                if (a_value is int)
                {
                    var intValue = (int)a_value;
                    // The int parameter is parsed with the current thread culture, unlike the
                    // double and float branches.
                    return intValue <= int.Parse(a_parameter.ToString())
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                }
                if (a_value is float)
                {
                    var floatValue = (float)a_value;
                    return floatValue <= float.Parse(a_parameter.ToString(), CultureInfo.InvariantCulture)
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                }
            }
            throw new Exception(string.Format("Invalid value passed to NumberToVisibilityConverter (expected: int, float or double; actual: {0})", a_value?.GetType()));
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion // IValueConverter Members
    }
}
