/*
 * WPF value converters for appointment views. One maps the appointment filter enum to and from a
 * selected index through its integer value. The other turns an appointment entry into a one-line
 * description taken from its location, or from its organizer when the location is blank.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModel.Converters
{
    #region AppointmentFilterToSelectedIndexConverter

    public class AppointmentFilterToSelectedIndexConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// A filter value yields its integer. Any other input, null included, yields the index of
        /// the Appointment filter.
        /// </summary>
        public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture) => a_value is Classes.AppointmentFilterType v ? (int) v : (int) Classes.AppointmentFilterType.Appointment;

        /// <summary>
        /// A non-integer value becomes 0, which is then cast to the filter enum.
        /// </summary>
        public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture) => (Classes.AppointmentFilterType) (a_value is int v ? v : 0);

        #endregion
    }

    #endregion

    #region AppointmentEntryToDescriptionConverter

    public class AppointmentEntryToDescriptionConverter : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture)
        {
            var v = a_value as XPAppointmentEntry;

            if (v == null)
            {
                // Non-entry values pass through as text, and null stays null.
                return a_value == null ? null : a_value.ToString();
            }

            // Whitespace-only locations count as blank, so the organizer is used instead.
            var location = !string.IsNullOrWhiteSpace(v.Location)
                ? v.Location
                : v.Organizer;
            return RemoveLineBreaks(location);
        }
        
        /// <summary>
        /// Replaces line breaks with blanks.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <returns>String resulting from replacing the line breaks with blanks</returns>
        private string RemoveLineBreaks(string input)
        {
            // The verbatim patterns match the literal backslash-letter text. Real line breaks are
            // replaced only where they equal Environment.NewLine. Null input returns null.
            return input?.Replace(@"\r\n", " ").Replace(@"\n", " ").Replace(Environment.NewLine, " ");
        }

        /// <summary>
        /// Returning UnsetValue tells the binding that no value was produced for the source.
        /// </summary>
        public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture) => DependencyProperty.UnsetValue;

        #endregion
    }

    #endregion
}
