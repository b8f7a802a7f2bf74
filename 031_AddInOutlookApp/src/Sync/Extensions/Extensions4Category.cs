/*
 * Extension methods that treat an Outlook category whose name starts with '@' as marked. One tests
 * for the marker. The other strips a single leading '@' and returns any other name, including null
 * or empty, unchanged.
 */
using System;
using MOOUTLOOK = Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.Sync.Extensions
{
    internal static class Extensions4Category
    {
        /// <summary>
        /// Beginnt die Kategorie-Bezeicnung mit dem XPhone-Marker @ ?
        /// </summary>
        public static bool Is_XPhone_Category(this MOOUTLOOK.Category a_olCategory)
        {
            string name = a_olCategory?.Name;
            // A null category or an empty name gives false, so name[0] is read only when at least
            // one character exists.
            return string.IsNullOrEmpty(name).Equals(false) && name[0] == '@';
        }

        /// <summary>
        /// Die Oulook-Kategoriebezeichnung ohne XPhone-Marker.
        /// </summary>
        public static string GetNameWithoutXPhoneCategoryMarker(this MOOUTLOOK.Category a_olCategory)
        {
            string name = a_olCategory?.Name;
            if (string.IsNullOrEmpty(name) || name[0] != '@')
            {
                return name;
            }
            // Only the first character is dropped, so "@@Busy" becomes "@Busy".
            return name.Substring(1);
        }
    }
}
