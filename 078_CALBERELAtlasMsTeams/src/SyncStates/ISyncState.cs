/*
 * Contract for one sync state: entering it, handling each event while active, leaving it, and its
 * name.
 */
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
   using JetBrains.Annotations;

   internal interface ISyncState
   {
      [NotNull]
      Task HandleNextEventAsync(PresenceSyncEventValues a_values);

      [NotNull]
      Task<bool> EnterAsync();

      [NotNull]
      Task LeaveAsync();

      string Name { get; }
   }
}
