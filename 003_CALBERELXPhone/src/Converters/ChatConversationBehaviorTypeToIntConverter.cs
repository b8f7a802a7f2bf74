using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Converters
{
  /// <summary>
  /// Returns a <see cref="ChatConversationBehaviorType"/> from or to a <see cref="Byte"/>
  /// </summary>
  public sealed class ChatConversationBehaviorTypeToIntConverter : IValueConverter
  {
    #region + Public Methods +

    /// <summary>
    /// Converts the specified value to an Int.
    /// </summary>
    /// <param name="a_value">The value produced by the binding source.</param>
    /// <param name="a_targetType">The type of the binding target property.</param>
    /// <param name="a_parameter">Ignored</param>
    /// <param name="a_culture">Ignored</param>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Only an Int32 target is served; any other target gets UnsetValue.
      if (a_targetType != typeof(Int32)) return DependencyProperty.UnsetValue;

      // The value goes through Byte, so the enum's values must fit in 0 to 255; -1 stands for a
      // value of another type.
      return (a_value is ChatConversationBehaviorType pref) ? (Byte)pref : -1;
    }

    /// <summary>
    /// Converts the specified value back to a <see cref="ChatConversationBehaviorType"/>
    /// </summary>
    /// <param name="a_value">The value produced by the binding source.</param>
    /// <param name="a_targetType">The type of the binding target property.</param>
    /// <param name="a_parameter">Ignored</param>
    /// <param name="a_culture">Ignored</param>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
    {
      // Only a ChatConversationBehaviorType target is served.
      if (a_targetType != typeof(ChatConversationBehaviorType)) return DependencyProperty.UnsetValue;

      // The int is cut to its low byte, so 256 turns into 0; a number that names no member is
      // still returned as an enum value.
      return (a_value is int intValue) ? (ChatConversationBehaviorType)(Byte)intValue : DependencyProperty.UnsetValue;
    }

    #endregion

  } // class ChatConversationBehaviorTypeToIntConverter

} // namespace CALBEREL.XPhone.Converters
