/*
 * Acts as the client-side endpoint of a server screen sharing service and mirrors the server's
 * sessions as local ATTScreenSharingSession objects. Construct builds the instance, runs an
 * optional setup hook, then starts the service. On every (re)connect the service is started again.
 * Session creation, server callbacks and client actions all run one after another through
 * m_eventQueue. That queue adds or updates sessions in m_sessionsById and m_sessions. Disconnect
 * and Dispose clear IsInService and set every known session to Closed.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using Unity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.ScreenSharing
{
    /// <summary>
    /// Client Ansprechpartner zum serverseitigen ScreenSharingService
    /// </summary>
    public sealed class ATTScreenSharingService : ATPropertyChangedBase, IDisposable, ITelephonyScreenSharingServiceCallback
    {
        /// <summary>
        /// The value behind IsInService is held through AutoGet/AutoSet keyed on this descriptor,
        /// and change notifications are raised for it.
        /// </summary>
        public static readonly ATPropertyInfo IsInServiceProperty = ATPropertyInfo.Create((ATTScreenSharingService c) => c.IsInService, true, false);
        public static readonly ATPropertyInfo SessionsProperty = ATPropertyInfo.Create((ATTScreenSharingService c) => c.Sessions, false, false);

        /// <summary>
        /// Holds the server contract and routes its callbacks into this instance. Its connect and
        /// disconnect events drive the Start calls and the closing of sessions.
        /// </summary>
        private readonly ATContractWrapper<ITelephonyScreenSharingService, ITelephonyScreenSharingServiceCallback> m_service;
        private readonly IATLog Log;
        private readonly string m_instanceName;
        private readonly string m_logSource;
        private bool m_disposed;
        /// <summary>
        /// Backs the public Sessions view. Sessions are added only in AddOrUpdateSessionAsync and
        /// removed only in RemoveSession.
        /// </summary>
        private readonly ATObservableCollection<ATTScreenSharingSession> m_sessions = new ATObservableCollection<ATTScreenSharingSession>(true);
        /// <summary>
        /// Session lookup by id. Its AddOrUpdate decides whether a server notification creates a
        /// new session or refreshes an existing one.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, ATTScreenSharingSession> m_sessionsById = new ConcurrentDictionary<ATGuid, ATTScreenSharingSession>();
        /// <summary>
        /// Pending onCreated callbacks, keyed by the session id chosen in CreateSessionAsync. Each
        /// callback is removed and invoked at most once, on whichever path first creates that
        /// session locally.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, Action<ATTScreenSharingSession>> m_sessionsCreated = new ConcurrentDictionary<ATGuid, Action<ATTScreenSharingSession>>();
        /// <summary>
        /// Runs session creation, the server callbacks and queued client actions one at a time, in
        /// the order they were enqueued.
        /// </summary>
        private readonly ATTaskQueueEx m_eventQueue = new ATTaskQueueEx((TaskScheduler)null);

        /// <summary>
        /// c'tor
        /// </summary>
        /// <param name="a_log">optional, liefert ein eigenes ATLogSourceHelper()</param>
        /// <param name="a_instanceName">optional, der Name für dieses Objekt</param>
        private ATTScreenSharingService(IUnityContainer a_unity, IATLog a_log, string a_instanceName)
        {
            ServiceId = ATGuid.NewGuid();
            // With no instance name the format yields "<id>/", and TrimEnd drops the slash to
            // leave "<id>". With "Desk" the result is "<id>/Desk".
            m_instanceName = string.Format("{0}/{1}", ServiceId, a_instanceName).TrimEnd('/');
            m_logSource = "ATTScreenSharingService(" + m_instanceName + ")";
            Log = new ATLogSourceHelper(a_log, () => m_logSource);

            Sessions = new ATReadOnlyObservableCollection<ATTScreenSharingSession>(m_sessions);

            // The connect handlers are attached here, but the first explicit Start happens in
            // Init, after Construct has run the caller's hook.
            m_service = ATContractWrapper<ITelephonyScreenSharingService, ITelephonyScreenSharingServiceCallback>.Create(a_unity, this);
            m_service.OnConnected += m_service_OnConnected;
            m_service.OnDisconnected += m_service_OnDisconnected;
        }

        private void Init()
        {
            // If the wrapper is already connected, Start is sent now. Otherwise the OnConnected
            // handler sends it later. Failures are logged, not thrown.
            if (m_service.IsConnected)
            {
                this.Log.TRACE(() => "Connecting...");
                try { m_service.Interface.Start(); }
                catch (Exception ex) { this.Log.ERROR(ex); }
            }
            else
            {
                this.Log.TRACE(() => "WCF disconnected");
            }
        }

        /// <summary>
        /// This is the only way to create an instance, because the constructor is private.
        /// a_onConstructed runs before Init, so subscriptions made there are in place before Start
        /// is sent to the server.
        /// </summary>
        public static ATTScreenSharingService Construct(IUnityContainer a_unity, IATLog a_log = null, string a_instanceName = null, Action<ATTScreenSharingService> a_onConstructed = null)
        {
            var screenSharing = new ATTScreenSharingService(a_unity, a_log, a_instanceName);
            a_onConstructed?.Invoke(screenSharing);
            screenSharing.Init();
            return screenSharing;
        }

        public override string ToString()
        {
            return ToString(true);
        }

        public string ToString(bool a_withStateInfo)
        {
            if (a_withStateInfo)
                return $"ATTScreenSharingService({m_instanceName}): inService={IsInService}, sessions={m_sessions.Count}";
            return "ATTScreenSharingService(" + m_instanceName + ")";
        }

        public void Dispose()
        {
            // Makes a repeated Dispose a no-op. The flag also makes every connection event and
            // server callback return early from now on.
            if (m_disposed) return;
            m_disposed = true;

            AutoSet(false, IsInServiceProperty);
            // Loops over a copy of the list, so changes to m_sessions while sessions are being
            // closed do not disturb the loop.
            m_sessions.ToList().ForEach(x => x.SetState(ATTScreenSharingSessionState.Closed));
            try
            {
                // Stop is sent only while connected. Any error is logged so the wrapper is still
                // disposed.
                if (m_service.IsConnected)
                    m_service.Interface.Stop();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
            ATCSServices.SafeDispose(m_service);
        }

        /// <summary>
        /// ID dieses Services
        /// </summary>
        public ATGuid ServiceId { get; }

        [ATSupportPropertyChanged(true)]
        public bool IsInService { get { return AutoGet(false); } }

        /// <summary>
        /// Liste der aktuellen Screen Sharing Sessions
        /// </summary>
        public ATReadOnlyObservableCollection<ATTScreenSharingSession> Sessions { get; }

        /// <summary>
        /// Reads the concurrent dictionary directly, without going through the event queue.
        /// </summary>
        public bool TryGetSession(ATGuid a_sessionId, out ATTScreenSharingSession a_session)
        {
            return m_sessionsById.TryGetValue(a_sessionId, out a_session);
        }

        /// <summary>
        /// Builds the member list, registers a_onCreated, asks the server to create the session,
        /// then creates the local session on the event queue and returns it. Errors are logged and
        /// rethrown.
        /// </summary>
        public async Task<ATTScreenSharingSession> CreateSessionAsync(
            ATUri                           a_presenterId,
            ATUri[]                         a_memberIds         = null,
            Func<ATUri, string[]>           a_getConnectionKeys = null,
            ATTScreenSharingSessionFlags    a_flags             = ATTScreenSharingSessionFlags.Empty,
            Action<ATTScreenSharingSession> a_onCreated         = null,
            string                          a_diagnostic        = null)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_presenterId)) throw new ArgumentNullException(nameof(a_presenterId));
            if (a_getConnectionKeys == null) throw new ArgumentNullException(nameof(a_getConnectionKeys));


            //---.---|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|

            var members = new List<ATTScreenSharingMember>();
            var memberIds = new HashSet<ATUri>();
            List<(ATGuid id, string key)> presenterConnectionKeys = null;

            var keys = a_getConnectionKeys(a_presenterId);
            // The presenter must yield at least one connection key.
            if (keys == null || keys.Length == 0) throw new ArgumentException("Presenter needs at least one connection!", nameof(a_getConnectionKeys));
            // Each key gets a fresh connection id. Keys ["a","b"] become [(g1,"a"),(g2,"b")], and
            // g1 is passed to the presenter's member as the third argument.
            presenterConnectionKeys = keys.Select(key => (ATGuid.NewGuid(), key)).ToList();
            members.Add(new ATTScreenSharingMember(a_presenterId, presenterConnectionKeys, presenterConnectionKeys[0].id));
            memberIds.Add(a_presenterId);

            if (a_memberIds != null)
            {
                foreach (var uri in a_memberIds)
                {
                    // A presenter that appears again in a_memberIds is skipped. Any other repeated
                    // id throws, so [p, x, x] adds x once and then fails on the second x.
                    if (uri == a_presenterId) continue;
                    if (memberIds.Contains(uri)) throw new ArgumentOutOfRangeException(nameof(a_memberIds));
                    // Unlike the presenter's keys, a member's keys are not checked and may be null
                    // or empty.
                    keys = a_getConnectionKeys?.Invoke(uri);
                    members.Add(new ATTScreenSharingMember(uri, keys?.Select(key => (ATGuid.NewGuid(), key))));
                    memberIds.Add(uri);
                }
            }

            //---.---|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|

            var sessionId = ATGuid.NewGuid();
            try
            {
                // The same array is sent to the server and used to build the local session.
                var _members = members.ToArray();

                // Im Fehlerfall muss die Instanz wieder entfernt werden - siehe auch catch
                if (a_onCreated != null) { if (!m_sessionsCreated.TryAdd(sessionId, a_onCreated)) throw new InvalidOperationException("OnCreated failed"); }

                // a_noUpdate is true on the following line. If OnSessionCreated has already built
                // the session, the existing instance is returned unchanged.
                await m_service.Interface.CreateSessionAsync(ServiceId, sessionId, _members, a_flags, a_diagnostic).ContinueWithThreadPool();

                var session = await m_eventQueue.EnqueueFunc2(() => AddOrUpdateSessionAsync(ServiceId, sessionId, _members, a_flags, ATTScreenSharingSessionState.Unknown, a_diagnostic, true)).ContinueWithThreadPool();
                return session;
            }
            catch (Exception ex)
            {
                // Drops the pending callback so it cannot fire later for a session whose creation
                // failed here.
                m_sessionsCreated.TryRemove(sessionId, out var dummy1);
                this.Log.ERROR(ex);
                throw;
            }
        }

        internal void RemoveSession(ATTScreenSharingSession a_session)
        {
            // The dictionary entry is removed only when the session was actually in the list.
            if (m_sessions.Remove(a_session))
                m_sessionsById.TryRemove(a_session.Id, out var dummy);
        }

        internal ITelephonyScreenSharingService Service
        {
            get { return m_service.Interface; }
        }

        /// <summary>
        /// Sende Aktionen des Clients (presenter, members) zum Server
        /// </summary>
        internal async Task QueueActionAsync(ATTScreenSharingSession a_session, Action a_action)
        {
            // Awaiting this completes once the action has run on the queue. Exceptions from the
            // action are logged and not passed to the caller.
            if (a_session == null) throw new ArgumentNullException(nameof(a_session));
            if (a_action == null) throw new ArgumentNullException(nameof(a_action));

            try
            {
                await m_eventQueue.EnqueueAction(a_action).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(() => $"Queuing action for session {a_session} failed: {ex}");
            }
        }

        /// <summary>
        /// Eine Session anlegen oder aktualisieren anhand vom Server empfangener Informationen
        /// </summary>
        private Task<ATTScreenSharingSession> AddOrUpdateSessionAsync(ATGuid a_serviceId, ATGuid a_sessionId, ATTScreenSharingMember[] a_members, ATTScreenSharingSessionFlags a_flags, ATTScreenSharingSessionState a_state, string a_diagnostic = null, bool a_noUpdate = false)
        {
            // Fall: ein anderer Service (auch auf einem anderen Host) hat Session erzeugt    

            //---.---|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|

            var created = true;
            // The add factory builds and fills a new session. The update factory refreshes an
            // existing one unless a_noUpdate is set. The captured created flag records which of
            // the two ran.
            ATTScreenSharingSession session = m_sessionsById.AddOrUpdate(a_sessionId,
                (sessionId) =>
                {
                    created = true;
                    var _session = new ATTScreenSharingSession(this, a_serviceId, a_sessionId, a_flags, Log);
                    _session.SetState(a_state);
                    _session.AddOrUpdateMembers(a_members);
                    _session.SetDiagnostic(a_diagnostic);
                    return _session;
                },
                (sessionId, s) =>
                {
                    created = false;
                    if (!a_noUpdate) // beim Anlegen der Session vom selben Client ist keine Aktualisierung nötig
                    {
                        s.SetState(a_state);
                        s.AddOrUpdateMembers(a_members);
                        s.SetDiagnostic(a_diagnostic);
                    }
                    return s;
                });

            //---.---|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|----|

            if (created)
            {
                // Eine Aktion, die beim Anlegen der Session ausgeführt werden soll
                if (m_sessionsCreated.TryRemove(session.Id, out var onCreated))
                {
                    // The onCreated callback runs before the session appears in Sessions. An
                    // exception from it is logged, and the session is still added.
                    try
                    {
                        onCreated.Invoke(session);
                    }
                    catch (Exception ex)
                    {
                        this.Log.ERROR(ex);
                    }
                }

                m_sessions.Add(session);
            }
                

            // All work here is synchronous. The Task wrapper only matches the shape that
            // EnqueueFunc2 expects.
            return Task.FromResult(session);
        }

        #region EVENTS ---------------------------------------------------

        private void m_service_OnConnected(object sender, ATEventArg<bool> e)
        {
            if (m_disposed) return;
            try
            {
                // Start is sent again on every reconnect, so the server side is re-established
                // after a connection loss.
                m_service.Interface.Start();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
        }

        private void m_service_OnDisconnected(object sender, ATEventArg<string> e)
        {
            if (m_disposed) return;

            // The sessions are marked Closed but kept in both collections. A later
            // OnSessionCreated with the same id refreshes the existing object.
            AutoSet(false, IsInServiceProperty);
            m_sessions.ToList().ForEach(x => x.SetState(ATTScreenSharingSessionState.Closed));
            this.Log.INFO(()=> $"IsInService={IsInService}");
        }

        void ITelephonyScreenSharingServiceCallback.OnServiceChanged(bool a_inService, string a_diagnostic)
        {
            if (m_disposed) return;

            try
            {
                // IsInService is set directly on the callback thread rather than through the event
                // queue.
                AutoSet(a_inService, IsInServiceProperty);
                this.Log.INFO(()=> $"IsInService={IsInService}");
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
        }

        async void ITelephonyScreenSharingServiceCallback.OnSessionCreated(
            ATGuid a_serviceId, 
            ATGuid a_sessionId, 
            ATTScreenSharingMember[] a_members, 
            ATTScreenSharingSessionFlags a_flags, 
            ATTScreenSharingSessionState a_state,
            string a_diagnostic)
        {
            if (m_disposed) return;

            try
            {
                // a_noUpdate stays false, so a repeated notification for a known session refreshes
                // its state, members and diagnostic. Because the method is async void, exceptions
                // are caught and logged here.
                await m_eventQueue.EnqueueFunc2(() => AddOrUpdateSessionAsync(a_serviceId, a_sessionId, a_members, a_flags, a_state, a_diagnostic)).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
        }

        async void ITelephonyScreenSharingServiceCallback.OnSessionState(ATGuid a_sessionId, ATTScreenSharingSessionState a_state)
        {
            if (m_disposed) return;

            try
            {
                // State updates for session IDs not known here are dropped. The lookup runs on the
                // queue, so a session created earlier in the queue is found.
                await m_eventQueue.EnqueueAction(() =>
                {
                    if (TryGetSession(a_sessionId, out var session))
                        session.SetState(a_state);
                }).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
        }

        async void ITelephonyScreenSharingServiceCallback.OnMembersAddOrUpdate(ATGuid a_sessionId, ATTScreenSharingMember[] a_members)
        {
            if (m_disposed) return;

            try
            {
                // As with state updates, members for an unknown session id are dropped, and the
                // lookup is ordered behind earlier queued creations.
                await m_eventQueue.EnqueueAction(() =>
                {
                    if (TryGetSession(a_sessionId, out var session))
                        session.AddOrUpdateMembers(a_members);
                }).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
        }

        async void ITelephonyScreenSharingServiceCallback.OnMembersRemove(ATGuid a_sessionId, ATUri[] a_memberIds)
        {
            if (m_disposed) return;

            try
            {
                // Removal of members is queued the same way, and an unknown session id is ignored.
                await m_eventQueue.EnqueueAction(() =>
                {
                    if (TryGetSession(a_sessionId, out var session))
                        session.RemoveMembers(a_memberIds);
                }).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
            }
        }
        #endregion
    }
}
