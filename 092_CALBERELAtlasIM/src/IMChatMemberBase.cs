/*
 * Models one participant of an IM session. Create builds it as a channel-specific subclass or as
 * this base class, then fills in the session, flags, tag, state, nickname and address. SetEndpoint
 * checks and stores the XMPP endpoint and its list of endpoints, and SetUser then derives User
 * from the stored endpoint. The change-notified properties are stored through AutoGet and AutoSet
 * from ATPropertyChangedBase. The State setter adjusts incoming states against the session's local
 * state and raises a separate IsActive change when active-ness flips. Removal and sending go
 * through the owning session and its client interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.IM
{
    public class IMChatMemberBase : ATPropertyChangedBase
    {
        /// <summary>
        /// These descriptors identify the properties in change notifications. IsActive is computed,
        /// so IsActiveProperty is raised by hand from the State setter.
        /// </summary>
        public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<IMChatMemberBase>(c => c.State);
        public static readonly ATPropertyInfo IsActiveProperty = ATPropertyInfo.Create<IMChatMemberBase>(c => c.IsActive);
        public static readonly ATPropertyInfo UserProperty = ATPropertyInfo.Create<IMChatMemberBase>(c => c.User);
        public static readonly ATPropertyInfo EndpointProperty = ATPropertyInfo.Create<IMChatMemberBase>(c => c.Endpoint);
        public static readonly ATPropertyInfo EndpointsProperty = ATPropertyInfo.Create<IMChatMemberBase>(c => c.Endpoints);

        /// <summary>
        /// One shared read-only empty list, used as the default for Endpoints and as the
        /// replacement whenever it is reset to empty.
        /// </summary>
        private static readonly IReadOnlyList<ATUri> m_emptyEndpoints = new List<ATUri>().AsReadOnly();

        protected IMChatMemberBase()
        {
        }

        /// <summary>
        /// The subclass is used only when the client's ChannelTypedChatMembers flag is set and the
        /// channel is one of the four listed. Otherwise a plain base instance is built. The tag
        /// becomes an extension only when its type matches the member class, but it is always
        /// stored in Tag.
        /// </summary>
        internal static IMChatMemberBase Create(IMChatSession a_session, ATUri a_endpoint, IMChatState a_state, string a_nick = null, bool a_self = false, object a_tag = null)
        {
            if (a_session == null)
            {
                throw new ArgumentNullException("a_session");
            }

            if (a_endpoint == null)
            {
                throw new ArgumentNullException("a_endpoint");
            }

            IMChatMemberBase ret = null;
            if (a_session.Client.ChannelTypedChatMembers == true)
            {
                switch (a_session.Channel)
                {
                    case IMChannels.Chat:
                        ret = new IMChatMember();
                        if(a_tag is IExtension<IMChatMember>)
                        {
                            ((IMChatMember)ret).Extensions.Add((IExtension<IMChatMember>)a_tag);
                        }

                        break;
                    case IMChannels.Conversation:
                        ret = new IMConversationMember();
                        if (a_tag is IExtension<IMConversationMember>)
                        {
                            ((IMConversationMember)ret).Extensions.Add((IExtension<IMConversationMember>)a_tag);
                        }
                        
                        break;
                    case IMChannels.Video:
                        ret = new IMVideoMember();
                        if (a_tag is IExtension<IMVideoMember>)
                        {
                            ((IMVideoMember)ret).Extensions.Add((IExtension<IMVideoMember>)a_tag);
                        }
                        break;
                    case IMChannels.DesktopSharing:
                        ret = new IMDesktopSharingMember();
                        if (a_tag is IExtension<IMDesktopSharingMember>)
                        {
                            ((IMDesktopSharingMember)ret).Extensions.Add((IExtension<IMDesktopSharingMember>)a_tag);
                        }
                        
                        break;
                }
            }

            if (ret == null)
            {
                ret = new IMChatMemberBase();
            }

            // Session and IsSelf must be set before State, because the State setter reads both.
            // With Session still null, an incoming Composing or Gone state would throw.
            ret.Session = a_session;
            ret.IsSelf = a_self;
            ret.Tag = a_tag;
            ret.State = a_state;
            ret.Nick = a_nick;
            // Endpoints starts as the shared empty list, so the Contains check in SetEndpoint
            // below runs against a non-null list.
            ret.Endpoints = m_emptyEndpoints;
            ret.SetUser(a_endpoint);

            a_session.Log.TRACE(() => { return string.Format("CreateChatMember({0}): {1}, tag={2}", IMChatSession.FormatSessionId(a_session.Id), ret, a_tag); },
                        ATLogEventType.Auto, ATLogLevel.DebugHigh, "Create");

            return ret;
        }

        internal void SetUser(ATUri a_endpoint)
        {
            SetEndpoint(a_endpoint);

            // User is derived from the endpoint stored by SetEndpoint, which may be ATUri.Empty
            // when the input failed validation. It is assigned only when it differs, which avoids
            // a redundant change notification.
            var user = this.Endpoint.ToXMPPUser();
            if(object.Equals(this.User, user) == false)
            {
                this.User = user;
            }
        }

        /// <summary>
        /// An endpoint that is not a valid, non-empty XMPP URI becomes ATUri.Empty. An explicit
        /// list replaces Endpoints as given. Otherwise a valid endpoint with a path that is not
        /// already listed replaces the list with just itself. With Endpoints [a/x, a/y], passing
        /// a/y leaves the list unchanged while a/z gives [a/z]. An endpoint with no path, or an
        /// invalid one, empties the list.
        /// </summary>
        internal void SetEndpoint(ATUri a_endpoint, IReadOnlyList<ATUri> a_endpoints = null)
        {
            bool isEndpoint = ATUri.IsUriValidAndNotEmpty(a_endpoint, ATUri.UriKind.XMPP, true);

            if (isEndpoint == true)
            {
                if(object.Equals(this.Endpoint, a_endpoint) == false)
                {
                    this.Endpoint = a_endpoint;
                }
            }
            else
            {
                this.Endpoint = ATUri.Empty;
            }
            
            if(a_endpoints != null)
            {
                this.Endpoints = a_endpoints;
            }
            else
            {
                if(isEndpoint == true && a_endpoint.HasPath == true)
                {
                    if(this.Endpoints.Contains(a_endpoint) == false)
                    {
                        this.Endpoints = new List<ATUri> { a_endpoint };
                    }
                }
                else 
                {
                    this.Endpoints = m_emptyEndpoints;
                }
            }
        }

        public IMChatSession Session { get; private set; }

        public bool IsSelf { get; private set; }

        public bool IsCreator { get; internal set; }

        [ATSupportPropertyChanged]
        public ATUri User { 
            get { return this.AutoGet<ATUri>(); }
            private set{ this.AutoSet(value); } 
        }

        [ATSupportPropertyChanged]
        public ATUri Endpoint {
            get { return this.AutoGet<ATUri>(); }
            private set { this.AutoSet(value); }
        }

        [ATSupportPropertyChanged]
        public IReadOnlyList<ATUri> Endpoints
        {
            // AutoGet is passed the shared empty list, so an Endpoints value that was never set is
            // not null.
            get { return this.AutoGet(m_emptyEndpoints); }
            private set
            {
                if(value == null)
                {
                    value = m_emptyEndpoints;
                }

                // The validator compares contents, not references. A list with the same items in
                // the same order returns (false, old value), keeping the old instance. A differing
                // list, or a null old value, returns (true, new value).
                this.AutoSetAndValidateUpdate(value, (ov, nv) =>
                    {
                        if (ov == null || ov.SequenceEqual(nv) == false)
                        {
                            return Tuple.Create(true, nv);
                        }

                        return Tuple.Create(false, ov);
                    });
            }
        }

        public string Nick { get; internal set; }

        public object Tag { get; private set; }

        /// <summary>
        /// Falls back to the text of User when Nick is null or empty.
        /// </summary>
        public string Description
        {
            get
            {
                string ret = this.Nick;
                if(string.IsNullOrEmpty(ret) == true)
                {
                    ret = this.User.Value;
                }

                return ret;
            }
        }

        public bool IsValid
        {
            get
            {
                return ATUri.IsUriValidAndNotEmpty(this.User, ATUri.UriKind.XMPP, true);
            }
        }

        public static string GetDesciption(IMChatMemberBase a_member)
        {
            if (a_member == null)
            {
                return string.Empty;
            }

            return a_member.Description;
        }

        /// <summary>
        /// Item2 is the name to show. If it is empty, the member in a_members whose User == Item1
        /// supplies its Description. Failing that, the text of the URI in Item1 is used, and the
        /// result is never null.
        /// </summary>
        public static string GetDesciption(Tuple<ATUri, string> a_member, IEnumerable<IMChatMemberBase> a_members = null)
        {
            if (a_member == null)
            {
                return string.Empty;
            }

            var ret = a_member.Item2;
            if (string.IsNullOrEmpty(ret) == true && a_members != null && a_member.Item1 != null)
            {
                var found = a_members.FirstOrDefault(m => m.User == a_member.Item1);

                if (found != null)
                {
                    ret = found.Description;
                }
            }

            if (string.IsNullOrEmpty(ret) == true && a_member.Item1 != null)
            {
                ret = a_member.Item1.Value;
            }

            if(ret == null)
            {
                ret = string.Empty;
            }

            return ret;
        }

        [ATSupportPropertyChanged]
        public IMChatState State
        {
            get { return this.AutoGet(IMChatState.Unknown); }
            internal set
            {
                // The old state is captured before any change so that the active-ness of the old
                // and new states can be compared after AutoSet.
                var oldState = this.State;

                // Composing from another member is shown as Active while the local side of the
                // session is not active.
                if (value == IMChatState.Composing && this.IsSelf == false && this.Session.LocalState.IsActive() == false)
                {
                    value = IMChatState.Active;
                }

                // In a session that is not multi-user (IsMUC false), Gone from the other member
                // becomes Disabled while the local side is still active.
                if (value == IMChatState.Gone && this.IsSelf == false && this.Session.IsMUC == false && this.Session.LocalState.IsActive() == true)
                {
                    value = IMChatState.Disabled;
                }

                // AutoSet returns true only when the stored value changed. Only then is
                // active-ness compared, so an IsActive notification is raised only on a real
                // change that flips it.
                if (this.AutoSet(value))
                {
                    bool isActive = value.IsActive();

                    if (oldState.IsActive() != isActive)
                    {
                        // The old value passed is !isActive, which holds because this branch runs
                        // only when the old and new active-ness differ.
                        this.RaisePropertyChanged(IsActiveProperty, !isActive, isActive);
                    }
                }
            }
        }

        [ATSupportPropertyChanged]
        public bool IsActive
        {
            get { return this.State.IsActive(); }
        }

        /// <summary>
        /// Removing oneself closes the whole session. In an offline session the member is removed
        /// locally only. Otherwise ThrowDisconnected runs before the server is asked to remove this
        /// member's User from the session.
        /// </summary>
        public async Task RemoveAsync()
        {
            if (this.IsSelf)
            {
                await this.Session.CloseAsync().ContinueWithThreadPool();
            }
            else if (this.Session.IsOffline)
            {
                this.Session.RemoveMember(this);
            }
            else
            {
                this.Session.ThrowDisconnected();
                await this.Session.Client.Interface.RemoveSessionMembersAsync(this.Session.Id, new List<ATUri> { this.User }).ContinueWithThreadPool();
            }
        }

        /// <summary>
        /// Plain text: any ResourceFormat or BinaryFormat bits from the caller are cleared, so
        /// passing ResourceFormat together with another flag keeps only the other flag. The message
        /// is addressed to this member's User alone.
        /// </summary>
        public Task SendMessageToAsync(string a_message, IMMessageFlags? a_messageFlags = null)
        {
            IMMessageFlags flags = IMMessageFlags.Empty;
            if (a_messageFlags != null)
            {
                flags |= (a_messageFlags.Value & ~(IMMessageFlags.ResourceFormat | IMMessageFlags.BinaryFormat));
            }

            return this.Session.SendMessageAsync(a_message, flags, new ATUri[] { this.User });
        }

        public Task SendMessageToAsync(ATResourceString a_message, IMMessageFlags? a_messageFlags = null)
        {
            // ResourceFormat is always set and any BinaryFormat bit from the caller is cleared, so
            // the receiver treats the text as a resource message.
            IMMessageFlags flags = IMMessageFlags.ResourceFormat;
            if (a_messageFlags != null)
            {
                flags |= (a_messageFlags.Value & ~IMMessageFlags.BinaryFormat);
            }

            return this.Session.SendMessageAsync(IMMessage.CreateResourceMessage(a_message), flags, new ATUri[] { this.User });
        }

        public Task SendMessageToAsync(IExtensibleDataObject a_message, IMMessageFlags? a_messageFlags = null)
        {
            // BinaryFormat is always set and any ResourceFormat bit from the caller is cleared,
            // matching the payload built by IMMessage.CreateBinaryMessage.
            IMMessageFlags flags = IMMessageFlags.BinaryFormat;
            if (a_messageFlags != null)
            {
                flags |= (a_messageFlags.Value & ~IMMessageFlags.ResourceFormat);
            }

            return this.Session.SendMessageAsync(IMMessage.CreateBinaryMessage(a_message), flags, new ATUri[] { this.User });
        }

        public override string ToString()
        {
            // The member's own entry shows "Self" where other members show their nickname.
            return string.Format("IMChatMember({0}/{1}): State={2}", (this.IsSelf ? "Self": this.Nick), this.User, this.State);
        }

    }
}
