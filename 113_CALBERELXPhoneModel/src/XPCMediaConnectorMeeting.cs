/*
 * Two media connectors link conversation media to their underlying members. The meeting connector
 * observes a meeting room member, its room and its meeting member, and turns their property
 * changes into media property notifications. It derives media state and status from whether the
 * room is closed, whether the member was removed, whether a UI is active, and the requested audio
 * mute. The chat connector links a chat member to a conversation member and a chat session, and
 * leaves property lookup to the session. It also offers a remove command that is re-checked when
 * the chat member's state or the member flags change. Each connector holds its attached source
 * with a strong observer reference until Detach.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using static CALBEREL.Atlas.Model.ATPropertyObserver;
using ATCMeetingMember = CALBEREL.Atlas.ConferenceLib.Client.ATCMeetingMember;

namespace CALBEREL.XPhone.Model
{
    internal partial class XPCMediaConnectorMeeting : XPCMediaConnector<ATCMeetingRoomMember>
    {
        #region members

        internal readonly XPhoneClient Root;
        /// <summary>
        /// The observer's default is weak references, so watching the room and meeting member does
        /// not keep them alive.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(SourceReference.Weak);

        #endregion
        #region ctor

        public XPCMediaConnectorMeeting(XPhoneClient a_root) : base(null, null)
        {
            Root = a_root ?? throw new ArgumentNullException(nameof(a_root));

            // register for property changes
            //
            m_observer.RegisterHandler<ATCMeetingRoom>(ATCMeetingRoom.IsClosedProperty, (s, c) =>
            {
                // Closing the room changes both computed state and status, so both are announced.
                FirePropertyChanged(XPCMediaProperty.State, XPCMediaProperty.Status);
            });
            m_observer.RegisterHandler<ATCMeetingRoomMember>(ATCMeetingRoomMember.IsRemovedProperty, (s, c) =>
            {
                FirePropertyChanged(XPCMediaProperty.State, XPCMediaProperty.Status);
            });
            m_observer.RegisterHandler<ATCMeetingRoomMember>(ATCMeetingRoomMember.HasActiveUIProperty, (s, c) =>
            {
                FirePropertyChanged(XPCMediaProperty.State, XPCMediaProperty.Status);
            });
            m_observer.RegisterHandler<ATCMeetingRoomMember>(ATCMeetingRoomMember.AudioMuteStateProperty, (s, c) =>
            {
                FirePropertyChanged(XPCMediaProperty.State, XPCMediaProperty.Status);
            });
            m_observer.RegisterHandler<ATCMeetingRoomMember>(ATCMeetingRoomMember.DisplayNameProperty, (s, c) =>
            {
                FirePropertyChanged(XPCMediaProperty.Description, XPCMediaProperty.NativeDescription);
            });
            m_observer.RegisterHandler<ATCMeetingRoomMember>(ATCMeetingRoomMember.UserIdProperty, (s, c) =>
            {
                FirePropertyChanged(XPCMediaProperty.ContactUri, XPCMediaProperty.ContactSearchUris);

                // A changed user id also resyncs the chat participant for this room member.
                SynChatMedia(s);
            });
            m_observer.RegisterHandler<ATCMeetingMember>(ATCMeetingMember.ContactInfoProperty, (s, c) =>
            {
                FirePropertyChanged(XPCMediaProperty.ContactUri, XPCMediaProperty.ContactSearchUris);
            });
        }

        private void SynChatMedia(ATCMeetingRoomMember a_roomMember)
        {
            try
            {
                // Runs only when the source has a valid chat media id. Errors are logged rather
                // than thrown, because this runs inside a property-change handler.
                if (ATUri.IsUriValidAndNotEmpty(Source.MediaIdChat))
                {
                    var media = Root.GetComponent<XPComponentMain>()?.ConversationManager.FindMedia<ATCMeetingRoomMember>(a_roomMember);
                    // If the main component, the media or the chat is missing, the
                    // null-conditional chain does nothing.
                    media?.Member.Conversation.Chat?.TrySyncMember(media.Member);
                }
            }
            catch (Exception x)
            {
                XPLog.Meeting.ERROR(x);
            }
        }

        public override TProperty GetProperty<TProperty>(XPCMedia a_media, XPCMediaProperty a_property)
        {
            try
            {
                // A non-null result is cast to TProperty. A wrong type throws
                // InvalidCastException, which is logged, and default is returned. Unknown
                // properties also return default.
                var result = GetProperty(a_media, a_property);
                if (result != null)
                    return (TProperty)result;
            }
            catch (Exception x)
            {
                XPLog.Conversation.ERROR(x);
            }

            return default;
        }

        private object GetProperty(XPCMedia a_media, XPCMediaProperty a_property)
        {
            var src = Source;
            switch (a_property)
            {
                case XPCMediaProperty.State:
                    return GetMediaState();
                case XPCMediaProperty.Status:
                    return GetMediaStatus();
                case XPCMediaProperty.Description:
                case XPCMediaProperty.NativeDescription:
                    return src?.DisplayName ?? string.Empty;
                case XPCMediaProperty.ContactUri:
                    // Prefers the room member's user id and falls back to the meeting member's.
                    // With no source both sides are null.
                    return ATUri.IsUriValidAndNotEmpty(src?.UserId) ? src.UserId : src?.Member?.UserId;
                case XPCMediaProperty.NativeCommands:
                    return ATCommand.EmptyList;
            }
            return null;
        }

        #endregion
        #region public properties

        private XPCMediaState GetMediaState()
        {
            var src = Source;

            // null != false is true, so a missing source counts as closed. Order: closed or
            // removed gives Disconnected; an active UI or any requested mute value gives
            // Connected; the own member gives Offering; otherwise Prepared. Example: another
            // member with no UI and no mute request is Prepared.
            if (src?.Room.IsClosed != false || src.IsRemoved)
                return XPCMediaState.Disconnected;

            if ((src.HasActiveUI == true) || (src.AudioMuteState.mutedRequested.HasValue))
                return XPCMediaState.Connected;

            if (src.IsSelf)
                return XPCMediaState.Offering;

            return XPCMediaState.Prepared;
        }

        private XPCMediaStatus GetMediaStatus()
        {
            var src = Source;

            // Status ignores IsRemoved, so a removed member in an open room can still be Active or
            // Muted.
            if (src?.Room.IsClosed != false)
                return XPCMediaStatus.Disabled;

            // A requested unmute (false) counts as Active, a requested mute gives Muted, and no
            // request gives Inactive.
            if ((src.HasActiveUI == true) || (src.AudioMuteState.mutedRequested == false))
                return XPCMediaStatus.Active;

            if (src.AudioMuteState.mutedRequested == true)
                return XPCMediaStatus.Muted;

            return XPCMediaStatus.Inactive;
        }


        #endregion
        #region private properties

        private bool IsSelf { get; set; }

        #endregion
        #region public methods

        public override void Attach(ATCMeetingRoomMember owner)
        {
            m_observer.AddSource(owner, SourceReference.Strong);  // keep our RoomMember alive!
            m_observer.AddSource(owner.Room);
            m_observer.AddSource(owner.Member);

            IsSelf = owner.IsSelf;
            base.Attach(owner);
        }

        public override void Detach(ATCMeetingRoomMember owner)
        {
            // Observer sources are removed only for the current source, so detaching a stale owner
            // does not drop the current owner's registrations. base.Detach runs in either case.
            if (owner == this.Source)
            {
                m_observer.RemoveSource(owner);
                m_observer.RemoveSource(owner.Room);
                m_observer.RemoveSource(owner.Member);
            }

            base.Detach(owner);
        }

        #endregion
    }


    /// <summary>
    /// T must be extensible so that FindConnector can locate the connector attached to a chat
    /// member.
    /// </summary>
    internal class XPCMediaConnectorChat<T> : XPCMediaConnector<T> where T : IMChatMemberBase, IExtensibleObject<T>
    {
        #region members

        private XPChatSessionBase<T> m_chat = null;
        private XPCMember m_member = null;

        private T m_owner = default;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(SourceReference.Weak);

        #endregion
        #region ctor

        public XPCMediaConnectorChat(XPCMember a_member, XPChatSessionBase<T> a_chat = null) : base(null, null)
        {
            // The setters assert if a non-null value is replaced by a different non-null value,
            // but they still apply it.
            Member = a_member;
            Chat = a_chat;

            // commands...
            //
            m_observer.RegisterHandler<IMChatMemberBase>(IMChatMemberBase.StateProperty, OnChatMemberStateChanged);
            m_observer.RegisterHandler<XPCMember>(XPCMember.FlagsProperty, OnXCPMemberFlagsChanged);

            // Remove runs Source.RemoveAsync. It is enabled only when a source is attached, the
            // member is not an organizer, and either the chat is offline or the conversation
            // manager lacks the show-conversation feature.
            CmdRemove = new ATCommand(ATCommandId.Delete,
                                   _ => Source.RemoveAsync(),
            _ => Source is not null && !Member.Flags.IsOrganizer() && (Chat.IsOffline || !Member.Conversation.Manager.Caps.HasFeature(ATCConversationCaps.FeatureFlags.Func_ShowConversation)),
            FinalizeSessionIfLastParticipant,
                                   null,
                                   _ => ResX.Ids_Cmd_ChatMemberRemoveObj,
                                   _ => ResX.Ids_Cmd_ChatMemberRemoveTTObj);

            // LOCK: register for live-cycle
            m_observer.AddSource<XPCMember>(Member);
        }

        #endregion
        #region public methods

        /// <summary>
        /// Finds the attached connector for the given chat member source
        /// </summary>
        public static XPCMediaConnectorChat<T> FindConnector(IMChatMemberBase a_source)
        {
            if (a_source == null)
                return null;

            // Returns null both when no connector is attached and when the attached connector is
            // of another kind.
            return XPCMediaConnector<T>.FindConnector(a_source as IExtensibleObject<T>) as XPCMediaConnectorChat<T>;
        }

        #endregion
        #region public properties

        public XPChatSessionBase<T> Chat
        {
            get => m_chat;
            internal set
            {
                if (m_chat != value)
                {
                    XPLog.Chat.ASSERT("Chat changed", m_chat == null || value == null || m_chat == value);

                    m_chat = value;
                    // Only the Chat setter raises a change notification. The Member setter does
                    // not.
                    FirePropertyChanged();
                }
            }
        }

        public XPCMember Member
        {
            get => m_member;
            internal set
            {
                if (m_member != value)
                {
                    XPLog.Chat.ASSERT("Member changed", m_member == null || value == null || m_member == value);
                    m_member = value;
                }
            }
        }

        public ATCommand CmdRemove { get; private set; }

        #endregion
        #region private methods

        void OnChatMemberStateChanged(IMChatMemberBase sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The remove command's enable condition depends on the chat member state and the
            // member flags, so it is re-evaluated here.
            CmdRemove.RaiseFeaturesChanged();
            Chat?.UpdateState();
        }

        void OnXCPMemberFlagsChanged(XPCMember sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            CmdRemove.RaiseFeaturesChanged();
        }

        private bool FinalizeSessionIfLastParticipant(IATCommandData cd)
        {
            // Returns false without a source, outside a multi-user chat, or after the member has
            // left.
            if (Source == null || !Source.Session.IsMUC || Source.State == IMChatState.Gone)
                return false;

            // ATCommand defines "removeSelf" as an parameter for table view commands
            //
            if (Source.IsSelf)
                return !Chat.IsOffline && (cd.GetCommandData("removeSelf", false) || cd.GetToolbarData("removeSelf", false));

            // Another participant qualifies if the chat is online and the moderator check is not
            // false. A null conversation gives null != false, so it counts as moderator.
            return !Chat.IsOffline && Member.Conversation?.Flags.IsModerator() != false;
        }

        #endregion
        #region public methods

        public override TProperty GetProperty<TProperty>(XPCMedia a_media, XPCMediaProperty a_property)
        {
            try
            {
                if (Chat != null)
                {
                    // The chat session computes the value. Without a session, a warning is logged
                    // and default is returned.
                    var result = Chat.GetProperty(a_media, this, a_property);
                    if (result != null)
                        return (TProperty)result;
                }
                else
                    XPLog.Conversation.WARNING("MediaConnectorChat without session used: {0} / {1}", m_owner, Member);
            }
            catch (Exception x)
            {
                XPLog.Conversation.ERROR(x);
            }

            return default;
        }

        public void Init()
        {
        }

        public override void Attach(T owner)
        {

            // m_owner is kept only for logging and ToString.
            m_owner = owner;
            base.Attach(owner);
            m_observer.AddSource(owner, SourceReference.Strong);   // keep our ChatMember alive
            // Runs after base.Attach, so the command's Source check sees the new owner. It runs on
            // the thread pool and is not awaited.
            Task.Run(() => CmdRemove.RaiseFeaturesChanged());                
        }

        public override void Detach(T owner)
        {
            m_owner = default;
            m_observer.RemoveSource(owner);
            base.Detach(owner);
            // Runs after base.Detach, so the command's Source check sees the detached state.
            Task.Run(() => CmdRemove.RaiseFeaturesChanged());            
        }

        public override string ToString()
        {
            return string.Format("XPCMediaConnectorChat({0}): {1}", m_owner, Member);
        }

        #endregion
    }
}
