/*
 * Maps a chat conversation behavior setting to its localized display text for one-way bindings.
 * Convert hands each enum value to Process, which picks a resource string, and ConvertBack returns
 * DependencyProperty.UnsetValue, so the binding never writes anything back to the source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Returns a string representation of a <see cref="ChatConversationBehaviorType"/>
  /// </summary>
  public sealed class ChatConversationBehaviorTypeToStringConverter : IValueConverter
  {

    #region + Public Methods +

    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Anything that is not the enum, including null, passes through unchanged, so the binding
      // shows whatever it was given.
      if (a_value is ChatConversationBehaviorType)
      {
        ChatConversationBehaviorType value = (ChatConversationBehaviorType)a_value;
        return Process(value);
      }

      return a_value;
    }

    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      return DependencyProperty.UnsetValue;
    }

    #endregion

    #region + Non-Public Methods +

    private static Object Process(ChatConversationBehaviorType a_value)
    {
      switch (a_value)
      {
        case ChatConversationBehaviorType.HideToastAfterShortTime:
          return Resource.ConfigurationExtended_HideToastAfterShortTime;

        case ChatConversationBehaviorType.DontHideToastAutomatically:
          return Resource.ConfigurationExtended_DontHideToastAutomatically;

        case ChatConversationBehaviorType.NoToastAndBringToFront:
          return Resource.ConfigurationExtended_NoToastAndBringToFront;

        // Numeric values outside the named members fall back to the short-time hiding text, so the
        // display is never empty.
        default:
          return Resource.ConfigurationExtended_HideToastAfterShortTime;
      }
    }

    #endregion

  } // class ChatConversationBehaviorTypeToStringConverter

} // namespace CALBEREL.XPhone.Converters
