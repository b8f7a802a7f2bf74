using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using Unity;


namespace CALBEREL.Atlas.Telephony.WebRTC
{
	/// <summary>
	/// Implements the WebRTC session interface for the telephony server.
	/// To monitor the state of the WCF interface, use the <see cref="IsInService"/> property.
	/// Use <see cref="Construct(IUnityContainer, IATLog, string, Action{ATTWebRTCService}, ATTWebRTCSessionType[])"/> to create new instances of this class.
	/// </summary>
	public sealed class ATTWebRTCService : ATPropertyChangedBase, ITelephonyWebRTCServiceCallback, IDisposable
	{
		/// <summary>
		/// Creates a new instance of this class and attempts to start the WCF functions.
		/// </summary>
		/// <param name="a_unity">
		/// Specifies the Unity container used to obtain the <see cref="ITelephonyWebRTCService"/> implementation.</param>
		/// <param name="a_log">Specifies the log, may be <c>null</c>.</param>
		/// <param name="a_instanceName">Specifies an optional instance name prefix used for debugging.</param>
		/// <param name="a_onConstructed">Specifies an optional callback invoked right after construction before the method returns.</param>
		/// <param name="a_monitorAllSessions">
		/// Specifies an optional set of session types to monitor. Sessions received by this service which match one of the given
		/// session types are added to the <see cref="Sessions"/> collection.
		/// The list is passed to the server using <see cref="ITelephonyWebRTCService.StartEx"/>.
		/// If the list contains no types, the additional monitoring is disabled (default).
		/// </param>
		public static ATTWebRTCService Construct(IUnityContainer a_unity, IATLog a_log = null,
			string a_instanceName = null, Action<ATTWebRTCService> a_onConstructed = null,
			ATTWebRTCSessionType[] a_monitorAllSessions = null)
		{
			// The callback runs before Init, so a caller can attach handlers or read Sessions
			// before the first Start request is sent.
			var instance = new ATTWebRTCService(a_unity, a_log, a_instanceName, a_monitorAllSessions);
			a_onConstructed?.Invoke(instance);
			instance.Init();
			return instance;
		}

		private ATTWebRTCService(IUnityContainer a_unity, IATLog a_log, string a_instanceName, ATTWebRTCSessionType[] a_monitorAllSessions)
		{
			Log = ATLogVerifier.Verify(a_log);

			// The per-process counter makes every instance name unique even when the same prefix,
			// or no prefix, is given; a null prefix yields just the number, e.g. "3".
			m_instanceName = $"{a_instanceName}{Interlocked.Increment(ref s_instanceId)}";
			m_logSource = $"ATTWebRTCService({m_instanceName})";
			LogSource = new ATLogSourceHelper(a_log, () => m_logSource);

			// Duplicates are removed and an empty or null list becomes null, so MonitorAllSessions
			// is either null or holds at least one distinct type.
			MonitorAllSessions = a_monitorAllSessions != null && a_monitorAllSessions.Distinct().Any() ? a_monitorAllSessions.Distinct().ToArray() : null;

			Sessions = new ATReadOnlyObservableCollection<ATTWebRTCSession>(m_sessions, true);
			m_service = ATContractWrapper<ITelephonyWebRTCService, ITelephonyWebRTCServiceCallback>.Create(a_unity, this);
			m_service.OnConnected += m_service_OnConnected;
			m_service.OnDisconnected += m_service_OnDisconnected;
		}

		private void Init()
		{
			if (m_service.IsConnected)
			{
				Log.TRACE(() => $"{this}: Connecting...");

				try
				{
					// Servers reporting client version 117 or later accept the monitored types;
					// older ones only know Start, so monitoring is never requested from them.
					if ((int)m_service.ClientVersion >= 117)
					{
						m_service.Interface.StartEx(MonitorAllSessions);
					}
					else
					{
						m_service.Interface.Start();
					}
				}
				catch (Exception ex)
				{
					Log.ERROR(ex);
				}
			}
			else
			{
				Log.TRACE(() => $"{this}: WCF disconnected");
			}
		}

