/*
 * Turns a BusylightUsage into a Visibility, not a bool: Collapsed for Deactivated and Visible for
 * every other member, so a bound element hides when the busylight is off.
 */
using CALBEREL.XPhone.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts the <see cref="BusylightUsage"/> to a boolean value if busylight is deactivated or not.
    /// </summary>
    public sealed class BusylightDeactivationCheckConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is BusylightUsage)
            {
                if (a_value is BusylightUsage && (BusylightUsage)a_value == BusylightUsage.Deactivated)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            // Values of any other type, null included, pass through unchanged.
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Whatever comes back from the target, the result is Deactivated.
            return BusylightUsage.Deactivated;
        }
    }
}
