/*
 * Connects telephony connection events, conference line, room and member events, and new calls to
 * the conversation model, and pairs calls for agent OND handling. Rooms and calls whose line
 * belongs to no entry in m_devices are parked in m_pendingRooms or m_pendingCalls; otherwise rooms
 * get command and media extensions and change handlers, and are registered as conversations
 * through UpdateConference. Member state changes then attach or detach Fs conferences on calls and
 * refresh role and member flags of meeting conversations. InitAgentONDCall links a call on the
 * any-device line with one on the primary CTI device and may record its Guid, which
 * AutoDeleteJournalEntry later checks under the same lock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Security;
using Microsoft.Win32;
using Unity;
using System.Runtime.CompilerServices;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Model;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.TPL;

using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
    public partial class XPComponentTelephony : XPComponent
    {
        /// <summary>
        /// The backing field is read and written under the lock on m_devices, so access to it is
        /// serialized with every other block that locks the device list.
        /// </summary>
        DateTime LastActiveDeviceOnline
        {
            get
            {
                lock (m_devices)
                {
                    return m_lastActiveDeviceOnline;
                }
            }
            set
            {
                lock (m_devices)
                {
                    m_lastActiveDeviceOnline = value;
                }
            }
        }

        /// <summary>
        /// A connect refreshes the service status with its default arguments, while a disconnect
        /// below passes a null conference line and false.
        /// </summary>
        void m_connection_OnConnect(IATTConnection a_connection)
        {
            UpdateServiceStatus(); 
        }

        void m_connection_OnDisconnect(IATTConnection a_connection, enumServiceChangeReason a_nServiceChangeReason)
        {
            UpdateServiceStatus(null, false);
        }

        /// <summary>
        /// Service status and devices are updated with the new line before it is opened, and they
        /// are updated even when the line is null. Because the handler is async void, no caller can
        /// observe its exceptions, so failures of the open are caught and logged here.
        /// </summary>
        async void OnConferenceLineChanged(ATTClient a_source, PropertyChangedEventArgs a_change)
        {
            ATTConferenceLine line = m_client.ConferenceLine;

            UpdateServiceStatus(line);
            UpdateDevices(Origin.Server, nameof(OnConferenceLineChanged));

            try
            {
                // Nun, da die Conference-Line bekannt ist, diese öffnen
                if (line is not null)
                {
                    // Once the conference line is known, open it, but only when it is not open
                    // yet, using ATTAccessCode.
                    if (line.IsOpen == false)
                        await line.OpenAsync(ATTAccessCode).ContinueWithThreadPool(false);
                }
            }
            catch(Exception e) 
            {
                XPLog.Telephony.ERROR(e);
            }
        }

        void m_client_OnConferenceRoomAdd(object sender, ATEventArg<ATTConferenceRoom> e)
        {
            ATTConferenceLine confLine = e.Data.Line;
            // A room whose line matches no device's Line is stored with its event args and the
            // method returns before any extension or subscription is added.
            if (m_devices.Any(x => x.Line == confLine) == false)
            {
                m_pendingRooms.Add(Tuple.Create(confLine, e));
                return;
            }

            // The member media connector's factory also subscribes OnMemberChange, so that
            // subscription is made together with creating the connector rather than separately.
            e.Data.Extensions.GetOrAddExtension(() => new ATTConferenceRoomCommands(e.Data));

            foreach (ATTConferenceMember m in e.Data.Members)
            {
                m.Extensions.GetOrAddExtension(() => { return new ATTConferenceMemberCommands(m); });
                m.Extensions.GetOrAddExtension(() => { m.OnMemberChange += ConfereneMember_OnMemberChange; return new XPCMediaConnectorConference(Root); });
            }

            // Both room handlers are removed again in ConfereneRoom_OnRoomChange when the room
            // reaches CFRS_CLOSED.
            e.Data.OnMemberAdd += ConfereneRoom_OnMemberAdd;
            e.Data.OnRoomChange += ConfereneRoom_OnRoomChange;

            // The return value is ignored here, so a room that is still skipped (no Self or no
            // Moderator) keeps its handlers and can be registered later, when a member change
            // calls UpdateConference again.
            UpdateConference(e.Data, true);

            // Call eventually connected/waiting in conference already and got FsConnection in room already:
            if (e.Data.Self is not null && e.Data.Self.State == enumConferenceMemberStates.CFMS_CONNECTED) // No connection no FsSession necessary yet, will be done in AttachFsConference
                GetCallsForAttachFsConference().ForEach(c => AttachFsConference(c, e.Data.Self));
        }

        /// <summary>
        /// Returns the conversation for the room, or null for a null, closed or closing room, a
        /// room without Self, or one without Moderator. Missing PINs only produce warnings. When
        /// Tag already holds an XPConversation, AddOrCreate runs without the media lock; otherwise
        /// it runs inside MediaLock. For example, a room with Self set, Moderator null and
        /// a_validationTrace true logs a warning plus one trace line per member, numbered from 0,
        /// and returns null. a_memberName is filled in by the compiler and only labels the log
        /// lines.
        /// </summary>
        XPConversation UpdateConference(ATTConferenceRoom a_conferenceRoom, bool a_validationTrace, [CallerMemberName] string a_memberName = "")
        {
            if (a_conferenceRoom == null || a_conferenceRoom.IsClosed || a_conferenceRoom.State == enumConferenceRoomStates.CFRS_CLOSING)
                return null;

            if (string.IsNullOrWhiteSpace(a_conferenceRoom.MemberPin))
                XPLog.Telephony.WARNING($"Adding({a_memberName}) room without memberPIN received: {a_conferenceRoom}");

            if (a_conferenceRoom.Self == null)
            {
                XPLog.Telephony.TRACE($"Adding({a_memberName}) room without self skipped: {a_conferenceRoom}");
                return null;
            }

            if (a_conferenceRoom.Self.IsModerator && string.IsNullOrWhiteSpace(a_conferenceRoom.ModeratorPin))
                XPLog.Telephony.WARNING($"Adding({a_memberName}) room without moderatorPIN received: {a_conferenceRoom}");

            if (a_conferenceRoom.Moderator != null)
            {
                XPLog.Telephony.TRACE($"Adding({a_memberName}) room {a_conferenceRoom}");
                if (a_conferenceRoom.Tag is XPConversation conversation)
                    return Root.Main.ConversationManager.AddOrCreate(a_conferenceRoom);
                    
                // Ensure that we process media lock and not replace the conference room for the call
                using (Root.Main.ConversationManager.MediaLock())
                {
                    // Add conversation to manager...at this time all media gets initialized
                    return Root.Main.ConversationManager.AddOrCreate(a_conferenceRoom);
                }
            }
            else
            {
                if (a_validationTrace)
                {
                    XPLog.Telephony.WARNING($"Adding({a_memberName}) room without moderator skipped: {a_conferenceRoom}");

                    // i only numbers the members in the trace output.
                    int i = 0;
                    foreach (ATTConferenceMember member in a_conferenceRoom.Members)
                        XPLog.Telephony.TRACE($"Member({i++}): IsModerator={member.IsModerator}, IsXPhoneUser={member.IsXPhoneUserGuid}, UserGuid={member.UserId}");
                }

                return null;
            }
        }

        /// <summary>
        /// CLOSING marks a meeting conversation as Closed, and CLOSED unsubscribes both room
        /// handlers added in m_client_OnConferenceRoomAdd. Any other new state is ignored.
        /// </summary>
        void ConfereneRoom_OnRoomChange(object sender, ATTConferenceRoomEventArgs e)
        {
            if (e == null) return;

            if (e.NewState == enumConferenceRoomStates.CFRS_CLOSING)
            {
                XPLog.Telephony.TRACE($"Room closing: {e.Room}");

                // The conversation is found by reference equality on its ConferenceRoom, and only
                // conversations whose flags mark a meeting are changed.
                XPConversation conversation = Root.Main.ConversationManager.Conversations.FirstOrDefault(x => x.ConferenceRoom == e.Room);
                if (conversation != null && conversation.Flags.IsMeeting())
                    conversation.SetFlags(XPCFlags.Closed, true);
            }
            else if (e.NewState == enumConferenceRoomStates.CFRS_CLOSED)
            {
                XPLog.Telephony.TRACE($"Room closed: {e.Room}");
                e.Room.OnMemberAdd -= ConfereneRoom_OnMemberAdd;
                e.Room.OnRoomChange -= ConfereneRoom_OnRoomChange;
            }
        }

        void ConfereneRoom_OnMemberAdd(object sender, ATEventArg<ATTConferenceMember> e)
        {
            // If the sender is not an ATTConferenceRoom, cr is null and UpdateConference returns
            // null without logging.
            ATTConferenceRoom cr = sender as ATTConferenceRoom;

            // The same extensions as on room add are created, and the media connector's factory
            // again carries the OnMemberChange subscription.
            e.Data.Extensions.GetOrAddExtension(() => new ATTConferenceMemberCommands(e.Data));
            e.Data.Extensions.GetOrAddExtension(() => { e.Data.OnMemberChange += ConfereneMember_OnMemberChange; return new XPCMediaConnectorConference(Root); });

            XPLog.Telephony.TRACE($"Room-Member added: {e.Data}");
            // A new member may be the first moderator, so the room is offered to the conversation
            // manager again.
            UpdateConference(cr, true);

            // Call eventually connected/waiting in conference already and got FsConnection in room already:
            if (e.Data.State == enumConferenceMemberStates.CFMS_CONNECTED) // No connection no FsSession necessary yet, will be done in AttachFsConference
                GetCallsForAttachFsConference().ForEach(c => AttachFsConference(c, e.Data));
        }

        /// <summary>
        /// CFMS_IDLE is treated as removal: the handler unsubscribes itself and detaches the Fs
        /// conference from the XPCall source of the member's media, if any. Every other state runs
        /// the Self handling and then the flag refresh for meeting conversations.
        /// </summary>
        void ConfereneMember_OnMemberChange(object sender, ATTConferenceMemberEventArgs e)
        {
            if (e == null) return;

            if (e.NewState == enumConferenceMemberStates.CFMS_IDLE)
            {
                XPLog.Telephony.TRACE($"Room-Member removed: {e}");
                e.Member.OnMemberChange -= ConfereneMember_OnMemberChange;

                // Detach Fs device from mediasource?
                XPCMedia<ATTConferenceMember> media = Root.Main.ConversationManager.FindMedia<ATTConferenceMember>(e.Member);
                if (media != null)
                    DetachFsConference(media.Member.FindMediaSource<XPCall>(), e.Member);
            }
            else
            {
                if (e.Member.IsSelf)
                {
                    XPLog.Telephony.TRACE($"Room-Self changed: {e}");
                    // Being kicked flags the meeting conversation ClosedByRemove, while a closing
                    // room flags it Closed.
                    if (e.NewState == enumConferenceMemberStates.CFMS_KICKED)
                    {
                        XPConversation conversation = Root.Main.ConversationManager.Conversations.FirstOrDefault(x => x.ConferenceRoom == e.Member.Room);
                        if (conversation != null && conversation.Flags.IsMeeting())
                            conversation.SetFlags(XPCFlags.ClosedByRemove, true);
                    }

                    // A moderator change on Self can turn a room skipped for lacking a moderator
                    // into a conversation. Validation tracing is off, so a room that still has no
                    // moderator fails without logging.
                    if (e.ChangedStateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MODERATOR))
                        UpdateConference(e.Member.Room, false);

                    // Call connected/waiting in conference later because FsConnection is only set after e.Member.State == enumConferenceMemberStates.CMST_CONNECTED:
                    if (e.NewState == enumConferenceMemberStates.CFMS_CONNECTED) // No connection no FsSession necessary yet, will be done in AttachFsConference
                        GetCallsForAttachFsConference().ForEach(c => AttachFsConference(c, e.Member));
                }

                // Changes to these flags on any member, not only Self, refresh a meeting
                // conversation. For example, ChangedStateFlags = CFMA_CREATOR calls only
                // UpdateMemberFlags, CFMA_MODERATOR calls only UpdateRoleFlags, and both together
                // call both.
                const enumConferenceMemberStateFlags relevantMemberState = enumConferenceMemberStateFlags.CFMA_ORGANIZER |
                                                                  (enumConferenceMemberStateFlags.CFMA_CREATOR | enumConferenceMemberStateFlags.CFMA_ACTIVATOR) |
                                                                  enumConferenceMemberStateFlags.CFMA_MODERATOR;
                if ((relevantMemberState & e.ChangedStateFlags) != default)
                {
                    XPConversation conversation = Root.Main.ConversationManager.Conversations.FirstOrDefault(x => x.ConferenceRoom == e.Member.Room);
                    if (conversation != null && conversation.Flags.IsMeeting())
                    {
                        const enumConferenceMemberStateFlags CsChangedState = enumConferenceMemberStateFlags.CFMA_MODERATOR | enumConferenceMemberStateFlags.CFMA_ORGANIZER;
                        if ((CsChangedState & e.ChangedStateFlags) != default)
                            conversation.UpdateRoleFlags();

                        if (((enumConferenceMemberStateFlags.CFMA_CREATOR | enumConferenceMemberStateFlags.CFMA_ACTIVATOR) & e.ChangedStateFlags) != default)
                            conversation.UpdateMemberFlags();
                    }
                }
            }
        }

        void m_client_OnConferenceChange(object sender, ATTConferenceLineEventArgs e)
        {
            // A conference line change only tells the command provider that conference
            // capabilities may have changed.
            CommandProvider.RaiseConferenceCapsChanged();
        }

        void m_client_OnCallAdd(object sender, ATTClientCallAddEventArgs e)
        {
            // Like rooms, calls on a line with no matching device are queued in m_pendingCalls
            // instead of being created.
            if (m_devices.Any(x => x.Line == e.Line) == false)
            {
                m_pendingCalls.Add(e);
            }
            else
            {
                CreateCall(e.Call);
                // A snapshot of the new call is sent through the normal change handler, so its
                // current state is processed right after CreateCall.
                var ev = ATTClientCallEventArgs.CreateSnapshot(e.Call);
                m_client_OnCallChange(sender, ev);
            }
        }

        /// <summary>
        /// Returns true only when the entry's CallSerial is an ATTCallSerial whose Guid was added
        /// to m_autoDelteJournalEntryCalls by InitAgentONDCall under XPONDF_WILLJOURNAL. The lookup
        /// uses the same lock as that add. Any exception is logged and gives false.
        /// </summary>
        internal bool AutoDeleteJournalEntry(JournalEntry a_journalEntry)
        {
            try
            {
                if (a_journalEntry?.CallSerial is not ATTCallSerial call)
                    return false;

                var result = false;
                lock (m_autoDelteJournalEntryCalls)
                {
                    result = m_autoDelteJournalEntryCalls.Contains(call.Guid);
                }
                if (result == true)
                    XPLog.Telephony.TRACE(()=> $"Requesting delete for call {call}");

                return result;
            }
            catch(Exception e)
            {
                XPLog.Telephony.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// Returns early unless XPONDF_NOPOPUP is set, the call is idle, AgentONDNumber is set and
        /// the call is not yet linked. In both branches the any-device call gets (primary-CTI call,
        /// Primary) and the primary-CTI call gets (any-device call, AnyDevice, plus Hidden with
        /// XPONDF_HIDE). As a result fmcCallInitialized always holds the any-device call and
        /// primaryCall the primary-CTI call.
        /// </summary>
        void InitAgentONDCall(XPCall a_call)
        {
            if ((AgentONDFlags & (int)enumXPONDFlags.XPONDF_NOPOPUP) == 0)
                return;

            if (a_call is null)
                return;

            if (a_call.State != enumCallStates.CS_IDLE)
                return;

            if (ATTCallNumber.IsNullOrEmpty(AgentONDNumber))
                return;

            if (a_call.AgentONDCall is not null)
                return;

            // The call we have to open ond-calls for and popup later after the ond-calls are initialized
            XPCall fmcCallInitialized = null;
            XPCall primaryCall = null;

            // Create ond.Call on ANY_DEVICE (for application events/notification/events, using server-api)
            if (a_call.Device.IsAnyDevice())
            {
                try
                {
                    // Last do it from softphone outgoing call:
                    IATTLine line = Devices.FirstOrDefault(d => d.IsPrimaryCTIDevice())?.Line as IATTLine;
                    // Returning inside the try still runs the finally block, so the trace is
                    // written with fmcCallInitialized still null.
                    if (line is null)
                        return;
                    // State is tested as a flag set, so the first call that is idle, dialing or
                    // connected is chosen. For example, CS_CONNECTED gives a non-zero intersection
                    // and matches.
                    IATTCall call = line.CallList.FirstOrDefault(c => (c.State & (enumCallStates.CS_IDLE | enumCallStates.CS_DIALING | enumCallStates.CS_CONNECTED)) != default);

                    if (call is not null && call.HasExtensions)
                    {
                        XPCall fmcCall = call.Extensions.Find<XPCall>();
                        if (fmcCall is not null)
                        {
                            //Dialing Call, we wait for active here
                            if (fmcCall.State == enumCallStates.CS_DIALING
                                    && XPCallNumber.IsNullOrEmpty(fmcCall.DialedNumber) == true)
                            {
                                // A dialing call without a dialed number yet is discarded, so no
                                // link is made and nothing is recorded for journal deletion.
                                fmcCall = null;
                            }

                            if (fmcCall is not null)
                            {
                                if (fmcCall.AgentONDCall is null)
                                {
                                    XPCall.XPAgendONDCallFlags fmcOnbChildFlags = XPCall.XPAgendONDCallFlags.AnyDevice;

                                    if ((AgentONDFlags & (int)enumXPONDFlags.XPONDF_HIDE) != 0)
                                        fmcOnbChildFlags |= XPCall.XPAgendONDCallFlags.Hidden;

                                    a_call.AgentONDCall = (fmcCall, XPCall.XPAgendONDCallFlags.Primary);
                                    fmcCall.AgentONDCall = (a_call, fmcOnbChildFlags);

                                    fmcCallInitialized = a_call;
                                    primaryCall = fmcCall;

                                    // Weil ond im "hidden" conversation, dann noch die konv. "hidden" machen
                                    if (fmcCall != null && ((fmcOnbChildFlags & XPCall.XPAgendONDCallFlags.Hidden) != 0))
                                    {
                                        // The primary-CTI call's conversation is collapsed without
                                        // awaiting the result, when the media, its member and its
                                        // conversation are all found.
                                        XPCMedia<XPCall> media = Root.Main.ConversationManager.FindMedia<XPCall>(fmcCall);
                                        media?.Member?.Conversation?.SetCollapsedAsync(true).Forget();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    XPLog.Telephony.ERROR(e);
                }
                finally
                {
                    XPLog.Telephony.TRACE(() => $"{nameof(InitAgentONDCall)} AnyDevice for {a_call} [fmcCall]={fmcCallInitialized}");
                }
            }

            // Create ond.Child Call on own real-device to trigger an ond-call for a calling number, causes a popup of a 2nd call window
            else if (a_call.Device.IsPrimaryCTIDevice())
            {
                XPCall fmcCall = null;

                // Last do it from softphone outgoing call:
                try
                {
                    // The mirror case looks on the any-device line and accepts only the first call
                    // that is exactly CS_IDLE.
                    IATTLine line = Devices.FirstOrDefault(d => d.IsAnyDevice())?.Line as IATTLine;
                    if (line is null)
                        return;
                    IATTCall call = line.CallList.FirstOrDefault(c => c.State == enumCallStates.CS_IDLE);

                    if (call is not null && call.HasExtensions)
                    {
                        fmcCall = call.Extensions.Find<XPCall>();
                        if (fmcCall is not null)   
                        {
                            if (fmcCall.AgentONDCall is null)
                            {
                                XPCall.XPAgendONDCallFlags fmcOnbChildFlags = XPCall.XPAgendONDCallFlags.AnyDevice;

                                if ((AgentONDFlags & (int)enumXPONDFlags.XPONDF_HIDE) != 0)
                                    fmcOnbChildFlags |= XPCall.XPAgendONDCallFlags.Hidden;

                                fmcCall.AgentONDCall = (a_call, XPCall.XPAgendONDCallFlags.Primary);
                                a_call.AgentONDCall = (fmcCall, fmcOnbChildFlags);

                                fmcCallInitialized = fmcCall;
                                primaryCall = a_call;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    XPLog.Telephony.ERROR(ex);
                }
                finally
                {
                    XPLog.Telephony.TRACE(() => $"{nameof(InitAgentONDCall)} Primary for {a_call} [fmcCall]={fmcCallInitialized}");
                }
            }

            // Follow-up steps run only when a link was made in one of the branches above.
            if (fmcCallInitialized != null)
            {
                // Softphone dial popup window/screen
                if ((AgentONDFlags & (int)enumXPONDFlags.XPONDF_DIALPOPUP) != 0
                    && fmcCallInitialized.Device.IsSoftphoneDevice()
                    && fmcCallInitialized.State == enumCallStates.CS_IDLE
                    && (primaryCall.State & (enumCallStates.CS_CONNECTED | enumCallStates.CS_DIALING)) != default
                    && !XPCallNumber.IsNullOrEmpty(primaryCall.DialedNumber))
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            // Adjust for CSTA roundtrip delay
                            await Task.Delay(400);
                        }
                        catch(Exception e)
                        {
                            XPLog.Telephony.ERROR(e);
                        }
                    });
                }

                // The Guid of the any-device call is recorded so that AutoDeleteJournalEntry
                // returns true for its journal entry; a null Guid is stored as the type's default
                // value.
                if ((AgentONDFlags & (int)enumXPONDFlags.XPONDF_WILLJOURNAL) != 0)
                {
                    lock (m_autoDelteJournalEntryCalls)
                    {
                        m_autoDelteJournalEntryCalls.Add(fmcCallInitialized.Guid ?? default);
                        XPLog.Telephony.TRACE(() => $"Added auto delete for call {fmcCallInitialized}");
                    }
                }
            }
        }
    }
}
