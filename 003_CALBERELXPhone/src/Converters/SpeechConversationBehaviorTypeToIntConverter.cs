using CALBEREL.XPhone.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Represents SpeechConversationBehaviorTypeToIntConverter
    /// </summary>
    public sealed class SpeechConversationBehaviorTypeToIntConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Only a binding to an int property gets a value; any other target type is left unset.
            if (a_targetType != typeof(int))
            {
                return DependencyProperty.UnsetValue;
            }

            // The enum is narrowed to a byte, then boxed as int; a value of any other type gives
            // -1.
            return a_value is SpeechConversationBehaviorType ? (byte)(SpeechConversationBehaviorType)a_value : -1;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>A converted value.If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_targetType != typeof(SpeechConversationBehaviorType))
            {
                return DependencyProperty.UnsetValue;
            }

            // Only a boxed int is accepted, so a selected index arriving as another numeric type
            // is ignored.
            if (!(a_value is int))
            {
                return DependencyProperty.UnsetValue;
            }

            var value = (int)a_value;

            // The cast through byte keeps only the low eight bits; for example 257 becomes 1, and
            // -1 becomes 255.
            return (SpeechConversationBehaviorType)(byte)value;
        }
    }
}
