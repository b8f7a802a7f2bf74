/*
 * Runs the conference library's meeting client as one XPhone component and turns its events into
 * conversations and counters for the rest of the client. StartAsync waits for the server and chat
 * components, then constructs the client; a callback stores it in m_client and adds it to
 * m_clientObserver, whose events reach the handlers wired in the constructor. Those handlers pass
 * rooms to UpdateRoom, which creates or updates conversations, and call UpdateMeetingCounter to
 * recompute the (total, active, inactive) tuple. They also increment ScheduledMeetingsChanged so
 * listeners know to query GetScheduledMeetings again. StartAsync and StopAsync share one async
 * lock, and members that read m_client expect it to be set by a completed start.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ConferenceLib;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;
using Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    public class XPComponentMeeting : XPComponent
    {
        public static readonly ATPropertyInfo IsInServiceProperty = ATPropertyInfo.Create<XPComponentMeeting>((c) => c.IsInService);
        [ATSupportPropertyChanged(true)]
        public bool IsInService
        {
            get { return AutoGet<bool>(); }
            // The body below runs only when AutoSet returns true, so logging and cleanup happen on
            // a reported change rather than on every assignment.
            private set
            {
                if (AutoSet(value))
                {
                    XPLog.Meeting.INFO(() => $"XPComponentMeeting.{nameof(IsInService)}={value}", ATLogLevel.Information);
                    if (!value)
                    {
                        // The counter is reset here directly because UpdateMeetingCounter returns
                        // early while IsInService is false, so it could not clear the counter
                        // itself.
                        MeetingCounter = MeetingCounterEmpty;
                        // if logged out remove all meeting cards immediately
                        m_client.Meetings.ToList().ForEach(m =>
                        {
                            // Both collections are copied with ToList, so Remove never runs while
                            // the loop is enumerating a collection that the removal may change.
                            m.Rooms.ToList().ForEach(r =>
                            {
                                // Each removal has its own try/catch, so one failing room does not
                                // stop the remaining rooms from being removed.
                                try { r.Remove(); }
                                catch (Exception e) { XPLog.Meeting.ERROR(e); }
                            });
                        });
                    }
                }
            }
        }

        public static readonly ATPropertyInfo MeetingCounterProperty = ATPropertyInfo.Create<XPComponentMeeting>(c => c.MeetingCounter);
        /// <summary>
        /// The all-zero tuple is both the getter's default before any set and the value written
        /// when service is lost.
        /// </summary>
        private static readonly (int total, int active, int inactive) MeetingCounterEmpty = (0, 0, 0);
        [ATSupportPropertyChanged(true)]
        public (int total, int active, int inactive) MeetingCounter
        {
            get { return AutoGet(MeetingCounterEmpty); }
            private set
            {
                if (AutoSet(value))
                {
                    XPLog.Meeting.INFO(() => $"XPComponentMeeting.{nameof(MeetingCounter)}={value}", ATLogLevel.Debug);
                }
            }
        }

        /// <summary>
        /// This is null before StartAsync's construction callback runs and again after StopAsync;
        /// Client exposes it as it is.
        /// </summary>
        private ATCMeetingClient m_client = null;

        /// <summary>
        /// Makes Dispose release the observers and the client only once, even if it is called
        /// again.
        /// </summary>
        private bool m_disposed = false;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
        /// <summary>
        /// Collects events from the client and its meetings, rooms and members into one set of
        /// events; StartAsync adds the client to it and StopAsync removes it.
        /// </summary>
        private readonly ATCMeetingClientObserver m_clientObserver = new ATCMeetingClientObserver(null);

        /// <summary>
        /// Keeps StartAsync and StopAsync from overlapping, so one cannot dispose or replace
        /// m_client while the other is creating it.
        /// </summary>
        private readonly ATAsyncLock m_lockStartStop = new ATAsyncLock();

        internal XPComponentMeeting(XPhoneClient a_root)
            : base(XPComponentType.Meeting, a_root)
        {
            // Handlers are subscribed once, here; changing clients only adds the client to the
            // observer or removes it, so these subscriptions stay in place.
            m_clientObserver.ClientChanged += m_client_ClientChanged;
            m_clientObserver.RoomsCollectionChanged += m_client_RoomsCollectionChanged;
            m_clientObserver.RoomMembersCollectionChanged += m_client_RoomMembersCollectionChanged;
            m_clientObserver.RoomMemberChanged += m_client_RoomMemberChanged;
            m_clientObserver.RoomChanged += m_client_RoomChanged;
            m_clientObserver.RoomMemberMemberChanged += m_client_RoomMemberMemberChanged;
            m_clientObserver.MeetingChanged += m_client_MeetingChanged;
            m_clientObserver.MeetingsCollectionChanged += m_client_MeetingsCollectionChanged;
            m_clientObserver.MemberChanged += m_client_MemberChanged;
            m_clientObserver.AppointmentsCollectionChanged += m_client_AppointmentsCollectionChanged;
        }

        /// <summary>
        /// Acts only on the local user's own room member (IsSelf). A property counts as changed
        /// only if it is in the event args and its old and new values differ, so repeated
        /// notifications with equal values are ignored.
        /// </summary>
        private void m_client_RoomMemberChanged(object a_sender, PropertiesChangedEventArgs a_args)
        {
            try
            {
                if (a_sender is ATCMeetingRoomMember member && member.IsSelf)
                {
                    // OfType yields null when this property is not among the changed ones, and the
                    // null check on the next line treats that as unchanged.
                    var memberChangedIsRemoved = a_args.OfType<bool>(ATCMeetingRoomMember.IsRemovedProperty);
                    var memberChangedIsRemovedValue = memberChangedIsRemoved != null && memberChangedIsRemoved.OldValue != memberChangedIsRemoved.NewValue;
                    var memberChangedHasActiveUI = a_args.OfType<bool>(ATCMeetingRoomMember.HasActiveUIProperty);
                    var memberChangedHasActiveUIValue = memberChangedHasActiveUI != null && memberChangedHasActiveUI.OldValue != memberChangedHasActiveUI.NewValue;
                    if (memberChangedIsRemovedValue || memberChangedHasActiveUIValue)
                    {
                        XPLog.Meeting.TRACE(() => $"{nameof(m_client_RoomMemberChanged)}: {a_sender}, {a_args}");
                        if (memberChangedIsRemovedValue)
                        {
                            // A removal flag change reruns UpdateRoom; since UpdateRoom skips
                            // rooms whose self is removed, a removal creates no conversation,
                            // while a re-add creates or updates one.
                            UpdateRoom(member.Room);
                        }
                        // The counter depends on both IsRemoved and HasActiveUI of the self
                        // member, so it is recomputed after either change.
                        UpdateMeetingCounter();
                    }
                }
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
        }

        private void m_client_MeetingsCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_MeetingsCollectionChanged)}: {a_sender}, {a_args}");
            // Adding or removing a meeting changes both the room count and the scheduled list, so
            // both are refreshed.
            UpdateMeetingCounter();
            RaiseScheduledMeetingsChanged();
        }

        private void m_client_ClientChanged(object a_sender, PropertiesChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_ClientChanged)}: {a_sender}, {a_args}");
            // The setter does the follow-up work: when the client leaves service it resets the
            // counter and removes every room.
            IsInService = m_client.IsInService;
        }

        private void m_client_RoomsCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            try
            {
                XPLog.Meeting.TRACE(() => $"{nameof(m_client_RoomsCollectionChanged)}: {a_sender}, {a_args}");
                if (a_sender is ATCMeetingContainer container)
                {
                    // Reset walks all current rooms of the container and Add handles only the new
                    // items; Remove, Replace and Move call no UpdateRoom but still reach the
                    // counter and scheduled refresh below.
                    if (a_args.Action == NotifyCollectionChangedAction.Reset)
                    {
                        container.Rooms.ToList().ForEach((room) =>
                        {
                            UpdateRoom(room);
                        });
                    }
                    else if (a_args.Action == NotifyCollectionChangedAction.Add)
                    {
                        a_args.NewItems.Cast<ATCMeetingRoom>().ForEach((room) =>
                        {
                            UpdateRoom(room);
                        });
                    }
                }
                // Runs for every action and for any sender, including senders that are not a
                // container.
                UpdateMeetingCounter();
                RaiseScheduledMeetingsChanged();
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
        }

        private void m_client_RoomMembersCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            try
            {
                XPLog.Meeting.TRACE(() => $"{nameof(m_client_RoomMembersCollectionChanged)}: {a_sender}, {a_args}");
                if (a_sender is ATCMeetingRoom room)
                {
                    // A change in the room's members reruns UpdateRoom, so members that joined get
                    // the meeting media connector extension and the conversation is updated.
                    UpdateRoom(room);
                }
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
        }

        private void m_client_RoomMemberMemberChanged(object a_sender, PropertiesChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_RoomMemberMemberChanged)}: {a_sender}, {a_args}");
        }

        private void m_client_RoomChanged(object a_sender, PropertiesChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_RoomChanged)}: {a_sender}, {a_args}");
            if (a_sender is ATCMeetingRoom room)
            {
                // Only closing or removing a room changes the count, because UpdateMeetingCounter
                // skips closed and removed rooms; other room property changes are only traced.
                if (room.IsClosed || room.IsRemoved)
                {
                    UpdateMeetingCounter();
                }
            }
        }

        private void m_client_MeetingChanged(object a_sender, PropertiesChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_MeetingChanged)}: {a_sender}, {a_args}");
        }

        private void m_client_MemberChanged(object a_sender, PropertiesChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_MemberChanged)}: {a_sender}, {a_args}");
        }

        private void m_client_AppointmentsCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            XPLog.Meeting.TRACE(() => $"{nameof(m_client_AppointmentsCollectionChanged)}: {a_sender}, {a_args}");
            // Appointments affect the scheduled list only, so the meeting counter is not
            // recomputed here.
            RaiseScheduledMeetingsChanged();
        }

        internal ATCMeetingClient Client => m_client;

        /// <summary>
        /// If construction throws, the error is logged and recorded through SetErrorStateFromStart,
        /// and base.StartAsync still runs after the lock is released.
        /// </summary>
        internal override async Task StartAsync()
        {
            try
            {
                // lock for race conditions
                IDisposable lck = await m_lockStartStop.LockAsync().ContinueWithThreadPool();
                // The try/finally releases the lock even when waiting for the other components or
                // construction throws.
                try
                {
                    XPLog.Meeting.TRACE(() => $"{nameof(XPComponentMeeting)}.{nameof(StartAsync)}()");

                    // While a client exists, a repeated start skips construction and only runs
                    // base.StartAsync.
                    if (m_client == null)
                    {
                        // wait until server and chat are running
                        XPComponentServer srv = Root.GetComponent<XPComponentServer>();
                        XPComponentChat chat = Root.GetComponent<XPComponentChat>();
                        // Both waits happen while the lock is held, so a concurrent StopAsync
                        // waits until they and construction are done.
                        await srv.WaitRunning().ContinueWithThreadPool();
                        await chat.WaitRunning().ContinueWithThreadPool();

                        IUnityContainer unity = Root.Unity;
                        IATLog log = XPLog.Meeting;
                        // The callback assigns m_client and then adds it to the observer; the
                        // handlers receive no client events before Add.
                        Action<ATCMeetingClient> a_created = (client) =>
                         {
                             m_client = client;
                             m_clientObserver.Add(client);
                         };
                        var activeOnlyMeetingSyncTimes = ATCMeetingClient.ActiveOnlyMeetingSyncTimes;
                        var syncInactiveRooms = false;
                        // The library's own ActiveOnlyMeetingSyncTimes is passed back unchanged,
                        // and syncInactiveRooms is passed as a_syncUnusedRooms with the value
                        // false.
                        ATCMeetingClient.Construct(unity, log, null, a_created,
                            a_activeOnlyMeetingSyncTimes: activeOnlyMeetingSyncTimes,
                            a_syncUnusedRooms: syncInactiveRooms);
                    }
                }
                finally
                {
                    lck.SafeDispose();
                }
            }
            catch (Exception e)
            {
                XPLog.Meeting.ERROR(e);
                SetErrorStateFromStart(e);
            }

            // Called after the lock is released, so the base start never runs inside the
            // start/stop lock.
            await base.StartAsync().ContinueWithThreadPool();
        }

        internal override async Task StopAsync()
        {
            try
            {
                // lock for race conditions
                using (await m_lockStartStop.LockAsync().ContinueWithThreadPool())
                {
                    XPLog.Meeting.TRACE(() => $"{nameof(XPComponentMeeting)}.{nameof(StopAsync)}()");
                    if (m_client != null)
                    {
                        // The observer is detached before the client is disposed so that events
                        // raised during disposal do not reach the handlers; clearing m_client
                        // afterwards lets a later StartAsync build a new client.
                        m_clientObserver.Remove(m_client);
                        m_client.SafeDispose();
                        m_client = null;
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Meeting.ERROR(e);
            }

            // The base stop runs after the lock is released and even if the cleanup above failed.
            await base.StopAsync().ContinueWithThreadPool();
        }

        /// <summary>
        /// Returns a_conversation once the create request has been sent. On any exception it
        /// returns null, unless a_returnConversationAlways is true, in which case the conversation
        /// is returned anyway. A null conversation throws before the try, so that exception reaches
        /// the caller.
        /// </summary>
        internal async Task<XPConversation> CreateMeetingAsync(XPConversation a_conversation, bool a_returnConversationAlways, ATCMeetingMediaType a_initialMedia = ATCMeetingMediaType.Audio)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }

            XPConversation r = null;
            try
            {
                XPLog.Meeting.TRACE(() => $"{nameof(CreateMeetingAsync)}: {a_conversation}");

                // build member list
                List<ATCMeetingMember.AddRequest> members = new List<ATCMeetingMember.AddRequest>();
                // Member requests are built one at a time; each member gets a new pending id,
                // stored on the member and copied into its request before the meeting is
                // requested.
                foreach (var member in a_conversation.Members)
                {
                    var request = await member.ToMeetingMemberRequestAsync().ContinueWithThreadPool();
                    member.MeetingMemberIdPending = ATGuid.NewGuid();
                    request.MemberId = member.MeetingMemberIdPending;
                    members.Add(request);
                }

                // build meeting request
                var req = new ATCMeetingContainer.CreateRequest()
                {
                    MeetingId = a_conversation.MeetingGuid,
                    Subject = a_conversation.Subject,
                    NextAppointment = ATCMeetingAppointment.CreateAdHoc(ATCMeetingAppointmentOrigin.API),
                    Origin = ATCMeetingOrigin.XP,
                    Settings = new ATCMeetingSettings(initialMedia: a_initialMedia),
                    Members = members.ToArray(),
                };
                XPLog.Meeting.TRACE(() => $"Requesting meeting creation with Id: {a_conversation.MeetingGuid}");
                // The request carries the conversation's MeetingGuid, its subject, an ad-hoc
                // appointment, XP origin and the chosen initial media, audio by default.
                await m_client.CreateMeetingAsync(req).ContinueWithThreadPool();

                r = a_conversation;
            }
            catch (Exception e)
            {
                XPLog.Meeting.ERROR(e);

                if (a_returnConversationAlways)
                {
                    return a_conversation;
                }
            }

            // r is still null here only when an exception was caught and
            // a_returnConversationAlways was false.
            return r;
        }

        /// <summary>
        /// Returns without any request for a null or closed room, a null member or the member that
        /// is self; only a null conversation throws.
        /// </summary>
        internal async Task AddRoomMemberAsync(XPConversation a_conversation, ATCMeetingRoom a_room, XPCMember a_addMember, XPConversation.AddMemberFlags a_addMemberFlags)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }
            if (a_room == null || a_room.IsClosed || a_addMember == null || a_addMember.IsSelf)
            {
                return;
            }

            try
            {
                // The room's container must report CanAddMember, otherwise nothing is sent.
                if (a_room.IsClosed || !a_room.Container.CanAddMember)
                {
                    return;
                }

                // Skips members that already have meeting media. For example, flags without
                // AddMemberMediaMeeting return here even for a member without meeting media.
                if (a_addMember.HasMedia(XPCMediaType.Meeting) || (a_addMemberFlags & XPConversation.AddMemberFlags.AddMemberMediaMeeting) == 0)
                {
                    return;
                }

                XPLog.Meeting.TRACE(() => $"{nameof(AddRoomMemberAsync)}: {a_conversation}, {a_room}, {a_addMember}");

                var request = await a_addMember.ToMeetingMemberRequestAsync().ContinueWithThreadPool();
                // Limits the request to this room, and a fresh pending id is stored on the member
                // before the request is sent through the room's container.
                request.Rooms = new[] { a_room };
                a_addMember.MeetingMemberIdPending = ATGuid.NewGuid();
                request.MemberId = a_addMember.MeetingMemberIdPending;

                // Failures are only logged, so the returned task completes normally whether or not
                // the member was added.
                await a_room.Container.AddMemberAsync(request).ContinueWithThreadPool();
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
        }

        /// <summary>
        /// These flags are read from the client template on every get; a missing configuration
        /// component or template gives false.
        /// </summary>
        public bool TestConferenceLib
        {
            get
            {
                var template = Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate;
                return template?.GetBool("Meeting.TestConferenceLib", false) ?? false;
            }
        }

        public bool ShowConversation
        {
            get
            {
                var template = Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate;
                return template?.GetBool("Meeting.ShowConversation", false) ?? false;
            }
        }

        public bool ShowDialInConversation
        {
            get
            {
                // Showing the normal conversation rules out the dial-in one. The template default
                // here is true, but without a template the result is false.
                if (ShowConversation)
                {
                    return false;
                }
                var template = Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate;
                return template?.GetBool("Meeting.ShowDialInConversation", true) ?? false;
            }
        }

        public bool AutoOpenNewMeetingForOrganizer
        {
            get
            {
                var template = Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate;
                // With a template but no value, the default is true outside a terminal server
                // session and false inside one; ShowMeetingToastCopyUrlCommand uses the opposite
                // default.
                return template?.GetBool("Meeting.AutoOpenNewMeetingForOrganizer", !ATSystemInfo.IsTerminalServerSession) ?? false;
            }
        }

        public bool ShowMeetingToastCopyUrlCommand
        {
            get
            {
                var template = Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate;
                return template?.GetBool("Meeting.ShowMeetingToastCopyUrlCommand", ATSystemInfo.IsTerminalServerSession) ?? false;
            }
        }

        /// <summary>
        /// Returns the conversation from ConversationManager, or null for a null or closed room, a
        /// missing or removed self, or any exception. The callers in this class ignore the return
        /// value.
        /// </summary>
        private XPConversation UpdateRoom(ATCMeetingRoom a_room)
        {
            try
            {
                if (a_room == null || a_room.IsClosed)
                {
                    return null;
                }

                if (a_room.Self == null)
                {
                    XPLog.Meeting.TRACE(() => $"Adding room with self==null skipped: {a_room}");
                    return null;
                }

                if (a_room.Self.IsRemoved)
                {
                    XPLog.Meeting.TRACE(() => $"Adding room with self=removed skipped: {a_room}");
                    return null;
                }

                foreach (var room in a_room.Members)
                {
                    // GetOrAddExtension adds at most one XPCMediaConnectorMeeting to each entry of
                    // Members, so running UpdateRoom again does not add duplicates.
                    room.Extensions.GetOrAddExtension<ATCMeetingRoomMember, XPCMediaConnectorMeeting>(() => new XPCMediaConnectorMeeting(Root));
                }

                XPLog.Meeting.TRACE(() => $"Adding room {a_room}");
                return Root.Main.ConversationManager.AddOrCreate(a_room);
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
            return null;
        }

        private void RaiseScheduledMeetingsChanged()
        {
            // Only the change matters: each increment raises a property change, so listeners
            // requery GetScheduledMeetings.
            ++ScheduledMeetingsChanged;
        }

        /// <summary>
        /// Counts rooms that are neither closed nor removed and whose self member exists and is not
        /// removed; among them, active means self has an active UI. For example, one closed room,
        /// one counted room with active UI and one counted room without it give (2, 1, 1).
        /// </summary>
        private void UpdateMeetingCounter()
        {
            try
            {
                if (!IsInService)
                {
                    return;
                }
                int allCount = 0;
                int activeCount = 0;
                foreach (var container in m_client.Meetings)
                {
                    foreach (var room in container.Rooms)
                    {
                        if (room.IsClosed || room.IsRemoved)
                        {
                            continue;
                        }
                        // A null self counts as removed through ?? true, so room.Self is non-null
                        // inside this block.
                        if (!(room.Self?.IsRemoved ?? true))
                        {
                            ++allCount;
                            if (room.Self.HasActiveUI)
                            {
                                ++activeCount;
                            }
                        }
                    }
                }
                // Inactive is derived as total minus active, so the three values always add up.
                MeetingCounter = (allCount, activeCount, allCount - activeCount);
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
        }

        public static readonly ATPropertyInfo ScheduledMeetingsChangedProperty = ATPropertyInfo.Create<XPComponentMeeting>((c) => c.ScheduledMeetingsChanged);
        [ATSupportPropertyChanged(true)]
        internal long ScheduledMeetingsChanged
        {
            // The value is only ever incremented, so it counts how often the scheduled meetings
            // were reported as changed.
            get { return AutoGet<long>(); }
            private set
            {
                if (AutoSet(value))
                {
                    XPLog.Meeting.INFO(() => $"XPComponentMeeting.{nameof(ScheduledMeetingsChanged)}={value}");
                }
            }
        }

        private static readonly MeetingComparer s_meetingComparer = new MeetingComparer();

        /// <summary>
        /// Collects meetings in which self exists and lacks the Removed flag, and takes their
        /// Initialized appointments from GetFutureAppointments between now and six days ahead in
        /// UTC. One meeting can add several entries, and the list is sorted by start time.
        /// </summary>
        internal List<(ATCMeetingContainer meeting, ATCMeetingAppointment appointment)> GetScheduledMeetings()
        {
            var list = new List<(ATCMeetingContainer meeting, ATCMeetingAppointment appointment)>();
            var startTime = DateTime.UtcNow;
            // Example: a call at 10:00 UTC on one day sets the window end to 10:00 UTC six days
            // later.
            var endTime = startTime + TimeSpan.FromDays(6);
            try
            {
                foreach (var meeting in m_client.Meetings)
                {
                    var member = meeting.Self;
                    if (member != null && (member.Flags & ATCMeetingMemberFlags.Removed) == 0) // exclude (old) meetings where removed from meeting
                    {
                        foreach (var a in meeting.Appointments.Where(a => a.State == ATCMeetingAppointmentState.Initialized).GetFutureAppointments(startTime, (true, endTime)))
                        {
                            var tuple = (meeting, a);
                            list.Add(tuple);
                        }
                    }
                }
                // If an exception occurs, the entries collected so far are returned and may be
                // unsorted, because the sort is skipped.
                list.Sort(s_meetingComparer);
            }
            catch (Exception e) { XPLog.Meeting.ERROR(e); }
            return list;
        }

        /// <summary>
        /// Orders entries by appointment start time only; entries with a null appointment sort
        /// first, and entries whose appointments are equal compare as 0.
        /// </summary>
        private class MeetingComparer : IComparer<(ATCMeetingContainer meeting, ATCMeetingAppointment appointment)>
        {
            public int Compare((ATCMeetingContainer meeting, ATCMeetingAppointment appointment) x, (ATCMeetingContainer meeting, ATCMeetingAppointment appointment) y)
            {
                if (x.appointment == y.appointment) return 0;
                if (x.appointment == null) return -1;
                if (y.appointment == null) return 1;
                return x.appointment.StartTime.CompareTo(y.appointment.StartTime);
            }
        }

        /// <summary>
        /// Releases both observers and the client only on the first call, while base.Dispose runs
        /// on every call.
        /// </summary>
        protected override void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
                m_observer.SafeDispose(a_disposing);
                m_clientObserver.SafeDispose(a_disposing);
                m_client.SafeDispose(a_disposing);
            }
            base.Dispose(a_disposing);
        }
    }
}
