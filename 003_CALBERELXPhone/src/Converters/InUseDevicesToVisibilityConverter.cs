using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Evaluiert ob Gerät in Nutzung ist
    /// </summary>
    public sealed class InUseDevicesToVisibilityConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Singleton Instanz
        /// </summary>
        public static readonly InUseDevicesToVisibilityConverter Instance = new InUseDevicesToVisibilityConverter();

        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Telefonanlagemodelliste</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Visibility.Visible oder Collapsed</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var telephonyDevices = a_value as IEnumerable<IXPDevice>;
            if (telephonyDevices != null)
            {
                // Visible only if at least one device is both visible and in use; an empty list
                // gives Collapsed.
                if (telephonyDevices.Any(a_device => a_device.IsVisible && a_device.IsUsed))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_values">Eine List der Telefonanlage</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Visibility.Visible oder Collapsed</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // At least two binding values are required, although only the first one is evaluated.
            if (a_values == null || a_values.Length < 2)
                return DependencyProperty.UnsetValue;

            var telephonyDevices = a_values[0] as IEnumerable<ConsolidatedDevice>;
            if (telephonyDevices != null)
            {
                // The check reads TelephonyDevice from each consolidated device.
                if(telephonyDevices.Any(a_device => a_device.TelephonyDevice.IsVisible && a_device.TelephonyDevice.IsUsed))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
