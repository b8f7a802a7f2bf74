/*
 * Data-contract types sent from server to client at login: the account's login settings, server
 * identity and licensing details, an extended server info with client control settings, and
 * license expiry data. ATServerInfoForClient.ToString builds a multi-line readable summary. The
 * extended type starts from that text and appends its own fields. ATServerInfoForClientEx
 * implements IExtensibleDataObject, so members this contract does not know survive a
 * deserialize-serialize round trip.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.License;
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.Connection
{
    [DataContract]
    public class ATUserLoginInfo
    {
        [DataMember]
        public ATUserLoginMode AllowedLoginModes { get; set; }
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public ATUserPasswordComplexity PasswordComplexityOfCurrentPassword { get; set; }
    }
    [DataContract]
    public class ATServerInfoForClient
    {
        [DataMember]
        public string HardwareId { get; set; }
        [DataMember]
        public string SystemId { get; set; }
        [DataMember]
        public string ServerProductVersion { get; set; }
        [DataMember]
        public DateTime? Up2DateValidUntil { get; set; }
        [DataMember]
        public Up2DateOptions Up2DateValidity { get; set; }

        [DataMember]
        public string Servername { get; set; }

        [DataMember]
        public Dictionary<ATFeature, ATProductCode> UserLicenses { get; set; }
        [DataMember]
        public TimeSpan ClientInactivityMinTime { get; set; }

        public override string ToString()
        {
            var stb = new StringBuilder();
            stb.Append("Server Version: ");
            stb.AppendLine(ServerProductVersion);
            stb.Append("Server Name: ");
            stb.AppendLine(Servername);
            stb.Append("System ID: ");
            stb.AppendLine(SystemId);

            // The switch only writes the label, and the date is appended after it in every case.
            // For a value not listed, no label is written but the date or placeholder still is.
            // For example, Expired with a date gives "Up2Date not valid. Up2Date has expired on: "
            // followed by the short date.
            switch (Up2DateValidity)
            {
                case Up2DateOptions.Available:
                    stb.Append("Up2Date valid until: ");
                    break;
                case Up2DateOptions.Expired:
                    stb.Append("Up2Date not valid. Up2Date has expired on: ");
                    break;
                case Up2DateOptions.NotAvailable:
                    stb.Append("Up2Date not valid. Testlicense expires on: ");
                    break;
            }
            // ToShortDateString formats with the current thread culture. A missing date writes "
            // no information " instead, with its surrounding spaces.
            stb.AppendLine(Up2DateValidUntil.HasValue ? Up2DateValidUntil.Value.ToShortDateString() : " no information ");

            if (UserLicenses != null)
            {
                foreach (var licenseFeature in UserLicenses)
                {
                    var atFeature = licenseFeature.Key;
                    var atProductCode = licenseFeature.Value;
                    // Each dictionary entry yields one line naming the feature and the Name of its
                    // product code.
                    stb.AppendFormat("License Feature {0} in Package {1} available", atFeature, atProductCode.Name);
                    stb.AppendLine();
                }
            }
            return stb.ToString();
        }
    }

    [DataContract]
    public class ATServerInfoForClientEx : ATServerInfoForClient, IExtensibleDataObject
    {
        [DataMember]
        public string ClientUpdatePath { get; set; }
        [DataMember]
        public string ClientUpdateMessage { get; set; }
        [DataMember]
        public ATClientControlFlags ClientControlFlags { get; set; }
        [DataMember]
        public string ClientLogFileBackupPath { get; set; }
        [DataMember]
        public ATUserXmppFormat UserXmppFormat { get; set; }
        /// <summary>
        /// Not a DataMember: the serializer fills it with members unknown to this contract and
        /// writes them back out on re-serialization.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        public override string ToString()
        {
            // Starting the builder with the base text keeps the base lines first.
            // ClientUpdateMessage and UserXmppFormat are not included in the output.
            StringBuilder stb = new StringBuilder(base.ToString());
            stb.AppendLine(string.Format("ClientControlFlags: {0}", ClientControlFlags));
            stb.AppendLine("ClientUpdatePath: " + ClientUpdatePath);
            stb.AppendLine("ClientLogFileBackupPath: " + ClientLogFileBackupPath);

            return stb.ToString();
        }
    }
    /// <summary>
    /// License expire infos for client
    /// </summary>
    [DataContract]
    public class ATLicenseInfo
    {
        /// <summary>
        /// Product
        /// </summary>
        [DataMember]
        public string Product { get; set; }
        /// <summary>
        /// Date until license is valid
        /// </summary>
        [DataMember]
        public DateTime ValidUntil { get; set; }
        /// <summary>
        /// Owner
        /// </summary>
        [DataMember]
        public string LicenseOwner { get; set; }
    }
}
