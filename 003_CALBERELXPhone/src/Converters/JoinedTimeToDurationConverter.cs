/*
 * Turns the connection timestamp in the first bound value into elapsed mm:ss text against the
 * local clock at the moment the binding runs, so the shown time only moves forward when the
 * binding is evaluated again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converter for connected time to duration
    /// </summary>
    public class JoinedTimeToDurationConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var value = a_values[0];

            DateTime connectedTime;

            if (value is DateTime time)
            {
                connectedTime = time;
            }
            else
            {
                return string.Empty;
            }

            // Converted to local time so that it can be subtracted from DateTime.Now below.
            var joinedDateTime = connectedTime.ToLocalTime();

            // Initial/zero value
            if (connectedTime == DateTime.MinValue)
            {
                return string.Empty;
            }

            var duration = (DateTime.Now - joinedDateTime);

            if (duration.CompareTo(TimeSpan.Zero) < 0)
            {
                duration = TimeSpan.Zero; // ignore clock differences (won't look nice in the UI)
            }

            if (a_parameter != null && a_parameter.ToString().Equals("ShowMin"))
            {
                // Only the Minutes and Seconds parts are shown, so 1 h 5 min 7 s gives "05:07".
                // The check for "ShowMin" is case-sensitive.
                return string.Format(duration.Minutes.ToString("D2") + ":" + duration.Seconds.ToString("D2") + " min");
            }

            return string.Format(duration.Minutes.ToString("D2") + ":" + duration.Seconds.ToString("D2"));
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return new [] { DependencyProperty.UnsetValue};
        }

        #endregion
    }
}
