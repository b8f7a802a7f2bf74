using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Converts an integer as Badge to a visibility where everything greater than 0 becomes visible.
  /// </summary>
  public sealed class BadgeToVisibilityConverter : IValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Converts the value to a visible visibility if it is greater than 0, otherwise collapsed.
    /// </summary>
    /// <param name="a_value">The value produced by the binding source.</param>
    /// <param name="a_targetType">Not used.</param>
    /// <param name="a_parameter">Not used.</param>
    /// <param name="a_culture">Not used.</param>
    /// <returns>The converted visibility value.</returns>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Parses the text form, so both ints and numeric strings work; null, non-numbers, zero and
      // negatives collapse the element.
      return int.TryParse(a_value?.ToString(), out int badgeVal) && badgeVal > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Converts the value back without functionality and just returns unset.
    /// </summary>
    /// <param name="a_value">The value produced by the binding source.</param>
    /// <param name="a_targetType">Not used.</param>
    /// <param name="a_parameter">Not used.</param>
    /// <param name="a_culture">Not used.</param>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      return DependencyProperty.UnsetValue;
    }

    #endregion

  } // class BadgeToVisibilityConverter

} // namespace CALBEREL.XPhone.Converters
