using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Represents SpeechConversationBehaviorTypeToStringConverter
    /// </summary>
    public sealed class SpeechConversationBehaviorTypeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Values that are not SpeechConversationBehaviorType pass through unchanged.
            if (a_value is SpeechConversationBehaviorType)
            {
                var type = (SpeechConversationBehaviorType)a_value;
                return Process(type);
            }

            return a_value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Processes the given SpeechConversationBehaviorType value
        /// </summary>
        /// <param name="a_value">The speech conversation behavior type value</param>
        /// <returns>Returns the appropriate localized text value</returns>
        private static object Process(SpeechConversationBehaviorType a_value)
        {
            // Maps each behavior to its localized label.
            switch (a_value)
            {
                case SpeechConversationBehaviorType.ShowConversationInsteadOfToast:
                    return Resource.ConfigurationExtended_ShowWindowInsteadOfToastOnPhoneCall;
                case SpeechConversationBehaviorType.ShowToastAndBringAcceptedConversationToFront:
                    return Resource.ConfigurationExtended_CommanderBringToFrontOnPhoneCall;
                case SpeechConversationBehaviorType.ShowToastAndKeepAcceptedConversationInBackground:
                    return Resource.ConfigurationExtended_ShowToastAndKeepAcceptedConversationInBackground;
                // Unknown enum values get the same label as ShowConversationInsteadOfToast.
                default:
                    return Resource.ConfigurationExtended_ShowWindowInsteadOfToastOnPhoneCall;
            }
        }
    }
}
