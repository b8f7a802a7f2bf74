/*
 * Builds the four commands a conference member offers (mute toggle, hide toggle, remove, drop) and
 * keeps their state current while the member changes. The constructor only records the member as
 * owner. A later Attach with that same member subscribes once to its change event and raises a
 * features-changed notice on every command. Each member change re-raises those notices, forwards
 * the event to the room's command extension and unsubscribes once the member reaches the deleted
 * state. Detach clears the owner, so the visibility checks that test Owner for null hide the
 * commands.
 */
namespace CALBEREL.Atlas.Telephony.Model {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using CALBEREL.Atlas.Telephony.Conference;
    using CALBEREL.Atlas.Model;

    public class ATTConferenceMemberCommands : IExtension<ATTConferenceMember> {

        private readonly List<ATCommand> m_commands;
        /// <summary>
        /// Stays 0 until Attach subscribes, then is set to 1 atomically; once set, the init path no
        /// longer assigns Owner and further Attach calls do nothing.
        /// </summary>
        int m_attacheOnce;

        public IReadOnlyList<ATCommand> Commands { get { return m_commands; } }

        // ----------------------------------------------------------------------

        private ATTConferenceMember Owner { get; set; }

        // ----------------------------------------------------------------------

        private ATCommand CmdMute { get; set; }
        private ATCommand CmdHide { get; set; }
        private ATCommand CmdKick { get; set; }
        private ATCommand CmdDrop { get; set; }

        // ----------------------------------------------------------------------

