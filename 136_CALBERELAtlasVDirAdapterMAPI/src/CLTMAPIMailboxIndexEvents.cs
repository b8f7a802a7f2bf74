using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// MAPI mailbox event handler
	/// </summary>
	/// 
	internal class CLTMAPIMailboxIndexEvents
	{
        #region Constants

        /// <summary>
        /// Task was canceled
        /// </summary>
        /// 
        public const uint ErrorUserCancel = 0x80040113; 
        /// <summary>
        /// no data available, return user cancel to signalize the end 
        /// </summary>
        /// 
        public const uint ErrorNoMoreData = 0x8004010F; 

        #endregion

        #region Fields
		#region Private

		/// <summary>
		/// Set once under m_lock. The unlocked reads elsewhere only allow an early return, and
		/// every method checks the flag again inside the lock.
		/// </summary>
		private bool m_disposed = false;

        // index queue
        private CLTMAPIMailboxEventQueue m_indexQueries;

        // search result transfer object
        private CLTMAPISearchResultTransferer m_srt;

        // mapi mapper
        private MAPIFieldMapping m_mapping;
        private string m_storeId;
        private string m_folderId;

        private ICLTMAPIRecordFilter m_recordFilter;
        private readonly object m_lock = new object();

        #endregion
		#endregion

		#region Construction & Destruction
		/// <summary>
		/// Initializes a new instance of the CLTMAPIMailboxIndexEvents class.
		/// </summary>
        public CLTMAPIMailboxIndexEvents(CLTMAPISearchResultTransferer srt)
		{
            init();
            // set call back objects
            m_srt = srt;
		}

        /// <summary>
        /// Initializes instance
        /// </summary>
        /// 
        private void init()
        {
            initQueue();
        }

        /// <summary>
        /// Disposes and closes the control
        /// </summary>
        /// 
        private void dispose()
        {
            if (m_disposed)
            {
                return;
            }
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
            }

            if (m_indexQueries != null)
            {
                // Close disposes the queue, which calls Cleanup on every pending query.
                // m_indexQueries is not set to null, so initQueue will not create a new queue
                // after this.
                m_indexQueries.Close();
            }
        }

        #endregion
        #region IDisposable

        /// <summary>
        /// Dispose control
        /// </summary>
        /// 
        public void Dispose()
        {
            dispose();
        }

        #endregion
        #region IClosable

        /// <summary>
        /// Close control
        /// </summary>
        /// 
        public void Close()
        {
            Dispose();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Sets/Gets the record filter for events
        /// </summary>
        /// 
        public ICLTMAPIRecordFilter RecordFilter
        {
            get
            {
                lock(m_lock)
                {
                    return m_recordFilter;
                }

            }
            set
            {
                lock(m_lock)
                {
                    m_recordFilter = value;
                }
            }
        }

        /// <summary>
        /// Gets the MAPI search result transferer
        /// </summary>
        /// 
        public CLTMAPISearchResultTransferer SearchResultTransferer
        {
            get
            {
                return m_srt;
            }
        }
        /// <summary>
        /// Gets/Sets the MAPI mapping
        /// </summary>
        /// 
        public MAPIFieldMapping Mapping
        {
            get
            {
                return m_mapping;
            }
            set
            {
                m_mapping = value;
            }
        }

        /// <summary>
        /// Gets/Sets the MAPI store id
        /// </summary>
        /// 
        public string StoreId
        {
            get
            {
                return m_storeId;
            }
            set
            {
                m_storeId = value;
            }
        }

        /// <summary>
        /// Gets/Sets the MAPI folder id
        /// </summary>
        /// 
        public string FolderId
        {
            get
            {
                return m_folderId;
            }
            set
            {
                m_folderId = value;
            }
        }

        #endregion

        #region Methods
        #region Methods (public)
        #region Methods (public, IMAPIMailboxAdapterEvents)
        /// <summary>
        /// Enqueues index events
        /// </summary>
        /// 
        public bool Enqueue(ICLTMAPIQuery a_query)
        {
            if (m_disposed)
            {
                return false;
            }
            // check parameters
            if (a_query == null)
            {
                return false;
            }
            uint uiRes;
            // check query type, only MAPIQueryType.IndexQuery are handled
            // by that queue
            switch (a_query.QueryType)
            {
                // Only Index queries are accepted; search or other query types make this return
                // false and are never queued here.
                case MAPIQueryType.IndexQuery:
                {
                    break;
                }
                default:
                {
                    return false;
                }
            }

            lock (m_lock)
            {
                if (m_disposed)
                {
                    return false;
                }
                // The queue is created lazily while the lock is held. The constructor has already
                // created it, so this only matters if it was ever null.
                initQueue();
                // Any code other than ErrorSuccess (disposed or inactive) is reported to the
                // caller only as false.
                uiRes = m_indexQueries.Push(a_query);
                    
                if (uiRes != CLTMAPIMailboxEventQueue.ErrorSuccess)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes a query from queue
        /// </summary>
        /// <param name="query">query to remove</param>
        /// <returns>true, if query was removed, false otherwise</returns>
        /// 
        public bool Remove(ICLTMAPIQuery qry)
        {
            if (m_disposed)
            {
                return false;
            }
            bool bResult = false;
            lock (m_lock)
            {                
                if (m_disposed)
                {
                    return false;
                }
                if (m_indexQueries == null)
                {
                    return false;
                }
                // try to remove the query object from the queue
                bResult = m_indexQueries.Remove(qry);
            }
            return bResult;
        }

        /// <summary>
        /// Cancels all pending queries
        /// </summary>
        /// 
        public void CancelQueries()
        {
            if (m_disposed)
            {
                return;
            }
            lock (m_lock)
            {                
                if (m_disposed)
                {
                    return;
                }
                // could be disposed, or inactive
                if (m_indexQueries == null)
                {
                    return;
                }
                m_indexQueries.CancelQueries();
            }
        }
        #endregion
        #region Methods (public, IMAPIMailboxEvents)
        #endregion
        #endregion
        #region Methods (MAPIMailboxIndexEvents event handler)

        /// <summary>
        /// Callback method for search results
        /// </summary>
        /// <param name="nResults">search result</param>
        /// <param name="nState">other results?</param>
        /// <returns>error code</returns>
        /// 
        public uint OnSearchIndex(MAPIMessageSearchResultSet results, int nState)
        {
            // check if disposed
            if (m_disposed)
            {
                return ErrorUserCancel;
            }
            // create MAPI arguments
            CLTMAPIArguments args = new CLTMAPIArguments(m_mapping);
            // initialize args with store and folder identifiers
            args.MapiStoreId = m_storeId;
            args.MapiFolderId = m_folderId;

            VDSearchWorker_State nNewState = VDSearchWorker_State.Completed;
            // newly started find request
            if (nState == 0)
            {
                nNewState = VDSearchWorker_State.Working;
            }
            uint uiRes = 0;
            uint uiMapiResultCode = results != null ? (uint)results.ResultCode : 0;
            // The no-more-data result code always finishes the query. The caller is then told to
            // stop with ErrorUserCancel even though the results were delivered.
            if (ErrorNoMoreData == uiMapiResultCode)
            {
                uiRes = ErrorUserCancel;
                nNewState = VDSearchWorker_State.Completed;
            }
            RfcSearchResultEntry[] entriesResult = null;
            RfcSearchResultEntry[] entriesFilter = null;
            // ok
            // if results is a null pointer, this is a signal
            // for cancel, the queue method will do the job
            entriesResult = CLTMAPISearchResultTransferer.TransferRecords(results, args, m_srt);
            // work on queue, main critical section of the class
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return ErrorUserCancel;
                }
                // still incomplete initialization
                if (results == null)
                {
                    return ErrorUserCancel;
                }
                initQueue();
                // compute filter on the fly records
                if (m_recordFilter != null)
                {
                    // The filter may return null. A null array finishes the query, because
                    // TryAddResults treats null entries as the Finish state.
                    entriesFilter = m_recordFilter.OnFilterIndexRecords(entriesResult);
                }
                else
                {
                    entriesFilter = entriesResult;
                }
                // If no queued query matches the message, the store is told to cancel, so it does
                // not keep sending batches that nobody waits for.
                if (!m_indexQueries.TryAddResults(results, entriesFilter, nNewState))
                {
                    return ErrorUserCancel;
                }
            }
            
            return uiRes;
        }
        #endregion
        #region Methods (private)

 
        /// <summary>
        /// returns the next available query or null
        /// </summary>
        /// 
        private CLTMAPIQueryIndex nextQuery()
        {
            CLTMAPIQueryIndex a_qry = null;
            // Called without taking m_lock. The queue does its own locking, but this class's lock
            // does not cover this call.
            IMAPIQuery qry = m_indexQueries.Next();
            // it's ok
            // no more queries available
            if (qry == null)
            {
                return null;
            }
           a_qry = qry as CLTMAPIQueryIndex;
            // jump out of method 
            if (a_qry == null)
            {
                // this is normally not possible 
                // but we want to prevent major blocks
                // if anybody messes with the queue
                qry.AddResult((RfcSearchResultEntry)null, VDSearchWorker_State.Completed);
                return null;
            }
            return a_qry;
        }

        /// <summary>
        /// Cancels the pending index queries
        /// </summary>
        /// 
        private void closeIndexQueries()
        {
            CLTMAPIMailboxEventQueue ar;
            lock(m_lock)
            {
                // Only the reference is read under the lock. CancelQueries runs outside it, so the
                // query Cleanup handlers are not called while m_lock is held.
                ar = m_indexQueries;
            }
            // safety check
            // just to make sure that the queue still exists
            if (ar != null)
            {
                ar.CancelQueries();
            }
        }

        /// <summary>
        /// Compares two message identifiers
        /// </summary>
        /// <param name="idx">first identifier</param>
        /// <param name="msg">second identifier</param>
        /// <returns>true, if both are equal</returns>
        /// 
        private bool compareIdentifiers(CLTMAPIQueryIndex idx, MAPIMessageSearchResultSet msg)
        {
            if (idx == null)
            {
                return false;
            }
            if (msg == null)
            {
                return false;
            }
            if (idx.MessageId != msg.MessageId)
            {
                return false;
            }
            if (idx.MessageTimestamp != msg.MessageTimestamp)
            {
                return false;
            }
            return true;
          }

        /// <summary>
        /// Inits queue
        /// </summary>
        /// 
        private void initQueue()
        {
            if (m_indexQueries == null)
            {
                m_indexQueries = new CLTMAPIMailboxEventQueue();
            }
        }

        #endregion
        #endregion


	}
}
