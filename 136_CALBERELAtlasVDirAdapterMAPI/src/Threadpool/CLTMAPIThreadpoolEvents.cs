/*
 * Wraps .NET wait handles into small event sets whose Wait returns the index of the signalled
 * handle, 258 on timeout or -10 on failure. CLTMAPIThreadpoolEvents owns a manual-reset close
 * event and an auto-reset search event. CLTMAPIWorkerEvents combines those two with a per-worker
 * handle, ordered close, worker, search. Since WaitAny reports the lowest signalled index, a close
 * signal outranks the others when several are set.
 */
using System;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    public class CLTMAPIWorkerEvents
	{
        public const int WaitFailed     = -10;
        /// <summary>
        /// Same value as WaitHandle.WaitTimeout, which WaitAny returns when the time runs out.
        /// </summary>
        public const int WaitTimeout    = 258;  // WAIT_TIMEOUT

        /// <summary>
        /// These indices match the order of the handles in m_events.
        /// </summary>
        public const int WaitClose      = 0;
        public const int WaitLocalSearch = 1;
        public const int WaitThreadpoolSearch = 2;

        private bool m_disposed;
        private System.Threading.WaitHandle[] m_events;

        internal CLTMAPIWorkerEvents(EventWaitHandle a_waitClose,
                                     EventWaitHandle a_waitThread,
                                     EventWaitHandle a_waitSearch)
		{
            m_events = new WaitHandle[3];
            m_events[0] = a_waitClose;
            m_events[1] = a_waitThread;
            m_events[2] = a_waitSearch;
		}

        /// <summary>
        /// Only drops the array. The handles belong to the threadpool events object and the caller,
        /// and are not closed here.
        /// </summary>
        public void Dispose()
		{
            m_disposed = true;
            m_events = null;
		}

        /// <summary>
        /// a_timeout is in milliseconds, with -1 meaning wait forever. Exceptions from WaitAny, for
        /// example on closed handles, become WaitFailed.
        /// </summary>
        public int Wait(int a_timeout)
		{
            if (m_disposed)
                return WaitFailed;

            if (m_events == null)
                return WaitFailed;

            int iResult = 0;
            try
            {
                iResult = System.Threading.WaitHandle.WaitAny(m_events, a_timeout);
            }
            catch
            {
                iResult = WaitFailed;
            }
            return iResult;
		}

        public int Wait()
		{
            return Wait(-1);
		}
	}

    public class CLTMAPIThreadpoolEvents
    {
        public const int WaitFailed     = -10;

        public const int WaitTimeout    = 258;  // WAIT_TIMEOUT

        public const int WaitClose      = 0;

        public const int WaitSearch     = 1;

        private Object m_lock = new Object();

        private bool m_disposed;

        /// <summary>
        /// Manual reset: once set it stays set, so every current and later Wait returns 0.
        /// </summary>
        private ManualResetEvent m_evClose;

        /// <summary>
        /// Auto reset: each Set releases a single waiter and then clears again.
        /// </summary>
        private AutoResetEvent m_evSearch;

        private System.Threading.WaitHandle[] m_events;

        public CLTMAPIThreadpoolEvents()
        {
            init();
        }

        ~CLTMAPIThreadpoolEvents()
        {
            dispose(false);
        }

        public void Dispose()
        {
            dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Close()
        {
            Dispose();
        }

        private int init()
        {
            m_evClose=new  ManualResetEvent(false);
            m_evSearch=new AutoResetEvent(false);
            m_events=new WaitHandle[2];
            m_events[0]=m_evClose;
            m_events[1]=m_evSearch;
            return 0;
        }

        /// <summary>
        /// The finalizer path does nothing. The handles are closed only through Dispose, under the
        /// lock and at most once.
        /// </summary>
        private void dispose(bool disposing)
        {
            if (m_disposed)
                return;
            if (disposing)
            {
                lock (m_lock)
                {
                    if (m_disposed)
                        return;

                    m_disposed = true;

                    if (m_evClose != null)
                        m_evClose.Close();
                    if (m_evSearch != null)
                        m_evSearch.Close();
                }
            }
        }

        public int Wait(int a_timeout)
        {
            if (m_disposed)
				return WaitFailed;

            if (m_events == null)
                return WaitFailed;

            int iResult = 0;
            try
            {
                iResult = System.Threading.WaitHandle.WaitAny(m_events, a_timeout);
            }
            catch
            {
                iResult = WaitFailed;
            }
            return iResult;
        }

        public int Wait()
		{
            return Wait(-1);
		}
        /// <summary>
        /// False when disposed, missing, or when Set throws.
        /// </summary>
        public bool SignalClose()
        {
            if (m_disposed)
				return false;

            if (m_evClose == null)
                return false;

            bool bResult = false;
            try
            {
                bResult = m_evClose.Set();
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        public bool SignalSearch()
        {
            if (m_disposed)
				return false;

            if (m_evSearch == null)
                return false;

            bool bResult = false;
            try
            {
                bResult = m_evSearch.Set();
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Returns null if any handle is missing. The result shares this object's close and search
        /// events, so disposing this object closes handles that worker sets still hold.
        /// </summary>
        public CLTMAPIWorkerEvents CreateWorkerEvents(EventWaitHandle a_waitThread)
		{
            if (m_evClose == null)
                return null;
            if (m_evSearch == null)
                return null;
            if (a_waitThread == null)
                return null;

            CLTMAPIWorkerEvents workerEvents = new CLTMAPIWorkerEvents(m_evClose, a_waitThread, m_evSearch);
            return workerEvents;
		}
    }
}
