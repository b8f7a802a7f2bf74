/*
 * Builds and hands out the telephony commands that toolbars show for contacts, numbers,
 * conversations, members, toasts, contact groups and call center users or queues. A toolbar first
 * asks GetSupportedCommands which command ids a context type supports, then calls the matching
 * AddCommand overload once per id, and that overload adds a ready command, a wrapper around a
 * command found on the live call, line, conference or agent, or forwards the request to another
 * context type. Most dial paths end in CmdXPDial, which routes through CmdDialNumber to whatever
 * CmdDialDevice currently holds. A property observer built in the constructor re-raises feature
 * changes when devices, online state or agent state change, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.UserService;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Provides commands and control for telephony.
    /// </summary>
    internal sealed class XPTelephonyCommandProvider : IXPCommandProvider<XPContact>, IXPCommandProvider<XPCMember>, IXPCommandProvider<Tuple<XPCMember, XPCallNumber>>, IXPCommandProvider<XPCallNumber>, IXPCommandProvider<XPConversation>, IXPCommandProvider<Tuple<XPConversation, XPCallNumber>>, IXPCommandProvider<XPCToast>, IXPCommandProvider<IEnumerable<XPCallNumber>>, IXPCommandProvider<XPEmptyContext>, IXPCommandProvider<IEnumerable<XPContact>>, IXPCommandProvider<CLSGroup>, IXPCommandProvider<Tuple<ATCallCenterUser, ATCallCenterQueue>>, IXPCommandProvider<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>, IXPCommandProvider<ATCallCenterUser>, IXPCommandProvider<ATCallCenterQueue>, IDisposable
    {
        
        /// <summary>
        /// Maps each context type to the command ids the matching AddCommand overload can handle,
        /// and GetSupportedCommands returns these lists directly. An id listed here but not handled
        /// by that overload's switch adds nothing, and a context type missing here gets null and is
        /// not asked at all.
        /// </summary>
        private static readonly Dictionary<Type, List<ATCommandId>> m_providerCommands = new Dictionary<Type, List<ATCommandId>>
            {
                { typeof (XPContact), new List<ATCommandId>
                    {
                        ATCommandId.Dial,
                        ATCommandId.DropDownDial,
                        ATCommandId.DialCommandSelector,
                        ATCommandId.DialOffice,
                        ATCommandId.DialMobile,
                        ATCommandId.DialPrivate,
                        ATCommandId.DialHomeOffice,
                        ATCommandId.DialVoicemail,
                        ATCommandId.TeamCallPickup,
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability,
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective,
                    }
                },
                { typeof (IEnumerable<XPContact>), new List<ATCommandId>
                    {
                        ATCommandId.ConversationMeetingNew,
                    }
                },
                { typeof (XPCMember), new List<ATCommandId>
                    {
                        ATCommandId.Dial,
                        ATCommandId.DropDownDial,
                        ATCommandId.Hold,
                        ATCommandId.DropDownDrop,
                        ATCommandId.Answer,
                        ATCommandId.Consultation,
                        ATCommandId.xpCmd_Line_AllowCall,
                        ATCommandId.Unhold,
                        ATCommandId.xpCmd_StartTeamConsultation,
                        ATCommandId.Drop,
                        ATCommandId.xpCmd_StartConsultationVoiceMail,
                        ATCommandId.ConsultationConference,
                        ATCommandId.DropSignalling,
                        ATCommandId.xpCmd_ClickToTalk,
                        ATCommandId.xpCmd_StartConsultationVM_Transfer,
                        ATCommandId.ConferenceMemberAdd,
                        ATCommandId.Redirect,
                        ATCommandId.BlindTransfer,
                        ATCommandId.xpCmd_FmcConference,
                    }
                },
                { typeof (XPConversation), new List<ATCommandId>
                    {
                        ATCommandId.Dial,
                        ATCommandId.DropDownDial,
                        ATCommandId.Hold,
                        ATCommandId.DropDownDrop,
                        ATCommandId.Answer,
                        ATCommandId.AnswerWithLocalSoftphone,
                        ATCommandId.Consultation,
                        ATCommandId.xpCmd_Line_AllowCall,
                        ATCommandId.Unhold,
                        ATCommandId.xpCmd_StartTeamConsultation,
                        ATCommandId.Drop,
                        ATCommandId.xpCmd_StartConsultationVoiceMail,
                        ATCommandId.ConsultationConference,
                        ATCommandId.xpCmd_StartConsultationVM_Transfer,
                        ATCommandId.DropSignalling,
                        ATCommandId.xpCmd_ClickToTalk,
                        ATCommandId.Redirect,
                        ATCommandId.BlindTransfer,
                        ATCommandId.DropDownSignalling,
                        ATCommandId.RedirectMobile,
                        ATCommandId.RedirectHomeOffice,
                        ATCommandId.RedirectVoicemail,
                        ATCommandId.RedirectAnyDevice,
                        ATCommandId.ConferenceRoomLock,
                        ATCommandId.xpCmd_ConferenceRoomUnlock,
                        ATCommandId.xpCmd_ConferenceRoomEnd,
                        ATCommandId.SetupConference,
                        ATCommandId.xpCmd_NewCall,
                        ATCommandId.xpCmd_Line_Reset,
                        ATCommandId.SetupMeeting,
                        ATCommandId.DropDownCallControl,
                        ATCommandId.DropDownConversationMediaControl,
                    }
                },
                { typeof (XPCallNumber), new List<ATCommandId>
                    {
                        ATCommandId.DialCTIDefault,
                    }
                },

                { typeof (XPCToast), new List<ATCommandId>
                    {
                        ATCommandId.Answer,
                        ATCommandId.AnswerWithLocalSoftphone,
                        ATCommandId.DropSignalling,
                        ATCommandId.DropSignallingPrepareChat,
                        ATCommandId.DropDownToast,
                        ATCommandId.Redirect,
                        ATCommandId.RedirectMobile,
                        ATCommandId.RedirectHomeOffice,
                        ATCommandId.RedirectVoicemail,
                        ATCommandId.RedirectAnyDevice,
                        ATCommandId.Dial
                    }
                },
                { typeof (IEnumerable<XPCallNumber>), new List<ATCommandId>
                    {
                        ATCommandId.DialCTIDefault,
                        ATCommandId.Dial,
                        ATCommandId.DropDownDial,
                        ATCommandId.DialCommandSelector,
                    }
                },
                { typeof (XPEmptyContext), new List<ATCommandId>
                    {
                        ATCommandId.DropDownAgent,
                        ATCommandId.DropDownPresence,
                        ATCommandId.AgentLogin,
                        ATCommandId.AgentWorkingAfterCall,
                        ATCommandId.AgentLogoff,
                        ATCommandId.AgentReady,
                        ATCommandId.AgentNotReady,
                        ATCommandId.ConversationMeetingNew,
                    }
                },
                { typeof (Tuple<XPConversation, XPCallNumber>), new List<ATCommandId>
                    {
                        ATCommandId.Redirect,
                        ATCommandId.BlindTransfer,
                    }
                },
                { typeof (Tuple<XPCMember, XPCallNumber>), new List<ATCommandId>
                    {
                        ATCommandId.Redirect,
                        ATCommandId.BlindTransfer,
                    }
                },
                { typeof (CLSGroup), new List<ATCommandId>
                    {
                        ATCommandId.ConversationMeetingNew,
                    }
                },
                { typeof (Tuple<ATCallCenterUser, ATCallCenterQueue>), new List<ATCommandId>
                    {
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability,
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective,
                        ATCommandId.CallCenterAgentListItemDropDown,
                        ATCommandId.CallCenterSupervisorListItemDropDown,
                        ATCommandId.xpCmd_CallCenterAgentPositions,
                        ATCommandId.DialCommandSelector,
                        ATCommandId.ConversationNew,
                        ATCommandId.xpCreateTopic,
                        ATCommandId.xpCmd_RequestCallCenterFeedback,
                    }
                },
                { typeof (Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>), new List<ATCommandId>
                    {
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability,
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective,
                        ATCommandId.xpCmd_CallCenterAgentPositions,
                    }
                },
                { typeof (ATCallCenterUser), new List<ATCommandId>
                    {
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability,
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective,
                    }
                },
                { typeof (ATCallCenterQueue), new List<ATCommandId>
                    {
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability,
                        ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective,
                    }
                },
            };

        /// <summary>
        /// Dummy commands
        /// </summary>
        internal static readonly ATCommand<ATTCallNumber> CmdNoDevice = new ATCommand<ATTCallNumber>(ATCommandId.DialCTIDefault, (c, cd) => { throw new XPException("Dial disabled"); }, (c, cd) => false, (c, cd) => true, null, (c, cd) => ResX.Ids_Dial_NoDeviceObj, a_staticFeatures: ATCommand.Feature.All);
        /// <summary>
        /// Like CmdNoDevice just above, a fixed placeholder command: it can never execute, it is
        /// always visible, and executing it throws. AddDialCommands adds it with an empty number
        /// when a contact or number list has no CTI number, so the menu shows the "no numbers" text
        /// instead of staying empty.
        /// </summary>
        internal static readonly ATCommand<XPCallNumber> CmdDialDisabled = new ATCommand<XPCallNumber>(ATCommandId.DialCTIDefault, (c, cd) => { throw new XPException("Invalid Number"); }, (c, cd) => false, (c, cd) => true, null, (c, cd) => ResX.Ids_Dial_NoNumbersObj, a_staticFeatures: ATCommand.Feature.All);

        /// <summary>
        /// The telephony component this provider serves; it supplies devices, calls, the agent,
        /// call center data, configuration and the root through which other components are reached.
        /// </summary>
        private readonly XPComponentTelephony Component;
        /// <summary>
        /// Watches the device collection and the component itself; the handlers are registered in
        /// the constructor, and Dispose releases the observer.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, null, true, true);

        // CommandId -> Executor
        private ATCommand CmdDropDownDial { get; set; }
        /// <summary>
        /// Drop-down anchor for toast toolbars; its execute returns null, so it only opens a
        /// submenu.
        /// </summary>
        private ATCommand CmdDropDownToast { get; set; }
        /// <summary>
        /// Drop-down anchor for agent commands; RaiseAgentStateChanged refreshes its CanExecute
        /// when the agent state changes.
        /// </summary>
        private ATCommand CmdDropDownAgent { get; set; }
        /// <summary>
        /// Drop-down for conversation media control; visible only when the primary call supports
        /// phone handover.
        /// </summary>
        private ATCommand CmdDropDownCallControl { get; set; }
        /// <summary>
        /// Per-row "more" drop-down in the call center agent list.
        /// </summary>
        private ATCommand CmdDropDownAgentListItem { get; set; }
        /// <summary>
        /// Per-row "more" drop-down in the call center supervisor list.
        /// </summary>
        private ATCommand CmdDropDownSupervisorListItem { get; set; }
        /// <summary>
        /// Drop-down shown next to drop; visible only while the primary call's own Drop command can
        /// execute.
        /// </summary>
        private ATCommand CmdDropDownDrop { get; set; }

        /// <summary>
        /// Dials an ATTCallNumber by delegating every facet to the current CmdDialDevice at call
        /// time, so a change of dial device takes effect without rebuilding any toolbar.
        /// </summary>
        private ATCommand<ATTCallNumber> CmdDialNumber { get; set; }
        /// <summary>
        /// Main dial command for a number, optionally tied to a conversation member; built in the
        /// constructor on top of CmdDialNumber.
        /// </summary>
        private ATCommand<Tuple<XPCallNumber, XPCMember>> CmdXPDial { get; set; }
        /// <summary>
        /// Picks up a call offered through a contact's presence; see FindTeamPickupCall.
        /// </summary>
        private ATCommand<XPContact> CmdTeamCallPickup { get; set; }
        /// <summary>
        /// Conference setup for a whole conversation, enabled only while a conference device
        /// exists.
        /// </summary>
        private ATCommand<XPConversation> CmdSetupConference { get; set; }
        /// <summary>
        /// Starts a meeting from an empty context, without preselected contacts.
        /// </summary>
        private ATCommand CmdConversationMeetingNew { get; set; }
        /// <summary>
        /// Starts a meeting for a given set of contacts; it shares the command id with
        /// CmdConversationMeetingNew but uses a different context type.
        /// </summary>
        private ATCommand CmdConversationMeetingNewFromContacts { get; set; }
        /// <summary>
        /// Meeting setup for a whole conversation.
        /// </summary>
        private ATCommand<XPConversation> CmdSetupMeeting { get; set; }

        // current default dial type
        private ATCommand<ATTCallNumber> m_cmdDialDevice = CmdNoDevice;
        /// <summary>
        /// The device command that CmdDialNumber and CmdDropDownDial forward to. It starts as
        /// CmdNoDevice and falls back to it whenever null is assigned.
        /// </summary>
        internal ATCommand<ATTCallNumber> CmdDialDevice
        {
            // Never null, because the setter replaces null with CmdNoDevice and the field starts
            // at CmdNoDevice.
            get { return m_cmdDialDevice; }
            // Moves the FeatureChanged subscription from the old device command to the new one, so
            // only the active device drives CmdDialNumber and CmdDropDownDial.
            set
            {
                // Null turns into CmdNoDevice, which keeps dialing visible but disabled instead of
                // leaving the forwarders with no target.
                if (value == null) value = CmdNoDevice;
                // Assigning the same instance again does nothing, which avoids duplicate
                // subscriptions and needless refresh events.
                if (value == m_cmdDialDevice) return;
                if (m_cmdDialDevice != null) m_cmdDialDevice.FeatureChanged -= CmdDialDeviceFeatureChanged;
                m_cmdDialDevice = value;
                m_cmdDialDevice.FeatureChanged += CmdDialDeviceFeatureChanged;
                // Both forwarders take all their features from the device command, so every
                // feature is reported as changed after a swap.
                CmdDialNumber.RaiseFeaturesChanged(ATCommand.Feature.All);
                CmdDropDownDial.RaiseFeaturesChanged(ATCommand.Feature.All);
            }
        }

        /// <summary>
        /// Forwards the active device command's feature changes with the same feature flags to the
        /// two commands that depend on it.
        /// </summary>
        private void CmdDialDeviceFeatureChanged(object sender, ATEventArg<ATCommand.Feature> e)
        {
            CmdDialNumber.RaiseFeaturesChanged(e.Data);
            CmdDropDownDial.RaiseFeaturesChanged(e.Data);
        }

        /// <summary>
        /// Called by the observer when the device list or online state changes; all four commands
        /// tie CanExecute or visibility to Component.GetConferenceDevice and IsOnline, so they are
        /// all refreshed together.
        /// </summary>
        internal void RaiseConferenceCapsChanged()
        {
            CmdSetupConference.RaiseFeaturesChanged(ATCommand.Feature.All);
            CmdSetupMeeting.RaiseFeaturesChanged(ATCommand.Feature.All);
            CmdConversationMeetingNew.RaiseFeaturesChanged(ATCommand.Feature.All);
            CmdConversationMeetingNewFromContacts.RaiseFeaturesChanged(ATCommand.Feature.All);
        }

        /// <summary>
        /// Only CanExecute is raised, although CmdDropDownAgent's visibility is the part that reads
        /// AgentState.
        /// </summary>
        internal void RaiseAgentStateChanged()
        {
            CmdDropDownAgent.RaiseFeaturesChanged(ATCommand.Feature.CanExecute);
        }


        /// <summary>
        /// Initializes new instance of <see cref="XPTelephonyCommandProvider"/>.
        /// </summary>
        /// <param name="a_component">The component telephone reference.</param>
        internal XPTelephonyCommandProvider(XPComponentTelephony a_component)
        {
            // The component has to be set before the observer sources are added below, since both
            // sources come from it.
            Component = a_component;
            // Any change in the device collection may add or remove the conference device, so
            // conference and meeting commands are re-evaluated.
            m_observer.RegisterHandler<ATReadOnlyObservableCollection<IXPDevice>>(ATReadOnlyObservableCollection<IXPDevice>.ItemProperty, (s, c) => RaiseConferenceCapsChanged());
            // The online state drives the visibility of the conference and meeting commands.
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.IsOnlineProperty, (s, c) => RaiseConferenceCapsChanged());
            // The agent state drives the visibility of CmdDropDownAgent.
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.AgentStateProperty, (s, c) => RaiseAgentStateChanged());
            m_observer.AddSource(Component.Devices);
            m_observer.AddSource(Component);

            // Each delegate reads CmdDialDevice on every call, not once at construction, which is
            // what makes the device swap in the CmdDialDevice setter work.
            CmdDialNumber = new ATCommand<ATTCallNumber>(ATCommandId.DialCTIDefault, (c, cd) => CmdDialDevice.Execute(c, cd), (c, cd) => CmdDialDevice.CanExecute(c, cd), (c, cd) => CmdDialDevice.IsVisible(c, cd), (c, cd) => CmdDialDevice.IsChecked(c, cd), (c, cd) => CmdDialDevice.GetCommandText(c, cd), (c, cd) => CmdDialDevice.GetToolTipText(c, cd), (c, cd) => CmdDialDevice.GetOrder(c, cd));
            // Asks the device command with a null context and EmptyWithNewContextMode, because the
            // drop-down itself has no number; only CanExecute and Icon are marked as dynamic
            // features.
            CmdDropDownDial = new ATCommand(ATCommandId.DropDownDial, (cd) => null, (cd) => CmdDialDevice.CanExecute(null, ATCommandData.EmptyWithNewContextMode), (cd) => CmdDialDevice.IsVisible(null, ATCommandData.EmptyWithNewContextMode), (cd) => CmdDialDevice.IsChecked(null, ATCommandData.EmptyWithNewContextMode), (cd) => ResX.Ids_Cmd_DropDownDialObj, (cd) => ResX.Ids_Cmd_DropDownDialTTObj, (cd) => CmdDialDevice.GetOrder(null, ATCommandData.EmptyWithNewContextMode), ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);

            // main dialing points
            CmdXPDial = new ATCommand<Tuple<XPCallNumber, XPCMember>>(CmdDialNumber,
                ConvertToNumber,
                a_execute: async (c, cd) =>
                {
                    // No member means a plain dial, for example from a number field: the call is
                    // created unpublished, and no CallAutoPublish flag is set because no
                    // a_autoPublish value is passed.
                    if (c.Item2 == null)
                    {
                        // A copy of the caller's command data, so the values added here do not
                        // leak into the original data.
                        var dataPrePublish = CreateDataForAutoPublish(cd);
                        // The "CallPrePublish" callback runs when the telephony layer reports the
                        // new call, before the call is published, which lets the XPCall be tagged
                        // first.
                        dataPrePublish.CommandData.SetValue("CallPrePublish",
                            (Action<IATTCall, int>)((call, idx) => Component.CreateCall(call, (Action<XPCall>)
                                (x =>
                                {
                                    // Kept unpublished so that no conversation is created for it
                                    // here; the member path below publishes instead.
                                    x.IsPublished = false;
                                    x.DialedNumber = c.Item1;
                                }))));
                        // The returned task is awaited on the thread pool, and the member handling
                        // below is skipped.
                        await CmdDialNumber.Execute(ConvertToNumber(c), dataPrePublish).ContinueWithThreadPool(false);
                        return;
                    }
                    // Member path: automatic publishing is turned off, because the callback below
                    // publishes the call itself and attaches it to the member's conversation.
                    var data = CreateDataForAutoPublish(cd, false);
                    data.CommandData.SetValue("CallPrePublish",
                        (Action<IATTCall, int>)((call, idx) =>
                        {
                            // The new XPCall is marked published and remembers the dialed number
                            // before the conversation manager sees it.
                            var xCall = Component.CreateCall(call, (Action<XPCall>)
                                (x =>
                                {
                                    x.IsPublished = true;
                                    x.DialedNumber = c.Item1;
                                }));
                            // Adds the call as CTI media of the member, reusing or creating the
                            // conversation and passing on the original command data.
                            Component.Root.Main.ConversationManager.AddOrCreate(new XPCMedia<XPCall>(c.Item2, xCall), false, a_commandData: cd);
                        }));
                    // Before dialing, the member's conversation is prepared: a terminated one is
                    // detached so a fresh conversation can be built, and a live one gets its CTI
                    // session added or updated first.
                    if (c.Item2.Conversation != null)
                    {
                        if (c.Item2.Conversation.State == XPCState.Terminated)
                        {
                            c.Item2.DetachConversation(true, true);
                        }
                        else
                        {
                            await c.Item2.Conversation.AutoAddOrUpdateSession(XPCMediaType.CTI).ContinueWithThreadPool(false);
                        }
                    }
                    // Marks the member as the one the user explicitly picked for this dial.
                    c.Item2.SetFlags(XPCMemberFlags.InitialContactSelection, true);
                    // Only a Task<IATTCall> result is awaited; any other result from the device
                    // command returns at once without cleanup handling.
                    Task<IATTCall> task = CmdDialNumber.Execute(ConvertToNumber(c), data) as Task<IATTCall>;
                    if (task != null)
                    {
                        try
                        {
                            await task.ContinueWithThreadPool(false);
                        }
                        catch
                        {
                            // If dialing fails after the member was prepared, the CTI media the
                            // callback may have attached is removed so the member does not keep a
                            // dead call, and the exception goes on to the caller.
                            c.Item2.RemoveMedia(XPCMediaType.CTI);
                            // Pass exception to caller
                            throw;
                        }
                    }
                }, a_commandText: (c, cd) =>
                    {
                        // An empty converted number shows the "no numbers" text instead of a
                        // formatted number.
                        if (ConvertToNumber(c).IsEmpty) return ResX.Ids_Dial_NoNumbersObj;
                        // Shows the number in contact card format, adjusted to the active device.
                        return c.Item1.ChangeDisplayFormat(XPCallNumberDisplayFormat.ContactCard, false, default(XPCallNumberDisplayFormat)).FormatWithActiveDevice(Component);
                    },
                    a_toolTipText: (c, cd) =>
                    {
                        // For an empty number the tooltip comes from the device command, so
                        // CmdNoDevice and real devices can explain why dialing is unavailable.
                        var n = ConvertToNumber(c);
                        if (n.IsEmpty)
                            return CmdDialNumber.GetToolTipText(n, cd);
                        return ResX.Ids_Cmd_DialTTObj(n.DisplayNumber);
                    },
                    a_isVisible: (c, cd) =>
                    {
                        // A null context is hidden unless the toolbar asked for a
                        // OneTimeObservable command, where the context is supplied later.
                        if (c == null && (cd.CommandMode & ATCommandMode.OneTimeObservable) == 0)
                            return false;
                        var res = CmdDialNumber.IsVisible(ConvertToNumber(c), cd);
                        // In a conversation toolbar (the "xpconversation" flag set by the member
                        // overload) dialing is shown only while the member has no active speech
                        // media, so a member already on a call does not get a second dial button.
                        if (cd.GetToolbarData<bool>("xpconversation", false) && c.Item2 != null)
                            res &= (c.Item2.MediaStatusSpeech.Item1 == XPCMediaStatus.Disabled);
                        return res;
                    });

            // Always enabled and visible with empty text; AddCommand(XPCToast) adds it only for
            // CTI media.
            CmdDropDownToast = new ATCommand(ATCommandId.DropDownToast, a_execute: (cd) => null, a_canExecute: (cd) => true, a_isVisible: (cd) => true, a_staticFeatures: ATCommand.Feature.All, a_commandText: (cd) => string.Empty);

            // Hidden while the agent state is AGENTSTATE_UNKNOWN; order 1000 sorts it after
            // commands with lower order values.
            CmdDropDownAgent = new ATCommand(ATCommandId.DropDownAgent, a_execute: (cd) => null, a_canExecute: (cd) => true, a_isVisible: (cd) => Component.AgentState != enumAgentStates.AGENTSTATE_UNKNOWN, a_commandText: (cd) => ResX.Ids_Agent_DropDownCommandObj, a_staticFeatures: ATCommand.Feature.All, a_order: (cd) => 1000);


            // Enabled only while FindTeamPickupCall finds a call, and execute repeats that lookup,
            // so a call that went away in between raises an XPException instead of sending a
            // pickup request.
            CmdTeamCallPickup = new ATCommand<XPContact>(ATCommandId.TeamCallPickup,
                a_execute: (c, cd) =>
                {
                    var presencePickupCall = FindTeamPickupCall(c);
                    // The pickup request names the virtual line, the line and the call using the
                    // GUIDs from the presence entry.
                    if (presencePickupCall != null)
                        return Component.SimpleClient.Interface.TeamPickupCallAsync(null, null,
                            presencePickupCall.VirtualLineGuid, presencePickupCall.LineGuid, presencePickupCall.CallGuid);
                    throw new XPException(ResX.Ids_Cmd_TeamCallPickupFailed);
                },
                a_commandText: (c, cd) => ResX.Ids_Cmd_TeamCallPickupObj,
                a_canExecute: (c, cd) => FindTeamPickupCall(c) != null,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_TeamCallPickupTTObj,
                a_staticFeatures: ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);

            // The fourth argument is the inverse of the "ReturnBool" command data, which defaults
            // to false, so by default the argument is true.
            CmdSetupConference = new ATCommand<XPConversation>(ATCommandId.SetupConference,
                a_execute: (c, cd) => Component.SetupConferenceAsync(c, true, false, !cd.GetCommandData<bool>("ReturnBool", false), false),
                a_canExecute: (c, cd) => Component.GetConferenceDevice(true) != null,
                a_isVisible: (c, cd) => Component.IsOnline && c != null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_SetupConferenceObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_SetupConferenceTTObj,
                a_staticFeatures: ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);

            // With a meeting component that reports TestConferenceLib, a conversation meeting with
            // audio and video is created; in every other case the hidden web meeting command is
            // created for the conversation's contacts and run, and the result is null if that
            // command cannot be created.
            CmdSetupMeeting = new ATCommand<XPConversation>(ATCommandId.SetupMeeting,
                a_execute: (c, cd) =>
                {
                    var xpMeetingComponent = Component.Root.GetComponent<XPComponentMeeting>();
                    if (xpMeetingComponent != null)
                        if (Component.Root.GetComponent<XPComponentMeeting>()?.TestConferenceLib ?? false)
                        {
                            return xpMeetingComponent.CreateMeetingAsync(c, !cd.GetCommandData<bool>("ReturnBool", false), ATCMeetingMediaType.AudioVideo);
                        }
                    return Component.Root.Main.CommandManager.CreateCommand(ATCommandId.CreateWebMeetingHidden, c.GetContactsForMeeting(Component.Root),
                        XPCommandToolbarId.WebMeetingDropDownHidden)
                            ?.ExecuteAsync(true);
                },
                a_canExecute: (c, cd) => Component.GetConferenceDevice(true) != null,
                a_isVisible: (c, cd) => Component.IsOnline && c != null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_SetupMeetingObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_SetupMeetingTTObj,
                a_staticFeatures: ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);

            // Same two routes as CmdSetupMeeting, but starting from nothing: on the conference
            // library route a new self conversation is created first and the meeting is opened
            // with all media types.
            CmdConversationMeetingNew = new ATCommand(ATCommandId.ConversationMeetingNew,
                a_execute: (cd) =>
                {
                    var xpMeetingComponent = Component.Root.GetComponent<XPComponentMeeting>();
                    if (xpMeetingComponent != null)
                        if (Component.Root.GetComponent<XPComponentMeeting>()?.TestConferenceLib ?? false)
                        {
                            // The reason comes from the command data first, then from the toolbar
                            // data, and then falls back to XPCReason.Unknown.
                            var reason = cd.GetCommandData<XPCReason>("ConversationReason", cd.GetToolbarData<XPCReason>("ConversationReason", XPCReason.Unknown, false, true));
                            // A reason that resolves to zero becomes an empty conference meeting,
                            // so the created conversation is always marked as a meeting.
                            if (reason == 0) reason = XPCReason.Empty | XPCReason.Conference | XPCReason.Meeting;
                            var conversation = Component.Root.Main.ConversationManager.CreateSelf(reason, null, null, cd);
                            return xpMeetingComponent.CreateMeetingAsync(conversation, true, ATCMeetingMediaType.All);
                        }
                    // Fallback to the hidden web meeting command with no contacts.
                    return Component.Root.Main.CommandManager.CreateCommand<IEnumerable<XPContact>>(ATCommandId.CreateWebMeetingHidden, null,
                        XPCommandToolbarId.WebMeetingDropDownHidden)
                            ?.ExecuteAsync(true);
                },
                a_canExecute: (cd) => Component.GetConferenceDevice(true) != null,
                a_isVisible: (cd) => Component.IsOnline && (Component.Root?.GetComponent<XPComponentConfiguration>()
                                            ?.CollaborationTemplate?.MeetingEnabled ?? false),
                a_commandText: (cd) => ResX.Ids_Cmd_ConversationMeetingNewObj,
                a_toolTipText: (cd) => ResX.Ids_Cmd_ConversationMeetingNewTTObj,
                a_staticFeatures: ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);

            // Variant for a contact set, normally forwarded from a group: the conversation is
            // created from the contacts instead of as a self conversation.
            CmdConversationMeetingNewFromContacts = new ATCommand<IEnumerable<XPContact>>(ATCommandId.ConversationMeetingNew,
                a_execute: (c, cd) =>
                {
                    var xpMeetingComponent = Component.Root.GetComponent<XPComponentMeeting>();
                    if (xpMeetingComponent != null)
                        if (Component.Root.GetComponent<XPComponentMeeting>()?.TestConferenceLib ?? false)
                        {
                            var reason = cd.GetCommandData<XPCReason>("ConversationReason", cd.GetToolbarData<XPCReason>("ConversationReason", XPCReason.Unknown, false, true));
                            // Unlike the empty-context variant, the default reason here does not
                            // include XPCReason.Empty, since the conversation starts with members.
                            if (reason == 0) reason = XPCReason.Conference | XPCReason.Meeting;
                            var conversation = Component.Root.Main.ConversationManager.Create(c, reason, a_commandData: cd);
                            return xpMeetingComponent.CreateMeetingAsync(conversation, true, ATCMeetingMediaType.All);
                        }
                    // Fallback hands the same contacts to the hidden web meeting command.
                    return Component.Root.Main.CommandManager.CreateCommand(ATCommandId.CreateWebMeetingHidden, c,
                        XPCommandToolbarId.WebMeetingDropDownHidden)
                            ?.ExecuteAsync(true);
                },
                a_canExecute: (c, cd) => Component.GetConferenceDevice(true) != null,
                a_isVisible: (c, cd) => Component.IsOnline && (Component.Root?.GetComponent<XPComponentConfiguration>()
                    ?.CollaborationTemplate?.MeetingEnabled ?? false),
                a_commandText: (c, cd) => ResX.Ids_Cmd_ConversationMeetingNewObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_ConversationMeetingNewTTObj,
                a_staticFeatures: ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);

            // Built with the DropDownConversationMediaControl id and added by the private
            // AddCommand for that id; visibility follows the primary call's CanPhoneHandover, and
            // any missing link hides it.
            CmdDropDownCallControl = new ATCommand<XPConversation>(ATCommandId.DropDownConversationMediaControl, a_execute: (c, cd) => null, a_canExecute: (c, cd) => true,
                a_isVisible: (c, cd) => c.PrimaryMember?.FindMediaSource<XPCall>()?.BaseCall?.CanPhoneHandover ?? false,
                a_staticFeatures: ATCommand.Feature.CommandText | ATCommand.Feature.CanExecute | ATCommand.Feature.Icon, a_commandText: (c, cd) => string.Empty,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_DropDownCallControlTTObj);

            // drop down
            CmdDropDownAgentListItem = new ATCommand<Tuple<ATCallCenterUser, ATCallCenterQueue>>(ATCommandId.CallCenterAgentListItemDropDown, a_execute: (c, cd) => null, a_canExecute: (c, cd) => true, a_isVisible: (c, cd) => true,
                a_commandText: (c, cd) => ResX.Ids_ContactList_MoreDropDownCmdTextObj, a_toolTipText: (c, cd) => ResX.Ids_ContactList_MoreDropDownTooltipTextObj, a_staticFeatures: ATCommand.Feature.All);
            // Same shape as the agent list item drop-down, under the supervisor list id.
            CmdDropDownSupervisorListItem = new ATCommand<Tuple<ATCallCenterUser, ATCallCenterQueue>>(ATCommandId.CallCenterSupervisorListItemDropDown, a_execute: (c, cd) => null, a_canExecute: (c, cd) => true, a_isVisible: (c, cd) => true,
                a_commandText: (c, cd) => ResX.Ids_ContactList_MoreDropDownCmdTextObj, a_toolTipText: (c, cd) => ResX.Ids_ContactList_MoreDropDownTooltipTextObj, a_staticFeatures: ATCommand.Feature.All);
            // Visible only when the primary member's call exposes a Drop command that can execute;
            // the DropDownDrop case also observes that Drop command's IsEnabled so the menu
            // follows it.
            CmdDropDownDrop = new ATCommand<XPConversation>(ATCommandId.DropDownDrop, a_execute: (c, cd) => null, a_canExecute: (c, cd) => true,
                a_isVisible: (c, cd) => c.PrimaryMember?.FindMediaSource<XPCall>()?.BaseCall?.FindCommand(ATCommandId.Drop)?.CanExecute(null, cd) == true,
                a_staticFeatures: ATCommand.Feature.CommandText | ATCommand.Feature.CanExecute | ATCommand.Feature.Icon, a_commandText: (c, cd) => string.Empty, a_toolTipText: (c, cd) => string.Empty);
        }

        /// <summary>
        /// Looks up m_providerCommands by the exact context type and returns the shared list
        /// itself; an unknown type, including a subtype of a listed type, gets null.
        /// </summary>
        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType)
        {
            List<ATCommandId> result;
            if (m_providerCommands.TryGetValue(a_contextType, out result))
                return result;
            return null;
        }

        #region AddCommand(ATCommandId)
        /// <summary>
        /// Commands without a context: meeting creation, the agent drop-down and the agent state
        /// commands.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPEmptyContext a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                case ATCommandId.ConversationMeetingNew:
                    // Always passes XPEmptyContext.Instance, whatever a_context holds.
                    a_toolbar.AddCommand(CmdConversationMeetingNew, XPEmptyContext.Instance);
                    break;
                case ATCommandId.DropDownAgent:
                    a_toolbar.AddDropDownCommand(CmdDropDownAgent, XPCommandToolbarId.DropDownAgent, a_context);
                    break;
                case ATCommandId.DropDownPresence:
                case ATCommandId.AgentLogin:
                case ATCommandId.AgentLogoff:
                case ATCommandId.AgentReady:
                case ATCommandId.AgentNotReady:
                case ATCommandId.AgentWorkingAfterCall:
                    {
                        // With the CTI agent provider, no call center service is used and the
                        // commands come from Component.Agent; for any other provider they come
                        // from the call center's self agent.
                        var dataProvider = Component.AgentProvider == XPAgentProvider.CTI ? (ATCallCenterClientService)null : Component.CallCenter;
                        ATCommand model;
                        if (dataProvider != null)
                        {
                            // A missing self agent or command leaves the toolbar unchanged.
                            model = dataProvider.FindSelfAgent()?.User.FindCommand(a_commandId);
                            if (model != null)
                            {
                                a_toolbar.AddCommand(model, XPEmptyContext.Instance);
                                // Registers an observer named "SelfAgent" on AgentProvider, so a
                                // change of provider reaches this toolbar even though the command
                                // came from the call center.
                                a_toolbar.AddAnyObserver(observer =>
                                {
                                    observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.AgentProviderProperty, ATPropertyObserver.EmptyHandler);
                                }, "SelfAgent");
                            }
                            // Leaves the switch even when no command was found, so a call center
                            // provider never falls back to the CTI agent.
                            break;
                        }
                        else
                        {
                            // CTI route: the command comes from the telephony component's agent
                            // object.
                            var cti = Component.Agent;
                            if (cti != null)
                            {
                                model = cti.FindCommand(a_commandId);
                                if (model != null)
                                {
                                    if (a_commandId == ATCommandId.DropDownPresence)
                                    {
                                        // Presence is added without a context in OneTimeObservable
                                        // mode with a Tuple<string, string> context type; the data
                                        // callback sets nothing.
                                        a_toolbar.AddCommand<Tuple<string, string>>(model, null, ATCommandMode.OneTimeObservable, (t, cd) => { });
                                    }
                                    else
                                    {
                                        a_toolbar.AddCommand(model, XPEmptyContext.Instance);
                                    }

                                }
                            }
                        }
                    }
                    break;
            }
        }
        #endregion AddCommand(ATCommandId)

        #region AddCommand(XPCallNumber)
        /// <summary>
        /// Adds the commands for the specified number context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The number context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        public void AddCommand(ATCommandId a_commandId, XPCallNumber a_context, IXPCommandToolbar a_toolbar)
        {
            // Only the two plain dial ids are handled, and null or empty numbers are ignored,
            // which also drops the null that the IEnumerable<XPCallNumber> Dial case passes when
            // no CTI number exists.
            if (a_commandId == ATCommandId.Dial || a_commandId == ATCommandId.DialCTIDefault)
            {
                if (!XPCallNumber.IsNullOrEmpty(a_context))
                {
                    // A contact stored under "xpcontact" in the toolbar data is wrapped in a fresh
                    // member, so dialing from the number attaches the call to that contact;
                    // without it the member is null and CmdXPDial dials plainly.
                    XPContact a_attachedContact = a_toolbar.ToolbarData.GetValue<XPContact>("xpcontact");
                    XPCMember a_cmember = null;
                    if (a_attachedContact != null)
                    {
                        a_cmember = new XPCMember(a_attachedContact, null, null);
                    }
                    a_toolbar.AddCommand(CmdXPDial, new Tuple<XPCallNumber, XPCMember>(a_context, a_cmember));
                }
            }
        }
        #endregion AddCommand(XPCallNumber)

        #region AddCommand(XPContact)
        /// <summary>
        /// Adds the commands for the specified contact context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The contact context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        public void AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            // The contact's numbers are read lazily and only if CallNumbers is an
            // IReadOnlyList<XPCallNumber>; any other collection type or a null contact gives an
            // empty list.
            var dd = new Lazy<IReadOnlyList<XPCallNumber>>(() => a_context?.CallNumbers as IReadOnlyList<XPCallNumber> ?? new List<XPCallNumber>());
            // In contact list rows, dialing gives way to team pickup: while the pickup command is
            // visible, neither Dial nor DropDownDial is added.
            if (a_toolbar.ToolbarId == XPCommandToolbarId.ContactListItem
                && (a_commandId == ATCommandId.DropDownDial || a_commandId == ATCommandId.Dial)
                && CmdTeamCallPickup.IsVisible(a_context, null))
                return;

            // use existing attached member otherwise create a new member
            if (!a_toolbar.ToolbarData.GetValue("xpcmember", out XPCMember member))
                a_toolbar.ToolbarData.SetValue("xpcmember", member = new XPCMember(a_context, null, null));
            // A remembered member whose conversation already ended is replaced by a fresh member
            // and stored again, so new calls do not go into a finished conversation.
            if (member.Conversation != null && member.Conversation.State == XPCState.Terminated)
            {
                member = new XPCMember(a_context, null, null);
                a_toolbar.ToolbarData.SetValue("xpcmember", member);
            }

            switch (a_commandId)
            {
                case ATCommandId.DropDownDial:
                    // The dial drop-down appears only if the contact has at least one CTI number.
                    if (dd.Value.Any(n => n.IsCTI))
                    {
                        // A member with a conversation gets the conversation's own version of the
                        // drop-down, built from CmdDropDownDial.
                        var cmd = member.Conversation != null ? member.Conversation.GetCmdDropDownDial(CmdDropDownDial) : CmdDropDownDial;
                        a_toolbar.AddDropDownCommand(cmd, XPCommandToolbarId.DropDownDial, a_context);
                    }
                    break;
                case ATCommandId.DialCommandSelector:
                    // Builds the full number list with separators for this member; see
                    // AddDialCommands.
                    AddDialCommands(dd.Value, a_toolbar, member);
                    break;
                case ATCommandId.TeamCallPickup:
                    // No pickup for the user's own contact, which matches FindTeamPickupCall
                    // returning null for self.
                    if (!a_context.IsSelf)
                    {
                        var xcmd = a_toolbar.AddCommand(CmdTeamCallPickup, a_context);
                        // The context observers on PresencePickupCalls and IsSelf let the
                        // command's state follow presence updates.
                        xcmd.AddContextObserver<XPContact>(XPContact.PresencePickupCallsProperty, XPContact.IsSelfProperty);
                        // A second observer on the command's IsVisible, so the toolbar notices
                        // when pickup appears or disappears; the contact list row hides Dial while
                        // pickup is visible.
                        a_toolbar.AddAnyObserver(observer => { observer.RegisterHandler<XPCommand>(XPCommand.IsVisibleProperty, ATPropertyObserver.EmptyHandler); observer.AddSource(xcmd); });
                    }
                    break;
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability:
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective:
                    // Only for contacts that stand for a call center queue and carry an
                    // ATCallCenterQueue; the command belongs to the user's own entry in that
                    // queue.
                    if (a_context.IsCallCenterQueue() && a_context.CallCenterInfo?.Queue is ATCallCenterQueue qu)
                    {
                        var user = qu.FindSelfUser();
                        var model = user?.FindCommand(a_commandId);
                        if (model != null)
                        {
                            // The context is a one-user list plus the queue, matching the context
                            // shape of the Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>
                            // overload, and the command data is marked with "HotlineContext" set
                            // to true.
                            a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)new List<ATCallCenterUser> { user }, qu),
                                                    null, (x, cd) => cd.SetValue("HotlineContext", true)); 
                        }
                    }
                    break;
                default:
                    {
                        Func<XPCallNumber, bool> predicate;
                        // Any other id is tried as a typed dial id, such as DialMobile, through
                        // m_dialCommandToNumber; unknown ids add nothing.
                        if (m_dialCommandToNumber.TryGetValue(a_commandId, out predicate))
                        {
                            // Takes the first number that matches the type, so with two mobile
                            // numbers only the first gets DialMobile.
                            var number = dd.Value.FirstOrDefault(predicate);
                            if (number != null)
                            {
                                // Plain Dial shows the DialCTIDefault icon; typed dials keep their
                                // own id as the icon.
                                var icon = a_commandId == ATCommandId.Dial ? ATCommandId.DialCTIDefault : a_commandId;
                                // As with the drop-down, a member with a conversation gets the
                                // conversation's variant of the dial command.
                                var cmd = member.Conversation != null ? member.Conversation.GetCmdXPDial(CmdXPDial) : CmdXPDial;
                                a_toolbar.AddCommand(cmd, new Tuple<XPCallNumber, XPCMember>(number, member), a_id: icon);
                            }
                        }
                    }
                    break;
            }
        }
        #endregion AddCommand(XPContact)

        #region AddCommand(XPConversation)
        /// <summary>
        /// Adds the commands for the specified conversation context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The conversation context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        public void AddCommand(ATCommandId a_commandId, XPConversation a_context, IXPCommandToolbar a_toolbar)
        {
            // Initializes the toolbar for the conversation, then offers every id first to the
            // primary member with fromConversation true; the switch below adds only the commands
            // that take the conversation itself as context.
            if (a_context == null) return;

            a_context.InitToolbar(a_toolbar);
            // dialing commands
            AddCommand(a_commandId, a_context.PrimaryMember, a_toolbar, true, null);

            // other commands
            switch (a_commandId)
            {
                case ATCommandId.SetupConference:
                    {
                        // The conference button for the whole conversation is left out of the
                        // transfer/conference drop-down, where the member overload adds its own
                        // SetupConference entry instead.
                        if (Component.ConfigTemplate.ConferencingEnabled 
                            && a_toolbar.ToolbarId != XPCommandToolbarId.DropDownSetupTransferOrConference)
                        {
                            // Button to push conference, runs with XPConversation instead of XPCMember 
                            // If there is a toolbar, that is not the conference dropdown, create Button with XPConversation as context
                            a_toolbar.AddCommand(a_context.GetCmdSetupConference(CmdSetupConference), a_context, ATCommandMode.ActionTargetCmd);
                        }
                    }
                    break;
                case ATCommandId.SetupMeeting:
                    {
                        // Button to create new meeting, runs with XPConversation instead of XPCMember, same as conference
                        a_toolbar.AddCommand(a_context.GetCmdSetupMeeting(CmdSetupMeeting), a_context, ATCommandMode.ActionTargetCmd);
                    }
                    break;
                case ATCommandId.xpCmd_NewCall:
                    {
                        // there must be no direct call
                        if (a_context.ConferenceRoom == null)
                        {
                            // New calls are offered only in a conference conversation without a
                            // conference room, and only when the primary member holds a call whose
                            // line offers xpCmd_NewCall as ATCommand<ATTCallNumber>.
                            if (a_context.IsConference)
                            {
                                // there must be conference (room owner) media attached to the member
                                var m = a_context.PrimaryMember;
                                if (m != null)
                                {
                                    var call = m.FindMediaSource<XPCall>();
                                    if (call != null)
                                    {
                                        var cmd = call.BaseCall.FindCommand(a_commandId) as ATCommand<ATTCallNumber>;
                                        if (cmd != null)
                                        {
                                            // The wrapper creates a new conversation
                                            // (a_createNewConversation true), gets its native
                                            // command through "native" in the command data, and
                                            // observes media flags and the conference room so it
                                            // updates when either changes.
                                            a_toolbar.AddCommand<Tuple<XPCallNumber, XPContact>>(CreateNewCallCommand(cmd, true), null,
                                                ATCommandMode.OneTimeObservable,
                                                (c, cd) => cd.SetValue("native", cmd), a_strongReference: true)
                                                .AddContextObserver(a_context, XPConversation.MediaFlagsProperty, XPConversation.ConferenceRoomProperty);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }
        #endregion AddCommand(XPConversation)

        #region AddCommand(Tuple<XPConversation, XPCallNumber)
        /// <summary>
        /// Adds the commands for the specified conversation context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The conversation context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        public void AddCommand(ATCommandId a_commandId, Tuple<XPConversation, XPCallNumber> a_context, IXPCommandToolbar a_toolbar)
        {
            // Same as the conversation overload, except that the target number goes on to the
            // Redirect and BlindTransfer cases so they bind to it directly.
            if (a_context == null || a_context.Item1 == null) return;

            a_context.Item1.InitToolbar(a_toolbar);
            AddCommand(a_commandId, a_context.Item1.PrimaryMember, a_toolbar, true, a_context.Item2);
        }
        #endregion AddCommand(Tuple<XPConversation, XPCallNumber)

        #region AddCommand(Tuple<XPCMember, XPCallNumber)
        /// <summary>
        /// Adds the commands for the specified member context with target number (redirect commands).
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The context.</param>
        /// <param name="a_toolbar">The toolbar.</param>
        public void AddCommand(ATCommandId a_commandId, Tuple<XPCMember, XPCallNumber> a_context, IXPCommandToolbar a_toolbar)
        {
            // Member with target number, used for redirect and transfer from a member toolbar; it
            // routes with fromConversation false.
            if (a_context == null || a_context.Item1 == null) return;

            AddCommand(a_commandId, a_context.Item1, a_toolbar, false, a_context.Item2);
        }
        #endregion AddCommand(Tuple<XPCMember, XPCallNumber)

        #region AddCommand(XPCMember)
        /// <summary>
        /// Adds the commands for the specified member context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The member context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        public void AddCommand(ATCommandId a_commandId, XPCMember a_context, IXPCommandToolbar a_toolbar)
        {
            // Plain member context; the private overload only acts on ConversationMember toolbars
            // for this route.
            AddCommand(a_commandId, a_context, a_toolbar, false, null);
        }
        #endregion AddCommand(XPCMember)

        #region AddCommand(context=XPMember; fromConversation)
        /// <summary>
        /// Adds the commands for the specified member context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The member context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        /// <param name="a_fromConversation">if set to <c>true</c> the commands are added from the conversation toolbar; otherwise; false.</param>
        /// <param name="a_targetNumber">The target number of redirect and transfer commands.</param>
        private void AddCommand(ATCommandId a_commandId, XPCMember a_context, IXPCommandToolbar a_toolbar, bool a_fromConversation, XPCallNumber a_targetNumber)
        {
            // The shared worker for every member based command. fromConversation and the toolbar
            // id decide which toolbars may use this path, so a command is not offered through both
            // the conversation and the member route.
            if (a_context == null) return;
            if (a_fromConversation)
            {
                // Conversation routes stop on ConversationMember toolbars, which are served by the
                // member overloads instead.
                if (a_toolbar.IsToolbarId(XPCommandToolbarId.ConversationMember, true))
                    return;
            }
            else
            {
                // Member routes are used only on ConversationMember toolbars.
                if (!a_toolbar.IsToolbarId(XPCommandToolbarId.ConversationMember, true))
                    return;
            }

            // Every case below works on this call; for all ids except Answer, a call with a
            // primary AgentOND partner is replaced by that partner, so hold, drop and transfer act
            // on the agent side call.
            XPCall call = a_context.FindMediaSource<XPCall>();
            if (call != null)
            {
                if (a_commandId != ATCommandId.Answer)
                    if (call.AgentONDCall?.Item2.HasFlag(XPCall.XPAgendONDCallFlags.Primary) == true)
                        call = call.AgentONDCall?.Item1 ?? call;
            }
            // FMC conference media and the conversation's conference room decide which source
            // provides the command.
            var fmc = a_context.FindMediaSource<ATTConferenceMember>();
            var confRoom = a_context.Conversation.ConferenceRoom;
            // Lazy, so the line is checked only for Consultation; it is false outside conversation
            // toolbars and inside the transfer/conference drop-down, which keeps that drop-down
            // from nesting itself.
            var hasCTI = new Lazy<bool>(() =>
            {
                if (!a_fromConversation || a_toolbar.ToolbarId == XPCommandToolbarId.DropDownSetupTransferOrConference)
                    return false;
                return call?.Execute(c => c.Line.IsCTILine(), false) ?? false;
            });
            // The user's own numbers from configuration, used to find mobile, home office or
            // voicemail targets for redirects.
            var numbers = new Lazy<IReadOnlyList<XPCallNumber>>(() => Component.Root.GetComponent<XPComponentConfiguration>()?.Self.CallNumbers as IReadOnlyList<XPCallNumber> ?? new List<XPCallNumber>());

            switch (a_commandId)
            {
                case ATCommandId.DropDownSignalling:
                    // Only while the call is still signalling: the call's DropSignalling command
                    // becomes the anchor of a drop-down, with "DataOverrideCommandText" set and
                    // the DropDownSignalling id.
                    if (call != null && call.State == enumCallStates.CS_SIGNALLING)
                    {
                        var cmd = call.BaseCall.FindCommand(ATCommandId.DropSignalling);
                        if (cmd != null)
                            a_toolbar.AddDropDownCommand(cmd, XPCommandToolbarId.DropDownSignalling, a_context.Conversation,
                                (c, cd) => cd.SetValue("DataOverrideCommandText", "DropDownSignalling"), null, ATCommandId.DropDownSignalling);
                    }
                    break;
                case ATCommandId.Hold:
                    // True unless the member is self and the route is not from a conversation, so
                    // the user's own member row gets no hold button.
                    if ((a_context.IsSelf && !a_fromConversation) == false)
                    {
                        // Hold a call
                        if (call != null)
                        {
                            // Hold of the call is preferred over FMC hold.
                            var cmd = call.BaseCall.FindCommand(a_commandId);
                            if (cmd != null)
                            {
                                var model = a_toolbar.AddCommand(cmd, XPEmptyContext.Instance);
                                // Inside the drop-down next to drop, the icon is switched to the
                                // drop-down's icon.
                                if (a_toolbar?.ToolbarId == XPCommandToolbarId.DropDownDrop)
                                    model.ChangeIconId(ATCommandId.DropDownDrop);
                                // Leaves the switch, so FMC hold is added only when no call hold
                                // command was found.
                                break;
                            }
                        }
                        // No call command: hold the FMC conference membership instead, if that
                        // media exists.
                        if (fmc != null)
                        {
                            // Hold FMC conference
                            var cmd = fmc.FindCommand(a_commandId);
                            if (cmd != null)
                                a_toolbar.AddCommand<XPEmptyContext>(cmd, null);
                        }
                    }
                    break;
                case ATCommandId.DropDownDrop:
                    if ((a_context.IsSelf && !a_fromConversation) == false)
                    {
                        if (call != null)
                        {
                            // Unlike Hold, both the call drop-down and the FMC command may be
                            // added for the same member.
                            var xcmd = a_toolbar.AddDropDownCommand(CmdDropDownDrop, XPCommandToolbarId.DropDownDrop, a_context.Conversation, (c, cd) => cd.SetValue("ConsultationPickup", false));
                            // The drop-down's visibility depends on the call's Drop command, so
                            // its IsEnabled is observed through a view model the observer holds
                            // strongly.
                            var cmdDrop = call.BaseCall.FindCommand(ATCommandId.Drop);
                            if (cmdDrop != null)
                                xcmd.AddAnyObserver(observer =>
                                {
                                    observer.RegisterHandler<ATCommandVM>(ATCommandVM.IsEnabledProperty, ATPropertyObserver.EmptyHandler);
                                    // The view model is built around cmdDrop with the drop-down's
                                    // command as its context provider, and only the IsEnabled
                                    // function is evaluated.
                                    observer.AddSource(new ATCommandVM(cmdDrop, () => xcmd, null, ATCommandVM.Function.IsEnabled), ATPropertyObserver.SourceReference.Strong);
                                });
                        }
                        if (fmc != null)
                        {
                            var cmd = fmc.FindCommand(a_commandId);
                            if (cmd != null)
                                a_toolbar.AddCommand<XPEmptyContext>(cmd, null);
                        }
                    }
                    break;
                case ATCommandId.xpCmd_Line_AllowCall:
                    // Available only for plain call media, not while the member is in an FMC
                    // conference.
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                        {
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance, ATCommandMode.ActionTargetCmd);
                        }
                    }
                    break;
                case ATCommandId.DropSignalling:
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                        {
                            // On an FMC line with an assisted call, the command keeps its behavior
                            // but gets the assisted texts; the new wrapper is added with a strong
                            // reference, while the call's own command is not.
                            var isXun = false;
                            if (call.BaseCall.Line.IsFmcLine() && call.IsAssisted)
                            {
                                cmd = new ATCommand(cmd, null,
                                    a_commandText: cd => ResX.Ids_Cmd_DropSignallingAssistedObj,
                                    a_toolTipText: cd => ResX.Ids_Cmd_DropSignallingAssistedTTObj);
                                isXun = true;
                            }
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance, ATCommandMode.ActionTargetCmd, a_strongReference: isXun);
                        }
                    }
                    break;
                case ATCommandId.Answer:
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                        {
                            var isXun = false;
                            // On an FMC line, answering stays disabled unless the softphone
                            // connection can take the incoming call; a missing connection also
                            // gives "not true" and therefore disables it.
                            if (call.BaseCall.Line.IsFmcLine()
                                && Component.Client.SoftphoneConnection?.CanAnswerIncomingSoftphoneCall(call.BaseCall) != true)
                            {
                                cmd = new ATCommand(cmd, null, a_canExecute: cd => false);
                                isXun = true;
                            }
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance, ATCommandMode.ActionTargetCmd, a_strongReference: isXun);
                        }
                    }
                    break;
                case ATCommandId.AnswerWithLocalSoftphone:
                    // Offered only in the case where plain Answer was disabled above: FMC line,
                    // active device is a softphone, and the current connection cannot answer.
                    if (call != null && fmc == null && call.BaseCall.Line.IsFmcLine() && Component.ActiveDevice.IsSoftphoneDevice()
                        && Component.Client.SoftphoneConnection?.CanAnswerIncomingSoftphoneCall(call.BaseCall) != true)
                    {
                        var answerCmd = call.BaseCall.FindCommand(ATCommandId.Answer);
                        if (answerCmd != null)
                        {
                            // Without a softphone connection the default type set is used, and the
                            // device search finds nothing when that set has no bits.
                            var localSoftphoneTypes = Component.Client.SoftphoneConnection?.ActiveLocalSoftphoneTypes ?? default(ATTFmcDeviceTypes);
                            // Picks the first device whose softphone type shares a bit with the
                            // local types; without one, nothing is added.
                            var localSoftphone = Component.Devices.FirstOrDefault(d => (d.GetSoftphoneType() & localSoftphoneTypes) != 0);
                            if (localSoftphone != null)
                            {
                                // Runs the call's Answer command under the
                                // AnswerWithLocalSoftphone id; the text carries the device name
                                // together with its line address, typed as Any, for display.
                                var answerWithSoftphone = new ATCommand(answerCmd, ATCommandId.AnswerWithLocalSoftphone,
                                    a_commandText: _ => new Tuple<object, XPCallNumber>(ResX.Ids_Cmd_AnswerWithLocalSoftphoneObj(localSoftphone.DisplayName), localSoftphone.LineAddress.ChangeType(XPCallNumberType.Any)),
                                    a_toolTipText: _ => ResX.Ids_Cmd_AnswerWithLocalSoftphoneTTObj(localSoftphone.DisplayName));
                                a_toolbar.AddCommand(answerWithSoftphone, XPEmptyContext.Instance, ATCommandMode.ActionTargetCmd, a_strongReference: true);
                            }
                        }
                    }
                    break;
                case ATCommandId.Unhold:
                    // Unhold does not check for FMC media, unlike Hold and Drop.
                    if (call != null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance);
                    }
                    break;
                case ATCommandId.xpCmd_FmcConference:
                    // FMC conference command, only when the member has FMC media.
                    if (fmc != null)
                    {
                        var cmd = fmc.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<XPEmptyContext>(cmd, null);
                    }
                    break;
                case ATCommandId.xpCmd_StartTeamConsultation:
                    // The command receives its context from the toolbar with a null IATTCall
                    // context.
                    if (call != null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<IATTCall>(cmd, null);
                    }
                    break;
                case ATCommandId.xpCmd_StartConsultationVoiceMail:
                case ATCommandId.xpCmd_StartConsultationVM_Transfer:
                    // Voicemail consultation and voicemail transfer are offered for plain calls
                    // only.
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<IATTCall>(cmd, null);
                    }
                    break;
                case ATCommandId.Drop:
                    // Drop runs with "ConsultationPickup" false in its command data, as does the
                    // drop-down above.
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                        {
                            var model = a_toolbar.AddCommand<IATTCall>(cmd, null, null, (c, cd) => cd.SetValue("ConsultationPickup", false));
                            if (a_toolbar?.ToolbarId == XPCommandToolbarId.DropDownDrop)
                                model.ChangeIconId(ATCommandId.DropDownDrop);
                        }
                    }
                    break;
                case ATCommandId.ConferenceMemberAdd:
                    // FMC route: when conversation caps include Flag_AddMemberToConferenceCti,
                    // nothing is added here, and the call route below is skipped too because of
                    // the else.
                    if (fmc != null)
                    {
                        if (Component.Root.Main.ConversationManager.Caps.HasFeature(ATCConversationCaps.FeatureFlags.Flag_AddMemberToConferenceCti))
                            break;
                        var cmd = fmc.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<ATTConferenceMember>(cmd, null, ATCommandMode.NewContextOnExecute);
                    }
                    else if (call != null)
                    {
                        // Without FMC media, the member is added through the call's own command;
                        // both routes use NewContextOnExecute.
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<IATTCall>(cmd, null, ATCommandMode.NewContextOnExecute);
                    }
                    break;
                case ATCommandId.BlindTransfer:
                    // Blind transfer wraps the call's command with XPCallNumber.Convert; without a
                    // target it is added in OneTimeObservable mode with a null context, otherwise
                    // it is bound to the target number.
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd == null)
                            break;
                        if (a_targetNumber == null)
                            a_toolbar.AddCommand<XPCallNumber>(
                                new ATCommand<XPCallNumber>(cmd, XPCallNumber.Convert),
                                null,
                                ATCommandMode.OneTimeObservable,
                                a_strongReference: true
                            );
                        else
                            a_toolbar.AddCommand(
                                new ATCommand<XPCallNumber>(cmd, XPCallNumber.Convert),
                                a_targetNumber,
                                a_strongReference: true
                            );
                    }
                    break;
                case ATCommandId.Redirect:
                    if (call != null && fmc == null)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd == null)
                            break;
                        // Redirect without a target shows the search text; with a target the bound
                        // command keeps the call command's own text.
                        if (a_targetNumber == null)
                            a_toolbar.AddCommand<XPCallNumber>(
                                new ATCommand<XPCallNumber>(cmd, XPCallNumber.Convert,
                                    a_commandText: (c, cd) => ResX.Ids_Cmd_RedirectSearchObj),
                                null,
                                ATCommandMode.OneTimeObservable,
                                a_strongReference: true
                            );
                        else
                            a_toolbar.AddCommand(
                                new ATCommand<XPCallNumber>(cmd, XPCallNumber.Convert),
                                a_targetNumber,
                                a_strongReference: true
                            );
                    }
                    break;
                case ATCommandId.RedirectMobile:
                case ATCommandId.RedirectHomeOffice:
                case ATCommandId.RedirectVoicemail:
                    // The three typed redirects all reuse the call's Redirect command and pick the
                    // first self number matching the type in m_redirectCommandToNumber; no such
                    // number means no entry.
                    if (call != null)
                    {
                        var cmd = call.BaseCall.FindCommand(ATCommandId.Redirect);
                        Func<XPCallNumber, bool> predicate;
                        if (cmd != null && m_redirectCommandToNumber.TryGetValue(a_commandId, out predicate))
                        {
                            var numberToUse = numbers.Value.FirstOrDefault(predicate);
                            if (numberToUse != null)
                            {
                                // The command text is a tuple of the label and the number, and the
                                // icon id comes from the number's type.
                                a_toolbar.AddCommand(
                                    new ATCommand<XPCallNumber>(cmd, XPCallNumber.Convert, a_commandId, a_commandText: (c, cd) => Tuple.Create((object)ResX.Ids_Cmd_RedirectNumberObj, c)),
                                    numberToUse,
                                    a_id: numberToUse.Type.ToRedirectCommand(),
                                    a_strongReference: true
                                );
                            }
                        }
                    }
                    break;
                case ATCommandId.RedirectAnyDevice:
                    {
                        // Redirect to any device needs all of these: a CTI device call with a
                        // Redirect command, an FMC line in service and on hook without the call
                        // control out-of-service flag, and an FMC feature that is on with a
                        // non-empty follow-me number.
                        if (call != null && call.Device.Type == XPDeviceType.CTI &&
                            call.BaseCall.FindCommand(ATCommandId.Redirect) is var cmdRedirect && cmdRedirect != null &&
                            Component.FmcLine is var fmcLine && fmcLine?.IsInService == true && 
                            fmcLine.State == enumLineStates.LS_ONHOOK && (fmcLine.Flags & enumLineStates.LSA_OUTOFSERVICE_CALLCONTROL) == 0 &&
                            fmcLine.GetFeatureFmc() is var fmcData && fmcData?.State == enumFeatureStates.FEATURESTATE_ON && !string.IsNullOrEmpty(fmcData.FollowMeFwdNr))
                        {
                            // The FMC device entry supplies only the display name; a missing entry
                            // leaves the name null.
                            var fmcDeviceEntry = Component.Client.FmcDeviceEntry(null);
                            // The number shown to the user is the FMC number, typed AnyDevice for
                            // display.
                            var fmcDeviceNumber = new XPCallNumber(fmcData.FmcNumber, XPCallNumberType.AnyDevice, XPCallNumberDisplayFormat.Device, fmcDeviceEntry?.DisplayName);
                            // The redirect target is FollowMeFwdNr, not the displayed FMC number.
                            a_toolbar.AddCommand(new ATCommand<ATTCallNumber>(cmdRedirect, a_commandId,
                                    a_commandText: (c, cd) => new Tuple<object, XPCallNumber>(ResX.Ids_Cmd_RedirectAnyDeviceObj, fmcDeviceNumber),
                                    a_toolTipText: (c, cd) => ResX.Ids_Cmd_RedirectAnyDeviceTTObj),
                                new ATTCallNumber(fmcData.FollowMeFwdNr),
                                a_strongReference: true);
                        }
                    }
                    break;
                case ATCommandId.Consultation:
                    if (call != null && fmc == null)
                    {
                        // Only a native command of type ATCommand<ATTCallNumber> can be wrapped;
                        // any other type stops here.
                        var cmd = call.BaseCall.FindCommand(a_commandId) as ATCommand<ATTCallNumber>;
                        if (cmd == null)
                            break;
                        // On a CTI line inside a conversation toolbar, consultation becomes the
                        // split button that opens the transfer/conference drop-down, and that
                        // drop-down asks this method again with hasCTI false.
                        if (hasCTI.Value)
                        {
                            a_toolbar.AddDropDownCommand(CreateDropDownSetupTransferOrConferenceCommand(cmd), XPCommandToolbarId.DropDownSetupTransferOrConference, a_context.Conversation, a_strongReference: true);
                            break;
                        }
                        // Runs before the consultation dials: a target number attached to the
                        // device and found to be a call center queue is rejected when the client
                        // template's "TeamDesk.DisableIncomingConsultation" setting is true (the
                        // default when the key is missing).
                        Action<XPCommand> checkConsultationTarget = x =>
                        {
                            // An empty target, an unexpected context type or a missing contacts
                            // component skips the check.
                            var target = x.CommandContext as Tuple<XPCallNumber, XPContact>;
                            var contacts = Component.Root.GetComponent<XPComponentContacts>();
                            if (contacts != null && !XPCallNumber.IsNullOrEmpty(target?.Item1))
                            {
                                var attachedNumber = Component.AttachNumberToDevice(target.Item1.CallNumber, null, false, false).Item2;
                                // Waits for the number type lookup on the calling thread before
                                // deciding.
                                if (contacts.SearchNumberTypeAsync(ATTCallNumber.ToUri(attachedNumber, attachedNumber.HasValidCnoService, true), CancellationToken.None).Result == XPCallNumberType.CallCenterQueue
                                    && (Component.Root.GetComponent<XPComponentConfiguration>()?.ClientTemplate.GetBool("TeamDesk.DisableIncomingConsultation", true) ?? false))
                                {
                                    // Marked as a user failure that provides an action or hint, so
                                    // the caller can show it as a hint instead of an error.
                                    throw new XPException(ResX.Ids_Ex_DisableHotlineConsultation, XPException.UXFeatureFlags.IsUserFail | XPException.UXFeatureFlags.ProvidesActionOrHint, (string)null);
                                }
                            }
                        };
                        // The native command travels in "native" and the check in
                        // "ActionOnBeforeExecute"; a_createNewConversation true starts a separate
                        // conversation for the consultation.
                        a_toolbar.AddCommand<Tuple<XPCallNumber, XPContact>>(CreateNewCallCommand(cmd, true), null,
                            ATCommandMode.OneTimeObservable,
                            (c, cd) =>
                            {
                                cd.SetValue("native", cmd);
                                cd.SetValue("ActionOnBeforeExecute", checkConsultationTarget);
                            },
                            a_strongReference: true);
                    }
                    break;
                case ATCommandId.SetupConference:
                    // Only inside the transfer/conference drop-down; elsewhere the conversation
                    // overload adds the whole-conversation conference button.
                    if (call != null && a_toolbar.ToolbarId == XPCommandToolbarId.DropDownSetupTransferOrConference)
                    {
                        var cmd = call.BaseCall.FindCommand(a_commandId) as ATCommand<ATTCallNumber>;
                        if (cmd != null)
                            a_toolbar.AddCommand<Tuple<XPCallNumber, XPContact>>(CreateNewCallCommand(cmd, true), null,
                                ATCommandMode.OneTimeObservable,
                                (c, cd) =>
                                {
                                    cd.SetValue("native", cmd);
                                    // Setting "CreateAsyncConfMasterCall" to false is repeated for
                                    // ConsultationConference below.
                                    cd.SetValue("CreateAsyncConfMasterCall", false);
                                },
                                a_strongReference: true);
                    }
                    break;
                case ATCommandId.ConsultationConference:
                    if (call != null)
                    {
                        // Joins a consultation into a conference, again with
                        // "CreateAsyncConfMasterCall" false.
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<IATTCall>(cmd, null, null, (c, cd) => cd.SetValue("CreateAsyncConfMasterCall", false));
                    }
                    break;
                case ATCommandId.ConferenceRoomLock:
                case ATCommandId.xpCmd_ConferenceRoomUnlock:
                case ATCommandId.xpCmd_ConferenceRoomEnd:
                    // Room commands come from the conference room, not from the call, so they
                    // exist even without call media.
                    if (confRoom != null)
                    {
                        var cmd = confRoom.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand(cmd, XPEmptyContext.Instance);
                    }
                    break;
                case ATCommandId.xpCmd_Line_Reset:
                    if (call != null)
                    {
                        // The reset command belongs to the call's line, not to the call.
                        var cmd = call.BaseCall.Line.FindCommand(ATCommandId.xpCmd_Line_Reset);
                        if (cmd != null)
                            a_toolbar.AddCommand<XPEmptyContext>(cmd, null);
                    }
                    break;
                case ATCommandId.DropDownCallControl:
                    if (call != null)
                    {
                        // Added with a null string context in ActionTargetCmd mode.
                        var cmd = call.BaseCall.FindCommand(a_commandId);
                        if (cmd != null)
                            a_toolbar.AddCommand<string>(cmd, null, ATCommandMode.ActionTargetCmd);
                    }
                    break;
                case ATCommandId.DropDownConversationMediaControl:
                    {
                        // Added even without a call, and the drop-down re-evaluates when the
                        // conversation's media flags change.
                        var xcmd = a_toolbar.AddDropDownCommand(CmdDropDownCallControl, XPCommandToolbarId.DropDownConversationMediaControl, a_context.Conversation);
                        xcmd.AddContextObserver<XPConversation>(XPConversation.MediaFlagsProperty);
                        if (call != null && fmc == null)
                        {
                            // With a plain call, the call's own DropDownCallControl visibility is
                            // observed through a strongly held view model.
                            var cmdCallControl = call.BaseCall.FindCommand(ATCommandId.DropDownCallControl);
                            if (cmdCallControl != null)
                                xcmd.AddAnyObserver(observer =>
                                {
                                    observer.RegisterHandler<ATCommandVM>(ATCommandVM.IsVisibleProperty, ATPropertyObserver.EmptyHandler);
                                    observer.AddSource(new ATCommandVM(cmdCallControl, (SynchronizationContext)null), ATPropertyObserver.SourceReference.Strong);
                                });
                        }
                    }
                    break;
                default:
                    // Remaining ids: in a conference room conversation only a Dial from the
                    // conversation route gets special handling; everything else adds nothing here.
                    if (confRoom != null)
                    {
                        // Requires the "V8" flag in the toolbar data; the entry dials into the
                        // room's address number.
                        if (a_commandId == ATCommandId.Dial && a_fromConversation && a_toolbar.ToolbarData.GetValue("V8", false))
                        {
                            var cmd = CreateConfernceDialCommand(confRoom);
                            a_toolbar.AddCommand(
                                cmd,
                                Tuple.Create(new XPCallNumber(confRoom.GetAddressNumber(), XPCallNumberType.Any), (XPCMember)null),
                                a_setCmdData: (x, cd) => {
                                    // "AutoConsultation" is off and the room's DB GUID travels
                                    // with the call.
                                    cd.SetValue("AutoConsultation", false);
                                    cd.SetValue("ConferenceRoom", confRoom.DBGuid);
                                    // ConferenceDialCommand's visibility reads its own instance
                                    // back from "this"; without it the entry stays hidden.
                                    cd.SetValue("this", cmd);  // ConferenceDialCommand specific
                                }, 
                                a_strongReference: true);
                        }
                    }
                    else if (call == null && a_context.Contact != null)
                    {
                        // No call yet: the member is stored as "xpcmember" with "xpconversation"
                        // set, then the id is forwarded to the contact overload, which reuses this
                        // member and whose dial command hides itself while the member has speech
                        // media.
                        a_toolbar.ToolbarData.SetValue("xpconversation", true);
                        a_toolbar.ToolbarData.SetValue("xpcmember", a_context);
                        a_toolbar.ForwardAddCommand(a_commandId, a_context.Contact);
                    }
                    break;
            }
        }
        #endregion AddCommand(context=XPMember; fromConversation)

        #region AddCommand(XPToast)
        /// <summary>
        /// Toast commands act on the toast's member, conversation or media, and nothing is added
        /// for a null toast.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPCToast a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_context == null) return;

            switch (a_commandId)
            {
                case ATCommandId.Dial:
                    // Dial in a conference toast joins the conference room through
                    // ConferenceDialCommand; there is no plain dial from a toast.
                    if (a_context.Media.Type == XPCMediaType.Conference)
                    {
                        // Without a conference room the toast gets no dial entry.
                        var confRoom = a_context.Conversation.ConferenceRoom;
                        if (confRoom != null)
                        {
                            // Same setup as the room dial in the member overload, with the Default
                            // display format for the room number.
                            var cmdMain = CreateConfernceDialCommand(confRoom);
                            a_toolbar.AddCommand(
                                cmdMain,
                                Tuple.Create(new XPCallNumber(confRoom.GetAddressNumber(), XPCallNumberType.Any, XPCallNumberDisplayFormat.Default), (XPCMember)null),
                                a_setCmdData: (x, cd) => {
                                    cd.SetValue("AutoConsultation", false);
                                    cd.SetValue("ConferenceRoom", confRoom.DBGuid);
                                    cd.SetValue("this", cmdMain);
                                }, 
                                a_strongReference: true);
                        }
                    }
                    break;
                case ATCommandId.DropDownToast:
                    // The toast drop-down appears only for CTI media.
                    if (a_context.Media.Type == XPCMediaType.CTI)
                        a_toolbar.AddDropDownCommand(CmdDropDownToast, XPCommandToolbarId.DropDownToast, a_context);
                    break;
                case ATCommandId.DropSignalling:
                case ATCommandId.Answer:
                case ATCommandId.AnswerWithLocalSoftphone:
                case ATCommandId.Redirect:
                case ATCommandId.RedirectMobile:
                case ATCommandId.RedirectHomeOffice:
                case ATCommandId.RedirectVoicemail:
                case ATCommandId.RedirectAnyDevice:
                    // For CTI toasts these ids go through the member route with fromConversation
                    // true, using the same call-based logic as conversation toolbars.
                    if (a_context.Media.Type == XPCMediaType.CTI)
                        AddCommand(a_commandId, a_context.Member, a_toolbar, true, null);
                    break;
                case ATCommandId.DropSignallingPrepareChat:
                    // Decline with "prepare chat" is offered only for non-conference CTI toasts
                    // and wraps the call's DropSignalling through the conversation.
                    if (a_context.Media.Type == XPCMediaType.CTI && a_context.Conversation.IsConference == false)
                    {
                        var call = a_context.Member.FindMediaSource<XPCall>();
                        if (call != null)
                        {
                            var cmd = call.BaseCall.FindCommand(ATCommandId.DropSignalling);
                            if (cmd != null)
                                a_toolbar.AddCommand(a_context.Conversation.GetCmdDropSignallingPrepareChat(cmd), a_context.Conversation);
                        }
                    }
                    break;
            }
        }
        #endregion AddCommand(XPToast)

        #region AddCommand(IEnumerable<XPCallNumber>)
        /// <summary>
        /// Adds the commands for the specified number context.
        /// </summary>
        /// <param name="a_commandId">The command identifier.</param>
        /// <param name="a_context">The number context.</param>
        /// <param name="a_toolbar">The toolbar to which the commands are to be added.</param>
        public void AddCommand(ATCommandId a_commandId, IEnumerable<XPCallNumber> a_context, IXPCommandToolbar a_toolbar)
        {
            // Number list context: each case maps the list to single number commands or to dial
            // menus.
            if (a_context == null) return;

            switch (a_commandId)
            {
                case ATCommandId.DialCTIDefault:
                    // Each number asks for the dial id of its own type through the single number
                    // overload, which acts only on Dial and DialCTIDefault, so numbers whose type
                    // maps to another id add nothing.
                    a_context.ForEach(n => AddCommand(n.Type.ToDialCommand(), n, a_toolbar));
                    break;
                case ATCommandId.Dial:
                    // The first CTI number is dialed; when there is none, null reaches the single
                    // number overload, which ignores it.
                    AddCommand(ATCommandId.DialCTIDefault, a_context.FirstOrDefault(n => n.IsCTI), a_toolbar);
                    break;
                case ATCommandId.DropDownDial:
                    // Null entries are skipped here, since AddDialCommands treats them as
                    // separators.
                    if (a_context.Any(n => n != null && n.IsCTI))
                        a_toolbar.AddDropDownCommand(CmdDropDownDial, XPCommandToolbarId.DropDownDial, a_context);
                    break;
                case ATCommandId.DialCommandSelector:
                    // the numbers may change, just observe
                    if (a_context is ATObservableCollection<XPCallNumber>)
                        a_toolbar.AddAnyObserver(observer =>
                        {
                            // An observable list is watched, so the menu can update when numbers
                            // are added or removed later.
                            observer.RegisterHandler<ATObservableCollection<XPCallNumber>>(ATObservableCollection<XPCallNumber>.ItemProperty,
                                ATPropertyObserver.EmptyHandler);
                            observer.AddSource((IEnumerable<XPCallNumber>)a_context);
                        });
                    // No member is attached, and a disabled placeholder is added when no CTI
                    // number remains.
                    AddDialCommands(a_context, a_toolbar, null, true);
                    break;
            }
        }
        #endregion AddCommand(IEnumerable<XPCallNumber>)

        #region AddCommand(IEnumerable<XPContact>)
        public void AddCommand(ATCommandId a_commandId, IEnumerable<XPContact> a_context, IXPCommandToolbar a_toolbar)
        {
            // Unlike the older overloads, a missing toolbar throws instead of returning quietly.
            if (a_toolbar is null) throw new ArgumentNullException(nameof(a_toolbar));

            switch (a_commandId)
            {
                case ATCommandId.ConversationMeetingNew:
                    // A group stored by the CLSGroup overload that is the user's own queues group
                    // gets no meeting entry.
                    if (a_toolbar.ToolbarData.GetValue<CLSGroup>("group", out var group) && group.IsSelfQueuesGroup())
                        break;
                    // The contact set may be null, which happens when the group had no contacts at
                    // all.
                    a_toolbar.AddCommand<IEnumerable<XPContact>>(CmdConversationMeetingNewFromContacts, a_context);
                    break;
            }
        }
        #endregion AddCommand(IEnumerable<XPContact>)

        #region AddCommand(CLSGroup)
        public void AddCommand(ATCommandId a_commandId, CLSGroup a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar is null) throw new ArgumentNullException(nameof(a_toolbar));
            // A null group adds nothing; a null toolbar still throws first.
            if (a_context is null) return;

            switch (a_commandId)
            {
                case ATCommandId.ConversationMeetingNew:
                    // Meeting creation for a group is forwarded as a contact set, so it ends in
                    // the IEnumerable<XPContact> overload.
                    var cl = Component.Root.GetComponent<XPComponentContacts>();
                    if (cl?.ContactList != null)
                    {
                        // Contact list entries pair a group with a contact; only entries of this
                        // group with a contact are kept, and the query runs again on each
                        // enumeration.
                        var groupContacts = cl.ContactList.Contacts.Where(x => x.Item2 != null && x.Item1 == a_context);
                        // Stored so the IEnumerable<XPContact> overload can check for the self
                        // queues group.
                        a_toolbar.ToolbarData.SetValue("group", a_context);
                        // An empty group forwards null; a group with only non-person contacts
                        // forwards an empty sequence.
                        a_toolbar.ForwardAddCommand(a_commandId, groupContacts.Any() ? groupContacts.Where(x => x.Item2.IsPersonContact()).Select(x => x.Item2) : null);
                    }
                    break;
            }
        }
        #endregion AddCommand(CLSGroup)

        #region AddCommand(Tuple<ATCallCenterUser, ATCallCenterQueue>)
        public void AddCommand(ATCommandId a_commandId, Tuple<ATCallCenterUser, ATCallCenterQueue> a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar is null) throw new ArgumentNullException(nameof(a_toolbar));
            // Both the user and the queue are required; a missing toolbar throws before this
            // check.
            if (a_context?.Item1 == null || a_context?.Item2 == null) return;

            // The user's contact enables the contact based commands forwarded below; without it
            // those ids add nothing.
            var contact = a_context.Item1.Contact()?.Contact;
            switch (a_commandId)
            {
                case ATCommandId.CallCenterAgentListItemDropDown:
                    // The two list item drop-downs are added with the whole user and queue pair as
                    // context.
                    a_toolbar.AddDropDownCommand(CmdDropDownAgentListItem, XPCommandToolbarId.CallCenterAgentListItemDropDown, a_context);
                    break;
                case ATCommandId.CallCenterSupervisorListItemDropDown:
                    a_toolbar.AddDropDownCommand(CmdDropDownSupervisorListItem, XPCommandToolbarId.CallCenterSupervisorListItemDropDown, a_context);
                    break;

                case ATCommandId.DialCommandSelector:
                case ATCommandId.ConversationNew:
                case ATCommandId.xpCreateTopic:
                case ATCommandId.xpCmd_RequestCallCenterFeedback:
                    // These ids are served by the contact overloads, so they are forwarded only
                    // when the user has a contact.
                    if (contact == null) break;

                    a_toolbar.ForwardAddCommand(a_commandId, contact);
                    break;

                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability:
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective:
                case ATCommandId.xpCmd_CallCenterAgentPositions:
                    // these commands are created by the call center queue container and thus they are not in the toolbar data!
                    var cont = a_context.Item2.Container.SelfUser;
                    // The command comes from the user's own entry in the queue's container, not
                    // from the listed user.
                    if (cont != null)
                    {
                        var model = cont.FindCommand(a_commandId);
                        if (model != null)
                        {
                            // In the agent list drop-down, the positions command is added five
                            // times with different contexts, from the single user to the ordered
                            // prospective agent lists.
                            if (a_commandId == ATCommandId.xpCmd_CallCenterAgentPositions && a_toolbar.ToolbarId == XPCommandToolbarId.CallCenterAgentListItemDropDown)
                            {
                                // The first two entries affect only this user and pass "-" and "+"
                                // as "CallCenterAgentPositions", shown under the available and
                                // prospective ids.
                                var users = new List<ATCallCenterUser>() { a_context.Item1 };
                                a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)users, a_context.Item2),
                                            a_id: ATCommandId.xpCmd_DropDownCallCenterAgentAvailable,
                                            a_setCmdData: (c, cd) => cd.SetValue("CallCenterAgentPositions", "-"));
                                a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)users, a_context.Item2),
                                            a_id: ATCommandId.xpCmd_DropDownCallCenterAgentAvailableProspective,
                                            a_setCmdData: (c, cd) => cd.SetValue("CallCenterAgentPositions", "+"));

                                // An entry with an empty user list.
                                a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)new List<ATCallCenterUser>(), a_context.Item2));
                                // All prospective agents of the container, sorted by XMPP address
                                // in ascending order.
                                users = a_context.Item2.Container.User.Where(x => x.IsProspectiveAgent).OrderBy(x => x.XmppAddress.Value).ToList();

                                a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)users, a_context.Item2));
                                // The list is copied before Reverse, so the tuple already passed
                                // to the toolbar keeps the ascending order while the next entry
                                // gets descending order.
                                users = users.ToList();
                                users.Reverse();
                                a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)users, a_context.Item2));
                            }
                            else
                            {
                                // Outside the agent list drop-down, every id acts on a one-user
                                // list for the listed user.
                                a_toolbar.AddCommand(model, Tuple.Create((IEnumerable<ATCallCenterUser>)new List<ATCallCenterUser>() { a_context.Item1 }, a_context.Item2));
                            }
                        }
                    }
                    break;

            }
        }
        #endregion AddCommand(Tuple<ATCallCenterUser, ATCallCenterQueue)

        #region AddCommand(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>)
        public void AddCommand(ATCommandId a_commandId, Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue> a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar is null) throw new ArgumentNullException(nameof(a_toolbar));
            // The user list and the queue must both be present; the tuple is passed on unchanged
            // as the context.
            if (a_context is null || a_context.Item1 == null || a_context.Item2 == null) return;

            switch (a_commandId)
            {
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability:
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective:
                case ATCommandId.xpCmd_CallCenterAgentPositions:
                    // these commands are created by the call center queue container and thus they are not in the toolbar data!
                    var cont = a_context.Item2.Container.SelfUser;
                    if (cont != null)
                    {
                        var model = cont.FindCommand(a_commandId);
                        if (model != null)
                        {
                            // The self user's command gets the caller's user list and queue
                            // directly.
                            a_toolbar.AddCommand(model, a_context);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        #endregion AddCommand(Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue)

        #region AddCommand(ATCallCenterUser)
        public void AddCommand(ATCommandId a_commandId, ATCallCenterUser a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar is null) throw new ArgumentNullException(nameof(a_toolbar));
            // Single user context: the self user's command expects a user and queue pair, so a
            // converter fills in a null queue.
            if (a_context is null) return;
            switch (a_commandId)
            {
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability:
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective:
                    // these commands are created by the call center user container and thus they are not in the toolbar data!
                    var cont = a_context.Container;
                    if (cont != null)
                    {
                        // The container's SelfUser supplies the command, as in the queue overload.
                        var model = cont.SelfUser.FindCommand(a_commandId);
                        if (model != null)
                        {
                            // OneTimeObservable mode, with the converter building (user, null)
                            // from the context each time.
                            a_toolbar.AddCommand(
                                new ATCommand<ATCallCenterUser>(model,
                                ctx => Tuple.Create(ctx, (ATCallCenterQueue)null)),
                                a_context,
                                a_cmdMode: ATCommandMode.OneTimeObservable);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        #endregion AddCommand(ATCallCenterUser)

        #region AddCommand(ATCallCenterQueue)
        public void AddCommand(ATCommandId a_commandId, ATCallCenterQueue a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_toolbar is null) throw new ArgumentNullException(nameof(a_toolbar));
            // Single queue context: the converter builds (null, queue) for the self user's
            // command.
            if (a_context is null) return;
            switch (a_commandId)
            {
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailability:
                case ATCommandId.xpCmd_DropDownCallCenterAgentCurrentAvailabilityProspective:
                    // these commands are created by the call center queue container and thus they are not in the toolbar data!
                    var cont = a_context.Container;
                    if (cont != null)
                    {
                        var model = cont.SelfUser.FindCommand(a_commandId);
                        if (model != null)
                        {
                            // Same pattern as the user overload with the sides swapped.
                            a_toolbar.AddCommand(
                                new ATCommand<ATCallCenterQueue>(model,
                                ctx => Tuple.Create((ATCallCenterUser)null, ctx)),
                                a_context,
                                a_cmdMode: ATCommandMode.OneTimeObservable);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        #endregion AddCommand(ATCallCenterQueue)

        /// <summary>
        /// Copies the snapshot into new command data and sets "CallAutoPublish" only when a value
        /// is given, so callers can leave auto publishing at its default.
        /// </summary>
        private ATCommandData CreateDataForAutoPublish(IATCommandData a_snapshot = null, bool? a_autoPublish = null)
        {
            // Command data values set on the copy go to its CommandData, so the caller's data is
            // not changed.
            var ret = new ATCommandData(a_snapshot);
            if (a_autoPublish != null)
                ret.CommandData.SetValue("CallAutoPublish", a_autoPublish.Value);
            return ret;
        }

        /// <summary>
        /// Null data gives ATTCallNumber.Empty; otherwise only the number is converted and the
        /// contact is ignored.
        /// </summary>
        private ATTCallNumber ConvertToNumber(Tuple<XPCallNumber, XPContact> a_data)
        {
            if (a_data == null) return ATTCallNumber.Empty;
            return XPCallNumber.Convert(a_data.Item1);
        }
        /// <summary>
        /// Same conversion for member tuples; CmdXPDial's text and tooltip rely on Empty for a null
        /// context.
        /// </summary>
        private ATTCallNumber ConvertToNumber(Tuple<XPCallNumber, XPCMember> a_data)
        {
            if (a_data == null) return ATTCallNumber.Empty;
            return XPCallNumber.Convert(a_data.Item1);
        }
        /// <summary>
        /// The user's own contact and null get no pickup call; otherwise the first presence pickup
        /// call is used, or null when the contact has no list or no calls.
        /// </summary>
        private USMDataPickupCall FindTeamPickupCall(XPContact a_contact)
        {
            if (a_contact != null && a_contact.IsSelf == false)
                return a_contact.PresencePickupCalls?.Calls.FirstOrDefault();
            return null;
        }

        /// <summary>
        /// Wraps a native ATCommand&lt;ATTCallNumber&gt; for contexts made of a number and an
        /// optional contact. The native command is read from "native" in the command data, so every
        /// caller must set that value in its data callback.
        /// </summary>
        private ATCommand<Tuple<XPCallNumber, XPContact>> CreateNewCallCommand(ATCommand<ATTCallNumber> a_native, bool a_createNewConversation)
        {
            // The converter turns the tuple into the number that the native command expects for
            // its features.
            return new ATCommand<Tuple<XPCallNumber, XPContact>>(
                                a_native,
                                ConvertToNumber,
                                a_execute: async (c, cd) =>
                                    {
                                        // there must be a member and a number to dial, the number may be empty 
                                        // if the search buttons have been pressed to reference an existing member 
                                        // if there is no member, the third party is to be added
                                        XPCMember member = null;
                                        // With a_createNewConversation true the toolbar member is
                                        // never used, so the call always starts outside the
                                        // current conversation.
                                        if (a_createNewConversation == false)
                                            member = cd.GetToolbarData<XPCMember>("xpcmember");
                                        // Neither member nor contact: the native command dials
                                        // with the original data and its task is awaited only if
                                        // it returns one.
                                        if (member == null && c.Item2 == null)
                                        {
                                            // simply dial from client without member
                                            if (cd.GetCommandData<ATCommand>("native", (ATCommand)null)?.Execute(ConvertToNumber(c), cd) is Task tsk)
                                                await tsk.ContinueWithThreadPool(false);
                                        }
                                        else
                                        {
                                            // create a call for the third party member and add it to the conversation
                                            if (member == null)
                                                member = new XPCMember(c.Item2, null, null);
                                            else
                                                member.DetachConversation(true, true);

                                            // Member path: automatic publishing is turned off, and
                                            // the callback publishes the call and attaches it to
                                            // the member, in the same way as CmdXPDial.
                                            var data = CreateDataForAutoPublish(cd, false);
                                            data.CommandData.SetValue("CallPrePublish",
                                                (Action<IATTCall, int>)(
                                                    (call, idx) =>
                                                        {
                                                            // The call is published at once and added as CTI
                                                            // media of this member, which creates or reuses a
                                                            // conversation.
                                                            var xCall = Component.CreateCall(call, (Action<XPCall>)(x => x.IsPublished= true));
                                                            Component.Root.Main.ConversationManager.AddOrCreate(new XPCMedia<XPCall>(member, xCall), false, a_commandData: cd);
                                                        }));
                                            // Only a Task<IATTCall> result is awaited; other
                                            // results end the command without the cleanup below.
                                            var task = cd.GetCommandData<ATCommand>("native", (ATCommand)null)?.Execute(ConvertToNumber(c), data) as Task<IATTCall>;
                                            if (task != null)
                                            {
                                                try
                                                {
                                                    await task.ContinueWithThreadPool(false);
                                                }
                                                catch
                                                {
                                                    // A failed dial removes the CTI media from the
                                                    // member, and the exception goes on to the caller.
                                                    member.RemoveMedia(XPCMediaType.CTI);
                                                    throw;
                                                }
                                            }
                                        }
                                    },
                                a_canExecute: (c, cd) => cd.GetCommandData<ATCommand>("native", (ATCommand)null).CanExecute(ConvertToNumber(c), cd),
                                a_isVisible: (c, cd) =>
                                    {
                                        // Visibility follows the native command; if no native
                                        // command was set, the command is hidden.
                                        var res = cd.GetCommandData<ATCommand>("native", (ATCommand)null)?.IsVisible(ConvertToNumber(c), cd) == true;
                                        // When the existing member is used, the entry is hidden
                                        // while that member has speech media, just like
                                        // CmdXPDial's conversation check.
                                        if (!a_createNewConversation)
                                        {
                                            var xpmember = cd.GetToolbarData<XPCMember>("xpcmember");
                                            if (xpmember != null)
                                                res &= xpmember.MediaStatusSpeech.Item1 == XPCMediaStatus.Disabled;
                                        }
                                        return res;
                                    });
        }

        /// <summary>
        /// A new ConferenceDialCommand on top of CmdXPDial for each room; callers put it into
        /// "this" so its visibility check can find it.
        /// </summary>
        private ATCommand<Tuple<XPCallNumber, XPCMember>> CreateConfernceDialCommand(ATTConferenceRoom a_room)
        {
            return new ConferenceDialCommand(CmdXPDial, a_room);
        }

        // Button with SplitDropdown Transfer/Conference
        private ATCommand<XPConversation> CreateDropDownSetupTransferOrConferenceCommand(ATCommand<ATTCallNumber> a_native)
        {
            // Conversation context for the split button: the converter always returns
            // m_dummyNumber, so the native consultation command can evaluate its features without
            // a real target.
            return new ATCommand<XPConversation>(a_native, c => m_dummyNumber, a_commandText: (c, cd) => "ResX:SetupTransferOrConference", a_toolTipText: (c, cd) => string.Empty, a_staticFeatures: ATCommand.Feature.CanExecute | ATCommand.Feature.Icon);
        }

        /// <summary>
        /// Turns a number list into dial entries with separators: non-CTI numbers are dropped,
        /// separators are tidied, and each user main line number is set apart by separators.
        /// Example: [main line, B, null, null, C] becomes [main line, null, B, null, C], shown as
        /// main line | B | C.
        /// </summary>
        private void AddDialCommands(IEnumerable<XPCallNumber> a_numbers, IXPCommandToolbar a_toolbar, XPCMember a_member = null, bool a_addDisabledCommand = true)
        {
            // A null list or toolbar adds nothing, not even the disabled placeholder.
            if (a_numbers == null || a_toolbar == null) return;

            // null entries are separators
            var numbers = a_numbers.Where(n => n == null || n.IsCTI).ToList();
            // Tracks whether the previous kept entry was a separator, so runs of separators
            // collapse into one.
            bool lastWasSeparator = false;
            int i = 0;
            // The loop edits the list while walking it: a removal keeps i unchanged, and an
            // insertion shifts i so that it still points at the current number.
            while (i < numbers.Count)
            {
                var number = numbers[i];
                if (number == null)
                {
                    // Separators are dropped at the start, at the end and right after another
                    // separator.
                    if (lastWasSeparator || i == 0 || i == numbers.Count - 1)
                    {
                        numbers.RemoveAt(i);
                        continue;
                    }
                    lastWasSeparator = true;
                }
                else
                {
                    // The main line gets a separator before it when something precedes it, and
                    // always one after; a trailing separator added here is removed later because
                    // it is at the end.
                    if (number.Type == XPCallNumberType.UserMainLine)
                    {
                        // The separator goes in at position i, which shifts the main line to i
                        // plus one, so i is moved to follow it.
                        if (i > 0 && !lastWasSeparator)
                        {
                            numbers.Insert(i, null);
                            i++;
                        }
                        numbers.Insert(i + 1, null);
                    }
                    lastWasSeparator = false;
                }
                i++;
            }

            // Any remaining entry is turned into commands in list order.
            if (numbers.Count > 0)
            {
                numbers.ForEach(n =>
                {
                    // Separators are forwarded as the Separator command with an empty context.
                    if (n == null)
                    {
                        a_toolbar.ForwardAddCommand(ATCommandId.Separator, XPEmptyContext.Instance);
                        return;
                    }
                    // Each number is dialed through CmdXPDial with the given member, and its type
                    // decides the command id.
                    a_toolbar.AddCommand(CmdXPDial, new Tuple<XPCallNumber, XPCMember>(n, a_member), a_id: n.Type.ToDialCommand());
                });
                return;
            }
            // With no CTI numbers left, the disabled placeholder shows the "no numbers" text.
            if (a_addDisabledCommand)
                a_toolbar.AddCommand(CmdDialDisabled, XPCallNumber.Empty);
        }

        /// <summary>
        /// Releases the property observer, which stops the conference and agent refreshes set up in
        /// the constructor.
        /// </summary>
        public void Dispose()
        {
            ATCSServices.SafeDispose(m_observer);
        }

        private static readonly IReadOnlyList<ATCommandId> m_commandsForSelfMember = new List<ATCommandId>() { ATCommandId.Hold, ATCommandId.ConferenceMemberAdd }.AsReadOnly();
        /// <summary>
        /// The fixed number returned by the converter in
        /// CreateDropDownSetupTransferOrConferenceCommand.
        /// </summary>
        private static readonly ATTCallNumber m_dummyNumber = new ATTCallNumber("123");
        /// <summary>
        /// Matching rules for the typed dial ids in the XPContact overload; Dial takes the first
        /// CTI number, and the others take the first number of their type.
        /// </summary>
        private static readonly Dictionary<ATCommandId, Func<XPCallNumber, bool>> m_dialCommandToNumber = new Dictionary<ATCommandId, Func<XPCallNumber, bool>>()
            {
                { ATCommandId.Dial,           n => n.IsCTI },
                { ATCommandId.DialOffice, n => n.Type == XPCallNumberType.Office },
                { ATCommandId.DialMobile, n => n.Type == XPCallNumberType.Mobile },
                { ATCommandId.DialPrivate, n => n.Type == XPCallNumberType.Private },
                { ATCommandId.DialHomeOffice, n => n.Type == XPCallNumberType.HomeOffice },
                { ATCommandId.DialVoicemail, n => n.Type == XPCallNumberType.Voicemail }
            };
        /// <summary>
        /// Matching rules for the typed redirects; each one picks the first of the user's own
        /// numbers with that type.
        /// </summary>
        private static readonly Dictionary<ATCommandId, Func<XPCallNumber, bool>> m_redirectCommandToNumber = new Dictionary<ATCommandId, Func<XPCallNumber, bool>>()
            {
                { ATCommandId.RedirectMobile, n => n.Type == XPCallNumberType.Mobile },
                { ATCommandId.RedirectHomeOffice, n => n.Type == XPCallNumberType.HomeOffice },
                { ATCommandId.RedirectVoicemail, n => n.Type == XPCallNumberType.Voicemail }
            };

        /// <summary>
        /// Call command functionality received from a dial number
        /// </summary>
        private class ConferenceDialCommand : ATCommand<Tuple<XPCallNumber, XPCMember>>
        {
            /// <summary>
            /// The dial command this one was built on, kept next to the room.
            /// </summary>
            private readonly ATCommand m_linked;
            /// <summary>
            /// The room whose self member state controls visibility and refresh.
            /// </summary>
            private readonly ATTConferenceRoom m_room;

            /// <summary>
            /// Visibility is read from the instance stored as "this" in the command data, not from
            /// the closure. The entry is hidden without that value and while the user's own room
            /// member is still signalling.
            /// </summary>
            public ConferenceDialCommand(ATCommand a_linked, ATTConferenceRoom a_room)
                : base(a_linked, a_isVisible: (c,cd)=>
                    {
                        // A missing "this" entry leaves the command invisible, so every caller
                        // sets it.
                        var cmd = cd.GetCommandData<ConferenceDialCommand>("this");
                        if (cmd != null)
                        {
                            // Hidden while the user's own membership is still signalling; once the
                            // self member is connected, or has no state yet, it is shown.
                            if ((cmd.m_room.Self != null) && (cmd.m_room.Self.State == enumConferenceMemberStates.CFMS_SIGNALLING))
                                return false;
                            return true;
                        }
                        return false;
                    }, a_commandText: (c, cd) => ResX.Ids_Cmd_ConferenceDialInObj, a_toolTipText:(c,cd)=>ResX.Ids_Cmd_ConferenceDialInTTObj)
            {
                m_linked = a_linked;
                m_room = a_room;
                // Without a self member yet, the command waits for members to be added; otherwise
                // it follows the self member's state directly.
                if (m_room.Self == null)
                {
                    m_room.OnMemberAdd += OnMemberAdd;
                }
                else
                {
                    m_room.Self.OnMemberChange += OnSelfChange;
                }
            }

            /// <summary>
            /// Handles state changes of the user's own room member and refreshes the command.
            /// </summary>
            private void OnSelfChange(object sender, ATTConferenceMemberEventArgs e)
            {
                ATTConferenceMember conferenceMemberInfo = sender as ATTConferenceMember;
                if (conferenceMemberInfo == null)
                    return;

                // Once the self member is connected, the subscription is removed, because later
                // states no longer change the signalling check.
                if ((e != null) && (e.NewState == enumConferenceMemberStates.CFMS_CONNECTED))
                    conferenceMemberInfo.OnMemberChange -= OnSelfChange;

                // Raises CanExecute so toolbars evaluate the command again after each self state
                // change.
                RaiseFeaturesChanged(ATCommand.Feature.CanExecute);
            }

            /// <summary>
            /// Waits until the room has a self member, then switches from the room's add event to
            /// that member's change event.
            /// </summary>
            private void OnMemberAdd(object sender, ATEventArg<ATTConferenceMember> e)
            {
                // Adds that are not the self member are ignored, and the command keeps listening.
                if (m_room.Self != null)
                {
                    // watch self state to disable dialing when in the dialing phase
                    m_room.Self.OnMemberChange += OnSelfChange;
                    // The room subscription is removed once the self member exists, so later adds
                    // do not register the change handler twice.
                    m_room.OnMemberAdd -= OnMemberAdd;
                    RaiseFeaturesChanged(ATCommand.Feature.CanExecute);
                }
            }
        }
    }
}
