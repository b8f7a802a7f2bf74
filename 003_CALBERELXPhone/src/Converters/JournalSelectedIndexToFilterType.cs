/*
 * Translates between the journal's main filter type and a selected index for a selector with three
 * entries in a fixed order. In both directions, All, OnlyPhoneCalls and OnlyOtherEvents map to 0,
 * 1 and 2.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using XPJnl = CALBEREL.XPhone.Model.XPJournalMainFilterType;

namespace CALBEREL.XPhone.Converters
{
    public class JournalSelectedIndexToFilterType :IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A value that is not a filter type, or an unlisted filter value, falls back to All
            // and therefore to index 0.
            XPJnl filter = XPJnl.All;
            if(a_value is XPJnl)
            {
                XPJnl filterValue = (XPJnl)a_value;
                filter = filterValue;
            }

            switch (filter)
            {
                case XPJnl.All:
                    return 0;
                case XPJnl.OnlyPhoneCalls:
                    return 1;
                case XPJnl.OnlyOtherEvents:
                    return 2;
                default:
                    return 0;
            }
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A non-int value, or an index outside 0 to 2 such as -1, maps back to All.
            int index = 0;
            if (a_value is int)
            {
                int indexValue = (int)a_value;
                index = indexValue;
            }

            switch (index)
            {
                case 0: return XPJnl.All;
                case 1: return XPJnl.OnlyPhoneCalls;
                case 2: return XPJnl.OnlyOtherEvents;
                default: return XPJnl.All;
            }
        }
    }
}
