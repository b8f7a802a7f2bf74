/*
 * Wraps another client connector, forwards most members to it, and adds automatic reconnection on
 * top. Open, Close, CloseAndReconnectLater, the wrapped connector's state events and the network
 * and power events all end in TryToConnect or StartReconnectTimerIfRequired, and these share a
 * single one-shot timer whose Elapsed handler calls TryToConnect again. A retry counter picks a
 * fast four-second interval or a longer configured one. With traffic shaping inspection, the
 * connector waits the server-given time and reports ConnectionPending meanwhile. Open must run
 * first, because m_isStarted gates every automatic reconnect, and m_sync guards the timer and the
 * state fields.
 */
using System;
using System.IdentityModel;
using System.Threading;
using CALBEREL.Atlas.Log;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Win32;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.DataTransfer;



namespace CALBEREL.Atlas.Connection
{
    #region o.g.

    /// <summary>
    /// Steuert das Neuverbinden, wenn die Verbindung nicht zustande kommt
    /// bzw abbricht.
    /// </summary>
    /// <remarks>Siehe auch ProxyReuseConnectionHandler.</remarks>
    internal class ATClientConnectorConnectionControlDecorator : IATClientConnector, IATClientDataTransferManagerSupport
    {
        #endregion



        #region types

        /// <summary>
        /// Bit flags that are combined; each is tested with HasFlag in the reconnect, traffic
        /// shaping and network listening code below.
        /// </summary>
        [Flags]
        public enum ReconnectOptions
        {
            None = 0,
            /// <summary>
            /// When set, a stored authentication failure in m_lastException makes
            /// IsReconnectRequired return false, so a wrong login is not retried.
            /// </summary>
            OnlyIfNoAuthenticationErrorOccured = 0x01,
            /// <summary>
            /// Only takes effect together with TryToReconnect; StartListenNetworkState and
            /// StopListenNetworkState test both flags.
            /// </summary>
            WithNetworkStateChange = 0x02,
            /// <summary>
            /// Makes CheckConnection ask the traffic shaping indicator for a wait time before it
            /// opens the wrapped connector.
            /// </summary>
            InspectTrafficShaping = 0x04,
            /// <summary>
            /// Makes TryToConnect and the NotConnected state event arm the reconnect timer.
            /// </summary>
            TryToReconnect = 0x08,
        }

        #endregion



        #region consts

        /// <summary>
        /// Once the retry counter reaches this value, the timer uses the slow interval instead of
        /// FastConnectionRetriesTimesInSeconds.
        /// </summary>
        public const int CountOfFastConnectionRetries = 20;
        /// <summary>
        /// Timer interval in seconds while the retry counter is below CountOfFastConnectionRetries.
        /// </summary>
        public const int FastConnectionRetriesTimesInSeconds = 4;
        /// <summary>
        /// Upper cap and start value of the retry counter. Because the counter starts here, fast
        /// retries only happen after StartFastConnectionRetries has reset it to zero.
        /// </summary>
        public const int FastConnectionRetriesMax = 999;

        #endregion consts



        #region fields

        /// <summary>
        /// Guards the timer, m_isStarted, the traffic shaping flag and the throttling fields.
        /// Public entry points and timer callbacks all take it.
        /// </summary>
        private readonly object m_sync = new object();

