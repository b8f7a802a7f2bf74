using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// MAPI mailbox event queue
	/// </summary>
	/// 
	internal class CLTMAPIMailboxEventQueue
	{
        #region Constants

        /// <summary>
        /// Operation successful
        /// </summary>
        /// 
        public const uint ErrorSuccess = 0;

        /// <summary>
        /// Queue is disposed
        /// </summary>
        /// 
        public const uint ErrorDisposed = 19; //VD_ERR_CANCELED;

        /// <summary>
        /// An unexpected exception was trapped
        /// </summary>
        /// 
        public const uint ErrorException = 0x80004005;

        /// <summary>
        /// Inactive queue
        /// </summary>
        /// 
        public const uint ErrorInactive = 26; //VD_ERR_OFFLINE;

        #endregion

        #region Fields
		#region Private

        private bool m_disposed = false;
		/// <summary>
		/// A List kept in arrival order, unlike the map version. Duplicates and null items are
		/// allowed here, and lookups scan the whole list.
		/// </summary>
		private List<ICLTMAPIQuery> m_searchQueue = null;
        
        private object m_lock = new Object();
        private bool m_active = true;

        #endregion
		#endregion

		#region Construction & Destruction
		/// <summary>
		/// Initializes a new instance of the CLTMAPIMailboxEventQueue class.
		/// </summary>
		public CLTMAPIMailboxEventQueue()
		{
            init();
		}

         /// <summary>
        /// Initializes instance
        /// </summary>
        /// 
        private void init()
        {
            m_searchQueue = new List<ICLTMAPIQuery>();
        }

        /// <summary>
        /// Disposes and closes the control
        /// </summary>
        /// <param name="disposing">false if only close operation should take place</param>
        /// 
        private void dispose(bool disposing)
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
            // Runs outside the lock after m_disposed has been set. Once the flag is set, the other
            // methods stop using the list, so only this caller touches it.
            cancelQueries(ref m_searchQueue);
            m_searchQueue = null;

            if (disposing)
            {
                GC.SuppressFinalize(this);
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
            dispose(true);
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

		#endregion
        #region Methods (public)
        /// <summary>
        /// Pushes a new query to queue
        /// </summary>
        /// 
        public uint Push(ICLTMAPIQuery a_query)
        {
            if (m_disposed)
            {
                return ErrorDisposed;
            }
            // check parameter
            if (a_query == null)
            {
                // Unlike the map version, MessageId is not checked here; any non-null query is
                // accepted.
                return 0x80070057; // E_INVALIDARG
            }
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return ErrorDisposed;
                }
                if (!m_active)
                {
                    return ErrorInactive;
                }

                m_searchQueue.Add(a_query);
            }
            return ErrorSuccess;
        }
        /// <summary>
        /// Gets next result 
        /// </summary>
        /// <returns>query or null, if queue is empty or disposed</returns>
        /// 
        public ICLTMAPIQuery Next()
        {
            ICLTMAPIQuery qry = null;
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return null;
                }
                if (m_searchQueue == null)
                {
                    return null;
                }

                if (m_searchQueue.Count < 1)
                {
                    return null;
                }

                // Index 0 is the oldest query pushed, because Push appends at the end and Pop,
                // Next and tryGetQuery keep the remaining queries in order.
                qry = m_searchQueue.ElementAt<ICLTMAPIQuery>(0);
                m_searchQueue.RemoveAt(0);
            }
            return qry;
        }

        /// <summary>
        /// Get the the first item in queue
        /// </summary>
        /// <returns>first query or null, if queue is empty</returns>
        /// 
        public ICLTMAPIQuery First()
        {
            ICLTMAPIQuery qry = null;
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return null;
                }
                if (m_searchQueue == null)
                {
                    return null;
                }

                if (m_searchQueue.Count < 1)
                {
                    return null;
                }
                qry = m_searchQueue.ElementAt<ICLTMAPIQuery>(0);
            }
            return qry;
        }

        /// <summary>
        /// Removes the first item in queue
        /// </summary>
        /// 
        public void Pop()
        {
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                if (m_searchQueue == null)
                {
                    return;
                }

                if (m_searchQueue.Count < 1)
                {
                    return;
                }

                m_searchQueue.RemoveAt(0);

            }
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
                bResult = remove(qry);
            }
            return bResult;
        }

        /// <summary>
        /// Gets/Sets the active state of the queue
        /// </summary>
        /// 
        public bool Active
        {
            get
            {
                lock (m_lock)
                {
                   return m_active;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_active = value;
                    if (!m_active)
                    {
                        // Pending queries get Cleanup and the list is replaced with an empty one.
                        // Queries are not kept to be resumed when Active is set back to true.
                        cancelQueries(ref m_searchQueue);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels all pending queries
        /// </summary>
        /// 
        public void CancelQueries()
        {
            lock (m_lock)
            {
                cancelQueries(ref m_searchQueue);
            }
        }
        /// <summary>
        /// Find a query in input queue by the given messages identifier
        /// </summary>
        /// 
        public bool TryGetQuery(MAPIMessageSearchResultSet msg, VDSearchWorker_State workerState, bool bRemoveQueryIfFound, out ICLTMAPIQuery a_qry)
        {
            a_qry = null;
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
                bResult = tryGetQuery(msg, workerState, bRemoveQueryIfFound, out a_qry);
            }
            return bResult;
        }

        /// <summary>
        /// insert results to first query in queue, if identifiers and timestamps are equal, and, compare with next results
        /// </summary>
        /// 
        public bool TryAddResults(MAPIMessageSearchResultSet msg, RfcSearchResultEntry[] entries, VDSearchWorker_State finishState)
        {
            if (m_disposed)
            {
                return false;
            }
            bool bResult = true;
            bool bRemoveQuery = false;
            ICLTMAPIQuery qry = null;
            VDSearchWorker_State transferState = finishState;
            // if we have empty results, then finish
            if (entries == null)
            {
                transferState = VDSearchWorker_State.Completed;
            }
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return false;
                }

                if (VDSearchWorker_State.Working != transferState)
                {
                    bRemoveQuery = true;
                }
                // The lookup uses Finish as the worker state. Every older query skipped by
                // tryGetQuery is therefore finished with a null entry, whatever transferState is.
                bResult = tryGetQuery(msg, VDSearchWorker_State.Completed, bRemoveQuery, out qry);
                if (!bResult)
                {
                    return false;
                }
                
                addResults(qry, entries, transferState);

            }
            return bResult;
        }
        #endregion
        #region Methods (private)

        /// <summary>
        /// Cancels all pending queries
        /// </summary>
        /// 
        private void cancelQueries(ref List<ICLTMAPIQuery> a_queue)
        {
            var queue = a_queue;
            // The field is swapped for a new list before Cleanup is called, so queries pushed from
            // inside a Cleanup call survive in the new list.
            a_queue = new List<ICLTMAPIQuery>();
            // ok 
            // no exception is raised, if parameter is null
            // simply return
            if (queue == null)
            {
                return;
            }
            // send cancel messages to clients, first search requests
            foreach (ICLTMAPIQuery ar in queue)
            {
                // ok
                // query could be null or it could be disposed 
                // by caller
                if (ar != null)
                {
                    ar.Cleanup();
                }

            }
        }

        /// <summary>
        /// Compares two message identifiers
        /// </summary>
        /// <param name="idx">first identifier</param>
        /// <param name="msg">second identifier</param>
        /// <returns>true, if both are equal, false otherwise</returns>
        /// 
        private bool equalIdentifiers(ICLTMAPIQuery idx, MAPIMessageSearchResultSet msg)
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
        /// Compares two message timestamps
        /// </summary>
        /// <param name="idx">first identifier</param>
        /// <param name="msg">second identifier</param>
        /// <returns>true, if the first timestamp is lower, false otherwise</returns>
        /// 
        private bool hasLowerTimestamp(ICLTMAPIQuery idx, MAPIMessageSearchResultSet msg)
        {
            if (idx == null)
            {
                return false;
            }
            if (msg == null)
            {
                return false;
            }
            if (idx.MessageTimestamp < msg.MessageTimestamp)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares two message timestamps
        /// </summary>
        /// <param name="idx">first identifier</param>
        /// <param name="msg">second identifier</param>
        /// <returns>-1, 0 or 1 as the first timestamp is lower, equal or higher</returns>
        /// 
        private int compareTimestamp(ICLTMAPIQuery idx, MAPIMessageSearchResultSet msg)
        {
            if (idx == null)
            {
                return 0;
            }
            if (msg == null)
            {
                return 0;
            }
            if (idx.MessageTimestamp < msg.MessageTimestamp)
            {
                return -1;
            }
            else if (idx.MessageTimestamp > msg.MessageTimestamp)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// compares two queries
        /// </summary>
        /// <param name="qry1">first query</param>
        /// <param name="qry2">second query</param>
        /// <returns>true if both are equal, false otherwise</returns>
        /// 
        private bool compare(ICLTMAPIQuery qry1, ICLTMAPIQuery qry2)
        {
            if (qry1 == null)
            {
                return false;
            }
            if (qry2 == null)
            {
                return false;
            }
            if (qry1.MessageTimestamp != qry2.MessageTimestamp)
            {
                return false;
            }
            if (qry1.MessageId != qry2.MessageId)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// remove a query from queue
        /// </summary>
        /// <param name="qry">query to remove</param>
        /// <returns>true, if query was removed, false otherwise</returns>
        /// note: lock is done in caller scope
        private bool remove(ICLTMAPIQuery qry)
        {
            bool res = false;
            if (qry == null)
            {
                return false;
            }
            if (m_searchQueue == null)
            {
                return false;
            }
            if (m_searchQueue.Count < 1)
            {
                return false;
            }
            var query = m_searchQueue;
            m_searchQueue = new List<ICLTMAPIQuery>();

            foreach (ICLTMAPIQuery qr in query)
            {
                // The match is on both MessageId and MessageTimestamp, not on the object
                // reference. Every queued query that is equal this way is dropped, not only the
                // first one.
                if (compare(qr, qry))
                {
                    res = true;
                    continue;
                }
                m_searchQueue.Add(qr);

            }
            return res;
        }

        /// <summary>
        /// Find a query in input queue by the given messages identifier
        /// </summary>
        /// <param name="msg">message with identifier and timestamp</param>
        /// <param name="bRemoveQueryIfFound">removes the found query from the queue</param>
        /// <returns>one query, or no query found</returns>
        /// note: lock is done in caller scope
        private bool tryGetQuery(MAPIMessageSearchResultSet msg, VDSearchWorker_State workerState, bool bRemoveQueryIfFound, out ICLTMAPIQuery a_qry)
        {
            a_qry = null;
            bool bResult = false;
            // Despite its name, this list collects the queries to keep; it replaces m_searchQueue
            // after the scan.
            List<ICLTMAPIQuery> removeList = new List<ICLTMAPIQuery>();
            if (m_searchQueue == null)
            {
                return false;
            }
            foreach (ICLTMAPIQuery qry in m_searchQueue)
            {
                // incomplete initialization
                if (qry == null)
                {
                    // A null item is left out of the kept list, so it is dropped from the queue as
                    // a side effect of any lookup.
                    continue;
                }
                // check identifiers, if one is found jump out of the method scope
                // with the found query
                if (equalIdentifiers(qry, msg))
                {
                    a_qry = qry;
                    bResult = true;
                    // remove query from list
                    if (bRemoveQueryIfFound)
                    {
                        // A matched query that should be removed is simply not copied to the kept
                        // list. If it should stay, control falls through to the timestamp check,
                        // which keeps it because the timestamps are equal.
                        continue;
                    }
                }
                // if query has an inferior timestamp than the timestamp 
                // of the message, then the results for the query should have
                // been received...
                if (compareTimestamp(qry, msg) < 0)
                {
                    qry.AddResult((RfcSearchResultEntry)null, workerState);
                    continue;
                }
                removeList.Add(qry);
            }
            // The whole list is replaced even when nothing matched, so the stale queries finished
            // above are gone after every call.
            m_searchQueue = removeList;

            return bResult;
        }

        /// <summary>
        /// Inserts result entries
        /// </summary>
        /// <param name="entries">Insert records</param>
        /// <param name="a_qry">add results to this query</param>
        /// <param name="finishState">state, if finish</param>
        /// <returns>ErrorSuccess or teh Error code</returns>
        /// 
        private uint addResults(ICLTMAPIQuery a_qry, RfcSearchResultEntry[] entries, VDSearchWorker_State finishState)
        {
            uint res = ErrorSuccess;
            RfcSearchResultEntry entry = null;
            // Null entries with the Find state do nothing and leave the query open; any other
            // state ends it with a single null entry.
            if (entries == null)
            {
                // set finish state
                if (VDSearchWorker_State.Working == finishState)
                {
                    return ErrorSuccess;
                }
                // not in find mode, finish request with null
                a_qry.AddResult(entry, finishState);
                return ErrorSuccess;
            }

            // while all not finished records
            Int32 nLength = entries.Count();
            for (int i = 0; i < nLength; i++)
            {
                entry = entries[i];
                if (entry != null)
                {
                    // add search result entry 
                    a_qry.AddResult(entry, VDSearchWorker_State.Working);
                }
            }

            // finish worker
            if (VDSearchWorker_State.Working == finishState)
            {
                return ErrorSuccess;
            }
            // finish request with null
            entry = null;
            a_qry.AddResult(entry, finishState);

            return res;
        }
        #endregion
    }
}
