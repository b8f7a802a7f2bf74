using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Prüft ob TreeViewItem der letzte Eintrag ist.
    /// </summary>
    public sealed class LastItemInContainerToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">TreeViewItem.</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Bool true wenn TreeViewItem an letzter Stelle ist.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // a_value must be the item container itself, not the data item.
            DependencyObject d = a_value as DependencyObject;
            
            if (d == null)
            {
                return false;
            }
            
            ItemsControl ctrl = ItemsControl.ItemsControlFromItemContainer(d);
            
            if (ctrl == null)
            {
                return false;
            }

            // Example: with 4 items only the container at index 3 gives true. A container the
            // generator does not know gives -1, which matches only when there are 0 items.
            return ctrl.ItemContainerGenerator.IndexFromContainer(d) == ctrl.Items.Count - 1;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
