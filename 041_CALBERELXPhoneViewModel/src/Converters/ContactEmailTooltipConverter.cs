/*
 * Tooltip counterpart of the email-enabled converter, taking the same two bound values (contact,
 * telephone-appointment flag). It returns the no-email-address resource text only when the flag is
 * true and the contact has no valid email address. Otherwise it returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModel.Converters
{
    public class ContactEmailTooltipConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] a_values, System.Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
                return null;

            if (!(a_values[0] is XPContact contact))
                return null;

            if (!(a_values[1] is bool hasTelephoneAppointments) || !hasTelephoneAppointments)
                return null;

            if (ViewModels.CtrlContactFinderViewModel.HasValidEmailAddress(contact))
                return null;

            return Resource.ContactFinder_NoEmailAddress;
        }

        /// <summary>
        /// Conversion back is not supported and yields null.
        /// </summary>
        public object[] ConvertBack(object a_value, System.Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return null;
        }
    }
}
