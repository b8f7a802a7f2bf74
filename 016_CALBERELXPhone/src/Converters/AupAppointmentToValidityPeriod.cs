/*
 * Formats the validity period of a presence appointment as display text in the current resource
 * language. It returns an empty string when there is no appointment or when the period is not an
 * AUPPeriod.
 */
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AUPAppointment = CALBEREL.Atlas.UserPresence.AUPAppointment;
using AUPPeriod = CALBEREL.Atlas.UserPresence.AUPPeriod;

namespace CALBEREL.XPhone.Converters
{
    public class AupAppointmentToValidityPeriod : IValueConverter
    {
        /// <summary>
        /// Two-letter language code, cached on first use and shared by every instance. Once set it
        /// is returned as is, so later changes of the resource culture do not reach it.
        /// </summary>
        private static string s_culture;

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var appointment = a_value as AUPAppointment;
            if (appointment != null &&
                    appointment.ValidityPeriod as AUPPeriod != null)
                return AUPPeriodHelper.GetValidityPeriodDisplayTime(appointment.ValidityPeriod as AUPPeriod, GetCulture());
            return string.Empty;
        }

        private static string GetCulture()
        {
            if (s_culture != null)
                return s_culture;

            s_culture = ATResourceServices.CurrentResourceCultureInfo.TwoLetterISOLanguageName;
            return s_culture;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
