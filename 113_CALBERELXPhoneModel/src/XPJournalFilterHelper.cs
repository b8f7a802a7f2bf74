/*
 * Decides whether a journal entry passes the journal view's filters. The public MatchFilter
 * requires three checks in turn. First, the entry's main category must equal the requested one:
 * fax, chat for SMS and chat, or voice for everything else. Second, its com state must belong to
 * the set for the detail filter type, plus extra read and voice-mail rules. Third, a free-text
 * filter must match contact fields, the partner number or the entry's texts. Missed-call tests and
 * the category mapping are also exposed internally.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Journal;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.VDir.Contacts;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class XPJournalFilterHelper
    {
        public static bool MatchFilter(XPJournalEntry a_entry, XPJournalMainFilterType a_mainFilterType, string a_filter, JournalFilterType a_filterType)
        {
            // The checks short-circuit, so the detail and text checks run only for entries in the
            // requested main category.
            return MatchMainFilterType(a_entry, a_mainFilterType) &&
                   MatchFilter(a_entry, a_filter, a_filterType, a_mainFilterType);
        }

        private static bool MatchFilter(XPJournalEntry a_entry, string a_filter, JournalFilterType a_filterType, XPJournalMainFilterType a_mainFilterType)
        {
            return MatchFilterType(a_entry, a_filterType) &&
                   MatchFilter(a_entry, a_mainFilterType, a_filter);
        }

        public static bool MatchMainFilterType(XPJournalEntry a_entry, XPJournalMainFilterType a_mainFilterType)
        {
            return GetFilterType(a_entry) == a_mainFilterType;
        }

        private static bool MatchFilterType(XPJournalEntry a_entry, JournalFilterType a_filterType)
        {
            // The None type, or a type with no com-state set, accepts every entry.
            if (a_filterType == JournalFilterType.None)
            {
                return true;
            }

            HashSet<ATComStateEnum> comStatesByFilter = JournalEnumConverter.GetComStatesByFilter(a_filterType);
    
            if (comStatesByFilter == null)
            {
                return true;
            }

            // The entry's com state must be in the filter's set before any per-type rule applies.
            if (!comStatesByFilter.Contains(a_entry.BaseEntry.ComState))
            {
                return false;
            }

            switch (a_filterType)
            {
                case JournalFilterType.VoiceMissed:
                case JournalFilterType.MessageUnread:
                case JournalFilterType.FaxUnread:
                {
                    // These filter types additionally require the entry to be unread.
                    return !a_entry.IsRead;
                }

                case JournalFilterType.VoiceMissedWithVoiceMail:
                {
                    // A grouped entry with two or more sub entries passes only if none of them has
                    // a successful voice state; for example, three sub entries with one success
                    // give false. With fewer sub entries, the entry passes.
                    if (a_entry.SubEntries != null &&
                        a_entry.SubEntries.Count >= 2)
                    {
                        return !a_entry.SubEntries.Any(x => x.BaseEntry.ComState.IsVoiceSuccess());
                    }

                    return true;
                }

                default:
                {
                    return true;
                }
            }
        }

        private static bool MatchFilter(XPJournalEntry a_journalEntry, XPJournalMainFilterType a_mainFilterType, string a_filter)
        {
            // In the voice view, conference entries with zero connected seconds are hidden, even
            // when the filter text is empty.
            if (a_mainFilterType == XPJournalMainFilterType.Voice &&
                a_journalEntry.BaseEntry.ConferenceDbGuid.HasValue &&
                a_journalEntry.BaseEntry.SecondsConnected == 0)
            {
                return false;
            }

            if (string.IsNullOrEmpty(a_filter))
            {
                return true;
            }

            // The whole filter is first tried as one word. Otherwise it is split on spaces and
            // commas, and every word must match somewhere, each in any field. For example, "Sales,
            // 123" needs both "Sales" and "123" to match. A filter made only of separators yields
            // no words, and TrueForAll on an empty list returns true.
            if (MatchFilterWord(a_journalEntry, a_filter))
            {
                return true;
            }

            return a_filter.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                           .ToList()
                           .TrueForAll(a_word => MatchFilterWord(a_journalEntry, a_word));
        }

        private static bool MatchFilterWord(XPJournalEntry a_journalEntry, string a_word)
        {
            XPContact contact = a_journalEntry.PartnerContact;

            if (contact != null && MatchContact(contact.BaseContact, a_word))
            {
                return true;
            }

            // Leading zeros are stripped before comparing with the partner number, so "0049" is
            // searched as "49". An all-zero word becomes empty and matches any non-null number.
            if (MatchString(a_word.TrimStart('0'), a_journalEntry.BaseEntry.PartnerComIdValue))
            {
                return true;
            }

            return MatchAnyJournalEntryString(a_word, a_journalEntry);
        }

        private static bool MatchContact(VDCContact a_contact, string a_filter)
        {
            // Only the contact's name, first name, department and company are searched.
            if (a_contact != null &&
                MatchAnyField(a_filter, a_contact.Name, a_contact.FirstName, a_contact.Department, a_contact.Company))
            {
                return true;
            }

            return false;
        }

        private static bool MatchAnyField(string a_filter, params VDCField[] a_datas)
        {
            return a_datas.Any(a_data => MatchField(a_filter, a_data));
        }

        private static bool MatchField(string a_filter, VDCField a_data)
        {
            // Null or empty fields never match.
            if (a_data == null ||
                a_data.IsEmpty)
            {
                return false;
            }

            string stringValue = a_data.GetValueOrDefault();

            return MatchString(a_filter, stringValue);
        }

        private static bool MatchAnyJournalEntryString(string a_filter, XPJournalEntry a_journalEntry)
        {
            JournalEntry entry = a_journalEntry.BaseEntry;

            var valuesToFilter = new
            {
                DisplayName = entry.DisplayName,
                Representative = entry.Representative,
                Subject = entry.Subject
            };

            return new[]
                {
                    valuesToFilter.DisplayName,
                    valuesToFilter.Representative,
                    valuesToFilter.Subject
                }
                .Any(a_value => MatchString(a_filter, a_value));
        }

        private static bool MatchString(string a_filter, string a_value)
        {
            // A null value matches only an empty or null filter.
            if (a_value == null)
            {
                return string.IsNullOrEmpty(a_filter);
            }

            // Uses a case-insensitive ordinal substring test.
            return a_value.IndexOf(a_filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal static bool IsMissedCall(XPJournalEntry a_journalEntry, bool? a_callCener = null)
        {
            return IsMissedCall(a_journalEntry.BaseEntry, a_callCener);
        }

        /// <summary>
        /// A null flag accepts either missed state, true accepts only the call-center missed state,
        /// and false accepts only the ordinary missed state.
        /// </summary>
        internal static bool IsMissedCall(JournalEntry a_journalEntry, bool? a_callCener = null)
        {
            if (a_callCener == null)
            {
                return a_journalEntry.ComState == ATComStateEnum.Incall_NoConnect ||
                       a_journalEntry.ComState == ATComStateEnum.Incall_CallCenter_NoConnect;
            }

            if (a_callCener.Value)
            {
                return a_journalEntry.ComState == ATComStateEnum.Incall_CallCenter_NoConnect;
            }

            return a_journalEntry.ComState == ATComStateEnum.Incall_NoConnect;
        }

        internal static XPJournalMainFilterType GetFilterType(XPJournalEntry a_journalEntry)
        {
            return GetFilterType(a_journalEntry.BaseEntry);
        }

        internal static XPJournalMainFilterType GetFilterType(JournalEntry a_journalEntry)
        {
            // Fax maps to Fax, SMS and chat map to Chat, and every other com type maps to Voice.
            var comType = a_journalEntry.ComState.GetComType();

            switch (comType)
            {
                case ATComType.Fax:
                {
                    return XPJournalMainFilterType.Fax;
                }

                case ATComType.Sms:
                case ATComType.Chat:
                {
                    return XPJournalMainFilterType.Chat;
                }

                default:
                {
                    return XPJournalMainFilterType.Voice;
                }
            }
        }
    }
}
