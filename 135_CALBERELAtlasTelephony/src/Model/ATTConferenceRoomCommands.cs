/*
 * Provides the moderator commands of a conference room (mute all, unmute all and lock toggle) as
 * an extension attached to an ATTConferenceRoom. The constructor builds the commands and records
 * the room as owner. Attach subscribes to room changes once, and room, member and detach events
 * re-raise feature changes on every command so their state is asked for again. The room is
 * followed until it becomes hidden or is detached.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using System.ServiceModel;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Telephony.Model
{
    /// <summary>
    /// Implements the IExtension Attach/Detach pair for a single room.
    /// </summary>
    public class ATTConferenceRoomCommands : IExtension<ATTConferenceRoom>
    {
        private readonly List <ATCommand> m_commands;
        private int m_attacheOnce = 0;

        public ATTConferenceRoomCommands(ATTConferenceRoom a_room)
        {
            if (a_room == null)
                throw new ArgumentNullException(nameof(a_room));

            // Each command only applies when the local member moderates an active room; the number
            // lambdas give the order 1 to 3 shown to users.
            CmdMuteAll = new ATCommand(ATCommandId.ConferenceRoomMuteAll
                , async c => await Owner.MuteAllAsync()
                , c => Owner.CanMuteAll
                , c => Owner?.IsSelfModerator == true && Owner.State == enumConferenceRoomStates.CFRS_ACTIVE
                , null
                , c => ResX.Ids_Cmd_ConferenceRoomMuteAllObj
                , c => ResX.Ids_Cmd_ConferenceRoomMuteAllTTObj
                , c => 1
                , ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText | ATCommand.Feature.Order
                , ATCommand.Feature.All
                );

            CmdUnmuteAll= new ATCommand(ATCommandId.ConferenceRoomUnmuteAll
                , async c => await Owner.UnmuteAllAsync()
                , c => Owner.CanUnmuteAll
                , c => Owner?.IsSelfModerator == true && Owner.State == enumConferenceRoomStates.CFRS_ACTIVE
                , null
                , c => ResX.Ids_Cmd_ConferenceRoomUnmuteAllObj
                , c => ResX.Ids_Cmd_ConferenceRoomUnmuteAllTTObj
                , c => 2
                , ATCommand.Feature.CommandText | ATCommand.Feature.ToolTipText | ATCommand.Feature.Order
                , ATCommand.Feature.All
                );

            // One command toggles the lock: when the room is locked it unlocks, otherwise it
            // locks, and its text and tooltip switch to match.
            CmdLock = new ATCommand(ATCommandId.ConferenceRoomLock
                , async c => await (Owner.StateFlags.HasFlag(enumConferenceRoomStateFlags.CFRA_LOCKED) ? Owner.UnlockAsync() : Owner.LockAsync())
                , c => Owner.CanToggleLock
                , c => Owner?.IsSelfModerator == true && Owner.State == enumConferenceRoomStates.CFRS_ACTIVE
                , c => Owner.StateFlags.HasFlag(enumConferenceRoomStateFlags.CFRA_LOCKED)
                , c => Owner.StateFlags.HasFlag(enumConferenceRoomStateFlags.CFRA_LOCKED) ? ResX.Ids_Cmd_ConferenceRoomUnlockObj : ResX.Ids_Cmd_ConferenceRoomLockObj
                , c => Owner.StateFlags.HasFlag(enumConferenceRoomStateFlags.CFRA_LOCKED) ? ResX.Ids_Cmd_ConferenceRoomUnlockTTObj : ResX.Ids_Cmd_ConferenceRoomLockTTObj
                , c => 3
                , ATCommand.Feature.Order
                , ATCommand.Feature.All
                );

            // Lock comes first in the list, even though its order value is 3.
            m_commands = new List<ATCommand>() {CmdLock, CmdMuteAll, CmdUnmuteAll};

            // Only records the owner; events are not subscribed until Attach is called with the
            // same room.
            AttachOnce(a_room, true);
        }

        public IReadOnlyList <ATCommand> Commands => m_commands;

        private ATTConferenceRoom Owner { get; set; }
        
        private ATCommand CmdMuteAll { get; set; }
        private ATCommand CmdUnmuteAll { get; set; }
        private ATCommand CmdLock { get; set; }
        

        /// <summary>
        /// Raises every feature as changed on each command, so bound views re-read their text,
        /// state and availability.
        /// </summary>
        private void Update()
        {
            m_commands.ForEach(c => c.RaiseFeaturesChanged(ATCommand.Feature.All));
        }

        /// <summary>
        /// Member changes matter only when they can change moderator rights or affect the local
        /// member; a null argument is ignored.
        /// </summary>
        internal void UpdateRelated(ATTConferenceMemberEventArgs e)
        {
            if (e == null)
                return;

            if (e.ChangedStateFlags.HasFlag(enumConferenceMemberStateFlags.CFMA_MODERATOR) || e.Member.IsSelf || e.Member.IsModerator)
            {
                Update();
            }
        }

        private void OnRoomChange(object sender, ATTConferenceRoomEventArgs e)
        {
            Update();
            // A hidden room sends no further updates, so the handlers are removed from the room
            // that raised the event.
            if (e?.NewState == enumConferenceRoomStates.CFRS_HIDDEN)
            {
                e.Room.OnRoomChange -= OnRoomChange;
                e.Room.OnMemberAdd -= OnMemberAdd;
            }
        }

        private void OnMemberAdd(object sender, ATEventArg<ATTConferenceMember> e)
        {
        }

        /// <summary>
        /// With a_init true it only takes the room as owner if none is set and nothing has been
        /// attached yet.
        /// </summary>
        private void AttachOnce(ATTConferenceRoom a_owner, bool a_init = true)
        {
            if (a_init)
            {
                if (Owner == null && m_attacheOnce == 0)
                    Owner = a_owner;
                return;
            }

            if (a_owner == null || Owner == null)
                return;

            // Attaching to any room other than the owner recorded at construction is rejected.
            if (a_owner != Owner)
                throw new ArgumentOutOfRangeException(nameof(a_owner));
            
            // Lets only the first Attach subscribe; Detach does not reset this, so after a detach
            // a later Attach does not subscribe again.
            if (Interlocked.CompareExchange(ref m_attacheOnce, 1, 0) != 0)
                return;

            a_owner.OnRoomChange += OnRoomChange;
            a_owner.OnMemberAdd += OnMemberAdd;
            Update();
        }

        public void Attach(ATTConferenceRoom a_owner)
        {
            AttachOnce(a_owner, false);
        }

        public void Detach(ATTConferenceRoom a_owner)
        {
            if (a_owner == null || a_owner != Owner)
                return;

            Owner = null;
            a_owner.OnRoomChange -= OnRoomChange;
            a_owner.OnMemberAdd -= OnMemberAdd;
            // The refresh runs on a thread-pool task instead of the caller's thread.
            Task.Run(() => Update());

        }
    }
}
