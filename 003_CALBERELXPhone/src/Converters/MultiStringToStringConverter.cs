/*
 * Joins several bound values into one display string, with the converter parameter between them,
 * or a single space when no parameter is given. Null values are skipped. Every other value is
 * turned into trimmed text by GetStringFromValue, which VDCFieldToStringConverter also uses.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Converters
{
    public sealed class MultiStringToStringConverter : IMultiValueConverter
    {
        #region IValueConverter Members

        public object Convert(object[] a_values, Type a_targetType, object a_parameterSeparator, CultureInfo a_culture)
        {
            string separator = (a_parameterSeparator == null) ? " " : a_parameterSeparator.ToString();
            
            StringBuilder builder = new StringBuilder();
            foreach (object value in a_values)
            {
                if (value != null)
                {
                    // The separator goes before each non-null value except the first. Values that
                    // produce empty text, such as UnsetValue, still get a separator, so "A",
                    // UnsetValue, "B" gives "A  B" with two spaces.
                    if (builder.Length > 0)
                    {
                        builder.Append(separator);
                    }
                    builder.Append(GetStringFromValue(value));
                }
            }
            return builder.ToString();
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] {DependencyProperty.UnsetValue};
        }

        #endregion

        internal static string GetStringFromValue(object a_value)
        {
            var value = a_value as VDCField;
            if (value != null)
            {
                if (value.Value == null)
                    return string.Empty;
                return value.Value.Trim();
            }

            if( a_value == DependencyProperty.UnsetValue)
                return String.Empty;

            if (a_value == null)
                return String.Empty;
            return a_value.ToString().Trim();
        }
    }
}
