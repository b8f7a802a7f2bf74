/*
 * Reports as a bool whether a ConsolidatedDevice's AudioDevice differs from
 * ATTAudioDeviceConfig.DefaultDisabled. Writing back is not supported.
 */
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Classes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts the soft telephone of the device to a boolean value for activation
    /// </summary>
    public class IsSoftphoneAvailableConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null)
            {
                // A null binding value is reported as false.
                return false;
            }

            var device = a_value as ConsolidatedDevice;
            return ATTAudioDeviceConfig.DefaultDisabled != device?.AudioDevice;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // The binding can only read; any attempt to write back throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
