using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
    /// <summary>Rules of the journal contact search shared by the search and its results.</summary>
    internal static class XPJournalSearchHelper
    {
        internal static ATUri GetSearchUri(XPJournalEntry a_journalEntry)
        {
            return a_journalEntry?.BaseEntry.CreatePartnerSearchUri();
        }

        /// <summary>
        /// A search is required while the partner contact does not come from the first source of
        /// the entry's priority list and the user has not chosen the contact himself.
        /// </summary>
        internal static bool IsSearchRequired(XPJournalEntry a_journalEntry)
        {
            var entry = a_journalEntry?.BaseEntry;
            if (entry == null || entry.ManuallyChanged)
                return false;
            var prioList = entry.CurrentSourcePriorityList;
            return prioList.Length > 0 && entry.PartnerContactSource != prioList[0];
        }

        internal static JournalContactSourceEnum VDCProviderToJournalContactSourceEnum(VDCProvider a_provider)
        {
            switch (a_provider)
            {
                case VDCProvider.Unknown: return JournalContactSourceEnum.None;
                case VDCProvider.Roster: return JournalContactSourceEnum.ContactList;
                case VDCProvider.Outlook: return JournalContactSourceEnum.Local;
                default: return JournalContactSourceEnum.Vdir;
            }
        }

        internal static VDCProvider JournalContactSourceEnumToVDCProvider(JournalContactSourceEnum a_source)
        {
            switch (a_source)
            {
                case JournalContactSourceEnum.ContactList: return VDCProvider.Roster;
                case JournalContactSourceEnum.Local: return VDCProvider.Outlook;
                case JournalContactSourceEnum.Vdir: return VDCProvider.VDir;
                default: return VDCProvider.Unknown;
            }
        }

        /// <summary>
        /// Reports the result of a search for every base entry: what was searched (the local
        /// database under this client's id) and the contact found.
        /// </summary>
        internal static void SendToServer(XPJournalSearchTaskItem a_searchTask, JournalClient a_journalClient, string a_clientId)
        {
            var entry = a_searchTask.JournalEntry;
            var found = a_searchTask.FoundContact?.BaseContact;
            var contact = found != null ? JournalContact.Create(found) : null;
            var tasks = entry.GetBaseEntryGuids().Select(g => a_journalClient.JournalContactSearchedAsync(g,
                a_searchTask.ContactListSearched,
                a_searchTask.LocalDatabaseSearched ? a_clientId : null,
                contact != null ? a_searchTask.FoundSource : entry.BaseEntry.PartnerContactSource,
                contact,
                entry.BaseEntry.CurrentSourcePriority,
                a_searchTask.FuzzyMatch)).ToArray();
            System.Threading.Tasks.Task.WaitAll(tasks);
        }
    }
}
