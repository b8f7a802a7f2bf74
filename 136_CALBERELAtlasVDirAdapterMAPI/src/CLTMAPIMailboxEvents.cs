using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// MAPI mailbox event handler
	/// </summary>
	/// 
	internal class CLTMAPIMailboxEvents : IMAPIMailboxClientEvents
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
		/// Never set to true in this class, so the m_disposed checks below never stop a call.
		/// dispose only disposes the two handlers.
		/// </summary>
		private bool m_disposed = false;
        private CLTMAPIMailboxIndexEvents m_indexEvents;
        private CLTMAPIMailboxSearchEvents m_searchEvents;

        /// <summary>
        /// Shared reference: the same filter object is handed to both handlers, and setting
        /// RecordFilter here passes the new value on to both of them.
        /// </summary>
        private ICLTMAPIRecordFilter m_recordFilter;

        #endregion
		#endregion

		#region Construction & Destruction
		/// <summary>
		/// Initializes a new instance of the CLTMAPIMailboxEvents class.
		/// </summary>
        public CLTMAPIMailboxEvents(CLTMAPIMailboxIndexEvents indexEvents, CLTMAPIMailboxSearchEvents searchEvents, ICLTMAPIRecordFilter recordFilter)
		{
            init();
            // set call back objects
            m_indexEvents = indexEvents;   
            m_searchEvents = searchEvents;   
            m_recordFilter = recordFilter;
            // set filter for mapi events handlers
            if (m_indexEvents != null)
            {
                m_indexEvents.RecordFilter = m_recordFilter;
            }
            if (m_searchEvents != null)
            {
                m_searchEvents.RecordFilter = m_recordFilter;
            }
		}

        /// <summary>
		/// Initializes a new instance of the CLTMAPIMailboxEvents class.
		/// </summary>
        public CLTMAPIMailboxEvents(CLTMAPIMailboxIndexEvents indexEvents, CLTMAPIMailboxSearchEvents searchEvents)
            : this(indexEvents, searchEvents, null)
        {
        }
        /// <summary>
        /// Initializes instance
        /// </summary>
        /// 
        private void init()
        {
        }

        /// <summary>
        /// Disposes and closes the control
        /// </summary>
        /// <param name="disposing">false if only close operation should take place</param>
        /// 
        private void dispose(bool disposing)
        {
            // There is no flag or lock here, so each call disposes the index and search handlers
            // again. Those handlers return early on a second dispose.
            if (m_disposed)
            {
                return;
            }
            // free managed resources
            if (m_indexEvents != null)
            {
                m_indexEvents.Dispose();
            }
            if (m_searchEvents != null)
            {
                m_searchEvents.Dispose();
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

        /// <summary>
        /// Gets/Sets index event handling object
        /// </summary>
        /// 
        public CLTMAPIMailboxIndexEvents IndexEvents
        {
            get
            {
                return m_indexEvents;
            }
            // Replacing a handler here does not dispose the old one and does not set RecordFilter
            // on the new one.
            set
            {
                m_indexEvents = value;
            }
        }

        /// <summary>
        /// Gets/Sets Search event handling object
        /// </summary>
        /// 
        public CLTMAPIMailboxSearchEvents SearchEvents
        {
            get
            {
                return m_searchEvents;
            }
            set
            {
                m_searchEvents = value;
            }
        }

        /// <summary>
        /// Sets/Gets the record filter for events
        /// </summary>
        /// 
        public ICLTMAPIRecordFilter RecordFilter
        {
            get
            {
                return m_recordFilter;
            }
            set
            {
                m_recordFilter = value;
                if (m_searchEvents != null)
                {
                    m_searchEvents.RecordFilter = m_recordFilter;
                }
                if (m_indexEvents != null)
                {
                    m_indexEvents.RecordFilter = m_recordFilter;
                }
            }
        }
        #endregion

        #region Methods
        #region Methods (IMAPIMailboxAdapterEvents)
        /// <summary>
        /// Enqueues index events
        /// </summary>
        /// 
        public bool EnqueueIndex(ICLTMAPIQuery a_query)
        {
            if (m_disposed)
            {
                return false;
            }
            // No null check here, unlike RemoveIndex. A null m_indexEvents throws
            // NullReferenceException.
            return m_indexEvents.Enqueue(a_query);
        }

         /// <summary>
        /// Removes a query from index queue
        /// </summary>
        /// <param name="query">query to remove</param>
        /// <returns>true, if the request was in the active queue, false otherwise</returns>
        public bool RemoveIndex(ICLTMAPIQuery a_query)
        {
            if (m_disposed)
            {
                return false;
            }
            // check if object is already disposed
            if (m_indexEvents == null)
            {
                return false;
            }
             return m_indexEvents.Remove(a_query);
        }
        /// <summary>
        /// Removes a query from search queue
        /// </summary>
        /// <param name="query">query to remove</param>
        /// <returns>true, if the request was in the active queue, false otherwise</returns>
        public bool RemoveSearch(ICLTMAPIQuery a_query)
        {
            if (m_disposed)
            {
                return false;
            }
            // check if object is already disposed
            if (m_searchEvents == null)
            {
                return false;
            }
             return m_searchEvents.Remove(a_query);
        }

        /// <summary>
        /// Enqueues search events
        /// </summary>
        /// 
        public bool EnqueueSearch(ICLTMAPIQuery a_query)
        {
            if (m_disposed)
            {
                return false;
            }
            // No null check here either. A null m_searchEvents throws NullReferenceException.
            return m_searchEvents.Enqueue(a_query);
        }

        /// <summary>
        /// Cancels pending index queries
        /// </summary>
        /// 
        public void CancelIndexQueries()
        {
            if (m_disposed)
            {
                return;
            }
            // event could be null if mapi session is disposed
            if (m_indexEvents == null)
            {
                return;
            }
            m_indexEvents.CancelQueries();
        }

        /// <summary>
        /// Cancels pending search queries
        /// </summary>
        /// 
        public void CancelSearchQueries()
        {
            if (m_disposed)
            {
                return;
            }
            // event could be null if mapi session is disposed
            if (m_searchEvents == null)
            {
                return;
            }
            m_searchEvents.CancelQueries();
        }

        /// <summary>
        /// Cancels pending queries
        /// </summary>
        /// 
        public void CancelQueries()
        {
            // Search queries are cancelled before index queries.
            CancelSearchQueries();
            CancelIndexQueries();
        }
        #endregion
        #region Methods (IMAPIMailboxEvents)
        /// <summary>
        /// Callback method for search results
        /// </summary>
        /// <param name="nResults">search result</param>
        /// <param name="nState">other results?</param>
        /// <returns>error code</returns>
        /// 
        public uint OnSearchEntries(MAPIMessageSearchResultSet results, int nState)
        {
            // check if disposed
            if (m_disposed)
            {
                return ErrorUserCancel;
            }
            // A null m_searchEvents throws here.
            return m_searchEvents.OnSearchEntries(results, nState);
        }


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
            // A null m_indexEvents throws here. The returned code comes from the index handler,
            // for example ErrorUserCancel at the end of the data.
            return m_indexEvents.OnSearchIndex(results, nState);
        }

        #endregion
        #endregion
    }
}
