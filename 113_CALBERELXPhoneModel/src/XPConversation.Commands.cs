/*
 * Extends the conversation with the commands bound to its toolbars and with the work of bringing a
 * newly added member into the media already open. AddMemberMedia walks the open media in a fixed
 * order: chat, session chat, desktop sharing, conference room, then meeting room. Each step is
 * gated by AddMemberFlags. The GetCmd* methods build each wrapper around a linked global command
 * once, cache it in a private property, and return it on later calls. The Raise* methods refresh
 * features of those cached commands when conversation state changes, and GetSessionData builds the
 * status record that accompanies session member additions.
 */
namespace CALBEREL.XPhone.Model
{
  using System;
  using System.ComponentModel.DataAnnotations;
  using System.Linq;
  using System.Runtime.Serialization;
  using System.ServiceModel;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Threading;
  using Unity;
  using CALBEREL.Atlas;
  using CALBEREL.Atlas.Conference;
  using CALBEREL.Atlas.IM;
  using CALBEREL.Atlas.Meeting;
  using CALBEREL.Atlas.Model;
  using CALBEREL.Atlas.Telephony;
  using CALBEREL.Atlas.Telephony.Conference;
  using CALBEREL.Atlas.TPL;
  using CALBEREL.XPhone.Model.Extensions;

  public partial class XPConversation : ATPropertyChangedBase, IExtensibleObject<XPConversation>, IATSmartDisposable
  {
    #region Cmd*/Execute*

