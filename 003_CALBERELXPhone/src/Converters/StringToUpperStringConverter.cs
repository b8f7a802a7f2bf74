using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Properties;

using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Returns text as upper case, depending on the parameter.
  /// </summary>
  public sealed class StringToUpperStringConverter : IValueConverter
  {

    #region + Public Methods +

    /// <summary>
    /// Converts a source value to the specified target type.
    /// </summary>
    /// <param name="value">The value produced by the binding source.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">case meta optional name for switching trough the switch statement, to return according text.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>Return the according text as string.</returns>
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
      // Without a parameter, or with a name not listed below, the result is an empty string rather
      // than null, so a bound text never shows a stale value.
      if (parameter != null)
      {
        // A parameter that is not a string turns into null here, matches no case and falls through
        // to the empty string.
        switch (parameter as string)
        {
          case "StartMeetingButton":
            return Resource.Principal_ConversationMeetingStart.ToUpper();

          case "ShowNewMessagesButton":
            return Resource.Principal_ConversationChatShowNewMessages.ToUpper();
        }
      }

      return "";
    }

    /// <summary>
    /// Display only: a two-way binding gets UnsetValue, so the source is never written.
    /// </summary>
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    { 
      return DependencyProperty.UnsetValue;
    }

    #endregion

  } // class StringToUpperStringConverter

} // namespace CALBEREL.XPhone.Converters
