using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using Unity;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Client-side model of the meetings a user (or, in-process, the server itself) takes part in.
    /// The meeting server reports each change through IATCMeetingClientCallbackContract; the client
    /// reads the changed data with GetMeetingDataAsync and applies it to its meetings. Every request
    /// of the model objects goes through Service, and all model updates run one after the other on
    /// the client's event queue.
    /// </summary>
    public sealed class ATCMeetingClient : ATPropertyChangedBase, IATCMeetingClientCallbackContract, IATSmartDisposable
    {
        /// <summary>
        /// Default for Construct: meetings without a room are kept only while one of their
        /// appointments lies within this time from now; null keeps all meetings.
        /// </summary>
        public static readonly TimeSpan? ActiveOnlyMeetingSyncTimes = null;

        public static readonly ATPropertyInfo MeetingsProperty = ATPropertyInfo.Create<ATCMeetingClient>(c => c.Meetings);

        public static readonly ATPropertyInfo IsInServiceProperty = ATPropertyInfo.Create<ATCMeetingClient>(c => c.IsInService, true);

        private readonly ATObservableCollection<ATCMeetingContainer> _meetings = new ATObservableCollection<ATCMeetingContainer>(true);
        private readonly ConcurrentDictionary<ATGuid, ATCMeetingContainer> _meetingsById = new ConcurrentDictionary<ATGuid, ATCMeetingContainer>();
        private readonly ATTaskQueueEx _eventQueue = new ATTaskQueueEx();
        private readonly ATContractWrapper<IATCMeetingClientContract, IATCMeetingClientCallbackContract> _wrapper;
        private readonly IATCMeetingClientContract _service;
        private readonly IATLog Log;
        private readonly TimeSpan? _activeOnlyMeetingSyncTimes;
        private readonly bool _syncUnusedRooms;
        private readonly ATCMeetingClientSortType _sortType;
        private bool _disposed;

        private ATCMeetingClient(IUnityContainer unity, IATLog log, IATCMeetingClientContract service, TimeSpan? activeOnlyMeetingSyncTimes, bool syncUnusedRooms,
            bool supportRoomMembersRemoved, bool disableCollectionSwap, ATCMeetingClientSortType sortType)
        {
            Log = new ATLogSourceHelper(log, () => nameof(ATCMeetingClient));
            Meetings = new ATReadOnlyObservableCollection<ATCMeetingContainer>(_meetings, true, null, this);
            _activeOnlyMeetingSyncTimes = activeOnlyMeetingSyncTimes;
            _syncUnusedRooms = syncUnusedRooms;
            SupportRoomMembersRemoved = supportRoomMembersRemoved;
            DisableCollectionSwap = disableCollectionSwap;
            _sortType = sortType;

            if (service != null)
            {
                // in-process client of the meeting server itself
                _service = service;
                return;
            }

            _wrapper = ATContractWrapper<IATCMeetingClientContract, IATCMeetingClientCallbackContract>.Create(unity, this);
            UserId = ATUri.IsUriValidAndNotEmpty(new ATUri(_wrapper.UserInfo?.UserXmpp)) ? new ATUri(_wrapper.UserInfo.UserXmpp) : null;
            _wrapper.OnConnected += (s, e) => Start();
            _wrapper.OnDisconnected += (s, e) => AutoSet(false, IsInServiceProperty);
        }

        /// <summary>
        /// Creates a client, hands it to <paramref name="created"/> before any change can arrive and
        /// starts it. Without <paramref name="service"/> the client connects through the contract
        /// wrapper registered in <paramref name="unity"/>; with it, it works in-process with system
        /// rights.
        /// </summary>
        public static void Construct(IUnityContainer unity, IATLog log, IATCMeetingClientContract service, Action<ATCMeetingClient> created,
            TimeSpan? a_activeOnlyMeetingSyncTimes = null, bool a_syncUnusedRooms = true, bool a_supportRoomMembersRemoved = false,
            bool a_disableCollectionSwap = false, ATCMeetingClientSortType a_sortType = ATCMeetingClientSortType.None)
        {
            var client = new ATCMeetingClient(unity, log, service, a_activeOnlyMeetingSyncTimes, a_syncUnusedRooms, a_supportRoomMembersRemoved, a_disableCollectionSwap, a_sortType);
            created?.Invoke(client);
            client.Start();
        }

        /// <summary>
        /// The connected user (null for the in-process client of the server).
        /// </summary>
        public ATUri UserId { get; }

        public IATCMeetingClientContract Service => _service ?? _wrapper.Interface;

        public ATReadOnlyObservableCollection<ATCMeetingContainer> Meetings { get; }

        [ATSupportPropertyChanged(true)]
        public bool IsInService => AutoGet(false);

        internal bool SupportRoomMembersRemoved { get; }

        internal bool DisableCollectionSwap { get; }

        internal ATCMeetingClientSortType SortType => _sortType;

        internal IATLog ClientLog => Log;

        /// <summary>
        /// Only the in-process client of the server acts with system rights.
        /// </summary>
        public bool IsSystemAuthentication(ATCMeetingMember calledFromMember = null) => _service != null;

        public bool TryGetMeeting(ATGuid meetingId, out ATCMeetingContainer meeting) => _meetingsById.TryGetValue(meetingId, out meeting);

        public async Task<ATCMeetingContainer> CreateMeetingAsync(ATCMeetingContainer.CreateRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var members = request.Members.Convert(out var options);
            var result = await Service.CreateMeetingAsync(request.Convert(), members, UserId, options).ContinueWithThreadPool();
            result.ValidateMeeting0();
            await UpdateDataAsync(result).ContinueWithThreadPool();
            TryGetMeeting(result.Items[0].Container.Id, out var meeting);
            return meeting;
        }

        internal Task QueueEvent(Action action) => _eventQueue.EnqueueAction(action);

        /// <summary>
        /// Applies the result of a request to the meetings.
        /// </summary>
        internal Task UpdateDataAsync(ATCMeetingDataResultDto result) => _eventQueue.EnqueueAction(() => ApplyResult(result, null));

        /// <summary>
        /// Applies a change that needs no data from the server (deletions) to the meetings.
        /// </summary>
        internal Task UpdateDataAsync(ATCMeetingDataChangeDto change) => _eventQueue.EnqueueAction(() => ApplyDeletions(change));

        /// <summary>
        /// Closed rooms are dropped when unused rooms are not synchronized.
        /// </summary>
        internal void ScheduleRemoveRoom(ATCMeetingRoom room)
        {
            if (!_syncUnusedRooms && room.IsClosed && !room.IsRemoved)
            {
                QueueEvent(() => room.Remove());
            }
        }

        void IATCMeetingClientCallbackContract.OnMeetingDataChanged(ATCMeetingDataChangeDto change)
        {
            if (change == null || _disposed)
            {
                return;
            }

            _eventQueue.EnqueueFunc(async () =>
            {
                try
                {
                    if (change.IsDeleteOnly())
                    {
                        ApplyDeletions(change);
                        return;
                    }

                    var result = await Service.GetMeetingDataAsync(change, null).ConfigureAwait(false);
                    ApplyResult(result, change);
                }
                catch (Exception exc)
                {
                    Log.ERROR(exc);
                }
            });
        }

        /// <summary>
        /// The server answers a start with a notice that all meetings changed, which loads them.
        /// </summary>
        private void Start()
        {
            try
            {
                var id = Service.Start(GetHashCode().ToString());
                Log.INFO(() => $"Started: {id}");
                AutoSet(true, IsInServiceProperty);
            }
            catch (Exception exc)
            {
                Log.ERROR(exc);
            }
        }

        private void ApplyResult(ATCMeetingDataResultDto result, ATCMeetingDataChangeDto request)
        {
            if (result?.Items == null || _disposed)
            {
                return;
            }

            foreach (var item in result.Items)
            {
                var meetingId = item.Container.Id;
                var requestItem = request?.Items?.FirstOrDefault(x => x.MeetingId == meetingId);
                if (item.Result == ATCMeetingDataResult.Deleted || requestItem?.Change.MeetingDeleted() == true)
                {
                    RemoveMeeting(meetingId);
                }
                else if (item.Result == ATCMeetingDataResult.Success)
                {
                    if (!_meetingsById.TryGetValue(meetingId, out var meeting))
                    {
                        meeting = new ATCMeetingContainer(this, meetingId, Log);
                        meeting.UpdateData(item, requestItem?.Change ?? ATCMeetingDataChange.Empty);
                        if (!IsSynchronized(meeting))
                        {
                            continue;
                        }

                        _meetingsById[meetingId] = meeting;
                        _meetings.TryAdd(meeting);
                    }
                    else
                    {
                        meeting.UpdateData(item, requestItem?.Change ?? ATCMeetingDataChange.Empty);
                    }
                }
                else
                {
                    Log.WARNING(() => $"Update of meeting {meetingId} failed: {item.Result}");
                }
            }

            // a request for all meetings lists every meeting that still exists
            if (request?.Change.AllMeetingsChanged() == true)
            {
                foreach (var meeting in _meetings.ToList().Where(m => result.Items.All(i => i.Container.Id != m.MeetingId)))
                {
                    RemoveMeeting(meeting.MeetingId);
                }
            }
        }

        private void ApplyDeletions(ATCMeetingDataChangeDto change)
        {
            if (change.Change.AllMeetingsDeleted())
            {
                _meetings.ToList().ForEach(m => RemoveMeeting(m.MeetingId));
            }

            if (change.Items == null)
            {
                return;
            }

            foreach (var item in change.Items)
            {
                if (item.Change.MeetingDeleted())
                {
                    RemoveMeeting(item.MeetingId);
                }
                else if (_meetingsById.TryGetValue(item.MeetingId, out var meeting))
                {
                    meeting.ApplyDeletions(item, change.ChangeCounter);
                }
            }
        }

        private bool IsSynchronized(ATCMeetingContainer meeting)
        {
            if (_activeOnlyMeetingSyncTimes == null || meeting.Rooms.Count > 0)
            {
                return true;
            }

            var now = DateTime.UtcNow;
            return meeting.Appointments.Any(a => a.StartTime - now <= _activeOnlyMeetingSyncTimes && now - (a.EndTime ?? a.StartTime) <= _activeOnlyMeetingSyncTimes);
        }

        private void RemoveMeeting(ATGuid meetingId)
        {
            if (_meetingsById.TryRemove(meetingId, out var meeting))
            {
                _meetings.Remove(meeting);
                meeting.SetRemoved();
            }
        }

        public override string ToString() => $"{nameof(ATCMeetingClient)}({UserId}, meetings=#{_meetings.Count})";

        public void SmartDispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            AutoSet(false, IsInServiceProperty);
            try
            {
                Service.Stop();
            }
            catch (Exception exc)
            {
                Log.ERROR(exc);
            }

            _wrapper.SafeDispose();
        }
    }
}
