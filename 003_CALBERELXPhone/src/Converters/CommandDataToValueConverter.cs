using CALBEREL.XPhone.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter to get a command data value of a command by its name.
    /// </summary>
    public sealed class CommandDataToValueConverter : IValueConverter
    {
        /// <summary>
        /// Returns the command data entry named by the parameter string; a wrong value type, a
        /// missing name or a failed lookup yields null.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The command is expected to be the value of the DataContext.
            var command = a_value as XPCommand;
            // The parameter is expected to be a string that holds the wanted property name.
            if (command != null && a_parameter is string && command.GetCommandData<object>(a_parameter.ToString(), out var result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Binding back is never applied; UnsetValue leaves the source untouched.
        /// </summary>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Converting this way is not possible.
            return DependencyProperty.UnsetValue;
        }
    }
}
