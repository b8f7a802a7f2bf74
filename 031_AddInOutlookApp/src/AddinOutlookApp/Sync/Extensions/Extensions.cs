/*
 * Provides two extension helpers: one prepends "@" to an appointment pattern's name in place, and
 * the other visits a list's items from last to first.
 */
using CALBEREL.Component.contracts.UserPresence;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AddinOutlookApp.Sync.Extensions
{
    internal static class Extensions
    {

        public static void AddXPhoneLabel2Name (this AppointmentPatternInfo a_appointmentPatternInfo)
        {
            a_appointmentPatternInfo.Name = "@" + a_appointmentPatternInfo.Name;
        }

        public static void ForEachFromBehind<T>(this List<T> a_list, Action<T> out_item)
        {
            if (a_list.Count == 0) return;
            // Going backward lets the callback remove the current item without the loop skipping
            // one.
            for (int i = a_list.Count - 1; i >= 0; i--)
                out_item(a_list[i]);
        }
    }
}
