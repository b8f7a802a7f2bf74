using System;
using CALBEREL.XPhone.Classes;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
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
    /// Multi value converter, which connects the boolean control to the backend property.
    /// </summary>
    public sealed class BoolDebuggerTupleConverter : IMultiValueConverter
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
                // Tuple items are the property name, the current value, the owning object and an
                // enum. Item2 must be a bool, since the cast below negates it.
                if (a_values[0] is Tuple<string, object, object, Enum> propertyTuple)
                {
                    // The combo box offers the current value and its negation, both pointing to
                    // the same property on the same object.
                    combo.ItemsSource = new List<Tuple<string, object, object, Enum>>
                    {
                        propertyTuple,
                        new Tuple<string, object, object, Enum>(propertyTuple.Item1, !(bool)propertyTuple.Item2, propertyTuple.Item3, propertyTuple.Item4)
                    };

                    //Find Property in Object.
                    var propertyInfo = propertyTuple.Item3.GetType().GetProperty(propertyTuple.Item1, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty);

                    // A property that exists but has no setter gets a disabled and dimmed combo
                    // box; a missing property leaves it enabled.
                    if (propertyInfo != null && propertyInfo.SetMethod == null)
                    {
                        combo.IsEnabled = false;
                        combo.Opacity = 0.6;
                    }

                    return propertyTuple;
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
            // Writes the selected value back to the named property by reflection; read-only or
            // missing properties are skipped silently, and the tuple is always returned.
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
