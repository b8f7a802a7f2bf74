/*
 * Connects one remote meeting client to the shared meeting server. The constructor checks the
 * owner URI, builds an instance-numbered log source and subscribes to the server's MeetingChanged
 * event. Start must run before any contract method. Each contract call then forwards to the server
 * with this instance as the caller, passing DTOs through AutoClone with ProtectDtoReference. The
 * first full-refresh notice and the later server change events are all delivered to the callback
 * through one task queue. Meetings returned by GetMeetingDataAsync go into a locked set that
 * internal callers can query or prune, and Dispose unsubscribes from the server.
 */
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Settings;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public class ATCMeetingClientImpl
        : IATCMeetingClientContract, IATCUserIdentification, IDisposable
    {
        #region class

        /// <summary>
        /// In this class the constructor only ever assigns Server or ExternalUser; the protected
        /// setter on OwnerType lets a derived class choose XPhoneUser.
        /// </summary>
        public enum ClientOwnerType
        {
            /// <summary>
            /// The client is the meeting server itself
            /// </summary>
            Server = 0,
            /// <summary>
            /// The client is an XPhone user
            /// </summary>
            XPhoneUser = 1,
            /// <summary>
            /// The client is an external user (not an XPhone user)
            /// </summary>
            ExternalUser = 2,
        }

        #endregion

        #region fields

        /// <summary>
        /// Called again with this instance for every delivery rather than cached, so the target it
        /// returns can change between notifications.
        /// </summary>
        private readonly Func<ATCMeetingClientImpl, IATCMeetingClientCallbackContract> _callback;
        private readonly IATCMeetingServer _server;
        protected internal readonly IATLog Log;
        /// <summary>
        /// Shared by all instances, so each client gets the next number in one process-wide
        /// sequence.
        /// </summary>
        private static long _instanceIdGlobal = 0;
        private readonly long _instanceId;
        private readonly string _clientInfo;
        /// <summary>
        /// Rebuilt by UpdateLogSource and read lazily by the log wrapper, so a name given later in
        /// Start appears in all later log lines.
        /// </summary>
        private string _logSource;
        private bool _disposed;
        /// <summary>
        /// Both the Start notice and every server change event are enqueued here instead of calling
        /// the callback directly.
        /// </summary>
        private readonly ATTaskQueueEx _eventQueue = new ATTaskQueueEx();
        /// <summary>
        /// The collection of all monitored meetings
        /// </summary>
        private readonly HashSet<ATGuid> _monitoredMeetings = new HashSet<ATGuid>();

        #endregion

        #region ctor

        public ATCMeetingClientImpl(
            IATCMeetingServer server, IATLog log, string clientInfo,
            ATUri owner, Func<ATCMeetingClientImpl, IATCMeetingClientCallbackContract> callback)
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            Owner = owner ?? ATUri.Empty;
            // An empty owner is allowed and marks a server-side client. A non-empty owner must be
            // a valid SIP or Tel URI, or construction fails.
            if (!Owner.IsEmpty && !ATUri.IsUriValidAndNotEmpty(Owner, true, ATUri.UriKind.Sip, ATUri.UriKind.Tel))
                throw new ArgumentOutOfRangeException(nameof(owner));
            _clientInfo = clientInfo ?? string.Empty;
            // Interlocked makes concurrent constructors get distinct ids; the first instance gets
            // 1.
            _instanceId = System.Threading.Interlocked.Increment(ref _instanceIdGlobal);
            UpdateLogSource();
            Log = ATLogVerifier.Verify<IATLog>(log);
            // The lambda is evaluated per log call, which is why renaming _logSource after
            // construction still takes effect.
            Log = new ATLogSourceHelper(Log, () => _logSource);

            OwnerType = ATUri.IsUriNullOrEmpty(Owner) ?
                ClientOwnerType.Server : ClientOwnerType.ExternalUser;
            ProtectDtoReference = OwnerType == ClientOwnerType.Server;

            // The handler is attached before Start, but it ignores events until IsStarted is true.
            _server.MeetingChanged += Server_MeetingChanged;
        }

        public override string ToString()
        {
            return _logSource;
        }

        private void UpdateLogSource(string clientInstanceName = null)
        {
            // For instance 3 with client info "info", this gives "ATCMeetingClientImpl(3, , info)"
            // before Start and "ATCMeetingClientImpl(3, desk, info)" after Start("desk").
            // GetType() yields a derived class's name when subclassed.
            _logSource = $"{GetType().Name}({_instanceId}, {clientInstanceName}, {_clientInfo})";
        }
        #endregion

        #region props
        public ATUri Owner { get; }

        /// <summary>
        /// Determines the type of client
        /// </summary>
        public ClientOwnerType OwnerType { get; protected set; } = ClientOwnerType.Server;

        /// <summary>
        /// Determines if properties of dtos have to be protected against external updates.
        /// </summary>
        protected bool ProtectDtoReference { get; set; } = true;

        public bool IsStarted { get; private set; }
        #endregion

        #region IATCMeetingClientContract

        /// <summary>
        /// Only the disposed check applies here. Calling Start again re-enqueues another
        /// full-refresh notice and may replace the client instance name. The returned value is the
        /// instance id.
        /// </summary>
        public long Start(string clientInstanceName)
        {
            ThrowValid(false);
            UpdateLogSource(clientInstanceName);
            Log.INFO(() => $"Starting..");
            IsStarted = true;

            // The notice has an empty payload flagged MeetingsAll | MeetingChanged, telling the
            // client to reload everything. Callback failures are logged so they never reach
            // Start's caller.
            _eventQueue.EnqueueAction(() =>
            {
                try
                {
                    _callback(this).OnMeetingDataChanged(ATCMeetingDataChangeDto.Empty(
                        ATCMeetingDataChange.MeetingsAll | ATCMeetingDataChange.MeetingChanged));
                }
                catch (Exception ex)
                {
                    Log.ERROR(ex);
                }
            });
            Log.INFO("Started");
            return _instanceId;
        }

        /// <summary>
        /// Stop keeps the server subscription, and a later Start works again. Clearing IsStarted
        /// makes ThrowValid reject calls and makes the event handler drop new events.
        /// </summary>
        public void Stop()
        {
            if (!IsStarted)
            {
                return;
            }
            Log.INFO(() => $"Stopping..");
            IsStarted = false;
            Log.INFO("Stopped");
        }

        public async Task<ATCMeetingDataResultDto> GetMeetingDataAsync(
            ATCMeetingDataChangeDto request, ATCMeetingOptionsDto options)
        {
            ThrowValid();
            var res = await _server.GetMeetingDataAsync(this, request).ConfigureAwait(false);
            // The ids of the returned meetings are remembered only after the server call succeeds.
            AddMeetingsMonitored(res);
            return res;
        }
        public Task<ATCMeetingDataResultDto> SetMeetingDataAsync(
            ATCMeetingContainerDto container, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options)
        {
            ThrowValid();
            // Whether the container is cloned before the server sees it depends on
            // ProtectDtoReference, which is true only for server-owned clients.
            return _server.SetMeetingDataAsync(this, container.AutoClone(ProtectDtoReference), calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> SetMemberDataAsync(
            ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            return _server.SetMemberDataAsync(this, meetingId,
                members.AutoClone(ProtectDtoReference), rooms, calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> CreateMeetingAsync(
            ATCMeetingContainerDto container, ATCMeetingMemberDto[] members, ATUri calledFromUserId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            // The creating user comes from GetCallingUserId, so a non-empty Owner overrides
            // whatever the caller supplied.
            return _server.CreateMeetingAsync(this,
                container.AutoClone(ProtectDtoReference),
                members.AutoClone(ProtectDtoReference),
                GetCallingUserId(calledFromUserId), options);
        }
        public Task<ATCMeetingDataResultDto> RemoveMeetingAsync(
            ATGuid meetingId, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options)
        {
            ThrowValid();
            return _server.RemoveMeetingAsync(this, meetingId, calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> AddMembersAsync(
            ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            return _server.AddMembersAsync(this, meetingId,
                members.AutoClone(ProtectDtoReference), rooms, calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> ReplaceMembersAsync(
            ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid[] appointmentIds, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            return _server.ReplaceMembersAsync(this, meetingId,
                members.AutoClone(ProtectDtoReference), rooms, appointmentIds, calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> RemoveMembersAsync(
            ATGuid meetingId, ATGuid[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            return _server.RemoveMembersAsync(this, meetingId,
                members, rooms, calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> SetAppointmentsAsync(
            ATGuid meetingId, ATCMeetingAppointmentDto[] appointmentsAddOrUpdate, ATGuid[] appointmentsRemove, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            return _server.SetAppointmentsAsync(this, meetingId,
                appointmentsAddOrUpdate, appointmentsRemove, calledFromMemberId, options);
        }
        public Task<ATCMeetingDataResultDto> SetRoomDataAsync(
            ATGuid meetingId, ATCMeetingRoomDto[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            // Unlike most other calls, the options array is also passed through AutoClone here.
            return _server.SetRoomDataAsync(this, meetingId,
                rooms.AutoClone(ProtectDtoReference), calledFromMemberId, options.AutoClone(ProtectDtoReference));
        }
        public Task<ATCMeetingDataResultDto> SetRoomMemberDataAsync(
            ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options)
        {
            ThrowValid();
            return _server.SetRoomMemberDataAsync(this, meetingId,
                members.AutoClone(ProtectDtoReference), rooms, calledFromMemberId, options);
        }

        public Task<(ATCMeetingSettingsTemplate[] Templates, bool IsHostedModeActive)>
            GetMeetingSettingsTemplatesAsync(ATUri calledFromUserId, ATCMeetingOptionsDto options)
        {
            ThrowValid();
            // If Owner is empty, calledFromUserId is passed on even when it is null or empty. This
            // call does not pass this instance to the server.
            var userId = ATUri.IsUriNullOrEmpty(Owner) ? calledFromUserId : Owner;
            return _server.GetMeetingSettingsTemplatesAsync(userId, options.AutoClone(ProtectDtoReference));
        }

        public Task<(ATUri UserId, ATCMeetingMemberDto Member)[]>
            ResolveMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid? calledFromMemberId)
        {
            ThrowValid();
            return _server.ResolveMembersAsync(this, meetingId, members, calledFromMemberId);
        }
        #endregion

        #region private

        /// <summary>
        /// Only Start passes false, because it must run before IsStarted is set.
        /// </summary>
        private void ThrowValid(bool forceStarted = true)
        {
            if (_disposed)
                throw new ObjectDisposedException(_logSource);
            if (forceStarted && !IsStarted)
                throw new InvalidOperationException($"{this} is not started.");
        }

        private void Server_MeetingChanged(
            object sender, ATCMeetingDataChangedEventArgs args)
        {
            // Checking here avoids enqueuing work for a stopped or disposed client.
            if (_disposed || !IsStarted)
                return;

            _eventQueue.EnqueueAction(() =>
            {
                try
                {
                    // The change is narrowed to this client; a null result means nothing concerns
                    // it, and no callback is made.
                    var change = args.GetChangeForUser(_server, this);
                    if (change == null)
                        return;
                    _callback(this).OnMeetingDataChanged(change);
                }
                catch (Exception ex)
                {
                    Log.ERROR(ex);
                }
            });
        }

        /// <summary>
        /// With Owner sip:a the result is always sip:a. With an empty Owner and tel:1 passed in,
        /// the result is tel:1. If both are empty, the empty Owner is returned.
        /// </summary>
        private ATUri GetCallingUserId(ATUri calledFromUserId)
        {
            if (!ATUri.IsUriNullOrEmpty(Owner))
                return Owner;
            return ATUri.IsUriNullOrEmpty(calledFromUserId) ? Owner : calledFromUserId;
        }

        /// <summary>
        /// Repeated calls do nothing. The event subscription is released only on the disposing
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                _server.MeetingChanged -= Server_MeetingChanged;
            }
            _disposed = true;
            Log.INFO("Disposed");
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void AddMeetingsMonitored(ATCMeetingDataResultDto result)
        {
            // A null result or null Items leaves the monitored set unchanged.
            if (result?.Items == null)
                return;
            try
            {
                // Continuations of concurrent GetMeetingDataAsync calls and internal callers can
                // touch the set at the same time, so every access takes this lock.
                lock (_monitoredMeetings)
                {
                    foreach (var item in result.Items)
                    {
                        // HashSet ignores ids that are already present. Any exception, for example
                        // from a null Container, is logged so the caller still receives the
                        // result.
                        _monitoredMeetings.Add(item.Container.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        internal bool IsMeetingMonitored(ATGuid meetingId)
        {
            lock (_monitoredMeetings)
            {
                return _monitoredMeetings.Contains(meetingId);
            }
        }

        /// <summary>
        /// Returns false when the meeting was not being monitored.
        /// </summary>
        internal bool RemoveMeetingMonitored(ATGuid meetingId)
        {
            lock (_monitoredMeetings)
            {
                return _monitoredMeetings.Remove(meetingId);
            }
        }
        #endregion
    }
}
