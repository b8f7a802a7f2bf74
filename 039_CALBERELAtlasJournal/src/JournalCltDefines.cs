/*
 * String constants for the journal client: a display-name format, marker strings and the names
 * used to locate its resources.
 */
namespace CALBEREL.Atlas.Journal
{
    public class JournalCltDefines
    {
        /// <summary>
        /// Puts the second format argument first. For example, string.Format with ("Ann", "Lee")
        /// gives "Lee, Ann".
        /// </summary>
        public const string DefaultNameFormat = "{1}, {0}";
        public const string JournalTestMode = "#+#*";
        public const string generatePartnerComIdPrefix = "tel:+679 999 99999";

        public static class ResourceInfo
        {
            public const string SystemResourceIdentifierJournal = "JournalCltExport";
            public const string SystemSatelliteAssemblyBaseNameJournal = SystemResourceIdentifierJournal;
            public const string SystemResourceBaseNameJournal = "CALBEREL.Atlas.Journal." + SystemResourceIdentifierJournal;
        }
    }
}
