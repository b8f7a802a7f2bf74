/*
 * Keeps this conversation's derived state in step with its attached desktop sharing session,
 * conference or meeting room, and member list. Room and meeting updates turn room state into
 * conversation flags and rebuild MeetingInfo, then refresh the setup commands and the collapsed
 * state. UpdateState merges the members' media states into the conversation's MediaState and
 * State, and may promote the conversation to a conference. The other Update methods recompute
 * flags, description, primary and speaking member, and icon from m_members. MeetingGuid and the
 * pending conference room fields are read and written under m_conferenceRoomLock.
 */
namespace CALBEREL.XPhone.Model
{
   using System;
   using System.Linq;
   using System.Collections.Generic;
   using System.Linq.Expressions;
   using System.ServiceModel;
   using System.Threading.Tasks;

   using CALBEREL.Atlas;
   using CALBEREL.Atlas.Log;
   using CALBEREL.Atlas.IM;
   using CALBEREL.Atlas.TPL;
   using CALBEREL.Atlas.Model;
   using CALBEREL.Atlas.Connection;
   using CALBEREL.Atlas.Conference;
   using CALBEREL.Atlas.Telephony;
   using CALBEREL.Atlas.Telephony.Conference;
   using CALBEREL.Atlas.ConferenceLib.Client;
   using CALBEREL.XPhone.Model.Extensions;

   //============================================================================
   public partial class XPConversation : ATPropertyChangedBase, IExtensibleObject<XPConversation>, IATSmartDisposable
   {
      // Chat/Meeting
      /// <summary>
      /// Attempts to attach the provided chat session to this conversation as desktop sharing.
      /// </summary>
      /// <param name="a_session">The new chat session.</param>
      /// <returns>True if successfully attached, false otherwise.</returns>
      /// <remarks>
      /// If this conversation is not a conference then the desktop sharing is disabled if
      /// a different desktop sharing session with active partners is already present.
      /// If this conversation is a conference then the desktop sharing is disabled whenever
      /// a different desktop sharing session is already present since the conference room is
      /// not supporting multiple desktop sharing sessions by now.
      /// </remarks>
      internal bool AttachDesktopSharing( IMChatSession a_session )
      {
         // Null, closed or non-desktop-sharing sessions are rejected before any state of the
         // conversation is touched.
         if (a_session == null || a_session.IsClosed || a_session.Channel != IMChannels.DesktopSharing)
         {
            return false;
         }

         // Local snapshot used for the checks below; it is overwritten inside the update callback,
         // so later steps use whichever session ends up in the property.
         var ds = DesktopSharing;

         if (XPDesktopSharingSession.IsValid(ds))
         {
            // The same session is already attached, so success is reported without attaching it
            // again or re-running the steps below.
            if (ds.Execute((IMChatSession s) => a_session == s, false))
            {
               return true;
            }

            // see comment in method header
            if (IsConference || ds.Execute((IMChatSession s) => s.HasActivePartners, false))
            {
               return false;
            }
         }

         // retrieve or create session
         AutoSetAndValidateUpdate<XPDesktopSharingSession>(null, (old, x) =>
         {
            // The callback gets the current property value as old. Returning null keeps an
            // existing session, while the tuple supplies a newly created one, so ds is non-null
            // after this call either way.
            ds = old;

            // already existing
            if (ds != null) return null;

            // create new
            ds = new XPDesktopSharingSession(Manager.Root.GetComponentThrow<XPComponentChat>(), this);
            return Tuple.Create(true, ds);
         }
         , DesktopSharingProperty);

         // attach session and update
         ds.AttachSession(a_session);
         // The conversation id includes DesktopSharing?.Id, so it is recomputed only after the
         // property holds the session.
         UpdateConversationId();
         if (!ds.IsAccepted)
         {
            // Acceptance is started without being awaited, so this method returns true before
            // acceptance finishes.
            ds.AcceptAsync(false).Forget();
         }
         SetSubject(ds.Subject, true, false);
         ds.EnableMessages();

         // The tag can only raise state: IsConference is set only when the tag says true, and the
         // Meeting flag is only set, never cleared here.
         var tag = ATCChatSessionTag.GetTag(a_session);
         if (tag != null)
         {
            if (tag.IsConference)
            {
               IsConference = tag.IsConference;
            }
            if (tag.MeetingGuid.HasValue)
            {
               SetFlags(XPCFlags.Meeting, true);
            }
         }

         XPLog.Conversation.TRACE("{0}: Attached DS {1}", this, ds);
         return true;
      }

