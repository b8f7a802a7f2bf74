/*
 * Waits until both the XPhone and Teams connections report Connected, then picks the first
 * synchronizing state. It reaches that state through SyncState.SwichToStopOrOfflineAsync whenever
 * either connection drops. Every event is stored, and the stop request is checked before
 * connectivity. On reconnect it removes the in-a-Teams-call appointments and enters
 * BothDndSyncState or NothingSyncedSyncState. While either side is still disconnected it stays in
 * this state.
 */
using CALBEREL.Atlas.Connection;
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class NotConnectedSyncState : SyncState
    {
        public NotConnectedSyncState(ISyncContext a_context) : base(a_context)
        { }

        public override Task<bool> EnterAsync()
        {
            return Task.FromResult(false);
        }

        public override async Task HandleNextEventAsync(PresenceSyncEventValues a_values)
        {
            // Unlike the other states, this one does not call SwichToStopOrOfflineAsync. It stores
            // all values first and then reads the stop flag from the context, not from a_values.
            Context.SetAllCurrentValuesAndClearPendings(a_values);

            if (Context.StopSync)
                await Context.SetStateAsync(new StoppedSyncState(Context), a_values);
            else if (AreXPhoneAndTeamsConnected())
            {
                // Runs before any other synchronizing state is chosen, so appointments left over
                // from an earlier Teams call do not carry into the new session.
                await Context.XPhone.DeleteAllInATeamsCallAppointmentsAsync();
                if (AreXPhoneAndTeamsInPresenceStateDnd())
                {
                    await Context.SetStateAsync(new BothDndSyncState(Context), a_values);
                }
                else
                {
                    await Context.SetStateAsync(new NothingSyncedSyncState(Context), a_values);
                }
            }
        }

        private bool AreXPhoneAndTeamsConnected()
        {
            return Context.CurrentXPhoneConnectionState == ATConnectionState.Connected && Context.CurrentTeamsConnectionState == ATConnectionState.Connected;
        }

        private bool AreXPhoneAndTeamsInPresenceStateDnd()
        {
            // Needs the presence sync flag and a known Teams presence. Teams DND is judged here by
            // Activity, not Availability.
            if (Context.SyncFlags.HasFlag(XP4TeamsSyncModel.SyncFlags.SyncPresenceState) && Context.CurrentTeamsPresence.HasValue)
            {
                return Context.CurrentTeamsPresence.Value.Activity == TeamsConnection.Activities.DoNotDisturb && Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.DoNotDisturb;
            }
            return false;
        }

        public override Task LeaveAsync()
        {
            return Task.CompletedTask;
        }
    }
}
