/*
 * Active while the user is in a Teams call. On entry it creates an XPhone appointment that marks
 * the Teams call, and it deletes that appointment when it returns to NothingSyncedSyncState or is
 * left. The constructor records whether the call began from a meeting or a presentation. That
 * choice decides whether a later unforced InAMeeting ends this state. When XPhone DND comes only
 * from its own Teams-pattern appointment, the switch back is delayed until that deletion has had
 * its reaction time.
 */
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.MsTeams.SyncStates
{
    class TeamsCallSyncedSyncState : SyncState
    {
        private UserPresence.IAUPAppointment m_createdAppointment = null;
        private bool m_createdFromMsTeamsPattern = false;
        private XPhoneAvailabilityStatus m_createdAppointmentStatus = XPhoneAvailabilityStatus.PresenceUnknown;
        private bool m_leaveStateSwitchingToInAMeeeting;
        private bool m_xphoneHasLeftAvailable;

        public TeamsCallSyncedSyncState(ISyncContext a_context, TeamsPresence? a_previousTeamsPresence) : base(a_context)
        {
            // True when Teams was InAMeeting or Presenting just before this state. An unforced
            // InAMeeting then no longer counts as a call, so returning to the meeting ends this
            // state.
            m_leaveStateSwitchingToInAMeeeting = a_previousTeamsPresence?.Activity == TeamsConnection.Activities.InAMeeting || a_previousTeamsPresence?.Activity == TeamsConnection.Activities.Presenting;
            Context.Log?.LogInfo($"TeamsCallSyncedSyncState created with m_leaveStateSwitchingToInAMeeeting == {m_leaveStateSwitchingToInAMeeeting}");
        }

        public override async Task<bool> EnterAsync()
        {
            try
            {
                (m_createdAppointment, m_createdFromMsTeamsPattern, m_createdAppointmentStatus) = await Context.XPhone.CreateInATeamsCallAppointmentAsync();
                m_xphoneHasLeftAvailable = false;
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

            // Reads the live XPhone presence instead of the stored value. Once set, the flag stays
            // true for the rest of this state.
            if (Context.XPhone.PresenceState != XPhoneAvailabilityStatus.Available && Context.XPhone.PresenceState != XPhoneAvailabilityStatus.Offline)
                m_xphoneHasLeftAvailable = true;

            if (SwitchToNothingSynced())
            {
                // Evaluated before the appointment is deleted, because
                // MsTeamPatternWithDoNotDisturb needs m_createdAppointment to be non-null. An
                // immediate switch would let NothingSynced keep seeing this state's own XPhone DND
                // and choose XPhoneDndSyncState. After deletion that check is false, so a later
                // event that meets the same condition switches at once.
                var switchDelayed = MsTeamPatternWithDoNotDisturb() && Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.DoNotDisturb;
                if (m_createdAppointment != null)
                {
                    await Context.XPhone.DeleteAppointmentAsync(m_createdAppointment);
                    m_createdAppointment = null;
                }
                if (switchDelayed)
                    SwitchDelayedToNothingSyncedState(PresenceSync.XPhoneDeleteAppointmentReactionTime);
                else
                    await Context.SetStateAsync(new NothingSyncedSyncState(Context), a_values);
            }
        }

        public override async Task LeaveAsync()
        {
            try
            {
                if (m_createdAppointment != null)
                {
                    await Context.XPhone.DeleteAppointmentAsync(m_createdAppointment);
                    m_createdAppointment = null;
                }
                AbortSwitchDelayedToState();
            }
            catch (Exception ex)
            {
                Context.Log.LogException(ex);
            }
        }

        private bool SwitchToNothingSynced()
        {
            // Handles an unforced meeting when the call did not start from a meeting. It stays,
            // unless XPhone left Available/Offline during the call and has since returned to
            // Available or Offline.
            if (Context.CurrentTeamsPresence != null && Context.CurrentTeamsPresence.Value.Activity == TeamsConnection.Activities.InAMeeting && !Context.CurrentTeamsPresence.Value.Forced && !m_leaveStateSwitchingToInAMeeeting)
            {
                if (m_xphoneHasLeftAvailable && (Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Available || Context.CurrentXPhonePresence == XPhoneAvailabilityStatus.Offline))
                {
                    Context.Log.LogInfo("TeamsCallSyncedSyncState switches to NothingSynced even if m_leaveStateSwitchingToInAMeeeting is not set because of xphone is available or offline.");
                    return true;
                }

                Context.Log.LogInfo("TeamsCallSyncedSyncState doesn't switches to NothingSynced because of m_leaveStateSwitchingToInAMeeeting is not set.");
                return false;
            }

            // XPhone DND is ignored only when it comes from this state's own Teams-pattern DND
            // appointment. InAMeeting counts as a call only if the call did not start from a
            // meeting.
            return !NothingSyncedSyncState.SwitchToStateTeamsCallSynced(Context, MsTeamPatternWithDoNotDisturb(), !m_leaveStateSwitchingToInAMeeeting);
        }

        private bool MsTeamPatternWithDoNotDisturb()
        {
            return m_createdAppointment != null && m_createdFromMsTeamsPattern && m_createdAppointmentStatus == XPhoneAvailabilityStatus.DoNotDisturb && Context.CurrentXPhonePresence  == XPhoneAvailabilityStatus.DoNotDisturb;
        }
    }
}