      [ATSupportPropertyChanged(true)]
      public XPDesktopSharingSession DesktopSharing
      {
         get => AutoGet((XPDesktopSharingSession)null);
         private set => AutoSet(value);
      }

      // Telephony Conference

      internal ATGuid MeetingGuid
      {
         get
         {
            lock (m_conferenceRoomLock)
            {
               return m_meetingGuid;
            }
         }
         set
         {
            lock (m_conferenceRoomLock)
            {
               m_meetingGuid = value;
            }
         }
      }

      internal ATGuid ConferenceRoomPending
      {
         get
         {
            lock (m_conferenceRoomLock)
            {
               return m_conferenceRoomPending;
            }
         }
         set
         {
            lock (m_conferenceRoomLock)
            {
               m_conferenceRoomPending = value;
               // Every assignment also stamps the current UTC time, even when the same guid is
               // assigned again, so ConferenceRoomPendingTime tells when the last assignment
               // happened.
               m_conferenceRoomPendingTime = DateTime.UtcNow;
            }
         }
      }

      internal DateTime ConferenceRoomPendingTime
      {
         get
         {
            lock (m_conferenceRoomLock)
            {
               return m_conferenceRoomPendingTime;
            }
         }
      }

      /// <summary>
      /// Reference to the master conversation for children.
      /// </summary>
      internal XPConversation ConferenceMaster
      {
         get { return m_conferenceMaster; }
         set
         {
            // Assigning the conversation to itself is silently ignored, so a conversation is never
            // its own master; null is accepted and clears the reference.
            if (value != this)
            {
               m_conferenceMaster = value;
            }
         }
      }

      private void UpdateConversationId()
      {
         ATCMeetingRoom room = MeetingRoom;
         // Guid preference: meeting room id, then the conference room's DB guid, then (for
         // meetings only) MeetingGuid. For example, with no meeting room, no conference room and
         // the Meeting flag set, MeetingGuid is used.
         ATGuid? teamsGuid = room != null ? (ATGuid?)room.RoomId : ConferenceRoom?.DBGuid;
         if (Flags.IsMeeting() && teamsGuid == null)
         {
            teamsGuid = MeetingGuid;
         }
         // Any of the four parts may be null, for example a plain call has no chat or desktop
         // sharing id.
         ConversationId = new ATCConversationId(Session?.Id, teamsGuid, Chat?.Id, DesktopSharing?.Id);
      }

