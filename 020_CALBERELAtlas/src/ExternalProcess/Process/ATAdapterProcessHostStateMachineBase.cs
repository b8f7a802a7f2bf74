/*
 * Controls a host process's lifetime: it waits for a first client, stays alive while service
 * instances exist, and closes after a timeout once none remain. ATServiceCounter.InstancesChanged
 * moves the state between the waiting states and Connected. A single one-shot timer moves a
 * waiting state to Closed, and reaching Closed raises Closing and then signals m_exitEvent to
 * release WaitForExit callers. Every transition goes through the State setter under m_lock, which
 * is reentrant, so Start and the handlers can set State while already holding it.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ExternalProcess.Process
{
    /// <summary>
    /// Live Cyclus der Anwendung.
    /// </summary>
    public abstract class ATAdapterProcessHostStateMachineBase
    {
        #region -----   Defaults   -----

        /// <summary>
        /// Leading zeros do not make octal in C#: 0060000 is 60000 ms (60 s) and 0001000 is 1000
        /// ms.
        /// </summary>
        public const int DefaultDurationWaitForFirstConnectionInMs = 0060000;
        public const int DefaultDurationWaitForShutdownInMs = 0001000;

        #endregion  -----   Defaults   -----


        #region -----   Public   -----

        /// <summary>
        /// Signalisiert, dass die Anwendung geschlossen wird.
        /// </summary>
#pragma warning disable 0067
        public event EventHandler Closing;
#pragma warning restore 0067

        public int DurationWaitForFirstConnectionInMs { get; set; }
        public int DurationWaitForShutdownInMs { get; set; }

        /// <summary>
        /// The value is stored before the comparison, so a change away from Closed is recorded but
        /// starts no timer, runs no host action and writes no log line. After Dispose, every set is
        /// ignored.
        /// </summary>
        public HostState State
        {
            get { return m_state; }
            private set
            {
                // ReSharper disable once InconsistentlySynchronizedField
                if ( m_isDisposed )
                {
                    return;
                }
                lock ( m_lock )
                {
                    HostState oldState = m_state;
                    HostState newState = value;
                    m_state = newState;
                    if ( oldState == newState )
                    {
                        return;
                    }
                    if ( oldState == HostState.Closed )
                    {
                        return;
                    }
                    switch ( newState )
                    {
                        case HostState.WaitForFirstConnection:
                            StartTimer(DurationWaitForFirstConnectionInMs);
                            break;
                        case HostState.Connected:
                            StopTimer();
                            break;
                        case HostState.WaitForShutDown:
                            StartTimer(DurationWaitForShutdownInMs);
                            break;
                        // None of the shown callers ever move the state out of Closed; they only
                        // set it to Closed again, which returns early. So StopHost runs at most
                        // once.
                        case HostState.Closed:
                            StopHost();
                            break;
                    }
                    Logger.INFO(string.Format("VDAdapterProcessHostStateMachine.State  Change from {0} to {1}", oldState, newState));
                }
            }
        }

        /// <summary>
        /// Erzwingt das Beenden der Anwendung.
        /// </summary>
        public void CloseNow()
        {
            // Goes straight to Closed from any state, raising Closing and releasing WaitForExit
            // callers; any exception is swallowed.
            try
            {
                State = HostState.Closed;
            }
            catch (Exception) { }
        }

        #endregion -----   Public   -----

        /// <summary>
        /// The usual order is NotStarted, WaitForFirstConnection, Connected, WaitForShutDown (back
        /// to Connected if a client returns), then Closed. NotStarted can also jump to Connected
        /// when an instance appears before Start.
        /// </summary>
        public enum HostState
        {
            NotStarted,
            WaitForFirstConnection,
            Connected,
            WaitForShutDown,
            Closed
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public ATAdapterProcessHostStateMachineBase()
        {
            DurationWaitForFirstConnectionInMs = DefaultDurationWaitForFirstConnectionInMs;
            DurationWaitForShutdownInMs = DefaultDurationWaitForShutdownInMs;

            // Subscribing here tracks instance changes even before Start; see the NotStarted case
            // in the handler.
            RegisterEvents();
        }

        /// <summary>
        /// Startet den Ablauf.
        /// </summary>
        public void Start()
        {
            lock ( m_lock )
            {
                // Only a call made while in NotStarted has any effect. If a service instance has
                // already moved the state to Connected, no first-connection timer is started.
                if ( State != HostState.NotStarted )
                {
                    return;
                }
                State = HostState.WaitForFirstConnection;
            }
        }

        /// <summary>
        /// Wartet bis Zustand Closed erreicht ist.
        /// </summary>
        public void WaitForExit()
        {
            m_exitEvent.WaitOne();
        }

        public bool WaitForExit(EventWaitHandle a_waitHandle)
        {
            try
            {
                if ( a_waitHandle == null )
                {
                    WaitForExit();
                    return true;
                }
                // The exit event is first, so WaitAny reports index 0 when both are signaled.
                EventWaitHandle[] handles = new EventWaitHandle[] { m_exitEvent, a_waitHandle };
                int result = WaitHandle.WaitAny(handles);

                // Both indices return true, so the caller cannot tell which handle fired. Without
                // a timeout WaitAny never returns WaitTimeout, so false comes only from an
                // exception, for example a disposed handle.
                if ( result == 0 )
                {
                    return true;
                }
                else if ( 1 == result )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gibt Ressourclen frei.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Set first so that a State set or StartTimer call arriving during disposal
                // becomes a no-op. After this, the parameterless WaitForExit throws
                // ObjectDisposedException on the disposed event.
                m_isDisposed = true;
                StopTimer();
                m_exitEvent.Dispose();
                if ( m_timer != null )
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
            }
            catch (Exception e)
            {
                //Erlaubt
                Logger.WARNING(e);
            }
        }


        #region -----   Members   -----

        /// <summary>
        /// Guards the state and timer changes. Monitor locks are reentrant, and the nested State
        /// sets inside Start, the handler and the timer callback rely on that.
        /// </summary>
        protected readonly object m_lock = new object();
        /// <summary>
        /// Manual reset, so once it is set, every current and later WaitForExit call returns at
        /// once.
        /// </summary>
        protected readonly ManualResetEvent m_exitEvent = new ManualResetEvent(false);

        protected bool m_isDisposed;
        protected HostState m_state;


        #endregion -----   Members   -----

        /// <summary>
        /// Resolved through GetLog on every access, so a derived class decides where each message
        /// goes.
        /// </summary>
        protected IATLog Logger { get { return GetLog(); } }

        protected abstract IATLog GetLog();
        protected abstract void SetLog(IATLog a_log);

        /// <summary>
        /// Registriert für Events.
        /// </summary>
        private void RegisterEvents()
        {
            // Removing first keeps the handler attached only once, even if RegisterEvents runs
            // again for this instance.
            ATServiceCounter.InstancesChanged -= VDServiceCounter_InstancesChanged;
            ATServiceCounter.InstancesChanged += VDServiceCounter_InstancesChanged;
        }

        /// <summary>
        /// Reagiert auf eine geänderte Anzahl von Service-Instanzen.
        /// </summary>
        private void VDServiceCounter_InstancesChanged(object a_sender, EventArgs a_e)
        {
            // Runs on the thread that added or removed a service instance; the lock serializes it
            // with the timer callback and Start.
            lock ( m_lock )
            {
                int instances = ATServiceCounter.GetInstances();
                switch ( State )
                {
                    // Any instance while waiting (or before Start) means a client is present, and
                    // the Connected set stops the timer. Example: the count goes 0→1 during the 60
                    // s first-connection wait, so the close timer is cancelled.
                    case HostState.NotStarted:
                    case HostState.WaitForFirstConnection:
                    case HostState.WaitForShutDown:
                        if ( instances > 0 )
                        {
                            State = HostState.Connected;
                        }
                        break;
                    case HostState.Connected:
                        // Only a drop to zero leaves Connected; going from 2 instances to 1 keeps
                        // the host connected.
                        if ( instances == 0 )
                        {
                            State = HostState.WaitForShutDown;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Starte Timer
        /// </summary>
        /// <param name="aWaitTime">Verzögerungszeit in Millisekunden</param>
        private void StartTimer( int aWaitTime )
        {
            if ( m_isDisposed )
            {
                return;
            }

            lock ( m_lock )
            {
                // An already running timer keeps its original due time; it must be stopped before
                // it can be re-armed.
                if ( m_timerIsStarted )
                {
                    return;
                }

                if ( m_timer == null )
                {
                    // Created disabled and then reused. Change arms it for a single firing,
                    // because the period is Infinite.
                    m_timer = new Timer(TimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
                }
                m_timer.Change(aWaitTime, Timeout.Infinite);

                m_timerIsStarted = true;
            }
        }

        /// <summary>
        /// Stoppt Timer.
        /// </summary>
        private void StopTimer()
        {
            if ( !m_timerIsStarted )
            {
                return;
            }

            if ( m_timer != null ) //Sollte wirklich nicht passieren, weil m_timerIstStarted.
            {
                // -1 equals Timeout.Infinite, so this disables the timer without disposing it, and
                // StartTimer can re-arm it later.
                m_timer.Change(-1, -1);
            }
            m_timerIsStarted = false;
        }

        /// <summary>
        /// Timer abgelaufen.
        /// </summary>
        private void TimerElapsed(object Status)
        {
            try
            {
                lock ( m_lock )
                {
                    // Runs on a thread-pool thread. The state is checked again because a client
                    // may connect after the timer fires but before the lock is taken; in that case
                    // nothing is closed.
                    HostState oldState = State;

                    if ( oldState == HostState.WaitForFirstConnection
                        || oldState == HostState.WaitForShutDown )
                    {
                        State = HostState.Closed;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
        }

        /// <summary>
        /// Beendet die Anwendung.
        /// </summary>
        private void StopHost()
        {
            // Copying the delegate keeps the null check and the invocation on the same handler
            // list, even if handlers unsubscribe concurrently.
            EventHandler tempClosing = Closing;
            try
            {

                if ( tempClosing != null )
                {
                    tempClosing(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            finally
            {
                // Setting the exit event in finally releases WaitForExit callers even when a
                // Closing handler throws. Subscribers run before the release, so their shutdown
                // work finishes first.
                try
                {
                    m_exitEvent.Set();
                }
                catch (Exception e)
                {
                    string message = e.Message;
                }
            }
        }

        private Timer m_timer;
        private bool m_timerIsStarted;
    }
}
