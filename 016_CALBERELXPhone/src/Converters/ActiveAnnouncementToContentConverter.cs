/*
 * Builds the display text for a voicemail announcement from its name, an optional description and
 * a not-configured marker. The text can be cut to a length given by the converter parameter.
 * Values that are not announcements pass through unchanged, and ConvertBack produces no value.
 */
using CALBEREL.Atlas.UMS;
using CALBEREL.XPhone.Properties;
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ActiveAnnouncementToContentConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var announcement = a_value as UMSVoicemailAnnouncement;

            if (announcement != null)
            {
                var stringBuilder = new StringBuilder();

                // Maximale Länge ermitteln
                var maxLengthText = 0;
                // If the parameter is missing or is not an integer, TryParse leaves maxLengthText
                // at 0, which turns truncation off.
                if (a_parameter != null)
                    int.TryParse(a_parameter.ToString(), out maxLengthText);

                stringBuilder.Append(announcement.Name);

                if (!string.IsNullOrEmpty(announcement.Description))
                {
                    stringBuilder.Append(" - ");
                    var announcementName = announcement.Description;
                    stringBuilder.Append(announcementName);
                }

                if (!announcement.IsConfigured)
                {
                    stringBuilder.Append(" ");
                    stringBuilder.Append(Resource.ConfigurationVoicemail_NotConfigured);
                }

                var finalString = stringBuilder.ToString();

                // Example: with parameter "10" and text "Welcome - Office", the first 10
                // characters "Welcome - " plus "..." are returned, 13 characters in all. A limit
                // of zero or below never truncates.
                if (maxLengthText > 0 && finalString.Length > maxLengthText)
                {
                    return finalString.Substring(0, maxLengthText) + "...";
                }
                return finalString;
            }
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
