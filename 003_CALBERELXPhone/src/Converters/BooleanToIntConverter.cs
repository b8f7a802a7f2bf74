using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Returns an integer value depending on the input
  /// </summary>
  public sealed class BooleanToIntConverter : IValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Converts a true boolean value to the value which is given as optional integer parameter (default 0), any other value to 0.
    /// </summary>
    /// <param name="a_value">A boolean value.</param>
    /// <param name="a_targetType">The type of the binding target property.</param>
    /// <param name="a_parameter">The converter parameter to use.</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    /// <returns>0 or the value specified by the command parameter.</returns>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {      
      // The parameter must be a boxed int; a string such as "5" coming from XAML is not an int and
      // yields 0.
      return (a_value is Boolean && (Boolean)a_value) ? ((a_parameter as int?) ?? 0) : 0;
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
      // Bindings using this converter must be one-way, since writing back throws.
      throw new NotSupportedException("Don't need this now");
    }

    #endregion

  } // class BooleanToIntConverter

} // namespace CALBEREL.XPhone.Converters
