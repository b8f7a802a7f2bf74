using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert Enum, SelectedTabehaviorTab, in den Index der ausgewählten TabItem
    /// </summary>
    public sealed class SelectedContactCardTabToIndexConverter : IMultiValueConverter
    {
        /// <summary>
        /// The last seen TabControl is kept so that ConvertBack can return it as the second binding
        /// value.
        /// </summary>
        private TabControl m_tabControl;
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_values">Enthält "SelectedTabIndicator.Tab" und "TabContol"</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Der Index des Tabitems.</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            m_tabControl = a_values[1] as TabControl;
            if (m_tabControl != null)
            {
                // When the tab value is not yet set, -1 selects no tab.
                if (a_values[0] == DependencyProperty.UnsetValue) return -1;
                // This cast throws if the first value is neither UnsetValue nor a ContactCardTabs.
                var tab = (ContactCardTabs)a_values[0];

                for (var i = 0; i < m_tabControl.Items.Count; i++)
                {
                    var item = m_tabControl.Items[i] as FrameworkElement;
                    // Only visible items count, and each item's Tag must hold a ContactCardTabs,
                    // or the cast throws.
                    if (item != null && item.Visibility == Visibility.Visible && (ContactCardTabs)item.Tag == tab)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Konvertiert Wert von Ziel bis Quelle zurück
        /// </summary>
        /// <param name="a_value">Greift nicht darauf zu</param>
        /// <param name="a_targetTypes"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>a_values</returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            // ConvertBack passes the selected index on as the first source value unchanged.
            return new object[] {a_value, m_tabControl};
        }
    }
}