      /// <summary>
      /// async void: callers cannot await it, so all exceptions are caught here, and the finally
      /// block may run on a thread-pool thread after the service await.
      /// </summary>
      private async void UpdateConferenceRoom( bool a_closed = false )
      {
         try
         {
            ATTConferenceRoom room = ConferenceRoom;
            if (room == null)
            {
               // With no room left, a closed meeting whose telephony is still connected is marked
               // Closed, with Locked and Closed passed as the flags to change.
               if (a_closed && Flags.IsMeeting() && IsTelephonyConnected)
               {
                  SetFlags(XPCFlags.Closed, XPCFlags.Locked|XPCFlags.Closed);
               }
               return;
            }

            if (room.IsClosed || a_closed)
            {
               ConferenceRoom = null;
            }
            else
            {
               XPCFlags flags = XPCFlags.Meeting;
               // Room state bits map to flags. For example, an ad-hoc, locked room with audio
               // yields Meeting|AdHocMeeting|Locked|AudioMeeting, while ModeratorActive and
               // MeetingCti are in the mask but not set.
               if ((room.StateFlags&enumConferenceRoomStateFlags.CFRA_ADHOC) != 0) flags |= XPCFlags.AdHocMeeting;
               if ((room.StateFlags&enumConferenceRoomStateFlags.CFRA_LOCKED) != 0) flags |= XPCFlags.Locked;
               if ((room.StateFlags&enumConferenceRoomStateFlags.CFRA_MODERATOR_CONNECTED) != 0) flags |= XPCFlags.ModeratorActive;
               if (room.HasAudioConference()) flags |= XPCFlags.AudioMeeting;
               if (room.IsConferenceCTI()) flags |= XPCFlags.MeetingCti;
               SetFlags(flags, XPCFlags.Meeting | XPCFlags.AdHocMeeting | XPCFlags.AudioMeeting |
                  XPCFlags.ModeratorActive | XPCFlags.Locked | XPCFlags.MeetingCti);
            }

            XPMeetingInfo info = MeetingInfo;
            // MeetingInfo is rebuilt when there is none yet, or when the room is neither closing
            // nor closed, so an existing info keeps its last data once the room closes. The local
            // room is still used even if the property was just set to null.
            if (info == null || !(a_closed || (room.State&(enumConferenceRoomStates.CFRS_CLOSING|enumConferenceRoomStates.CFRS_CLOSED)) != 0))
            {
               // try to find setup conference
               XPComponentJournal journal = Manager.Root.GetComponent<XPComponentJournal>();

               // (1) journal entry
               ATTSetupConference setup = journal?.FindSetupConference(room.DBGuid);

               // (2) member list
               if (setup == null && info != null)
               {
                  // Setup sources are tried in order: journal entry first, then the setup already
                  // held by MeetingInfo.
                  setup = info.Setup;
               }
               // The remaining sources are consulted only when no setup was found or the found
               // setup marks this user as its creator.
               if (setup == null || (setup.Flags&ATTSetupConferenceFlags.Creator) != 0)
               {
                  // only apply for telephony
                  if (MeetingRoom == null && (ConferenceRoom == null || ConferenceRoom.IsConferenceCTI()))
                  {
                     // (3) member list (if adhoc meeting)
                     if (info != null && info.Origin == XPMeetingInfo.DataOrigin.Room && info.Setup != null)
                     {
                        setup = info.Setup;
                     }

                     // (4) member list from conference service
                     try
                     {
                        // The conference service is asked only if no earlier source gave a setup.
                        // A failure here is logged locally so that MeetingInfo is still created,
                        // with a null setup.
                        if (setup == null)
                        {
                           ATContractWrapper<IConferenceContract> svc = Manager.Root.GetComponent<XPComponentTelephony>()?.ConferenceService;
                           if (svc != null && svc.IsConnected)
                           {
                              Tuple<ATTSetupConference, List<ATTSetupConferenceMember>> conference =
                                 await svc.Interface.TryGetConferenceAsync(room.DBGuid, true, false).ContinueWithThreadPool(false);
                              if (conference != null)
                              {
                                 setup = conference.Item1;
                              }
                           }
                        }
                     }
                     catch (Exception e)
                     {
                        XPLog.Conversation.ERROR(e);
                     }
                  }
               }
               MeetingInfo = XPMeetingInfo.Create(Manager.Root, room, setup);
            }
         }
         catch (Exception e)
         {
            XPLog.Conversation.ERROR(e);
         }
         finally
         {
            // The finally block also runs after the early return when there is no room, so
            // commands and collapsed state are refreshed on every call.
            if (CmdSetupConference != null)
            {
               CmdSetupConference.RaiseFeaturesChanged(ATCommand.Feature.CanExecute|ATCommand.Feature.Execute);
            }
            if (CmdSetupMeeting != null)
            {
               CmdSetupMeeting.RaiseFeaturesChanged(ATCommand.Feature.CanExecute|ATCommand.Feature.Execute);
            }
            RaiseCanCloseMediaChanged();
            UpdateCollapsed();
         }
      }

      private async void UpdateCollapsed()
      {
         try
         {
            if (IsConference && !Flags.IsClosed())
            {
               ATTConferenceRoom room = ConferenceRoom;
               if (room != null)
               {
                  // The conversation is collapsed exactly when the local user's own entry in the
                  // room is hidden.
                  await SetCollapsedAsync(room.Self.IsHidden).ContinueWithThreadPool(false);
               }
               else if (!Flags.IsMeeting())
               {
                  // (special case) ad-hoc conference
                  XPChatSession chat = Chat;
                  if (XPChatSession.IsValid(chat))
                  {
                     // An ad-hoc conference without a room takes its collapsed state from the chat
                     // session tag for the local user; without a valid chat or tag nothing
                     // changes.
                     ATCChatSessionTag tag = chat.Execute((IMChatSession s) => ATCChatSessionTag.GetTag(s), null);
                     if (tag != null)
                     {
                        await SetCollapsedAsync(tag.IsCollapsedMember(chat.LocalUser)).ContinueWithThreadPool(false);
                     }
                  }
               }
            }
         }
         catch (Exception e)
         {
            XPLog.Conversation.ERROR(e);
         }
      }

