/*
 * Formats a DateTime as a localized weekday name followed by its short date, for display in a chat
 * conversation.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert ein Datum in einen Text mit Wochentag
    /// </summary>
    public sealed class ChatMessageDateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Datum</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Wochentag und Datum als String</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Null or any value that is not a DateTime yields UnsetValue, so WPF falls back to the
            // binding's FallbackValue or the default value.
            if (!(a_value is DateTime))
                return System.Windows.DependencyProperty.UnsetValue;
            
            var dateTimeValue = (DateTime)a_value;
            // Each weekday picks its resource text; a Monday, for example, becomes the
            // Principal_ConversationChatMonday text, a comma and a space, then ToShortDateString,
            // which formats with the current thread culture and not with a_culture.
            switch (dateTimeValue.DayOfWeek)
            {
                case DayOfWeek.Monday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatMonday, dateTimeValue.ToShortDateString());
                case DayOfWeek.Tuesday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatTuesday, dateTimeValue.ToShortDateString());
                case DayOfWeek.Wednesday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatWednesday, dateTimeValue.ToShortDateString());
                case DayOfWeek.Thursday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatThursday, dateTimeValue.ToShortDateString());
                case DayOfWeek.Friday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatFriday, dateTimeValue.ToShortDateString());
                case DayOfWeek.Saturday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatSaturday, dateTimeValue.ToShortDateString());
                case DayOfWeek.Sunday: return string.Format("{0}, {1}", Resource.Principal_ConversationChatSunday, dateTimeValue.ToShortDateString());
            }
            // The switch returns above for all seven named DayOfWeek values, so this line is
            // reached only for a value outside them.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // No text is parsed back into a date.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
