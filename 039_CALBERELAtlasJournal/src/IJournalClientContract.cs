/*
 * Defines the session-bound service contract a journal client calls to load, page and filter
 * journal entries, remove them, mark them read or new, map contacts, list conversation
 * participants and transcribe voicemails. The service uses IJournalClientCallbackContract as its
 * channel to push changes back to the client. Each operation's wire Name is prefixed with the
 * interface name, and the one-way operations send no reply.
 */
using CALBEREL.Atlas.AIStudio;

namespace CALBEREL.Atlas.Journal
{
    using System;
    using System.Collections.Generic;
    using CALBEREL.Atlas.Connection;
    using System.ServiceModel;
    using System.Threading.Tasks;

    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(IJournalClientContract), CallbackContract = typeof(IJournalClientCallbackContract))]
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IJournalClientCallbackContract))]
    public interface IJournalClientContract
    {
        /// <summary>
        /// Used for pre login configurations
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "IJournalClientContract.GetJournalConfig")]
        Task<JournalConfig> GetJournalConfigAsync();


        [OperationContract(Name = "IJournalClientContract.GetLatestJournalEntries")]
        Task<JournalEntriesResult> GetLatestJournalEntriesAsync();

        /// <summary>
        /// Pages further entries: the caller sends the guids of entries it already holds plus the
        /// filter text and type, and gets back entries, their contacts and a bool.
        /// </summary>
        [OperationContract(Name = "IJournalClientContract.GetNextRangeJournalEntriesByFilter")]
        Task<Tuple<List<JournalEntry>, List<JournalContact>, bool>> GetNextRangeJournalEntriesByFilterAsync(List<Guid> scoredJournalEntryGuids, string filter, JournalFilterType journalFilterType);

        /// <summary>
        /// One-way, so the returned Task completes once the request is sent, not once the entries
        /// are removed.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IJournalClientContract.RemoveJournalEntries")]
        Task RemoveJournalEntriesAsync(List<BasicJournalEntry> journalEntries);

        [OperationContract(IsOneWay = true, Name = "IJournalClientContract.JournalContactSearched")]
        Task JournalContactSearchedAsync(ContactSearchResult contactSearchResult);

        [OperationContract(IsOneWay = true, Name = "IJournalClientContract.ModifyJournalContactMappingManually")]
        Task ModifyJournalContactMappingManuallyAsync(List<Guid> journalEntries, JournalContact journalContact);

        [OperationContract(IsOneWay = true, Name = "IJournalClientContract.SetJournalEntriesRead")]
        Task SetJournalEntriesRead(List<BasicJournalEntry> journalEntrys, bool isRead);

        [OperationContract(IsOneWay = true, Name = "IJournalClientContract.SetJournalEntriesNew")]
        Task SetJournalEntriesNew(List<Guid> journalEntryGuids, bool isNew);

        /// <summary>
        /// Its wire name GetConversationMembers differs from the method name.
        /// </summary>
        [OperationContract(Name = "IJournalClientContract.GetConversationMembers")]
        Task<List<JournalConversationParticipant>> GetParticipantList(Guid journalEntryGuid);

        /// <summary>
        /// The only synchronous request-reply operation here, so the caller blocks until the
        /// service answers.
        /// </summary>
        [OperationContract(Name = "IJournalClientContract.AddOrUpdateJournalContactSelection")]
        void AddOrUpdateJournalContactSelection(List<JournalContactSelection> a_contactSelection);

        [OperationContract(Name = "IJournalClientContract.CheckTranscriptionAvailability")]
        Task<bool> CheckTranscriptionAvailabilityAsync();

        /// <summary>
        /// CheckTranscriptionAvailabilityAsync can be called first to learn whether transcription
        /// is offered.
        /// </summary>
        [OperationContract(Name = "IJournalClientContract.TranscribeVoicemail")]
        Task<TranscriptionResult> TranscribeVoicemailAsync(JournalEntry journalEntry);
    }
}