      /// <summary>
      /// Meeting room counterpart of UpdateConferenceRoom, run synchronously. Its mask leaves
      /// MeetingCti untouched and always clears ModeratorActive and Locked.
      /// </summary>
      private void UpdateMeetingRoom( bool a_closed = false )
      {
         try
         {
            ATCMeetingRoom room = MeetingRoom;
            if (room == null)
            {
               if (a_closed && Flags.IsMeeting() && IsTelephonyConnected)
               {
                  SetFlags(XPCFlags.Closed, XPCFlags.Locked|XPCFlags.Closed);
               }
               return;
            }

            if (room.IsClosed)
            {
               MeetingRoom = null;
            }
            else
            {
               XPCFlags flags = XPCFlags.Meeting;
               if (room.Appointment.Type == ATCMeetingAppointmentType.AdHoc) flags |= XPCFlags.AdHocMeeting;
               if ((room.ActiveMedia&ATCMeetingMediaType.Audio) != 0) flags |= XPCFlags.AudioMeeting;
               SetFlags(flags, XPCFlags.Meeting | XPCFlags.AdHocMeeting | XPCFlags.AudioMeeting | XPCFlags.ModeratorActive | XPCFlags.Locked);
            }

            // Unlike the conference room path, the closed test here uses room.IsClosed rather than
            // closing or closed room states.
            if (MeetingInfo == null || !(a_closed || room.IsClosed))
            {
               MeetingInfo = XPMeetingInfo.Create(Manager.Root, room);
            }
         }
         catch (Exception e)
         {
            XPLog.Conversation.ERROR(e);
         }
         finally
         {
            if (CmdSetupConference != null)
            {
               CmdSetupConference.RaiseFeaturesChanged(ATCommand.Feature.CanExecute|ATCommand.Feature.Execute);
            }
            if (CmdSetupMeeting != null)
            {
               CmdSetupMeeting.RaiseFeaturesChanged(ATCommand.Feature.CanExecute|ATCommand.Feature.Execute);
            }
            RaiseCanCloseMediaChanged();
            UpdateCollapsed();
         }
      }

      /// <summary>
      /// Returns its input unchanged; every conference description assignment passes through it.
      /// </summary>
      private string DescriptionTrace(string a_description)
      {
         return a_description;
      }

      private void UpdateDescription()
      {
         if (IsConference)
         {
            // Checks run in priority order: call reason or CTI meeting, then closed or scheduled,
            // then active meeting, then chat.
            if (Reason.HasFlag(XPCReason.Call) || Flags.IsMeetingCti())
            {
               Description = DescriptionTrace(ResX.Ids_Conversation_ConferenceEmpty);
            }
            else if (Flags.IsClosedOrScheduled())
            {
               Description = DescriptionTrace(
                  Flags.IsMeeting() ? (Flags.IsScheduled() ? ResX.Ids_Conversation_MeetingScheduled : ResX.Ids_Conversation_MeetingClosed) : ResX.Ids_Conversation_ChatClosed);
            }
            else if (Flags.IsMeeting())
            {
               Description = DescriptionTrace(ConferenceRoom == null ? ResX.Ids_Conversation_MeetingNew : ResX.Ids_Conversation_MeetingActive);
            }
            else
            {
               // ChatNew is chosen when Chat is null, or offline and unable to connect. With Chat
               // null, both null-propagated comparisons hold, so ChatNew results.
               Description = DescriptionTrace(Chat?.IsOffline != false && Chat?.CanConnect != true ? ResX.Ids_Conversation_ChatNew : ResX.Ids_Conversation_ChatActive);
            }
         }
         else
         {
            // A terminated one-to-one conversation keeps its last description.
            if (State == XPCState.Terminated)
            {
               return;
            }

            // Preference: primary member, else the first member that is not self, else any member.
            XPCMember member = PrimaryMember ?? m_members.FirstOrDefault(x => !x.IsSelf) ?? m_members.FirstOrDefault();
            if (member != null)
            {
               Description = member.Description;
            }
            else
            {
               // With no members at all, the conversation object itself becomes the description.
               Description = this;
            }
         }
      }

