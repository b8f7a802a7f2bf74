/*
 * Shows the text of an XPCommand as a header: a command yields CommandText as a string, and any
 * other value is returned unchanged, so plain header content still displays.
 */
using System;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class HeaderTextToXpCommandConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter,
            System.Globalization.CultureInfo a_culture)
        {
            XPCommand command = a_value as XPCommand;
            if (command != null)
            {
                return command.CommandText.ToString();
            }
            else
            {
                return a_value;
            }
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter,
            System.Globalization.CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
