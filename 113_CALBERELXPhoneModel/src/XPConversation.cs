/*
 * Models one conversation: it tracks members, chat sessions, conference rooms and meeting objects
 * and folds their property changes into its own state, flags, description and commands. The
 * constructor registers one handler per watched property on a shared property observer, so a
 * change on any observed member, session, room or meeting object calls back into the Update
 * methods here. Flags are changed only through SetFlags, which adds rules between bits and then
 * refreshes state, description, subject permission and command features. The constructor sets
 * reason-driven flags before Init and applies the caller's extra flags after it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Threading;
using System.ComponentModel;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    public partial class XPConversation : ATPropertyChangedBase, IExtensibleObject<XPConversation>, IATSmartDisposable
    {
        #region Ctor/Dtor

        /// <summary>
        /// Builds the conversation and wires every observer handler before any flags are set, so
        /// flag changes made at the end of the constructor already see the handlers and commands in
        /// place. Throws ArgumentNullException when a_manager is null; all other arguments may be
        /// null.
        /// </summary>
        internal XPConversation(XPConversationManager a_manager, XPCReason a_reason, XPMeetingInfo a_meetingInfo = null, string a_subject = null, XPCFlags? a_flags = null)
        {
            if (a_manager == null) throw new ArgumentNullException("a_manager");

            // The shared counter is raised atomically, so conversations created at the same time
            // on different threads still get distinct ids.
            Id = Interlocked.Increment(ref m_nextId);
            Manager = a_manager;
            Reason = a_reason;
            // Members exposes m_members read-only; code inside this class still adds and removes
            // members through m_members.
            Members = new ATReadOnlyObservableCollection<XPCMember>(m_members, true);
            Extensions = new ExtensionCollection<XPConversation>(this);
            MeetingInfo = a_meetingInfo;
            // Reuses the meeting's guid when meeting info is given; otherwise a fresh guid is
            // created.
            MeetingGuid = a_meetingInfo?.MeetingGuid ?? ATGuid.NewGuid();
            // The subject is applied only when setting it is currently allowed; otherwise the
            // argument is dropped.
            if (a_subject != null && CanSetSubject) Subject = a_subject;
            Activated = Manager.Root.LocalNow;

            m_getToolbarIdOverride = new ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?>(GetToolbarIdOverride);
            // Setup auto termination.
            AutoTerminate = Manager.AutoTerminateDefault;

            // Passes the member and its previous media state (from the change args, possibly null)
            // to UpdateState, so the update can compare the member's old and new state.
            m_observer.RegisterHandler(XPCMember.MediaStateProperty, (XPCMember s, PropertyChangedEventArgs c) =>
            {
                UpdateState(null, new Tuple<XPCMember, XPCMediaState?>(s, c.OfType<XPCMediaState>()?.OldValue));
            });

            m_observer.RegisterHandler(XPCMember.MediaFlagsProperty, (XPCMember s, PropertyChangedEventArgs c) =>
            {
                UpdateFlags();
            });

            m_observer.RegisterHandler(XPCMember.DescriptionProperty, (XPCMember s, PropertyChangedEventArgs c) =>
            {
                UpdateDescription();
            });

            m_observer.RegisterHandler(XPCMember.MediaStatusSpeechProperty, (XPCMember s, PropertyChangedEventArgs c) =>
            {
                UpdateSpeaking();
            });

            m_observer.RegisterHandler(XPCMember.UriProperty, (XPCMember s, PropertyChangedEventArgs c) =>
            {
                RaiseMemberUriChanged(s);
            });

            m_observer.RegisterHandler(XPChatSessionBase<IMConversationMember>.SubjectProperty, (XPConversationSession s, PropertyChangedEventArgs c) =>
            {
                // Subject changes are ignored while the session is still attaching.
                if (s.AttachPending) return;
                if (s != null) SetSubject(s.Subject);
            });

            m_observer.RegisterHandler(XPChatSession.TagProperty, (XPChatSession s, PropertyChangedEventArgs c) =>
            {
                if (s.AttachPending) return;
                if (s != null)
                {
                    if (IsConference)
                    {
                        UpdateRoleFlags();
                        UpdateCollapsed();
                    }
                }
            });

            m_observer.RegisterHandler(XPChatSession.IsOfflineProperty, (XPChatSession s, PropertyChangedEventArgs c) =>
            {
                if (s.AttachPending) return;
                if (s != null)
                {
                    // Only non-meeting conferences react to the session going offline. Closed is
                    // set only when the IM session reports the conversation closed, with false as
                    // the fallback value for Execute. The conversation id is refreshed in every
                    // case.
                    if (!Flags.IsMeeting() && IsConference)
                    {
                        if (s.IsOffline)
                        {
                            if (s.Execute((IMChatSession session) => session.IsConversationClosed(), false))
                            {
                                SetFlags(XPCFlags.Closed, true);
                            }
                        }
                        UpdateRoleFlags(true);
                    }
                    UpdateConversationId();
                }
            });

            m_observer.RegisterHandler(XPChatSession.IsClosedProperty, (XPChatSession s, PropertyChangedEventArgs c) =>
            {
                if (s.AttachPending) return;
                if (s != null)
                {
                    if (!Flags.IsMeeting() && IsConference)
                    {
                        // Same rule as the offline handler: Closed is raised only when the IM
                        // session confirms the conversation is closed.
                        if (s.Execute((IMChatSession session) => session.IsConversationClosed(), false))
                        {
                            SetFlags(XPCFlags.Closed, true);
                        }
                    }
                    UpdateConversationId();
                }
            });

            m_observer.RegisterHandler(XPChatSession.IsMUCProperty, (XPChatSession s, PropertyChangedEventArgs c) =>
            {
                if (s.AttachPending) return;
                if (s != null)
                {
                    if (!Flags.IsMeeting() && IsConference)
                    {
                        UpdateRoleFlags();
                    }
                    UpdateConversationId();
                }
                // Runs even when the session is attach-pending skipped earlier paths, as long as
                // the handler gets past the first check.
                RaiseCanCloseMediaChanged();
            });

            m_observer.RegisterHandler(ATTConferenceRoom.IsClosedProperty, (ATTConferenceRoom s, PropertyChangedEventArgs c) =>
            {
                UpdateConferenceRoom();
            });

            m_observer.RegisterHandler(ATTConferenceRoom.StateFlagsProperty, (ATTConferenceRoom s, PropertyChangedEventArgs c) =>
            {
                UpdateConferenceRoom();
            });

            m_observer.RegisterHandler(ATTConferenceRoom.StateProperty, (ATTConferenceRoom s, PropertyChangedEventArgs c) =>
            {
                UpdateConferenceRoom();
            });

            #region Meeting Properties//

            m_observer.RegisterHandler(XPMeetingEntry.SetupConferenceProperty, (XPMeetingEntry s, PropertyChangedEventArgs c) =>
            {
                UpdateMeeting(s.SetupConference);
            });

            m_observer.RegisterHandler(ATCMeetingContainer.SubjectProperty, (ATCMeetingContainer s, PropertyChangedEventArgs c) =>
            {
                SetSubject(s.Subject);
            });

            m_observer.RegisterHandler(ATCMeetingContainer.CanSetSubjectProperty, (ATCMeetingContainer s, PropertyChangedEventArgs c) =>
            {
                CanSetSubject = s.CanSetSubject;
            });

            m_observer.RegisterHandler(ATCMeetingRoom.ActiveMediaProperty, (ATCMeetingRoom s, PropertyChangedEventArgs c) =>
            {
                // Splits the media change into bits that were switched on and bits that were
                // switched off. Example: old A|B and new B|C give diff A|C, so C is passed as
                // added and A as removed.
                var m = c.OfType<ATCMeetingMediaType>();
                var diff = m.OldValue ^ m.NewValue;
                UpdateRoomMedia(m.NewValue & diff, m.OldValue & diff);
            });

            m_observer.RegisterHandler(ATCMeetingRoom.IsRemovedProperty, (ATCMeetingRoom s, PropertyChangedEventArgs c) =>
            {
                // Removal of either the room or the room member drops the room link and forces the
                // Terminated state, with true as the third argument.
                MeetingRoom = null;
                UpdateState(XPCState.Terminated, null, true);
            });

            m_observer.RegisterHandler(ATCMeetingRoomMember.IsRemovedProperty, (ATCMeetingRoomMember s, PropertyChangedEventArgs c) =>
            {
                MeetingRoom = null;
                UpdateState(XPCState.Terminated, null, true);
            });

            #endregion //

            // Close is available while CanCloseMedia is true and closes the media through
            // CloseMediaAsync(true).
            CmdClose = new ATCommand(ATCommandId.ConversationClose, cd => CloseMediaAsync(true), 
                null, 
                cd => CanCloseMedia, 
                null,
                cd => ResX.Ids_Cmd_ConversationTerminateObj, 
                cd => ResX.Ids_Cmd_ConversationTerminateTTObj, 
                null,
                XPCFeatures.CommandFeatures, 
                XPCFeatures.CommandFeaturesMask);

            // The "force" command data picks the rule: a forced terminate needs a conference where
            // this side is moderator and that is neither closed nor scheduled. An unforced
            // terminate is enabled only when Close is not, so at most one of the two is enabled in
            // the unforced case.
            CmdTerminate = new ATCommand(ATCommandId.ConversationTerminate, cd => TerminateMediaAsync(true, true, cd.GetCommandData<bool>("force", false)), null, 
                cd => (cd.GetCommandData<bool>("force", false) &&
                    IsConference && Flags.IsModerator() && !Flags.IsClosedOrScheduled()) ||
                    (!cd.GetCommandData<bool>("force", false) && !CanCloseMedia),
                null,
                cd => ResX.Ids_Cmd_ConversationTerminateObj,
                cd => ResX.Ids_Cmd_ConversationTerminateTTObj,
                null,
                XPCFeatures.CommandFeatures,
                XPCFeatures.CommandFeaturesMask);

            // Executing this command returns null; it shares the call-notification availability
            // check with CmdCallNotification.
            CmdDropDownConversationMember = new ATCommand(ATCommandId.DropDownConversationMember, cd => null,
                null,
                cd => CanCallNotification,
                null,
                cd => ResX.Ids_Cmd_DropDownConversationMemberObj,
                cd => ResX.Ids_Cmd_DropDownConversationMemberTT,
                null,
                XPCFeatures.CommandFeatures, 
                XPCFeatures.CommandFeaturesMask);

            CmdCallNotification = new ATCommand(ATCommandId.ConversationCallNotification, cd => CallNotificationAsync(), null, 
                cd => CanCallNotification,
                null,
                cd => ResX.Ids_Journal_CallNotificationObj,
                cd => ResX.Ids_Journal_CallNotificationTTObj,
                null,
                XPCFeatures.CommandFeatures, 
                XPCFeatures.CommandFeaturesMask);
            #region Compile Commandlist//

            // Fixed list of the four commands built above, kept in this order.
            m_commands = new List<ATCommand>()
            {
                CmdClose,
                CmdTerminate,
                CmdCallNotification,
                CmdDropDownConversationMember,
            };

            #endregion //

            // A Conference reason marks the conversation as a conference before any flag is set.
            if (a_reason.HasFlag(XPCReason.Conference))
            {
                IsConference = true;
            }

            if (a_meetingInfo != null)
            {
                SetFlags(XPCFlags.Meeting, true);
            }

            if (a_reason.HasFlag(XPCReason.Meeting))
            {
                // Organizer also forces Moderator inside SetFlags, so Moderator is passed here
                // only for clarity of the request.
                SetFlags(XPCFlags.Meeting | XPCFlags.Organizer | XPCFlags.Moderator, true);
            }

            // With ExternalInit the caller must call Init itself; without it Init runs here,
            // before the caller's extra flags are applied.
            if (!a_reason.HasFlag(XPCReason.ExternalInit))
            {
                Init();
            }

            // Caller flags are applied last and on top of the flags set by Init and the reason
            // rules.
            if (a_flags.HasValue) SetFlags(a_flags.Value, true);

            UpdateIcon();
        }

        #endregion //Ctor/Dtor

        #region Public Properties//

        public XPConversationManager Manager { get; private set; }
        public XPCReason Reason { get; private set; }

        /// <summary>
        /// Adds first and removes second, so a bit present in both arguments ends up cleared.
        /// </summary>
        internal void SetReason(XPCReason a_addFlags, XPCReason a_removeFlags)
        {
            Reason |= a_addFlags;
            Reason &= ~a_removeFlags;
        }

        public long Id { get; private set; }

        [ATSupportPropertyChanged(true)]
        public ATCConversationId ConversationId
        {
            get { return AutoGet(ATCConversationId.Empty); }
            private set
            {
                // Null is stored as ATCConversationId.Empty, so readers never see null here.
                if (value == null) value = ATCConversationId.Empty;
                AutoSet(value);
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPCState State
        {
            get { return AutoGet(XPCState.Inactive); }
            private set 
            {
                var oldState = State;
                // The validator returns no tuple when the old state is Terminated; otherwise it
                // pairs "value differs" with the new state. The log and the CanCloseMedia
                // notification run only when the call returns true.
                if (AutoSetAndValidateUpdate(value, (ov, nv) => ov == XPCState.Terminated ? null : 
                    Tuple.Create(ov != nv, nv)))
                {
                    RaiseCanCloseMediaChanged();
                    XPLog.Conversation.INFO("{0}:{3}State changed {1}->{2}", this, oldState, value, Environment.NewLine);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPCFlags Flags 
        { 
            get { return AutoGet(XPCFlags.Empty); }
        }

        internal bool SetFlags(XPCFlags a_flags, bool a_add)
        {
            // a_add true sets the given bits (mask equals value); false clears them (value Empty,
            // same mask).
            return a_add ? SetFlags(a_flags, a_flags) : SetFlags(XPCFlags.Empty, a_flags);
        }

        /// <summary>
        /// Computes bits to set and bits to clear from the mask, applies the cross-bit rules, then
        /// merges with reset winning over set. Example: Empty plus Organizer gives set
        /// Organizer|Moderator and no reset, so the new flags are Organizer|Moderator. The
        /// Moderator change then triggers UpdateConferenceRoom.
        /// </summary>
        internal bool SetFlags(XPCFlags a_flags, XPCFlags a_mask)
        {
            var oldFlags = Flags;
            var newSet = a_flags & a_mask;
            var newReset = ~a_flags & a_mask;

            if ((newSet & XPCFlags.Organizer) != 0)
            {
                newSet |= XPCFlags.Moderator;
                newReset &= ~XPCFlags.UserModeratorOverridenBit;
            }

            // While a self-close is pending, a remove-close is also recorded as ClosedBySelf, and
            // ClosedByRemove is kept out of the reset set.
            if ((newSet & XPCFlags.ClosedByRemove) != 0 && CloseBySelfPending)
            {
                newSet |= XPCFlags.ClosedBySelf;
                newReset &= ~XPCFlags.ClosedByRemove;
            }

            // Setting Closed always clears Scheduled.
            if ((newSet & XPCFlags.Closed) != 0)
            {
                newReset |= XPCFlags.Scheduled;
            }

            // Once Closed is set, ClosedByRemove can no longer be newly set.
            if ((oldFlags & XPCFlags.Closed) != 0)
            {
                newSet &= ~XPCFlags.ClosedByRemove;
            }

            // Bits in NotUserOverridenBits are never cleared by this method, whatever the mask.
            newReset &= ~XPCFlags.NotUserOverridenBits;

            var newFlags = oldFlags | newSet;
            newFlags &= ~newReset;
            var diff = oldFlags ^ newFlags;

            if (AutoSet(newFlags, FlagsProperty))
            {
                XPLog.Conversation.INFO("{0}:{3}Flags changed {1}->{2}", this, oldFlags, newFlags, Environment.NewLine);
                // Subject permission follows this order: closed or scheduled denies it, then a
                // linked meeting room decides, then for meetings only moderators may set it.
                // Otherwise it keeps its current value.
                if (newFlags.IsClosedOrScheduled()) CanSetSubject = false;
                else if (MeetingRoom != null) CanSetSubject = MeetingRoom.Container.CanSetSubject;
                else if (newFlags.IsMeeting()) CanSetSubject = newFlags.IsModerator();

                UpdateState();
                UpdateDescription();

                if(CmdSetupConference != null) CmdSetupConference.RaiseFeaturesChanged(ATCommand.Feature.IsChecked | ATCommand.Feature.IsVisible);
                if (CmdSetupMeeting != null) CmdSetupMeeting.RaiseFeaturesChanged(ATCommand.Feature.IsChecked | ATCommand.Feature.IsVisible);

                // These refreshes run only for the bits that actually changed between the old and
                // new flags.
                if ((diff & (XPCFlags.Moderator)) != 0) UpdateConferenceRoom();
                if ((diff & XPCFlags.Meeting) != 0) UpdateConversationId();
                if ((diff & XPCFlags.MeetingCti) != 0) UpdateDescription();
                if ((diff & XPCFlags.Closed) != 0) RaiseCanCloseMediaChanged();

                return true;
            }
            return false;
        }

        public bool AutoTerminate { get; set; }

        [ATSupportPropertyChanged(true)]
        public XPCMediaState MediaState
        {
            get { return AutoGet(XPCMediaState.Unknown); }
            private set
            {
                var oldVal = MediaState;
                if (AutoSet(value))
                {
                    RaiseCanCloseMediaChanged();
                    XPLog.Conversation.INFO("{0}:{3}MediaState changed {1}->{2}", this, oldVal, value, Environment.NewLine);
                    AutoAddMessages();
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPCMediaFlags MediaFlags
        {
            get { return AutoGet(XPCMediaFlags.Empty); }
            private set
            {
                var oldVal = MediaFlags;
                if (AutoSet(value))
                {
                    // Compares the low four bits, shifted left by 24, with bits 24 to 31. Example:
                    // 0x01000001 gives 0x01000000 on both sides, so true; 0x00000001 gives
                    // 0x01000000 against 0, so false.
                    IsOffering = ((ulong)value & 0x0F) << 24 == ((ulong)value & 0xFF000000);
                    RaiseCanCloseMediaChanged();
                    RaiseCallNotificationChanged();
                    if (CmdSetupConference != null) CmdSetupConference.RaiseFeaturesChanged(ATCommand.Feature.All);
                    UpdateIcon();
                    XPLog.Conversation.INFO("{0}:{3}MediaFlags changed ({1})->({2})", this, oldVal, value, Environment.NewLine);
                    AutoAddMessages();
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public bool IsOffering
        {
            // Reads as true until a value is stored.
            get { return AutoGet(true); }
            private set
            {
                bool oldVal;
                // Once a stored value is false, later assignments are ignored, so the value can go
                // from true to false but never back.
                if (TryAutoGet(out oldVal, "IsOffering"))
                {
                    if (!oldVal) return;
                }
                if (AutoSet(value)) XPLog.Conversation.TRACE("{0}: IsOffering changed: {1}", this, value);
            }
        }

        [ATSupportPropertyChanged(true)]
        public object Description
        {
            get { return AutoGet<object>(); }
            private set
            {
                // Only actual changes are logged.
                if (AutoSet(value)) XPLog.Conversation.TRACE("{0}: Description changed: {1}", this, value);
            }
        }

        private bool m_messageHotlineConversationWarning = true;

        ATGuid m_meetingGuid;

        readonly object m_conferenceRoomLock = new object();
        ATGuid m_conferenceRoomPending;
        DateTime m_conferenceRoomPendingTime = DateTime.MinValue;

        XPConversation m_conferenceMaster;

        #endregion //Properties

        #region Members/Handlers//

        /// <summary>
        /// Backing store for Members; it is created before the constructor wraps it.
        /// </summary>
        private readonly ATObservableCollection<XPCMember> m_members = new ATObservableCollection<XPCMember>(true);
        internal readonly IReadOnlyList<ATCommand> m_commands;

        readonly object m_lockMembers = new object();
        /// <summary>
        /// Single observer that dispatches to every handler registered in the constructor.
        /// </summary>
        readonly ATPropertyObserver m_observer = ATPropertyObserver.Create();

        /// <summary>
        /// Holds one async lock per IM channel; the concurrent dictionary allows lookups from
        /// several threads at once.
        /// </summary>
        readonly ConcurrentDictionary<IMChannels, ATAsyncLock> m_lockIMSession = new ConcurrentDictionary<IMChannels, ATAsyncLock>();

        readonly TaskCompletionSource<bool> m_initialized = new TaskCompletionSource<bool>();

        bool m_closed;
        /// <summary>
        /// Wraps GetToolbarIdOverride and is created in the constructor.
        /// </summary>
        readonly ATWeakFunc<XPCommandToolbarId, XPCommandToolbarId?, XPCommandToolbarId?> m_getToolbarIdOverride;
        #endregion //Fields

        string m_key;

        DateTime? m_chatRecentSessionId;

        int m_attachChatPending;
        int m_attachDesktopSharingPending;
        int m_externalTerminatePending;
    }
}
