/*
 * Models one WebRTC session, owned by a user or device and aimed at a parsed target, and tracks a
 * (State, Reason) pair and a connection id as change-notifying properties. Callers drive the
 * connection through ConnectAsync, AddLocalCandidatesAsync, UpdateAsync and DisconnectAsync, and
 * each of these hands its work to the owning service. Server events arrive as DTOs through
 * HandleOnSessionChanged and are applied by SetActiveState or SetDisconnectedState under the
 * property write lock. Every state change passes through UpdateActiveSessions, so the service's
 * active-session count moves whenever the session enters or leaves an active state. Monitored
 * sessions are built from a DTO, only mirror events, and reject the caller-driven operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;

#pragma warning disable CA1034 // Nested types should not be visible

namespace CALBEREL.Atlas.Telephony.WebRTC
{
	public sealed class ATTWebRTCSession : ATPropertyChangedBase, IDisposable, IATExtensibleObject<ATTWebRTCSession>
	{
		/// <summary>
		/// Builds a caller-driven session. The session id must be non-empty, the owner must be a
		/// valid device or external-object URI, and the target must pass ValidateTarget, whose
		/// parsed parts are kept in TargetData. OwnerGuid stays null unless the owner parses as an
		/// XMPP user.
		/// </summary>
		internal ATTWebRTCSession(ATTWebRTCService a_service, ATGuid a_sessionId, ATUri a_owner, ATUri a_ownerOriginal, ATTWebRTCSessionType a_type, string a_target, (ATGuid App, string Name)? a_application = null, IATLog? a_log = null)
		{
			Log = a_log.Verify();
			Service = a_service ?? throw new ArgumentNullException(nameof(a_service));
			Owner = a_owner ?? throw new ArgumentNullException(nameof(a_owner));
			OwnerOriginal = a_ownerOriginal ?? throw new ArgumentNullException(nameof(a_ownerOriginal));
			if (ATUserCltServices.TryParseXPhoneUserConstXmpp(Owner) is var ownerTuple && ownerTuple.HasValue)
				OwnerGuid = ownerTuple.Value.Guid;
			Target = a_target ?? throw new ArgumentNullException(nameof(a_target));
			// Example: "meeting:42" passes with MeetingNumber 42, while "meeting:0" fails and
			// throws ArgumentOutOfRangeException.
			var validateTarget = ValidateTarget(a_target);
			if (!validateTarget.IsValid)
				throw new ArgumentOutOfRangeException(nameof(a_target));
			TargetData = validateTarget.Data;
			if (a_sessionId.IsEmptyGuid)
				throw new ArgumentNullException(nameof(a_sessionId));
			if (!ATUri.IsUriValidAndNotEmpty(a_owner, ATUri.UriKind.DeviceOrExternalObject, true))
				throw new ArgumentOutOfRangeException(nameof(a_owner));
			Id = a_sessionId;
			Type = a_type;
			Application = a_application;
		}

		/// <summary>
		/// Builds a monitored session from a server DTO and accepts only DTOs that carry
		/// MonitorData. The owner also serves as OwnerOriginal, and the target is parsed without
		/// being rejected, so an unparsable target leaves TargetData at its default.
		/// </summary>
		internal ATTWebRTCSession(ATTWebRTCService a_service, ATTWebRTCSessionDTO a_data, IATLog? a_log = null)
		{
			Log = a_log.Verify();
			Service = a_service ?? throw new ArgumentNullException(nameof(a_service));
			if (a_data == null)
				throw new ArgumentNullException(nameof(a_data));
			if (!a_data.MonitorData.HasValue)
				throw new ArgumentOutOfRangeException(nameof(a_data), "Only creation of monitored sessions is supported!");
			Owner = a_data.MonitorData.Value.Owner ?? throw new ArgumentOutOfRangeException(nameof(a_data), "Invalid MonitorData");
			OwnerOriginal = Owner;
			if (ATUserCltServices.TryParseXPhoneUserConstXmpp(Owner) is var ownerTuple && ownerTuple.HasValue)
				OwnerGuid = ownerTuple.Value.Guid;
			Target = a_data.MonitorData.Value.Target ?? throw new ArgumentNullException(nameof(a_data), "Invalid MonitorData");
			TargetData = ValidateTarget(Target).Data;
			Id = a_data.Id;
			if (Id.IsEmptyGuid)
				throw new ArgumentNullException(nameof(a_data), "Invalid MonitorData");
			Type = a_data.MonitorData.Value.Type;
			IsMonitored = true;
		}

		public override string ToString() => ToString(true);

		public string ToString(bool a_withStateInfo)
		{
			if (a_withStateInfo)
				return $"{Service.ToString(false)}.{nameof(ATTWebRTCSession)}({Id}, {ConnectionId}, {Owner}, {Type:F}, {Target}): state={State}";
			else
				return $"{Service.ToString(false)}.{nameof(ATTWebRTCSession)}({Id}, {ConnectionId}, {Owner}, {Type:F}, {Target})";
		}

		/// <summary>
		/// Parses a target by its prefix and fills exactly one part. "room:" needs a non-empty
		/// guid, "meeting:" a positive long, "wellknown:" a non-blank trimmed name, and "screen:" a
		/// client address and an app guid separated by '|' or '@'. Each Substring offset equals the
		/// length of its prefix, and any other or malformed input returns s_invalidTarget.
		/// </summary>
		public static (bool IsValid, (ATGuid? RoomGuid, long? MeetingNumber, string? WellKnownName, (ATGuid App, string ClientAddress)? Application) Data) ValidateTarget(string a_target)
		{
			if (string.IsNullOrWhiteSpace(a_target))
				return s_invalidTarget;
			if (a_target.StartsWith("room:"))
			{
				var g = default(ATGuid);
				if (ATGuid.TryParse(a_target.Substring(5), ref g) && !g.IsEmptyGuid)
					return (true, (g, null, null, null));
			}
			else if (a_target.StartsWith("meeting:"))
			{
				if (long.TryParse(a_target.Substring(8), out var g) && g > 0)
					return (true, (null, g, null, null));
			}
			else if (a_target.StartsWith("wellknown:"))
			{
				var n = a_target.Substring(10).Trim();
				if (!string.IsNullOrEmpty(n))
					return (true, (null, null, n, null));
			}
			else if (a_target.StartsWith("screen:"))
			{
				// Example: "screen:host1|<guid>" splits into ["host1", "<guid>"], with the address
				// first, and the address is trimmed. An extra separator makes the length differ
				// from 2, so the target fails.
				var d = a_target.Substring(7).Split('|', '@');
				var g = default(ATGuid);
				if (d.Length == 2 && ATGuid.TryParse(d[1], ref g) && !string.IsNullOrWhiteSpace(d[0]))
					return (true, (null, null, null, (g, d[0].Trim())));
			}
			return s_invalidTarget;
		}
		/// <summary>
		/// Shared failure result, with IsValid false and every part of Data null.
		/// </summary>
		private static readonly (bool IsValid, (ATGuid? RoomGuid, long? MeetingNumber, string? WellKnownName, (ATGuid App, string ClientAddress)? Application) Data) s_invalidTarget = (false, default);

		private readonly ATTWebRTCService Service;
		private readonly IATLog Log;
		/// <summary>
		/// 0 while the session is live and 1 once Dispose has run. After that the setters and
		/// SetMediaState stop changing anything.
		/// </summary>
		private int m_disposed;

		/// <summary>
		/// ConnectionId
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public ATGuid ConnectionId
		{
			get { return AutoGet(ATGuid.Empty); }
			// Ignored after disposal, so late server events cannot change a disposed session.
			private set
			{
				if (m_disposed == 1)
					return;
				AutoSet(value);
			}
		}
		/// <summary>
		/// <see cref="ConnectionId"/> property info.
		/// </summary>
		public static readonly ATPropertyInfo ConnectionIdProperty = ATPropertyInfo.Create<ATTWebRTCSession>(c => c.ConnectionId, true, false);

		/// <summary>
		/// Runs only once, guarded by the interlocked flag. It forces (Disconnected,
		/// SessionDisposed), lowers the service's active count if the session was active, and then
		/// asks the service to drop the session. The state is written through
		/// AutoSetAndValidateUpdate directly because the State setter already ignores writes once
		/// m_disposed is 1.
		/// </summary>
		public void Dispose()
		{
			if (Interlocked.CompareExchange(ref m_disposed, 1, 0) != 0)
				return;
			AutoSetAndValidateUpdate((ATTWebRTCSessionState.Disconnected, ATTWebRTCSessionStateReason.SessionDisposed), (o, n) =>
			{
				UpdateActiveSessions(o.State, n.State);
				return Tuple.Create(true, n);
			}, StateProperty);
			Service.DisposeSession(Id, !IsMonitored);
			return;
		}

		private IExtensionCollection<ATTWebRTCSession>? m_extensions;

		/// <summary>
		/// Creates the collection lazily. CompareExchange makes racing first callers share one
		/// instance: the losing caller gets the winner's collection, and the winning caller falls
		/// through to its own stored instance.
		/// </summary>
		public IExtensionCollection<ATTWebRTCSession> Extensions => m_extensions ?? System.Threading.Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATTWebRTCSession>(this), null) ?? m_extensions;

		public bool HasExtensions => m_extensions?.Count > 0;

		public void ClearExtensions() => m_extensions?.Clear();

		public ATGuid Id { get; }

		public bool IsMonitored { get; }

		public (ATGuid App, string Name)? Application { get; }

		public ATUri Owner { get; }

		public ATUri OwnerOriginal { get; }

		public ATGuid? OwnerGuid { get; }

		public ATTWebRTCSessionType Type { get; }

		public string Target { get; }

		public (ATGuid? RoomGuid, long? MeetingNumber, string? WellKnownName, (ATGuid App, string ClientAddress)? Application) TargetData { get; }

		[SuppressMessage("Style", "IDE0075:Simplify conditional expression", Justification = "<Pending>")]
		[SuppressMessage("Style", "IDE0029:Use coalesce expression", Justification = "<Pending>")]
		[SuppressMessage("Style", "IDE0030:Use coalesce expression", Justification = "<Pending>")]
		[ATSupportPropertyChanged(true)]
		public (ATTWebRTCSessionState State, ATTWebRTCSessionStateReason Reason) State
		{
			// Reads as the default of both enums until a value is first set.
			get { return AutoGet(((default, default))); }
			private set
			{
				if (m_disposed == 1)
					return;
				// The validator receives the old and new pairs, adjusts the service's active
				// count, and accepts the new value unchanged.
				AutoSetAndValidateUpdate(value, (o, n) =>
				{
					UpdateActiveSessions(o.State, n.State);
					return Tuple.Create(true, n);
				});
			}
		}
		/// <summary>
		/// <see cref="State"/> property info.
		/// </summary>
		public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<ATTWebRTCSession>(c => c.State, true, false);

		/// <summary>
		/// Only a session that is still New or Connecting may move into an active state.
		/// </summary>
		private static readonly HashSet<ATTWebRTCSessionState> s_statesBeforeSetActive = new HashSet<ATTWebRTCSessionState> { ATTWebRTCSessionState.New, ATTWebRTCSessionState.Connecting };

		/// <summary>
		/// Succeeds only when the requested state counts as active, the current reason is None, and
		/// the current state is New or Connecting; otherwise it returns false and changes nothing.
		/// It can record the connection id in the same step, with change notifications suspended
		/// while both properties are written. The lock is released before logging.
		/// </summary>
		internal bool SetActiveState(ATTWebRTCSessionState a_state, ATGuid? a_connectionId = null)
		{
			if (!a_state.IsActive())
				return false;
			using (var autoLock = DefaultPropertyLock.Lock(ATAutoLock.LockMode.WriteLock))
			{
				if (State.Reason != ATTWebRTCSessionStateReason.None)
					return false;
				if (!s_statesBeforeSetActive.Contains(State.State))
					return false;
				using (SuspendPropertyChanged())
				{
					if (a_connectionId.HasValue)
						ConnectionId = a_connectionId.Value;
					State = (a_state, ATTWebRTCSessionStateReason.None);
					ATCSServices.SafeDispose(autoLock);
					Log.TRACE(this);
				}
			}
			return true;
		}

		private static readonly HashSet<ATTWebRTCSessionState> s_statesBeforeSetDisconnected = new HashSet<ATTWebRTCSessionState> { ATTWebRTCSessionState.New, ATTWebRTCSessionState.Connecting, ATTWebRTCSessionState.Connected, ATTWebRTCSessionState.Failed };

		/// <summary>
		/// Ends the session from New, Connecting, Connected or Failed, and returns false from any
		/// other state. From New, Connected or Failed the result is Disconnected when the reason is
		/// SessionDisconnected, TargetClosed or None, and Failed for any other reason. From
		/// Connecting the result is always Failed, so a canceled connect yields (Failed,
		/// ConnectCanceled).
		/// </summary>
		internal bool SetDisconnectedState(ATTWebRTCSessionStateReason a_reason)
		{
			using (var autoLock = DefaultPropertyLock.Lock(ATAutoLock.LockMode.WriteLock))
			{
				if (!s_statesBeforeSetDisconnected.Contains(State.State))
					return false;
				var dstState = ATTWebRTCSessionState.Failed;
				switch (State.State)
				{
					case ATTWebRTCSessionState.New:
					case ATTWebRTCSessionState.Connected:
					case ATTWebRTCSessionState.Failed:
						if ((a_reason == ATTWebRTCSessionStateReason.SessionDisconnected || a_reason == ATTWebRTCSessionStateReason.TargetClosed) || a_reason == ATTWebRTCSessionStateReason.None)
							dstState = ATTWebRTCSessionState.Disconnected;
						break;
				}
				State = (dstState, a_reason);
				ATCSServices.SafeDispose(autoLock);
				Log.TRACE(this);
			}
			// Runs after the lock is released, so auto-disposing a monitored session happens
			// outside the write lock.
			if (IsMonitored && Service.AutoDisposeMonitoredSessions)
				Dispose();
			return true;
		}

		/// <summary>
		/// Applies a server event, whose id must match this session. A monitored session adopts the
		/// event's connection id. An owned session ignores events for another connection, and warns
		/// only when both ids are non-empty. An active event state goes to SetActiveState,
		/// otherwise a present reason goes to SetDisconnectedState. A rejected or empty event is
		/// logged as a warning.
		/// </summary>
		internal void HandleOnSessionChanged(ATTWebRTCSessionDTO a_data)
		{
			if (a_data == null)
				throw new ArgumentNullException(nameof(a_data));
			if (a_data.Id != Id)
				throw new ArgumentException($"Invalid sessionId: {a_data}");
			if (IsMonitored)
			{
				ConnectionId = a_data.ConnectionId;
			}
			else if (ConnectionId != a_data.ConnectionId)
			{
				if (!ConnectionId.IsEmptyGuid && !a_data.ConnectionId.IsEmptyGuid)
					Log.WARNING(() => $"{this}: Event with invalid connectionId not handled: {a_data}");
				return;
			}
			var handled = false;
			if (a_data.State.IsActive())
				handled = SetActiveState(a_data.State.Value);
			else if (a_data.Reason.HasValue)
				handled = SetDisconnectedState(a_data.Reason.Value);
			if (!handled)
				Log.WARNING(() => $"{this}: Event not handled: {a_data}");
		}

		public async Task<ATTWebRTCConfig> GetConfigAsync()
		{
			// Rejects disposed or monitored sessions before the service is called. Service errors
			// are logged and rethrown.
			ValidateSession();
			try
			{
				return await Service.GetConfigAsync(this).ContinueWithThreadPool(false);
			}
			catch (Exception e)
			{
				Log.ERROR(() => $"{this}: {e}");
				throw;
			}
		}

		/// <summary>
		/// Stays 1 while a ConnectAsync call runs, so a second concurrent call throws instead of
		/// racing on the state.
		/// </summary>
		private int m_connectPending;

		/// <summary>
		/// Connect.
		/// </summary>
		public async Task<string> ConnectAsync(string a_sdp, CancellationToken a_cancel)
		{
			// Resets to (New, None) with an empty connection id unless the session is already
			// active. It then has the service init the offer and return a connection id, marks the
			// session Connecting with that id, and returns the answer SDP from the service's
			// connect call.
			ValidateSession();
			if (Interlocked.CompareExchange(ref m_connectPending, 1, 0) != 0)
				throw new InvalidOperationException("Connect already pending");
			// Set only when the call is refused because the session is already active, so the
			// general catch leaves that session's state untouched.
			var stateRejected = false;
			try
			{
				using (DefaultPropertyLock.Lock(ATAutoLock.LockMode.WriteLock))
				{
					if (State.State.IsActive())
					{
						stateRejected = true;
						throw new InvalidOperationException($"Invalid state {State}");
					}
					using (SuspendPropertyChanged())
					{
						// Reason None is required here; without it SetActiveState would refuse the
						// later move to Connecting.
						State = (ATTWebRTCSessionState.New, ATTWebRTCSessionStateReason.None);
						ConnectionId = ATGuid.Empty;
					}
				}
				a_cancel.ThrowIfCancellationRequested();
				var connectionId = await Service.InitAsync(this, a_sdp);
				// Rechecked after each await because the session may have been disposed in the
				// meantime.
				ValidateSession();
				a_cancel.ThrowIfCancellationRequested();
				SetActiveState(ATTWebRTCSessionState.Connecting, connectionId);
				var answerSdp = await Service.ConnectAsync(this, connectionId).ContinueWithThreadPool(false);
				ValidateSession();
				// A cancellation that arrives after the answer still sends a server disconnect,
				// which is not awaited, before throwing.
				if (a_cancel.IsCancellationRequested)
				{
					ATCSServices.Forget(Service.DisconnectAsync(this, connectionId));
					a_cancel.ThrowIfCancellationRequested();
				}
				return answerSdp;
			}
			catch (OperationCanceledException e)
			{
				Log.ERROR(() => $"{this}: {e}");
				SetDisconnectedState(ATTWebRTCSessionStateReason.ConnectCanceled);
				throw;
			}
			catch (Exception e) when (!stateRejected)
			{
				Log.ERROR(() => $"{this}: {e}");
				if (e.Data.Contains("tel:WebRTCSessionStateReason"))
					SetDisconnectedState((ATTWebRTCSessionStateReason)e.Data["tel:WebRTCSessionStateReason"]);
				else
					SetDisconnectedState(ATTWebRTCSessionStateReason.ServiceFailed);
				throw;
			}
			finally
			{
				// Always clears the pending flag, including after failures.
				Interlocked.CompareExchange(ref m_connectPending, 0, 1);
			}
		}

		public async Task DisconnectAsync()
		{
			// Asks the server to drop the connection only from Connecting, Connected or Failed; a
			// New session ends locally. Service errors are recorded as ServiceFailed instead of
			// thrown, and a Connecting session ends as Failed under the rules of
			// SetDisconnectedState.
			ValidateSession();
			try
			{
				if (s_statesDisconnectByServer.Contains(State.State))
					await Service.DisconnectAsync(this, ConnectionId).ContinueWithThreadPool(false);
				SetDisconnectedState(ATTWebRTCSessionStateReason.SessionDisconnected);
			}
			catch (Exception e)
			{
				Log.ERROR(() => $"{this}: {e}");
				SetDisconnectedState(ATTWebRTCSessionStateReason.ServiceFailed);
			}
		}
		private static readonly HashSet<ATTWebRTCSessionState> s_statesDisconnectByServer = new HashSet<ATTWebRTCSessionState> { ATTWebRTCSessionState.Connecting, ATTWebRTCSessionState.Connected, ATTWebRTCSessionState.Failed };

		public async Task AddLocalCandidatesAsync(string a_sdp)
		{
			// Hands the SDP with local candidates to the service for the current connection id.
			// Errors are logged and rethrown.
			ValidateSession();
			try
			{
				await Service.AddLocalCandidatesAsync(this, ConnectionId, a_sdp).ContinueWithThreadPool(false);
			}
			catch (Exception e)
			{
				Log.ERROR(() => $"{this}: {e}");
				throw;
			}
		}

		public async Task<string> UpdateAsync(string a_sdp)
		{
			// Sends a new SDP for the current connection and returns the service's reply SDP.
			// Errors are logged and rethrown.
			ValidateSession();
			try
			{
				return await Service.UpdateAsync(this, ConnectionId, a_sdp).ContinueWithThreadPool(false);
			}
			catch (Exception e)
			{
				Log.ERROR(() => $"{this}: {e}");
				throw;
			}
		}

		/// <summary>
		/// Returns nothing the caller can await, so errors are only logged. It ignores calls after
		/// disposal and any state other than Connected, Disconnected or Failed, and unlike the
		/// other operations it does not reject monitored sessions.
		/// </summary>
		public async void SetMediaState(ATTWebRTCSessionState a_state)
		{
			if (m_disposed == 1)
				return;
			if (!s_statesValidForSetMediaState.Contains(a_state))
				return;
			try
			{
				await Service.SetMediaStateAsync(this, ConnectionId, a_state).ContinueWithThreadPool(false);
			}
			catch (Exception e)
			{
				Log.ERROR(() => $"{this}: {e}");
			}
		}
		private static readonly HashSet<ATTWebRTCSessionState> s_statesValidForSetMediaState = new HashSet<ATTWebRTCSessionState> { ATTWebRTCSessionState.Connected, ATTWebRTCSessionState.Disconnected, ATTWebRTCSessionState.Failed };

		/// <summary>
		/// Guard for caller-driven operations: disposed sessions throw ObjectDisposedException and
		/// monitored ones throw InvalidOperationException.
		/// </summary>
		private void ValidateSession()
		{
			if (m_disposed == 1)
				throw new ObjectDisposedException(ToString());
			if (IsMonitored)
				throw new InvalidOperationException($"Session {this} is monitored only. No access possible");
		}

		/// <summary>
		/// Reports only transitions that cross the active boundary: inactive to active counts up
		/// and active to inactive counts down. Moves within either group report nothing.
		/// </summary>
		private void UpdateActiveSessions(ATTWebRTCSessionState a_oldState, ATTWebRTCSessionState a_newState)
		{
			if (a_oldState.IsActive())
			{
				if (!a_newState.IsActive())
					Service.UpdateActiveSessions(false);
			}
			else
			{
				if (a_newState.IsActive())
					Service.UpdateActiveSessions(true);
			}
		}
	}
}

#pragma warning restore CA1034 // Nested types should not be visible
