using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;


namespace CALBEREL.Atlas.IM
{
	/// <summary>
	/// Observable chat session whose bindable properties are stored through the base class's
	/// AutoGet/AutoSet, so each change raises a notification; the Extensions collection lets
	/// callers attach extension objects to it.
	/// </summary>
	public class IMChatSession : ATPropertyChangedBase, IExtensibleObject<IMChatSession>
    {
        internal readonly IATLog Log;

        /// <summary>
        /// Shared counter for InstanceId; the constructor increments it with Interlocked, so
        /// sessions created concurrently still get distinct ids, the first being 1.
        /// </summary>
        private static long m_nextInstance = 0;
        /// <summary>
        /// Property descriptors used for change notification; IsAcceptedProperty is also passed to
        /// AutoSet directly so code can set IsAccepted and learn in the same call whether the value
        /// changed.
        /// </summary>
        public readonly static ATPropertyInfo SubjectProperty = ATPropertyInfo.Create<IMChatSession>(c => c.Subject, true, false);
        public readonly static ATPropertyInfo TagProperty = ATPropertyInfo.Create<IMChatSession>(c => c.Tag, true, false);
        public readonly static ATPropertyInfo LocalStateProperty = ATPropertyInfo.Create<IMChatSession>(c => c.LocalState, true, false);
        public readonly static ATPropertyInfo SessionStateProperty = ATPropertyInfo.Create<IMChatSession>(c => c.SessionState, true, false);
        public readonly static ATPropertyInfo IsClosedProperty = ATPropertyInfo.Create<IMChatSession>(c => c.IsClosed, true, false);
        public readonly static ATPropertyInfo IsAcceptedProperty = ATPropertyInfo.Create<IMChatSession>(c => c.IsAccepted, true, false);
        public readonly static ATPropertyInfo IsOfflineProperty = ATPropertyInfo.Create<IMChatSession>(c => c.IsOffline, true, false);
        public readonly static ATPropertyInfo IsMUCProperty = ATPropertyInfo.Create<IMChatSession>(c => c.IsMUC, true, false);
        public readonly static ATPropertyInfo MostRecentMemberMessageProperty = ATPropertyInfo.Create<IMChatSession>(c => c.MostRecentMemberMessage, true, false);

		/// <summary>
		/// Marker texts carried by system messages: LoadRecentMessages marks a placeholder kept at
		/// the top of the list, and Midnight marks a day separator that AddMidnightMessage inserts
		/// between messages of different days.
		/// </summary>
		public const string CommandMessage_LoadRecentMessages = "@LoadRecentMessages";
        public const string CommandMessage_Midnight = "@Midnight";

		/// <summary>
		/// Month.day-time layout used by FormatSessionId for logs, so a session created on 5 March
		/// at 14:07:09.127 is shown as 3.5-14:07:09.127.
		/// </summary>
		public const string SessionIdFormatString = "M.d-HH:mm:ss.fff";
        public const string SessionIdFormatStringInclYear = "yyyy.MM.dd-HH:mm:ss.fff";
        /// <summary>
        /// Fixed ids for sessions that exist only locally: the plain one has millisecond 0 and the
        /// MUC one has millisecond 7, so IsMUCSession tells them apart just as it does for real
        /// ids.
        /// </summary>
        internal readonly static DateTime OfflineId = DateTime.MinValue;
        internal readonly static DateTime OfflineIdMUC = DateTime.MinValue + TimeSpan.FromMilliseconds(7);
        /// <summary>
        /// Id in ToBinary form; the Id setter treats 0 as no earlier id, and m_idTrace holds the
        /// formatted id for log lines.
        /// </summary>
        long m_id = 0;
        string m_idTrace;
        long m_lastActivity;
        /// <summary>
        /// ToBinary time of the last local state change other than a change to Inactive; OnTimer
        /// measures the composing and active timeouts from it, and SetInactiveAsync resets it to 0.
        /// </summary>
        long m_lastLocalStateChange;
        Tuple<ATUri, IMCloseStateReason> m_lastCloseReason;
        /// <summary>
        /// Member list whose first entry is the local member added by the constructor; Self,
        /// Partner and the other member views all query this list, and UpdateState and
        /// HandleMemberStateChanged lock it while applying states.
        /// </summary>
        readonly ATObservableCollection<IMChatMemberBase> m_members = new ATObservableCollection<IMChatMemberBase>(true);
        /// <summary>
        /// Members taken out of the list, keyed by XMPP user, so FindMember with a_withRemoved can
        /// still resolve senders who have left a group chat.
        /// </summary>
        readonly ConcurrentDictionary<ATUri, IMChatMemberBase> m_removedMembers = new ConcurrentDictionary<ATUri, IMChatMemberBase>();
        /// <summary>
        /// Callback that receives messages instead of m_messages while it is set; AddMessage
        /// forwards and returns false, and AttachRecentMessages does nothing during that time.
        /// </summary>
        Action<IMMessage> m_forwardMessages;
        readonly ATObservableCollection<IMMessage> m_messages = new ATObservableCollection<IMMessage>(true);
        /// <summary>
        /// Nonzero message ids that have already been stored or forwarded; AddMessage uses it to
        /// drop a message that arrives a second time.
        /// </summary>
        readonly HashSet<long> m_messageId = new HashSet<long>();
        /// <summary>
        /// For each suppressible system message kind (1 = members not reachable, 2 = members not
        /// registered) the member hash at the time it was last shown; CanAddSystemMessage uses it
        /// to avoid repeating the same warning.
        /// </summary>
        readonly ConcurrentDictionary<int, int> m_systemMessageKeys = new ConcurrentDictionary<int, int>();
        /// <summary>
        /// Incremented by HandleMemberStateChanged so that UpdateState, which reads the counter
        /// before its server call, can see that pushed states arrived meanwhile and drop its own
        /// older snapshot.
        /// </summary>
        int m_syncMemberStateChanged = 0;
        /// <summary>
        /// A partner message whose timestamp is at most this long after the local LastActivity is
        /// marked as noticed at once by the MostRecentMemberMessage setter.
        /// </summary>
        readonly TimeSpan LastPartnerMessageNoticedAfter = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Batches of messages held back until IsInitialized; each batch is replayed as a unit by
        /// HandleQueuedMessages, in arrival order.
        /// </summary>
        readonly List<List<IMMessage>> m_queuedMessages = new List<List<IMMessage>>();

        /// <summary>
        /// Requires a client and a local state other than Gone. The order matters: Id must be set
        /// before IsMUC and IsOffline are derived from it, and the local member must be added
        /// before Self, AddMembers or UpdateState are used.
        /// </summary>
        internal IMChatSession(IATLog a_log, IMClient a_client, DateTime a_id, IMChannels a_channel, string a_subject, IMChatState a_localState, IReadOnlyList<Tuple<ATUri, IMChatState>> a_members, IEnumerable<object> a_memberTags = null, object a_sessionTag = null, string a_sessionKey = null)
        {
            InstanceId = Interlocked.Increment(ref m_nextInstance);

            Log = a_log;

            if (a_client == null)
                throw new ArgumentNullException(nameof(a_client));
            if (a_localState == IMChatState.Gone)
                throw new ArgumentOutOfRangeException(nameof(a_localState));
            Extensions = new ExtensionCollection<IMChatSession>(this);
            Members = new ATReadOnlyObservableCollection<IMChatMemberBase>(m_members, true, null, this);
            Messages = new ATReadOnlyObservableCollection<IMMessage>(m_messages, true, null, this);

            Client = a_client;
            Id = a_id;
            // The id is a UTC creation time, so converting it into the client's time zone gives
            // the local creation time.
            Created = ATCSServices.ConvertTimeFromUtc(Id, Client.LocalTimeZone);
            LastActivity = DateTime.MinValue;
            Channel = a_channel;
            UpdateTag(a_sessionTag);
            Key = a_sessionKey;
            Subject = a_subject;
            IsMUC = IsMUCSession(Id);
            // The local endpoint's member goes in first, before any partner, so that Self can find
            // it.
            m_members.Add(IMChatMemberBase.Create(this, Client.Endpoint, a_localState, null, true, null));
            SessionState = LocalState = a_localState;
            // A session counts as accepted when it starts in an active state, and as outgoing only
            // when it starts exactly in Active.
            IsAccepted = LocalState.IsActive();
            IsOutgoing = LocalState == IMChatState.Active;
            IsOffline = (Id == OfflineId) || (Id == OfflineIdMUC);
            // Offline sessions are initialized at once so that HandleNewMessage adds their
            // messages directly; online sessions queue messages until InitIncoming or InitOutgoing
            // finishes.
            IsInitialized = IsOffline;
            AddMembers(a_members, a_memberTags);
            // Pulls the member states from the server for online sessions; it returns at once for
            // offline ones.
            UpdateState();

            // A state still Unknown after the server sync is shown as Disabled.
            if (LocalState == IMChatState.Unknown)
                LocalState = IMChatState.Disabled;
        }

        /// <summary>
        /// Plain reference check, cast to object so that no overloaded equality operator is
        /// involved.
        /// </summary>
        public static bool IsValid(IMChatSession a_session) => (object)a_session != null;

        public long InstanceId
        { get; private set; }

        public IMClient Client
        { get; private set; }

        /// <summary>
        /// Unique session id. The session id changes when a one-to-one chat is converted to a group chat (MUC).
        /// </summary>
        public DateTime Id
        {
            get { return DateTime.FromBinary(m_id); }
            set
            {
                // The comparison uses binary forms, so setting the same id again does nothing.
                // When a real earlier id is replaced (not 0 and not an offline id), it is kept in
                // RecentActiveId; for example, merging a one-to-one session into a MUC leaves the
                // one-to-one id there.
                long v = value.ToBinary();
                if (v == m_id)
                    return;
                long oldv = m_id;
                var oldid = Id;
                m_id = v;
                m_idTrace = FormatSessionId(value);
                if ((oldv != 0) && (oldid != OfflineId) && (oldid != OfflineIdMUC))
                    RecentActiveId = oldid;
            }
        }

        /// <summary>
        /// Not null if this session has been merged to a MUC.
        /// Can be used to join this session again while it is used as a MUC.
        /// </summary>
        public DateTime? RecentActiveId
        { get; private set; }

        /// <summary>
        /// Not null if this session is a MUC and this session has ever been a one-to-one session.
        /// Can be used to get the recent messages of this one-to-one session while this session is used as a MUC.
        /// Because loading of message history is based on the absolute time range.
        /// </summary>
        public DateTime? RecentMUCSessionId
        { get; private set; }

        /// <summary>
        /// Session Id of MUC (Multiuser chat or group chat).
        /// </summary>
        /// <remarks>
        /// Typically <see cref="CreateSessionEx(ATUri)" /> will first check the state of local MUCs if the partner is already part
        /// of a known MUC. In this case the created session will merge to this MUC automatically.
        /// </remarks>
        public DateTime? MergeToMUCSessionId
        { get; set; }

        /// <summary>
        /// Local time of session creation.
        /// </summary>
        public DateTime Created
        { get; private set; }

        public DateTime LastActivity
        {
            get { return DateTime.FromBinary(m_lastActivity); }
            private set { m_lastActivity = value.ToBinary(); }
        }

        /// <summary>
        /// How is the session closed? 
        /// If the chat session is already opened, then the OnSessionClosed event will be fired with the user and reason.
        /// If the chat session is not already open, then this information will be provided the next time a user logs in to the IMService.
        /// </summary>
        public Tuple<ATUri, IMCloseStateReason> LastOfflineOrCloseReason
        {
            get { return m_lastCloseReason; }
            // Every change is written to the trace log, including a change back to null.
            internal set
            {
                m_lastCloseReason = value;
                Log.TRACE("{0}: LastOfflineOrCloseReason changed to: {1}", this, value);
            }
        }

        /// <summary>
        /// Set as soon as closing starts, by CloseAsync, Close or IsClosed = true, and never
        /// cleared in this class; most public operations turn into no-ops or throw once it is set.
        /// </summary>
        internal bool IsClosePending
        { get; private set; }

        /// <summary>
        /// True while a group chat is closed only locally; instead of closing the session on the
        /// server, its state there is set to Disabled, and ConnectAsync and ReconnectAsync follow
        /// the same rule when they abort.
        /// </summary>
        internal bool IsLocalClosePending
        { get; private set; }

        internal bool IsNoticed
        { get; private set; }

        /// <summary>
        /// True only for a one-to-one session whose local state (or the state passed in) is
        /// Starting, that has been noticed, is not closing, and whose client has the auto-offline
        /// option on; HandleMemberStateChanged uses it with the newly pushed state to take the
        /// session offline when the partner has gone.
        /// </summary>
        internal bool AutoOfflineAfterNoticed(IMChatState? a_localState = null)
        {
            if ((a_localState ?? LocalState) != IMChatState.Starting)
                return false;
            return Client.AutoOfflineAfterNoticed && IsNoticed && !IsMUC && !IsClosePending;
        }

        /// <summary>
        /// Set by Disconnect and cleared by ReconnectAsync, GoOffline and MergeToMUCAsync; while it
        /// is set, sending, composing and server state calls are skipped or throw.
        /// </summary>
        internal bool IsDisconnected
        { get; private set; }

        internal bool IsInitialized
        { get; private set; }

        /// <summary>
        /// Communication channel.
        /// </summary>
        public IMChannels Channel
        { get; private set; }

        /// <summary>
        /// Use this property to tie the chat session or chat messages to a higher level object.
        /// The key is not synchronized to other devices or the server side.
        /// </summary>
        public string Key
        { get; private set; }

        public bool IsOutgoing
        { get; private set; }

        /// <summary>
        /// Member views are evaluated against m_members on every call, so the list-returning ones
        /// produce a new snapshot each time; Partner is null for group chats, where there is no
        /// single partner.
        /// </summary>
        public IMChatMemberBase Self
        { get { return m_members.FirstOrDefault(m => m.IsSelf); } }