      private void UpdateFlags()
      {
         var before = MediaFlags;

         XPCMediaFlags flags = XPCMediaFlags.Empty;
         // Media flags are the OR of all members' flags; an empty member list gives Empty.
         m_members.ForEach( m => flags |= m.GetMediaFlagsForConversation() );

         MediaFlags = flags;

         // set/reset external roles
         if (IsConference)
         {
            // The XOR isolates changed bits, so roles are reset only when the Speech bit flips, in
            // non-meeting conferences.
            if (!Flags.IsMeeting() && (((int)before^(int)flags) & (int)XPCMediaFlags.Speech) != 0)
            {
               UpdateRoleFlags(true);
            }
            UpdateDescription();
         }
      }

      private void UpdateState(XPCState? a_default = default(XPCState?), Tuple<XPCMember, XPCMediaState?> a_memberChange = null, bool a_force = false )
      {
         bool ignoreSelf = false;
         XPCMember primary = PrimaryMember;
         // A collapsed conversation, or one whose primary member is disconnected, defaults to
         // Terminated unless the caller gave a default.
         if (IsCollapsed || (primary != null && primary.MediaState == XPCMediaState.Disconnected))
         {
            if (!a_default.HasValue) a_default = XPCState.Terminated;
            if (!IsConference && a_memberChange != null)
            {
               if (a_memberChange.Item1 == primary)
               {
                  XPCMember self = m_members.FirstOrDefault( m => m.IsSelf );
                  if (self != null && self.MediaState == XPCMediaState.Unknown)
                  {
                     // When the primary member of a one-to-one conversation changed and self is
                     // still Unknown, self is left out of the consolidation below.
                     ignoreSelf = true;
                  }
               }
            }
         }

         XPCState? state = null;
         XPCMediaState? consolidated = null;
         var memberList = m_members
            .Where(m => !(m.IsSelf && ignoreSelf))
            .Select(m => m.MediaState)
            .OrderBy(s => s.GetOrder())
            .ToList();
         if (memberList.Count > 0)
         {
            bool defaultOffline = false;
            XPChatSession chat = Chat;
            if (chat != null && !IsCollapsed)
            {
               // True when the chat session is offline and its last activity lies within the last
               // 30 seconds; then no default state is passed to the conversion.
               defaultOffline = chat.Execute((IMChatSession s) => s.IsOffline ? s.LastActivity : DateTime.MinValue, DateTime.MinValue) > DateTime.Now - TimeSpan.FromSeconds(30);
            }
            XPCState? defaultOfflineState = defaultOffline ? null : a_default;
            if (defaultOfflineState != null && !IsCollapsed)
            {
               // Any other member who has not disconnected also clears the default state.
               if (m_members.Count(m => !m.IsSelf && m.MediaState != XPCMediaState.Disconnected) > 0)
                  defaultOfflineState = null;  // in chat everyone who didn't leave is online - DITA 83654: Count all who didn't leave as "Online" (even though they are watching a conf from chat)
            }
            // Both results take the entry with the lowest GetOrder value: the raw media state, and
            // the member state converted to a conversation state.
            consolidated = memberList[ 0 ];
            state = memberList
               .Select(s => s.ConvertToConversationState(defaultOfflineState))
               .OrderBy(s => s.GetOrder())
               .First();
         }
         // For example three members, or two members without self, make a conference; this only
         // ever sets IsConference to true.
         if (m_members.Count > 2 || (m_members.Count > 1 && !Members.Any( m => m.IsSelf )))
         {  // promote any conversation with more than 2 participants or only 2 if self is not included
            IsConference = true;
         }

         if (consolidated != null)
         {
            MediaState = consolidated.Value;
         }
         else if (MediaState != XPCMediaState.Disconnected)
         {
            // Reached only when every member was excluded, i.e. only an ignored self remains;
            // MediaState then becomes Unknown if self is not disconnected.
            if (m_members.Any(m => m.MediaState != XPCMediaState.Disconnected))
               MediaState = XPCMediaState.Unknown;
         }
         // a_force discards the computed state in favour of the default, or the enum's default
         // value if none was given.
         if (!state.HasValue || a_force) state = a_default ?? default(XPCState);

         // A terminated state becomes Inactive unless an external terminate is pending, so the
         // conversation stays visible when auto-terminate is off or when a closed or scheduled
         // conversation should still be shown.
         if (m_externalTerminatePending == 0 && state == XPCState.Terminated)
         {
            // Because && binds tighter than ||, AutoTerminate being off alone is enough to make
            // the state Inactive.
            if (!AutoTerminate || Flags.IsClosedOrScheduled() && !IsCollapsed && (!Flags.IsMeeting() || Flags.IsMeetingCti() || Manager.Root.GetComponent<XPComponentMeeting>().ShowConversation))
            {
               state = XPCState.Inactive;
            }
         }

         // Notifications are suspended so State and the conference description change together.
         using (SuspendPropertyChanged())
         {
            State = state.Value;
            if (IsConference)
            {
               UpdateDescription();
            }
         }

         if (IsConference && !Flags.IsClosedOrScheduledOrClosing())
         {
            // ToList copies the matches first, so RemoveMember can change m_members without
            // breaking the enumeration.
            m_members.Where( m => m.MediaState == XPCMediaState.Disconnected && m != PrimaryMember && !m.IsSelf ).ToList().
               ForEach( m => RemoveMember( m, true ) );
         }
      }

