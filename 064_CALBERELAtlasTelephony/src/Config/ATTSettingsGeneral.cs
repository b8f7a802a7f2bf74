/*
 * Holds the general telephony settings as a serializable ATUserSettings object stored under the
 * root path named in its attribute. The constructor fills its defaults through the property
 * setters, so the default journal interval of 7 also passes the 0 to 30 clamp in
 * ArchiveJournalInterval. Every property except ShowSoftphoneMobileInAdminUi carries
 * ATUserSettingsUnitAttribute, and ArchiveJournalInterval is the only one with an explicit backing
 * field.
 */
namespace CALBEREL.Atlas.Telephony.Config {
    [System.Serializable] [CALBEREL.Atlas.Settings.ATUserSettingsRootPathAttribute("Telephony/CFG/General")]
    public class ATTSettingsGeneral : CALBEREL.Atlas.Settings.ATUserSettings {
		/// <summary>
		/// ConferencingDialInOverrides is the only property this constructor leaves unset, so a new
		/// instance holds null there until a caller assigns it.
		/// </summary>
		public ATTSettingsGeneral(CALBEREL.Atlas.ATGuid a_guid)
			: base(a_guid) {
            this.AnyDeviceAllowHomeOfficeNumber = true;
            this.AnyDeviceAllowMobileTelephoneNumber = true;
            this.AnyDeviceAllowTelephoneNumber = false;
            this.AnyDeviceAllowUserDefinedNumber = false;
            this.AnyDeviceEnabled = false;
            // This goes through the clamping setter, which keeps 7 unchanged because it lies
            // within 0 to 30.
            this.ArchiveJournalInterval = 7;
            this.ConferencingEnabled = false;
            // The Guid-typed settings start as ATGuid.EmptyGuid() rather than null, and TurnServer
            // below gets the same default.
            this.ConferencingSIPGateway = CALBEREL.Atlas.ATGuid.EmptyGuid();
            this.NotificationDeactivatedForInternalCalls = true;
            this.NotificationDeactivatedForPickedUpCalls = true;
            this.NotificationEMail = false;
            this.SoftphoneEnabled = false;
            this.SoftphoneMobileEnabled = false;
            // The value is read from ATConfigFile once, at construction, so later changes to that
            // source do not reach instances that were already built.
            this.ShowSoftphoneMobileInAdminUi = CALBEREL.Atlas.Config.ATConfigFile.MobileShowSoftphoneMobileInAdminUi;
            this.TurnServerEnabled = false; 
             this.TurnServer = CALBEREL.Atlas.ATGuid.EmptyGuid();
		}
		/// <summary>
		/// This backing field exists only because ArchiveJournalInterval clamps its input, while
		/// the other settings are auto-properties.
		/// </summary>
		private int archiveJournalInterval;

		/// <summary>any-device-active</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public bool AnyDeviceAllowHomeOfficeNumber { get; set; }

		/// <summary>any-device-active</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public bool AnyDeviceAllowMobileTelephoneNumber { get; set; }

		/// <summary>any-device-active</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
        public bool AnyDeviceAllowTelephoneNumber { get; set; }

		/// <summary>any-device-active</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
        public bool AnyDeviceAllowUserDefinedNumber { get; set; }

		/// <summary>any-device-active</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
        public bool AnyDeviceEnabled { get; set; }

		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute(false)]
		public int ArchiveJournalInterval {
			get { return this.archiveJournalInterval; }
			// The value is clamped to 0..30: -3 stores 0, 45 stores 30 and 14 stores 14, so
			// reading the property back can differ from what was written.
			set {
				if (value < 0)
					this.archiveJournalInterval = 0;
				else if (value > 30)
					this.archiveJournalInterval = 30;
				else
					this.archiveJournalInterval = value;
			}
		}

		/// <summary>Conferencing</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public string ConferencingDialInOverrides { get; set; }

		/// <summary>Conferencing</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public bool ConferencingEnabled { get; set; }

		/// <summary>Conferencing</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public CALBEREL.Atlas.ATGuid ConferencingSIPGateway { get; set; }

		/// <summary>Notifications</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute(false)]
		public bool NotificationDeactivatedForInternalCalls { get; set; }

		/// <summary>Notifications</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute(false)]
		public bool NotificationDeactivatedForPickedUpCalls { get; set; }

		/// <summary>Notifications</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute(false)]
		public bool NotificationEMail { get; set; }

		/// <summary>SoftphoneEnabled</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public bool SoftphoneEnabled { get; set; }

		/// <summary>SoftphoneMobileEnabled</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public bool SoftphoneMobileEnabled { get; set; }

		/// <summary>ShowSoftphoneMobileInAdminUi</summary>
		public bool ShowSoftphoneMobileInAdminUi { get; set; }

		/// <summary>TurnServer</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public CALBEREL.Atlas.ATGuid TurnServer { get; set; }

		/// <summary>TurnServer</summary>
		[CALBEREL.Atlas.Settings.ATUserSettingsUnitAttribute]
		public bool TurnServerEnabled { get; set; }
	}
}
