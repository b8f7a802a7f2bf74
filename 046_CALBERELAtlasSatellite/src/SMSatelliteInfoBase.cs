/*
 * Holds the name, description, host, port, monitoring flag and connection state that every
 * satellite info type shares, as an abstract data contract. Outside code cannot set these values.
 * Changes go through Modify, which returns a new instance and leaves this one as it was.
 * SMSatelliteInfoXcc is registered as a known type so it can be sent where this base type is
 * declared, such as in SMStatefulSatelliteInfo.
 */
using System.ServiceModel;

namespace CALBEREL.Atlas.Satellite
{
    using CALBEREL.Atlas.Connection;
    using System;
    using System.Runtime.Serialization;

    [KnownType(typeof(SMSatelliteInfoXcc))]
    [DataContract]
    public abstract class SMSatelliteInfoBase : IExtensibleDataObject
    {
        #region Abstract methods
        /// <summary>
        /// Modifies the SatelliteInfoBase and return a new instance.
        /// </summary>
        public abstract SMSatelliteInfoBase Modify(string a_newName, string a_newDescription, bool a_isMonitoringActive);
        #endregion // Abstract methods

        #region Properties

        /// <summary>
        /// The explicit member names fix the serialized names, so renaming a property does not
        /// change the wire format.
        /// </summary>
        [DataMember(Name = "SatelliteName")]
        public string SatelliteName { get; protected set; }

        [DataMember(Name = "SatelliteDescription")]
        public string SatelliteDescription { get; protected set; }

        [DataMember(Name = "SatelliteHost")]
        public string SatelliteHost { get; protected set; }

        [DataMember(Name = "SatellitePort")]
        public int SatellitePort { get; protected set; }

        [DataMember(Name = "IsMonitoringActive")]
        public bool IsMonitoringActive { get; protected set; }

        [DataMember(Name = "ConnectionState")]
        public ATConnectionState ConnectionState { get; protected set; }

        private ExtensionDataObject m_extensionData;
        public ExtensionDataObject ExtensionData { get { return m_extensionData; } set { m_extensionData = value; } }

        #endregion // Properties

        /// <summary>
        /// Name and host must not be null, while the description may be null. IsMonitoringActive is
        /// not a parameter here, so it stays false unless a derived constructor sets it.
        /// </summary>
        protected SMSatelliteInfoBase(string a_satelliteName, string a_satelliteDescription, string a_satelliteHost, int a_satellitePort,
            ATConnectionState a_connectionState)
        {
            SatelliteName = a_satelliteName ?? throw new ArgumentNullException(nameof(a_satelliteName));
            SatelliteDescription = a_satelliteDescription;
            SatelliteHost = a_satelliteHost ?? throw new ArgumentNullException(nameof(a_satelliteHost));
            SatellitePort = a_satellitePort;
            ConnectionState = a_connectionState;
        }

        /// <summary>
        /// Host and port are joined as host:port, for example "sat1:4000". IsMonitoringActive is
        /// not printed.
        /// </summary>
        public override string ToString()
        {
            return "Name: " + SatelliteName + Environment.NewLine +
                   "Description: " + SatelliteDescription + Environment.NewLine +
                   $"Host: {SatelliteHost}:{SatellitePort}{Environment.NewLine}" +
                   $"Connection: {ConnectionState}";
        }
    }
}
