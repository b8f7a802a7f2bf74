/*
 * Manages the lifetime of one VDServerSingleProcessConnector that reaches a separate process over
 * a WCF channel of type TContract, and builds it only when a channel is requested with process
 * start allowed. The configuration properties are copied into a connection info object in
 * InitConnection, so changes only take effect at the next connection build. Channel lookups first
 * try the existing connector, optionally checking liveness through IATIsAlive, and otherwise build
 * a new connector. Each failed build raises a retry counter that callers can compare using
 * AreMaxRetriesExceed. Access to the connector field goes through one reentrant lock that
 * subclasses can reach via Lock. Dispose tears the connector down once, after which the members
 * that check disposal return empty, false or default results.
 */
using System;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    /// <summary>
    /// Stellt eine Verbindung zu einer anderen eigenen Windows Process her, der mit den Named Pipe und WCF Implementierungen läuft.
    /// Aus Sicht der Binaries, welche die Named Pipe WCF Connection nutzen, handelt es sich um eine normale Binary mit welcher mittels WCF
    /// auf spezielle definierte Weise kommuniziert werden kann.
    /// Der VDServerConfigProcessConnector verwaltet die Connection.
    /// Ist keine Connection aufgebaut erfolgt der Start des  Windows Process erst wenn get channel aufgerufen wird. 
    /// Über die Aufrufparameter wird der Kommunikationsweg definiert.
    /// Das ist
    /// ProcessName, Name des genutzten Windows Prozesses
    /// Arguments, Kommandozeile, die dem Programmstart angefügt wird
    /// Über den SharedProcessId wird die Sharing Id definiert, welche die korrekte ProcessId identifiziert
    /// </summary>
    public class VDServerConfigProcessConnector<TContract> 
    {
        /// <summary>
        /// Class name used as the log class; GetLogClass returns it.
        /// </summary>
        public const string ProxyLogClass = "VDServerConfigProcessConnector";

        /// <summary>
        /// Checked by ATLogVerifier in the constructor and handed to each new single process
        /// connector.
        /// </summary>
        private readonly IATLog m_logger;
        /// <summary>
        /// Set once under m_lock by Dispose and never reset; members that read it without the lock
        /// check it again inside the lock where it matters.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Guards m_connector, the callback contract and disposal. Monitor locks are reentrant, so
        /// a method holding it can call others that lock again, as InitConnection does through
        /// CloseProcessConnectorSafe.
        /// </summary>
        private readonly object m_lock = new object();
        private string m_processName;
        private string m_processArguments;
        private string m_wcfAddressExtension;
        /// <summary>
        /// Callback object that GetChannel passes into InitConnection when it builds a new
        /// connector.
        /// </summary>
        private object m_callbackChannelContract;
        /// <summary>
        /// UTC time of the last channel request or successful state check.
        /// </summary>
        DateTime m_lastAccessTime = DateTime.UtcNow;
        private  int m_maxConnectionRetries;
        /// <summary>
        /// Current connection to the other process. It is null before the first build, after a
        /// failed build, after CloseChannel and after Dispose.
        /// </summary>
        private VDServerSingleProcessConnector<TContract> m_connector;
        /// <summary>
        /// Consecutive failed builds in GetChannel; a successful build resets it to zero.
        /// </summary>
        private int m_retries = 0;

        /// <summary>
        /// Fixed to false in the constructor; it governs both event registration and UpdateLogging.
        /// </summary>
        private readonly bool m_isReportLogDataChangedSupported;

        public VDServerConfigProcessConnector(IATLog a_logger)
        {
            m_logger = ATLogVerifier.Verify(a_logger);
            m_isReportLogDataChangedSupported = false;
            // With false, no handler is attached, so the constructor does not wire up
            // onLogDataChanged.
            RegisterLogDataChangedEvent(m_isReportLogDataChangedSupported);
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The unlocked first check lets repeated Dispose calls return without waiting; the
            // check inside the lock decides between concurrent callers.
            if (m_disposed)
            {
                return;
            }
            lock(m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                // The flag is set before teardown, so members that check disposal under the lock
                // stop handing out the connector from this point.
                m_disposed = true;

                CloseSafe();
            }
        }

        /// <summary>
        /// VDServerConfigProcessConnector wird geschlossen und alle Resourcen werden im not thread safe modus geschlossen.
        /// </summary>
        protected void CloseSafe()
        {
            try
            {
                // Detaching is attempted even if nothing was attached; any exception is swallowed
                // so that the connector still gets disposed.
                unregisterLogDataChangedEvent();
            }
            catch
            {
            }

            CloseProcessConnectorSafe();
        }

        /// <summary>
        /// Closes ProcessConnector safe
        /// </summary>
        protected void CloseProcessConnectorSafe()
        {
            VDServerSingleProcessConnector<TContract> connector = null;

            // The field is swapped to null under the lock so no other thread can fetch the
            // connector being disposed. Dispose runs after this inner lock is released, but
            // callers that already hold m_lock keep it during Dispose.
            lock(m_lock)
            {
                connector = m_connector;
                m_connector = null;
            }

            try
            {
                if (connector!=null)
                {
                    connector.Dispose();
                }
            }
            catch (Exception a_exception)
            {
                // Dispose failures are only logged; the field stays null either way.
                Logger.WARNING(a_exception);
            }
        }

        /// <summary>
        /// Unlocked read; locked members call it while the lock already orders it against Dispose.
        /// </summary>
        public bool IsDisposed()
        {
            return m_disposed;
        }

        public bool IsDisposedSynchronized()
        {
            if (m_disposed)
            {
                return true;
            }

            lock (m_lock)
            {
                return m_disposed;
            }
        }

        /// <summary>
        /// Der Name des Windows Processes
        /// </summary>
        public string ProcessName
        {
            set
            {
                m_processName = value;
            }
            get
            {
                return m_processName;
            }
        }
        /// <summary>
        /// Die Kommandozeilenparamter für das Starten des Processes
        /// </summary>
        public string Arguments
        {
            get
            {
                return m_processArguments;
            }
            set
            {
                m_processArguments = value;
            }
        }
        /// <summary>
        /// Der SharedProcess Identifier, der den Process eindeutig identifiziert
        /// </summary>
        public string SharedProcessId
        {
            // Stored only; InitConnection does not copy it into the connection info.
            get;
            set;
        }
        /// <summary>
        /// Zusätzliche Adressenerweiterung die an den Namen des MessageProcess Host angehängt wird. Sie basiert meist auf einer session guid.
        /// </summary>
        public string WcfAddressExtension
        {
            set
            {
                m_wcfAddressExtension = value;
            }
            get
            {
                return m_wcfAddressExtension;
            }
        }
        /// <summary>
        /// Callback Channel Contract, welcher dem Server für Callbacks genutzt werden kann, die vom Server aufgerufen werden sollen.
        /// </summary>
        public object CallbackChannelContract
        {
            set
            {
                lock (m_lock)
                {
                    // Once disposed, new callback objects are ignored; IsDisposedSynchronized
                    // takes the same lock again, which Monitor allows.
                    if (IsDisposedSynchronized())
                    {
                        return;
                    }
                    m_callbackChannelContract = value;
                }
            }
            get
            {
                lock(m_lock)
                {
                    return m_callbackChannelContract;
                }
            }
        }
        /// <summary>
        /// Die maximale Anzahl an Connection Versuchen
        /// </summary>
        public int MaxConnectionRetries
        {
            set
            {
                m_maxConnectionRetries = value;
            }
            get
            {
                return m_maxConnectionRetries;
            }
        }
        /// <summary>
        /// Die aktuelle Anzahl an Connection Versuchen, die nicht erfolgreich waren.
        /// </summary>
        public int ConnectionRetries
        {
            get
            {
                return m_retries;
            }
        }

        /// <summary>
        /// Prüft ob die Anzahl der Wiederholungen überschritten wurde
        /// </summary>
        /// <param name="a_maxRetries"></param>
        /// <returns></returns>
        public bool AreMaxRetriesExceed(int a_maxRetries)
        {
            // Strictly greater: with a_maxRetries 3, three failures give false and the fourth
            // gives true.
            if (m_retries > a_maxRetries)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Id des ServerProcess
        /// </summary>
        public string ConnectionId
        {
            // Empty both when disposed and when no connector exists, so the value alone does not
            // tell these cases apart.
            get
            {
                lock(m_lock)
                {
                    if (IsDisposed())
                    {
                        return string.Empty;
                    }

                    var connector = m_connector;
                    if (connector == null)
                    {
                        return string.Empty;
                    }
                    return connector.ConnectionId;
                }
            }
        }
        /// <summary>
        /// Prüft, ob eine Connection aufgebaut ist
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            lock(m_lock)
            {
                if (IsDisposed())
                {
                    return false;
                }
                if (m_connector == null)
                {
                    return false;
                }
                // Delegates to the connector's own check without a keep alive call; compare the
                // protected IsConnected(bool).
                return m_connector.IsConnected();
            }
        }

        /// <summary>
        /// Returns false after Dispose or without a connector; otherwise the caller's predicate
        /// decides. The predicate receives this instance while m_lock is held, so it may call other
        /// locking members. A null predicate, or one that throws, counts as valid.
        /// </summary>
        public bool IsValid(Func<VDServerConfigProcessConnector<TContract>, bool> a_evalFunc)
        {
            lock(m_lock)
            {
                if (IsDisposed())
                {
                    return false;
                }
                if (m_connector==null)
                {
                    return false;
                }

                var evalFunc = a_evalFunc;
                if (evalFunc == null)
                {
                    return true;
                }

                try
                {
                    return evalFunc(this);
                }
                catch
                {
                }

                return true;
            }
        }

        public CommunicationState GetCommunicationState()
        {
            if (IsDisposed())
            {
                return CommunicationState.Closed;
            }

            lock (m_lock)
            {
                // No connector means Closed, the same as after Dispose.
                return m_connector?.GetCommunicationState() ?? CommunicationState.Closed;
            }
        }
        /// <summary>
        /// Gibt einen Channel zurück und startet den Process falls notwendig. 
        /// </summary>
        /// <returns></returns>
        public TContract GetExistingChannel(bool a_openChannelIfNecessary)
        {
            // Uses 20 as the default retry count handed to the connector.
            return GetExistingChannel(a_openChannelIfNecessary, false, 20);
        }

        public TContract GetExistingChannel(bool a_openChannelIfNecessary, bool a_sendKeepAlive)
        {
            return GetExistingChannel(a_openChannelIfNecessary, a_sendKeepAlive, 20);
        }

        /// <summary>
        /// Never builds a connector or starts a process; it only asks the existing connector.
        /// Exceptions are logged as warnings and turned into default(TContract), so null means no
        /// connector, no channel or a failed liveness check.
        /// </summary>
        public TContract GetExistingChannel(bool a_openChannelIfNecessary, bool a_sendKeepAlive, int a_retries)
        {
            lock(m_lock)
            {
                if (IsDisposed())
                {
                    return default(TContract);
                }

                try
                {
                    return getExistingChannel(a_openChannelIfNecessary, a_sendKeepAlive, a_retries);
                }
                catch (Exception a_exception)
                {
                    Logger.WARNING(a_exception);
                }

                return default(TContract);
            }
        }

        /// <summary>
        /// Erstellt für den MessageProcessConnector eine Wcf Session. Zu ihr wird ein Callback Objekt angegeben, welches vom Server angefunden werden kann.
        /// Diese Funktion wird lokal genutzt, vom Client zur Initialisierung. 
        /// Wichtig: eine Connection muss im not thread safe Modus gestartet sein.
        /// </summary>
        /// <param name="a_callbackChannel"></param>
        /// <returns></returns>
        public VDWcfNamedPipeConnector<TContract> CreateWcfSession(Object a_callbackChannel)
        {
            // Quick unlocked exit, repeated under the lock because Dispose may run in between.
            if (IsDisposed())
            {
                return null;
            }

            lock (m_lock)
            {
                if (IsDisposed())
                {
                    return null;
                }
                // Null when no connector has been built yet.
                return m_connector?.CreateWcfSession(a_callbackChannel);
            }
        }

        /// <summary>
        /// Aktiviert die Proxy Verbindung
        /// </summary>
        /// <param name="a_createProcessIfNecessary"></param>
        public TContract ActivateChannel(bool a_createProcessIfNecessary, int a_retries)
        {
            // Read without the lock. When a connector exists, its GetChannel is called with the
            // fixed arguments true, true and 20; a_createProcessIfNecessary and a_retries only
            // matter when none exists yet.
            var connector = m_connector;
            if (connector!=null)
            {
                return connector.GetChannel(true, true, 20);
            }

            return GetChannel(a_createProcessIfNecessary, a_retries);
        }

        /// <summary>
        /// Deaktiviert die Proxy Verbindung und gibt Resourcen wieder frei
        /// </summary>
        public void DeactivateChannel()
        {
            // Disposes the connector but not this object; a later GetChannel with process start
            // allowed builds a new one.
            CloseChannel();
        }

        /// <summary>
        /// Hook that InitConnection calls after a new channel opens; the return value is not used
        /// there.
        /// </summary>
        public virtual bool InitializeChannel(TContract a_channel)
        {
            return true;
        }

        public (bool, TContract) CheckActiveState(bool tryCreateChannelIfNecessary)
        {
            // Discards the state output; the bool in the tuple is true only when a non-null
            // channel was obtained.
            return CheckActiveState(tryCreateChannelIfNecessary, out var _);
        }

        protected (bool, TContract) CheckActiveState(bool trycreateChannelIfNecessary, out CommunicationState cstate)
        {
            // True may build a connector and start the process through GetChannel; false only uses
            // the existing connector, with a keep alive check.
            if (trycreateChannelIfNecessary)
            {
                return checkStateCreateChannelIfNecessary(out cstate, out _);
            }
            else
            {
                return checkStateForExistingChannel(out cstate, out _);
            }
        }

        protected virtual bool OnCheckChannel(TContract a_channel)
        {
            return true;
        }

        /// <summary>
        /// Same as checkStateCreateChannelIfNecessary, but any exception is logged at ERROR level
        /// and the state stays Closed.
        /// </summary>
        private (bool, TContract) checkState(out CommunicationState a_newState, out Exception a_exception)
        {
            a_exception = null;
            a_newState = CommunicationState.Closed;
            try
            {
                return checkStateCreateChannelIfNecessary(out a_newState, out a_exception);
            }
            catch (Exception a_ex)
            {
                Logger.ERROR(a_ex);
            }

            return (false, default(TContract));
        }

        private (bool, TContract) checkStateCreateChannelIfNecessary(out CommunicationState a_newState, out Exception a_exception)
        {
            a_exception = null;
            a_newState = CommunicationState.Closed;
            try
            {
                // The value 20 is passed on, but GetChannel builds at most one new connector per
                // call.
                var channel = GetChannel(a_startProcessIfNecessary: true, a_retries: 20);
                if (channel != null)
                {
                    a_newState = CommunicationState.Opened;
                    updateLastAccess();
                    return (true, channel);
                }
            }
            catch
            {
            }

            // Exceptions end here without logging, unlike checkStateForExistingChannel.
            return (false, default(TContract));
        }

        private (bool, TContract) checkStateForExistingChannel(out CommunicationState a_newState, out Exception a_exception)
        {
            a_exception = null;
            a_newState = CommunicationState.Closed;
            try
            {
                // Keep alive is requested, so a channel that implements IATIsAlive and reports a
                // dead connection yields false.
                var channel = getExistingChannelSynced(a_openChannelIfNecessary: true, a_trySendKeepAlive: true);
                if (channel != null)
                {
                    a_newState = CommunicationState.Opened;
                    updateLastAccess();
                    return (true, channel);
                }
            }
            catch (Exception a_ex)
            {
                Logger.ERROR(a_ex);
            }

            return (false, default(TContract));
        }

        private void updateLastAccess()
        {
            m_lastAccessTime = DateTime.UtcNow;
        }

        #region private functions

        /// <summary>
        /// Gibt einen Channel zurück und startet den Process falls notwendig. 
        /// </summary>
        /// <returns></returns>
        protected TContract GetChannel(bool a_startProcessIfNecessary, int a_retries)
        {
            // Lookup, build and retry update all happen under the lock, so concurrent callers
            // cannot build two connectors.
            lock(m_lock)
            {
                TContract channel = default(TContract);
                try
                {
                    // The access time is recorded even when no channel results.
                    updateLastAccess();
                    // An existing channel is used only if it passes the keep alive check, when it
                    // implements IATIsAlive.
                    channel = getExistingChannel(true, true);
                    if (channel != null)
                    {
                        return channel;
                    }
                    if (!a_startProcessIfNecessary)
                    {
                        return default(TContract);
                    }
                    // Rebuilds from scratch: InitConnection disposes any existing connector,
                    // including one whose channel just failed the check. Its return value is
                    // ignored and the channel is looked up again below.
                    InitConnection(CallbackChannelContract);
                    // Example: the first call with no connector builds one; if this lookup fails,
                    // m_retries goes from 0 to 1 and default is returned, and the next success
                    // resets it to 0.
                    channel = getExistingChannel(false, true);
                    if (channel == null)
                    {
                        m_retries++;
                        return default(TContract);
                    }
                    else
                    {
                        m_retries = 0;
                    }
                }
                catch (Exception a_exception)
                {
                    // Exceptions come from the build step while channel is still unset, so the
                    // method returns default and m_retries stays unchanged.
                    Logger.WARNING(a_exception);
                }
                return channel;
            }
        }

        /// <summary>
        /// Erstellt eine Connection zu einem anderen Prozess.
        /// Hierfür werden die Verbindungsparameter und die Kommunikationskanäle angegeben
        /// </summary>
        /// <param name="a_callbackObject"></param>
        /// <returns></returns>
        protected TContract InitConnection(object a_callbackObject)
        {
            Logger.TRACE(() => { return "InitConnection. Start"; });
            TContract channel;
            lock(m_lock)
            {
                Logger.TRACE(() => { return "InitConnection. Start creating connection..."; });
                // Only these four values are copied; later property changes do not affect the
                // running connector.
                var connectionInfo = new VDSingleProcessConnectionInfo<TContract>()
                {
                    ProcessName = ProcessName,
                    Arguments = Arguments,
                    CallbackChannelContract = a_callbackObject,
                    WcfAddressExtension = WcfAddressExtension
                };

                // The old connector is disposed before the new one is created; because m_lock is
                // held, the nested lock in CloseProcessConnectorSafe reenters.
                CloseProcessConnectorSafe();
                var connector = new VDServerSingleProcessConnector<TContract>(Logger, connectionInfo);
                // The new connector replaces the field before the channel is opened. Any earlier
                // connector has been removed and disposed just above.
                m_connector = connector;

                Logger.TRACE(() => { return "InitConnection()  try opening channel..."; });
                channel = connector.GetChannel(true);

                if (channel == null)
                {
                    // A failed open disposes the new connector and clears the field, so this path
                    // never leaves m_connector holding a connector without a channel.
                    CloseProcessConnectorSafe();
                    Logger.WARNING("try opening channel failed!");
                    return default(TContract);
                }
                InitializeChannel(channel);
                Logger.TRACE(() => { return "InitConnection. StartSessionTimeoutTimer..."; });
            }

            Logger.TRACE(() => { return "InitConnection. End"; });

            return channel;
        }

        /// <summary>
        /// Schließt den Channel
        /// </summary>
        protected void CloseChannel()
        {
            lock (m_lock)
            {
                CloseProcessConnectorSafe();
            }
        }

        /// <summary>
        /// Locked wrapper for callers that do not already hold m_lock.
        /// </summary>
        protected bool IsConnectedSynced(bool a_trySendKeepAlive)
        {
            lock (m_lock)
            {
                return IsConnected(a_trySendKeepAlive);
            }
        }

        /// <summary>
        /// Unlike getExistingChannel, a channel without IATIsAlive counts as not connected when a
        /// keep alive check is requested. Any exception also counts as not connected.
        /// </summary>
        protected bool IsConnected(bool a_trySendKeepAlive)
        {
            var connector = m_connector;
            if (connector == null)
            {
                return false;
            }

            try
            {
                TContract t = connector.GetExistingChannel(true);
                if (t == null)
                {
                    return false;
                }

                if (!a_trySendKeepAlive)
                {
                    return true;
                }
                if (!(t is IATIsAlive isAlive))
                {
                    return false;
                }

                if (isAlive.IsConnectionAlive())
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Uses connector.GetChannel rather than GetExistingChannel; as in IsConnected, a channel
        /// without IATIsAlive yields default under a keep alive check.
        /// </summary>
        private TContract getChannel(bool a_trySendKeepAlive)
        {
            var connector = m_connector;
            if (connector == null)
            {
                return default(TContract);
            }

            try
            {
                TContract t = connector.GetChannel(true);
                if (t == null)
                {
                    return default(TContract);
                }
                if (!a_trySendKeepAlive)
                {
                    return t;
                }

                var tAlive = t as IATIsAlive;
                if (tAlive == null)
                {
                    return default(TContract);
                }
                if (tAlive.IsConnectionAlive())
                {
                    return t;
                }
            }
            catch (Exception)
            {
            }

            return default(TContract);
        }

        private TContract getExistingChannel(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
        {
            return getExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive, 20);
        }

        /// <summary>
        /// The connector is always asked with true, whatever a_openChannelIfNecessary is, and
        /// a_retries goes to it unchanged. A channel without IATIsAlive is returned without a
        /// liveness check, and exceptions give default.
        /// </summary>
        private TContract getExistingChannel(bool a_openChannelIfNecessary, bool a_trySendKeepAlive, int a_retries)
        {
            var connector = m_connector;
            if (connector == null)
            {
                return default(TContract);
            }

            try
            {
                TContract t = connector.GetExistingChannel(true, a_retries);
                if (t == null)
                {
                    return default(TContract);
                }

                if (!a_trySendKeepAlive)
                {
                    return t;
                }
                if (!(t is IATIsAlive tisAlive))
                {
                    // do not check again
                    return t;
                }

                if (tisAlive.IsConnectionAlive())
                    return t;
            }
            catch (Exception)
            {
            }

            return default(TContract);
        }

        /// <summary>
        /// Locked wrapper used by checkStateForExistingChannel.
        /// </summary>
        private TContract getExistingChannelSynced(bool a_openChannelIfNecessary, bool a_trySendKeepAlive)
        {
            lock (m_lock)
            {
                return getExistingChannel(a_openChannelIfNecessary, a_trySendKeepAlive);
            }
        }

        /// <summary>
        /// Subscribes only when the flag is true and the logger offers
        /// IATLoggingSupportChangedEvent; failures are swallowed.
        /// </summary>
        protected void RegisterLogDataChangedEvent(bool a_isReportLogDataChangedSupported)
        {
            try
            {
                if (a_isReportLogDataChangedSupported)
                {
                    if (m_logger is IATLoggingSupportChangedEvent suppoerChangedEvent)
                    {
                        suppoerChangedEvent.LogDataChanged += onLogDataChanged;
                    }
                }
            }
            catch 
            {
            }
        }

        #endregion

        private void unregisterLogDataChangedEvent()
        {
            try
            {
                if (Logger is IATLoggingSupportChangedEvent suppoerChangedEvent)
                {
                    suppoerChangedEvent.LogDataChanged -= onLogDataChanged;
                }
            }
            catch
            {
            }
        }

        #region wpflogging

        /// <summary>
        /// Event handler; errors from the update are logged as warnings through the same logger.
        /// </summary>
        private void onLogDataChanged(object a_sender, EventArgs a_args)
        {
            var log = m_logger;
            if (log == null)
            {
                return;
            }
            try
            {
                updateLogging();
            }
            catch (Exception a_exception)
            {
                log?.WARNING(a_exception);
            }
        }


        void updateLogging()
        {
            UpdateLogging(Logger);
        }

        /// <summary>
        /// Pushes the logger's settings to the other process only when the flag is set, the logger
        /// implements IATLoggingEx and the channel implements IATReportLogDataChanged. GetChannel
        /// is called without process start, so this never starts the process but can still reuse an
        /// existing connector.
        /// </summary>
        public void UpdateLogging(IATLog a_logger)
        {
            if (IsDisposed())
            {
                return;
            }
            if (!(a_logger is IATLoggingEx loggingEx))
            {
                return;
            }

            try
            {
                if (m_isReportLogDataChangedSupported)
                {
                    if (GetChannel(a_startProcessIfNecessary: false, a_retries: 10) is IATReportLogDataChanged logDataChanged)
                    {
                        logDataChanged.UpdateLogging(new ATLoggingTransferData(loggingEx, (IATLoggingEx)null));
                    }
                }
            }
            catch (Exception a_exception)
            {
                loggingEx?.WARNING(a_exception);
            }
        }

        /// <summary>
        /// True when the interfaces implemented by TContract include IATReportLogDataChanged.
        /// FindInterfaces lists the interfaces of the type, so if TContract is that interface
        /// itself, it is not among them.
        /// </summary>
        private static bool isReportLogDataChangedSupported()
        {
            var l_interface =
                typeof(TContract)
                .FindInterfaces((a_type, a_criteria) => { return a_type == typeof(IATReportLogDataChanged); }, null)
                .Any();

            return l_interface;
        }
        #endregion

        protected string GetLogClass()
        {
            return ProxyLogClass;
        }
        protected IATLog Logger
        {
            get
            {
                return m_logger;
            }
        }

        /// <summary>
        /// Exposes m_lock so subclasses can join the same lock when they touch shared state.
        /// </summary>
        protected object Lock
        {
            get
            {
                return m_lock;
            }
        }

    }
}
