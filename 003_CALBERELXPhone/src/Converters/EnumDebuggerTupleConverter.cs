using System;
using CALBEREL.XPhone.Classes;
using GalaSoft.MvvmLight.Messaging;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using System.Globalization;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Debug editor for enum properties: fills a combo box with every member of the value's enum
    /// type and writes the selection back by reflection.
    /// </summary>
    public sealed class EnumDebuggerTupleConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="a_values">The array of values that the source bindings in the MultiBinding produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Index 1 is read next, so a single-element array still throws; the guard only catches
            // null and empty arrays.
            if (a_values == null || a_values.Length < 1)
            {
                return DependencyProperty.UnsetValue;
            }

            if (a_values[1] is ComboBox combo)
            {
                var tupleValue = a_values[0];

                if (tupleValue is Tuple<string, object, object, Enum> tuple)
                {
                    // Item2 must be a non-null enum value; its runtime type supplies the names and
                    // values offered.
                    var type = tuple.Item2.GetType();
                    var names = Enum.GetNames(type);
                    var values = Enum.GetValues(type);

                    var enumData = names.Select((a_name, a_i) => Tuple.Create(a_name, values.GetValue(a_i), tuple.Item3, tuple.Item4)).ToList();

                    combo.ItemsSource = enumData;

                    // HasFlag is true for every member whose bits are contained in the value,
                    // including a zero member, so the last matching member in declaration order
                    // ends up selected. For example, with the value Read|Write the member Write
                    // wins over Read.
                    foreach (var item in enumData)
                    {
                        if (((Enum)tuple.Item2).HasFlag((Enum)item.Item2))
                        {
                            combo.SelectedItem = item;
                        }
                    }

                    //Find Property in Object. 
                    var propertyInfo = tuple.Item3.GetType().GetProperty(tuple.Item1, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);

                    // A property that exists but has no setter gets a disabled and dimmed combo
                    // box; a missing property leaves it enabled.
                    if (propertyInfo != null && propertyInfo.SetMethod == null)
                    {
                        combo.IsEnabled = false;
                        combo.Opacity = 0.6;
                    }

                    return tuple;
                }
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="a_value">The value that the binding target produces.</param>
        /// <param name="a_targetTypes">The array of types that the source should convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            // Read-only or missing properties are skipped silently; the tuple is returned either
            // way.
            if (a_value is Tuple<string, object, object, Enum> propertyTuple)
            {
                //Find Property in Object. 
                var propertyInfo = propertyTuple.Item3.GetType().GetProperty(propertyTuple.Item1, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);

                if (propertyInfo != null && propertyInfo.SetMethod != null)
                {
                    propertyInfo.SetValue(propertyTuple.Item3, propertyTuple.Item2);
                }

                return new object[] { propertyTuple };
            }

            return new object[] { DependencyProperty.UnsetValue };
        }
        #endregion
    }
}
