/*
 * Reads an entry's priority from the first value of its "priority" attribute; a missing, empty or
 * non-numeric value counts as 0.
 */
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extensions4RfcSearchResultEntry
    {
        /// <summary>
        /// Return directory priority set for this entry.
        /// If not set, it returns 0.
        /// </summary>
        public static int GetPriority(this RfcSearchResultEntry a_resultEntry)
        {
            int priority = 0;

            IVDValue value;
            if (a_resultEntry.attributes.TryGetValue("priority", out value))
            {
                string priortyString = value.GetStringValue(0);
                if (!string.IsNullOrEmpty(priortyString))
                {
                    // TryParse sets priority to 0 when parsing fails. So "5" gives 5, while "high"
                    // gives 0, the same as a missing attribute.
                    int.TryParse(priortyString, out priority);
                }
            }

            return priority;
        }
    }
}
