/*
 * Picks the icon or display text for the device shown in the forwarding selector, chosen by the
 * string parameter "Icon" or "DisplayName". Only follow-me forwardings give a result: with
 * forwarding mode Off the follow-me CTI device is shown, otherwise the forwarding's own Device.
 * Every other case returns false, including a non-tuple value, a missing parameter, a forwarding
 * without follow-me, or an unknown parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class DeviceInfoInForwardingSelectorConverter : IValueConverter
    {
        /// <summary>
        /// This function returns the device of the forwarding-number:
        /// if followme: then the connected dispdevice is displayed
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Tuple<XPForwarding, string> xpForwarding = a_value as Tuple<XPForwarding, string>;
            if (xpForwarding != null)
            {
                string param = a_parameter as string;
                if (param != null && xpForwarding.Item1.IsFollowMe)
                {
                    if (xpForwarding.Item1.ForwardMode == ATTSimpleForwardMode.Off)
                    {
                        if (param.Equals("Icon"))
                        {
                            return xpForwarding.Item1.FollowMeCTIDevice.Symbol;
                        }
                        else if (param.Equals("DisplayName"))
                        {
                            // Name and number are joined by a bar; for example, DisplayName "Desk"
                            // and number "200" give "Desk | 200".
                            return String.Format("{0} | {1}",
                                xpForwarding.Item1.FollowMeCTIDevice.DisplayName,
                                xpForwarding.Item1.FollowMeCTIDevice.LineAddress.DisplayNumber);
                        }
                    }
                    else
                    {
                        if (param.Equals("Icon"))
                        {
                            return xpForwarding.Item1.Device.Symbol;
                        }
                        else if (param.Equals("DisplayName"))
                        {
                            // With forwarding active, the device name is placed into the localized
                            // ForwardingSelector_ActiveDevice format.
                            return String.Format(Properties.Resource.ForwardingSelector_ActiveDevice,
                                xpForwarding.Item1.Device.DisplayName);
                        }
                    }
                }
            }
            // The result is false, not null or UnsetValue, for every input that matched no branch.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
