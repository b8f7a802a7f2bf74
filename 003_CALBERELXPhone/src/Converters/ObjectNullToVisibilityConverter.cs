using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Converts a <see cref="Object"/> and returns Visible or Collapsed
  /// </summary>
  public sealed class ObjectNullToVisibilityConverter : IValueConverter
  {

    #region + Public Methods +

    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Only null collapses the element; an empty string or zero stays visible.
      return (a_value == null) ? Visibility.Collapsed : Visibility.Visible;
    }

    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      return DependencyProperty.UnsetValue;
    }

    #endregion

  } // class ObjectNullToVisibilityConverter

} // namespace CALBEREL.XPhone.Converters
