/*
 * Client-side proxy for the journal service. It creates a duplex contract wrapper through a Unity
 * container and registers itself as the callback object. Most public methods forward to
 * m_service.Interface and return its task. The removal and read-state calls first reduce full
 * entries to BasicJournalEntry values, dropping null entries and entries with empty Guids. Server
 * callbacks for new, modified, removed, read and new-state changes are turned into .NET events.
 * Each raise traces handler exceptions instead of letting them reach the callback. Disposal
 * reaches the wrapper once, guarded by m_disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.AIStudio;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;

namespace CALBEREL.Atlas.Journal
{
    public class JournalClient : IDisposable, IJournalClientCallbackContract
    {
        private readonly IATLog m_log;
        private readonly ATContractWrapper<IJournalClientContract, IJournalClientCallbackContract> m_service;
        private bool m_disposed;

        public event EventHandler<Tuple<JournalEntry, JournalContact>> NewJournalEntryReceived;
        public event EventHandler<Tuple<List<JournalEntry>, List<JournalContact>>> ModifiedJournalEntriesReceived;
        public event EventHandler<IEnumerable<Guid>> EntriesRemoved;
        public event EventHandler<Tuple<IEnumerable<Guid>, bool>> EntriesRead;
        public event EventHandler<Tuple<IEnumerable<Guid>, bool>> EntriesNew;

        public JournalClient(IUnityContainer a_unity, IATLog a_log)
        {
            // Falls back to ATLogVerifier.Instance when a_log is null.
            m_log = a_log ?? ATLogVerifier.Instance;

            // Passing this as the callback routes server notifications to the
            // IJournalClientCallbackContract methods below, which raise this class's events.
            m_service = ATContractWrapper<IJournalClientContract, IJournalClientCallbackContract>.Create(
                            a_unity: a_unity,
                            a_callback: this
                        );
        }

        /// <summary>
        /// Runs only when Dispose() was not called, because Dispose() suppresses finalization;
        /// false tells the wrapper it is being finalized.
        /// </summary>
        ~JournalClient()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets m_disposed before disposing the wrapper, so a second Dispose call or a later
        /// finalizer does nothing; a_disposing goes to SafeDispose unchanged.
        /// </summary>
        protected virtual void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
                m_service.SafeDispose(a_disposing);
            }
        }

        public void NewJournalEntry(Tuple<JournalEntry, JournalContact> a_journalEntry)
        {
            OnNewOrModifiedEntry(a_journalEntry);
        }

        public void ModifiedJournalEntries(Tuple<List<JournalEntry>, List<JournalContact>> a_journalEntries)
        {
            OnModifiedEntries(a_journalEntries);
        }

        public void JournalEntriesRemoved(List<Guid> a_journalEntryGuids)
        {
            OnEntriesRemoved(a_journalEntryGuids);
        }

        public void JournalEntriesRead(List<Guid> a_journalEntryGuids, bool a_isRead)
        {
            // Packs the list and flag into one tuple because EventHandler carries a single
            // argument. Handlers receive the same List instance, typed as IEnumerable<Guid>.
            Tuple<IEnumerable<Guid>, bool> entryAndReadState = new Tuple<IEnumerable<Guid>, bool>(a_journalEntryGuids, a_isRead);
            OnEntriesRead(entryAndReadState);
        }

        public void JournalEntriesNew(List<Guid> a_journalEntryGuids, bool a_isNew)
        {
            Tuple<IEnumerable<Guid>, bool> entryAndNewState = new Tuple<IEnumerable<Guid>, bool>(a_journalEntryGuids, a_isNew);
            OnEntriesNew(entryAndNewState);
        }

        /// <summary>
        /// Gives callers direct access to the wrapper and its Interface, alongside the forwarding
        /// methods below.
        /// </summary>
        public ATContractWrapper<IJournalClientContract, IJournalClientCallbackContract> ServerInterface
        {
            get { return m_service; }
        }

        #region Events

        private void OnNewOrModifiedEntry(Tuple<JournalEntry, JournalContact> a_journalEntry)
        {
            try
            {
                // Copies the delegate to a local before the null check, so an unsubscribe on
                // another thread between check and call cannot cause a NullReferenceException.
                EventHandler<Tuple<JournalEntry, JournalContact>> newJournalEntryReceived = this.NewJournalEntryReceived;
                if (newJournalEntryReceived != null)
                {
                    newJournalEntryReceived(this, a_journalEntry);
                }
            }
            catch (Exception ex)
            {
                // Handler exceptions are traced and not rethrown, so the server's callback call
                // does not fail. Once one handler throws, later handlers in the invocation list
                // are not called.
                m_log.TRACE(ex);
            }
        }

        private void OnModifiedEntries(Tuple<List<JournalEntry>, List<JournalContact>> a_journalEntries)
        {
            try
            {
                EventHandler<Tuple<List<JournalEntry>, List<JournalContact>>> modifiedJournalEntries = this.ModifiedJournalEntriesReceived;
                if (modifiedJournalEntries != null)
                {
                    modifiedJournalEntries(this, a_journalEntries);
                }
            }
            catch (Exception ex)
            {
                m_log.TRACE(ex);
            }
        }

        /// <summary>
        /// Unlike the other raise methods, this one is protected virtual, so a subclass can
        /// override how removals are raised.
        /// </summary>
        protected virtual void OnEntriesRemoved(List<Guid> a_entriesRemoved)
        {
            try
            {
                EventHandler<IEnumerable<Guid>> entriesRemoved = this.EntriesRemoved;
                if (entriesRemoved != null)
                {
                    entriesRemoved(this, a_entriesRemoved);
                }
            }
            catch (Exception ex)
            {
                m_log.TRACE(ex);
            }
        }

        private void OnEntriesRead(Tuple<IEnumerable<Guid>, bool> a_entriesAndIsReadState)
        {
            try
            {
                EventHandler<Tuple<IEnumerable<Guid>, bool>> modifiedJournalEntries = this.EntriesRead;
                if (modifiedJournalEntries != null)
                {
                    modifiedJournalEntries(this, a_entriesAndIsReadState);
                }
            }
            catch (Exception ex)
            {
                m_log.TRACE(ex);
            }
        }

        private void OnEntriesNew(Tuple<IEnumerable<Guid>, bool> a_entriesNewState)
        {
            try
            {
                EventHandler<Tuple<IEnumerable<Guid>, bool>> modifiedJournalEntries = this.EntriesNew;
                if (modifiedJournalEntries != null)
                {
                    modifiedJournalEntries(this, a_entriesNewState);
                }
            }
            catch (Exception ex)
            {
                m_log.TRACE(ex);
            }
        }
        #endregion

        public Task<JournalConfig> GetJournalConfigAsync()
        {
            return m_service.Interface.GetJournalConfigAsync();
        }

        public Task<JournalEntriesResult> GetLatestJournalEntriesAsync()
        {
             return m_service.Interface.GetLatestJournalEntriesAsync();
        }

        public Task<List<JournalConversationParticipant>> GetParticipantListAsync(JournalEntry a_journalEntry)
        {
            // Only the entry's Guid is sent. A null a_journalEntry throws NullReferenceException
            // here, before any service call.
            return m_service.Interface.GetParticipantList(a_journalEntry.Guid);
        }

        public Task<Tuple<List<JournalEntry>, List<JournalContact>, bool>> GetNextRangeJournalEntriesAsync(string a_filter, JournalFilterType a_filterType, List<Guid> a_existingJournalGuids)
        {
            // The contract takes the arguments in a different order: existing Guids first, then
            // the filter and filter type.
            return m_service.Interface.GetNextRangeJournalEntriesByFilterAsync(a_existingJournalGuids, a_filter, a_filterType);
        }

        public Task ModifyJournalContactMapping(List<Guid> a_journalEntries, JournalContact a_journalContact)
        {
            return m_service.Interface.ModifyJournalContactMappingManuallyAsync(a_journalEntries, a_journalContact);
        }

        public Task RemoveAsync(JournalEntry a_journalEntry)
        {
            // Wraps the single entry in a list. A null entry or an entry with an empty Guid is
            // dropped by ConvertToBasicJournalEntries, leaving an empty list to send.
            return this.RemoveAsync(new List<JournalEntry>() {a_journalEntry});
        }

        public Task RemoveAsync(List<JournalEntry> a_journalEntries)
        {
            // A null a_journalEntries makes the LINQ Where throw ArgumentNullException.
            List<BasicJournalEntry> basicEntries = this.ConvertToBasicJournalEntries(a_journalEntries);

            return m_service.Interface.RemoveJournalEntriesAsync(basicEntries);
        }

        public Task SetJournalEntriesToRead(List<JournalEntry> a_unreadJournalEntries, bool a_isRead)
        {
            List<BasicJournalEntry> basicEntries = this.ConvertToBasicJournalEntries(a_unreadJournalEntries);

            return m_service.Interface.SetJournalEntriesRead(basicEntries, a_isRead);
        }

        public Task SetJournalEntriesToNew(List<Guid> a_journalEntries, bool a_isNew)
        {
            // Takes Guids directly, so unlike the read-state call, no conversion or empty-Guid
            // filtering happens.
            return m_service.Interface.SetJournalEntriesNew(a_journalEntries, a_isNew);
        }

        public Task JournalContactSearchedAsync(Guid a_journalEntryGuid, bool a_contactListSearched, string a_clientSearchId, JournalContactSourceEnum a_journalContactSource,
                                     JournalContact a_journalContact, string a_currentSourcePriority, bool? a_isFuzzyMatchContact)
        {
            IJournalClientContract journalClientContract = m_service.Interface;
            // Checked before building the result, so a missing interface surfaces as
            // InvalidOperationException rather than a NullReferenceException on the call.
            if (journalClientContract == null)
                throw new InvalidOperationException();

            // UserGuid is not set and stays Guid.Empty.
            ContactSearchResult searchResult = new ContactSearchResult();
            searchResult.JournalEntryGuid = a_journalEntryGuid;
            searchResult.ContactListSearched = a_contactListSearched;
            searchResult.ClientSearchId = a_clientSearchId;
            searchResult.JournalContactSource = a_journalContactSource;
            searchResult.CurrentSourcePriority = a_currentSourcePriority;
            searchResult.JournalContact = a_journalContact;
            searchResult.IsFuzzyMatch = a_isFuzzyMatchContact;

            return journalClientContract.JournalContactSearchedAsync(searchResult);
        }

        private List<BasicJournalEntry> ConvertToBasicJournalEntries(IEnumerable<JournalEntry> a_journalEntries)
        {
            // Drops nulls and Guid.Empty entries before converting. For example, entries [A, null,
            // entry with empty Guid] yield a list holding only A's conversion.
            return a_journalEntries
                   .Where(x => x != null && x.Guid != Guid.Empty)
                   .Select(ConvertToBasicJournalEntry)
                   .ToList();
        }

        private BasicJournalEntry ConvertToBasicJournalEntry(JournalEntry a_journalEntry)
        {
            // Copies the five identifying fields; ExtensionData stays null.
            return new BasicJournalEntry()
            {
                Guid = a_journalEntry.Guid,
                ComState = a_journalEntry.ComState,
                ImapId = a_journalEntry.ImapId,
                PartnerComIdUri = a_journalEntry.PartnerComIdUri,
                SessionId = a_journalEntry.SessionId
            };
        }

        public Task<bool> CheckTranscriptionAvailabilityAsync()
        {
            return m_service.Interface.CheckTranscriptionAvailabilityAsync();
        }

        public Task<TranscriptionResult> TranscribeVoicemailAsync(JournalEntry a_journalEntry)
        {
            // Sends the whole JournalEntry, not a BasicJournalEntry as removal does.
            return m_service.Interface.TranscribeVoicemailAsync(a_journalEntry);
        }
    }
}
