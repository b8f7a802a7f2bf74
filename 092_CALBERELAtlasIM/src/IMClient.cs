/*
 * Registers this endpoint with the IM server through a contract wrapper, keeps the local chat
 * session instances (an online list and an offline list) and routes each server callback to every
 * instance with the matching session id. RegisterAsync stores its arguments, so when the wrapper
 * reports a reconnect the client registers again with the same values and its previous endpoint,
 * then reconnects every online session; a disconnect marks the client offline and disconnects
 * them. A one-second timer, started by the first registration, ticks every online session. The
 * online list and the set of sessions closed by the user only share one lock, the message status
 * map has its own, and outgoing and incoming session creation are serialized by LockNewSession so
 * that a server notice for a session created here is seen as already known.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;
using Unity;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Client of the IM module: registers the endpoint, holds the local chat sessions (online and offline)
    /// and hands the server callbacks on to them.
    /// Several local session instances may share one session id.
    /// </summary>
    public sealed class IMClient : ATPropertyChangedBase, IIMClientCallbackContract, IDisposable
    {
        public readonly static ATPropertyInfo ChannelsProperty = ATPropertyInfo.Create<IMClient>(c => c.Channels, true, false);
        public readonly static ATPropertyInfo ClientStateChatProperty = ATPropertyInfo.Create<IMClient>(c => c.ClientStateChat, true, false);

        readonly IATLog Log;
        readonly IUnityContainer m_unity;
        readonly ATContractWrapper<IIMClientContract, IIMClientCallbackContract> m_service;
        /// <summary>
        /// Online session instances; several may carry the same session id. lock(m_sessions) guards
        /// this list and also m_closedByUserOnly.
        /// </summary>
        readonly List<IMChatSession> m_sessions = new List<IMChatSession>();
        /// <summary>
        /// Offline sessions made by CreateOfflineSession; guarded by their own lock, separate from
        /// the online list.
        /// </summary>
        readonly List<IMChatSession> m_offlineSessions = new List<IMChatSession>();
        /// <summary>Incoming sessions whose handler cleared AutoClose: a close by the partner leaves them open.</summary>
        readonly HashSet<IMChatSession> m_closedByUserOnly = new HashSet<IMChatSession>();
        /// <summary>
        /// Status of the most recent message per session id, guarded by lock(m_messageStatus);
        /// moved to the new key when a session instance changes its id.
        /// </summary>
        readonly Dictionary<DateTime, IMMessageStatus> m_messageStatus = new Dictionary<DateTime, IMMessageStatus>();
        /// <summary>
        /// Created by the first successful registration and kept across reconnects; disposed in
        /// Dispose.
        /// </summary>
        Timer m_timer;
        /// <summary>
        /// Set only after Register has finished every server call; until then a reconnect of the
        /// wrapper does not register anything.
        /// </summary>
        bool m_registered;
        /// <summary>
        /// Registration arguments kept so that a reconnect can repeat the registration with the
        /// same values.
        /// </summary>
        ATUri m_registerUser;
        string m_registerNick;
        IMState m_registerState;
        IMChannels m_registerChannels;
        int m_registerPriority;

        /// <param name="a_channels">Channels registered again after a reconnect until <see cref="RegisterAsync"/> or <see cref="SetChannels"/> name others.</param>
        public IMClient(IUnityContainer a_unity, IATLog a_log, TimeZoneInfo a_localTimeZone, IMChannels a_channels)
        {
            // The container is needed both for the contract wrapper and for the file transfer
            // check at registration; the log may be null, as every use goes through Log?.
            m_unity = a_unity ?? throw new ArgumentNullException(nameof(a_unity));
            Log = a_log;
            // A null time zone falls back to the machine's local zone, as GetTimeNow does.
            LocalTimeZone = a_localTimeZone ?? TimeZoneInfo.Local;
            m_registerChannels = a_channels;
            Config = new IMClientConfig();
            // The wrapper gets this instance as its callback target, so server notices arrive on
            // the explicit IIMClientCallbackContract members below; its connect and disconnect
            // events drive re-registration and session disconnects.
            m_service = ATContractWrapper<IIMClientContract, IIMClientCallbackContract>.Create(a_unity, this);
            m_service.OnConnected += OnServiceConnected;
            m_service.OnDisconnected += OnServiceDisconnected;
        }

        #region Properties

        public IIMClientContract Interface => m_service.Interface;

        public int InterfaceVersion => (int)m_service.ClientVersion;

        public TimeZoneInfo LocalTimeZone { get; private set; }

        /// <summary>
        /// Computed on each read by converting the current UTC time into LocalTimeZone.
        /// </summary>
        public DateTime TimeNow => GetTimeNow(LocalTimeZone);

        /// <summary>Local endpoint (user with resource) as registered at the server.</summary>
        public ATUri Endpoint { get; private set; } = ATUri.Empty;

        public ATUri User { get; private set; } = ATUri.Empty;

        public bool IsOnline { get; private set; }

        public IMClientConfig Config { get; private set; }

        /// <summary>
        /// The FileTransfer flag is only added by Register, when an IATClientDataTransferManager is
        /// registered in the container.
        /// </summary>
        public bool AttachmentsSupported => Config.Caps.HasFlag(IMCaps.FileTransfer);

        public bool ChannelTypedChatMembers { get; set; }

        /// <summary>Report noticed messages to the server (<see cref="IMMessageState.Noticed"/>).</summary>
        public bool MessageStatusNoticedUpdate { get; set; }

        public bool CommandMessage_LoadRecentMessages { get; set; }

        public bool CommandMessage_Midnight { get; set; }

        /// <summary>New messages count as noticed (the user is active).</summary>
        public bool AllMessagesNoticed { get; set; }

        public bool AutoOfflineAfterNoticed { get; set; }

        public bool AutoMergeToMUC { get; set; } = true;

        /// <summary>
        /// Held around the server call and list update of CreateSessionAsync and around the lookup,
        /// merge and creation in HandleNewSessionAsync.
        /// </summary>
        internal ATAsyncLock LockNewSession { get; } = new ATAsyncLock();

        [ATSupportPropertyChanged(true)]
        public IMChannels Channels
        {
            get { return AutoGet<IMChannels>(); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Client state of the chat sessions, by session id: state, endpoints of the local user, partner.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyDictionary<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>> ClientStateChat
        {
            get { return AutoGet<IReadOnlyDictionary<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>>(); }
            private set { AutoSet(value); }
        }

        public event EventHandler<IMNewChatSessionEventArgs> OnNewChatSession;

        public event EventHandler<IMAlertChatSessionEventArgs> OnAlertChatSession;

        public event EventHandler<IMStatusChangedEventArgs> OnStatusChanged;

        public static DateTime GetTimeNow(TimeZoneInfo a_localTimeZone)
        {
            // A null zone is treated as the local zone.
            return ATCSServices.ConvertTimeFromUtc(DateTime.UtcNow, a_localTimeZone ?? TimeZoneInfo.Local);
        }

        #endregion

        #region Registration

        /// <summary>
        /// The arguments are stored before the call so a later reconnect repeats them; the server
        /// calls run on the thread pool and their exceptions surface through the returned task.
        /// </summary>
        public Task RegisterAsync(ATUri a_user, string a_nick, IMState a_state, IMChannels a_channels, int a_priority)
        {
            m_registerUser = a_user;
            m_registerNick = a_nick;
            m_registerState = a_state;
            m_registerChannels = a_channels;
            m_registerPriority = a_priority;
            return Task.Run(() => Register(null));
        }

        /// <summary>
        /// A null a_reconnectEndpoint makes a fresh registration; a non-null one passes the
        /// previous endpoint to the server on reconnect.
        /// </summary>
        void Register(ATUri a_reconnectEndpoint)
        {
            // Item1 of the result is the registered endpoint and Item2 the channels the server
            // granted, which may differ from the requested ones.
            var ret = (a_reconnectEndpoint == null)
                ? Interface.Register(m_registerUser, m_registerNick, m_registerState, m_registerChannels, m_registerPriority)
                : Interface.Register(m_registerUser, m_registerNick, m_registerState, m_registerChannels, m_registerPriority, a_reconnectEndpoint);
            // Endpoint and User are set first because UpdateClientStateChat and the member
            // conversions compare against them.
            Endpoint = ret.Item1;
            User = ret.Item1.ToXMPPUser();
            // File transfer needs the data transfer channel of the connection.
            Config = IMClientConfig.Update(Interface.GetClientConfig(), m_unity.IsRegistered<IATClientDataTransferManager>() ? IMCaps.FileTransfer : IMCaps.Empty);
            // If any server call here throws, m_registered and IsOnline keep their previous values
            // and the timer is not created.
            Interface.EnableSessionEvents();
            if (ret.Item2.HasFlag(IMChannels.Chat))
                UpdateClientStateChat(Interface.EnableOnClientStateChanged(IMChannels.Chat), true);
            m_registered = true;
            IsOnline = true;
            Channels = ret.Item2;
            if (m_timer == null)
                m_timer = new Timer(_ => GetSessions(s => true).ForEach(s => s.OnTimer()), null, 1000, 1000);
            Log?.INFO(() => $"IMClient registered: {Endpoint}, {Channels}");
        }

        /// <summary>
        /// The new channels are stored for reconnects before the server call, so they stay stored
        /// even if the call throws; Channels takes the server's answer.
        /// </summary>
        public void SetChannels(IMChannels a_channels)
        {
            m_registerChannels = a_channels;
            Channels = Interface.SetChannels(Endpoint, a_channels);
        }

        /// <summary>
        /// Raised on each (re)connect of the wrapper; before the first registration it does
        /// nothing.
        /// </summary>
        void OnServiceConnected(object sender, ATEventArg<bool> e)
        {
            if (!m_registered)
                return;
            // Runs on the thread pool: re-registers with the old endpoint, then starts a reconnect
            // on each online session; the reconnect tasks are not awaited and any exception is
            // only logged.
            Task.Run(() =>
            {
                try
                {
                    Register(Endpoint);
                    GetSessions(s => true).ForEach(s => s.ReconnectAsync());
                }
                catch (Exception ex)
                {
                    Log?.ERROR(ex);
                }
            });
        }

        /// <summary>
        /// Sessions stay in the online list and are only disconnected, so OnServiceConnected can
        /// reconnect them later.
        /// </summary>
        void OnServiceDisconnected(object sender, ATEventArg<string> e)
        {
            IsOnline = false;
            GetSessions(s => true).ForEach(s => s.Disconnect());
        }

        /// <summary>
        /// The timer is stopped and the event handlers removed first, so no tick or re-registration
        /// runs while disposing; Unregister is sent only when registered and connected, and its
        /// failure is logged, not thrown.
        /// </summary>
        public void Dispose()
        {
            m_timer?.Dispose();
            m_service.OnConnected -= OnServiceConnected;
            m_service.OnDisconnected -= OnServiceDisconnected;
            if (m_registered && m_service.IsConnected)
            {
                try
                {
                    Interface.Unregister();
                }
                catch (Exception e)
                {
                    Log?.ERROR(e);
                }
            }
            m_registered = false;
            IsOnline = false;
            m_service.Dispose();
        }

        #endregion

        #region Sessions

        /// <summary>
        /// Returns a copy taken under the lock, so callers can call into sessions, which may add or
        /// remove sessions, without holding it.
        /// </summary>
        List<IMChatSession> GetSessions(Func<IMChatSession, bool> a_predicate)
        {
            lock (m_sessions)
                return m_sessions.Where(a_predicate).ToList();
        }

        /// <summary>
        /// Session state for a session id: session info, state of the local user, is MUC, channel; null if the server knows no such session.
        /// </summary>
        public Tuple<IMSessionInfo, IMChatState, bool, IMChannels> GetSessionState(DateTime a_sessionId)
        {
            // When the server has no info, null is returned without asking for the state.
            var info = Interface.GetSessionInfo(a_sessionId);
            if (info == null)
                return null;
            var states = Interface.GetSessionState(a_sessionId);
            Tuple<IMChatState, string> state = null;
            // The local user's entry is looked up by the user part (User), not by the endpoint; no
            // entry gives IMChatState.Unknown.
            states?.TryGetValue(User, out state);
            return Tuple.Create(info, state?.Item1 ?? IMChatState.Unknown, IMChatSession.IsMUCSession(a_sessionId), info.Channel);
        }

        /// <summary>
        /// Makes a session without any server call: a null member list is treated as empty, the id
        /// is the placeholder OfflineIdMUC or OfflineId, and every kept member starts as Unknown.
        /// </summary>
        public Tuple<IMChatSession, List<Tuple<ATUri, object>>> CreateOfflineSession(IEnumerable<ATUri> a_members, IMChannels a_channel, bool a_isMUC, IEnumerable<object> a_memberTags, object a_sessionTag, string a_sessionKey = null)
        {
            var removed = new List<Tuple<ATUri, object>>();
            var members = FilterMembers(a_members ?? new ATUri[0], a_memberTags, removed, true);
            var session = new IMChatSession(Log, this, a_isMUC ? IMChatSession.OfflineIdMUC : IMChatSession.OfflineId, a_channel, null, IMChatState.Unknown,
                members.Item1.Select(m => Tuple.Create(m, IMChatState.Unknown)).ToList(), members.Item2, a_sessionTag, a_sessionKey);
            // The dropped members with their tags are passed to InitOffline and also returned to
            // the caller.
            session.InitOffline(removed);
            AddOfflineSession(session);
            return Tuple.Create(session, removed);
        }

        /// <param name="a_messageOrAttachments">string, <see cref="ATResourceString"/>, <see cref="IExtensibleDataObject"/>, <see cref="IMAttachment"/> or attachments; null for none.</param>
        public async Task<Tuple<IMChatSession, List<Tuple<ATUri, object>>>> CreateSessionAsync(IEnumerable<ATUri> a_members, object a_messageOrAttachments, IMMessageFlags? a_messageFlags, string a_subject, IMChannels a_channel, IMSessionFlags a_sessionFlags, List<DateTime> a_mergeToMUC, TimeSpan? a_sessionTimeout, IEnumerable<object> a_memberTags, object a_sessionTag, string a_sessionKey = null, string a_messageKey = null)
        {
            // Format flags given by the caller are cleared and set again from the payload type; a
            // string sent with BinaryFormat in a_messageFlags goes out as plain text.
            IMMessageFlags flags = (a_messageFlags ?? IMMessageFlags.Empty) & ~IMMessageFlags.MessageFormats;
            string message = null;
            IMAttachment[] attachments = null;
            // Case order matters: a single IMAttachment is tested before a sequence of them, and
            // an object that is both an attachment and an IExtensibleDataObject is sent as an
            // attachment.
            switch (a_messageOrAttachments)
            {
                case null:
                    break;
                case string text:
                    message = text;
                    break;
                case ATResourceString resource:
                    message = IMMessage.CreateResourceMessage(resource);
                    flags |= IMMessageFlags.ResourceFormat;
                    break;
                case IMAttachment attachment:
                    attachments = new[] { attachment };
                    break;
                case IEnumerable<IMAttachment> list:
                    attachments = list.ToArray();
                    break;
                case IExtensibleDataObject data:
                    message = IMMessage.CreateBinaryMessage(data);
                    flags |= IMMessageFlags.BinaryFormat;
                    break;
                default:
                    throw new ArgumentException("Invalid type", nameof(a_messageOrAttachments));
            }
            // With attachments the message text is replaced by an info message built from them.
            if (attachments != null)
                message = IMAttachment.CreateInfoMessage(attachments);

            // Only a string or an IExtensibleDataObject tag reaches the server; any other tag type
            // is sent as null but is still kept on the local session.
            string tag = a_sessionTag as string;
            if ((tag == null) && (a_sessionTag is IExtensibleDataObject))
                tag = IMMessage.CreateBinaryMessage((IExtensibleDataObject)a_sessionTag);

            // The lock spans the server call and AddOrUpdateSession, so a NewSession notice for
            // this id waits and then finds the session through FindOnline.
            using (await LockNewSession.LockAsync().ContinueWithThreadPool())
            {
                var removed = new List<Tuple<ATUri, object>>();
                // Unlike CreateOfflineSession, a null member list is not replaced by an empty one
                // here.
                var members = FilterMembers(a_members, a_memberTags, removed, false);
                var ret = await WcfCreateSessionAsync(members.Item1, a_channel, a_subject, message, flags, a_sessionFlags, a_mergeToMUC, a_sessionTimeout, tag, a_sessionKey, attachments, a_messageKey).ContinueWithThreadPool();
                // The server's member states are paired with the filtered members by position;
                // members reported as Gone are added to removed.
                var states = FilterGoneMembers(members.Item1, ret.Item2, members.Item2, removed);
                var session = new IMChatSession(Log, this, ret.Item1, a_channel, a_subject, IMChatState.Active, states.Item1, states.Item2, a_sessionTag, a_sessionKey);
                AddOrUpdateSession(session);
                IMMessage sent = null;
                // A local copy of the sent message is made only when there was text and the server
                // returned a non-zero message id; its time stamp is local.
                if ((message != null) && ((ret.Item3?.MessageId ?? 0) != 0))
                    sent = IMMessage.CreateWithLocalTimeStamp(LocalTimeZone, ret.Item3.MessageId, User, message, flags, attachments);
                await session.InitOutgoing(sent, ret.Item3, removed).ContinueWithThreadPool();
                return Tuple.Create(session, removed);
            }
        }

        /// <summary>
        /// a_oldId is given when an existing instance changes its id; its message status is moved
        /// from the old key to the new one.
        /// </summary>
        internal void AddOrUpdateSession(IMChatSession a_session, DateTime? a_oldId = null)
        {
            lock (m_sessions)
            {
                // Adding an instance already in the list leaves the list unchanged.
                if (!m_sessions.Contains(a_session))
                    m_sessions.Add(a_session);
            }
            if (a_oldId != null)
            {
                lock (m_messageStatus)
                {
                    if (m_messageStatus.TryGetValue(a_oldId.Value, out var status))
                    {
                        m_messageStatus.Remove(a_oldId.Value);
                        m_messageStatus[a_session.Id] = status;
                    }
                }
            }
        }

        /// <summary>
        /// The instance leaves m_closedByUserOnly only if it is already closed; otherwise the entry
        /// stays.
        /// </summary>
        internal bool RemoveSession(IMChatSession a_session)
        {
            lock (m_sessions)
            {
                if (a_session.IsClosed)
                    m_closedByUserOnly.Remove(a_session);
                return m_sessions.Remove(a_session);
            }
        }

        internal void AddOfflineSession(IMChatSession a_session)
        {
            lock (m_offlineSessions)
            {
                if (!m_offlineSessions.Contains(a_session))
                    m_offlineSessions.Add(a_session);
            }
        }

        internal void RemoveOfflineSession(IMChatSession a_session)
        {
            lock (m_offlineSessions)
                m_offlineSessions.Remove(a_session);
        }

        /// <summary>Number of local session instances that use the session id and are not closing.</summary>
        internal int GetActiveSessionCount(DateTime a_sessionId)
        {
            // Instances with a pending close are not counted.
            return GetSessions(s => (s.Id == a_sessionId) && !s.IsClosePending).Count;
        }

        internal IMChatSession FindOnline(DateTime a_sessionId)
        {
            // Returns the first match in list order, or null.
            return GetSessions(s => (s.Id == a_sessionId) && !s.IsClosePending).FirstOrDefault();
        }

        /// <summary>Online session of an offline session: a MUC by its recent MUC id, a one-to-one session by its partner.</summary>
        internal IMChatSession FindOnline(IMChatSession a_offlineSession)
        {
            // A MUC without a recent MUC id, or a one-to-one session without a partner, has no
            // online counterpart.
            if (a_offlineSession.IsMUC)
                return (a_offlineSession.RecentMUCSessionId == null) ? null : FindOnline(a_offlineSession.RecentMUCSessionId.Value);
            var partner = a_offlineSession.Partner?.User;
            if (partner == null)
                return null;
            // A one-to-one match must be non-MUC, not closing, on the same channel and with the
            // same partner user.
            return GetSessions(s => !s.IsMUC && !s.IsClosePending && (s.Channel == a_offlineSession.Channel) && Equals(s.Partner?.User, partner)).FirstOrDefault();
        }

        /// <summary>
        /// Drops invalid members, the local user and duplicates (into a_removed with their tag); tags are taken positionally.
        /// </summary>
        internal Tuple<List<ATUri>, List<object>> FilterMembers(IEnumerable<ATUri> a_members, IEnumerable<object> a_tags, List<Tuple<ATUri, object>> a_removed, bool a_offline)
        {
            // Example: members [a/r1, b, a/r2, own user, invalid] with tags [t1..t5] keep a/r1
            // (t1) and b (t2); a/r2 goes to a_removed with t3 as a duplicate user, the own user
            // with t4 and the invalid one with t5.
            var members = new List<ATUri>();
            var tags = new List<object>();
            var users = new HashSet<ATUri>();
            using (var tag = a_tags?.GetEnumerator())
            {
                foreach (var member in a_members)
                {
                    // The tag enumerator is advanced for every member, removed ones too, so tags
                    // stay aligned by position; when tags run out the rest get null.
                    object t = ((tag != null) && tag.MoveNext()) ? tag.Current : null;
                    var user = member?.ToXMPPUser();
                    // Duplicates are compared by user part, so of two resources of one user only
                    // the first is kept.
                    if (!ATUri.IsUriValidAndNotEmpty(member, ATUri.UriKind.XMPP, true) || Equals(user, User) || !users.Add(user))
                    {
                        a_removed?.Add(Tuple.Create(member, t));
                        continue;
                    }
                    members.Add(member);
                    tags.Add(t);
                }
            }
            return Tuple.Create(members, tags);
        }

        /// <summary>
        /// Pairs the members with the states the server returned (same order); members returned as Gone go to a_removed.
        /// </summary>
        internal Tuple<List<Tuple<ATUri, IMChatState>>, List<object>> FilterGoneMembers(List<ATUri> a_members, List<Tuple<ATUri, IMChatState>> a_states, List<object> a_tags, List<Tuple<ATUri, object>> a_removed)
        {
            var members = new List<Tuple<ATUri, IMChatState>>();
            var tags = new List<object>();
            // Example: members [a, b] with states [(a, Active), (b, Gone)] return [(a, Active)]
            // and add (b, its tag) to a_removed; a missing state or tag becomes Unknown or null.
            for (int i = 0; i < a_members.Count; i++)
            {
                var state = ((a_states != null) && (i < a_states.Count)) ? a_states[i].Item2 : IMChatState.Unknown;
                object tag = ((a_tags != null) && (i < a_tags.Count)) ? a_tags[i] : null;
                if (state == IMChatState.Gone)
                {
                    a_removed?.Add(Tuple.Create(a_members[i], tag));
                    continue;
                }
                members.Add(Tuple.Create(a_members[i], state));
                tags.Add(tag);
            }
            return Tuple.Create(members, tags);
        }

        #endregion

        #region Contract calls

        internal Task<Tuple<DateTime, List<Tuple<ATUri, IMChatState>>, IMSendMessageInfo>> WcfCreateSessionAsync(List<ATUri> a_members, IMChannels a_channel, string a_description, string a_message, IMMessageFlags a_messageFlags, IMSessionFlags a_sessionFlags, List<DateTime> a_historicalMUCs, TimeSpan? a_rejectPendingAfter, string a_tag, string a_key, IMAttachment[] a_attachments = null, string a_messageKey = null)
        {
            return Interface.CreateSessionExAsync(a_members, a_channel, a_description, a_message, a_messageFlags, a_sessionFlags, a_historicalMUCs, a_rejectPendingAfter, a_tag, a_key, a_attachments, a_messageKey);
        }

        internal Task<IMSendMessageInfo> WcfSendMessageAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, IMAttachment[] a_attachments, string a_key)
        {
            return Interface.SendMessageExAsync(a_sessionId, a_message, a_messageFlags, a_attachments, a_key);
        }

        internal Task<IMSendMessageInfo> WcfSendMessageToAsync(DateTime a_sessionId, string a_message, IMMessageFlags a_messageFlags, List<ATUri> a_members, IMAttachment[] a_attachments)
        {
            return Interface.SendMessageToExAsync(a_sessionId, a_message, a_messageFlags, a_members, a_attachments);
        }

        internal Task<Tuple<List<Tuple<ATUri, IMChatState>>, IMSendMessageInfo>> WcfAddSessionMembersAsync(DateTime a_sessionId, List<ATUri> a_members, string a_message, IMMessageFlags a_messageFlags)
        {
            return Interface.AddSessionMembersExAsync(a_sessionId, a_members, a_message, a_messageFlags, null);
        }

        #endregion

        #region Message status

        internal IMMessageStatus GetMessageStatus(DateTime a_sessionId)
        {
            lock (m_messageStatus)
                return m_messageStatus.TryGetValue(a_sessionId, out var status) ? status : null;
        }

        /// <summary>
        /// Keeps the status of the most recent message of a session; a noticed message is reported once to the server
        /// when <see cref="MessageStatusNoticedUpdate"/> is set (a_reported: already known to the server).
        /// </summary>
        internal void SetMessageNoticed(DateTime a_sessionId, IMMessage a_message, bool a_noticed, bool a_reported = false)
        {
            // Messages without a positive id are ignored.
            if ((a_message == null) || (a_message.MessageId <= 0))
                return;
            IMMessageStatus status;
            lock (m_messageStatus)
            {
                // A message older than the stored one is ignored: with id 12 stored, a call for id
                // 10 returns at once.
                if (m_messageStatus.TryGetValue(a_sessionId, out status) && (status.Message.MessageId > a_message.MessageId))
                    return;
                // A new message id replaces the status, so its state and Reported flag start over.
                if ((status == null) || (status.Message.MessageId != a_message.MessageId))
                    m_messageStatus[a_sessionId] = status = new IMMessageStatus { Message = a_message };
                // Once noticed, a message is never set back to not noticed.
                if (status.State == IMMessageState.Noticed)
                    return;
                status.State = a_noticed ? IMMessageState.Noticed : IMMessageState.NotNoticed;
                status.Reported = a_reported;
                // The server is told only when the message is noticed, not already known to the
                // server and MessageStatusNoticedUpdate is set.
                if (!a_noticed || a_reported || !MessageStatusNoticedUpdate)
                    return;
                // Reported is set under the lock so concurrent calls do not report twice; the call
                // itself runs outside the lock, and a failure is only logged while Reported stays
                // true.
                status.Reported = true;
            }
            Interface.SetMessageStateAsync(a_sessionId, a_message.MessageId, IMMessageState.Noticed).ContinueWith(t => Log?.ERROR(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        internal void StopMessageNoticed(DateTime a_sessionId)
        {
            lock (m_messageStatus)
                m_messageStatus.Remove(a_sessionId);
        }

        #endregion

        #region Member states

        /// <summary>
        /// Data of one other member: its state, nick, all its endpoints and the endpoint chosen as
        /// the one in use.
        /// </summary>
        internal class MemberData
        {
            public IMChatState State;
            public ATUri Endpoint;
            public IReadOnlyList<ATUri> Endpoints;
            public string Nick;
        }

        /// <summary>Splits the session state of old servers into users (no path) and endpoints (with path).</summary>
        internal Tuple<List<Tuple<ATUri, IMChatState, string>>, Dictionary<ATUri, IMChatState>> ConvertMemberStates(Dictionary<ATUri, Tuple<IMChatState, string>> a_states)
        {
            // Null input gives null; otherwise keys without a path go to the user list with state
            // and nick, keys with a path to the endpoint map.
            if (a_states == null)
                return null;
            return Tuple.Create(
                a_states.Where(s => !s.Key.HasPath).Select(s => Tuple.Create(s.Key, s.Value.Item1, s.Value.Item2)).ToList(),
                a_states.Where(s => s.Key.HasPath).ToDictionary(s => s.Key, s => s.Value.Item1));
        }

        /// <summary>Local state, (session state, nick) of the local user, other members by user.</summary>
        internal Tuple<IMChatState, Tuple<IMChatState, string>, Dictionary<ATUri, MemberData>> ConvertMemberStates(List<Tuple<ATUri, IMChatState, string>> a_members, Dictionary<ATUri, IMChatState> a_endpoints)
        {
            // Same conversion, keeping the nick of the local user.
            var ret = ConvertMemberStates(a_members?.Select(m => Tuple.Create(m.Item1, m.Item2, m.Item3)), a_endpoints);
            return Tuple.Create(ret.Item1, Tuple.Create(ret.Item2, ret.Item3), ret.Item4);
        }

        /// <summary>Local state, session state of the local user, other members by user.</summary>
        internal Tuple<IMChatState, IMChatState, Dictionary<ATUri, MemberData>> ConvertMemberStates(List<Tuple<ATUri, IMChatState>> a_members, Dictionary<ATUri, IMChatState> a_endpoints)
        {
            // Same conversion for member lists without nicks; the local user's nick is dropped.
            var ret = ConvertMemberStates(a_members?.Select(m => Tuple.Create(m.Item1, m.Item2, (string)null)), a_endpoints);
            return Tuple.Create(ret.Item1, ret.Item2, ret.Item4);
        }

        /// <summary>
        /// The entry whose user part is User sets the session state and nick of the local user;
        /// every other member is keyed by its user part, and a later entry for the same user
        /// replaces an earlier one.
        /// </summary>
        Tuple<IMChatState, IMChatState, string, Dictionary<ATUri, MemberData>> ConvertMemberStates(IEnumerable<Tuple<ATUri, IMChatState, string>> a_members, Dictionary<ATUri, IMChatState> a_endpoints)
        {
            var endpoints = a_endpoints ?? new Dictionary<ATUri, IMChatState>();
            IMChatState sessionState = IMChatState.Unknown;
            string nick = null;
            var others = new Dictionary<ATUri, MemberData>();
            foreach (var m in a_members ?? Enumerable.Empty<Tuple<ATUri, IMChatState, string>>())
            {
                ATUri user = m.Item1.ToXMPPUser();
                if (Equals(user, User))
                {
                    sessionState = m.Item2;
                    nick = m.Item3;
                    continue;
                }
                // Endpoints belong to a member when their user part equals the member's user.
                var userEndpoints = endpoints.Where(e => Equals(e.Key.ToXMPPUser(), user)).ToList();
                others[user] = new MemberData
                {
                    State = m.Item2,
                    Nick = m.Item3,
                    Endpoints = userEndpoints.Select(e => e.Key).ToList(),
                    // The endpoint in use: the first active one, else the first one.
                    Endpoint = userEndpoints.Where(e => e.Value.IsActive()).Select(e => e.Key).FirstOrDefault() ?? userEndpoints.Select(e => e.Key).FirstOrDefault() ?? ATUri.Empty,
                };
            }
            // Without an entry of its own endpoint the local endpoint takes the state of the local user.
            IMChatState localState = endpoints.TryGetValue(Endpoint, out var endpointState) ? endpointState : sessionState;
            return Tuple.Create(localState, sessionState, nick, others);
        }

        internal string TraceMemberStates(IEnumerable a_memberStates, IReadOnlyDictionary<ATUri, IMChatState> a_endpointStates)
        {
            // Example output: "MemberStates: x y [ep, Active]", with each member item and each
            // endpoint pair appended in turn.
            var sb = new StringBuilder("MemberStates:");
            if (a_memberStates != null)
                foreach (var m in a_memberStates)
                    sb.Append(' ').Append(m);
            if (a_endpointStates != null)
                foreach (var e in a_endpointStates)
                    sb.Append(" [").Append(e.Key).Append(", ").Append(e.Value).Append(']');
            return sb.ToString();
        }

        /// <summary>
        /// With a_reset or no earlier state the result starts empty; otherwise it starts from a
        /// copy of the current map, and the finished map is assigned as a new object.
        /// </summary>
        void UpdateClientStateChat(IEnumerable<Tuple<DateTime, IMChannels, List<Tuple<ATUri, bool>>, ATUri>> a_states, bool a_reset = false)
        {
            var states = (a_reset || (ClientStateChat == null))
                ? new Dictionary<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>()
                : ClientStateChat.ToDictionary(s => s.Key, s => s.Value);
            foreach (var s in a_states ?? Enumerable.Empty<Tuple<DateTime, IMChannels, List<Tuple<ATUri, bool>>, ATUri>>())
            {
                // Entries without the Chat channel are skipped and leave the map unchanged.
                if (!s.Item2.HasFlag(IMChannels.Chat))
                    continue;
                // No endpoint list: the local user is not in the session.
                if (s.Item3 == null)
                {
                    states.Remove(s.Item1);
                    continue;
                }
                // Example: endpoints [(own endpoint, true), (other, false)] give HasEndpoints,
                // HasActiveEndpoint, HasLocalEndpoint and HasLocalActiveEndpoint; an empty list
                // leaves NoEndpoints with an empty endpoint list.
                IMClientState state = IMClientState.NoEndpoints;
                foreach (var e in s.Item3)
                {
                    bool local = Equals(e.Item1, Endpoint);
                    state |= IMClientState.HasEndpoints;
                    if (e.Item2)
                        state |= IMClientState.HasActiveEndpoint;
                    if (local)
                        state |= e.Item2 ? IMClientState.HasLocalEndpoint | IMClientState.HasLocalActiveEndpoint : IMClientState.HasLocalEndpoint;
                }
                states[s.Item1] = Tuple.Create(state, (IReadOnlyList<ATUri>)s.Item3.Select(e => e.Item1).ToList(), s.Item4);
            }
            ClientStateChat = states;
        }

        #endregion

        #region IIMClientCallbackContract

        /// <summary>
        /// Presence changes of a user are raised as OnStatusChanged on the callback thread.
        /// </summary>
        void IIMClientCallbackContract.StateChanged(ATUri a_user, IMState a_userState, List<IMRegistration> a_registrations)
        {
            var e = new IMStatusChangedEventArgs(a_user, a_userState, a_registrations);
            Log?.TRACE(() => e.ToString());
            OnStatusChanged?.Invoke(this, e);
        }

        void IIMClientCallbackContract.NewSession(DateTime a_sessionId, Tuple<ATUri, string> a_from, IMSessionInfo a_sessionInfo, IMMessage a_message, List<DateTime> a_mergeToMUC)
        {
            var e = new IMNewSessionEventArgs(a_sessionId, a_from, a_sessionInfo, a_message, a_mergeToMUC);
            Log?.TRACE(() => e.ToString());
            // Handling goes to the thread pool, so the callback returns without waiting for
            // LockNewSession or the event handlers.
            Task.Run(() => HandleNewSessionAsync(e));
        }

        /// <summary>
        /// Exceptions from lookup, merge, handlers or initialisation are logged, not rethrown.
        /// </summary>
        async Task HandleNewSessionAsync(IMNewSessionEventArgs e)
        {
            try
            {
                IMChatSession session;
                using (await LockNewSession.LockAsync().ContinueWithThreadPool())
                {
                    // Sessions created here (outgoing) are known already.
                    if (FindOnline(e.SessionId) != null)
                        return;
                    // A one-to-one session named in the merge list becomes the new MUC.
                    if (AutoMergeToMUC && IMChatSession.IsMUCSession(e.SessionId) && (e.MergeToMUC != null))
                    {
                        // Each one-to-one session in the merge list is offered the new MUC id; the
                        // first that accepts ends the handling, so no new session is created.
                        foreach (var old in GetSessions(s => e.MergeToMUC.Contains(s.Id) && !s.IsMUC))
                        {
                            if (await old.MergeToMUCAsync(e.SessionId, e.From).ContinueWithThreadPool())
                                return;
                        }
                    }
                    // Without session info the session is created on the Chat channel with null
                    // subject, tag and key.
                    var info = e.SessionInfo ?? new IMSessionInfo(IMChannels.Chat, null, null, null);
                    session = new IMChatSession(Log, this, e.SessionId, info.Channel, info.Subject, IMChatState.Starting, null, null, info.Tag, info.Key);
                    AddOrUpdateSession(session);
                }
                // The event is raised and the session initialised after the lock is released, so
                // handlers do not hold up other session creation.
                var message = e.Message;
                message?.TimeStampToLocalTime(LocalTimeZone);
                var args = new IMNewChatSessionEventArgs(session, session.GetInviteMessage(e.From, message));
                OnNewChatSession?.Invoke(this, args);
                // Clearing AutoClose in the handler records the session, so a close by the partner
                // leaves it open.
                if (!args.AutoClose)
                {
                    lock (m_sessions)
                        m_closedByUserOnly.Add(session);
                }
                // The session is initialised only after the handlers have seen it.
                await session.InitIncoming(e.From, message).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log?.ERROR(ex);
            }
        }

        void IIMClientCallbackContract.MemberStateChanged(DateTime a_sessionId, Dictionary<ATUri, IMChatState> a_members)
        {
            HandleMemberStateChanged(new IMMemberStateChangedEventArgs(a_sessionId, a_members));
        }

        void IIMClientCallbackContract.MemberStateChanged(DateTime a_sessionId, List<Tuple<ATUri, IMChatState>> a_members, Dictionary<ATUri, IMChatState> a_clients)
        {
            HandleMemberStateChanged(new IMMemberStateChangedEventArgs(a_sessionId, a_members, a_clients));
        }

        /// <summary>
        /// The member and endpoint collections are copied once and the same copies go to every
        /// instance with this id.
        /// </summary>
        void HandleMemberStateChanged(IMMemberStateChangedEventArgs e)
        {
            Log?.TRACE(() => e.ToString());
            var members = e.MemberStates.ToList();
            var endpoints = e.EndpointStates.ToDictionary(x => x.Key, x => x.Value);
            GetSessions(s => s.Id == e.SessionId).ForEach(s => s.HandleMemberStateChanged(members, endpoints));
        }

        void IIMClientCallbackContract.NewMessage(DateTime a_sessionId, List<IMMessage> a_messages)
        {
            var e = new IMNewMessageEventArgs(a_sessionId, a_messages);
            Log?.TRACE(() => e.ToString());
            // The notice is traced even when empty; an empty or null list reaches no session.
            if ((a_messages == null) || (a_messages.Count == 0))
                return;
            // Time stamps are converted once, before dispatch; every instance gets the same
            // message objects.
            a_messages.ForEach(m => m.TimeStampToLocalTime(LocalTimeZone));
            GetSessions(s => s.Id == a_sessionId).ForEach(s => s.HandleNewMessage(a_messages));
        }

        void IIMClientCallbackContract.AlertSession(DateTime a_sessionId, IMMessage a_message)
        {
            a_message?.TimeStampToLocalTime(LocalTimeZone);
            // One alert event is raised per local instance with this id; no instance means no
            // event.
            GetSessions(s => s.Id == a_sessionId).ForEach(s => OnAlertChatSession?.Invoke(this, new IMAlertChatSessionEventArgs(s, a_message)));
        }

        /// <summary>
        /// A close without closer is handled as a close with reason Unknown.
        /// </summary>
        void IIMClientCallbackContract.CloseSession(DateTime a_sessionId)
        {
            ((IIMClientCallbackContract)this).CloseSession(a_sessionId, null, IMCloseStateReason.Unknown);
        }

        void IIMClientCallbackContract.CloseSession(DateTime a_sessionId, ATUri a_closer, IMCloseStateReason a_reason)
        {
            var e = new IMCloseSessionEventArgs(a_sessionId, a_closer, a_reason);
            Log?.TRACE(() => e.ToString());
            // A MUC is closed; a one-to-one session goes offline and keeps its messages.
            // Sessions whose handler cleared AutoClose stay until the user closes them.
            GetSessions(s => s.Id == a_sessionId).ForEach(s =>
            {
                // The closer and reason are stored on every instance, including those that stay
                // open.
                s.LastOfflineOrCloseReason = Tuple.Create(a_closer, a_reason);
                bool autoClose;
                lock (m_sessions)
                    autoClose = !m_closedByUserOnly.Contains(s);
                // A one-to-one session is closed only if GoOffline returns false.
                if (autoClose && (s.IsMUC || !s.GoOffline()))
                    s.Close();
            });
        }

        void IIMClientCallbackContract.SubjectChanged(DateTime a_sessionId, string a_subject)
        {
            var e = new IMSubjectChangedEventArgs(a_sessionId, a_subject);
            Log?.TRACE(() => e.ToString());
            // Each instance with this id gets the new subject.
            GetSessions(s => s.Id == a_sessionId).ForEach(s => s.Subject = a_subject);
        }

        void IIMClientCallbackContract.TagChanged(DateTime a_sessionId, string a_tag)
        {
            var e = new IMTagChangedEventArgs(a_sessionId, a_tag);
            Log?.TRACE(() => e.ToString());
            // Each instance with this id applies the new tag through UpdateTag.
            GetSessions(s => s.Id == a_sessionId).ForEach(s => s.UpdateTag(a_tag));
        }

        void IIMClientCallbackContract.ClientStateChanged(DateTime a_sessionId, IMChannels a_channels, List<Tuple<ATUri, bool>> a_endpointInfos, ATUri a_partnerInfo)
        {
            var e = new IMClientStateChangedEventArgs(a_sessionId, a_channels, a_endpointInfos, a_partnerInfo);
            Log?.TRACE(() => e.ToString());
            // A single entry is merged into the current client states, without a reset.
            UpdateClientStateChat(new[] { Tuple.Create(a_sessionId, a_channels, a_endpointInfos, a_partnerInfo) });
        }

        void IIMClientCallbackContract.SessionEventsEnabled(IMChannels a_channels, IMSessionEventsResult a_result)
        {
            // Only logged; the result is not checked.
            Log?.INFO(() => $"IMClient session events enabled: {a_channels}, {a_result}");
        }

        #endregion
    }
}
