/*
 * Carries the user-creation choice and an XMPP domain as a data-contract object. The user-creation
 * choice is one of three options: create users manually, from Active Directory later, or from
 * Active Directory now. The three setters keep exactly one option on. Assigning true to one option
 * clears the other two. Assigning false falls back to manual creation when no option is left on.
 * The constructor starts on manual creation and stores the given domain through its normalizing
 * setter.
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
    public class CFGWizardSetupSession_ADSettings : ATVisualParamObject {
        /// <summary>
        /// The [DataMember] marks sit on the backing fields, so deserialization writes these fields
        /// directly and the exclusivity kept by the setters below is not re-applied to received
        /// data.
        /// </summary>
        [DataMember]
        private Boolean createUsersManual;
        [DataMember]
        private Boolean createUsersFromActiveDirectoryLater;
        [DataMember]
        private Boolean createUsersFromActiveDirectoryNow;
        [DataMember]
        private String xmppDomain;

		public CFGWizardSetupSession_ADSettings(String xmppDomain) {
            CreateUsersManual = true;
            XmppDomain = xmppDomain;
        }

		public Boolean CreateUsersFromActiveDirectoryLater {
            get {
                return createUsersFromActiveDirectoryLater;
            }
            set {
                createUsersFromActiveDirectoryLater = value;
                // The else branch runs only when false is assigned and all three options are then
                // off. Example: with only Later on, assigning false to Later leaves all three
                // false, so manual creation is switched back on.
                if (value) {
                    createUsersFromActiveDirectoryNow = false;
                    createUsersManual = false;
                }
                else if (!createUsersManual && !createUsersFromActiveDirectoryLater && !createUsersFromActiveDirectoryNow) {
                    createUsersManual = true;
                }
            }
        }

		public Boolean CreateUsersFromActiveDirectoryNow {
            get {
                return createUsersFromActiveDirectoryNow;
            }
            set {
                createUsersFromActiveDirectoryNow = value;
                if (value) {
                    createUsersFromActiveDirectoryLater = false;
                    createUsersManual = false;
                }
                else if (!createUsersManual && !createUsersFromActiveDirectoryLater && !createUsersFromActiveDirectoryNow) {
                    createUsersManual = true;
                }
            }
        }

		public Boolean CreateUsersManual {
            get {
                return createUsersManual;
            }
            set {
                // Assigning false while manual is the only option on is undone at once by the
                // fallback below, so manual creation can be turned off only by turning another
                // option on.
                createUsersManual = value;
                if (value) {
                    createUsersFromActiveDirectoryLater = false;
                    createUsersFromActiveDirectoryNow = false;
                }
                else if (!createUsersManual && !createUsersFromActiveDirectoryLater && !createUsersFromActiveDirectoryNow) {
                    createUsersManual = true;
                }
            }
        }

		public String XmppDomain {
            get {
                return xmppDomain;
            }
            set {
                // Null, empty or whitespace-only input is stored as an empty string; other input
                // is trimmed, so "  abc " becomes "abc".
                xmppDomain = string.IsNullOrWhiteSpace(value) ? String.Empty : value.Trim();
            }
        }

        public override String ToString() {
            return "CFGWizardSetupSession_ADSettings";
        }
    }
}
