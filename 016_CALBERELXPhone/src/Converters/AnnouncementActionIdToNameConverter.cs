/*
 * Multi-binding converter that finds the extended DTMF action whose Id matches the first bound
 * value and returns its name. It searches the list given as the second bound value.
 */
using CALBEREL.XPhone.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class AnnouncementActionIdToNameConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Convert.ToInt32 turns a null first value into 0 and throws if the value cannot be
            // converted to an int.
            var announcementId = System.Convert.ToInt32(a_values[0]);
            var announcementList = a_values[1] as IReadOnlyCollection<ExtendedDtmfAction>;

            if (announcementList != null)
            {
                // No matching Id yields null. A missing or wrongly typed list yields the literal
                // "Error".
                return announcementList.ToList().Find(a => a.Id == announcementId)?.Name;
            }

            return "Error";
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return (object[])DependencyProperty.UnsetValue;
        }
    }
}
