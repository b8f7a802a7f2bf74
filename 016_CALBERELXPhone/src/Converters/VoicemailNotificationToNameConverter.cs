/*
 * Shows the Name of a voicemail notification combo box item. Any other value, including null, is
 * returned unchanged, and ConvertBack produces no value.
 */
using CALBEREL.XPhone.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class VoicemailNotificationToNameConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var item = a_value as VoicemailNotificationComboBoxItem;
            if (item != null)
            {
                return item.Name;
            }
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // UnsetValue tells the binding engine that no value is produced.
            return DependencyProperty.UnsetValue;
        }
    }
}
