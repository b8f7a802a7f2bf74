/*
 * Multi-binding converter that returns true when the bound device is the last entry, in collection
 * order, among the devices sharing its telephony device, judged by matching audio device. For
 * devices A and B with the same telephony device followed by C with another, B and C give true and
 * A gives false. Missing or mistyped inputs give false.
 */
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class XpDeviceDIsplayTreeviewBottomConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length < 2)
            {
                return false;
            }
            if (!(a_values[0] is ATReadOnlyObservableCollectionVM<ConsolidatedDevice> coll)
                || !(a_values[1] is ConsolidatedDevice currentDevice))
            {
                return false;
            }
            // Devices are matched with == on TelephonyDevice, and the list keeps the collection's
            // order.
            var withSameTelephony = coll.ToList().FindAll(x => x.TelephonyDevice == currentDevice.TelephonyDevice);
            if (withSameTelephony == null || withSameTelephony.Count == 0)
            {
                return false;
            }

            // The last matching entry is compared by AudioDevice, not by identity, so another
            // entry with the same audio device also gives true.
            if ((withSameTelephony[withSameTelephony.Count - 1].AudioDevice == currentDevice.AudioDevice))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One-way only: a TwoWay or OneWayToSource binding reaching this throws.
        /// </summary>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            throw new NotImplementedException();
        }
    }
}
