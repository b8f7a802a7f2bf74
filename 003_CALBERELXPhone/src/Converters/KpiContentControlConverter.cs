/*
 * Decides visibility from the ratio of a current value to a target value. The element is shown
 * once that ratio reaches the integer threshold given as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{

  public sealed class KpiContentControlConverter : IMultiValueConverter
  {

    #region + Public Methods +

    public Object Convert(Object[] a_values, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      try
      {
        // A failed parse leaves 0. A null parameter or value throws here and lands in the catch,
        // which logs the error and returns UnsetValue.
        Int32.TryParse(a_parameter.ToString(), out Int32 minVal);
        Double.TryParse(a_values[0].ToString(), out Double currentVal);
        Int32.TryParse(a_values[1].ToString(), out Int32 targetVal);

        // Example: current 45, target 50 and parameter 1 give 0.9, so the element is collapsed. A
        // target of 0 gives infinity, which shows it, or NaN for 0/0, which collapses it.
        if ((currentVal / targetVal) >= minVal)
          return Visibility.Visible;

        return Visibility.Collapsed;
      }
      catch (Exception e)
      {
        XPLog.Contacts.ERROR(e);
        return DependencyProperty.UnsetValue;
      }
    } // Convert()

    public Object[] ConvertBack(Object a_value, Type[] a_targetTypes, Object a_parameter, CultureInfo a_culture)
    {
      return new Object[] { DependencyProperty.UnsetValue };
    }

    #endregion

  } // class KpiContentControlConverter

} // namespace CALBEREL.XPhone.Converters
