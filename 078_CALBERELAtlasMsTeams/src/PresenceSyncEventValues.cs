/*
 * Holds one batch of changes: for each of five kinds (Teams connection, XPhone connection, Teams
 * presence, XPhone presence, XPhone telephony) a value plus a pending flag, and a StopSync
 * request. Assigning a value through its property marks it pending, while each Clear method drops
 * only the flag and keeps the value. Merge overlays another batch's pending values so that newer
 * values win, and AnyPending and LogString read the flags.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UserService;
using System.Text;

namespace CALBEREL.Atlas.MsTeams
{
    internal class PresenceSyncEventValues
    {
        private ATConnectionState m_teamsConnectionState;
        private ATConnectionState m_xphoneConnectionState;
        private TeamsPresence? m_teamsPresence;
        private XPhoneAvailabilityStatus m_xphonePresence;
        private USMDataTelephoneState m_xphoneTelephoneState;

        /// <summary>
        /// XPhonePresenceEventPending and StopSync are left at their bool default, so every flag
        /// starts false.
        /// </summary>
        public PresenceSyncEventValues()
        {
            TeamsConnectionStateEventPending = false;
            XphoneConnectionStateEventPending = false;
            TeamsPresenceEventPending = false;
            XPhoneTelephoneStateEventPending = false;
        }

        /// <summary>
        /// Each value is assigned through its setter, which marks it pending, and then the source's
        /// flag overwrites that. Swapping the order would leave every flag true.
        /// </summary>
        public PresenceSyncEventValues(PresenceSyncEventValues a_values)
        {
            XphoneNextConnectionsState = a_values.XphoneNextConnectionsState;
            XphoneConnectionStateEventPending = a_values.XphoneConnectionStateEventPending;
            TeamsNextConnectionsState = a_values.TeamsNextConnectionsState;
            TeamsConnectionStateEventPending = a_values.TeamsConnectionStateEventPending;
            XPhoneNextPresence = a_values.XPhoneNextPresence;
            XPhonePresenceEventPending = a_values.XPhonePresenceEventPending;
            TeamsNextPresence = a_values.TeamsNextPresence;
            TeamsPresenceEventPending = a_values.TeamsPresenceEventPending;
            XPhoneNextTelephoneState = a_values.XPhoneNextTelephoneState;
            XPhoneTelephoneStateEventPending = a_values.XPhoneTelephoneStateEventPending;
            StopSync = a_values.StopSync;
        }

        /// <summary>
        /// StopSync counts as pending, so a batch holding only a stop request still gets handled.
        /// </summary>
        public bool AnyPending
        {
            get
            {
                return StopSync
                    || TeamsConnectionStateEventPending || TeamsPresenceEventPending
                    || XphoneConnectionStateEventPending || XPhonePresenceEventPending
                    || XPhoneTelephoneStateEventPending;
            }
        }

        #region Events and values of pending events

        public bool TeamsConnectionStateEventPending { get; private set; }
        public ATConnectionState TeamsNextConnectionsState
        {
            get => m_teamsConnectionState;
            // Marks the value pending even if it equals the old one. Filtering against current
            // values happens in PresenceSync.RemoveUnchangedValuesFromEvents.
            set { m_teamsConnectionState = value; TeamsConnectionStateEventPending = true; }
        }
        public void ClearTeamsConnectionStateEvent() => TeamsConnectionStateEventPending = false;

        public bool XphoneConnectionStateEventPending { get; private set; }
        public ATConnectionState XphoneNextConnectionsState
        {
            get => m_xphoneConnectionState;
            set { m_xphoneConnectionState = value; XphoneConnectionStateEventPending = true; }
        }
        public void ClearXphoneConnectionStateEvent() => XphoneConnectionStateEventPending = false;

        public bool TeamsPresenceEventPending { get; private set; }
        public TeamsPresence? TeamsNextPresence
        {
            get => m_teamsPresence;
            set { m_teamsPresence = value; TeamsPresenceEventPending = true; }
        }
        public void ClearTeamsPresenceEvent() => TeamsPresenceEventPending = false;

        public bool XPhonePresenceEventPending { get; private set; }
        public XPhoneAvailabilityStatus XPhoneNextPresence
        {
            get => m_xphonePresence;
            set { m_xphonePresence = value; XPhonePresenceEventPending = true; }
        }
        public void ClearXPhonePresenceEvent() => XPhonePresenceEventPending = false;

        public bool XPhoneTelephoneStateEventPending { get; private set; }
        public USMDataTelephoneState XPhoneNextTelephoneState
        {
            get => m_xphoneTelephoneState;
            set { m_xphoneTelephoneState = value; XPhoneTelephoneStateEventPending = true; }
        }
        public void ClearXPhoneTelephoneStateEvent() => XPhoneTelephoneStateEventPending = false;

        /// <summary>
        /// A plain flag without a Clear method; Merge only ever sets it true.
        /// </summary>
        public bool StopSync { get; set; }
        #endregion

        public void Merge(PresenceSyncEventValues a_eventsToMerge)
        {
            // A null argument leaves this batch unchanged.
            if (a_eventsToMerge == null) return;

            if (a_eventsToMerge.StopSync) StopSync = true;
            // Only pending fields are copied, so a set but cleared value in the argument is
            // ignored. Example: this batch Teams Connected, argument Teams Disconnected pending
            // gives Disconnected, still pending.
            if (a_eventsToMerge.TeamsConnectionStateEventPending) TeamsNextConnectionsState = a_eventsToMerge.TeamsNextConnectionsState;
            if (a_eventsToMerge.XphoneConnectionStateEventPending) XphoneNextConnectionsState = a_eventsToMerge.XphoneNextConnectionsState;
            if (a_eventsToMerge.TeamsPresenceEventPending) TeamsNextPresence = a_eventsToMerge.TeamsNextPresence;
            if (a_eventsToMerge.XPhonePresenceEventPending) XPhoneNextPresence = a_eventsToMerge.XPhoneNextPresence;
            if (a_eventsToMerge.XPhoneTelephoneStateEventPending) XPhoneNextTelephoneState = a_eventsToMerge.XPhoneNextTelephoneState;
        }

        public string LogString
        {
            get
            {
                // Entries follow a fixed order. A null Teams presence entry and the telephony
                // entry have no trailing separator.
                if (!AnyPending) return "<nothing pending>";

                StringBuilder logString = new StringBuilder(100);
                if (StopSync) logString.AppendFormat("StopSync; ");
                if (TeamsConnectionStateEventPending) logString.AppendFormat("TeamsConnectionState = {0}; ", TeamsNextConnectionsState);
                if (TeamsPresenceEventPending)
                {
                    if (TeamsNextPresence == null) logString.Append("TeamsPresence = <null>");
                    else logString.AppendFormat("TeamsPresence = availability:'{0}' activity: '{1}' forced: '{2}'; ",
                        TeamsNextPresence.Value.Availability, TeamsNextPresence.Value.Activity, TeamsNextPresence.Value.Forced);
                }
                if (XphoneConnectionStateEventPending) logString.AppendFormat("XPhoneConnectionState = {0}; ", XphoneNextConnectionsState);
                if (XPhonePresenceEventPending) logString.AppendFormat("XPhonePresence = {0}; ", XPhoneNextPresence.ToString());
                if (XPhoneTelephoneStateEventPending) logString.AppendFormat("XPhoneTelephoneState = {0}", XPhoneNextTelephoneState.ToString());
                return logString.ToString();
            }
        }
    }
}
