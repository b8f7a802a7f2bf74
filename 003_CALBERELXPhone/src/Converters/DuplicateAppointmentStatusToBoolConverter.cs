using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Prüft ob Leistungsmerkmal "Duplicate Appointment Status To" alleine mehrfach in der Liste der Status Einträge enthalten ist.
    /// </summary>
    public sealed class DuplicateAppointmentStatusToBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_values">Element vom Typ <see cref="AUPAppointmentStatus"/> für den der Wert angezeigt wird</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Boolean die true zurückgibt, wenn "Duplicate Appointment Status To" alleine mehrfach in der Liste der Status Einträge enthalten ist.</returns>
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length != 2)
                return false;

            var appointmentStatus = a_values[0] as AUPAppointmentStatus;
            if (appointmentStatus != null)
            {
                var statusList = a_values[1] as List<AUPAppointmentStatus>;
                if (statusList != null)
                {
                    // Only entries without an icon count as pure appointment entries.
                    var pureAppointmentList = statusList.Where(a_p => a_p.Icon == AUPStatusIcon.None).ToList();
                    // With at most one such entry no duplicate exists, so the result stays false.
                    if (pureAppointmentList.Count > 1)
                    {
                        // True only for the entry with the highest index; for example, with
                        // indices 2 and 5 only index 5 gets true.
                        return appointmentStatus.Index == pureAppointmentList.Max(a_p => a_p.Index);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>Null</returns>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return null;
        }
    }
}
