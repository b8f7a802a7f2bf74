namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.Atlas.Journal;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents SecondAndThirdStringToStringWithSeparatorConverter
    /// </summary>
    public sealed class SecondAndThirdStringToStringWithSeparatorConverter : IMultiValueConverter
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
        public object Convert(object[] a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Expects up to four bindings: first part, second part, third part and an
            // ATComStateEnum at index 3.
            var values = a_value;
            if (values == null)
            {
                return string.Empty;
            }

            // A missing or mistyped fourth value gives NULL, whose com type is then tested below
            // like any other state.
            var comState = a_value.Length > 3 && a_value[3] is ATComStateEnum ? (ATComStateEnum)a_value[3] : ATComStateEnum.Unknown;
            var partValues = Array.ConvertAll(values, obj => obj == null ? string.Empty : obj.ToString());

            // The third part counts only for incoming or outgoing entries, so for other states it
            // is never shown.
            var isSecondPartDefined = partValues.Length >= 2 && (!string.IsNullOrWhiteSpace(partValues[1]));
            var isThirdPartDefined = partValues.Length > 2 && !string.IsNullOrWhiteSpace(partValues[2])
            && comState.GetComType() == ATComType.Phone;

            if (!isSecondPartDefined && !isThirdPartDefined)
            {
                return string.Empty;
            }

            // A parameter that is not a string falls back to "|"; an empty string parameter means
            // no separator and no padding spaces.
            var separator = (a_parameter as string) ?? "|";

            if (!string.IsNullOrEmpty(separator))
            {
                separator = " " + separator + " ";
            }

            // The first part is not returned; it only decides whether the output starts with a
            // separator, which suggests the caller shows it just before this text. Example with
            // "Anna", "Sales", "123": " | Sales | 123".
            var isFirstPartDefined = !string.IsNullOrWhiteSpace(partValues[0]);

            // Here the third part must be defined, since at least one of the two was.
            if (!isSecondPartDefined)
            {
                if (isFirstPartDefined)
                {
                    return separator + partValues[2];
                }

                return partValues[2];
            }

            if (!isFirstPartDefined)
            {
                if (!isThirdPartDefined)
                {
                    return partValues[1];
                }

                return partValues[1] + separator + partValues[2];
            }

            string result = separator + partValues[1];

            if (isThirdPartDefined)
            {
                result += separator + partValues[2];
            }

            return result;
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
        public object[] ConvertBack(object a_value, Type[] a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { System.Windows.DependencyProperty.UnsetValue };
        }
    }
}