        /// <summary>
        /// The wrapped connector. It is never null, since the constructor rejects null, and Dispose
        /// disposes it, so this decorator owns it.
        /// </summary>
        private readonly IATClientConnector m_decoratedConnector = null;
        private readonly object m_syncNetworkChange = new object();
        /// <summary>
        /// Created lazily by StartReconnectTimerIfRequired with AutoReset off, so each Start gives
        /// one attempt and TryToConnect must re-arm it.
        /// </summary>
        private System.Timers.Timer m_reconnectTimer = null;
        /// <summary>
        /// Set by Open and cleared by Close; while false, IsReconnectRequired only returns true
        /// during a traffic shaping wait.
        /// </summary>
        private bool m_isStarted = false;
        /// <summary>
        /// Last non-success exception taken from a state event; checked for an authentication
        /// failure in IsReconnectRequired and reset by Open.
        /// </summary>
        private Exception m_lastException = null;
        private readonly ATConnectionInformationServiceClientCache m_serverInfoCache = null;
        /// <summary>
        /// True while a traffic shaping wait is pending; it makes ConnectionState report
        /// ConnectionPending and IsReconnectRequired return true.
        /// </summary>
        private bool m_waitingCausedByTrafficShaping = false;
        private ATNetworkChange m_networkChange = null;
        /// <summary>
        /// Counts non-Connected state events, capped at FastConnectionRetriesMax and reset to that
        /// cap on Connected, or to 0 by a network or power event.
        /// </summary>
        private int m_unsuccessfullConnectionRetries = FastConnectionRetriesMax;
        /// <summary>
        /// Result of the last real attempt in CheckConnection, returned again while calls come
        /// within five seconds of m_lastReconnectTime.
        /// </summary>
        private OpenConnectionResult m_lastResult = null;
        /// <summary>
        /// Time of the last check in CheckConnection; set back to MinValue after a successful
        /// connect so the next check is not throttled.
        /// </summary>
        private DateTime m_lastReconnectTime = DateTime.MinValue;

        #endregion fields


        #region Properties

        public IATServiceBaseContract Connection
        {
            get { return m_decoratedConnector.Connection; }
        }

        public string UcUsername
        {
            get
            {
                return m_decoratedConnector.UcUsername;
            }
        }

        public ATServerAddressData ServerInfo
        {
            get { return m_decoratedConnector.ServerInfo; }
        }

        /// <summary>
        /// During a traffic shaping wait the wrapped connector is usually NotConnected, but callers
        /// see ConnectionPending instead.
        /// </summary>
        public ATConnectionState ConnectionState
        {
            get
            {
                if (m_waitingCausedByTrafficShaping)
                {
                    return ATConnectionState.ConnectionPending;
                }
                return m_decoratedConnector.ConnectionState;
            }
        }

        public ATClientUserInfo LoggedInUserInfo
        {
            get
            {
                return m_decoratedConnector.LoggedInUserInfo;
            }
        }

        /// <summary>
        /// Adds IsAutoReconnectLater to the wrapped flags while the timer is enabled, read under
        /// m_sync so it matches the timer state.
        /// </summary>
        public ATClientConnectorInfoFlags ConnectorInfo
        {
            get
            {
                lock (m_sync)
                {
                    ATClientConnectorInfoFlags connectorInfo = m_decoratedConnector.ConnectorInfo;

                    bool reconnectTimerRunning = (m_reconnectTimer != null && m_reconnectTimer.Enabled);
                    if (reconnectTimerRunning)
                    {
                        connectorInfo |= ATClientConnectorInfoFlags.IsAutoReconnectLater;
                    }

                    return connectorInfo;
                }
            }
        }

        public bool? WasConnectedBeforeOnThisMachine
        {
            get { return m_decoratedConnector.WasConnectedBeforeOnThisMachine; }
        }

        public ATClientVersionInfo ClientVersion
        {
            get { return m_decoratedConnector.ClientVersion; }
        }

        /// <summary>
        /// Fixed at construction; every reconnect path reads it.
        /// </summary>
        public ReconnectOptions ReconnectOption { get; private set; }

        #endregion Properties



        #region ctor

        /// <summary>
        /// The server info cache is not null-checked; it is used for the traffic shaping lookup and
        /// is told to close its connections on every Connected event.
        /// </summary>
        public ATClientConnectorConnectionControlDecorator(IATClientConnector a_connector, ReconnectOptions a_reconnectOptions,
            ATConnectionInformationServiceClientCache a_serverInfoCache)
        {
            if (a_connector == null)
            {
                throw new ArgumentNullException("a_connector");
            }

            this.m_decoratedConnector = a_connector;
            this.m_serverInfoCache = a_serverInfoCache;
            // Subscribes so that every state change of the wrapped connector feeds the retry
            // counter and the last exception, and is re-raised by this decorator.
            this.m_decoratedConnector.ConnectionStateChanged += DecoratedConnectorOnConnectionStateChanged;
            this.ReconnectOption = a_reconnectOptions;
        }

