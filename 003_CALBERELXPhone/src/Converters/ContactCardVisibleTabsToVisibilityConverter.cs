using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Prüft ob ContactCard Tab in einer Enum ist
    /// </summary>
    public sealed class ContactCardVisibleTabsToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Element vom Typ <see cref="ContactCardTabs"/> das die gültige Tabs enhaltet</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter Vom Typ  <see cref="ContactCardTabs"/> das geprüft wird</param>
        /// <param name="a_culture"></param>
        /// <returns>Visibility</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A value or parameter of another type, including null, gives Collapsed.
            if (a_value is ContactCardTabs)
            {
                var visibleTAbs = (ContactCardTabs)a_value;
                if (a_parameter is ContactCardTabs)
                {
                    var tab = (ContactCardTabs)a_parameter;
                    // HasFlag also returns true when the parameter is the zero flag value.
                    if (visibleTAbs.HasFlag(tab))
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Collapsed;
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
