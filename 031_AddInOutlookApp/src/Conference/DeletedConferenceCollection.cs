/*
 * Holds deleted conferences in one process-wide map from entry ID to ConferenceMeetingData,
 * guarded by a lock on that map. Add keeps the first data stored for an ID, and Get returns null
 * when the ID is absent. GetSnapshot hands out a copy so callers can enumerate without holding the
 * lock. Add, Get and GetSnapshot report exceptions through Out_Log_Error instead of throwing,
 * while Count and Remove let them propagate.
 */
namespace AddInOutlookApp.Conference
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class DeletedConferenceCollection
    {
        private const string LogPrefix = "AddinOutlookApp.Conference.DeletedConferenceCollection";

        /// <summary>
        /// Shared by all callers and also used as the lock object through the property below.
        /// </summary>
        private static readonly Dictionary<string, ConferenceMeetingData> _deletedConferenceCollection = new Dictionary<string, ConferenceMeetingData>();

        /// <summary>
        /// Logging event for error logging consistency.
        /// </summary>
        public static event Action<string> Out_Log_Error;

        private static Dictionary<string, ConferenceMeetingData> DeletedConferenceCollectionDictionary => _deletedConferenceCollection;

        public static void Add(string entryID, ConferenceMeetingData meetingData)
        {
            try
            {
                lock (DeletedConferenceCollectionDictionary)
                {
                    // A duplicate ID is ignored, so the first stored data wins; without this check
                    // Dictionary.Add would throw.
                    if (!DeletedConferenceCollectionDictionary.ContainsKey(entryID))
                    {
                        DeletedConferenceCollectionDictionary.Add(entryID, meetingData);
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures such as a null entryID are only logged when a handler is subscribed,
                // and the caller sees no error.
                Out_Log_Error?.Invoke($"{LogPrefix}.Add() {exception}");
            }
        }

        public static ConferenceMeetingData Get(string entryID)
        {
            try
            {
                lock (DeletedConferenceCollectionDictionary)
                {
                    if (DeletedConferenceCollectionDictionary.TryGetValue(entryID, out ConferenceMeetingData meetingData))
                    {
                        return meetingData;
                    }
                }
            }
            catch (Exception exception)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.Get() {exception}");
            }

            return null;
        }

        public static IEnumerable<KeyValuePair<string, ConferenceMeetingData>> GetSnapshot()
        {
            try
            {
                lock (DeletedConferenceCollectionDictionary)
                {
                    // ToList copies the entries inside the lock, so a later Add or Remove cannot
                    // break a caller's enumeration.
                    return DeletedConferenceCollectionDictionary.ToList();
                }
            }
            catch (Exception exception)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.GetSnapshot() {exception}");
            }

            // On failure, callers get an empty list rather than null.
            return new List<KeyValuePair<string, ConferenceMeetingData>>();
        }

        public static int Count()
        {
            lock (DeletedConferenceCollectionDictionary)
            {
                return DeletedConferenceCollectionDictionary.Count;
            }
        }

        /// <summary>
        /// Removes a conference meeting from the collection by their entry id.
        /// </summary>
        /// <param name="a_entryId">The entry identifier of the conference to be removed.</param>
        public static bool Remove(string a_entryId)
        {
            lock (DeletedConferenceCollectionDictionary)
            {
                // Returns false when the ID was not present.
                return DeletedConferenceCollectionDictionary.Remove(a_entryId);
            }
        }
    }
}
