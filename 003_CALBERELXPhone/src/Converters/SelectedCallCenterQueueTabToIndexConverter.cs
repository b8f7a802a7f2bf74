using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts the selected CallCenterQueueDetailsTab to index.
    /// </summary>
    public sealed class SelectedCallCenterQueueTabToIndexConverter : IMultiValueConverter
    {
        /// <summary>
        /// Tab control we're converting for.
        /// </summary>
        private TabControl m_tabControl;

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
            if (a_values == null ||
                a_values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            // The tab control is kept so that ConvertBack can hand it back as the second source
            // value; one converter instance therefore remembers only the last control converted.
            m_tabControl = a_values[1] as TabControl;
            if (m_tabControl != null)
            {
                if (a_values[0] == DependencyProperty.UnsetValue)
                {
                    return -1;
                }

                var selectedTab = (CallCenterQueueDetailsTabs)a_values[0];

                // The result counts all items, hidden ones included, but only a visible item can
                // match. Every FrameworkElement item's Tag must be a CallCenterQueueDetailsTabs,
                // or the cast throws.
                for (var i = 0; i < m_tabControl.Items.Count; i++)
                {
                    var item = m_tabControl.Items[i] as FrameworkElement;

                    if (item != null &&
                        item.Visibility == Visibility.Visible &&
                        (CallCenterQueueDetailsTabs)item.Tag == selectedTab)
                    {
                        return i;
                    }
                }
            }

            return -1;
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
            // Returns the index unconverted together with the remembered tab control, not a tab
            // enum value.
            return new[] { a_value, m_tabControl };
        }

        #endregion
    }
}
