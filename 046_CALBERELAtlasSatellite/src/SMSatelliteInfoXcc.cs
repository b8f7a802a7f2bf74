/*
 * Extends the shared satellite info with an NTP server, bridge and satellite versions, network
 * interfaces and two disk figures. One constructor takes every value and rejects null strings and
 * a null interface list. The other builds the starting info for a satellite that has just been
 * added. Modify rebuilds through the full constructor, so an edited copy gets the same null
 * checks. All setters are private, so instances do not change after construction except through
 * deserialization.
 */
namespace CALBEREL.Atlas.Satellite
{
    using CALBEREL.Atlas.Connection;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    [DataContract]
    public class SMSatelliteInfoXcc : SMSatelliteInfoBase
    {
        #region Properties

        [DataMember(Name = "NtpServer")]
        public string NtpServer { get; private set; }

        [DataMember(Name = "BridgeVersion")]
        public string BridgeVersion { get; private set; }

        [DataMember(Name = "SatelliteVersion")]
        public string SatelliteVersion { get; private set; }

        [DataMember(Name = "NetworkInterfaces")]
        public IEnumerable<SMNetworkInterface> NetworkInterfaces { get; private set; }

        /// <summary>
        /// The starting-info constructor sets this and LastDiskSpaceFreeingInSeconds to -1. The
        /// full constructor accepts any int without a range check.
        /// </summary>
        [DataMember(Name = "DiskFreePercent")]
        public int DiskFreePercent { get; private set; }

        [DataMember(Name = "LastDiskSpaceFreeingInSeconds")]
        public int LastDiskSpaceFreeingInSeconds { get; private set; }

        #endregion // Properties

        /// <summary>
        /// Null NTP server, version strings or interface list throw ArgumentNullException after the
        /// base checks on name and host have passed. Monitoring and the disk values are taken as
        /// given.
        /// </summary>
        public SMSatelliteInfoXcc(string a_satelliteName, string a_satelliteDescription, string a_satelliteHost, int a_satellitePort,
            ATConnectionState a_connectionState,
            string a_ntpServer, string a_bridgeVersion, string a_satelliteVersion,
            IEnumerable<SMNetworkInterface> a_networkInterfaces, bool a_isMonitoringActive, int a_diskFreePercent, int a_lastDiskSpaceFreeingInSeconds)
            : base(a_satelliteName, a_satelliteDescription, a_satelliteHost, a_satellitePort, a_connectionState)
        {
            NtpServer = a_ntpServer ?? throw new ArgumentNullException(nameof(a_ntpServer));
            BridgeVersion = a_bridgeVersion ?? throw new ArgumentNullException(nameof(a_bridgeVersion));
            SatelliteVersion = a_satelliteVersion ?? throw new ArgumentNullException(nameof(a_satelliteVersion));
            NetworkInterfaces = a_networkInterfaces ?? throw new ArgumentNullException(nameof(a_networkInterfaces));
            IsMonitoringActive = a_isMonitoringActive;
            DiskFreePercent = a_diskFreePercent;
            LastDiskSpaceFreeingInSeconds = a_lastDiskSpaceFreeingInSeconds;
        }

        /// <summary>
        /// Starting info for a newly added satellite: state ConnectionPending, versions "unknown", an
        /// empty NTP server, no interfaces, both disk values -1 and monitoring off.
        /// </summary>
        public SMSatelliteInfoXcc(string a_satelliteName, string a_satelliteDescription, string a_satelliteHost, int a_satellitePort)
            : base(a_satelliteName, a_satelliteDescription, a_satelliteHost, a_satellitePort, ATConnectionState.ConnectionPending)
        {
            NtpServer = string.Empty;
            BridgeVersion = "unknown";
            SatelliteVersion = "unknown";
            // An empty list rather than null keeps the non-null rule the full constructor
            // enforces, which ToString's String.Join relies on.
            NetworkInterfaces = new List<SMNetworkInterface>();
            DiskFreePercent = -1;
            LastDiskSpaceFreeingInSeconds = -1;
        }

        /// <summary>
        /// Only name, description and monitoring change. Host, port, connection state, versions and
        /// disk values are carried over. The same NetworkInterfaces object is passed on, so both
        /// instances refer to one sequence. A null a_newName throws in the base constructor.
        /// </summary>
        public override SMSatelliteInfoBase Modify(string a_newName, string a_newDescription, bool a_isMonitoringActive)
        {
            return new SMSatelliteInfoXcc(a_newName,
                a_newDescription,
                SatelliteHost,
                SatellitePort,
                ConnectionState,
                NtpServer,
                BridgeVersion,
                SatelliteVersion,
                NetworkInterfaces,
                a_isMonitoringActive,
                DiskFreePercent,
                LastDiskSpaceFreeingInSeconds);
        }

        /// <summary>
        /// Appends the Xcc fields after the base text. Interfaces are joined with newlines, and
        /// each one already spans two lines, so two interfaces add four lines. Disk values and
        /// monitoring are not printed.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + Environment.NewLine +
                   "NtpServer: " + NtpServer + Environment.NewLine +
                   "BridgeVersion: " + BridgeVersion + Environment.NewLine +
                   "SatelliteVersion: " + SatelliteVersion + Environment.NewLine +
                   "NetworkInterfaces: " + String.Join(Environment.NewLine, NetworkInterfaces);
        }
    }
}
