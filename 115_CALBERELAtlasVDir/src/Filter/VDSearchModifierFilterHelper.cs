/*
 * Creates, checks and applies search modifiers: an extensible-match filter carries the modifier
 * text under a rule id that both filter generators deliberately skip. The modifiers in use are
 * "BestPrio" or "BestPrio" followed by a number. Applying one sorts the result list in place and
 * may cut it to the first n entries.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Filter
{
    public static class VDSearchModifierFilterHelper
    {
        /// <summary>
        /// Prefix tested with StartsWith, which is case-sensitive and uses the current culture.
        /// </summary>
        public static string BEST_PRIO = "BestPrio";

        public static RfcFilter CreateSearchModifierFilter(string a_searchModifier)
        {
            // No attribute name, the modifier as match value and DN matching off.
            return RfcFilter.CreateExtensibleMatchFilter("1.3.6.1.4.1.453.33.335", null, a_searchModifier, false);
        }

        public static string BestPrioModifier
        {
            get { return BEST_PRIO; }
        }

        /// <summary>
        /// Example: 10 gives "BestPrio10".
        /// </summary>
        public static String CreateBestPrioModifier(int a_resultCount)
        {
            return String.Format("{0}{1}", BEST_PRIO, a_resultCount);
        }

        public static bool Validate(String a_searchModifier)
        {
            if (String.IsNullOrEmpty(a_searchModifier)) return false;
            if (!a_searchModifier.StartsWith(BEST_PRIO)) return false;
            if (a_searchModifier == BEST_PRIO) return true;
            // maybe the arg is: "BestPrio10"?
            int l_resultCount;
            // Example: "BestPrio10" parses "10" and is valid; "BestPrioX" fails to parse and is
            // rejected.
            if (Int32.TryParse(a_searchModifier.Substring(BEST_PRIO.Length, a_searchModifier.Length - BEST_PRIO.Length), out l_resultCount))
            {
                return true;
            }
            return false;
        }

        public static List<RfcSearchResultEntry> ModifyResults(String a_searchModifier, List<RfcSearchResultEntry> a_resultEntries)
        {
            // Null, empty or missing input is returned unchanged and is not sorted.
            if (String.IsNullOrEmpty(a_searchModifier) || a_resultEntries == null || a_resultEntries.Count == 0) return a_resultEntries;

            if (a_searchModifier.StartsWith(BEST_PRIO))
            {
                // BestPrio is:
                // 1. BestPrio => call GetTopResults without argument
                // 2. BestPrio10 => call GetTopResults with resultcount=10
                int l_resultCount = -1;
                if (a_searchModifier == BEST_PRIO)
                {
                    l_resultCount = 0; // not 1! Atlas would go down...
                }
                else
                {
                    // A failed parse leaves the count at 0, so the list is only sorted, not
                    // truncated.
                    Int32.TryParse(a_searchModifier.Substring(BEST_PRIO.Length, a_searchModifier.Length - BEST_PRIO.Length), out l_resultCount);
                }

                // Sorts in place with the element type's default comparison; the caller's list
                // itself is changed and returned.
                a_resultEntries.Sort();
                // Example: 10 results and "BestPrio3" keep the first 3 after sorting, through
                // RemoveRange(3, 7).
                if (l_resultCount != 0 && l_resultCount < a_resultEntries.Count)
                {
                    a_resultEntries.RemoveRange(l_resultCount, a_resultEntries.Count - l_resultCount);
                }
            }
            return a_resultEntries;
        }

        /// <summary>
        /// Same sort-and-cut as ModifyResults, with the count given directly; 0 means keep all.
        /// </summary>
        public static List<RfcSearchResultEntry> GetTopResults(List<RfcSearchResultEntry> a_resultEntries, int a_resultCount)
        {
            if (a_resultEntries == null || a_resultEntries.Count == 0) return a_resultEntries;
            a_resultEntries.Sort();
            if (a_resultCount != 0 && a_resultCount < a_resultEntries.Count)
            {
                a_resultEntries.RemoveRange(a_resultCount, a_resultEntries.Count - a_resultCount);
            }
            return a_resultEntries;
        }
    }
}
