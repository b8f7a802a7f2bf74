/*
 * Builds one tree of property and collection observers over meeting clients, so that changes
 * anywhere in their meetings, members, rooms, room members, raised hands and appointments come out
 * as flat events on a single object. The constructor registers the whole tree on one
 * ATPropertyObserver, calls CompleteRegistration, and only then adds the optional client. The last
 * argument of each collection registration sets up handlers on the items of that collection, which
 * gives the nesting client, meeting, room and room member. Each handler forwards to its event
 * through ATCSServices.SaveInvoke, and member changes also fan out to matching room members.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    public class ATCMeetingClientObserver : IATSmartDisposable
    {
        /// <summary>
        /// The one observer behind every registration, source and disposal in this class.
        /// </summary>
        private readonly ATPropertyObserver _observer;

        public ATCMeetingClientObserver(ATCMeetingClient client = null, SynchronizationContext context = null)
        {
            // Created with a Strong source reference and the given context, which may be null and
            // is passed through unchanged.
            _observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, context, true, true);

            _observer.RegisterPropertiesHandler<ATCMeetingClient>(OnClientChanged);
            // Meetings of a client: the middle argument of the collection callback is dropped, and
            // the final lambda registers property and collection handlers for each meeting.
            _observer.RegisterAutoObservableCollectionHandler<ATCMeetingClient, ATCMeetingContainer>(ATCMeetingClient.MeetingsProperty,
                null,
                (s, o, c) => OnMeetingsCollectionChanged(s, c),
                ATPropertyObserver.SourceReference.Default,
                ATPropertyObserver.SourceReference.Default,
                observerMeeting =>
                {
                    observerMeeting.RegisterPropertiesHandler<ATCMeetingContainer>(OnMeetingChanged);
                    // Members of a meeting; each member also gets a property handler, which is
                    // what drives OnMemberChanged.
                    observerMeeting.RegisterAutoObservableCollectionHandler<ATCMeetingContainer, ATCMeetingMember>(ATCMeetingContainer.MembersProperty,
                        null,
                        (s, o, c) => OnMembersCollectionChanged(s, c),
                        ATPropertyObserver.SourceReference.Default,
                        ATPropertyObserver.SourceReference.Default,
                        observerMember =>
                        {
                            observerMember.RegisterPropertiesHandler<ATCMeetingMember>(OnMemberChanged);
                        });
                    // Rooms of a meeting; each room gets a property handler plus registrations for
                    // its members and its raised hands.
                    observerMeeting.RegisterAutoObservableCollectionHandler<ATCMeetingContainer, ATCMeetingRoom>(ATCMeetingContainer.RoomsProperty,
                        null,
                        (s, o, c) => OnRoomsCollectionChanged(s, c),
                        ATPropertyObserver.SourceReference.Default,
                        ATPropertyObserver.SourceReference.Default,
                        observerRoom =>
                        {
                            observerRoom.RegisterPropertiesHandler<ATCMeetingRoom>(OnRoomChanged);
                            observerRoom.RegisterAutoObservableCollectionHandler<ATCMeetingRoom, ATCMeetingRoomMember>(ATCMeetingRoom.MembersProperty,
                                null,
                                (s, o, c) => OnRoomMembersCollectionChanged(s, c),
                                ATPropertyObserver.SourceReference.Default,
                                ATPropertyObserver.SourceReference.Default,
                                observerRoomMember =>
                                {
                                    observerRoomMember.RegisterPropertiesHandler<ATCMeetingRoomMember>(OnRoomMemberChanged);
                                });
                            // Raised hands hold ATCMeetingRoomMember items, but null is passed for
                            // item setup, so only changes to this collection itself are reported
                            // here.
                            observerRoom.RegisterAutoObservableCollectionHandler<ATCMeetingRoom, ATCMeetingRoomMember>(ATCMeetingRoom.SignalsHandActiveProperty,
                                null,
                                (s, o, c) => OnRoomSignalHandsCollectionChanged(s, c),
                                ATPropertyObserver.SourceReference.Default,
                                ATPropertyObserver.SourceReference.Default,
                                null);
                        });
                    // Appointments report collection changes only; no property handler is set up
                    // for each appointment.
                    observerMeeting.RegisterAutoObservableCollectionHandler<ATCMeetingContainer, ATCMeetingAppointment>(ATCMeetingContainer.AppointmentsProperty,
                        null,
                        (s, o, c) => OnAppointmentsCollectionChanged(s, c),
                        ATPropertyObserver.SourceReference.Default,
                        ATPropertyObserver.SourceReference.Default,
                        null);
                });
            // Registration is completed before the optional client is added below, so that client
            // is observed with the full handler tree.
            _observer.CompleteRegistration();

            // With no client the observer starts empty; clients can be attached later through Add.
            if (client != null)
                Add(client);
        }

        public event EventHandler<PropertiesChangedEventArgs> ClientChanged;
        /// <summary>
        /// Each On* method is protected virtual, so a derived class can extend or replace how a
        /// change is forwarded; these property handlers pass the changed object as sender.
        /// </summary>
        protected virtual void OnClientChanged(ATCMeetingClient source, PropertiesChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(ClientChanged, source, change);
        }

        public event EventHandler<PropertiesChangedEventArgs> MeetingChanged;
        protected virtual void OnMeetingChanged(ATCMeetingContainer source, PropertiesChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(MeetingChanged, source, change);
        }

        public event EventHandler<PropertiesChangedEventArgs> MemberChanged;
        protected virtual void OnMemberChanged(ATCMeetingMember source, PropertiesChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(MemberChanged, source, change);
            // A meeting member's change is repeated for every room of the same meeting that holds
            // that MemberId. For example, a member present in two rooms raises
            // RoomMemberMemberChanged twice. ToList iterates over a copy, so a handler that alters
            // Rooms during the loop does not break the enumeration.
            foreach (var room in source.Container.Rooms.ToList())
            {
                if (room.TryGetMember(source.MemberId, out var roomMember))
                {
                    OnRoomMemberMemberChanged(roomMember, source, change);
                }
            }
        }
        public event EventHandler<PropertiesChangedEventArgs> RoomChanged;
        protected virtual void OnRoomChanged(ATCMeetingRoom source, PropertiesChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(RoomChanged, source, change);
        }

        public event EventHandler<PropertiesChangedEventArgs> RoomMemberChanged;
        protected virtual void OnRoomMemberChanged(ATCMeetingRoomMember source, PropertiesChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(RoomMemberChanged, source, change);
        }

        public event EventHandler<PropertiesChangedEventArgs> RoomMemberMemberChanged;
        /// <summary>
        /// Subscribers receive the room member as sender, but the change arguments are those of the
        /// meeting member.
        /// </summary>
        protected virtual void OnRoomMemberMemberChanged(ATCMeetingRoomMember source, ATCMeetingMember member, PropertiesChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(RoomMemberMemberChanged, source, change);
        }

        /// <summary>
        /// Collection events carry the owner of the changed collection as sender: the client,
        /// meeting or room.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> MeetingsCollectionChanged;
        protected virtual void OnMeetingsCollectionChanged(ATCMeetingClient source, NotifyCollectionChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(MeetingsCollectionChanged, source, change);
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> MembersCollectionChanged;
        protected virtual void OnMembersCollectionChanged(ATCMeetingContainer source, NotifyCollectionChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(MembersCollectionChanged, source, change);
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> RoomsCollectionChanged;
        protected virtual void OnRoomsCollectionChanged(ATCMeetingContainer source, NotifyCollectionChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(RoomsCollectionChanged, source, change);
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> AppointmentsCollectionChanged;
        protected virtual void OnAppointmentsCollectionChanged(ATCMeetingContainer source, NotifyCollectionChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(AppointmentsCollectionChanged, source, change);
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> RoomMembersCollectionChanged;
        protected virtual void OnRoomMembersCollectionChanged(ATCMeetingRoom source, NotifyCollectionChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(RoomMembersCollectionChanged, source, change);
        }

        /// <summary>
        /// Raised for additions and removals in a room's raised-hands collection.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> RoomSignalHandsCollectionChanged;
        protected virtual void OnRoomSignalHandsCollectionChanged(ATCMeetingRoom source, NotifyCollectionChangedEventArgs change)
        {
            ATCSServices.SaveInvoke(RoomSignalHandsCollectionChanged, source, change);
        }

        /// <summary>
        /// A null client throws. Otherwise the client is attached with the Default reference kind,
        /// not the Strong kind the observer was created with.
        /// </summary>
        public void Add(ATCMeetingClient client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            _observer.TryAddSource(client, ATPropertyObserver.SourceReference.Default);
        }

        /// <summary>
        /// A null client throws. Otherwise the client is detached from the shared observer.
        /// </summary>
        public void Remove(ATCMeetingClient client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            _observer.RemoveSource(client);
        }

        /// <summary>
        /// All disposal goes to the observer, the only resource this class holds.
        /// </summary>
        public void SmartDispose()
        {
            _observer.SmartDispose();
        }
    }
}
