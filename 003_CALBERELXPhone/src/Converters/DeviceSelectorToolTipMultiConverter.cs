/*
 * Builds a device selector tooltip from a consolidated device and an optional parallel-ringing
 * flag. A softphone device that has an audio device gets several lines: the device line, a
 * parallel-ringing line when the flag is set, then a softphone desktop line naming the audio
 * device and its HID state. Any other device gets only the device line. A null or non-device first
 * value gives an empty string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Converters
{
	public sealed class DeviceSelectorToolTipMultiConverter : IMultiValueConverter
	{
		public object Convert(object[] a_values, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding must supply at least two values. The as-casts turn a wrong type into
			// null instead of throwing.
			ConsolidatedDevice consolidatedDevice = a_values[0] as ConsolidatedDevice;
			bool? isParallelRingingActive = a_values[1] as bool?;

			if (consolidatedDevice != null)
			{
				if (consolidatedDevice.TelephonyDevice.IsSoftphoneDevice() && consolidatedDevice.AudioDevice != null)
				{
					StringBuilder title = new StringBuilder();
					title.AppendLine(String.Format(Properties.Resource.DeviceSelectorToolTip_Device, consolidatedDevice.TelephonyDevice.DisplayName));

					// True adds the active line and false adds the inactive line. Null, from an
					// unset or non-bool input, adds neither.
					if (isParallelRingingActive.GetValueOrDefault() == true)
					{
						title.AppendLine(String.Format(Properties.Resource.DeviceSelectorToolTip_ParallelRingingActive));
					}

					if (isParallelRingingActive == false)
					{
						title.AppendLine(String.Format(Properties.Resource.DeviceSelectorToolTip_ParallelRingingInactive));
					}

					// A null HID flag is shown the same way as false, with the not-active text.
					if (consolidatedDevice.AudioDevice.EnableHIDPhone != null)
					{
						if (consolidatedDevice.AudioDevice.EnableHIDPhone == true)
						{
							title.Append(String.Format("Softphone Desktop (" + consolidatedDevice.AudioDevice.DisplayName + "), " + Properties.Resource.DeviceSelectorToolTip_SoftphoneDeviceHidActive));
						}
						else
						{
							title.Append(String.Format("Softphone Desktop (" + consolidatedDevice.AudioDevice.DisplayName + "), " + Properties.Resource.DeviceSelectorToolTip_SoftphoneDeviceHidNotActive));
						}
					}
					else
                    {
						title.Append(String.Format("Softphone Desktop (" + consolidatedDevice.AudioDevice.DisplayName + "), " + Properties.Resource.DeviceSelectorToolTip_SoftphoneDeviceHidNotActive));
					}

					return title.ToString();
				}
				else
				{
					return String.Format(Properties.Resource.DeviceSelectorToolTip_Device, consolidatedDevice.TelephonyDevice.DisplayName);
				}
			}
			else
			{
				return String.Empty;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { DependencyProperty.UnsetValue };
		}
	}
}
