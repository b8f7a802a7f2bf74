using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Returns the name of the call if no name exists or not available the formated number of a given call.
  /// </summary>
  public class CallCenterCallerDisplayConverter : IMultiValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Converts a list of objects to the associated display name of the call.
    /// </summary>
    /// <param name="a_value">A list of objects were the first ist always an <see cref="ATCallCenterCall"/>.</param>
    /// <param name="a_targetType">The type of the target value.</param>
    /// <param name="a_parameter">The parameter in the binding.</param>
    /// <param name="a_culture">The current culture information.</param>
    /// <returns>The name or the display number of the partner of the passed call in the given list of objects (index <c>0</c>).</returns>
    public Object Convert(Object[] a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // The array is indexed without a length check, so the binding must supply at least one
      // value.
      var result = a_value[0] as ATCallCenterCall;

      // A missing call, or a value of another type, gives null text.
      if (result == null)
        return null;

      // An empty name falls back to the partner's display number.
      if (string.IsNullOrEmpty(result.Name))
        return result.GetPartnerNumber().DisplayNumber;

      return result.Name;
    }

    /// <summary>
    /// Unused callback for back transformation.
    /// </summary>
    public Object[] ConvertBack(Object a_value, Type[] a_targetTypes, Object a_parameter, CultureInfo a_culture)
    {
      return new Object[] { DependencyProperty.UnsetValue };
    }

    #endregion

  } // class CallCenterCallerDisplayConverter

} // namespace CALBEREL.XPhone.Converters
