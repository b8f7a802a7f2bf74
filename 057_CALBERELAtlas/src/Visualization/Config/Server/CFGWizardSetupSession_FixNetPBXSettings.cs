/*
 * Carries the settings for reaching a telephone switch. These are host and port, a login, a switch
 * name and type, an AXL endpoint with its own credentials and SSL flag, and a SIP security flag.
 * It also holds an int-to-int table that maps a PBX type number to an ATTPBXConfig value. Every
 * string setter turns null into an empty string, and all but the two password setters trim. The
 * constructor resets through Clear(true), which also empties the mapping table. The public Clear
 * keeps the table, so entered values can be reset without losing the mapping that
 * GetPBXTypeMapping reads.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.MessageStore;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.Atlas.Visualization.Config.Server {
	[DataContract]
    public class CFGWizardSetupSession_FixNetPBXSettings : ATVisualParamObject {
        [DataMember]
        private String axlIPAddress;
        [DataMember]
        private String axlPaswword;
        [DataMember]
        private String axlUsername;
        [DataMember]
        private String hostIPAddress;
        /// <summary>
        /// Keyed by PBX type number; each value is the numeric form of an ATTPBXConfig member, read
        /// back by GetPBXTypeMapping.
        /// </summary>
        [DataMember]
        private Dictionary<int, int> pbxTypeMappingList;
        [DataMember]
        private String pbxTypeName;
        [DataMember]
        private String port;
        [DataMember]
        private String pwd;
        [DataMember]
        private String switchName;
        [DataMember]
        private String user;

		public CFGWizardSetupSession_FixNetPBXSettings() {
            Clear(true);
        }

		public String AXLIPAddress {
            get {
                return axlIPAddress;
            }
            set {
                axlIPAddress = value != null ? value.Trim() : String.Empty;
            }
        }

		public String AXLPassword {
            get {
                return axlPaswword;
            }
            set {
                // Passwords keep surrounding spaces; only null is replaced. Pwd below follows the
                // same rule.
                axlPaswword = value != null ? value : String.Empty;
            }
        }

		[DataMember]
        public bool AXLSSL { get; set; }

		public String AXLUsername {
            get {
                return axlUsername;
            }
            set {
                axlUsername = value != null ? value.Trim() : String.Empty;
            }
        }

		public String HostIPAddress {
            get {
                return hostIPAddress;
            }
            set {
                hostIPAddress = value != null ? value.Trim() : String.Empty;
            }
        }

		[DataMember]
        public int PBXType { get; set; }

		public Dictionary<int, int> PBXTypeMappingList {
            get {
                return pbxTypeMappingList;
            }
            set {
                // Null is replaced by a new empty dictionary, so after any assignment through this
                // property GetPBXTypeMapping can index the table without a null check.
                pbxTypeMappingList = value != null ? value : new Dictionary<int, int>();
            }
        }

		public String PBXTypeName {
            get {
                return pbxTypeName;
            }
            set {
                pbxTypeName = value != null ? value.Trim() : String.Empty;
            }
        }

		public String Port {
            get {
                return port;
            }
            set {
                port = value != null ? value.Trim() : String.Empty;
            }
        }

		public String Pwd {
            get {
                return pwd;
            }
            set {
                pwd = value != null ? value : String.Empty;
            }
        }

		[DataMember]
        public bool SIPProxySecure { get; set; }

		public String SwitchName {
            get {
                return switchName;
            }
            set {
                switchName = value != null ? value.Trim() : String.Empty;
            }
        }

		public String User {
            get {
                return user;
            }
            set {
                user = value != null ? value.Trim() : String.Empty;
            }
        }

		public void Clear() {
            Clear(false);
        }

		/// <summary>
		/// Each null assignment goes through a setter that stores an empty string; PBXType returns
		/// to 0 and both flags to false.
		/// </summary>
		private void Clear(bool clearPBXTypeMappingList) {
            AXLIPAddress = null;
            AXLPassword = null;
            AXLSSL = false;
            AXLUsername = null;
            HostIPAddress = null;
            PBXType = 0;
            PBXTypeName = null;
            Port = null;
            Pwd = null;
            SIPProxySecure = false;
            SwitchName = null;
            User = null;
            // Only the constructor passes true, so the table is created there and survives later
            // calls to the public Clear.
            if (clearPBXTypeMappingList) {
                PBXTypeMappingList = null;
            }
        }

        /// <summary>
        /// Looks up the mapped value for a PBX type and parses it by its numeric text into
        /// ATTPBXConfig. A missing key or a failed parse gives Unknown. Enum.Parse accepts numbers
        /// that are not defined in the enum, so such a value comes back as is.
        /// </summary>
        public ATTPBXConfig GetPBXTypeMapping(int pbxType) {
            ATTPBXConfig result = ATTPBXConfig.Unknown;
            try {
                // Example: with the table {4 → 2}, a call with 4 reads 2, turns it into "2" and
                // parses it to the member with value 2. A call with 5 finds no key, the indexer
                // throws, and the catch returns Unknown.
                result = (ATTPBXConfig)Enum.Parse(typeof(ATTPBXConfig), Convert.ToString(PBXTypeMappingList[pbxType]));
            }
            catch {
                result = ATTPBXConfig.Unknown;
            }
            return result;
        }

		/// <summary>
		/// int.Parse accepts surrounding whitespace and a sign, so text such as " 4" reaches the
		/// int lookup as 4.
		/// </summary>
		public ATTPBXConfig GetPBXTypeMapping(String pbxType) {
            // int.Parse is outside the try in the overload it calls, so non-numeric or null text
            // throws here instead of falling back to Unknown.
            return GetPBXTypeMapping(int.Parse(pbxType));
        }

        public override String ToString() {
            return "CFGWizardSetupSession_FixNetPBXSettings";
        }
    }
}
