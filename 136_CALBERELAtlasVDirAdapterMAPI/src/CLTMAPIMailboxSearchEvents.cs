/*
 * Queues search queries for one mailbox and feeds them batches of MAPI search results as they
 * arrive. Enqueue accepts only queries whose QueryType is Query and pushes them into a
 * CLTMAPIMailboxEventMap. OnSearchEntries converts each result batch to RFC search entries with
 * CLTMAPISearchResultTransferer.TransferRecords, using the current Mapping, StoreId and FolderId,
 * and passes them through the optional record filter. It then hands them to the map with a Working
 * or Completed state. One lock guards the map, the filter and the disposed flag; once disposed,
 * every entry point refuses work.
 */
using System.Collections.Generic;


using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    class CLTMAPIMailboxSearchEvents
    {
        /// <summary>
        /// Returned by OnSearchEntries after disposal, for a null batch, when the map rejects the
        /// results, and after a batch whose ResultCode equals ErrorNoMoreData.
        /// </summary>
        public const uint ErrorUserCancel = 0x80040113;
        /// <summary>
        /// Compared with a batch's ResultCode; a match forces the Completed state and turns the
        /// return value into ErrorUserCancel.
        /// </summary>
        public const uint ErrorNoMoreData = 0x8004010F;

        private bool m_disposed;
        private readonly object m_lock = new object();

        /// <summary>
        /// Created in the constructor through initQueue; later initQueue calls create it again only
        /// if it is still null.
        /// </summary>
        private CLTMAPIMailboxEventMap m_searchQueries;
        private CLTMAPISearchResultTransferer m_srt;
        private MAPIFieldMapping m_mapping;
        private string m_storeId;
        private string m_folderId;

        private ICLTMAPIRecordFilter m_recordFilter;
        public CLTMAPIMailboxSearchEvents(CLTMAPISearchResultTransferer srt)
        {
            this.init();
            this.m_srt = srt;
        }
        private void init()
        {
            initQueue();
        }
        /// <summary>
        /// The unlocked first check skips the lock once disposed, and setting the flag under the
        /// lock lets only one caller go on to Close, which runs outside the lock.
        /// </summary>
        private void dispose()
        {
            if (m_disposed) return;
            lock (m_lock)
            {
                if (m_disposed) return;
                m_disposed = true;
            }

            //Closes the queue and calls "Cancel" on each remaining query
            if (null != m_searchQueries)
                m_searchQueries.Close();

        }
        public void Dispose()
        {
            this.dispose();
        }
        public void Close() {
            this.Dispose();
        }

        public ICLTMAPIRecordFilter RecordFilter {
            get{
                lock (m_lock) {
                    return m_recordFilter;
                }
            }

            set {
                lock (m_lock) {
                    this.m_recordFilter = value;
                }
            }
        }

        public CLTMAPISearchResultTransferer SearchResultTransferer {
            get {
                return this.m_srt;
            }
        }

        public MAPIFieldMapping Mapping {
            get {
                return this.m_mapping;
            }

            set {
                this.m_mapping = value;
            }
        }

        public string StoreId {
            get {
                return this.m_storeId;
            }

            set {
                this.m_storeId = value;
            }
        }

        public string FolderId {
            get {
                return this.m_folderId;
            }

            set {
                this.m_folderId = value;
            }
        }
        /// <summary>
        /// Unlike Dispose, this cancels the pending queries but keeps the map and this object
        /// usable, and it holds m_lock while the map cancels.
        /// </summary>
        public void CancelQueries()
        {
            if (this.m_disposed) return;

            lock (this.m_lock)
            {
                if (this.m_disposed) return;
                if (null == this.m_searchQueries) return;
                this.m_searchQueries.CancelQueries();
            }
        }
        /// <summary>
        /// Returns false when disposed, for a null query, for any query type other than Query (a
        /// CLTMAPIQueryCancelIndex reports CancelIndexQuery), or when Push returns a nonzero code.
        /// </summary>
        public bool Enqueue(ICLTMAPIQuery a_query)
        {
            if (this.m_disposed) return false;

            if (null == a_query) return false;

            uint result;

            MAPIQueryType type = a_query.QueryType;
            if (MAPIQueryType.Query != type) return false;

            lock (m_lock)
            {
                if (m_disposed) return false;

                initQueue();

                result = m_searchQueries.Push(a_query);
                if (0 != result) return false;
            }

            return true;
        }
        /// <summary>
        /// Returns false when disposed or when no map exists; otherwise returns whatever the map's
        /// Remove reports.
        /// </summary>
        public bool Remove(ICLTMAPIQuery qry) 
        {
            if (m_disposed) return false;

            bool returnb = false;
            lock (m_lock)
            {
                if (m_disposed) return false;
                if (null == m_searchQueries) return false;

                returnb = m_searchQueries.Remove(qry);
            }

            return returnb;
        }
        /// <summary>
        /// nState 0 maps to Working and any other value to Completed. For example, nState 0 with
        /// ResultCode ErrorNoMoreData still ends as Completed and returns ErrorUserCancel. Mapping,
        /// StoreId and FolderId are read here without the lock, so they must be set before batches
        /// arrive.
        /// </summary>
        public uint OnSearchEntries(MAPIMessageSearchResultSet results, int nState)
        {
            if (m_disposed) return ErrorUserCancel;

            CLTMAPIArguments mapiArgs = new CLTMAPIArguments(this.m_mapping);
            mapiArgs.MapiStoreId = this.m_storeId;
            mapiArgs.MapiFolderId = this.m_folderId;

            VDSearchWorker_State state = VDSearchWorker_State.Completed;
            if (0 == nState) state = VDSearchWorker_State.Working;

            uint returnHR = (uint)0;

            if (null == results) return ErrorUserCancel;

            uint hr = (uint)results.ResultCode;

            if (ErrorNoMoreData == hr)
            {
                returnHR = (uint)ErrorUserCancel;
                state = VDSearchWorker_State.Completed;
            }
            //ErrorNoMoreData has NULL result.
            RfcSearchResultEntry[] searchResults = null;

            // The conversion runs before taking m_lock, so building entries does not hold up
            // Enqueue, Remove or other batches.
            searchResults = CLTMAPISearchResultTransferer.TransferRecords(results, mapiArgs, this.m_srt);

            lock (m_lock)
            {
                if (m_disposed) return ErrorUserCancel;

                if (null == results) return ErrorUserCancel;

                initQueue();

                // The filter sees the same array that is handed to the map next, inside the same
                // lock.
                if (null != this.m_recordFilter) {
                    this.m_recordFilter.OnFilterSearchRecords(searchResults);
                }

                // A false result from the map is reported as ErrorUserCancel, even when the batch
                // itself was not the last one.
                if (!this.m_searchQueries.TryAddResults(results, searchResults, state))
                {
                    return ErrorUserCancel;
                }
            }

            return returnHR;
        }

        /// <summary>
        /// Reads the map without taking m_lock. An item that is not a CLTMAPIQuery gets a null
        /// entry with state Completed, ending it, and the caller receives null just as for an empty
        /// map.
        /// </summary>
        private CLTMAPIQuery nextQuery()
        {
            CLTMAPIQuery qry = null;
            IMAPIQuery q1 = this.m_searchQueries.Next();
            if (null == q1)
            {
                return null;
            }

            qry = q1 as CLTMAPIQuery;
            if (null == qry)
            {
                //Probably not a search query
                q1.AddResult((RfcSearchResultEntry)null, VDSearchWorker_State.Completed);
                return null;
            }

            return qry;
        }



        /// <summary>
        /// Copies the map reference under the lock, then cancels outside it, so handlers that run
        /// during the cancel are not holding m_lock.
        /// </summary>
        private void closeQueries()
        {
            CLTMAPIMailboxEventMap searchQueries;
            lock (this.m_lock) {
                searchQueries = this.m_searchQueries;
            }

            if (null != searchQueries) {
                searchQueries.CancelQueries();
            }
        }
        /// <summary>
        /// Takes no lock itself; the calls from Enqueue and OnSearchEntries already hold m_lock.
        /// </summary>
        private void initQueue()
        {
            if (null == this.m_searchQueries)
                this.m_searchQueries = new CLTMAPIMailboxEventMap();
        }
    }//~class CLTMAPIMailboxSearchEvents
}
