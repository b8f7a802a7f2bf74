/*
 * Holds the state where Teams and XPhone are both in do-not-disturb, and mirrors whichever side
 * leaves DND first onto the other side. It then waits a reaction time and moves to
 * NothingSyncedSyncState. EnterAsync records whether the Teams DND was forced.
 * HandleNextEventAsync stores each event's values and then runs its checks against the context's
 * current presences. If both sides drop DND at once, it switches straight away without waiting.
 * LeaveAsync cancels any delayed switch still pending.
 */
using System;
using System.Threading.Tasks;
using static CALBEREL.Atlas.MsTeams.SyncStates.XPhoneCallSyncedSyncState;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class BothDndSyncState : SyncState
    {
        /// <summary>
        /// Once either of these two flags is set, neither mirroring branch runs again, so only one
        /// side's exit from DND is ever mirrored.
        /// </summary>
        private bool m_hasXPhoneAlreadyLeftDnd;
        private bool m_hasTeamsAlreadyLeftDnd;
        /// <summary>
        /// Captured in EnterAsync. A Teams exit is copied to XPhone only if Teams DND was forced
        /// both on entry and at the moment Teams leaves DND.
        /// </summary>
        private bool m_forcedTeamsDnd;

        public BothDndSyncState(ISyncContext a_context) : base(a_context)
        { }

        public override Task<bool> EnterAsync()
        {
            m_forcedTeamsDnd = Context.CurrentTeamsPresence?.Forced == true;
            return Task.FromResult(false);
        }

        public override async Task HandleNextEventAsync(PresenceSyncEventValues a_values)
        {
            if (await SwichToStopOrOfflineAsync(a_values))
                return;

            Context.SetAllCurrentValuesAndClearPendings(a_values);

            // This branch runs first, so if both sides leave DND in the same event it sets
            // m_hasXPhoneAlreadyLeftDnd and the Teams branch below is skipped.
            if (!m_hasXPhoneAlreadyLeftDnd && !m_hasTeamsAlreadyLeftDnd && HasXPhoneLeftTheStateDnd())
            {
                m_hasXPhoneAlreadyLeftDnd = true;
                // If XPhone went to Available or Offline, the Teams presence is reset. Any other
                // XPhone status is copied to Teams as its equivalent presence, with its own
                // reaction time.
                if (Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Available || Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Offline)
                {
                    await Context.Teams.ResetPresenceAsync();
                    SwitchDelayedToNothingSyncedState(PresenceSync.TeamsResetReactionTime);
                }
                else
                {
                    await Context.Teams.SetPresenceAsync(PresenceSync.GetEquivalent(Context.CurrentXPhonePresence));
                    SwitchDelayedToNothingSyncedState(PresenceSync.TeamsSetPresenceReactionTime);
                }
            }
            if (!m_hasXPhoneAlreadyLeftDnd && !m_hasTeamsAlreadyLeftDnd && HasTeamsLeftTheStateDnd())
            {
                m_hasTeamsAlreadyLeftDnd = true;
                if (m_forcedTeamsDnd && Context.CurrentTeamsPresence?.Forced == true)
                {
                    await Context.XPhone.CreateAppointmentAsync(PresenceSync.GetEquivalent(Context.CurrentTeamsPresence.Value.Availability));
                }
                // The delayed switch is scheduled whether or not an appointment was created.
                SwitchDelayedToNothingSyncedState(PresenceSync.XPhoneCreateAppointmentReactionTime);
            }

            // This can switch before the delayed switch fires. LeaveAsync then cancels that
            // pending timer.
            if (SwitchToNothingSynced())
                await Context.SetStateAsync(new NothingSyncedSyncState(Context), a_values);
        }

        private bool HasXPhoneLeftTheStateDnd()
        {
            return Context.CurrentXPhonePresence != XPhoneAvailabilityStatus.DoNotDisturb;
        }

        private bool HasTeamsLeftTheStateDnd()
        {
            // Tests Activity, while SwitchToNothingSynced tests Availability. An unknown Teams
            // presence does not count as leaving DND.
            return Context.CurrentTeamsPresence.HasValue && Context.CurrentTeamsPresence.Value.Activity != TeamsConnection.Activities.DoNotDisturb;
        }

        private bool SwitchToNothingSynced()
        {
            // True when the Teams presence is unknown, or when neither side's availability is DND
            // any more.
            return Context.CurrentTeamsPresence == null || (Context.CurrentTeamsPresence.Value.Availability != TeamsConnection.Availabilities.DoNotDisturb && Context.CurrentXPhonePresence != XPhoneAvailabilityStatus.DoNotDisturb);
        }


        public override Task LeaveAsync()
        {
            AbortSwitchDelayedToState();
            return Task.CompletedTask;
        }

        
    }
}
