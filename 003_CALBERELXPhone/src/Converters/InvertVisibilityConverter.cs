/*
 * Inverts a Visibility for a binding: Visible becomes Collapsed, and Collapsed or Hidden become
 * Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public class InvertVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            Visibility visibility;
            // Inversion happens only when the binding target expects Visibility and the source is
            // one; otherwise the element is collapsed.
            if (targetType == typeof(Visibility) && value is Visibility)
            {
                visibility = (Visibility)value;
            }
            else
            {
                return Visibility.Collapsed;
            }

            return visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
