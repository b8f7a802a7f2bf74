/*
 * Multi-binding converter that decides whether a contact's email action is enabled. It expects the
 * contact and a telephone-appointment flag. The result depends on the contact's email address only
 * when both values are present and the flag is true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.Converters
{
    public class ContactEmailEnabledConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] a_values, System.Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
                return true;

            if (!(a_values[0] is XPContact contact))
                return true;

            // A missing flag, or a false one, leaves the action enabled.
            if (!(a_values[1] is bool hasTelephoneAppointments) || !hasTelephoneAppointments)
                return true;

            return ViewModels.CtrlContactFinderViewModel.HasValidEmailAddress(contact);
        }

        public object[] ConvertBack(object a_value, System.Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            return null;
        }
    }
}
