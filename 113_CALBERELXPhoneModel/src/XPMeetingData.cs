/*
 * Builds and maintains one sorted, observable list of meeting rows, each a pair of display group
 * and entry, under an active-and-scheduled group and a past group. Three sources feed it:
 * scheduled conferences loaded or refreshed from the meeting component, live meeting conversations
 * tracked by a property observer on the conversation manager, and conference entries from the
 * journal. Every source goes through AddItemsToGroup into MergeMeetings, which replaces only the
 * rows of its own group and entry kind, keeps a null placeholder row for an empty group and
 * re-sorts the list under a lock. Journal rows depend on live conversations, so each conversation
 * change also rebuilds the past group.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    public class XPMeetingData : IATSmartDisposable
    {
        private readonly XPhoneClient m_root;

        private readonly XPJournalData m_journalData;
        private readonly XPConversationManager m_conversationManager;

        /// <summary>
        /// Watches the conversation manager's Conversations collection and each conversation's
        /// Flags; SmartDispose clears and disposes it.
        /// </summary>
        private readonly ATPropertyObserver m_observer;

        /// <summary>
        /// Cache of non-deleted scheduled conferences, replaced wholesale by Swap on each load or
        /// refresh; only entries whose conference has not started reach the display list.
        /// </summary>
        private readonly ATObservableCollection<XPMeetingEntry> m_setupConferenceEntries;

        /// <summary>
        /// Backing list behind MeetingEntries, written only inside MergeMeetings. A tuple with a
        /// null entry is a placeholder that keeps an otherwise empty group visible.
        /// </summary>
        private readonly ATObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> m_displayEntriesMerged;

        private string MeetingGroupActiveAndScheduledName { get { return ResX.Ids_Journal_JournalMeetingGroupActive; } }
        private string MeetingGroupPastName { get { return ResX.Ids_Journal_JournalMeetingGroupPast; } }

        public ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> MeetingEntries { get; }

        internal ATReadOnlyObservableCollection<XPMeetingEntry> SetupConferenceEntries { get; }

        internal ATReadOnlyObservableCollection<XPMeetingGroup> MeetingGroups { get; }

        /// <summary>
        /// Serializes every merge into m_displayEntriesMerged.
        /// </summary>
        private readonly object m_mergeSync = new object();

        /// <summary>
        /// Orders rows by group position, then by entry start time: ascending normally, descending
        /// when the first entry is in the past group, so the newest past meeting comes first. E.g.
        /// past entries at 09:00 and 14:00 give -1 times -1 = 1, so the 14:00 row sorts first.
        /// </summary>
        private class MeetingEntryComparer : IComparer<Tuple<XPMeetingGroup, XPMeetingEntry>>
        {
            public int Compare(Tuple<XPMeetingGroup, XPMeetingEntry> a_x, Tuple<XPMeetingGroup, XPMeetingEntry> a_y)
            {
                // Null tuples compare as equal instead of throwing.
                if (a_x == null || a_y == null)
                {
                    return 0;
                }

                var rv = a_x.Item1.Position.CompareTo(a_y.Item1.Position);
                // Placeholder rows, whose entry is null, are ordered by position only.
                if (rv == 0 && a_x.Item2 != null && a_y.Item2 != null)
                {
                    // In descending order for Past group
                    var factor = a_x.Item2.Group == XPMeetingEntry.MeetingGroup.Past ? -1 : 1;
                    rv = a_x.Item2.StartTime.CompareTo(a_y.Item2.StartTime) * factor;
                }

                return rv;
            }
        }

        internal XPMeetingData(XPJournalData a_journalData, XPConversationManager a_conversationManager, XPhoneClient a_root)
        {
            m_journalData = a_journalData;
            m_conversationManager = a_conversationManager;
            m_root = a_root;

            m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default);
            // Both a change of the Conversations collection and a Flags change on any conversation
            // in it end in UpdateActiveConversations.
            m_observer.RegisterAutoObservableCollectionHandler<XPConversationManager, XPConversation>(XPConversationManager.ConversationsProperty, null, ConversationManager_ConversationsChanged,
                ATPropertyObserver.SourceReference.Default,  ATPropertyObserver.SourceReference.Default,
                a_observerConversation => {
                    a_observerConversation.RegisterHandler<XPConversation>(XPConversation.FlagsProperty, Conversation_FlagsChanged);
                });
            m_observer.AddSource<XPConversationManager>(m_conversationManager);

            // One group per position; AddItemsToGroup relies on this through Single.
            var meetingGroups = new ATObservableCollection<XPMeetingGroup>(true);
            meetingGroups.Add(new XPMeetingGroup(MeetingGroupActiveAndScheduledName, XPMeetingGroup.Positions.ActiveAndScheduled));
            meetingGroups.Add(new XPMeetingGroup(MeetingGroupPastName, XPMeetingGroup.Positions.Past));
            MeetingGroups = new ATReadOnlyObservableCollection<XPMeetingGroup>(meetingGroups);

            m_displayEntriesMerged = new ATObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>>(true);
            MeetingEntries = new ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>>(m_displayEntriesMerged);

            m_setupConferenceEntries = new ATObservableCollection<XPMeetingEntry>(true);
            SetupConferenceEntries = new ATReadOnlyObservableCollection<XPMeetingEntry>(m_setupConferenceEntries);

            // The conference cache and the journal input are still empty here, so these two calls
            // only leave a null placeholder row under each group.
            AddConferenceItemsToGroup(XPMeetingGroup.Positions.ActiveAndScheduled, XPMeetingEntry.MeetingGroup.Active);
            AddItemsToGroup(XPMeetingGroup.Positions.Past, XPMeetingEntry.MeetingGroup.Past, new List<XPMeetingEntry>());
        }

        internal void LoadConferenceEntries(IEnumerable<ATTSetupConference> a_setupConferenceEntries, List<XPMeetingGroup> a_meetingGroups)
        {
            // Expanded state is restored first; then the non-deleted conferences are swapped in,
            // scheduled rows refreshed, and last the past group rebuilt from the journal.
            LoadMeetingGroups(a_meetingGroups);

            m_setupConferenceEntries.Swap(a_setupConferenceEntries.Where(x_m => !x_m.IsDeleted).Select(x => new XPMeetingEntry(x, m_root)));

            UpdateConferenceItems();
            UpdateJournalEntries();
        }

        internal void UpdateConferenceEntries()
        {
            try
            {
                // Any exception from fetching, converting or swapping is logged to the journal log
                // and swallowed, so callers see no failure.
                var setupConferenceEntries = m_root.GetComponentThrow<XPComponentMeeting>().GetScheduledMeetings().ConvertToConference();
                m_setupConferenceEntries.Swap(setupConferenceEntries.Where(x_m => !x_m.IsDeleted)
                    .Select(x => new XPMeetingEntry(x, m_root)));
                UpdateConferenceItems();
            }
            catch (Exception x)
            {
                XPLog.Journal.ERROR(x);
            }
        }

        /// <summary>
        /// Recurring conferences share one DBGuid across occurrences, so the date of the start time
        /// is a second key. If the cached entry is for another day, it is replaced by an entry
        /// built from the given occurrence: a cached Monday entry and a Tuesday occurrence leave
        /// one Tuesday entry, which the final lookup returns. Returns null when the guid is not
        /// cached.
        /// </summary>
        private XPMeetingEntry FindMeetingEntry(ATTSetupConference a_conference)
        {
            if (a_conference.Flags.HasFlag(ATTSetupConferenceFlags.Recurring))
            {
                var setupConferenceEntry = m_setupConferenceEntries.FirstOrDefault(a_x => a_x.SetupConference.DBGuid == a_conference.DBGuid);
                if (setupConferenceEntry == null)
                {
                    return null;
                }

                if (setupConferenceEntry.StartTime.Date != a_conference.StartTime.Date)
                {
                    m_setupConferenceEntries.Remove(setupConferenceEntry);
                    m_setupConferenceEntries.Add(new XPMeetingEntry(a_conference, m_root));
                }

                return m_setupConferenceEntries.FirstOrDefault(a_x => (a_x.SetupConference.DBGuid == a_conference.DBGuid && a_x.SetupConference.StartTime.Date == a_conference.StartTime.Date));
            }
            else
            {
                return m_setupConferenceEntries.FirstOrDefault(a_x => a_x.SetupConference.DBGuid == a_conference.DBGuid);
            }
        }

        internal void UpdateJournalEntries()
        {
            // exclude is shared by every call of the filter lambda below: TryGetValue writes the
            // matched start date, or DateTime.MinValue when the guid is absent. When excludes is
            // null it is never written and stays MaxValue, so every conference entry with a guid
            // passes.
            DateTime exclude = DateTime.MaxValue;
            // Maps the room guid of each running meeting conversation to the date its room
            // started; two such conversations with the same room guid would make ToDictionary
            // throw.
            var excludes = m_conversationManager?.Conversations?.Select((XPConversation c) =>
            {
                ATTConferenceRoom conferenceRoom = null;
                if (c != null && c.Flags.IsMeeting() && !c.Flags.IsClosedOrScheduled() &&
                    (conferenceRoom = c.ConferenceRoom) != null)
                {
                    return new { Guid = conferenceRoom.DBGuid.Guid, Time = conferenceRoom.TimeStarted.Date };
                }

                return null;
            }).Where(i => i != null).ToDictionary(i => i.Guid, i => i.Time);

            var items = m_journalData.DisplayEntries.Where(a_item =>
            {
                if (a_item.BaseEntry.ComState.GetComType() == ATComType.Conference)
                {
                    if (a_item.BaseEntry.ConferenceDbGuid.HasValue)
                    {
                        excludes?.TryGetValue(a_item.BaseEntry.ConferenceDbGuid.Value, out exclude);

                        // Keeps a journal entry when its conference is not running, or when it
                        // dates from a day before the running room started. If the room started
                        // today, yesterday's entry stays and today's is dropped.
                        return (DateTime.MinValue == exclude) || (a_item.BaseEntry.TimeStarted.Date < exclude);
                    }
                }

                return false;
            }).Select(a_item => new XPMeetingEntry(a_item, m_root));
            // The query is lazy and is enumerated once inside AddItemsToGroup.
            AddItemsToGroup(XPMeetingGroup.Positions.Past, XPMeetingEntry.MeetingGroup.Past, items);
        }

        private void Conversation_FlagsChanged(XPConversation a_conversation, PropertyChangedEventArgs a_e)
        {
            UpdateActiveConversations();
        }

        private void ConversationManager_ConversationsChanged(XPConversationManager a_conversationManager, object a_sender, NotifyCollectionChangedEventArgs a_e)
        {
            UpdateActiveConversations();
        }

        private void UpdateActiveConversations()
        {
            // Collect the active or scheduled conversations
            var conversationList = new List<XPMeetingEntry>();
            // ToArray takes a snapshot, so a change to the collection cannot disturb the loop.
            foreach (var conversation in m_conversationManager.Conversations.ToArray())
            {
                if (conversation.Flags.IsMeeting() && !conversation.Flags.IsClosedOrScheduled() && !conversation.Flags.IsMeetingCti())
                {
                    conversationList.Add(new XPMeetingEntry(conversation, m_root));
                }
            }

            AddItemsToGroup(XPMeetingGroup.Positions.ActiveAndScheduled, XPMeetingEntry.MeetingGroup.Active, conversationList);
            // Past rows depend on which meetings are running, so they are rebuilt after each
            // active change.
            UpdateJournalEntries();
        }

        private void UpdateConferenceItems()
        {
            // Scheduled conferences share the active-and-scheduled display group with active
            // conversations but are merged as a separate kind, so neither replaces the other.
            AddConferenceItemsToGroup(XPMeetingGroup.Positions.ActiveAndScheduled, XPMeetingEntry.MeetingGroup.Scheduled);
        }

        private void AddConferenceItemsToGroup(XPMeetingGroup.Positions a_position, XPMeetingEntry.MeetingGroup a_meetingGroup)
        {
            // Go through all scheduled conferences
            var filteredOne = m_setupConferenceEntries.Where((XPMeetingEntry a_item) => !a_item.SetupConference.Started);
            AddItemsToGroup(a_position, a_meetingGroup, filteredOne);
        }

        private void AddItemsToGroup(XPMeetingGroup.Positions a_position, XPMeetingEntry.MeetingGroup a_meetingGroup, IEnumerable<XPMeetingEntry> a_items)
        {
            // Single throws unless exactly one group has the position.
            var group = MeetingGroups.Single(a_x => a_x.Position == a_position);
            List<Tuple<XPMeetingGroup, XPMeetingEntry>> items = new List<Tuple<XPMeetingGroup, XPMeetingEntry>>();
            // A null item list acts as empty and clears this kind from the group.
            if (a_items != null)
            {
                foreach (var item in a_items)
                {
                    items.Add(new Tuple<XPMeetingGroup, XPMeetingEntry>(group, item));
                }
            }

            MergeMeetings(group, a_meetingGroup, items);
        }

        private void LoadMeetingGroups(IReadOnlyCollection<XPMeetingGroup> a_meetingGroups)
        {
            if(a_meetingGroups == null)
            {
                return;
            }

            foreach (var group in MeetingGroups)
            {
                // Matches by display name; SingleOrDefault throws if the saved list holds two
                // groups with that name. Groups not found keep their state.
                var loadedGroup = a_meetingGroups.SingleOrDefault(a_x => a_x.Name == group.Name);
                if (loadedGroup != null)
                {
                    group.IsExpanded = loadedGroup.IsExpanded;
                }
            }
        }

        private void MergeMeetings(XPMeetingGroup a_displayGroup, XPMeetingEntry.MeetingGroup a_meetingGroup, IReadOnlyCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> a_newItems)
        {
            // Each call replaces one slice, the rows of a_displayGroup whose entry kind is
            // a_meetingGroup. Placeholders of this group go first, so the removal step never reads
            // Group on a null entry of this group; entries are matched through Equals, so an
            // unchanged entry keeps its row and object.
            lock (m_mergeSync)
            {
                // Remove every empty line of the group
                m_displayEntriesMerged.RemoveAll(a_x => a_x.Item1 == a_displayGroup && a_x.Item2 == null);

                // Remove old items
                m_displayEntriesMerged.RemoveAll(a_x => a_x.Item1 == a_displayGroup && a_x.Item2.Group == a_meetingGroup && !a_newItems.Any(a_y => a_y.Item2.Equals(a_x.Item2)));

                // Add new items
                foreach (var newItem in a_newItems)
                {
                    // A duplicate within a_newItems is added only once, since its first copy is
                    // then found.
                    if (!m_displayEntriesMerged.Any(a_x => a_x.Item1 == a_displayGroup && a_x.Item2.Group == a_meetingGroup && a_x.Item2.Equals(newItem.Item2)))
                    {
                        m_displayEntriesMerged.Add(newItem);
                    }
                }

                // E.g. an empty past list after the removals leaves no past row, so one
                // placeholder is added.
                if (m_displayEntriesMerged.All(a_x => a_x.Item1 != a_displayGroup))
                {
                    // Add a missing empty line for the group
                    m_displayEntriesMerged.Add(new Tuple<XPMeetingGroup, XPMeetingEntry>(a_displayGroup, null));
                }

                foreach (var newItem in a_newItems)
                {
                    // Update details
                    if (newItem.Item2 != null && newItem.Item2.Group == XPMeetingEntry.MeetingGroup.Scheduled)
                    {
                        // Tuple equality compares both components by Equals, so this finds the
                        // kept row; its older entry object receives the fresh data.
                        var model = m_displayEntriesMerged.FirstOrDefault(a_oi => object.Equals(a_oi, newItem));
                        model?.Item2.UpdateData(newItem.Item2);
                    }
                }

                // Sorting last restores group and time order after rows were appended at the end.
                m_displayEntriesMerged.Sort(new MeetingEntryComparer());
            }
        }

        /// <summary>
        /// Stops observing the conversation manager, so no later conversation change triggers a
        /// rebuild, then disposes the observer.
        /// </summary>
        public void SmartDispose()
        {
            m_observer.ClearSource();
            m_observer.SafeDispose();
        }
    }
}
