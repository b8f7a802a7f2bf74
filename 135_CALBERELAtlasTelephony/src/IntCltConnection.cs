/*
 * Connects a client to a telephony service through a duplex contract wrapper and keeps the virtual
 * lines that the service reports. Connect and reconnect both run Init, InitBeforeConnect,
 * GetConnectInfo and ConnectClt or ConnectSrv, then InitAfterConnect, which loads the lines and
 * reconnects the auxiliary event objects. Server callbacks enter through EventSink and
 * EvtOnTelephonyEvent, which either queue them for a background thread or dispatch them on the
 * calling thread. A three-value service state guarded by m_muxConnect decides whether a wrapper
 * OnConnected event triggers a reconnect. The class also caches dial-parameter objects by modify
 * time, handles access-code locking, and batches auxiliary server event registrations and data.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Resources;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;

using Unity;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.Telephony.Fmc;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// class of XPHONE server connection
    /// </summary>
    public class IntCltConnection : IATTConnection, IDisposable
    {
        /// <summary>
        /// Disconnected means there is no wrapper or the client asked to disconnect. OutOfService
        /// means the transport dropped, or ConnectAsync ran before the server was reachable, and
        /// the next wrapper OnConnected event reconnects. InService is set by InitAfterConnect and
        /// is the only state in which IsConnected can be true.
        /// </summary>
        private enum ServiceState
        {
            Disconnected,
            OutOfService,
            InService
        }
        /// <summary>
        /// Result type of access right checking
        /// </summary>
        public enum ACResult
        {
            /// <summary>
            /// no access
            /// </summary>
            ACFalse = 0,
            /// <summary>
            /// access granted
            /// </summary>
            ACTrue = 1,
            /// <summary>
            /// granted, dynamic right checking is enabled
            /// </summary>
            ACTrueWithDynamicRight = 2
        }

        /// <summary>
        /// </summary>
        protected ATContractWrapper<ITelephonyClient, ITelephonyClientCallback> m_service;
        /// <summary>
        /// </summary>
        protected int m_millisecondsEventCollectTime;
        /// <summary>
        /// </summary>
        protected ATGuid m_guid = ATGuid.EmptyGuid();

        /// <summary>
        /// Changed by Init, Deinit, InternalConnect, InitAfterConnect, InternalDisconnect and
        /// ConnectAsync. IsConnected, IsDisconnected and m_service_OnConnected read it to decide
        /// what the next step may do.
        /// </summary>
        private ServiceState m_serviceState = ServiceState.Disconnected;
        /// <summary>
        /// Guards creation and disposal of m_service, most state transitions, and the event-thread
        /// fields. Because EvtOnTelephonyEvent enqueues under this same lock, it cannot push into a
        /// queue while ReleaseEventThread is nulling it.
        /// </summary>
        private readonly object m_muxConnect = new object();

        /// <summary>
        /// The callback object handed to the wrapper. Each callback wraps its work in an empty
        /// catch, so an exception raised while handling a notification never reaches the wrapper
        /// that delivered it.
        /// </summary>
        private class EventSink : ITelephonyClientCallback
        {
            private readonly IntCltConnection m_root;
            //--------------------------------------
            //
            //--------------------------------------
            public EventSink(IntCltConnection a_root)
            {
                // Every callback goes back through this root connection to find the target virtual
                // line by guid.
                m_root = a_root;
            }

            #region Callback Interface ITelephonyClientCallback
            public void OnTelephonyEvent(TelephonyEventBase[] a_events)
            {
                try
                {
                    // The call goes through the root so that, when OneBackgroundThread is set, the
                    // batch is queued for the event thread instead of being handled on the
                    // callback thread.
                    m_root.EvtOnTelephonyEvent(a_events);
                }
                catch
                {
                }
            }
            //-----------------------------------
            //
            //-----------------------------------
            public void OnSoftphoneData(ATGuid a_guidVirtualLine, ATGuid a_guidLine, long a_eventId, ATTSoftphoneData a_data)
            {
                try
                {
                    // The lookup skips the access check. A guid that is not in the registry, for
                    // example one already removed, makes the notification a no-op.
                    IntVirtualLine virtualLine = m_root.Find(a_guidVirtualLine, false) as IntVirtualLine;
                    if (virtualLine != null)
                        virtualLine.FireOnSoftphoneData(a_guidLine, a_eventId, a_data);
                }
                catch
                {
                }
            }
            //-----------------------------------
            //
            //-----------------------------------
            public DateTime Ping()
            {
                // Returns the client's current UTC time and reads or changes no connection state.
                return DateTime.UtcNow;
            }
            //-----------------------------------
            public void OnFmcDeviceChanged(ATGuid a_guidVirtualLine, Tuple<ATTFmcDeviceTypes, bool> a_activeDevice)
            {
                try
                {
                    // This overload receives the active device as a tuple and converts it with
                    // ATTFmcDeviceSelection.Convert, then fires the same device-changed event as
                    // the overload below.
                    IntVirtualLine virtualLine = m_root.Find(a_guidVirtualLine, false) as IntVirtualLine;
                    if (virtualLine != null)
                    {
                        // When the line exposes no device configuration (null), the notification
                        // is dropped.
                        ATTFmcDeviceConfig config = virtualLine.FmcDeviceConfig;
                        if (config != null)
                            config.FireDeviceChanged(ATTFmcDeviceSelection.Convert(a_activeDevice));
                    }
                }
                catch
                {
                }
            }
            //-----------------------------------
            public void OnFmcDeviceChanged(ATGuid a_guidVirtualLine, ATTFmcDeviceSelection a_activeDevice)
            {
                try
                {
                    IntVirtualLine virtualLine = m_root.Find(a_guidVirtualLine, false) as IntVirtualLine;
                    if (virtualLine != null)
                    {
                        // Same routing as the tuple overload, but the selection arrives ready to
                        // fire and needs no conversion.
                        ATTFmcDeviceConfig config = virtualLine.FmcDeviceConfig;
                        if (config != null)
                            config.FireDeviceChanged(a_activeDevice);
                    }
                }
                catch
                {
                }
            }
            //-----------------------------------
            public void OnFmcDeviceListChanged(ATGuid a_guidVirtualLine)
            {
                try
                {
                    // The list-changed notification carries only the line guid, so the
                    // configuration fires it without any data.
                    IntVirtualLine virtualLine = m_root.Find(a_guidVirtualLine, false) as IntVirtualLine;
                    if (virtualLine != null)
                    {
                        ATTFmcDeviceConfig config = virtualLine.FmcDeviceConfig;
                        if (config != null)
                            config.FireDeviceListChanged();
                    }
                }
                catch
                {
                }
            }
            //-----------------------------------
            public void OnFmcSipSoftphoneDataChanged(ATGuid a_guidVirtualLine, ATTFmcSipSoftphoneData a_data)
            {
                try
                {
                    // SIP softphone data goes to the line's separate SIP configuration object, not
                    // to the device configuration used by the other device callbacks.
                    IntVirtualLine virtualLine = m_root.Find(a_guidVirtualLine, false) as IntVirtualLine;
                    if (virtualLine != null)
                    {
                        ATTFmcSipSoftphoneConfig config = virtualLine.FmcSipSoftphoneConfig;
                        if (config != null)
                            config.FireDataChanged(a_data);
                    }
                }
                catch
                {
                }
            }
            #endregion Callback Interface ITelephonyClientCallback
        }
        
        /// <summary>
        /// Container used both to create the service wrapper in Init and to measure the clock
        /// offset in GetClientToServerClockDifference.
        /// </summary>
        private readonly IUnityContainer m_unity;
        /// <summary>
        /// Logger set once in the constructor through ATLogVerifier.Verify and used for the INFO
        /// and ERROR traces of this connection.
        /// </summary>
        internal readonly IATLog Log;
        /// <summary>
        /// Read once in the constructor from the property key of the same name. This class never
        /// reads it again; it is exposed to derived classes.
        /// </summary>
        protected internal readonly bool ACDisableDynamicRights;

        private bool m_disposed = false;
        /// <summary>
        /// License sent to the server in InitBeforeConnect. The License setter can replace it only
        /// while IsDisconnected is true.
        /// </summary>
        private ATTLicense m_lic;
        /// <summary>
        /// Key/value pairs that InitBeforeConnect forwards to the server. The keys are cast to
        /// string there and the values are turned into strings with ToString.
        /// </summary>
        private Hashtable m_properties;

        /// <summary>
        /// Access codes for the three lockable areas. Null means the area is open. LockAccess sets
        /// or clears them and TryAccess compares them.
        /// </summary>
        private string m_accessCode_Connection;
        private string m_accessCode_VirtualLine;
        private string m_accessCode_Line;

        /// <summary>
        /// Three indexes over the same lines: the list keeps insertion order for the indexer and
        /// IndexOf, the guid map serves Find, and the parent map serves the parent queries.
        /// AddVirtualLine and RemoveVirtualLine keep all three consistent under
        /// lock(m_virtualLines).
        /// </summary>
        private readonly List<IntVirtualLine> m_virtualLines = new List<IntVirtualLine>();
        /// <summary>
        /// At most one line per guid. AddVirtualLine evicts an existing entry before it inserts, so
        /// the list never holds two lines with one guid.
        /// </summary>
        private readonly Dictionary<ATGuid, IntVirtualLine> m_virtualLinesByGuid = new Dictionary<ATGuid, IntVirtualLine>();
        /// <summary>
        /// Holds a set only for parents that currently have lines. RemoveVirtualLine drops a set
        /// when it becomes empty.
        /// </summary>
        private readonly Dictionary<ATGuid, HashSet<IntVirtualLine>> m_virtualLinesByParent = new Dictionary<ATGuid, HashSet<IntVirtualLine>>();

        /// <summary>
        /// Per-connection cache of dial-parameter objects keyed by guid. InternalDisconnect clears
        /// it and ResetCnoService evicts from it when the server reports a new modify time.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, CnoServiceClass> m_cnoService = new ConcurrentDictionary<ATGuid, CnoServiceClass>();
        /// <summary>
        /// Static, so it is shared by every connection in the process. GetCnoService falls back to
        /// it to reuse an already created object, and no method in this class removes entries from
        /// it.
        /// </summary>
        private static readonly ConcurrentDictionary<ATGuid, CnoServiceClass> m_cnoServiceShared = new ConcurrentDictionary<ATGuid, CnoServiceClass>();

        /// <summary>
        /// Cached result of GetClientToServerClockDifference. Null means not measured yet;
        /// InternalDisconnect resets it to null so the next connection measures again.
        /// </summary>
        TimeSpan? m_clientToServerClockDifference;
        /// <summary>
        /// Guards only the read and write of the cached value. The remote measurement itself runs
        /// outside this lock.
        /// </summary>
        readonly object m_clientToServerClockDifferenceLock = new object();

        // AuxSrv_Events
        private ArrayList m_listAuxSrvEventsClient = ArrayList.Synchronized(new ArrayList());
        //
        private IntAuxSrvEventsKeyTable m_tableAuxSrvClientRegister = new IntAuxSrvEventsKeyTable(true);
        /// <summary>
        /// Nesting depth of client-side batch mode. AuxSrv_StartBatchClient and
        /// AuxSrv_EndBatchClient change it with Interlocked, and registrations made in batch mode
        /// wait in m_tableAuxSrvClientRegister until the depth returns to zero.
        /// </summary>
        private int m_nBatchClient;
        //
        private ArrayList m_listAuxSrvEventsServer = ArrayList.Synchronized(new ArrayList());
        //
        private IntAuxSrvEventsKeyTable m_tableAuxSrvServerActive = new IntAuxSrvEventsKeyTable(true);
        // event data table: to update active client keys
        private IntAuxSrvEventsDataTable m_tableAuxSrvServerEvents = new IntAuxSrvEventsDataTable();
        //
        private long m_nBatchServer;
        //--------------------------------------
        //
        //--------------------------------------
        /// <summary>
        /// </summary>
        /// <param name="a_unity"></param>
        /// <param name="a_lic"></param>
        /// <param name="a_properties"></param>
        /// <param name="a_logger"></param>
        public IntCltConnection(IUnityContainer a_unity, ATTLicense a_lic, Hashtable a_properties, IATLog a_logger = null)
        {
            // The constructor only stores its arguments. No wrapper is created and nothing is sent
            // until Connect or ConnectAsync runs.
            m_unity = a_unity;
            m_lic = a_lic;
            m_properties = a_properties;
            this.Log = ATLogVerifier.Verify(a_logger);

            if (m_properties != null)
            {
                // The property value is cast directly to bool, so a stored value of another type
                // makes the constructor throw InvalidCastException. A missing key leaves the flag
                // false.
                object obj = m_properties["ACDisableDynamicRights"];
                if (obj != null)
                    ACDisableDynamicRights = (bool)obj;
            }
        }

        /// <summary>
        /// The finalizer passes false, so Deinit and SafeDispose receive a_disposing false when the
        /// object was not disposed explicitly.
        /// </summary>
        ~IntCltConnection()
        {
            Dispose(false);
        }

        #region Interface IDisposable

        /// <summary>
        /// </summary>
        public void Dispose()
        {
            // Disposes with a_disposing true and then suppresses the finalizer, which keeps the
            // wrapper from being disposed a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// </summary>
        /// <param name="a_disposing"></param>
        protected virtual void Dispose(bool a_disposing)
        {
            // The flag is set before any work, so a second Dispose call returns at once. Disposal
            // goes straight to Deinit: OnDisconnect is not raised and the registered virtual lines
            // are not deinitialized.
            if (!m_disposed)
            {
                m_disposed = true;

                Deinit(a_disposing);

                // The event thread's signal is disposed after the wrapper. ReleaseEventThread
                // nulls this field, so after a disconnect there may be nothing left to dispose
                // here.
                ATCSServices.SafeDispose(m_eventThreadSignal, a_disposing);
            }
        }
        #endregion

        /// <summary>
        /// Returns a copy taken under the lock. Callers can then iterate without holding the lock,
        /// even if events add or remove lines at the same time.
        /// </summary>
        private List<IntVirtualLine> VirtualLines
        {
            get
            {
                lock(m_virtualLines) 
                { 
                    return new List<IntVirtualLine>(m_virtualLines); 
                }
            }
        }
        /// <summary>
        /// Empties all three indexes in one locked step so that no reader sees them out of step.
        /// InternalDisconnect calls it after every line has been deinitialized.
        /// </summary>
        private void ClearVirtualLines()
        {
            lock (m_virtualLines)
            {
                m_virtualLines.Clear();
                m_virtualLinesByGuid.Clear();
                m_virtualLinesByParent.Clear();
            }
        }
        /// <summary>
        /// A null line is ignored.
        /// </summary>
        private void AddVirtualLine(IntVirtualLine a_virtualLine)
        {
            if (a_virtualLine == null)
                return;

            lock (m_virtualLines)
            {
                // Guid -> RemoveVirtualLine
                IntVirtualLine virtualLineOld;
                // A line whose guid is already registered replaces the old entry. The old entry is
                // removed from all three indexes first, which avoids a duplicate in the list and a
                // stale entry in the old parent set. RemoveVirtualLine takes the same lock again,
                // which Monitor allows on the owning thread.
                if (m_virtualLinesByGuid.TryGetValue(a_virtualLine.Guid, out virtualLineOld))
                    RemoveVirtualLine(virtualLineOld);
                // List
                m_virtualLines.Add(a_virtualLine);
                // Guid
                m_virtualLinesByGuid[a_virtualLine.Guid] = a_virtualLine;
                // Parent
                HashSet<IntVirtualLine> linesOfParent;
                // The first line of a parent creates that parent's set. Later lines of the same
                // parent join the existing set.
                if (!m_virtualLinesByParent.TryGetValue(a_virtualLine.Parent, out linesOfParent))
                    m_virtualLinesByParent.Add(a_virtualLine.Parent, new HashSet<IntVirtualLine> { a_virtualLine });
                else
                    linesOfParent.Add(a_virtualLine);
            }
        }
        /// <summary>
        /// A null line is ignored.
        /// </summary>
        private void RemoveVirtualLine(IntVirtualLine a_virtualLine)
        {
            if (a_virtualLine == null)
                return;

            lock (m_virtualLines)
            {
                // Contains compares by reference, so a different object that only shares the guid
                // does not remove the registered line.
                if (!Contains(a_virtualLine))
                    return;
                // List
                m_virtualLines.Remove(a_virtualLine);
                // Guid
                m_virtualLinesByGuid.Remove(a_virtualLine.Guid);
                // Parent
                HashSet<IntVirtualLine> linesOfParent;
                if (m_virtualLinesByParent.TryGetValue(a_virtualLine.Parent, out linesOfParent))
                {
                    if (linesOfParent.Remove(a_virtualLine))
                    {
                        // An empty parent set is removed so that the parent queries return an
                        // empty result through the failed TryGetValue instead of iterating an
                        // empty set.
                        if (linesOfParent.Count == 0)
                            m_virtualLinesByParent.Remove(a_virtualLine.Parent);
                    }
                }
            }
        }

        #region Service Events
        /// <summary>
        /// The wrapper raises this when its transport comes up. A reconnect runs only when the
        /// state is OutOfService. After an explicit Disconnect the state is Disconnected, and in
        /// that case nothing happens here.
        /// </summary>
        private void m_service_OnConnected(object sender, ATEventArg<bool> e)
        {
            try
            {
                bool reconnect = false;
                lock (m_muxConnect)
                {
                    // The state is read under the lock, but the reconnect itself runs outside it,
                    // because InternalConnect and its helpers take m_muxConnect themselves.
                    reconnect = m_serviceState == ServiceState.OutOfService;
                }

                Log.INFO("TELEPHONY connected, reconnect={0}, state={1}", reconnect, m_serviceState);
                if (reconnect)
                {
                    // Passing false skips the OutOfService shortcut in InternalConnect and keeps
                    // it from raising OnConnect, so OnConnect is raised just below. If
                    // InternalConnect throws, the outer catch logs the error and the state stays
                    // OutOfService, so the next OnConnected event tries again.
                    InternalConnect(false);
                    try
                    {
                        if (IsConnected && OnConnect != null)
                            OnConnect(this);
                    }
                    catch { }
                }
            }
            catch (Exception x)
            {
                Log.ERROR(x);
            }
        }

        /// <summary>
        /// A transport drop takes the auto-reconnect path. The wrapper is kept so that its later
        /// OnConnected event can start the reconnect in m_service_OnConnected.
        /// </summary>
        private void m_service_OnDisconnected(object sender, ATEventArg<string> e)
        {
            Log.INFO("TELEPHONY disconnected");
            InternalDisconnect(true/*autoReconnect*/, enumServiceChangeReason.SCR_CLT_TCPCONNECTION_CLOSED);
        }

        /// <summary>
        /// Creates the wrapper only once and subscribes both transport handlers before anything can
        /// be sent. If the wrapper already exists, its handlers and state are left as they are.
        /// </summary>
        private void Init()
        {
            try
            {
                Log.INFO("Service existing={0}, state={1}", m_service != null, m_serviceState);
                lock (m_muxConnect)
                {
                    if (m_service == null)
                    {
                        // The EventSink passed here is the callback object through which every
                        // server notification enters this class.
                        m_service = ATContractWrapper<ITelephonyClient, ITelephonyClientCallback>.Create(m_unity, new EventSink(this));
                        m_service.OnDisconnected += m_service_OnDisconnected;
                        m_service.OnConnected += m_service_OnConnected;
                        // A freshly created wrapper starts in Disconnected. InternalConnect then
                        // either moves it to OutOfService or reaches InService through
                        // InitAfterConnect.
                        m_serviceState = ServiceState.Disconnected;
                    }
                }
            }
            catch (Exception x)
            {
                Log.ERROR(x);
                // A failure while creating the wrapper is logged and rethrown wrapped in
                // ATTCltException, so Connect reports it to its caller.
                throw new ATTCltException(ResX.Ids_Ex_clt_TelephonyRemotingObjectFailedObj("ITelephonyClient"), x);
            }
        }
        #endregion
        //--------------------------------------
        //
        //--------------------------------------
        /// <summary>
        /// </summary>
        public virtual bool IsCltConnection
        {
            // Returns true here. A derived class that returns false switches the connect call to
            // ConnectSrv, sends the license only when one is set, gets TimeSpan.Zero as clock
            // difference, and skips primary-line refresh.
            get { return true; }
        }

        /// <summary>
        /// Hook for derived classes. The base implementation does nothing.
        /// </summary>
        internal protected virtual void TraceLineServiceWaitTime(ATGuid a_lineGuid, TimeSpan a_time, bool a_success, string a_method) {}
        //--------------------------------------
        //
        //--------------------------------------
        private void Deinit(bool a_disposing = true)
        {
            try
            {
                Log.INFO("Service existing: {0}, state={1}", m_service != null, m_serviceState);
                lock (m_muxConnect)
                {
                    if (m_service != null)
                    {
                        ATCSServices.SafeDispose(m_service, a_disposing);
                        m_service = null;
                    }
                    m_serviceState = ServiceState.Disconnected;
                }
            }
            catch { }
        }
        //--------------------------------------
        //
        //--------------------------------------
        private bool IsDisconnected
        {
            // Used by the setters that may change configuration only before connecting.
            // OutOfService does not count as disconnected, so those setters throw while a
            // reconnect is pending.
            get { return m_service == null || m_serviceState == ServiceState.Disconnected; }
        }
        /// <summary>
        /// Reports only whether the wrapper's transport is up, regardless of the service state.
        /// GetCnoService uses it to decide whether to ask the server. An exception from the wrapper
        /// counts as offline.
        /// </summary>
        internal bool IsOnline
        {
            get
            {
                try
                {
                    return m_service != null && m_service.IsConnected;
                }
                catch
                {
                }
                return false;
            }
        }
        /// <summary>
        /// When there is no wrapper or the call throws, the oldest known version, Version_60, is
        /// returned, which turns off the Version_63 and Version_91 paths below.
        /// </summary>
        internal ATClientVersionInfo ClientVersion
        {
            get
            {
                try
                {
                    if (m_service != null)
                        return m_service.ClientVersion;
                }
                catch { }
                return CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_60;
            }
        }
        /// <summary>
        /// Null when there is no wrapper or the wrapper throws.
        /// </summary>
        internal ATClientUserInfo ClientUserInfo
        {
            get
            {
                try
                {
                    if (m_service != null)
                        return m_service.UserInfo;
                }
                catch { }
                return null;
            }
        }
        /// <summary>
        /// Every server call in this class goes through this property. It throws ATTCltException
        /// once Deinit has set the wrapper to null.
        /// </summary>
        internal ITelephonyClient TelephonyClient
        {
            get
            {
                if (m_service == null)
                    throw new ATTCltException(ResX.Ids_Ex_clt_TelephonyRemotingObjectFailedObj("ITelephonyClient"));
                return m_service.Interface;
            }
        }

        /// <summary>
        /// Non-client connections get TimeSpan.Zero, and clients older than Version_91 get null.
        /// Otherwise a cached value is returned unless a_useCache is false. Any failure returns
        /// null, or rethrows when a_throw is set.
        /// </summary>
        internal TimeSpan? GetClientToServerClockDifference(bool a_useCache = true, bool a_throw = false)
        {
            try
            {
                if (!IsCltConnection)
                    return TimeSpan.Zero;
                if (ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_91)
                    return null;

                lock (m_clientToServerClockDifferenceLock)
                {
                    if (a_useCache && m_clientToServerClockDifference != null)
                        return m_clientToServerClockDifference;
                }

                // The remote measurement runs outside the lock. Two callers with an empty cache
                // may therefore both measure, and the later write wins.
                TimeSpan diff = ATClientServerClockSync.GetClientToServerClockDifference(m_unity);
                lock (m_clientToServerClockDifferenceLock)
                {
                    m_clientToServerClockDifference = diff;
                }
                return diff;
            }
            catch
            {
                if (a_throw)
                    throw;
            }
            return null;
        }

        /// <summary>
        /// An empty guid clears the whole per-connection cache, as InternalDisconnect does. For a
        /// specific guid the entry is evicted only when its ModifyTime differs: with a cached 42, a
        /// change event carrying 42 keeps it, and one carrying 43 evicts it so the next
        /// GetCnoService queries the server. The shared cache is not touched.
        /// </summary>
        internal void ResetCnoService(ATGuid a_guid, int tModifyTime = 0)
        {
            Services.VerifyCoInit();
            if (a_guid.IsEmptyGuid)
            {
                m_cnoService.Clear();
            }
            else
            {
                CnoServiceClass cnoService;
                if (m_cnoService.TryGetValue(a_guid, out cnoService))
                {
                    // check if con service is updated in server
                    try
                    {
                        // If reading ModifyTime throws, the entry is treated as outdated and
                        // evicted.
                        if (cnoService.ModifyTime == tModifyTime)
                            return;
                    }
                    catch { }

                    // remove cached dial param
                    m_cnoService.TryRemove(a_guid, out cnoService);
                }
            }
        }

        /// <summary>
        /// The public lookup never forces a server query. A cached object with a nonzero ModifyTime
        /// is returned without any server call.
        /// </summary>
        internal CnoServiceClass GetCnoService(ATGuid a_guid)
        {
            return GetCnoService(a_guid, false);
        }
        /// <summary>
        /// An empty guid returns null. The object comes from the per-connection cache, else from
        /// the shared cache, and is refreshed from the server when online. Any exception makes the
        /// result null.
        /// </summary>
        private CnoServiceClass GetCnoService(ATGuid a_guid, bool a_forceUpdate)
        {
            if (a_guid.IsEmptyGuid)
                return null;

            Services.VerifyCoInit();

            CnoServiceClass cnoService = null;
            try
            {
                // search in cache
                m_cnoService.TryGetValue(a_guid, out cnoService);
                // A ModifyTime of 0 means the object was never loaded from the server, so it is
                // refreshed just as if it were missing.
                if (cnoService == null || cnoService.ModifyTime == 0 || a_forceUpdate)
                {
                    // query from XPW
                    bool isUpdate = false;
                    if (cnoService == null)
                        // is in shared cache; re-use without xpw access
                        m_cnoServiceShared.TryGetValue(a_guid, out cnoService);
                    // query
                    if (IsOnline)
                    {
                        // Once the server has been asked, the result is stored in the
                        // per-connection cache below. When offline, the shared instance, or null,
                        // is returned without being cached per connection.
                        isUpdate = true;
                        string strDialParam;
                        int tModifyTime;
                        // From Version_63 on, the known ModifyTime and, when available, the stream
                        // version are sent along. Older clients use the plain GetDialParam call.
                        if (ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_63)
                        {
                            string strOpt = null;
                            // The DataVersion option is added only when the object already has a
                            // positive stream version. Otherwise strOpt stays null.
                            if (cnoService != null && cnoService.CnoServiceCurrentStreamVersion() > 0)
                                ATTCltRoot.AddOptionInt(ref strOpt, "DataVersion", cnoService.CnoServiceCurrentStreamVersion());
                            TelephonyClient.GetDialParamEx(a_guid.ToString(), true,
                                      cnoService != null ? cnoService.ModifyTime : 0, strOpt, out tModifyTime, out strDialParam);
                        }
                        else
                        {
                            TelephonyClient.GetDialParam(a_guid.ToString(), true, out tModifyTime, out strDialParam);
                        }

                        // update
                        if (cnoService == null || cnoService.ModifyTime != tModifyTime)
                        {
                            // An empty parameter string creates nothing. With no cached object the
                            // result stays null and nothing is cached.
                            if (!string.IsNullOrEmpty(strDialParam))
                            {
                                bool wasChaced = cnoService != null;
                                if (cnoService == null)
                                {
                                    // must create instance in MTA!
                                    cnoService = Services.InvokeOnMTA(() => new CnoServiceClass());
                                    // Registry storage is disabled on the new instance before its
                                    // stream is loaded.
                                    cnoService.DisableRegistryStorage = true;
                                }
                                // An existing object is refilled in place. Because the shared
                                // cache holds the same instance, the new stream is visible to
                                // every connection that uses it.
                                cnoService.set_StringStream(System.Type.Missing, strDialParam);
                                if (!wasChaced)
                                    // shared (nonpersistent) cache
                                    cnoService = m_cnoServiceShared.AddOrUpdate(a_guid, cnoService, (g, x) => x);
                            }
                        }
                    }
                    // cache
                    if (isUpdate)
                    {
                        if (cnoService != null)
                            cnoService = m_cnoService.AddOrUpdate(a_guid, cnoService, (g, x) => x);
                    }
                }
            }
            catch (Exception x)
            {
                Log.ERROR(x);
                // On any failure the caller gets null, not a partly loaded object.
                cnoService = null;

                bool THROW_FOR_DEBUGGING = true;
                if (THROW_FOR_DEBUGGING)
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.GetCnoService", x);
            }

            return cnoService;
        }
        //--------------------------------------
        //
        //--------------------------------------
        private void InitBeforeConnect()
        {
            // Sends the configuration properties and the license to the server before the connect
            // call. Failures are logged and do not stop the connect.
            try
            {
                // properties
                if (m_properties != null && m_properties.Count > 0)
                {
                    // The Hashtable is flattened into two string arrays with matching indexes. For
                    // example {"A": 5} becomes keys ["A"] and values ["5"]. A non-string key or a
                    // null value throws here and goes to the outer catch, so the license below is
                    // not sent either.
                    ArrayList keys = new ArrayList();
                    ArrayList properties = new ArrayList();
                    IDictionaryEnumerator iter = m_properties.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        keys.Add((string)iter.Key);
                        properties.Add(iter.Value.ToString());

                    }
                    TelephonyClient.InitConnect((string[])keys.ToArray(typeof(string)), (string[])properties.ToArray(typeof(string)));
                }
                // license
                try
                {
                    // Client connections always send the license. Server connections send it only
                    // when a license is set. A failure here is logged and the connect continues.
                    if (IsCltConnection || !m_lic.IsNull)
                        TelephonyClient.SetLicenseKey(ATTLicense.GetKey(m_lic), ATTLicense.GetInterface(m_lic), ATTLicense.GetInternal(m_lic));
                }
                catch (Exception x)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.InitAfterConnect", x);
                }
            }
            catch (Exception x)
            {
                Log.ERROR(x);
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.InitBeforeConnect", x);
            }
        }
        /// <summary>
        /// Marks the connection InService first, so that IsConnected holds while the lines are
        /// loaded, while OnConnect runs, and while EvtOnVirtualLineAdd checks it.
        /// </summary>
        private void InitAfterConnect(bool a_connectAsync)
        {
            m_serviceState = ServiceState.InService;

            try
            {
                string[] guidVirtualLine;
                string[] nameVirtualLine;
                int[] typeVirtualLine;
                int[] flagVirtualLine;
                string[] guidAccount;
                int[] priority;

                // The server returns one parallel array per attribute, and entry i of each array
                // describes the same virtual line.
                TelephonyClient.GetVirtualLines(
                    out guidVirtualLine, out nameVirtualLine, out typeVirtualLine, out flagVirtualLine, out guidAccount, out priority);
                if (guidVirtualLine != null)
                {
                    // Init
                    lock (m_virtualLines)
                    {
                        // Each array is read at the same index, so all of them are expected to be
                        // at least as long as the guid array. If loading fails partway, the lines
                        // added so far stay registered and the connection remains InService.
                        for (int i = 0; i < guidVirtualLine.Length; ++i)
                        {
                            IntVirtualLine virtualLine = new IntVirtualLine(this,
                                                new ATGuid(guidVirtualLine[i]),
                                                nameVirtualLine[i],
                                                (enumVirtualLineType)typeVirtualLine[i],
                                                (enumVirtualLineFlags)flagVirtualLine[i],
                                                new ATGuid(guidAccount[i]),
                                                priority[i]);
                            AddVirtualLine(virtualLine);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Log.ERROR(x);
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.InitAfterConnect", x);
            }

            // OnConnect is raised here only for the async path. A synchronous Connect returns to
            // its caller, and a reconnect raises OnConnect in m_service_OnConnected.
            if (a_connectAsync)
            {
                try
                {
                    if (IsConnected && OnConnect != null)
                        OnConnect(this);
                }
                catch { }
            }

            // Auxiliary event objects created before a disconnect are reconnected, server side
            // before client side.
            AuxSrv_ConnectServer();
            AuxSrv_ConnectClient();
        }
        /// <summary>
        /// Runs the whole connect sequence. Only a failing ConnectClt or ConnectSrv is logged and
        /// rethrown here. Failures in InitBeforeConnect and InitAfterConnect are only logged.
        /// </summary>
        private void InternalConnect(bool a_connectAsync)
        {
            Log.INFO("Arguments: connectAsync={0}", a_connectAsync);

            // Creates or releases the background event thread according to OneBackgroundThread
            // before the server can start sending events.
            CreateEventThread(false);
            Init();

            lock (m_muxConnect)
            {
                // For an async connect the server may not be reachable yet. The state becomes
                // OutOfService and the method returns, so the wrapper's later OnConnected event
                // calls back in with a_connectAsync false.
                if (a_connectAsync && !m_service.IsConnected)
                {
                    m_serviceState = ServiceState.OutOfService;
                    return;
                }
            }

            InitBeforeConnect();

            string connectGuid;
            string[] dial;
            int[] dialFlags;
            int callInfos;
            int featureForward;
            // Of the connect information only the connection guid is used here.
            TelephonyClient.GetConnectInfo(true, out connectGuid, out dial, out dialFlags, out callInfos, out featureForward);

            // The guid stays set after a disconnect and is replaced on the next connect.
            m_guid = new ATGuid(connectGuid);

            try
            {
                // The event collect time set through EventCollectTime is passed to the server with
                // the connect call.
                if (IsCltConnection)
                    TelephonyClient.ConnectClt(true, m_millisecondsEventCollectTime);
                else
                    TelephonyClient.ConnectSrv(true, m_millisecondsEventCollectTime);
            }
            catch (Exception x)
            {
                Log.ERROR(x);
                throw;
            }

            // Loads the lines and reconnects the auxiliary event objects only after the connect
            // call succeeded.
            InitAfterConnect(a_connectAsync);
        }

        //--------------------------------------
        //
        //--------------------------------------
        private void InternalDisconnect(bool a_autoReconnect, enumServiceChangeReason a_nReason)
        {
            // With a_autoReconnect false the state becomes Disconnected and the wrapper is
            // disposed. With true, InService falls back to OutOfService and the wrapper stays. If
            // the state is already Disconnected the method returns at once, so repeated calls do
            // nothing.
            Log.INFO("Arguments: autoReconnect={0}, reason={1}, state={2}", a_autoReconnect, a_nReason, m_serviceState);

            lock (m_muxConnect)
            {
                if (m_serviceState == ServiceState.Disconnected)
                    return;

                // check if a client request disconnecting
                if (!a_autoReconnect)
                    m_serviceState = ServiceState.Disconnected;
                else
                    if (m_serviceState == ServiceState.InService)
                        m_serviceState = ServiceState.OutOfService;
            }

            if (!a_autoReconnect)
                Deinit();

            // The event thread is stopped before the lines are deinitialized. Events that arrive
            // after this run on the callback thread.
            ReleaseEventThread();

            // Iterates over a snapshot so that handlers which touch the registry do not affect the
            // loop, and one failing line does not stop the others.
            foreach(var l in VirtualLines)
            {
                try
                {
                    l.InternalDeinit(enumTelErrors.TEL_ERROR_NONE, "", a_nReason);
                }
                catch { }
            }
            
            // After the registry is cleared, OnDisconnect is raised only for a nonzero reason.
            // Disconnect passes 0, so an explicit disconnect raises no event.
            ClearVirtualLines();

            // Send local event
            if (a_nReason != 0)
                FireOnDisconnect(a_nReason);

            // Reset AuxSrv_Events
            AuxSrv_DisonnectClient();
            // Pending batch registrations and pending event data are discarded, and every
            // auxiliary event object is told about the disconnect, so InitAfterConnect can
            // reconnect them.
            AuxSrv_DisonnectServer();
            
            // ResetCnoService
            ResetCnoService(ATGuid.EmptyGuid(), 0);

            // The clock offset is measured again after the next connect.
            lock (m_clientToServerClockDifferenceLock)
            {
                m_clientToServerClockDifference = null;
            }
        }

        /// <summary>
        /// A failing OnDisconnect handler is logged with its own message by the inner catch. The
        /// outer catch covers anything else, so raising the event can never break
        /// InternalDisconnect.
        /// </summary>
        private void FireOnDisconnect(enumServiceChangeReason a_nReason)
        {
            try
            {
                try
                {
                    if (OnDisconnect != null)
                        OnDisconnect(this, a_nReason);
                }
                catch (Exception x)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.FireOnDisconnect", "OnDisconnect failed: {0}", x);
                }

            }
            catch (Exception x)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.FireOnDisconnect", x);
            }
        }

        private void RefreshPrimaryLines()
        {
            if (!IsCltConnection)
                return;

            List<IntVirtualLine> needPrimaryLine = VirtualLines.Where(x => x.Type != enumVirtualLineType.VLTYPE_SYSTEM && x.GetPrimaryLine == null).ToList();
            try
            {
                int[] numberOfPrimaryLines;
                string[] guids, addresses, infos, providerInfos;
                TelephonyClient.GetPBXLinesN(needPrimaryLine.ConvertAll(x => x.GuidStr).ToArray(), out numberOfPrimaryLines, out guids, out addresses, out infos, out providerInfos);
                int index = 0;
                for (int i = 0; i < needPrimaryLine.Count; ++i)
                {
                    if (numberOfPrimaryLines[i] != 0)
                    {
                        try
                        {
                            needPrimaryLine[i].SetPrimaryLine(
                                            new ATTLineInfo(new ATGuid(guids[index]), addresses[index], infos[index], providerInfos[index])
                                            );
                        }
                        catch { }
                        // The running index moves past the whole group of line i, including
                        // entries that were not used.
                        index += numberOfPrimaryLines[i];
                    }
                }
            }
            catch (Exception x)
            {
                // On failure the lines keep whatever primary lines they already had, and the query
                // that called this goes on with them.
                Log.ERROR(x);
            }
        }
        #region Internals
        /// <summary>
        /// Looks up by guid under the lock and runs the access check after releasing it. Internal
        /// callers pass false, and the public overload passes true, which lets an overriding
        /// ACMonitor throw.
        /// </summary>
        internal IATTVirtualLine Find(ATGuid a_guid, bool a_bAccessCheck)
        {
            IntVirtualLine virtualLine = null;
            lock(m_virtualLines)
            {
                m_virtualLinesByGuid.TryGetValue(a_guid, out virtualLine);
            }
            if (a_bAccessCheck && virtualLine != null)
                ACMonitor(virtualLine.Guid, true);
            return virtualLine;
        }

        #endregion

        #region Event Thread
        /// <summary>
        /// Non-null only while OneBackgroundThread mode is running. ReleaseEventThread sets it to
        /// null, which tells EventThreadProc to stop.
        /// </summary>
        private Thread m_eventThread = null;
        /// <summary>
        /// Wakes the event thread for each enqueued batch and once more when the thread is
        /// released.
        /// </summary>
        private AutoResetEvent m_eventThreadSignal = null;
        /// <summary>
        /// Non-null only while the background thread exists. EvtOnTelephonyEvent queues when it is
        /// set and dispatches on the calling thread when it is null.
        /// </summary>
        private Queue m_eventQueue = null;
        /// <summary>
        /// Chooses between the queued background thread and direct dispatch. It can change only
        /// while disconnected and takes effect at the next connect.
        /// </summary>
        private bool m_bOneBackgroundThread = false;

        /// <summary>
        /// With OneBackgroundThread set, creates the thread, queue and signal once, or only sets
        /// the signal on later calls when a_bSignal is true. With the mode off, an existing thread
        /// is released.
        /// </summary>
        private void CreateEventThread(bool a_bSignal)
        {
            lock (m_muxConnect)
            {
                if (m_bOneBackgroundThread)
                {
                    if (m_eventThread == null)
                    {
                        // remember to set to null when disconnect or dispose
                        m_eventThreadSignal = new AutoResetEvent(true);
                        // thread safe
                        m_eventQueue = Queue.Synchronized(new Queue());
                        m_eventThread = new Thread(EventThreadProc);
                        m_eventThread.IsBackground = true;
                        // EventThreadProc asserts this MTA apartment when it starts.
                        m_eventThread.SetApartmentState(ApartmentState.MTA);
                        m_eventThread.Start();
                    }
                    else if (a_bSignal)
                        m_eventThreadSignal.Set();
                }
                else if (m_eventThread != null)
                    ReleaseEventThread();
            }
        }

        /// <summary>
        /// The fields are nulled first, so the thread's loop test fails, then the signal is set to
        /// wake it and the thread is joined for at most 5000 ms. Events that arrive meanwhile wait
        /// for m_muxConnect and then, finding no queue, run on the callback thread.
        /// </summary>
        private void ReleaseEventThread()
        {
            lock (m_muxConnect)
            {
                AutoResetEvent signal = m_eventThreadSignal;
                Thread thread = m_eventThread;

                m_eventQueue = null;
                m_eventThread = null;
                m_eventThreadSignal = null;

                if (signal != null)
                    signal.Set();
                if (thread != null)
                    thread.Join(5000);
            }
        }

        /// <summary>
        /// Takes its own copies of the thread, signal and queue fields at the start, so it keeps
        /// working with them after ReleaseEventThread has nulled the fields, and stops once
        /// m_eventThread no longer refers to this thread.
        /// </summary>
        private void EventThreadProc()
        {
            ATTCltRoot.Log.Assert(System.Threading.Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA, "CALBEREL.Atlas.Telephony.IntCltConnection.EventThreadProc");
            try
            {
                Thread currentThread = m_eventThread;
                AutoResetEvent triggerEvent = m_eventThreadSignal;
                Queue queue = m_eventQueue;
                // -1 waits without timeout until the signal is set.
                int millis = -1;
                while (m_eventThread == currentThread)
                {
                    long ticksCurrent = ATTCltRoot.TickCount;
                    ATTCltRoot.Log.WriteLine("CALBEREL.Atlas.Telephony.IntCltConnection.EventThreadProc", "ticksCurrent={0}", ticksCurrent);

                    if (m_eventThread != currentThread)
                        break;
                    ATTCltRoot.Log.WriteLine("CALBEREL.Atlas.Telephony.IntCltConnection.EventThreadProc", "wait start: {0}", millis);
                    triggerEvent.WaitOne(millis/*ms*/, false);
                    ATTCltRoot.Log.WriteLine("CALBEREL.Atlas.Telephony.IntCltConnection.EventThreadProc", "wait finished");

                    // Empties the whole queue after each wake-up. If handling a batch throws, the
                    // loop stops and the remaining batches wait for the next signal.
                    while (queue.Count > 0)
                    {
                        try
                        {
                            TelephonyEventBase[] events = (TelephonyEventBase[])queue.Dequeue();
                            if (events != null)
                                FireOnTelephonyEvent(events);
                        }
                        catch
                        { break; }
                    }

                    if (m_eventThread != currentThread)
                        break;
                }
            }
            catch (ThreadAbortException x)
            {
                Log.ERROR(x);
                ATTCltRoot.Log.WriteLine("CALBEREL.Atlas.Telephony.IntCltConnection.EventThreadProc", "ThreadAbortException");
                // ResetAbort keeps the abort from being raised again at the end of the catch
                // block, so the thread ends normally.
                Thread.ResetAbort();
            }
        }

        /// <summary>
        /// </summary>
        public event ATTOnVirtualLineRemoveEventHandler OnVirtualLineRemove = null;
        /// <summary>
        /// </summary>
        public event ATTOnVirtualLineAddEventHandler OnVirtualLineAdd = null;
        /// <summary>
        /// </summary>
        public event ATTOnDisconnectEventHandler OnDisconnect = null;
        /// <summary>
        /// </summary>
        public event ATTOnConnectEventHandler OnConnect = null;
        #endregion

        #region interfaces
        /// <summary>
        /// </summary>
        public ATGuid Guid
        {
            // Connection guid from the last GetConnectInfo call. It is empty before the first
            // connect and is not cleared by a disconnect.
            get { return m_guid; }
        }

        /// <summary>
        /// A call is established on the CTI interface during this time. 
        /// Events of this call can be collected at once or disaggregated 
        /// with this property during that time, which improves the server performance.
        /// </summary>
        public TimeSpan EventCollectTime
        {
            // Stored in whole milliseconds and sent with the connect call.
            get
            {
                return TimeSpan.FromMilliseconds(m_millisecondsEventCollectTime);
            }
            set
            {
                // Changes are allowed only while disconnected. The upper limit is five minutes and
                // no lower bound is checked.
                if (!IsDisconnected)
                    throw new InvalidOperationException();
                if (value > new TimeSpan(0, 5, 0))
                    throw new ArgumentOutOfRangeException();
                // The cast truncates: 1.5 s becomes 1500 ms, and 1.9 ms becomes 1 ms.
                m_millisecondsEventCollectTime = (int)value.TotalMilliseconds;
            }
        }

        /// <summary>
        /// </summary>
        public ATTLicense License
        {
            // Only internal code can read the license. Setting it is allowed only while
            // disconnected, and the new value is sent at the next InitBeforeConnect.
            internal get { return m_lic; }
            set
            {
                if (!IsDisconnected)
                    throw new InvalidOperationException();
                m_lic = value;
            }

        }

        /// <summary>
        /// </summary>
        public bool OneBackgroundThread
        {
            // Changing the mode is allowed only while disconnected. CreateEventThread applies it
            // on the next connect.
            get { return m_bOneBackgroundThread; }
            set
            {
                if (!IsDisconnected)
                    throw new InvalidOperationException();
                m_bOneBackgroundThread = value;
            }
        }

        /// <summary>
        /// </summary>
        public object Tag
        {
            // Free slot for caller data. This class never reads it.
            get { return m_tag; }
            set { m_tag = value; }
        }
        private object m_tag = null;

        //--------------------------------------
        //
        //--------------------------------------
        internal string GetAccessCode(ATTIAccess a_access)
        {
            // The switch matches exact values, so a combined value such as Connection | Line falls
            // to the default and returns null.
            switch (a_access)
            {
                case ATTIAccess.Connection: return m_accessCode_Connection;
                case ATTIAccess.VirtualLine: return m_accessCode_VirtualLine;
                case ATTIAccess.Line: return m_accessCode_Line;
                default: return null;
            }
        }
        /// <summary>
        /// </summary>
        /// <param name="a_access"></param>
        /// <param name="a_accessCode"></param>
        /// <returns></returns>
        public bool TryAccess(ATTIAccess a_access, string a_accessCode)
        {
            // ATTIAccess.Empty always passes. An area without a stored code is open, and every
            // requested area that has a code must match the same a_accessCode. Example: with
            // Connection locked with "A" and VirtualLine open, TryAccess(Connection | VirtualLine,
            // "A") is true and with "B" false.
            if (a_access == ATTIAccess.Empty)
                return true;

            if ((a_access & ATTIAccess.Connection) != 0 && m_accessCode_Connection != null
                && !string.Equals(m_accessCode_Connection, a_accessCode))
                return false;

            if ((a_access & ATTIAccess.VirtualLine) != 0 && m_accessCode_VirtualLine != null
                && !string.Equals(m_accessCode_VirtualLine, a_accessCode))
                return false;

            if ((a_access & ATTIAccess.Line) != 0 && m_accessCode_Line != null
                && !string.Equals(m_accessCode_Line, a_accessCode))
                return false;

            return true;
        }

        /// <summary>
        /// Changes one area. A null code fails. An area locked with a different code fails.
        /// Otherwise the area is set to the code, or cleared on unlock. With "A" stored, unlocking
        /// with "A" clears it and locking with "B" fails. Unlocking an open area with any non-null
        /// code succeeds.
        /// </summary>
        private bool LockAccess(bool a_lock, ref string a_accessCodeEdit, string a_accessCode)
        {
            if (a_accessCode == null)
                return false;
            if (a_accessCodeEdit != null && !string.Equals(a_accessCodeEdit, a_accessCode))
                return false;
            a_accessCodeEdit = a_lock ? a_accessCode : null;
            return true;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_lock"></param>
        /// <param name="a_access"></param>
        /// <param name="a_accessCode"></param>
        /// <returns></returns>
        public bool LockAccess(bool a_lock, ATTIAccess a_access, string a_accessCode)
        {
            // Each selected area is changed on its own and there is no rollback. With Connection
            // open and Line locked by "A", LockAccess(true, Connection | Line, "B") locks
            // Connection with "B" and still returns false.
            if (a_accessCode == null)
                return false;

            bool success = true;
            if ((a_access & ATTIAccess.Connection) != 0 && !LockAccess(a_lock, ref m_accessCode_Connection, a_accessCode))
                success = false;
            if ((a_access & ATTIAccess.VirtualLine) != 0 && !LockAccess(a_lock, ref m_accessCode_VirtualLine, a_accessCode))
                success = false;
            if ((a_access & ATTIAccess.Line) != 0 && !LockAccess(a_lock, ref m_accessCode_Line, a_accessCode))
                success = false;
            return success;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_accessCode"></param>
        public void Connect(string a_accessCode = null)
        {
            // A wrong access code makes Connect return without connecting and without any error.
            // While a reconnect is pending (OutOfService) IsConnected is false, so this check does
            // not stop a second connect.
            if (!TryAccess(ATTIAccess.Connection, a_accessCode))
                return;

            if (IsConnected)
                throw new ATTCltException(ResX.Ids_Ex_AlreadyCalledFunctionObj("IntCltConnection.Connect"));
            InternalConnect(false);
        }
        /// <summary>
        /// </summary>
        /// <param name="a_accessCode"></param>
        public void ConnectAsync(string a_accessCode = null)
        {
            // Same access and already-connected checks as Connect, but the connect may finish
            // later through the wrapper's OnConnected event.
            if (!TryAccess(ATTIAccess.Connection, a_accessCode))
                return;

            if (IsConnected)
                throw new ATTCltException(ResX.Ids_Ex_AlreadyCalledFunctionObj("IntCltConnection.ConnectAsync"));

            try
            {
                InternalConnect(true);
            }
            catch
            {
                // If the wrapper's transport is up, the failure is real and is rethrown. Otherwise
                // the exception is swallowed and the state becomes OutOfService, so the connection
                // completes when the wrapper reports OnConnected.
                lock (m_muxConnect)
                {
                    // Convert Exception to MonitorEvent
                    if (m_service.IsConnected)
                        throw;
                    m_serviceState = ServiceState.OutOfService;
                }
            }
        }
        /// <summary>
        /// </summary>
        /// <param name="a_accessCode"></param>
        public void Disconnect(string a_accessCode = null)
        {
            // The server is told only while the connection is InService. The finally block
            // disconnects locally with reason 0, which disposes the wrapper and raises no
            // OnDisconnect event, even when the server call throws.
            if (!TryAccess(ATTIAccess.Connection, a_accessCode))
                return;

            try
            {
                if (IsConnected)
                    TelephonyClient.Disconnect();
            }
            finally
            {
                InternalDisconnect(false, 0);
            }
        }
        /// <summary>
        /// </summary>
        public bool IsConnected
        {
            // All three conditions must hold. During a pending reconnect the transport may be up
            // while the state is still OutOfService, and this returns false.
            get { return m_service != null && m_service.IsConnected && m_serviceState == ServiceState.InService; }
        }

        /// <summary>
        /// </summary>
        /// <param name="a_idx"></param>
        /// <returns></returns>
        public IATTVirtualLine this[int a_idx]
        {
            // Indexes in insertion order. An index out of range throws from the list, and the
            // access check is allowed to throw.
            get
            {
                IntVirtualLine virtualLine = null;
                lock (m_virtualLines)
                {
                    virtualLine = m_virtualLines[a_idx];
                }
                if (virtualLine != null)
                    ACMonitor(virtualLine.Guid, true);
                return virtualLine;
            }
        }
        /// <summary>
        /// </summary>
        /// <param name="a_guid"></param>
        /// <returns></returns>
        public IATTVirtualLine Find(ATGuid a_guid)
        {
            // Public lookup with an access check that may throw. The internal overload skips the
            // check for event routing.
            return Find(a_guid, true);
        }
        /// <summary>
        /// </summary>
        /// <param name="a_bRightInitOwner"></param>
        /// <param name="a_bRightInitMonitor"></param>
        /// <param name="a_typeMask"></param>
        /// <returns></returns>
        public ArrayList Query(bool a_bRightInitOwner, bool a_bRightInitMonitor, enumVirtualLineType a_typeMask)
        {
            // With both right flags false the result is empty. With both true every line matching
            // the type mask is kept. Otherwise a line with RightInitOwner is kept only when owner
            // lines were asked for, and any other line only when monitor lines were asked for.
            // Lines that fail ACMonitor are skipped, not reported.
            ArrayList result = new ArrayList();
            if (a_bRightInitOwner || a_bRightInitMonitor)
            {
                //
                foreach (IntVirtualLine virtualLine in VirtualLines)
                {
                    if ((virtualLine.Type & a_typeMask) == 0)
                        continue;
                    if (a_bRightInitOwner && a_bRightInitMonitor) { }
                    else if (virtualLine.RightInitOwner) { if (!a_bRightInitOwner) continue; }
                    else { if (!a_bRightInitMonitor) continue; }
                    // Access check (do NOT throw exception)
                    if (!ACMonitor(virtualLine.Guid, false))
                        continue;
                    result.Add(virtualLine);
                }
            }
            Services.SortVirtualLines(result);
            return result;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_guidParent"></param>
        /// <param name="a_typeMask"></param>
        /// <returns></returns>
        public ArrayList Query(ATGuid a_guidParent, enumVirtualLineType a_typeMask)
        {
            // Uses the parent index, so an unknown parent gives an empty result. The sort also
            // receives the parent guid.
            ArrayList result = new ArrayList();
            //
            List<IntVirtualLine> virtualLines = null;
            lock(m_virtualLines)
            {
                HashSet<IntVirtualLine> linesOfParent;
                if (m_virtualLinesByParent.TryGetValue(a_guidParent, out linesOfParent))
                    virtualLines = linesOfParent.ToList();
            }
            if (virtualLines != null)
            {
                foreach (IntVirtualLine virtualLine in virtualLines)
                {
                    if ((virtualLine.Type & a_typeMask) == 0)
                        continue;
                    // Access check (do NOT throw exception)
                    if (!ACMonitor(virtualLine.Guid, false))
                        continue;
                    result.Add(virtualLine);
                }
            }
            Services.SortVirtualLines(result, a_guidParent);
            return result;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_LineAddress"></param>
        /// <param name="a_typeMask"></param>
        /// <returns></returns>
        public ArrayList Query(string a_LineAddress, enumVirtualLineType a_typeMask)
        {
            // Conference lines are not supported by address search. The primary lines are
            // refreshed first, because lines loaded at connect time have none yet.
            if ((a_typeMask & enumVirtualLineType.Conference) != 0)
                throw new NotSupportedException();

            RefreshPrimaryLines();

            ArrayList result = new ArrayList();
            //
            foreach (IntVirtualLine virtualLine in VirtualLines)
            {
                if (virtualLine.PrimaryLine == null)
                    continue;
                // The address must match exactly and case-sensitively.
                if (!string.Equals(virtualLine.PrimaryLine.Address, a_LineAddress))
                    continue;
                if ((virtualLine.Type & a_typeMask) == 0)
                    continue;
                // Access check (do NOT throw exception)
                if (!ACMonitor(virtualLine.Guid, false))
                    continue;
                result.Add(virtualLine);
            }
            Services.SortVirtualLines(result);
            return result;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_number"></param>
        /// <param name="a_bCompareEnd"></param>
        /// <param name="a_typeMask"></param>
        /// <returns></returns>
        public ArrayList Query(ATTCallNumber a_number, bool a_bCompareEnd, enumVirtualLineType a_typeMask)
        {
            // Same conference restriction and refresh as the address query. One ATTCallNumber is
            // reused for each line's address, and a_bCompareEnd is passed on to Compare.
            if ((a_typeMask & enumVirtualLineType.Conference) != 0)
                throw new NotSupportedException();

            RefreshPrimaryLines();

            ArrayList result = new ArrayList();
            //
            ATTCallNumber callNumber = new ATTCallNumber();
            foreach (IntVirtualLine virtualLine in VirtualLines)
            {
                if ((virtualLine.Type & a_typeMask) == 0)
                    continue;
                if (virtualLine.PrimaryLine == null)
                    continue;
                callNumber.SetCallNumber(virtualLine.PrimaryLine.Address);
                if (!callNumber.Compare(a_number, a_bCompareEnd, null))
                    continue;
                // Access check (do NOT throw exception)
                if (!ACMonitor(virtualLine.Guid, false))
                    continue;
                result.Add(virtualLine);
            }
            Services.SortVirtualLines(result);
            return result;
        }

        /// <summary>
        /// </summary>
        /// <param name="a_provider"></param>
        /// <param name="a_guidParent"></param>
        /// <returns></returns>
        public ArrayList Query(string a_provider, ATGuid? a_guidParent)
        {
            // A null or empty provider throws. A missing or empty parent searches all lines. No
            // type mask is applied and primary lines are not refreshed, so lines without one are
            // skipped.
            if (string.IsNullOrEmpty(a_provider)) 
                throw new ArgumentNullException("a_provider");

            ArrayList result = new ArrayList();

            IEnumerable<IntVirtualLine> virtualLines = null;
            if (a_guidParent.HasValue && a_guidParent.Value != ATGuid.EmptyGuid())
            {
                lock(m_virtualLines)
                {
                    HashSet<IntVirtualLine> linesOfParent;
                    if (m_virtualLinesByParent.TryGetValue(a_guidParent.Value, out linesOfParent))
                        virtualLines = linesOfParent.ToList();
                }
            }
            else
                virtualLines = VirtualLines;

            if (virtualLines != null)
            {
                foreach (IntVirtualLine virtualLine in virtualLines)
                {
                    if (virtualLine.PrimaryLine == null || !string.Equals(virtualLine.PrimaryLine.ProviderInfo, a_provider))
                        continue;
                    // Access check (do NOT throw exception)
                    if (!ACMonitor(virtualLine.Guid, false))
                        continue;
                    result.Add(virtualLine);
                }
            }
            Services.SortVirtualLines(result);
            return result;
        }

        //

        private bool PassQueryFilter(IntVirtualLine a_virtualLine, ATTQueryFilter a_filter)
        {
            // Decides by line type which filter bit a line needs. A static line needs Conference
            // when its primary line is a conference line, else CTI. A conference line needs
            // CTI_Dynamic. A system line needs System. A remote line matches only with the
            // ANYDEVICE flag. Any other type, or an exception such as a static line without a
            // primary line, fails.
            if (a_virtualLine == null || !ACMonitor(a_virtualLine.Guid, false))
                return false;
            
            try
            {
                switch (a_virtualLine.Type)
                {
                    case enumVirtualLineType.VLTYPE_STATIC:
                        return a_virtualLine.PrimaryLine.IsConfernceLine() ?
                                        (a_filter & ATTQueryFilter.Conference) != ATTQueryFilter.Empty :
                                        (a_filter & ATTQueryFilter.CTI) != ATTQueryFilter.Empty;
                    case enumVirtualLineType.Conference:
                        return (a_filter & ATTQueryFilter.CTI_Dynamic) != ATTQueryFilter.Empty;
                    case enumVirtualLineType.VLTYPE_REMOTE:
                        // A remote line with the ANYDEVICE flag needs AnyDeviceStandalone when it
                        // also has the STANDALONE flag, else AnyDevice. A filter of AnyDevice
                        // alone therefore matches a non-standalone remote line and rejects a
                        // standalone one.
                        if ((a_virtualLine.Flags & enumVirtualLineFlags.VLFLAGS_ANYDEVICE) != 0)
                            return (a_filter & (((a_virtualLine.Flags & enumVirtualLineFlags.VLFLAGS_ANYDEVICE_STANDALONE) == 0) ? ATTQueryFilter.AnyDevice : ATTQueryFilter.AnyDeviceStandalone)) != ATTQueryFilter.Empty;
                        break;
                    case enumVirtualLineType.VLTYPE_SYSTEM:
                        // not for external use
                        return (a_filter & ATTQueryFilter.System) != ATTQueryFilter.Empty;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// </summary>
        public List<IATTVirtualLine> QueryEx(bool a_bRightInitOwner, bool a_bRightInitMonitor, ATTQueryFilter a_filter)
        {
            // Same owner/monitor selection as Query, but PassQueryFilter takes the place of the
            // type mask and already includes the access check.
            List<IATTVirtualLine> result = new List<IATTVirtualLine>();
            if (a_bRightInitOwner || a_bRightInitMonitor)
            {
                foreach (IntVirtualLine virtualLine in VirtualLines)
                {
                    if (!PassQueryFilter(virtualLine, a_filter))
                        continue;
                    if (a_bRightInitOwner && a_bRightInitMonitor) { }
                    else if (virtualLine.RightInitOwner) { if (!a_bRightInitOwner) continue; }
                    else { if (!a_bRightInitMonitor) continue; }
                    result.Add(virtualLine);
                }
            }
            Services.SortVirtualLines(result);
            return result;
        }

        /// <summary>
        /// </summary>
        public List<IATTVirtualLine> QueryEx(ATGuid a_guidParent, ATTQueryFilter a_filter)
        {
            // Parent index lookup as in Query, with PassQueryFilter as the only test.
            List<IATTVirtualLine> result = new List<IATTVirtualLine>();
            List<IntVirtualLine> virtualLines = null;
            lock (m_virtualLines)
            {
                HashSet<IntVirtualLine> linesOfParent;
                if (m_virtualLinesByParent.TryGetValue(a_guidParent, out linesOfParent))
                    virtualLines = linesOfParent.ToList();
            }
            if (virtualLines != null)
            {
                foreach (IntVirtualLine virtualLine in virtualLines)
                {
                    if (!PassQueryFilter(virtualLine, a_filter))
                        continue;
                    result.Add(virtualLine);
                }
            }
            Services.SortVirtualLines(result, a_guidParent);
            return result;
        }
        /// <summary>
        /// </summary>
        public List<IATTVirtualLine> QueryEx(string a_LineAddress, ATTQueryFilter a_filter)
        {
            // The filter is narrowed to CTI and the two any-device bits, so conference and system
            // lines never match an address. A filter of Conference | CTI acts as CTI.
            a_filter &= ATTQueryFilter.CTI | ATTQueryFilter.AnyDevice | ATTQueryFilter.AnyDeviceStandalone;

            RefreshPrimaryLines();

            List<IATTVirtualLine> result = new List<IATTVirtualLine>();
            foreach (IntVirtualLine virtualLine in VirtualLines)
            {
                if (!PassQueryFilter(virtualLine, a_filter))
                    continue;
                try
                {
                    // An exception while reading a line's primary line only skips that line.
                    ATTLineInfo primaryLine = virtualLine.PrimaryLine;
                    if (primaryLine == null || !string.Equals(virtualLine.PrimaryLine.Address, a_LineAddress))
                        continue;
                    result.Add(virtualLine);
                }
                catch { }
            }
            Services.SortVirtualLines(result);
            return result;
        }
        /// <summary>
        /// </summary>
        public List<IATTVirtualLine> QueryEx(ATTCallNumber a_number, bool a_bCompareEnd, ATTQueryFilter a_filter)
        {
            // Same narrowing and refresh as the address variant. The reused ATTCallNumber compares
            // each line's primary address with a_number.
            a_filter &= ATTQueryFilter.CTI | ATTQueryFilter.AnyDevice | ATTQueryFilter.AnyDeviceStandalone;

            RefreshPrimaryLines();

            List<IATTVirtualLine> result = new List<IATTVirtualLine>();
            ATTCallNumber callNumber = new ATTCallNumber();
            foreach (IntVirtualLine virtualLine in VirtualLines)
            {
                if (!PassQueryFilter(virtualLine, a_filter))
                    continue;
                try
                {
                    ATTLineInfo primaryLine = virtualLine.PrimaryLine;
                    if (primaryLine == null)
                        continue;
                    callNumber.SetCallNumber(primaryLine.Address);
                    if (!callNumber.Compare(a_number, a_bCompareEnd, null))
                        continue;
                    result.Add(virtualLine);
                }
                catch
                {
                }
            }
            Services.SortVirtualLines(result);
            return result;
        }
        /// <summary>
        /// </summary>
        public List<IATTVirtualLine> QueryEx(string a_provider, ATGuid? a_guidParent)
        {
            // Same as the provider Query but returns a typed list, and tests for an empty parent
            // with IsEmptyGuid.
            if (string.IsNullOrEmpty(a_provider)) 
                throw new ArgumentNullException("a_provider");

            List<IATTVirtualLine> result = new List<IATTVirtualLine>();
            IEnumerable<IntVirtualLine> virtualLines = null;
            if (a_guidParent.HasValue && !a_guidParent.Value.IsEmptyGuid)
            {
                lock (m_virtualLines)
                {
                    HashSet<IntVirtualLine> linesOfParent;
                    if (m_virtualLinesByParent.TryGetValue(a_guidParent.Value, out linesOfParent))
                        virtualLines = linesOfParent.ToList();
                }
            }
            else
                virtualLines = VirtualLines;
            
            if (virtualLines != null)
            {
                foreach (IntVirtualLine virtualLine in virtualLines)
                {
                    if (virtualLine.PrimaryLine == null || !string.Equals(virtualLine.PrimaryLine.ProviderInfo, a_provider))
                        continue;
                    // Access check (do NOT throw exception)
                    if (!ACMonitor(virtualLine.Guid, false))
                        continue;
                    result.Add(virtualLine);
                }
            }
            Services.SortVirtualLines(result);
            return result;
        }
        /// <summary>
        /// </summary>
        public int Count
        {
            // The count is read under the lock. It can change right after it is returned.
            get
            {
                lock (m_virtualLines)
                {
                    return m_virtualLines.Count;
                }
            }
        }
        /// <summary>
        /// </summary>
        public bool Contains(IATTVirtualLine a_virtualLine)
        {
            // True only when the argument is an IntVirtualLine and is the very object registered
            // for its guid. An equal line from another connection or an evicted copy gives false.
            IntVirtualLine virtualLine = a_virtualLine as IntVirtualLine;
            if (virtualLine == null)
                return false;

            lock (m_virtualLines)
            {
                if (!m_virtualLinesByGuid.TryGetValue(a_virtualLine.Guid, out virtualLine))
                    return false;
                return ReferenceEquals(virtualLine, a_virtualLine);
            }
        }
        /// <summary>
        /// </summary>
        public int IndexOf(IATTVirtualLine a_virtualLine)
        {
            // Position in insertion order, or -1 for a foreign type or an unregistered line.
            IntVirtualLine virtualLine = a_virtualLine as IntVirtualLine;
            if (virtualLine == null)
                return -1;
            lock (m_virtualLines)
            {
                return m_virtualLines.IndexOf(virtualLine);
            }
        }
        #endregion

        #region interface internals
        //--------------------------------------
        // Telephony Evvent Serialization
        //--------------------------------------
        private void EvtOnTelephonyEvent(TelephonyEventBase[] a_events)
        {
            // When the background thread is running, the batch is queued and the thread woken
            // under the lock, keeping the order of arrival. Otherwise it is handled at once on the
            // thread that delivered it.
            lock (m_muxConnect)
            {
                if (m_eventQueue != null)
                {
                    m_eventQueue.Enqueue(a_events);
                    m_eventThreadSignal.Set();
                    return;
                }
            }
            FireOnTelephonyEvent(a_events);
        }
        /// <summary>
        /// Each non-null event is dispatched by runtime type, and the first matching type test
        /// wins. A failing handler is logged and the next event in the batch is still processed. An
        /// unrecognised type is reported through Log.Fail.
        /// </summary>
        private void FireOnTelephonyEvent(TelephonyEventBase[] a_events)
        {
            if (a_events == null)
                return;

            for (int i = 0; i < a_events.Length; i++)
            {
                TelephonyEventBase e = a_events[i];
                if (e != null)
                {
                    Log.TRACE("Received event: {0}", e.GetType());
                    try
                    {
                        if (e is TelephonyEventOnPhoneSnapShot)
                            EvtOnPhoneSnapshot((TelephonyEventOnPhoneSnapShot)e);
                        else
                            if (e is TelephonyEventOnDisconnect)
                                EvtOnDisconnect((TelephonyEventOnDisconnect)e);
                            else
                                if (e is TelephonyEventOnLineAdd)
                                    EvtOnLineAdd((TelephonyEventOnLineAdd)e);
                                else
                                    if (e is TelephonyEventOnLineClose)
                                        EvtOnLineClose((TelephonyEventOnLineClose)e);
                                    else
                                        if (e is TelephonyEventOnLineError)
                                            EvtOnLineError((TelephonyEventOnLineError)e);
                                        else
                                            if (e is TelephonyEventOnLineErrorNoKeys)
                                                EvtOnLineErrorNoKeys((TelephonyEventOnLineErrorNoKeys)e);
                                            else
                                                if (e is TelephonyEventOnPBXLineChange)
                                                    EvtOnPBXLineChange((TelephonyEventOnPBXLineChange)e);
                                                else
                                                    if (e is TelephonyEventOnLineRemove)
                                                        EvtOnLineRemove((TelephonyEventOnLineRemove)e);
                                                    else
                                                        if (e is TelephonyEventOnVirtualLineAdd)
                                                            EvtOnVirtualLineAdd((TelephonyEventOnVirtualLineAdd)e);
                                                        else
                                                            if (e is TelephonyEventOnVirtualLineChange)
                                                                EvtOnVirtualLineChange((TelephonyEventOnVirtualLineChange)e);
                                                            else
                                                                if (e is TelephonyEventOnVirtualLineChangeEx)
                                                                    EvtOnVirtualLineChangeEx((TelephonyEventOnVirtualLineChangeEx)e);
                                                                else
                                                                    if (e is TelephonyEventOnVirtualLineDeinit)
                                                                        EvtOnVirtualLineDeinit((TelephonyEventOnVirtualLineDeinit)e);
                                                                    else
                                                                        if (e is TelephonyEventOnVirtualLineRemove)
                                                                            EvtOnVirtualLineRemove((TelephonyEventOnVirtualLineRemove)e);
                                                                        else
                                                                            if (e is TelephonyEventOnDialParamChange)
                                                                                EvtOnDialParamChange((TelephonyEventOnDialParamChange)e);
                                                                            else
                                                                                if (e is TelephonyEventOnSuccess)
                                                                                    EvtOnLineSuccess((TelephonyEventOnSuccess)e);
                                                                                else if (e is TelephonyEventOnAuxSrvEventsInfo)
                                                                                    EvtOnAuxSrvEventsInfo((TelephonyEventOnAuxSrvEventsInfo)e);
                                                                                else
                                                                                    if (e is TelephonyEventOnAuxSrvEventsData)
                                                                                        EvtOnAuxSrvEventsData((TelephonyEventOnAuxSrvEventsData)e);
                                                                                    else
                                                                                        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.FireOnTelephonyEvent", "unknown event");
                    }
                    catch (Exception x)
                    {
                        Log.ERROR(x);
                        ATTCltRoot.Log.LOG_ERROR("CALBEREL.Atlas.Telephony.IntCltConnection.FireOnTelephonyEvent", ResX.Ids_Log_clt_EventHandlerObj(x.ToString()));
                    }
                }
            }
        }
        //--------------------------------------
        //
        //--------------------------------------
        private void EvtOnDisconnect(TelephonyEventOnDisconnect a_event)
        {
            // A disconnect reported by the server takes the auto-reconnect path, so the wrapper
            // stays and the next OnConnected event can restore the connection.
            Log.WARNING(() => string.Format("Received disonnect: reason={0}", a_event.ServiceChangeReason));
            InternalDisconnect(true/*autoReconnect*/, a_event.ServiceChangeReason);
        }
        /// <summary>
        /// This handler and the line handlers that follow forward line-level events to the virtual
        /// line found by guid. An event for an unknown virtual line is dropped.
        /// </summary>
        private void EvtOnLineAdd(TelephonyEventOnLineAdd a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnLineAdd(a_event.Line, a_event.ServiceChangeReason);
        }
        private void EvtOnLineClose(TelephonyEventOnLineClose a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnLineClose(a_event.Line, a_event.Error, a_event.Message, a_event.ServiceChangeReason);
        }

        private void EvtOnLineError(TelephonyEventOnLineError a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnLineError(a_event.Line, a_event.Error, a_event.Message, a_event.AsyncData);
        }
        private void EvtOnLineErrorNoKeys(TelephonyEventOnLineErrorNoKeys a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnLineErrorNoKeys(a_event.Line, a_event.Error, a_event.Message, a_event.Key, a_event.ConfKey, a_event.AsyncData);
        }
        private void EvtOnLineSuccess(TelephonyEventOnSuccess a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnLineSuccess(a_event.Line, a_event.Key, a_event.ConfKey, a_event.AsyncData);
        }

        private void EvtOnPBXLineChange(TelephonyEventOnPBXLineChange a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnPBXLineChange(a_event.Line, a_event.LineNew, a_event.ServiceChangeReason);
        }
        private void EvtOnLineRemove(TelephonyEventOnLineRemove a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnLineRemove(a_event.Line, a_event.ServiceChangeReason);
        }
        private void EvtOnPhoneSnapshot(TelephonyEventOnPhoneSnapShot a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnPhoneSnapshot(a_event.Line, a_event.EventIdx, a_event.Stream);
        }
        private void EvtOnVirtualLineAdd(TelephonyEventOnVirtualLineAdd a_event)
        {
            // Ignored unless InService. Lines added during InitAfterConnect are loaded by that
            // method instead.
            if (!IsConnected)
                return;
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
            {
                // A line that already exists is reported through Log.Fail and its capabilities are
                // refreshed. OnVirtualLineAdd is not raised again.
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnVirtualLineAdd", "virtualline exists");
                virtualLine.UpdateCaps();
            }
            else
            {
                try
                {
                    string name;
                    int type;
                    int flags;
                    string accGuid;
                    int priority;
                    // The event carries only the guid, so name, type, flags, account and priority
                    // are fetched from the server. A failure here aborts before OnVirtualLineAdd
                    // is raised.
                    TelephonyClient.GetVirtualLineInfo(a_event.VirtualLine.ToString(), out name, out type, out flags, out accGuid, out priority);

                    virtualLine = new IntVirtualLine(this, a_event.VirtualLine,
                                                name, (enumVirtualLineType)type, (enumVirtualLineFlags)flags, new ATGuid(accGuid), priority);
                    AddVirtualLine(virtualLine);
                }
                catch (Exception x)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnVirtualLineAdd", "Create new line failed: {0}", x);
                    return;
                }
                try
                {
                    // The line is already registered, so handlers can find it through Find or the
                    // queries.
                    if (OnVirtualLineAdd != null)
                        OnVirtualLineAdd(this, virtualLine, a_event.ServiceChangeReason);
                }
                catch (Exception x)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnVirtualLineAdd", "OnVirtualLineAdd failed: {0}", x);
                }
            }
        }
        private void EvtOnVirtualLineChange(TelephonyEventOnVirtualLineChange a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnVirtualLineChange(a_event.VirtualLineChange);
        }

        private void EvtOnVirtualLineChangeEx(TelephonyEventOnVirtualLineChangeEx a_event)
        {
            // The guid, change and flag arrays are parallel. Guids not in the registry are
            // skipped.
            for (int i = 0; i < a_event.VirtualLine.Length; ++i)
            {
                IntVirtualLine virtualLine = Find(a_event.VirtualLine[i], false) as IntVirtualLine;
                if (virtualLine != null)
                    virtualLine.FireOnVirtualLineChangeEx(a_event.VirtualLineChange[i], a_event.VirtualLineFlags[i]);
            }
        }
        //--------------------------------------
        //
        //--------------------------------------
        private void EvtOnVirtualLineDeinit(TelephonyEventOnVirtualLineDeinit a_event)
        {
            // A deinit event leaves the line registered. Only the remove event below takes it out
            // of the registry.
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
                virtualLine.FireOnVirtualLineDeinit(a_event.ServiceChangeReason);
        }
        private void EvtOnVirtualLineRemove(TelephonyEventOnVirtualLineRemove a_event)
        {
            IntVirtualLine virtualLine = Find(a_event.VirtualLine, false) as IntVirtualLine;
            if (virtualLine != null)
            {
                // The line is taken out of the registry before it is deinitialized and
                // OnVirtualLineRemove is raised, so handlers no longer find it through Find or the
                // queries.
                RemoveVirtualLine(virtualLine);

                virtualLine.FireOnVirtualLineDeinit(a_event.ServiceChangeReason);
                try
                {
                    if (OnVirtualLineRemove != null)
                        OnVirtualLineRemove(this, virtualLine, a_event.ServiceChangeReason);
                }
                catch (Exception x)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnVirtualLineRemoved", "OnVirtualLineRemove failed: {0}", x);
                }
            }
        }
        private void EvtOnDialParamChange(TelephonyEventOnDialParamChange a_event)
        {
            // Passes the new modify time, so a cached dial-parameter object is evicted only when
            // its time differs.
            ResetCnoService(a_event.Guid, a_event.ModifyTime);
        }
        private void EvtOnAuxSrvEventsInfo(TelephonyEventOnAuxSrvEventsInfo a_event)
        {
            // The register and unregister bits build a key table grouped by event id, and each
            // matching server-side object gets FireOnRegister with those keys and a flag that is
            // true for register. A single event may also carry the active/inactive bits handled
            // below.
            if (((int)a_event.Flags & (/*enumAuxSrvFlags.AUXSRVFLAGS_KEYS_REGISTER*/4 | /*enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER*/8)) != 0)
            {
                IntAuxSrvEventsKeyTable table = new IntAuxSrvEventsKeyTable();
                table.CmdRange(IntAuxSrvEventsKeyTable.CmdEnum.Add, a_event.EventIds, a_event.Keys);

                if (ATTCltRoot.Log.IsDebugEnabled)
                {
                    if (((int)a_event.Flags & /*enumAuxSrvFlags.AUXSRVFLAGS_KEYS_REGISTER*/4) != 0)
                        ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnAuxSrvEventsInfo", "register: {0}", table.Trace());
                    else
                        ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnAuxSrvEventsInfo", "unregister: {0}", table.Trace());
                }

                // Perform events callback
                lock (m_listAuxSrvEventsServer.SyncRoot)
                {
                    IDictionaryEnumerator iterEventId = table.GetEnumerator();
                    while (iterEventId.MoveNext())
                    {
                        // Event ids with no registered server-side object are skipped.
                        ATTAuxSrvEventsServer auxSrvEventsServer = AuxSrv_FindEventsServer((int)iterEventId.Key);
                        if (auxSrvEventsServer != null)
                            auxSrvEventsServer.FireOnRegister((ArrayList)iterEventId.Value,
                                                 ((int)a_event.Flags & /*enumAuxSrvFlags.AUXSRVFLAGS_KEYS_REGISTER*/4) != 0);
                    }
                }
            }
            // The active and inactive bits go to the client-side objects of each listed event id.
            // The value passed to FireOnActive is true only when the active bit is set.
            if (((int)a_event.Flags & (/*enumAuxSrvFlags.AUXSRVFLAGS_ACTIVE,*/1 | /*enumAuxSrvFlags.AUXSRVFLAGS_INACTIVE*/2)) != 0)
            {
                if (ATTCltRoot.Log.IsDebugEnabled)
                {
                    if (((int)a_event.Flags & (/*enumAuxSrvFlags.AUXSRVFLAGS_ACTIVE,*/1)) != 0)
                        ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnAuxSrvEventsInfo",
                                                     "active: {0}", a_event.EventIds);
                    else
                        ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnAuxSrvEventsInfo",
                                                     "inactive: {0}", a_event.EventIds);
                }

                lock (m_listAuxSrvEventsClient.SyncRoot)
                {
                    foreach (int nEventId in a_event.EventIds)
                    {
                        ATTAuxSrvEventsClient auxSrvEventsClient = AuxSrv_FindEventsClient(nEventId);
                        if (auxSrvEventsClient != null)
                            auxSrvEventsClient.FireOnActive(((int)a_event.Flags & (/*enumAuxSrvFlags.AUXSRVFLAGS_ACTIVE,*/1)) != 0);
                    }
                }
            }
        }
        /// <summary>
        /// Groups the incoming data by event id and hands each group to the client-side object of
        /// that id. Ids without an object are ignored.
        /// </summary>
        private void EvtOnAuxSrvEventsData(TelephonyEventOnAuxSrvEventsData a_event)
        {
            IntAuxSrvEventsDataTable table = new IntAuxSrvEventsDataTable();
            table.AddRange(a_event.EventIds, a_event.Keys, a_event.Flags, a_event.Data);

            if (ATTCltRoot.Log.IsDebugEnabled)
                ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.EvtOnAuxSrvEventsData", "change: {0}", table.Trace());

            // Perform events callback
            lock (m_listAuxSrvEventsClient.SyncRoot)
            {
                IDictionaryEnumerator iterEventId = table.GetEnumerator();
                while (iterEventId.MoveNext())
                {
                    ATTAuxSrvEventsClient auxSrvEventsClient = AuxSrv_FindEventsClient((int)iterEventId.Key);
                    if (auxSrvEventsClient != null)
                        auxSrvEventsClient.FireOnChange((ATTAuxSrvEventsDataList)iterEventId.Value);
                }
            }
        }
        #endregion

        #region interfaces for derived classes
        //--------------------------------------
        // Access Check (derived classes)
        //--------------------------------------
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACOwner(ATGuid a_guidVirtualLine, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACMonitor(ATGuid a_guidVirtualLine, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_number"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACDial(ATGuid a_guidVirtualLine, ATTCallNumber a_number, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACDrop(ATGuid a_guidVirtualLine, bool a_bThrow) { return true; }
        /// <summary>
        /// </summary>		
        protected internal virtual bool ACPickup(ATGuid a_guidVirtualLine, bool a_bThrow) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nMode"></param>
        /// <param name="a_nCallState"></param>
        /// <param name="a_nCallStateHistory"></param>
        /// <param name="a_nCallFlags"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACTransfer(ATGuid a_guidVirtualLine,
                                                    enumTransferModes a_nMode,
                                                    enumCallStates a_nCallState,
                                                    enumCallStates a_nCallStateHistory,
                                                    enumCallStateFlags a_nCallFlags,
                                                    bool a_bThrow)
        {
            // Default access rule: everything is allowed. Derived classes override these checks.
            return true;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nMode"></param>
        /// <param name="a_nCallState"></param>
        /// <param name="a_nCallStateHistory"></param>
        /// <param name="a_nCallFlags"></param>
        /// <param name="a_target"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACTransfer(ATGuid a_guidVirtualLine,
                                                    enumTransferModes a_nMode,
                                                    enumCallStates a_nCallState,
                                                    enumCallStates a_nCallStateHistory,
                                                    enumCallStateFlags a_nCallFlags,
                                                    ATTCallNumber a_target,
                                                    bool a_bThrow)
        {
            // The transfer check with a target is permissive by default as well.
            return true;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_pickupGroupID"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACLinePickupGroup(ATGuid a_guidVirtualLine, string a_pickupGroupID, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_target"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACLinePickupDirected(ATGuid a_guidVirtualLine, ATTCallNumber a_target, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACGetLineState(ATGuid a_guidVirtualLine, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACGetCallState(ATGuid a_guidVirtualLine, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nType"></param>
        /// <param name="a_nCallState"></param>
        /// <param name="a_nCallStateHistory"></param>
        /// <param name="a_nCallFlags"></param>
        /// <param name="a_partner"></param>
        /// <param name="a_teamRelations"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual ACResult ACGetCallNumber(ATGuid a_guidVirtualLine,
                                                      enumCallNumbers a_nType,
                                                      enumCallStates a_nCallState,
                                                      enumCallStates a_nCallStateHistory,
                                                      enumCallStateFlags a_nCallFlags,
                                                      ATTCallNumber a_partner,
                                                      ATTCallNumber[] a_teamRelations,
                                                      bool a_bThrow)
        {
            // Grants plain ACTrue, never ACTrueWithDynamicRight, by default.
            return ACResult.ACTrue;
        }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nFeature"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACGetFeatureForward(ATGuid a_guidVirtualLine, enumFeatures a_nFeature, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nFeature"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACGetFeatureForwardNumber(ATGuid a_guidVirtualLine, enumFeatures a_nFeature, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nFeature"></param>
        /// <param name="a_target"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACSetFeatureForward(ATGuid a_guidVirtualLine, enumFeatures a_nFeature, ATTCallNumber a_target = null, bool a_bThrow = true) { return true; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_nType"></param>
        /// <param name="a_nCallState"></param>
        /// <param name="a_nCallStateHistory"></param>
        /// <param name="a_nCallFlags"></param>
        /// <param name="a_partner"></param>
        /// <param name="a_teamRelations"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual ACResult ACGetCallInfo(ATGuid a_guidVirtualLine,
                                                    enumCallInfo a_nType,
                                                    enumCallStates a_nCallState,
                                                    enumCallStates a_nCallStateHistory,
                                                    enumCallStateFlags a_nCallFlags,
                                                    ATTCallNumber a_partner,
                                                    ATTCallNumber[] a_teamRelations,
                                                    bool a_bThrow)
        { return ACResult.ACTrue; }

        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_infos"></param>
        /// <returns></returns>
        protected internal virtual enumCallInfo ACMaskCallInfos(ATGuid a_guidVirtualLine, enumCallInfo a_infos) { return a_infos; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_modes"></param>
        /// <returns></returns>
        protected internal virtual enumTransferModes ACMaskTransferModes(ATGuid a_guidVirtualLine, enumTransferModes a_modes) { return a_modes; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_modes"></param>
        /// <returns></returns>
        protected internal virtual enumCompleteModes ACMaskCompleteModes(ATGuid a_guidVirtualLine, enumCompleteModes a_modes) { return a_modes; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_flags"></param>
        /// <returns></returns>
        protected internal virtual enumLineStates ACMaskLineFlags(ATGuid a_guidVirtualLine, enumLineStates a_flags) { return a_flags; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_flags"></param>
        /// <returns></returns>
        protected internal virtual enumLinePickupFlags ACMaskLinePickupFlags(ATGuid a_guidVirtualLine, enumLinePickupFlags a_flags) { return a_flags; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_flags"></param>
        /// <returns></returns>
        protected internal virtual enumCallStateFlags ACMaskCallFlags(ATGuid a_guidVirtualLine, enumCallStateFlags a_flags) { return a_flags; }

        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_flags"></param>
        /// <returns></returns>
        protected internal virtual enumCallStateFlags2 ACMaskCallFlags2(ATGuid a_guidVirtualLine, enumCallStateFlags2 a_flags) { return a_flags; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_features"></param>
        /// <returns></returns>
        protected internal virtual enumFeatures ACMaskFeatures(ATGuid a_guidVirtualLine, enumFeatures a_features) { return a_features; }
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_guidLine"></param>
        /// <param name="a_guidCall"></param>
        /// <param name="a_caps"></param>
        /// <returns></returns>
        protected internal virtual enumTransferModes ACMaskConferenceCaps(ATGuid a_guidVirtualLine, ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_caps) { return a_caps; }
        //--------------------------------------
        //
        //--------------------------------------
        /// <summary>
        /// </summary>
        /// <param name="a_guidVirtualLine"></param>
        /// <param name="a_guidLine"></param>
        /// <param name="a_guidCall"></param>
        /// <param name="a_action"></param>
        /// <param name="a_bThrow"></param>
        /// <returns></returns>
        protected internal virtual bool ACConference(ATGuid a_guidVirtualLine, ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_action, bool a_bThrow) { return true; }
        /// <summary>
        /// </summary>
        protected internal virtual ATGuid? GetAuthenticatedUserGuid() { return null; }
        #endregion

        #region internals  AuxSrv_Events
        //--------------------------------------
        // Auxiliary Server Events: Client Side
        //--------------------------------------
        internal ATTAuxSrvEventsClient AuxSrv_CreateEventsClient(int a_nEventId)
        {
            // Event ids must be positive. The same id always returns the same client object, and a
            // new object is added to the list so that reconnects and disconnects reach it.
            if (a_nEventId <= 0)
                throw new ArgumentOutOfRangeException("a_nEventId");

            lock (m_listAuxSrvEventsClient.SyncRoot)
            {
                ATTAuxSrvEventsClient auxSrvEvents = AuxSrv_FindEventsClient(a_nEventId);
                if (auxSrvEvents != null)
                    return auxSrvEvents;
                auxSrvEvents = new ATTAuxSrvEventsClient(this, a_nEventId);
                m_listAuxSrvEventsClient.Add(auxSrvEvents);
                return auxSrvEvents;
            }
        }
        /// <summary>
        /// Linear search over the synchronized list. Returns null for an unknown id.
        /// </summary>
        internal ATTAuxSrvEventsClient AuxSrv_FindEventsClient(int a_nEventId)
        {
            lock (m_listAuxSrvEventsClient.SyncRoot)
            {
                foreach (ATTAuxSrvEventsClient auxSrvEventsClient in m_listAuxSrvEventsClient)
                {
                    if (auxSrvEventsClient.EventId == a_nEventId)
                        return auxSrvEventsClient;
                }
            }
            return null;
        }
        private void AuxSrv_DisonnectClient()
        {
            // Pending batch registrations are dropped, then each client object is told about the
            // disconnect.
            m_tableAuxSrvClientRegister.Clear();

            lock (m_listAuxSrvEventsClient.SyncRoot)
            {
                foreach (ATTAuxSrvEventsClient auxSrvEventsClient in m_listAuxSrvEventsClient)
                {
                    auxSrvEventsClient.Disconnect();
                }
            }
        }
        /// <summary>
        /// Called from InitAfterConnect so that every client object can register again after a
        /// (re)connect.
        /// </summary>
        private void AuxSrv_ConnectClient()
        {
            lock (m_listAuxSrvEventsClient.SyncRoot)
            {
                foreach (ATTAuxSrvEventsClient auxSrvEventsClient in m_listAuxSrvEventsClient)
                {
                    auxSrvEventsClient.Connect();
                }
            }
        }
        /// <summary>
        /// In batch mode the keys are merged into the shared table and sent when the outermost
        /// AuxSrv_EndBatchClient runs. Otherwise a one-entry table is sent at once. A non-positive
        /// id throws before anything is recorded.
        /// </summary>
        internal void AuxSrv_UpdateEventsClient(int a_nEventId, ArrayList a_keys, bool a_bRegister, bool a_bBatchMode, int a_nFlags)
        {
            if (a_nEventId <= 0)
                throw new ArgumentOutOfRangeException("a_nEventId");

            IntAuxSrvEventsKeyTable.CmdEnum action = a_bRegister ? IntAuxSrvEventsKeyTable.CmdEnum.Add : IntAuxSrvEventsKeyTable.CmdEnum.Remove;
            if (a_bBatchMode)
            {
                lock (m_tableAuxSrvClientRegister.SyncRoot)
                {
                    m_tableAuxSrvClientRegister.CmdSingle(action, a_nEventId, a_keys);
                }
            }
            else
            {
                IntAuxSrvEventsKeyTable intAuxSrvEventsKeyTable = new IntAuxSrvEventsKeyTable(true);
                intAuxSrvEventsKeyTable.CmdSingle(action, a_nEventId, a_keys);
                AuxSrv_UpdateEventsClient(intAuxSrvEventsKeyTable, a_nFlags);
            }
        }
        /// <summary>
        /// An empty table sends nothing. Removals are sent before additions, each with the caller's
        /// flags added. The table is cleared only after both calls succeed, so after a failure the
        /// entries stay for the next flush and the exception is rethrown.
        /// </summary>
        private void AuxSrv_UpdateEventsClient(IntAuxSrvEventsKeyTable a_table, int a_nFlags)
        {
            if (a_table.Count == 0)
                return;
            if (ATTCltRoot.Log.IsDebugEnabled)
                ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.AuxSrv_UpdateEventsClient",
                                             "register: {0}", a_table.Trace());

            try
            {
                int[] eventIds;
                string[] strKeys;

                //
                a_table.Export(IntAuxSrvEventsKeyTable.CmdEnum.Remove, out eventIds, out strKeys);
                if (eventIds.Length != 0)
                    TelephonyClient.AuxSrvUpdateEventsClient(eventIds, strKeys, (int)(/*enumAuxSrvFlags.AUXSRVFLAGS_KEYS_UNREGISTER*/8 | a_nFlags));

                // register
                a_table.Export(IntAuxSrvEventsKeyTable.CmdEnum.Add, out eventIds, out strKeys);
                if (eventIds.Length != 0)
                    TelephonyClient.AuxSrvUpdateEventsClient(eventIds, strKeys, (int)(/*enumAuxSrvFlags.AUXSRVFLAGS_KEYS_REGISTER*/4 | a_nFlags));
                //
                a_table.Clear();
            }
            catch (Exception x)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.AuxSrv_UpdateEventsClient", x);
                throw;
            }
        }

        internal void AuxSrv_StartBatchClient()
        {
            // Batch calls nest: Start, Start, End returns false with depth 1, and the second End
            // flushes and returns true.
            Interlocked.Increment(ref m_nBatchClient);
        }
        internal bool AuxSrv_EndBatchClient()
        {
            // Only the call that brings the depth to zero or below flushes the pending
            // registrations. An End without a matching Start therefore flushes too.
            int nBatchMode = Interlocked.Decrement(ref m_nBatchClient);
            if (nBatchMode > 0)
                return false;

            // satisfy server events
            lock (m_tableAuxSrvClientRegister.SyncRoot)
            {
                AuxSrv_UpdateEventsClient(m_tableAuxSrvClientRegister, 0);
            }

            return true;

        }
        internal bool AuxSrv_BatchClient
        {
            // True while at least one client batch is open.
            get { return m_nBatchClient > 0; }
        }

        //--------------------------------------
        // Auxiliary Server Events: Server Side
        //--------------------------------------
        internal ATTAuxSrvEventsServer AuxSrv_CreateEventsServer(int a_nEventId, bool a_bLocalBatchMode)
        {
            // Event ids must be positive. The same id returns the existing server object, and
            // a_bLocalBatchMode applies only when a new object is created.
            if (a_nEventId <= 0)
                throw new ArgumentOutOfRangeException("a_nEventId");

            lock (m_listAuxSrvEventsServer.SyncRoot)
            {
                ATTAuxSrvEventsServer auxSrvEvents = AuxSrv_FindEventsServer(a_nEventId);
                if (auxSrvEvents != null)
                    return auxSrvEvents;
                auxSrvEvents = new ATTAuxSrvEventsServer(this, a_nEventId, a_bLocalBatchMode);
                m_listAuxSrvEventsServer.Add(auxSrvEvents);
                return auxSrvEvents;
            }
        }
        /// <summary>
        /// Linear search over the server-side list. Returns null for an unknown id.
        /// </summary>
        internal ATTAuxSrvEventsServer AuxSrv_FindEventsServer(int a_nEventId)
        {
            lock (m_listAuxSrvEventsServer.SyncRoot)
            {
                foreach (ATTAuxSrvEventsServer auxSrvEventsServer in m_listAuxSrvEventsServer)
                {
                    if (auxSrvEventsServer.EventId == a_nEventId)
                        return auxSrvEventsServer;
                }
            }
            return null;
        }

        private void AuxSrv_DisonnectServer()
        {
            // Pending active states and pending event data are dropped before the server objects
            // are told about the disconnect.
            m_tableAuxSrvServerActive.Clear();
            m_tableAuxSrvServerEvents.Clear();
            lock (m_listAuxSrvEventsServer.SyncRoot)
            {
                foreach (ATTAuxSrvEventsServer auxSrvEventsServer in m_listAuxSrvEventsServer)
                {
                    auxSrvEventsServer.Disconnect();
                }
            }
        }

        /// <summary>
        /// Called from InitAfterConnect before the client side so that server objects announce
        /// themselves again.
        /// </summary>
        private void AuxSrv_ConnectServer()
        {
            lock (m_listAuxSrvEventsServer.SyncRoot)
            {
                foreach (ATTAuxSrvEventsServer auxSrvEventsServer in m_listAuxSrvEventsServer)
                {
                    auxSrvEventsServer.Connect();
                }
            }
        }
        internal void AuxSrv_StartBatchServer()
        {
            // Server-side batch depth uses a long counter with Interlocked, and its reads go
            // through Interlocked.Read.
            Interlocked.Increment(ref m_nBatchServer);
        }
        internal bool AuxSrv_EndBatchServer()
        {
            // When the depth reaches zero the pending active states are sent first and then the
            // collected event data, each under its own table's lock.
            long nBatchMode = Interlocked.Decrement(ref m_nBatchServer);
            if (nBatchMode > 0)
                return false;

            // satisfy server events
            lock (m_tableAuxSrvServerActive.SyncRoot)
            {
                AuxSrv_UpdateEventsServer(m_tableAuxSrvServerActive);
            }
            lock (m_tableAuxSrvServerEvents.SyncRoot)
            {
                AuxSrv_FireEvents(m_tableAuxSrvServerEvents);
            }

            return true;
        }
        internal bool AuxSrv_BatchServer
        {
            get { return Interlocked.Read(ref m_nBatchServer) > 0; }
        }
        /// <summary>
        /// Marks an event id active or inactive without keys. It is recorded in the batch table, or
        /// sent at once through a one-entry table.
        /// </summary>
        internal void AuxSrv_UpdateEventsServer(int a_nEventId, bool a_bActive, bool a_bBatchMode)
        {
            if (a_nEventId <= 0)
                throw new ArgumentOutOfRangeException("a_nEventId");
            IntAuxSrvEventsKeyTable.CmdEnum action = a_bActive ? IntAuxSrvEventsKeyTable.CmdEnum.Add : IntAuxSrvEventsKeyTable.CmdEnum.Remove;
            if (a_bBatchMode)
            {
                lock (m_tableAuxSrvServerActive.SyncRoot)
                {
                    m_tableAuxSrvServerActive.CmdEmpty(action, a_nEventId);
                }
            }
            else
            {
                IntAuxSrvEventsKeyTable intAuxSrvEventsKeyTable = new IntAuxSrvEventsKeyTable(true);
                intAuxSrvEventsKeyTable.CmdEmpty(action, a_nEventId);
                AuxSrv_UpdateEventsServer(intAuxSrvEventsKeyTable);
            }
        }
        /// <summary>
        /// Inactive ids are sent before active ones, and the table is cleared only after both calls
        /// succeed. On failure the error is logged and rethrown.
        /// </summary>
        private void AuxSrv_UpdateEventsServer(IntAuxSrvEventsKeyTable a_table)
        {
            if (a_table.Count == 0)
                return;

            if (ATTCltRoot.Log.IsDebugEnabled)
                ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.AuxSrv_UpdateEventsServer", "active: {0}",
                                             a_table.Trace());

            try
            {
                int[] eventIds;

                //
                a_table.Export(IntAuxSrvEventsKeyTable.CmdEnum.Remove, out eventIds);
                if (eventIds.Length != 0)
                    TelephonyClient.AuxSrvUpdateEventsServer(eventIds, (int)/*enumAuxSrvFlags.AUXSRVFLAGS_INACTIVE*/2);

                // active
                a_table.Export(IntAuxSrvEventsKeyTable.CmdEnum.Add, out eventIds);
                if (eventIds.Length != 0)
                    TelephonyClient.AuxSrvUpdateEventsServer(eventIds, (int)/*enumAuxSrvFlags.AUXSRVFLAGS_ACTIVE*/1);

                // clear
                a_table.Clear();
            }
            catch (Exception x)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.AuxSrv_UpdateEventsServer", x);
                throw;
            }
        }

        /// <summary>
        /// Fires a list of data items for one event id, recorded in the batch table or sent at once
        /// through a one-entry table.
        /// </summary>
        internal void AuxSrv_FireEvents(int a_nEventId, ATTAuxSrvEventsDataList a_listData, bool a_bBatchMode)
        {
            if (a_nEventId <= 0)
                throw new ArgumentOutOfRangeException("a_nEventId");

            if (a_bBatchMode)
            {
                lock (m_tableAuxSrvServerEvents.SyncRoot)
                {
                    m_tableAuxSrvServerEvents.AddSingle(a_nEventId, a_listData);
                }
            }
            else
            {
                IntAuxSrvEventsDataTable intAuxSrvEventsDataTable = new IntAuxSrvEventsDataTable();
                intAuxSrvEventsDataTable.AddSingle(a_nEventId, a_listData);
                AuxSrv_FireEvents(intAuxSrvEventsDataTable);
            }
        }

        /// <summary>
        /// Single-item variant of the call above, with the same positive-id check and the same
        /// batch or immediate choice.
        /// </summary>
        internal void AuxSrv_FireEvents(int a_nEventId, ATTAuxSrvEventsData a_data, bool a_bBatchMode)
        {
            if (a_nEventId <= 0)
                throw new ArgumentOutOfRangeException("a_nEventId");

            if (a_bBatchMode)
            {
                lock (m_tableAuxSrvServerEvents.SyncRoot)
                {
                    m_tableAuxSrvServerEvents.Add(a_nEventId, a_data);
                }
            }
            else
            {
                IntAuxSrvEventsDataTable intAuxSrvEventsDataTable = new IntAuxSrvEventsDataTable();
                intAuxSrvEventsDataTable.Add(a_nEventId, a_data);
                AuxSrv_FireEvents(intAuxSrvEventsDataTable);
            }
        }

        /// <summary>
        /// Exports the table as four parallel arrays, one entry per data item, and sends them in
        /// one call. The table is cleared only after a successful send.
        /// </summary>
        private void AuxSrv_FireEvents(IntAuxSrvEventsDataTable a_table)
        {
            if (a_table.Count == 0)
                return;

            if (ATTCltRoot.Log.IsDebugEnabled)
                ATTCltRoot.Log.LOG_DEBUGHIGH("CALBEREL.Atlas.Telephony.IntCltConnection.AuxSrv_FireEvents", "change: {0}",
                                             a_table.Trace());

            try
            {
                int[] eventIds;
                string[] dataKeys;
                enumAuxSrvFlags[] dataFlags;
                string[] dataData;

                a_table.Export(out eventIds, out dataKeys, out dataFlags, out dataData);
                if (eventIds.Length != 0)
                    TelephonyClient.AuxSrvFireEvents(eventIds, dataKeys, dataFlags, dataData);

                //
                a_table.Clear();
            }
            catch (Exception x)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntCltConnection.AuxSrv_FireEvents", x);
                throw;
            }
        }
        #endregion
    }
}
