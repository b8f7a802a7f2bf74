using CALBEREL.Atlas.TPL;
using System.Threading;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  /// <summary>
  /// SynchronizationContext that runs posted and sent callbacks one after another on one task
  /// queue.
  /// </summary>
  public class ATClientConnectionSynchronizer : SynchronizationContext
  {
    #region private classes

    private class WorkItem
    {
      #region private readonly fields

      private readonly object m_state;
      private readonly SendOrPostCallback m_method;
      private readonly ManualResetEvent m_asyncWaitHandle;
      #endregion

      #region public properties

      public WaitHandle AsyncWaitHandle
      {
        get { return m_asyncWaitHandle; }
      }
      #endregion

      #region internal constructors

      internal WorkItem(SendOrPostCallback a_method, object a_state)
      {
        m_method = a_method;
        m_state = a_state;
        m_asyncWaitHandle = new ManualResetEvent(false);
      }

      #endregion

      #region internal instance methods

      /// <summary>
      /// Exceptions from the callback are swallowed so the wait handle is always set and Send
      /// cannot block for ever.
      /// </summary>
      internal void CallBack()
      {
        try
        {
          m_method(m_state);
        }
        catch
        {
        }
        m_asyncWaitHandle.Set();
      }

      #endregion
    }

    #endregion

    #region private readonly fields

    private readonly ATTaskQueue m_taskQueue;

    #endregion

    #region initialisation and destruction

    public ATClientConnectionSynchronizer()
    {
      m_taskQueue = new ATTaskQueue();
    }

    #endregion

    #region public instance methods

    #region SynchronizationContext Members

    public override void Post(SendOrPostCallback a_method, object a_state)
    {
      var item = new WorkItem(a_method, a_state);
      m_taskQueue.EnqueueAction(() => { ExecuteMethod(item); });
    }

    public override void Send(SendOrPostCallback a_method, object a_state)
    {
      // A Send made from inside this context runs directly; queuing it would wait on its own queue
      // and deadlock.
      if (Current == this)
      {
        a_method(a_state);
      }
      else
      {
        var item = new WorkItem(a_method, a_state);
        m_taskQueue.EnqueueAction(() => { ExecuteMethod(item); });
        item.AsyncWaitHandle.WaitOne();
      }
    }

    private void ExecuteMethod(object a_state)
    {
      var previous = Current;
      SetSynchronizationContext(this);
      try
      {
        if (a_state is WorkItem item)
          item.CallBack();
      }
      finally
      {
        SetSynchronizationContext(previous);
      }
    }

    /// <summary>
    /// Returns the same instance so every copy shares the one queue and its order.
    /// </summary>
    public override SynchronizationContext CreateCopy()
    {
      // Important: Do not create a new instance, as new instance, returns zero thread id.
      // And than the new instance is started in a new thread!
      //
      // We need to make sure that the callback always uses the same syncronization context
      // because this is holding the SynchronizationContext of the
      // application. If the appliaction will be released, the syncronization
      // context is checked and the host cant be closed because callback operation is still running.
      return this;
    }
    #endregion

    #endregion

  }
}
