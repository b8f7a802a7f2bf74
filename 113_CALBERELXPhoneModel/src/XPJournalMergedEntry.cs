/*
 * Groups several journal entries into one list entry whose head data comes from its newest
 * sub-entry. Sub-entries are kept newest first in an observable collection. Each added sub-entry
 * is watched, so changes to its IsNew, IsRead and partner contact are passed on as changes of the
 * group. Call follow-ups become synthetic sub-entries marked read and not new, matched by
 * CallGuid.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    public class XPJournalMergedEntry : XPJournalEntry
    {
        #region Fields

        readonly ATObservableCollection<XPJournalEntry> m_subEntries;
        readonly ATPropertyObserver m_observer = ATPropertyObserver.Create();
        /// <summary>
        /// Holds the follow-ups already turned into sub-entries; AddCallFollowUp matches them by
        /// CallGuid.
        /// </summary>
        readonly ATThreadSafeList<ATTCallFollowUp> m_callFollowUp = new ATThreadSafeList<ATTCallFollowUp>();

        #region Properties

        public static readonly ATPropertyInfo IsReadProperty = ATPropertyInfo.Create<XPJournalMergedEntry>(a_prop => a_prop.IsRead, true);
        public static readonly ATPropertyInfo IsNewProperty = ATPropertyInfo.Create<XPJournalMergedEntry>(a_prop => a_prop.IsNew, true);
        #endregion Properties

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The group starts from the given entry's data and holds that entry as its first
        /// sub-entry.
        /// </summary>
        internal XPJournalMergedEntry(XPJournalEntry a_journalEntry) : base(a_journalEntry.BaseEntry, a_journalEntry.DisplayHelper, a_journalEntry.GetPartnerContactFunc, a_journalEntry.ComponentJournal)
        {
            m_subEntries = new ATObservableCollection<XPJournalEntry>(true);

            m_observer.RegisterHandler<XPJournalEntry>(XPJournalEntry.IsNewProperty, (a_j, e) => RaisePropertyChanged_IsNew());
            m_observer.RegisterHandler<XPJournalEntry>(XPJournalEntry.IsReadProperty, (a_j, e) => RaisePropertyChanged_IsRead());
            m_observer.RegisterHandler<XPJournalEntry>(PartnerContactProperty, PartnerContactChanged);
            m_observer.CompleteRegistration();

            // intentionally after m_observer set-up
            AddSubEntryInOrder(a_journalEntry);
        }
        #endregion Constructors

        #region Methods

        internal void AddCallFollowUp(IEnumerable<ATTCallFollowUp> a_followUp)
        {
            if (a_followUp == null)
                return;

            using (var enumerator = a_followUp.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ATTCallFollowUp fu = enumerator.Current;

                    // A sub-entry is built only when TryAdd accepts the follow-up, with its
                    // CallGuid as the match key.
                    if (m_callFollowUp.TryAdd(fu, x => x.CallGuid == fu.CallGuid))
                    {
                        var comState = ATComStateEnum.Unknown;
                        string displayName = null;
                        string historyName = fu.CallHistory;
                        // Without the CSA_INCALL flag the follow-up is shown as outgoing with
                        // ComState Unknown; with it, as incoming with Incall_Connect. The neutral
                        // text is used when no user name is known or the user is the own one;
                        // otherwise the name is put into the text.
                        if ((fu.Flags & enumCallStateFlags.CSA_INCALL) != enumCallStateFlags.CSA_INCALL)
                        {
                            displayName = (fu.UserDisplayName == null || ComponentJournal.Root.Main.IsSelf(fu.UserGuid))
                            ? ResX.Ids_JournalCallFollowUp_Outgoing
                            : ResX.Ids_JournalCallFollowUp_OutgoingBy(fu.UserDisplayName);
                        }
                        else
                        {
                            comState = ATComStateEnum.Incall_Connect;
                            displayName = (fu.UserDisplayName == null || ComponentJournal.Root.Main.IsSelf(fu.UserGuid))
                            ? ResX.Ids_JournalCallFollowUp_Incoming
                            : ResX.Ids_JournalCallFollowUp_IncomingBy(fu.UserDisplayName);
                        }

                        // The entry is marked read and not new so follow-ups never make the group
                        // unread or new. The connected time is cut to whole seconds, so 95.9 s
                        // becomes 95.
                        var entry = new JournalEntry
                        {
                            ComState = comState,
                            TimeStarted = fu.Time,
                            SecondsConnected =(int) fu.TimeSpanConnected.TotalSeconds,
                            PartnerComIdUri = new ATUri(BaseEntry.PartnerComIdLongDisplayValue),
                            IsRead = true,
                            IsNew = false
                        };
                        
                        this.AddSubEntryInOrder(new XPJournalEntry(entry, DisplayHelper, GetPartnerContactFunc, ComponentJournal, displayName, historyName));
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the partner contact of the newest sub-entry whenever any watched sub-entry
        /// reports a change.
        /// </summary>
        void PartnerContactChanged(XPJournalEntry a_xpJournalEntry, PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            PartnerContact = SubEntries.First()?.PartnerContact;
        }
        #endregion Methods

        #region CALBEREL.XPhone.Model.XPJournalEntry Overrides

        public override IReadOnlyList<XPJournalEntry> SubEntries => m_subEntries;

        /// <summary>
        /// An empty group would count as read and not new, since All over no items is true and Any
        /// is false.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public override bool IsRead => SubEntries.All(a_entry => a_entry.IsRead);

        [ATSupportPropertyChanged(true)]
        public override bool IsNew => SubEntries.Any(a_entry => a_entry.IsNew);

        #endregion CALBEREL.XPhone.Model.XPJournalEntry Overrides

        #region Internal Impl.

        #region CALBEREL.XPhone.Model.XPJournalEntry Overrides

        internal void AddSubEntryInOrder(XPJournalEntry a_newJournalEntry)
        {
            // Inserts by descending start time and observes the entry only when the insert
            // succeeds.
            if (m_subEntries.TryInsertSorted(0, a_newJournalEntry, XPJournalEntryDateTimeComparer.Descending))  
                m_observer.AddSource(a_newJournalEntry,ATPropertyObserver.SourceReference.Strong); 

            // The head is reset to the newest sub-entry with a non-empty Guid, or to the newest
            // sub-entry if none has one, so the group's start time follows its sub-entries.
            BaseEntry = m_subEntries.FirstOrDefault(x => x.BaseEntry.Guid != Guid.Empty)?.BaseEntry ?? m_subEntries.First().BaseEntry;
            RefreshSubEntriesCount();
        }

        internal override void RemoveSubEntry(XPJournalEntry a_subEntry)
        {
            m_subEntries.Remove(a_subEntry);
            m_observer.RemoveSource(a_subEntry);
        }

        /// <summary>
        /// Sub-entries with an empty Guid are left out of this list and of GetBaseEntries.
        /// </summary>
        internal override List<Guid> GetBaseEntryGuids()
        {
            return SubEntries.Where(x => x.BaseEntry.Guid != Guid.Empty).Select(x => x.BaseEntry.Guid).ToList();
        }

        internal override List<JournalEntry> GetBaseEntries()
        {
            return SubEntries.Where(x => x.BaseEntry.Guid != Guid.Empty).Select(x => x.BaseEntry).ToList();
        }

        /// <summary>
        /// Raises this class's property infos so listeners of the group see the aggregated IsNew
        /// and IsRead.
        /// </summary>
        protected override void RaisePropertyChanged_IsNew()
        {
            base.RaisePropertyChanged<bool>(IsNewProperty);
        }

        protected override void RaisePropertyChanged_IsRead()
        {
            base.RaisePropertyChanged<bool>(IsReadProperty);
        }
        #endregion CALBEREL.XPhone.Model.XPJournalEntry Overrides

        #endregion Internal Impl.
    }
}
