/*
 * Mirrors a Teams do-not-disturb onto XPhone by creating an XPhone DND appointment on entry. It
 * watches which side leaves DND first. If Teams leaves, it either removes the appointment and
 * heads for TeamsCallSynced or NothingSynced, or copies a forced Teams availability to XPhone. If
 * XPhone leaves DND after having shown it, the XPhone status is copied back to Teams. Each path
 * picks m_nextState once and starts a delayed switch. If both sides are out of DND before the
 * delay ends, the switch happens at once. LeaveAsync cancels the pending timer.
 */
using System;
using System.Threading.Tasks;
using static CALBEREL.Atlas.MsTeams.SyncStates.XPhoneCallSyncedSyncState;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class TeamsDndSyncState : SyncState
    {
        private bool m_xphoneSwitchedToDnd;
        private UserPresence.IAUPAppointment m_createdAppointment = null;
        private bool m_forcedDnd;
        /// <summary>
        /// Set only once per state. While it is set, StateChangeDetected stops both reaction blocks
        /// from running again.
        /// </summary>
        private ISyncState m_nextState;

        public TeamsDndSyncState(ISyncContext a_context) : base(a_context)
        { }

        public override async Task<bool> EnterAsync()
        {
            try
            {
                m_forcedDnd = Context.CurrentTeamsPresence?.Forced == true;
                m_createdAppointment = await Context.XPhone.CreateAppointmentAsync(XPhoneAvailabilityStatus.DoNotDisturb);
            }
            catch (Exception ex)
            {
                Context.Log.LogException(ex);
            }

            return false;
        }

        public override async Task HandleNextEventAsync(PresenceSyncEventValues a_values)
        {
            if (await SwichToStopOrOfflineAsync(a_values))
                return;

            var previousTeamsPresence = Context.CurrentTeamsPresence;
            Context.SetAllCurrentValuesAndClearPendings(a_values);

            // Teams left DND by availability and no switch has been scheduled yet.
            if (!StateChangeDetected && Context.CurrentTeamsPresence.HasValue && Context.CurrentTeamsPresence.Value.Availability != TeamsConnection.Availabilities.DoNotDisturb)
            {
                // The appointment is removed unless Teams is forced now, the DND was forced on
                // entry, and no other state applies when XPhone DND is ignored. Example: Teams
                // moves from forced DND to an unforced InACall with phone sync on. This takes the
                // delete path, and because the Teams-call check passes with XPhone DND suppressed,
                // TeamsCallSyncedSyncState is chosen.
                if (!Context.CurrentTeamsPresence.Value.Forced || !m_forcedDnd || NothingSyncedSyncState.HasToPerformStateSwitch(Context, true, false, null, out var _))
                {
                    // Surpress one xphone dnd
                    await Context.XPhone.DeleteAppointmentAsync(m_createdAppointment);
                    if (NothingSyncedSyncState.SwitchToStateTeamsCallSynced(Context, true, false))
                    {
                        m_nextState = new TeamsCallSyncedSyncState(Context, previousTeamsPresence);
                    }
                    else
                    {
                        m_nextState = new NothingSyncedSyncState(Context);
                    }
                    SwitchDelayedToState(PresenceSync.XPhoneDeleteAppointmentReactionTime, m_nextState);
                }
                else
                {
                    // The forced case: the new Teams availability is copied to XPhone as a further
                    // appointment.
                    await Context.XPhone.CreateAppointmentAsync(PresenceSync.GetEquivalent(Context.CurrentTeamsPresence.Value.Availability));
                    m_nextState = new NothingSyncedSyncState(Context);
                    SwitchDelayedToState(PresenceSync.XPhoneCreateAppointmentReactionTime, m_nextState);
                }
            }

            // Records that XPhone showed DND at some point, so a later exit from DND can be told
            // apart from XPhone not having reached DND yet.
            if (!m_xphoneSwitchedToDnd && Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.DoNotDisturb)
            {
                m_xphoneSwitchedToDnd = true;
            }
            // Skipped when the Teams branch above has already scheduled a switch in this same
            // event.
            if (!StateChangeDetected && m_xphoneSwitchedToDnd && Context.CurrentXPhonePresence != XPhoneAvailabilityStatus.DoNotDisturb)
            {
                if (Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Available || Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Offline)
                {
                    await Context.Teams.ResetPresenceAsync();
                    m_nextState = new NothingSyncedSyncState(Context);
                    SwitchDelayedToState(PresenceSync.TeamsResetReactionTime, m_nextState);
                }
                else
                {
                    await Context.Teams.SetPresenceAsync(PresenceSync.GetEquivalent(Context.CurrentXPhonePresence));
                    m_nextState = new NothingSyncedSyncState(Context);
                    SwitchDelayedToState(PresenceSync.TeamsSetPresenceReactionTime, m_nextState);
                }
                m_xphoneSwitchedToDnd = false;
            }
            // Skips the remaining delay once Teams is unknown or both sides are out of DND.
            if (StateChangeDetected && SwitchImmediateToNextState())
                await Context.SetStateAsync(m_nextState, a_values);
            
        }

        public override Task LeaveAsync()
        {
            try
            {
                AbortSwitchDelayedToState();
            }
            catch (Exception ex)
            {
                Context.Log.LogException(ex);
            }
            return Task.CompletedTask;
        }

        private bool StateChangeDetected => m_nextState != null;

        private bool SwitchImmediateToNextState()
        {
            if (!Context.CurrentTeamsPresence.HasValue)
                return true;

            if (Context.CurrentTeamsPresence.Value.Availability != TeamsConnection.Availabilities.DoNotDisturb && Context.CurrentXPhonePresence != XPhoneAvailabilityStatus.DoNotDisturb)
                return true;

            return false;
        }
    }
}
