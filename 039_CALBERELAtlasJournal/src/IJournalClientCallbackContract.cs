namespace CALBEREL.Atlas.Journal
{
    using System;
    using System.Collections.Generic;
    using CALBEREL.Atlas.Connection;
    using System.ServiceModel;

    /// <summary>
    /// All callbacks are one-way: the server does not wait for the client, and client exceptions do
    /// not reach the sender.
    /// </summary>
    [ServiceContract]
    [ATContract(typeof(IJournalClientContract), IsCallback = true)]
    public interface IJournalClientCallbackContract
    {
        /// <summary>
        /// Notifies the client about a new journal entry
        /// </summary>
        /// <param name="a_journalEntry">new journal entry</param>
        [OperationContract(IsOneWay = true, Name = "IJournalClientCallbackContract.NewJournalEntry")]
        [ATDynamicCallbackInvokerOperationBehavior]
        void NewJournalEntry(Tuple<JournalEntry, JournalContact> a_journalEntry);


        /// <summary>
        /// Notifies the client that the list of journal entries has changed
        /// </summary>
        /// <param name="a_journalEntries">changed journal entries</param>
        [OperationContract(IsOneWay = true, Name = "IJournalClientCallbackContract.ModifiedJournalEntries")]
        [ATDynamicCallbackInvokerOperationBehavior]
        void ModifiedJournalEntries(Tuple<List<JournalEntry>, List<JournalContact>> a_journalEntries);
        
        /// <summary>
        /// Notifies the client that the given journal entries have been removed.
        /// </summary>
        /// <param name="a_journalEntryGuids">The guids of the journalEntries that have been removed</param>
        [OperationContract(IsOneWay = true, Name = "IJournalClientCallbackContract.JournalEntriesRemoved")]
        [ATDynamicCallbackInvokerOperationBehavior]
        void JournalEntriesRemoved(List<Guid> a_journalEntryGuids);

        /// <summary>
        /// Notifies the client that the given journal entries have been marked as read/unread.
        /// </summary>
        /// <param name="a_journalEntryGuids">The guids of the journalEntries that have marked as read/unread</param>
        /// <param name="a_isRead">flag indicating whether journalEntires are marked as read/unread</param>
        [OperationContract(IsOneWay = true, Name = "IJournalClientCallbackContract.JournalEntriesRead")]
        [ATDynamicCallbackInvokerOperationBehavior]
        void JournalEntriesRead(List<Guid> a_journalEntryGuids, bool a_isRead);

        /// <summary>
        /// Notifies the client about the guids of journal entries that have been marked as new/not new.
        /// </summary>
        /// <param name="a_journalEntryGuids">The guids of the new adding journal entries</param>
        /// <param name="a_isNew">flag indicating whether journalEntires are new</param>
        [OperationContract(IsOneWay = true, Name = "IJournalClientCallbackContract.JournalEntriesNew")]
        [ATDynamicCallbackInvokerOperationBehavior]
        void JournalEntriesNew(List<Guid> a_journalEntryGuids, bool a_isNew);

    }
}
