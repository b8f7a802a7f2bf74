using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter für Menu-Actions, welcher ein <see cref="Control" /> sowie die <see cref="CollectionViewGroup" /> zu einem Tupel zusammenfasst.
    /// </summary>
    public sealed class ActionsMenuAndGroupToTupleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Pairs the menu control with the list view's group. With fewer than two values the input
        /// array comes back unchanged instead of a tuple.
        /// </summary>
        public object Convert(object[] a_values, Type a_targetType,
            object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
                return a_values;

            // A value of the wrong type becomes null in the tuple; extra values are ignored.
            return Tuple.Create(a_values[0] as Control, a_values[1] as CollectionViewGroup);
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes,
            object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
