/*
 * Builds the tooltip for the device arrow from the forwarding tuple in a_values[0] and the
 * connected ConsolidatedDevice in a_values[1], only for the parameter "devicearrow". Each case
 * picks a resource format and one device name. With forwarding active the connected device is
 * named; with it Off the forwarding's own Device is named, using separate texts for follow-me and
 * plain forwarding. Missing inputs or other parameters give an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class XPForwardingToToolTipMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// This function converts the forwarding-object and device-object to text for a tooltip
        /// </summary>
        /// <param name="parameter">"devicearrow" = Show devicename only</param>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Tuple<XPForwarding, string> forwardResult = a_values[0] as Tuple<XPForwarding, string>;
            ConsolidatedDevice device = a_values[1] as ConsolidatedDevice;
            string parameter = a_parameter as string;

            if (forwardResult != null && device != null && forwardResult.Item1 != null && parameter != null)
            {
                if (parameter.Equals("devicearrow"))
                {
                    if (forwardResult.Item1.IsFollowMe)
                    {
                        // Example: follow-me in an active mode names device.TelephonyDevice with
                        // the FollowMeOn text; the same forwarding with mode Off names
                        // Item1.Device with the FollowMeOff text.
                        if (forwardResult.Item1.ForwardMode != ATTSimpleForwardMode.Off)
                        {
                            return String.Format(Properties.Resource.ForwardingIconDeviceToolTip_FollowMeOn,
                                device.TelephonyDevice.DisplayName);
                        }
                        else
                        {
                            return String.Format(Properties.Resource.ForwardingIconDeviceToolTip_FollowMeOff,
                                forwardResult.Item1.Device.DisplayName);
                        }
                    }
                    else
                    {
                        // Plain forwarding uses the same split: Off names the forwarding's Device,
                        // and any other mode names the connected device.
                        if (forwardResult.Item1.ForwardMode == ATTSimpleForwardMode.Off)
                        {
                            return String.Format(Properties.Resource.ForwardingIconDeviceToolTip_ForwardingOff,
                                forwardResult.Item1.Device.DisplayName);
                        }
                        else
                        {
                            return String.Format(Properties.Resource.ForwardingIconDeviceToolTip_ForwardingOn,
                                device.TelephonyDevice.DisplayName);
                        }
                    }
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter,
            CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }

        /// <summary>
        /// Null gives an empty string. A description is returned alone for "short" or joined as
        /// "description | number" otherwise, and without a description only DisplayNumber remains.
        /// </summary>
        private static string GetForwardingNumber(XPCallNumber number, string parameter)
        {
            if (number != null)
            {
                if (!string.IsNullOrWhiteSpace(number.Description))
                {
                    if (parameter == "short")
                    {
                        return number.Description;
                    }
                    else
                    {
                        return string.Format("{0} | {1}", number.Description, number.DisplayNumber);
                    }
                }
                else
                {
                    return number.DisplayNumber;
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
