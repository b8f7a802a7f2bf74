using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Ersetzte Emoticons im Text durch codeierte Sequenz.
    /// </summary>
    public sealed class EmoticonsToTextConverter : IValueConverter
    {
        /// <summary>
        /// Erstezt Emoticons im Text
        /// </summary>
        /// <param name="a_value"></param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Parameter in Form einer Ganzzahl.</param>
        /// <param name="a_culture"></param>
        /// <returns>zuvor konvertierter String</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            string convertedText = a_value as string;
            // Null, empty or whitespace input is passed through without any replacement.
            if (string.IsNullOrWhiteSpace(convertedText))
                return a_value;

            try
            {
                convertedText = convertedText.ReplaceTextWithEmoticons();

                // The parameter is a maximum length; text longer than that is cut and gets "..."
                // appended, for example 10 with a 15 character text gives 10 characters plus
                // "...".
                string sTextLength = a_parameter as string;
                int textLength;
                if (sTextLength != null && int.TryParse(sTextLength, NumberStyles.Integer, CultureInfo.InvariantCulture, out textLength))
                {
                    return convertedText.Length > textLength
                        ? convertedText.Substring(0, textLength) + "..."
                        : convertedText;
                }
            }
            catch (Exception)
            {
            }
            // If the replacement throws, the original text is returned without shortening.
            return convertedText;
        }

        /// <summary>
        /// Nicht unterstützt.
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
