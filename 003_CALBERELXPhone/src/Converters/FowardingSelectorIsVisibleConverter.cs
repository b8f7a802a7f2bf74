/*
 * Decides whether the forwarding selector is visible from the forwarding tuple and the mouse-over
 * flag. The result is true only under the mouse, and then only for follow-me with forwarding Off
 * or for plain forwarding in an active mode; missing inputs give false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class FowardingSelectorIsVisibleConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            Tuple<XPForwarding, string> forwarding = a_values[0] as Tuple<XPForwarding, string>;
            bool? mouseover = a_values[1] as bool?;
            if (forwarding != null && forwarding.Item1 != null && mouseover != null)
            {
                // Hover is a precondition for every true result, so this test comes before the
                // mode checks.
                if (!mouseover.Value)
                {
                    return false;
                }

                if (forwarding.Item1.IsFollowMe)
                { 
                    if (forwarding.Item1.ForwardMode != ATTSimpleForwardMode.Off)
                    {
                        return false; //don't show for ALL follow me no matter the mouse is over or not
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (forwarding.Item1.ForwardMode != ATTSimpleForwardMode.Off)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }            
            return false;
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
