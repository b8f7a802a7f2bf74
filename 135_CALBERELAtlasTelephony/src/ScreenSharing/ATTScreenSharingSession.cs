/*
 * Models one screen-sharing session of a service: its state, its presenter and its member list,
 * plus async operations to change members, connections and the presenter, and to close the
 * session. Each public operation first checks the state and its arguments against the local member
 * map. It then calls the underlying service through Service.Service, and only after that call
 * succeeds does it queue a local update through Service.QueueActionAsync. That update applies the
 * change through AddOrUpdateMembers, RemoveMembers or SetState, which keep m_members and
 * m_membersById in step and derive Presenter from whichever applied member carries IsPresenter.
 * Once the session is closed, VerifyState rejects further changes and the internal updaters ignore
 * their input.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.ScreenSharing
{
	/// <summary>
	/// ATTScreenSharing-Session.
	/// </summary>
	public sealed class ATTScreenSharingSession : ATPropertyChangedBase, IATExtensibleObject<ATTScreenSharingSession>
	{
		#region Fields ------------------------------------------------------------------------------

		/// <summary>
		/// Descriptors handed to AutoSet so that changes to State and Presenter raise
		/// property-changed notifications.
		/// </summary>
		public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<ATTScreenSharingSession>(c => c.State);
		public static readonly ATPropertyInfo PresenterProperty = ATPropertyInfo.Create<ATTScreenSharingSession>(c => c.Presenter);
		public static readonly ATPropertyInfo MembersProperty = ATPropertyInfo.Create<ATTScreenSharingSession>(c => c.Members);

		private readonly ATTScreenSharingService Service;
		private readonly IATLog Log;
		/// <summary>
		/// Read by the log lambda on every entry, so when SetDiagnostic rewrites it, later log
		/// lines carry the new source.
		/// </summary>
		private string m_logSource;

		/// <summary>
		/// Stays null until Extensions is first read, so HasExtensions and ClearExtensions can
		/// avoid creating it.
		/// </summary>
		private IExtensionCollection<ATTScreenSharingSession> m_extensions = null;

		/// <summary>
		/// The list behind Members and the dictionary below hold the same members; every add,
		/// replace and remove below updates both.
		/// </summary>
		private readonly ATObservableCollection<ATTScreenSharingMember> m_members = new(true);
		private readonly ConcurrentDictionary<ATUri, ATTScreenSharingMember> m_membersById = new();

		#endregion // Fields ---------------------------------------------------------------------

		#region ctors -------------------------------------------------------------------------------

		/// <summary>
		/// Constructor.
		/// </summary>
		internal ATTScreenSharingSession(ATTScreenSharingService a_service, ATGuid a_serviceId, ATGuid a_sessionId,
			ATTScreenSharingSessionFlags a_flags, IATLog a_log = null)
		{
			Service = a_service ?? throw new ArgumentNullException(nameof(a_service));
			ServiceId = a_serviceId;
			Id = a_sessionId;
			Flags = a_flags;
			// Id is assigned before this check, but an empty id still aborts construction.
			if (Id.IsEmptyGuid) { throw new ArgumentNullException(nameof(a_sessionId)); }
			m_logSource = $"{nameof(ATTScreenSharingSession)}({Id})";
			Log = new ATLogSourceHelper(a_log, () => m_logSource);

			// Exposes m_members read-only, so outside code sees changes but can only cause them
			// through the async operations.
			Members = new(m_members);

			Log.TRACE(() => $"Created session with flags={Flags}", default(ATLogEventType), ATLogLevel.DebugHigh);
		}

		#region Methods -----------------------------------------------------------------------------

		public override string ToString()
		{
			return ToString(true);
		}

		/// <summary>
		/// With state info, the text also includes State and Presenter, e.g.
		/// "...ATTScreenSharingSession(id, state=..., presenter=...)".
		/// </summary>
		public string ToString(bool a_withStateInfo)
		{
			if (!a_withStateInfo)
			{ return $"{Service.ToString(false)}.{nameof(ATTScreenSharingSession)}({Id})"; }
			else
			{ return $"{Service.ToString(false)}.{nameof(ATTScreenSharingSession)}({Id}, state={State}, presenter={Presenter})"; }
		}

		#endregion // Methods ------------------------------------------------------------------------

		#region Properties --------------------------------------------------------------------------

		public ATGuid ServiceId { get; }
		public ATGuid Id { get; }
		public ATTScreenSharingSessionFlags Flags { get; }

		[ATSupportPropertyChanged(true)]
		public ATTScreenSharingSessionState State
		{
			// Reads as Unknown until SetState stores a value.
			get => AutoGet(ATTScreenSharingSessionState.Unknown);
		}

		[ATSupportPropertyChanged(true)]
		public ATTScreenSharingMember Presenter
		{
			// Null until AddOrUpdateMembers applies a member whose IsPresenter is set.
			get => AutoGet<ATTScreenSharingMember>();
		}

		public ATReadOnlyObservableCollection<ATTScreenSharingMember> Members { get; }

		#endregion // Properties ---------------------------------------------------------------------

		#endregion // ctors ------------------------------------------------------------------------

		#region Methods -----------------------------------------------------------------------------

		/// <summary>
		/// Lookup that every public operation uses to test whether a member exists before calling
		/// the service.
		/// </summary>
		public bool TryGetMember(ATUri a_memberId, out ATTScreenSharingMember a_member)
		{
			return m_membersById.TryGetValue(a_memberId, out a_member);
		}

		#endregion // Methods ------------------------------------------------------------------------

		#region Session -----------------------------------------------------------------------------

		public async Task CloseAsync()
		{
			// Only an exact Closed state short-circuits; the service call is still made for any
			// other state.
			if (State == ATTScreenSharingSessionState.Closed) { return; }
			try
			{
				// The local state changes only after the service call completes; if the call
				// throws, the session stays open and the error is logged and rethrown.
				await Service.Service.CloseSessionAsync(Id).ContinueWithThreadPool();

				await Service.QueueActionAsync(this, () =>
				{
					SetState(ATTScreenSharingSessionState.Closed);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		/// <summary>
		/// The connection is picked by a_connectionId first, then by a_connectionKey. Either must
		/// belong to the member, and passing neither throws ArgumentNullException.
		/// </summary>
		public async Task SetPresenterAsync(ATUri a_memberId, ATGuid? a_connectionId = null, string a_connectionKey = null)
		{
			VerifyState();
			if (!ATUri.IsUriValidAndNotEmpty(a_memberId)) { throw new ArgumentNullException(nameof(a_memberId)); }
			if (!TryGetMember(a_memberId, out var member)) { throw new ArgumentOutOfRangeException(nameof(a_memberId)); }
			try
			{
				//-----
				// Evaluate connection...
				if (a_connectionId != null)
				{
					// Only an existence check here; the id itself is sent to the service
					// unchanged.
					if (!member.TryGetConnectionKey(a_connectionId.Value, out _))
					{ throw new ArgumentOutOfRangeException(nameof(a_connectionId)); }
				}
				else if (!string.IsNullOrEmpty(a_connectionKey))
				{
					if (!member.TryGetConnectionId(a_connectionKey, out var connectionId))
					{ throw new ArgumentOutOfRangeException(nameof(a_connectionKey)); }
					// A key is resolved to its connection id, because the service call and
					// UpdatePresenter work with ids.
					a_connectionId = connectionId;
				}
				else
				{ throw new ArgumentNullException(nameof(a_connectionId)); }

				//-----
				// Save old..
				var oldPresenter =Presenter;

				//-----
				// Set new...
				await Service.Service.SetPresenterAsync(Id, (a_memberId, a_connectionId.Value)).ContinueWithThreadPool();
				// Inside the queued action, the member is looked up again and the update is
				// dropped if the member is gone or Presenter changed since oldPresenter was
				// captured. This keeps a stale request from overwriting a newer presenter.
				await Service.QueueActionAsync(this, () =>
				{
					//-----
					// Verify...
					if(!TryGetMember(a_memberId, out member)
						|| !object.Equals(Presenter, oldPresenter)) { return; }

					//-----
					var updMembers = new List<ATTScreenSharingMember>
					{
						member.UpdatePresenter(a_connectionId),
					};
					// When the same member only switches connection, one updated entry suffices;
					// clearing it again would undo the new presenter flag.
					if (oldPresenter != null && oldPresenter.MemberId != member.MemberId)
					{ updMembers.Add(oldPresenter.UpdatePresenter(null)); }
					// a_ignoreAdd keeps members removed in the meantime from being re-added, and
					// a_ignoreState lets state-only differences count as unchanged.
					AddOrUpdateMembers(updMembers.ToArray(), a_ignoreState: true, a_ignoreAdd: true);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		public async Task AddMemberAsync(ATUri a_memberId, string[] a_connectionKeys)
		{
			VerifyState();
			if (!ATUri.IsUriValidAndNotEmpty(a_memberId)) { throw new ArgumentNullException(nameof(a_memberId)); }
			// An existing member is rejected here; AddMemberConnectionsAsync is the way to extend
			// one.
			if (TryGetMember(a_memberId, out _)) { throw new ArgumentOutOfRangeException(nameof(a_memberId)); }
			try
			{
				// Each connection key gets a freshly generated connection id. Null keys pass null
				// through to the member constructor.
				var members = new[]
				{
					new ATTScreenSharingMember(a_memberId, a_connectionKeys?.Select(key => (ATGuid.NewGuid(), key))),
				};

				await Service.Service.AddOrUpdateMembersAsync(Id, members).ContinueWithThreadPool();
				await Service.QueueActionAsync(this, () =>
				{
					// a_ignoreUpdate means that if the member appeared locally meanwhile, the
					// existing entry is kept.
					AddOrUpdateMembers(members, a_ignoreState: true, a_ignoreUpdate: true);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		public async Task AddMembersAsync(ATUri[] a_memberIds, Func<ATUri, string[]> a_getConnectionKeys)
		{
			VerifyState();
			if (a_memberIds == null || a_memberIds.Length == 0) { return; }

			var members = new List<ATTScreenSharingMember>();
			// Snapshot taken before the loop; any id already present throws before the service is
			// called, so nothing is sent.
			var existing = m_membersById.Keys.ToHashSet();
			try
			{
				foreach (var memberId in a_memberIds)
				{
					if (existing.Contains(memberId)) { throw new ArgumentOutOfRangeException(nameof(a_memberIds)); }

					// a_getConnectionKeys is invoked once per id, in order.
					var connectionKeys = a_getConnectionKeys(memberId);
					members.Add(new ATTScreenSharingMember(memberId, connectionKeys?.Select(key => (ATGuid.NewGuid(), key))));
				}

				await Service.Service.AddOrUpdateMembersAsync(Id, members.ToArray()).ContinueWithThreadPool();
				await Service.QueueActionAsync(this, () =>
				{
					// If a_memberIds repeats an id, the first entry is added and the second is
					// skipped by a_ignoreUpdate.
					AddOrUpdateMembers(members.ToArray(), a_ignoreState: true, a_ignoreUpdate: true);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		public async Task RemoveMemberAsync(ATUri a_memberId)
		{
			VerifyState();
			if (!ATUri.IsUriValidAndNotEmpty(a_memberId)) { throw new ArgumentNullException(nameof(a_memberId)); }
			if (!TryGetMember(a_memberId, out var member)) { throw new ArgumentOutOfRangeException(nameof(a_memberId)); }
			try
			{
				var memberIds = new[] { a_memberId };

				// The presenter can only be removed after presentation moves elsewhere.
				if (member.IsPresenter != null)
				{ throw new InvalidOperationException("Active presenter can not be removed!"); }

				await Service.Service.RemoveMembersAsync(Id, memberIds).ContinueWithThreadPool();
				await Service.QueueActionAsync(this, () =>
				{
					RemoveMembers(memberIds);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		public async Task RemoveMembersAsync(ATUri[] a_memberIds)
		{
			VerifyState();
			if (a_memberIds == null || a_memberIds.Length == 0) { return; }

			// Unknown ids are silently dropped here, unlike RemoveMemberAsync, which throws for an
			// unknown id; if none remain, nothing is sent.
			var memberIds = a_memberIds.Where(x => m_membersById.ContainsKey(x)).ToArray();
			if (memberIds.Length == 0) { return; }
			try
			{
				// The presenter can only be removed after presentation moves elsewhere.
				if (memberIds.Any(x => TryGetMember(x, out var member) && member.IsPresenter != null))
				{ throw new InvalidOperationException("Active presenter can not be removed!"); }

				await Service.Service.RemoveMembersAsync(Id, memberIds).ContinueWithThreadPool();
				await Service.QueueActionAsync(this, () =>
				{
					RemoveMembers(memberIds);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		public async Task AddMemberConnectionsAsync(ATUri a_memberId, string[] a_connectionKeys = null)
		{
			// Returns before VerifyState, so an empty call succeeds even on a closed session.
			if (a_connectionKeys == null || a_connectionKeys.Length == 0) { return; }
			VerifyState();
			if (!ATUri.IsUriValidAndNotEmpty(a_memberId)) { throw new ArgumentNullException(nameof(a_memberId)); }
			if (!TryGetMember(a_memberId, out var member)) { throw new ArgumentOutOfRangeException(nameof(a_memberId)); }
			try
			{
				// New connections come first, followed by the member's existing ones carried over
				// with their ids, so the update holds the complete list.
				var connections = a_connectionKeys.Select(key => (ATGuid.NewGuid(), key)).ToList();
				connections.AddRange(member.Connections.Select(x => (x.ConnectionId, x.ConnectionKey)));

				var members = new[] { member.UpdateConnections(connections) };

				await Service.Service.AddOrUpdateMembersAsync(Id, members).ContinueWithThreadPool();
				await Service.QueueActionAsync(this, () =>
				{
					AddOrUpdateMembers(members, a_ignoreState: true, a_ignoreAdd: true);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		/// <summary>
		/// Connections may be chosen by id, by key or both; a call with neither returns before any
		/// checks.
		/// </summary>
		public async Task RemoveMemberConnectionsAsync(ATUri a_memberId, ATGuid[] a_connectionIds = null, string[] a_connectionKeys = null)
		{
			if ((a_connectionIds == null || a_connectionIds.Length == 0) && (a_connectionKeys == null || a_connectionKeys.Length == 0))
			{ return; }
			VerifyState();
			if (!ATUri.IsUriValidAndNotEmpty(a_memberId)) { throw new ArgumentNullException(nameof(a_memberId)); }
			if (!TryGetMember(a_memberId, out var member)) { throw new ArgumentOutOfRangeException(nameof(a_memberId)); }
			try
			{
				var connections = member.Connections.Select(x => (x.ConnectionId, x.ConnectionKey)).ToList();
				// Nothing to remove, and an unchanged count after filtering also means no matching
				// connection, so no service call is made.
				if (connections.Count == 0) { return; }
				var lastCount = connections.Count;
				if (a_connectionIds != null) { connections.RemoveAll(x => a_connectionIds.Contains(x.ConnectionId)); }
				if (a_connectionKeys != null) { connections.RemoveAll(x => a_connectionKeys.Contains(x.ConnectionKey)); }
				if (connections.Count == lastCount) { return; }

				// Example: a member has (id1,k1) and (id2,k2) and presents on id1. Removing k1
				// leaves only id2 and throws; removing k2 proceeds.
				if (member.IsPresenter != null)
				{
					// TryGetConnectionKey serves only as a check that the presenter connection is
					// still listed on the member; the key is not used.
					if (member.TryGetConnectionKey(member.IsPresenter.Value.ConnectionId, out var connectionKey)
						&& connections.All(x => x.ConnectionId != member.IsPresenter.Value.ConnectionId))
					{ throw new InvalidOperationException("Presenter connection could not be removed!"); }
				}

				// The member is sent with its reduced list; the service receives the full
				// remaining set rather than the removed ids.
				var members = new[] { member.UpdateConnections(connections) };

				await Service.Service.AddOrUpdateMembersAsync(Id, members).ContinueWithThreadPool();
				await Service.QueueActionAsync(this, () =>
				{
					AddOrUpdateMembers(members, a_ignoreState: true, a_ignoreAdd: true);
				}).ContinueWithThreadPool();
			}
			catch (Exception e) { Log.ERROR(e); throw; }
		}

		#endregion // Session ------------------------------------------------------------------------

		#region Utilities ---------------------------------------------------------------------------

		private void VerifyState(bool a_active = false)
		{
			// States from Closed upward all count as closed. a_active additionally requires
			// Connected, though every call in this class uses the default.
			if (State >= ATTScreenSharingSessionState.Closed) { throw new InvalidOperationException("Session closed!"); }
			if (a_active && State != ATTScreenSharingSessionState.Connected)
			{ throw new InvalidOperationException("Session not connected!"); }
		}

		#endregion // Utilities ----------------------------------------------------------------------

		#region Interna -----------------------------------------------------------------------------

		internal string Diagnostic { get; private set; }

		/// <summary>
		/// Only the first non-null diagnostic is kept; later calls are ignored. The log source then
		/// includes it.
		/// </summary>
		internal void SetDiagnostic(string a_diagnostic)
		{
			if (Diagnostic != null || a_diagnostic == null) { return; }
			Diagnostic = a_diagnostic;
			m_logSource = $"{nameof(ATTScreenSharingSession)}({Id}/{Diagnostic})";
		}

		internal void SetState(ATTScreenSharingSessionState a_state)
		{
			if (State == a_state) { return; }
			// Members are reset before the state is stored, because AddOrUpdateMembers returns
			// immediately once State is Closed. ToArray builds the copies before the list is
			// modified.
			if (a_state == ATTScreenSharingSessionState.Closed)
			{
				AddOrUpdateMembers(Members.Select(x => x.UpdateSetConnectionState(ATTScreenSharingConnectionState.Unknown)).ToArray());
			}

			AutoSet(a_state, StateProperty);

			// Removal from the service happens after the Closed state is stored and announced.
			if (a_state == ATTScreenSharingSessionState.Closed) { Service.RemoveSession(this); }
		}

		/// <summary>
		/// a_ignoreState makes Equals overlook state differences, a_ignoreAdd skips unknown
		/// members, and a_ignoreUpdate skips known ones. Notifications are suspended so the whole
		/// batch appears as one change.
		/// </summary>
		internal void AddOrUpdateMembers(ATTScreenSharingMember[] a_members,
			bool a_ignoreState = false,
			bool a_ignoreAdd = false,
			bool a_ignoreUpdate = false)
		{
			if (a_members == null || State == ATTScreenSharingSessionState.Closed) { return; }
			using (SuspendPropertyChanged())
			using (m_members.SuspendChanges())
			{
				ATTScreenSharingMember newPresenter = default;
				ATTScreenSharingMember oldPresenter = default;
				foreach (var member in a_members)
				{
					if (TryGetMember(member.MemberId, out var current))
					{
						// Unchanged members are skipped entirely, so they cannot count toward
						// either presenter.
						if (a_ignoreUpdate || current.Equals(member, a_ignoreState)) { continue; }
						if (current.IsPresenter != null)
						{
							// Only the first replaced member that was presenting is remembered;
							// further ones are just logged.
							if (oldPresenter == null) { oldPresenter = current; }
							else
							{
								Log.WARNING(() => "Found more then one presenter in active-collection!");
							}
						}

						m_members.Replace(current, member);
						m_membersById.AddOrUpdate(member.MemberId, member, (k, v) => member);
					}
					else
					{
						if (a_ignoreAdd) { continue; }
						m_members.Add(member);
						m_membersById.AddOrUpdate(member.MemberId, member, (k, v) => member);
					}

					if (member.IsPresenter != null)
					{
						if (newPresenter == null) { newPresenter = member; }
						else
						{
							Log.WARNING(() => "Found more then one presenter in update-collection!");
						}
					}
				}
				// Presenter is only reassigned when an applied member carries IsPresenter; a batch
				// that only clears the flag leaves Presenter as it was.
				if (newPresenter != null)
				{
					// Warns when the presenter moves to another member but the current presenter
					// was not updated in the same batch.
					if (oldPresenter == null && Presenter != null && newPresenter.MemberId != Presenter.MemberId)
					{
						Log.WARNING(() => $"New presenter {newPresenter} without change of active presenter {Presenter}!");
					}
					AutoSet(newPresenter, PresenterProperty);
				}
			}
		}

		internal void RemoveMembers(ATUri[] a_memberIds)
		{
			// Unknown ids are skipped. The presenter check throws inside the per-member try, so
			// that member is logged and kept while the others are still removed.
			if (a_memberIds == null || State == ATTScreenSharingSessionState.Closed) { return; }
			foreach (var memberId in a_memberIds)
			{
				if (TryGetMember(memberId, out var member))
				{
					try
					{
						if (member.IsPresenter != null)
						{ throw new InvalidOperationException("Active presenter can not be removed!"); }

						// The dictionary entry is dropped only after the list removal succeeds, so
						// the two collections stay matched.
						if (m_members.Remove(member))
						{
							m_membersById.TryRemove(memberId, out _);
						}
					}
					catch (Exception e) { Log.ERROR(e); }
				}
			}
		}
		#endregion // Interna -----------------------------------------------------------------------

		#region IExtensibleObject<ATTScreenSharingSession> ------------------------------------------

		public IExtensionCollection<ATTScreenSharingSession> Extensions
		{
			get
			{
				// CompareExchange lets concurrent first readers race; only one collection is
				// stored and all callers return that one.
				if (m_extensions == null)
				{ Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATTScreenSharingSession>(this), null); }
				return m_extensions;
			}
		}

		public bool HasExtensions
		{
			// Null-safe: reports false without creating the collection.
			get => m_extensions?.Count > 0;
		}

		/// <summary>
		/// Does nothing if the collection was never created.
		/// </summary>
		public void ClearExtensions() { m_extensions?.Clear(); }

		#endregion // IExtensibleObject<ATTScreenSharingSession> -------------------------------------
	}
}
