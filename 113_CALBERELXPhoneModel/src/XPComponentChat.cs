/*
 * Connects the conversation model to an instant-messaging client for chat, conversation-status and
 * desktop-sharing channels. StartAsync creates the IMClient and StopAsync disposes it, both under
 * m_lockStartStop, and the client's channel and online state are mirrored into observable
 * properties. Sending resolves members' XMPP addresses and holds a per-conversation session lock.
 * It reuses a valid attached session or creates and attaches a new one, retrying after a delay
 * when a session with the same key is pending. Incoming sessions go to the conversation manager,
 * and session or client-wide state changes are queued onto m_asyncPropertyEvent. They are merged
 * into the m_chatMessageStatus table, whose changes raise OnChatMessageStatusChanged and refresh
 * every conversation chat.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Runtime.Serialization;
using Unity;
using CALBEREL.Atlas;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.XPhone.Model.Extensions;
using P = CALBEREL.XPhone.Model.ResX;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// The four command-provider interfaces share one lookup table, m_providerCommands, and each
    /// interface's AddCommand decides which toolbar commands fit its own context type.
    /// </summary>
    public class XPComponentChat : XPComponent, IXPCommandProvider<XPCToast>, IXPCommandProvider<XPConversation>, IXPCommandProvider<XPContact>, IXPCommandProvider<XPCMember>
    {
        /// <summary>
        /// Controls how SendChannelMessageAsync behaves when no usable session exists or a
        /// one-to-one session lacks its partner. Without CreateSession the call returns quietly
        /// instead of creating a session. Without AddMissingMembers a one-to-one session missing
        /// the primary member gets nothing sent.
        /// </summary>
        [Flags]
        public enum SendMessageFlags
        {
            Emtpy = 0,
            CreateSession = 1,
            AddMissingMembers = 2,

            Default = CreateSession | AddMissingMembers
        }

        /// <summary>
        /// Order matters here: InitCommands runs before any handler is registered, because the
        /// Channels setter calls CmdOpen and must not see it null. Root is added as an observer
        /// source only after all handlers exist, and the configuration component is added later in
        /// OnComponentsCreated.
        /// </summary>
        internal XPComponentChat(XPhoneClient a_root)
            : base(XPComponentType.Chat, a_root)
        {
            Attachments = new ATReadOnlyObservableCollection<XPChatAttachment>(m_chatAttachments, true);
            ConversationSessions = new ATReadOnlyObservableCollection<IMChatSession>(m_conversationSessions, true);

            InitCommands();

            //=> Init Properties
            m_observer.RegisterHandler<IMClient>(IMClient.ChannelsProperty, (s, c) =>
            {
                // IsOnline follows only the Conversation channel flag, not Chat. For example,
                // channels Conversation|Chat give true, and Chat alone gives false. Chat
                // availability is therefore checked separately through IsChannelOnline.
                Channels = s.Channels;
                IsOnline = Channels.HasFlag(IMChannels.Conversation);
            });
            // The client-wide status dictionary change is taken as a typed old/new pair and
            // queued, so that all status updates run one at a time on m_asyncPropertyEvent and not
            // on the notifying thread.
            m_observer.RegisterHandler<IMClient>(IMClient.ClientStateChatProperty, (s, c) => m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(c.OfType<IReadOnlyDictionary<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>>(null))));

            //=> Channel Config
            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.WorkplaceProperty, (s, c) => UpdateChannels());
            // Workplace and license changes both feed EvaluateChannels. The IM template only
            // affects whether attachments may be sent, so it needs just UpdateCanSend.
            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.LicenseProperty, (s, c) => UpdateChannels());
            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.IMTemplateProperty, (s, c) => UpdateCanSend());

            //=> Chat Message Status
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.IsClosedProperty, (s, c) =>
            {
                // A closed session stops being observed first. A chat session then has its status
                // recomputed, which removes it from its MessageStatus entry. A conversation
                // session leaves the tracked list and its monitor extension is removed and
                // disposed.
                m_observer.RemoveSource(s);

                switch (s.Channel)
                {
                    case IMChannels.Chat:
                        m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(s));
                        break;

                    case IMChannels.Conversation:
                        m_conversationSessions.Remove(s);
                        s.Extensions.TryRemoveFirstExtension(typeof(XPConversationSessionMonitor)).SafeDispose();
                        break;
                }
            });
            // Offline, local-state and newest-message changes all recompute the status entry of
            // the session through the same queue.
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.IsOfflineProperty, (s, c) => m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(s)));
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.LocalStateProperty, (s, c) => m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(s)));
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.MostRecentMemberMessageProperty, (s, c) => m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(s)));
            // A change of IsMUC passes verifyId, so the session is first detached from the entry
            // keyed by its RecentActiveId and then recorded under its current Id.
            m_observer.RegisterHandler<IMChatSession>(IMChatSession.IsMUCProperty, (s, c) => m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(s, false, true)));

            m_observer.RegisterHandler<XPhoneClient>(XPhoneClient.ClientUserStateProperty, (s, c) => UpdateUserState());
            m_observer.AddSource(Root);

            // Automatic attachment creation is opt-in through a component flag, while automatic
            // release is on unless a flag disables it.
            AutoCreateAttachments = (Root.ComponentFlags & XPComponentFlags.EnableAttachmentAutoCreate) != 0;
            AutoReleaseAttachments = (Root.ComponentFlags & XPComponentFlags.DisableAttachmentAutoRelease) == 0;
        }

        [ATSupportPropertyChanged(true)]
        public bool IsOnline
        {
            get => AutoGet(false);
            private set
            {
                // The change is logged and send capability is recomputed only when AutoSet reports
                // that the stored value actually changed.
                if (AutoSet(value))
                {
                    XPLog.Chat.INFO("XPComponentChat({0}).IsOnline={1}", new object[] { Root.Key, value }, ATLogLevel.Information);
                    UpdateCanSend();
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public IMChannels Channels
        {
            get => AutoGet(IMChannels.Empty);
            private set
            {
                var prev = Channels;
                if (AutoSet(value))
                {
                    XPLog.Chat.INFO("Channels changed from {0} to {1}", new object[] { prev, value });
                    // XOR isolates the flags that flipped. For example, prev Conversation and new
                    // Conversation|Chat give Chat, so send state and the open command refresh.
                    // Prev Conversation and new Conversation|DesktopSharing leave Chat unchanged
                    // and skip both.
                    if ((prev ^ value).HasFlag(IMChannels.Chat))
                    {
                        UpdateCanSend();
                        CmdOpen.RaiseFeaturesChanged(ATCommand.Feature.All);
                    }
                }
            }
        }

        /// <summary>
        /// Both fall back to ATUri.Empty while the client is not started (m_client null).
        /// </summary>
        public ATUri LocalEndpoint => Client?.Endpoint ?? ATUri.Empty;
        public ATUri LocalUser => Client?.User ?? ATUri.Empty;

        [ATSupportPropertyChanged(true)]
        public bool CanSendTextMessages
        {
            get => AutoGet(false);
            private set
            {
                var prev = CanSendTextMessages;
                if (AutoSet(value))
                {
                    XPLog.Chat.INFO("CanSendTextMessages changed from {0} to {1}", new object[] { prev, value });
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public bool CanSendAttachments
        {
            get => AutoGet(false);
            private set
            {
                var prev = CanSendAttachments;
                if (AutoSet(value))
                {
                    XPLog.Chat.INFO("CanSendAttachments changed from {0} to {1}", new object[] { prev, value });
                }
            }
        }

        public bool AutoCreateAttachments { get; set; }
        public bool AutoReleaseAttachments { get; set; }
        public ATReadOnlyObservableCollection<XPChatAttachment> Attachments { get; private set; }
        /// <summary>
        /// Builds an outgoing attachment from an arbitrary source and registers it by Id. The
        /// second tuple item from IMAttachment.CreateAsync is handed to the wrapper as well. A
        /// duplicate Id throws before the attachment reaches the public collection, and the state
        /// is set before it is added, so observers never see it without a pending state.
        /// </summary>
        public async Task<XPChatAttachment> CreateAttachmentAsync(object a_source, string a_message = null, string a_mimeType = null, byte[] a_thumbnail = null, bool a_autoUpload = true)
        {
            Tuple<IMAttachment, object> att = await IMAttachment.CreateAsync(a_source, a_message, a_mimeType, a_thumbnail).ContinueWithThreadPool();

            XPChatAttachment ret = new XPChatAttachment(this, att.Item1, true, att.Item2);
            if (!m_chatAttachmentsById.TryAdd(ret.Id, ret))
            {
                throw new InvalidOperationException();
            }

            if (a_autoUpload)
            {
                ret.SetState(XPChatAttachmentState.SendPendingAutoUpload, true);
            }
            else
            {
                ret.SetState(XPChatAttachmentState.SendPending, true);
            }
            m_chatAttachments.Add(ret);

            return ret;
        }
        /// <summary>
        /// Computed on every read, as a 120-size stretched thumbnail from IMThumbnailProvider.
        /// </summary>
        public byte[] DefaultThumbnail => IMThumbnailProvider.DefaultThumbnail(120, IMThumbnailProvider.IMThumbnailModes.Stretch);

        internal ATReadOnlyObservableCollection<IMChatSession> ConversationSessions { get; private set; }
        /// <summary>
        /// Returns a fresh list on each call. Conversation sessions without a monitor extension are
        /// skipped.
        /// </summary>
        internal IReadOnlyList<XPConversationSessionMonitor> ConversationMonitors => m_conversationSessions.Select(x => x.Extensions.Find<XPConversationSessionMonitor>()).Where(x => x != null).ToList();

        internal event EventHandler<ATEventArg<Tuple<DateTime, IMMessage, bool>>> OnChatMessageStatusChanged;
        [ATSupportPropertyChanged(true)]
        internal bool HasGlobalChatMessageStatus { get => AutoGet(false); private set => AutoSet(value); }
        [ATSupportPropertyChanged(true)]
        internal bool HasFeatureChat { get => AutoGet(false); private set => AutoSet(value); }
        /// <summary>
        /// Returns the last known message and the active-on-other-client flag for a chat session
        /// id, or null when no status entry exists for it.
        /// </summary>
        internal Tuple<IMMessage, bool> GetChatMessageStatus(DateTime a_sessionId)
        {
            if (m_chatMessageStatus.TryGetValue(a_sessionId, out MessageStatus data))
            {
                return Tuple.Create(data.Message, data.IsActiveOnOtherClient);
            }
            return null;
        }
        /// <summary>
        /// Chat sending needs both conditions: IsOnline, which tracks the Conversation flag, and
        /// the requested flag in the client's current channels.
        /// </summary>
        internal bool IsChannelOnline(IMChannels a_channel)
        {
            return IsOnline && Client.Channels.HasFlag(a_channel);
        }

        /// <summary>
        /// Exceptions thrown while starting the call are logged and turned into a completed false
        /// task. A conversation without a chat session also yields false.
        /// </summary>
        internal Task StartComposingAsync(XPConversation a_conversation)
        {
            try
            {
                if (a_conversation?.Chat is XPChatSession chat)
                {
                    return chat.Execute(s => s.StartComposingAsync(), Task.FromResult(false));
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
            return Task.FromResult(false);
        }
        /// <summary>
        /// Same pattern as StartComposingAsync: a missing chat session or a synchronous exception
        /// gives a completed false task.
        /// </summary>
        internal Task TakeNoticeAsync(XPConversation a_conversation)
        {
            try
            {
                if (a_conversation?.Chat is XPChatSession chat)
                {
                    return chat.Execute(s => s.TakeNoticeAsync(), Task.FromResult(false));
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// True as soon as any member can be reached by chat. It is false when the conversation is
        /// null, when chat is offline, or when there are no members.
        /// </summary>
        internal bool CanSendChatMessage(XPConversation a_conversation)
        {
            if (a_conversation == null || !IsChannelOnline(IMChannels.Chat))
            {
                return false;
            }
            foreach (var it in a_conversation.Members)
            {
                if (CanSendChatMessage(it))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the conversation's existing chat if it has one. Otherwise it resolves the XMPP
        /// addresses of all non-self members in parallel and creates an offline session, which is
        /// not yet connected, carrying the conversation's tag and key. The conversation's Chat is
        /// returned even when AttachChat refuses the new session. Errors are logged and rethrown.
        /// </summary>
        internal async Task<XPChatSession> GetOrCreateChatAsync(XPConversation a_conversation)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }
            try
            {
                if (a_conversation.GetOrCreateSelfMember() == null)
                {
                    throw new XPException("Failed creating Self-Member");
                }
                else
                {
                    XPChatSession ret = a_conversation.Chat;
                    if (ret != null)
                    {
                        return ret;
                    }

                    List<XPCMediaConnectorChat<IMChatMember>> membertags = a_conversation.Members.Where(m => !m.IsSelf).Select(m => new XPCMediaConnectorChat<IMChatMember>(m)).ToList();
                    IEnumerable<Task<ATUri>> membertagsXMPP = membertags.Select(m => m.Member.TryGetUriAsync(ATUri.UriKind.XMPP));
                    await Task.WhenAll(membertagsXMPP).ContinueWithThreadPool();
                    Tuple<IMChatSession, List<Tuple<ATUri, object>>> tmp = m_client.CreateOfflineSession(membertagsXMPP.Select(x => x.Result), IMChannels.Chat, a_conversation.IsConference, membertags, a_conversation.GetIMSessionTag(IMChannels.Chat), a_conversation.GetIMSessionKey(IMChannels.Chat));
                    if (a_conversation.AttachChat(tmp.Item1))
                    {
                        // Status tracking for the newly attached session is queued with
                        // observation enabled, and the task is not awaited.
                        ATCSServices.Forget(m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(tmp.Item1, true)));
                    }
                    return a_conversation.Chat;
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
                throw;
            }
        }

        /// <summary>
        /// Reconnects a conference chat to an existing server session. It returns false for
        /// one-to-one, terminated or offline conversations, and when the current chat can already
        /// send, because then nothing needs connecting. Without an explicit id it asks the
        /// conversation session for one, and without any id it does nothing. Exceptions are logged
        /// and give false.
        /// </summary>
        internal async Task<bool> TryConnectChatAsync(XPConversation a_conversation, DateTime? a_activeSessionId = null, bool? a_accept = true)
        {
            if (a_conversation == null || !a_conversation.IsConference || a_conversation.State == XPCState.Terminated || !IsChannelOnline(IMChannels.Chat))
            {
                return false;
            }

            try
            {
                XPChatSession chat = a_conversation.Chat;
                if (chat != null && chat.CanSendChatMessage())
                {
                    return false;
                }

                if (a_activeSessionId == null)
                {
                    XPConversationSession conversationSession = a_conversation.Session;
                    if (conversationSession != null)
                    {
                        a_activeSessionId = conversationSession.FindChatSession();
                    }
                }
                if (a_activeSessionId != null)
                {
                    chat = await a_conversation.GetOrCreateChatAsync().ContinueWithThreadPool();
                    return await chat.ConnectAsync(a_activeSessionId, a_accept).ContinueWithThreadPool();
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Retry loop around the private overload. For example, if the first keyed send reports a
        /// pending session X, the id is kept and keys are disabled. The next pass waits 3 s, tries
        /// to connect to X, and on success sends with the key again. Otherwise it waits another 3 s
        /// and sends without a key. A second pending report while keys are disabled is rethrown.
        /// </summary>
        internal async Task SendChatMessageAsync(XPConversation a_conversation, object a_messageOrAttachments)
        {
            DateTime? activeSessionId = null;
            bool enableSessionKey = true;
            while (true)
            {
                try
                {
                    if (activeSessionId != null)
                    {
                        //=> If a session is pending we have to wait before we try to connect - there might be an opened session we can reconnect with
                        await Task.Delay(PendingSessionRetry).ContinueWithThreadPool();

                        if (await TryConnectChatAsync(a_conversation, activeSessionId, true).ContinueWithThreadPool())
                        {
                            enableSessionKey = true;
                        }
                    }

                    if (!enableSessionKey)
                    {
                        //=> Await pending session to retry
                        await Task.Delay(PendingSessionRetry).ContinueWithThreadPool();
                    }

                    // Only an XPException wrapping IMSessionPendingException is retried. The
                    // private overload produces exactly that wrapper for pending sessions, and
                    // every other exception propagates.
                    await SendChatMessageAsync(a_conversation, a_messageOrAttachments, enableSessionKey).ContinueWithThreadPool();

                    //=> Success
                    break;
                }
                catch (XPException e)
                {
                    //=> Found pending session?
                    if (e.InnerException is IMSessionPendingException ie && enableSessionKey)
                    {
                        // After a pending report that followed a successful reconnect, the id is
                        // cleared so that the next pass skips connecting and only waits before
                        // sending without a key.
                        if (activeSessionId != null)
                        {
                            activeSessionId = null;
                        }
                        else
                        {
                            //=> Grab the id of the pending session
                            activeSessionId = ie.SessionId;
                        }

                        //=> Retry by using session-id instead of key
                        enableSessionKey = false;
                    }
                    else
                    {
                        //=> Rethrow
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Turns one attachment or a sequence of attachments into their underlying IM attachments
        /// and adds an action that marks them UploadPending. Any other payload, such as text,
        /// passes through unchanged with a null action.
        /// </summary>
        internal static Tuple<object, Action> ConvertAttachments(object a_messageOrAttachments)
        {
            if (a_messageOrAttachments is XPChatAttachment chatAttachmentImage)
            {
                return Tuple.Create<object, Action>(chatAttachmentImage.BaseAttachment, () => chatAttachmentImage.SetState(XPChatAttachmentState.UploadPending, true));
            }
            if (a_messageOrAttachments is IEnumerable<XPChatAttachment> chatAttachmentImages)
            {
                return Tuple.Create<object, Action>(chatAttachmentImages.Select(a => a.BaseAttachment), () => chatAttachmentImages.ForEach(a => a.SetState(XPChatAttachmentState.UploadPending, true)));
            }
            return Tuple.Create<object, Action>(a_messageOrAttachments, null);
        }
        /// <summary>
        /// Performs one send attempt for a chat message or attachments. The session lock is taken
        /// only when there is no meeting room, and it is released early once an existing chat can
        /// send, so that the actual send is not serialized. Otherwise a new session is created and
        /// attached, or the meeting room gets the chat media.
        /// </summary>
        async Task SendChatMessageAsync(XPConversation a_conversation, object a_messageOrAttachments, bool a_enableSessionKey)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }
            // Rejects payloads that the chat session type does not accept for this conference
            // mode, before any lock is taken.
            if (!XPChatSessionBase<IMChatMember>.VerifyChatMessage(a_messageOrAttachments, true, true, a_conversation.IsConference))
            {
                throw new ArgumentNullException("a_message");
            }

            bool setAttachChat = false;
            Tuple<IDisposable, bool> lck = null;
            try
            {
                if (a_conversation.MeetingRoom == null)
                {
                    lck = await a_conversation.GetIMSessionLock(IMChannels.Chat).LockAsync(Root.Main.ConversationManager.Caps.IMSessionLockTimeout).ContinueWithThreadPool();
                }
                if (a_conversation.GetOrCreateSelfMember() == null)
                {
                    throw new XPException("Failed creating Self-Member");
                }
                XPChatSession chat = a_conversation.Chat;
                {
                    // When the chat allows connecting, the most recent session id is offered for
                    // reconnection. For one-to-one conversations TryConnectChatAsync returns false
                    // at once.
                    DateTime? activeSessionId = null;
                    if (chat?.ChatConnectEnabled == true)
                    {
                        activeSessionId = a_conversation.ChatRecentSessionId;
                    }
                    await TryConnectChatAsync(a_conversation, activeSessionId).ContinueWithThreadPool();
                }
                // Read again because the reconnect attempt may have attached a new chat to the
                // conversation.
                chat = a_conversation.Chat;
                if (chat != null && chat.CanSendChatMessage(a_messageOrAttachments))
                {
                    lck?.Item1.SafeDispose();
                    lck = null;

                    // For one-to-one chats whose session has no active partners, the
                    // conversation's chat session record is refreshed before sending.
                    if (!a_conversation.IsConference && !chat.Execute(s => s.HasActivePartners, true))
                    {
                        await a_conversation.AutoAddOrUpdateSession(XPCMediaType.Chat, false).ContinueWithThreadPool();
                    }
                    await chat.SendChatMessageAsync(a_messageOrAttachments).ContinueWithThreadPool();
                }
                else
                {
                    //=> Check state of session, XMPP must be on
                    if (!IsChannelOnline(IMChannels.Chat))
                    {
                        throw new XPException("Chat offline");
                    }
                    if (a_conversation.State == XPCState.Terminated)
                    {
                        throw new XPException("Conversation terminated");
                    }

                    #region *** Start Meeting if Required ***
                    bool meeting = false;
                    // Meeting-room conversations hand the payload to the room and return without
                    // creating a session. Only a string becomes the initial chat message, because
                    // the as-cast gives null for attachments.
                    if (a_conversation.MeetingRoom != null)
                    {
                        await a_conversation.MeetingRoom.AddMediaAsync(new ATCMeetingRoom.AddMediaRequest { MediaToAdd = ATCMeetingMediaType.Chat, InitialChatMessage = a_messageOrAttachments as string }).ContinueWithThreadPool();
                        return;
                    }
                    meeting = await a_conversation.AutoStartMeeting(true).ContinueWithThreadPool();
                    #endregion

                    #region *** Get Members from Conversation ***
                    List<XPCMediaConnectorChat<IMChatMember>> membertags = a_conversation.Members.Where(m => !m.IsSelf).Select(m => new XPCMediaConnectorChat<IMChatMember>(m)).ToList();
                    // A one-to-one conversation with no other member and an offline chat gets a
                    // system message instead of a send.
                    if (!a_conversation.IsConference && membertags.Count == 0 && chat != null && chat.IsOffline)
                    {
                        chat.Execute(s => s.AddSystemMessageSelfNotAllowed());
                        return;
                    }
                    // The attach-pending flag is raised before the awaits below, and setAttachChat
                    // makes sure the finally block lowers it only when it was raised here.
                    a_conversation.SetAttachChatPending(true);
                    setAttachChat = true;
                    List<Task<ATUri>> membertagsXMPP = membertags.Select(m => m.Member.TryGetUriAsync(ATUri.UriKind.XMPP)).ToList();
                    await Task.WhenAll(membertagsXMPP).ContinueWithThreadPool();
                    #endregion

                    #region *** Update Remembered Members ***
                    await a_conversation.AutoAddOrUpdateSession(XPCMediaType.Chat, meeting, meeting).ContinueWithThreadPool();
                    #endregion

                    #region *** Compensate for Conference Attachments ***
                    string messageKey = null;
                    // The session key is left out when the outer retry loop disabled it after a
                    // pending-session report.
                    if (a_enableSessionKey)
                    {
                        messageKey = a_conversation.GetIMSessionKey(IMChannels.Chat);
                    }
                    Tuple<object, Action> attachments = ConvertAttachments(a_messageOrAttachments);
                    #endregion

                    // Conferences force a multi-user session. The existing chat's tag, if any, is
                    // folded into the new session tag.
                    Tuple<IMChatSession, List<Tuple<ATUri, object>>> ret = await m_client.CreateSessionAsync(membertagsXMPP.Select(x => x.Result), attachments.Item1, null, a_conversation.Subject, IMChannels.Chat, a_conversation.IsConference ? IMSessionFlags.ForceMUC : IMSessionFlags.Empty, null, null, membertags, a_conversation.GetIMSessionTag(IMChannels.Chat, chat?.Tag as ATCChatSessionTag), messageKey).ContinueWithThreadPool();
                    // Upload states are marked only after the session was created with the
                    // attachments.
                    if (attachments.Item2 != null)
                    {
                        attachments.Item2();
                    }

                    // If the conversation does not accept the new session, the session is closed
                    // so that it does not stay open unattached.
                    if (a_conversation.AttachChat(ret.Item1))
                    {
                        ATCSServices.Forget(m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(ret.Item1, true)));
                    }
                    else
                    {
                        await ret.Item1.CloseAsync(false).ContinueWithThreadPool();
                    }
                }
            }
            catch (IMSessionPendingException e)
            {
                XPLog.Chat.WARNING(e);
                throw new XPException("Chat with equal key pending", e);
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
                throw;
            }
            finally
            {
                // lck was set to null when it was released early, so the lock is never disposed
                // twice.
                if (setAttachChat)
                {
                    a_conversation.SetAttachChatPending(false);
                }

                if (lck != null)
                {
                    lck.Item1.SafeDispose();
                }
            }
        }

        /// <summary>
        /// An empty or null URI counts as self. Otherwise it is self only when a started client's
        /// user equals it.
        /// </summary>
        internal bool IsSelf(ATUri a_uri)
        {
            if (ATUri.IsUriNullOrEmpty(a_uri))
            {
                return true;
            }
            return m_client != null && m_client.User == a_uri;
        }

        /// <summary>
        /// A member with a chat session defers to that session. Without one, self is excluded and
        /// only VDir or XMPP URIs qualify. For example, a member with a Tel URI and no session
        /// gives false.
        /// </summary>
        internal bool CanSendChatMessage(XPCMember a_member)
        {
            if (a_member == null)
            {
                return false;
            }
            XPChatSession chat = a_member.FindMediaSource<XPChatSession>();
            if (chat != null)
            {
                return chat.CanSendChatMessage();
            }
            if (a_member.IsSelf)
            {
                return false;
            }
            ATUri uri = a_member.Uri;
            if (ATUri.IsUriNullOrEmpty(uri))
            {
                return false;
            }
            return uri.Kind == ATUri.UriKind.VDir || uri.Kind == ATUri.UriKind.XMPP;
        }

        /// <summary>
        /// Sends a hidden system message with no history on the Conversation channel, creating the
        /// session if needed. The attach callback registers the new session with the conversation
        /// and with the tracked conversation sessions. A pending-session report allows one retry
        /// without a key after 3 s, and a second report is rethrown.
        /// </summary>
        internal async Task SendConversationStatusAsync(XPConversation a_conversation, IExtensibleDataObject a_message, string a_messageKey = null)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }
            bool enableSessionKey = true;
            while (true)
            {
                if (!enableSessionKey)
                {
                    //=> Await pending session to retry
                    await Task.Delay(PendingSessionRetry).ContinueWithThreadPool();
                }
                try
                {
                    await SendChannelMessageAsync<XPConversationSession, IMConversationMember>(a_conversation.Session, a_conversation, IMChannels.Conversation, a_message, IMSessionFlags.Hidden | IMSessionFlags.DisableMessageHistory, IMMessageFlags.SystemMessage, TimeSpan.Zero, SendMessageFlags.Default, s =>
                    {
                        if (!a_conversation.AttachSession(s))
                        {
                            return false;
                        }
                        // Registered without starting attachment, since this component created the
                        // session itself.
                        AddConversationSession(s);
                        return true;
                    }, null, enableSessionKey, a_messageKey).ContinueWithThreadPool();
                }
                catch (XPException e)
                {
                    if (e.InnerException is IMSessionPendingException && enableSessionKey)
                    {
                        enableSessionKey = false;
                        continue;
                    }
                    throw;
                }
                break;
            }
        }

        /// <summary>
        /// Sends desktop-sharing control data. An initiation may create a new session and add
        /// missing members. Any other message uses Emtpy flags and DisableNewSessions, so it
        /// reaches only an existing valid session. Missing conference members are added when the
        /// sharer was newly opened. Pending sessions get one keyless retry after 3 s.
        /// </summary>
        public async Task SendDesktopSharingMessageAsync(XPConversation a_conversation, IExtensibleDataObject a_message, bool a_isInitiation = false)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }
            bool enableSessionKey = true;
            while (true)
            {
                if (!enableSessionKey)
                {
                    //=> Await pending session to retry
                    await Task.Delay(PendingSessionRetry).ContinueWithThreadPool();
                }
                try
                {
                    await SendChannelMessageAsync<XPDesktopSharingSession, IMDesktopSharingMember>(
                        a_conversation.DesktopSharing,
                        a_conversation,
                        IMChannels.DesktopSharing,
                        a_message,
                        IMSessionFlags.Empty,
                        a_isInitiation ? IMMessageFlags.SystemMessage : IMMessageFlags.SystemMessage | IMMessageFlags.DisableNewSessions,
                        TimeSpan.Zero,
                        a_isInitiation ? SendMessageFlags.Default : SendMessageFlags.Emtpy,
                        s => a_conversation.AttachDesktopSharing(s),
                        force => a_conversation.AutoAddOrUpdateSession(XPCMediaType.DesktopSharing, force, force),
                        enableSessionKey,
                        null,
                        true,
                        a_conversation.DesktopSharing?.IsSharerNewOpened(true) ?? false).ContinueWithThreadPool();
                }
                catch (XPException e)
                {
                    if (e.InnerException is IMSessionPendingException && enableSessionKey)
                    {
                        enableSessionKey = false;
                        continue;
                    }
                    throw;
                }
                break;
            }
        }

        /// <summary>
        /// Generic send for the Conversation and DesktopSharing channels. The lock is always taken
        /// and is released early when a valid session exists. A one-to-one session lacking the
        /// primary member has that member added together with the message, and otherwise the
        /// message is sent and conference members may be added. Without a valid session, one is
        /// created, persistent and multi-user, when the CreateSession flag is set.
        /// </summary>
        async Task SendChannelMessageAsync<TChannelSession, TChannelMember>(TChannelSession a_session, XPConversation a_conversation, IMChannels a_channel, IExtensibleDataObject a_message, IMSessionFlags a_sessionFlags, IMMessageFlags a_messageFlags, TimeSpan? a_sessionTimeout, SendMessageFlags a_flags, Func<IMChatSession, bool> a_attachSession, Func<bool, Task> a_updateSession, bool a_enableSessionKey, string a_messageKey = null, bool a_autoStartMeeting = false, bool a_addMissingMembers = false)
            where TChannelSession : XPChatSessionBase<TChannelMember>
            where TChannelMember : IMChatMemberBase, IExtensibleObject<TChannelMember>
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }
            if (a_attachSession == null)
            {
                throw new ArgumentNullException(nameof(a_attachSession));
            }

            Tuple<IDisposable, bool> lck = await a_conversation.GetIMSessionLock(a_channel).LockAsync(Root.Main.ConversationManager.Caps.IMSessionLockTimeout).ContinueWithThreadPool();
            try
            {
                if (a_conversation.GetOrCreateSelfMember() == null)
                {
                    throw new XPException("Failed creating Self-Member");
                }

                if (a_session != null && IMChatSession.IsValid(a_session.Session))
                {
                    lck.Item1.SafeDispose();
                    lck = null;

                    List<Task> tasks = new List<Task>();
                    List<XPCMediaConnectorChat<TChannelMember>> membertag = null;
                    List<Task<ATUri>> membertagXMPP = null;
                    // Adding the primary member carries the message itself, so SendMessageAsync is
                    // not called on this branch.
                    if (!a_conversation.IsConference && !a_session.HasMember(a_conversation.PrimaryMember))
                    {
                        if ((a_flags & SendMessageFlags.AddMissingMembers) == 0)
                        {
                            return;
                        }
                        if (a_updateSession != null)
                        {
                            await a_updateSession(false).ContinueWithThreadPool();
                        }

                        membertag = new List<XPCMediaConnectorChat<TChannelMember>> { new XPCMediaConnectorChat<TChannelMember>(a_conversation.PrimaryMember, a_session) };
                        membertagXMPP = membertag.Select(m => m.Member.TryGetUriAsync(ATUri.UriKind.XMPP)).ToList();
                        if (membertagXMPP.Count > 0)
                        {
                            await Task.WhenAll(membertagXMPP).ContinueWithThreadPool();
                            tasks.Add(a_session.Execute(s => s.AddMembersAsync(membertagXMPP.Select(x => x.Result), a_message, a_messageFlags, membertag), (Task<List<Tuple<ATUri, object>>>)null));
                        }
                    }
                    else
                    {
                        tasks.Add(a_session.Execute(s => s.SendMessageAsync(a_message, a_messageFlags, a_messageKey), (Task)null));

                        if (a_conversation.IsConference && a_addMissingMembers)
                        {
                            // Only conference members not yet in the session are added, and each
                            // add call carries the message as well.
                            membertag = a_conversation.Members.Where(m => !m.IsSelf && !a_session.HasMember(m)).Select(m => new XPCMediaConnectorChat<TChannelMember>(m, a_session)).ToList();
                            membertagXMPP = membertag.Select(m => m.Member.TryGetUriAsync(ATUri.UriKind.XMPP)).ToList();
                            if (membertagXMPP.Count > 0)
                            {
                                await Task.WhenAll(membertagXMPP).ContinueWithThreadPool();
                                tasks.Add(a_session.Execute(s => s.AddMembersAsync(membertagXMPP.Select(x => x.Result), a_message, a_messageFlags, membertag), (Task<List<Tuple<ATUri, object>>>)null));
                            }
                        }
                    }

                    // Execute's fallback value is null, so calls that produced no task are dropped
                    // before waiting.
                    tasks.RemoveAll(t => t == null);
                    if (tasks.Count > 0)
                    {
                        await Task.WhenAll(tasks).ContinueWithThreadPool();
                    }
                    return;
                }

                // No valid session and no permission to create one means the message is dropped
                // without error.
                if ((a_flags & SendMessageFlags.CreateSession) == 0)
                {
                    return;
                }

                //=> Check state of session, XMPP must be on
                if (!IsChannelOnline(a_channel))
                {
                    throw new XPException("Chat offline");
                }
                if (a_conversation.State == XPCState.Terminated)
                {
                    throw new XPException("Conversation terminated");
                }

                bool meeting = false;
                if (a_autoStartMeeting)
                {
                    meeting = await a_conversation.AutoStartMeeting(true).ContinueWithThreadPool();
                }

                // All non-self members get a connector with no session yet, and their XMPP
                // addresses resolve in parallel before the session is created.
                List<XPCMediaConnectorChat<TChannelMember>> membertags = a_conversation.Members.Where(m => !m.IsSelf).Select(m => new XPCMediaConnectorChat<TChannelMember>(m, null)).ToList();
                IEnumerable<Task<ATUri>> membertagsXMPP = membertags.Select(m => m.Member.TryGetUriAsync(ATUri.UriKind.XMPP));
                await Task.WhenAll(membertagsXMPP).ContinueWithThreadPool();

                if (a_updateSession != null)
                {
                    // The update callback learns whether a meeting was started, and desktop
                    // sharing uses that to force the session record.
                    await a_updateSession(meeting).ContinueWithThreadPool();
                }

                object sessionTag = a_conversation.GetIMSessionTag(a_channel);
                string sessionKey = null;
                if (a_enableSessionKey)
                {
                    sessionKey = a_conversation.GetIMSessionKey(a_channel);
                }

                // New sessions are always ForceMUC and Persistent, combined with the caller's
                // flags. The session key is omitted after a pending-session retry.
                Tuple<IMChatSession, List<Tuple<ATUri, object>>> ret = await m_client.CreateSessionAsync(membertagsXMPP.Select(x => x.Result), a_message, a_messageFlags, a_conversation.Subject, a_channel, IMSessionFlags.ForceMUC | IMSessionFlags.Persistent | a_sessionFlags, null, a_sessionTimeout, membertags, sessionTag, sessionKey, a_messageKey).ContinueWithThreadPool();
                // A session the caller refuses to attach is closed at once.
                if (!a_attachSession(ret.Item1))
                {
                    await ret.Item1.CloseAsync(false).ContinueWithThreadPool();
                }
            }
            catch (IMSessionPendingException e)
            {
                XPLog.Chat.WARNING(e);
                throw new XPException("Chat with equal key pending", e);
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
                throw;
            }
            finally
            {
                if (lck != null)
                {
                    lck.Item1.SafeDispose();
                }
            }
        }

        internal IMClient Client => m_client;
        /// <summary>
        /// Every new connection clears the cache of session ids known to be missing.
        /// </summary>
        protected override void OnConnectionStateChanged(XPComponentServer a_source, PropertyChangedEventArgs a_change)
        {
            base.OnConnectionStateChanged(a_source, a_change);

            if (a_source.ConnectionState == ATConnectionState.Connected)
            {
                //=> Every new connection resets the cache of SessionId which is known not to exist.
                lock (m_invalidChatSessionCache)
                {
                    m_invalidChatSessionCache.Clear();
                }
            }
        }
        /// <summary>
        /// Providers are registered once all components exist. The configuration component is
        /// observed only now, because it may not be available during construction.
        /// </summary>
        internal override void OnComponentsCreated()
        {
            base.OnComponentsCreated();

            Root.Main.CommandManager.RegisterCommandProvider<XPCToast>(this);
            Root.Main.CommandManager.RegisterCommandProvider<XPConversation>(this);
            Root.Main.CommandManager.RegisterCommandProvider<XPContact>(this);
            Root.Main.CommandManager.RegisterCommandProvider<XPCMember>(this);

            //=> After all components registered itself
            m_observer.AddSource(Root.GetComponent<XPComponentConfiguration>());
        }
        /// <summary>
        /// Does nothing when a client already exists. Otherwise it builds and configures the
        /// client, subscribes to its events, observes it, and registers with the channels allowed
        /// by configuration. Any failure is logged and puts the component into an error state, and
        /// base.StartAsync runs in either case.
        /// </summary>
        internal override async Task StartAsync()
        {
            try
            {
                using (await m_lockStartStop.LockAsync().ContinueWithThreadPool())
                {
                    if (m_client == null)
                    {
                        #region *** Init Properties ***
                        m_client = new IMClient(Root.Unity, XPLog.Chat, Root.LocalTimeZone, IMChannels.Chat);
                        m_client.ChannelTypedChatMembers = true;
                        // Noticed-status updates for chat messages are sent only when the
                        // component flag enables them.
                        m_client.MessageStatusNoticedUpdate = Root.ComponentFlags.HasFlag(XPComponentFlags.EnableChatMessageStatusNoticedUpdate);

                        m_client.CommandMessage_LoadRecentMessages = true;
                        m_client.CommandMessage_Midnight = true;

                        m_client.OnNewChatSession += OnNewChatSession;
                        m_client.OnAlertChatSession += OnAlertChatSession;

                        m_observer.AddSource(m_client);
                        Channels = m_client.Channels;

                        // HasFeatureChat reflects what configuration allows. It does not depend on
                        // what the client reports back.
                        var channels = EvaluateChannels();
                        HasFeatureChat = channels.HasFlag(IMChannels.Chat);
                        await m_client.RegisterAsync(null, null, IMState.Registered, channels, 0).ContinueWithThreadPool();
                        XPLog.Chat.INFO("Channels initialized to: {0}", new object[] { channels });

                        UpdateUserState();
                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
                SetErrorStateFromStart(e);
            }

            await base.StartAsync().ContinueWithThreadPool();
        }
        internal override async Task StopAsync()
        {
            try
            {
                using (await m_lockStartStop.LockAsync().ContinueWithThreadPool())
                {
                    if (m_client != null)
                    {
                        //=> Make sure the property IsOnline is cleared
                        m_observer.RemoveSource(m_client);
                        IsOnline = false;

                        m_client.OnNewChatSession -= OnNewChatSession;
                        m_client.OnAlertChatSession -= OnAlertChatSession;

                        m_client.SafeDispose();
                        m_client = null;
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }

            // All attachments are force-released after the client is gone. ToList takes a snapshot
            // first, because ReleaseAttachment removes items from the collection being read.
            Attachments.ToList().ForEach(a => ReleaseAttachment(a.Id, true));

            await base.StopAsync().ContinueWithThreadPool();
        }

        /// <summary>
        /// Three-state answer for a session id. A known status entry returns its own rule, and an
        /// id cached as missing returns null. Otherwise the client is asked: a chat-channel session
        /// gives true unless its state is gone. Any other result caches the id as missing and
        /// returns null, and exceptions also give null.
        /// </summary>
        internal bool? CanContinueExistingChatSession(DateTime a_sessionId)
        {
            bool? ret = null;
            try
            {
                if (m_chatMessageStatus.TryGetValue(a_sessionId, out MessageStatus data))
                {
                    ret = data.CanContinueExistingChatSession;
                }
                else
                {
                    lock (m_invalidChatSessionCache)
                    {
                        if (m_invalidChatSessionCache.Contains(a_sessionId))
                        {
                            return ret;
                        }
                    }

                    var state = m_client.GetSessionState(a_sessionId);
                    if (state != null && state.Item4 == IMChannels.Chat)
                    {
                        ret = state.Item2.IsNotGone();
                        XPLog.Chat.TRACE(() => $"Continue for {IMChatSession.FormatSessionId(a_sessionId)}: {ret}, IsMUC={state.Item3}");
                    }
                    else
                    {
                        lock (m_invalidChatSessionCache)
                        {
                            m_invalidChatSessionCache.Add(a_sessionId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
            return ret;
        }

        /// <summary>
        /// Scans every status entry and returns the first id whose client state shows an active
        /// endpoint with this partner. Dictionary order is not defined, so with several matches any
        /// one may be returned.
        /// </summary>
        internal DateTime? FindChatRecentSessionId(ATUri a_partner)
        {
            if (a_partner == null)
            {
                return null;
            }
            foreach (var it in m_chatMessageStatus.Values)
            {
                DateTime? ret = it.FindChatRecentSessionId(a_partner);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// A forced release cancels the attachment first, while a normal release leaves active
        /// attachments alone. On removal the attachment is marked released and leaves the public
        /// collection. Unknown ids are ignored.
        /// </summary>
        internal void ReleaseAttachment(Guid a_id, bool a_force = false)
        {
            if (m_chatAttachmentsById.TryGetValue(a_id, out var chatAttachment))
            {
                if (a_force)
                {
                    chatAttachment.Cancel();
                }
                else if (chatAttachment.IsActive)
                {
                    return;
                }

                if (m_chatAttachmentsById.TryRemove(a_id, out chatAttachment))
                {
                    chatAttachment.IsReleased = true;
                    m_chatAttachments.Remove(chatAttachment);
                    XPLog.Chat.TRACE(chatAttachment);
                }
            }
        }

        /// <summary>
        /// Returns the attachment registered for the file GUID, or creates one. It counts as sent
        /// by this user when the sender's XMPP user equals the client's user. The created flag is
        /// set only inside the factory, so the trace appears only for new entries.
        /// </summary>
        internal XPChatAttachment GetOrCreateAttachment(IMMessage a_message, IMAttachment a_attachment)
        {
            if (a_message == null)
            {
                throw new ArgumentNullException(nameof(a_message));
            }
            if (a_attachment == null)
            {
                throw new ArgumentNullException(nameof(a_attachment));
            }
            var client = m_client;
            if (client == null)
            {
                throw new XPException("Chat offline");
            }

            bool created = false;
            XPChatAttachment ret = m_chatAttachmentsById.GetOrAdd(a_attachment.FileGuid, id =>
            {
                var att = new XPChatAttachment(this, a_attachment, a_message.Sender.ToXMPPUser() == client.User);
                m_chatAttachments.Add(att);
                created = true;
                return att;
            });
            if (created)
            {
                XPLog.Chat.TRACE(ret);
            }
            return ret;
        }

        /// <summary>
        /// Returns null for a null argument or an unknown file GUID.
        /// </summary>
        internal XPChatAttachment GetAttachment(IMAttachment a_attachment)
        {
            if (a_attachment == null)
            {
                return null;
            }

            XPChatAttachment ret = null;
            if (!m_chatAttachmentsById.TryGetValue(a_attachment.FileGuid, out ret))
            {
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Does nothing unless the message carries attachments and auto-creation is enabled.
        /// Reading the message's Attachments runs on a thread-pool task, and any exception there is
        /// swallowed.
        /// </summary>
        internal void StartAutoCreateAttachments(XPChatMessage a_message)
        {
            if (a_message == null || !a_message.IsAttachmentMessage || !AutoCreateAttachments)
            {
                return;
            }

            Task.Run(() =>
            {
                try
                {
                    int count = a_message.Attachments.Count;
                    if (count > 0)
                    {
                        XPLog.Chat.TRACE("Created {0} attachments", new object[] { count });
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Non-forced, so an attachment that is still active is kept even when auto-release is on.
        /// </summary>
        internal void AutoReleaseAttachment(XPChatAttachment a_attachment)
        {
            if (a_attachment == null)
            {
                return;
            }

            if (a_attachment.IsReleased || AutoReleaseAttachments)
            {
                ReleaseAttachment(a_attachment.Id);
            }
        }

        /// <summary>
        /// Reopens an existing desktop-sharing session by id, and any other channel throws. It
        /// returns null when the client is stopped, when creating the offline session fails, when
        /// connecting fails (the session is then closed), or on any exception.
        /// </summary>
        internal async Task<IMChatSession> OpenSessionAsync(IMChannels a_channel, DateTime a_sessionId)
        {
            if (a_channel != IMChannels.DesktopSharing)
            {
                throw new InvalidOperationException();
            }
            try
            {
                if (m_client == null)
                {
                    return null;
                }

                IMChatSession session = m_client.CreateOfflineSession(null, a_channel, true, null, null).Item1;
                if (session == null)
                {
                    return null;
                }

                if (await session.ConnectAsync(a_sessionId, 0, -1).ContinueWithThreadPool())
                {
                    XPLog.Chat.INFO("Opening existing session succeeded: {0}", new object[] { session });
                    return session;
                }

                XPLog.Chat.INFO(() => $"Opening existing session {IMChatSession.FormatSessionId(a_sessionId)} failed: {session}");
                await session.CloseAsync(true).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Delay shared by all three pending-session retry loops.
        /// </summary>
        static readonly TimeSpan PendingSessionRetry = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Stands for a removed client state entry. Its null third item routes it through the
        /// clearing branch of the dictionary-based status update.
        /// </summary>
        static readonly Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri> m_emptyMessageStatus = Tuple.Create(IMClientState.NoEndpoints, (IReadOnlyList<ATUri>)null, (ATUri)null);

        /// <summary>
        /// Tracks a conversation-channel session and ignores any other channel. If the session was
        /// already closed when observation began, its close event may have been missed, so it is
        /// untracked at once. A monitor is attached only on request, and attachment starts only
        /// when the monitor was newly added.
        /// </summary>
        void AddConversationSession(IMChatSession a_session, bool a_startAttachSession = false)
        {
            if (a_session == null || a_session.Channel != IMChannels.Conversation)
            {
                return;
            }
            m_conversationSessions.TryAdd(a_session);

            //=> Only required if chat-session was fetched from server and created local
            m_observer.TryAddSource(a_session);
            if (a_session.IsClosed)
            {
                m_observer.RemoveSource(a_session);
                m_conversationSessions.Remove(a_session);
                return;
            }

            if (!a_startAttachSession)
            {
                return;
            }

            var tmp = a_session.Extensions.GetOrAddExtensionEx(() => new XPConversationSessionMonitor(Root));
            if (tmp.Item2)
            {
                //=> Try to attach it (if found)
                tmp.Item1.StartAttachSession();
            }
        }

        /// <summary>
        /// Event handler for incoming sessions. Sessions without a self member are ignored. Chat
        /// and desktop-sharing sessions default to closing unless the conversation manager adopts
        /// them, while meeting-tagged chats are always kept. Conversation sessions are tracked with
        /// attachment started. Errors are logged, and the closing step afterwards runs regardless.
        /// </summary>
        async void OnNewChatSession(object sender, IMNewChatSessionEventArgs e)
        {
            IMChatSession sharedSession = null;
            bool close = false;

            try
            {
                //=> Ignore sessions without own member
                if (e.Session.Members.FirstOrDefault(m => m.IsSelf) == null)
                {
                    return;
                }

                IMChatSession session = null;
                switch (e.Session.Channel)
                {
                    case IMChannels.Chat:
                        {
                            ATCChatSessionTag tag = ATCChatSessionTag.GetTag(e.Session);
                            bool updateStatus = true;
                            e.AutoClose = false;
                            close = true;
                            // Meeting-tagged chats are handed over without waiting. Status
                            // tracking then runs only if the conversation returned a chat session.
                            if (tag != null && tag.MeetingVersion >= 1)
                            {
                                close = false;
                                Root.Main.ConversationManager.AddOrCreate(e.Session, e.Message, c => sharedSession = c.Chat?.Session);
                                updateStatus = sharedSession != null;
                            }
                            else
                            {
                                session = await WaitOnConversationSession(e.Session).ContinueWithThreadPool();

                                //=> Make sure the ChatSession will be in MediaLock state
                                using (await Root.Main.ConversationManager.MediaLockAsync(nameof(OnNewChatSession) + "/Chat").ContinueWithThreadPool())
                                {
                                    Root.Main.ConversationManager.AddOrCreate(e.Session, e.Message, c =>
                                    {
                                        // The incoming session is closed unless it is the very
                                        // session the conversation now holds as its chat.
                                        close = !Equals(c.Chat, e.Session);
                                        sharedSession = c.Chat?.Session;
                                    });
                                    XPConversationSessionMonitor.RunAttachSession(session, true);
                                }
                            }

                            if (!close && updateStatus)
                            {
                                ATCSServices.Forget(m_asyncPropertyEvent.EnqueueAction(() => UpdateChatMessageStatus(e.Session, true)));
                            }
                            break;
                        }

                    case IMChannels.Conversation:
                        {
                            e.AutoClose = false;
                            AddConversationSession(e.Session, true);
                            break;
                        }

                    case IMChannels.DesktopSharing:
                        {
                            e.AutoClose = false;
                            close = true;
                            session = await WaitOnConversationSession(e.Session).ContinueWithThreadPool();

                            //=> Make sure the DesktopSession will be in MediaLock state
                            using (await Root.Main.ConversationManager.MediaLockAsync(nameof(OnNewChatSession) + "/DesktopSharing").ContinueWithThreadPool())
                            {
                                Root.Main.ConversationManager.AddOrCreate(e.Session, e.Message, c =>
                                {
                                    close = !Equals(c.DesktopSharing, e.Session);
                                    sharedSession = c.DesktopSharing?.Session;
                                });
                                XPConversationSessionMonitor.RunAttachSession(session, true);
                            }
                            break;
                        }
                }
            }
            catch (Exception e2)
            {
                XPLog.Chat.ERROR(e2);
            }

            try
            {
                // A rejected session is only released when the conversation already holds a
                // session of its own. Otherwise it is closed outright.
                if (close)
                {
                    if (sharedSession != null)
                    {
                        e.Session.Release();
                    }
                    else
                    {
                        await e.Session.CloseAsync(false).ContinueWithThreadPool();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Polls every 350 ms for the conversation-channel session named in the session's tag,
        /// until a monitor has attached it or it records an attach time. The timer starts on the
        /// first miss and gives up after the configured ConversationSessionWait. It returns null
        /// without a tag, when the tag's id is DateTime.MinValue, or on timeout.
        /// </summary>
        internal async Task<IMChatSession> WaitOnConversationSession(IMChatSession a_session)
        {
            ATCChatSessionTag tag = ATCChatSessionTag.GetTag(a_session);
            if (tag == null)
            {
                XPLog.Chat.TRACE("Conversation status not found for session {0}", new object[] { a_session });
                return null;
            }
            XPLog.Chat.TRACE("Conversation status {0} for session {1}", new object[] { tag, a_session });
            if (tag.ConversationSessionId != DateTime.MinValue)
            {
                //=> Tag has reference and is expected in Conversation-Channel
                //   Wait until we find this session.
                Stopwatch watch = null;
                try
                {
                    do
                    {
                        var otherSession = m_conversationSessions.FirstOrDefault(s => s.Id == tag.ConversationSessionId);
                        var attachCount = XPConversationSessionMonitor.GetAttachCount(otherSession);
                        var attached = XPConversationSession.GetAttached(otherSession);
                        if (attachCount > 0 || attached != DateTime.MinValue)
                        {
                            XPLog.Chat.TRACE("Conversation status session found: {0}, {1}, attached={2}, attachCount={3}", new object[] { tag, otherSession, attached, attachCount });
                            return otherSession;
                        }
                        if (watch == null)
                        {
                            watch = Stopwatch.StartNew();
                        }
                        else if (watch.Elapsed > Root.Main.ConversationManager.Caps.ConversationSessionWait)
                        {
                            XPLog.Chat.TRACE("Conversation status timeout: {0}", new object[] { tag });
                            break;
                        }
                        XPLog.Chat.TRACE("Conversation status enter delay: {0}", new object[] { tag });
                        await Task.Delay(350).ContinueWithThreadPool();
                    } while (true);
                }
                finally
                {
                    if (watch != null)
                    {
                        watch.Stop();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Conversation-channel alerts are ignored. Other alerts become a toast on the conversation
        /// chat that wraps the alerted session, if there is one.
        /// </summary>
        void OnAlertChatSession(object sender, IMAlertChatSessionEventArgs e)
        {
            try
            {
                if (e.Session.Channel == IMChannels.Conversation)
                {
                    return;
                }

                XPChatSession session = Root.Main.ConversationManager.Conversations.Select(c => c.Chat).Where(c => c != null).FirstOrDefault(c => c.Session == e.Session);
                if (session != null)
                {
                    session.SetToast(e.Message);
                }
            }
            catch (Exception e2)
            {
                XPLog.Chat.ERROR(e2);
            }
        }

        /// <summary>
        /// Every conversation's chat re-evaluates whether it can connect. The count serves only the
        /// trace.
        /// </summary>
        void RaiseCanConnectChanged()
        {
            int count = 0;
            foreach (var it in Root.Main.ConversationManager.Conversations)
            {
                var chat = it.Chat;
                if (chat != null)
                {
                    chat.RaiseCanConnectChanged();
                    ++count;
                }
            }
            XPLog.Chat.TRACE("Found {0} chats", new object[] { count });
        }

        /// <summary>
        /// Computes which session ids changed in the client-wide dictionary. A null new value
        /// clears every entry, and a null old value takes every new item. Otherwise it takes new
        /// ids, ids whose Item1 state differs, and removed ids as empty status. For example, old
        /// {A:HasEndpoints, C:…} and new {A:HasEndpoints|HasLocalEndpoint, B:…} yield A, B, and C
        /// as empty. Changes only in Item2 or Item3 are ignored.
        /// </summary>
        void UpdateChatMessageStatus(PropertyChangedEventArgs<IReadOnlyDictionary<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>> a_change)
        {
            if (a_change == null)
            {
                return;
            }

            List<KeyValuePair<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>> changed = null;
            bool hasGlobalChatMessageStatus = true;
            MessageStatus data;
            if (a_change.NewValue == null)
            {
                hasGlobalChatMessageStatus = false;
                changed = m_chatMessageStatus.Values.Select(x => new KeyValuePair<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>(x.Id, m_emptyMessageStatus)).ToList();
            }
            else if (a_change.OldValue == null)
            {
                changed = a_change.NewValue.ToList();
            }
            else
            {
                changed = new List<KeyValuePair<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>>();
                foreach (var it in a_change.NewValue)
                {
                    if (a_change.OldValue.TryGetValue(it.Key, out var status))
                    {
                        if (status.Item1 != it.Value.Item1)
                        {
                            changed.Add(it);
                        }
                    }
                    else
                    {
                        changed.Add(it);
                    }
                }

                foreach (var it in a_change.OldValue)
                {
                    if (!a_change.NewValue.ContainsKey(it.Key))
                    {
                        changed.Add(new KeyValuePair<DateTime, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri>>(it.Key, m_emptyMessageStatus));
                    }
                }
            }

            var changedFlat = new Lazy<List<Tuple<DateTime, IMMessage, bool>>>();
            bool fire = false;
            foreach (var it in changed)
            {
                // A null third item clears the client state, but only on existing entries, which
                // are never created here.
                if (it.Value.Item3 == null) //=> Self
                {
                    if (m_chatMessageStatus.TryGetValue(it.Key, out data))
                    {
                        fire = false;
                        if (data.SetClientState(null))
                        {
                            fire = true;
                        }
                        if (data.SetActiveOnOtherClient())
                        {
                            fire = true;
                        }
                        // An entry with no sessions and no client state is removed. If it became
                        // valid again between the check and the removal, it is put back and no
                        // event fires.
                        if (!data.IsValid && m_chatMessageStatus.TryRemove(data.Id, out data) && data.IsValid)
                        {
                            fire = false;
                            m_chatMessageStatus.TryAdd(data.Id, data);
                        }
                        if (fire)
                        {
                            changedFlat.Value.Add(Tuple.Create(data.Id, data.Message, data.IsActiveOnOtherClient));
                        }
                    }
                }
                else
                {
                    // Unknown ids get a new entry, which always fires. Known ones fire only when
                    // Item1 or the active-on-other-client flag changed.
                    data = m_chatMessageStatus.AddOrUpdate(it.Key, _ =>
                    {
                        var ret = new MessageStatus(this, it.Key, null, null, it.Value);
                        changedFlat.Value.Add(Tuple.Create(ret.Id, ret.Message, ret.IsActiveOnOtherClient));
                        return ret;
                    }, (key, current) =>
                    {
                        fire = false;
                        if (current.SetClientState(it.Value))
                        {
                            fire = true;
                        }
                        if (current.SetActiveOnOtherClient())
                        {
                            fire = true;
                        }
                        if (fire)
                        {
                            changedFlat.Value.Add(Tuple.Create(current.Id, current.Message, current.IsActiveOnOtherClient));
                        }
                        return current;
                    });
                }
            }

            if (changedFlat.IsValueCreated)
            {
                foreach (var it in changedFlat.Value)
                {
                    XPLog.Chat.TRACE(() => $"MessageStatus of Chat-Session {IMChatSession.FormatSessionId(it.Item1)} has changed to {it.Item2}, IsActiveOnOtherClient={it.Item3}");
                    OnChatMessageStatusChanged.SaveInvoke(this, new ATEventArg<Tuple<DateTime, IMMessage, bool>>(it));
                }
                RaiseCanConnectChanged();
            }
            // Stays false only while the client reports no dictionary at all.
            HasGlobalChatMessageStatus = hasGlobalChatMessageStatus;
        }
        /// <summary>
        /// Updates the status entry for one chat session, and any other channel is ignored. When
        /// asked, the session is observed. IsClosed is checked again after adding it, because the
        /// session may close in between and its close event would be missed.
        /// </summary>
        void UpdateChatMessageStatus(IMChatSession a_session, bool a_addObserver = false, bool a_verifyId = false)
        {
            if (a_session == null || a_session.Channel != IMChannels.Chat)
            {
                return;
            }
            if (a_addObserver && !a_session.IsClosed)
            {
                m_observer.TryAddSource(a_session);
                if (a_session.IsClosed)
                {
                    m_observer.RemoveSource(a_session);
                }
            }

            var changed = new Lazy<List<Tuple<DateTime, IMMessage, bool>>>();
            bool fire = false;
            MessageStatus data;
            // A closed or offline session is removed from every entry. Entries that did not hold
            // it are still updated for an offline one-to-one partner with a recent session there.
            // The message clears only when no sessions remain, and entries left with neither
            // sessions nor client state are removed.
            if (a_session.IsClosed || a_session.IsOffline)
            {
                foreach (var it in m_chatMessageStatus.Values.ToList())
                {
                    data = it;

                    // If partner is offline, try to find a recent session for that partner
                    IMChatMemberBase partner = null;
                    if (a_session.IsOffline && !a_session.IsMUC)
                    {
                        partner = a_session.Partner;
                    }
                    if (!data.Sessions.Remove(a_session))
                    {
                        if (partner == null || !data.FindChatRecentSessionId(partner.User).HasValue)
                        {
                            continue;
                        }
                    }

                    fire = false;
                    if (data.SetMessage(null))
                    {
                        fire = true;
                    }
                    if (data.SetActiveOnOtherClient())
                    {
                        fire = true;
                    }
                    if (!data.IsValid && m_chatMessageStatus.TryRemove(data.Id, out data) && data.IsValid)
                    {
                        fire = false;
                        m_chatMessageStatus.TryAdd(data.Id, data);
                    }
                    if (fire)
                    {
                        changed.Value.Add(Tuple.Create(data.Id, data.Message, data.IsActiveOnOtherClient));
                    }
                }
            }
            else
            {
                if (a_verifyId)
                {
                    if (a_session.RecentActiveId != null)
                    {
                        if (m_chatMessageStatus.TryGetValue(a_session.RecentActiveId.Value, out data))
                        {
                            data.Sessions.Remove(a_session);
                        }
                    }
                }

                // An update keeps only a newer message, judged by MessageId, and adds the session
                // to the entry's set. A new entry always fires.
                IMMessage msg = a_session.MostRecentMemberMessage;
                data = m_chatMessageStatus.AddOrUpdate(a_session.Id, k =>
                {
                    var ret = new MessageStatus(this, a_session.Id, a_session, msg);
                    changed.Value.Add(Tuple.Create(ret.Id, ret.Message, ret.IsActiveOnOtherClient));
                    return ret;
                }, (key, current) =>
                {
                    fire = false;
                    if (current.SetMessage(msg))
                    {
                        fire = true;
                    }
                    if (current.SetActiveOnOtherClient())
                    {
                        fire = true;
                    }
                    if (fire)
                    {
                        changed.Value.Add(Tuple.Create(current.Id, current.Message, current.IsActiveOnOtherClient));
                    }
                    current.Sessions.TryAdd(a_session);
                    return current;
                });
            }

            if (changed.IsValueCreated)
            {
                foreach (var it in changed.Value)
                {
                    XPLog.Chat.TRACE(() => $"MessageStatus of Chat-Session {IMChatSession.FormatSessionId(it.Item1)} has changed to {it.Item2}, IsActiveOnOtherClient={it.Item3}");
                    OnChatMessageStatusChanged.SaveInvoke(this, new ATEventArg<Tuple<DateTime, IMMessage, bool>>(it));
                }
                RaiseCanConnectChanged();
            }
        }
        /// <summary>
        /// Every message counts as noticed only while the user state is Active, and the setting is
        /// skipped while the client is stopped.
        /// </summary>
        void UpdateUserState()
        {
            var client = m_client;
            if (client != null)
            {
                client.AllMessagesNoticed = Root.ClientUserState == XPClientUserState.Active;
            }
        }

        /// <summary>
        /// Both flags change inside one suspended notification scope. Attachments need text
        /// sending, client support, and a template that allows attachments and has the file table
        /// enabled. client is dereferenced only after CanSendTextMessages proved it non-null.
        /// </summary>
        void UpdateCanSend()
        {
            var client = m_client;
            var config = Root.GetComponent<XPComponentConfiguration>();
            using (SuspendPropertyChanged())
            {
                CanSendTextMessages = client != null && IsOnline && Channels.HasFlag(IMChannels.Chat);
                CanSendAttachments = CanSendTextMessages && client.AttachmentsSupported && config?.IMTemplate?.AttachmentsAllow == true && config?.IMTemplate?.IsFileTableEnabled == true;
            }
        }

        void InitCommands()
        {
            // Open-chat command for contacts. Executing creates a chat conversation. One predicate
            // needs the client online and running and the contact not blocked. The other needs a
            // non-temporary-XMPP contact, the Chat channel, and a URI of kind VDir, Mailto, XMPP,
            // Tel or Sip. Blocked contacts get a different tooltip.
            CmdOpen = new ATCommand<XPContact>(ATCommandId.ChatOpen, (c, cd) =>
            {
                return Task.FromResult(Root.Main.ConversationManager.Create(c, XPCReason.Chat, null, true, cd));
            }, (c, cd) => Root.State == XPClientState.OnlineAndRunning && c.PresenceRoleAndRights?.IsBlockedContact != true, (c, cd) =>
            {
                if (c != null && !c.IsTemporaryXmpp && Channels.HasFlag(IMChannels.Chat))
                {
                    switch (c.Uri.Kind)
                    {
                        case ATUri.UriKind.VDir:
                            return true;

                        case ATUri.UriKind.Mailto:
                        case ATUri.UriKind.XMPP:
                        case ATUri.UriKind.Tel:
                        case ATUri.UriKind.Sip:
                            return true;
                    }
                }
                return false;
            }, null, (c, cd) => P.Ids_Cmd_ChatOpenObj, (c, cd) => c.PresenceRoleAndRights?.IsBlockedContact == true ? P.Ids_Cmd_CantChatOpenWithBlockedPersonTTObj : P.Ids_Cmd_ChatOpenTTObj, null, ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText, ATCommand.Feature.All);
            // Start-chat command for conversations: the conversation must not be locked or closed,
            // must have no active chat, the user must be moderator, and the Chat channel must be
            // enabled.
            CmdStart = new ATCommand<XPConversation>(ATCommandId.ChatStart, (c, cd) => c.SendChatMessageAsync(), (c, cd) => Root.State == XPClientState.OnlineAndRunning, (c, cd) => c != null && (c.Flags & (XPCFlags.Locked | XPCFlags.Closed)) == 0 && (c.MediaFlags & XPCMediaFlags.ChatActive) == 0 && c.Flags.IsModerator() && Channels.HasFlag(IMChannels.Chat), null, (c, d) => P.Ids_Cmd_ChatStartObj, (c, d) => P.Ids_Cmd_ChatStartTooltipObj, null, ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText, ATCommand.Feature.All);
        }
        ATCommand CmdOpen { get; set; }
        ATCommand CmdStart { get; set; }

        /// <summary>
        /// One table serves all four providers. Lookup uses the context type passed in, so any
        /// unlisted type gives null.
        /// </summary>
        static readonly Dictionary<Type, List<ATCommandId>> m_providerCommands = new Dictionary<Type, List<ATCommandId>>
        {
            { typeof(XPCToast), new List<ATCommandId> { ATCommandId.ConversationJoin } },
            { typeof(XPConversation), new List<ATCommandId> { ATCommandId.ConversationClipboard, ATCommandId.ChatStart, ATCommandId.ConversationSessionSwitch, ATCommandId.ConversationJoin } },
            { typeof(XPContact), new List<ATCommandId> { ATCommandId.ChatOpen } },
            { typeof(XPCMember), new List<ATCommandId> { ATCommandId.ConversationMemberModify } }
        };

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPConversation>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var value) ? value : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPCToast>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var value) ? value : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPContact>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var value) ? value : null;
        }

        IReadOnlyList<ATCommandId> IXPCommandProvider<XPCMember>.GetSupportedCommands(Type a_contextType)
        {
            return m_providerCommands.TryGetValue(a_contextType, out var value) ? value : null;
        }

        /// <summary>
        /// Only ConversationJoin is handled. The command comes from the native commands of the
        /// toast's chat session and runs with an empty context.
        /// </summary>
        void IXPCommandProvider<XPCToast>.AddCommand(ATCommandId a_commandId, XPCToast a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_context == null)
            {
                return;
            }

            switch (a_commandId)
            {
                case ATCommandId.ConversationJoin:
                    XPChatSession chat = a_context.Media.GetSource<XPChatSession>();
                    if (chat != null)
                    {
                        var cmd = chat.GetNativeCommands().FirstOrDefault(c => c.CommandId == a_commandId);
                        if (cmd != null)
                        {
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The toolbar is initialized even when the conversation has no chat. A toolbar marked with
        /// ChatConnect=1 accepts only the session-switch command.
        /// </summary>
        void IXPCommandProvider<XPConversation>.AddCommand(ATCommandId a_commandId, XPConversation a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_context == null)
            {
                return;
            }

            a_context.InitToolbar(a_toolbar);
            XPChatSession chat = a_context.Chat;
            if (chat == null)
            {
                return;
            }

            bool isCommandToolbar = a_toolbar.ToolbarData.GetValue("ChatConnect", 0) == 1;
            if (isCommandToolbar && a_commandId != ATCommandId.ConversationSessionSwitch)
            {
                return;
            }

            switch (a_commandId)
            {
                case ATCommandId.ConversationClipboard:
                case ATCommandId.ConversationSessionSwitch:
                    AddEmptyContextCommand(a_commandId, a_toolbar, chat);
                    break;

                case ATCommandId.ConversationJoin:
                    var cmd = AddEmptyContextCommand(a_commandId, a_toolbar, chat);
                    if (cmd != null)
                    {
                        // Join is relabeled as chat connect for conversation toolbars.
                        cmd.ChangeCommandText(P.Ids_Cmd_ChatConnectObj);
                        cmd.ChangeToolTipText(P.Ids_Cmd_ChatConnectTTObj);
                    }
                    break;

                case ATCommandId.ChatStart:
                    a_toolbar.AddCommand(CmdStart, a_context);
                    break;
            }
        }

        /// <summary>
        /// Returns null when the chat session has no native command with this id.
        /// </summary>
        XPCommand AddEmptyContextCommand(ATCommandId a_commandId, IXPCommandToolbar a_toolbar, XPChatSession a_chat)
        {
            var cmd = a_chat.GetNativeCommands().FirstOrDefault(c => c.CommandId == a_commandId);
            if (cmd != null)
            {
                return a_toolbar.AddCommand(cmd, XPEmptyContext.Instance);
            }
            return null;
        }

        void IXPCommandProvider<XPContact>.AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_context == null)
            {
                return;
            }

            if (a_commandId == ATCommandId.ChatOpen)
            {
                // NewContextOnExecute, and the toolbar re-evaluates when Uri or
                // PresenceRoleAndRights change, which are the contact properties that the
                // command's predicates read.
                a_toolbar.AddCommand(CmdOpen, a_context, ATCommandMode.NewContextOnExecute)
                                .AddContextObserver(XPContact.UriProperty
                                                   , XPContact.PresenceRoleAndRightsProperty);
            }
        }

        void IXPCommandProvider<XPCMember>.AddCommand(ATCommandId a_commandId, XPCMember a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_context == null)
            {
                return;
            }

            // Adds a remove command for each media kind in which the member has a connector: chat,
            // desktop sharing and conversation.
            switch (a_commandId)
            {
                case ATCommandId.ConversationMemberModify:
                    {
                        var chatMember = a_context.FindMediaSource<IMChatMember>();
                        if (chatMember != null)
                        {
                            var cmccm = XPCMediaConnectorChat<IMChatMember>.FindConnector(chatMember);
                            if (cmccm != null)
                            {
                                a_toolbar.AddCommand(cmccm.CmdRemove, a_context);
                            }
                        }

                        var imDesktopSharingMember = a_context.FindMediaSource<IMDesktopSharingMember>();
                        if (imDesktopSharingMember != null)
                        {
                            var cmccidsm = XPCMediaConnectorChat<IMDesktopSharingMember>.FindConnector(imDesktopSharingMember);
                            if (cmccidsm != null)
                            {
                                a_toolbar.AddCommand(cmccidsm.CmdRemove, a_context);
                            }
                        }

                        var conferenceMember = a_context.FindMediaSource<IMConversationMember>();
                        if (conferenceMember != null)
                        {
                            var cmccm = XPCMediaConnectorChat<IMConversationMember>.FindConnector(conferenceMember);
                            if (cmccm != null)
                            {
                                a_toolbar.AddCommand(cmccm.CmdRemove, a_context);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on configuration changes. HasFeatureChat updates even while stopped, while the
        /// client's channels change only under the start/stop lock. Channels is read back from the
        /// client rather than copied from the computed value. Errors are logged because this async
        /// void method has no caller to receive them.
        /// </summary>
        async void UpdateChannels()
        {
            try
            {
                IMChannels channels = EvaluateChannels();
                HasFeatureChat = channels.HasFlag(IMChannels.Chat);

                using (await m_lockStartStop.LockAsync().ContinueWithThreadPool())
                {
                    if (m_client != null)
                    {
                        m_client.SetChannels(channels);
                        Channels = m_client.Channels;
                        XPLog.Chat.INFO("Channels updated to: {0}", new object[] { channels });
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Chat.ERROR(e);
            }
        }
        /// <summary>
        /// Conversation is always included. DesktopSharing needs the component flag, Screensharing
        /// in both workplace and license, and the collaboration template enabling it. Chat needs
        /// Chat in both workplace and license. For example, a missing workplace leaves only
        /// Conversation.
        /// </summary>
        IMChannels EvaluateChannels()
        {
            var ret = IMChannels.Conversation;
            var config = Root.GetComponent<XPComponentConfiguration>();
            if (config != null)
            {
                if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableDesktopSharing) && config.Workplace != null && config.License != null && config.Workplace.HasFeature(ATFeature.Screensharing) && config.CollaborationTemplate.EnableScreenSharing && config.License.HasFeature(ATFeature.Screensharing))
                {
                    ret |= IMChannels.DesktopSharing;
                }
                if (config.Workplace != null && config.License != null && config.Workplace.HasFeature(ATFeature.Chat) && config.License.HasFeature(ATFeature.Chat))
                {
                    ret |= IMChannels.Chat;
                }
            }
            return ret;
        }

        protected override void Dispose(bool a_disposing)
        {
            // Runs once, and the observer is disposed before the client, so no handler fires while
            // the client is torn down.
            if (!m_disposed)
            {
                m_disposed = true;
                m_observer.SafeDispose(a_disposing);
                m_client.SafeDispose(a_disposing);

                m_lockStartStop.SafeDispose(a_disposing);
            }
            base.Dispose(a_disposing);
        }
        bool m_disposed = false;

        /// <summary>
        /// Property descriptors for the observable properties that handlers in other components
        /// subscribe to.
        /// </summary>
        public static readonly ATPropertyInfo IsOnlineProperty = ATPropertyInfo.Create<XPComponentChat>(c => c.IsOnline, true, false);
        public static readonly ATPropertyInfo ChannelsProperty = ATPropertyInfo.Create<XPComponentChat>(c => c.Channels, true, false);
        internal static readonly ATPropertyInfo HasGlobalChatMessageStatusProperty = ATPropertyInfo.Create<XPComponentChat>(c => c.HasGlobalChatMessageStatus, true, false);
        internal static readonly ATPropertyInfo HasFeatureChatProperty = ATPropertyInfo.Create<XPComponentChat>(c => c.HasFeatureChat, true, false);

        /// <summary>
        /// Null while stopped. It is replaced only under m_lockStartStop by StartAsync and
        /// StopAsync.
        /// </summary>
        IMClient m_client = null;
        readonly ATAsyncLock m_lockStartStop = new ATAsyncLock();
        /// <summary>
        /// Holds sources weakly. Root, the client, the configuration and individual sessions are
        /// added and removed over the component's lifetime.
        /// </summary>
        readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);

        readonly ATObservableCollection<IMChatSession> m_conversationSessions = new ATObservableCollection<IMChatSession>(true);
        //=> Chat-Message Status for Chat-Session-Channel
        readonly ConcurrentDictionary<DateTime, MessageStatus> m_chatMessageStatus = new ConcurrentDictionary<DateTime, MessageStatus>();
        //=> Session ids known not to exist on the backend, prevents repeated lookups
        readonly HashSet<DateTime> m_invalidChatSessionCache = new HashSet<DateTime>();

        #region *** Chat Attachments ***
        /// <summary>
        /// Kept in step with m_chatAttachments: the dictionary gives lookup by id, and the
        /// collection backs the public Attachments view.
        /// </summary>
        readonly ConcurrentDictionary<Guid, XPChatAttachment> m_chatAttachmentsById = new ConcurrentDictionary<Guid, XPChatAttachment>();
        readonly ATObservableCollection<XPChatAttachment> m_chatAttachments = new ATObservableCollection<XPChatAttachment>(true);
        #endregion

        /// <summary>
        /// Serializes all status updates coming from property handlers.
        /// </summary>
        readonly ATTaskQueueEx m_asyncPropertyEvent = new ATTaskQueueEx();

        /// <summary>
        /// Status of one chat-session id, combining the local sessions open for it with the state
        /// reported client-wide. The entry stays valid while either of the two exists.
        /// </summary>
        class MessageStatus
        {
            public readonly ATThreadSafeList<IMChatSession> Sessions = new ATThreadSafeList<IMChatSession>();
            readonly XPComponentChat Component;

            public MessageStatus(XPComponentChat a_component, DateTime a_id, IMChatSession a_session = null, IMMessage a_message = null, Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri> a_clientState = null)
            {
                if (a_component == null)
                {
                    throw new ArgumentNullException(nameof(a_component));
                }
                Component = a_component;
                Id = a_id;
                if (a_session != null)
                {
                    Sessions.Add(a_session);
                }
                Message = a_message;
                ClientState = a_clientState;
                // Derives the initial flag from the given client state.
                SetActiveOnOtherClient();
            }

            public DateTime Id { get; private set; }
            public IMMessage Message { get; private set; }
            /// <summary>
            /// Ignores messages whose MessageId is not newer, for example previous 10 and new 9,
            /// and refuses to clear while sessions remain. Returns true when a message is set, and
            /// on clearing only if one was present.
            /// </summary>
            public bool SetMessage(IMMessage a_message)
            {
                var prev = Message;
                if (prev != null && a_message != null && prev.MessageId >= a_message.MessageId)
                {
                    return false;
                }
                if (a_message == null && Sessions.Count > 0)
                {
                    return false;
                }
                Message = a_message;
                return a_message == null ? prev != null : true;
            }

            public bool IsActiveOnOtherClient { get; private set; }
            /// <summary>
            /// True when endpoints exist but none is local, for example HasEndpoints without
            /// HasLocalEndpoint. Returns whether the flag flipped.
            /// </summary>
            public bool SetActiveOnOtherClient()
            {
                var state = ClientState;
                bool value = state != null && !state.Item1.HasFlag(IMClientState.HasLocalEndpoint) && state.Item1.HasFlag(IMClientState.HasEndpoints);
                if (value == IsActiveOnOtherClient)
                {
                    return false;
                }
                IsActiveOnOtherClient = value;
                return true;
            }

            public Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri> ClientState { get; private set; }
            /// <summary>
            /// Always stores the state. It reports a change when null-ness or Item1 differs, so
            /// changes in Item2 or Item3 alone give false.
            /// </summary>
            public bool SetClientState(Tuple<IMClientState, IReadOnlyList<ATUri>, ATUri> a_clientState)
            {
                var prev = ClientState;
                ClientState = a_clientState;
                return a_clientState == null ? prev != null : (prev == null || prev.Item1 != a_clientState.Item1);
            }

            public bool IsValid => Sessions.Count > 0 || ClientState != null;

            /// <summary>
            /// Matches only when the client state shows an active endpoint and its third item
            /// equals the partner.
            /// </summary>
            public DateTime? FindChatRecentSessionId(ATUri a_partner)
            {
                var state = ClientState;
                if (state != null && state.Item1.HasFlag(IMClientState.HasActiveEndpoint) && Equals(state.Item3, a_partner))
                {
                    return Id;
                }
                return null;
            }

            /// <summary>
            /// Continuing is possible with any local session, or with a client state for a
            /// multi-user session id or one showing an active endpoint.
            /// </summary>
            public bool CanContinueExistingChatSession => Sessions.Count > 0 || (ClientState != null && (IMChatSession.IsMUCSession(Id) || ClientState.Item1.HasFlag(IMClientState.HasActiveEndpoint)));
        }
    }
}
