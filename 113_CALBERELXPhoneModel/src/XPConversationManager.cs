/*
 * Keeps the client's list of conversations and of toasters, which are notifications for media that
 * is still offering, and builds or merges conversations from calls, conference rooms, meeting
 * rooms, chat and desktop-sharing sessions, contacts and scheduled meetings. Each AddOrCreate or
 * Create path first runs a FindMediaMerge lookup against existing conversations and active
 * sessions and attaches the media there; otherwise it builds a new XPConversation and passes it to
 * AddConversation. AddConversation inserts it while change notifications are suspended, runs the
 * caller's callback, initializes it, adds toasts and raises OnConversationActivated. A shared
 * property observer removes terminated conversations and drops toasts whose media stopped
 * offering. Waiters get per-media-type cancellation tokens that SignalNewMedia cancels, and UI
 * commands are exposed through the IXPCommandProvider interfaces using capabilities fetched from
 * the server contract.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Conference;
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.ContactList;
    using CALBEREL.Atlas.ConferenceLib;
    using CALBEREL.Atlas.ConferenceLib.Client;
    using CALBEREL.Atlas.IM;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Conference;
    using CALBEREL.Atlas.TPL;
    using CALBEREL.Atlas.User;
    using CALBEREL.Atlas.VDir.Contacts;
    using CALBEREL.XPhone.Model.Conversations;
    using CALBEREL.XPhone.Model.Extensions;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    /// <summary>
    /// Serves as command provider for seven context types. Every GetSupportedCommands
    /// implementation below does the same lookup in m_providerCommands, keyed by the runtime type
    /// passed in rather than by the interface's type argument. It also acts as an extensible object
    /// and as a smart disposable.
    /// </summary>
    public class XPConversationManager : ATPropertyChangedBase, 
        IXPCommandProvider<XPContact>,
        IXPCommandProvider<XPConversation>,
        IXPCommandProvider<XPCMember>,
        IXPCommandProvider<XPEmptyContext>,
        IXPCommandProvider<IEnumerable<XPContact>>,
        IXPCommandProvider<CLSGroup>,
        IXPCommandProvider<XPMeetingEntry>,
        IExtensibleObject<XPConversationManager>,
        IATSmartDisposable
    {
        #region Attributes
        /// <summary>
        /// Property descriptors used to raise change notifications for the two public read-only
        /// collections.
        /// </summary>
        public static readonly ATPropertyInfo ConversationsProperty = ATPropertyInfo.Create<XPConversationManager>(c => c.Conversations);
        public static readonly ATPropertyInfo ToastersProperty = ATPropertyInfo.Create<XPConversationManager>(c => c.Toasters);

        /// <summary>
        /// Static table from context type to the command ids this provider can place on a toolbar.
        /// It is shared by all instances, and GetSupportedCommands hands out these list instances
        /// directly. The matching AddCommand implementations turn each id into a concrete command;
        /// for example, XPMeetingEntry lists ConversationLeaveMeeting and
        /// DropDownConversationMemberRemove, and both cases are handled in its AddCommand.
        /// </summary>
        private static readonly Dictionary<Type, List<ATCommandId>> m_providerCommands = new Dictionary<Type, List<ATCommandId>>()
        {   
            { typeof(XPContact),             new List<ATCommandId>() { ATCommandId.ConversationForward } },
            { typeof(XPConversation), new List<ATCommandId>() { ATCommandId.ConversationJoin, ATCommandId.ConversationLeaveMeeting, ATCommandId.ConversationAddContact, ATCommandId.DropDownConversationMember, ATCommandId.ConversationChatRecentToggle } },
            { typeof(XPCMember),             new List<ATCommandId>() { ATCommandId.ConversationMemberRemove, ATCommandId.DropDownConversationMemberRemove, ATCommandId.ConversationMemberSetRoleModerator } },
            { typeof(XPEmptyContext),        new List<ATCommandId>() { ATCommandId.ConversationForward } },
            { typeof(IEnumerable<XPContact>),new List<ATCommandId>() { ATCommandId.ConversationForward } },
            { typeof(CLSGroup),              new List<ATCommandId>() { ATCommandId.ConversationForward } },
            { typeof(XPMeetingEntry),        new List<ATCommandId>() { ATCommandId.ConversationLeaveMeeting, ATCommandId.DropDownConversationMemberRemove } },
        };
        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="a_root">Client reference.</param>
        internal XPConversationManager(XPhoneClient a_root)
        {
            // Root has to be assigned first because the contract wrapper at the end of the
            // constructor is created from Root.Unity.
            this.Root = a_root;

            // New conversations default to terminating on their own once the last member or media
            // is gone.
            this.AutoTerminateDefault = true;

            this.Extensions = new ExtensionCollection<XPConversationManager>(this);

            // Consumers only see read-only wrappers; m_conversations and m_toasters are changed
            // only through this manager.
            this.Conversations = new ATReadOnlyObservableCollection<XPConversation>(m_conversations, true);
            this.Toasters = new ATReadOnlyObservableCollection<XPCToast>(m_toasters, true);

            // The commands must exist before RaiseFeatureChatChanged runs, because it touches
            // CmdNew and CmdNewFromContacts. That call is made from OnComponentsCreated and from
            // the chat-feature handler registered below.
            this.InitCommands();

            // These handlers only fire for objects added to m_observer with AddSource, which
            // happens in AddConversation, AddToast and OnComponentsCreated. A conversation state
            // change can therefore remove that conversation, and a media state change can remove
            // its toast.
            m_observer.RegisterHandler<XPConversation>(XPConversation.StateProperty, this.OnStateChanged);
            m_observer.RegisterHandler<XPCMedia>(XPCMedia.StateProperty, this.OnMediaStateChanged);
            m_observer.RegisterHandler<XPComponentChat>(XPComponentChat.HasFeatureChatProperty, (s, c) => this.RaiseFeatureChatChanged());

            // The server contract wrapper is resolved through the client's Unity container with
            // AutoThrowInterfaceError enabled. UpdateConversationCapsAsync catches and logs
            // whatever its calls throw.
            m_conversationManager = ATContractWrapper<IConversationManagerContract>.Create(Root.Unity);
            m_conversationManager.AutoThrowInterfaceError = true;
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs if a conversation is started or a new one is offering.
        /// </summary>
        public event EventHandler<XPConversationActivatedEventArgs> OnConversationActivated;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the client reference.
        /// </summary>
        public XPhoneClient Root { get; private set; }

        /// <summary>
        /// Gets the toaster collection
        /// </summary>
        public ATReadOnlyObservableCollection<XPCToast> Toasters { get; private set; }

        /// <summary>
        /// Gets the conversation collection
        /// </summary>
        public ATReadOnlyObservableCollection<XPConversation> Conversations { get; private set; }

        /// <summary>
        /// Gives other model classes access to the conversation-manager server contract.
        /// </summary>
        internal ATContractWrapper<IConversationManagerContract> ConversationManager
        {
            get { return m_conversationManager; }
        }

        /// <summary>
        /// Gets or sets the flag if the conversations should be
        /// terminated automatically after the last member is gone or no media is in use anymore.
        /// </summary>
        public bool AutoTerminateDefault { get; set; }

        /// <summary>
        /// Until server capabilities have been fetched, and again after a disconnect clears them,
        /// this falls back to capabilities built for the current client version. Lock timeouts and
        /// feature checks therefore have a value at all times.
        /// </summary>
        internal ATCConversationCaps Caps => m_conversationCaps ?? m_conversationCapsDefault;


        #endregion

        #region Manipulation

        /// <summary>
        /// Increments a shared counter and records the thread id and a stopwatch, then waits
        /// asynchronously on m_mediaLock for up to Caps.ConversationMediaLockTimeout and continues
        /// on the thread pool. The caller's member name builds a label such as "AddOrCreate #5#
        /// thread=12", which is passed with the lock result to MediaLockObject.
        /// </summary>
        internal async Task<MediaLockObject> MediaLockAsync([System.Runtime.CompilerServices.CallerMemberName]string a_memberName = "")
        {
            var id = Interlocked.Increment(ref m_mediaLockId);
            var tid = Thread.CurrentThread.ManagedThreadId;
            var timer = Stopwatch.StartNew();
            var lockresult = await m_mediaLock.LockAsync(Caps.ConversationMediaLockTimeout)
                .ContinueWithThreadPool(false);

            return new MediaLockObject(lockresult.Item1, lockresult.Item2, timer, $"{a_memberName} #{id}# thread={tid}");
        }

        /// <summary>
        /// Same as MediaLockAsync, but it blocks the calling thread on the async lock's Result
        /// until the lock is taken or the timeout elapses.
        /// </summary>
        internal MediaLockObject MediaLock([System.Runtime.CompilerServices.CallerMemberName]string a_memberName = "")
        {
            var id = Interlocked.Increment(ref m_mediaLockId);
            var tid = Thread.CurrentThread.ManagedThreadId;
            var timer = Stopwatch.StartNew();
            var lockresult = m_mediaLock.LockAsync(Caps.ConversationMediaLockTimeout).Result;

            return new MediaLockObject(lockresult.Item1, lockresult.Item2, timer, $"{a_memberName} #{id}# thread={tid}");
        }

        /// <summary>
        /// Called once the client components exist. It starts observing the chat component so that
        /// HasFeatureChat changes refresh the command states, and raises the refresh once right
        /// away so the commands match the current feature state.
        /// </summary>
        internal void OnComponentsCreated()
        {
            m_observer.AddSource(Root.GetComponent<XPComponentChat>());
            this.RaiseFeatureChatChanged();
        }

        /// <summary>
        /// Startup only tries to fetch the server conversation capabilities. The returned task ends
        /// without waiting for a connection if the contract is not connected.
        /// </summary>
        internal Task StartAsync()
        {
            return this.UpdateConversationCapsAsync();
        }

        /// <summary>
        /// Walks conversations in collection order, then members in member order, and returns the
        /// first media whose source is a_mediaSource. A null conversation or member predicate
        /// matches everything, and null is returned when nothing matches.
        /// </summary>
        internal XPCMedia<TMedia> FindMedia<TMedia>(object a_mediaSource, Predicate<XPConversation> a_matchConversation = null, Predicate<XPCMember> a_matchMember = null)
            where TMedia : class, IExtensibleObject<TMedia>
        {
            foreach (var c in m_conversations)
            {
                if (a_matchConversation == null || a_matchConversation(c))
                {
                    foreach (var m in c.Members)
                    {
                        if (a_matchMember == null || a_matchMember(m))
                        {
                            var result = m.FindMedia<TMedia>(a_mediaSource);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as the overload above, but the media source is matched by predicate. A null
        /// a_matchSource is handed on to XPCMember.FindMedia unchanged.
        /// </summary>
        internal XPCMedia<TMedia> FindMedia<TMedia>(Predicate<TMedia> a_matchSource = null, Predicate<XPConversation> a_matchConversation = null, Predicate<XPCMember> a_matchMember = null)
            where TMedia : class, IExtensibleObject<TMedia>
        {
            foreach (var c in m_conversations)
            {
                if (a_matchConversation == null || a_matchConversation(c))
                {
                    foreach (var m in c.Members)
                    {
                        if (a_matchMember == null || a_matchMember(m))
                        {
                            var result = m.FindMedia(a_matchSource);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every matching media in conversation and member order. The list is created
        /// lazily on the first hit, so the method returns null rather than an empty list when
        /// nothing matches, and callers test for null.
        /// </summary>
        internal List<XPCMedia<TMedia>> FindMediaAll<TMedia>(Predicate<TMedia> a_matchSource = null, Predicate<XPConversation> a_matchConversation = null, Predicate<XPCMember> a_matchMember = null, bool a_forceEmptyList = false)
            where TMedia : class, IExtensibleObject<TMedia>
        {
            var result = new Lazy<List<XPCMedia<TMedia>>>();

            foreach (var c in m_conversations)
            {
                if (a_matchConversation == null || a_matchConversation(c))
                {
                    foreach (var m in c.Members)
                    {
                        if (a_matchMember == null || a_matchMember(m))
                        {
                            var media = m.FindMedia(a_matchSource);
                            if (media != null)
                            {
                                result.Value.Add(media);
                            }
                        }
                    }
                }
            }

            return result.IsValueCreated ? result.Value : null;
        }

        /// <summary>
        /// Returns the underlying source object, such as a chat member or conference member, of the
        /// first media found by FindMedia, or null.
        /// </summary>
        internal TMedia FindMediaSource<TMedia>(Predicate<TMedia> a_matchSource = null, Predicate<XPConversation> m_matchConversation = null, Predicate<XPCMember> m_matchMember = null)
            where TMedia : class, IExtensibleObject<TMedia>
        {
            var media = this.FindMedia(a_matchSource, m_matchConversation, m_matchMember);
            return media == null ? null : media.GetSource<TMedia>();
        }

        /// <summary>
        /// Returns every member that passes both predicates. As with FindMediaAll, null means there
        /// was no match, not an empty list.
        /// </summary>
        internal List<XPCMember> FindMemberAll(Predicate<XPConversation> a_matchConversation = null, Predicate<XPCMember> a_matchMember = null)
        {
            var result = new Lazy<List<XPCMember>>();

            foreach (var c in m_conversations)
            {
                if (a_matchConversation == null || a_matchConversation(c))
                {
                    foreach (var m in c.Members)
                    {
                        if (a_matchMember == null || a_matchMember(m))
                        {
                            result.Value.Add(m);
                        }
                    }
                }
            }

            return result.IsValueCreated ? result.Value : null;
        }

        /// <summary>
        /// A new list is built on each read from the conversations' non-null sessions, so callers
        /// can iterate it while the collection changes.
        /// </summary>
        internal List<XPConversationSession> ActiveSessions
        {
            get { return m_conversations.Select(x => x.Session).Where(x => x != null).ToList(); }
        }

        /// <summary>
        /// Looks for the member a call should join. Calls with no dialed or partner number, and
        /// calls that are not connected, on hold or signalling, are rejected. Each active session
        /// is asked next, and the fallback is a non-conference conversation without speech media
        /// whose primary member's contact has a CTI number equal to the call number.
        /// </summary>
        internal XPCMember FindMediaMerge(XPCall a_call)
        {
            if (a_call == null)
            {
                return null;
            }

            var number = a_call.GetDialedOrPartnerNumber();
            if (number.IsEmpty)
            {
                XPLog.Conversation.TRACE("MediaMerge-call skipped: Empty callnumber", ATLogEventType.Information);
                return null;
            }

            // The bitwise test passes if any one of the three state flags is set. A call whose
            // state has none of them gives 0 and is not merged.
            if ((a_call.State & (enumCallStates.CS_CONNECTED | enumCallStates.CS_ONHOLD | enumCallStates.CS_SIGNALLING)) == 0)
            {
                XPLog.Conversation.TRACE("MediaMerge-call skipped: Call not in valid state={0}", a_call.State, ATLogEventType.Information);
                return null;
            }

            // An empty session list is only logged; the loop then does nothing and the
            // number-based fallback still runs.
            var sessions = this.ActiveSessions;
            if (sessions.Count == 0)
            {
                XPLog.Conversation.TRACE("MediaMerge-call skipped: No sessions", ATLogEventType.Information);
            }

            foreach (var s in sessions)
            {
                var member = s.FindMediaMerge(a_call, number);
                if (member != null)
                {
                    return member;
                }
            }

            XPLog.Conversation.TRACE("MediaMerge-call: No match", ATLogEventType.Information);

            // Speech-free, non-conference conversations are chosen so that a call does not land in
            // a conversation that already has speech media or is a conference.
            // Contact?.CallNumbers together with == true turns a member without a contact into a
            // non-match.
            var members = this.FindMemberAll(c => !c.IsConference && (c.MediaFlags & XPCMediaFlags.Speech) == 0, m => m.IsPrimary && m.Contact?.CallNumbers.Any(n => n.IsCTI && n.NumberEquals(number)) == true);

            XPLog.Conversation.TRACE("MediaMerge-call: Found {0} members with number {1}", (members == null) ? 0 : members.Count, number, ATLogEventType.Information);

            // When several members qualify, the first in conversation and member order is used.
            if (members != null && members.Count > 0)
            {
                var member = members[0];
                XPLog.Conversation.TRACE("MediaMerge-call: Found by number: {0}", member, ATLogEventType.Information);
                return member;
            }

            return null;
        }

        /// <summary>
        /// Finds the conversation for a telephony conference room. It checks the room's Tag first.
        /// For a V10 conference meeting it then checks the meeting room's audio/video media id and
        /// stops there. For other rooms it tries a reference match on ConferenceRoom, then a match
        /// on the meeting DB guid among conversations not closed, then the active sessions.
        /// </summary>
        internal XPConversation FindMediaMerge(ATTConferenceRoom a_confRoom)
        {
            if (a_confRoom == null)
            {
                return null;
            }

            var conversation = a_confRoom.Tag as XPConversation;

            // V10 meeting conferences are only matched to a conversation that already has a
            // meeting room with the same audio/video media id; no session lookup is done and no
            // fallback applies.
            if (a_confRoom.IsConferenceMeetingV10(Root))
            {
                if (conversation == null)
                {
                    conversation = this.Conversations.FirstOrDefault(c => c.MeetingRoom?.MediaIdAudioVideo == a_confRoom.Guid);
                }
                if (conversation == null)
                {
                    XPLog.Conversation.TRACE("MediaMerge-confRoom: No match", ATLogEventType.Information);
                }
                return conversation;
            }

            // Set only when the match came from the meeting guid. Such a conversation may belong
            // to an offer session that has already ended, so its flags are checked before it is
            // reused.
            var checkOfferSession = false;
            if (conversation == null)
            {
                conversation = this.Conversations.FirstOrDefault(c => c.ConferenceRoom == a_confRoom);
            }

            if (conversation == null)
            {
                conversation = this.Conversations.FirstOrDefault(c => c.MeetingGuid == a_confRoom.DBGuid && !c.Flags.IsClosed());
                checkOfferSession = true;
            }

            if (conversation != null)
            {
                XPLog.Conversation.TRACE("MediaMerge-confRoom: Match with pending conference {0} found: {1}", a_confRoom.Guid, conversation, ATLogEventType.Information);

                // A match by tag or by room reference is returned even if it is closed. A guid
                // match is returned only if it is neither closed nor scheduled.
                if (!checkOfferSession || !conversation.Flags.IsClosedOrScheduled())
                {
                    return conversation;
                }

                // OfferSession already terminated -> remove conversation
                ATCSServices.Forget(conversation.TerminateMediaAsync(false, true, false));
                // Termination runs without being awaited, so the stale conversation can still be
                // in the collection while the sessions are searched below.
                conversation = null;
            }

            // As in the call overload, having no sessions is only logged and the method falls
            // through to "No match".
            var sessions = this.ActiveSessions;
            if (sessions.Count == 0)
            {
                XPLog.Conversation.TRACE("MediaMerge-confRoom skipped: No sessions", ATLogEventType.Information);
            }

            foreach (var s in sessions)
            {
                conversation = s.FindMediaMerge(a_confRoom);
                if (conversation != null)
                {
                    return conversation;
                }
            }

            XPLog.Conversation.TRACE("MediaMerge-confRoom: No match", ATLogEventType.Information);
            return null;
        }

        /// <summary>
        /// Meeting-room counterpart of the conference-room lookup. It tries the room's tag, then a
        /// conversation holding this exact MeetingRoom, then one not closed whose MeetingGuid
        /// equals the room id. Unlike the conference-room overload it never asks the sessions, so a
        /// miss returns null.
        /// </summary>
        internal XPConversation FindMediaMerge(ATCMeetingRoom a_room)
        {
            if (a_room == null)
            {
                return null;
            }

            var checkOfferSession = false;

            XPConversation conversation = null;
            a_room.TryGetTag<ATCMeetingRoom, XPConversation>(out conversation);

            if (conversation == null)
            {
                conversation = Conversations.FirstOrDefault(c => c.MeetingRoom == a_room);
            }

            if (conversation == null)
            {
                conversation = Conversations.FirstOrDefault(c => c.MeetingGuid == a_room.RoomId && !c.Flags.IsClosed());
                checkOfferSession = true;
            }

            if (conversation != null)
            {
                XPLog.Conversation.TRACE("MediaMerge-meetingRoom: Match with pending conference {0} found: {1}", a_room.RoomId, conversation, ATLogEventType.Information);

                // Reuse rules are the same as for conference rooms: guid matches that are closed
                // or scheduled get terminated in the background instead of reused.
                if (!checkOfferSession || !conversation.Flags.IsClosedOrScheduled())
                {
                    return conversation;
                }

                // OfferSession already terminated -> remove conversation
                ATCSServices.Forget(conversation.TerminateMediaAsync(false, true, false));
                conversation = null;
            }

            XPLog.Conversation.TRACE("MediaMerge-meetingRoom: No match", ATLogEventType.Information);
            return null;
        }

        /// <summary>
        /// Runs after a chat was merged into a_merged. Each offline chat that belongs to another
        /// conversation is taken back online; an exception from one chat is logged as a warning and
        /// the loop moves on to the rest.
        /// </summary>
        private static void HandleOfflineChatsAfterMerge(XPConversation a_merged, List<XPChatSession> a_offlineChats)
        {
            if (a_offlineChats == null || a_merged == null)
            {
                return;
            }

            foreach (var c in a_offlineChats)
            {
                if (c.Conversation != a_merged)
                {
                    try
                    {
                        c.Execute(s => s.GoOnline(), false);
                    }
                    catch (Exception e)
                    {
                        XPLog.Conversation.ERROR(e, a_level: ATLogLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a pending contact may be treated as an existing member's contact. A null
        /// existing contact gives false and a null pending contact gives true. It also gives true
        /// when the existing contact is not from the ODBC provider but the pending one is, when the
        /// URIs are equal, or when the original distinguished names are equal. string.Equals also
        /// counts two null names as equal. Any exception is logged and gives false.
        /// </summary>
        private static bool CanMergeMemberContacts(XPContact a_existing, XPContact a_pending)
        {
            try
            {
                if (a_existing == null)
                {
                    return false;
                }
                if (a_pending == null)
                {
                    return true;
                }

                if (a_existing.BaseContact.AdapterRef.Provider != VDCProvider.ODBC && a_pending.BaseContact.AdapterRef.Provider == VDCProvider.ODBC)
                {
                    XPLog.Conversation.TRACE("CanMergeMemberContacts: temporary merged to {0}", a_existing, ATLogEventType.Information);
                    return true;
                }

                if (a_existing.UriEquals(a_pending))
                {
                    XPLog.Conversation.TRACE("CanMergeMemberContacts: equal uri {0}", a_existing, ATLogEventType.Information);
                    return true;
                }

                if (string.Equals(a_existing.BaseContact.OriginalDistinguishedName, a_pending.BaseContact.OriginalDistinguishedName))
                {
                    XPLog.Conversation.TRACE("CanMergeMemberContacts: equal DN {0}", a_existing, ATLogEventType.Information);
                    return true;
                }

                XPLog.Conversation.TRACE("CanMergeMemberContacts: existing={0}, pending={1}", a_existing, a_pending, ATLogEventType.Information);
                return false;
            }
            catch (Exception e)
            {
                XPLog.Conversation.ERROR(e, a_level: ATLogLevel.Warning);
            }

            return false;
        }

        /// <summary>
        /// Finds where a chat or desktop-sharing session should go. It tries, in order, a meeting
        /// matched by the session tag, the active sessions, an existing MUC conversation, and the
        /// most recent offline chat of the same partner. It returns the conversation plus an
        /// optional follow-up action; the action is set only on the paths that involve offline
        /// chats.
        /// </summary>
        internal Tuple<XPConversation, Action<XPConversation>> FindMediaMerge(IMChatSession a_chat)
        {
            { // check if a meeting matches by chat session tag
                // The inner block keeps this conversation variable separate from the one declared
                // in the offline-chat fallback further down.
                var conversation = this.FindMeeting(a_chat);
                if (conversation != null)
                {
                    XPLog.Conversation.TRACE("MediaMerge-chat: meeting found: {0}", conversation, ATLogEventType.Information);

                    // A closed or scheduled meeting is not reused. It is terminated in the
                    // background and the search goes on with the other strategies.
                    if (!conversation.Flags.IsClosedOrScheduled())
                    {
                        return new Tuple<XPConversation, Action<XPConversation>>(conversation, null);
                    }

                    // OfferSession already terminated -> remove conversation
                    ATCSServices.Forget(conversation.TerminateMediaAsync(false, true, false));
                    conversation = null;
                }
            }

            //// Get possible off line conversations
            var offlineChats = this.FindOfflineChats(a_chat);

            var sessions = this.ActiveSessions;

            // The offline chats are collected before the sessions are searched, so a session match
            // can still return a follow-up that reconnects them.
            XPLog.Conversation.TRACE("MediaMerge-chat: sessions={0}, offlineChats={1}", sessions.Count, (offlineChats == null) ? 0 : offlineChats.Count, ATLogEventType.Information);

            if (sessions.Count > 0)
            {
                foreach (var s in sessions)
                {
                    var found = s.FindMediaMerge(a_chat);
                    if (found != null)
                    {
                        // The follow-up runs later through CombineActions and GoOnline's every
                        // offline chat that did not end up in the merged conversation.
                        return new Tuple<XPConversation, Action<XPConversation>>(found, c => HandleOfflineChatsAfterMerge(c, offlineChats));
                    }
                }
            }

            // default for bool? is null, so FindMUC checks both the online match on the session id
            // and the offline match on the recent session id.
            var muc = this.FindMUC(a_chat, default);
            if (muc != null)
            {
                XPLog.Conversation.TRACE("MediaMerge-chat: MUC found: {0}", muc, ATLogEventType.Information);
                return new Tuple<XPConversation, Action<XPConversation>>(muc, null);
            }

            XPLog.Conversation.TRACE("MediaMerge-chat: No match", ATLogEventType.Information);

            // FindOfflineChats sorts by the session's last activity, newest first, so index 0 is
            // the most recently used offline chat. Its own conversation is reused, and the
            // follow-up reconnects the other offline chats.
            if (offlineChats != null && offlineChats.Count > 0)
            {
                var conversation = offlineChats[0].Conversation;
                XPLog.Conversation.TRACE("MediaMerge-chat: Found offlineChat: {0}, {1}", new object[] { offlineChats[0], conversation }, ATLogEventType.Information);
                return new Tuple<XPConversation, Action<XPConversation>>(conversation, c => HandleOfflineChatsAfterMerge(c, offlineChats));
            }

            return null;
        }

        /// <summary>
        /// Every call gets XPCReason.Call. For outgoing calls, or calls with a dialed number, the
        /// dialed or partner number is compared with every conference room's addresses, and a match
        /// adds Conference_DialIn. For example, dialing a number listed in an open conference
        /// room's Addresses gives Call | Conference_DialIn.
        /// </summary>
        private XPCReason GetCallReason(XPCall a_call)
        {
            var reason = XPCReason.Call;
            if ((a_call.Flags & enumCallStateFlags.CSA_OUTCALL) != 0 || !XPCallNumber.IsNullOrEmpty(a_call.DialedNumber))
            {
                var number = a_call.GetDialedOrPartnerNumber(false);
                if (!ATTCallNumber.IsNullOrEmpty(number) && Conversations.Any(c => c.ConferenceRoom?.Addresses.Any(n => number.Equals(n.Item1)) == true))
                {
                    reason |= XPCReason.Conference_DialIn;
                }
            }

            return reason;
        }

        /// <summary>
        /// Creates or merges a new conversation of the specified call.
        /// </summary>
        /// <param name="a_call">The primary call that initiated the conversation.</param>
        /// <param name="a_selfMember">True if the media will be attached to the self member, otherwise a new member will be associated.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation AddOrCreate(XPCall a_call, bool a_selfMember, Action<XPConversation> a_executeAfterAdd = null, IATCommandData a_commandData = null)
        {
            if (a_call == null) throw new ArgumentNullException(nameof(a_call));

            XPConversation ret = null;

            // Only non-self calls are merged. HasActiveMediaWithDifferentSource keeps a call off a
            // member that already has another active call.
            if (!a_selfMember)
            {
                var existing = this.FindMediaMerge(a_call);
                if (existing != null && !existing.HasActiveMediaWithDifferentSource(a_call))
                {
                    var media = new XPCMedia<XPCall>(existing, a_call);
                    existing.AddOrUpdateMedia(media);
                    a_executeAfterAdd?.Invoke(existing.Conversation);

                    ret = existing.Conversation;
                    ret.Activate(this.GetCallReason(a_call));
                }
            }

            if (ret == null)
            {
                // The reason bits are masked before the comparison, so other flag bits do not
                // prevent the match. A failed call gets no conversation and null is returned, so
                // callers must handle null.
                if ((a_call.Flags & enumCallStateFlags.CSA_REASON_MASK) == enumCallStateFlags.CSA_FAILED)
                {
                    // Do not create a conversation for a failed call
                    XPLog.Conversation.INFO("New conversation for CSA_FAILED call skipped: {0}", a_call);
                    return ret;
                }

                // The reason is computed before the conversation exists, so a dial-in call into a
                // known conference room starts as Call | Conference_DialIn.
                ret = new XPConversation(this, this.GetCallReason(a_call));
                XPConversationCommandInfo.Create(ret, a_commandData);

                // The media is attached inside the AddConversation callback. It is therefore in
                // place before the collection notifies listeners and before AddConversation
                // creates toasts from the conversation's media.
                this.AddConversation(ret, c =>
                {
                    var newMedia = new XPCMedia<XPCall>(a_selfMember ? ret.GetOrCreateSelfMember() : new XPCMember(ret, false), a_call);
                    ret.AddOrUpdateMedia(newMedia);

                    a_executeAfterAdd?.Invoke(c);
                });
            }

            // Applies to merged and new conversations alike. For a completion call, a session that
            // is still open is re-added for CTI in the background.
            if (ret.Session is { } session && (a_call.Flags & enumCallStateFlags.CSA_REASON_MASK) == enumCallStateFlags.CSA_COMPLETION)
            {
                // Do add chat if self-member is dropped via CSA_COMFORT_CALL, but conversation is created again
                if (session.Execute(s => !s.IsClosed, false))
                {
                    ret.AddOrUpdateSession(XPCMediaType.CTI, false, false).Forget();
                }
            }

            // The CTI waiters are signalled on both the merge path and the create path, though not
            // when a failed call returned early.
            this.SignalNewMedia(XPCMediaType.CTI);
            return ret;
        }

        /// <summary>
        /// Creates or attaches a media to a new or existing conversation of the specified call.
        /// </summary>
        /// <param name="a_media">The media that initiate the conversation.</param>
        /// <param name="a_selfMember">True if the media will be attached to the self member, otherwise a new member will be associated.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation AddOrCreate(XPCMedia<XPCall> a_media, bool a_selfMember, Action<XPConversation> a_executeAfterAdd = null, IATCommandData a_commandData = null)
        {
            if (a_media == null) throw new ArgumentNullException(nameof(a_media));

            // A media that already belongs to a conversation stays there unless that conversation
            // has active media from a different source on this member.
            XPConversation ret = a_media.Member?.Conversation;

            if (ret == null || ret.HasActiveMediaWithDifferentSource(a_media.Member, a_media.Source))
            {
                // Self media, or media without a member, is handled exactly like a bare call by
                // the call overload.
                if (a_selfMember || a_media.Member == null)
                {
                    return this.AddOrCreate(a_media.GetSource<XPCall>(), a_selfMember, a_executeAfterAdd, a_commandData);
                }

                var existing = this.FindMediaMerge(a_media.GetSource<XPCall>());
                // Contacts are checked before AttachMember is called, so the media's member is
                // only re-bound once the two contacts are known to be mergeable. If either check
                // fails, a new conversation is created instead.
                if (existing != null && CanMergeMemberContacts(existing.Contact, a_media.Member.Contact) && a_media.AttachMember(existing, true))
                {
                    existing.AddOrUpdateMedia(a_media);
                    a_executeAfterAdd?.Invoke(existing.Conversation);

                    ret = existing.Conversation;
                    ret.Activate(this.GetCallReason(a_media.Source));
                }
                else
                {
                    ret = new XPConversation(this, this.GetCallReason(a_media.Source));
                    XPConversationCommandInfo.Create(ret, a_commandData);

                    this.AddConversation(ret, c =>
                    {
                        ret.AddOrUpdateMedia(a_media, false, null);

                        a_executeAfterAdd?.Invoke(c);
                    });
                }
            }
            else
            {
                // The media already fits its own conversation, so only its member's media entry is
                // updated and the callback runs on that conversation.
                a_media.Member.AddOrUpdateMedia(a_media);
                a_executeAfterAdd?.Invoke(ret);
            }

            // When the media has no call source, ?. yields a null Flags value, the masked result
            // is null and never equals CSA_COMPLETION, so the session step is skipped.
            if (ret.Session is { } session && (a_media.GetSource<XPCall>()?.Flags & enumCallStateFlags.CSA_REASON_MASK) == enumCallStateFlags.CSA_COMPLETION)
            {
                // Do add chat if self-member is dropped via CSA_COMFORT_CALL, but conversation is created again
                if (session.Execute(s => !s.IsClosed, false))
                {
                    ret.AddOrUpdateSession(XPCMediaType.CTI, false, false).Forget();
                }
            }

            this.SignalNewMedia(XPCMediaType.CTI);
            return ret;
        }

        /// <summary>
        /// Creates or merges a conversation to a conference room.
        /// </summary>
        /// <param name="a_confRoom">The conference who should be merged or added as a conversation.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation AddOrCreate(ATTConferenceRoom a_confRoom, Action<XPConversation> a_executeAfterAdd = null)
        {
            if (a_confRoom == null) throw new ArgumentNullException(nameof(a_confRoom));
            // A room without a moderator or self member is rejected with an exception rather than
            // a null result.
            if (a_confRoom.Moderator == null || a_confRoom.Self == null)
            {
                throw new ArgumentException("Invalid conference");
            }

            // add members to conversation
            Action<XPConversation> syncMembers = c =>
            {
                // Snapshot of the room members; the non-V10 path removes entries from this list
                // and must not alter the room's own collection.
                var confmembers = a_confRoom.Members.ToList();

                // For V10 meetings, conference media is attached only to members that already
                // carry meeting-room media whose audio/video id equals the conference member's
                // guid. No members are created and signaling is not touched.
                if (a_confRoom.IsConferenceMeetingV10(Root))
                {
                    foreach (var confmember in confmembers)
                    {
                        if (c.Members.FirstOrDefault(m =>
                                m.FindMediaSource<ATTConferenceMember>() == confmember) == null)
                        {
                            var member = c.Members.FirstOrDefault(m =>
                                m.FindMediaSource<ATCMeetingRoomMember>()?.MediaIdAudioVideo == confmember.Guid);
                            if (member != null)
                            {
                                var media = new XPCMedia<ATTConferenceMember>(member, confmember);
                                c.AddOrUpdateMedia(media, false, null);
                            }
                        }
                    }

                    return;
                }


                // Members already linked to a conference member. It keeps one conversation member
                // from being matched to two conference members.
                var foundMembers = new HashSet<XPCMember>();

                // First pass over a copy: idle conference members are dropped, and those already
                // linked through their media are recorded and removed, so only unlinked, active
                // members remain.
                foreach (var confmember in confmembers.ToList())
                {
                    if (confmember.IsIdle)
                    {
                        confmembers.Remove(confmember);
                        continue;
                    }

                    var member = c.Members.FirstOrDefault(m => m.FindMediaSource<ATTConferenceMember>() == confmember);
                    if (member != null)
                    {
                        foundMembers.Add(member);
                        confmembers.Remove(confmember);
                    }
                }

                // Second pass, under the member lock. A matching member is looked for in this
                // order: the self member, a member whose pending conference-member guid matches, a
                // member whose URI matches the user guid, and finally a new self member or a
                // contact-based member. Members already claimed are skipped at each step.
                foreach (var confmember in confmembers)
                {
                    if (!confmember.IsIdle)
                    {
                        XPCMember member = null;
                        using (c.CreateMemberLock(true))
                        {
                            if (confmember.IsSelf)
                            {
                                member = c.GetOrCreateSelfMember(predicate: m => !foundMembers.Contains(m));
                            }
                            if (member == null)
                            {
                                member = c.Members.FirstOrDefault(m => m.ConferenceMemberPending == confmember.Guid && !foundMembers.Contains(m));
                            }
                            if (member == null && confmember.UserId.HasValue)
                            {
                                var uri = ATUri.FromUserGuid(confmember.UserId.Value);
                                member = c.Members.FirstOrDefault(m => m.UriEquals(uri) && !foundMembers.Contains(m));
                            }
                            if (member == null)
                            {
                                member = confmember.IsSelf
                                    ? new XPCMember(c, true)
                                    : new XPCMember(c, XPContact.CreateFromConferenceMember(Root, confmember));
                            }

                            foundMembers.Add(member);

                            // While the room is active, each newly linked member is raised to
                            // Confirmed once; members with the Confirmed bit already set are left
                            // alone.
                            if (a_confRoom.State == enumConferenceRoomStates.CFRS_ACTIVE
                                && (member.SignalingState & XPCSignalingState.Confirmed) == XPCSignalingState.None)
                            {
                                member.RaiseSignalingState(XPCSignalingState.Confirmed, confmember);
                            }

                            var media = new XPCMedia<ATTConferenceMember>(member, confmember);
                            // c.Locked is passed with the media so the update knows whether the
                            // conversation is in a locked state.
                            c.AddOrUpdateMedia(media, false, c.Locked);
                        }
                    }
                }
            };

            var conversation = this.FindMediaMerge(a_confRoom);

            // A V10 meeting conference with no existing conversation is not turned into a new
            // conversation; null is returned instead.
            if (conversation == null && a_confRoom.IsConferenceMeetingV10(Root))
            {
                return null;
            }
            
            // Re-applying the very same room instance counts as a refresh, so no new-media signal
            // is raised for it.
            var updateSignal = true;
            if (conversation == null)
            {
                conversation = new XPConversation(this, XPCReason.Conference);
                // The room is set before the conversation is added, so the member sync inside the
                // callback and any AddToast lookups can already reach ConferenceRoom.
                conversation.ConferenceRoom = a_confRoom;

                this.AddConversation(conversation, c =>
                {
                    syncMembers(c);
                    a_executeAfterAdd?.Invoke(c);
                });
            }
            else
            {
                if (ReferenceEquals(conversation.ConferenceRoom, a_confRoom))
                {
                    updateSignal = false;
                }

                conversation.ConferenceRoom = a_confRoom;
                syncMembers(conversation);
            }

            if (updateSignal)
            {
                this.SignalNewMedia(XPCMediaType.Conference);
            }

            return conversation;
        }

        /// <summary>
        /// Creates or merges a conversation from an existing chat session.
        /// </summary>
        /// <param name="a_session">The chat session who should be merged or added as a conversation.</param>
        /// <param name="a_message">The chat message which was sent oder requested. This parameter is usefull in combination with the <see cref="executeAfterAdd"/> callback.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation AddOrCreate(IMChatSession a_session, IMMessage a_message, Action<XPConversation> a_executeAfterAdd = null, IATCommandData a_commandData = null)
        {
            if (a_session == null) throw new ArgumentNullException(nameof(a_session));

            // Only chat and desktop-sharing channels create conversations; any other channel gives
            // null.
            switch (a_session.Channel)
            {
                case IMChannels.Chat: return this.AddOrCreateChat(a_session, a_message, a_executeAfterAdd, a_commandData);
                case IMChannels.DesktopSharing: return this.AddOrCreateDesktopSharing(a_session, a_message, a_executeAfterAdd, a_commandData);
                default: return null;
            }
        }

        /// <summary>
        /// Creates or merges a conversation from an existing meeting room.
        /// </summary>
        /// <param name="a_room">The meeting room who should be merged or added as a conversation.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation AddOrCreate(ATCMeetingRoom a_room, Action<XPConversation> a_executeAfterAdd = null)
        {
            if (a_room == null)
            {
                throw new ArgumentNullException(nameof(a_room));
            }

            // A room without a self entry is rejected with an exception.
            if (a_room.Self == null)
            {
                throw new ArgumentException("Invalid room");
            }

            // add members to conversation
            Action<XPConversation> syncMembers = c =>
            {
                // MembersCurrent is copied so matched entries can be removed; after the first loop
                // only unlinked room members remain.
                var roomMembers = a_room.MembersCurrent().ToList();
                var foundMembers = new HashSet<XPCMember>();

                foreach (var roomMember in roomMembers.ToList())
                {
                    var member = c.Members.FirstOrDefault(m => m.FindMediaSource<ATCMeetingRoomMember>() == roomMember);
                    if (member != null)
                    {
                        foundMembers.Add(member);
                        roomMembers.Remove(roomMember);
                    }
                }

                foreach (var roomMember in roomMembers)
                {
                    // Matching order is the same as for conference rooms: the self member, a
                    // pending meeting-member id, either of the two user ids by URI, then a new
                    // member.
                    XPCMember member = null;
                    using (c.CreateMemberLock(true))
                    {
                        if (roomMember.Member.IsSelf)
                        {
                            member = c.GetOrCreateSelfMember(predicate: m => !foundMembers.Contains(m));
                        }

                        if (member == null)
                        {
                            member = c.Members.FirstOrDefault(m => m.MeetingMemberIdPending == roomMember.MemberId && !foundMembers.Contains(m));
                        }

                        if (member == null)
                        {
                            member = c.Members.FirstOrDefault(m =>
                                (m.UriEquals(roomMember.UserId) || m.UriEquals(roomMember.Member.UserId)) &&
                                !foundMembers.Contains(m));
                        }

                        if (member == null)
                        {
                            member = roomMember.Member.IsSelf
                                ? new XPCMember(c, true)
                                : new XPCMember(c, XPContact.CreateFromMeetingRoomMember(Root, roomMember));
                        }

                        foundMembers.Add(member);

                        // Signaling is updated only once the room has started. Members at Default
                        // or above move from Pending to Confirmed and toggle between Ready and
                        // Default with the room member's active UI. Members below Default become
                        // Pending if the room member is prospective, otherwise Confirmed. For
                        // example, a member at Default whose room member gains an active UI is
                        // raised to Ready.
                        if (a_room.StartedTime != null)
                        {
                            if ((member.SignalingState & XPCSignalingState.Mask) >= XPCSignalingState.Default)
                            {
                                if ((member.SignalingState & XPCSignalingState.Pending) != 0)
                                {
                                    member.RaiseSignalingState(XPCSignalingState.Confirmed, roomMember);
                                }

                                if (roomMember.HasActiveUI)
                                {
                                    if ((member.SignalingState & XPCSignalingState.Ready) == 0)
                                    {
                                        member.RaiseSignalingState(XPCSignalingState.Ready, roomMember);
                                    }
                                }
                                else
                                {
                                    if ((member.SignalingState & XPCSignalingState.Ready) != 0)
                                    {
                                        member.RaiseSignalingState(XPCSignalingState.Default, roomMember);
                                    }
                                }
                            }
                            else if ((roomMember.Flags & ATCMeetingMemberFlags.Prospective) != 0)
                            {
                                if ((member.SignalingState & XPCSignalingState.Mask) < XPCSignalingState.Default)
                                {
                                    member.RaiseSignalingState(XPCSignalingState.Pending, roomMember);
                                }
                            }
                            else
                            {
                                if ((member.SignalingState & XPCSignalingState.Mask) < XPCSignalingState.Default)
                                {
                                    member.RaiseSignalingState(XPCSignalingState.Confirmed, roomMember);
                                }
                            }
                        }


                        // Media is attached for every unlinked room member whether or not the room
                        // has started.
                        var media = new XPCMedia<ATCMeetingRoomMember>(member, roomMember);
                        c.AddOrUpdateMedia(media, false, c.Locked);
                    }
                }
            };

            var conversation = this.FindMediaMerge(a_room);
            
            // As with conference rooms, re-applying the same room instance skips the media update
            // and the signal.
            var updateSignal = true;
            if (conversation == null)
            {
                conversation = new XPConversation(this, XPCReason.Conference);
                conversation.MeetingRoom = a_room;

                this.AddConversation(conversation, c =>
                {
                    syncMembers(c);
                    a_executeAfterAdd?.Invoke(c);
                });
            }
            else
            {
                if (ReferenceEquals(conversation.MeetingRoom, a_room))
                {
                    updateSignal = false;
                }

                conversation.MeetingRoom = a_room;
                syncMembers(conversation);
            }

            if (updateSignal)
            {
                // The room's active media is pushed into the conversation only for a new or
                // replaced room, and Meeting waiters are signalled afterwards.
                conversation.UpdateRoomMedia(a_room.ActiveMedia, ATCMeetingMediaType.None);
                this.SignalNewMedia(XPCMediaType.Meeting);
            }

            return conversation;
        }

        /// <summary>
        /// Desktop sharing is attached to the conversation found by the chat merge lookup. If it
        /// cannot be attached there, a new self conversation is created whose self member carries
        /// the sharing media; a conference tag adds Conference to the reason.
        /// </summary>
        private XPConversation AddOrCreateDesktopSharing(IMChatSession a_session, IMMessage a_message, Action<XPConversation> a_executeAfterAdd, IATCommandData a_commandData)
        {
            var existing = this.FindMediaMerge(a_session);
            if (existing != null)
            {
                // The actions are combined before the attach is tried, so the offline-chat
                // follow-up also runs on the new conversation if attaching to the existing one
                // fails.
                a_executeAfterAdd = CombineActions(a_executeAfterAdd, existing.Item2);
            }

            if (existing != null && existing.Item1.AttachDesktopSharing(a_session))
            {
                // Notice is taken of the session only on the merge path, without awaiting it.
                a_session.TakeNoticeAsync().Forget();

                a_executeAfterAdd?.Invoke(existing.Item1);

                this.SignalNewMedia(XPCMediaType.DesktopSharing);

                existing.Item1.Activate(XPCReason.DesktopSharing);
                return existing.Item1;
            }

            var reason = XPCReason.DesktopSharing;

            var tag = ATCChatSessionTag.GetTag(a_session);
            if (tag?.IsConference is true)
            {
                reason |= XPCReason.Conference;
            }

            // CreateSelf returns null when AttachDesktopSharing fails. Null is then returned, but
            // DesktopSharing waiters are still signalled below.
            var conversation = this.CreateSelf(reason, c =>
            {
                if (!c.AttachDesktopSharing(a_session))
                {
                    return null;
                }

                return c.GetOrCreateSelfMember().FindMedia<IMDesktopSharingMember>();
            }
            , a_executeAfterAdd
            , a_commandData
            );

            this.SignalNewMedia(XPCMediaType.DesktopSharing);

            return conversation;
        }

        /// <summary>
        /// Looks for offline one-to-one chats with the same partner as a new online session. Only
        /// online non-MUC chat sessions, and desktop-sharing sessions whose tag exists, has
        /// ConversationSessionId equal to DateTime.MinValue and is not a conference, take part.
        /// Other sessions, or sessions with no non-self member, give null.
        /// </summary>
        private List<XPChatSession> FindOfflineChats(IMChatSession a_chat)
        {
            if (a_chat == null || a_chat.IsOffline)
            {
                return null;
            }

            if (a_chat.Channel == IMChannels.Chat)
            {
                if (a_chat.IsMUC)
                {
                    // Groupchat already exists, abort
                    return null;
                }
            }
            else if (a_chat.Channel == IMChannels.DesktopSharing)
            {
                var tag = ATCChatSessionTag.GetTag(a_chat);
                if (tag == null || (tag.ConversationSessionId != DateTime.MinValue || tag.IsConference))
                {
                    // Desktop sharing and is not histortic, abort
                    return null;
                }
            }
            else
            {
                return null;
            }

            // The first non-self member is taken as the partner; group chats were already excluded
            // above.
            var member = a_chat.Members.FirstOrDefault(m => !m.IsSelf);
            if (member == null)
            {
                // No other member found, abort
                return null;
            }

            // The match requires the same user on an offline, non-MUC chat member, inside a
            // non-conference conversation that has a chat.
            var results = this.FindMediaAll<IMChatMember>(m => m.User == member.User && m.Session.IsOffline && !m.Session.IsMUC, c => !c.IsConference && c.Chat != null);
            if (results == null)
            {
                return null;
            }

            // Sorted newest first by the session's last activity. Members whose conversation or
            // chat is null are dropped, so the list can be shorter than the raw result.
            var ret = results.OrderByDescending(m => m.Source.Session.LastActivity).Select(m => m.Member.Conversation == null ? null : m.Member.Conversation.Chat).Where(x => x != null).ToList();
            return ret;
        }

        /// <summary>
        /// Returns the chat sessions of non-conference conversations in which the contact appears
        /// as a non-self, non-MUC chat member. The contact's URI is first converted to the
        /// user-guid form; if that fails, null is returned.
        /// </summary>
        private List<XPChatSession> FindChats(XPContact a_contact)
        {
            if (a_contact == null)
            {
                return null;
            }

            var uri = Root.Main.ConvertUserUri(a_contact.Uri, ATUri.UriKind.UserGuid);
            if (!uri.Item1)
            {
                return null;
            }

            var results = this.FindMediaAll<IMChatMember>(m => !m.IsSelf && m.User == uri.Item2 && !m.Session.IsMUC, c => !c.IsConference && c.Chat != null);

            if (results == null)
            {
                return null;
            }

            var list = results.Select(m => m.Member.Conversation == null ? null : m.Member.Conversation.Chat).Where(x => x != null).ToList();
            // The list is sorted with XPChatSession.CompareByLastActivity. Create(XPContact) takes
            // the first entry as the chat to reuse.
            list.Sort(XPChatSession.CompareByLastActivity);

            return list;
        }

        /// <summary>
        /// Finds the meeting conversation a chat session belongs to, using its tag. A tag with
        /// MeetingVersion 1 or higher is matched through the meeting room's chat media id; older
        /// tags are matched by meeting flag and MeetingGuid. Offline sessions and tags without a
        /// meeting guid give null.
        /// </summary>
        private XPConversation FindMeeting(IMChatSession a_chat)
        {
            if (a_chat == null || a_chat.IsOffline)
            {
                return null;
            }

            var tag = ATCChatSessionTag.GetTag(a_chat);
            if (tag == null || !tag.IsConference || !tag.MeetingGuid.HasValue)
            {
                return null;
            }

            if (tag.MeetingVersion >= 1)
            {
                return this.Conversations.FirstOrDefault(c => c.MeetingRoom?.MediaIdChat == a_chat.Id);
            }

            return this.Conversations.FirstOrDefault(c => c.Flags.IsMeeting() && c.MeetingGuid == tag.MeetingGuid.Value);
        }

        private XPConversation FindMUC(IMChatSession a_chat, bool? a_offline = null)
        {
            // IsOffline == false: look for online conversation with same chat session
            // IsOffline == true:  look for offline conversation with same jid
            // IsOffline == null:  look for offline conversation with same jid and then for conversation with same chat session

            if (a_chat == null || a_chat.IsOffline || !a_chat.IsMUC)
            {
                return null;
            }

            XPConversation ret = null;

            if (a_offline != true)
            {
                ret = this.Conversations.FirstOrDefault(c => !c.Flags.IsMeeting() && c.IsConference && c.Chat?.Id == a_chat.Id);
            }

            if (ret == null && a_offline != false)
            {
                // c.Chat?.IsOffline != false is true when the conversation has no chat or its chat
                // is offline, so a conversation already bound to an online chat is not taken over.
                ret = this.Conversations.FirstOrDefault(c => !c.Flags.IsMeeting() && c.IsConference && c.ChatRecentSessionId.GetValueOrDefault() == a_chat.Id && c.Chat?.IsOffline != false);
            }

            return ret;
        }

        /// <summary>
        /// Attaches the session to the conversation found by the chat merge lookup. Failing that,
        /// it creates a self conversation with Chat as reason, plus Conference for MUC or
        /// conference-tagged sessions, except for sessions tagged with meeting version 1 or higher.
        /// </summary>
        private XPConversation AddOrCreateChat(IMChatSession a_session, IMMessage a_message, Action<XPConversation> a_executeAfterAdd, IATCommandData a_commandData)
        {
            var existing = this.FindMediaMerge(a_session);
            if (existing != null)
            {
                a_executeAfterAdd = CombineActions(a_executeAfterAdd, existing.Item2);
            }

            if (existing != null && existing.Item1.AttachChat(a_session, a_message))
            {
                a_executeAfterAdd?.Invoke(existing.Item1);
                a_session.TakeNoticeAsync().Forget();
                this.SignalNewMedia(XPCMediaType.Chat);
                // The conversation is activated only when its chat cannot connect, which includes
                // a conversation with no chat at all.
                if (existing.Item1.Chat?.CanConnect != true)
                {
                    existing.Item1.Activate(XPCReason.Chat);
                }
                return existing.Item1;
            }

            // Sessions of newer meetings only join an existing meeting conversation; when none
            // matched above, null is returned and no conversation is created.
            if (ATCChatSessionTag.GetTag(a_session)?.MeetingVersion >= 1)
            {
                // this is no legacy meeting
                return null;
            }

            XPCReason reason = XPCReason.Chat;

            if (a_session.IsMUC || ATCChatSessionTag.GetTag(a_session)?.IsConference == true)
            {
                reason |= XPCReason.Conference;
            }

            var conversation = this.CreateSelf(reason, c =>
            {
                if (!c.AttachChat(a_session, a_message))
                {
                    return null;
                }

                // The self member's chat media is returned to CreateSelf; a null result aborts the
                // conversation.
                return c.GetOrCreateSelfMember().FindMedia<IMChatMember>();
            }
            , a_executeAfterAdd
            , a_commandData
            );

            this.SignalNewMedia(XPCMediaType.Chat);

            return conversation;
        }

        /// <summary>
        /// Creates or merges a conversation from an existing contact.
        /// </summary>
        /// <param name="a_contact">The contact we wish to communicate with</param>
        /// <param name="a_reason">Initial reason og this conversation.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <param name="a_activate">Activates the new conversation or attaches a media.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation Create(XPContact a_contact, XPCReason a_reason, Action<XPConversation> a_executeAfterAdd = null
            , bool a_activate = false
            , IATCommandData a_commandData = null)
        {
            if (a_contact == null) throw new ArgumentNullException(nameof(a_contact));

            XPConversation ret = null;

            // Only chat requests look for an existing conversation; other reasons always create a
            // new one.
            if (a_reason.HasFlag(XPCReason.Chat))
            {
                var sessions = this.FindChats(a_contact);

                if (sessions != null && sessions.Count > 0)
                {
                    // The first chat conversation, in CompareByLastActivity order, is reused.
                    ret = sessions[0].Conversation;
                    XPLog.Conversation.INFO("NewChat: Found existing chat-conversation for member {0}: {1}",
                        a_contact, ret);
                }
                else
                {
                    // Without an existing chat, a non-conference conversation is searched for a
                    // non-self member that has no chat media yet and whose contact can be merged
                    // with a_contact.
                    var conversations = this.FindMemberAll((c) => !c.IsConference,
                        (m) => !m.IsSelf
                               && !m.HasMedia(XPCMediaType.Chat)
                               && CanMergeMemberContacts(m.Contact, a_contact));

                    if (conversations != null && conversations.Count > 0)
                    {
                        // When several conversations qualify, the one with the highest Id wins;
                        // for example, Ids 3 and 7 give conversation 7.
                        ret = conversations.Select(m => m.Conversation).OrderByDescending(c => c.Id).FirstOrDefault();
                        XPLog.Conversation.INFO(
                            "New Chat: Found existing member-conversation for member {0}: {1}", a_contact, ret);
                    }
                }
            }

            if (ret != null)
            {
                // On the reuse path the conversation is initialized again with the new reason,
                // without awaiting. a_executeAfterAdd is not invoked here; it only runs for newly
                // created conversations.
                this.InitAfterCreateOrMerge(ret, a_reason).Forget();

                if (a_activate)
                {
                    ret.Activate(a_reason);
                }

                return ret;
            }

            // The contact is added as a member inside the AddConversation callback, before
            // listeners are notified.
            ret = new XPConversation(this, a_reason);
            XPConversationCommandInfo.Create(ret, a_commandData);

            AddConversation(ret, c =>
            {
                ret.AddOrUpdateMember(a_contact, XPConversation.AddMemberFlags.Default);
                a_executeAfterAdd?.Invoke(c);
            });


            return ret;
        }

        /// <summary>
        /// Creates or merges a conversation from an existing contact.
        /// </summary>
        /// <param name="a_media">Existing media which should moved to a new conversation.</param>
        /// <param name="a_reason">Initial reason og this conversation.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation SplitOrCreate(XPCMedia a_media, XPCReason a_reason, Action<XPConversation> a_executeAfterAdd = null)
        {
            if (a_media == null) throw new ArgumentNullException(nameof(a_media));
            if (a_media.Member == null) throw new ArgumentNullException("a_media.Member");

            // Disconnected media is not moved; its current conversation is returned unchanged.
            if (a_media.State == XPCMediaState.Disconnected)
            {
                return a_media.Member.Conversation;
            }

            var member = a_media.Member;
            // When the member has other media too, a new member with the same contact takes only
            // this media, so the remaining media stays in the old conversation. Otherwise the
            // whole member moves.
            if (member.Media.Count > 1)
            {
                member = new XPCMember(member.Contact, null, null);
                member.AddOrUpdateMedia(a_media);
            }

            var conversation = new XPConversation(this, a_reason);

            AddConversation(conversation, c =>
            {
                conversation.AddOrUpdateMember(member, true, XPConversation.AddMemberFlags.Default);
                a_executeAfterAdd?.Invoke(c);
            });

            return conversation;
        }

        /// <summary>
        /// Creates or merges a conversation from an existing list of contacts.
        /// </summary>
        /// <param name="a_contacts">The contacts we wish to communicate with.</param>
        /// <param name="a_reason">Initial reason og this conversation.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <param name="a_meetingInfo">A meeting description. This parameter will be set automatically if the merge results in a new meeting.</param>
        /// <param name="a_subject">A conversation subject. This parameter will be set automatically if the merge results in a new conversation with the same subject.</param>
        /// <param name="a_addMemberFlags">A flags setting for the new members.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation Create(IEnumerable<XPContact> a_contacts, XPCReason a_reason, Action<XPConversation> a_executeAfterAdd = null
            , XPMeetingInfo a_meetingInfo = null, string a_subject = null, XPConversation.AddMemberFlags a_addMemberFlags = XPConversation.AddMemberFlags.Default
            , IATCommandData a_commandData = null, XPCFlags? a_flags = default)
        {
            if (a_contacts == null) throw new ArgumentNullException(nameof(a_contacts));
            // Synchronous wrapper that blocks on CreateAsync's result; the contacts are handed
            // over as an already completed task.
            return CreateAsync(() => Task.FromResult(a_contacts), a_reason, a_executeAfterAdd, a_meetingInfo, a_subject, a_addMemberFlags, a_commandData, a_flags).Result;
        }

        /// <summary>
        /// Creates or merges a conversation from an existing list of contacts.
        /// </summary>
        /// <param name="a_getContacts">A async function which determines the contacts we wish to communicate with.</param>
        /// <param name="a_reason">Initial reason og this conversation.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <param name="a_meetingInfo">A meeting description. This parameter will be set automatically if the merge results in a new meeting.</param>
        /// <param name="a_subject">A conversation subject. This parameter will be set automatically if the merge results in a new conversation with the same subject.</param>
        /// <param name="a_addMemberFlags">A flags setting for the new members.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal async Task<XPConversation> CreateAsync(Func<Task<IEnumerable<XPContact>>> a_getContacts, XPCReason a_reason, Action<XPConversation> a_executeAfterAdd = null
            , XPMeetingInfo a_meetingInfo = null, string a_subject = null, XPConversation.AddMemberFlags a_addMemberFlags = XPConversation.AddMemberFlags.Default
            , IATCommandData a_commandData = null, XPCFlags? a_flags = default)
        {
            if (a_getContacts == null) throw new ArgumentNullException(nameof(a_getContacts));

            XPConversation ret = null;

            if (a_meetingInfo != null)
            {
                // Meeting requests are de-duplicated by meeting guid and start time, and the
                // existing conversation is returned before the contact function is ever called.
                ret = this.Conversations.FirstOrDefault(c => c.MeetingGuid == a_meetingInfo.MeetingGuid && c.MeetingInfo?.StartTime == a_meetingInfo.StartTime);
            }

            if (ret != null)
            {
                return ret;
            }

            var contacts = (await a_getContacts().ContinueWithThreadPool(false)).ToList();

            bool createSelf = false;
            // A conference reason, or more than one contact, without the self user among them
            // turns the conversation into a conference with its own self member. For example, two
            // contacts requested with Chat become Chat | Conference.
            if (a_reason.HasFlag(XPCReason.Conference) || contacts.Count > 1)
            {
                if (!contacts.Any(c => c.IsSelf))
                {
                    // create self member aftward, because self member must be added after contact for proper forward
                    createSelf = true;
                    a_reason |= XPCReason.Conference;
                }
            }

            ret = new XPConversation(this, a_reason, a_meetingInfo, a_subject, a_flags);
            XPConversationCommandInfo.Create(ret, a_commandData);

            this.AddConversation(ret, c =>
            {
                // The self member is created inside the callback before the contacts are added;
                // contacts are added in the order the contact function returned them.
                if (createSelf)
                {
                    c.GetOrCreateSelfMember();
                }
                contacts.ForEach(x => ret.AddOrUpdateMember(x, a_addMemberFlags));
                a_executeAfterAdd?.Invoke(c);
            });

            return ret;
        }

        /// <summary>
        /// Creates or merges a conversation from a tapi conference setup.
        /// </summary>
        /// <param name="a_conference">The conference to merge or attach.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created or merged conversation.</returns>
        internal XPConversation Create(XPMeetingEntry a_conference, Action<XPConversation> a_executeAfterAdd = null, IATCommandData a_commandData = null)
        {
            // A null entry or one without SetupConference is rejected with ArgumentNullException.
            if (a_conference == null || a_conference.SetupConference == null) throw new ArgumentNullException(nameof(a_conference));

            var conference = a_conference.SetupConference;

            // An existing conversation with the same meeting DB guid and start time is returned as
            // is, so the self member attach and the observer start below are skipped for it.
            var ret = this.Conversations.FirstOrDefault(c => c.MeetingGuid == conference.DBGuid && c.MeetingInfo?.StartTime == conference.StartTime);
            if (ret == null)
            {
                // Every conference member except the user's own XMPP address, compared
                // case-insensitively, is turned into a contact.
                var contacts = conference.Members.Where(m => !String.Equals(Root.Main.SelfXmpp.Value, m.XpXmppAddress, StringComparison.InvariantCultureIgnoreCase)).Select(m => XPContact.CreateFromConferenceMember(Root, m, true)).ToList();
                var reason = XPCReason.Conference | XPCReason.Journal;
                // A meeting not yet in the database also gets Scheduled, and a meeting observer is
                // started for it after creation.
                if ((conference.Flags & ATTSetupConferenceFlags.Meeting_Flag_ExistsInDB) == 0)
                {
                    reason |= XPCReason.Scheduled;
                }
               
                var info = XPMeetingInfo.Create(Root, conference);

                // The contact-list Create routes through CreateAsync, so a conversation with the
                // same meeting guid and start time already present would be returned there as
                // well.
                ret = this.Create(contacts, reason, a_executeAfterAdd, info, conference.Subject, XPConversation.AddMemberFlags.Default, a_commandData);

                XPMemberMeetingInfo.TryAttachMember(ret.GetOrCreateSelfMember(), conference);

                if ((conference.Flags & ATTSetupConferenceFlags.Meeting_Flag_ExistsInDB) == 0)
                {
                    ret.StartMeetingObserver(a_conference);
                }
            }
            return ret;
        }

        /// <summary>
        /// Creates a conversation with a self member.
        /// </summary>
        /// <param name="a_reason">Reasons for creating the conversation.</param>
        /// <param name="a_createMedia">A callback, which is called to create the media of the self member. <code>null</code> is a valid return.</param>
        /// <param name="a_executeAfterAdd">A callback which is executed after adding the new conversation or attaching media to a conversation. The initiation message is also provided in this callback.</param>
        /// <param name="a_commandData">A data object, describing the context of this operation.</param>
        /// <returns>The created conversation.</returns>
        internal XPConversation CreateSelf(XPCReason a_reason, Func<XPConversation, XPCMedia> a_createMedia, Action<XPConversation> a_executeAfterAdd = null, IATCommandData a_commandData = null)
        {
            // The conversation and its self member are built before anything is added, so the
            // media callback can attach media to the self member first.
            var conversation = new XPConversation(this, a_reason);
            XPConversationCommandInfo.Create(conversation, a_commandData);

            var member = conversation.GetOrCreateSelfMember();

            if (a_createMedia != null)
            {
                var media = a_createMedia(conversation);
                // A null media aborts creation; the conversation is never added to the collection
                // and null is returned.
                if (media == null)
                {
                    // Abort creating conversation (media can't be created)
                    return null;
                }

                member.AddOrUpdateMedia(media);
            }

            // The self member is registered with the conversation inside the callback; this
            // happens before listeners see the new conversation.
            this.AddConversation(conversation, c =>
            {
                conversation.AddOrUpdateMember(member, false, XPConversation.AddMemberFlags.Default);
                a_executeAfterAdd?.Invoke(c);
            });

            return conversation;
        }

        /// <summary>
        /// Inits a conversation that was created or merged.
        /// </summary>
        internal async Task InitAfterCreateOrMerge(XPConversation a_conversation, XPCReason a_reason, bool a_externalInit = false)
        {
            if (a_conversation == null)
            {
                return;
            }

            try
            {
                if (a_reason.HasFlag(XPCReason.ExternalInit) && !a_externalInit)
                {
                    return;
                }

                if (a_reason.HasFlag(XPCReason.Chat_LoadRecentMessages))
                {
                    var chat = await a_conversation.GetOrCreateChatAsync().ContinueWithThreadPool(false);

                    if (a_reason.HasFlag(XPCReason.Journal))
                    {
                        // Connect chat by journal open if enabled
                        //
                        var cc = this.Root.GetComponent<XPComponentConfiguration>();
                        // Connecting the chat on a journal open depends on the client template's
                        // Conversation.ConnectChatByJournalOpen setting, which defaults to off.
                        if (cc?.ClientTemplate.GetBool("Conversation.ConnectChatByJournalOpen", false) == true)
                        {
                            await a_conversation.TryConnectChatAsync(false);
                        }
                    }

                    if (chat != null)
                    {
                        // a chat conversation must also contain chat messages
                        //
                        if (!chat.Messages.Any(m => !m.BaseMessage.IsSystemMessage))
                        {
                            await chat.LoadRecentMessagesAsync(a_conversation.ChatRecentSessionId).ContinueWithThreadPool(false);
                        }
                    }
                }

                a_conversation.Init();
            }
            catch (Exception e)
            {
                XPLog.Conversation.ERROR(e);
            }
        }

        /// <summary>
        /// Adds a conversation and publishes it. A conversation already terminated is ignored.
        /// TryAdd does not add a conversation twice; a duplicate does not run the callback and is
        /// not published again.
        /// </summary>
        internal void AddConversation(XPConversation a_conversation, Action<XPConversation> a_executeAfterAdd = null)
        {
            if (a_conversation == null) throw new ArgumentNullException(nameof(a_conversation));

            if (a_conversation.State == XPCState.Terminated)
            {
                return;
            }

            var isNew = false;

            try
            {
                // Notifications are held back while the callback fills in members and media, so
                // listeners see the conversation already populated.
                using (m_conversations.SuspendChanges())
                {
                    if (m_conversations.TryAdd(a_conversation))
                    {
                        isNew = true;
                        m_observer.AddSource(a_conversation);

                        a_executeAfterAdd?.Invoke(a_conversation);

                        XPLog.Conversation.INFO("#COUNT# Conversation added (Count={0}) {1}", m_conversations.Count, a_conversation);
                    }
                }

            }
            finally
            {
                // The callback may have terminated the conversation. OnStateChanged is then called
                // directly to remove it, because it is not certain the observer saw that change,
                // and it is not published.
                if (a_conversation.State == XPCState.Terminated)
                {
                    this.OnStateChanged(a_conversation, null);
                    isNew = false;
                }

                // Init runs on every path that reaches here, including duplicates and
                // conversations that were just terminated.
                this.InitAfterCreateOrMerge(a_conversation, a_conversation.Reason).Forget();

                if (isNew)
                {
                    // IsPublished is still false at this point, so a_isConversationPublished is
                    // passed as true to let AddToast create toasts for the new conversation's
                    // media.
                    a_conversation.Members.SelectMany(m => m.Media).ToList().ForEach(m =>
                    {
                        this.AddToast(m, null, false, true);
                    });

                    a_conversation.IsPublished = true;
                    this.RaiseOnConversationActivated(a_conversation, a_conversation.Reason, true);
                }
            }
        }

        /// <summary>
        /// Creates a toast for offering media. A toast for a_mediaReplaced is removed first.
        /// Unpublished conversations, and non-meeting media in meeting-room conversations on
        /// servers of major version 10 or higher, get none. For media that is not offering, a
        /// related toast may be tried instead. Self media gets a toast only when a moderator member
        /// can be found.
        /// </summary>
        internal void AddToast(XPCMedia a_media, XPCMedia a_mediaReplaced = null, bool a_findRelated = true, bool? a_isConversationPublished = null)
        {
            if (a_mediaReplaced != null)
            {
                if (this.RemoveToast(t => t.Media == a_mediaReplaced))
                {
                    m_observer.RemoveSource(a_mediaReplaced);
                }
            }

            // a_isConversationPublished overrides the conversation's own IsPublished when it has a
            // value. A null media, or media whose member has no conversation, returns early.
            if (a_media?.Member.Conversation == null || !a_isConversationPublished.GetValueOrDefault(a_media.Member.Conversation.IsPublished))
            {
                return;
            }

            if ( a_media.Member.Conversation.MeetingRoom != null && a_media.Type != XPCMediaType.Meeting && this.Root.ServerMajorVersion >= 10)
            {
                return;
            }

            // For non-offering media no toast is created. In a conference moderated by someone
            // else, though, the moderator's media triggers a toast attempt for the self member's
            // conference media in the same conversation.
            if (a_media.State != XPCMediaState.Offering)
            {
                if (a_findRelated)
                {
                    XPCMedia otherMedia = null;
                    switch (a_media.Type)
                    {
                        case XPCMediaType.Conference:
                            var confRoom = a_media.Member.Conversation.ConferenceRoom;
                            if (confRoom != null && !confRoom.Moderator.IsSelf && Equals(a_media.GetSource<ATTConferenceMember>(), confRoom.Moderator))
                            {
                                otherMedia = this.FindMedia<ATTConferenceMember>(m => m == confRoom.Self, c => c == a_media.Member.Conversation);
                            }
                            break;
                    }

                    if (otherMedia != null)
                    {
                        this.AddToast(otherMedia, a_isConversationPublished: a_isConversationPublished);
                    }
                }

                return;
            }

            // do not display a toaster for self media with accept button
            //
            XPCMember moderatorMember = null;

            // Self media with an accept button only gets a toast if a moderator member is known.
            // That member is the self member when it moderates or organizes, otherwise the member
            // whose media source is the room moderator or the meeting organizer.
            if (a_media.Member.IsSelf)
            {
                switch (a_media.Type)
                {
                    case XPCMediaType.Conference:
                        var confRoom = a_media.Member.Conversation.ConferenceRoom;
                        if (confRoom != null)
                        {
                            if (confRoom.Moderator.IsSelf)
                            {
                                moderatorMember = a_media.Member;
                            }
                            else
                            {
                                var moderator = this.FindMedia<ATTConferenceMember>(m => m == confRoom.Moderator, c => c == a_media.Member.Conversation);
                                if (moderator != null)
                                {
                                    moderatorMember = moderator.Member;
                                }
                            }
                        }
                        break;
                    case XPCMediaType.Meeting:
                        if (a_media.Member.Conversation.MeetingRoom != null)
                        {
                            if (a_media.GetSource<ATCMeetingRoomMember>()?.Role.IsOrganizer() == true)
                            {
                                moderatorMember = a_media.Member;
                            }
                            else
                            {
                                var moderator = this.FindMedia<ATCMeetingRoomMember>(m => m.Role.IsOrganizer(), c=> c == a_media.Member.Conversation);
                                if (moderator != null)
                                {
                                    moderatorMember = moderator.Member;
                                }
                            }
                        }
                        break;
                }

                if (moderatorMember == null)
                {
                    return;
                }
            }

            var toast = new XPCToast(a_media, moderatorMember);
            // TryAdd with the media predicate keeps a media from getting two toasts. Only a new
            // toast starts observing the media's state.
            if (m_toasters.TryAdd(toast, t => t.Media == a_media))
            {
                m_observer.AddSource(a_media);

                if (a_media.Type == XPCMediaType.CTI)
                {
                    toast.Conversation.MediaToolbarId = XPCommandToolbarId.ConversationMedia_Offering;
                }

                XPLog.Conversation.INFO("#COUNT# Toaster added (Count={0}) {1}", m_toasters.Count, toast);

                // Checks the state once right away, so a media that stopped offering between the
                // check above and the insert loses its toast immediately.
                this.OnMediaStateChanged(a_media, null);
            }
        }

        /// <summary>
        /// Removes every toast matching the predicate, not only the first. Each one has the
        /// conversation's toolbar id reset, its media unobserved and the toast closed. Returns true
        /// if at least one was removed.
        /// </summary>
        internal bool RemoveToast(Func<XPCToast, bool> a_predicate)
        {
            var ret = 0;
            XPCToast toast = null;
            while ((toast = m_toasters.TryRemove(a_predicate)) != null)
            {
                toast.Conversation.MediaToolbarId = null;
                m_observer.RemoveSource(toast.Media);
                toast.IsClosed = true;
                XPLog.Conversation.INFO("#COUNT# removed (Count={0}) {1}", m_toasters.Count, toast);

                ret++;
            }

            return ret > 0;
        }

        /// <summary>
        /// Builds a multi-line trace of the conversation with its members and, indented, their
        /// media. With a_compact, media lines are omitted once the conversation has more than two
        /// members. Any exception is returned as text instead of being thrown.
        /// </summary>
        internal string TraceConversation(XPConversation a_conversation, bool a_compact = false)
        {
            if (a_conversation == null)
            {
                return string.Empty;
            }

            try
            {
                var text = new StringBuilder();
                text.AppendLine(a_conversation.ToString());

                foreach (var m in a_conversation.Members)
                {
                    text.AppendLine("   " + m);

                    if (!a_compact || a_conversation.Members.Count <= 2)
                    {
                        foreach (var me in m.Media)
                        {
                            text.AppendLine("      " + me);
                        }
                    }
                }

                text.AppendLine();
                return text.ToString();
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        internal string TraceConversations()
        {
            try
            {
                var text = new StringBuilder();

                foreach (var c in this.Conversations)
                {
                    text.AppendLine(this.TraceConversation(c));
                }

                return text.ToString();
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// Converts the media type to its flag and delegates.
        /// </summary>
        internal CancellationToken GetNewMediaSignal(XPCMediaType a_media)
        {
            return this.GetNewMediaSignal(a_media.ToMediaFlag());
        }

        /// <summary>
        /// Returns a token that SignalNewMedia cancels when media of one of the requested types is
        /// added. Only the type bits count, and no type bits give CancellationToken.None. An
        /// existing, uncancelled source for the same flag combination is shared; a cancelled one is
        /// disposed and replaced.
        /// </summary>
        internal CancellationToken GetNewMediaSignal(XPCMediaFlags a_flags)
        {
            var flags = a_flags & XPCMediaFlags.TypeMask;
            if (flags == 0)
            {
                return CancellationToken.None;
            }

            XPLog.Conversation.TRACE("MediaSignal media={0}", flags, ATLogEventType.Information);

            return m_newMediaSignals.AddOrUpdate(flags, f => new CancellationTokenSource(), (f, c) =>
            {
                if (!c.IsCancellationRequested)
                {
                    return c;
                }

                ATCSServices.SafeDispose(c);
                return new CancellationTokenSource();
            }).Token;
        }

        /// <summary>
        /// Cancels and removes every waiter source whose key contains the signalled flag. For
        /// example, a waiter registered for Chat | CTI is cancelled by SignalNewMedia(CTI), while
        /// one for Chat alone is not.
        /// </summary>
        private void SignalNewMedia(XPCMediaType a_media)
        {
            var flag = a_media.ToMediaFlag();

            XPLog.Conversation.TRACE("MediaSignal media={0}", flag, ATLogEventType.Information);

            // ConcurrentDictionary.Keys returns a snapshot, so entries can be removed while
            // iterating.
            var keys = m_newMediaSignals.Keys;
            foreach (var k in keys)
            {
                if (!k.HasFlag(flag))
                {
                    continue;
                }

                // TryRemove makes sure each source is cancelled and disposed by only one caller,
                // even when signals run at the same time; the next GetNewMediaSignal then creates
                // a new source.
                if (m_newMediaSignals.TryRemove(k, out var s))
                {
                    s.Cancel();
                    ATCSServices.SafeDispose(s);
                }
            }
        }

        /// <summary>
        /// Chains two callbacks so the first runs before the second. A null on either side returns
        /// the other unchanged, and two nulls give null.
        /// </summary>
        internal static Action<XPConversation> CombineActions(Action<XPConversation> a_execute1, Action<XPConversation> a_execute2)
        {
            if (a_execute1 == null)
            {
                return a_execute2;
            }
            if (a_execute2 == null)
            {
                return a_execute1;
            }
            return c =>
            {
                a_execute1(c);
                a_execute2(c);
            };
        }

        internal XPContactExtensionSet MediaPartyExtensions
        {
            get
            {
                // Once created, the cached set is returned.
                if (m_mediaPartyExtensions is { } ret)
                {
                    return ret;
                }

                var ccoc = Root.GetComponent<XPComponentContacts>();
                // The set is created only while the contacts component is running; otherwise null
                // is returned and the next read tries again.
                if (ccoc?.State == XPComponentState.Running)
                {
                    ret = ccoc.CreateExtensionSet(XPContactExtensions.Default, false);
                    // If two threads race, CompareExchange keeps the first stored set, and the
                    // getter returns the stored field rather than its own local instance.
                    Interlocked.CompareExchange(ref m_mediaPartyExtensions, ret, null);
                }

                return m_mediaPartyExtensions;
            }
        }

        internal Task RaiseOnConversationActivated(XPConversation a_conversation, XPCReason a_reason)
        {
            return this.RaiseOnConversationActivated(a_conversation, a_reason, false);
        }

        /// <summary>
        /// Handlers run on a thread pool task, so callers are not blocked by them; a null
        /// conversation returns an already completed task.
        /// </summary>
        private Task RaiseOnConversationActivated(XPConversation a_conversation, XPCReason a_reason, bool a_new)
        {
            if (a_conversation == null)
            {
                return Task.FromResult(false);
            }

            if (a_new)
            {
                XPLog.Conversation.TRACE(() => $"Conversation published: {a_conversation}, IsOffering={a_conversation.IsOffering}"
                    , ATLogEventType.Information);
            }

            return Task.Run(() => this.OnConversationActivated.SaveInvoke(this
                , () => new XPConversationActivatedEventArgs(a_conversation, a_reason, a_new)
                , true));
        }

        /// <summary>
        /// On connect the capabilities are fetched again without awaiting. On NotConnected the
        /// cached value is cleared so Caps falls back to the defaults. Other states leave the cache
        /// unchanged.
        /// </summary>
        internal void OnConnectionStateChanged(XPComponentServer a_source
            , System.ComponentModel.PropertyChangedEventArgs a_change)
        {
            if (a_source.ConnectionState == ATConnectionState.Connected)
            {
                this.UpdateConversationCapsAsync();
                return;
            }

            if (a_source.ConnectionState == ATConnectionState.NotConnected)
            {
                this.m_conversationCaps = null;
            }
        }

        /// <summary>
        /// Removes a terminated conversation. It is unpublished, taken out of the collection and
        /// the observer, stripped of all members, disposed, and its toasts are removed. Other state
        /// changes are ignored.
        /// </summary>
        private void OnStateChanged(XPConversation a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
        {
            if (a_source.State == XPCState.Terminated)
            {
                a_source.IsPublished = false;

                m_conversations.Remove(a_source);
                m_observer.RemoveSource(a_source);
                a_source.RemoveAll(true, true);
                ATCSServices.SafeDispose(a_source);

                this.RemoveToast(t => t.Conversation == a_source);

                XPLog.Conversation.INFO("#COUNT# Conversation removed (Count={0}) {1}", m_conversations.Count, a_source);
            }
        }

        private void OnMediaStateChanged(XPCMedia a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
        {
            // Any state other than Offering ends the media's toast.
            if (a_source.State != XPCMediaState.Offering)
            {
                this.RemoveToast(t => t.Media == a_source);
            }
        }

        /// <summary>
        /// Runs on the thread pool and does nothing when capabilities are already cached or the
        /// contract is not connected. It first stores capabilities built from the contract's
        /// ClientVersion, then replaces them with the server's answer. If that server call throws,
        /// the client-version capabilities stay cached and later calls return early until a
        /// disconnect clears them.
        /// </summary>
        private Task UpdateConversationCapsAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    if (m_conversationCaps != null)
                    {
                        return;
                    }

                    if (this.ConversationManager.IsConnected)
                    {
                        m_conversationCaps = new ATCConversationCaps(this.ConversationManager.ClientVersion);
                        m_conversationCaps = this.ConversationManager.Interface.GetConversationCaps(ATClientVersionInfo.Version_Current);
                    }
                }
                catch (Exception e)
                {
                    XPLog.Conversation.ERROR(e);
                }
            });
        }
        #endregion

        #region Commands

        /// <summary>
        /// Command objects created once by InitCommands and reused for every toolbar that asks for
        /// them.
        /// </summary>
        private ATCommand CmdNew { get; set; }
        private ATCommand CmdNewFromContact { get; set; }
        private ATCommand CmdNewFromContacts { get; set; }
        private ATCommand CmdAddContact { get; set; }
        private ATCommand CmdRemove { get; set; }
        private ATCommand CmdDropDownRemove { get; set; }
        private ATCommand CmdSetRoleModerator { get; set; }

        private void InitCommands()
        {
            #region New

            // New-conversation command without context. The reason comes from command data, then
            // from toolbar data; Unknown becomes Empty | Chat | Conference, and a self-only
            // conversation is created without media. Its predicate requires the chat feature.
            CmdNew = new ATCommand(ATCommandId.ConversationForward,
                                             cd =>
                                             {
                                                 var reason = cd.GetCommandData<XPCReason>("ConversationReason", cd.GetToolbarData<XPCReason>("ConversationReason"));
                                                 if (reason == XPCReason.Unknown)
                                                 {
                                                     reason = XPCReason.Empty | XPCReason.Chat | XPCReason.Conference;
                                                 }

                                                 return Task.FromResult<XPConversation>(this.CreateSelf(reason, null,  null, cd));
                                             },
                                             null,
                                             cd => this.Root.GetComponent<XPComponentChat>()?.HasFeatureChat == true,
                                             null,
                                             cd => ResX.Ids_Cmd_ConversationNewObj,
                                             cd => ResX.Ids_Cmd_ConversationNewTTObj
                                             );

            // New conversation with one contact. The reason defaults to Chat, which reuses an
            // existing chat or member conversation with that contact when one exists.
            CmdNewFromContact = new ATCommand<XPContact>(ATCommandId.ConversationForward,
                                                        (c, cd) =>
                                                        {
                                                            var reason = cd.GetCommandData<XPCReason>("ConversationReason", cd.GetToolbarData<XPCReason>("ConversationReason"));
                                                            if (reason == XPCReason.Unknown)
                                                            {
                                                                reason = XPCReason.Chat;
                                                            }

                                                            return Task.FromResult<XPConversation>(this.Create(c, reason, null, false, cd));
                                                        },
                                                        (c, cd) => c != null,
                                                        null,
                                                        null,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationFromContactObj,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationFromContactTTObj
                                                        );

            // New conversation with several contacts. Only person contacts are kept, sorted by
            // display name, and the reason defaults to Chat | Conference, so a self member is
            // added unless the list already contains the self contact.
            CmdNewFromContacts = new ATCommand<IEnumerable<XPContact>>(ATCommandId.ConversationForward,
                                                                       (c, cd) =>
                                                                       {
                                                                           var reason = cd.GetCommandData<XPCReason>("ConversationReason", cd.GetToolbarData<XPCReason>("ConversationReason"));
                                                                           if (reason == XPCReason.Unknown)
                                                                           {
                                                                               reason = XPCReason.Chat | XPCReason.Conference;
                                                                           }

                                                                           if (c != null)
                                                                           {
                                                                               var results = c.Where(x => x.IsPersonContact()).ToList();
                                                                               results.Sort(XPContact.CompareByDisplayName);
                                                                               c = results;
                                                                           }
                                                                           return Task.FromResult<XPConversation>(this.Create(c, reason, null, null, null, XPConversation.AddMemberFlags.DefaultByUser, cd));
                                                                       },
                                                                       (c, cd) => c != null,
                                                                       (c, cd) => this.Root.GetComponent<XPComponentChat>()?.HasFeatureChat == true,
                                                                       null,
                                                                       (c, cd) => ResX.Ids_Cmd_ConversationNewObj,
                                                                       (c, cd) => ResX.Ids_Cmd_ConversationNewTTObj
                                                                       );

            #endregion

            #region AddContact/Terminate/SetModerator

            CmdAddContact = new ATCommand<XPConversation>(ATCommandId.ConversationAddContact,
                                                        (c, cd) =>
                                                        {
                                                            // Without a contact in the command data nothing
                                                            // happens. If adding the contact turns the
                                                            // conversation into a conference, the self member is
                                                            // created as well.
                                                            var contact = cd.GetCommandData<XPContact>("contact");
                                                            if (contact != null)
                                                            {
                                                                var isConference = c.IsConference;
                                                                c.AddOrUpdateMember(contact, XPConversation.AddMemberFlags.DefaultByUser);
                                                                if (isConference != c.IsConference)
                                                                {
                                                                    c.GetOrCreateSelfMember();
                                                                }
                                                            }

                                                            return null;
                                                        },
                                                        null,
                                                        (c, cd) => !c.Flags.IsClosedOrScheduled() && (c.Flags.IsModerator() || (!c.IsConference && !c.MediaFlags.IsDesktopSharingViewer()))
                                                                  && (c.ConferenceRoom != null || !c.MediaFlags.HasFlag(XPCMediaFlags.SpeechActive)),
                                                        null,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationAddContactObj,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationAddContactTTObj
                                                        );

            CmdRemove = new ATCommand<XPCMember>(ATCommandId.ConversationMemberRemove,
                                                        (c, cd) =>
                                                        {
                                                            try
                                                            {
                                                                // Removing the self member with the removeSelf flag
                                                                // in command or toolbar data first closes a desktop
                                                                // sharer. Exceptions from that step are swallowed,
                                                                // so the member is removed either way.
                                                                if (c is { Conversation: { } conversation } && c.IsSelf)
                                                                {
                                                                    if (cd.GetCommandData<bool>("removeSelf") || cd.GetToolbarData<bool>("removeSelf"))
                                                                    {
                                                                        conversation.DesktopSharing?.CloseSharer();
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            return c.RemoveMemberAsync();
                                                        },
                                                        (c, cd) => c != null && !c.Flags.IsOrganizer(),
                                                        (c, cd) => c != null && !c.Flags.IsOrganizer() && (!c.IsSelf || cd.GetCommandData<bool>("removeSelf") == true || ((IATCommandData) cd).GetToolbarData<bool>("removeSelf") == true),
                                                        null,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationMemberRemoveObj,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationMemberRemoveTTObj
                                                        );

            CmdDropDownRemove = new ATCommand<XPCMember>(ATCommandId.DropDownConversationMemberRemove,
                                                        (c, cd) =>
                                                        {
                                                            // Serves only as a drop-down anchor; executing it
                                                            // does nothing.
                                                            return null;
                                                        },
                                                        (c, cd) => c != null && !c.Flags.IsOrganizer(),
                                                        (c, cd) => c != null && (!c.IsSelf || cd.GetCommandData<bool>("removeSelf") == true) && c.Conversation != null && c.Conversation.IsConference && !c.Conversation.Flags.IsClosedOrScheduled(),
                                                        null,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationMemberRemoveObj,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationMemberRemoveTTObj
                                                        );

            CmdSetRoleModerator = new ATCommand<XPCMember>(ATCommandId.ConversationMemberSetRoleModerator,
                                                        (c, cd) => c.SetRoleModeratorAsync(),
                                                        (c, cd) => c.Conversation.Manager.Caps.HasFeature(ATCConversationCaps.FeatureFlags.Func_SetConversationMemberRole) && c.Flags.IsMember() == true && ATUri.IsUriValidAndNotEmpty(c.Uri, true, ATUri.UriKind.XMPP, ATUri.UriKind.UserGuid) && (c.Contact?.IsInternal ?? false),
                                                        (c, cd) => c != null && !c.IsSelf && !ATUserCltServices.IsTemporaryUserXmpp(c.TryGetUri()) && c.Conversation != null && c.Conversation.IsConference && !c.Conversation.Flags.IsClosed() && c.Conversation.Flags.IsModerator(),
                                                        null,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationMemberSetRoleModeratorObj,
                                                        (c, cd) => ResX.Ids_Cmd_ConversationMemberSetRoleModeratorTTObj
                                                        );

            #endregion
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPEmptyContext>.GetSupportedCommands(Type a_contextType)
        {
            // Every GetSupportedCommands implementation does this lookup by a_contextType; a type
            // missing from m_providerCommands gives null.
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPContact>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPConversation>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPCMember>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }
        IReadOnlyList<ATCommandId> IXPCommandProvider<System.Collections.Generic.IEnumerable<XPContact>>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<CLSGroup>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPMeetingEntry>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var commands) ? commands : null;
        }

        void IXPCommandProvider<XPEmptyContext>.AddCommand(ATCommandId a_commandId, XPEmptyContext a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));

            // Only ConversationForward is handled for the empty context, and it places CmdNew.
            if (a_commandId == ATCommandId.ConversationForward)
            {
                a_toolbar.AddCommand(CmdNew, XPEmptyContext.Instance);
            }
        }

        void IXPCommandProvider<XPContact>.AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));

            if (a_commandId == ATCommandId.ConversationForward)
            {
                a_toolbar.AddCommand(CmdNewFromContact, a_context);
            }
        }

        void IXPCommandProvider<IEnumerable<XPContact>>.AddCommand(ATCommandId a_commandId, IEnumerable<XPContact> a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));

            if (a_commandId == ATCommandId.ConversationForward)
            {
                // When the contact list came from a group that is a self-queues group, no
                // new-conversation command is offered. The group is placed in the toolbar data by
                // the CLSGroup provider below.
                if (a_toolbar.ToolbarData.GetValue("group", out CLSGroup group) && group.IsSelfQueuesGroup())
                {
                    return;
                }

                a_toolbar.AddCommand(CmdNewFromContacts, a_context);
            }
        }

        void IXPCommandProvider<XPConversation>.AddCommand(ATCommandId a_commandId, XPConversation a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));
            if (a_context == null)
            {
                return;
            }

            if (a_commandId == ATCommandId.ConversationAddContact)
            {

                // Ad-hoc CTI conferences, which have no conference room but a primary member with
                // CTI media, are forwarded to the call-conference command instead of adding a
                // contact here.
                if (a_context.ConferenceRoom == null && a_context.IsConference && a_context.PrimaryMember?.HasMedia(XPCMediaType.CTI) == true)
                {
                    a_toolbar.ForwardAddCommand<XPConversation>(ATCommandId.CallConference, a_context);
                    return;
                }
                else if (a_context.ConferenceRoom.IsConferenceCTI() && !Caps.HasFeature(ATCConversationCaps.FeatureFlags.ConversationSupportV11))
                {
                    return;
                }

                // The observers re-evaluate the command whenever media flags, conference room,
                // flags or conference state change, since its predicate depends on all four.
                a_toolbar.AddCommand(CmdAddContact, a_context, ATCommandMode.Extended)
                         .AddContextObserver(XPConversation.MediaFlagsProperty, XPConversation.ConferenceRoomProperty, XPConversation.FlagsProperty, XPConversation.IsConferenceProperty);

            }
            else
            {
                // Other ids come from the conversation's own commands, and each one's placement
                // depends on its id: join as a label, leave in extended mode, the member list as a
                // drop-down, anything else plainly.
                var cmd = a_context.GetNativeCommands().FirstOrDefault(x => x.CommandId == a_commandId);
                if (cmd != null)
                {
                    switch (cmd.CommandId)
                    {
                        case ATCommandId.ConversationJoin:
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance, ATCommandMode.Label);
                            break;
                        case ATCommandId.ConversationLeaveMeeting:
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance, ATCommandMode.Extended);
                            break;
                        case ATCommandId.DropDownConversationMember:
                            a_toolbar.AddDropDownCommand(cmd, XPCommandToolbarId.DropDownConversationMember, a_context);
                            break;
                        default:
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance);
                            break;
                    }
                }
            }


        }

        void IXPCommandProvider<XPCMember>.AddCommand(ATCommandId a_commandId, XPCMember a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));
            if (a_context == null)
            {
                return;
            }

            // Each member command id maps to one prebuilt command; ids not listed are ignored.
            switch (a_commandId)
            {
                case ATCommandId.ConversationMemberRemove:
                    a_toolbar.AddCommand(this.CmdRemove, a_context);
                    break;
                case ATCommandId.DropDownConversationMemberRemove:
                    a_toolbar.AddDropDownCommand(this.CmdDropDownRemove, XPCommandToolbarId.DropDownConversationMemberRemove, a_context);
                    break;
                case ATCommandId.ConversationMemberSetRoleModerator:
                    a_toolbar.AddCommand(this.CmdSetRoleModerator, a_context);
                    break;
            }
        }

        void IXPCommandProvider<CLSGroup>.AddCommand(ATCommandId a_commandId, CLSGroup a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));
            if (a_context == null)
            {
                return;
            }

            if (a_commandId == ATCommandId.ConversationForward)
            {
                var xpcc = Root.GetComponent<XPComponentContacts>();
                if (xpcc?.ContactList != null)
                {
                    // Collects the contacts that belong to this group by reference, skipping empty
                    // entries. The group is stored in the toolbar data and the request is
                    // forwarded to the contact-list provider, or with null when the group has no
                    // contacts.
                    var query = xpcc.ContactList.Contacts.Where(x => x.Item2 != null && ReferenceEquals(x.Item1, a_context));
                    a_toolbar.ToolbarData.SetValue("group", a_context);
                    a_toolbar.ForwardAddCommand(a_commandId, query.Any() ? query.Select(x => x.Item2) : null);
                }
            }
        }

        void IXPCommandProvider<XPMeetingEntry>.AddCommand(ATCommandId a_commandId, XPMeetingEntry a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) throw new ArgumentNullException(nameof(a_toolbar));

            switch (a_commandId)
            {
                case ATCommandId.ConversationLeaveMeeting:

                    if (a_context?.Conversation != null)
                    {
                        // The conversation's own leave command is forwarded first, then turned
                        // into a forced terminate with meeting or chat wording.
                        var cmd = a_toolbar.ForwardAddCommand(a_commandId, a_context.Conversation).FirstOrDefault(c => c.CommandId == ATCommandId.ConversationLeaveMeeting);
                        if (cmd != null)
                        {
                            // Show forced leave

                            cmd.SetCommandData("force", true);

                            cmd.ChangeCommandText(a_context.Conversation.Flags.IsMeeting() ? ResX.Ids_Cmd_MeetingTerminateObj : ResX.Ids_Cmd_ChatTerminateObj);
                            cmd.ChangeToolTipText(a_context.Conversation.Flags.IsMeeting() ? ResX.Ids_Cmd_MeetingTerminateTTObj : ResX.Ids_Cmd_ChatTerminateTTObj);

                            cmd.RaiseFeaturesChanged(ATCommand.Feature.All);
                        }
                    }

                    break;
                case ATCommandId.DropDownConversationMemberRemove:
                    // button in history control must use same logic as in conversation control

                    if (a_context != null && a_context.Conversation != null)
                    {
                        // The history entry's remove button targets the conversation's self member
                        // and sets removeSelf both in the toolbar data and in the command data, so
                        // it passes the same checks as in the conversation view.
                        var self = a_context.Conversation.Members.FirstOrDefault(m => m.IsSelf);

                        if (self != null)
                        {
                            var cmd = a_toolbar.AddDropDownCommand(CmdDropDownRemove, XPCommandToolbarId.DropDownConversationMember, self, null, (c, data) => data.SetValue("removeSelf", true));

                            if (cmd != null)
                            {
                                cmd.SetCommandData("removeSelf", true);

                                cmd.ChangeCommandText(a_context.Conversation.Flags.IsMeeting() ? ResX.Ids_Cmd_ConversationMeetingSelfRemoveObj : ResX.Ids_Cmd_ConversationChatSelfRemoveObj);
                                cmd.ChangeToolTipText(a_context.Conversation.Flags.IsMeeting() ? ResX.Ids_Cmd_ConversationMeetingSelfRemoveTTObj : ResX.Ids_Cmd_ConversationChatSelfRemoveTTObj);
                                cmd.ChangeIconId(ATCommandId.ConversationMemberRemoveSelf);

                                // The button is shown with a self-remove label and icon and
                                // without its drop-down arrow.
                                cmd.SetIsDropDownVisible(false);
                                cmd.RaiseFeaturesChanged(ATCommand.Feature.All);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Refreshes the two commands whose predicates read HasFeatureChat.
        /// </summary>
        private void RaiseFeatureChatChanged()
        {
            this.CmdNew.RaiseFeaturesChanged(ATCommand.Feature.All);
            this.CmdNewFromContacts.RaiseFeaturesChanged(ATCommand.Feature.All);
        }
        #endregion

        #region Member variables

        /// <summary>
        /// Counter used only to number lock requests in MediaLockObject labels.
        /// </summary>
        private long m_mediaLockId;
        private readonly ATObservableCollection<XPConversation> m_conversations = new ATObservableCollection<XPConversation>(true);
        private readonly ATContractWrapper<IConversationManagerContract> m_conversationManager;
        private readonly ATObservableCollection<XPCToast> m_toasters = new ATObservableCollection<XPCToast>(true);
        private ATCConversationCaps m_conversationCaps;
        private XPContactExtensionSet m_mediaPartyExtensions;
        /// <summary>
        /// Observes conversations, media and the chat component through weak references, so
        /// observing them does not keep them alive.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);
        /// <summary>
        /// Waiter token sources keyed by combinations of media-type flags.
        /// </summary>
        private readonly ConcurrentDictionary<XPCMediaFlags, CancellationTokenSource> m_newMediaSignals = new ConcurrentDictionary<XPCMediaFlags, CancellationTokenSource>();
        /// <summary>
        /// Lock taken by MediaLock and MediaLockAsync with the capability timeout.
        /// </summary>
        private readonly ATAsyncLock m_mediaLock = new ATAsyncLock();
        /// <summary>
        /// Built once from the current client version and returned by Caps while no server
        /// capabilities are cached.
        /// </summary>
        private readonly ATCConversationCaps m_conversationCapsDefault = new ATCConversationCaps(ATClientVersionInfo.Version_Current);
        #endregion

        #region IExtensibleObject
        public IExtensionCollection<XPConversationManager> Extensions { get; private set; }
        #endregion

        #region IATSmartDisposable Members

        /// <summary>
        /// Releases the contract wrapper, the observer and the media lock.
        /// </summary>
        public void SmartDispose()
        {
            ATCSServices.SafeDispose(m_conversationManager);
            ATCSServices.SafeDispose(m_observer);
            ATCSServices.SafeDispose(m_mediaLock);
        }
        #endregion
    }
}
