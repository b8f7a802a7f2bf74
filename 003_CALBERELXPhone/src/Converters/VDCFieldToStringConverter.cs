/*
 * Shows a single contact field or other value as trimmed text, using the same rules as
 * MultiStringToStringConverter. Null gives an empty string, and converting back yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Converters
{
    public sealed class VDCFieldToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null)
            {
                return String.Empty;
            }
            return MultiStringToStringConverter.GetStringFromValue(a_value);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