        #endregion ctor



        #region IATClientConnector

        /// <summary>
        /// Resets the traffic shaping wait and the last exception before the first attempt, so an
        /// old authentication failure does not block this Open. It passes true so a fast-open
        /// connector skips its own retry delay.
        /// </summary>
        public OpenConnectionResult Open()
        {
            lock (this.m_sync)
            {
                this.m_isStarted = true;
                this.m_waitingCausedByTrafficShaping = false;
                this.ClearLastException();
                this.StopReconnectTimer();
                // Subscribing is repeated on each Open; StartListenNetworkState removes the
                // handlers first, so they are not added twice.
                this.StartListenNetworkState();
                return this.TryToConnect(true);
            }
        }

        /// <summary>
        /// Unlike Close, this keeps m_isStarted true, so the timer armed in finally still sees a
        /// reconnect as required after the connection closes.
        /// </summary>
        public void CloseAndReconnectLater(string a_disconnectReason, bool a_sendDeinitializeToServer,
            int a_reconnectTimeInSeconds)
        {
            lock (this.m_sync)
            {
                try
                {
                    this.StopReconnectTimer();

                    if (this.m_decoratedConnector != null &&
                        this.m_decoratedConnector.ConnectionState == ATConnectionState.Connected)
                    {
                        this.m_decoratedConnector.Close(a_disconnectReason, a_sendDeinitializeToServer);
                    }
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.WARNING(ex);
                }
                finally
                {
                    // Runs even if closing threw; the interval comes from the retry counter, and
                    // no timer starts unless IsReconnectRequired holds.
                    this.StartReconnectTimerIfRequired();
                }
            }
        }

        /// <summary>
        /// Clearing m_isStarted and the traffic shaping flag makes IsReconnectRequired false, so
        /// later timer ticks or network events do not reopen the connection.
        /// </summary>
        public void Close(string a_disconnectReason = "", bool a_sendDeinitializeToServer = true)
        {
            lock (this.m_sync)
            {
                try
                {
                    this.m_isStarted = false;
                    this.m_waitingCausedByTrafficShaping = false;
                    this.StopReconnectTimer();

                    if (this.m_decoratedConnector != null &&
                        this.m_decoratedConnector.ConnectionState == ATConnectionState.Connected)
                    {
                        this.m_decoratedConnector.Close(a_disconnectReason, a_sendDeinitializeToServer);
                    }
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.WARNING(ex);
                }
            }
        }

        public void SwitchToOnlineOrOffline(bool a_isConnectionAllowed)
        {
            m_decoratedConnector.SwitchToOnlineOrOffline(a_isConnectionAllowed);
        }

        public bool IsOnlineMode
        {
            get
            {
                return m_decoratedConnector.IsOnlineMode;
            }
        }

        public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged;

        #endregion IATClientConnector



        #region IDisposable

        /// <summary>
        /// Takes no lock and swallows every exception; the timer is stopped before the network
        /// listener and the wrapped connector are disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                System.Timers.Timer reconnectTimer = m_reconnectTimer;
                if (reconnectTimer != null)
                {
                    reconnectTimer.Stop();
                    reconnectTimer.Dispose();
                    m_reconnectTimer = null;
                }