        public IMChatMemberBase Partner
        { get { return IsMUC ? null : m_members.FirstOrDefault(m => !m.IsSelf); } }

        public IMChatMemberBase Creator
        { get { return m_members.FirstOrDefault(m => m.IsCreator); } }

        public List<IMChatMemberBase> ActivePartners
        { get { return m_members.Where(m => m.IsActive && !m.IsSelf).ToList(); } }

        public bool HasActivePartners
        { get { return m_members.Any(m => m.IsActive && !m.IsSelf); } }

        public List<IMChatMemberBase> Partners
        { get { return m_members.Where(m => !m.IsSelf).ToList(); } }

        public bool HasPartners
        { get { return m_members.Any(m => !m.IsSelf); } }

        public ATReadOnlyObservableCollection<IMChatMemberBase> Members
        { get; private set; }

        public ATReadOnlyObservableCollection<IMMessage> Messages
        { get; private set; }

        /// <summary>
        /// The URI is normalized to its XMPP user before comparing, so any endpoint of a user finds
        /// that user's member; an invalid or empty URI returns null.
        /// </summary>
        public IMChatMemberBase FindMember(ATUri a_user, bool a_withRemoved = false)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_user, ATUri.UriKind.XMPP, true))
                return null;
            ATUri user = a_user.ToXMPPUser();
            IMChatMemberBase member = m_members.FirstOrDefault(m => m.User == user);
            if ((member == null) && a_withRemoved)
                m_removedMembers.TryGetValue(user, out member);
            return member;
        }

        /// <summary>
        /// Matches are copied to a list before any removal so the collection is not changed while
        /// it is enumerated. Each removed member replaces any earlier entry for the same user in
        /// m_removedMembers, and failures there are ignored.
        /// </summary>
        void RemoveMembers(Func<IMChatMemberBase, bool> a_predicate)
        {
            if (a_predicate == null)
                return;
            var all = m_members.Where(a_predicate).ToList();
            if (all.Count == 0)
                return;
            foreach (var m in all)
            {
                if (m_members.Remove(m))
                {
                    try
                    {
                        m_removedMembers.AddOrUpdate(m.User, m, (k, o) => m);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// One-way flag: a session can become a group chat but never go back, so setting false
        /// after true throws.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsMUC
        {
            get { return AutoGet<bool>(); }
            private set
            {
                if ((!value) && IsMUC)
                    throw new InvalidOperationException();
                AutoSet(value);
            }
        }

        [ATSupportPropertyChanged(true)]
        public bool IsOffline
        {
            get { return AutoGet<bool>(); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Informal subject.
        /// Can be set via <see cref="SetSubjectAsync(string)" />.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string Subject
        {
            get { return AutoGet<string>(); }
            internal set
            {
                // Only an actual change is traced.
                if (AutoSet(value, "Subject"))
                    Log.TRACE("{0}: Subject changed to: {1}", this, value);
            }
        }

        /// <summary>
        /// Informal tag for local use via API.
        /// Can be set via <see cref="SetTagAsync(object)" />.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public object Tag
        {
            get { return AutoGet<object>(); }
            set
            {
                if (AutoSet(value, "Tag"))
                    Log.TRACE("{0}: Tag changed to: {1}", this, value);
            }
        }

        [ATSupportPropertyChanged(true)]
        public IMMessage MostRecentMemberMessage
        {
            get { return AutoGet<IMMessage>(); }
            private set
            {
                // The noticed check runs only for a new non-null message from someone other than
                // the local user on the chat channel. Example: with LastActivity 12:00:00, a
                // partner message stamped 12:00:04 is marked noticed, one stamped 12:00:06 is not.
                if (AutoSet(value, "MostRecentMemberMessage") && (value != null))
                {
                    if ((Channel == IMChannels.Chat) && (!Equals(value.Sender, Client.User)) && (LastActivity + LastPartnerMessageNoticedAfter >= value.TimeStamp))
                        SetMessageNoticed(value, true);
                }
            }
        }

        /// <summary>
        /// The server is updated first and the local Subject only afterwards, so a failed call
        /// leaves the old subject; offline, closed or disconnected sessions throw before any call.
        /// </summary>
        public async Task SetSubjectAsync(string a_subject)
        {
            ThrowOfflineOrDisconnected();
            await Client.Interface.SetSubjectAsync(Id, a_subject).ContinueWithThreadPool();
            Subject = a_subject;
        }

        /// <summary>
        /// The tag must be a string or an IExtensibleDataObject, which is serialized into the
        /// binary message form for the server; any other type throws. Offline sessions keep the tag
        /// only locally, and the local Tag holds the original object rather than its serialized
        /// form.
        /// </summary>
        public async Task SetTagAsync(object a_tag)
        {
            if (a_tag == null)
                throw new ArgumentNullException(nameof(a_tag));
            ThrowDisconnected();
            string tag = a_tag as string;
            if ((tag == null) && a_tag is IExtensibleDataObject)
                tag = IMMessage.CreateBinaryMessage(a_tag as IExtensibleDataObject);
            if (tag == null)
                throw new ArgumentOutOfRangeException(nameof(a_tag));
            if (!IsOffline)
                await Client.Interface.SetTagAsync(Id, tag).ContinueWithThreadPool();
            Tag = a_tag;
        }

        /// <summary>
        /// A string that parses as a binary message is replaced by the parsed object, so tags read
        /// back from the server match what SetTagAsync was given; other values are stored as they
        /// are, and parse errors are only logged.
        /// </summary>
        internal void UpdateTag(object a_tag)
        {
            try
            {
                IExtensibleDataObject serializable_tag;
                if ((serializable_tag = IMMessage.ParseBinaryMessage(a_tag as string)) != null)
                    Tag = serializable_tag;
                else
                    Tag = a_tag;
            }
            catch (Exception e)
            {
                Log.ERROR(() => $"{ToString(false)}: {e}");
            }
        }

        /// <summary>
        /// Current chat state of the whole session.
        /// Taken from endpoint session or other local session instances to have a unofficial status
        /// on what is going on in other online clients.
        /// The official session state is provided by <see cref="IMChatMemberBase.State" /> 
        /// of the session member.
        /// Not updated if this session belongs to MUC or is offline.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IMChatState SessionState
        {
            // Unknown until the first state from the server or a local update arrives.
            get { return AutoGet<IMChatState>(IMChatState.Unknown); }
            private set
            {
                var oldValue = SessionState;
                if (AutoSet(value))
                    Log.TRACE(() => $"{ToString(false)}: SessionState changed {oldValue}->{value}");
            }
        }

        /// <summary>
        /// Chat state of local session member.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IMChatState LocalState
        {
            // Side effects run only when the value actually changes: the change time is stored
            // except for Inactive, so OnTimer counts from the last meaningful change; Gone marks
            // the session closed; leaving Starting or Disabled for an active state marks it
            // accepted and starts a background load of missing messages.
            get { return AutoGet<IMChatState>(IMChatState.Unknown); }
            private set
            {
                var oldValue = LocalState;
                if (AutoSet(value))
                {
                    if (value != IMChatState.Inactive)
                        m_lastLocalStateChange = Client.TimeNow.ToBinary();
                    if (value == IMChatState.Gone)
                        IsClosed = true;
                    bool isAccepted = false;
                    if ((oldValue == IMChatState.Starting) || (oldValue == IMChatState.Disabled))
                    {
                        if (value.IsActive())
                            isAccepted = AutoSet(true, IsAcceptedProperty);
                    }
                    // Going back to Starting resets both the noticed and the accepted flag, and
                    // Disabled clears acceptance, so a later activation counts as a new
                    // acceptance.
                    if (value == IMChatState.Starting)
                    {
                        IsNoticed = false;
                        IsAccepted = false;
                    }
                    else if (value == IMChatState.Disabled)
                        IsAccepted = false;
                    Log.TRACE(() => $"{ToString(false)}: LocalState changed {oldValue}->{value}");
                    if (isAccepted)
                        Task.Run(() => LoadMissingMessagesAsync());
                    // Disabling a chat session tells the client to stop tracking noticed messages
                    // for this id.
                    if ((Channel == IMChannels.Chat) && (value == IMChatState.Disabled))
                        Client.StopMessageNoticed(Id);
                }
            }
        }

        /// <summary>
        /// True if the session has been closed after disconnected state.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsClosed
        {
            get { return AutoGet<bool>(); }
            private set
            {
                // Setting true also marks the close as pending, but setting false does not clear
                // it.
                if (value)
                    IsClosePending = true;
                AutoSet(value);
            }
        }

        /// <summary>
        /// True if this session has been accepted by the local user.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsAccepted
        {
            get { return AutoGet<bool>(); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Call this function when the user has accepted a chat request.
        /// </summary>
        /// <exception cref="IMInvalidOperationException">
        /// <para>- if the service is offline or</para>
        /// <para>- if the provisioning session is not enabled on the server side or</para>
        /// <para>- if the current local state of the session is <see cref="IMChatState.Active" /> or </para>
        /// <para>- if the current local state of the session is <see cref="IMChatState.Gone" />.</para>
        /// </exception>
        /// <exception cref="IMCallException">
        /// If the allowed number of local sessions has been reached.
        /// </exception>
        public async Task<bool> AcceptAsync(bool a_onlyWhenStarting = false)
        {
            // Offline or closed sessions throw. When disconnected, or when a_onlyWhenStarting is
            // set and the state is not Starting, only TakeNoticeAsync runs and false is returned.
            // After a successful server call, missing messages are loaded only if IsAccepted
            // actually changed from false to true here.
            ThrowOffline();
            LastActivity = Client.TimeNow;
            if (IsDisconnected || (a_onlyWhenStarting && (LocalState != IMChatState.Starting)))
            {
                Log.WARNING("{0}: Accepting session skipped", this);
                await TakeNoticeAsync().ContinueWithThreadPool();
                return false;
            }
            Log.TRACE("{0}: Accepting session", this);
            await Client.Interface.AcceptSessionAsync(Id).ContinueWithThreadPool();
            if (AutoSet(true, IsAcceptedProperty))
                await LoadMissingMessagesAsync().ContinueWithThreadPool();
            return true;
        }

        /// <summary>
        /// Call this function on the creation side if the user wants to close a chat session.
        /// If this function is called on the consulting side (chat client), the chat session will be closed and
        /// the transfer client and possibly the remote partner on the partner side will receive the information that
        /// they are no longer part of this chat session.
        /// On the transfer side (provisioning client) the provisioning server calls this function to close a session.
        /// The provisioning client receives the information that the session has been closed and then also closes this session.
        /// </summary>
        /// <exception cref="IMInvalidOperationException">
        /// <para>- if the service is offline or</para>
        /// <para>- if the provisioning session is not enabled on the server side or</para>
        /// <para>- if the current local state of the session is <see cref="IMChatState.Gone" />.</para>
        /// </exception>
        /// <exception cref="IMCallException">
        /// <para>- if the service has been newly initialized or</para>
        /// Inappropriate error handling may result in an infinite loop, because of this no exception will be thrown.
        /// Instead the <see cref="IMChatSession.IsDisconnected" /> flag will be set if the service is marked as offline
        /// and the session will be closed locally without trying to close the session on the server side.
        /// <para>If an exception occurred the session will be closed locally, but without throwing an exception.</para>
        /// </exception>
        public async Task CloseAsync(bool a_localClose = false)
        {
            // The earlier pending flag is read before being set so that a repeated call does not
            // close the session on the server twice. The server is contacted only when the session
            // is online, connected and no other local session uses the same id. Close() runs in
            // finally, so local teardown happens even after a server error, which is logged but
            // not rethrown.
            try
            {
                var closePending = IsClosePending;
                IsClosePending = true;
                Log.TRACE(() => $"{this}: Closing session, closePending={closePending}, stack={Environment.StackTrace}");
                if (!closePending && !IsOffline && (Client.GetActiveSessionCount(Id) == 0) && !IsDisconnected)
                {
                    // Closing a group chat locally only disables it on the server, so the local
                    // user can rejoin later; otherwise the server session is closed.
                    if (a_localClose && IsMUC)
                    {
                        IsLocalClosePending = true;
                        await Client.Interface.SetSessionStateAsync(Id, IMChatState.Disabled).ContinueWithThreadPool();
                    }
                    else
                    {
                        IsLocalClosePending = false;
                        Log.TRACE(() => $"{this}: Calling CloseSessionAsync for {m_idTrace}");
                        await Client.Interface.CloseSessionAsync(Id).ContinueWithThreadPool();
                    }
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Unlike CloseAsync this leaves IsClosePending untouched and does no local teardown; it
        /// only asks the server for Disabled when the session is online, connected and not closing,
        /// and server errors are logged.
        /// </summary>
        public async Task DisableAsync()
        {
            try
            {
                var closePending = IsClosePending;
                Log.TRACE(() => $"{this}: Disabling session, closePending={closePending}");
                if (!closePending && !IsOffline && !IsDisconnected)
                    await Client.Interface.SetSessionStateAsync(Id, IMChatState.Disabled).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
        }

        /// <summary>
        /// Release and close this session.
        /// </summary>
        public void Release()
        {
            Close();
        }

        /// <summary>
        /// Format bits from the caller are removed so the text is sent in plain format. Because
        /// flags is not nullable here, the call resolves to the internal overload rather than back
        /// to this one.
        /// </summary>
        public Task SendMessageAsync(string a_message, IMMessageFlags? a_messageFlags = null)
        {
            IMMessageFlags flags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
                flags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            return SendMessageAsync(a_message, flags);
        }

        /// <summary>
        /// The resource string is encoded into the message text and tagged with ResourceFormat so
        /// that receivers can resolve it.
        /// </summary>
        public Task SendMessageAsync(ATResourceString a_message, IMMessageFlags? a_messageFlags = null)
        {
            IMMessageFlags flags = IMMessageFlags.ResourceFormat;
            if (a_messageFlags != null)
                flags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            return SendMessageAsync(IMMessage.CreateResourceMessage(a_message), flags);
        }

        /// <summary>
        /// Send a message in binary format.
        /// The objects of the extended data object <b>a_message</b> have to be marked with <see cref="DataContractAttribute" />
        /// and <see cref="DataMemberAttribute" />.
        /// </summary>
        /// <remarks>
        /// With <see cref="IMMessageFlags.DoNotForwardToMyself" /> the message will only be received by the session participant(s)
        /// and no other client instances of the sender.
        /// With <see cref="IMMessageFlags.AnyDevice" /> the sender receives this message together with messages received from the
        /// session participant(s).
        /// </remarks>
        public Task SendMessageAsync(IExtensibleDataObject a_message, IMMessageFlags? a_messageFlags = null, string a_key = null)
        {
            // Only this overload passes a key on; the other public overloads send none.
            IMMessageFlags flags = IMMessageFlags.BinaryFormat;
            if (a_messageFlags != null)
                flags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            return SendMessageAsync(IMMessage.CreateBinaryMessage(a_message), flags, null, null, a_key);
        }

        /// <summary>
        /// Send attachments as message.
        /// </summary>
        public Task SendMessageAsync(IEnumerable<IMAttachment> a_attachments, IMMessageFlags? a_messageFlags = null)
        {
            // An empty sequence is rejected with the same exception as null. The message text is
            // an info message built from the attachments, which travel alongside it.
            if (a_attachments == null)
                throw new ArgumentNullException(nameof(a_attachments));
            var attchmnts = a_attachments.ToArray();
            if (attchmnts.Length == 0)
                throw new ArgumentNullException(nameof(a_attachments));

            var msgFlags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
                msgFlags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            return SendMessageAsync(IMAttachment.CreateInfoMessage(attchmnts), msgFlags, null, attchmnts);
        }

        public Task SendMessageAsync(IMAttachment a_attachment, IMMessageFlags? a_messageFlags = null)
        {
            if (a_attachment == null)
                throw new ArgumentNullException(nameof(a_attachment));

            var msgFlags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
                msgFlags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            return SendMessageAsync(IMAttachment.CreateInfoMessage(a_attachment), msgFlags, null, new[] { a_attachment });
        }

        /// <summary>
        /// Dynamic dispatch version of overloads of <see cref="SendMessageAsync(string, IMMessageFlags?)" />.
        /// </summary>
        public Task SendMessageExAsync(object a_messageOrAttachments, IMMessageFlags? a_messageFlags = null)
        {
            // Null goes to the string overload, which returns without sending once its checks
            // pass. The sequence check must come before the single-attachment check, and any type
            // not listed throws ArgumentException.
            if ((a_messageOrAttachments == null) || (a_messageOrAttachments is string))
                return SendMessageAsync((string)a_messageOrAttachments, a_messageFlags);
            if (a_messageOrAttachments is ATResourceString)
                return SendMessageAsync((ATResourceString)a_messageOrAttachments, a_messageFlags);
            if (a_messageOrAttachments is IEnumerable<IMAttachment>)
                return SendMessageAsync((IEnumerable<IMAttachment>)a_messageOrAttachments, a_messageFlags);
            if (a_messageOrAttachments is IMAttachment)
                return SendMessageAsync((IMAttachment)a_messageOrAttachments, a_messageFlags);
            if (a_messageOrAttachments is IExtensibleDataObject)
                return SendMessageAsync((IExtensibleDataObject)a_messageOrAttachments, a_messageFlags);
            throw new ArgumentException("Invalid type", nameof(a_messageOrAttachments));
        }

        /// <summary>
        /// Closed, disconnected and offline sessions throw first; a blank message then only updates
        /// LastActivity. Failures are logged and rethrown to the caller.
        /// </summary>
        internal async Task SendMessageAsync(string a_message, IMMessageFlags a_messageFlags, IEnumerable<ATUri> a_members = null, IMAttachment[] a_attachments = null, string a_key = null)
        {
            ThrowOfflineOrDisconnected();
            LastActivity = Client.TimeNow;
            if (String.IsNullOrWhiteSpace(a_message))
                return;
            try
            {
                if ((a_attachments != null) && (!Client.AttachmentsSupported))
                    throw new InvalidOperationException("Attachments are not supported");
                // Keys are dropped for servers below interface version 37; sending to a subset of
                // members never passes the key on.
                if ((a_key != null) && (Client.InterfaceVersion < 37))
                    a_key = null;

                IMSendMessageInfo ret = null;
                if (a_members == null)
                {
                    Log.TRACE(() => $"{ToString(false)}: Sending message to all: {IMMessage.GetPrivacyTraceMessage(a_message, a_messageFlags, Channel)}, {a_messageFlags}, key:{a_key}");
                    ret = await Client.WcfSendMessageAsync(Id, a_message, a_messageFlags, a_attachments, a_key).ContinueWithThreadPool();
                }
                else
                {
                    Log.TRACE(() => $"{ToString(true)}: Sending message to members: {IMMessage.GetPrivacyTraceMessage(a_message, a_messageFlags, Channel)}, {a_messageFlags}, to:{new ATUriTrace(a_members, false)}, key(ignored!):{a_key}");
                    ret = await Client.WcfSendMessageToAsync(Id, a_message, a_messageFlags, a_members.ToList(), a_attachments).ContinueWithThreadPool();
                }

                Log.TRACE(() => $"{ToString(false)}: Sending message return: {ret}");
                // On the chat channel, a send that returns a nonzero server id adds a local copy
                // of the message marked noticed and reported, so the sender's own message shows
                // without waiting for the server echo. The system message built from the send
                // state is then added; AddMessage ignores it when CreateSystemMessage returned
                // null, as it does for a successful send.
                if (Channel == IMChannels.Chat)
                {
                    if ((ret?.MessageId ?? 0) != 0)
                    {
                        var msg = IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, ret.MessageId, Client.User, a_message, a_messageFlags, a_attachments);
                        AddMessage(msg);
                        SetMessageNoticed(msg, true, true);
                    }
                    AddMessage(CreateSystemMessage(ret));
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
                throw;
            }
        }

        /// <summary>
        /// Closing, disconnected and non-chat sessions do nothing, and offline ones only record
        /// activity. When already composing, only the change time is refreshed, which postpones
        /// OnTimer's switch to Paused; from Inactive, Active or Paused the server is asked for
        /// Composing, and other states such as Starting are left as they are. Errors are swallowed.
        /// </summary>
        public async Task StartComposingAsync()
        {
            if (IsClosePending || Channel != IMChannels.Chat || IsDisconnected)
                return;
            LastActivity = Client.TimeNow;
            if (IsOffline)
                return;
            try
            {
                if (LocalState == IMChatState.Composing)
                    m_lastLocalStateChange = Client.TimeNow.ToBinary();
                else if ((LocalState == IMChatState.Inactive) || (LocalState == IMChatState.Active) || (LocalState == IMChatState.Paused))
                    CheckAndUpdateSessionAndLocalState(await Client.Interface.SetSessionStateAsync(Id, IMChatState.Composing).ContinueWithThreadPool());
            }
            catch { }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task: false when nothing applies, otherwise
        /// true. Only a session still in Starting becomes noticed, and the most recent partner
        /// message is marked noticed in every case that gets that far.
        /// </summary>
        public Task TakeNoticeAsync()
        {
            if (IsClosePending || Channel != IMChannels.Chat || IsDisconnected)
                return Task.FromResult(false);
            LastActivity = Client.TimeNow;
            if (IsOffline)
                return Task.FromResult(false);
            try
            {
                if ((LocalState == IMChatState.Starting) && !IsNoticed)
                {
                    IsNoticed = true;
                    Log.TRACE("{0}: IsNoticed=true", this);
                }
            }
            catch { }
            SetMessageNoticed(MostRecentMemberMessage, true);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Acts only on active local states: a group chat goes to Disabled on the server, and a
        /// one-to-one chat goes to Inactive unless it already is. The change time is reset to 0
        /// first, and errors are swallowed.
        /// </summary>
        public async Task SetInactiveAsync()
        {
            if (IsOffline || IsClosePending || IsDisconnected)
                return;
            try
            {
                if (LocalState.IsActive())
                {
                    m_lastLocalStateChange = 0;
                    if (IsMUC)
                        CheckAndUpdateSessionAndLocalState(await Client.Interface.SetSessionStateAsync(Id, IMChatState.Disabled).ContinueWithThreadPool());
                    else if ((Channel == IMChannels.Chat) && (LocalState != IMChatState.Inactive))
                        CheckAndUpdateSessionAndLocalState(await Client.Interface.SetSessionStateAsync(Id, IMChatState.Inactive).ContinueWithThreadPool());
                }
            }
            catch { }
        }

        /// <overloads>Add a user to the current chat session or group</overloads>
        /// <summary>
        /// Add a user to the current chat session.
        /// Currently <b>a_members</b> is only checked for valid URIs, but not if the endpoint address exists.
        /// </summary>
        /// <remarks>
        /// In <see cref="IMChatState.Disabled" /> the accepting user cannot add other users.<br />
        /// On the consulting side the user has to change the local chat state to <see cref="IMChatState.Active" /> in order
        /// to add contacts via this function.<br />
        /// In <see cref="IMChatState.Starting" /> state the accepting user may not add further users
        /// to the chat before he sets his local state to <see cref="IMChatState.Active" />.
        /// </remarks>
        /// <param name="a_members">Endpoint Address used to identify users.</param>
        /// <exception cref="IMInvalidOperationException">
        /// <para>If the service is offline or</para>
        /// <para>if the chat session is already closed or</para>
        /// <para>if the current local state of the session is <see cref="IMChatState.Starting" /> or <see cref="IMChatState.Disabled" />.</para>
        /// </exception>
        /// <exception cref="IMCallException">
        /// If the list of invited or existing members would become too large.
        /// If the service has been newly initialized.
        /// </exception>
        public Task<List<Tuple<ATUri, object>>> AddMembersAsync(IEnumerable<ATUri> a_members, string a_message = null, IMMessageFlags? a_messageFlags = null, IEnumerable<object> a_tags = null)
        {
            // The caller's format bits are removed before the private overload decides the message
            // format.
            IMMessageFlags flags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
                flags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            return AddMembersAsync(a_members, a_message, flags, a_tags);
        }

        /// <summary>
        /// A resource message is encoded into text and gets ResourceFormat only when one is given;
        /// a null message leaves plain flags.
        /// </summary>
        public Task<List<Tuple<ATUri, object>>> AddMembersAsync(IEnumerable<ATUri> a_members, ATResourceString a_message, IMMessageFlags? a_messageFlags = null, IEnumerable<object> a_tags = null)
        {
            IMMessageFlags flags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
                flags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            string message = null;
            if (a_message != null)
            {
                message = IMMessage.CreateResourceMessage(a_message);
                flags |= IMMessageFlags.ResourceFormat;
            }
            return AddMembersAsync(a_members, message, flags, a_tags);
        }

        /// <summary>
        /// Binary format version of <see cref="AddMembersAsync(IEnumerable{ATUri}, string, IMMessageFlags?)" />.
        /// </summary>
        /// <include file='_CommonIncludes.xml' path='doc/Message/*'/>
        public Task<List<Tuple<ATUri, object>>> AddMembersAsync(IEnumerable<ATUri> a_members, IExtensibleDataObject a_message, IMMessageFlags? a_messageFlags = null, IEnumerable<object> a_tags = null)
        {
            // A binary message is serialized and gets BinaryFormat only when one is given.
            IMMessageFlags flags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
                flags |= (a_messageFlags.Value & ~IMMessageFlags.MessageFormats);
            string msg = null;
            if (a_message != null)
            {
                msg = IMMessage.CreateBinaryMessage(a_message);
                flags |= IMMessageFlags.BinaryFormat;
            }
            return AddMembersAsync(a_members, msg, flags, a_tags);
        }

        /// <summary>
        /// Validates the candidates through the client, which separates the accepted URIs (with
        /// their tags) from the rejected ones, collected in removed. A one-to-one session is
        /// converted into a new group chat; a group chat adds members on the server; offline
        /// sessions only add them locally. The list of rejected members with their tags is
        /// returned, or null when a_members is null.
        /// </summary>
        async Task<List<Tuple<ATUri, object>>> AddMembersAsync(IEnumerable<ATUri> a_members, string a_message, IMMessageFlags a_messageFlags, IEnumerable<object> a_tags = null)
        {
            ThrowDisconnected();
            if (a_members == null)
                return null;
            LastActivity = Client.TimeNow;
            // An empty message carries no format bits, so no empty formatted message is created on
            // the server.
            if (string.IsNullOrEmpty(a_message))
            {
                a_message = null;
                a_messageFlags &= ~IMMessageFlags.MessageFormats;
            }
            var removed = new List<Tuple<ATUri, object>>();
            var newmembers = Client.FilterMembers(a_members, a_tags, removed, IsOffline);
            // In a group chat with nothing left to add, the call only reports the rejected
            // members.
            if ((newmembers.Item1.Count == 0) && IsMUC)
            {
                AddSystemMessageRemovedMembers(removed);
                return removed;
            }

            // Converting a one-to-one chat requires the client's auto-merge option; without it the
            // call throws.
            if (!IsMUC)
            {
                //session is 1:1
                if (!Client.AutoMergeToMUC)
                    throw new InvalidOperationException($"AddMembers only for MUC");

                if (IsOffline)
                {
                    //now start a new MUC session
                    Id = OfflineIdMUC;
                    // An offline one-to-one session becomes an offline group chat: the id changes
                    // to the offline MUC id and the load-recent placeholder is removed; the new
                    // members are added locally with unknown state.
                    IsMUC = true;
                    using (m_messages.Lock(true))
                        m_messages.TryRemove(m => (m.MessageId == -2147483648L) && m.IsSystemMessage);
                    AddMembers(newmembers.Item1.Select(m => Tuple.Create(m, IMChatState.Unknown)).ToList(), newmembers.Item2);
                    return removed;
                }

                //get local member list
                var members = Members.Where(m => !m.IsSelf).Select(m => m.User).ToList();
                // cntOld is the number of existing partners; the new members are appended after
                // them, and the server's state list is later read from that offset.
                int cntOld = members.Count;
                members.AddRange(newmembers.Item1);
                //get session tag
                var myTag = Tag as string;
                if ((myTag == null) && (Tag is IExtensibleDataObject))
                    myTag = IMMessage.CreateBinaryMessage(Tag as IExtensibleDataObject);
                //get history of active session ids
                var oldId = Id;
                var historicalMUCs = new List<DateTime> { Id };
                // History ids are sent with the ids of earlier sessions first: the MUC this
                // session was meant to merge into, if any, then the current one-to-one id.
                if (MergeToMUCSessionId != null)
                    historicalMUCs.Insert(0, MergeToMUCSessionId.Value);
                try
                {
                    ThrowOfflineOrDisconnected();
                    var ret = await Client.WcfCreateSessionAsync(
                        a_members: members,
                        a_channel: Channel,
                        a_description: Subject,
                        a_message: a_message,
                        a_messageFlags: a_messageFlags,
                        a_sessionFlags: IMSessionFlags.ForceMUC,
                        a_historicalMUCs: historicalMUCs,
                        a_rejectPendingAfter: null,
                        a_tag: myTag,
                        a_key: Key
                    ).ContinueWithThreadPool();

                    // The placeholder is removed, and the remaining messages are renumbered before
                    // the new id is adopted, so messages of the one-to-one chat sort before the
                    // new group chat's server ids.
                    using (m_messages.Lock(true))
                        m_messages.TryRemove(m => (m.MessageId == -2147483648L) && m.IsSystemMessage);
                    ResetMessageIds();
                    Id = ret.Item1;
                    IsMUC = IsMUCSession(Id);
                    // The client is told about the new id while the old one is still known to it;
                    // the old server session is closed only after that and only when no other
                    // local session still uses it.
                    Client.AddOrUpdateSession(this, oldId);
                    try
                    {
                        //fire close only after object is replaced in Client.AddOrUpdateSession() -> suppress OnIMChatSessionClosed
                        if (Client.GetActiveSessionCount(oldId) == 0)
                        {
                            Log.TRACE(() => $"{this}: Calling CloseSessionAsync for 1:1 session {FormatSessionId(oldId)}");
                            await Client.Interface.CloseSessionAsync(oldId).ContinueWithThreadPool();
                        }
                    }
                    catch (Exception e)
                    {
                        LogERROR(e);
                    }

                    // The states of the new members are taken from the result starting at index
                    // cntOld, so this relies on the returned list following the order of the
                    // members sent. Example: one existing partner and two new members give
                    // GetRange(1, 2).
                    var newstates = ret.Item2.GetRange(cntOld, newmembers.Item1.Count);
                    var filteredMembers = Client.FilterGoneMembers(newmembers.Item1, newstates, newmembers.Item2, removed);
                    AddMembers(filteredMembers.Item1, filteredMembers.Item2);
                    
                    UpdateState();
                    Log.TRACE(() => $"{this}: Session {FormatSessionId(oldId)} merged to MUC");
                    // The merge notice is added with insert id 1, so AddMessage places it next to
                    // the first message of the new group chat.
                    if (Channel == IMChannels.Chat)
                        AddMessage(IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgMergedToMUCObj(IMChatMemberBase.GetDesciption(Self)), IMMessageFlags.SystemMessage), 1);
                    AddSystemMessageRemovedMembers(removed);
                    // An invite message that got a server id is stored locally as well, followed
                    // by any send-state system message.
                    if (!string.IsNullOrEmpty(a_message))
                    {
                        if ((ret.Item3?.MessageId ?? 0) != 0)
                            AddMessage(IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, ret.Item3.MessageId, Client.User, a_message, a_messageFlags));
                        AddMessage(CreateSystemMessage(ret.Item3));
                    }
                }
                catch (Exception e)
                {
                    LogERROR(e);
                    throw;
                }
            }
            else
            {
                //session is MUC
                if (IsOffline)
                {
                    AddMembers(newmembers.Item1.Select(m => Tuple.Create(m, IMChatState.Unknown)).ToList(), newmembers.Item2);
                    return removed;
                }

                try
                {
                    // The server returns a state for each member and the send result of the invite
                    // message; members reported as gone are moved into removed before the rest are
                    // added.
                    var ret = await Client.WcfAddSessionMembersAsync(Id, newmembers.Item1, a_message, a_messageFlags).ContinueWithThreadPool();
                    Log.TRACE(() => $"{this} adding members {new ATUriTrace(newmembers.Item1, false)}, result={new ATUriTrace(ret.Item1.Select(x => x.Item1), ret.Item1.Select(x => (object)x.Item2), false, false)}, {ret.Item2}");
                    var filteredMembers = Client.FilterGoneMembers(newmembers.Item1, ret.Item1, newmembers.Item2, removed);
                    AddMembers(filteredMembers.Item1, filteredMembers.Item2);
                    if (filteredMembers.Item1.Count > 0)
                        UpdateState();
                    AddSystemMessageRemovedMembers(removed);
                    if (!string.IsNullOrEmpty(a_message))
                    {
                        if ((ret?.Item2.MessageId ?? 0) != 0)
                            AddMessage(IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, ret.Item2.MessageId, Client.User, a_message, a_messageFlags));
                        AddMessage(CreateSystemMessage(ret.Item2));
                    }
                }
                catch (Exception e)
                {
                    LogERROR(e);
                    throw;
                }
            }
            return removed;
        }

        /// <summary>
        /// Only one-to-one sessions are used as a source of messages.
        /// </summary>
        public void AttachRecentMessages(IMChatSession a_session)
        {
            if ((a_session == null) || a_session.IsMUC)
                return;
            AttachRecentMessages(a_session.Messages);
        }

        /// <summary>
        /// Does nothing while a forwarder is set. Under the list lock, with change notifications
        /// held back, Swap puts the given messages into the list; the id set is rebuilt from their
        /// positive ids, and the messages Swap returns are fed through HandleNewMessage without day
        /// separators, which AddMessage creates again. Messages newer than the last positive id are
        /// then loaded in the background.
        /// </summary>
        public void AttachRecentMessages(IEnumerable<IMMessage> a_messages)
        {
            if (a_messages == null)
                return;
            if (m_forwardMessages != null)
                return;
            using (m_messages.Lock(true))
            using (m_messages.SuspendChanges())
            {
                var messages = m_messages.Swap(a_messages);
                m_messageId.Clear();
                m_messages.ForEach(m => { if (m.MessageId > 0) m_messageId.Add(m.MessageId); });
                HandleNewMessage(messages.Where(m => !IsMidnightMessage(m)).ToList());
            }

            var lastMessage = a_messages.LastOrDefault(m => m.MessageId > 0);
            if (lastMessage != null)
                Task.Run(() => LoadMissingMessagesAsync(lastMessage));
        }

        /// <summary>
        /// Skips adding the notice when the last message is already the same system text, so
        /// repeated attempts leave a single line.
        /// </summary>
        public void AddSystemMessageSelfNotAllowed()
        {
            var msg = IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgSelfNotAllowedObj, IMMessageFlags.SystemMessage);
            var lastMsg = m_messages.LastOrDefault();
            if ((lastMsg != null) && (lastMsg.IsSystemMessage) && string.Equals(lastMsg.RawMessage, msg.RawMessage))
                return;
            AddMessage(msg);
        }

        /// <summary>
        /// Loads older history. a_recentDays sets a lower time bound (local midnight minus that
        /// many days, in UTC; -1 means none), and the upper bound is just before the earliest
        /// stored server message. A positive a_maxMessageCount is negated because GetMessagesAsync
        /// pages backward from the newest for negative counts. Returns what HandleNewMessage
        /// returns (negative when queued), or 0 on error.
        /// </summary>
        public async Task<int> LoadRecentMessagesAsync(int a_recentDays = -1, int? a_maxMessageCount = null, DateTime? a_recentSessionId = null)
        {
            try
            {
                // A group chat records the first valid MUC id it is given as RecentMUCSessionId,
                // which GetMessagesAsync uses while the session is offline.
                if (IsMUC && (a_recentSessionId != null) && (RecentMUCSessionId == null) && IsMUCSession(a_recentSessionId.Value))
                    RecentMUCSessionId = a_recentSessionId;

                Tuple<long?, DateTime?> first = null, last = null;
                if (a_maxMessageCount != null && a_maxMessageCount > 0)
                    a_maxMessageCount = -a_maxMessageCount;
                var firstmsg = m_messages.FirstOrDefault(m => m.MessageId > 0);
                if (firstmsg != null)
                    first = new Tuple<long?, DateTime?>(firstmsg.MessageId - 1, null);
                if (a_recentDays >= 0)
                {
                    last = new Tuple<long?, DateTime?>(null, (DateTime.Today - TimeSpan.FromDays(a_recentDays)).ToUniversalTime());
                }

                List<IMMessage> messages = null;
                // Offline or closing sessions move from Gone to Disabled and load through the
                // member history; for a one-to-one chat whose partner has no valid XMPP URI, the
                // sender of the first message from another valid user is used for the partner.
                if (IsOffline || IsClosePending)
                {
                    if (LocalState == IMChatState.Gone)
                        LocalState = IMChatState.Disabled;
                    messages = await GetMessagesAsync(last, first, a_maxMessageCount).ContinueWithThreadPool();
                    if ((messages != null) && !IsMUC)
                    {
                        var partner = m_members.FirstOrDefault(m => !m.IsSelf);
                        if ((partner != null) && !ATUri.IsUriValidAndNotEmpty(partner.User, ATUri.UriKind.XMPP, true))
                        {
                            firstmsg = messages.FirstOrDefault(m => (m.Sender.ToXMPPUser() != Client.User) && ATUri.IsUriValidAndNotEmpty(m.Sender, ATUri.UriKind.XMPP, true));
                            if ((firstmsg != null) && (partner != null))
                                partner.SetUser(firstmsg.Sender);
                        }
                    }
                }
                else
                    messages = await GetMessagesAsync(last, first, a_maxMessageCount).ContinueWithThreadPool();
                return HandleNewMessage(messages);
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            return 0;
        }

        /// <summary>
        /// Returns at once when nobody is in Starting. Otherwise it waits, up to 3 seconds by
        /// default, only for members that have endpoints and are in Starting, using an awaiter on
        /// the members' State property. After the wait or the timeout it reports the current state.
        /// </summary>
        public async Task<bool> WaitAllMembersAcceptedAsync(TimeSpan? a_timeout = null)
        {
            if (AllMembersAccepted)
                return true;
            if (a_timeout == null)
                a_timeout = TimeSpan.FromSeconds(3);
            var members = m_members.Where(m => (m.Endpoints.Count > 0) && (m.State == IMChatState.Starting)).ToList();
            if (members.Count > 0)
            {
                var wait = ATPropertyAwaiter<IMChatMemberBase>.Create(x => members.All(m => m.State != IMChatState.Starting), IMChatMemberBase.StateProperty);
                members.ForEach(m => wait.AddSource(m));
                await Task.WhenAny(wait.Task, Task.Delay(a_timeout.Value)).ContinueWithThreadPool();
            }
            return AllMembersAccepted;
        }

        /// <summary>
        /// Returns true if all members are in the final state (Active, Inactive, Paused, Disabled, Gone).
        /// This is important because adding members is blocked until all members have been accepted by their endpoint.
        /// Use <see cref="WaitAllMembersAcceptedAsync(TimeSpan?)" /> to wait for all members are allowed to add new
        /// members.
        /// </summary>
        public bool AllMembersAccepted
        {
            // A member still in Starting means its endpoint has not yet accepted.
            get { return m_members.All(m => m.State != IMChatState.Starting); }
        }

        public bool GoOnline()
        {
            return GoOnline(null);
        }

        /// <summary>
        /// Only an offline session that is not closing can go online. The matching online session
        /// is looked up by the given id, or by this session when none is given; if that is this
        /// session, the call succeeds without changes. Otherwise this session takes over its id,
        /// subject, tag, key and messages, is moved from the client's offline registry to its
        /// online one, and the other session is told in the background that it has been noticed.
        /// </summary>
        bool GoOnline(DateTime? a_sessionId)
        {
            if (!IsOffline || IsClosePending)
                return false;
            IMChatSession session = null;
            if (a_sessionId != null)
                session = Client.FindOnline(a_sessionId.Value);
            else
                session = Client.FindOnline(this);
            if (session == null)
            {
                Log.INFO("{0}: GoOnline failed, no online session found", this);
                return false;
            }
            if (session == this)
                return true;
            Task.Run(() => session.TakeNoticeAsync());
            // The id and flags change together with notifications held back, so observers do not
            // see a half-switched session.
            using (SuspendPropertyChanged())
            {
                Id = session.Id;
                IsOffline = false;
                IsNoticed = true;
            }
            Client.RemoveOfflineSession(this);
            Client.AddOrUpdateSession(this);
            Subject = session.Subject;
            UpdateTag(session.Tag);
            Key = session.Key;
            UpdateState();
            AttachRecentMessages(session);
            Log.INFO("{0}: GoOnline finished: {1}", this, session);
            return true;
        }

        /// <summary>
        /// Refuses offline, closed or closing sessions, and stops if the client does not accept the
        /// removal. The id becomes the offline id matching IsMUC so that IsMUCSession stays true
        /// for group chats, and all states become Unknown. With a_close, the old server session is
        /// closed in the background when no other local session uses it, and errors there are
        /// ignored.
        /// </summary>
        public bool GoOffline(bool a_close = false)
        {
            if (IsOffline || IsClosed || IsClosePending)
                return false;
            if (!Client.RemoveSession(this))
            {
                Log.INFO("{0}: GoOffline failed, invalid online state", this);
                return false;
            }
            IsDisconnected = false;
            var oldId = Id;
            using (SuspendPropertyChanged())
            {
                Id = IsMUC ? OfflineIdMUC : OfflineId;
                IsOffline = true;
                LocalState = SessionState = IMChatState.Unknown;
            }
            m_members.ToList().ForEach(m => m.State = IMChatState.Unknown);
            Log.INFO("{0}: GoOffline finished", this);
            Client.AddOfflineSession(this);
            if (a_close && (Client.GetActiveSessionCount(oldId) == 0))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        Log.TRACE(() => $"{this}: Calling CloseSessionAsync for {FormatSessionId(oldId)}");
                        await Client.Interface.CloseSessionAsync(oldId).ContinueWithThreadPool();
                    }
                    catch
                    { }
                });
            }
            return true;
        }

        /// <summary>
        /// Passing null removes the forwarder. Only one forwarder can be set at a time, so a second
        /// one returns false. A new forwarder first receives every stored message under the list
        /// lock, and errors during that replay are logged.
        /// </summary>
        public bool SetForwardMessages(Action<IMMessage> a_forwardMessages)
        {
            using (m_messages.Lock(true))
            {
                if (a_forwardMessages == null)
                {
                    m_forwardMessages = null;
                    return true;
                }
                if (m_forwardMessages != null)
                    return false;
                m_forwardMessages = a_forwardMessages;
                try
                {
                    m_messages.ToList().ForEach(m => a_forwardMessages(m));
                }
                catch (Exception e)
                {
                    LogERROR(e);
                }
            }
            return true;
        }

        /// <summary>
        /// Serialized with other session creation through the client's LockNewSession. An offline
        /// session that is not closing needs a real target id whose MUC flag matches its own; it
        /// first tries to take over an existing online instance and only otherwise opens the
        /// session on the server. Returns true if it went online or accepted, and false on failure,
        /// after an aborted open, or when any exception occurs.
        /// </summary>
        public async Task<bool> ConnectAsync(DateTime? a_sessionId, int a_loadRecentMessages = 0, int a_loadRecentMessagesMUC = -1, bool? a_accept = null)
        {
            bool ret = false;
            using (await Client.LockNewSession.LockAsync().ContinueWithThreadPool())
            {
                try
                {
                    if (IsOffline && !IsClosePending)
                    {
                        DateTime sessionId = a_sessionId ?? OfflineId;
                        if ((sessionId == OfflineId) || (sessionId == OfflineIdMUC))
                            return false;
                        if (IsMUC != IsMUCSession(sessionId))
                            return false;

                        if (GoOnline(a_sessionId))
                            ret = true;
                        else
                        {
                            Log.INFO(() => $"{this}: OpenSession {FormatSessionId(sessionId)}starting...");
                            var state = await Client.Interface.OpenSessionAsync(sessionId).ContinueWithThreadPool();
                            // If the session started closing while the open call ran, the freshly
                            // opened server session is disabled or closed again, following
                            // IsLocalClosePending.
                            if (IsClosePending)
                            {
                                Log.INFO(() => $"{this}: OpenSession {FormatSessionId(sessionId)} aborted");
                                if (IsLocalClosePending)
                                    await Client.Interface.SetSessionStateAsync(sessionId, IMChatState.Disabled).ContinueWithThreadPool();
                                else
                                {
                                    Log.TRACE(() => $"{this}: Calling CloseSessionAsync for {FormatSessionId(sessionId)}");
                                    await Client.Interface.CloseSessionAsync(sessionId).ContinueWithThreadPool();
                                }
                                return false;
                            }
                            Log.INFO(() => $"{this}: OpenSession {FormatSessionId(sessionId)} proceeding: sessionInfo={state}");

                            if (state != null)
                            {
                                ret = true;
                                using (SuspendPropertyChanged())
                                {
                                    Id = sessionId;
                                    IsOffline = false;
                                    IsNoticed = true;
                                }
                                Subject = state.Subject;
                                UpdateTag(state.Tag);
                                Key = state.Key;
                                Client.AddOrUpdateSession(this);
                                UpdateState();
                                if (IsMUC)
                                    a_loadRecentMessages = a_loadRecentMessagesMUC;
                                // Group chats use the MUC count. A positive count N loads the
                                // newest N messages of the last 10 days, and a negative count
                                // loads them all in pages of 50 going backward. Example: 20
                                // becomes -20, so a single page of up to 20 normally ends the
                                // load.
                                if (a_loadRecentMessages != 0)
                                {
                                    var last = new Tuple<long?, DateTime?>(null, DateTime.UtcNow - TimeSpan.FromDays(10));
                                    int? maxMessageCount = null;
                                    if (a_loadRecentMessages > 0)
                                        maxMessageCount = -a_loadRecentMessages;
                                    var messages = await GetMessagesAsync(last, null, maxMessageCount).ContinueWithThreadPool();
                                    HandleNewMessage(messages);
                                }
                            }
                        }
                    }
                    // Accepts when allowed and either a_accept is true or, when no choice is
                    // given, the session state is disabled.
                    if (IMExtensions.CanAccept(this) && ((a_accept == null) ? SessionState.IsDisabled() : a_accept.Value))
                    {
                        await AcceptAsync().ContinueWithThreadPool();
                        ret = true;
                    }
                }
                catch (Exception e)
                {
                    ret = false;
                    LogERROR(e);
                }
            }
            return ret;
        }

        public IMMessageStatus GetMessageStatus()
        {
            return Client.GetMessageStatus(Id);
        }

        #region Message Queue

        /// <summary>
        /// Returns true only when the message was inserted into m_messages. Null returns false at
        /// once; forwarded, duplicate or unplaceable messages return false after any forwarding is
        /// done.
        /// </summary>
        bool AddMessage(IMMessage a_message, long a_insertId = 0)
        {
            if (a_message == null)
                return false;
            // A resource-format system message without id containing the server-shutdown key puts
            // the session into the disconnected state before it is stored.
            if (a_message.IsSystemMessage && a_message.Flags.HasFlag(IMMessageFlags.ResourceFormat) && (a_message.MessageId == 0) && (a_message.RawMessage != null) && a_message.RawMessage.IndexOf("ids_msgServerShutdown") > -1)
                Disconnect();
            // The forwarder is read again under the lock because it can be cleared meanwhile. Ids
            // are checked and recorded under the lock, the callback runs outside it with its
            // duration traced, and the message is never stored locally.
            if (m_forwardMessages != null)
            {
                Action<IMMessage> forward = null;
                using (m_messages.Lock(true))
                {
                    forward = m_forwardMessages;
                    if ((forward != null) && (a_message.MessageId != 0))
                    {
                        if (m_messageId.Contains(a_message.MessageId))
                            return false;
                        m_messageId.Add(a_message.MessageId);
                    }
                }
                if (forward != null)
                {
                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    try
                    {
                        forward(a_message);
                    }
                    catch (Exception e)
                    {
                        LogERROR(e);
                    }
                    finally
                    {
                        watch.Stop();
                        Log.TRACE(() => $"{this}: Message {a_message.MessageId} forwarded after {watch.ElapsedMilliseconds} ms");
                    }
                    if ((a_message.MessageId != 0) && !a_message.IsSystemMessage)
                        MostRecentMemberMessage = a_message;
                    return false;
                }
            }
            using (m_messages.Lock(true))
            {
                // The first message of an empty group chat gets the load-recent placeholder in
                // front of it, unless it is message 1, which begins the history. Example: the
                // first arrival with id 5 adds the placeholder first, while one with id 1 does
                // not.
                if (IsMUC && (m_messages.Count == 0) && !string.Equals(a_message.Message, CommandMessage_LoadRecentMessages))
                {
                    if ((a_message.MessageId > 1) || (a_message.MessageId == 0))
                        AddMessage(CreateCommandMessage(CommandMessage_LoadRecentMessages));
                }
                int? idxInsert;
                // A system message without id is appended, or, with a_insertId, placed where a
                // server message with that id would go, falling back to the position of a stored
                // message with that id and finally to the end.
                if (a_message.MessageId == 0)
                {
                    //system message
                    if (a_insertId == 0)
                        idxInsert = -1;
                    else
                    {
                        idxInsert = FindInsertIndex(a_insertId, a_message.TimeStamp);
                        if (idxInsert == null)
                        {
                            var insertResCmd = m_messages.FirstOrDefault(m => m.MessageId == a_insertId);
                            if (insertResCmd != null)
                                idxInsert = m_messages.IndexOf(insertResCmd);
                            else
                                idxInsert = -1;
                        }
                    }
                }
                else
                {
                    // Server messages are checked against the id set, and FindInsertIndex returns
                    // null for an id already present in the list.
                    if (m_messageId.Contains(a_message.MessageId))
                        return false;
                    idxInsert = FindInsertIndex(a_message.MessageId, a_message.TimeStamp);
                }
                if (idxInsert != null)
                {
                    Log.TRACE(() => $"{ToString(false)}: {a_message} at index {idxInsert.Value}", ATLogEventType.Auto, a_level: ATLogLevel.DebugHigh);
                    m_messages.Insert(idxInsert.Value, a_message);
                    if (a_message.MessageId != 0)
                        m_messageId.Add(a_message.MessageId);
                    // The most recent member message moves only when a server message that is not
                    // a system message ends up last, so filling in older history does not change
                    // it.
                    if ((a_message.MessageId != 0) && !a_message.IsSystemMessage && (m_messages[m_messages.Count - 1] == a_message))
                        MostRecentMemberMessage = a_message;
                    AddMidnightMessage(idxInsert.Value, a_message);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Conditional on DEBUG, so calls to it are left out of other builds. It scans the chat
        /// list, checking that nonzero ids and timestamps each strictly increase and stopping each
        /// check at its first violation.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        void VerifyMessageOrder(IMMessage a_newMessage, int a_insertIndex)
        {
            if (Channel != IMChannels.Chat)
                return;
            long? lastMsgId = null;
            DateTime? lastTimestamp = null;
            bool timestampsOutOfOrder = false;
            bool messageIdsOutOfOrder = false;

            foreach (var m in m_messages)
            {
                if (!messageIdsOutOfOrder && (m.MessageId != 0))
                {
                    if (lastMsgId != null)
                        messageIdsOutOfOrder = lastMsgId.Value >= m.MessageId;
                    lastMsgId = m.MessageId;
                }
                if (!timestampsOutOfOrder)
                {
                    if (lastTimestamp != null)
                        timestampsOutOfOrder = lastTimestamp.Value >= m.TimeStamp;
                    lastTimestamp = m.TimeStamp;
                }
            }
        }

        /// <summary>
        /// Does nothing until initialized. The queue is copied and cleared before the replay, so
        /// the nested HandleNewMessage calls, which re-enter the same monitor on this thread, find
        /// the queue empty and add the messages directly.
        /// </summary>
        void HandleQueuedMessages()
        {
            lock (m_queuedMessages)
            {
                if (!IsInitialized)
                    return;
                var queuedMessages = m_queuedMessages.ToList();
                m_queuedMessages.Clear();
                queuedMessages.ForEach(messages => HandleNewMessage(messages));
            }
        }

        internal int HandleNewMessage(IMMessage a_message)
        {
            if (a_message == null)
                return 0;
            return HandleNewMessage(new List<IMMessage> { a_message });
        }

        /// <summary>
        /// Returns the number of messages added, minus the batch size when the batch was queued, or
        /// -1000 when the queue lock was not obtained within 4 seconds.
        /// </summary>
        internal int HandleNewMessage(List<IMMessage> a_messages)
        {
            if ((a_messages == null) || (a_messages.Count == 0))
                return 0;

            // There is a dead lock situation with HandleMemberStateChanged().
            // HandleNewMessage() tries to lock m_queuedMessages, then m_members and m_messages
            // HandleMemberStateChanged() tries to lock m_members, then m_queuedMessages
            // Because HandleNewMessage() is only one time called before IsInitialized == true and
            // HandleMemberStateChanged() can be called like every minute, we decided to ignore HandleMemberStateChanged().
            if (!Monitor.TryEnter(m_queuedMessages, 4000))
                return -1000;
            // Important! To prevent deadlocks, the lock on m_queuedMessages has to be released before any other lock.
            try
            {
                // A batch is also queued while earlier batches are still waiting, so messages are
                // never added ahead of older queued ones.
                if (!IsInitialized || (m_queuedMessages.Count > 0))
                {
                    m_queuedMessages.Add(a_messages);
                    return -a_messages.Count;
                }
            }
            finally
            {
                Monitor.Exit(m_queuedMessages);
            }

            //Browse only via last message
            SetMessageNoticed(a_messages[a_messages.Count - 1], Client.AllMessagesNoticed);
            // Only the last message of the batch is marked noticed, using the client's
            // all-messages-noticed setting, before the batch is added one message at a time.
            int cnt = 0;
            a_messages.ForEach(m =>
            {
                if (AddMessage(m))
                    cnt++;
            });
            return cnt;
        }

        /// <summary>
        /// Ignored for offline, closing or closed sessions. The counter is raised first so that a
        /// concurrent UpdateState drops its older snapshot. A one-to-one session in the
        /// auto-offline case goes offline when its partner is reported gone; otherwise states are
        /// applied under the member lock, and a state for a user who is not yet a member triggers a
        /// full UpdateState instead of a new member.
        /// </summary>
        internal void HandleMemberStateChanged(List<Tuple<ATUri, IMChatState>> a_memberStates, Dictionary<ATUri, IMChatState> a_endpointStates)
        {
            if (IsOffline || IsClosePending || IsClosed)
                return;
            Log.TRACE(() => $"{ToString(false)}: {Client.TraceMemberStates(a_memberStates, a_endpointStates)}");
            bool update = false;
            try
            {
                Interlocked.Increment(ref m_syncMemberStateChanged);
                var state = Client.ConvertMemberStates(a_memberStates, a_endpointStates);
                if (AutoOfflineAfterNoticed(state.Item1))
                {
                    var partner = Partner;
                    IMClient.MemberData partnerData;
                    if ((partner != null) && state.Item3.TryGetValue(partner.User, out partnerData) && (partnerData.State == IMChatState.Gone) && GoOffline(true))
                        return;
                }

                lock (m_members)
                {
                    LocalState = state.Item1;
                    SessionState = state.Item2;
                    Self.State = state.Item1;

                    state.Item3.ForEach(it =>
                    {
                        IMChatMemberBase data = m_members.FirstOrDefault(x => x.User == it.Key);
                        if (data != null)
                        {
                            data.State = it.Value.State;
                            data.SetEndpoint(it.Value.Endpoint, it.Value.Endpoints);
                            // A member reported gone is dropped, which RemoveMember does only in
                            // group chats, so a one-to-one partner stays in the list with state
                            // Gone.
                            if ((data.State == IMChatState.Gone) && !data.IsSelf)
                                RemoveMember(data);
                        }
                        else if (it.Value.State != IMChatState.Gone)
                            update = true;
                    });
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            if (update)
            {
                UpdateState();
                return;
            }
            Log.TRACE(() => ToString());
        }

        static bool IsMidnightMessage(IMMessage a_newMessage)
        {
            if (a_newMessage == null)
                return false;
            return a_newMessage.IsSystemMessage && string.Equals(a_newMessage.RawMessage, CommandMessage_Midnight);
        }

        /// <summary>
        /// Works only on the chat channel when the client enables separators and the message has a
        /// real timestamp; index -1 stands for the end of the list. The separator before the next
        /// message is inserted first, so the new message's index is still valid for the second
        /// check. Days are compared by DayOfYear only.
        /// </summary>
        void AddMidnightMessage(int a_newMessageIdx, IMMessage a_newMessage)
        {
            if ((Channel != IMChannels.Chat) || !Client.CommandMessage_Midnight || (a_newMessage.TimeStamp == DateTime.MinValue))
                return;
            if (a_newMessageIdx == -1)
                a_newMessageIdx = m_messages.Count - 1;
            if (m_messages.Count > (a_newMessageIdx + 1))
            {
                IMMessage nextMessage = m_messages[a_newMessageIdx + 1];
                if ((nextMessage.TimeStamp.DayOfYear != a_newMessage.TimeStamp.DayOfYear) && !IsMidnightMessage(nextMessage))
                {
                    IMMessage newMidnight = CreateCommandMessage(CommandMessage_Midnight, nextMessage.TimeStamp);
                    if (newMidnight != null)
                        m_messages.Insert(a_newMessageIdx + 1, newMidnight);
                }
            }
            if (a_newMessageIdx > 0)
            {
                IMMessage oldMessage = m_messages[a_newMessageIdx - 1];
                // A separator goes before the new message when the previous one is on another day.
                // A previous message with minimum timestamp, such as the load-recent placeholder,
                // counts only when the new message is not from today. Example: previous at 23:58
                // on day 100 and new at 00:01 on day 101 put a 00:00 separator for day 101 at the
                // new message's index.
                if ((oldMessage.TimeStamp.DayOfYear != a_newMessage.TimeStamp.DayOfYear) &&
                    ((oldMessage.TimeStamp != DateTime.MinValue) || a_newMessage.TimeStamp.DayOfYear != Client.TimeNow.DayOfYear) &&
                    !IsMidnightMessage(oldMessage))
                {
                    IMMessage newMidnight = CreateCommandMessage(CommandMessage_Midnight, a_newMessage.TimeStamp);
                    if (newMidnight != null)
                        m_messages.Insert(a_newMessageIdx, newMidnight);
                }
            }
        }

        /// <summary>
        /// Walks back from a_searchStart over system messages without id whose timestamp is not
        /// earlier than the new one, so the new message lands before them; it stops after the first
        /// server message or earlier system message. Example: in [#5, sys 10:02, sys 10:05, #7] a
        /// message #6 at 10:03 searched from index 3 gets index 2.
        /// </summary>
        int FindInsertIndexWithinSystemMessages(int a_searchStart, DateTime a_timeStamp)
        {
            if (a_searchStart <= 0)
                return 0;
            int ret = a_searchStart - 1;
            for (; ret >= 0; ret--)
            {
                IMMessage m = m_messages[ret];
                if ((m.MessageId != 0) || (m.TimeStamp < a_timeStamp))
                {
                    ret++;
                    break;
                }
                if (ret == 0)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Returns -1 to append, null when the id is already there, or the index to insert at. Ids
        /// 0 and an empty list append; an id above a last server message appends; an id below the
        /// first server message goes in front of it.
        /// </summary>
        int? FindInsertIndex(long a_messageId, DateTime a_timeStamp)
        {
            if ((m_messages.Count == 0) || (a_messageId == 0))
                return -1;
            var last = m_messages[m_messages.Count - 1];
            if ((last.MessageId != 0) && (last.MessageId < a_messageId))
                return -1;
            if (last.MessageId == a_messageId)
                return null;
            int ret = -1;
            int start = 0;

            var firstMessage = m_messages.FirstOrDefault(m => m.MessageId != 0);
            if (firstMessage != null)
            {
                if (firstMessage.MessageId > a_messageId)
                    ret = FindInsertIndexWithinSystemMessages(m_messages.IndexOf(firstMessage), a_timeStamp);
                else
                {
                    if (firstMessage.MessageId == a_messageId)
                        return null;
                    // The scan starts at the offset the id would have if ids were dense from the
                    // first server message. Example: first id 100 and new id 150 start at index
                    // 50. If that finds nothing, the scan is repeated once from index 0.
                    if ((firstMessage.MessageId > 0) && ((a_messageId - firstMessage.MessageId) < int.MaxValue))
                        start = (int)(a_messageId - firstMessage.MessageId);
                }
            }

            while (true)
            {
                if (ret == -1)
                {
                    for (int i = start; i < m_messages.Count; i++)
                    {
                        IMMessage m = m_messages[i];
                        if (m.MessageId == 0)
                            continue;
                        if (m.MessageId == a_messageId)
                            return null;
                        // The first stored server message with a larger id marks the spot, moved
                        // back over any system messages that belong after the new one.
                        if (m.MessageId >= (a_messageId + 1))
                        {
                            ret = FindInsertIndexWithinSystemMessages(i, a_timeStamp);
                            break;
                        }
                    }
                }

                //loop only one time if this is a session created on-the-fly
                if ((ret != -1) || (start <= 0))
                    break;
                start = 0;
            }

            return ret;
        }

        #endregion

        #region Intern

        /// <summary>
        /// The closed check comes before the offline check, so a closed offline session reports
        /// closed.
        /// </summary>
        internal void ThrowOffline()
        {
            if (IsClosePending)
                throw new IMException(ResX.Ids_Ex_ChatClosedObj);
            if (IsOffline)
                throw new IMException(ResX.Ids_Ex_ChatOfflineObj);
        }

        internal void ThrowDisconnected()
        {
            if (IsClosePending)
                throw new IMException(ResX.Ids_Ex_ChatClosedObj);
            if (IsDisconnected)
                throw new IMException(ResX.Ids_Ex_ChatDisconnectedObj);
        }

        internal void ThrowOfflineOrDisconnected()
        {
            if (IsClosePending)
                throw new IMException(ResX.Ids_Ex_ChatClosedObj);
            if (IsDisconnected)
                throw new IMException(ResX.Ids_Ex_ChatDisconnectedObj);
            if (IsOffline)
                throw new IMException(ResX.Ids_Ex_ChatOfflineObj);
        }

        /// <summary>
        /// Refreshes states and loads messages newer than the last stored one for an online,
        /// connected session that is not closing; errors are logged.
        /// </summary>
        internal async Task UpdateStateAsync()
        {
            try
            {
                if (IsOffline || IsClosePending || IsDisconnected)
                    return;
                UpdateState();
                await LoadMissingMessagesAsync(a_onlyNewMessages: true).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
        }

        /// <summary>
        /// Acts only on a disconnected session that is not closing, and returns true only when it
        /// reconnected. An offline one-to-one session just loads new messages through the member
        /// history. An online session is reopened (or uses the given session info); if that fails
        /// or the client is offline, a group chat is closed and a one-to-one chat goes offline and
        /// loads new messages.
        /// </summary>
        internal async Task<bool> ReconnectAsync(bool a_updateState = true, IMSessionInfo a_sessionInfo = null)
        {
            if (IsClosePending || !IsDisconnected)
                return false;
            if (IsOffline)
            {
                if (!IsMUC && Client.IsOnline)
                    await LoadMissingMessagesAsync(a_onlyNewMessages: true, a_offline: true).ContinueWithThreadPool();
                return false;
            }
            bool close = true;
            if (Client.IsOnline)
            {
                try
                {
                    Log.INFO("{0}: Reconnect starting: sessionInfo={1}", this, a_sessionInfo);
                    var state = a_sessionInfo;
                    if (state == null)
                    {
                        state = await Client.Interface.OpenSessionAsync(Id).ContinueWithThreadPool();
                        if (state == null)
                            throw new InvalidOperationException("Session could not be opened");
                    }
                    // A close requested during the reopen wins: the reopened server session is
                    // disabled or closed, following IsLocalClosePending.
                    if (IsClosePending)
                    {
                        Log.INFO("{0}: Reconnect aborted", this);
                        IsDisconnected = false;
                        if (IsLocalClosePending)
                            await Client.Interface.SetSessionStateAsync(Id, IMChatState.Disabled).ContinueWithThreadPool();
                        else
                        {
                            Log.TRACE(() => $"{this}: Calling CloseSessionAsync for {m_idTrace}");
                            await Client.Interface.CloseSessionAsync(Id).ContinueWithThreadPool();
                        }
                        return false;
                    }
                    Log.INFO("{0}: Reconnect proceeding: sessionInfo={1}", this, state);
                    IsDisconnected = false;
                    close = false;
                    Subject = state.Subject;
                    UpdateTag(state.Tag);
                    Key = state.Key;
                    if (a_updateState)
                    {
                        UpdateState();
                        await LoadMissingMessagesAsync(a_onlyNewMessages: true).ContinueWithThreadPool();
                    }
                }
                catch (Exception e)
                {
                    LogERROR(e);
                }
            }
            IsDisconnected = false;
            if (close)
            {
                if (IsMUC)
                {
                    Log.WARNING("{0}: Reconnect: MUC closing", this);
                    Close();
                }
                else
                {
                    GoOffline();
                    if (Client.IsOnline)
                        await LoadMissingMessagesAsync(a_onlyNewMessages: true, a_offline: true).ContinueWithThreadPool();
                }
            }
            return !close;
        }

        /// <summary>
        /// Picks the first id to load: after the given message; after the newest server message
        /// when a_onlyNewMessages is set; 1 for a group chat with no reference; or, for a
        /// one-to-one chat, the id after the gapless run of stored ids. Example: 5, 6, 7, 10 gives
        /// 8. With no stored ids nothing is loaded. Offline sessions load only with a_offline, and
        /// errors are logged.
        /// </summary>
        internal async Task LoadMissingMessagesAsync(IMMessage a_lastMessage = null, bool a_onlyNewMessages = false, bool a_offline = false)
        {
            try
            {
                if (((IsOffline && !a_offline)) || IsClosePending)
                    return;
                if ((a_lastMessage == null) & a_onlyNewMessages)
                    a_lastMessage = m_messages.LastOrDefault(m => m.MessageId > 0);
                long? msgId = null;
                if (a_lastMessage == null)
                {
                    if (IsMUC)
                        msgId = 1;
                    else
                    {
                        foreach (var m in m_messages)
                        {
                            if (m.MessageId > 0)
                            {
                                if ((msgId != null) && ((msgId.Value + 1) < m.MessageId))
                                    break;
                                msgId = m.MessageId;
                            }
                        }
                        if (msgId != null)
                            msgId++;
                    }
                }
                else
                    msgId = a_lastMessage.MessageId + 1;
                if (msgId != null)
                {
                    // With no upper bound, GetMessagesAsync uses pages of -50 and walks backward
                    // from the newest message down to msgId.
                    var messages = await GetMessagesAsync(new Tuple<long?, DateTime?>(msgId.Value, null), null).ContinueWithThreadPool();
                    HandleNewMessage(messages);
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
        }

        /// <summary>
        /// Local teardown only, with no server call: the session is marked closed, every member is
        /// marked Gone, group chat partners move to the removed members, and the session leaves
        /// both client registries.
        /// </summary>
        internal void Close()
        {
            Log.TRACE("{0}: Closed session", this);
            IsClosePending = true;
            IsClosed = true;
            LocalState = IMChatState.Gone;
            SessionState = IMChatState.Unknown;
            m_members.ToList().ForEach(m => m.State = IMChatState.Gone);
            if (IsMUC)
                RemoveMembers(m => !m.IsSelf);
            Client.RemoveSession(this);
            Client.RemoveOfflineSession(this);
        }

        /// <summary>
        /// Only non-self members of a group chat are removed; a member in Unknown state keeps that
        /// state instead of becoming Gone.
        /// </summary>
        internal void RemoveMember(IMChatMemberBase a_member)
        {
            if (a_member == null)
                return;
            if (IsMUC && !a_member.IsSelf)
            {
                if (a_member.State != IMChatState.Unknown)
                    a_member.State = IMChatState.Gone;
                RemoveMembers(m => (m == a_member));
            }
        }

        /// <summary>
        /// Accepts only an online one-to-one session that is not closing and a target that is a MUC
        /// id. Messages are renumbered and the id switched, and the client's registry is updated
        /// under the old id with notifications held back. The old server session is closed when no
        /// other local session uses it. A locally active session then accepts the group chat and
        /// loads its full history from id 1. The return value is IsMUC, so it stays true even when
        /// later steps fail.
        /// </summary>
        internal async Task<bool> MergeToMUCAsync(DateTime a_mucSession, Tuple<ATUri, string> a_from)
        {
            if (IsMUC || !IsMUCSession(a_mucSession) || IsOffline || IsClosePending)
                return false;

            try
            {
                IsDisconnected = false;
                Log.INFO(() => $"{this}: Merged session to MUC: Id={FormatSessionId(a_mucSession)}");
                ResetMessageIds();
                DateTime oldId = Id;
                var autoAccept = LocalState.IsActive();
                Id = a_mucSession;
                using (SuspendPropertyChanged())
                {
                    IsMUC = true;
                    Client.AddOrUpdateSession(this, oldId);
                }

                try
                {
                    //fire close only after object is replaced in Client.AddOrUpdateSession() -> suppress OnIMChatSessionClosed
                    if (Client.GetActiveSessionCount(oldId) == 0)
                    {
                        Log.TRACE(() => $"{this}: Calling CloseSessionAsync for {FormatSessionId(oldId)}");
                        await Client.Interface.CloseSessionAsync(oldId).ContinueWithThreadPool();
                    }
                }
                catch (Exception e)
                {
                    LogERROR(e);
                }

                using (m_messages.Lock(true))
                    m_messages.TryRemove(m => (m.MessageId == -2147483648L) && m.IsSystemMessage);
                try
                {
                    if (autoAccept)
                    {
                        await Client.Interface.AcceptSessionAsync(a_mucSession).ContinueWithThreadPool();
                        await LoadMissingMessagesAsync().ContinueWithThreadPool();
                    }
                    else
                        IsAccepted = false;
                }
                catch (Exception e)
                {
                    IsAccepted = false;
                    LogERROR(e);
                }
                UpdateState();
                if (Channel == IMChannels.Chat)
                    AddMessage(IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgMergedToMUCObj(IMChatMemberBase.GetDesciption(a_from, Members)), IMMessageFlags.SystemMessage), 1);
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            return IsMUC;
        }

		/// <summary>
		/// Tags are matched to members by position, and a tag is consumed for every entry,
		/// including skipped ones, so later tags stay aligned. Entries that are gone or have no
		/// valid XMPP URI are skipped, and a user who is already a member is not added twice.
		/// </summary>
		void AddMembers(IReadOnlyList<Tuple<ATUri, IMChatState>> a_members, IEnumerable<object> a_tags = null)
		{
            if (a_members == null)
                return;
		    using (var tags = a_tags?.GetEnumerator())
            {
                foreach (var it in a_members)
                {
                    var hasTag = (tags != null) && tags.MoveNext();
                    if ((it.Item2 != IMChatState.Gone) && ATUri.IsUriValidAndNotEmpty(it.Item1, ATUri.UriKind.XMPP, true))
                        m_members.TryAdd(IMChatMemberBase.Create(this, it.Item1, it.Item2, null, false, hasTag ? tags.Current : null), x => x.User == it.Item1);
                }
            }
		}

        /// <summary>
        /// Pulls the full state synchronously, with the extended call from interface version 43 on.
        /// The result is discarded if HandleMemberStateChanged ran since the counter was read.
        /// Existing members are updated; missing ones are added unless they are gone in a group
        /// chat, in which case they go to the removed members. Members the server no longer lists
        /// become Gone, and a group chat then drops them.
        /// </summary>
        void UpdateState()
        {
            try
            {
                if (IsClosePending || IsOffline || IsDisconnected)
                    return;

                int syncCntBefore = m_syncMemberStateChanged;
                var sessionState = (Client.InterfaceVersion >= 43) ? Client.Interface.GetSessionStateEx(Id) : Client.ConvertMemberStates(Client.Interface.GetSessionState(Id));
                var state = Client.ConvertMemberStates(sessionState?.Item1, sessionState?.Item2);

                Log.TRACE(() => $"{ToString(false)}: {Client.TraceMemberStates(sessionState?.Item1, sessionState?.Item2)}");

                lock (m_members)
                {
                    if (syncCntBefore != m_syncMemberStateChanged)
                    {
                        Log.INFO(() => $"{ToString(false)}: Received event MemberStateChanged -> update skipped");
                        return;
                    }

                    LocalState = state.Item1;
                    SessionState = state.Item2.Item1;
                    var self = Self;
                    self.State = state.Item1;
                    self.Nick = state.Item2.Item2;
                    self.SetUser(Client.Endpoint);

                    state.Item3.ForEach(it =>
                    {
                        IMChatMemberBase data = m_members.FirstOrDefault(x => x.User == it.Key);
                        if (data != null)
                        {
                            data.State = it.Value.State;
                            data.SetEndpoint(it.Value.Endpoint, it.Value.Endpoints);
                            //only change, on add the tags are unknown
                            if (it.Value.Nick != null)
                                data.Nick = it.Value.Nick;
                        }
                        else
                        {
                            if ((it.Value.State != IMChatState.Gone) || !IsMUC)
                            {
                                var member = IMChatMemberBase.Create(this, it.Key, it.Value.State, it.Value.Nick, false, null);
                                member.SetEndpoint(it.Value.Endpoint, it.Value.Endpoints);
                                m_members.Add(member);
                            }
                            else if (!m_removedMembers.ContainsKey(it.Key))
                            {
                                var removedMember = IMChatMemberBase.Create(this, it.Key, it.Value.State, it.Value.Nick, false, null);
                                m_removedMembers.TryAdd(it.Key, removedMember);
                            }
                        }
                    });

                    m_members.ToList().ForEach(m =>
                    {
                        if (!m.IsSelf && !state.Item3.Any(x => x.Key == m.User))
                            m.State = IMChatState.Gone;
                    });

                    if (IsMUC)
                        RemoveMembers(m => (m.State == IMChatState.Gone) && !m.IsSelf);
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            Log.TRACE(() => ToString());
        }

        /// <summary>
        /// Shifts every nonzero id except the placeholder so the newest becomes -1, which keeps the
        /// old messages in order and below the new session's ids starting at 1. Example: last id 42
        /// gives a shift of -43, so 1 becomes -42 and 42 becomes -1. Skipped for offline sessions.
        /// </summary>
        void ResetMessageIds()
        {
            if (IsOffline)
                return;
            using (m_messages.Lock(true))
            {
                var lastMsg = m_messages.LastOrDefault(m => m.MessageId != 0);
                if (lastMsg != null)
                {
                    long shift = -(lastMsg.MessageId + 1);
                    m_messages.ForEach(m => { if ((m.MessageId != 0) && (m.MessageId != -2147483648L)) m.SetMessageId(m.MessageId + shift); });
                }
                m_messageId.Clear();
            }
            MostRecentMemberMessage = null;
            m_systemMessageKeys.Clear();
        }

        /// <summary>
        /// Bounds are (id, time) pairs. An upper id of 0 or less yields nothing. Offline group
        /// chats read their recent MUC session, and one-to-one chats read the member history of a
        /// valid partner. The sign of the count sets the direction: positive pages append going
        /// forward, negative pages are put in front going backward.
        /// </summary>
        async Task<List<IMMessage>> GetMessagesAsync(Tuple<long?, DateTime?> a_firstMessage, Tuple<long?, DateTime?> a_lastMessage, int? a_maxMessageCount = null)
        {
            bool membermessages = false;
            ATUri memberuser = null;
            DateTime sessionId = Id;
            if (a_lastMessage != null)
            {
                if (a_lastMessage.Item1 != null)
                {
                    if (a_lastMessage.Item1.Value <= 0)
                        return null;
                }
            }
            if (IsMUC)
            {
                if (IsOffline)
                {
                    if (RecentMUCSessionId == null)
                        return null;
                    sessionId = RecentMUCSessionId.Value;
                }
            }
            else
            {
                membermessages = IsOffline || IsClosePending;
                var partner = m_members.FirstOrDefault(m => !m.IsSelf);
                if ((partner != null) && ATUri.IsUriValidAndNotEmpty(partner.User, ATUri.UriKind.XMPP, true))
                {
                    memberuser = partner.User;
                    membermessages = true;
                }
                else if (membermessages)
                    return null;
            }

            Log.TRACE(() => $"{this}: Message load ({FormatSessionId(sessionId)}) starting: from {a_firstMessage} to {a_lastMessage}, count={a_maxMessageCount}");
            List<IMMessage> ret = null;
            int loop = 10;
            // Without an explicit count, an open upper bound pages backward from the newest
            // message and a closed one pages forward, 50 at a time.
            int count = a_maxMessageCount ?? ((a_lastMessage == null) ? -50 : 50);
            // At most 11 pages are fetched, because the post-decrement test runs with values 10
            // down to 0. Paging also stops when the returned flag is set, a page is empty, an
            // explicit count is reached, a page has no positive id, or a call throws, in which
            // case what was loaded so far is returned.
            while (loop-- >= 0)
            {
                Tuple<List<IMMessage>, bool> loadMessages = null;
                try
                {
                    if (membermessages)
                        loadMessages = await Client.Interface.GetMemberMessagesAsync(memberuser, a_firstMessage, a_lastMessage, count).ContinueWithThreadPool();
                    else
                        loadMessages = await Client.Interface.GetMessagesAsync(sessionId, a_firstMessage, a_lastMessage, count).ContinueWithThreadPool();
                    if (loadMessages.Item1 != null)
                        loadMessages.Item1.Sort(IMMessage.CompareById);
                }
                catch (Exception e)
                {
                    LogERROR(e);
                    break;
                }

                if (ret == null)
                    ret = loadMessages.Item1;
                else if (count > 0)
                    ret.AddRange(loadMessages.Item1);
                else
                    ret.InsertRange(0, loadMessages.Item1);
                if (loadMessages.Item2 || (loadMessages.Item1 == null) || (loadMessages.Item1.Count == 0))
                    break;
                if (count > 0)
                {
                    if ((ret != null) && (a_maxMessageCount != null) && (ret.Count >= count))
                        break;
                    var lastMsg = loadMessages.Item1.LastOrDefault(x => x.MessageId > 0);
                    if (lastMsg == null)
                        break;
                    a_firstMessage = new Tuple<long?, DateTime?>(lastMsg.MessageId + 1, null);
                }
                else
                {
                    if ((ret != null) && (a_maxMessageCount != null) && (ret.Count >= -count))
                        break;
                    var firstMsg = loadMessages.Item1.FirstOrDefault(x => x.MessageId > 0);
                    if (firstMsg == null)
                        break;
                    a_lastMessage = new Tuple<long?, DateTime?>(firstMsg.MessageId - 1, null);
                }
            }
            // Timestamps are converted to the client's time zone only after all pages are
            // collected.
            if (ret != null)
                ret.ForEach(m => m.TimeStampToLocalTime(Client.LocalTimeZone));
            Log.TRACE(() => $"{this}: Message load finished: {ret?.Count ?? 0} messages: {(ret != null ? string.Join(",", ret.Select(x => x.MessageId)) : string.Empty)}");
            return ret;
        }

        /// <summary>
        /// Skipped for offline, non-chat, disabled, gone, closing or closed sessions, so the client
        /// tracks notice only for live chats.
        /// </summary>
        void SetMessageNoticed(IMMessage a_message, bool a_noticed, bool a_reported = false)
        {
            if (IsOffline || (Channel != IMChannels.Chat) || LocalState.IsDisabledOrGone() || IsClosePending || IsClosed)
                return;
            Client.SetMessageNoticed(Id, a_message, a_noticed, a_reported);
        }

        /// <summary>
        /// The caller's member, file and line are passed on, so the log entry points to the method
        /// that caught the exception rather than to this helper.
        /// </summary>
        void LogERROR(Exception ex, [System.Runtime.CompilerServices.CallerMemberName]string a_memberName = "", [System.Runtime.CompilerServices.CallerFilePath]string a_filePath = "", [System.Runtime.CompilerServices.CallerLineNumber]int a_lineNumber = 0)
        {
            Log.ERROR("{0}: {1}", new object[] { this, ex }, a_memberName: a_memberName, a_filePath: a_filePath, a_lineNumber: a_lineNumber);
        }

        #endregion

        #region System Message

        /// <summary>
        /// Writes a warning listing the rejected URIs for chat sessions; it does not add a message
        /// to the list.
        /// </summary>
        void AddSystemMessageRemovedMembers(IReadOnlyList<Tuple<ATUri, object>> a_removedMembers, [System.Runtime.CompilerServices.CallerMemberName]string a_memberName = "", [System.Runtime.CompilerServices.CallerFilePath]string a_filePath = "", [System.Runtime.CompilerServices.CallerLineNumber]int a_lineNumber = 0)
        {
            if ((a_removedMembers == null) || (a_removedMembers.Count == 0) || Channel != IMChannels.Chat)
                return;
            Log.WARNING("{0}: Removed members: {1}", new object[] { this, new ATUriTrace(a_removedMembers.Select(x => x.Item1), false) }, a_memberName: a_memberName, a_filePath: a_filePath, a_lineNumber: a_lineNumber);
        }

        /// <summary>
        /// An offline session started locally counts as outgoing, with the local user as creator,
        /// and a one-to-one chat gets the load-recent placeholder.
        /// </summary>
        internal void InitOffline(IReadOnlyList<Tuple<ATUri, object>> a_removedMembers)
        {
            if (!IsOffline)
                return;
            IsOutgoing = true;
            Self.IsCreator = true;
            if (!IsMUC)
                AddMessage(CreateCommandMessage(CommandMessage_LoadRecentMessages));
            AddSystemMessageRemovedMembers(a_removedMembers);
        }

        /// <summary>
        /// Order matters: placeholder, first message, rejected-member warning, send-state message
        /// and notice come first, then messages after the first one, then recent history for group
        /// chats. IsInitialized is set and the queue drained after the try blocks, so queued
        /// messages are replayed even when loading failed.
        /// </summary>
        internal async Task InitOutgoing(IMMessage a_message, IMSendMessageInfo a_state, IReadOnlyList<Tuple<ATUri, object>> a_removedMembers)
        {
            if (IsOffline)
                return;
            IsOutgoing = true;
            IsNoticed = true;
            Self.IsCreator = true;
            try
            {
                if (!IsMUC)
                    AddMessage(CreateCommandMessage(CommandMessage_LoadRecentMessages));
                AddMessage(a_message);
                AddSystemMessageRemovedMembers(a_removedMembers);
                AddMessage(CreateSystemMessage(a_state));
                SetMessageNoticed(a_message, true, true);
                if (a_message != null)
                {
                    try
                    {
                        var messages = await GetMessagesAsync(new Tuple<long?, DateTime?>(a_message.MessageId + 1, null), null).ContinueWithThreadPool();
                        HandleNewMessage(messages);
                    }
                    catch (Exception e)
                    {
                        LogERROR(e);
                    }
                }
                try
                {
                    if (IsMUC)
                        await LoadRecentMessagesAsync().ContinueWithThreadPool();
                }
                catch (Exception e)
                {
                    LogERROR(e);
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            IsInitialized = true;
            HandleQueuedMessages();
        }

        /// <summary>
        /// Combines the member count with the members' own hash codes, giving the value
        /// CanAddSystemMessage compares.
        /// </summary>
        int CreateMemberHash()
        {
            return ATCSServices.CombineHashCodes(m_members.Count, ATCSServices.CombineHashCodes(m_members));
        }

        /// <summary>
        /// Stores the current member hash under the key and returns false when it equals the stored
        /// one. Example: two failures with unchanged members show the warning once; after a member
        /// joins it is shown again.
        /// </summary>
        bool CanAddSystemMessage(int a_messageKey)
        {
            int id = CreateMemberHash();
            var ret = true;
            m_systemMessageKeys.AddOrUpdate(a_messageKey, id, (int k, int oldId) =>
            {
                if (oldId == id)
                    ret = false;
                return id;
            });
            return ret;
        }

        /// <summary>
        /// Returns null for non-chat sessions and for states without a message. A successful send
        /// clears the suppression keys, so the next delivery problem is reported even if the
        /// members did not change.
        /// </summary>
        internal IMMessage CreateSystemMessage(IMSendMessageInfo a_state)
        {
            if ((a_state == null) || (Channel != IMChannels.Chat))
                return null;
            switch (a_state.State)
            {
                case IMMessageState.Sent:
                    m_systemMessageKeys.Clear();
                    break;
                case IMMessageState.Failed_Exception:
                    if (IsMUC)
                    {
                        if (a_state.HasErrorDescription)
                            return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgSendFailedReasonMUCObj(a_state.ErrorDescription), IMMessageFlags.SystemMessage);
                        return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgSendFailedMUCObj, IMMessageFlags.SystemMessage);
                    }
                    if (a_state.HasErrorDescription)
                        return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgSendFailedReasonObj(a_state.ErrorDescription), IMMessageFlags.SystemMessage);
                    return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgSendFailedObj, IMMessageFlags.SystemMessage);
                case IMMessageState.Failed_SomeMembersNotReachable:
                    if (!CanAddSystemMessage(1))
                        return null;
                    return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgNotReachableMUCObj, IMMessageFlags.SystemMessage);
                case IMMessageState.Failed_MembersNotRegistered:
                    if (!CanAddSystemMessage(2))
                        return null;
                    if (IsMUC)
                    {
                        if (Members.Count <= 1)
                            return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgNoMembersObj, IMMessageFlags.SystemMessage);
                        return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgNotRegisteredMUCObj, IMMessageFlags.SystemMessage);
                    }
                    return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, ResX.Ids_MsgNotRegisteredObj, IMMessageFlags.SystemMessage);
            }
            return null;
        }

        /// <summary>
        /// Returns null on non-chat channels and when the client disables the command. The
        /// load-recent placeholder has id -2147483648 and the minimum timestamp, so it sorts first
        /// and ResetMessageIds leaves it alone; an offline group chat gets one only when it knows
        /// its recent MUC session. A separator is dated at local midnight of the given day.
        /// </summary>
        IMMessage CreateCommandMessage(string a_cmd, DateTime? a_localTimeStamp = null)
        {
            if (Channel != IMChannels.Chat)
                return null;
            if (a_cmd == CommandMessage_LoadRecentMessages)
            {
                if (!Client.CommandMessage_LoadRecentMessages)
                    return null;
                if (IsMUC && IsOffline)
                {
                    if (RecentMUCSessionId == null)
                        return null;
                }
                return IMMessage.Create(-2147483648, null, CommandMessage_LoadRecentMessages, DateTime.MinValue, IMMessageFlags.SystemMessage);
            }
            if (a_cmd == CommandMessage_Midnight)
            {
                if (!Client.CommandMessage_Midnight || (a_localTimeStamp == null))
                    return null;
                return IMMessage.Create(0, null, CommandMessage_Midnight, new DateTime(a_localTimeStamp.Value.Year, a_localTimeStamp.Value.Month, a_localTimeStamp.Value.Day, 0, 0, 0, DateTimeKind.Local), IMMessageFlags.SystemMessage);
            }
            return IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, null, a_cmd, IMMessageFlags.SystemMessage);
        }

        /// <summary>
        /// On the chat channel without a message, builds an invite notice naming the inviter,
        /// unless the inviter is the local user; a given message is returned unchanged.
        /// </summary>
        internal IMMessage GetInviteMessage(Tuple<ATUri, string> a_from, IMMessage a_message)
        {
            if (Channel == IMChannels.Chat && (a_message == null))
            {
                ATUri from = null;
                if (a_from != null)
                {
                    from = a_from.Item1;
                    if (from != null && from.ToXMPPUser().Equals(Self?.User))
                        return null;
                }
                a_message = IMMessage.CreateWithLocalTimeStamp(Client.LocalTimeZone, 0, from, ResX.Ids_MsgInviteObj(IMChatMemberBase.GetDesciption(a_from, m_members)), IMMessageFlags.SystemMessage);
            }
            return a_message;
        }

        /// <summary>
        /// The inviter is marked as creator and gets its nick, and an inviter who is the local user
        /// makes the session outgoing. A group chat loads its history from id 1; a one-to-one chat
        /// pages back through the last 10 days. The invite notice is added last, and the session is
        /// then initialized and its queue drained, even after errors.
        /// </summary>
        internal async Task InitIncoming(Tuple<ATUri, string> a_from, IMMessage a_message)
        {
            if (IsOffline)
                return;
            IsOutgoing = false;
            try
            {
                try
                {
                    if (a_from != null)
                    {
                        lock (m_members)
                        {
                            ATUri user = a_from.Item1.ToXMPPUser();
                            IMChatMemberBase member = m_members.FirstOrDefault(x => x.User == user);
                            if (member != null)
                            {
                                member.Nick = a_from.Item2;
                                member.IsCreator = true;
                                if (member.IsSelf)
                                    IsOutgoing = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogERROR(e);
                }
                if (!IsMUC)
                    AddMessage(CreateCommandMessage(CommandMessage_LoadRecentMessages));
                if (IsMUC)
                {
                    try
                    {
                        var messages = await GetMessagesAsync(new Tuple<long?, DateTime?>(1, null), null).ContinueWithThreadPool();
                        HandleNewMessage(messages);
                    }
                    catch (Exception e)
                    {
                        LogERROR(e);
                    }
                }
                else
                {
                    try
                    {
                        // firstId is the invite message's id, or the maximum when there is none,
                        // so any page qualifies for trimming.
                        long firstId = (a_message != null) ? a_message.MessageId : long.MaxValue;
                        var range = new Tuple<long?, DateTime?>(null, DateTime.UtcNow - TimeSpan.FromDays(10));
                        Tuple<long?, DateTime?> endRange = null;
                        while (true)
                        {
                            var messages = await GetMessagesAsync(range, endRange, -10).ContinueWithThreadPool();
                            if ((messages == null) || (messages.Count == 0))
                                break;
                            var last = messages.LastOrDefault(m => m.Sender == Client.User);
                            // When a page contains a message of the local user and reaches back to
                            // firstId, everything up to and including that user's latest message
                            // is dropped and paging stops. Paging also ends at message 1 or on a
                            // page shorter than 10; otherwise the next page ends before the
                            // current first id.
                            bool removeRange = (last != null) && (messages[0].MessageId <= firstId);
                            if (removeRange)
                            {
                                messages.RemoveRange(0, messages.IndexOf(last) + 1);
                                if (messages.Count == 0)
                                    break;
                            }
                            HandleNewMessage(messages);
                            if (removeRange || (messages[0].MessageId == 1) || (messages.Count < 10))
                                break;
                            endRange = new Tuple<long?, DateTime?>(messages[0].MessageId - 1, null);
                        }
                    }
                    catch (Exception e)
                    {
                        LogERROR(e);
                    }
                }
                AddMessage(GetInviteMessage(a_from, a_message));
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
            IsInitialized = true;
            HandleQueuedMessages();
        }

        /// <summary>
        /// Marks the session disconnected once and sets every partner, but not the local member, to
        /// Disabled; offline and closing sessions are ignored.
        /// </summary>
        internal void Disconnect()
        {
            if (IsOffline || IsDisconnected || IsClosePending)
                return;
            IsDisconnected = true;
            try
            {
                Log.INFO("{0}: Disconnecting...", this);
                m_members.ToList().ForEach(m =>
                {
                    if (!m.IsSelf)
                        m.State = IMChatState.Disabled;
                });
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
        }

        /// <summary>
        /// async void, so all failures are caught here. Composing longer than ComposingTimeout
        /// becomes Paused, and Active or Paused longer than ActiveTimeout becomes Inactive. After a
        /// successful change the earlier change time is restored, so the next timeout counts from
        /// the user's last real action: composing since 10:00 that pauses at 10:00:30 keeps 10:00.
        /// </summary>
        internal async void OnTimer()
        {
            if (IsClosePending || IsOffline || Channel != IMChannels.Chat || IsDisconnected)
                return;
            var lastChange = m_lastLocalStateChange;
            var prevSet = DateTime.FromBinary(m_lastLocalStateChange);
            try
            {
                switch (LocalState)
                {
                    case IMChatState.Composing:
                        if ((prevSet + Client.Config.ComposingTimeout) < Client.TimeNow)
                        {
                            var state = await Client.Interface.SetSessionStateAsync(Id, IMChatState.Paused).ContinueWithThreadPool();
                            if (CheckAndUpdateSessionAndLocalState(state))
                            {
                                m_lastLocalStateChange = lastChange;
                                return;
                            }
                        }
                        break;
                    case IMChatState.Active:
                    case IMChatState.Paused:
                        if ((prevSet + Client.Config.ActiveTimeout) < Client.TimeNow)
                        {
                            var state = await Client.Interface.SetSessionStateAsync(Id, IMChatState.Inactive).ContinueWithThreadPool();
                            if (CheckAndUpdateSessionAndLocalState(state))
                                m_lastLocalStateChange = lastChange;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                LogERROR(e);
            }
        }

        /// <summary>
        /// The server's answer is applied only if the session is still online, connected and not
        /// closing after the await; true tells the caller it was applied.
        /// </summary>
        bool CheckAndUpdateSessionAndLocalState(IMChatState a_state)
        {
            if (IsClosePending || IsOffline || IsDisconnected)
                return false;
            SessionState = LocalState = a_state;
            return true;
        }

        #endregion

        #region Debug

        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// First line: instance and session id, channel, the m/a/c/o/d flags (MUC, accepted,
        /// closed, offline, disconnected), both states, member count and key; with a_withMembers,
        /// one line per member follows.
        /// </summary>
        public string ToString(bool a_withMembers)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"IMChatSession({InstanceId}-{m_idTrace}, {Channel}, {ATCSServices.TraceFlags(Tuple.Create('m', IsMUC), Tuple.Create('a', IsAccepted), Tuple.Create('c', IsClosed), Tuple.Create('o', IsOffline), Tuple.Create('d', IsDisconnected))}): LocalState={LocalState}, SessionState={SessionState}, Members={m_members.Count}, Key={Key}");
            if (a_withMembers)
                m_members.ForEach(m => sb.AppendLine(m.ToString()));
            return sb.ToString();
        }

        #endregion

        #region Static

        /// <summary>
        /// The last digit of the millisecond marks a group chat when it is 7 to 9. Example: 127 ms
        /// is a MUC, 123 ms is not, and the offline MUC id at 7 ms is one.
        /// </summary>
        public static bool IsMUCSession(DateTime a_sessionId)
        {
            return ((a_sessionId.Millisecond % 10) >= 7);
        }

        public static bool IsOfflineSession(DateTime a_sessionId)
        {
            return (a_sessionId == OfflineId) || (a_sessionId == OfflineIdMUC);
        }

        /// <summary>
        /// Null returns a_default, the offline ids become OFFLINE or MOFFLINE, and group chat ids
        /// get an M prefix. Example: a MUC id at 14:07:09.127 on 5 March gives M3.5-14:07:09.127.
        /// </summary>
        public static string FormatSessionId(DateTime? a_sessionId, string a_default = null)
        {
            if (a_sessionId == null)
                return a_default;
            if (IsOfflineSession(a_sessionId.Value))
            {
                if (!IsMUCSession(a_sessionId.Value))
                    return "OFFLINE";
                return "MOFFLINE";
            }
            if (!IsMUCSession(a_sessionId.Value))
                return a_sessionId.Value.ToString(SessionIdFormatString);
            return 'M' + a_sessionId.Value.ToString(SessionIdFormatString);
        }

        #endregion

        #region IMChatSessionExtensions

        /// <summary>
        /// Created in the constructor with this session as owner.
        /// </summary>
        public IExtensionCollection<IMChatSession> Extensions { get; private set; }

        #endregion
		
    }
}
