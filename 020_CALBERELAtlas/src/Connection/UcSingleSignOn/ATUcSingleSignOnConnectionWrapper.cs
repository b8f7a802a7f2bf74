/*
 * Wraps the single sign-on contract connection so callers can lock it, query it and change its
 * connection state, and it also receives the callbacks that the contract sends back. Most calls
 * pass through ExecuteIfIsAlive, which checks that a connection object has been assigned. The
 * value-returning form of ExecuteIfIsAlive throws ATUcSingleSignOnNoConnection, while the void
 * form skips the call and, when asked, swallows errors. State pushes run in order on one task
 * queue, and user-change callbacks run on a second queue. The allowed-connection mode is cached,
 * and the cache is dropped when the connection is replaced, when a new mode is set, or when no
 * subscriber exists. Initialize must follow the assignment of Connection, and it re-sends the last
 * stored state.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;


namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    internal class ATUcSingleSignOnConnectionWrapper : IATUcSingleSignOnConnectionWrapper, IATUcSingleSignOnCallbackContract
    {
        #region Public Events

        public event EventHandler<ATIsConnectionAllowedByUserChangedEventArgs> ConnectionAllowedByUserChanged;

        #endregion

        #region Private fields

        /// <summary>
        /// Set by Initialize and cleared by Deinitialize; Lock keeps retrying only while this is
        /// true.
        /// </summary>
        private bool m_started;

        /// <summary>
        /// Last state and user name given to SetConnectionState; Initialize re-sends them to a
        /// newly assigned connection.
        /// </summary>
        private ATConnectionState m_connectionState;
        /// <summary>
        /// Cache of the allowed mode; null means the next GetConnectionAllowed asks the connection.
        /// </summary>
        private ATAllowedConnectionMode? m_allowedConnectionMode;
        private string m_errorDescription = string.Empty;
        private string m_connectedUsername = string.Empty;

        /// <summary>
        /// Serializes Initialize against Deinitialize; no other member takes this lock.
        /// </summary>
        private readonly object m_sync = new object();

        /// <summary>
        /// Built around this wrapper at construction; ExecuteMethod callbacks are forwarded to it.
        /// </summary>
        internal readonly ATUcSingleSignOnService UcSingleSignOnService;

        private string m_clientName;

        private IATUcSingleSignOnContract m_connection;
        internal IATUcSingleSignOnContract Connection
        {
            private get
            {
                return m_connection;
            }
            // Replacing the connection drops the cached mode, because the cached value came from
            // the previous connection.
            set
            {
                m_connection = value;
                m_allowedConnectionMode = null;
            }
        }

        /// <summary>
        /// Runs the queued SetConnectionState pushes one after another, in the order they were
        /// queued.
        /// </summary>
        private readonly ATTaskQueue m_queue = new ATTaskQueue();
        /// <summary>
        /// Runs user-change callback work in arrival order, separately from the state pushes.
        /// </summary>
        private readonly ATTaskQueue m_callbackQueue = new ATTaskQueue();

        #endregion

        #region CTORS

        public ATUcSingleSignOnConnectionWrapper()
        {
            this.UcSingleSignOnService = new ATUcSingleSignOnService(this);
        }

        #endregion

        #region Public Methods

        public void Initialize()
        {
            AtlasCltLog.Connection.TRACE("Start.");

            lock (m_sync)
            {
                m_started = true;

                // Throws ATUcSingleSignOnNoConnection when Connection is unassigned; m_started has
                // already been set to true by then.
                ThrowExceptionIfNotAlive();

                Connection.Initialize();

                // Pushes the stored state again so the connection receives it right after
                // initializing.
                SetConnectionState(m_connectionState, m_connectedUsername, m_errorDescription);
            }
            AtlasCltLog.Connection.TRACE("End.");
        }

        /// <summary>
        /// Returns a positive lock id once one is obtained; it returns 0 if the wrapper isn't
        /// started or is stopped while waiting.
        /// </summary>
        public int Lock()
        {
            AtlasCltLog.Connection.TRACE("Start.");

            int lockId = 0;
            // Gives Initialize a single 500 ms chance to run; if the wrapper still isn't started,
            // the loop is skipped and 0 is returned.
            if (!m_started)
            {
                System.Threading.Thread.Sleep(500);
            }
            int counter = 0;
            // A non-positive id means no lock has been obtained yet, so each pass with a
            // connection asks again, passing three seconds.
            while (m_started && lockId <= 0)
            {
                var connection = Connection;
                if (connection != null)
                {
                    lockId = connection.Lock(TimeSpan.FromSeconds(3));
                }
                else
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    counter++;
                    // Example: after 11 one-second waits without a connection, counter is 11 and
                    // this pass throws if Connection is still null, so the caller gives up after
                    // roughly 11 s.
                    if (counter > 10)
                    {
                        ThrowExceptionIfNotAlive();
                    }
                }
            }

            AtlasCltLog.Connection.TRACE("End: lockid=" + lockId.ToString());
            return lockId;
        }

        /// <summary>
        /// Errors are logged and swallowed; with no connection the call does nothing.
        /// </summary>
        public void Unlock(int a_lockId)
        {
            AtlasCltLog.Connection.TRACE("Start: Unlock");

            ExecuteIfIsAlive(() => Connection.Unlock(a_lockId), false);

            AtlasCltLog.Connection.TRACE("End: Unlock");
        }

        public ATUcSsoSessionStateFlags GetSessionFlags(int a_lockId)
        {
            AtlasCltLog.Connection.TRACE("Start: GetSessionFlags");

            var result = ExecuteIfIsAlive(() => Connection.GetSessionFlags(a_lockId));

            AtlasCltLog.Connection.TRACE("End: GetSessionFlags " + result.ToString());

            return result;
        }

        public ATAllowedConnectionMode GetConnectionAllowed()
        {
            AtlasCltLog.Connection.TRACE("Start. GetConnectionAllowed");

            ATAllowedConnectionMode result;
            // A cached mode is served without a round trip; otherwise the connection is asked,
            // which throws if it is unassigned, and its answer is cached.
            if (m_allowedConnectionMode != null)
            {
                result = (ATAllowedConnectionMode)m_allowedConnectionMode;
            }
            else
            {
                result = ExecuteIfIsAlive(() => Connection.GetConnectionAllowed());
                m_allowedConnectionMode = result;
            }

            AtlasCltLog.Connection.TRACE("End. GetConnectionAllowed" + result.ToString());

            return result;
        }

        public void SetConnectionAllowed(int a_lockId, ATAllowedConnectionMode a_allowConnection)
        {
            AtlasCltLog.Connection.TRACE("Start. SetConnectionAllowed");

            ExecuteIfIsAlive(() => Connection.SetConnectionAllowed(a_lockId, a_allowConnection));
            // Cleared so that the next read fetches the value just written instead of the old
            // cached one.
            m_allowedConnectionMode = null;

            AtlasCltLog.Connection.TRACE("End. SetConnectionAllowed");
        }

        /// <summary>
        /// Stores the state immediately but sends it later via m_queue. The queued action reads the
        /// fields when it runs, so it sends the newest state and user name, together with the error
        /// text passed to this particular call.
        /// </summary>
        public void SetConnectionState(
            ATConnectionState a_connectionState,
            string a_connectedUsername,
            string a_errorDescription)
        {
            m_connectionState = a_connectionState;
            m_connectedUsername = a_connectedUsername;
            m_queue.EnqueueAction(() =>
            {
                AtlasCltLog.Connection.TRACE("Start. ConnectionState: " + a_connectionState.ToString()
                    + " ConnectedUsername " + a_connectedUsername);

                // Failures are only logged, and with no connection the push is dropped.
                ExecuteIfIsAlive(
                    () => Connection.SetConnectionState(m_connectionState, m_connectedUsername, GetClientName(), a_errorDescription), 
                    false);
            });
        }

        public long GetTimeOfLastConnectionTryInSeconds(int a_lockId)
        {
            AtlasCltLog.Connection.TRACE("Start: GetTimeOfLastConnectionTryInSeconds");

            var result = ExecuteIfIsAlive(() => Connection.GetTimeOfLastConnectionTryInSeconds(a_lockId));

            AtlasCltLog.Connection.TRACE("End: GetTimeOfLastConnectionTryInSeconds");
            return result;
        }

        public void SetConnectionTryTime(int a_lockId)
        {
            AtlasCltLog.Connection.TRACE("Start: SetConnectionTryTime");

            ExecuteIfIsAlive(() => Connection.SetConnectionTryTime(a_lockId), false);

            AtlasCltLog.Connection.TRACE("End: SetConnectionTryTime");
        }

        public void Deinitialize()
        {
            AtlasCltLog.Connection.TRACE("Start: Deinitialize");

            lock (m_sync)
            {
                // Cleared first so that a Lock loop in progress stops retrying.
                m_started = false;

                ExecuteIfIsAlive(() => Connection.Deinitialize(), false);

            }
            AtlasCltLog.Connection.TRACE("End: Deinitialize");
        }

        /// <summary>
        /// Returns false instead of throwing when no connection is assigned or when the
        /// connection's own check fails.
        /// </summary>
        public bool IsConnectionAlive()
        {
            AtlasCltLog.Connection.TRACE("Start.");

            if (!IsAlive())
            {
                return false;
            }

            try
            {
                return ExecuteIfIsAlive(() => Connection.IsConnectionAlive());
            }
            catch
            {
                return false;
            }
        }

        public void SwitchToOnlineOrOfflineMode(bool a_isOnline)
        {
            AtlasCltLog.Connection.TRACE("Start. SwitchToOnlineOrOfflineMode");

            // With no connection this does nothing; errors from the call propagate to the caller.
            ExecuteIfIsAlive(() => Connection.SwitchToOnlineOrOfflineMode(a_isOnline));

            AtlasCltLog.Connection.TRACE("End. SwitchToOnlineOrOfflineMode");
        }

        public System.Collections.Generic.List<ATUcSingleSignOnMethodResult> ExecuteMethodOnAllClients(
            ATUcSingleSignOnMethodParam a_broadcastMessage)
        {
            AtlasCltLog.Connection.TRACE("Start. ExecuteMethodOnAllClients");

            var result = ExecuteIfIsAlive(() => Connection.ExecuteMethodOnAllClients(a_broadcastMessage));

            AtlasCltLog.Connection.TRACE("End. ExecuteMethodOnAllClients");
            return result;
        }

        public void ShowConnectionSettings()
        {
            Connection.ShowConnectionSettings();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called by the connection when the user changes the allowed mode. With a subscriber, the
        /// cache update and the event are deferred to m_callbackQueue; without one, the cache is
        /// cleared so the next read asks the connection. Exceptions are logged as warnings and are
        /// not passed back.
        /// </summary>
        void IATUcSingleSignOnCallbackContract.IsConnectionAllowedByUserChanged(ATAllowedConnectionMode a_connectionAllowedStateNew)
        {
            try
            {
                // Copied to a local so the queued action invokes the handler that was present when
                // the callback arrived.
                EventHandler<ATIsConnectionAllowedByUserChangedEventArgs> handler = ConnectionAllowedByUserChanged;

                if (handler != null)
                {
                    m_callbackQueue.EnqueueAction(() =>
                    {
                        try
                        {
                            m_allowedConnectionMode = a_connectionAllowedStateNew;
                            handler(this, new ATIsConnectionAllowedByUserChangedEventArgs
                            {
                                ConnectionAllowedStateNew = a_connectionAllowedStateNew
                            });
                        }
                        catch(Exception ex)
                        {
                            AtlasCltLog.Connection.WARNING(ex);
                        }
                    });
                }
                else
                {
                    m_allowedConnectionMode = null;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }
        
        /// <summary>
        /// Broadcast method calls from other clients are answered by the service built in the
        /// constructor.
        /// </summary>
        ATUcSingleSignOnMethodResult IATUcSingleSignOnCallbackContract.ExecuteMethod(ATUcSingleSignOnMethodParam a_broadcastMessage)
        {
            return UcSingleSignOnService.ExecuteClientMethod(a_broadcastMessage);
        }
        
        
        /// <summary>
        /// Void form: silently skips the action when there is no connection, and rethrows errors
        /// only if a_throwException is true.
        /// </summary>
        private void ExecuteIfIsAlive(Action a_action, bool a_throwException = true)
        {
            try
            {
                if (IsAlive())
                {
                    a_action();
                }
            }
            catch(Exception exc)
            {
                AtlasCltLog.Connection.TRACE(exc);
                if(a_throwException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Value form: it cannot skip, so it throws ATUcSingleSignOnNoConnection when there is no
        /// connection; every error is logged and rethrown.
        /// </summary>
        private T ExecuteIfIsAlive<T>(Func<T> a_func)
        {
            try
            {
                ThrowExceptionIfNotAlive();
                return a_func();
            }
            catch (Exception exc)
            {
                AtlasCltLog.Connection.TRACE(exc);
                throw;
            }
        }

        private void ThrowExceptionIfNotAlive()
        {
            if (!IsAlive())
            {
                throw new ATUcSingleSignOnNoConnection();
            }
        }

        /// <summary>
        /// "Alive" here means only that a connection object is assigned; IsConnectionAlive asks the
        /// connection itself.
        /// </summary>
        private bool IsAlive()
        {
            return Connection != null;
        }

        /// <summary>
        /// Reads the current process name once and caches it, and caches "&lt;unknown&gt;" if the
        /// read fails, so later calls never query the process again.
        /// </summary>
        private string GetClientName()
        {
            if (m_clientName == null)
            {
                try
                {
                    using (var processObserver = System.Diagnostics.Process.GetCurrentProcess())
                    {
                        m_clientName = processObserver.ProcessName;
                    }
                }
                catch
                {
                    m_clientName = "<unknown>";
                }
            }

            return m_clientName;
        }

        #endregion
    }
}
