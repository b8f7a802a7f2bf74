using CALBEREL.Atlas.UserService;

namespace CALBEREL.Atlas.UserService.Internal
{
	/// <summary>
	/// Public wrappers that let code in other assemblies call the internal setters; each returns
	/// true only when something changed, so callers can skip unnecessary notifications.
	/// </summary>
	public static class USMInternalExtensions
	{
        public static bool AddOrUpdateLine(this USMDataTelephoneDetail a_this, USMDataTelephoneDetail.Line a_line)
        {
            return a_this.AddOrUpdateLine(a_line);
        }

        public static bool RemoveLine(this USMDataTelephoneDetail a_this, ATGuid a_virtualLineGuid)
        {
            return a_this.RemoveLine(a_virtualLineGuid);
        }

        /// <summary>
        /// Set the user's main line according to a_virtualLineGuid, if it has changed.
        /// </summary>
        /// <param name="a_this">USMDataTelephoneDetail instance to apply changes on</param>
        /// <param name="a_virtualLineGuid">VirtualLineGuid of the new main line</param>
        /// <returns>True, if changes were performed. False otherwise.</returns>
        public static bool SetMainLineVirtualLineGuid(this USMDataTelephoneDetail a_this, ATGuid a_virtualLineGuid)
        {
            // Setting the same GUID again reports no change; the new GUID is not checked against
            // the lines in the dictionary.
            if (a_this.MainLineVirtualLineGuid == a_virtualLineGuid)
            {
                return false;
            }
            else
            {
                a_this.MainLineVirtualLineGuid = a_virtualLineGuid;
                return true;
            }
        }

        /// <summary>
        /// Set the agent state of the specified line.
        /// </summary>
        /// <param name="a_this">Line whose state is to be changed.</param>
        /// <param name="a_agentState">The state the line is to be switched to.</param>
        /// <returns>True, if the agent state has changed. False otherwise.</returns>
        public static bool SetACDState(this USMDataTelephoneDetail.Line a_this, USMTelephoneAgentState a_agentState)
        {
            if (a_this.ACDState == a_agentState)
            {
                return false;
            }

            a_this.ACDState = a_agentState;
            return true;
        }

        /// <summary>
        /// Set partner information for the specified line.
        /// </summary>
        /// <param name="a_this">Line to be modified.</param>
        /// <param name="a_partnerNumber">New partner number.</param>
        /// <param name="a_partnerNumberUri">New partner number URI.</param>
        /// <param name="a_partnerName">New partner name.</param>
        /// <param name="a_isConference">If the line is in conference mode.</param>
        /// <returns>True, if partner information has changed. False otherwise.</returns>
        public static bool SetPartner(this USMDataTelephoneDetail.Line a_this, string a_partnerNumber, ATUri a_partnerNumberUri, string a_partnerName, bool a_isConference)
        {
            // The URI is not compared, so a change to the URI alone returns false and is not
            // stored.
            if (string.Equals(a_this.PartnerName, a_partnerName)
                && string.Equals(a_this.PartnerNumber, a_partnerNumber)
                && a_this.IsConference == a_isConference)
            {
                return false;
            }
            a_this.PartnerNumber = a_partnerNumber;
            a_this.PartnerName = a_partnerName;
            a_this.PartnerNumberUri = a_partnerNumberUri;
            a_this.IsConference = a_isConference;
            return true;
        }

        /// <summary>
        /// Sets the call state of the specified line.
        /// </summary>
        /// <param name="a_this">Line to be modified.</param>
        /// <param name="a_state">New call state.</param>
        /// <returns>True, if call state has changed. False otherwise.</returns>
        public static bool SetCallState(this USMDataTelephoneDetail.Line a_this, USMDataTelephoneDetail.CallStates a_state)
        {
            if (a_this.CallState == a_state)
            {
                return false;
            }

            a_this.CallState = a_state;
            return true;
        }
    }
}
