/*
 * Builds the call-control commands for one telephony call and keeps their state, text and order in
 * line with that call. The constructor creates each command from delegates that read Owner only
 * when they run, so each evaluation sees the call as it is now. Many delegates use the Find*
 * helpers, which scan the line's call list to find consultation and conference partners. The class
 * is a System.ServiceModel IExtension: construction records the owner, Attach subscribes to the
 * call's change event, and each change re-raises feature notifications here and in the line's
 * other command extensions. Detach clears Owner, after which the predicates that test Owner for
 * null report false.
 */
using CALBEREL.Atlas.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.Model
{
    /// <summary>
    /// Adds standard call specific commands to a Call.
    /// </summary>
    public class ATTCallCommands : IExtension<IATTCall>
    {
        /// <summary>
        /// Orders commands for each call state: GetOrder returns a command's index in the list for
        /// the owner's current state. For example, Hold is at index 7 while connected. A command
        /// missing from the list, or a state with no entry (CS_IDLE has an empty list), gets
        /// int.MaxValue. The map is static and shared by all instances, so it must not be changed
        /// at runtime.
        /// </summary>
        private static readonly Dictionary<enumCallStates, List<ATCommandId>> m_order = new Dictionary<enumCallStates, List<ATCommandId>>
        {
            {enumCallStates.CS_IDLE , new List<ATCommandId>()
            },
            {enumCallStates.CS_DIALTONE , new List<ATCommandId>
                {
                    ATCommandId.Dial,
                    ATCommandId.Drop
                }
            },
            {enumCallStates.CS_DIALING , new List<ATCommandId>
                {
                    ATCommandId.Drop,
                    ATCommandId.ConsultationRelease,
                    ATCommandId.ConsultationTransfer,
                    ATCommandId.Dial,
                }
            },
            {enumCallStates.CS_BUSY ,
                new List<ATCommandId>
                {
                    ATCommandId.Drop
                }
            },
            {enumCallStates.CS_ONHOLD ,  new List<ATCommandId>
                {
                    ATCommandId.Drop,
                    ATCommandId.Swaphold,
                    ATCommandId.Unhold
                }
            },
            {enumCallStates.CS_SIGNALLING , new List<ATCommandId>
                {
                    ATCommandId.Answer,
                    ATCommandId.Drop,
                    ATCommandId.Redirect
                }
            },
            {enumCallStates.Queued ,  new List<ATCommandId>
                {
                    ATCommandId.Drop
                }
            },
            {enumCallStates.CS_NEW , new List<ATCommandId>
                {
                    ATCommandId.Drop
                }
            },
            {enumCallStates.CS_CONNECTED ,  new List<ATCommandId>
                {
                    ATCommandId.Drop,
                    ATCommandId.ConferenceMemberRemove,
                    ATCommandId.ConsultationRelease,
                    ATCommandId.ConferenceMemberAdd,
                    ATCommandId.ConsultationConference,
                    ATCommandId.ConsultationTransfer,
                    ATCommandId.Swaphold,
                    ATCommandId.Hold,
                    ATCommandId.SetupConference,
                    ATCommandId.Consultation,
                    ATCommandId.BlindTransfer,
                    ATCommandId.DialDigits,
                    ATCommandId.PhoneHandover,
                }
            },
        };

        /// <summary>
        /// All commands this instance exposes, in the order assigned in the constructor; Update
        /// walks this list to raise notifications.
        /// </summary>
        private readonly List<ATCommand> m_commands;
        /// <summary>
        /// Stays 0 until Attach subscribes to the owner's change event, then is set to 1 once by
        /// Interlocked.CompareExchange and never reset, so the subscription happens at most once
        /// per instance.
        /// </summary>
        private int m_attacheOnce;
        /// <summary>
        /// Shared "no pair found" result, so IsConferenceMemberAddEx does not allocate a new tuple
        /// for each negative answer.
        /// </summary>
        private static readonly Tuple<bool, IATTCall, IATTCall> m_IsConferenceMemberAddEx_false = Tuple.Create(false, (IATTCall)null, (IATTCall)null);

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        /// <param name="a_call">The owner of created commands.</param>
        public ATTCallCommands(IATTCall a_call)
        {
            // The owner is required here because AttachOnce stores it right away; later Attach
            // calls must pass this same call.
            if (a_call is null)
                throw new ArgumentNullException(nameof(a_call));

            // Dial takes a number; the first predicate accepts an empty number only when the
            // command data reports a new context. The second predicate needs a dial tone or
            // dialing state and Owner.CanDial. Without a number, the text is the generic dial
            // text; with one, it is the number's DisplayNumber.
            CmdDial = new ATCommand<ATTCallNumber>(ATCommandId.Dial,
                (c, cd) =>
                { return Owner.DialAsync(c); },
                (c, cd) => !ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext(),
                (c, cd) => Owner != null && Owner.AnyState(enumCallStates.CS_DIALTONE, enumCallStates.CS_DIALING) && Owner.CanDial,
                null,
                a_commandText: (c, cd) => ATTCallNumber.IsNullOrEmpty(c) ? ResX.Ids_Cmd_DialOrMakeCall : c.DisplayNumber,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_DialOrMakeCallTTObj,
                a_order: (c, cd) => this.GetOrder(CmdDial),
                ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Sends digits on a connected call that is neither a conference master nor a child.
            // The execute delegate calls the synchronous DialDigits and returns null instead of a
            // task.
            CmdDialDigits = new ATCommand<string>(ATCommandId.DialDigits,
                (c, cd) =>
                { Owner.DialDigits(c); return null; },
                (c, cd) => !string.IsNullOrWhiteSpace(c) || cd.IsNewContext(),
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && !this.IsConference() && Owner.CanDial,
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_DialDigitsObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_DialDigitsTTObj,
                a_order: (c, cd) => this.GetOrder(CmdDialDigits),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Answer picks up the call. Its state test accepts only CS_SIGNALLING, which keeps it
            // apart from Unhold, the other command that calls PickupAsync.
            CmdAnswer = new ATCommand(ATCommandId.Answer,
                cd => Owner.PickupAsync(),
                cd => Owner.CanPickup,
                cd => Owner != null && Owner.State == enumCallStates.CS_SIGNALLING,
                null,
                a_commandText: cd => ResX.Ids_Cmd_AnswerObj,
                a_toolTipText: cd => ResX.Ids_Cmd_AnswerTTObj,
                a_order: cd => this.GetOrder(CmdAnswer),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // The state test reads CmdConferenceMemberRemove when it runs, not here, so that
            // command may be assigned later in the constructor. Drop is suppressed whenever member
            // removal applies (a connected conference child), so only one of the two drop commands
            // applies at a time. On a held call that cannot be dropped, the tooltip switches to
            // the hold-specific text.
            CmdDrop = new ATCommand(ATCommandId.Drop,
                cd => Owner.DropAsync(),
                cd => Owner.CanDrop,
                cd => Owner != null && Owner.AnyState(enumCallStates.CS_ONHOLD, enumCallStates.CS_BUSY, enumCallStates.CS_CONNECTED, enumCallStates.CS_DIALTONE, enumCallStates.CS_DIALING, enumCallStates.Queued, enumCallStates.CS_NEW) && !CmdConferenceMemberRemove.IsVisible(null, cd),
                null,
                a_commandText: cd => ResX.Ids_Cmd_DropObj,
                a_toolTipText: cd => Owner?.State == enumCallStates.CS_ONHOLD && Owner?.CanDrop == false ? ResX.Ids_Cmd_DropHoldTTObj : ResX.Ids_Cmd_DropTTObj,
                a_order: (cd) => this.GetOrder(CmdDrop),
                ATCommand.Feature.CommandText,
                ATCommand.Feature.All);

            // A separate drop command for ringing calls only, so its texts can differ from
            // CmdDrop. It takes its order from CmdDrop's id, which is index 1 in the CS_SIGNALLING
            // list.
            CmdDropSignalling = new ATCommand(ATCommandId.DropSignalling,
                cd => Owner.DropAsync(),
                cd => Owner.CanDrop,
                cd => Owner != null && Owner.State == enumCallStates.CS_SIGNALLING,
                null,
                a_commandText: cd => ResX.Ids_Cmd_DropSignallingObj,
                a_toolTipText: cd => ResX.Ids_Cmd_DropSignallingTTObj,
                a_order: (cd) => this.GetOrder(CmdDrop),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Redirect applies only while ringing and, like Dial, accepts an empty number only in
            // a new context; Owner.CanRedirect is checked in the same predicate.
            CmdRedirect = new ATCommand<ATTCallNumber>(ATCommandId.Redirect,
                (c, cd) =>
                { return Owner.RedirectAsync(c); },
                (c, cd) => (!ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext()) && Owner.CanRedirect,
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_SIGNALLING,
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_RedirectObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_RedirectTTObj,
                a_order: (c, cd) => this.GetOrder(CmdRedirect),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Blind transfer is ruled out for conferences. It applies when connected, unless this
            // call is itself the consultation call. It also applies when on hold, if there is no
            // consultation pair and CanTransferBlind is true. Example: a connected consultation
            // call has FindConsultationCall(null) equal to Owner, so this state test returns
            // false.
            CmdBlindTransfer = new ATCommand<ATTCallNumber>(ATCommandId.BlindTransfer,
                (c, cd) =>
                { return Owner.TransferBlindAsync(c); },
                (c, cd) => (!ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext()) && Owner.CanTransferBlind,
                (c, cd) => Owner != null && !this.IsConference() && ((Owner.State == enumCallStates.CS_CONNECTED && FindConsultationCall(null) != Owner) || (Owner.State == enumCallStates.CS_ONHOLD && FindConsultationCall(null) == null && Owner.CanTransferBlind)),
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_BlindTransferObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_BlindTransferTTObj,
                a_order: (c, cd) => this.GetOrder(CmdBlindTransfer),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Consultation sets up a new call from this one. Because && binds tighter than ||, the
            // state test passes either for a connected non-conference call or whenever
            // Owner.CanConsultationSetup is true.
            CmdConsultation = new ATCommand<ATTCallNumber>(ATCommandId.Consultation,
                (c, cd) =>
                {
                    // Creation options come from the command data: auto-publish defaults to true,
                    // while the pre-publish callback and async-creation flag default to whatever
                    // GetCommandData returns when the key is absent.
                    return Owner.ConsultationSetupAsync(c,
                        new ATTMakeCallParams()
                        {
                            AutoPublish = cd.GetCommandData("CallAutoPublish", true),
                            OnPreCallPublish = cd.GetCommandData<Action<IATTCall, int>>("CallPrePublish"),
                            CreateAsyncCalls = cd.GetCommandData<bool?>("CreateAsyncCalls")
                        });
                },
                (c, cd) => (!ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext()) && Owner.CanConsultationSetup,
                (c, cd) => Owner != null && (Owner.State == enumCallStates.CS_CONNECTED && !this.IsConference() || Owner.CanConsultationSetup),
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_ConsultationObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_ConsultationTTObj,
                a_order: (c, cd) => this.GetOrder(CmdConsultation),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Command data "ConsultationPickup" (default true, also true when cd is null) picks
            // the side. When true, the command belongs to the held or consulted call, which
            // execution picks up. When false, it belongs to the consultation or conference-add
            // call, and the text changes to match. Execution throws ATTCallException when no held
            // partner is found.
            CmdConsultationRelease = new ATCommand<IATTCall>(ATCommandId.ConsultationRelease,
                (c, cd) => FindConsultedOrConfAddHeldCall(c, true).PickupAsync(),
                (c, cd) => FindConsultedOrConfAddHeldCall(c).HasFlags(enumCallStateFlags.CSA_CONSULTED),
                (c, cd) => Owner != null && ((cd?.GetCommandData("ConsultationPickup", true) ?? true) ? FindConsultedOrConfAddHeldCall(c) == Owner : FindConsultationOrConfAddCall(c) == Owner),
                null,
                a_commandText: (c, cd) => (cd?.GetCommandData("ConsultationPickup", true) ?? true) ? ResX.Ids_Cmd_ConsultationReleaseObj : ResX.Ids_Cmd_ConsultationReleaseDropObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_ConsultationReleaseTTObj,
                a_order: (c, cd) => this.GetOrder(CmdConsultationRelease),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Transfer applies only on the consultation call itself. Execution asks the
            // consultation call to transfer to the consulted call and throws if the consultation
            // call is gone or idle.
            CmdConsultationTransfer = new ATCommand<IATTCall>(ATCommandId.ConsultationTransfer,
                (c, cd) => FindConsultationCall(c, true).ConsultationTransferAsync(FindConsultedCall(c)),
                (c, cd) => FindConsultationCall(c) != null && FindConsultedCall(c).CanTransfers(enumTransferModes.TRANSFER_CONSULTATION),
                (c, cd) => Owner != null && FindConsultationCall(c) == Owner,
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_ConsultationTransferObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_ConsultationTransferTTObj,
                a_order: (c, cd) => this.GetOrder(CmdConsultationTransfer),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Joins the consultation pair into a conference; it applies only on the connected
            // consultation call. Both calls must allow conference transfer, and the data key
            // CreateAsyncConfMasterCall is passed on in addition to the usual options.
            CmdConsultationConference = new ATCommand<IATTCall>(ATCommandId.ConsultationConference,
                (c, cd) =>
                {
                    return FindConsultationCall(c, true).ConferenceSetupAsync(FindConsultedCall(c),
                        new ATTMakeCallParams()
                        {
                            AutoPublish = cd.GetCommandData("CallAutoPublish", true),
                            OnPreCallPublish = cd.GetCommandData<Action<IATTCall, int>>("CallPrePublish"),
                            CreateAsyncCalls = cd.GetCommandData<bool?>("CreateAsyncCalls"),
                            CreateAsyncConfMasterCall = cd.GetCommandData<bool?>("CreateAsyncConfMasterCall")
                        });
                },
                (c, cd) => FindConsultationCall(c).CanTransfers(enumTransferModes.TRANSFER_CONFERENCE) && FindConsultedCall(c).CanTransfers(enumTransferModes.TRANSFER_CONFERENCE),
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && FindConsultationCall(c) == Owner,
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_ConsultationConferenceObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_ConsultationConferenceTTObj,
                a_order: (c, cd) => this.GetOrder(CmdConsultationConference),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // IsConference(false) tests only the conference-child flag, so a connected conference
            // master can still be held while a child cannot.
            CmdHold = new ATCommand(ATCommandId.Hold,
                cd => Owner.HoldAsync(),
                cd => Owner.CanHold,
                cd => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && !this.IsConference(false),
                null,
                a_commandText: cd => ResX.Ids_Cmd_HoldObj,
                a_toolTipText: cd => ResX.Ids_Cmd_HoldTTObj,
                a_order: (cd) => this.GetOrder(CmdHold),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Unhold is offered only for a held call with no consultation partner and no connected
            // conference-add partner; when such a partner exists, Unhold is not offered.
            CmdUnhold = new ATCommand(ATCommandId.Unhold,
                cd => Owner.PickupAsync(),
                cd => Owner.CanPickup,
                cd => Owner != null && Owner.State == enumCallStates.CS_ONHOLD && this.FindConsultationCall(null) == null && this.FindConfAddCall(null, true) == null,
                null,
                a_commandText: cd => ResX.Ids_Cmd_UnholdObj,
                a_toolTipText: cd => ResX.Ids_Cmd_UnholdTTObj,
                a_order: (cd) => this.GetOrder(CmdUnhold),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Swap hold has two cases. For a conference-add pair with at least one call connected,
            // it swaps between the master and the add call; otherwise it swaps the consulted and
            // consultation calls. It is enabled only when both calls of the chosen pair pass
            // CanSwapHold. The helpers called with a_throw true raise ATTCallException if their
            // call is missing.
            CmdSwapHold = new ATCommand<IATTCall>(ATCommandId.Swaphold,
                (c, cd) => this.IsConferenceMemberAdd(c, true) ? this.FindConfMasterCall(c, true).SwapHoldAsync(this.FindConfAddCall(c)) : this.FindConsultedCall(c, true).SwapHoldAsync(this.FindConsultationCall(c)),
                (c, cd) => this.IsConferenceMemberAdd(c, true) ? this.CanSwapHold(this.FindConfMasterCall(c)) && this.CanSwapHold(this.FindConfAddCall(c)) : this.CanSwapHold(this.FindConsultedCall(c)) && this.CanSwapHold(this.FindConsultationCall(c)),
                (c, cd) => this.IsConsultation(c, true) || this.IsConferenceMemberAdd(c, true),
                null,
                a_commandText: (c, cd) =>
                {
                    // State-specific text is used only when the command data sets
                    // "SwapHoldDefaultCommandtext" to false; by default, or when cd is null, the
                    // generic text is returned.
                    if (Owner != null && !(cd?.GetCommandData("SwapHoldDefaultCommandtext", true) ?? true))
                    {
                        switch (Owner.State)
                        {
                            case enumCallStates.CS_CONNECTED:
                                return ResX.Ids_Cmd_SwapHoldObj;

                            case enumCallStates.CS_ONHOLD:
                                return ResX.Ids_Cmd_SwapHoldHeldObj;

                            default:
                                break;
                        }
                    }

                    return ResX.Ids_Cmd_SwapHoldUnknownObj;
                },
                a_toolTipText: (c, cd) =>
                {
                    // Unlike the command text, the tooltip always follows the owner's state, and
                    // it falls back to the generic text for states other than connected and on
                    // hold.
                    if (Owner != null)
                    {
                        switch (Owner.State)
                        {
                            case enumCallStates.CS_CONNECTED:
                                return ResX.Ids_Cmd_SwapHoldTTObj;

                            case enumCallStates.CS_ONHOLD:
                                return ResX.Ids_Cmd_SwapHoldHeldTTObj;
                        }
                    }
                    return ResX.Ids_Cmd_SwapHoldUnknownTTObj;
                },
                a_order: (c, cd) => this.GetOrder(CmdSwapHold),
                ATCommand.Feature.Empty,
                ATCommand.Feature.All);

            // Dropping a conference child removes that member. The command shares CmdDrop's order
            // slot, index 0 while connected, and CmdDrop's state test reads this command's state.
            CmdConferenceMemberRemove = new ATCommand(ATCommandId.ConferenceMemberRemove,
                cd => Owner.DropAsync(),
                cd => Owner.CanTransfers(enumTransferModes.TRANSFER_CONFERENCE_REM),
                cd => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && Owner.HasFlags(enumCallStateFlags.CSA_CONF_CHILD),
                null,
                a_commandText: cd => ResX.Ids_Cmd_ConferenceMemberRemoveObj,
                a_toolTipText: cd => ResX.Ids_Cmd_ConferenceMemberRemoveTTObj,
                a_order: (cd) => this.GetOrder(CmdDrop),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Connects the add call into the conference; it applies only on a connected
            // conference-add call that has a master on the line. FindConfAddCall(c, true) passes
            // true as a_connected, not as a_throw, so only the master lookup throws.
            CmdConferenceMemberAdd = new ATCommand<IATTCall>(ATCommandId.ConferenceMemberAdd,
                (c, cd) => FindConfMasterCall(c, true).ConferenceConnectAsync(FindConfAddCall(c, true)),
                (c, cd) => FindConfMasterCall(c).CanTransfers(enumTransferModes.TRANSFER_CONFERENCE) && FindConfAddCall(c, true).CanTransfers(enumTransferModes.TRANSFER_CONFERENCE),
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && IsConfAddCall(Owner, true) && FindConfMasterCall(c) != null,
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_ConferenceMemberAddObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_ConferenceMemberAddTTObj,
                a_order: (c, cd) => this.GetOrder(CmdConferenceMemberAdd),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Adds another member from a connected conference master. IsConference(true, false)
            // tests the master flag only, and the last argument to ConferenceSetupAsync is false.
            CmdSetupConferenceMemberAdd = new ATCommand<ATTCallNumber>(ATCommandId.SetupConferenceMemberAdd,
                (c, cd) => Owner.ConferenceSetupAsync(c,
                    new ATTMakeCallParams()
                    {
                        AutoPublish = cd.GetCommandData("CallAutoPublish", true),
                        OnPreCallPublish = cd.GetCommandData<Action<IATTCall, int>>("CallPrePublish"),
                        CreateAsyncCalls = cd.GetCommandData<bool?>("CreateAsyncCalls")
                    }, false),
                (c, cd) => (!ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext()) && Owner.CanConferenceSetup,
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && this.IsConference(true, false),
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_SetupConferenceMemberAddObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_SetupConferenceMemberAddTTObj,
                a_order: (c, cd) => this.GetOrder(CmdSetupConferenceMemberAdd),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Starts a conference from a connected call that carries neither conference flag;
            // unlike the member-add variant, it also passes CreateAsyncConfMasterCall.
            CmdSetupConference = new ATCommand<ATTCallNumber>(ATCommandId.SetupConference,
                (c, cd) => Owner.ConferenceSetupAsync(c,
                    new ATTMakeCallParams()
                    {
                        AutoPublish = cd.GetCommandData("CallAutoPublish", true),
                        OnPreCallPublish = cd.GetCommandData<Action<IATTCall, int>>("CallPrePublish"),
                        CreateAsyncCalls = cd.GetCommandData<bool?>("CreateAsyncCalls"),
                        CreateAsyncConfMasterCall = cd.GetCommandData<bool?>("CreateAsyncConfMasterCall")
                    }, false),
                (c, cd) => (!ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext()) && Owner.CanConferenceSetup,
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && !this.IsConference(),
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_SetupConferenceObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_SetupConferenceTTObj,
                a_order: (c, cd) => this.GetOrder(CmdSetupConference),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Hands the call over to another phone given as a string. It applies when connected
            // and not a conference child.
            CmdPhoneHandover = new ATCommand<string>(ATCommandId.PhoneHandover,
                (c, cd) => Owner.PhoneHandoverAsync(c),
                (c, cd) => Owner.CanPhoneHandover,
                (c, cd) => Owner != null && Owner.State == enumCallStates.CS_CONNECTED && !this.IsConference(false),
                null,
                a_commandText: (c, cd) => ResX.Ids_Cmd_PhoneHandoverObj,
                a_toolTipText: (c, cd) => ResX.Ids_Cmd_PhoneHandoverTTObj,
                a_order: (c, cd) => this.GetOrder(CmdPhoneHandover),
                ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText,
                ATCommand.Feature.All);

            // Every command built above, each added once, in the order exposed by Commands and
            // walked by Update.
            m_commands = new List<ATCommand>()
            {
                CmdDial,
                CmdDialDigits,
                CmdAnswer,
                CmdDrop,
                CmdDropSignalling,
                CmdPhoneHandover,
                CmdRedirect,
                CmdBlindTransfer,
                CmdConsultation,
                CmdConsultationRelease,
                CmdConsultationTransfer,
                CmdConsultationConference,
                CmdHold,
                CmdUnhold,
                CmdSwapHold,
                CmdSetupConference,
                CmdConferenceMemberAdd,
                CmdConferenceMemberRemove,
                CmdSetupConferenceMemberAdd
            };
            // With a_init true, this only records the owner; subscribing to changes waits for
            // Attach.
            AttachOnce(a_call);
        }

        /// <summary>
        /// The owner of this instance.
        /// </summary>
        private IATTCall Owner { get; set; }
        /// <summary>
        /// A few commands are internal, so other types in the assembly can reach them directly; the
        /// rest are reached only through Commands.
        /// </summary>
        internal ATCommand CmdDial { get; private set; }
        private ATCommand CmdDialDigits { get; set; }
        private ATCommand CmdAnswer { get; set; }

        private ATCommand CmdDrop { get; set; }

        private ATCommand CmdDropSignalling { get; set; }

        private ATCommand CmdRedirect { get; set; }
        private ATCommand CmdBlindTransfer { get; set; }
        private ATCommand CmdConsultationRelease { get; set; }
        private ATCommand CmdConsultationTransfer { get; set; }
        private ATCommand CmdConsultationConference { get; set; }
        internal ATCommand CmdConsultation { get; private set; }
        private ATCommand CmdHold { get; set; }
        private ATCommand CmdUnhold { get; set; }
        private ATCommand CmdSwapHold { get; set; }
        private ATCommand CmdSetupConference { get; set; }
        internal ATCommand CmdSetupConferenceMemberAdd { get; set; }
        private ATCommand CmdConferenceMemberAdd { get; set; }
        private ATCommand CmdConferenceMemberRemove { get; set; }

        private ATCommand CmdPhoneHandover { get; set; }

        /// <summary>
        /// Returns the commands for this call.
        /// </summary>
        public IReadOnlyList<ATCommand> Commands => m_commands;

        /// <summary>
        /// Example: with Owner in CS_SIGNALLING, Redirect returns 2, while Hold is not listed and
        /// returns int.MaxValue. A null Owner or command also yields int.MaxValue.
        /// </summary>
        private int GetOrder(ATCommand a_cmd)
        {
            if (Owner is not null && a_cmd is not null && m_order.TryGetValue(Owner.State, out List<ATCommandId> order))
            {
                int idx = order.IndexOf(a_cmd.CommandId);
                if (idx >= 0)
                    return idx;
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Reports whether Owner belongs to a consultation pair. With a_connected set, the
        /// consultation side must be connected: in the first branch that is the found call, in the
        /// second it is Owner itself.
        /// </summary>
        private bool IsConsultation(IATTCall a_call, bool a_connected = false)
        {
            if (Owner is null)
                return false;
            if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTED))
            {
                var call = FindConsultationCall(a_call);
                if (call is not null)
                {
                    return !a_connected || call.State == enumCallStates.CS_CONNECTED;
                }
            }
            else if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTATION)
                )
            {
                var call = FindConsultedCall(a_call);
                if (call is not null)
                {
                    return !a_connected || Owner.State == enumCallStates.CS_CONNECTED;
                }
            }

            return false;
        }
        /// <summary>
        /// Only the found flag is used here; IsConferenceMemberAddEx also returns the two calls of
        /// the pair.
        /// </summary>
        private bool IsConferenceMemberAdd(IATTCall a_call, bool a_anyconnected = false)
        {
            var tpl = this.IsConferenceMemberAddEx(a_call, a_anyconnected: a_anyconnected);
            return tpl.Item1;
        }

        /// <summary>
        /// Returns (found, first, second) for a conference master and conference-add pair that
        /// includes Owner. Without a_sortconnected the order is (master, add call). With it, the
        /// order is (other call, held call), and the result is false unless one of the two is on
        /// hold. a_anyconnected demands that at least one call is connected.
        /// </summary>
        private Tuple<bool, IATTCall, IATTCall> IsConferenceMemberAddEx(IATTCall a_call, bool a_anyconnected = false, bool a_sortconnected = false)
        {
            if (Owner is null)
                return m_IsConferenceMemberAddEx_false;

            IATTCall other = null;
            if (Owner.HasFlags(enumCallStateFlags.CSA_CONF_MASTER))
                other = FindConfAddCall(a_call);
            else
            if (IsConfAddCall(Owner))
                other = FindConfMasterCall(a_call);

            if (other is null)
                return m_IsConferenceMemberAddEx_false;

            // Example: master and add call both on hold, so neither is connected, and the result
            // is false.
            if (a_anyconnected)
            {
                if (other.State != enumCallStates.CS_CONNECTED && Owner.State != enumCallStates.CS_CONNECTED)
                    return m_IsConferenceMemberAddEx_false;
            }

            // The partner is checked before Owner, so if both are on hold the partner counts as
            // the held call.
            IATTCall onhold = null;
            if (other.State == enumCallStates.CS_ONHOLD)
            {
                onhold = other;
                // The tuple assignment keeps the partner as the held call and makes Owner the
                // other call, so that Item2 holds the call that is not held.
                if (a_sortconnected)
                    (onhold, other) = (other, Owner);
            }
            else
            if (Owner.State == enumCallStates.CS_ONHOLD)
            {
                onhold = Owner;
            }
            // In sorted mode no ordering by role is done; Item3 is always the held call, which
            // ConsultationRelease picks up.
            if (a_sortconnected)
            {
                if (onhold is null)
                    return m_IsConferenceMemberAddEx_false;
                return Tuple.Create(true, other, onhold);
            }

            // Unsorted mode orders by role: the master first, then the add call, so Item3 is
            // always the add call.
            if (Owner.HasFlags(enumCallStateFlags.CSA_CONF_MASTER))
            {
                return Tuple.Create(true, Owner, other);
            }
            else
            {
                return Tuple.Create(true, other, Owner);
            }
        }

        /// <summary>
        /// With no a_call, the consultation call is Owner or the first published
        /// consultation-flagged call on Owner's line. With a_call, the result is whichever of the
        /// two calls has the consultation flag while the other has the consulted flag. A call in
        /// CS_IDLE counts as not found.
        /// </summary>
        private IATTCall FindConsultationCall(IATTCall a_call, bool a_throw = false)
        {
            if (Owner is null)
                return null;

            IATTCall result = null;
            if (a_call is null) // Related to the Owner.
            {
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTATION))
                {
                    result = Owner;
                }
                else
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTED))
                {
                    // This takes the first match in list order; FindConsultedCall picks the most
                    // recently started one instead.
                    result = Owner.Line.CallList.FirstOrDefault(c => c.HasFlags(enumCallStateFlags.CSA_CONSULTATION) && c.IsPublished);
                }
            }
            else // Related to a calls third-party
            {
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTATION)
                    && a_call.HasFlags(enumCallStateFlags.CSA_CONSULTED)
                    )
                {
                    result = Owner;
                }
                else
                if (a_call.HasFlags(enumCallStateFlags.CSA_CONSULTATION)
                    && Owner.HasFlags(enumCallStateFlags.CSA_CONSULTED)
                    )
                {
                    result = a_call;
                }
            }

            if (result is not null && result.State == enumCallStates.CS_IDLE)
                result = null;

            // With a_throw, a missing call becomes an ATTCallException, so execute delegates fail
            // at once instead of calling a method on null.
            if (result is null && a_throw)
                throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);

            return result;
        }

        /// <summary>
        /// Prefers the held call of a conference-add pair; when there is no such pair it falls back
        /// to the consulted call and passes a_throw on. The pair path never throws.
        /// </summary>
        private IATTCall FindConsultedOrConfAddHeldCall(IATTCall a_call, bool a_throw = false)
        {
            if (Owner is null)
                return null;

            var tpl = this.IsConferenceMemberAddEx(a_call, a_sortconnected: true);
            if (tpl.Item1)
            {
                return tpl.Item3;
            }
            else
                return this.FindConsultedCall(a_call, a_throw);
        }

        /// <summary>
        /// Prefers the add call of a conference-add pair (Item3 in unsorted order); when there is
        /// no such pair it falls back to the consultation call.
        /// </summary>
        private IATTCall FindConsultationOrConfAddCall(IATTCall a_call, bool a_throw = false)
        {
            if (Owner is null)
                return null;

            var tpl = this.IsConferenceMemberAddEx(a_call, a_sortconnected: false);
            if (tpl.Item1)
            {
                return tpl.Item3;
            }
            else
                return this.FindConsultationCall(a_call, a_throw);
        }

        /// <summary>
        /// Return the current consulted call in respect to the <paramref name="a_call"/> or the owner if <paramref name="a_call"/> is null.
        /// </summary>
        /// <param name="a_call">Optional call to find consultation related to.</param>
        /// <param name="a_throw">Throw an exception if null should be returned.</param>
        /// <returns>The call or null.</returns>
        private IATTCall FindConsultedCall(IATTCall a_call, bool a_throw = false)
        {
            if (Owner is null)
                return null;

            IATTCall result = null;
            if (a_call is null) // Related to the Owner.
            {
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTED))
                {
                    result = Owner;
                }
                else
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTATION))
                {
                    // When Owner is the consultation call, the most recently started published
                    // consulted call on the line wins.
                    result = Owner.Line.CallList.OrderByDescending(c => c.TimeStarted)
                        .FirstOrDefault(c => c.HasFlags(enumCallStateFlags.CSA_CONSULTED) && c.IsPublished);
                }
            }
            else // Related to a calls third-party
            {
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONSULTATION)
                    && a_call.HasFlags(enumCallStateFlags.CSA_CONSULTED)
                    )
                {
                    result = a_call;
                }
                else
                if (a_call.HasFlags(enumCallStateFlags.CSA_CONSULTATION)
                    && Owner.HasFlags(enumCallStateFlags.CSA_CONSULTED)
                    )
                {
                    result = Owner;
                }
            }

            if (result is not null && result.State == enumCallStates.CS_IDLE)
                result = null;

            if (result is null && a_throw)
                throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);

            return result;
        }

        /// <summary>
        /// With both arguments false, this checks the line's conference flag instead of the call's
        /// flags. Otherwise it passes Owner.HasFlags a mask of the requested conference flags.
        /// </summary>
        private bool IsConference(bool a_master = true, bool a_child = true)
        {
            if (Owner is null)
                return false;

            if (!a_child && !a_master)
            {
                return Owner.Line.Flags.HasFlag(enumLineStates.LSA_CONFERENCE);
            }

            enumCallStateFlags flags = 0;
            if (a_master)
                flags |= enumCallStateFlags.CSA_CONF_MASTER;
            if (a_child)
                flags |= enumCallStateFlags.CSA_CONF_CHILD;

            return Owner.HasFlags(flags);
        }

        /// <summary>
        /// Finds the conference master for Owner, or for the pair Owner forms with a_call. An idle
        /// result counts as not found, and a_throw turns that into an exception.
        /// </summary>
        private IATTCall FindConfMasterCall(IATTCall a_call, bool a_throw = false)
        {
            if (Owner is null)
                return null;

            IATTCall result = null;
            if (a_call is null) // Related to the Owner.
            {
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONF_MASTER))
                {
                    result = Owner;
                }
                else
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONF_CHILD)
                    || IsConfAddCall(Owner))
                {
                    // This takes the first master-flagged call on the line, with no published
                    // check.
                    result = Owner.Line.CallList.FirstOrDefault(c => c.HasFlags(enumCallStateFlags.CSA_CONF_MASTER));
                }
            }
            else // Related to a calls third-party
            {
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)
                    && (a_call.HasFlags(enumCallStateFlags.CSA_CONF_CHILD) || IsConfAddCall(a_call))
                    )
                {
                    result = Owner;
                }
                // This is a separate if rather than else-if, so when both conditions match, a_call
                // overrides the earlier choice of Owner.
                if (a_call.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)
                    && (Owner.HasFlags(enumCallStateFlags.CSA_CONF_CHILD) || IsConfAddCall(Owner))
                    )
                {
                    result = a_call;
                }
            }

            if (result is not null && result.State == enumCallStates.CS_IDLE)
                result = null;

            if (result is null && a_throw)
                throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);

            return result;
        }

        /// <summary>
        /// Decides whether a call can be added to a conference. The line must carry the conference
        /// flag. A non-idle consultation call always qualifies, even with a_connected set. A call
        /// that already has a conference flag never qualifies. Any other call qualifies by state:
        /// only connected when a_connected is set, otherwise connected, dialing, busy or on hold.
        /// </summary>
        private bool IsConfAddCall(IATTCall a_call, bool a_connected = false)
        {
            if (a_call is null)
                return false;

            if (!a_call.Line.Flags.HasFlag(enumLineStates.LSA_CONFERENCE))
                return false;
            if (a_call.State != enumCallStates.CS_IDLE && a_call.HasFlags(enumCallStateFlags.CSA_CONSULTATION))
                return true;
            // Example: on a conference line, a connected call with no consultation or conference
            // flags passes this step, then qualifies through the state check.
            if (a_call.HasFlags(enumCallStateFlags.CSA_CONF_MASTER | enumCallStateFlags.CSA_CONF_CHILD))
                return false;
            if (a_connected)
                return a_call.State == enumCallStates.CS_CONNECTED;
            return a_call.AnyState(enumCallStates.CS_CONNECTED, enumCallStates.CS_DIALING, enumCallStates.CS_DIALING, enumCallStates.CS_BUSY, enumCallStates.CS_ONHOLD);
        }

        /// <summary>
        /// A call can take part in a swap if it allows consultation transfer or is simply
        /// connected.
        /// </summary>
        private bool CanSwapHold(IATTCall a_call)
        {
            if (a_call is null)
                return false;

            return a_call.CanTransfers(enumTransferModes.TRANSFER_CONSULTATION) || a_call.State == enumCallStates.CS_CONNECTED;
        }

        /// <summary>
        /// Finds the conference-add call for Owner, or for the pair Owner forms with a_call;
        /// a_connected is passed to each IsConfAddCall check and narrows candidates to connected
        /// calls. On the owner path only published calls on the line are searched.
        /// </summary>
        private IATTCall FindConfAddCall(IATTCall a_call, bool a_connected = false, bool a_throw = false)
        {
            if (Owner is null)
                return null;

            IATTCall result = null;
            if (a_call is null) // Related to the Owner.
            {
                if (IsConfAddCall(Owner, a_connected))
                {
                    result = Owner;
                }
                else
                if (Owner.HasFlags(enumCallStateFlags.CSA_CONF_MASTER))
                {
                    result = Owner.Line.CallList.FirstOrDefault(c => IsConfAddCall(c, a_connected) && c.IsPublished);
                }
            }
            else // Related to a calls third-party
            {
                if (IsConfAddCall(Owner, a_connected)
                    && a_call.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)
                    )
                {
                    result = Owner;
                }
                else
                if (IsConfAddCall(a_call, a_connected)
                    && Owner.HasFlags(enumCallStateFlags.CSA_CONF_MASTER)
                    )
                {
                    result = a_call;
                }
            }

            if (result is not null && result.State == enumCallStates.CS_IDLE)
                result = null;

            if (result is null && a_throw)
                throw new ATTCallException(ResX.Ids_Ex_call_InvalidStateObj);

            return result;
        }

        /// <summary>
        /// Raises a change of all features on every command so bound views re-evaluate the
        /// predicates and texts; both branches do the same.
        /// </summary>
        private void Update()
        {
            if (Owner == null)
            {
                m_commands.ForEach(c => c.RaiseFeaturesChanged(ATCommand.Feature.All));
                return;
            }

            m_commands.ForEach(c => c.RaiseFeaturesChanged(ATCommand.Feature.All));
        }

        /// <summary>
        /// Called by sibling call extensions; it only refreshes this instance and does not call
        /// FireUpdateRelated, so changes do not echo back and forth between calls.
        /// </summary>
        private void UpdateRelated(ATTCallCommands a_commands)
        {
            Update();
        }

        /// <summary>
        /// Each change refreshes this call's commands, then those of the line and the other calls,
        /// because their predicates read this call's state and flags through the Find* helpers.
        /// </summary>
        private void OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
        {
            Update();
            FireUpdateRelated();

            // Once the call goes idle, the handler unsubscribes; m_attacheOnce stays 1, so Attach
            // will not subscribe again.
            if (a_nNewState == enumCallStates.CS_IDLE)
                a_call.OnCallChange -= OnCallChange;
        }

        /// <summary>
        /// The line-level command extension, if present, gets the same refresh request as the
        /// sibling calls; calls without an ATTCallCommands extension are skipped.
        /// </summary>
        private void FireUpdateRelated()
        {
            var lineCmds = Owner.Line.Extensions.Find<ATTLineCommands>();
            if (lineCmds != null) lineCmds.UpdateRelated(this);

            Owner.Line.CallList.Where(c => c != Owner)
                .Select(c => c.Extensions.Find<ATTCallCommands>())
                .Where(ce => ce is not null)
                .ForEach(ce => ce.UpdateRelated(this));
        }

        /// <summary>
        /// Init mode, used by the constructor, only sets Owner while it is unset and no
        /// subscription exists. Attach mode needs a matching owner, throws
        /// ArgumentOutOfRangeException for a different call, and returns quietly when either is
        /// null.
        /// </summary>
        private void AttachOnce(IATTCall a_owner, bool a_init = true)
        {
            if (a_init)
            {
                if (Owner == null && m_attacheOnce == 0)
                {
                    Owner = a_owner;
                }
                return;
            }

            if (a_owner == null) return;
            if (Owner == null) return;
            if (a_owner != Owner) throw new ArgumentOutOfRangeException(nameof(a_owner));
            // The compare-exchange lets only the first of several concurrent Attach calls
            // subscribe and run Update.
            if (Interlocked.CompareExchange(ref m_attacheOnce, 1, 0) != 0) return;
            a_owner.OnCallChange += OnCallChange;
            Update();
        }

        /// <summary>
        /// Attach to owner if needed or successfully constructed externally.
        /// </summary>
        public void Attach(IATTCall a_owner)
        {
            // IExtension.Attach is called by the owner's extension collection when this extension
            // is added; it subscribes to call changes and raises an initial Update.
            AttachOnce(a_owner, false);
        }

        /// <summary>
        /// Detach from owner.
        /// </summary>
        public void Detach(IATTCall a_owner)
        {
            // Ignored unless a_owner is the current owner. After this, the Owner-null checks make
            // the predicates false, and Attach cannot reattach, because it returns early while
            // Owner is null.
            if (a_owner is not null && Owner == a_owner)
            {
                Owner = null;
                a_owner.OnCallChange -= OnCallChange;
                // The final refresh runs on the thread pool, so Detach returns without waiting for
                // notification handlers.
                Task.Run(() => Update());
            }
        }

        /// <summary>
        /// The string representation of this instance.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return $"ATTCallCommands({Owner})";
        }
    }
}
