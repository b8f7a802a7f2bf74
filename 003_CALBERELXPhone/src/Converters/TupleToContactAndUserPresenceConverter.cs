/*
 * Routes the values of a multi-binding by the requested target type. An XPContact target gets the
 * first value, and an XPUserPresence or appointment pattern target gets the second. Any other
 * target, and the designer, get UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
    public sealed class TupleToContactAndUserPresenceConverter :IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (ViewModelBase.IsInDesignModeStatic)
                return DependencyProperty.UnsetValue;

            // a_values is indexed without a length check, so the presence and pattern cases need
            // at least two bound values.
            if (a_targetType == typeof(XPContact))
            {
                return a_values[0];
            }

            if (a_targetType == typeof (XPUserPresence))
            {
                return a_values[1];
            }
            if (a_targetType == typeof (IAUPAppointmentPattern))
            {
                return a_values[1];
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// In the backward direction, a contact tuple paired with either a user presence or an
        /// appointment pattern is split into its two items in that order. Any other value gives
        /// null.
        /// </summary>
        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            var valueTuple = a_value as Tuple<XPContact, XPUserPresence>;
            if (valueTuple != null)
            {
                return new object[]
                {
                    valueTuple.Item1,
                    valueTuple.Item2
                };
            }
            var valueTupleAppPattern = a_value as Tuple<XPContact, IAUPAppointmentPattern>;
            if(valueTupleAppPattern != null)
            {
                return new object[]
                {
                    valueTupleAppPattern.Item1,
                    valueTupleAppPattern.Item2
                };
            }
            return null;
        }
    }
}
