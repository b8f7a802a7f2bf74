/*
 * Shows the tooltip text of an XPCommand: a command yields ToolTipText as a string, and any other
 * value passes through unchanged, the same pattern as HeaderTextToXpCommandConverter.
 */
using System;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class HeaderToolTipToXpCommandConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter,
            System.Globalization.CultureInfo a_culture)
        {
            XPCommand command = a_value as XPCommand;
            if (command != null)
            {
                return command.ToolTipText.ToString();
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
