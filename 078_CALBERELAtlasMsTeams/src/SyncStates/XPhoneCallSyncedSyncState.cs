/*
 * Active while the XPhone phone is busy. On entry it publishes a Busy/InACall endpoint presence to
 * Teams, and on leaving it deletes that endpoint. Errors from either call are logged, not
 * rethrown. It returns to NothingSyncedSyncState once the shared XPhone-call rule no longer holds.
 * That happens when the phone is no longer busy, phone sync is off, Teams presence is unknown, or
 * either side shows DND.
 */
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class XPhoneCallSyncedSyncState : SyncState
    {
        public XPhoneCallSyncedSyncState(ISyncContext a_context) : base(a_context)
        { }

        public override async Task<bool> EnterAsync()
        {
            try
            {
                await Context.Teams.SetEndpointPresenceAsync((TeamsConnection.Availabilities.Busy, TeamsConnection.Activities.InACall));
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

            if (SwitchToStateNothingSynced())
                await Context.SetStateAsync(new NothingSyncedSyncState(Context), a_values);
        }

        public override async Task LeaveAsync()
        {
            try
            {
                await Context.Teams.DeleteEndpointAsync();
            }
            catch (Exception ex)
            {
                Context.Log.LogException(ex);
            }
        }

        private bool SwitchToStateNothingSynced()
        {
            return !NothingSyncedSyncState.SwitchToStateXPhoneCallSynced(Context, false);
        }
    }
}
