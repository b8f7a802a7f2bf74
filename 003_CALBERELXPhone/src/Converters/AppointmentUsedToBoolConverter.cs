/*
 * Binds an appointment-use setting to toggle controls: Convert checks whether the value's text
 * equals the parameter's text, and ConvertBack turns the bool into an int.
 */
using System;
using System.Windows.Data;

using CALBEREL.Atlas.UserPresence;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert den <see cref="AUPAppointmentUse"/>-Status zu einem bool.
    /// </summary>
    public sealed class AppointmentUsedToBoolConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return a_value != null && a_parameter != null && a_value.ToString() == a_parameter.ToString();
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_value is bool)
            {
                bool boolVal = (bool)a_value;

                // Only an int target with parameter "0" or "1" is mapped: true with "1" gives 1,
                // true with "0" gives 0, false with "0" gives 1.
                if (a_parameter != null && a_targetType == typeof(int))
                {
                    switch (a_parameter.ToString())
                    {
                        case "0":
                            return !boolVal ? 1 : 0;
                        case "1":
                            return boolVal ? 1 : 0;
                    }
                }
            }

            // Every other case gives -1.
            return -1;
        }
    }
}
