/*
 * Keeps a named-pipe WCF connection from this client to the current user's single sign-on process,
 * and starts that process when it is not running. Start queues DoStart, which connects under a
 * session-wide mutex with timed retries. DoStart then starts a ten-second keep-alive timer that
 * reconnects whenever a probe call fails. Every change of State raises
 * ConnectionToUcSingleSignOnChanged on a task and sets or resets the event that WaitForConnected
 * blocks on. m_isStarted, cleared by Stop, ends mutex waits, retry loops and timer restarts.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal class ATUcSingleSignOnConnector : IDisposable
    {
        /// <summary>
        /// The "Local\" prefix puts the mutex in the session namespace. Clients in one logon
        /// session take turns starting and connecting, and other sessions are not affected.
        /// </summary>
        private const string MutexSingleSignOnStarter = "Local\\CALBERELSingleSignOnStarter";
        /// <summary>
        /// 10 seconds, i.e. 10000 ms, between keep-alive checks.
        /// </summary>
        private static readonly double s_keepAliveTimerIntervallInMs = new TimeSpan(0, 0, 10).TotalMilliseconds;

        /// <summary>
        /// Makes DoStart and Stop run one at a time, so a Stop waits until a running start has
        /// finished.
        /// </summary>
        private readonly object m_syncStartStop = new object();
        private readonly ATUcSingleSignOnConnectionWrapper m_connectionWrapper = new ATUcSingleSignOnConnectionWrapper();
        /// <summary>
        /// Signaled exactly while State is Connected; the State setter keeps it in step.
        /// </summary>
        private readonly ManualResetEvent m_isConnectedResetEvent = new ManualResetEvent(false);

        private ATWcfNamedPipeConnector<IATUcSingleSignOnContract> m_ucSingleSignOnConnection;
        private System.Timers.Timer m_keepAliveTimer;
        private bool m_isStarted;
        private ATConnectionState m_state;

        public event EventHandler<ConnectionToUcSingleSignOnChangedEventArgs> ConnectionToUcSingleSignOnChanged;

        internal ATUcSingleSignOnService UcSingleSignOnService
        {
            get { return m_connectionWrapper.UcSingleSignOnService; }
        }

        public IATUcSingleSignOnConnectionWrapper Connection
        {
            get { return m_connectionWrapper; }
        }

        public ATConnectionState State
        {
            get { return m_state; }
            set
            {
                // Setting the same value again does nothing, so listeners see only real changes.
                if (m_state == value)
                {
                    return;
                }
                m_state = value;
                RaiseConnectionToUcSingleSignOnChanged(m_state);
                // Waiters are released only on Connected. Every other state resets the event so
                // later waits block again.
                if (m_state == ATConnectionState.Connected)
                {
                    m_isConnectedResetEvent.Set();
                    return;
                }
                m_isConnectedResetEvent.Reset();
            }
        }

        public void Start()
        {
            // The flag is set before queuing, so the retry checks already treat the connector as
            // started.
            m_isStarted = true;
            ThreadPool.QueueUserWorkItem(a_obj =>
            {
                try
                {
                    DoStart();
                }
                catch (Exception ex)
                {
                    // DoStart wraps any failure in ATConnectionException. On this thread-pool path
                    // it is only logged, and callers see the outcome through State or
                    // WaitForConnected.
                    AtlasCltLog.Connection.WARNING(ex);
                }
            });
        }

        private void DoStart()
        {
            lock (m_syncStartStop)
            {
                try
                {
                    AtlasCltLog.Connection.TRACE("Start");
                    m_isStarted = true;
                    ConnectToUcSingleSignOn();
                    // The timer starts only after a successful connect. If connecting throws, no
                    // keep-alive runs and the exception is replaced by ATConnectionException.
                    StartTimer();
                }
                catch (Exception)
                {
                    throw new ATConnectionException(ResX.Ids_ConnectionCouldNotStartUcSsoObj);
                }
            }
        }

        public void Stop()
        {
            lock (m_syncStartStop)
            {
                try
                {
                    // Clearing the flag first keeps a timer tick that is already running from
                    // restarting the timer.
                    m_isStarted = false;
                    StopTimer();
                    DisconnectFromUcSingleSignOn();
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.TRACE(ex);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                // Any exception from disconnecting is swallowed.
                DisconnectFromUcSingleSignOn();
            }
            catch (Exception)
            {
            }
        }

        private void StartTimer()
        {
            // System.Timers.Timer raises Elapsed on thread-pool threads.
            m_keepAliveTimer = new System.Timers.Timer(s_keepAliveTimerIntervallInMs);
            m_keepAliveTimer.Elapsed += m_keepAliveTimer_Elapsed;
            m_keepAliveTimer.Start();
        }

        private void StopTimer()
        {
            m_keepAliveTimer.Stop();
            m_keepAliveTimer.Dispose();
        }

        private void m_keepAliveTimer_Elapsed(object a_sender, System.Timers.ElapsedEventArgs a_e)
        {
            try
            {
                // The timer is stopped while the check runs. A slow reconnect, which may wait on
                // the mutex and retry for a minute or more, therefore never overlaps the next
                // tick.
                m_keepAliveTimer.Stop();
                if (m_isStarted && !IsConnectionAlive())
                {
                    // The stale connection is dropped from the wrapper before reconnecting. A
                    // failed reconnect throws and is traced, and the next tick tries again.
                    State = ATConnectionState.NotConnected;
                    m_connectionWrapper.Connection = null;
                    ConnectToUcSingleSignOn();
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }
            finally
            {
                if (m_isStarted)
                {
                    m_keepAliveTimer.Start();
                }
            }
        }

        private bool IsConnectionAlive()
        {
            try
            {
                if (m_ucSingleSignOnConnection == null || m_ucSingleSignOnConnection.Connection == null)
                {
                    return false;
                }
                // Only whether this call throws counts; any exception means the connection is
                // dead.
                m_ucSingleSignOnConnection.Connection.IsConnectionAlive();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void ConnectToUcSingleSignOn()
        {
            AtlasCltLog.Connection.TRACE("Start");
            // Skips all work when already connected, for example when a keep-alive tick runs while
            // a start is in progress.
            if (State == ATConnectionState.Connected)
            {
                return;
            }

            Mutex mutex = new Mutex(false, MutexSingleSignOnStarter);
            try
            {
                if (State == ATConnectionState.Connected)
                {
                    return;
                }

                AtlasCltLog.Connection.TRACE("Mutex anfordern...");
                // Waits in 500 ms slices until the mutex is owned or the connector is stopped.
                bool hasMutex = WaitForGetMutexOrCanceled(mutex);
                if (!hasMutex)
                {
                    AtlasCltLog.Connection.TRACE("Mutex konnte nicht angefordert werden!");
                    return;
                }

                bool hasStartedUcsso = false;
                // First phase: up to 120 single attempts, each followed by a 500 ms pause on
                // failure, so roughly a minute plus the attempt time. The process is started at
                // most once across all of them.
                bool connected = ConnectToUcSingleSignOnRetries(120, 1, ref hasStartedUcsso);
                if (!connected)
                {
                    // If this call started the process, it gets one more series of 30 attempts.
                    // Otherwise a process that runs but does not answer is killed, and after 3 s a
                    // series of 20 attempts may start a fresh one.
                    if (hasStartedUcsso)
                    {
                        connected = ConnectToUcSingleSignOnRetries(1, 30, ref hasStartedUcsso);
                    }
                    else
                    {
                        ATUcSingleSignOnProcessObserver.KillIfExist();
                        Thread.Sleep(3000);
                        connected = ConnectToUcSingleSignOnRetries(1, 20, ref hasStartedUcsso);
                    }
                }

                // Set before the result is checked, so the wrapper holds whatever channel the last
                // attempt left.
                m_connectionWrapper.Connection = m_ucSingleSignOnConnection.Connection;
                if (connected)
                {
                    // The wrapper is initialized before State becomes Connected, so threads
                    // released by WaitForConnected find it ready.
                    m_connectionWrapper.Initialize();
                    State = ATConnectionState.Connected;
                    AfterConnectedToUcsso();
                    return;
                }

                State = ATConnectionState.NotConnected;
                throw new ATConnectionException(ResX.Ids_ConnectionCouldNotStartUcSsoObj);
            }
            finally
            {
                try
                {
                    AtlasCltLog.Connection.TRACE("Mutex freigeben...");
                    // ReleaseMutex throws when this thread does not own the mutex, as after the
                    // early return or a failed wait; that exception is ignored.
                    mutex.ReleaseMutex();
                }
                catch (Exception)
                {
                }
                ATCSServices.SafeDispose(mutex);
            }
        }

        private void AfterConnectedToUcsso()
        {
            try
            {
                // A failed registration is only logged and leaves the connection in place.
                UcSingleSignOnService.RegisterAndReplaceClientMethod("FlushLog", new Func<ATUcSingleSignOnMethodParam, ATUcSingleSignOnMethodResult>(FlushLog));
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }

        /// <summary>
        /// Lets the sign-on process ask this client to flush all its logs. Returns null when
        /// flushing fails.
        /// </summary>
        private static ATUcSingleSignOnMethodResult FlushLog(ATUcSingleSignOnMethodParam a_ucSingleSignOnMethodParam)
        {
            try
            {
                ATLogManagerBase.Instance.FlushAll();
                return ATUcSingleSignOnMethodResult.Create(a_ucSingleSignOnMethodParam);
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
            return null;
        }

        /// <summary>
        /// Runs the inner series up to a_ucSingleSignOnStartRetries times and stops at the first
        /// success. a_hasStartedUcsso is passed by reference so every round shares it.
        /// </summary>
        private bool ConnectToUcSingleSignOnRetries(int a_ucSingleSignOnStartRetries, int a_connectionRetries, ref bool a_hasStartedUcsso)
        {
            bool connected = false;
            for (int i = 0; i < a_ucSingleSignOnStartRetries; i++)
            {
                connected = ConnectToUcSingleSignOnRetries(a_connectionRetries, ref a_hasStartedUcsso);
                if (connected)
                {
                    break;
                }
            }
            return connected;
        }

        private bool ConnectToUcSingleSignOnRetries(int a_retriesCount, ref bool a_hasStartedUcsso)
        {
            bool connected = false;
            // A null from IsRunning counts as not running. The process is started at most once per
            // flag, followed by a 750 ms grace pause. An empty executable path throws out through
            // ConnectToUcSingleSignOn.
            if (!ATUcSingleSignOnProcessObserver.IsRunning().GetValueOrDefault() && !a_hasStartedUcsso)
            {
                TryToStartSso();
                a_hasStartedUcsso = true;
                Thread.Sleep(750);
            }

            for (int i = 0; i < a_retriesCount; i++)
            {
                // Checked before each attempt, so a cleared flag ends the series early.
                if (!m_isStarted)
                {
                    return false;
                }
                connected = TryToOpenSsoConnection(1, false);
                if (connected)
                {
                    break;
                }
                // The pause follows every failure, including the last one.
                Thread.Sleep(500);
            }
            return connected;
        }

        private bool WaitForGetMutexOrCanceled(Mutex a_mutex)
        {
            try
            {
                do
                {
                    // Any exception while waiting, such as an abandoned mutex, ends the wait as
                    // not owned.
                    if (a_mutex.WaitOne(TimeSpan.FromMilliseconds(500d)))
                    {
                        return true;
                    }
                } while (m_isStarted);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// A failed attempt reports NotConnected even in the middle of a retry series; Connected is
        /// set by the caller once the wrapper is initialized.
        /// </summary>
        private bool TryToOpenSsoConnection(int a_retries, bool a_writeLogMessage = true)
        {
            if (!m_isStarted)
            {
                return false;
            }

            // Tears down the previous connector and resets State before a fresh connector is built
            // for each attempt.
            DisconnectFromUcSingleSignOn();
            bool connected;
            // The pipe name is derived from the current Windows account by ATUcSingleSignOnHelper.
            string addressName = ATUcSingleSignOnHelper.CreateUcSingleSignOnAddressName();
            m_ucSingleSignOnConnection = new ATWcfNamedPipeConnector<IATUcSingleSignOnContract>(m_connectionWrapper, AtlasCltLog.Connection);
            try
            {
                // a_retries is handed to the connector's own Start; the callers in this class pass
                // 1.
                m_ucSingleSignOnConnection.Start(addressName, a_retries);
                connected = true;
            }
            catch (Exception ex)
            {
                if (a_writeLogMessage)
                {
                    AtlasCltLog.Connection.TRACE(ex);
                }
                if (m_ucSingleSignOnConnection != null)
                {
                    ATCSServices.SafeDispose(m_ucSingleSignOnConnection);
                }
                connected = false;
            }

            if (!connected)
            {
                State = ATConnectionState.NotConnected;
            }
            return connected;
        }

        private static void TryToStartSso()
        {
            string path = ATUcSingleSignOnHelper.GetUcSingleSignOnPath();
            AtlasCltLog.Connection.TRACE("UCSingleSignOn Pfad: {0}", new object[] { path });
            if (string.IsNullOrEmpty(path))
            {
                // Throws when neither known location holds the executable. Otherwise the process
                // is started without waiting for it.
                throw new ATConnectionException(ResX.Ids_ConnectionNoAccessToUcSsoObj);
            }
            ProcessStartInfo startInfo = new ProcessStartInfo(path);
            Process.Start(startInfo);
        }

        private void DisconnectFromUcSingleSignOn()
        {
            // Resetting State first makes later WaitForConnected calls block while the channel is
            // torn down.
            State = ATConnectionState.NotConnected;
            m_connectionWrapper.Deinitialize();
            // The old connector is stopped and disposed before the field is cleared.
            if (m_ucSingleSignOnConnection != null)
            {
                m_ucSingleSignOnConnection.Stop();
                m_ucSingleSignOnConnection.Dispose();
            }
            m_ucSingleSignOnConnection = null;
            m_connectionWrapper.Connection = null;
        }

        private void RaiseConnectionToUcSingleSignOnChanged(ATConnectionState a_connectionState)
        {
            try
            {
                // Copied to a local so that a handler removed in the meantime cannot turn into a
                // null call.
                EventHandler<ConnectionToUcSingleSignOnChangedEventArgs> handler = ConnectionToUcSingleSignOnChanged;
                if (handler != null)
                {
                    // Handlers run on a thread-pool task, so this caller never blocks on them and
                    // successive changes may arrive out of order. Exceptions thrown by a handler
                    // stay in the task and do not reach the catch below.
                    Task.Run(() => handler(this, new ConnectionToUcSingleSignOnChangedEventArgs { State = a_connectionState }));
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }

        public bool WaitForConnected(TimeSpan a_maxWaitTimeSpan, bool a_throwException)
        {
            AtlasCltLog.Connection.TRACE("Wait for connected. Start.");
            // Returns at once when already connected, and false after the timeout.
            bool connected = m_isConnectedResetEvent.WaitOne(a_maxWaitTimeSpan, false);
            AtlasCltLog.Connection.TRACE("Wait for connected. Result: " + connected);
            // Throws only when asked to; otherwise the caller gets false.
            if (!connected & a_throwException)
            {
                throw new ATConnectionException(ResX.Ids_ConnectionNoAccessToUcSsoObj);
            }
            return connected;
        }

        /// <summary>
        /// Carries the new State to ConnectionToUcSingleSignOnChanged handlers.
        /// </summary>
        public class ConnectionToUcSingleSignOnChangedEventArgs : EventArgs
        {
            public ATConnectionState State { get; set; }
        }
    }
}
