using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using CALBEREL.XPhone.Controls;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Builds the command parameter of the password dialogs: the dialog window and its password box.
    /// </summary>
    public sealed class WindowAndPasswordBoxToTupleConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
            {
                return null;
            }

            return Tuple.Create(a_values[0] as XWindow, a_values[1] as PasswordBox);
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return null;
        }
    }
}
