/*
 * Packs the menu control, its collection view group and an optional federation group into one
 * Tuple, so a single bound value carries all three.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Packs the clicked item and the group into a tuple object.
  /// </summary>
  public sealed class FederationActionsMenuAndGroupToTupleConverter : IMultiValueConverter
  {

    #region + Public Methods +

    public Object Convert(Object[] a_values, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Entries of the wrong type become null in the tuple, and the third item is null when only
      // two values are bound.
      if (a_values != null && a_values.Length >= 2)
        return new Tuple<Control, CollectionViewGroup, XPFederationGroup?>(a_values[0] as Control, a_values[1] as CollectionViewGroup, a_values.Length > 2 ? a_values[2] as XPFederationGroup? : null);

      // With null or fewer than two values, the input array itself is returned instead of a tuple.
      return a_values;
    }

    public Object[] ConvertBack(Object a_value, Type[] a_targetTypes, Object a_parameter, CultureInfo a_culture)
    {
      return (Object[])DependencyProperty.UnsetValue;
    }

    #endregion

  } // class FederationActionsMenuAndGroupToTupleConverter

} // namespace CALBEREL.XPhone.Converters
