/*
 * Chooses the icon state for the forwarding target from the forwarding tuple in a_values[0] and
 * the mouse-over flag in a_values[1]. The conditions are tested in a fixed order and the first
 * match wins, each giving its hover variant when the mouse is over. Missing inputs, or a
 * forwarding that matches no condition, give null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class ForwardingTargetToIconConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Tuple<XPForwarding, string> xpForwarding = a_values[0] as Tuple<XPForwarding, string>;
            // The as-cast yields null for anything but a boxed bool, which the next check rejects.
            bool? mouseIsOver = a_values[1] as bool?;
            if (xpForwarding != null && xpForwarding.Item1 != null && mouseIsOver != null)
            {
                // Follow-me with forwarding Off is tested first; a follow-me forwarding in any
                // other mode falls through to the checks below.
                if (xpForwarding.Item1.IsFollowMe && xpForwarding.Item1.ForwardMode == ATTSimpleForwardMode.Off)
                {
                    if (mouseIsOver.Value)
                    {
                        return ForwardingTargetIconStates.FollowMeActiveStateHover;
                    }
                    else
                    {
                        return ForwardingTargetIconStates.FollowMeActiveState;
                    }
                }
                else if (xpForwarding.Item1.ForwardMode == ATTSimpleForwardMode.DoNotDisturb)
                {
                    if (mouseIsOver.Value)
                    {
                        return ForwardingTargetIconStates.DoNotDisturbStateHover;
                    }
                    else
                    {
                        return ForwardingTargetIconStates.DoNotDisturbState;
                    }
                }
                else if (xpForwarding.Item1.ForwardNumber.IsVoicemail)
                {
                    if (mouseIsOver.Value)
                    {
                        return ForwardingTargetIconStates.VoicemailStateHover;
                    }
                    else
                    {
                        return ForwardingTargetIconStates.VoicemailState;
                    }
                }
                else if (xpForwarding.Item1.ForwardNumber.Symbol == ATTDeviceSymbol.SOFTPHONE)
                {
                    if (mouseIsOver.Value)
                    {
                        return ForwardingTargetIconStates.SoftphoneStateHover;
                    }
                    else
                    {
                        return ForwardingTargetIconStates.SoftphoneState;
                    }
                }
                else if (xpForwarding.Item1.ForwardNumber.Symbol == ATTDeviceSymbol.PHONE)
                {
                    if (mouseIsOver.Value)
                    {
                        return ForwardingTargetIconStates.PhoneStateHover;
                    }
                    else
                    {
                        return ForwardingTargetIconStates.PhoneState;
                    }
                }
                else if (xpForwarding.Item1.ForwardNumber.Symbol == ATTDeviceSymbol.DESKTOP)
                {
                    if (mouseIsOver.Value)
                    {
                        return ForwardingTargetIconStates.FollowMeActiveStateHover;
                    }
                    else
                    {
                        return ForwardingTargetIconStates.FollowMeActiveState;
                    }
                }
            }
            // Null when nothing matched, for example a target that is neither voicemail,
            // softphone, phone nor desktop.
            return null;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter,
            CultureInfo a_culture)
        {
            // One-way only; converting back yields a single UnsetValue.
            return new object[] { System.Windows.DependencyProperty.UnsetValue };
        }
    }
}
