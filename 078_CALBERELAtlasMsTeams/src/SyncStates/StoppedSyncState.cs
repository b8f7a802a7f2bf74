/*
 * Terminal state entered when a stop is requested. It ignores every event and has no transition
 * out.
 */
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class StoppedSyncState : SyncState
    {
        public StoppedSyncState(ISyncContext a_context) : base(a_context)
        { }


        public override Task HandleNextEventAsync(PresenceSyncEventValues a_values)
        {
            return Task.CompletedTask;
        }

        public override Task<bool> EnterAsync()
        {
            return Task.FromResult(true);
        }

        public override Task LeaveAsync()
        {
            return Task.CompletedTask;
        }
    }
}