    /// <summary>
    /// Adds a member to every open medium selected by a_addMemberFlags; errors are logged and never
    /// thrown to the caller.
    /// </summary>
    private async Task AddMemberMedia(XPCMember a_newMember, AddMemberFlags a_addMemberFlags = AddMemberFlags.Default, bool a_newConference = false)
    {
      try
      {
        // Add pending member to existing media
        if ((a_addMemberFlags & AddMemberFlags.AddMemberMediaAll) == 0)
        {
          return;
        }

        // For media-triggered adds, the server adds the member itself when it has that capability;
        // otherwise the client waits the configured delay before adding.
        if (a_addMemberFlags.HasFlag(AddMemberFlags.AddByMedia))
        {
          if (Manager.Caps.HasFeature(ATCConversationCaps.FeatureFlags.Flag_AddMemberMediaByServer))
          {
            return;
          }
          await Task.Delay(Manager.Caps.AddMemberMediaByClientDelay).ContinueWithThreadPool();
        }

        // Chat and session chat join only on a user add or in a conference, while desktop sharing
        // and rooms below are handled in every case.
        if (a_addMemberFlags.HasFlag(AddMemberFlags.AddByUser) || IsConference)
        {
          // IM
          try
          {
            var chat = Chat;
            // The chat is extended only while its MeetingVersion is below 1.
            if (chat != null &&
              a_addMemberFlags.HasFlag(AddMemberFlags.AddMemberMediaChat) &&
              (chat.MeetingVersion < 1))
            {
              if (!chat.HasMember(a_newMember))
              {
                // Add new chat member
                await chat.AddMembers<string>(new[] { a_newMember }, noUpdateId: true).ContinueWithThreadPool();
              }
              // On becoming a new conference, a multi-user chat is re-tagged from its channel and
              // current tag.
              if (a_newConference && chat.IsMUC)
              {
                await chat.Execute(s => s.SetTagAsync(GetIMSessionTag(s.Channel, s.Tag as ATCChatSessionTag)))
                  .ContinueWithThreadPool();
              }
            }
          }
          catch (Exception ex)
          {
            XPLog.Conversation.ERROR(ex);
          }

          // Session-Chat
          try
          {
            var session = Session;
            if ((session != null) &&
              a_addMemberFlags.HasFlag(AddMemberFlags.AddMemberMediaSession))
            {
              if (!session.HasMember(a_newMember))
              {
                // Add new session member
                var sessionAdd = GetSessionData(XPCMediaType.Unknown);
                if (sessionAdd != null)
                {
                  await session.AddMembers<IExtensibleDataObject>(new[] { a_newMember }, sessionAdd).ContinueWithThreadPool();
                }
              }
              if (a_newConference)
              {
                await session.Execute(s => s.SetTagAsync(GetIMSessionTag(s.Channel, s.Tag as ATCChatSessionTag)))
                  .ContinueWithThreadPool();
              }
            }
          }
          catch (Exception ex)
          {
            XPLog.Conversation.ERROR(ex);
          }
        }

        // DesktopSharing
        try
        {
          var ds = DesktopSharing;
          if ((ds != null) &&
            a_addMemberFlags.HasFlag(AddMemberFlags.AddMemberMediaDesktopSharing))
          {
            if (!ds.HasMember(a_newMember))
            {
              // Add new ds member
              if (ds.IsSharerOpened == true)
              {
                await ds.AddMembers<IExtensibleDataObject>(new[] { a_newMember }).ContinueWithThreadPool();
              }
              else if (a_addMemberFlags.HasFlag(AddMemberFlags.AddByUser) && (Session == null) && (!ds.IsClosed && !ds.IsOffline))
              {
                // Create new session from DS
                await AddOrUpdateSession(XPCMediaType.DesktopSharing, false).ContinueWithThreadPool();
              }
            }
            if (a_newConference)
            {
              await ds.Execute(s => s.SetTagAsync(GetIMSessionTag(s.Channel, s.Tag as ATCChatSessionTag)))
                .ContinueWithThreadPool();

              // A 1:1 with speech whose desktop sharing is moved into a conference by the user
              // also starts a meeting.
              if (((a_addMemberFlags & AddMemberFlags.AddByUser) != 0) &&
                ((MediaFlags & XPCMediaFlags.Speech) != 0))
              {
                XPLog.Conversation.INFO(() => string.Format("{0}: Starting meeting because 1:1 DS was moved to conference", this));
                await StartMeeting(true).ContinueWithThreadPool();
              }
            }
          }
        }
        catch (Exception ex)
        {
          XPLog.Conversation.ERROR(ex);
        }

        // Conference Room
        if (ConferenceRoom != null)
        {
          await Manager.Root.GetComponentThrow<XPComponentTelephony>()
            .AddConferenceMemberAsync(this, ConferenceRoom, a_newMember, a_addMemberFlags)
            .ContinueWithThreadPool();
        }
        // Meeting Room
        if (MeetingRoom != null)
        {
          await Manager.Root.GetComponentThrow<XPComponentMeeting>()
            .AddRoomMemberAsync(this, MeetingRoom, a_newMember, a_addMemberFlags)
            .ContinueWithThreadPool();
        }
      }
      catch (Exception ex)
      {
        XPLog.Conversation.ERROR(ex);
      }
    }
    /// <summary>
    /// Close and Terminate change their command text with CanCloseMedia, so only that feature is
    /// refreshed.
    /// </summary>
    private void RaiseCanCloseMediaChanged()
    {
      XPLog.Conversation.TRACE("CanCloseMedia={0}", CanCloseMedia);
      CmdClose.RaiseFeaturesChanged(ATCommand.Feature.CommandText);
      CmdTerminate.RaiseFeaturesChanged(ATCommand.Feature.CommandText);
    }

    private void RaiseCallNotificationChanged()
    {
      XPLog.Conversation.TRACE("CanCallNotification={0}", CanCallNotification);
      CmdCallNotification.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
      CmdDropDownConversationMember.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
    }

    /// <summary>
    /// Visibility of the prepare-chat command depends on the primary member's URI kind, and it only
    /// applies to non-conference conversations.
    /// </summary>
    private void RaiseMemberUriChanged(XPCMember a_member)
    {
      if (!IsConference && (a_member == PrimaryMember))
      {
        // Null-conditional because the command exists only after GetCmdDropSignallingPrepareChat
        // has been called.
        CmdDropSignallingPrepareChat?.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
      }
    }

    private ATCommand CmdClose { get; set; }
    private ATCommand CmdTerminate { get; set; }
    private ATCommand CmdCallNotification { get; set; }
    private ATCommand CmdDropDownConversationMember { get; set; }
    /// <summary>
    /// The five properties from here are filled by their GetCmd* method on first call and returned
    /// unchanged afterwards.
    /// </summary>
    private ATCommand<Tuple<XPCallNumber, XPCMember>> CmdXPDial { get; set; }
    private ATCommand CmdDropDownDial { get; set; }
    private ATCommand<XPConversation> CmdSetupConference { get; set; }
    private ATCommand<XPConversation> CmdSetupMeeting { get; set; }
    private ATCommand<XPConversation> CmdDropSignallingPrepareChat { get; set; }

