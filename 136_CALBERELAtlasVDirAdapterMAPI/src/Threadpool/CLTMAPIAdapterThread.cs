using System;
using System.Linq;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
  /// <summary>
  /// CLT-MAPI adapter worker thread/worker class.
  /// 
  /// Create a CLT-MAPI thread worker instance.
  /// Call method Startup() to start a worker thread.
  /// If the worker thread started successfully the 
  /// process will start querying the upcoming events 
  /// via the according parameter class on this object.
  /// The execution might be closed using method
  /// SignalThread() with CLTMAPIThreadSignal.Close.
  /// If the last request has been performed, the worker 
  /// thread is closed and the CLTMAPIAdapterThread will be closed.
  /// </summary>
  internal class CLTMAPIAdapterThread : ICLTMAPIAdapterThread, IDisposable
  {
    #region members..
    private bool m_disposed;

    private bool m_continue;

    private int m_state;

    private int m_result;

    private int m_timeoutCheck;

    private Thread m_thread;

    private CLTMAPIThreadSignal m_signal;

    private CLTMAPIConfigBase m_config;

    private ICLTMAPIAdapter m_adapter;

    private CLTMAPIThreadpoolController m_refController;

    private ICLTMAPIMessages m_refMessages;

    private IMAPIQuery _refQuery;
    #endregion

    #region constructor/disstructor...
    /// <summary>
    /// Create a <c>CLTMAPIAdapterThread</c> object.
    /// </summary>
    public CLTMAPIAdapterThread()
    {
      // Sets the state to Init and resets the timeout. The thread does not start until Construct
      // and Startup are called.
      init();
    }

    /// <returns>
    /// Zero for success and any value less than zero if fail.
    /// </returns>
    public override Int32 Construct(CLTMAPIConfigBase a_config, Object a_controller)
    {
      if (a_config == null)
      {
        return -1;
      }

      m_config = a_config;
      m_refMessages = m_config.MessageQueue;
      // A controller of any other type gives null here, and the worker thread then fails when it
      // reads Events.
      m_refController = a_controller as CLTMAPIThreadpoolController;
      return 0;
    }

    private Int32 init()
    {
      // Overwrites the shared static AdapterTimeoutCheck with 180000 ms (3 minutes) for every new
      // instance, so a value set earlier by other code lasts only until the next thread object is
      // created.
      AdapterTimeoutCheck = 180000;
      m_state = (Int32)AdapterThreadState.Init;
      m_continue = false;
      m_adapter = null;
      m_timeoutCheck = AdapterTimeoutCheck;
      return 0;
    }

    ~CLTMAPIAdapterThread()
    {
      dispose();
    }

    /// <summary>
    /// This method inherited from IDisposable must be implemented correctly
    /// to enforce a faultfree finalization as soon as possible.
    /// </summary>
    public new void Dispose()
    {
      // Returns on repeat calls, so the thread join and GC.SuppressFinalize run only once.
      if (m_disposed)
      {
		return;
      }
      dispose();

      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Shared by Dispose and the finalizer. Sets the state, then waits for the worker thread with
    /// no timeout, so disposal blocks until ThreadMain returns.
    /// </summary>
    private void dispose()
    {
      if (m_disposed)
      {
        return;
      }

      m_disposed = true;
      // Gives the state CloseSignal (6) before joining, so IsClosed and IsClosing report true
      // while the shutdown is still running.
      State = (Int32)AdapterThreadState.CloseSignal;
      SignalThread(CLTMAPIThreadSignal.Close);
      shutdownAdapterThread();
    }
    #endregion

    #region ICLTMAPIAdapterThread implementation..
    public override void Close()
    {
      Dispose();
    }

    public override Int32 Startup(Object a_pool)
    {
      if (m_disposed)
      {
        return ErrorDisposed;
      }

      if (m_config == null)
      {
        return -2;
      }

      return startThread();
    }

    /// <summary>
    /// Returns true once disposed, or when no thread was ever started. Otherwise returns whether
    /// the worker exited within a_timeout milliseconds.
    /// </summary>
    public override Boolean WaitClosed(Int32 a_timeout)
    {
      if (m_disposed)
      {
        return true;
      }

      Int32 state = State;

      Boolean closed = true;

      if (m_thread != null)
      {
        closed = m_thread.Join(a_timeout);
      }

      return closed;
    }

    public override void CloseSearch()
    {
      // m_lock is held while adapter.CloseSearch runs, so State reads and writes on other threads
      // wait for that call to finish.
      lock (m_lock)
      {
        m_continue = false;
        m_signal = CLTMAPIThreadSignal.Close;

        ICLTMAPIAdapter adapter = m_adapter;
        if (adapter != null)
        {
          adapter.CloseSearch();
        }
      } // lock..
    }

    /// <summary>
    /// Reads the current query and adapter into locals. A null in either is skipped, so the method
    /// always returns true.
    /// </summary>
    public override Boolean CancelIndexQueries()
    {
      IMAPIQuery searchQuery = null;

      exchange(ref searchQuery, this._refQuery);

      if (searchQuery != null)
      {
        // Asks the running query to cancel with a MapiCancel request, instead of removing it from
        // the thread.
        searchQuery.AddRequest(MAPIQueryRequest.UserCancel, null);
      }


      ICLTMAPIAdapter adapter = null;

      exchange(ref adapter, this.m_adapter);

      if (adapter != null)
      {
        adapter.CloseSearch();
      }

      return true;
    }

    /// <summary>
    /// Relies on the order of the enum values: Closed (5) and CloseSignal (6) both count as closed.
    /// </summary>
    public override Boolean IsClosed()
    {
      if (State >= (Int32)AdapterThreadState.Closed)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// AdapterDispose (4) and everything after it count as closing, including the finished states.
    /// </summary>
    public override Boolean IsClosing()
    {
      if (State >= (Int32)AdapterThreadState.AdapterDispose)
      {
        return true;
      }

      return false;
    }

    public override Boolean IsWorking()
    {
      if (State == (Int32)AdapterThreadState.AdapterSearch)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Only the Close signal has an effect, and always returns true. The loop sees the signal after
    /// the current wait or search finishes, so exit can take up to AdapterTimeoutCheck.
    /// </summary>
    public override Boolean SignalThread(CLTMAPIThreadSignal a_signal)
    {
      if (CLTMAPIThreadSignal.Close == a_signal)
      {
        m_continue = false;
        m_signal = CLTMAPIThreadSignal.Close;
      }

      return true;
    }
    #endregion


    #region declarations..
    /// <summary>
    /// 180 * 1000 = 180000 ms. Static and shared by all adapter threads, and reset by each
    /// constructor.
    /// </summary>
    public static Int32 AdapterTimeoutCheck = 180 * 1000; // 3 minutes..

    /// <summary>
    /// Adapter worker thread states.
    /// </summary>
    private enum AdapterThreadState
    {
      Init = 0,
      Run = 1,
      AdapterSearch = 2,
      Error = 3,
      AdapterDispose = 4,
      Closed = 5,
      CloseSignal = 6
    }

    public Int32 State
    {
      get
      {
        lock (m_lock)
        {
          return m_state;
        }
      }
      private set
      {
        lock (m_lock)
        {
          m_state = value;
        }
      }
    }

    public Int32 Result
    {
      get
      {
        lock (m_lock)
        {
          return m_result;
        }
      }
      private set
      {
        lock (m_lock)
        {
          m_result = value;
        }
      }
    }

    /// <returns>Zero if successfull - less than zero if wrong input</returns>
    private Int32 initStart()
    {
      Int32 result = -1;
      m_continue = false;

      if (m_config == null)
      {
        return result;
      }

      try
      {
        // State is set to Run before the thread exists, so callers see Run straight after Startup
        // returns 0.
        State = (Int32)AdapterThreadState.Run;
        m_continue = true;
        result = 0;
      }
      catch (Exception)
      {
      }

      return result;
    }

    private Int32 finishClose()
    {
      return 0;
    }

    private Int32 shutdownAdapterThread()
    {
      if (m_thread != null)
      {
        m_thread.Join();
      }
      m_thread = null;

      finishClose();
      return 0;
    }
    #endregion

    #region thread worker...
    private Int32 startThread()
    {
      Int32 retval = 0;
      retval = initStart();
      if (retval != 0)
      {
        return retval;
      }

      // Create thread...
      m_thread = new Thread(new ParameterizedThreadStart(ThreadMain));
      m_thread.Name = "CLTMAPIAdapterThread";
      // Runs as an MTA thread. As a background thread it does not keep the process alive.
      m_thread.SetApartmentState(ApartmentState.MTA);
      m_thread.IsBackground = true;
      m_thread.Start(this);

      return retval;
    }

    private void ThreadMain(Object a_arg)
    {
      try
      {
        threadMain(a_arg);
      }
      catch (ThreadAbortException)
      {
        // Keep the program runnung this is requered to get a correct .NET Hook behaviour...
        Thread.ResetAbort();
     }
      catch (Exception ex)
      {
        State = (Int32)AdapterThreadState.AdapterDispose;
        try
        {
          closeAdapter();
        }
        catch (Exception)
        {
        }
        appendErrorDesc(CLTMAPIAdapterErrorType.Mapi, getAdapterResult(), String.Format("{0} CLTMAPIAdapterThread failed {1}", getAdapterName(), ex.Message));
        publishError();
        State = (Int32)AdapterThreadState.Closed;
      }
    }

    private void threadMain(Object a_arg)
    {
      // remove thread local authentication context
      // don't propagate server authentication context / user impersonation...
      AuthenticationCallContext.DeleteContext();

      CLTMAPIThreadpoolEvents events = null;
      events = m_refController.Events;
      if (events != null)
      {
        // Get query to process..
        Int32 retval = 0;
        Int32 eventIdx = 0;

        clearError();

        retval = startAdapter();
        if (retval != 0)
        {
          String info = null;
          State = (Int32)AdapterThreadState.Error;
          m_continue = false;
          // m_result is assigned directly, not through Result, so this write does not take m_lock.
          m_result = -30; // result..

          // get AdapterErrorInfo
          getAdapterError();

          // adupted result from adapter..
          Int32 adapterResult = getAdapterResult();
          info = String.Format("{0} startAdapter failed {1}", getAdapterName(), retval.ToString("X"));
          appendErrorDesc(CLTMAPIAdapterErrorType.Mapi, adapterResult, info);
        }
        else
        {
          m_result = 0;
          String info = String.Format("{0} startAdapter successfull {1}", getAdapterName(), retval);
          logd("ThreadMain()", info);
        }

        if (m_continue)
        {
          State = (Int32)AdapterThreadState.AdapterSearch;
        }
        // Event index 0 is the dispose event, index 1 means a query is ready, and WaitTimeout
        // (258) runs the liveness check. Any other index stops the loop.
        while (m_continue)
        {
          eventIdx = events.Wait(m_timeoutCheck);

          if (0 == eventIdx)
          {
            State = (Int32)AdapterThreadState.AdapterDispose;
            break;
          }
          if (1 == eventIdx)
          {
            m_continue = onAdapterSearch();
          }
          else if (WaitHandle.WaitTimeout == eventIdx) // 258
          {
            m_continue = onAdapterWaitTimeout();
          }
          else
          {
            // Empty/bad query...
            State = (Int32)AdapterThreadState.AdapterDispose;
            m_continue = false;
          }

          if (!m_continue)
          {
            getAdapterError();
          }

          // The current CLTMAPIAdapterThread has been signaled to close the worker thread...
          // We have to close the current thread...
          if (CLTMAPIThreadSignal.Close == m_signal)
          {
            String info = ">>>>>>>>>>>> signal is set to CLTMAPIThreadSignal.Close - exiting worker thread >>>>>>>>>>>>>>>";
            logd("CLTMAPIAdapterThread.Main", info);
            break;
          }
        } // events - while..
      } // events validation..

      // shutdown adapter - if there is any left-over...
      State = (Int32)AdapterThreadState.AdapterDispose;
      closeAdapter();

      {
        String info = String.Format("{0} CLTMAPIAdapterThread closed", getAdapterName());
        logd("ThreadMain()", info);
      }

      // publish any error...
      publishError();
      // Set the state to -closed.-
      State = (Int32)AdapterThreadState.Closed;
    }
    #endregion

    #region adapter thread events..
    /// <summary>
    /// checks the validation of the given event handle...
    /// </summary>
    /// <param name="a_handle">event handle</param>
    private Boolean checkHandle(WaitHandle a_handle)
    {
      if (a_handle == null)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// validation check of the current adapter thread...
    /// </summary>
    private Boolean onAdapterWaitTimeout()
    {
      if (m_adapter == null)
      {
        return false;
      }

      // A periodic health check: if the adapter is no longer valid, the loop stops and the adapter
      // is closed.
      Boolean result = m_adapter.IsValid();
      if (result == false)
      {
        State = (Int32)AdapterThreadState.AdapterDispose;
        return false;
      }

      // Close check..
      if (CLTMAPIThreadSignal.Close == m_signal)
      {
        State = (Int32)AdapterThreadState.AdapterDispose;
        return false;
      } // Close check..

      return result;
    }

    /// <summary>
    /// Handle a adapter server event...
    /// </summary>
    private Boolean onAdapterServerEvent()
    {
      if (m_adapter == null)
      {
        // teminate...
        State = (Int32)AdapterThreadState.AdapterDispose;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Get another query to process..
    /// </summary>
    private Boolean onAdapterSearch()
    {
      if (m_adapter == null)
      {
        State = (Int32)AdapterThreadState.AdapterDispose;
        return false;
      }

      UInt32 mapiResult = 0;
      // Keeps the query in _refQuery while the search runs, so CancelIndexQueries can send a
      // cancel request to it.
      exchange(ref _refQuery, m_refMessages.Next());

      // An empty queue keeps the loop running. This happens because each Next signals again while
      // entries remain.
      if (_refQuery == null)
      {
        // Empty query queue...
        return true;
      }

      mapiResult = m_adapter.Search(_refQuery);
      exchange(ref _refQuery, null);

      // Assume valid mapiResult code at this position...
      return checkAdapterState(mapiResult);
    }
    #endregion

    #region adapter handling...
    /// <summary>
    /// Startup a adapter instance...
    /// </summary>
    /// <returns>Zero for success and less than zero if fails</returns>
    private Int32 startAdapter()
    {
      UInt32 retval = 0;

      // Create adapter...
      ICLTMAPIAdapter adapter = new CLTMAPIMailboxAdapter(m_config);

      // new never returns null, so this branch does not run. Both failure paths return -11.
      if (adapter == null)
      {
        return -11;
      }

      retval = adapter.Startup();
      if (retval != 0)
      {
        // A failed adapter is closed here and never stored, so closeAdapter later finds nothing to
        // close.
        adapter.Close();
        return -11;
      }

      m_adapter = adapter;

      // return success..
      return (Int32)retval;
    }

    private void closeAdapter()
    {
      if (m_adapter != null)
      {
        m_adapter.Close();
        m_adapter = null;
      }
    }

    /// <summary>
    /// Validate the given (MAPI)result of the last query worker processing...
    /// </summary>
    /// <param name="a_rc">MAPI-result</param>
    /// <returns>underlying adapter instance closed ?</returns>
    private Boolean checkAdapterState(UInt32 a_rc)
    {
      if (m_adapter == null)
      {
        return false;
      }

      // Continues on 0 (S_OK), 0x80070057 (E_INVALIDARG) and 0x8004010F (MAPI_E_NOT_FOUND). An
      // invalid query, or one whose entry is no longer in the folder (an index hit read back
      // after the item was removed), is therefore skipped instead of ending the thread; any other
      // code stops the loop.
      if (a_rc != 0x00000000 &&
          a_rc != 0x80070057 &&
          a_rc != (UInt32)eMapiError.NotFound)
      {
        // false...
        return false;
      }
      // Close check..
      if (CLTMAPIThreadSignal.Close == m_signal)
      {
        return false;
      } // Close check..

      return true;
    }
    #endregion

    #region internal implementation methods...
    /// <summary>
    /// Interlocked.Exchange writes to the by-ref parameter, so the caller's variable gets the
    /// source value. The read of the source field itself is not atomic.
    /// </summary>
    private void exchange(ref ICLTMAPIAdapter a_target, ICLTMAPIAdapter a_source)
    {
      System.Threading.Interlocked.Exchange(ref a_target, a_source);
    }

    private void exchange(ref IMAPIQuery a_target, IMAPIQuery a_source)
    {
      System.Threading.Interlocked.Exchange(ref a_target, a_source);
    }

    private String getAdapterName()
    {
      if (m_config == null)
      {
        return "";
      }
      if (m_config.Name == null)
      {
        return "";
      }
      return m_config.Name;
    }

    /// <summary>
    /// Get the adopted result of any adapter action...
    /// </summary>
    private Int32 getAdapterResult()
    {
      // Always returns -1, so the adapter error logged after a failed start carries -1 rather than
      // an adapter code.
      Int32 retval = -1;

      return retval;
    }

    private Boolean getAdapterError()
    {
      if (m_adapter == null)
      {
        return false;
      }

      // Stores the adapter error for publishError. Called only when the loop is stopping, before
      // the adapter is closed.
      m_error = m_adapter.GetError();

      if (m_error == null)
      {
        return false;
      }

      return true;
    }


    protected override String getLogClass()
    {
      return "CLTMAPIAdapterThread";
    }

    protected override IATLoggingEx getLogCategory()
    {
      return Log.CLTMAPI;
    }
    #endregion

  } // CLTMAPIAdapterThread..
} // namespace..
