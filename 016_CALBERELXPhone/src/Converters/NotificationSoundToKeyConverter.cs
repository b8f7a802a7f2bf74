/*
 * Shows the key of a notification sound entry bound as a string key-value pair. Any other value is
 * returned as is, and ConvertBack produces no value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class NotificationSoundToKeyConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // KeyValuePair is a struct, so the type test also rules out null.
            if (a_value is KeyValuePair<string, string>)
            {
                return ((KeyValuePair<string, string>)a_value).Key;
            }
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
