/*
 * Computes a ForwardingIconStates value (All, OnlyOutbound or OutboundExceptionalInbound, each
 * with a hover variant). It uses the forwarding tuple, the mouse-over flag, the connected
 * ConsolidatedDevice and the device collection in a_values[0] to a_values[3]. Convert picks the
 * category from the follow-me flag and the forwarding mode, and the three private helpers only add
 * the hover variant. If any of the four inputs is missing, null is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts the number forwardig tuple and the mouse over state of the forwarding control to a visual icon state.
    /// </summary>
    public sealed class ForwardingToIconConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Tuple<XPForwarding, string> forwarding = a_values[0] as Tuple<XPForwarding, string>;
            bool? mouseover = a_values[1] as bool?;
            ConsolidatedDevice connectedDevice = a_values[2] as ConsolidatedDevice;
            // This is computed before the null check, so a missing collection is only enumerated
            // once it is present.
            ATReadOnlyObservableCollectionVM<IXPDevice> devices = a_values[3] as ATReadOnlyObservableCollectionVM<IXPDevice>;
            // True when at least one device in the collection reports IsAnyDeviceStandalone; this
            // blocks the plain Outbound result for the internal and external modes below.
            bool anyDeviceStandalone = devices != null && devices.Any(a => a.IsAnyDeviceStandalone());
            if (forwarding == null || forwarding.Item1 == null || mouseover == null || connectedDevice == null || devices == null)
            {
                return null;
            }
            else if (forwarding.Item1.IsFollowMe)
            {
                // For follow-me the mapping is the reverse of plain forwarding: an active mode
                // gives All and mode Off gives Outbound.
                if (forwarding.Item1.ForwardMode != ATTSimpleForwardMode.Off)
                {
                    return this.All(mouseover.Value);
                }
                else
                {
                    return this.Outbound(mouseover.Value);
                }
            }
            else
            {
                switch (forwarding.Item1.ForwardMode)
                {
                    case ATTSimpleForwardMode.Off:
                        return this.All(mouseover.Value);
                    case ATTSimpleForwardMode.Unconditional:
                        return this.Outbound(mouseover.Value);
                    case ATTSimpleForwardMode.DoNotDisturb:
                        return this.Outbound(mouseover.Value);
                    case ATTSimpleForwardMode.UnconditionalInternal:
                        // Internal and external forwarding share one rule: Outbound only when no
                        // standalone any-device exists and the connected device is an any-device
                        // or softphone. Example: a connected softphone while one device is
                        // standalone gives OutboundExceptionalInbound, or its Hover state with the
                        // mouse over.
                        if (!anyDeviceStandalone &&
                            (connectedDevice.TelephonyDevice.IsAnyDevice() ||
                             connectedDevice.TelephonyDevice.IsSoftphoneDevice()))
                        {
                            return this.Outbound(mouseover.Value);
                        }
                        else
                        {
                            return this.OutboundExceptionalInbound(mouseover.Value);
                        }
                    case ATTSimpleForwardMode.UnconditionalExternal:
                        if (!anyDeviceStandalone &&
                            (connectedDevice.TelephonyDevice.IsAnyDevice() ||
                             connectedDevice.TelephonyDevice.IsSoftphoneDevice()))
                        {
                            return this.Outbound(mouseover.Value);
                        }
                        else
                        {
                            return this.OutboundExceptionalInbound(mouseover.Value);
                        }
                    // Modes without a case give null, so no icon state is chosen.
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Each helper returns the Hover member of its pair when a_mouseover is true, the plain
        /// member otherwise.
        /// </summary>
        private ForwardingIconStates All(bool a_mouseover)
        {
            if (a_mouseover)
            {
                return ForwardingIconStates.AllHover;
            }
            else
            {
                return ForwardingIconStates.All;
            }
        }

        private ForwardingIconStates Outbound(bool a_mouseover)
        {
            if (a_mouseover)
            {
                return ForwardingIconStates.OnlyOutboundHover;
            }
            else
            {
                return ForwardingIconStates.OnlyOutbound;
            }
        }

        private ForwardingIconStates OutboundExceptionalInbound(bool a_mouseover)
        {
            if (a_mouseover)
            {
                return ForwardingIconStates.OutboundExceptionalInboundHover;
            }
            else
            {
                return ForwardingIconStates.OutboundExceptionalInbound;
            }
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
