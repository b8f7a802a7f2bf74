/*
 * Inserts a journal entry into a list kept newest first, grouping it with an earlier entry for the
 * same partner when the missed-call and voicemail rules allow. AddJournalEntryInOrderWithMerge
 * first looks for a base entry on the same calendar day via FindBaseJournalEntry and
 * IsPossibleToMerge. If one is found, AddOrMergeEntry picks a handler by whether each side is a
 * missed call or a voicemail; the handler merges into an XPJournalMergedEntry, inserts separately,
 * moves sub-entries or splits a group. Entries with call follow-ups are then wrapped and
 * reinserted. Each change removes the affected entry and reinserts it through
 * InsertInCorrectPosition, which keeps the list ordered by start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Telephony;
namespace CALBEREL.XPhone.Model
{
    static class XPJournalMerge
    {
        /// <summary>
        /// The caller's list is changed in place and must already be sorted by descending start
        /// time, since both the search and the insert position rely on that order.
        /// </summary>
        internal static void AddJournalEntryInOrderWithMerge(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_newJournalEntry)
        {
            var baseEntry = FindBaseJournalEntry(a_collectionToInsert, a_newJournalEntry);
            if (baseEntry != null)
            {
                AddOrMergeEntry(a_collectionToInsert, baseEntry, a_newJournalEntry);
                // Follow-ups are attached to the list entries now headed by the base or the new
                // entry, because a merge may have wrapped or split them.
                AddCallFollowUp(a_collectionToInsert, FindEntryInCollection(a_collectionToInsert, baseEntry));
                AddCallFollowUp(a_collectionToInsert, FindEntryInCollection(a_collectionToInsert, a_newJournalEntry));
            }
            else
            {
                // With no group candidate, the entry goes in alone at its time position.
                InsertInCorrectPosition(a_collectionToInsert, a_newJournalEntry);
                AddCallFollowUp(a_collectionToInsert, a_newJournalEntry);
            }
        }

        /// <summary>
        /// Looks the entry up by reference first, then by a shared BaseEntry, because a merge may
        /// have replaced it with a group built from its BaseEntry. It returns null when neither
        /// matches, and AddCallFollowUp then does nothing.
        /// </summary>
        static XPJournalEntry FindEntryInCollection(IList<XPJournalEntry> a_collection, XPJournalEntry a_journalEntry)
        {
            return a_collection.FirstOrDefault(a_entry => a_entry == a_journalEntry)
                ?? a_collection.FirstOrDefault(a_entry => a_entry.BaseEntry == a_journalEntry.BaseEntry);
        }

        static void AddCallFollowUp(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_journalEntry)
        {
            if (a_journalEntry == null)
                return;

            // A null CallSerial makes the comparison fail, so entries without call data or without
            // follow-ups stay as they are.
            if (a_journalEntry.BaseEntry.CallSerial?.FollowUp.Any() != true)
                return;

            // The index is taken before the entry is wrapped. The entry is removed and the group
            // reinserted because adding follow-up sub-entries can change the group's head, and
            // with it the start time that sets its position.
            var index = a_collectionToInsert.IndexOf(a_journalEntry);
            var mergedEntry = a_journalEntry as XPJournalMergedEntry ?? new XPJournalMergedEntry(a_journalEntry);

            a_collectionToInsert.RemoveAt(index);
            mergedEntry.AddCallFollowUp(a_journalEntry.BaseEntry.CallSerial?.FollowUp);

            InsertInCorrectPosition(a_collectionToInsert, mergedEntry);
        }

        /// <summary>
        /// Walks the list from the newest entry. Entries of a later day are skipped and entries of
        /// the same day are offered to IsPossibleToMerge. The walk ends at the first entry of an
        /// earlier day because, in a newest-first list, no same-day entry can follow it. When
        /// several entries match before the walk stops, the last and oldest one seen is returned.
        /// </summary>
        static XPJournalEntry FindBaseJournalEntry(IEnumerable<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_newJournalEntry)
        {
            XPJournalEntry baseEntry = null;
            var searchCount = 0;
            var mergeCount = 0;
            var continueCount = 0;
            var secondDayBreak = false;

            XPLog.Journal.TRACE(() => $"Enter: NewJournalEntry: {a_newJournalEntry}{Environment.NewLine}{a_newJournalEntry?.BaseEntry?.CallSerial}{Environment.NewLine}{a_newJournalEntry?.BaseEntry?.CallSerial?.FormatCallHistory()}");

            foreach (var journalEntry in a_collectionToInsert)
            {
                searchCount++;

                if (IsSameDate(journalEntry, a_newJournalEntry))
                {
                    if (IsPossibleToMerge(journalEntry, a_newJournalEntry, out var continueSearch))
                    {
                        mergeCount++;

                        baseEntry = journalEntry;
                    }

                    // A rule that settles the answer ends the walk even when it rejected the
                    // merge.
                    if (continueSearch == false) break;

                    continueCount++;
                    continue;
                }

                if (IsSecondEntryDayOlder(a_newJournalEntry, journalEntry))
                {
                    secondDayBreak = true;

                    break;
                }
            }

            XPLog.Journal.TRACE(() => $"Exit(cnt={searchCount}, merge={mergeCount}, c={continueCount}, b={secondDayBreak}): {baseEntry}");

            return baseEntry;
        }

        internal static bool IsSameDate(XPJournalEntry a_journalEntry1, XPJournalEntry a_journalEntry2)
        {
            var dateTime1 = a_journalEntry1.BaseEntry.TimeStarted.Date;
            var dateTime2 = a_journalEntry2.BaseEntry.TimeStarted.Date;

            return dateTime1.Equals(dateTime2);
        }

        static bool IsSecondEntryDayOlder(XPJournalEntry a_journalEntry1, XPJournalEntry a_journalEntry2)
        {
            var dateTime1 = a_journalEntry1.BaseEntry.TimeStarted.Date;

            return a_journalEntry2.BaseEntry.TimeStarted.Date < dateTime1;
        }

        /// <summary>
        /// Returns whether the candidate can take the new entry and, through a_continueSearch,
        /// whether older candidates should still be tried. Both entries need the same non-null
        /// partner number and the same partner distinguished name, with a missing contact counting
        /// as an empty name. A new entry that is neither a missed call nor a voicemail is rejected
        /// without stopping the search.
        /// </summary>
        static bool IsPossibleToMerge(XPJournalEntry a_baseEntry, XPJournalEntry a_newJournalEntry, out bool a_continueSearch)
        {
            a_continueSearch = true;

            var possibleToMerge = false;
            var partner1 = a_baseEntry.BaseEntry.GetPartnerCallNumber();
            var partner2 = a_newJournalEntry.BaseEntry.GetPartnerCallNumber();
            if (partner1 == null || partner2 == null)
                return false;

            if (partner1.Equals(partner2) == false)
                return false;

            var dn1 = a_baseEntry.PartnerContact?.BaseContact.OriginalDistinguishedName ?? String.Empty;
            var dn2 = a_newJournalEntry.PartnerContact?.BaseContact.OriginalDistinguishedName ?? String.Empty;
            if (dn1 != dn2)
                return false;

            // Track New journal entry, Base entry must be in left side
            var missedCallBase = IsMissedCallEntry(a_baseEntry);
            var missedCallNew = IsMissedCallEntry(a_newJournalEntry);
            var voicemailBase = IsVoicemailEntry(a_baseEntry);
            var voicemailNew = IsVoicemailEntry(a_newJournalEntry);
            var isAfter = a_newJournalEntry.BaseEntry.TimeStarted > a_baseEntry.BaseEntry.TimeStarted;
            var sameFollowupEntries = false;
            var sameComState = false;
            // Two missed calls only group when their first follow-ups have the same CallGuid and
            // their ComState matches; no follow-up on either side counts as equal.
            if (missedCallBase && missedCallNew)
            {
                sameFollowupEntries = (a_newJournalEntry.BaseEntry.CallSerial?.FollowUp.FirstOrDefault()?.CallGuid ?? default) == (a_baseEntry.BaseEntry.CallSerial?.FollowUp.FirstOrDefault()?.CallGuid ?? default);
                sameComState = a_baseEntry.BaseEntry.ComState == a_newJournalEntry.BaseEntry.ComState;
            }

            if (missedCallNew)
            {
                if (missedCallBase && sameFollowupEntries && sameComState)
                {
                    // A new missed call later than its matching base ends the search there. An
                    // earlier one merges but keeps searching, so an older match found later
                    // replaces this base.
                    if (isAfter)
                    {
                        possibleToMerge = true;
                        a_continueSearch = false;
                    }
                    else
                    {
                        possibleToMerge = true;
                        a_continueSearch = true;
                    }
                }
                else if (voicemailBase)
                {
                    // A missed call later than a voicemail base is kept apart and stops the
                    // search; an earlier one joins the voicemail's group.
                    if (isAfter)
                    {
                        possibleToMerge = false;
                        a_continueSearch = false;
                    }
                    else
                    {
                        possibleToMerge = true;
                        a_continueSearch = true;
                    }
                }

            }
            else if (voicemailNew)
            {
                // A new voicemail joins a missed-call base that it follows. If it is earlier, it
                // joins only when the base holds a sub-entry that started before it; otherwise the
                // search moves on to older entries.
                if (missedCallBase)
                {
                    if (isAfter)
                    {
                        possibleToMerge = true;
                        a_continueSearch = false;
                    }
                    else if (HasBaseEntryOlderSubentries(a_baseEntry, a_newJournalEntry))
                    {
                        possibleToMerge = true;
                        a_continueSearch = false;
                    }
                    else
                    {
                        possibleToMerge = false;
                        a_continueSearch = true;
                    }
                }
                else if (voicemailBase)
                {
                    // A voicemail base never takes a later voicemail. An earlier one is taken only
                    // when the base holds an older sub-entry, and AddVoicemailToVoicemail then
                    // splits the group.
                    if (isAfter)
                    {
                        possibleToMerge = false;
                        a_continueSearch = false;
                    }
                    else if (HasBaseEntryOlderSubentries(a_baseEntry, a_newJournalEntry))
                    {
                        possibleToMerge = true;
                        a_continueSearch = false;
                    }
                    else
                    {
                        possibleToMerge = false;
                        a_continueSearch = true;
                    }
                }
            }

            return possibleToMerge;
        }

        static bool IsMissedCallEntry(XPJournalEntry a_journalEntry, bool? a_callCener = null)
        {
            return XPJournalFilterHelper.IsMissedCall(a_journalEntry, a_callCener);
        }

        static bool IsVoicemailEntry(XPJournalEntry a_journalEntry)
        {
            // A single entry counts by its own ComState; a group counts as a voicemail when any of
            // its sub-entries is one.
            if (a_journalEntry.SubEntriesCount == 0)
            {

                if (IsVoicemailEntry(a_journalEntry.BaseEntry))
                    return true;
            }
            else
            {
                return a_journalEntry.SubEntries.Any(a_entry => IsVoicemailEntry(a_entry.BaseEntry));
            }

            return false;
        }

        static bool IsVoicemailEntry(JournalEntry a_journalEntry)
        {
            return a_journalEntry.ComState.GetComType() == ATComType.VoiceMail;
        }

        /// <summary>
        /// Repeats the classification used in IsPossibleToMerge and dispatches on it. The checks
        /// run in this order, so a pair that fits more than one combination takes the first.
        /// </summary>
        static void AddOrMergeEntry(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            //Track New journal entry, Base entry must be in left side
            var missedCallBase = IsMissedCallEntry(a_baseJournalEntry);
            var missedCallNew = IsMissedCallEntry(a_newJournalEntry);
            var voicemailBase = IsVoicemailEntry(a_baseJournalEntry);
            var voicemailNew = IsVoicemailEntry(a_newJournalEntry);

            if (missedCallBase && missedCallNew)
            {
                AddMissedCallToMissedCall(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
            else if (voicemailBase && missedCallNew)
            {
                AddMissedCallToVoicemail(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
            else if (missedCallBase && voicemailNew)
            {
                AddVoicemailToMissedCall(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
            else if (voicemailBase && voicemailNew)
            {
                AddVoicemailToVoicemail(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
        }

        static void AddMissedCallToMissedCall(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            MergeEntries(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
        }

        static void AddMissedCallToVoicemail(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            var newEntryStartTime = a_newJournalEntry.BaseEntry.TimeStarted;
            var baseEntryStartTime = a_baseJournalEntry.BaseEntry.TimeStarted;

            // A later missed call stays a separate list entry; an earlier or equal one is merged
            // into the voicemail group.
            if (newEntryStartTime > baseEntryStartTime)
            {
                InsertInCorrectPosition(a_collectionToInsert, a_newJournalEntry);
            }
            else
            {
                MergeEntries(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
        }

        static void AddVoicemailToMissedCall(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            var newEntryStartTime = a_newJournalEntry.BaseEntry.TimeStarted;
            var baseEntryStartTime = a_baseJournalEntry.BaseEntry.TimeStarted;

            // Equal start times count as following the missed call, so they merge.
            if (newEntryStartTime >= baseEntryStartTime)
            {
                MergeEntries(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
            else 
            {
                // For an earlier voicemail, the base's sub-entries that started at or before it
                // move into a new group headed by the voicemail, and the base keeps the later
                // ones. Example: base sub-entries at 10:00, 9:40 and 9:20 with a voicemail at 9:45
                // move 9:40 and 9:20 to the new group. ToList makes a copy so the loop can remove
                // sub-entries from the base while iterating.
                XPJournalMergedEntry mergedEntry = null;
                if (a_baseJournalEntry.SubEntriesCount >= 1)
                {
                    foreach (var journalEntry in a_baseJournalEntry.SubEntries.ToList())
                    {
                        if (newEntryStartTime >= journalEntry.BaseEntry.TimeStarted)
                        {
                            if (mergedEntry == null)
                                mergedEntry = new XPJournalMergedEntry(a_newJournalEntry);

                            mergedEntry.AddSubEntryInOrder(journalEntry);

                            a_baseJournalEntry.RemoveSubEntry(journalEntry);
                        }
                    }
                }

                // If no sub-entry was moved, the voicemail is inserted on its own.
                InsertInCorrectPosition(a_collectionToInsert, mergedEntry ?? a_newJournalEntry); 
            }
        }

        static void AddVoicemailToVoicemail(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            var newEntryStartTime = a_newJournalEntry.BaseEntry.TimeStarted;
            var baseEntryStartTime = a_baseJournalEntry.BaseEntry.TimeStarted;
            
            if (newEntryStartTime > baseEntryStartTime)
            {
                InsertInCorrectPosition(a_collectionToInsert, a_newJournalEntry);
            }
            else if (HasBaseEntryOlderSubentries(a_baseJournalEntry, a_newJournalEntry))
            {
                SplitVoicemailJournalEntry(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
            else
            {
                MergeEntries(a_collectionToInsert, a_baseJournalEntry, a_newJournalEntry);
            }
        }

        /// <summary>
        /// Replaces a voicemail group with two groups, one headed by the base entry and one by the
        /// new voicemail. Non-voicemail sub-entries of the base that started before the new entry
        /// go to the new group and the rest to the base group; voicemail sub-entries are not moved
        /// one by one. Example: base sub-entries at 9:50 and 9:30 with a new voicemail at 9:40 send
        /// 9:30 to the new group and 9:50 to the base group.
        /// </summary>
        static void SplitVoicemailJournalEntry(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            var index = a_collectionToInsert.IndexOf(a_baseJournalEntry);

            var firstSplitJournalEntry = new XPJournalMergedEntry(a_baseJournalEntry);
            firstSplitJournalEntry.AddSubEntryInOrder(a_baseJournalEntry);

            var secondSplitJournalEntry = new XPJournalMergedEntry(a_newJournalEntry);
            secondSplitJournalEntry.AddSubEntryInOrder(a_newJournalEntry);

            foreach (var journalEntry in a_baseJournalEntry.SubEntries)
            {
                if (journalEntry.BaseEntry.ComState.GetComType() != ATComType.VoiceMail)
                {
                    if (journalEntry.BaseEntry.TimeStarted < a_newJournalEntry.BaseEntry.TimeStarted)
                    {
                        secondSplitJournalEntry.AddSubEntryInOrder(journalEntry);
                    }
                    else
                    {
                        firstSplitJournalEntry.AddSubEntryInOrder(journalEntry);
                    }
                }
            }

            // The base index was read before the groups were built. The base is removed here, and
            // both groups are then inserted by start time, not at that index.
            a_collectionToInsert.RemoveAt(index);

            InsertInCorrectPosition(a_collectionToInsert, secondSplitJournalEntry);
            InsertInCorrectPosition(a_collectionToInsert, firstSplitJournalEntry);
        }

        static void MergeEntries(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_baseJournalEntry, XPJournalEntry a_newJournalEntry)
        {
            // Reuses the base when it is already a group and otherwise wraps it. The remove and
            // reinsert are needed because adding a sub-entry recomputes the group's head entry,
            // which can move it in the list.
            var index = a_collectionToInsert.IndexOf(a_baseJournalEntry);
            var mergedEntry = a_baseJournalEntry as XPJournalMergedEntry ?? new XPJournalMergedEntry(a_baseJournalEntry);

            a_collectionToInsert.RemoveAt(index);
            mergedEntry.AddSubEntryInOrder(a_newJournalEntry);

            InsertInCorrectPosition(a_collectionToInsert, mergedEntry);
        }

        static void InsertInCorrectPosition(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_journalEntry)
        {
            var insertPosition = FindInsertPosition(a_collectionToInsert, a_journalEntry);
            a_collectionToInsert.Insert(insertPosition, a_journalEntry);
        }

        static int FindInsertPosition(IList<XPJournalEntry> a_collectionToInsert, XPJournalEntry a_journalEntry)
        {
            // Counts the leading entries that started at or after the given one, so the entry goes
            // after any with an equal time. Example: for a list of 10:05, 10:03 and 10:01, a new
            // 10:03 gives 2, placing it between the existing 10:03 and 10:01.
            return a_collectionToInsert.TakeWhile(a_entry => a_journalEntry.BaseEntry.TimeStarted <= a_entry.BaseEntry.TimeStarted).Count();
        }

        /// <summary>
        /// True when any sub-entry started strictly before the given entry; an entry with no
        /// sub-entries gives false.
        /// </summary>
        static bool HasBaseEntryOlderSubentries(XPJournalEntry a_baseJournalEntry, XPJournalEntry a_journalEntry)
        {
            var hasOlder = false;
            if (a_baseJournalEntry.SubEntriesCount > 0)
                hasOlder = a_baseJournalEntry.SubEntries.Any(a_subEntry => a_journalEntry.BaseEntry.TimeStarted > a_subEntry.BaseEntry.TimeStarted);

            return hasOlder;
        }
    }
}
