using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter für Menu-Actions, welcher ein <see cref="Control" /> sowie den <see cref="XPCMember" /> zu einem Tupel zusammenfasst.
    /// </summary>
    public sealed class ActionsMenuAndXPCMemberToTupleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Pairs the menu control with the member for context actions. With fewer than two values
        /// the input array comes back unchanged.
        /// </summary>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
                return a_values;

            // A value of the wrong type becomes null inside the tuple.
            return Tuple.Create(a_values[0] as Control, a_values[1] as XPCMember);
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
