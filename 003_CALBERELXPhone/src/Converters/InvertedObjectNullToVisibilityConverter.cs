using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Converts a <see cref="Object"/> and returns <see cref="Visibility.Collapsed"/> if the Object has a value.
  /// </summary>
  public sealed class InvertedObjectNullToVisibilityConverter : IValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Converts the specified value to the opposite visibility.
    /// </summary>
    /// <param name="a_value">The value produced by the binding source.</param>
    /// <param name="a_targetType">The type of the binding target property.</param>
    /// <param name="a_parameter">The converter parameter to use.</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Only null counts as empty; an empty string or zero is still a value and collapses the
      // element.
      return (a_value != null) ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Converts the value back.
    /// </summary>
    /// <param name="a_value">The value that is produced by the binding target.</param>
    /// <param name="a_targetType">The type to convert to.</param>
    /// <param name="a_parameter">The converter parameter to use.</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    /// <returns>Nothing.</returns>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Display only: a two-way binding gets UnsetValue, so the source is never written.
      return DependencyProperty.UnsetValue;
    }

    #endregion

  } // class InvertedObjectNullToVisibilityConverter

} // namespace CALBEREL.XPhone.Converters
