using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
  /// <summary>
  /// Internal critical section protected query queue for 
  /// the CLT-MAPI user...
  /// </summary>
  internal class CLTMAPISearchQueue : ICLTMAPIMessages
  {
    #region constant..
    /// <summary>
    /// Return codes kept apart from 0 (success) and -1 (a message that was not a store query).
    /// </summary>
    public const Int32 ErrorDisposed = -10001;
    public const Int32 ErrorException = -10002;
    public const Int32 ErrorInactive = -10006;
    #endregion
    
    #region members..
    Boolean m_disposed;

    private Object m_lock = new Object();

    private List<Object> m_messageQueue;

    private List<IMAPIQuery> m_searchQueue;

    // search priority event...
    private CLTMAPIThreadpoolEvents m_refSearchEvents = null;

    // message priority event...
    private CLTMAPIThreadpoolEvents m_refMessageEvents = null;

    // There are no new search allowed. Use to gurantee critical
    // section data file updates...
    private Boolean m_active = true;
    #endregion

    #region constructor..
    public CLTMAPISearchQueue(CLTMAPIThreadpoolEvents a_searchEvents, CLTMAPIThreadpoolEvents a_messageEvents)
    {
      init(a_searchEvents, a_messageEvents);
    }
    #endregion

    #region public interface...
    public void Dispose()
    {
      lock (m_lock)
      {
        if (m_disposed)
        {
          return;
        }

        // Runs under m_lock, so Add and Next cannot run alongside the cleanup of the remaining
        // queries.
        dispose(true);
      }
    }

    public void Close()
    {
      Dispose();
    }

    private Int32 init(CLTMAPIThreadpoolEvents a_searchEvents, CLTMAPIThreadpoolEvents a_messageEvents)
    {
      m_searchQueue = new List<IMAPIQuery>();
      m_messageQueue = new List<Object>();

      m_refSearchEvents = a_searchEvents;
      m_refMessageEvents = a_messageEvents;

      return 0;
    }

    private void dispose(Boolean disposing)
    {
      if (m_disposed)
      {
        return;
      }

      if (!disposing)
      {
        return;
      }

      m_disposed = true;

      // cancel and dispose any remaining queries
      cancelQueries(ref m_searchQueue);
      cancelMessages(ref m_messageQueue);

      // After disposal both queues are null. Every reader checks m_disposed or null before use.
      m_searchQueue = null;
      m_messageQueue = null;
    }

    public Boolean IsClosed()
    {

      lock (m_lock)
      {
        if (m_disposed)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Add a search query to the queue.
    /// </summary>
    /// <remarks>
    /// Takes the query into the queue.
    /// After enqueueing the query the according search-thread is signaled
    /// to retrieve the next query and perform the query into the repository...
    /// </remarks>
    /// <param name="a_query">the query to process - owned by CLTMAPISearchQueue intrinsicly...</param>
    /// <param name="a_priority">specifies the needed query priority...</param>
    public Int32 Add(IMAPIQuery a_query, MAPIQueryPriority a_priority)
    {
      Int32 result = 0;

      // a_query must not be null, because QueryType is read here. MessageStoreQueryType entries go
      // to the message queue and all other types to the search queue.
      if (MAPIQueryType.MessageStoreQueryType == a_query.QueryType)
      {
        result = AddMessage(a_query, a_priority);
      }
      else
      {
        result = AddSearch(a_query, a_priority);
      }

      return result;
    }

    /// <summary>
    /// Add a query entry to the search...
    /// </summary>
    public Int32 AddSearch(IMAPIQuery a_query, MAPIQueryPriority a_priority)
    {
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

        // Enqueue the query.FIFO.
        if (a_priority == MAPIQueryPriority.Normal)
        {
          m_searchQueue.Add(a_query);
        }
        else
        {
          m_searchQueue.Insert(0, a_query);
        }

        // Signal the waitthread for a new query...
        signalSearch();
      }

      // return success.
      return 0;
    }

    /// <summary>
    /// Add a notification message/command entry to the search queue...
    /// </summary>
    public Int32 AddMessage(Object a_message, MAPIQueryPriority a_priority)
    {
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

        IMAPIQuery query = a_message as IMAPIQuery;
        if (query != null)
        {
          // A correction in order that ALL "open folder"-calls are executed first and only one time (in case of a unit extent)....
          if (MAPIQueryType.MessageStoreQueryType == query.QueryType)
          {
            cancelQueries(MAPIQueryType.MAPIStoreQueryType, ref m_searchQueue);
          }
          else
          {
            // Any IMAPIQuery that is not a message-store query is rejected with -1 and not queued.
            // Objects that are not queries, such as notifications, are always accepted.
            return -1;
          }
        }

        // Enqueue the query.FIFO.
        if (a_priority == MAPIQueryPriority.Normal)
        {
          m_messageQueue.Add(a_message);
        }
        else
        {
          m_messageQueue.Insert(0, a_message);
        }

        // Signal the waitthread for a new query...
        signalMessage();
      } // lock..

      // return success.
      return 0;
    }

    public IMAPIQuery Next()
    {
      IMAPIQuery query = null;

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

        // Takes the head of the list. Because high-priority Insert(0) puts entries there, they
        // come out first.
        query = m_searchQueue.ElementAt(0);
        m_searchQueue.RemoveAt(0);

        // The event is set again only while entries remain. This gives one wake-up per entry even
        // if the event resets after each wait.
        if (m_searchQueue.Count < 1)
        {
          // queue is empty...
          return query;
        }

        signalSearch();
      } // lock..

      return query;
    }

    public Object NextMessage()
    {
      Object query = null;

      // A read outside the lock for a quick exit. The check is repeated under the lock.
      if (m_disposed)
      {
        return null;
      }

      lock (m_lock)
      {
        if (m_disposed)
        {
          return null;
        }

        if (m_messageQueue == null)
        {
          return null;
        }

        if (m_messageQueue.Count < 1)
        {
          return null;
        }

        query = m_messageQueue.ElementAt(0);
        m_messageQueue.RemoveAt(0);

        if (m_messageQueue.Count < 1)
        {
          // queue is empty...
          return query;
        }

        signalMessage();
      } // lock..

      return query;
    }

    // new search not allowed anymore while sharing data file...
    public Boolean Active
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

          // Setting Active to false also cleans up and drops all queued searches and messages.
          // Setting it back to true does not restore them.
          if (!m_active)
          {
            cancelQueries(ref m_searchQueue);
            cancelMessages(ref m_messageQueue);
          }
        } // lock..
      }
    }

    public void CancelQueries()
    {
      lock (m_lock)
      {
        cancelQueries(ref m_searchQueue);
        cancelMessages(ref m_messageQueue);
      }
    }

    public void CancelQueries(MAPIQueryType a_queryType)
    {
      lock (m_lock)
      {
        cancelQueries(a_queryType, ref m_searchQueue);
      }
    }

    /// <summary>
    /// Get the actual count of query entries within this instance...
    /// </summary>
    public Int32 GetSearchCount()
    {
      List<IMAPIQuery> queue = null;

      // Only the reference is read atomically. The Count is read outside m_lock and may be out of
      // date by the time it is returned.
      System.Threading.Interlocked.Exchange(ref queue, m_searchQueue);

      if (queue != null)
      {
        return queue.Count;
      }

      return 0;
    }

    /// <summary>
    /// Checks the actual number of query entries and signals an extent call back to 
    /// take a snapshot of the actual extent if there are any pending entries.
    /// </summary>
    /// <returns>number of query entries in the queue</returns>
    public Int32 CheckBacklogSizeAndSignalExtentRequest()
    {
      if (m_disposed)
      {
        return 0;
      }

      List<IMAPIQuery> queue = null;

      System.Threading.Interlocked.Exchange(ref queue, m_searchQueue);

      if (queue == null)
      {
        return 0;
      }

      // An empty queue returns 0 without taking the lock and without queuing a notification.
      if (queue.Count < 1)
      {
        return queue.Count;
      }

      if (m_disposed)
      {
        return 0;
      }


      Int32 result = 0;
      lock (m_lock)
      {
        if (m_disposed)
        {
          return 0;
        }

        if (!m_active)
        {
          return 0;
        }

        if (m_searchQueue == null)
        {
          return 0;
        }

        result = m_searchQueue.Count;

        if (result < 1)
        {
          return result;
        }

        if (m_messageQueue == null)
        {
          m_messageQueue = new List<object>();
        } // queue validation

        // The notification is appended at the tail, so messages already queued are handled first.
        m_messageQueue.Add(new CLTMAPINotification(CLTMAPINotificationEvent.MaxQueueEntriesExceeded, null));

        // Signal the waitthread for a new query...
        signalMessage();
      } // lock..

      return result;
    }
    #endregion


    private Boolean signalMessage()
    {
      if (m_refMessageEvents == null)
      {
        return false;
      }
      return m_refMessageEvents.SignalSearch();
    }

    private Boolean signalSearch()
    {
      if (m_refSearchEvents == null)
      {
        return false;
      }
      return m_refSearchEvents.SignalSearch();
    }

    /// <summary>
    /// Replaces the list with a new empty one before cleaning up, so the ref field is never left
    /// null or holding entries that have been cleaned up.
    /// </summary>
    private void cancelQueries(ref List<IMAPIQuery> a_queue)
    {
      List<IMAPIQuery> queue = a_queue;
      a_queue = new List<IMAPIQuery>();
      if (queue == null)
      {
        return;
      }

      // cancel and close any remaining queries
      foreach (IMAPIQuery queryItem in queue)
      {
        if (queryItem != null)
        {
          queryItem.Cleanup();
        }
      }
    }

    private void cancelQueries(MAPIQueryType a_queryType, ref List<IMAPIQuery> a_queue)
    {
      List<IMAPIQuery> queue = a_queue;
      a_queue = new List<IMAPIQuery>();
      if (queue == null)
      {
        return;
      }

      // cancel and close any remaining queries
      foreach (IMAPIQuery queryItem in queue)
      {
        if (queryItem != null)
        {
          if (a_queryType == queryItem.QueryType)
          {
            queryItem.Cleanup();
          }
          else
          {
            // Entries of other types are kept in their original order. Null entries are dropped.
            a_queue.Add(queryItem);
          }
        }
      }
    }

    private void cancelMessages(ref List<Object> a_queue)
    {
      List<Object> queue = a_queue;
      a_queue = new List<Object>();
      if (queue == null)
      {
        return;
      }

      // cancel and close any remaining queries
      foreach (Object queryItem in queue)
      {
        if (queryItem == null)
        {
          continue;
        }

        // Only IMAPIQuery entries need Cleanup. Other objects, such as notifications, are just
        // dropped.
        IMAPIQuery query = queryItem as IMAPIQuery;
        if (query != null)
        {
          query.Cleanup();
        }
      }
    }

  } // CLTMAPISearchQueue..
} // namespace..
