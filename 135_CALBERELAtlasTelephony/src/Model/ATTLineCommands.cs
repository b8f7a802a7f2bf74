/*
 * Builds the commands a telephony line offers: dial a number, a dial selector that forwards to
 * whichever dial-like command suits the line's current calls, and a microphone mute toggle on the
 * line's phone. The constructor stores the line as owner. Attach subscribes once to the line's
 * change event and to its phone's change event, then refreshes. Line changes refresh all three
 * commands, while phone changes refresh only mute, and only when the microphone feature or the
 * masked phone state changed. Detach unsubscribes both, clears the owner and refreshes on a
 * thread-pool task.
 */
namespace CALBEREL.Atlas.Telephony.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;

    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Model;

    public class ATTLineCommands : IExtension<IATTLine> {
        private readonly List<ATCommand> m_commands;
        /// <summary>
        /// Stays 0 until Attach subscribes, then is set to 1 by CompareExchange; the guard works
        /// exactly as in the conference member commands.
        /// </summary>
        int m_attacheOnce;

        private IATTLine Owner { get; set; }

        // ----------------------------------------------------------------------

        private ATCommand CmdDial { get; set; }
        private ATCommand CmdDialCommandSelector { get; set; }
        private ATCommand CmdMute { get; set; }

        // ----------------------------------------------------------------------

        public IReadOnlyList<ATCommand> Commands { get { return m_commands; } }

        // ----------------------------------------------------------------------

        public ATTLineCommands(IATTLine a_line) {
            if(a_line == null) { throw new ArgumentNullException(nameof(a_line)); }
            // ----------------------------------------------------------------------
            this.CmdDial = new ATCommand<ATTCallNumber>(
                ATCommandId.Dial,
                (c, cd) =>
                    Owner.MakeCallAsync(
                        c,
                        new ATTMakeCallParams() {
                            AutoPublish = cd.GetCommandData<bool>("CallAutoPublish", true),
                            OnPreCallPublish = cd.GetCommandData<Action<IATTCall, int>>("CallPrePublish", null),
                            ConferenceRoom = cd.GetCommandData<ATGuid?>("ConferenceRoom")
                        }),
                (c, cd) => (!ATTCallNumber.IsNullOrEmpty(c) || cd.IsNewContext()) && Owner.CanMakeCall,
                (c, cd) => Owner != null && Owner.AnyState(enumLineStates.LS_ONHOOK, enumLineStates.LS_OFFHOOK),
                null,
                (c, cd) => ATTCallNumber.IsNullOrEmpty(c) ? ResX.Ids_Cmd_DialOrMakeCall : c.DisplayNumber,
                (c, cd) => ResX.Ids_Cmd_DialOrMakeCallTTObj,
                (c, cd) => 0,
                ATCommand.Feature.Context | ATCommand.Feature.SearchPanel,
                ATCommand.Feature.All
            );

            // Each callback calls GetDialCommand again, so the target command can differ between a
            // CanExecute check and the later Execute if the calls change state in between.
            this.CmdDialCommandSelector = new ATCommand<ATTCallNumber>(
                ATCommandId.DialCommandSelector,
                (c, cd) => GetDialCommand(cd).Execute(c, cd),
                (c, cd) => GetDialCommand(cd).CanExecute(c, cd),
                (c, cd) => GetDialCommand(cd).IsVisible(c, cd),
                null,
                (c, cd) => GetDialCommand(cd).GetCommandText(c, cd),
                (c, cd) => GetDialCommand(cd).GetToolTipText(c, cd),
                (c, cd) => 0,
                ATCommand.Feature.SearchPanel,
                ATCommand.Feature.All
            );

            // ----------------------------------------------------------------------
            this.CmdMute = new ATCommand(
                ATCommandId.PhoneMute,
                (c) => Phone.SetFeatureAsync(enumFeatures.FEATURE_VOL_MIC, enumFeatureStates.FEATURESTATE_TOGGLE),
                null,
                (c) => Phone.GetFeatureState(enumFeatures.FEATURE_VOL_MIC) != enumFeatureStates.FEATURESTATE_UNKNOWN,
                (c) => Phone.GetFeatureState(enumFeatures.FEATURE_VOL_MIC) == enumFeatureStates.FEATURESTATE_ON,
                (c) => Phone.GetFeatureState(enumFeatures.FEATURE_VOL_MIC) == enumFeatureStates.FEATURESTATE_ON ? ResX.Ids_Cmd_UnmuteObj : ResX.Ids_Cmd_MuteObj,
                (c) => Phone.GetFeatureState(enumFeatures.FEATURE_VOL_MIC) == enumFeatureStates.FEATURESTATE_ON ? ResX.Ids_Cmd_UnmuteTTObj : ResX.Ids_Cmd_MuteTTObj,
                (c) => 1,
                ATCommand.Feature.SearchPanel,
                ATCommand.Feature.All
            );

            // ----------------------------------------------------------------------

            m_commands = new List<ATCommand> {
                    CmdDial,
                    CmdDialCommandSelector,
                    CmdMute
            };

            // ----------------------------------------------------------------------

            AttachOnce(a_line);
        }

        // ----------------------------------------------------------------------

        ATCommand GetDialCommand(IATCommandData a_data) {
            // Chooses a target by line state. Example: the line is connected, has no conference
            // flag and its first call carries ATTCallCommands; the selector then shows and runs
            // that call's consultation command.
            if (Owner != null) {
                // auto conference or consultation
                if (Owner.State == enumLineStates.LS_CONNECTED && (a_data == null || a_data.GetCommandData("AutoConsultation", true))) {
                    // For a conference line, the first call flagged as a conference child supplies
                    // its add-member setup command.
                    if ((Owner.Flags & enumLineStates.LSA_CONFERENCE) != 0) {
                        var conferenceMember = Owner.CallList.FirstOrDefault(c => c.HasFlags(enumCallStateFlags.CSA_CONF_CHILD));
                        if (conferenceMember != null) {
                            var conferenceCommands = conferenceMember.Extensions.Find<ATTCallCommands>();
                            if (conferenceCommands != null) {
                                return conferenceCommands.CmdSetupConferenceMemberAdd;
                            }
                        }
                    }
                    else {
                        // Without the conference flag, the first entry of Calls() supplies its
                        // consultation command.
                        var calls = Owner.Calls();
                        if (calls.Count > 0) {
                            var call = calls[0].Extensions.Find<ATTCallCommands>();
                            if (call != null) {
                                return call.CmdConsultation;
                            }
                        }
                    }
                    // When the line is connected but no call has a suitable command extension, the
                    // result is the plain dial command, and the additional-call search below is
                    // skipped.
                    return CmdDial;
                }

                // additional call
                var activeCall = Owner.CallList.FirstOrDefault(c => c.State == enumCallStates.CS_CONNECTED);
                if (activeCall != null) {
                    var activeCommands = activeCall.Extensions.Find<ATTCallCommands>();
                    if (activeCommands != null) {
                        return activeCommands.CmdDial;
                    }
                }
            }
            // Without an owner, or when no connected call has command extensions, the selector
            // falls back to this line's own dial command.
            return CmdDial;
        }

        // ----------------------------------------------------------------------

        void OnLineChange(IATTLine a_line, enumLineStates a_nNewState, enumLineStates a_nOldState, enumLineChange a_nLineChange, enumFeatures a_nChangedFeatures) {
            Update();
        }

        // ----------------------------------------------------------------------

        void OnPhoneChange(object sender, ATTPhoneEventArgs e) {
            // XOR of old and new state keeps only the bits that differ, and PS_MASK limits them to
            // the relevant ones. Example: old and new states equal within the mask give 0, so no
            // refresh happens unless the microphone feature changed.
            if ((e.ChangedFeatures & enumFeatures.FEATURE_VOL_MIC) != 0 || (((e.NewState ^ e.OldState) & enumPhoneStates.PS_MASK) != 0)) {
                CmdMute.RaiseFeaturesChanged();
            }
        }

        // ----------------------------------------------------------------------

        void Update() {
            if (Owner == null) {
                m_commands.ForEach(c => c.RaiseFeaturesChanged());
                return;
            }

            m_commands.ForEach(c => c.RaiseFeaturesChanged());
        }


        // ----------------------------------------------------------------------

        internal void UpdateRelated(ATTCallCommands a_commands) {
            // The argument is ignored; any related change refreshes all line commands.
            Update();
        }

        // ----------------------------------------------------------------------

        private IATTPhone Phone {
            get {
                // Yields null when there is no owner or when reading Phone throws, so Attach and
                // Detach check for null before touching events.
                try {
                    return Owner?.Phone;
                }
                catch {
                }
                return null;
            }
        }

        // ----------------------------------------------------------------------

        void AttachOnce(IATTLine a_owner, bool a_init = true) {
            if (a_init) {
                if (Owner == null && m_attacheOnce == 0) {
                    Owner = a_owner;
                }
                return;
            }

            if (a_owner == null || Owner == null) { return; }
            if (a_owner != Owner) { throw new ArgumentOutOfRangeException(nameof(a_owner)); }
            if (Interlocked.CompareExchange(ref m_attacheOnce, 1, 0) != 0) { return; }

            a_owner.OnLineChange += OnLineChange;
            // The phone is read once here. If it is null at attach time, no phone subscription is
            // made, and mute refreshes only through line changes.
            var phone = Phone;
            if (phone != null) {
                phone.OnPhoneChange += OnPhoneChange;
            }
            Update();
        }

        // ----------------------------------------------------------------------

        public void Attach(IATTLine a_owner) {
            AttachOnce(a_owner, false);
        }

        // ----------------------------------------------------------------------

        public void Detach(IATTLine a_owner) {
            if (a_owner != null && Owner == a_owner) {
                // Read before Owner is cleared, because Phone goes through Owner and would return
                // null afterwards, leaving the phone handler attached.
                var phone = Phone;

                Owner = null;
                a_owner.OnLineChange -= OnLineChange;
                if (phone != null) {
                    phone.OnPhoneChange -= OnPhoneChange;
                }
                // The final refresh runs on the thread pool, after the owner is cleared and both
                // handlers are removed.
                Task.Run(() => { Update(); });
            }
        }

        // ----------------------------------------------------------------------

        public override string ToString() {
            // With no owner, string.Format renders the null argument as empty text, giving
            // "ATTLineCommands()".
            return string.Format("ATTLineCommands({0})", Owner);
        }
    }
}
