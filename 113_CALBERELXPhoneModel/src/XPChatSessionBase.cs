/*
 * Models one instant messaging channel of a conversation on top of an IMChatSession. AttachSession
 * links the model to a session of its Channel; from then on an observer turns the session's
 * property changes into this object's notifications and into media refreshes. SyncMembers maps
 * each session member of type T to a conversation member through an XPCMediaConnectorChat<T>
 * stored on the chat member, and gives that member an XPCMedia<T>. GetProperty later answers that
 * media's state, status, name and commands through the same connector. Messages reach Messages
 * through EnableMessages, either forwarded by the session or taken from its message collection,
 * and each one passes OnNewMessage and the overridable HandleNewMessage. EnableMessages may be
 * called before or after AttachSession, and SmartDispose unhooks the model from the session
 * without closing it.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Base of the model of one instant messaging channel of a conversation (chat, conversation
    /// session, desktop sharing). It is attached to an <see cref="IMChatSession"/> of that channel,
    /// follows its state, makes a media of every chat member at the member of the conversation and
    /// keeps the messages.
    /// </summary>
    public abstract class XPChatSessionBase<T> : ATPropertyChangedBase, IExtension<IMChatSession>, IATSmartDisposable
        where T : IMChatMemberBase, IExtensibleObject<T>
    {
        /// <summary>
        /// Keys passed to RaisePropertyChanged. CanConnectProperty names ChatConnectEnabled, the
        /// bindable view of the internal CanConnect.
        /// </summary>
        public static readonly ATPropertyInfo SessionProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.Session);
        public static readonly ATPropertyInfo SubjectProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.Subject);
        public static readonly ATPropertyInfo IsOfflineProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.IsOffline);
        public static readonly ATPropertyInfo IsClosedProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.IsClosed);
        public static readonly ATPropertyInfo IsMUCProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.IsMUC);
        public static readonly ATPropertyInfo TagProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.Tag);
        public static readonly ATPropertyInfo LocalStateProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.LocalState);
        public static readonly ATPropertyInfo CanConnectProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.ChatConnectEnabled);
        public static readonly ATPropertyInfo ToastProperty = ATPropertyInfo.Create<XPChatSessionBase<T>>(c => c.Toast);

        /// <summary>
        /// Flags from the creator. ForwardMessages chooses how EnableMessages receives new
        /// messages, and DisableMemberCreate stops SyncMembers from adding unknown chat members to
        /// the conversation.
        /// </summary>
        private readonly XPChatSessionBaseOperation m_operation;
        /// <summary>
        /// Backing list of Messages. Only HandleNewMessage adds to it; CopyToClipboard and the
        /// clipboard command read it.
        /// </summary>
        private readonly ATObservableCollection<XPChatMessage> m_messages = new ATObservableCollection<XPChatMessage>(true);
        /// <summary>
        /// Watches only the attached session: AttachSession adds it as a source and removes the
        /// previous one, and SmartDispose disposes it.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
        /// <summary>
        /// Remembers that EnableMessages was called, so that AttachSession takes messages from
        /// every later session as well.
        /// </summary>
        private bool m_messagesEnabled;
        /// <summary>
        /// Lets SmartDispose run only once.
        /// </summary>
        private bool m_disposed;

        internal XPChatSessionBase(XPComponentChat a_component, XPConversation a_conversation, XPChatSessionBaseOperation a_operation)
        {
            // Conversation may be null; in that case SyncMembers does nothing and messages get no
            // member.
            Component = a_component ?? throw new ArgumentNullException(nameof(a_component));
            Conversation = a_conversation;
            m_operation = a_operation;
            Messages = new ATReadOnlyObservableCollection<XPChatMessage>(m_messages);

            // Each handler forwards one session property change to the matching property here.
            // Offline and closed changes also refresh CanConnect and both commands. These,
            // together with local state and session state changes, raise state and status on every
            // member's media through UpdateState.
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.SubjectProperty, (s, c) => RaisePropertyChanged<object>(SubjectProperty));
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.IsOfflineProperty, (s, c) => { RaisePropertyChanged<object>(IsOfflineProperty); RaiseCanConnectChanged(); UpdateState(); });
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.IsClosedProperty, (s, c) => { RaisePropertyChanged<object>(IsClosedProperty); RaiseCanConnectChanged(); UpdateState(); });
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.IsMUCProperty, (s, c) => RaisePropertyChanged<object>(IsMUCProperty));
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.TagProperty, (s, c) => RaisePropertyChanged<object>(TagProperty));
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.LocalStateProperty, (s, c) => { RaisePropertyChanged<object>(LocalStateProperty); UpdateState(); });
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.SessionStateProperty, (s, c) => UpdateState());

            // Join connects to the session's recent active id. Its other delegates read
            // ChatConnectEnabled and whether a session exists, and RaiseCanConnectChanged makes
            // the command read them again.
            CmdJoin = new ATCommand(ATCommandId.ConversationJoin, cd => ConnectAsync(Session?.RecentActiveId), cd => ChatConnectEnabled, cd => Session != null);
            // Switch always passes force, so ConnectAsync does not consult CanConnect for it; the
            // command is offered only while the session names a recent active id.
            CmdSessionSwitch = new ATCommand(ATCommandId.ConversationSessionSwitch, cd => ConnectAsync(Session?.RecentActiveId, null, true), cd => Session?.RecentActiveId != null, cd => Session?.RecentActiveId != null);
            // Copy depends on the number of messages held by this model.
            CmdClipboard = new ATCommand(ATCommandId.ConversationClipboard, cd => CopyToClipboard(), cd => m_messages.Count > 0, cd => Session != null);
        }

        #region Properties
        public XPComponentChat Component { get; }

        public XPConversation Conversation { get; internal set; }

        /// <summary>The media type of this channel at the conversation members.</summary>
        protected abstract XPCMediaType MediaType { get; }

        /// <summary>The channel of the sessions this model is attached to.</summary>
        protected abstract IMChannels Channel { get; }

        /// <summary>The attached session; null until a session of the channel is attached.</summary>
        [ATSupportPropertyChanged(true)]
        public IMChatSession Session { get => AutoGet<IMChatSession>(); private set => AutoSet(value); }

        /// <summary>The session id, or <see cref="DateTime.MinValue"/> without a session.</summary>
        public DateTime Id => Session?.Id ?? DateTime.MinValue;

        [ATSupportPropertyChanged(true)]
        public string Subject => Session?.Subject;

        [ATSupportPropertyChanged(true)]
        public bool IsOffline => Session?.IsOffline ?? true;

        [ATSupportPropertyChanged(true)]
        public bool IsClosed => Session?.IsClosed ?? false;

        [ATSupportPropertyChanged(true)]
        public bool IsMUC => Session?.IsMUC ?? false;

        public bool IsAccepted => Session?.IsAccepted ?? false;

        [ATSupportPropertyChanged(true)]
        public object Tag => Session?.Tag;

        [ATSupportPropertyChanged(true)]
        public IMChatState LocalState => Session?.LocalState ?? IMChatState.Unknown;

        /// <summary>The own user in the session.</summary>
        public ATUri LocalUser => Session?.Self?.User;

        /// <summary>True while the conversation waits for a session to be attached.</summary>
        internal bool AttachPending { get; set; }

        /// <summary>The messages received (and sent) in this session.</summary>
        public ATReadOnlyObservableCollection<XPChatMessage> Messages { get; }

        /// <summary>The last message shown as toast for this session.</summary>
        [ATSupportPropertyChanged(true)]
        public IMMessage Toast { get => AutoGet<IMMessage>(); private set => AutoSet(value); }

        /// <summary>True when an offline session can be connected (continued online).</summary>
        internal virtual bool CanConnect
        {
            get
            {
                var s = Session;
                // All five conditions must hold: a session exists, it is offline, it is not
                // closed, the chat component is online, and its Channels include this model's
                // Channel. Example: an offline, open session with the component online but
                // Channels lacking Channel gives false.
                return s != null && s.IsOffline && !s.IsClosed && Component.IsOnline && Component.Channels.HasFlag(Channel);
            }
        }

        [ATSupportPropertyChanged(true)]
        public bool ChatConnectEnabled => CanConnect;

        protected ATCommand CmdJoin { get; }
        protected ATCommand CmdSessionSwitch { get; }
        protected ATCommand CmdClipboard { get; }
        #endregion

        #region Session
        /// <summary>
        /// Attaches a session of the channel. A previously attached session is detached and closed
        /// locally. Returns false for a session of another channel.
        /// </summary>
        internal bool AttachSession(IMChatSession a_session)
        {
            if (a_session == null || a_session.Channel != Channel)
                return false;

            // Attaching the same session again changes nothing and still reports success.
            var old = Session;
            if (ReferenceEquals(old, a_session))
                return true;

            if (old != null)
            {
                // The old session is fully unhooked before the new one is hooked, so observer
                // handlers and member events of the old session no longer reach this model.
                // CloseDetachedSession then closes it unless a subclass overrides that.
                m_observer.RemoveSource(old);
                old.Extensions.Remove(this);
                old.SetForwardMessages(null);
                if (old.Members is INotifyCollectionChanged oldMembers)
                    oldMembers.CollectionChanged -= Members_CollectionChanged;
                CloseDetachedSession(old);
            }

            // Session is set and every session-based property is raised inside the suspended
            // scope, because their getters now read the new session.
            using (SuspendPropertyChanged())
            {
                Session = a_session;
                // Clears the flag the conversation sets while it waits for a session.
                AttachPending = false;
                a_session.Extensions.Add(this);
                m_observer.AddSource(a_session);
                if (a_session.Members is INotifyCollectionChanged members)
                    members.CollectionChanged += Members_CollectionChanged;

                RaisePropertyChanged<object>(SubjectProperty);
                RaisePropertyChanged<object>(IsOfflineProperty);
                RaisePropertyChanged<object>(IsClosedProperty);
                RaisePropertyChanged<object>(IsMUCProperty);
                RaisePropertyChanged<object>(TagProperty);
                RaisePropertyChanged<object>(LocalStateProperty);
            }
            // Runs after the scope with a snapshot of the members. Conversation members created
            // here therefore exist when EnableMessages matches message senders to members.
            SyncMembers(a_session.Members.ToList(), null);
            // Runs only if messages were enabled earlier; otherwise the new session's messages
            // wait for the first EnableMessages call.
            if (m_messagesEnabled)
                EnableMessages();
            RaiseCanConnectChanged();
            return true;
        }

        /// <summary>Called with a session that was replaced by another one.</summary>
        protected virtual void CloseDetachedSession(IMChatSession a_session)
        {
            // Closed sessions are left alone, and the close is started without being awaited.
            if (a_session != null && !a_session.IsClosed)
                a_session.CloseAsync(true).Forget();
        }

        /// <summary>
        /// Starts taking the messages of the session: the present ones and, with forwarding, every
        /// new one.
        /// </summary>
        internal virtual void EnableMessages()
        {
            // Set even when there is no session, so the next AttachSession takes the messages.
            m_messagesEnabled = true;
            var s = Session;
            if (s == null)
                return;
            // Present messages are read from a snapshot. A message whose IMMessage is already
            // wrapped in the list (compared by reference) is skipped, so repeated calls add no
            // duplicates.
            foreach (var message in s.Messages.ToList())
            {
                if (!m_messages.Any(m => ReferenceEquals(m.BaseMessage, message)))
                    OnNewMessage(message);
            }
            // With ForwardMessages the session hands each new message to OnNewMessage. Otherwise
            // the session's message collection is watched; the handler is removed first, so a
            // second call still leaves a single subscription.
            if (m_operation.HasFlag(XPChatSessionBaseOperation.ForwardMessages))
                s.SetForwardMessages(OnNewMessage);
            else if (s.Messages is INotifyCollectionChanged messages)
            {
                messages.CollectionChanged -= Messages_CollectionChanged;
                messages.CollectionChanged += Messages_CollectionChanged;
            }
        }

        private void Messages_CollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            // Only additions are taken. Removals and resets leave the list as it is, and items
            // that are not IMMessage are skipped.
            if (a_args.NewItems == null)
                return;
            foreach (var message in a_args.NewItems.OfType<IMMessage>())
                OnNewMessage(message);
        }

        /// <summary>Hands a message of the session on to <see cref="HandleNewMessage"/>.</summary>
        protected void OnNewMessage(IMMessage a_message)
        {
            if (a_message == null)
                return;
            try
            {
                // The sender is matched to a conversation member by URI; with no conversation or
                // no match, the message gets a null member. Exceptions are logged, so one failing
                // message does not stop the loop in EnableMessages or the collection event.
                var member = Conversation?.Members.FirstOrDefault(m => m.UriEquals(a_message.Sender));
                HandleNewMessage(new XPChatMessage(Conversation, member, a_message));
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
        }

        /// <summary>Keeps the message in <see cref="Messages"/>.</summary>
        protected virtual void HandleNewMessage(XPChatMessage a_message)
        {
            // This is the only place the list is filled, so an override that does not call it
            // keeps the message out of Messages.
            m_messages.Add(a_message);
        }

        /// <summary>Shows a message as toast of this session.</summary>
        internal void SetToast(IMMessage a_message)
        {
            Toast = a_message;
        }

        internal void RaiseCanConnectChanged()
        {
            // The join and switch commands re-read their delegates; the clipboard command is not
            // refreshed here.
            RaisePropertyChanged<object>(CanConnectProperty);
            CmdJoin.RaiseFeaturesChanged();
            CmdSessionSwitch.RaiseFeaturesChanged();
        }

        /// <summary>
        /// Connects (continues) the session online; a_sessionId names a recent session to continue.
        /// Without a_force an offline session is connected only when <see cref="CanConnect"/>.
        /// </summary>
        internal async Task<bool> ConnectAsync(DateTime? a_sessionId = null, bool? a_accept = null, bool force = false)
        {
            var s = Session;
            if (s == null || (!force && !CanConnect && !s.IsOffline))
                return false;
            // Continues on the thread pool. CanConnect is raised again after the attempt, whatever
            // its result.
            var ret = await s.ConnectAsync(a_sessionId, 0, -1, a_accept).ContinueWithThreadPool(false);
            RaiseCanConnectChanged();
            return ret;
        }

        public Task<bool> AcceptAsync(bool a_onlyWhenStarting = false)
        {
            // Without a session the result is a completed task with false.
            return Session?.AcceptAsync(a_onlyWhenStarting) ?? Task.FromResult(false);
        }

        /// <summary>Closes the session and detaches the members' media.</summary>
        internal virtual async Task CloseAsync(bool a_localClose = false)
        {
            var s = Session;
            // A session that is already closed is not closed again, but members and state are
            // still updated.
            if (s != null && !s.IsClosed)
                await s.CloseAsync(a_localClose).ContinueWithThreadPool(false);
            // An empty member list makes SyncMembers remove this model's media from every
            // conversation member.
            SyncMembers(Array.Empty<IMChatMemberBase>(), null);
            UpdateState();
        }
        #endregion

        #region Messages
        /// <summary>
        /// A text (string) or attachments can be sent: the chat component allows it and the
        /// session is not closed.
        /// </summary>
        internal bool CanSendChatMessage(object a_messageOrAttachments = null)
        {
            var s = Session;
            // Without a session, or once it is closed, nothing can be sent.
            if (s == null || s.IsClosed)
                return false;
            // Both attachment list types are judged by CanSendAttachments; any other value, null
            // included, is judged by CanSendTextMessages.
            if (a_messageOrAttachments is IEnumerable<IMAttachment> || a_messageOrAttachments is IEnumerable<XPChatAttachment>)
                return Component.CanSendAttachments;
            return Component.CanSendTextMessages;
        }

        internal Task SendChatMessageAsync(object a_messageOrAttachments)
        {
            var s = Session;
            if (s == null)
                return Task.CompletedTask;
            // Dispatch is by runtime type, in this order: text, IMAttachment list, extensible data
            // object. Any other value, null included, returns a completed task without sending.
            switch (a_messageOrAttachments)
            {
                case string text:
                    return s.SendMessageAsync(text);
                case IEnumerable<IMAttachment> attachments:
                    return s.SendMessageAsync(attachments);
                case IExtensibleDataObject data:
                    return s.SendMessageAsync(data);
                default:
                    return Task.CompletedTask;
            }
        }

        /// <summary>
        /// A message is sent only when it is a non-empty text or a non-empty list of attachments
        /// that the component allows.
        /// </summary>
        internal static bool VerifyChatMessage(object a_messageOrAttachments, bool a_allowText, bool a_allowAttachments, bool a_isConference)
        {
            // Example: a text of only spaces with a_allowText true gives false, as does an empty
            // attachment list; a value that is neither text nor an attachment list also gives
            // false.
            switch (a_messageOrAttachments)
            {
                case string text:
                    return a_allowText && !string.IsNullOrWhiteSpace(text);
                case IEnumerable<IMAttachment> attachments:
                    return a_allowAttachments && attachments.Any();
                case IEnumerable<XPChatAttachment> xpAttachments:
                    return a_allowAttachments && xpAttachments.Any();
                default:
                    return false;
            }
        }

        private Task CopyToClipboard()
        {
            // System messages are left out and the rest are joined with one line break between
            // each; an empty list yields an empty string.
            var text = string.Join(Environment.NewLine, m_messages.Where(m => !m.IsSystemMessage).Select(m => m.ToString()));
            // Runs on the root's UI scheduler because WPF's Clipboard has to be used from an STA
            // thread.
            return Task.Factory.StartNew(() => System.Windows.Clipboard.SetText(text), System.Threading.CancellationToken.None, TaskCreationOptions.None, Component.Root.UIScheduler);
        }

        /// <summary>The commands of the session: join (connect), switch to the recent session, copy to clipboard.</summary>
        internal IReadOnlyList<ATCommand> GetNativeCommands()
        {
            // Builds a new array on each call, holding the same three command objects.
            return new[] { CmdJoin, CmdSessionSwitch, CmdClipboard };
        }
        #endregion

        #region Members
        private void Members_CollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            // The whole current member list is synced on every change, not only the changed items.
            var s = Session;
            if (s != null)
                SyncMembers(s.Members.ToList(), a_args);
        }

        /// <summary>True when the member of the conversation is a member of the session.</summary>
        internal bool HasMember(XPCMember a_member)
        {
            var s = Session;
            // The own member is matched by the IsSelf flag and other members by URI.
            return a_member != null && s != null && s.Members.Any(m => a_member.IsSelf ? m.IsSelf : a_member.UriEquals(m.User));
        }

        /// <summary>Adds members of the conversation to the session; a_message is sent with the invitation.</summary>
        internal async Task AddMembers<TMessage>(IEnumerable<XPCMember> a_members, TMessage a_message = default(TMessage), bool noUpdateId = false)
        {
            var s = Session;
            if (s == null || a_members == null)
                return;
            // Null entries and the own member are left out, then any member without a valid,
            // non-empty URI is dropped.
            var members = a_members.Where(m => m != null && !m.IsSelf).ToList();
            var uris = members.Select(m => m.Uri).Where(u => ATUri.IsUriValidAndNotEmpty(u)).ToList();
            if (uris.Count == 0)
                return;
            // Each invited member gets a connector to this model, which is passed along as the
            // invitation's tag.
            var tags = members.Select(m => (object)new XPCMediaConnectorChat<T>(m, this));
            // An IExtensibleDataObject is sent as data; any other value goes as text through the
            // as cast, which gives null for non-strings.
            if (a_message is IExtensibleDataObject data)
                await s.AddMembersAsync(uris, data, null, tags).ContinueWithThreadPool(false);
            else
                await s.AddMembersAsync(uris, a_message as string, null, tags).ContinueWithThreadPool(false);
        }

        /// <summary>The name of a session member: the conversation member's display name, else the nick.</summary>
        protected string FindMemberName(ATUri a_uri)
        {
            // The conversation member comes first: its contact's display name, otherwise its
            // description text.
            var member = Conversation?.Members.FirstOrDefault(m => m.UriEquals(a_uri));
            if (member != null)
                return member.Contact?.DisplayName ?? member.Description?.ToString();
            // Otherwise the session member with an equal URI gives its nick, and failing that the
            // URI's own value is used.
            return Session?.Members.FirstOrDefault(m => Equals(m.User, a_uri))?.Nick ?? a_uri?.Value;
        }

        /// <summary>
        /// Every member of the session gets a media of this channel at its member of the
        /// conversation (created unless member creation is disabled); members that left lose it.
        /// </summary>
        protected virtual void SyncMembers(IReadOnlyList<IMChatMemberBase> a_members, NotifyCollectionChangedEventArgs a_change)
        {
            var conversation = Conversation;
            // With no conversation there is nothing to sync.
            if (conversation == null)
                return;

            var present = new HashSet<XPCMember>();
            foreach (var chatMember in a_members.OfType<T>())
            {
                // A connector already stored on the chat member and bound to a member is reused as
                // it is.
                var connector = XPCMediaConnectorChat<T>.FindConnector(chatMember);
                var member = connector?.Member;
                if (member == null)
                {
                    // The own chat member maps to the conversation's self member, created if
                    // needed; any other chat member maps to a non-self member with the same URI.
                    member = chatMember.IsSelf
                        ? conversation.GetOrCreateSelfMember()
                        : conversation.Members.FirstOrDefault(m => !m.IsSelf && m.UriEquals(chatMember.User));
                    // An unknown non-self member becomes a new conversation member unless
                    // DisableMemberCreate is set. Its contact comes from the contacts component
                    // when that component exists, otherwise from the URI and nick alone.
                    if (member == null && !chatMember.IsSelf && !m_operation.HasFlag(XPChatSessionBaseOperation.DisableMemberCreate))
                    {
                        var contact = Component.Root.GetComponent<XPComponentContacts>()?.CreateContactFromUri(chatMember.User, chatMember.Nick)
                            ?? XPContact.CreateFromUri(Component.Root, chatMember.User, chatMember.Nick);
                        member = conversation.AddOrUpdateMember(contact, XPConversation.AddMemberFlags.Default, null);
                    }
                    // Members that cannot be resolved are skipped, so they are never marked
                    // present.
                    if (member == null)
                        continue;
                    // A missing connector is created and stored on the chat member, so the next
                    // sync reuses it. A found connector without a member is rebound to this member
                    // and this model.
                    if (connector == null)
                    {
                        connector = new XPCMediaConnectorChat<T>(member, this);
                        chatMember.Extensions.Add(connector);
                    }
                    else
                    {
                        connector.Member = member;
                        connector.Chat = this;
                    }
                }
                // Media is added only when the member has none for this connector, so syncing
                // again adds nothing.
                if (member.FindMedia<T>(connector) == null)
                    member.AddOrUpdateMedia(new XPCMedia<T>(member, connector));
                present.Add(member);
            }

            // Second pass over a snapshot. A member not seen above loses its media of type T only
            // if that media's connector points to this model, so media of another chat model stay.
            foreach (var member in conversation.Members.ToList())
            {
                if (present.Contains(member))
                    continue;
                var media = member.FindMedia<T>((object)null);
                if (media != null && ReferenceEquals(media.Connector is XPCMediaConnectorChat<T> c ? c.Chat : null, this))
                    member.RemoveMedia(media);
            }
        }

        /// <summary>The state of a member's media of this channel.</summary>
        protected virtual XPCMediaState GetMediaState(IMChatMemberBase a_chatmember)
        {
            // Session states come before member state: closed gives Disconnected and offline gives
            // Offline, whatever the member's own state.
            if (a_chatmember == null || Session == null)
                return XPCMediaState.Unknown;
            if (Session.IsClosed)
                return XPCMediaState.Disconnected;
            if (Session.IsOffline)
                return XPCMediaState.Offline;
            // Example: in an open, online session a member in Starting gives Connecting for the
            // own user and Offering for anyone else; Composing and Paused count as Connected.
            switch (a_chatmember.State)
            {
                case IMChatState.Active:
                case IMChatState.Composing:
                case IMChatState.Paused:
                    return XPCMediaState.Connected;
                case IMChatState.Starting:
                    return a_chatmember.IsSelf ? XPCMediaState.Connecting : XPCMediaState.Offering;
                case IMChatState.Inactive:
                    return XPCMediaState.Inactive1;
                case IMChatState.Disabled:
                case IMChatState.Gone:
                    return XPCMediaState.Disconnected;
                default:
                    return XPCMediaState.Unknown;
            }
        }

        /// <summary>The status (shown or not, active, composing) of a member's media of this channel.</summary>
        protected virtual XPCMediaStatus GetMediaStatus(IMChatMemberBase a_chatmember)
        {
            // Hidden without a session or once it is closed; Disabled while the component lacks
            // this channel, even if members are active.
            if (a_chatmember == null || Session == null || Session.IsClosed)
                return XPCMediaStatus.Hidden;
            if (!Component.Channels.HasFlag(Channel))
                return XPCMediaStatus.Disabled;
            switch (a_chatmember.State)
            {
                case IMChatState.Composing:
                    return XPCMediaStatus.Composing;
                case IMChatState.Active:
                case IMChatState.Paused:
                    return XPCMediaStatus.Active;
                default:
                    return XPCMediaStatus.Inactive;
            }
        }

        /// <summary>
        /// Internal entry points, so connectors get the results of any overrides of the protected
        /// methods.
        /// </summary>
        internal XPCMediaState GetMediaStateOf(IMChatMemberBase a_chatmember) => GetMediaState(a_chatmember);

        internal XPCMediaStatus GetMediaStatusOf(IMChatMemberBase a_chatmember) => GetMediaStatus(a_chatmember);

        /// <summary>Raises the changed media properties at the members (all members for null).</summary>
        protected void FirePropertyChanged(IEnumerable<XPCMediaProperty> a_properties, T a_member)
        {
            var s = Session;
            // A null member means every session member of type T; without a session, no members.
            var members = a_member != null ? new[] { a_member } : s?.Members.OfType<T>().ToArray() ?? Array.Empty<T>();
            foreach (var member in members)
                XPCMediaConnectorChat<T>.FindConnector(member)?.FirePropertyChanged(a_properties);
        }

        /// <summary>The value of a property of a member's media of this channel (via its connector).</summary>
        internal object GetProperty(XPCMedia a_media, XPCMediaConnector<T> a_connector, XPCMediaProperty a_property)
        {
            // The connector's Source is the chat member. Without one, the answers fall back to
            // Disconnected, the media type's default status and a null name.
            var chatMember = a_connector != null ? a_connector.Source : default(T);
            switch (a_property)
            {
                case XPCMediaProperty.State:
                    return chatMember == null ? XPCMediaState.Disconnected : GetMediaState(chatMember);
                case XPCMediaProperty.Status:
                    return chatMember == null ? MediaType.GetDefaultMediaStatus() : GetMediaStatus(chatMember);
                case XPCMediaProperty.Description:
                case XPCMediaProperty.NativeDescription:
                    return chatMember == null ? null : FindMemberName(chatMember.User);
                case XPCMediaProperty.ContactUri:
                    return chatMember?.User;
                case XPCMediaProperty.NativeCommands:
                    // Only the chat connector's remove command is listed; any other connector
                    // gives the empty list.
                    return (a_connector as XPCMediaConnectorChat<T>)?.CmdRemove is ATCommand cmd ? new[] { cmd } : ATCommand.EmptyList;
            }
            // Properties not handled here read as null.
            return null;
        }

        /// <summary>Raises state and status of the members' media again.</summary>
        internal void UpdateState()
        {
            // Called from the observer handlers and from CloseAsync, so every member's media
            // refreshes state and status together.
            FirePropertyChanged(new[] { XPCMediaProperty.State, XPCMediaProperty.Status }, default(T));
        }
        #endregion

        #region IExtension, IATSmartDisposable
        /// <summary>
        /// Left empty: membership in the session's Extensions is handled by AttachSession and
        /// SmartDispose.
        /// </summary>
        public void Attach(IMChatSession owner) { }

        public void Detach(IMChatSession owner) { }

        public virtual void SmartDispose()
        {
            // Later calls return at once.
            if (m_disposed)
                return;
            m_disposed = true;
            // Unhooks from the session but neither closes it nor clears Session or the message
            // list.
            m_observer.SafeDispose();
            var s = Session;
            if (s != null)
            {
                s.Extensions.Remove(this);
                s.SetForwardMessages(null);
                if (s.Members is INotifyCollectionChanged members)
                    members.CollectionChanged -= Members_CollectionChanged;
            }
        }
        #endregion
    }
}
