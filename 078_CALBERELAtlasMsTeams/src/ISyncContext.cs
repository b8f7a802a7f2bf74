/*
 * Defines the shared context that sync states work against: logging, the Teams and XPhone
 * connections, the sync flags, a stop signal, and the last known connection, presence and
 * telephone values of both sides. States also call it to hand over to the next state.
 */
namespace CALBEREL.Atlas.MsTeams
{
   using System.Threading.Tasks;
   using CALBEREL.Atlas.Connection;
   using CALBEREL.Atlas.MsTeams.Log;
   using CALBEREL.Atlas.MsTeams.SyncStates;
   using CALBEREL.Atlas.UserService;

   internal interface ISyncContext
   {
      ILog Log { get; }

      ITeamsConnection  Teams  { get; }
      IXPhoneConnection XPhone { get; }

      XP4TeamsSyncModel.SyncFlags SyncFlags { get; }

      bool StopSync { get; }

      ATConnectionState CurrentTeamsConnectionState { get; }
      TeamsPresence? CurrentTeamsPresence { get; }
      ATConnectionState CurrentXPhoneConnectionState { get; }
      XPhoneAvailabilityStatus CurrentXPhonePresence { get; }
      USMDataTelephoneState CurrentXPhoneTelephoneState { get; } 

      /// <summary>
      /// Takes event values along with the next state; SetStateSynchronizedAsync takes only the
      /// state.
      /// </summary>
      Task SetStateAsync(ISyncState a_state, PresenceSyncEventValues a_values);
      Task SetStateSynchronizedAsync(ISyncState a_state);

      void SetAllCurrentValuesAndClearPendings(PresenceSyncEventValues a_values);
      void SetCurrentConnectionStateAndClearPendings(PresenceSyncEventValues a_values);
   }
}
