/*
 * Builds the tooltip for the forwarding arrow from the forwarding tuple, but only when the
 * parameter is "forwardingarrow". Follow-me with forwarding Off names the follow-me CTI device.
 * Otherwise the text depends on the forwarding mode and, for unconditional modes, on the target
 * number, which GetForwardingNumber turns into its description or display number.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class XPForwardingToToolTipConverter : IValueConverter
    {
        /// <summary>
        /// take the xp number and extract the forwarding target from object
        /// </summary>
        /// <param name="parameter">"forwardingarrow"</param>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Tuple<XPForwarding, string> xpForwarding = a_value as Tuple<XPForwarding, string>;
            string param = a_parameter as string;
            if (xpForwarding != null && xpForwarding.Item1 != null && param != null && param.Equals("forwardingarrow"))
            {
                // Checked before the switch, since the switch has no case for Off and would give
                // an empty text.
                if (xpForwarding.Item1.IsFollowMe && xpForwarding.Item1.ForwardMode == ATTSimpleForwardMode.Off)
                {
                    return String.Format(Properties.Resource.ForwardingIconSelectorToolTip_FollowMeOff,
                        xpForwarding.Item1.FollowMeCTIDevice.DisplayName);
                }
                else
                {
                    switch (xpForwarding.Item1.ForwardMode)
                    {
                        case ATTSimpleForwardMode.Unconditional:
                            return String.Format(Properties.Resource.ForwardingIconSelectorToolTip_ForwardingUnconditional,
                                GetForwardingNumber(xpForwarding.Item1.ForwardNumber, "short"));
                        case ATTSimpleForwardMode.DoNotDisturb:
                            return String.Format(Properties.Resource.ForwardingIconSelectorToolTip_ForwardingDnd);
					    // Internal and external forwarding add the forwarding's own device name as
					    // a second format argument.
					    case ATTSimpleForwardMode.UnconditionalInternal:
                            return String.Format(Properties.Resource.ForwardingIconSelectorToolTip_ForwardingUnconditionalInt,
                                GetForwardingNumber(xpForwarding.Item1.ForwardNumber, "short"),
                                xpForwarding.Item1.Device.DisplayName);
					    case ATTSimpleForwardMode.UnconditionalExternal:
                            return String.Format(Properties.Resource.ForwardingIconSelectorToolTip_ForwardingUnconditionalExt,
                                GetForwardingNumber(xpForwarding.Item1.ForwardNumber, "short"),
                                xpForwarding.Item1.Device.DisplayName);
                    }
                }
            }

            // Empty text for a missing tuple, another parameter, plain forwarding Off, or any mode
            // without a case.
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        private static string GetForwardingNumber(XPCallNumber number, string parameter)
        {
            // A null number gives an empty string.
            if (number != null)
            {
                // A description wins over the number: "short" returns it alone, and any other
                // parameter joins both, e.g. "Office" and "100" give "Office | 100". Without a
                // description, only DisplayNumber is shown.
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