    /// <summary>
    /// Once cached, the wrapper is returned and a_linked is not looked at again. Before that, a
    /// null a_linked or one with another command id throws ArgumentNullException.
    /// </summary>
    internal ATCommand<Tuple<XPCallNumber, XPCMember>> GetCmdXPDial(ATCommand<Tuple<XPCallNumber, XPCMember>> a_linked)
    {
      var r = CmdXPDial;
      if (r != null)
      {
        return r;
      }

      if ((a_linked == null) || (a_linked.CommandId != ATCommandId.Call))
      {
        throw new ArgumentNullException(nameof(a_linked));
      }

      // Hidden in conferences; otherwise visible exactly when the linked command is.
      r = new ATCommand<Tuple<XPCallNumber, XPCMember>>(a_linked,
        a_isVisible: (c, cd) => (!IsConference && ((ATCommand)a_linked).IsVisible(c, cd)),
        a_staticFeatures: ATCommand.Feature.IsVisible);
      CmdXPDial = r;
      return r;
    }

    internal ATCommand GetCmdDropDownDial(ATCommand a_linked)
    {
      var r = CmdDropDownDial;
      if (r != null)
      {
        return r;
      }

      if ((a_linked == null) || (a_linked.CommandId != ATCommandId.DropDownDial))
      {
        throw new ArgumentNullException(nameof(a_linked));
      }

      // Same rule as the dial command: hidden in conferences, else follows the linked command's
      // visibility with no conversation argument.
      r = new ATCommand(a_linked,
        a_isVisible: cd => (!IsConference && a_linked.IsVisible(null, cd)),
        a_staticFeatures: ATCommand.Feature.IsVisible);
      CmdDropDownDial = r;
      return r;
    }

    internal ATCommand<XPConversation> GetCmdSetupConference(ATCommand<XPConversation> a_linked)
    {
      var r = CmdSetupConference;
      if (r != null)
      {
        return r;
      }

      if ((a_linked == null) || (a_linked.CommandId != ATCommandId.SetupConference))
      {
        throw new ArgumentNullException(nameof(a_linked));
      }

      // Executable only for this conversation, without a conference room or with one in the idle
      // state, when the conversation is not closed or scheduled and the linked command allows it.
      r = new ATCommand<XPConversation>(a_linked, a_canExecute: (c, cd) =>
        {
          if (c == this)
          {
            if ((ConferenceRoom == null) || (ConferenceRoom.State == enumConferenceRoomStates.CFRS_IDLE))
            {
              return !Flags.IsClosedOrScheduled() && ((ATCommand)a_linked).CanExecute(c, cd);
            }
          }
          return false;
        },
        a_isVisible: (c, cd) =>
        {
          // Shown only to the moderator of a conference meeting that has no speech media yet.
          return (c == this) && (IsConference && Flags.IsMeeting() && Flags.IsModerator() &&
            !MediaFlags.HasFlag(XPCMediaFlags.Speech) &&
            ((ATCommand)a_linked).IsVisible(c, cd));
        },
        a_staticFeatures: ATCommand.Feature.CommandText);
      CmdSetupConference = r;
      return r;
    }

    internal ATCommand<XPConversation> GetCmdSetupMeeting(ATCommand<XPConversation> a_linked)
    {
      var r = CmdSetupMeeting;
      if (r != null)
      {
        return r;
      }

      if ((a_linked == null) || (a_linked.CommandId != ATCommandId.SetupMeeting))
      {
        throw new ArgumentNullException(nameof(a_linked));
      }

      r = new ATCommand<XPConversation>(a_linked,
        a_isVisible: (c, cd) =>
        {
          // Shown to the moderator of a conference that is not closed, scheduled or already a
          // meeting and whose member roles are enabled.
          return (c == this) && (IsConference && Flags.IsModerator() &&
            !Flags.IsClosedOrScheduled() && !Flags.IsMeeting() &&
            !Flags.AreMemberRolesDisabled() &&
            ((ATCommand)a_linked).IsVisible(c, cd));
        },
        a_staticFeatures: ATCommand.Feature.IsVisible);
      CmdSetupMeeting = r;
      return r;
    }

