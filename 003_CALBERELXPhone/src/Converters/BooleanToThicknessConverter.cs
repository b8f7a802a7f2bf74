using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Returns a thickness depending on the value.
  /// </summary>
  public sealed class BooleanToThicknessConverter : IValueConverter
  {
    #region + Non-Public Constants +

    /// <summary>
    /// Zero thickness is used when no parameter array is given or a false value has no second
    /// entry.
    /// </summary>
    private static readonly Thickness s_default = new Thickness(0);

    #endregion

    #region + Public Methods +

    /// <summary>
    /// Converts the boolean value to a thickness.
    /// </summary>
    /// <param name="a_value">A boolean value.</param>
    /// <param name="a_targetType">The type of the binding target property.</param>
    /// <param name="a_parameter">The converter parameter to use (an array of one or two thickness instances).</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // The parameter must be a Thickness array; anything else behaves like a one-entry array
      // holding zero thickness.
      var values = a_parameter as Thickness[] ?? new[] { s_default };
      if (values.Length == 0) return s_default;
      // With one entry, true gives that entry and anything else gives zero; with two, true gives
      // the first and anything else the second. Entries past the second are ignored.
      if (values.Length == 1) return (a_value is Boolean && (Boolean)a_value) ? values[0] : s_default;

      return (a_value is Boolean && (Boolean)a_value) ? values[0] : values[1];
    }

    /// <summary>
    /// Converts the value back.
    /// </summary>
    /// <param name="a_value">The value that is produced by the binding target.</param>
    /// <param name="a_targetType">The type to convert to.</param>
    /// <param name="a_parameter">The converter parameter to use.</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    /// <returns>Noting.</returns>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Bindings using this converter must be one-way, since writing back throws.
      throw new NotSupportedException("Don't need this now");
    }

    #endregion

  } // class BooleanToThicknessConverter

} // namespace CALBEREL.XPhone.Converters