                this.StopListenNetworkState();
                ATCSServices.SafeDispose(this.m_networkChange);
                ATCSServices.SafeDispose(this.m_decoratedConnector);
            }
            catch (Exception)
            {
            }
        }

        #endregion IDisposable



        #region implementation ReconnectOption.TryToReconnect

        /// <summary>
        /// Runs one attempt and then re-arms the timer for the next one. Open calls it with true;
        /// the timer calls it with false. The returned State is always overwritten with this
        /// decorator's ConnectionState.
        /// </summary>
        private OpenConnectionResult TryToConnect(bool a_ignoreWaitTimeBetweenConnectionRetries)
        {
            lock (m_sync)
            {
                OpenConnectionResult ret = null;
                TimeSpan trafficShapingWaitTime = TimeSpan.Zero;

                // Stops a pending tick, so the timer's Enabled check below can start it again with
                // a fresh interval.
                StopReconnectTimer();

                try
                {
                    AtlasCltLog.Connection.TRACE("Start");
                    ret = CheckConnection(a_ignoreWaitTimeBetweenConnectionRetries, out trafficShapingWaitTime);
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.WARNING(ex);

                    try
                    {
                        if (m_decoratedConnector != null)
                        {
                            m_decoratedConnector.Close(ex.Message, false);
                        }
                    }
                    catch (Exception)
                    {
                        AtlasCltLog.Connection.WARNING(ex);
                    }

                    // On failure, the wrapped connector is closed without notifying the server,
                    // and a generic error result is built. The finally block below still runs
                    // before this value is returned.
                    return new OpenConnectionResult(this.m_decoratedConnector.ConnectionState,
                        new ATConnectionException("_Unbekannter Fehler"), this.IsReconnectRequired(), false);
                }
                finally
                {
                    // A zero wait means no traffic shaping delay, so the normal retry interval
                    // applies. With a counter of 21 or more, the configured interval is used
                    // directly; at 20 or below, the parameterless overload decides.
                    if (trafficShapingWaitTime == TimeSpan.Zero)
                    {
                        AtlasCltLog.Common.TRACE("trafficShapingWaitTime == TimeSpan.Zero: true");
                        m_waitingCausedByTrafficShaping = false;

                        if (ReconnectOption.HasFlag(ReconnectOptions.TryToReconnect))
                        {
                            AtlasCltLog.Common.TRACE("ReconnectOption.HasFlag(ReconnectOptions.TryToReconnect): true");

                            if (this.m_unsuccessfullConnectionRetries > CountOfFastConnectionRetries)
                            {
                                trafficShapingWaitTime = ATClientConnectionConfiguration.GetReconnectTimeIntervall();
                                this.StartReconnectTimerIfRequired(trafficShapingWaitTime);
                            }
                            else
                            {
                                this.StartReconnectTimerIfRequired();
                            }
                        }
                    }
                    else
                    {
                        AtlasCltLog.Common.TRACE("Warte aufgrund von Traffic Shaping: " + trafficShapingWaitTime.ToString());
                        // The event is raised only on the change into waiting, and off-thread,
                        // because m_sync is held here. The timer is armed whether or not
                        // TryToReconnect is set.
                        if (!m_waitingCausedByTrafficShaping)
                        {
                            m_waitingCausedByTrafficShaping = true;
                            this.RaiseConnectionStateChangedAsync(new ATConnectionStateChangedEventArgs(this.ConnectionState, null, true, false, true));
                        }
                        this.StartReconnectTimerIfRequired(trafficShapingWaitTime);
                    }
                }

                // A null result happens when CheckConnection returned a throttled m_lastResult
                // that no real attempt had set yet.
                if (ret == null)
                {
                    return new OpenConnectionResult(this.ConnectionState,
                        new ATConnectionException("_Unbekannter Fehler"), this.IsReconnectRequired(), false);
                }

                // Replaces the wrapped state with ConnectionPending during a traffic shaping wait.
                ret.State = this.ConnectionState;
                return ret;
            }
        }

        /// <summary>
        /// Decides whether to open at all and returns the wait time through the out parameter. Zero
        /// means either proceed, or that no wait applies.
        /// </summary>
        private OpenConnectionResult CheckConnection(bool a_ignoreWaitTimeBetweenConnectionRetries, out TimeSpan a_minTimeToWaitForConnection)
        {
            a_minTimeToWaitForConnection = TimeSpan.Zero;

            // Throttle: a second call within five seconds, for example from the timer right after
            // a network event, returns the previous result without a new attempt.
            if (DateTime.UtcNow - this.m_lastReconnectTime < TimeSpan.FromSeconds(5))
            {
                return this.m_lastResult;
            }

            this.m_lastReconnectTime = DateTime.UtcNow;

            AtlasCltLog.Connection.TRACE("Überprüfe, ob ein Verbindungsaufbau erforderlich ist.");

            // Passes true so that a user's earlier reconnect cancellation does not stop an
            // explicit attempt. It is false when not started or not NotConnected.
            if (!this.IsReconnectRequired(true))
            {
                return new OpenConnectionResult(
                    this.m_decoratedConnector.ConnectionState,
                    new ATConnectionException(ResX.Ids_ConnectionAlreadyConnectedObj, 1536),
                    false, false);
            }

            // A non-zero wait means the server does not accept a connection yet, so the result
            // carries no exception and TryToConnect arms the timer with that wait.
            if (this.ReconnectOption.HasFlag(ReconnectOptions.InspectTrafficShaping))
            {
                a_minTimeToWaitForConnection = this.GetTimeToConnectionAllowed();
                if (a_minTimeToWaitForConnection != TimeSpan.Zero)
                {
                    // Verbindungsaufbau wegen Traffic Shaping nicht erforderlich.
                    return new OpenConnectionResult(this.m_decoratedConnector.ConnectionState, null, false, false);
                }
            }

            // An dieser Stelle muss ggf. ein neuer Verbindungsaufbau begonnen weden.
            OpenConnectionResult ret;
            // The fast open, which skips the wrapped connector's own retry delay, is used only
            // when asked for and only if the wrapped connector supports it.
            if (a_ignoreWaitTimeBetweenConnectionRetries && this.m_decoratedConnector is IATClientConnectorFastOpen)
            {
                ret = (m_decoratedConnector as IATClientConnectorFastOpen).OpenAndIgnoreWaitTimeBetweenRetries();
            }
            else
            {
                ret = m_decoratedConnector.Open();
            }

            // True only when the attempt left the connector NotConnected and a reconnect is still
            // required.
            ret.AutoReconnectLater = this.GetAutoReconnectFlagForEvent(ret.State);

            // Lets the next check after a successful connect run at once instead of waiting out
            // the five-second throttle.
            if (ret.State == ATConnectionState.Connected)
            {
                this.m_lastReconnectTime = DateTime.MinValue;
            }

            this.m_lastResult = ret;
            return ret;
        }

        /// <summary>
        /// Builds a new indicator for each call from the shared cache and the current server
        /// address, and discards the server live info it returns.
        /// </summary>
        private TimeSpan GetTimeToConnectionAllowed()
        {
            ATClientConnectorTrafficShapingIndicator trafficShapingIndicator = new ATClientConnectorTrafficShapingIndicator(m_serverInfoCache);
            ATServerLiveInfo serverLiveInfo;
            TimeSpan waitTime = trafficShapingIndicator.GetWaitForServerOnlineTimeSpan(this.ServerInfo, out serverLiveInfo);
            return waitTime;
        }

        /// <summary>
        /// Runs on whatever thread the wrapped connector raises its event on. It updates the
        /// counter and the last exception, re-raises the event and may arm the timer.
        /// </summary>
        private void DecoratedConnectorOnConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_ucConnectionStateChangedEventArgs)
        {
            // Example: after a resume the counter is 0; each non-Connected event adds 1, so the
            // 20th such event switches to the slow interval. A Connected event jumps back to 999.
            if (a_ucConnectionStateChangedEventArgs.State == ATConnectionState.Connected)
            {
                m_unsuccessfullConnectionRetries = FastConnectionRetriesMax;
            }
            else
            {
                m_unsuccessfullConnectionRetries++;

                if (m_unsuccessfullConnectionRetries > FastConnectionRetriesMax)
                {
                    m_unsuccessfullConnectionRetries = FastConnectionRetriesMax;
                }
            }

            AtlasCltLog.Connection.TRACE("New Connection State: {0}", new object[] { a_ucConnectionStateChangedEventArgs.ToString() });
            // Sets AutoReconnectLater on the clone rather than on the instance the wrapped
            // connector passed in.
            ATConnectionStateChangedEventArgs args = a_ucConnectionStateChangedEventArgs.Clone();
            this.SetLastException(args);

            args.AutoReconnectLater = this.GetAutoReconnectFlagForEvent(args.State);
            RaiseConnectionStateChanged(args);

            // The !Enabled check in the overload keeps an already running timer from being
            // restarted by this extra call.
            if (a_ucConnectionStateChangedEventArgs.State == ATConnectionState.NotConnected
                && this.ReconnectOption.HasFlag(ReconnectOptions.TryToReconnect))
            {
                this.StartReconnectTimerIfRequired();
            }
        }

        /// <summary>
        /// Picks the interval from the retry counter. From 20 upward, the wrapped connector's own
        /// wait time is used if it offers a non-zero one; otherwise the configured interval is
        /// used.
        /// </summary>
        private void StartReconnectTimerIfRequired()
        {
            TimeSpan trafficShapingWaitTime = TimeSpan.Zero;

            // Uses >= here, while TryToConnect's finally uses >; at exactly 20, TryToConnect
            // reaches this method and gets the slow interval from it.
            if (m_unsuccessfullConnectionRetries >= CountOfFastConnectionRetries)
            {
                IATClientConnectorGetReconnectWaitTime getReconnectWaitTime = m_decoratedConnector as IATClientConnectorGetReconnectWaitTime;
                if (getReconnectWaitTime != null)
                {
                    trafficShapingWaitTime = TimeSpan.FromSeconds(getReconnectWaitTime.WaitTimeBeforeReconnectInSeconds);
                }

                if (trafficShapingWaitTime == TimeSpan.Zero)
                {
                    trafficShapingWaitTime = ATClientConnectionConfiguration.GetReconnectTimeIntervall();
                }

                this.StartReconnectTimerIfRequired(trafficShapingWaitTime);
            }
            else
            {
                // Below 20, which only happens after StartFastConnectionRetries, the retries are
                // four seconds apart.
                this.StartReconnectTimerIfRequired(TimeSpan.FromSeconds(FastConnectionRetriesTimesInSeconds));
            }
        }

        /// <summary>
        /// Runs on a thread pool thread after the one-shot interval; TryToConnect takes m_sync and
        /// re-arms the timer for the following attempt.
        /// </summary>
        void m_reconnectTimer_Elapsed(object a_sender, ElapsedEventArgs a_e)
        {
            this.TryToConnect(false);
        }

        /// <summary>
        /// Starts the timer only if a reconnect is required and it is not already running, so a
        /// pending interval is never shortened or extended. Otherwise it stops the timer.
        /// </summary>
        private void StartReconnectTimerIfRequired(TimeSpan a_waitTime)
        {
            lock (m_sync)
            {
                if (m_reconnectTimer == null)
                {
                    m_reconnectTimer = new System.Timers.Timer();
                    m_reconnectTimer.Elapsed += m_reconnectTimer_Elapsed;
                    // One tick per Start; without this, Elapsed would repeat at the interval on
                    // top of the re-arming in TryToConnect.
                    m_reconnectTimer.AutoReset = false;
                }

                if (this.IsReconnectRequired())
                {
                    // Reconnect erforderlich.
                    if (!m_reconnectTimer.Enabled)
                    {
                        AtlasCltLog.Common.TRACE("Reconnect ist erforderlich. Starte Reconnect-Timer.");
                        m_reconnectTimer.Interval = a_waitTime.TotalMilliseconds;
                        m_reconnectTimer.Start();
                    }
                }
                else
                {
                    // Reconnect nicht weiter erforderlich.
                    m_reconnectTimer.Enabled = false;

                    AtlasCltLog.Common.TRACE("Reconnect ist nicht erforderlich. Stoppe Reconnect-Timer.");

                    m_reconnectTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Keeps the timer object so it can be started again; only Dispose disposes it.
        /// </summary>
        private void StopReconnectTimer()
        {
            lock (this.m_sync)
            {
                if (m_reconnectTimer != null)
                {
                    m_reconnectTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Drives both the event flag and the result flag, so subscribers know whether the timer
        /// will try again.
        /// </summary>
        private bool GetAutoReconnectFlagForEvent(ATConnectionState a_connectionState)
        {
            return a_connectionState == ATConnectionState.NotConnected && this.IsReconnectRequired();
        }

        /// <summary>
        /// Decides whether any automatic attempt may run. A traffic shaping wait always counts as
        /// required; a stored authentication failure with OnlyIfNoAuthenticationErrorOccured never
        /// does. Otherwise it needs Open called, a NotConnected state, and no user cancellation
        /// unless the caller ignores that.
        /// </summary>
        private bool IsReconnectRequired(bool a_ignoreIsReconnectCancelByUser = false)
        {
            if (m_waitingCausedByTrafficShaping)
            {
                return true;
            }

            // This matches whenever ReconnectOption contains
            // OnlyIfNoAuthenticationErrorOccured, also when combined with other flags.
            if (this.m_lastException is ATClientConnectorAuthenticationFailedException
                && this.ReconnectOption.HasFlag(ReconnectOptions.OnlyIfNoAuthenticationErrorOccured))
            {
                return false;
            }

            // Read from the wrapped connector directly, not from this decorator's ConnectorInfo,
            // which would take m_sync and add the timer flag.
            bool isReconnectCanceledByUser = this.m_decoratedConnector.ConnectorInfo
                .HasFlag(ATClientConnectorInfoFlags.IsReconnectCanceledByUser);

            // Uses the decorator's ConnectionState, which is ConnectionPending during a wait; that
            // case has already returned true above.
            bool ret = this.m_isStarted && this.ConnectionState == ATConnectionState.NotConnected
                && (!isReconnectCanceledByUser || a_ignoreIsReconnectCancelByUser);

            return ret;
        }

        /// <summary>
        /// A Connected event clears the stored exception, so an old authentication failure no
        /// longer blocks reconnects.
        /// </summary>
        private void SetLastException(ATConnectionStateChangedEventArgs a_result)
        {
            this.m_lastException = a_result.State == ATConnectionState.Connected ? null : a_result.InternalException;
        }

        private void ClearLastException()
        {
            this.m_lastException = null;
        }

        #endregion implementation ReconnectOption.TryToReconnect



        #region implementation ReconnectOption.WithNetworkStateChange

        /// <summary>
        /// Watching is set up only when both WithNetworkStateChange and TryToReconnect are set; the
        /// watcher is created once and kept until Dispose.
        /// </summary>
        private void StartListenNetworkState()
        {
            if (this.ReconnectOption.HasFlag(ReconnectOptions.WithNetworkStateChange)
                && this.ReconnectOption.HasFlag(ReconnectOptions.TryToReconnect))
            {
                lock (m_syncNetworkChange)
                {
                    if (this.m_networkChange == null)
                    {
                        this.m_networkChange = new ATNetworkChange();
                    }
                }

                if (this.m_networkChange != null)
                {
                    // Removing before adding makes repeated Open calls leave exactly one
                    // subscription per event. Availability changes use the address handler.
                    this.m_networkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                    this.m_networkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAddressChanged;
                    this.m_networkChange.PowerModeChanged -= this.NetworkChange_PowerModeChanged;

                    this.m_networkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                    this.m_networkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAddressChanged;
                    this.m_networkChange.PowerModeChanged += this.NetworkChange_PowerModeChanged;
                }
            }
        }

        private void StopListenNetworkState()
        {
            if (this.ReconnectOption.HasFlag(ReconnectOptions.WithNetworkStateChange)
                && this.ReconnectOption.HasFlag(ReconnectOptions.TryToReconnect))
            {
                if (this.m_networkChange != null)
                {
                    this.m_networkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                    this.m_networkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAddressChanged;
                    this.m_networkChange.PowerModeChanged -= this.NetworkChange_PowerModeChanged;
                }
            }
        }

        /// <summary>
        /// Checks whether a reconnect is required before resetting the counter to fast retries,
        /// then makes an immediate attempt that skips the connector's retry delay.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object a_sender, EventArgs a_e)
        {
            AtlasCltLog.Connection.TRACE("System Networkstate changed. Try to reconnect...");

            Task.Run(() =>
            {
                // lagert den Aufruf auf einen neuen Task aus, damit der OS-Thread zurück ins OS kann
                if (IsReconnectRequired())
                {
                    StartFastConnectionRetries();
                    TryToConnect(true);
                }
            });
        }

        /// <summary>
        /// Only Resume and StatusChange trigger an attempt; here the counter is reset to fast
        /// retries before IsReconnectRequired is checked.
        /// </summary>
        private void NetworkChange_PowerModeChanged(object a_sender, PowerModeChangedEventArgs a_powerModeChangedEventArgs)
        {
            PowerModes powerModes = a_powerModeChangedEventArgs.Mode;

            if (powerModes == PowerModes.Resume || powerModes == PowerModes.StatusChange)
            {
                AtlasCltLog.Common.TRACE("PowerModeChanged: " + a_powerModeChangedEventArgs.Mode.ToString());
                Console.WriteLine(DateTime.Now.ToLongTimeString() + " NetworkChange_PowerModeChanged - PowerModeChanged: "
                    + a_powerModeChangedEventArgs.Mode.ToString());

                Task.Run(() =>
                {
                    // lagert den Aufruf auf einen neuen Task aus, damit der OS-Thread zurück ins OS kann
                    StartFastConnectionRetries();
                    if (IsReconnectRequired())
                    {
                        TryToConnect(true);
                    }
                });
            }
        }

        /// <summary>
        /// Zero puts the counter below CountOfFastConnectionRetries, so the next 20 non-Connected
        /// events keep the four-second interval.
        /// </summary>
        private void StartFastConnectionRetries()
        {
            this.m_unsuccessfullConnectionRetries = 0;
        }

        #endregion implementation ReconnectOption.WithNetworkStateChange



        #region ConnectionStateChanged

        /// <summary>
        /// Löst das Ereignis <see cref="ConnectionStateChanged"/> asynchron aus.
        /// </summary>
        /// <param name="a_ucConnectionStateChangedEventArgs">Event-Argument.</param>
        private System.Threading.Tasks.Task RaiseConnectionStateChangedAsync(ATConnectionStateChangedEventArgs a_ucConnectionStateChangedEventArgs)
        {
            // The returned task completes after the handlers have run on a pool thread;
            // TryToConnect ignores it, so m_sync is not held while handlers run.
            System.Threading.Tasks.TaskCompletionSource<bool> cs = new TaskCompletionSource<bool>();

            ThreadPool.QueueUserWorkItem((object a_state) =>
            {
                RaiseConnectionStateChanged(a_ucConnectionStateChangedEventArgs);
                cs.TrySetResult(true);
            });

            return cs.Task;
        }

        /// <summary>
        /// Löst das Ereignis <see cref="ConnectionStateChanged"/>.
        /// </summary>
        /// <param name="a_ucConnectionStateChangedEventArgs">Event-Argument.</param>
        private void RaiseConnectionStateChanged(ATConnectionStateChangedEventArgs a_ucConnectionStateChangedEventArgs)
        {
            try
            {
                // Closes the cache's connections on every Connected event. Exceptions from the
                // cache or from any subscriber are caught and only traced, so they never reach the
                // raising code.
                if (a_ucConnectionStateChangedEventArgs.State == ATConnectionState.Connected)
                {
                    m_serverInfoCache.CloseAllConnections();
                }

                if (this.ConnectionStateChanged != null)
                {
                    this.ConnectionStateChanged(this, a_ucConnectionStateChangedEventArgs);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }
        }

        #endregion ConnectionStateChanged

        #region IATClientDataTransferManagerSupport
        /// <summary>
        /// If the wrapped connector does not support data transfer, both outputs are null, and
        /// callers must handle that.
        /// </summary>
        public void GetConnectionData(out ATServerAddressData a_serverUri, out ATClientLoginData a_loginData)
        {
            var dataTransferManagerSupport = m_decoratedConnector as IATClientDataTransferManagerSupport;
            if (dataTransferManagerSupport != null)
            {
                dataTransferManagerSupport.GetConnectionData(out a_serverUri, out a_loginData);
            }
            else
            {
                a_serverUri = null;
                a_loginData = null;
            }
        }

        /// <summary>
        /// Forwarded unchanged to the wrapped connector.
        /// </summary>
        public void SetClientInfo(ATClientInfo a_clientInfo)
        {
            m_decoratedConnector.SetClientInfo(a_clientInfo);
        }
        #endregion



    }
}