    internal ATCommand<XPConversation> GetCmdDropSignallingPrepareChat(ATCommand a_linked)
    {
      var r = CmdDropSignallingPrepareChat;
      if (r != null)
      {
        return r;
      }

      if ((a_linked == null) || (a_linked.CommandId != ATCommandId.SetInChatVisibility))
      {
        throw new ArgumentNullException(nameof(a_linked));
      }

      // Wraps the linked visibility command under the PrepareForMessage id and routes execution to
      // ExecuteCmdDropSignallingPrepareChat.
      r = new ATCommand<XPConversation>(
        /*linked*/a_linked,
        /*commandId*/ ATCommandId.PrepareForMessage,
        (c, cd) => ExecuteCmdDropSignallingPrepareChat(a_linked, cd),
        a_isVisible: (c, cd) =>
        {
          if ((c == this) && (!IsConference))
          {
            // A 1:1 partner must be addressed by user GUID or XMPP URI and must not be the local
            // user.
            var uriKind = PrimaryMember.Uri.Kind;
            if ((uriKind == ATUri.UriKind.UserGuid) || (uriKind == ATUri.UriKind.XMPP))
            {
              if (!Manager.Root.Main.IsSelf(PrimaryMember.Uri))
              {
                if (a_linked.IsVisible(null, cd))
                {
                  // The chat component may be absent, in which case the command stays hidden; it
                  // also needs the Chat channel online.
                  var cc = Manager.Root.GetComponent<XPComponentChat>();
                  return (cc != null) && cc.IsChannelOnline(IMChannels.Chat);
                }
              }
            }
          }
          return false;
        },
        a_commandText: (c, cd) => ResX.Ids_Cmd_DropSignallingPrepareChatObj,
        a_toolTipText: (c, cd) => ResX.Ids_Cmd_DropSignallingPrepareChatTTObj,
        a_staticFeatures: ATCommand.Feature.IsVisible | ATCommand.Feature.IsChecked,
        a_strongFeatures: ATCommand.Feature.IsVisible | ATCommand.Feature.All);
      CmdDropSignallingPrepareChat = r;
      return r;
    }

    /// <summary>
    /// Returns this conversation in every case; failures are logged.
    /// </summary>
    private async Task<XPConversation> ExecuteCmdDropSignallingPrepareChat(ATCommand a_linked, IATCommandData a_cmdData)
    {
      try
      {
        // Composing starts only when the linked command can execute, but the linked command is
        // executed and the conversation activated regardless.
        if (a_linked.CanExecute(null, a_cmdData))
        {
          await (await GetOrCreateChatAsync().ContinueWithThreadPool())
            .Execute(s => s.StartComposingAsync(), Task.FromResult(false)).ContinueWithThreadPool();
        }
        await a_linked.Execute(null, a_cmdData).ContinueWithThreadPool();
        await ActivateAsync(XPCReason.Chat).ContinueWithThreadPool();

        // Add predefined message for GUI changes
        if (a_cmdData != null)
        {
          // A handler supplied through the toolbar data receives this conversation and the
          // predefined message text.
          var finishInit = a_cmdData.GetToolbarData<Action<XPConversation, string>>("DataAddNewChatMessageHandler", null, false, true);
          if (finishInit != null)
          {
            finishInit(this, ResX.Ids_Cmd_DropSignallingPrepareChatMessage);
          }
        }
      }
      catch (Exception ex)
      {
        XPLog.Conversation.ERROR(ex);
      }
      return this;
    }

    #endregion

    #region internal interface