        public ATTConferenceMemberCommands(ATTConferenceMember a_member) {
            if (a_member == null) { throw new ArgumentNullException(nameof(a_member)); }

            // The state of the muted flag picks the action: when set, execute unmutes; otherwise
            // it mutes. Text and tooltip flip the same way. The command is visible only while the
            // member is connected and allows toggling.
            this.CmdMute = new ATCommand(
                ATCommandId.ConferenceMemberMute,
                (c) => Owner.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED) != false ? Owner.UnmuteAsync() : Owner.MuteAsync(),
                null,
                (c) => Owner != null && Owner.State == enumConferenceMemberStates.CFMS_CONNECTED && Owner.CanToggleMute,
                (c) => Owner.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED),
                (c) => Owner.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED) ? ResX.Ids_Cmd_ConferenceMemberUnmuteObj : ResX.Ids_Cmd_ConferenceMemberMuteObj,
                (c) => Owner.StateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MUTED) ? ResX.Ids_Cmd_ConferenceMemberUnmuteTTObj : ResX.Ids_Cmd_ConferenceMemberMuteTTObj,
                (c) => 1,
                ATCommand.Feature.SearchPanel,
                ATCommand.Feature.All
            );

            // Same pattern as mute, driven by IsHidden: a hidden member gets UnhideAsync and
            // unhide texts, a visible one gets HideAsync.
            this.CmdHide = new ATCommand(
                ATCommandId.ConferenceMemberHide,
                (c) => Owner.IsHidden != false ? Owner.UnhideAsync() : Owner.HideAsync(),
                null,
                (c) => Owner != null && Owner.State == enumConferenceMemberStates.CFMS_CONNECTED && Owner.CanToggleHide,
                (c) => Owner.IsHidden,
                (c) => Owner.IsHidden ? ResX.Ids_Cmd_ConferenceMemberUnhideObj : ResX.Ids_Cmd_ConferenceMemberHideObj,
                (c) => Owner.IsHidden ? ResX.Ids_Cmd_ConferenceMemberUnhideTTObj : ResX.Ids_Cmd_ConferenceMemberHideTTObj,
                (c) => 1,
                ATCommand.Feature.SearchPanel,
                ATCommand.Feature.All
            );

            // Unlike mute and hide, removal is visible whenever an owner exists, whatever the
            // member's state. Its enablement comes from CanKick.
            this.CmdKick = new ATCommand(
                ATCommandId.ConferenceMemberRemove,
                (c) => Owner.KickAsync(),
                (c) => Owner.CanKick,
                (c) => Owner != null,
                null,
                (c) => ResX.Ids_Cmd_ConferenceMemberRemoveObj,
                (c) => ResX.Ids_Cmd_ConferenceMemberRemoveTTObj,
                (c) => 2,
                ATCommand.Feature.Context | ATCommand.Feature.SearchPanel | ATCommand.Feature.ConferenceRoomMemberList,
                ATCommand.Feature.All
            );

            // Drop folds CanHangup into its visibility check and passes no separate enablement
            // check.
            this.CmdDrop = new ATCommand(
                ATCommandId.Drop,
                (c) => Owner.HangupAsync(),
                null,
                (c) => Owner != null && Owner.CanHangup,
                null,
                (c) => ResX.Ids_Cmd_ConferenceMemberDropObj,
                (c) => ResX.Ids_Cmd_ConferenceMemberDropTTObj,
                (c) => 2,
                ATCommand.Feature.Context | ATCommand.Feature.SearchPanel | ATCommand.Feature.ConferenceRoomMemberList,
                ATCommand.Feature.All
            );

            m_commands = new List<ATCommand> {
                    CmdMute,
                    CmdHide,
                    CmdKick,
                    CmdDrop
            };


            // a_init defaults to true here, so this only stores the owner; no event is subscribed
            // until Attach is called.
            AttachOnce(a_member);
        }

        // ----------------------------------------------------------------------

        void Update() {
            m_commands.ForEach(c => c.RaiseFeaturesChanged());
        }

        // ----------------------------------------------------------------------

        void OnMemberChange(object sender, ATTConferenceMemberEventArgs e) {
            Update();
            FireUpdateRelated(e);
            // Runs after Update and FireUpdateRelated, so the final deleted state still reaches
            // the commands and the room before the handler removes itself from the member carried
            // by the event.
            if (e != null && e.NewState == enumConferenceMemberStates.CFMS_DELETED) {
                e.Member.OnMemberChange -= OnMemberChange;
            }
        }

        // ----------------------------------------------------------------------

        void FireUpdateRelated(ATTConferenceMemberEventArgs e) {
            // The room may have no command extension, in which case the change is not forwarded.
            var roomCommands = Owner.Room.Extensions.Find<ATTConferenceRoomCommands>();
            if (roomCommands != null) {
                roomCommands.UpdateRelated(e);
            }
        }

        // ----------------------------------------------------------------------

        void AttachOnce(ATTConferenceMember a_owner, bool a_init = true) {
            if (a_init) {
                // The owner is set only on first use, before any attach has happened.
                if (Owner == null && m_attacheOnce == 0) {
                    Owner = a_owner;
                }
                return;
            }

            // Returns silently after Detach because Owner is null then, so a detached extension
            // cannot be re-attached.
            if (a_owner == null || Owner == null) { return; }
            // Attaching a member other than the one given to the constructor throws rather than
            // rebinding.
            if (a_owner != Owner) { throw new ArgumentOutOfRangeException(nameof(a_owner)); }
            // CompareExchange swaps 0 for 1 and returns the old value, so only the first caller
            // sees 0 and subscribes; a second Attach sees 1 and returns, which prevents a double
            // subscription.
            if (Interlocked.CompareExchange(ref m_attacheOnce, 1, 0) != 0) { return; }

            a_owner.OnMemberChange += OnMemberChange;
            Update();
        }

        // ----------------------------------------------------------------------

        public void Attach(ATTConferenceMember a_owner) {
            AttachOnce(a_owner, false);
        }

        // ----------------------------------------------------------------------

        public void Detach(ATTConferenceMember a_owner) {
            if (a_owner != null && Owner == a_owner) {
                // Clearing Owner first makes every visibility check false before the refresh.
                // m_attacheOnce stays 1.
                Owner = null;
                a_owner.OnMemberChange -= OnMemberChange;
                // The refresh runs on a thread-pool task, so features-changed notices from Detach
                // arrive on a different thread than the caller's.
                Task.Run(() => { Update(); });
            }
        }
    }
}