      private void UpdatePrimaryMember()
      {
         // A terminated conversation keeps its last primary member.
         if (State == XPCState.Terminated)
         {
            return;
         }

         if (IsConference)
         {
            // In a conference the primary member is self; otherwise it is the first other member,
            // falling back to any member.
            PrimaryMember = m_members.FirstOrDefault( m => m.IsSelf );
         }
         else
         {
            PrimaryMember = m_members.FirstOrDefault( m => !m.IsSelf ) ?? m_members.FirstOrDefault();
         }
      }

      private void UpdateSpeaking()
      {
         // The first member whose speech status includes Speaking, or null when nobody speaks.
         SpeakingMember = m_members.FirstOrDefault( m => m.MediaStatusSpeech.Item1.HasFlag( XPCMediaStatus.Speaking ) );
      }

      private void UpdateIcon()
      {
         // try to find icon by media flags
         XPCIcon icon = MediaFlags.ConvertToIcon();
         // Media flags win; the reason is used only when they give no icon.
         if (icon == XPCIcon.Unknown)
         {
            // desperate find icon by reason
            icon = Reason.ConvertToIcon();
         }
         Icon = icon;
      }

      internal void UpdateRoleFlags( bool a_reset = false )
      {
         // Only in non-meeting conferences with a reset: active speech disables member roles,
         // otherwise roles are enabled again.
         if (a_reset && IsConference && !Flags.IsMeeting())
         {
            if ((MediaFlags & XPCMediaFlags.Speech) != 0)
            {
               SetFlags(XPCFlags.MemberRolesDisabled, true);
            }
            else
            {
               SetFlags(XPCFlags.MemberRolesDisabled, false);
            }
         }

         // All members are updated regardless of the branch above, with the reset passed on.
         m_members.ForEach(m => m.UpdateRoleFlags(a_reset));
      }

      internal void UpdateMemberFlags()
      {
         m_members.ForEach(m => m.UpdateFlags());
      }

      internal async Task<bool> AutoStartMeeting( bool a_followedByIMSession = true )
      {
         // Without force, a meeting is set up only if the Meeting flag is already set.
         bool ret = await StartMeeting(false).ContinueWithThreadPool(false);

         // Give the meeting enough time to trigger all IM session messages
         if (ret && a_followedByIMSession)
         {
            // The delay runs only after a successful start and only when an IM session is expected
            // to follow.
            await Task.Delay(Manager.Caps.MeetingToIMDelay).ContinueWithThreadPool(false);
         }
         return ret;
      }

      private async Task<bool> StartMeeting( bool a_force = false )
      {
         try
         {
            // Forcing marks a conference as a meeting so the setup below runs.
            if (a_force && IsConference)
            {
               SetFlags(XPCFlags.Meeting, true);
            }
            // Setup is requested only for a meeting without a conference room yet; in every other
            // case, and on any exception, false is returned.
            if (Flags.IsMeeting() && ConferenceRoom == null)
            {
               return await Manager.Root.GetComponentThrow<XPComponentTelephony>().SetupConferenceAsync(this, true, true, false).ContinueWithThreadPool(false);
            }
         }
         catch (Exception e)
         {
            XPLog.Conversation.ERROR(e);
         }
         return false;
      }
   }
}