    /// <summary>
    /// Returns null when no field was filled. Example: no open chat or desktop sharing, no
    /// conference room or pending GUID, and no primary member means the Lazy is never created.
    /// </summary>
    internal ATCConversationSessionStatus GetSessionData(XPCMediaType a_newMedia)
    {
      // The Lazy makes the first assignment create the record, so IsValueCreated later shows
      // whether anything was found.
      var s = new Lazy<ATCConversationSessionStatus>(() => new ATCConversationSessionStatus(Manager.Root.Key));

      var chat = Chat;
      if (chat != null && !chat.IsOffline && !chat.IsClosed)
      {
        s.Value.ChatSessionId = chat.Id;
      }

      var ds = DesktopSharing;
      if (ds != null && !ds.IsClosed)
      {
        s.Value.DesktopSharingSessionId = ds.Id;
      }

      var cr = ConferenceRoom;
      // An open conference room supplies its GUID; otherwise a non-empty pending room GUID is
      // used. Both cases carry the meeting GUID.
      if (cr != null && !cr.IsClosed)
      {
        s.Value.ConferenceRoomGuid = cr.Guid;
        s.Value.MeetingGuid = MeetingGuid;
      }
      else
      {
        var crg = ConferenceRoomPending;
        if (!crg.IsEmptyGuid)
        {
          s.Value.ConferenceRoomGuid = crg;
          s.Value.MeetingGuid = MeetingGuid;
        }
      }

      var mem = PrimaryMember;
      if (mem != null)
      {
        Tuple<string, bool> num = null;
        try
        {
          // With an existing call, the record gets its ID, start time and device number in
          // international flat format.
          var call = mem.FindMediaSource<XPCall>(null);
          if (call != null)
          {
            s.Value.CallID = call.BaseCall.CallID;
            s.Value.CallStartedUtcTime = call.BaseCall.TimeStarted;

            num = call.Device.LineAddress.CallNumber.TryGetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT);
            // A failed conversion logs a warning, yet Item1 is still stored.
            if (!num.Item2)
            {
              XPLog.Conversation.WARNING("Failed converting number of device {0}", call.Device);
            }
            s.Value.DeviceAddress = num.Item1;

            // The partner number is taken only when the call does not carry the CSC_DIAL state
            // flag.
            if (!call.BaseCall.HasFlags(enumCallStateFlags.CSC_DIAL))
            {
              num = call.PartnerNumber.TryGetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT);
              if (!num.Item2)
              {
                XPLog.Conversation.WARNING("Failed converting partner number of call {0}", call);
              }
              s.Value.PartnerNumber = num.Item1;
            }
          }
          else
          {
            // Not yet initiated (e.g. xfer) use number of active device
            var tc = Manager.Root.GetComponent<XPComponentTelephony>();
            if (tc != null)
            {
              var dev = tc.ActiveDevice;
              if (dev != null)
              {
                num = dev.LineAddress.CallNumber.TryGetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT);
                if (!num.Item2)
                {
                  XPLog.Conversation.WARNING("Failed converting number of active device {0}", dev);
                }
                s.Value.DeviceAddress = num.Item1;
              }
            }
          }
        }
        catch (Exception ex)
        {
          XPLog.Conversation.ERROR(ex);
        }
      }// if mem!=null

      // Pending media and conference state are added only to a record that already has content.
      if (s.IsValueCreated)
      {
        s.Value.PendingMedia = a_newMedia.ToMediaType();
        s.Value.IsConference = IsConference;
        // Only a 1:1 conversation names its partner URI.
        if (!IsConference && (mem != null))
        {
          s.Value.PartnerUri = mem.Uri;
        }
        return s.Value;
      }
      return null;
    }

    #endregion

    #region IMediaControl

    /// <summary>
    /// Requests for the ConversationMedia toolbar are redirected to MediaToolbarId, which may be
    /// null; every other id passes a_overrideId through.
    /// </summary>
    private XPCommandToolbarId? GetToolbarIdOverride(XPCommandToolbarId a_originalId, XPCommandToolbarId? a_overrideId)
    {
      if (a_originalId == XPCommandToolbarId.ConversationMedia)
      {
        return MediaToolbarId;
      }
      return (a_overrideId);
    }

    /// <summary>
    /// Backing store comes from AutoGet/AutoSet, and the attribute marks it for property change
    /// support.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    internal XPCommandToolbarId? MediaToolbarId { get => AutoGet<XPCommandToolbarId?>(); set => AutoSet(value); }

    #endregion
  }
}
