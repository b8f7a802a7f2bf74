/*
 * Carries outgoing mail server settings: whether an external server is used, its host and port as
 * text, SMTP authentication and encryption flags, an encryption mode and credentials. The
 * constructor calls Clear, which sends null or default values through the setters. After
 * construction every string is non-null, the port reads "25", the flags are false and the
 * encryption mode is None. Clear can be called again later to reset everything at once.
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
    public class CFGWizardSetupSession_EMailServerSettings : ATVisualParamObject {
        [DataMember]
        private String externalEMailserver;
        [DataMember]
        private String externalEMailserverPort;
        [DataMember]
        private String smtpPassword;
        [DataMember]
        private String smtpUserName;
		public CFGWizardSetupSession_EMailServerSettings() {
            Clear();
        }

		public String ExternalEMailserver {
            get {
                return externalEMailserver;
            }
            set {
                externalEMailserver = string.IsNullOrWhiteSpace(value) ? String.Empty : value.Trim();
            }
        }

		public String ExternalEMailserverPort {
            get {
                return externalEMailserverPort;
            }
            set {
                // Blank or whitespace-only port text falls back to "25", so the port is never
                // empty after going through this setter; " 587 " is stored as "587".
                externalEMailserverPort = string.IsNullOrWhiteSpace(value) ? "25" : value.Trim();
            }
        }

		[DataMember]
        public bool SMTPAuthenticate { get; set; }

		[DataMember]
        public bool SMTPEncryption { get; set; }

		[DataMember]
		public MessageStoreCltDefines.SMTPEncryptionModes SMTPEncryptionMode { get; set; }

		public String SMTPPassword {
            get {
                return smtpPassword;
            }
            set {
                // Unlike the user name, the password is not trimmed, so leading or trailing spaces
                // stay part of it; only null is replaced by an empty string.
                smtpPassword = value != null ? value : String.Empty;
            }
        }

		public String SMTPUserName {
            get {
                return smtpUserName;
            }
            set {
                smtpUserName = string.IsNullOrWhiteSpace(value) ? String.Empty : value.Trim();
            }
        }

		[DataMember]
        public bool UseExternalEMailserver { get; set; }

		/// <summary>
		/// The null assignments rely on each setter's replacement: the server and user name become
		/// empty, the port becomes "25" and the password becomes empty.
		/// </summary>
		public void Clear() {
            ExternalEMailserver = null;
            ExternalEMailserverPort = null;
            SMTPAuthenticate = false;
            SMTPEncryption = false;
            SMTPEncryptionMode = MessageStoreCltDefines.SMTPEncryptionModes.None;
            SMTPPassword = null;
            SMTPUserName = null;
            UseExternalEMailserver = false;
        }

        public override String ToString() {
            return "CFGWizardSetupSession_EMailServerSettings";
        }
    }
}
