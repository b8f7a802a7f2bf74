/*
 * Keeps the member list of a conversation together with its rooms, chat, conversation session and
 * desktop sharing, and runs the close and terminate paths. Members are added by contact, by member
 * or through one of their media, under m_lockMembers. After each add or removal the primary
 * member, flags, state, description and speaker are recomputed. Each room, member and session
 * joins m_observer when it is attached and leaves it when it is detached. Attaching a chat or
 * session can turn the conversation into a conference and fill in its subject, and status changes
 * go to partners through the conversation session. Init completes WaitInitialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ServiceModel;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Members, media and state of a conversation: the part the other partial files of
    /// XPConversation and its callers (manager, components, members, sessions) build on.
    /// </summary>
    public partial class XPConversation
    {
        #region Properties

        public ATReadOnlyObservableCollection<XPCMember> Members { get; private set; }

        [ATSupportPropertyChanged(true)]
        public bool IsConference
        {
            get { return AutoGet(false); }
            // A false value is ignored, so IsConference never returns to false. The primary member
            // and description are refreshed only when AutoSet reports a real change.
            private set
            {
                // A conversation is only ever promoted to a conference.
                if (!value) return;
                if (AutoSet(value))
                {
                    UpdatePrimaryMember();
                    UpdateDescription();
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPCMember PrimaryMember { get { return AutoGet<XPCMember>(); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public XPCMember SpeakingMember { get { return AutoGet<XPCMember>(); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public string Subject { get { return AutoGet<string>(); } private set { AutoSet(value); } }

        /// <summary>True until a closed/scheduled state, the meeting container or the role takes it away.</summary>
        [ATSupportPropertyChanged(true)]
        public bool CanSetSubject { get { return AutoGet(true); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public XPChatSession Chat { get { return AutoGet<XPChatSession>(); } private set { AutoSet(value); } }

        internal XPConversationSession Session { get { return AutoGet<XPConversationSession>(); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public XPCIcon Icon { get { return AutoGet(XPCIcon.Unknown); } private set { AutoSet(value); } }

        /// <summary>Local time of the last activation.</summary>
        [ATSupportPropertyChanged(true)]
        public DateTime Activated { get { return AutoGet(DateTime.MinValue); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public bool IsCollapsed { get { return AutoGet(false); } private set { AutoSet(value); } }

        /// <summary>The open toasts of this conversation.</summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<XPCToast> Messages { get { return AutoGet(m_emptyToasts); } private set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public XPMeetingInfo MeetingInfo { get { return AutoGet<XPMeetingInfo>(); } internal set { AutoSet(value); } }

        [ATSupportPropertyChanged(true)]
        public ATTConferenceRoom ConferenceRoom
        {
            get { return AutoGet<ATTConferenceRoom>(); }
            internal set
            {
                // The old room is read before AutoSet replaces it, so the observer can drop the
                // old source and watch the new one. UpdateConferenceRoom is told whether the room
                // was cleared.
                var old = ConferenceRoom;
                if (AutoSet(value))
                {
                    if (old != null) m_observer.RemoveSource(old);
                    if (value != null) m_observer.AddSource(value);
                    UpdateConversationId();
                    UpdateConferenceRoom(value == null);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public ATCMeetingRoom MeetingRoom
        {
            get { return AutoGet<ATCMeetingRoom>(); }
            internal set
            {
                // The room, its Container and its Self each get their own observer source, so all
                // three are swapped. CanSetSubject follows the container, and a container subject
                // only overwrites the conversation subject when it is not null.
                var old = MeetingRoom;
                if (AutoSet(value))
                {
                    if (old != null)
                    {
                        m_observer.RemoveSource(old);
                        m_observer.RemoveSource(old.Container);
                        if (old.Self != null) m_observer.RemoveSource(old.Self);
                    }
                    if (value != null)
                    {
                        m_observer.AddSource(value);
                        m_observer.AddSource(value.Container);
                        if (value.Self != null) m_observer.AddSource(value.Self);
                        CanSetSubject = value.Container.CanSetSubject;
                        if (value.Container.Subject != null) SetSubject(value.Container.Subject);
                    }
                    UpdateConversationId();
                    UpdateMeetingRoom(value == null);
                }
            }
        }

        public bool Locked => Flags.IsLocked();

        /// <summary>Set by the manager once the conversation is listed (and reset when it terminates).</summary>
        internal bool IsPublished { get; set; }

        /// <summary>True while this client closes the conversation (or removes itself).</summary>
        internal bool CloseBySelfPending { get; set; }

        /// <summary>The id of the recent chat session a conference chat continues.</summary>
        internal DateTime? ChatRecentSessionId
        {
            get { return m_chatRecentSessionId; }
            set { m_chatRecentSessionId = value; }
        }

        /// <summary>
        /// A counter is used rather than a flag, so overlapping attach attempts each add one. The
        /// value stays pending until every one of them has been released.
        /// </summary>
        internal bool IsAttachChatPending => Volatile.Read(ref m_attachChatPending) > 0;

        /// <summary>
        /// Each call with true must be matched by a call with false. Otherwise the counter stays
        /// above zero and IsAttachChatPending never clears.
        /// </summary>
        internal void SetAttachChatPending(bool a_pending)
        {
            if (a_pending) Interlocked.Increment(ref m_attachChatPending);
            else Interlocked.Decrement(ref m_attachChatPending);
        }

        /// <summary>True when a live chat was attached in place of the offline chat of this conversation.</summary>
        internal bool AttachedOfflineChat { get; private set; }

        /// <summary>
        /// Completes on the first Init. Callers that await it before Init has run keep waiting.
        /// </summary>
        internal Task WaitInitialized => m_initialized.Task;

        /// <summary>
        /// False when the telephony component is missing as well as when it is disconnected.
        /// </summary>
        internal bool IsTelephonyConnected => Manager.Root.GetComponent<XPComponentTelephony>()?.IsConnected == true;

        /// <summary>Close is offered while no call, video or desktop sharing runs; otherwise Terminate.</summary>
        internal bool CanCloseMedia => State != XPCState.Terminated
            && (MediaFlags & XPCMediaFlags.ActiveTypeMask & ~XPCMediaFlags.ChatActive) == 0;

        /// <summary>A call notification applies to a two-party call.</summary>
        internal bool CanCallNotification => !IsConference && MediaFlags.HasFlag(XPCMediaFlags.Speech) && PrimaryMember != null;

        #endregion

        #region Init/Activate

        /// <summary>
        /// The primary member is set first, so the flags, state and description computed after it
        /// can use it. TrySetResult lets Init run again without throwing.
        /// </summary>
        internal void Init()
        {
            UpdatePrimaryMember();
            UpdateFlags();
            UpdateState();
            UpdateDescription();
            m_initialized.TrySetResult(true);
        }

        internal void Activate(XPCReason a_reason)
        {
            // Fire-and-forget variant of ActivateAsync; the caller does not wait for the
            // activation handlers.
            ActivateAsync(a_reason).Forget();
        }

        internal Task ActivateAsync(XPCReason a_reason)
        {
            // Activated is stamped before the event is raised, so handlers already see the new
            // time.
            Activated = Manager.Root.LocalNow;
            return Manager.RaiseOnConversationActivated(this, a_reason);
        }

        public void TakeNotice()
        {
            Manager.Root.GetComponent<XPComponentChat>()?.TakeNoticeAsync(this).Forget();
        }

        internal void InitToolbar(IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar == null) return;
            // The override function decides the toolbar id. The observer registers an empty
            // handler for MediaToolbarIdProperty so that the toolbar notices changes of that
            // property on this conversation.
            a_toolbar.AddToolbarIdOverride(m_getToolbarIdOverride);
            a_toolbar.AddAnyObserver(o =>
            {
                o.RegisterHandler<XPConversation>(MediaToolbarIdProperty, ATPropertyObserver.EmptyHandler);
                o.AddSource(this);
            }, "XPConversation.MediaToolbarId");
        }

        internal IReadOnlyList<ATCommand> GetNativeCommands()
        {
            var chat = Chat;
            // Without a chat the shared m_commands list is returned as is. With a chat, a new list
            // is built on every call, holding the conversation commands followed by the chat's
            // native commands.
            return chat == null ? m_commands : m_commands.Concat(chat.GetNativeCommands()).ToList();
        }

        public void SetSubject(string a_subject, bool a_onlyIfEmpty = false, bool a_updateMedia = true)
        {
            // A null subject is ignored. With a_onlyIfEmpty an existing non-empty subject is kept,
            // for example one that came from a meeting setup.
            if (a_subject == null || (a_onlyIfEmpty && !string.IsNullOrEmpty(Subject))) return;
            if (Subject == a_subject) return;
            Subject = a_subject;
            if (a_updateMedia)
            {
                var chat = Chat;
                // Only a multi-user chat whose subject differs gets the new subject. This avoids
                // sending back a subject that came from the chat. If Execute cannot run the call,
                // a completed false task stands in.
                if (chat != null && chat.Subject != a_subject && chat.IsMUC)
                {
                    chat.Execute(s => s.SetSubjectAsync(a_subject), Task.FromResult(false)).Forget();
                }
            }
        }

        internal void StartMeetingObserver(XPMeetingEntry a_entry)
        {
            if (a_entry == null) return;
            m_observer.AddSource(a_entry);
            UpdateMeeting(a_entry.SetupConference);
        }

        private void UpdateMeeting(ATTSetupConference a_setup)
        {
            if (a_setup == null) return;
            MeetingInfo = XPMeetingInfo.Create(Manager.Root, a_setup);
            // a_updateMedia false keeps the scheduled subject out of the chat. Scheduled stays set
            // until the setup reports the conference started.
            SetSubject(a_setup.Subject, false, false);
            SetFlags(XPCFlags.Scheduled, !a_setup.Started);
        }

        /// <summary>The open toasts of this conversation become its messages.</summary>
        private void AutoAddMessages()
        {
            var toasts = Manager.Toasters.Where(t => t.Conversation == this && !t.IsClosed).ToList();
            // With no open toasts the shared empty list is reused rather than a new empty one.
            Messages = toasts.Count == 0 ? m_emptyToasts : toasts.AsReadOnly();
        }

        internal bool MatchSessionStatus(ATCConversationSessionStatus a_status)
        {
            // A status matches only when its conference flag equals this conversation's and no
            // valid conversation session is attached yet.
            return a_status != null && a_status.IsConference == IsConference && !XPConversationSession.IsValid(Session);
        }

        internal bool HasActiveMediaWithDifferentSource<T>(XPCMember a_member, T a_mediaSource) where T : class, IExtensibleObject<T>
        {
            // Members of other conversations give false, whatever media they hold.
            return a_member != null && m_members.Contains(a_member) && a_member.HasActiveMediaWithDifferentSource(a_mediaSource);
        }

        #endregion

        #region Members

        /// <summary>Takes the member lock for a using block (null without a_lock).</summary>
        internal IDisposable CreateMemberLock(bool a_lock)
        {
            // Returning null is harmless in a using block, so callers can lock conditionally with
            // the same statement.
            return a_lock ? new ATAutoLock(m_lockMembers) : null;
        }

        /// <summary>
        /// Returns a self member that matches a_predicate and has no media of type a_media yet, or
        /// adds a new one.
        /// </summary>
        internal XPCMember GetOrCreateSelfMember(XPCMediaType? media = null, Func<XPCMember, bool> predicate = null)
        {
            lock (m_lockMembers)
            {
                // A self member is reused only if it lacks the requested media type. A second call
                // for the same media type therefore adds another self member.
                var self = m_members.FirstOrDefault(m => m.IsSelf
                    && (media == null || !m.HasMedia(media.Value))
                    && (predicate == null || predicate(m)));
                if (self != null) return self;
                self = new XPCMember(this, true);
                AddMember(self, false);
                return self;
            }
        }

        /// <summary>Adds the member of a contact, or returns the member the contact already has.</summary>
        internal XPCMember AddOrUpdateMember(XPContact a_contact, AddMemberFlags a_flags = AddMemberFlags.Default, ATUri a_uri = null)
        {
            if (a_contact == null) throw new ArgumentNullException(nameof(a_contact));
            // Self contacts never go through the contact lookup. They share the self-member path.
            if (a_contact.IsSelf) return GetOrCreateSelfMember();

            XPCMember member;
            // Whether the conversation was already a conference is captured before the add, so
            // AddMemberMedia learns if this member just turned it into one.
            bool wasConference = IsConference;
            lock (m_lockMembers)
            {
                // A non-self member matches by the same contact object or by an equal URI, so one
                // person reached by URI and by contact ends up as a single member.
                member = m_members.FirstOrDefault(m => !m.IsSelf && (ReferenceEquals(m.Contact, a_contact) || m.UriEquals(a_contact.Uri)));
                if (member != null) return member;
                member = new XPCMember(this, a_contact, a_uri);
                AddMember(member, (a_flags & AddMemberFlags.AddSorted) != 0);
            }
            // Media are added after the lock is released, and the task is not awaited.
            AddMemberMedia(member, a_flags, !wasConference && IsConference).Forget();
            return member;
        }

        /// <summary>Adds an existing member (taking it from its conversation with a_overwriteConversation).</summary>
        internal bool AddOrUpdateMember(XPCMember a_member, bool a_overwriteConversation, AddMemberFlags a_flags = AddMemberFlags.Default)
        {
            if (a_member == null) throw new ArgumentNullException(nameof(a_member));
            var old = a_member.Conversation;
            // If the member refuses to attach, nothing changes. Once attached, it leaves its old
            // conversation without disconnecting or detaching, because it now belongs here.
            if (!a_member.AttachConversation(this, a_overwriteConversation)) return false;
            if (old != null && old != this) old.RemoveMember(a_member, false, false);

            bool wasConference = IsConference;
            bool added;
            lock (m_lockMembers)
            {
                added = AddMember(a_member, (a_flags & AddMemberFlags.AddSorted) != 0);
            }
            // A member that is already listed only triggers a state refresh. It still counts as
            // success.
            if (!added)
            {
                UpdateState();
                return true;
            }
            if (!a_member.IsSelf) AddMemberMedia(a_member, a_flags, !wasConference && IsConference).Forget();
            return true;
        }

        /// <summary>
        /// Adds a media to this conversation: to its member when the member belongs here, else the
        /// member joins (a_move takes it from another conversation). a_addByMedia false keeps the
        /// new member out of the other media of this conversation.
        /// </summary>
        internal XPCMedia AddOrUpdateMedia(XPCMedia a_media, bool a_move = false, bool? a_addByMedia = null)
        {
            if (a_media == null) throw new ArgumentNullException(nameof(a_media));
            var member = a_media.Member;
            if (member == null) throw new ArgumentNullException("a_media.Member");

            // The media is stored on its member first, so a member that joins afterwards brings
            // the media along.
            var ret = member.AddOrUpdateMedia(a_media);
            if (member.Conversation != this || !m_members.Contains(member))
            {
                // With a_addByMedia false the member joins with no flags. Otherwise the default
                // flags are used, minus those the media type maps to.
                var flags = a_addByMedia == false
                    ? AddMemberFlags.Empty
                    : (AddMemberFlags.Default & ~a_media.ToAddMemberFlags());
                // A member without a conversation is always taken over; a member that has one is
                // taken over only with a_move.
                AddOrUpdateMember(member, a_move || member.Conversation == null, flags);
            }
            return ret;
        }

        /// <summary>Adds the member to the list; false if it is there already. Call under m_lockMembers.</summary>
        private bool AddMember(XPCMember a_member, bool a_sorted)
        {
            if (m_members.Contains(a_member)) return false;
            if (a_sorted)
            {
                // The new member goes before the first non-self member that compares greater by
                // display name; when none does, it is appended. Example: [Self, Anna, Carl] plus
                // Bert gives index 2 (Carl), so the list becomes [Self, Anna, Bert, Carl].
                int index = m_members.ToList().FindIndex(m => !m.IsSelf && XPContact.CompareByDisplayName(m.Contact, a_member.Contact) > 0);
                if (index < 0) m_members.Add(a_member);
                else m_members.Insert(index, a_member);
            }
            else
            {
                m_members.Add(a_member);
            }
            // Observing and the recomputations below run for each newly listed member. In a
            // conference, the member's role flags are refreshed as well.
            m_observer.AddSource(a_member);
            XPLog.Conversation.INFO("{0}: Member added {1}", this, a_member);

            UpdatePrimaryMember();
            UpdateFlags();
            UpdateState();
            UpdateDescription();
            UpdateSpeaking();
            if (IsConference) a_member.UpdateRoleFlags(false);
            return true;
        }

        internal bool RemoveMember(XPCMember a_member, bool a_disconnect, bool a_detach = true)
        {
            if (a_member == null) return false;
            lock (m_lockMembers)
            {
                // Only the list removal is under the lock; disconnecting, detaching and the
                // recomputations follow outside it.
                if (!m_members.Remove(a_member)) return false;
            }
            m_observer.RemoveSource(a_member);
            // a_detach false is used when the member has already attached to another conversation
            // and must keep that link.
            if (a_disconnect) a_member.DisconnectMedia();
            if (a_detach) a_member.DetachConversation(false);
            XPLog.Conversation.INFO("{0}: Member removed {1}", this, a_member);

            UpdatePrimaryMember();
            UpdateFlags();
            UpdateState();
            UpdateDescription();
            UpdateSpeaking();
            return true;
        }

        /// <summary>Removes every member; a_dispose also drops the chat sessions of the conversation.</summary>
        internal void RemoveAll(bool a_disconnect, bool a_dispose)
        {
            // Works on a snapshot, because RemoveMember changes m_members while the list is
            // walked.
            m_members.ToList().ForEach(m => RemoveMember(m, a_disconnect));
            // m_closed makes the disposal run once, even when RemoveAll is called again with
            // a_dispose.
            if (a_dispose && !m_closed)
            {
                m_closed = true;
                ATCSServices.SafeDispose(Chat);
                ATCSServices.SafeDispose(Session);
                ATCSServices.SafeDispose(DesktopSharing);
                m_observer.SafeDispose();
            }
        }

        /// <summary>
        /// A party of a member changes its uri. With another member of this conversation holding
        /// the same strong uri (user or phone number) and no media of the same types, the member
        /// is merged into that one and the change is refused.
        /// </summary>
        internal Task<bool> HandleMemberUriChangedAsync(XPCMediaParty a_party, ATUri a_uri)
        {
            var member = a_party?.Member;
            // Only strong URI kinds can cause a merge. True lets the URI change go through.
            if (member == null || ATUri.IsUriNullOrEmpty(a_uri) || !m_strongMemberKinds.Contains(a_uri.Kind))
                return Task.FromResult(true);

            XPCMember other;
            lock (m_lockMembers)
            {
                // Only a member on the same side (self or not) with an equal URI is a merge
                // candidate.
                other = m_members.FirstOrDefault(m => m != member && m.IsSelf == member.IsSelf && m.UriEquals(a_uri));
            }
            // When the other member already holds media of the same types, no merge is done and
            // the change is accepted.
            if (other == null || other.HasMediaOfSameType(member.Media))
                return Task.FromResult(true);

            XPLog.Conversation.INFO("{0}: Member {1} merged into {2} ({3})", this, member, other, a_uri);
            // The media are copied to a list before being moved, and the emptied member is then
            // removed without disconnecting its media.
            member.Media.ToList().ForEach(m => other.AddOrUpdateMedia(m));
            RemoveMember(member, false);
            return Task.FromResult(false);
        }

        #endregion

        #region Chat/Session

        internal ATAsyncLock GetIMSessionLock(IMChannels a_channel)
        {
            // One lock per channel, created on first use and kept for the conversation's lifetime.
            return m_lockIMSession.GetOrAdd(a_channel, c => new ATAsyncLock());
        }

        /// <summary>The key the server uses to recognize a session of this conversation being created twice.</summary>
        internal string GetIMSessionKey(IMChannels a_channel)
        {
            // The key is created once, lazily. CompareExchange makes racing threads keep the first
            // key stored. The result looks like "<32 hex digits>/Chat", one per channel.
            if (m_key == null) Interlocked.CompareExchange(ref m_key, Guid.NewGuid().ToString("N"), null);
            return m_key + "/" + a_channel;
        }

        /// <summary>The session tag describing this conversation (based on a_tag when given).</summary>
        internal ATCChatSessionTag GetIMSessionTag(IMChannels a_channel, ATCChatSessionTag a_tag = null)
        {
            // The tag is built from a_tag's Clone, or from a new tag carrying the root key, and
            // then gets this conversation's current values.
            var tag = a_tag?.Clone() ?? new ATCChatSessionTag(Manager.Root.Key);
            tag.IsConference = IsConference;
            var session = Session;
            // The conversation session id is added for channels other than Conversation, and only
            // while that session is online.
            if (a_channel != IMChannels.Conversation && session != null && !session.IsOffline)
            {
                tag.ConversationSessionId = session.Id;
            }
            // The meeting guid is written only for meeting conversations, so other tags keep
            // whatever a_tag held.
            if (Flags.IsMeeting())
            {
                tag.MeetingGuid = MeetingGuid;
            }
            return tag;
        }

        /// <summary>Tells the chat partners that the user is typing (no-op without a chat).</summary>
        public void StartChatComposing() => Manager.Root.GetComponent<XPComponentChat>()?.StartComposingAsync(this).Forget();

        public async Task<XPChatSession> GetOrCreateChatAsync()
        {
            // An existing chat is returned directly. Otherwise the chat component, which must
            // exist, creates one.
            return Chat ?? await Manager.Root.GetComponentThrow<XPComponentChat>().GetOrCreateChatAsync(this).ContinueWithThreadPool();
        }

        /// <summary>Sends a chat message; without one the chat is started and shown.</summary>
        public async Task SendChatMessageAsync(object a_messageOrAttachments = null)
        {
            // Without a message, the chat is created and the conversation is activated with reason
            // Chat, so the user can start typing.
            if (a_messageOrAttachments == null)
            {
                await GetOrCreateChatAsync().ContinueWithThreadPool();
                await ActivateAsync(XPCReason.Chat).ContinueWithThreadPool();
                return;
            }
            await Manager.Root.GetComponentThrow<XPComponentChat>().SendChatMessageAsync(this, a_messageOrAttachments).ContinueWithThreadPool();
        }

        /// <summary>Attaches a chat session (a live one replaces an offline one). a_message becomes its toast.</summary>
        internal bool AttachChat(IMChatSession a_session, IMMessage a_message = null)
        {
            // Only open sessions on the Chat channel are accepted.
            if (a_session == null || a_session.IsClosed || a_session.Channel != IMChannels.Chat) return false;

            var chat = Chat;
            // The same session attached again only updates the toast.
            if (chat != null && chat.Execute((IMChatSession s) => s == a_session, false))
            {
                if (a_message != null) chat.SetToast(a_message);
                return true;
            }
            // An online chat is not replaced by another one.
            if (XPChatSession.IsValid(chat) && !chat.IsOffline && !chat.IsClosed) return false;

            // True only when an offline chat is being replaced by a live session.
            AttachedOfflineChat = chat != null && chat.IsOffline && !a_session.IsOffline;
            if (chat == null)
            {
                chat = new XPChatSession(Manager.Root.GetComponentThrow<XPComponentChat>(), this);
                // AttachPending is set before the chat is published through Chat and the observer.
                chat.AttachPending = true;
                Chat = chat;
                m_observer.AddSource(chat);
            }
            chat.AttachSession(a_session);
            if (a_message != null) chat.SetToast(a_message);

            var tag = ATCChatSessionTag.GetTag(a_session);
            // A conference tag or a multi-user chat makes the conversation a conference. Only a
            // live session id is stored as the recent session that later conference chats
            // continue.
            if ((tag != null && tag.IsConference) || a_session.IsMUC)
            {
                IsConference = true;
                if (!a_session.IsOffline) ChatRecentSessionId = a_session.Id;
            }
            if (tag?.MeetingGuid != null) SetFlags(XPCFlags.Meeting, true);

            UpdateConversationId();
            // The chat subject fills only an empty conversation subject and is not sent back to
            // the chat.
            SetSubject(chat.Subject, true, false);
            chat.EnableMessages();
            UpdateDescription();
            // Attaching a chat changes the active media, so CanCloseMedia is announced.
            RaiseCanCloseMediaChanged();
            XPLog.Conversation.TRACE("{0}: Attached chat {1}", this, chat);
            return true;
        }

        /// <summary>Attaches the conversation session (channel Conversation).</summary>
        internal bool AttachSession(IMChatSession a_session)
        {
            if (a_session == null || a_session.IsClosed || a_session.Channel != IMChannels.Conversation) return false;

            var session = Session;
            // The same session attached again is a success. Another open, valid session is never
            // replaced.
            if (session != null && session.Execute((IMChatSession s) => s == a_session, false)) return true;
            if (XPConversationSession.IsValid(session) && !session.IsClosed) return false;

            if (session == null)
            {
                session = new XPConversationSession(Manager.Root.GetComponentThrow<XPComponentChat>(), this);
                session.AttachPending = true;
                Session = session;
                m_observer.AddSource(session);
            }
            session.AttachSession(a_session);
            // Set to local time at every attach, including the re-attach of an existing wrapper.
            session.Attached = DateTime.Now;

            var tag = ATCChatSessionTag.GetTag(a_session);
            if (tag != null && tag.IsConference) IsConference = true;
            if (tag?.MeetingGuid != null) SetFlags(XPCFlags.Meeting, true);

            UpdateConversationId();
            SetSubject(session.Subject, true, false);
            session.EnableMessages();
            XPLog.Conversation.TRACE("{0}: Attached session {1}", this, session);
            return true;
        }

        /// <summary>Opens the desktop sharing session a member reported and attaches it.</summary>
        internal async Task<bool> AttachDesktopSharingAsync(DateTime a_sessionId)
        {
            // A desktop sharing with the same id counts as attached.
            if (DesktopSharing?.Id == a_sessionId) return true;
            // A result above one means another attach is running. This call backs out and reports
            // false, and the finally block releases the slot of the call that won.
            if (Interlocked.Increment(ref m_attachDesktopSharingPending) > 1)
            {
                Interlocked.Decrement(ref m_attachDesktopSharingPending);
                return false;
            }
            try
            {
                var chat = Manager.Root.GetComponent<XPComponentChat>();
                if (chat == null) return false;
                var session = await chat.OpenSessionAsync(IMChannels.DesktopSharing, a_sessionId).ContinueWithThreadPool();
                return AttachDesktopSharing(session);
            }
            catch (Exception e)
            {
                XPLog.Conversation.ERROR(e);
                return false;
            }
            finally
            {
                Interlocked.Decrement(ref m_attachDesktopSharingPending);
            }
        }

        /// <summary>Sends the conversation status if a session pays: a conference, a forced update or a running media.</summary>
        internal Task<bool> AutoAddOrUpdateSession(XPCMediaType a_newMedia, bool a_force = false, bool a_wait = false)
        {
            // Without a_force, a two-party conversation with no session and no active media sends
            // nothing.
            if (!a_force && !IsConference && Session == null && (MediaFlags & XPCMediaFlags.ActiveTypeMask) == 0)
            {
                return Task.FromResult(false);
            }
            return AddOrUpdateSession(a_newMedia, a_force, a_wait);
        }

        /// <summary>
        /// Sends the conversation status (members and media) through the conversation session, so
        /// the partners' clients can merge the new media. a_wait waits the session delay afterwards.
        /// </summary>
        internal async Task<bool> AddOrUpdateSession(XPCMediaType a_newMedia, bool a_force = false, bool a_wait = false)
        {
            var chat = Manager.Root.GetComponent<XPComponentChat>();
            // No status is sent while the Conversation channel is offline or there is no chat
            // component.
            if (chat == null || !chat.IsChannelOnline(IMChannels.Conversation)) return false;
            var status = GetSessionData(a_newMedia);
            // A null status is sent only with a_force, and then as an empty status carrying the
            // root key.
            if (status == null && !a_force) return false;
            try
            {
                await chat.SendConversationStatusAsync(this, status ?? new ATCConversationSessionStatus(Manager.Root.Key)).ContinueWithThreadPool();
                // The delay gives partners time to merge the status before the caller continues.
                if (a_wait) await Task.Delay(Manager.Caps.ConversationSessionWait).ContinueWithThreadPool();
                return true;
            }
            catch (Exception e)
            {
                XPLog.Conversation.ERROR(e);
                return false;
            }
        }

        #endregion

        #region Terminate/Close

        internal Task SetCollapsedAsync(bool a_collapsed)
        {
            // Only a real change is logged and refreshes the state. The returned task always
            // completes with true.
            if (IsCollapsed != a_collapsed)
            {
                IsCollapsed = a_collapsed;
                XPLog.Conversation.INFO("{0}: IsCollapsed={1}", this, a_collapsed);
                UpdateState();
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Terminates the media of all members. a_bySelf marks the close as done by this client,
        /// a_terminate ends the conversation, a_force (moderator) closes the conference for all.
        /// </summary>
        internal async Task TerminateMediaAsync(bool a_bySelf, bool a_terminate, bool a_force = false)
        {
            // CloseBySelfPending is set before any media ends, so the resulting state changes
            // count as closed by this client.
            if (a_bySelf) CloseBySelfPending = true;
            if (a_terminate) Interlocked.Increment(ref m_externalTerminatePending);
            try
            {
                var tasks = new List<Task>();
                // Only a moderator's forced close of a conference ends the rooms for all
                // participants. Rooms that are already closed are skipped.
                if (a_force && IsConference && Flags.IsModerator())
                {
                    var room = ConferenceRoom;
                    if (room != null && !room.IsClosed) tasks.Add(room.CloseAsync());
                    var meeting = MeetingRoom;
                    if (meeting != null && !meeting.IsClosed) tasks.Add(meeting.CloseAsync());
                }
                // Each member is ended from a snapshot of the list, and all of them run in
                // parallel with the room closes.
                tasks.AddRange(m_members.ToList().Select(m => m.TerminateMediaAsync()));
                await Task.WhenAll(tasks).ContinueWithThreadPool();
                // a_terminate false is passed here because the terminated state is set once, in
                // the finally block.
                await TerminateLocalMediaAsync(XPCMediaFlags.TypeMask, false).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                XPLog.Conversation.WARNING(e);
            }
            finally
            {
                if (a_terminate)
                {
                    // Runs even after an exception, so a requested terminate always reaches
                    // Terminated. The pending counter is decremented after that.
                    UpdateState(XPCState.Terminated, null, true);
                    Interlocked.Decrement(ref m_externalTerminatePending);
                }
            }
        }

        /// <summary>
        /// Closes the sessions this client holds for the media in a_media (chat, desktop sharing,
        /// conversation session). a_terminate ends the conversation when no other media is active.
        /// </summary>
        internal async Task TerminateLocalMediaAsync(XPCMediaFlags a_media = XPCMediaFlags.TypeMask, bool a_terminate = true, bool a_force = false)
        {
            try
            {
                var tasks = new List<Task>();
                // a_force is inverted into the close argument of each session.
                if ((a_media & XPCMediaFlags.Chat) != 0 && Chat != null) tasks.Add(Chat.CloseAsync(!a_force));
                if ((a_media & XPCMediaFlags.DesktopSharing) != 0 && DesktopSharing != null) tasks.Add(DesktopSharing.CloseAsync(!a_force));
                if ((a_media & XPCMediaFlags.Session) != 0 && Session != null) tasks.Add(Session.CloseAsync(!a_force));
                await Task.WhenAll(tasks).ContinueWithThreadPool();
            }
            catch (Exception e)
            {
                XPLog.Conversation.WARNING(e);
            }
            // Shifting a_media left by 8 bits clears the active bits that lie 8 above the closed
            // type bits. The conversation terminates only when no active media remains outside the
            // types just closed.
            if (a_terminate && (MediaFlags & XPCMediaFlags.ActiveTypeMask & ~(XPCMediaFlags)((long)a_media << 8)) == 0)
            {
                UpdateState(XPCState.Terminated, null, true);
            }
        }

        /// <summary>Closes the conversation: the local media end and the conversation terminates.</summary>
        private async Task CloseMediaAsync(bool a_bySelf)
        {
            // Refused while a call, video or desktop sharing is active, and once the conversation
            // has terminated.
            if (!CanCloseMedia) return;
            if (a_bySelf) CloseBySelfPending = true;
            await TerminateLocalMediaAsync(XPCMediaFlags.TypeMask, true).ContinueWithThreadPool();
        }

        /// <summary>
        /// Tells what closing would end: nothing that needs asking (Closed: a_force, no active media),
        /// a meeting or conference, the chat, or the conversation with its call media.
        /// </summary>
        public Task<XPCQueryClose> QueryCloseAsync(bool a_force = false)
        {
            var active = MediaFlags & XPCMediaFlags.ActiveTypeMask;
            // The checks run in order. A forced close, or one with nothing active, is Closed. A
            // conference with either room is MeetingClosed, even when only the chat is active.
            // Only after that does chat alone give ChatClosed.
            if (a_force || active == 0) return Task.FromResult(XPCQueryClose.Closed);
            if (IsConference && (MeetingRoom != null || ConferenceRoom != null)) return Task.FromResult(XPCQueryClose.MeetingClosed);
            if (active == XPCMediaFlags.ChatActive) return Task.FromResult(XPCQueryClose.ChatClosed);
            return Task.FromResult(XPCQueryClose.ConversationClosed);
        }

        private Task CallNotificationAsync()
        {
            var contact = PrimaryMember?.Contact;
            var contacts = Manager.Root.GetComponent<XPComponentContacts>();
            // Without a primary contact or a contacts component, a completed false task is
            // returned and no notification is sent.
            if (contact == null || contacts == null) return Task.FromResult(false);
            return contacts.CallNotificationAsync(contact);
        }

        #endregion
    }
}
