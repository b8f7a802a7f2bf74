/*
 * Holds one satellite's configuration and live status as a data contract: identity, state with
 * display text, the host and port to reach it, root credentials, network interfaces, versions and
 * connection flags. Every property is a serialized data member, and ToString gives a short label
 * from the name and endpoint.
 */
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGSatellite : ATVisualParamObject
    {
        [DataContract]
        public enum CFGSatelliteState
        {
            /// <summary>
            /// Unknown is zero, so a State that was never assigned reads as Unknown.
            /// </summary>
            [EnumMember]
            Unknown = 0,
            [EnumMember]
            Running,
            [EnumMember]
            Transitioning,
            [EnumMember]
            Updating,
            [EnumMember]
            Error
        }

        [DataMember]
        public ATGuid Guid { get; set; } = ATGuid.EmptyGuid();
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public CFGSatelliteState State { get; set; }
        [DataMember]
        public string StateName { get; set; }
        [DataMember]
        public string StateImage { get; set; }
        [DataMember]
        public string StateMessage { get; set; }

        [DataMember]
        public string StateDescription { get; set; }
        [DataMember]
        public string NtpServer { get; set; }
        [DataMember]
        public string Host { get; set; }
        /// <summary>
        /// A new instance defaults to port 3280 until it is set.
        /// </summary>
        [DataMember]
        public int Port { get; set; } = 3280;
        [DataMember]
        public string RootPassword { get; set; }
        [DataMember]
        public string RootPasswordRepeated { get; set; }
        [DataMember]
        public List<CFGSatelliteNetworkInterface> NetworkInterfaces { get; set; }
        [DataMember]
        public string BridgeVersion { get; set; }
        [DataMember]
        public string SatelliteVersion { get; set; }
        [DataMember]
        public bool IsConnected { get; set; }
        [DataMember]
        public IEnumerable<string> ValidActionsInCurrentState { get; set; }
        [DataMember]
        public bool IsMonitoringActive { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1}:{2})", Name, Host, Port);
        }
    }
}
