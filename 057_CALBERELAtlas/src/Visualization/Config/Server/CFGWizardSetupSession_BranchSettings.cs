/*
 * Carries a branch's dialing numbers (area code, country code, home number, two internal number
 * lengths and a trunk access code) as nullable ints, passed straight through from the constructor.
 * It also carries a branch name that starts as a text from the resource class.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.MessageStore;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.Atlas.Visualization.Config.Server {
	[DataContract]
    public class CFGWizardSetupSession_BranchSettings : ATVisualParamObject {
        /// <summary>
        /// Not marked [DataMember] itself; the BranchName property carries the mark, so
        /// serialization goes through the property and its trimming setter.
        /// </summary>
        private String branchName;
		public CFGWizardSetupSession_BranchSettings(int? areaCode, int? countryCode, int? homeNumber, int? internalCnoLength, int? internalCnoLengthFaxVoicemail, int? trkAccessCode) {
            AreaCode = areaCode;
            // The name is not a constructor argument; it starts from the resource string and can
            // be replaced later.
            BranchName = ResX.Ids_CFGWizardSetupSession_BranchSettings_BranchName;
            CountryCode = countryCode;
            HomeNumber = homeNumber;
            InternalCnoLength = internalCnoLength;
            InternalCnoLengthFaxVoicemail = internalCnoLengthFaxVoicemail;
            TrkAccessCode = trkAccessCode;
        }

		[DataMember]
		public int? AreaCode { get; set; }

		[DataMember]
		public String BranchName {
            get {
                return branchName;
            }
            set {
                // Null becomes an empty string and other text is trimmed, so a whitespace-only
                // name also ends up empty.
                branchName = value != null ? value.Trim() : String.Empty;
            }
        }

		[DataMember]
		public int? CountryCode { get; set; }

		[DataMember]
		public int? HomeNumber { get; set; }

		[DataMember]
		public int? InternalCnoLength { get; set; }

		[DataMember]
		public int? InternalCnoLengthFaxVoicemail { get; set; }

		[DataMember]
		public int? TrkAccessCode { get; set; }

        public override String ToString() {
            return "CFGWizardSetupSession_BranchSettings";
        }
    }
}
