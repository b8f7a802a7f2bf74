/*
 * Returns true when a bound contact field is absent or blank, so views can react to empty fields.
 * Null, a value that is not a VDCField, or a field whose Value is null, empty or whitespace all
 * give true. ConvertBack returns UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.VDir.Contacts;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
    public sealed class EmptyVDCFieldToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null)
            {
                return true;
            }
            VDCField value = a_value as VDCField;

            return value == null || String.IsNullOrWhiteSpace(value.Value);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
