/*
 * Shows the primary-device icon only for a follow-me forwarding whose mode is Off, the same case
 * in which ForwardingTargetToIconConverter shows the follow-me active state. Any other value gives
 * false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class PrimaryDeviceIconIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var xpForwarding = value as Tuple<XPForwarding, string>;
            if (xpForwarding != null &&
                xpForwarding.Item1.IsFollowMe &&
                xpForwarding.Item1.ForwardMode == ATTSimpleForwardMode.Off)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
