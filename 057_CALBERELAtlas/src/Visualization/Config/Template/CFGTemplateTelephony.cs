/*
 * Holds a template's telephony settings for the configuration UI and data-contract serialization:
 * any-device number permissions, the journal archive interval, conferencing with SIP gateways and
 * per-language dial-in overrides, the TURN server choice, notifications and softphone switches.
 * The constructor fixes the defaults plus the availability flags and client template, which have
 * private setters. Reading ConferencingSIPGateways rewrites the dial-in JSON stored in each
 * gateway item from ConferencingDialInOverrides, so the overrides must be in place before the list
 * is read. AddChangeListener registers which parameter names are watched, under this class's name
 * and under the base class name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using Newtonsoft.Json;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    /// <summary>
    /// The CFGTemplateTelephony class.
    /// </summary>
    [DataContract]
    public class CFGTemplateTelephony : CFGTemplateBase
    {
        /////////////////////////////////////////////////////////////////////
        // Constants definitions                                           //
        /////////////////////////////////////////////////////////////////////

        #region CFGTemplateTelephony Constants

        public const string ParamAnyDeviceAllowHomeOfficeNumber = "AnyDeviceAllowHomeOfficeNumber";
        public const string ParamAnyDeviceAllowMobileTelephoneNumber = "AnyDeviceAllowMobileTelephoneNumber";
        public const string ParamAnyDeviceAllowTelephoneNumber = "AnyDeviceAllowTelephoneNumber";
        public const string ParamAnyDeviceAllowUserDefinedNumber = "AnyDeviceAllowUserDefinedNumber";

        public const string ParamAnyDeviceEnabled = "AnyDeviceEnabled";
        public const string ParamArchiveJournalInterval = "ArchiveJournalInterval";
        public const string ParamConferencingEnabled = "ConferencingEnabled";
        public const string ParamMeetingVideoEnabled = "MeetingVideoEnabled";
        public const string ParamConferencingSIPGateway = "ConferencingSIPGateway";
        
        public const string ParamNotificationDeactivatedForInternalCalls = "NotificationDeactivatedForInternalCalls";
        public const string ParamNotificationDeactivatedForPickedUpCalls = "NotificationDeactivatedForPickedUpCalls";
        public const string ParamNotificationEMail = "NotificationEMail";

        /// <summary>
        /// The constant's name says desktop, but its value "SoftphoneEnabled" matches the
        /// SoftphoneEnabled property name.
        /// </summary>
        public const string ParamSoftphoneDesktopEnabled = "SoftphoneEnabled";

        public const string ParamSoftphoneMobileEnabled = "SoftphoneMobileEnabled";

        public const string ParamSoftphoneParallelRingingDefault = "SoftphoneParallelRingingDefault";

        public const string ParamSoftphoneAutoDeviceSelectionDefault = "SoftphoneAutoDeviceSelectionDefault";

        public const string ParamTurnServer = "TurnServer";
        public const string ParamTurnServerEnabled = "TurnServerEnabled";

        #endregion CFGTemplateTelephony Constants


        /////////////////////////////////////////////////////////////////////
        // Constructors                                                    //
        /////////////////////////////////////////////////////////////////////

        #region Public CFGTemplateTelephony Constructors

        public CFGTemplateTelephony(bool conferencingAvailable, List<ATVisualListItem> conferencingSIPGateways, List<ATVisualListItem> listTurnservers, bool mobileAvailable, ATGuid clientTemplateGuid)
        {
            // init public properties			
			AnyDeviceAllowHomeOfficeNumber = true;
			AnyDeviceAllowMobileTelephoneNumber = true;
			AnyDeviceAllowTelephoneNumber = false;
			AnyDeviceAllowUserDefinedNumber = false;			
            AnyDeviceEnabled = false;
            // Goes through the clamping setter; 7 lies within 0 to 30 and is stored unchanged.
            ArchiveJournalInterval = 7;
            ConferencingAvailable = conferencingAvailable;
            ConferencingEnabled = false;
            MeetingVideoEnabled = true;
            ConferencingSIPGateway = ATGuid.EmptyGuid();
            // Goes through the setter, so a null argument becomes an empty list and the getter's
            // loop never enumerates null for an instance built here.
            ConferencingSIPGateways = conferencingSIPGateways;
            NotificationDeactivatedForInternalCalls = true;
            NotificationDeactivatedForPickedUpCalls = true;
            NotificationEMail = false;
            SoftphoneEnabled = false;
            SoftphoneMobileEnabled = false;
            ShowSoftphoneMobileInAdminUi = false;
            TurnServer = ATGuid.Empty;
            // Stored in the field directly, so null is kept; the TurnServers getter substitutes an
            // empty list on read.
            turnServers = listTurnservers;
            TurnServerEnabled = false;
            MobileAvailable = mobileAvailable;
            ClientTemplateGuid = clientTemplateGuid;
        }


        #endregion Public CFGTemplateTelephony Constructors

        /////////////////////////////////////////////////////////////////////
        // Database Fields                                                 //
        /////////////////////////////////////////////////////////////////////

        #region Private CFGTemplateTelephony Fields

        [DataMember]
        private int archiveJournalInterval;


        #endregion Private CFGTemplateTelephony Fields


        /////////////////////////////////////////////////////////////////////
        // Virtual Fields                                                  //
        /////////////////////////////////////////////////////////////////////

        #region CFGTemplateTelephony Turn Server properties
        [DataMember]
        public bool TurnServerEnabled { get; set; }
        [DataMember]
        public ATGuid TurnServer { get; set; }


        private List<ATVisualListItem> turnServers;
        [DataMember]
        public List<ATVisualListItem> TurnServers
        {
            // When the field is null a new empty list is returned each time, and items added to it
            // are not stored on the instance; assign through the setter to keep a list.
            get { return turnServers != null ? turnServers : new List<ATVisualListItem>(); }
            set { turnServers = value; }
        }
        #endregion CFGTemplateTelephony Turn Server properties

        #region Public CFGTemplateTelephony Properties
        [DataMember]
        public bool AnyDeviceAllowHomeOfficeNumber { get; set; }
        [DataMember]
        public bool AnyDeviceAllowMobileTelephoneNumber { get; set; }
        [DataMember]
        public bool AnyDeviceAllowTelephoneNumber { get; set; }
        [DataMember]
        public bool AnyDeviceAllowUserDefinedNumber { get; set; }

        [DataMember]
        public bool AnyDeviceEnabled { get; set; }

        [DataMember]
        public int ArchiveJournalInterval
        {
            get { return archiveJournalInterval; }
            set
            {
                // Clamps into the range 0 to 30: -5 is stored as 0, 45 as 30, and 12 as 12.
                // Deserialization writes the field directly and skips this check.
                if (value < 0)
                {
                    archiveJournalInterval = 0;
                }
                else if (value > 30)
                {
                    archiveJournalInterval = 30;
                }
                else
                {
                    archiveJournalInterval = value;
                }
            }
        }

        [DataMember]
        public bool ConferencingAvailable { get; private set; }

        [DataMember]
        public bool MobileAvailable { get; private set; }

        [DataMember]
        public ATGuid ClientTemplateGuid { get; private set; }

        /// <summary>
        /// Maps a language to a dial-in override text. It is not set by the constructor, so it
        /// starts null, and the gateway getter then gives every entry an empty override.
        /// </summary>
        [DataMember]
		public Dictionary<string, string> ConferencingDialInOverrides { get; set; }

        [DataMember]
        public bool ConferencingEnabled { get; set; }
        
        [DataMember]
        public bool MeetingVideoEnabled { get; set; }

        [DataMember]
        public ATGuid ConferencingSIPGateway { get; set; }

        private List<ATVisualListItem> conferencingSIPGateways;
        [DataMember]
        public List<ATVisualListItem> ConferencingSIPGateways
        {
            get
            {
				// On every read, each gateway's "DialInEntries" property is parsed as a JSON list
				// of dial-in entries, each entry's DialInOverride is replaced, and the list is
				// serialized back into the same item, so the caller's items are changed in place.
				// Example: overrides {"en": "X"} give an "en" entry "X" and an "fr" entry "". A
				// missing "DialInEntries" key makes the Properties indexer fail before any
				// rewrite.
				foreach (ATVisualListItem sipGatewaySetting in conferencingSIPGateways)
				{
					var dialInEntries = JsonConvert.DeserializeObject<List<CFGTemplateTelephony_DialInEntry>>(sipGatewaySetting.Properties["DialInEntries"]);
					foreach (CFGTemplateTelephony_DialInEntry dialInEntry in dialInEntries)
					{
						string dialInOverride = null;
						// When the dictionary is null or lacks the language, dialInOverride stays
						// null and the next line stores "" instead.
						ConferencingDialInOverrides?.TryGetValue(dialInEntry.Language, out dialInOverride);
						dialInEntry.DialInOverride = dialInOverride ?? string.Empty;
					}

					sipGatewaySetting.Properties["DialInEntries"] = JsonConvert.SerializeObject(dialInEntries);
				}

				return conferencingSIPGateways;
            }
            set
            {
                if (value == null)
                {
                    conferencingSIPGateways = new List<ATVisualListItem>();
                }
                else
                {
                    conferencingSIPGateways = value;
                }
            }
        }

        [DataMember]
        public bool NotificationDeactivatedForInternalCalls { get; set; }

        [DataMember]
        public bool NotificationDeactivatedForPickedUpCalls { get; set; }

        [DataMember]
        public bool NotificationEMail { get; set; }

        [DataMember]
        public bool SoftphoneEnabled { get; set; }

        [DataMember]
        public bool SoftphoneMobileEnabled { get; set; }

        [DataMember]
        public bool ShowSoftphoneMobileInAdminUi { get; set; }

        #endregion Public CFGTemplateTelephony Properties


        #region Public Methods
        /// <summary>
        /// Adds a change listener.
        /// </summary>
        public void AddChangeListener()
        {
            // Registers the parameter names watched under "CFGTemplateTelephony";
            // "ConferencingDialInOverrides" is written as a literal because this class declares no
            // constant for it.
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateTelephony", new string[]
                    {

                    ParamAnyDeviceAllowHomeOfficeNumber,
                    ParamAnyDeviceAllowMobileTelephoneNumber,
                    ParamAnyDeviceAllowTelephoneNumber,
                    ParamAnyDeviceAllowUserDefinedNumber,

                    ParamAnyDeviceEnabled,
                    ParamArchiveJournalInterval,

                    "ConferencingDialInOverrides",
                    ParamConferencingEnabled,
                    ParamMeetingVideoEnabled,
                    ParamConferencingSIPGateway,

                    ParamDescription,
                    ParamName,

                    ParamTurnServer,
                    ParamTurnServerEnabled,

                    ParamNotificationDeactivatedForInternalCalls,
                    ParamNotificationDeactivatedForPickedUpCalls,
                    ParamNotificationEMail,
                    ParamSoftphoneDesktopEnabled,
                    ParamSoftphoneMobileEnabled
                    }));

            // A second listener, keyed "CFGTemplateBase", watches only ParamFunction.
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase",
                new string[]
					{
					ParamFunction
					}));

		}

		/// <summary>
		/// Returns an string that represents the template for telephony settings.
		/// </summary>
		/// <returns>String that represents the template for telephony settings.</returns>
		public override string ToString()
        {
            // Returns a fixed localized label from the resources, not any of the setting values.
            return ResX.Ids_Settings_TemplateTelephony;
        }

        #endregion Public Methods
    }
}
