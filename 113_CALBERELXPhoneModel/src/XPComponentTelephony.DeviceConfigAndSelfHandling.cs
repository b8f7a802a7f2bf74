using CALBEREL.Atlas; // ATThreadSafeList<T>, ATEventArg<T>, ATCollectionExtensions
using CALBEREL.Atlas.CallCenter.API; // ATCallCenterClientService
using CALBEREL.Atlas.ClientConfig; // CCServerSectionClientData
using CALBEREL.Atlas.Telephony; // ATTClient, IATTLine, IATTLineBase, ATTClientLineEventArgs
using CALBEREL.Atlas.Telephony.Conference; // ATTConferenceLine, ATTConferenceRoom, ATTConferenceMember
using CALBEREL.Atlas.Telephony.Fmc; // ATTFmcOneNumberService, ATTFmcDeviceList
using CALBEREL.Atlas.Telephony.Model; // ATTConferenceRoomCommands
using CALBEREL.Atlas.TPL; // ContinueWithThreadPool
using CALBEREL.XPhone.Model.Extensions; // IsSoftphoneDevice, IsAnyDevice
using System;
using System.Collections.Generic;
using System.ComponentModel; // PropertyChangedEventArgs
using System.Linq;
using System.Runtime.CompilerServices; // CallerMemberName
using System.Threading; // Interlocked
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
  /// <summary>
  /// Telephony component of the application.
  /// </summary>
  public partial class XPComponentTelephony : XPComponent
  {
    #region Device management

    ///<summary>
    /// Initializes or deinitializes the call center API instance
    ///</summary>
    private Task InitCallCenterAsync(CCServerSectionClientData a_clientData)
    {
      // Runs on the telephony task queue so that creation and removal are serialized with the
      // other telephony work.
      return m_taskQueue.EnqueueAction(() =>
      {
        try
        {
          if (State >= XPComponentState.Stopping)
            return;
          var callCenterEnabled = a_clientData?.CallCenterEnabled ?? false;
          var callCenter = m_callCenter;
          // An enabled call center is created only once; later calls while enabled leave the
          // existing instance in place.
          if (callCenterEnabled && callCenter == null)
          {
            XPLog.Telephony.TRACE("CallCenter created");

            m_callCenter = callCenter = new ATCallCenterClientService(Root.Unity, XPLog.Telephony);
            UpdateCallCenter(callCenter, null);
            Root.GetComponent<XPComponentContacts>()?.ContactList?.RefreshSelfQueues();
          }
          else if (!callCenterEnabled)
          {
            XPLog.Telephony.TRACE("CallCenter deleted");

            // The field is cleared before the old instance is passed on, so nothing picks up the
            // instance being removed. Disabling also runs when no instance exists, and then passes
            // null.
            m_callCenter = null;
            UpdateCallCenter(callCenter, true);
            Root.GetComponent<XPComponentContacts>()?.ContactList?.RefreshSelfQueues();
          }
        }
        catch (Exception ex)
        {
          XPLog.Telephony.ERROR(ex);
        }
      });
    }

    /// <summary>
    /// Handles a change of the device configuration.
    /// </summary>
    private void OnDeviceConfigChanged(XPDeviceConfiguration a_source)
    {
      if (State >= XPComponentState.Stopping)
        return;

      if (a_source == null)
        return;

      m_devices.ForEach(d => d.UpdateConfigData(a_source));
    }

    /// <summary>
    /// Applies the given device settings: renames CTI lines and updates the FMC device list.
    /// </summary>
    internal void UpdateDeviceConfiguration(IEnumerable<XPDevice> a_devices, ATTFmcOneNumberService a_oneNumberService = default, bool? a_softphoneParallelRinging = null, ATTFmcAutoDeviceSelection? a_softphoheAutoDeviceSelection = null)
    {
      if (State >= XPComponentState.Stopping)
        return;

      try
      {
        if (a_devices == null)
          return;

        // Lazy marks whether any FMC device was seen; without one, and without a one-number
        // service, the FMC list is left untouched.
        var fmcDevices = new Lazy<List<Tuple<ATTFmcDeviceTypes, ATTFmcDeviceEntry>>>();
        foreach (var device in a_devices)
        {
          if (device.Type == XPDeviceType.CTI)
          {
            var existing = QueryDevice(m_devices, device.ID, device.LineGuid, XPDeviceType.CTI, null, null);
            // Only an existing CTI device with a new, non-empty display name gets renamed; an
            // empty name never clears the current one.
            if (existing != null && !string.Equals(existing.DisplayName, device.DisplayName) && !string.IsNullOrEmpty(device.DisplayName))
              existing.Line.VirtualLine.SetName(device.DisplayName);
          }
          else if (device.Type == XPDeviceType.FMC)
          {
            fmcDevices.Value.Add(device.GetFmcData());
          }
        }

        if (fmcDevices.IsValueCreated || a_oneNumberService != default(ATTFmcOneNumberService))
        {
          var deviceList = m_client.FmcDevices;
          if (deviceList != null)
          {
            var updated = deviceList.GetUpdatedList(ATTFmcDeviceList.Create(fmcDevices.Value, a_oneNumberService, a_softphoneParallelRinging, a_softphoheAutoDeviceSelection), true);
            // The client list is replaced only on a real change, which avoids needless updates.
            if (updated.Item1.Changed)
              m_client.FmcDevices = updated.Item1;
          }
        }
      }
      catch (Exception ex)
      {
        XPLog.Telephony.ERROR(ex);
        // The error is logged and then rethrown, so callers still see the failure.
        throw;
      }
    }
    #endregion Device management

    #region Calls + conferences management

    /// <summary>
    /// Attaches the specified call to the conversation of a matching active conference member.
    /// </summary>
    /// <param name="a_call">The call to be attached to the conference.</param>
    /// <param name="a_member">The conference member attached to the call. If <c>null</c>, the members of the
    /// call's conference room are searched.</param>
    private void AttachFsConference(XPCall a_call, ATTConferenceMember a_member = null)
    {
      if (a_call == null)
        return;

      // Only calls from any-device lines, calls with a conference room, or calls flagged as
      // conference members can belong to an FS conference.
      if (!a_call.Device.IsAnyDevice() && !a_call.ConferenceRoomGuid.HasValue && (a_call.Flags & enumCallStateFlags.CSA_CONF_CHILD) == 0)
        return;

      // The call must still sit in a non-conference conversation; if it is already in a conference
      // conversation there is nothing to move.
      XPCMedia<XPCall> answer = Root.Main.ConversationManager.FindMedia<XPCall>(a_call, c => c.ConferenceRoom == null);
      if (answer == null)
        return;

      var members = a_member != null ? new List<ATTConferenceMember>() { a_member } : GetConferenceMembers(a_call.ConferenceRoomGuid, true);
      // The parameter is reused as the result: it stays null unless an active member matches
      // below.
      a_member = null;

      foreach (var memb in members)
      {
        if (memb.State != enumConferenceMemberStates.CFMS_CONNECTED) // Keep only an active conference.
          continue;

        string found = null;
        var deps = memb.DependCallGuids;
        // A match by dependent call GUID is preferred; the number match applies only to calls
        // without a room GUID whose line number equals the caller number of the member.
        if (deps != null && deps.Contains(a_call.BaseCall.Guid))
        {
          found = $"by guid({a_call.BaseCall.Guid})";
        }
        else if (!a_call.ConferenceRoomGuid.HasValue && memb.CallerFromNumber == a_call.BaseCall.Line.AddressNumber)
        {
          var number = a_call.GetDialedOrPartnerNumber(true);
          if (memb.Room.Addresses.Any(n => number.Equals(n.Item1)))
            found = $"by number({number})";
        }

        if (found != null)
        {
          XPLog.Telephony.TRACE(() => $"AttachFsConference: found={found}, cno-member={ATTCallNumber.Trace(memb.CallerFromNumber)}, cno-cti={ATTCallNumber.Trace(a_call.BaseCall.Line.AddressNumber)}{Environment.NewLine}" +
            $"call=[{a_call.Guid}]{a_call}{Environment.NewLine}member={memb}{Environment.NewLine}DependCallGuids={string.Join(",", deps)}");
          a_member = memb;
          break;
        }
        else
        {
          XPLog.Telephony.TRACE(() => $"AttachFsConference: found=false, cno-member={ATTCallNumber.Trace(memb.CallerFromNumber)}, cno-cti={ATTCallNumber.Trace(a_call.BaseCall.Line.AddressNumber)}{Environment.NewLine}" +
            $"call=[{a_call.Guid}]{a_call}{Environment.NewLine}DependCallGuids={string.Join(",", deps)}");
        }
      }

      if (a_member == null)
        return;

      XPCMember member = null;
      // Meetings V10: do not detach from the instant meeting in the conversation view if there are participants.
      bool ignoreMeetingV10 = Root.GetComponent<XPComponentMeeting>()?.ShowDialInConversation ?? false;
      // When the meeting component shows dial-ins in the conversation, conferences tied to a
      // meeting room are not used as targets.
      var foundMember = Root.Main.ConversationManager.FindMedia<ATTConferenceMember>(a_member, c => c.ConferenceRoom != null && (!ignoreMeetingV10 || c.MeetingRoom == null));
      if (foundMember != null)
        member = foundMember.Member;

      if (member == null)
        return;

      var member_call = member.FindMediaSource<XPCall>();

      // Another valid call already held by the member is moved to its own conversation first, and
      // its CTI media is removed from the member, so the member can take the new call.
      if (member_call != null && member_call != a_call && member_call.State != enumCallStates.CS_UNKNOWN)
      {
        Root.Main.ConversationManager.AddOrCreate(member_call, member_call.BaseCall.HasFlags(enumCallStateFlags.CSA_CONF_MASTER), c => member.RemoveMedia(XPCMediaType.CTI));
      }

      var conversation = answer.Member?.Conversation;
      if (conversation != null)
        conversation.ConferenceMaster = member.Conversation;

      // Move/attach the call to the conference member conversation.
      member.AddOrUpdateMedia(answer);
    }

    /// <summary>
    /// Removes the specified call from the specified or a matching conference member and, if found,
    /// adds the call to a new conversation.
    /// </summary>
    /// <param name="a_call">The call to be removed from the conference.</param>
    /// <param name="a_member">The member which contains the given call.</param>
    private void DetachFsConference(XPCall a_call, ATTConferenceMember a_member = null)
    {
      if (a_call == null)
        return;

      XPCMember member = null;
      if (a_member == null)
      {
        var answer = Root.Main.ConversationManager.FindMedia<XPCall>(a_call, c => c.ConferenceRoom != null);
        if (answer != null)
          member = answer.Member;
      }
      else
      {
        var found = Root.Main.ConversationManager.FindMedia<ATTConferenceMember>(a_member, c => c.ConferenceRoom != null);
        // With an explicit member, the member is detached only if it actually holds this call.
        if (found != null && found.Member.FindMediaSource<XPCall>() == a_call)
          member = found.Member;
      }

      if (member == null)
        return;

      // Invalid (ended) calls get no new conversation.
      if (a_call != null && a_call.State != enumCallStates.CS_UNKNOWN)
      {
        XPConversation conversation = Root.Main.ConversationManager.AddOrCreate(a_call, a_call.BaseCall.HasFlags(enumCallStateFlags.CSA_CONF_MASTER), c => member.RemoveMedia(XPCMediaType.CTI));

        XPLog.Telephony.INFO(() => $"New conversation after detaching call {a_call} from conference member: {conversation}");
      }
    }
    #endregion Calls + conferences management

    #region Configuration handling

    /// <summary>
    /// Handles a change of the telephony configuration.
    /// </summary>
    private void OnConfigTelephonyChanged(XPComponentConfiguration a_source, PropertyChangedEventArgs a_change)
    {
      if (State >= XPComponentState.Stopping)
        return;

      if (a_source == null)
        return;

      var cfg = new TelephonyTemplate(a_source.TelephonyTemplate);
      // An unchanged template returns before any device update or conference reporting.
      if (cfg.Equals(ConfigTemplate))
        return;

      // The previous template decides below whether conferencing was just switched on.
      var old_cfg = ConfigTemplate;
      ConfigTemplate = cfg;

      UpdateDevices(Origin.Configuration);

      var line = Client.ConferenceLine;
      if (line != null)
        if (old_cfg == null || !old_cfg.ConferencingEnabled) // Only when turning on conferencing.
          if (cfg.ConferencingEnabled)
          {
            ReportPendingCallsAndRooms();

            // Existing rooms, which are not part of pending rooms:
            try
            {
              // The room list is copied first so the add handler can run without enumerating the
              // live collection.
              line.Rooms.ToList().ForEach(room =>
              {
                // to not report the same room twice (leading to duplicated conversations):
                if (room.Extensions.Find<ATTConferenceRoomCommands>() == null && !m_pendingRooms.Any(x => x.Item2.Data == room))
                  m_client_OnConferenceRoomAdd(m_client, new ATEventArg<ATTConferenceRoom>(room));
              });
            }
            catch (Exception ex)
            {
              XPLog.Telephony.ERROR(ex);
            }
          }
    }

    /// <summary>
    /// Handles a change of the client configuration data.
    /// </summary>
    private void OnConfigClientChanged(XPComponentConfiguration a_source, PropertyChangedEventArgs a_change)
    {
      if (State >= XPComponentState.Stopping)
        return;

      if (a_source == null)
        return;

      XPLog.Telephony.TRACE("ClientData changed");

      // CallCenter
      InitCallCenterAsync(a_source?.ClientData);

      UpdateDialDevice(null);

      UpdateForwarding();
    }

    #endregion Configuration handling

    #region Self handling

    private async void OnSelfChanged(XPComponentConfiguration a_source, PropertyChangedEventArgs a_change)
    {
      if (State >= XPComponentState.Stopping)
        return;

      try
      {
        await Task.Run(() =>
        {
          // Update forwarding when configuration of self changes
          UpdateForwarding();
        }).ContinueWithThreadPool();
      }
      catch (Exception ex)
      {
        XPLog.Telephony.ERROR(ex);
      }
    }
    #endregion Self handling

    /// <summary>
    /// Updates the service status (inservice=true/false) of the devices matching the specified parameter.
    /// </summary>
    /// <param name="a_line">If not <c>null</c>, specifies which device is to be updated, else all devices are updated.</param>
    /// <param name="a_inservice">If not <c>null</c>, the value to be set. <c>null</c> indicates that the value is to be gotten from the line.</param>
    private void UpdateServiceStatus(IATTLineBase a_line = null, bool? a_inservice = null)
    {
      if (a_line != null)
      {
        var device = m_devices.FirstOrDefault(d => d.Line == a_line);
        device?.UpdateServiceStatus(a_inservice);
      }
      else
      {
        // No line was specified: update all devices.
        m_devices.ForEach(d => d.UpdateServiceStatus(a_inservice));
      }
    }

    ///<summary>
    /// Trigger update of current devices (in next <see cref="UpdateDeviceDelay"/>).
    ///</summary>
    private async void UpdateDevices(Origin a_origin, [CallerMemberName] string a_memberName = "")
    {
      if (State >= XPComponentState.Stopping)
        return;

      try
      {
        var updateDevicesCount = Interlocked.Increment(ref m_updateDevicesCount);

        // allow several updates to join before
        await Task.Delay(UpdateDeviceDelay).ContinueWithThreadPool();
        // Every call bumps the shared counter before the delay; only the call whose number is
        // still current after the delay runs the update, so a burst of calls within
        // UpdateDeviceDelay collapses into one DoUpdateDevices. Example: three calls get 5, 6, 7;
        // after the wait only the one holding 7 proceeds.
        if (m_updateDevicesCount != updateDevicesCount)
          return;

        // Run within the queue of the telephony task loop.
        await m_taskQueue.EnqueueFunc(() => DoUpdateDevices(a_origin, a_memberName)).ContinueWithThreadPool();
      }
      catch (Exception ex)
      {
        XPLog.Telephony.ERROR(ex);
      }
    }

    /// <summary>
    /// Handles new active media device.
    /// </summary>
    /// <param name="a_device">The active device.</param>
    /// <param name="a_change">The line state change; if <c>null</c>, a snapshot of the device's line is used.</param>
    /// <param name="a_retry">Whether this is a delayed retry.</param>
    /// <param name="a_memberName">The calling member.</param>
    private void HandleActiveDeviceChanged(XPDevice a_device, ATTClientLineEventArgs a_change = null, bool a_retry = false, [CallerMemberName] string a_memberName = "")
    {
      if (State >= XPComponentState.Stopping)
        return;

      if (a_change == null && a_device != null)
      {
        if (a_device.Line is IATTLine line)
        {
          try
          {
            // Produce current values.
            a_change = ATTClientLineEventArgs.CreateSnapshot(line);
          }
          catch (Exception ex)
          {
            XPLog.Telephony.ERROR(ex);
          }
        }
      }

      // This trace runs before the null check on a_device, so it also runs when no device is
      // given.
      XPLog.Telephony.INFO("HandleActiveDeviceChanged(from {0}, retry={4}): {1}, IsSoftphoneDevice={2}, {3}", new object[] { a_memberName, a_device, a_device.IsSoftphoneDevice(), a_change, a_retry });

      if (a_device == null || a_change == null)
      {
        // Without a device or line data, the client is treated as online only when it is connected
        // and no visible device exists at all; with visible devices but none active, it is
        // offline.
        var noDevice = CountVisibleDevices() == 0;
        SetIsOnline(Client.IsConnected && noDevice, true, null, noDevice);
        ActiveDeviceOnline = false;
      }
      else
      {
        SetIsOnline((a_change.NewStateFlags & (enumLineStates.LSA_INSERVICE | enumLineStates.LSATTOUT_IOFAC)) != 0, (a_change.ChangedStateFlags & (enumLineStates.LSA_INSERVICE | enumLineStates.LSATTOUT_IOFAC)) != 0, a_device);

        var registered = a_change.NewStateFlags.HasFlag(enumLineStates.LSA_INSERVICE);
        // Only a fresh registration (the flag changed in this event) on a non-retry call restarts
        // the softphone startup window; snapshots and retries leave the timestamp alone, so the
        // window cannot be extended forever.
        if (registered && !a_retry && (a_change.ChangedStateFlags & enumLineStates.LSA_INSERVICE) != 0)
          LastActiveDeviceOnline = DateTime.Now;

        bool? softphoneOnline = null;
        if (registered && a_device.IsSoftphoneDevice())
        {
          var idps = Client.SoftphoneConnection;
          // A softphone counts as online only if its phone is in service and a softphone
          // connection exists; when a specific softphone type is selected, at least one of the
          // local types must also be active.
          softphoneOnline = a_change.Line.Phone.IsInService && idps != null && (!idps.IsSelectedSoftphoneType || (idps.ActiveLocalSoftphoneTypes & idps.LocalSoftphoneTypes) != 0);
          if (!softphoneOnline.Value)
          {
            // Softphone is not in service.
            var cfg = Root.GetComponent<XPComponentConfiguration>();
            var timeout = SoftphoneStartupTime;
            if (cfg != null)
              timeout = cfg.ClientTemplate.GetTimeSpan("Telephony.SoftphoneStartupTime", SoftphoneStartupTime);

            // Wait for better status update from softphone.
            var delay = LastActiveDeviceOnline + timeout - DateTime.Now;
            XPLog.Telephony.INFO("HandleActiveDeviceChanged(from {0}): softphoneOnline=false, IsSelectedSoftphoneType={1}, delay={2}", new object[] { a_memberName, idps?.IsSelectedSoftphoneType, delay });

            if (delay > TimeSpan.Zero)
            {
              ActiveDeviceOnline = true; // overwrite it to avoid showing an error while the softphone starts
              // A first (non-retry) call returns while a retry task is still pending, so at most
              // one delayed retry runs at a time; the retry itself always reschedules until the
              // delay has elapsed.
              if (!a_retry && m_taskRetryHandleActiveDeviceChanged?.Status < TaskStatus.RanToCompletion)
                return;
              m_taskRetryHandleActiveDeviceChanged = Task.Run(async () =>
              {
                await Task.Delay(delay).ContinueWithThreadPool();
                // The retry passes no change, so a new snapshot of the line is taken at that time
                // instead of reusing stale flags.
                HandleActiveDeviceChanged(a_device, a_retry: true);
              });
              return;
            }
          }
        }

        // Non-softphone devices leave softphoneOnline null, so only the registration flag decides
        // for them.
        ActiveDeviceOnline = a_change.NewStateFlags.HasFlag(enumLineStates.LSA_INSERVICE) && softphoneOnline.GetValueOrDefault(true);
      }

      UpdateActiveDeviceAuthentication();
      UpdateDialDevice(a_device);
    }
  }
}
