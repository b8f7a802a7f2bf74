using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{

  /// <summary>
  /// Returns a message depending on the message count.
  /// </summary>
  public class AfterToastMessageCountToStringConverter : IValueConverter
  {
    #region + Public Methods +

    /// <summary>
    /// Converts, if the message count is greater zero, the message count to a string.
    /// </summary>
    /// <param name="a_value">An integer containing the message count.</param>
    /// <param name="a_targetType">The type of the binding target property.</param>
    /// <param name="a_parameter">The converter parameter to use. Must be null.</param>
    /// <param name="a_culture">The culture to use in the converter.</param>
    /// <returns>A converted message containing the message count.</returns>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      int messageCount;

      // Only a boxed int is accepted; a long, a string or null gives null.
      if (a_value is int)
        messageCount = (int)a_value;
      else
        return null;

      // Null for zero lets the target fall back to its empty state instead of showing "+ 0".
      if (messageCount == 0)
        return null;

      // The singular text is used only for exactly one; every other count, negative ones included,
      // takes the plural text.
      string additionalMessage = messageCount == 1 ? Resource.ConversationToaster_AdditionalChatMessage : Resource.ConversationToaster_AdditionalChatMessages;

      // For 3 this gives "+ 3 " followed by the plural resource text.
      return string.Format("+ {0} {1}", messageCount, additionalMessage);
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
      return DependencyProperty.UnsetValue;
    }
    #endregion
  }
}
