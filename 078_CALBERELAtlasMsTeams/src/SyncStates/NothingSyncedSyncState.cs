/*
 * Serves as the idle state and also holds the shared rules that decide which synchronizing state
 * applies to the current presences. HandleNextEventAsync first handles stop and offline, then
 * stores the event. It then asks HasToPerformStateSwitch for a next state and passes it the Teams
 * presence from before the update. The static predicates are also reused by the call-synced and
 * DND states, with flags that ignore XPhone DND or count an unforced meeting as a call. Although
 * the chain tests call states first, each call predicate returns false when a DND predicate holds.
 * DND therefore wins over calls.
 */
using CALBEREL.Atlas.UserService;
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class NothingSyncedSyncState : SyncState
    {
        public NothingSyncedSyncState(ISyncContext a_context) : base(a_context)
        { }

        public override Task<bool> EnterAsync()
        {
            return Task.FromResult(true);
        }

        public override async Task HandleNextEventAsync(PresenceSyncEventValues a_values)
        {
            if (await SwichToStopOrOfflineAsync(a_values))
                return;

            // Read before the update so TeamsCallSyncedSyncState learns which activity Teams had
            // before the call began.
            var oldTeamsPresence = Context.CurrentTeamsPresence;
            Context.SetAllCurrentValuesAndClearPendings(a_values);

            // Called without suppressing XPhone DND and without counting an unforced InAMeeting as
            // a call, so a plain meeting never starts TeamsCallSyncedSyncState from here.
            if (HasToPerformStateSwitch(Context, false, false, oldTeamsPresence, out var nextState))
                await Context.SetStateAsync(nextState, a_values);
        }

        public override Task LeaveAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false and leaves a_nextState null when no rule matches. The effective priority
        /// is Teams DND, then XPhone DND, then XPhone call, then Teams call. For example, with both
        /// sync flags set, Teams InACall and XPhone DND: the Teams call and XPhone call checks fail
        /// because of XPhone DND, Teams DND fails, and XPhoneDndSyncState is chosen. With
        /// a_suppressXPhoneDnd true, the same inputs choose TeamsCallSyncedSyncState.
        /// </summary>
        internal static bool HasToPerformStateSwitch(ISyncContext a_context, bool a_suppressXPhoneDnd, bool a_handleInAMeetingAsTeamCall, TeamsPresence? a_previousTeamsPresence, out ISyncState a_nextState)
        {
            a_nextState = null;

            if (SwitchToStateTeamsCallSynced(a_context, a_suppressXPhoneDnd, a_handleInAMeetingAsTeamCall))
                a_nextState = new TeamsCallSyncedSyncState(a_context, a_previousTeamsPresence);

             else if(SwitchToStateXPhoneCallSynced(a_context, a_suppressXPhoneDnd))
                a_nextState = new XPhoneCallSyncedSyncState(a_context);

            else if (SwitchToStateTeamsDndSynced(a_context, a_suppressXPhoneDnd))
                a_nextState = new TeamsDndSyncState(a_context);

            else if (SwitchToStateXPhoneDndSynced(a_context, a_suppressXPhoneDnd))
                a_nextState = new XPhoneDndSyncState(a_context);

            return a_nextState != null;
        }

        internal static bool SwitchToStateTeamsCallSynced(ISyncContext a_context, bool a_suppressXPhoneDnd, bool a_handleInAMeetingAsTeamCall)
        {
            if (!a_context.SyncFlags.HasFlag(XP4TeamsSyncModel.SyncFlags.SyncPhoneState))
                return false;

            if (!a_context.CurrentTeamsPresence.HasValue)
                return false;

            if (SwitchToStateXPhoneDndSynced(a_context, a_suppressXPhoneDnd) || SwitchToStateTeamsDndSynced(a_context, a_suppressXPhoneDnd))
                return false;

            // If XPhone is busy at the same time, the XPhone call takes precedence over the Teams
            // call.
            if (SwitchToStateXPhoneCallSynced(a_context, a_suppressXPhoneDnd))
                return false;

            return InaTeamsCall(a_context, a_handleInAMeetingAsTeamCall);
        }

        /// <summary>
        /// InACall, InAConferenceCall and Presenting always count as a call. InAMeeting counts only
        /// when not forced and when a_handleInAMeetingAsTeamCall is true. Any other activity, or an
        /// unknown presence, does not count.
        /// </summary>
        internal static bool InaTeamsCall(ISyncContext a_context, bool a_handleInAMeetingAsTeamCall)
        {
            if (!a_context.CurrentTeamsPresence.HasValue)
                return false;

            switch (a_context.CurrentTeamsPresence.Value.Activity)
            {
                case TeamsConnection.Activities.InACall:
                case TeamsConnection.Activities.InAConferenceCall:
                case TeamsConnection.Activities.Presenting:
                    return true;

                case TeamsConnection.Activities.InAMeeting:
                    if (a_context.CurrentTeamsPresence.Value.Forced)
                        return false;

                    return a_handleInAMeetingAsTeamCall;

                default:
                    return false;
            }
        }

        internal static bool SwitchToStateXPhoneCallSynced(ISyncContext a_context, bool a_suppressXPhoneDnd)
        {
            if (!a_context.SyncFlags.HasFlag(XP4TeamsSyncModel.SyncFlags.SyncPhoneState))
                return false;

            if (!a_context.CurrentTeamsPresence.HasValue)
                return false;

            if (SwitchToStateXPhoneDndSynced(a_context, a_suppressXPhoneDnd) || SwitchToStateTeamsDndSynced(a_context, a_suppressXPhoneDnd))
                return false;

            // Busy is tested as a flag, so combined telephone states still count.
            return a_context.CurrentXPhoneTelephoneState.HasFlag(USMDataTelephoneState.Busy);
        }

        internal static bool SwitchToStateTeamsDndSynced(ISyncContext a_context, bool a_suppressXPhoneDnd)
        {
            if (!a_context.SyncFlags.HasFlag(XP4TeamsSyncModel.SyncFlags.SyncPresenceState))
                return false;

            // Wait a while until teams reports really a presence state
            if (!a_context.CurrentTeamsPresence.HasValue)
                return false;

            return a_context.CurrentTeamsPresence.Value.Availability == TeamsConnection.Availabilities.DoNotDisturb;
        }

        /// <summary>
        /// Unlike the other predicates, this one does not need a known Teams presence.
        /// </summary>
        internal static bool SwitchToStateXPhoneDndSynced(ISyncContext a_context, bool a_suppressXPhoneDnd)
        {
            if (a_suppressXPhoneDnd)
                return false;

            if (!a_context.SyncFlags.HasFlag(XP4TeamsSyncModel.SyncFlags.SyncPresenceState))
                return false;

            return a_context.CurrentXPhonePresence == XPhoneAvailabilityStatus.DoNotDisturb;
        }
    }
}
