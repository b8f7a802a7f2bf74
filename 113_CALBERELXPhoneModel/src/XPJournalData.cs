/*
 * Keeps the journal's entries in two ordered collections: the first-load set and the "load more"
 * set. Their entries share one contact cache, and a merged, newest-first display list is rebuilt
 * after each change. The load methods change the collections and the new-entries counter under one
 * lock, then, outside it, rebuild the display list (which also updates the meeting data) and raise
 * the created-or-updated event. A live entry can push the oldest entry of its main filter type out
 * of the first-load set, which MoreDataAvailableChanged reports. The counter keys new entries by
 * guid and publishes the total and the type that changed last.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// The journal data of the model: the entries of the first load (at most
    /// <see cref="XPJournalConfig.RangeJournalEntries"/> per main filter type), the entries loaded
    /// later with "load more", their partner contacts, the display list (merged, newest first),
    /// the meetings and the counter of new entries.
    /// </summary>
    internal sealed class XPJournalData : IATSmartDisposable, IDisposable
    {
        private readonly XPComponentJournal m_component;
        private readonly XPJournalConfig m_config;
        /// <summary>
        /// Entries resolve their partner contact through this shared cache (see CreateEntry), and
        /// the factory wraps each journal contact as an XPContact of the component's root.
        /// </summary>
        private readonly XPJournalContactCache m_contacts;
        /// <summary>
        /// The first-load set: capped per main filter type in AddNewJournaEntryAndRemoveOldest, and
        /// the only entries GetDataForSerialization saves.
        /// </summary>
        private readonly XPJournalEntryCollection m_entries = new XPJournalEntryCollection();
        /// <summary>
        /// AddLoadMoreData skips guids already in m_entries, and AddNewJournaEntryAndRemoveOldest
        /// takes a guid out of here before it creates it in m_entries.
        /// </summary>
        private readonly XPJournalEntryCollection m_loadMoreEntries = new XPJournalEntryCollection();
        /// <summary>
        /// Replaced as a whole by RefreshDisplayEntries and published only through the read-only
        /// DisplayEntries wrapper.
        /// </summary>
        private readonly ATObservableCollection<XPJournalEntry> m_displayEntries = new ATObservableCollection<XPJournalEntry>(true);
        /// <summary>
        /// Guards both entry collections, the contact cache writes and the counter updates made
        /// with them; display refresh and events run after it is released.
        /// </summary>
        private readonly object m_sync = new object();
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool m_disposed;

        /// <summary>Raised when the first load lost entries of a main filter type, so more can be loaded.</summary>
        public event EventHandler<XPJournalMainFilterType> MoreDataAvailableChanged;

        /// <summary>Raised with the entries that were created or changed.</summary>
        public event EventHandler<IEnumerable<XPJournalEntry>> JournalEntriesCreatedOrUpdated;

        /// <summary>Raised after the display list was rebuilt.</summary>
        public event EventHandler DisplayEntriesChanged;

        internal XPJournalData(XPComponentJournal a_component, XPJournalConfig a_config, XPConversationManager a_conversationManager)
        {
            m_component = a_component ?? throw new ArgumentNullException(nameof(a_component));
            // A null config falls back to a default XPJournalConfig, whose RangeJournalEntries
            // then caps the first-load set.
            m_config = a_config ?? new XPJournalConfig();
            m_contacts = new XPJournalContactCache(a_contact => XPContact.Create(a_component.Root, a_contact));
            DisplayEntries = new ATReadOnlyObservableCollection<XPJournalEntry>(m_displayEntries);
            NewEntriesCounter = new XPJournalNewEntriesCounter();
            // MeetingData gets this instance, and RefreshDisplayEntries calls its
            // UpdateJournalEntries after each rebuild.
            MeetingData = new XPMeetingData(this, a_conversationManager, a_component.Root);
        }

        public ATReadOnlyObservableCollection<XPJournalEntry> DisplayEntries { get; }

        public XPJournalNewEntriesCounter NewEntriesCounter { get; }

        public XPMeetingData MeetingData { get; }

        private XPJournalEntry CreateEntry(JournalEntry a_entry)
        {
            // Each entry gets the cache's lookup method rather than a contact, so all entries look
            // up partners in the same m_contacts.
            return new XPJournalEntry(a_entry, m_component.DisplayHelper, m_contacts.GetValue, m_component);
        }

        #region Load
        /// <summary>
        /// Replaces all data: entries, contacts and meetings (and the meeting groups read from the
        /// local store). The entries loaded with "load more" are dropped.
        /// </summary>
        public void ReplaceJournalData(List<JournalEntry> a_entries, List<JournalContact> a_contacts, List<ATTSetupConference> a_conferences,
            List<XPMeetingGroup> a_meetingGroups = null, bool a_fromStore = false)
        {
            var created = new List<XPJournalEntry>();
            lock (m_sync)
            {
                // The old entry objects are disposed before the lists are emptied, because the
                // whole data set is replaced.
                m_entries.SafeDisposeAllAndClear();
                m_loadMoreEntries.SafeDisposeAllAndClear();
                // Contacts are added to the cache, not replaced, so contacts from earlier loads
                // stay available.
                if (a_contacts != null)
                    m_contacts.AddRange(a_contacts);
                foreach (var entry in a_entries ?? new List<JournalEntry>())
                {
                    var xpEntry = CreateEntry(entry);
                    m_entries.InsertOrUpdateInCorrectOrderPosition(xpEntry);
                    created.Add(xpEntry);
                }
                // The counter is rebuilt from the new first-load set only; the load-more set was
                // just emptied.
                NewEntriesCounter.Reset(m_entries.GetAllEntries());
            }
            // The meetings are loaded before the refresh, so the UpdateJournalEntries call inside
            // RefreshDisplayEntries works with the new meetings.
            MeetingData.LoadConferenceEntries(a_conferences ?? new List<ATTSetupConference>(), a_meetingGroups);
            RefreshDisplayEntries();
            // Raised after the display list was rebuilt, so handlers see the new data there.
            RaiseCreatedOrUpdated(created);
        }

        /// <summary>Adds the entries of a "load more" request.</summary>
        public void AddLoadMoreData(List<JournalEntry> a_entries, List<JournalContact> a_contacts)
        {
            var created = new List<XPJournalEntry>();
            lock (m_sync)
            {
                if (a_contacts != null)
                    m_contacts.AddRange(a_contacts);
                foreach (var entry in a_entries ?? new List<JournalEntry>())
                {
                    // A guid already in the first-load set is skipped, so it is not held in both
                    // collections.
                    if (m_entries.FirstOrDefault(entry.Guid) != null)
                        continue;
                    // A guid already loaded keeps its existing XPJournalEntry object; it is
                    // reinserted and reported again as created.
                    var xpEntry = m_loadMoreEntries.FirstOrDefault(entry.Guid) ?? CreateEntry(entry);
                    m_loadMoreEntries.InsertOrUpdateInCorrectOrderPosition(xpEntry);
                    created.Add(xpEntry);
                }
            }
            RefreshDisplayEntries();
            RaiseCreatedOrUpdated(created);
        }

        public void ClearLoadMoreData()
        {
            lock (m_sync)
            {
                // With nothing loaded, the method returns without a refresh or
                // DisplayEntriesChanged.
                if (m_loadMoreEntries.IsEmpty)
                    return;
                m_loadMoreEntries.SafeDisposeAllAndClear();
            }
            RefreshDisplayEntries();
        }

        /// <summary>The guids of the displayed entries, which a "load more" request excludes.</summary>
        public List<Guid> GetDisplayJournalEntries()
        {
            // Guids come from both collections before merging, not from the merged display list.
            return GetAllEntries().Select(e => e.BaseEntry.Guid).ToList();
        }

        /// <summary>
        /// Adds a new entry (or updates a known one). When a main filter type holds more than the
        /// configured range, its oldest entry is dropped and more data becomes available.
        /// </summary>
        public XPJournalEntry AddNewJournaEntryAndRemoveOldest(Tuple<JournalEntry, JournalContact> a_entry)
        {
            // A null tuple or null journal entry changes nothing and returns null.
            if (a_entry?.Item1 == null)
                return null;

            XPJournalEntry xpEntry;
            XPJournalEntry removed = null;
            lock (m_sync)
            {
                if (a_entry.Item2 != null)
                    m_contacts.AddOrUpdate(a_entry.Item2);
                xpEntry = m_entries.FirstOrDefault(a_entry.Item1.Guid);
                if (xpEntry != null)
                {
                    // A known entry keeps its XPJournalEntry object and only gets the new server
                    // data.
                    xpEntry.BaseEntry = a_entry.Item1;
                }
                else
                {
                    // An entry that came with "load more" moves to the first-load set: its old
                    // object is removed and disposed, and a new one is created.
                    m_loadMoreEntries.RemoveAndGetEntry(a_entry.Item1.Guid)?.SafeDispose();
                    xpEntry = CreateEntry(a_entry.Item1);
                }
                // Reinserted because the new data can change its sort position.
                m_entries.InsertOrUpdateInCorrectOrderPosition(xpEntry);

                var filterType = XPJournalFilterHelper.GetFilterType(xpEntry);
                // Example: with a range of 50, a voice entry that makes 51 voice entries in
                // m_entries drops the last voice entry, the oldest one.
                if (m_entries.Count(filterType) > m_config.RangeJournalEntries)
                {
                    removed = m_entries.LastOrDefault(filterType);
                    if (removed != null)
                        m_entries.Remove(removed);
                }
                // The dropped entry is also taken out of the counter, so the counter matches
                // m_entries.
                NewEntriesCounter.AddOrUpdateJournalEntries(new[] { xpEntry });
                if (removed != null)
                    NewEntriesCounter.RemoveJournalEntries(new[] { removed });
            }

            // The dropped entry is disposed only after the display list was rebuilt without it.
            RefreshDisplayEntries();
            RaiseCreatedOrUpdated(new[] { xpEntry });
            if (removed != null)
            {
                removed.SafeDispose();
                // The added entry's filter type is also the type of the dropped entry, because the
                // drop looked only at that type.
                MoreDataAvailableChanged?.Invoke(this, XPJournalFilterHelper.GetFilterType(xpEntry));
            }
            return xpEntry;
        }

        /// <summary>Updates the known entries and contacts with the changed ones from the server.</summary>
        public void ModifyJournalEntries(Tuple<List<JournalEntry>, List<JournalContact>> a_entries)
        {
            if (a_entries == null)
                return;

            var updated = new List<XPJournalEntry>();
            lock (m_sync)
            {
                if (a_entries.Item2 != null)
                    m_contacts.AddRange(a_entries.Item2);
                foreach (var entry in a_entries.Item1 ?? new List<JournalEntry>())
                {
                    // Both collections are checked; each match gets the new data and is
                    // reinserted, because its sort position can change.
                    foreach (var collection in new[] { m_entries, m_loadMoreEntries })
                    {
                        var xpEntry = collection.FirstOrDefault(entry.Guid);
                        if (xpEntry == null)
                            continue;
                        xpEntry.BaseEntry = entry;
                        collection.InsertOrUpdateInCorrectOrderPosition(xpEntry);
                        updated.Add(xpEntry);
                    }
                }
                // Only the updated entries reach the counter; guids that neither collection knows
                // are ignored, not created.
                NewEntriesCounter.AddOrUpdateJournalEntries(updated);
            }
            RefreshDisplayEntries();
            RaiseCreatedOrUpdated(updated);
        }

        /// <summary>Removes entries; with a_refresh the display list is rebuilt.</summary>
        public void RemoveJournalEntries(IEnumerable<Guid> a_guids, bool a_refresh)
        {
            if (a_guids == null)
                return;

            var removed = new List<XPJournalEntry>();
            lock (m_sync)
            {
                // The guid sequence is read once into a list before the loop.
                foreach (var guid in a_guids.ToList())
                {
                    var e1 = m_entries.RemoveAndGetEntry(guid);
                    var e2 = m_loadMoreEntries.RemoveAndGetEntry(guid);
                    if (e1 != null)
                        removed.Add(e1);
                    if (e2 != null)
                        removed.Add(e2);
                }
                // The counter forgets the removed guids inside the same lock that removed them.
                NewEntriesCounter.RemoveJournalEntries(removed);
            }
            // With a_refresh false, the display list is not rebuilt here but by the next method
            // that calls RefreshDisplayEntries.
            if (a_refresh)
                RefreshDisplayEntries();
            // The entries are disposed only after they were removed and the optional refresh has
            // run.
            removed.ForEach(e => e.SafeDispose());
        }

        /// <summary>
        /// Changes only the flag and the counter: no lock, no display refresh and no event.
        /// </summary>
        public void SetEntriesReadState(IEnumerable<Guid> a_guids, bool a_isRead)
        {
            var entries = FindEntries(a_guids);
            entries.ForEach(e => e.BaseEntry.IsRead = a_isRead);
            NewEntriesCounter.AddOrUpdateJournalEntries(entries);
        }

        /// <summary>
        /// IsNew false makes the counter forget the guid, and true adds it, through the same
        /// AddOrUpdate path.
        /// </summary>
        public void SetEntriesNewState(IEnumerable<Guid> a_guids, bool a_isNew)
        {
            var entries = FindEntries(a_guids);
            entries.ForEach(e => e.BaseEntry.IsNew = a_isNew);
            NewEntriesCounter.AddOrUpdateJournalEntries(entries);
        }

        /// <summary>
        /// The guids are copied into a list because both collections enumerate them.
        /// </summary>
        private List<XPJournalEntry> FindEntries(IEnumerable<Guid> a_guids)
        {
            if (a_guids == null)
                return new List<XPJournalEntry>();
            var guids = a_guids.ToList();
            return m_entries.GetEntries(guids).Concat(m_loadMoreEntries.GetEntries(guids)).ToList();
        }

        /// <summary>
        /// Empties both entry collections and sets the counter to zero; the contact cache and the
        /// meetings are kept.
        /// </summary>
        public void Clear()
        {
            lock (m_sync)
            {
                m_entries.SafeDisposeAllAndClear();
                m_loadMoreEntries.SafeDisposeAllAndClear();
                NewEntriesCounter.Reset(Enumerable.Empty<XPJournalEntry>());
            }
            RefreshDisplayEntries();
        }
        #endregion

        #region Read
        /// <summary>All entries, newest first.</summary>
        public IEnumerable<XPJournalEntry> GetAllEntries()
        {
            // Each collection is sorted on its own, so the concatenation is sorted again by
            // TimeStarted, newest first, and copied into a list.
            return m_entries.GetAllEntries().Concat(m_loadMoreEntries.GetAllEntries())
                .OrderByDescending(e => e.BaseEntry.TimeStarted).ToList();
        }

        public IEnumerable<XPJournalEntry> FindAllEntries(Func<XPJournalEntry, bool> a_getJournalFunction = null, XPJournalMainFilterType[] a_mainFilterTypes = null)
        {
            return m_entries.FindAllEntries(a_getJournalFunction, a_mainFilterTypes)
                .Concat(m_loadMoreEntries.FindAllEntries(a_getJournalFunction, a_mainFilterTypes))
                .OrderByDescending(e => e.BaseEntry.TimeStarted).ToList();
        }

        public XPJournalEntry FindFirstEntry(Func<XPJournalEntry, bool> a_getJournalFunction, XPJournalMainFilterType[] a_mainFilterTypes = null)
        {
            // The first-load set is searched first; the load-more set is searched only when it
            // finds nothing.
            return m_entries.FindFirstEntry(a_getJournalFunction, a_mainFilterTypes) ?? m_loadMoreEntries.FindFirstEntry(a_getJournalFunction, a_mainFilterTypes);
        }

        /// <summary>The data the local journal store saves: the first-load entries, their contacts and the meetings.</summary>
        public void GetDataForSerialization(out List<JournalEntry> a_journalEntries, out List<JournalContact> a_journalContacts,
            out List<ATTSetupConference> a_conferenceEntries, out List<XPMeetingGroup> a_meetingGroups)
        {
            lock (m_sync)
            {
                // Only first-load entries are saved, limited by the configured range.
                a_journalEntries = m_entries.GetJournalEntriesForSerialization(m_config.RangeJournalEntries);
                // Only the contacts of the saved entries are written. Guid.Empty partners, guids
                // missing from the cache and contacts that are not JournalContact are skipped.
                var guids = new HashSet<Guid>(a_journalEntries.Select(e => e.PartnerContactGuid));
                a_journalContacts = guids.Where(g => g != Guid.Empty)
                    .Select(g => m_contacts.TryGetValue(g, out var c) ? c.BaseContact as JournalContact : null)
                    .Where(c => c != null).ToList();
            }
            // Read outside the lock; meetings without a setup conference are left out.
            a_conferenceEntries = MeetingData.SetupConferenceEntries.Select(m => m.SetupConference).Where(c => c != null).ToList();
            a_meetingGroups = MeetingData.MeetingGroups.ToList();
        }
        #endregion

        private void RefreshDisplayEntries()
        {
            var merged = new List<XPJournalEntry>();
            foreach (var entry in GetAllEntries())
                XPJournalMerge.AddJournalEntryInOrderWithMerge(merged, entry);
            // The display collection gets its new content in one Swap call instead of item by
            // item.
            m_displayEntries.Swap(merged);
            MeetingData.UpdateJournalEntries();
            DisplayEntriesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseCreatedOrUpdated(IEnumerable<XPJournalEntry> a_entries)
        {
            // The list is built once; an empty or null sequence raises no event.
            var list = a_entries?.ToList();
            if (list == null || list.Count == 0)
                return;
            JournalEntriesCreatedOrUpdated?.Invoke(this, list);
        }

        public void SmartDispose()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The meeting data is disposed first, then both entry collections; the contact cache
            // is not disposed here.
            if (m_disposed)
                return;
            m_disposed = true;
            MeetingData.SmartDispose();
            m_entries.Dispose();
            m_loadMoreEntries.Dispose();
        }

        public override string ToString()
        {
            return $"XPJournalData(displayed={m_displayEntries.Count}, new={NewEntriesCounter.NewEntriesCount})";
        }
    }

    /// <summary>
    /// Counts the new journal entries per main filter type (voice, chat, fax).
    /// </summary>
    public sealed class XPJournalNewEntriesCounter : ATPropertyChangedBase
    {
        public static readonly ATPropertyInfo NewEntriesCountProperty = ATPropertyInfo.Create<XPJournalNewEntriesCounter>(c => c.NewEntriesCount);
        public static readonly ATPropertyInfo LastUpdatedCounterProperty = ATPropertyInfo.Create<XPJournalNewEntriesCounter>(c => c.LastUpdatedCounter);

        /// <summary>
        /// Keyed by entry guid, this map holds only the entries counted as new, each with its main
        /// filter type and base entry.
        /// </summary>
        private readonly Dictionary<Guid, Tuple<XPJournalMainFilterType, JournalEntry>> m_newEntries = new Dictionary<Guid, Tuple<XPJournalMainFilterType, JournalEntry>>();

        /// <summary>Number of new entries of all types.</summary>
        [ATSupportPropertyChanged(true)]
        public int NewEntriesCount { get => AutoGet(0); private set => AutoSet(value); }

        /// <summary>The main filter type whose count changed last.</summary>
        [ATSupportPropertyChanged(true)]
        public XPJournalMainFilterType LastUpdatedCounter { get => AutoGet(XPJournalMainFilterType.None); private set => AutoSet(value); }

        /// <summary>Number of new entries of one main filter type.</summary>
        public int GetCount(XPJournalMainFilterType a_mainFilterType)
        {
            // The dictionary itself is the lock, shared with GetEntries, Reset and Update.
            lock (m_newEntries)
            {
                return m_newEntries.Values.Count(x => x.Item1 == a_mainFilterType);
            }
        }

        /// <summary>The guids of the new entries of one main filter type.</summary>
        public List<Guid> GetEntries(XPJournalMainFilterType a_mainFilterType)
        {
            lock (m_newEntries)
            {
                // XPJournalMainFilterType.None returns the guids of every type.
                return m_newEntries.Where(x => a_mainFilterType == XPJournalMainFilterType.None || x.Value.Item1 == a_mainFilterType).Select(x => x.Key).ToList();
            }
        }

        /// <summary>Counts the entries that are new and forgets the others.</summary>
        public void AddOrUpdateJournalEntries(IEnumerable<XPJournalEntry> a_entries)
        {
            // An entry that is no longer new is removed from the count by the same call.
            Update(a_entries, false);
        }

        internal void RemoveJournalEntries(IEnumerable<XPJournalEntry> a_entries)
        {
            Update(a_entries, true);
        }

        internal void Reset(IEnumerable<XPJournalEntry> a_entries)
        {
            lock (m_newEntries)
            {
                // Clearing first makes the count match exactly the entries that Update is given
                // next.
                m_newEntries.Clear();
            }
            Update(a_entries, false);
        }

        private void Update(IEnumerable<XPJournalEntry> a_entries, bool a_remove)
        {
            // Holds the type of the last entry whose presence in the map changed. Example: a new
            // voice entry followed by a new chat entry leaves chat.
            XPJournalMainFilterType? changed = null;
            int count;
            lock (m_newEntries)
            {
                foreach (var entry in a_entries ?? Enumerable.Empty<XPJournalEntry>())
                {
                    // Null entries and entries without a base entry are skipped.
                    if (entry?.BaseEntry == null)
                        continue;
                    var guid = entry.BaseEntry.Guid;
                    var type = XPJournalFilterHelper.GetFilterType(entry);
                    bool had = m_newEntries.ContainsKey(guid);
                    // When adding, a new entry is stored or refreshed; an entry no longer new, or
                    // any entry in remove mode, is dropped if it was counted.
                    if (!a_remove && entry.BaseEntry.IsNew)
                    {
                        m_newEntries[guid] = Tuple.Create(type, entry.BaseEntry);
                        // Refreshing an entry that was already counted does not change
                        // LastUpdatedCounter.
                        if (!had)
                            changed = type;
                    }
                    else if (had)
                    {
                        m_newEntries.Remove(guid);
                        changed = type;
                    }
                }
                // The count is read inside the lock, so it matches the map after this update.
                count = m_newEntries.Count;
            }
            // Both properties are set after the lock is released, inside a SuspendPropertyChanged
            // block.
            using (SuspendPropertyChanged())
            {
                if (changed.HasValue)
                    LastUpdatedCounter = changed.Value;
                NewEntriesCount = count;
            }
        }
    }
}