		private void m_service_OnConnected(object sender, ATEventArg<bool> e)
		{
			if (m_disposed)
			{
				return;
			}

			try
			{
				// A reconnect requests the monitored types again, like Init, on servers that support them.
				if ((int)m_service.ClientVersion >= 117)
				{
					m_service.Interface.StartEx(MonitorAllSessions);
				}
				else
				{
					m_service.Interface.Start();
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		private void m_service_OnDisconnected(object sender, ATEventArg<string> e)
		{
			if (m_disposed)
			{
				return;
			}

			IsInService = false;
			// ToList takes a snapshot because SetDisconnectedState may change m_sessions while the
			// loop runs.
			m_sessions.ToList().ForEach(x => x.SetDisconnectedState(ATTWebRTCSessionStateReason.ServiceDisconnected));
		}

		/// <summary>
		/// Implements the logic for <see cref="ToString()"/>.
		/// </summary>
		public override string ToString()
		{
			return ToString(true);
		}

		/// <summary>
		/// Implements the logic for <see cref="ToString()"/> with the a_withStateInfo parameter.
		/// </summary>
		/// <param name="a_withStateInfo">Specifies whether to include state information or not.</param>
		public string ToString(bool a_withStateInfo)
		{
			// Passing false gives the bare name without reading the state properties.
			return a_withStateInfo ? $"ATTWebRTCService({m_instanceName}): inService={IsInService}, sessions={m_sessions.Count}, active={ActiveSessions}" : $"ATTWebRTCService({m_instanceName})";
		}

		/// <summary>
		/// Releases all resources of this service and ends all remote sessions.
		/// </summary>
		public void Dispose()
		{
			if (m_disposed)
			{
				return;
			}

			// Set first so that connection and server callbacks arriving during teardown return
			// early instead of touching the sessions.
			m_disposed = true;
			IsInService = false;

			// Sessions are moved to the disconnected state before Stop is sent, so they see
			// ServiceDisposed even if Stop fails or the connection is already down.
			m_sessions.ToList().ForEach(x => x.SetDisconnectedState(ATTWebRTCSessionStateReason.ServiceDisposed));

			try
			{
				if (m_service.IsConnected)
				{
					m_service.Interface.Stop();
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}

			// Called after Stop so the wrapper is released last.
			ATCSServices.SafeDispose(m_service);
		}

		/// <summary>
		/// Supports the <see cref="IsInService"/> property.
		/// </summary>
		public static readonly ATPropertyInfo IsInServiceProperty = ATPropertyInfo.Create<ATTWebRTCService>(c => c.IsInService);
		/// <summary>
		/// Supports the <see cref="Sessions"/> property.
		/// </summary>
		public static readonly ATPropertyInfo SessionsProperty = ATPropertyInfo.Create<ATTWebRTCService>(c => c.Sessions, false, false);
		/// <summary>
		/// Indicates the current service state.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool IsInService
		{
			get => AutoGet(false);
			private set => AutoSet(value);
		}

		/// <summary>
		/// Creates a new outbound peer connection for the given target, e.g. a user number. For this session the <see cref="ITelephonyWebRTCSession"/>
		/// interface is used.
		/// </summary>
		/// <param name="a_owner">
		/// Specifies the session owner. If <c>null</c>, the owner returned by the server is used.
		/// </param>
		/// <param name="a_type">Specifies the session type.</param>
		/// <param name="a_target">Specifies the call target.</param>
		/// <param name="a_application">May specify an optional application receiving the session using its application key and its identifier.</param>
		/// <returns>Returns the new session.</returns>
		public async Task<ATTWebRTCSession> CreateSessionAsync(ATUri a_owner, ATTWebRTCSessionType a_type, string a_target, (ATGuid application, string applicationKey)? a_application =null)
		{
			// A null owner is allowed; the owner returned by the server is then used.
			if (a_owner != null && !ATUri.IsUriValidAndNotEmpty(a_owner, true, ATUri.UriKind.C4BUC, ATUri.UriKind.Session))
			{
				throw new ArgumentOutOfRangeException(nameof(a_owner));
			}
			if (a_target == null)
			{
				throw new ArgumentNullException(nameof(a_target));
			}
			if (!ATTWebRTCSession.ValidateTarget(a_target).valid)
			{
				throw new ArgumentOutOfRangeException(nameof(a_target));
			}

			ATGuid id;
			ATUri owner;
			try
			{
				(id,owner) =
					await m_service.Interface.CreateSessionAsync(a_owner, a_type, a_target, a_application).ContinueWithThreadPool(false);

				// The session keeps both the server's owner and the requested owner, falling back
				// to the server's owner when none was given.
				var session = new ATTWebRTCSession(this, id, owner, a_owner ?? owner, a_type, a_target, a_application, LogSource);
				// The list and both lookup tables are updated under the collection lock with
				// notifications suspended, so observers never see a session in one of them but not
				// the others.
				using (new ATAutoLock(m_sessions, ATAutoLock.LockMode.UpdateOrCreate))
				{
					using (m_sessions.SuspendChanges())
					{
						m_sessions.Add(session);
						m_sessionsById.TryAdd(session.Id, session);
						// Owner lists are immutable, so a list handed out earlier is never changed
						// by a later add.
						m_sessionsByOwner.AddOrUpdate(session.Owner, k => ImmutableList<ATTWebRTCSession>.Empty.Add(session), (k, v) => v.Add(session));
					}
				}

				LogSource.TRACE(() => $"{session}: created");
				return session;
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				// The error is logged and rethrown, so the caller still sees the failure; no
				// session is registered when the server call fails.
				throw;
			}
		}

		/// <summary>
		/// Contains all active sessions. The collection is read-only, but changeable.
		/// 
		/// Depending on the <see cref="MonitorAllSessions"/> setting of the constructor, the collection may also contain
		/// monitored sessions of other <see cref="ATTWebRTCSession.Owner"/> instances.
		/// </summary>
		public ATReadOnlyObservableCollection<ATTWebRTCSession> Sessions { get; }

		/// <summary>
		/// Attempts to find a session by its ID.
		/// </summary>
		/// <param name="a_sessionId">Specifies the sessions ID as returned by <see cref="CreateSessionAsync(ATUri, ATTWebRTCSessionType, string, ValueTuple{ATGuid,string}?)"/>.</param>
		/// <returns>Returns the session or <c>null</c>.</returns>
		public ATTWebRTCSession FindSessionById(ATGuid a_sessionId)
		{
			if (m_sessionsById.TryGetValue(a_sessionId, out var session))
			{
				return session;
			}

			return null;
		}

		/// <summary>
		/// Attempts to find sessions by their owner URI.
		/// </summary>
		/// <param name="a_user">Specifies the URI.</param>
		/// <returns>Returns a list of sessions or <c>null</c>.</returns>
		public List<ATTWebRTCSession> FindSessionsByOwner(ATUri a_user)
		{
			if (a_user == null)
			{
				return null;
			}
			// An owner whose sessions were all removed keeps an empty list in the table, which is
			// reported as null like an unknown owner.
			if (m_sessionsByOwner.TryGetValue(a_user, out var list) && list.Count > 0)
			{
				return list.ToList();
			}
			return null;
		}

		internal void DisposeSession(ATGuid a_sessionId, bool a_release)
		{
			using (new ATAutoLock(m_sessions, ATAutoLock.LockMode.UpdateOrCreate))
			{
				using (m_sessions.SuspendChanges())
				{
					// A repeated call for the same ID finds nothing and returns, so the server
					// release is sent at most once per registered session.
					if (!m_sessionsById.TryRemove(a_sessionId, out var session))
					{
						return;
					}
					m_sessions.Remove(session);
					// The owner key is never removed; its list only shrinks, possibly to empty.
					m_sessionsByOwner.AddOrUpdate(session.Owner, k => ImmutableList<ATTWebRTCSession>.Empty, (k, v) => v.Remove(session));
				}
			}

			try
			{
				if (a_release && m_service.IsConnected)
				{
					// The release is sent without waiting and only while connected; a failure of
					// the returned task is not reported here.
					m_service.Interface.ReleaseSessionAsync(a_sessionId).Forget();
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		internal Task<ATTWebRTCConfig> GetConfigAsync(ATTWebRTCSession a_session)
		{
			ValidateSession(a_session);

			return m_service.Interface.GetConfigAsync(a_session.Id);
		}

		internal Task<ATGuid> InitAsync(ATTWebRTCSession a_session, string a_sdp)
		{
			ValidateSession(a_session);

			return m_service.Interface.InitSessionAsync(a_session.Id, a_sdp);
		}

		internal Task<string> ConnectAsync(ATTWebRTCSession a_session, ATGuid a_connectionId)
		{
			ValidateSession(a_session);

			return m_service.Interface.ConnectSessionAsync(a_session.Id, a_connectionId);
		}

		internal Task DisconnectAsync(ATTWebRTCSession a_session, ATGuid a_connectionId)
		{
			ValidateSession(a_session);

			return m_service.Interface.DisconnectSessionAsync(a_session.Id, a_connectionId);
		}

		internal Task AddLocalCandidatesAsync(ATTWebRTCSession a_session, ATGuid a_connectionId, string a_sdp)
		{
			ValidateSession(a_session);

			return m_service.Interface.AddLocalCandidatesAsync(a_session.Id, a_connectionId, a_sdp);
		}

		internal Task<string> UpdateAsync(ATTWebRTCSession a_session, ATGuid a_connectionId, string a_sdp)
		{
			ValidateSession(a_session);

			return m_service.Interface.UpdateSessionAsync(a_session.Id, a_connectionId, a_sdp);
		}

		internal Task SetMediaStateAsync(ATTWebRTCSession a_session, ATGuid a_connectionId, ATTWebRTCSessionState a_state)
		{
			ValidateSession(a_session);

			return m_service.Interface.SetMediaStateAsync(a_session.Id, a_connectionId, a_state);
		}

		/// <summary>
		/// Interlocked keeps the count correct when sessions change state on different threads; it
		/// is only used for the ToString output.
		/// </summary>
		internal void UpdateActiveSessions(bool a_add)
		{
			if (a_add)
			{
				Interlocked.Increment(ref m_activeSessions);
				return;
			}

			Interlocked.Decrement(ref m_activeSessions);
		}

		void ITelephonyWebRTCServiceCallback.OnServiceChanged(bool a_inService, string a_diagnostic)
		{
			try
			{
				if (m_disposed)
				{
					return;
				}

				// Repeated notifications with the same state are ignored, so sessions are not
				// reset twice.
				if (IsInService == a_inService)
				{
					return;
				}

				if (a_inService)
				{
					// On returning to service the collection is cleared before IsInService becomes
					// true; the ID and owner tables are not cleared here.
					m_sessions.Clear();
					IsInService = a_inService;
				}
				else
				{
					IsInService = a_inService;
					// On losing service the flag is cleared first, then every session is marked
					// disconnected from a snapshot.
					m_sessions.ToList().ForEach(x => x.SetDisconnectedState(ATTWebRTCSessionStateReason.ServiceDisconnected));
				}
				Log.INFO(() => $"{this}, {a_diagnostic}");
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		void ITelephonyWebRTCServiceCallback.OnSessionChanged(ATTWebRTCSessionDTO a_data)
		{
			try
			{
				if (m_disposed)
				{
					return;
				}

				// Events for unknown IDs are only accepted for active sessions whose monitor type
				// is in MonitorAllSessions; all others are logged and dropped.
				if (!m_sessionsById.TryGetValue(a_data.Id, out var session))
				{
					// Support for monitoring applications: clients may request a list of session types to monitor
					var monitored = false;
					if (a_data.State.IsActive())
					{
						if (a_data.MonitorData.HasValue)
						{
							if ((MonitorAllSessions?.Contains(a_data.MonitorData.Value.type)).GetValueOrDefault(false))
							{
								session = new ATTWebRTCSession(this, a_data, LogSource);
								// Unlike CreateSessionAsync this path adds without taking the
								// collection lock.
								using (m_sessions.SuspendChanges())
								{
									m_sessions.Add(session);
									m_sessionsById.TryAdd(session.Id, session);
									m_sessionsByOwner.AddOrUpdate(session.Owner, k => ImmutableList<ATTWebRTCSession>.Empty.Add(session), (k, v) => v.Add(session));
								}
								monitored = true;
							}
						}
					}

					if (!monitored)
					{
						Log.TRACE(() => $"Ignored event {a_data}");
						return;
					}
				}

				session.HandleOnSessionChanged(a_data);
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		/// <summary>
		/// Every server request goes through this check, so requests for disposed services, null
		/// sessions or sessions already removed throw before reaching the server.
		/// </summary>
		private void ValidateSession(ATTWebRTCSession a_session)
		{
			if (m_disposed) {
				throw new ObjectDisposedException(ToString());
			}
			if (a_session == null)
			{
				throw new ArgumentNullException(nameof(a_session));
			}
			if (!m_sessionsById.ContainsKey(a_session.Id))
			{
				throw new ArgumentException($"Unknown session {a_session}", nameof(a_session));
			}
		}

		/// <summary>
		/// Counter used to create unique instance names.
		/// </summary>
		private static long s_instanceId = 0L;
		private readonly ATContractWrapper<ITelephonyWebRTCService, ITelephonyWebRTCServiceCallback> m_service;
		private readonly IATLog Log;
		private readonly IATLog LogSource;

		private readonly string m_instanceName;
		private readonly string m_logSource;
		private bool m_disposed;
		private int m_activeSessions;

		private readonly ATObservableCollection<ATTWebRTCSession> m_sessions = new ATObservableCollection<ATTWebRTCSession>(true);
		private readonly System.Collections.Concurrent.ConcurrentDictionary<ATUri, ImmutableList<ATTWebRTCSession>> m_sessionsByOwner = new System.Collections.Concurrent.ConcurrentDictionary<ATUri, ImmutableList<ATTWebRTCSession>>();
		private readonly System.Collections.Concurrent.ConcurrentDictionary<ATGuid, ATTWebRTCSession> m_sessionsById = new System.Collections.Concurrent.ConcurrentDictionary<ATGuid, ATTWebRTCSession>();

		/// <summary>
		/// Indicates whether monitored sessions shall be disposed automatically. Default is <c>true</c>.
		/// </summary>
		public bool AutoDisposeMonitoredSessions { get; set; } = true;

		/// <summary>
		/// Contains the session types of other users' sessions that are monitored by this client, or <c>null</c> if monitoring is disabled.
		/// </summary>
		public ATTWebRTCSessionType[] MonitorAllSessions { get; }
		private int ActiveSessions => m_activeSessions;
	}
}
