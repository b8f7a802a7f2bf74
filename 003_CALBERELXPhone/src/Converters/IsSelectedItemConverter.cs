using System;
using System.Collections;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Converts a type, object, string into a Visibility.
  /// </summary>
  public sealed class IsSelectedItemConverter : IValueConverter, IMultiValueConverter
  {
    #region IMultiValueConverter Members
    /// <summary>
    /// Takes 3 arguments, a collection, an object, and a string as the property name of said object to use like an ID.
    /// If the Collection contains the property of said object, the visibility is set to visible.
    /// </summary>
    /// <param name="values"> [0] Collection, [1] Object of Collection and [2] string as the property of the ID</param>
    /// <param name="targetType">Ignored</param>
    /// <param name="parameter">Ignored</param>
    /// <param name="culture">Ignored</param>
    /// <returns>Visibility</returns>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Exactly three values are required; any other count collapses the element.
      if (values.Length == 3)
      {
        var property = values[2] as string;
        var selected = values[0] as IList;
        // Compares the object's ID property value, found by name through reflection, with the list
        // items; an unknown property name gives null, which is found only if the list holds a
        // null.
        if (property != null && selected != null && values[1] != null)
          return selected.Cast<object>().Contains(values[1].GetType().GetProperty(property)?.GetValue(values[1], null))
              ? Visibility.Visible : Visibility.Collapsed;
      }

      return Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      // Writing back returns null.
      return null;
    }

    #endregion

    #region IValueConverter Members

    /// <summary>
    /// If the value is equal to the parameter and the value is not null, the visibility is set to visible, otherwise collapsed.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Uses the value's own Equals, so a boxed enum or number must match the parameter's type; a
      // XAML string parameter does not equal an enum value.
      if (value != null && value.Equals(parameter))
        return Visibility.Visible;
      else
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {      
      return null;
    }
    #endregion

  } // class IsSelectedItemConverter

} // namespace CALBEREL.XPhone.Converters
