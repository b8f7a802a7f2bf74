/*
 * Carries the server settings: admin, user and announcement languages, each as a pair of strings
 * (the language and its name). It also carries a license file given as name and raw bytes, plus
 * switches for CTI and for the fax, text messaging and voicemail functions. All language and
 * license-name setters trim and turn null into an empty string, so the constructor leaves every
 * such string empty by passing null. The constructor's one flag decides only CTI, and the three
 * messaging functions always start off.
 */
using System;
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
    public class CFGWizardSetupSession_ServerSettings : ATVisualParamObject {
        [DataMember]
        private String adminLanguage;
        [DataMember]
        private String adminLanguageName;
        [DataMember]
        private String announcementLanguage;
        [DataMember]
        private String announcementLanguageName;
        [DataMember]
        private String licenseFileName;
        [DataMember]
        private String userLanguage;
        [DataMember]
        private String userLanguageName;
		public CFGWizardSetupSession_ServerSettings(bool isEssentialsProduct) {
            AdminLanguage = null;
            AdminLanguageName = null;
            AnnouncementLanguage = null;
            AnnouncementLanguageName = null;
            // License bytes have no normalizing setter, so they stay null here rather than
            // becoming an empty array; readers must expect null until a file is set.
            LicenseFileBytes = null;
            LicenseFileName = null;
            // Example: passing true for isEssentialsProduct starts with UseFunctionCTI false;
            // passing false starts it true.
            UseFunctionCTI = !isEssentialsProduct;
            UseFunctionUMSFax = false;
            UseFunctionUMSTextMessaging = false;
            UseFunctionUMSVoicemail = false;
            UserLanguage = null;
            UserLanguageName = null;
        }

		public String AdminLanguage {
            get {
                return adminLanguage;
            }
            set {
                adminLanguage = value != null ? value.Trim() : String.Empty;
            }
        }

		public String AdminLanguageName {
            get {
                return adminLanguageName;
            }
            set {
                adminLanguageName = value != null ? value.Trim() : String.Empty;
            }
        }

		public String AnnouncementLanguage {
            get {
                return announcementLanguage;
            }
            set {
                announcementLanguage = value != null ? value.Trim() : String.Empty;
            }
        }

		public String AnnouncementLanguageName {
            get {
                return announcementLanguageName;
            }
            set {
                announcementLanguageName = value != null ? value.Trim() : String.Empty;
            }
        }

		/// <summary>
		/// Auto-property with no null handling, unlike the string members; the assigned array is
		/// stored as given.
		/// </summary>
		[DataMember]
        public byte[] LicenseFileBytes { get; set; }

		public String LicenseFileName {
            get {
                return licenseFileName;
            }
            set {
                // Only the name is trimmed here; nothing compares it with the stored bytes.
                licenseFileName = value != null ? value.Trim() : String.Empty;
            }
        }

		[DataMember]
        public bool UseFunctionCTI { get; set; }

		[DataMember]
        public bool UseFunctionUMSFax { get; set; }

		[DataMember]
        public bool UseFunctionUMSTextMessaging { get; set; }

		[DataMember]
        public bool UseFunctionUMSVoicemail { get; set; }

		public String UserLanguage {
            get {
                return userLanguage;
            }
            set {
                userLanguage = value != null ? value.Trim() : String.Empty;
            }
        }

		public String UserLanguageName {
            get {
                return userLanguageName;
            }
            set {
                userLanguageName = value != null ? value.Trim() : String.Empty;
            }
        }

        public override String ToString() {
            return "CFGWizardSetupSession_ServerSettings";
        }
    }
}
