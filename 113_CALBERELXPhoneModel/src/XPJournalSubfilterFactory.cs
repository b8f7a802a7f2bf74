/*
 * Maps each journal main filter to a fixed, ordered list of sub filters, each pairing a journal
 * filter type with a display resource, and answers lookups against that table. The table is built
 * once by the static field initializer and shared by every caller. GetSubFilterTypes falls back to
 * the None list for an unmapped main filter, while TryGetFirstSubFilterOfMainFilter reports false
 * instead. GetMainFilterOf goes the other way, from a sub filter type to the first, "All" type of
 * the list that contains it.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    internal static class XPJournalSubfilterFactory
    {
        public static IReadOnlyList<XPJournalSubFilter> GetSubFilterTypes(XPJournalMainFilterType a_mainFilterType)
        {
            // An unmapped main filter gets the None list, which CreateDictionary always adds, so
            // the result is never null; for example, such a filter yields the single None/"All"
            // entry.
            if (!s_filterTypes.TryGetValue(a_mainFilterType, out var journalSubFilters))
            {
                journalSubFilters = s_filterTypes[XPJournalMainFilterType.None];
            }

            return journalSubFilters;
        }

        public static bool TryGetFirstSubFilterOfMainFilter(XPJournalMainFilterType a_mainFilterType, out XPJournalSubFilter a_subFilter)
        {
            bool success = s_filterTypes.TryGetValue(a_mainFilterType, out var journalSubFilters);
            // Index 0 exists because every list built in CreateDictionary has at least one entry;
            // on failure the out value is null.
            a_subFilter = success ? journalSubFilters[0] : null;
            return success;
        }

        public static Atlas.Journal.JournalFilterType GetMainFilterOf(Atlas.Journal.JournalFilterType a_subfilter)
        {
            // Each filter type appears in only one of the shown lists, so enumeration order does
            // not change the result; for example, VoiceMissed is found only in the Voice list.
            foreach (var mainFilter in s_filterTypes)
            {
                if (mainFilter.Value.Any(a_journalSubFilter => a_journalSubFilter.FilterType == a_subfilter))
                {
                    // Returns the group type at the head of the matching list, so VoiceMissed
                    // yields GroupVoice, and None yields None itself.
                    return mainFilter.Value.First().FilterType;
                }
            }

            // Reached only when the type is in no list, such as a type that none of the Create
            // methods adds.
            return Atlas.Journal.JournalFilterType.None;
        }

        private static Dictionary<XPJournalMainFilterType, IReadOnlyList<XPJournalSubFilter>> CreateDictionary()
        {
            // Wrapping each list with AsReadOnly keeps callers from adding or removing entries in
            // the shared table.
            return new Dictionary<XPJournalMainFilterType, IReadOnlyList<XPJournalSubFilter>>
            {
                { XPJournalMainFilterType.Voice, CreateVoiceSubFilters().AsReadOnly() },
                { XPJournalMainFilterType.Chat, CreateChatSubFilters().AsReadOnly() },
                { XPJournalMainFilterType.Fax, CreateFaxSubFilters().AsReadOnly() },
                { XPJournalMainFilterType.None, CreateDefaultSubFilters().AsReadOnly() }
            };
        }

        private static List<XPJournalSubFilter> CreateDefaultSubFilters()
        {
            return new List<XPJournalSubFilter>
            {
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.None, ResX.Ids_JournalFilter_All)
            };
        }

        private static List<XPJournalSubFilter> CreateVoiceSubFilters()
        {
            return new List<XPJournalSubFilter>
            {
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.GroupVoice, ResX.Ids_JournalFilter_All),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.VoiceMissed, ResX.Ids_JournalFilter_Missed),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.Voicemail, ResX.Ids_JournalFilter_Voicemail),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.Conference, ResX.Ids_JournalFilter_Conference),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.VoiceUnread, ResX.Ids_JournalFilter_Unread),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.CallCenter, ResX.Ids_JournalFilter_CallCenter),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.CallCenterMissed, ResX.Ids_JournalFilter_CallCenterMissed),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.CallCenterMissedWithoutCallback, ResX.Ids_JournalFilter_CallCenterMissedWithoutCallback),
            };
        }

        private static List<XPJournalSubFilter> CreateChatSubFilters()
        {
            return new List<XPJournalSubFilter>
            {
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.GroupMessage, ResX.Ids_JournalFilter_All),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.Chat, ResX.Ids_JournalFilter_Chat),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.Sms, ResX.Ids_JournalFilter_SMS),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.MessageUnread, ResX.Ids_JournalFilter_Unread)
            };
        }

        private static List<XPJournalSubFilter> CreateFaxSubFilters()
        {
            return new List<XPJournalSubFilter>
            {
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.GroupFax, ResX.Ids_JournalFilter_All),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.FaxIncoming, ResX.Ids_JournalFilter_Incoming),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.FaxOutgoing, ResX.Ids_JournalFilter_Outgoing),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.FaxError, ResX.Ids_JournalFilter_Error),
                new XPJournalSubFilter(Atlas.Journal.JournalFilterType.FaxUnread, ResX.Ids_JournalFilter_Unread),
            };
        }

        /// <summary>
        /// Runs before the first use of the class, so every lookup sees the complete table.
        /// </summary>
        private static readonly Dictionary<XPJournalMainFilterType, IReadOnlyList<XPJournalSubFilter>> s_filterTypes = CreateDictionary();
    }
}
