/*
 * Shows a tab only when the bound set of visible contact tabs contains the flag passed as the
 * converter parameter. A missing or differently typed value or parameter collapses the tab, and
 * conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Converts CtrlContactTabs to Visibility
  /// </summary>
  public sealed class CtrlContactVisibleTabsToVisibilityConverter : IValueConverter
  {

    #region + Public Methods +

    public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
    {
      if (a_value is CtrlContactTabs)
      {
        CtrlContactTabs iOwnerValue = (CtrlContactTabs)a_value;
        if (a_parameter is CtrlContactTabs)
        {
          CtrlContactTabs iTabToCheck = (CtrlContactTabs)a_parameter;

          // HasFlag is true only when every bit of the parameter is also set in the value, so a
          // parameter whose numeric value is zero always matches.
          if (iOwnerValue.HasFlag(iTabToCheck))
            return Visibility.Visible;
        }
      }

      return Visibility.Collapsed;
    }

    public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
    {      
      return DependencyProperty.UnsetValue;
    }

    #endregion

  } // class CtrlContactVisibleTabsToVisibilityConverter

} // namespace CALBEREL.XPhone.Converters
