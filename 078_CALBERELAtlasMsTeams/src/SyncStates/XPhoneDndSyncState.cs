/*
 * Mirrors an XPhone do-not-disturb onto Teams by setting Teams to DND on entry. It then reacts to
 * the first side that leaves DND. If XPhone leaves, Teams is reset or set to the matching
 * presence. If Teams leaves DND after having shown it, the Teams availability is copied to XPhone
 * as an appointment. Both paths schedule a delayed move to NothingSyncedSyncState. The move
 * happens at once when both sides are out of DND or the Teams presence is unknown.
 */
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class XPhoneDndSyncState : SyncState
    {
        private bool m_teamsSwitchedToDnd;
        private bool m_leftByTeams;

        public XPhoneDndSyncState(ISyncContext a_context) : base(a_context)
        { }

        public override async Task<bool> EnterAsync()
        {
            try
            {
                await Context.Teams.SetPresenceAsync((TeamsConnection.Availabilities.DoNotDisturb, TeamsConnection.Activities.DoNotDisturb));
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

            Context.SetAllCurrentValuesAndClearPendings(a_values);

            // Runs on every event while XPhone is out of DND. Each run repeats the Teams call and
            // restarts the delay, because SwitchDelayedToState cancels the pending switch first.
            if (!m_leftByTeams && Context.CurrentXPhonePresence != XPhoneAvailabilityStatus.DoNotDisturb)
            {
                if  (Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Available || Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Offline)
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
            else if (Context.CurrentTeamsPresence.HasValue)
            {
                // Set once Teams reports DND availability. Without this flag, a Teams presence
                // that has not yet turned DND would be taken as Teams leaving DND.
                if (!m_teamsSwitchedToDnd && Context.CurrentTeamsPresence.Value.Availability == TeamsConnection.Availabilities.DoNotDisturb)
                {
                    m_teamsSwitchedToDnd = true;
                }
                if (m_teamsSwitchedToDnd && Context.CurrentTeamsPresence.Value.Availability != TeamsConnection.Availabilities.DoNotDisturb)
                {
                    // A Teams exit to Offline only clears the flag. It is not copied to XPhone.
                    if (Context.CurrentTeamsPresence.Value.Availability != TeamsConnection.Availabilities.Offline)
                    {
                        // From now on the XPhone branch above is skipped, so the XPhone change
                        // caused by this appointment is not copied back to Teams.
                        m_leftByTeams = true;
                        await Context.XPhone.CreateAppointmentAsync(PresenceSync.GetEquivalent(Context.CurrentTeamsPresence.Value.Availability));
                        SwitchDelayedToNothingSyncedState(PresenceSync.XPhoneCreateAppointmentReactionTime);
                    }
                    m_teamsSwitchedToDnd = false;
                }
            }
            if (SwitchToNothingSynced())
                await Context.SetStateAsync(new NothingSyncedSyncState(Context), a_values);
        }

        public override Task LeaveAsync()
        {
            AbortSwitchDelayedToState();
            return Task.CompletedTask;
        }

        private bool SwitchToNothingSynced()
        {
            // && binds tighter than ||, so this is true when the Teams presence is unknown, or
            // when neither side's availability is DND.
            return Context.CurrentTeamsPresence == null || Context.CurrentTeamsPresence.Value.Availability != TeamsConnection.Availabilities.DoNotDisturb && Context.CurrentXPhonePresence != XPhoneAvailabilityStatus.DoNotDisturb;
        }
    }
}
