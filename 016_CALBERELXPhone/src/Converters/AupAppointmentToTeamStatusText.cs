/*
 * Shows the team status text of a presence appointment. It returns an empty string when the value
 * is not an appointment or has no team status text, and the binding is one-way.
 */
using CALBEREL.Atlas.UserPresence;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AUPAppointment = CALBEREL.Atlas.UserPresence.AUPAppointment;

namespace CALBEREL.XPhone.Converters
{
    public class AupAppointmentToTeamStatusText : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var appointment = a_value as AUPAppointment;
            // TeamStatusText is checked for null before its Value is read.
            if (appointment != null &&
                appointment.TeamStatusText != null)
                return appointment.TeamStatusText.Value;
            return string.Empty;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
