namespace CALBEREL.Atlas.UserPresence
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// DTO: Policy, Rights, appointments (last two generic) caps sent from the UPS to the clients.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AUPUserCaps : ICloneable, IExtensibleDataObject
    {
        /// <summary>
        /// Shared instance; its dictionary and lists are mutable, so changes through Clone or the
        /// caps lists of this object are seen by every user of Empty.
        /// </summary>
        public static readonly AUPUserCaps Empty = new AUPUserCaps(new AUPAppointmentStatusCollection(), AUPPolicy.Empty, AUPAccessRights.Empty, new Dictionary<string, List<string>>());

        /// <summary>
        /// Member Variable
        /// </summary>
        [DataMember]
        private Dictionary<string, List<string>> m_appointmentDataCaps;

        /// <summary>
        /// These lists are built on demand from m_appointmentDataCaps and are not serialized, so a
        /// deserialized copy rebuilds them on first access.
        /// </summary>
        [NonSerialized]
        private List<AUPCallForwardingAction> m_callForwardingCaps;

        [NonSerialized]
        private List<AUPAgentStateAction> m_agentStateCaps;

        /// <summary>
        /// Null means no explicit flags; AgentFlags then falls back to a value chosen from
        /// AgentProvider.
        /// </summary>
        [DataMember]
        private AUPAgentFlags? m_agentFlags;

        public AUPUserCaps(AUPAppointmentStatusCollection a_statusList, AUPPolicy a_policy, AUPAccessRights a_accessRights, Dictionary<string, List<string>> a_appointmentDataCaps,
            AUPAgentProvider a_agentProvider = AUPAgentProvider.Default, AUPAgentFlags? a_agentFlags = null)
        {
            this.StatusList = a_statusList;
            this.Policy = a_policy;
            this.AccessRights = a_accessRights;
            this.m_appointmentDataCaps = a_appointmentDataCaps;
            this.AgentProvider = a_agentProvider;
            this.m_agentFlags = a_agentFlags;
        }

        #region Properties
        /// <summary>
        /// Gets List of status
        /// </summary>
        [DataMember]
        public AUPAppointmentStatusCollection StatusList { get; private set; }

        /// <summary>
        /// Gets Policies
        /// </summary>
        [DataMember]
        public AUPPolicy Policy { get; private set; }

        /// <summary>
        /// Gets Access rights
        /// </summary>
        [DataMember]
        public AUPAccessRights AccessRights { get; private set; }

        /// <summary>
        /// An unknown identifier gives a new empty list, never null; a known one returns the stored
        /// list itself, not a copy.
        /// </summary>
        public IReadOnlyList<string> GetAppointmentDataCaps(string a_identifier)
        {
            if (this.m_appointmentDataCaps.TryGetValue(a_identifier, out List<string> caps))
            {
                return caps;
            }
            return new List<string>();
        }

        /// <summary>
        /// Gets call forwarding caps
        /// </summary>
        public IReadOnlyList<AUPCallForwardingAction> CallForwardingCaps
        {
            get
            {
                if (this.m_callForwardingCaps == null)
                {
                    this.m_callForwardingCaps = new List<AUPCallForwardingAction>();

                    IReadOnlyList<string> forwardingTypes = this.GetAppointmentDataCaps(AUPAppointmentData.ConvertType(AUPAppointmentDataType.CallForwarding));
                    // GetAppointmentDataCaps never returns null, so the else branch is never
                    // taken.
                    if (forwardingTypes != null)
                    {
                        // Each string is mapped through ConvertForwardingType, and the result is
                        // cached for later calls.
                        this.m_callForwardingCaps = forwardingTypes.Select(x => AUPCallForwarding.ConvertForwardingType(x)).ToList();
                    }
                    else
                    {
                        this.m_callForwardingCaps = new List<AUPCallForwardingAction>();
                    }
                }
                return this.m_callForwardingCaps;
            }
        }

        [DataMember]
        public AUPAgentProvider AgentProvider { get; private set; }

        /// <summary>
        /// With no explicit flags, the Default provider gives LoginWithAgentID and any other provider gives
        /// Empty.
        /// </summary>
        public AUPAgentFlags AgentFlags => this.m_agentFlags ?? (this.AgentProvider == AUPAgentProvider.Default ? AUPAgentFlags.LoginWithAgentID : AUPAgentFlags.Empty);

        public IReadOnlyList<AUPAgentStateAction> AgentStateCaps
        {
            get
            {
                if (this.m_agentStateCaps == null)
                {
                    this.m_agentStateCaps = new List<AUPAgentStateAction>();

                    IReadOnlyList<string> agentStateTypes = this.GetAppointmentDataCaps(AUPAppointmentData.ConvertType(AUPAppointmentDataType.AgentState));
                    if (agentStateTypes != null)
                    {
                        // Each string is mapped through ConvertAgentStateType, and the result is
                        // cached for later calls.
                        this.m_agentStateCaps = agentStateTypes.Select(x => AUPAgentState.ConvertAgentStateType(x)).ToList();
                    }
                    else
                    {
                        this.m_agentStateCaps = new List<AUPAgentStateAction> ();
                    }
                }
                return this.m_agentStateCaps;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a copy of current member variables.
        /// </summary>
        /// <returns>Copy of the AUPUserCaps instance</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a copy of the current member variables.
        /// </summary>
        /// <returns>Copy as AUPUserCaps object</returns>
        public AUPUserCaps Clone()
        {
            // Each list is copied, so changing the clone's caps leaves the original untouched.
            Dictionary<string, List<string>> temp = new Dictionary<string, List<string>>();

            foreach (var keyValuePair in m_appointmentDataCaps)
            {
                temp.Add(keyValuePair.Key, new List<string>(keyValuePair.Value));
            }

            // Policy and AccessRights are shared references; AgentProvider and the agent flags are
            // carried over, so the clone reports the same AgentFlags.
            return new AUPUserCaps(this.StatusList.Clone(), this.Policy, this.AccessRights, temp, this.AgentProvider, this.m_agentFlags);
        }

        /// <summary>
        /// Returns a string representation of the AUPUserCaps.
        /// </summary>
        /// <returns>Returns a string containing policy, access rights and all caps identifiers and values.</returns>
        public override string ToString()
        {
            StringBuilder caps = new StringBuilder();
            foreach (var keyValuePair in this.m_appointmentDataCaps)
            {
                // Every entry ends with ", ", so a non-empty caps text keeps a trailing separator,
                // e.g. "[A](x,y), ".
                caps.AppendFormat("[{0}]({1}), ", keyValuePair.Key, string.Join(",", keyValuePair.Value));
            }

            return string.Format("AUPUserCaps({0}, {1}, caps:{2})", this.Policy, this.AccessRights, caps);
        }
        #endregion

        #region IExtensibleDataObject Members
        /// <summary>
        /// Keeps data members this contract does not know, so they survive a round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
