/*
 * Pairs a satellite's info with its state machine state and a message, as the data contract
 * GetSatelliteInfo returns.
 */
namespace CALBEREL.Atlas.Satellite
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Satellite.StateMachine;

    [DataContract]
    public class SMStatefulSatelliteInfo : IExtensibleDataObject
    {
        #region Properties

        [DataMember(Name = "SatelliteInfo")]
        public SMSatelliteInfoBase SatelliteInfo { get; private set; }

        [DataMember(Name = "State")]
        public States State { get; private set; }

        [DataMember(Name = "StateMessage")]
        public string StateMessage { get; private set; }

        private ExtensionDataObject m_extensionData;
        public ExtensionDataObject ExtensionData { get { return m_extensionData; } set { m_extensionData = value; } }

        #endregion // Properties

        /// <summary>
        /// Chains to the full constructor with String.Empty, so StateMessage is never null when
        /// built this way.
        /// </summary>
        public SMStatefulSatelliteInfo(SMSatelliteInfoBase a_satelliteInfo, States a_state)
            : this(a_satelliteInfo, a_state, String.Empty)
        {
        }

        /// <summary>
        /// Null info or a null message throws ArgumentNullException, and an empty message is
        /// allowed. The state is stored without any check.
        /// </summary>
        public SMStatefulSatelliteInfo(SMSatelliteInfoBase a_satelliteInfo, States a_state, string a_stateMessage)
        {
            SatelliteInfo = a_satelliteInfo ?? throw new ArgumentNullException(nameof(a_satelliteInfo));
            State = a_state;
            StateMessage = a_stateMessage ?? throw new ArgumentNullException(nameof(a_stateMessage));
        }

        /// <summary>
        /// Prints the state and message first, then "SatelliteInfo:" followed by the nested info's
        /// own multi-line ToString text.
        /// </summary>
        public override string ToString()
        {
            return $"State: {State}{Environment.NewLine}" +
                   "StateMessage: " + StateMessage + Environment.NewLine +
                   "SatelliteInfo:" + Environment.NewLine +
                   $"{SatelliteInfo}";
        }
    }
}
