/*
 * Wraps a desktop-sharing chat session and turns each member's chat state, plus local
 * viewer/sharer flags, into the media state and status the UI shows. Desktop-sharing state arrives
 * as chat messages: HandleNewMessage forwards them to one registered handler, or queues them until
 * SetForwardMessages installs one, and then applies member-state messages from the current sharer
 * to every member. The Set* methods change the shared flags (viewer opened, on hold, change
 * direction, sharer opened, current sharer URI) and raise State/Status changes, which
 * GetMediaState and GetMediaStatus then read. SyncMembers diffs each new member list against the
 * last one and reports it to the members-changed handler.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    #region XPDesktopSharingSession

    public class XPDesktopSharingSession : XPChatSessionBase<IMDesktopSharingMember>, IExtensibleObject<XPDesktopSharingSession>
    {
        #region Members

        /// <summary>
        /// The five desktop-sharing roles reuse existing XPCMediaState values, so GetMediaState can
        /// return them directly and GetMediaStatus maps each one to a status: None to Hidden, Ready
        /// to Disabled, Sharer to Active, Viewer to Inactive, ViewerCtrl to Speaking.
        /// </summary>
        public const XPCMediaState MediaStateNone = XPCMediaState.Inactive1;
        public const XPCMediaState MediaStateReady = XPCMediaState.Inactive2;
        public const XPCMediaState MediaStateSharer = XPCMediaState.Connected;
        public const XPCMediaState MediaStateViewer = XPCMediaState.OnHold;
        public const XPCMediaState MediaStateViewerCtrl = XPCMediaState.Active1;

        /// <summary>
        /// Holds messages that arrive while no forward handler is set. Its lock also guards
        /// m_forwardMessages, so a message is either queued or forwarded, never both.
        /// </summary>
        private readonly ATThreadSafeList<XPChatMessage> m_queuedMessages = new ATThreadSafeList<XPChatMessage>();
        /// <summary>
        /// The single forward handler. It is set once through SetForwardMessages and stays set
        /// until that method is called with null.
        /// </summary>
        private ATWeakAction<XPChatMessage>              m_forwardMessages;
        /// <summary>
        /// Set only when SetSharerOpened sees IsSharerOpened change, and read, optionally cleared,
        /// through IsSharerNewOpened.
        /// </summary>
        private bool                                     m_isSharerNewOpened;

        /// <summary>
        /// The pair of properties raised for every desktop-sharing state change in this class.
        /// </summary>
        private static readonly HashSet<XPCMediaProperty> m_stateProperties = new HashSet<XPCMediaProperty>() { XPCMediaProperty.State, XPCMediaProperty.Status };

        /// <summary>
        /// Last member list seen by SyncMembers. Its lock also guards m_membersChanged.
        /// </summary>
        private readonly ATThreadSafeList<IMDesktopSharingMember>                                                                        m_currentMembers = new ATThreadSafeList<IMDesktopSharingMember>();
        /// <summary>
        /// Shared empty list, used for "no members" and "nothing removed" so those paths allocate
        /// nothing.
        /// </summary>
        private static readonly IReadOnlyList<IMDesktopSharingMember>                                                                    m_emptyMembers   = new List<IMDesktopSharingMember>().AsReadOnly();
        private ATWeakAction<IReadOnlyList<IMDesktopSharingMember>, IReadOnlyList<IMDesktopSharingMember>, IReadOnlyList<IMDesktopSharingMember>> m_membersChanged;

        #endregion

        #region Properties

        internal bool   IsViewerOpened      { get; private set; }
        internal bool   IsViewerOnHold      { get; private set; }
        /// <summary>
        /// Nullable: it stays null until the first SetSharerOpened call, so even a first call with
        /// false counts as a change there.
        /// </summary>
        internal bool?  IsSharerOpened      { get; private set; }
        /// <summary>
        /// Only a state message whose SharerUri equals this value updates member states; while it
        /// is null, every state message is rejected.
        /// </summary>
        private  ATUri  CurrentSharerForDsStateMessage { get; set; }

        /// <summary>
        /// While true, GetMediaState never reports Offering. SetSharerOpened(true) clears it.
        /// </summary>
        internal bool IsChangeDirection  { get; private set; }

        public IExtensionCollection<XPDesktopSharingSession> Extensions { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// All local flags start closed or cleared, and IsSharerOpened starts as null (not yet
        /// reported).
        /// </summary>
        internal XPDesktopSharingSession(XPComponentChat a_component, XPConversation a_conversation)
                : base(a_component, a_conversation, XPChatSessionBaseOperation.LocalStateFromSessionState | XPChatSessionBaseOperation.ForwardMessages)
        {
            Extensions                      = new ExtensionCollection<XPDesktopSharingSession>(this);
            IsViewerOpened                  = false;
            IsViewerOnHold                  = false;
            IsSharerOpened                  = null;
            CurrentSharerForDsStateMessage  = null;
            IsChangeDirection               = false;
        }

        #endregion

        #region IsSharerNewOpened

        /// <summary>
        /// Returns whether the last change of IsSharerOpened was to true. With a_reset the flag is
        /// consumed, so a second call returns false until the next change.
        /// </summary>
        internal bool IsSharerNewOpened(bool a_reset = false)
        {
            var value = m_isSharerNewOpened;

            if (a_reset)
            {
                m_isSharerNewOpened = false;
            }

            return value;
        }

        #endregion

        public string            FindMemberName(ATUri a_uri) => base.FindMemberName(a_uri);
        /// <summary>
        /// Valid only when the wrapped chat session is valid and this wrapper is on the
        /// desktop-sharing channel.
        /// </summary>
        public static bool       IsValid       (XPDesktopSharingSession a_session) => a_session != null && IMChatSession.IsValid(a_session.Session) && a_session.Channel == IMChannels.DesktopSharing;
        /// <summary>
        /// Runs the comparison through Execute on the wrapped session, matching it against
        /// a_session2 with ==. A null wrapper gives false.
        /// </summary>
        public static bool Equals(XPDesktopSharingSession a_session1, IMChatSession a_session2) => a_session1 != null && a_session1.Execute(s => s == a_session2);

        #region XPChatSessionBase Overrides

        #region Properties

        protected override XPCMediaType MediaType => XPCMediaType.DesktopSharing;
        protected override IMChannels   Channel   => IMChannels.DesktopSharing;

        #endregion

        #region XPChatSessionBase Overrides

        /// <summary>
        /// Refines the base status only when it is Active or Inactive. Any other base status, for
        /// example one for a disconnected member, is returned unchanged.
        /// </summary>
        protected override XPCMediaStatus GetMediaStatus(IMChatMemberBase a_chatmember)
        {
            var mediaStatus = base.GetMediaStatus(a_chatmember);

            // A member that is not a desktop-sharing member keeps Disabled, which overrides the
            // base Active/Inactive.
            if ( mediaStatus == XPCMediaStatus.Active ||
                 mediaStatus == XPCMediaStatus.Inactive )
            {
                mediaStatus = XPCMediaStatus.Disabled;
                if (a_chatmember is IMDesktopSharingMember member)
                {
                    bool unexpected = false;
                    var  memberState = DesktopSharingMemberState.Lookup(member);

                    // Example: a member whose DS state is OnHold (MediaStateViewer) gets Inactive.
                    // An unknown state falls back to Hidden and is logged as a warning instead of
                    // a trace.
                    switch (memberState.DesktopSharingState)
                    {
                        case XPCMediaState.Active1:
                        {
                            mediaStatus = XPCMediaStatus.Speaking;
                            break;
                        }
                        case XPCMediaState.OnHold:
                        {
                            mediaStatus = XPCMediaStatus.Inactive;
                            break;
                        }
                        case XPCMediaState.Connected:
                        {
                            mediaStatus = XPCMediaStatus.Active;
                            break;
                        }
                        case XPCMediaState.Inactive2:
                        {
                            mediaStatus = XPCMediaStatus.Disabled;
                            break;
                        }
                        case XPCMediaState.Inactive1:
                        {
                            mediaStatus = XPCMediaStatus.Hidden;
                            break;
                        }
                        default:
                        {
                            unexpected = true;
                            mediaStatus = XPCMediaStatus.Hidden;
                            break;
                        }
                    }

                    if (unexpected)
                    {
                        XPLog.DesktopSharing.WARNING("GetMediaStatus 1: Member {0} has status {1}, DS state={2}, unexpected={3}", new object[] { a_chatmember, mediaStatus, memberState, unexpected });
                    }
                    else
                    {
                        XPLog.DesktopSharing.TRACE("GetMediaStatus 1: Member {0} has status {1}, DS state={2}, unexpected={3}", new object[] { a_chatmember, mediaStatus, memberState, unexpected });
                    }
                }
                else
                {
                    XPLog.DesktopSharing.TRACE("GetMediaStatus 2: Member {0} has status {1}", new object[] { a_chatmember, mediaStatus });
                }
            }
            else
            {
                XPLog.DesktopSharing.TRACE("GetMediaStatus 3: Member {0} has status {1}", new object[] { a_chatmember, mediaStatus });
            }

            return mediaStatus;
        }

        /// <summary>
        /// Resolves in order: base Disconnected stays Disconnected; any other non-Connected chat
        /// state, or a member of the wrong type, gives MediaStateNone; otherwise the stored DS
        /// state, or Offering when an invitation is pending.
        /// </summary>
        protected override XPCMediaState GetMediaState(IMChatMemberBase a_chatmember)
        {
            var mediaState = base.GetMediaState(a_chatmember);

            if (mediaState == XPCMediaState.Disconnected)
            {
                XPLog.DesktopSharing.TRACE("GetMediaState 1: Member {0} has chat state {1} (local state={2}) -> return XPCMediaState.Disconnected"
                                          , new object[] { a_chatmember, mediaState, LocalState });
                return XPCMediaState.Disconnected;
            }

            if (mediaState != XPCMediaState.Connected)
            {
                XPLog.DesktopSharing.TRACE("GetMediaState 2: Member {0} has chat state {1} (local state={2}) -> return MediaStateNone"
                                          , new object[] { a_chatmember, mediaState, LocalState });
                return XPCMediaState.Inactive1; // MediaStateNone;
            }

            // The chat state is Connected here, but without desktop-sharing member data there is
            // no DS state to report.
            if (a_chatmember is not IMDesktopSharingMember member)
            {
                XPLog.DesktopSharing.WARNING("GetMediaState 3: Member {0} has invalid type with chat state {1} (local state={2}) -> return MediaStateNone"
                                            , new object[] { a_chatmember, mediaState, LocalState });
                return XPCMediaState.Inactive1; // MediaStateNone;
            }

            var memberState = DesktopSharingMemberState.Lookup(member);
            // The flags are copied once so that the check and the log both see the same values
            // even if a Set* call runs at the same time.
            var isViewerOpened = IsViewerOpened;
            var isViewerOnHold = IsViewerOnHold;
            var isChangeDirection = IsChangeDirection;

            XPLog.DesktopSharing.TRACE("GetMediaState 4: Member {0}, IsViewerOpened={1}, IsViewerOnHold={2}, IsChangeDirection={3}, DS state={4}",
                                       new object[] { member, isViewerOpened, isViewerOnHold, isChangeDirection, memberState });

            // Offering needs a pending invitation, no open or held local viewer, no direction
            // change, and the member in Sharer or Ready state. Example: invitation set, DS state
            // Connected, IsViewerOpened false gives Offering; after SetViewerOpened(true) the same
            // member reports Connected (MediaStateSharer).
            if (memberState.InvitationAvailable &&
                !isViewerOpened &&
                !isViewerOnHold &&
                (memberState.DesktopSharingState == XPCMediaState.Connected ||
                 memberState.DesktopSharingState == XPCMediaState.Inactive2
                 ) &&
                !isChangeDirection
                )
            {
                XPLog.DesktopSharing.TRACE("GetMediaState 5: Member {0} has new state {1} (chat state={2}, local state={3}, DS state={4}) -> return XPCMediaState.Offering"
                                          , new object[] { member, XPCMediaState.Offering, mediaState, LocalState, memberState });
                return XPCMediaState.Offering;
            }

            XPLog.DesktopSharing.TRACE("GetMediaState 6: Member {0} has new state {1} (chat state={2}, local state={3}, DS state={4}, IsViewerOpened={5}, IsViewerOnHold={6}, IsChangeDirection={7}) -> return {8}"
                                      , new object[] { member, memberState.DesktopSharingState, mediaState, LocalState, memberState,
                                                       isViewerOpened, isViewerOnHold, isChangeDirection, memberState.DesktopSharingState });
            // Otherwise the stored DS state is the media state as it stands, for example OnHold
            // for a viewer.
            return memberState.DesktopSharingState;
        }

        /// <summary>
        /// System messages and Alive messages are dropped. Every other message goes to the forward
        /// handler, or to the queue while no handler is set.
        /// </summary>
        protected override void HandleNewMessage(XPChatMessage a_message)
        {
            if (a_message.BaseMessage.IsSystemMessage == false)
            {
                XPLog.DesktopSharing.TRACE("HandleNewMessage: {0}", a_message);

                if (a_message.BaseMessage.GetMessage() is XPDesktopSharingAlive)
                {
                    // Ignore the 'Alive' message
                    return;
                }

                // Read before forwarding, because member states are applied only after the handler
                // has seen the message.
                XPDesktopSharingMemberStates stateMessage = a_message.BaseMessage.GetMessage() as XPDesktopSharingMemberStates;

                // Double-checked: the lock-free read covers the usual case once a handler exists.
                // The second read under the lock keeps a message from being queued just after
                // SetForwardMessages has drained the queue.
                var forwardMessages = m_forwardMessages;
                if (forwardMessages == null)
                {
                    using (new ATAutoLock(m_queuedMessages))
                    {
                        forwardMessages = m_forwardMessages;
                        if (forwardMessages == null)
                        {
                            m_queuedMessages.Add(a_message);
                        }
                    }
                }

                // The handler runs outside the lock. An exception in it, or in the state update,
                // is logged and not passed to the caller.
                if (forwardMessages != null)
                {
                    try
                    {
                        forwardMessages.Execute(a_message);

                        if (stateMessage != null)
                        {
                            // after puzzling UI updates from received DS state message
                            UpdateMembersFromDsStateMessage(stateMessage);
                        }
                    }
                    catch (Exception e)
                    {
                        XPLog.DesktopSharing.ERROR(() => $"HandleNewMessage: Exception:\n{e}");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, and leaves the queue alone, when a handler is already set. Passing null
        /// disposes the current handler and clears it. Installing a handler replays the queued
        /// messages in order, applying any state message after its forward, and all of this happens
        /// under the queue lock.
        /// </summary>
        public bool SetForwardMessages(Action<XPChatMessage> a_forwardMessages)
        {
            using (new ATAutoLock(m_queuedMessages))
            {
                if (a_forwardMessages == null)
                {
                    XPLog.DesktopSharing.TRACE("SetForwardMessages to null");
                    m_forwardMessages.SafeDispose();
                    m_forwardMessages = null;
                    return true;
                }

                if (m_forwardMessages != null)
                {
                    return false;
                }

                // Set before the replay, inside the same lock. A concurrent HandleNewMessage that
                // took the lock-free path forwards at once instead of queueing.
                m_forwardMessages = new ATWeakAction<XPChatMessage>(a_forwardMessages);

                try
                {
                    XPLog.DesktopSharing.TRACE($"SetForwardMessages: Execute {m_queuedMessages.Count} queued messages");

                    m_queuedMessages.ForEach(m => {
                        XPDesktopSharingMemberStates stateMessage = m.BaseMessage.GetMessage() as XPDesktopSharingMemberStates;
                        // The replay calls the raw delegate, not the wrapper just stored.
                        a_forwardMessages(m);

                        if (stateMessage != null)
                        {
                            // after puzzling UI updates from received DS state message
                            UpdateMembersFromDsStateMessage(stateMessage);
                        }
                    });

                    // Reached only if the whole replay succeeded. If a queued message throws, the
                    // queue is kept, the exception is logged, and the handler stays installed.
                    m_queuedMessages.Clear();
                }
                catch (Exception e)
                {
                    XPLog.DesktopSharing.ERROR(() => $"SetForwardMessages: Exception:\n{e}");
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds every desktop-sharing member's DS state from a sharer's state message and
        /// raises State/Status for each member. Returns false, changing nothing, for an empty
        /// collection, a missing session or a message from a sharer other than
        /// CurrentSharerForDsStateMessage.
        /// </summary>
        private bool UpdateMembersFromDsStateMessage(XPDesktopSharingMemberStates a_message)
        {
            XPLog.DesktopSharing.TRACE(() => $"Arrived DS state message\n{a_message}");

            var session = Session;
            if (a_message.Collection.Count == 0 || session == null)
            {
                return false;
            }

            var msgSharerUri     = a_message.SharerUri;
            var currentSharerUri = CurrentSharerForDsStateMessage;

            // This also rejects every message while no current sharer has been set through
            // SetSharerOpened or SetCurrentSharerForDsStates.
            if (currentSharerUri == null || currentSharerUri != msgSharerUri)
            {
                XPLog.DesktopSharing.WARNING(() => $"Message sent from sharer '{msgSharerUri}' != current sharer '{currentSharerUri}' -> DO NOT update DS states");
                return false;
            }

            XPLog.DesktopSharing.TRACE(() => $"Message sent from current sharer '{currentSharerUri}' -> update DS states");

            // ToList takes a snapshot, so changes to the member list during the loop do not affect
            // it.
            session.Members.ToList().ForEach(m => {
                if (m is IMDesktopSharingMember member)
                {
                    var memberState = DesktopSharingMemberState.Lookup(member);
                    // Each member first defaults to None, is raised to Ready if its base chat
                    // state is Connected, and then takes the state from the message when its
                    // Endpoint is listed. Example: connected member A not listed gives Inactive2;
                    // listed member B with OnHold gives the Viewer state.
                    memberState.DesktopSharingState = XPCMediaState.Inactive1;

                    // This calls the base method directly, so the result is the raw chat state and
                    // not the DS state being rebuilt here.
                    if (base.GetMediaState(m) == XPCMediaState.Connected)
                    {
                        memberState.DesktopSharingState = XPCMediaState.Inactive2;
                    }

                    var uri = member.Endpoint;
                    if( a_message.Collection.TryGetValue(uri, out var msgState) )
                    {
                        memberState.DesktopSharingState = msgState;
                    }

                    XPLog.DesktopSharing.TRACE( () => $"Member {uri} has DS state {memberState.ToString()}");

                    // Fired per member, even for members whose state did not change.
                    FirePropertyChanged(m_stateProperties, (IMDesktopSharingMember)member);
                }
            });

            return true;
        }

        /// <summary>
        /// Clears the invitation of all members and marks the member whose endpoint matches the sharer URI as having
        /// an invitation available. Fires property changed for every member whose invitation state was touched.
        /// </summary>
        /// <param name="a_sharerUri">
        /// On calling this method, the "WDS Invitation" button is enabled, so the users can join to the DS conversation. In
        /// this case a_sharerUri is null.
        /// The second time, if a user wants to switch from a "joiner" (Viewer) to the sharer, the "Switch" button must be enabled!
        /// The server sends a message to all ChatMembers (joiner) with the current sharer URI. On ChatMemberClient side the current
        /// sharer URI must be set with the `SetCurrentSharerForDsStates` method.
        /// </param>
        public void SetInvitationAvailable(ATUri a_sharerUri = null)
        {
            XPLog.DesktopSharing.TRACE(() => $"SetInvitationAvailable from sharer {a_sharerUri} (null -> no invitation)");

            var session = Session;
            if (session == null)
            {
                return;
            }

            // A member that already had an invitation and is also the sharer gets fire set twice,
            // ends with InvitationAvailable true, and is notified once. Members that are not
            // desktop-sharing members are never notified.
            session.Members.ToList().ForEach(m => {
                bool fire = false;
                IMDesktopSharingMember member = m as IMDesktopSharingMember;
                DesktopSharingMemberState memberState = null;

                if (member != null)
                {
                    memberState = DesktopSharingMemberState.Lookup(member);
                    XPLog.DesktopSharing.TRACE(() => $"SetInvitationAvailable: member {member} has DS state {memberState}");

                    if (memberState.InvitationAvailable)
                    {
                        fire = true;
                        memberState.InvitationAvailable = false;
                    }

                    var uris = member.Endpoints;
                    if (a_sharerUri != null)
                    {
                        // A match on either the primary Endpoint or any entry in Endpoints marks
                        // the member as sharer.
                        if (member.Endpoint == a_sharerUri || (uris != null && uris.Contains(a_sharerUri)))
                        {
                            fire = true;
                            memberState.InvitationAvailable = true;
                        }
                    }
                }

                if (fire)
                {
                    XPLog.DesktopSharing.TRACE(() => $"SetInvitationAvailable: fire XPCMediaProperty.State/Status changed for member {member}, new DS state {memberState}");
                    FirePropertyChanged(m_stateProperties, member);
                }
            });
        }

        /// <summary>
        /// Null when there is no session or the own member is not a desktop-sharing member.
        /// </summary>
        private IMDesktopSharingMember FindSelf()
        {
            return Session?.Self as IMDesktopSharingMember;
        }

        /// <summary>
        /// Null for the on-hold or change-direction argument leaves that flag as it is. A
        /// notification is raised when the caller asks for one or when IsViewerOpened or
        /// IsChangeDirection actually changes. A change of IsViewerOnHold alone, with
        /// a_bFirePropertyChanged false, raises nothing.
        /// </summary>
        public void SetViewerOpened(bool a_bVal, bool? a_bIsViewerOnHold, bool? a_bIsChangeDirection, bool a_bFirePropertyChanged = true)
        {
            XPLog.DesktopSharing.TRACE(()=> {
                return $"SetViewerOpened to {a_bVal} and IsViewerOnHold to {a_bIsViewerOnHold}/{IsViewerOnHold}\nIsChangeDirection={a_bIsChangeDirection}/{IsChangeDirection}, fire={a_bFirePropertyChanged}";
            });

            if (IsViewerOpened != a_bVal)
            {
                a_bFirePropertyChanged = true;
            }

            IsViewerOpened = a_bVal;

            if (a_bIsViewerOnHold != null)
            {
                IsViewerOnHold = a_bIsViewerOnHold.Value;
            }

            if (a_bIsChangeDirection != null)
            {
                if (IsChangeDirection != a_bIsChangeDirection.Value)
                {
                    a_bFirePropertyChanged = true;
                }

                IsChangeDirection = a_bIsChangeDirection.Value;
            }

            if (a_bFirePropertyChanged)
            {
                XPLog.DesktopSharing.TRACE(() => "SetViewerOpened: fire XPCMediaProperty.State/Status changed for all members");
                // A null member is the notification for all members, as the trace text above says.
                // Every member's Offering check depends on these flags.
                FirePropertyChanged(m_stateProperties, (IMDesktopSharingMember)null);
            }
        }

        /// <summary>
        /// Returns both viewer flags in one call.
        /// </summary>
        public void GetViewerState(out bool a_IsViewerOpened, out bool a_IsViewerOnHold)
        {
            a_IsViewerOpened = IsViewerOpened;
            a_IsViewerOnHold = IsViewerOnHold;
        }

        /// <summary>
        /// sets the sharer of the session to inactive-1, all other members to inactive-2 and fires property changed.
        /// </summary>
        public void SetSharerDisabled(ATUri a_sharerEndpointUri)
        {
            XPLog.DesktopSharing.TRACE(()=>$"Set sharer {a_sharerEndpointUri} disabled");

            // identify sharer and set it to inactive-1 state. This is neccessary, despite the sharer
            // will be closed, because the other members are set to DISABLED-State, which is not
            // valid for the SHARER.

            var session = Session;
            if (session == null)
            {
                return;
            }

            session.Members.ToList().ForEach(m =>
            {
                if (m is IMDesktopSharingMember member)
                {
                    var memberState = DesktopSharingMemberState.Lookup(member);

                    // A Connected member is taken as the sharer. Any other desktop-sharing member
                    // becomes Ready, and one notification is raised for all members at the end.
                    if (memberState.DesktopSharingState == XPCMediaState.Connected)
                    {
                        memberState.DesktopSharingState = XPCMediaState.Inactive1;
                        return;
                    }

                    memberState.DesktopSharingState = XPCMediaState.Inactive2;
                }
            });

            XPLog.DesktopSharing.TRACE(() => "SetSharerDisabled: fire XPCMediaProperty.State/Status changed for all members");
            FirePropertyChanged(m_stateProperties, (IMDesktopSharingMember)null);
        }

        /// <summary>
        /// Only an actual change of IsSharerOpened records m_isSharerNewOpened. A null a_sharerUri
        /// keeps the current sharer for state messages. Opening the sharer also clears
        /// IsChangeDirection, with no separate notification for it.
        /// </summary>
        public void SetSharerOpened(bool a_bVal, ATUri a_sharerUri = null, bool a_bFirePropertyChanged = true)
        {
            XPLog.DesktopSharing.TRACE(()=> $"SetSharerOpened to {a_bVal}.\nSharer URI='{a_sharerUri}'");

            if (IsSharerOpened != a_bVal)
            {
                a_bFirePropertyChanged = true;
                m_isSharerNewOpened    = a_bVal;
            }

            if (a_sharerUri != null)
            {
                CurrentSharerForDsStateMessage = a_sharerUri;
            }

            IsSharerOpened = a_bVal;

            if (a_bVal)
            {
                IsChangeDirection = false;
            }

            if( a_bFirePropertyChanged )
            {
                XPLog.DesktopSharing.TRACE(() => "SetSharerOpened: fire XPCMediaProperty.State/Status changed for itself");

                // Only the own member is notified. If FindSelf returns null, the call gets a null
                // member.
                FirePropertyChanged(m_stateProperties, FindSelf());
            }
        }

        /// <summary>
        /// Only sets the sharer that incoming state messages must match. a_logFrom is used only for
        /// the trace line.
        /// </summary>
        public void SetCurrentSharerForDsStates(ATUri a_sharerUri, string a_logFrom)
        {
            XPLog.DesktopSharing.TRACE(() => $"SetCurrentSharerForDsStates to {a_sharerUri}.\n{a_logFrom}");

            CurrentSharerForDsStateMessage = a_sharerUri;
        }

        /// <summary>
        /// Notifies all members when asked to or when the flag actually changes, because
        /// IsChangeDirection takes part in every member's Offering check.
        /// </summary>
        public void SetChangeDirection(bool a_bVal, bool a_bFirePropertyChanged = true)
        {
            XPLog.DesktopSharing.TRACE(()=> $"SetChangeDirection to {a_bVal}");

            if (IsChangeDirection != a_bVal)
            {
                a_bFirePropertyChanged = true;
            }

            IsChangeDirection = a_bVal;

            if (a_bFirePropertyChanged)
            {
                XPLog.DesktopSharing.TRACE(() => "SetChangeDirection: fire XPCMediaProperty.State/Status changed for all members");
                FirePropertyChanged(m_stateProperties, (IMDesktopSharingMember)null);
            }
        }

        /// <summary>
        /// Determines change in members of the session by comparing the current members with the arriving member list.
        /// The current, new and removed members are passed to the registered members-changed handler.
        /// </summary>
        /// <param name="a_members">list of members to set in the IMChatSession session/conversation</param>
        /// <param name="a_change">the collection change that caused the synchronization</param>
        protected override void SyncMembers(IReadOnlyList<IMChatMemberBase> a_members, NotifyCollectionChangedEventArgs a_change)
        {
            // The base synchronizes first, then the diff is computed against the list saved from
            // the previous call. Every member in a_members must be an IMDesktopSharingMember,
            // because Cast throws on any other type.
            base.SyncMembers(a_members, a_change);

            IReadOnlyList<IMDesktopSharingMember> newMembers     = null;
            IReadOnlyList<IMDesktopSharingMember> addedMembers   = null;
            IReadOnlyList<IMDesktopSharingMember> removedMembers = null;

            using (new ATAutoLock(m_currentMembers))
            {
                // A null list means no members: the value Swap returns (the previous list) becomes
                // the removed set and nothing is added.
                if (a_members == null)
                {
                    newMembers     = m_emptyMembers;
                    addedMembers   = m_emptyMembers;
                    removedMembers = m_currentMembers.Swap(newMembers);
                }
                else
                {
                    // Example: previous {A, B}, new {B, C} gives new {B, C}, added {C} and removed
                    // {A}. Membership uses Contains, so the result depends on how members compare
                    // for equality.
                    newMembers     = a_members.Cast<IMDesktopSharingMember>().ToList();
                    addedMembers   = newMembers.Where(m => m_currentMembers.Contains(m) == false).ToList();
                    removedMembers = m_currentMembers.Where(m => newMembers.Contains(m) == false).ToList();
                    m_currentMembers.Swap(a_members.Cast<IMDesktopSharingMember>());
                }
            }

            // Same double-checked read as in HandleNewMessage, re-reading the handler under the
            // member lock.
            var membersChanged = m_membersChanged;
            if (membersChanged == null)
            {
                using (new ATAutoLock(m_currentMembers))
                {
                    membersChanged = m_membersChanged;
                }
            }

            if (membersChanged != null)
            {
                try
                {
                    // Called outside the lock, so a handler can call back into this session. Its
                    // exceptions are logged only.
                    membersChanged.Execute(newMembers, addedMembers, removedMembers);
                }
                catch (Exception e)
                {
                    XPLog.DesktopSharing.ERROR(() => $"SyncMembers: Exception:\n{e}");
                }
            }
        }
        #endregion

        #endregion

        #region SetHandlerMembersChanged

        /// <summary>
        /// Replaces and disposes any earlier handler. Null only clears it. With a_raiseAddExisting,
        /// the new handler is called at once with a snapshot of the current members as both the
        /// full list and the added list and an empty removed list, so it starts in step with
        /// SyncMembers.
        /// </summary>
        public void SetHandlerMembersChanged(Action<IReadOnlyList<IMDesktopSharingMember>, IReadOnlyList<IMDesktopSharingMember>, IReadOnlyList<IMDesktopSharingMember>> a_membersChanged, bool a_raiseAddExisting = true)
        {
            IReadOnlyList<IMDesktopSharingMember> currentMembers = null;

            using (new ATAutoLock(m_currentMembers))
            {
                m_membersChanged.SafeDispose();
                m_membersChanged = null;

                if (a_membersChanged == null)
                {
                    return;
                }

                m_membersChanged = new ATWeakAction<IReadOnlyList<IMDesktopSharingMember>, IReadOnlyList<IMDesktopSharingMember>, IReadOnlyList<IMDesktopSharingMember>>(a_membersChanged);

                if (a_raiseAddExisting)
                {
                    currentMembers = m_currentMembers.ToList();
                }
            }

            if (currentMembers != null)
            {
                // The call is made outside the lock on the snapshot taken inside it, and it uses
                // the raw delegate.
                a_membersChanged(currentMembers, currentMembers, m_emptyMembers);
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Guards replacement of m_sessionClosed. CallHandlerSessionClosed reads the field without
        /// taking it.
        /// </summary>
        private readonly object m_syncSessionClosed = new object();
        private ATWeakAction    m_sessionClosed;

        public void SetHandlerSessionClosed(Action a_sessionClosed)
        {
            using (new ATAutoLock(m_syncSessionClosed))
            {
                m_sessionClosed.SafeDispose();
                m_sessionClosed = null;

                if (a_sessionClosed == null)
                {
                    return;
                }

                m_sessionClosed = new ATWeakAction(a_sessionClosed);
            }
        }

        #endregion


        #region CollapseAsync

        /// <summary>
        /// Ends the local role: stops the presentation if this side is the sharer, otherwise closes
        /// the viewer if one is open. Nothing happens when neither is open or when the command is
        /// disabled. Errors are logged, not thrown.
        /// </summary>
        public async Task CollapseAsync()
        {
            try
            {
                XPCommand cmd = null;
                if (IsSharerOpened ?? false)
                {
                    cmd = Component.Root.Main.CommandManager.CreateCommand( ATCommandId.WdsSharerStopPresentation, Conversation, XPCommandToolbarId.ConversationMedia);
                }
                else if (IsViewerOpened)
                {
                    cmd = Component.Root.Main.CommandManager.CreateCommand( ATCommandId.WdsViewerClose, Conversation, XPCommandToolbarId.WdsViewer);
                }

                // StartNew with an async lambda returns a task of a task. The awaited outer task
                // finishes when the lambda reaches its first await, so failures of ExecuteAsync
                // are logged inside the lambda.
                if (cmd != null && cmd.IsEnabled)
                {
                    // Move ExecuteAsync out of context to avoid ThreadInterruptedException while CEPO's dispose() is called
                    await Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            await cmd.ExecuteAsync(true);
                        }
                        catch (Exception e)
                        {
                            XPLog.DesktopSharing.ERROR(e);
                        }

                    }, CancellationToken.None, TaskCreationOptions.None, Component.Root.UIScheduler).ContinueWithThreadPool(false);
                }
            }
            catch (Exception e)
            {
                XPLog.DesktopSharing.ERROR(e);
            }
        }

        #endregion

        /// <summary>
        /// Runs the session-closed handler if one is set. Its exceptions are logged and never reach
        /// CloseSharer or CloseAsync.
        /// </summary>
        private void CallHandlerSessionClosed()
        {
            try
            {
                var sessionClosed = m_sessionClosed;
                if (sessionClosed != null)
                {
                    XPLog.DesktopSharing.TRACE(() => "XPDesktopSharingSession.CallHandlerSessionClosed: execute handler");
                    sessionClosed.Execute();
                }
            }
            catch (Exception e)
            {
                XPLog.DesktopSharing.ERROR(() => $"XPDesktopSharingSession.CallHandlerSessionClosed: Exception:\n{e}");
            }
        }

        /// <summary>
        /// Only notifies the session-closed handler. It does not close the underlying session.
        /// </summary>
        internal void CloseSharer()
        {
            try
            {
                XPLog.DesktopSharing.TRACE(() => "XPDesktopSharingSession.CloseSharer: call CallHandlerSessionClosed");
                CallHandlerSessionClosed();
            }
            catch{ }
        }

        /// <summary>
        /// The handler runs before the base close, so it sees the session while it is still open.
        /// Every exception, including one from the base close, is swallowed.
        /// </summary>
        internal override async Task CloseAsync(bool a_localClose = false)
        {
            try
            {
                XPLog.DesktopSharing.TRACE(() => "XPDesktopSharingSession.CloseAsync: call CallHandlerSessionClosed");
                CallHandlerSessionClosed();
                XPLog.DesktopSharing.TRACE(() => "XPDesktopSharingSession.CloseAsync: call base.CloseAsync()");
                await base.CloseAsync(a_localClose).ContinueWithThreadPool(false);
            }
            catch { }
        }


        /// <summary>
        /// True when any member other than self is not Disconnected according to the overridden
        /// GetMediaState. A connected member in the None or Offering state counts as well. Returns
        /// false when there is no session.
        /// </summary>
        public bool IsAnyMemberInDsSession()
        {
            var session = Session;

            if (session == null)
            {
                return false;
            }

            var self = FindSelf();

            foreach (var m in session.Members)
            {
                if (GetMediaState(m) != XPCMediaState.Disconnected && m != self)
                {
                    XPLog.DesktopSharing.TRACE(() => $"XPDesktopSharingSession.IsAnyMemberInDsSession: Member '{m}' has MediaState != XPCMediaState.Disconnected");
                    return true;
                }
            }

            return false;
        }
    }

    #endregion
}
