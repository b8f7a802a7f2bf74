using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Converts getting values of an object (here CtrlContact). The Tag contains an enum (here CtrlContactTabs) which does not have numbers
  /// so the visibilty of each tab's item can be bound to this instead of setting the number.
  /// </summary>
  public sealed class SelectedCtrlContactTabToIndexConverter : IMultiValueConverter
  {
    #region IMultiValueConverter Members

    /// <summary>
    /// Remembers the last tab control so ConvertBack can return it as the second value; the
    /// instance must therefore not be shared between tab controls.
    /// </summary>
    private TabControl m_tabControl;

    public Object Convert(Object[] a_values, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      if (a_values == null || a_values.Length < 2)
        return DependencyProperty.UnsetValue;

      m_tabControl = a_values[1] as TabControl;

      if (m_tabControl != null)
      {
        // nothing is selected
        if (a_values[0] == DependencyProperty.UnsetValue)
          return -1;

        // The cast throws if the first value is another non-null type.
        CtrlContactTabs selectedTab = (CtrlContactTabs)a_values[0];
        // Only visible items are searched; the index returned is the item's position among all
        // items of the tab control.
        var visibleTabItems = m_tabControl.Items.OfType<FrameworkElement>().Where(a_c => a_c.Visibility == Visibility.Visible).ToArray();

        for (int i = 0; i < visibleTabItems.Length; i++)
        {          
          // Every visible item must carry a CtrlContactTabs in its Tag; another Tag makes the cast
          // throw.
          if ((CtrlContactTabs)visibleTabItems[i].Tag == selectedTab)
            return m_tabControl.Items.IndexOf(visibleTabItems[i]);
        }
      }

      return -1;
    }

    public Object[] ConvertBack(Object a_value, Type[] a_targetTypes, Object a_parameter, CultureInfo a_culture)
    {
      // The index goes back as the first value, so the selected-tab source receives an int rather
      // than a CtrlContactTabs.
      return new Object[] { a_value, m_tabControl };
    }
    #endregion
  } // class SelectedCtrlContactTabToIndexConverter

} // namespace CALBEREL.XPhone.Converters
