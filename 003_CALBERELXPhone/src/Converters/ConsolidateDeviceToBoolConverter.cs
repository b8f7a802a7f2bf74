/*
 * Multi-binding converter that decides whether a consolidated device row matches the selected
 * device and returns a bool. The first bound value is the row's device and the second is the
 * selected one. Missing values, fewer than two values, or values that are not ConsolidatedDevice
 * all give false. Audio devices decide first, header rows compare telephony display names, and in
 * all other cases Equals decides.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ConsolidateDeviceToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
            {
                return false;
            }
            var currentValue = a_values[0] as ConsolidatedDevice;
            var selectedDevice = a_values[1] as ConsolidatedDevice;
            if(currentValue == null || 
                selectedDevice ==null)
            {
                return false;
            }

            // For two distinct, non-header devices that both carry an audio device, the audio
            // device reference alone decides the result.
            if (!currentValue.Equals(selectedDevice)
                && !currentValue.IsHeaderRow
                && currentValue.AudioDevice != null
                && selectedDevice.AudioDevice != null)
            {
                return currentValue.AudioDevice == selectedDevice.AudioDevice;
            }
            if (currentValue.IsHeaderRow)
            {
                // Header rows match by telephony display name; a missing name gives false.
                if (currentValue.TelephonyDevice.DisplayName == null)
                {
                    return false;
                }
                return currentValue.TelephonyDevice.DisplayName.Equals(selectedDevice.TelephonyDevice.DisplayName);
            }
            return currentValue.Equals(selectedDevice);
        }

        /// <summary>
        /// The converter is one-way, so converting back always throws.
        /// </summary>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            throw new NotSupportedException();
        }
    }
}
