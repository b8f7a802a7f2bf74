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
	internal class CLTMAPIMailboxEventMap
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

		
		/// <summary>
		/// Set once under m_lock; the unlocked reads before each lock are only a fast exit, and
		/// every public method checks the flag again inside the lock.
		/// </summary>
		private bool m_disposed = false;
		/// <summary>
		/// Keyed by MessageId, so there can be only one pending query per identifier; a second Push
		/// with the same id makes Dictionary.Add throw.
		/// </summary>
		private Dictionary<int,ICLTMAPIQuery> m_searchQueue = null;
        private object m_lock = new Object();
        private bool m_active = true;
        #endregion
		#endregion

		#region Construction & Destruction
		/// <summary>
		/// Initializes a new instance of the CLTMAPIMailboxEventMap class.
		/// </summary>
		public CLTMAPIMailboxEventMap()
		{
            init();
		}

         /// <summary>
        /// Initializes instance
        /// </summary>
        /// 
        private void init()
        {
            m_searchQueue = new Dictionary<int, ICLTMAPIQuery>();
        }

        /// <summary>
        /// Disposes and closes the control
        /// </summary>
        /// <param name="disposing">false if only close operation should take place</param>
        /// 
        private void dispose(bool disposing)
        {
            // Unlocked early exit; the check is repeated under the lock so that only one caller
            // ever gets past it and cancels the queries.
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
            // Runs outside the lock. Cleanup is called on each pending query, and m_searchQueue is
            // then set to null so Next and First return null from now on.
            cancelQueries(ref m_searchQueue);
            m_searchQueue = null;

            if (disposing)
            {
                // Nothing here declares a finalizer, so this only has an effect if a derived or
                // partial part adds one.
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
                return 0x80070057; // E_INVALIDARG
            }
            // Identifiers below 1 are rejected, so 0 and negative values never become keys. For
            // example, a MessageId of 0 returns E_INVALIDARG and nothing is queued.
            int nMessageId = a_query.MessageId;
            if (nMessageId < 1)
            {
                return 0x80070057; // E_INVALIDARG
            }
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return ErrorDisposed;
                }
                // While inactive, new queries are refused with ErrorInactive rather than queued.
                // Setting Active to false has already cancelled everything that was queued.
                if (!m_active)
                {
                    return ErrorInactive;
                }
                // Throws ArgumentException when the same MessageId is already queued; the
                // exception is not caught here, so it reaches the caller.
                m_searchQueue.Add(nMessageId, a_query);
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

                // Dictionary does not promise an enumeration order, so "first" here is simply
                // whichever entry enumerates first, not necessarily the oldest one pushed.
                KeyValuePair<int, ICLTMAPIQuery> first = m_searchQueue.First();
                m_searchQueue.Remove(first.Key);
                qry = first.Value;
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
                KeyValuePair<int, ICLTMAPIQuery> first = m_searchQueue.First();
                qry = first.Value;
            }
            return qry;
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
                // remove compares only MessageId, so any queued query with the same identifier is
                // removed, even if it is a different object.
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
                        // Runs under m_lock. Every pending query has Cleanup called on it and the
                        // map is replaced with an empty one; setting Active back to true does not
                        // bring them back.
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
                // workerState is passed on but the map's tryGetQuery never uses it; the lookup is
                // by MessageId only, and timestamps are not compared.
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
                // A null entries array always finishes the query, whatever finishState the caller
                // passed in, so the query is removed and finished with a null entry.
                transferState = VDSearchWorker_State.Completed;
            }
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return false;
                }

                // The query is taken out of the map only when this batch ends it. While the state
                // is still Find, it stays queued so later batches can be added to it.
                if (VDSearchWorker_State.Working != transferState)
                {
                    bRemoveQuery = true;
                }
                // A message with no queued query makes this return false. In that case no results
                // are delivered and nothing is finished.
                bResult = tryGetQuery(msg, VDSearchWorker_State.Completed, bRemoveQuery, out qry);
                if (!bResult)
                {
                    return false;
                }
                
                // The uint result of addResults is ignored. AddResult is called while m_lock is
                // held, so a handler that re-enters this map on another thread will block.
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
        private void cancelQueries(ref Dictionary<int,ICLTMAPIQuery> a_queue)
        {
            // The caller's field is swapped for a fresh empty map before any Cleanup call. A
            // handler that pushes again during cleanup therefore lands in the new map, not in the
            // one being enumerated.
            var queue = a_queue;
            a_queue = new Dictionary<int, ICLTMAPIQuery>();

            // ok 
            // no exception is raised, if parameter is null
            // simply return
            if (queue == null)
            {
                return;
            }
            // send cancel messages to clients, first search requests
            foreach (var entry in queue)
            {
                ICLTMAPIQuery ar = entry.Value;
                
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
        /// remove a query from map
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
            int msgId = qry.MessageId;

            // The map is rebuilt rather than changed in place, which also leaves m_searchQueue
            // holding a new instance. A caller that keeps a reference to the old map will not see
            // the change.
            var query = m_searchQueue;
            m_searchQueue = new Dictionary<int, ICLTMAPIQuery>();

            foreach (var entry in query)
            {
                int mid = entry.Key;
                if (mid == msgId)
                {
                    res = true;
                    continue;
                }
                m_searchQueue.Add(mid, entry.Value);

            }
            return res;
        }

        /// <summary>
        /// Find a query in input queue by the given messages identifier
        /// </summary>
        /// <param name="msg">message with identifier</param>
        /// <param name="bRemoveQueryIfFound">removes the found query from the map</param>
        /// <returns>one query, or no query found</returns>
        /// note: lock is done in caller scope
        private bool tryGetQuery(MAPIMessageSearchResultSet msg, VDSearchWorker_State workerState, bool bRemoveQueryIfFound, out ICLTMAPIQuery a_qry)
        {
            a_qry = null;
            bool bResult = false;
            if (m_searchQueue == null)
            {
                return false;
            }

            // msg is dereferenced without a null check, so a null msg throws
            // NullReferenceException while the caller holds the lock.
            int mId = msg.MessageId;
            ICLTMAPIQuery qry;
            if (m_searchQueue.TryGetValue(mId, out qry))
            {
                // we found an index
                a_qry = qry;
                if (bRemoveQueryIfFound)
                {
                    m_searchQueue.Remove(mId);
                }
                bResult = true;
            }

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
            // Null entries with the Find state do nothing, so the query stays open. Any other
            // state sends a single null entry to signal the end.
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
