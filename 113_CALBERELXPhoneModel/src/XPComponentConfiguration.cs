/*
 * Exposes a user-settings backend (CCUserSettings) as change-notifying properties, one per
 * settings section, and keeps a self contact, a device configuration and a presence configuration
 * alongside it. The constructor builds the settings object, maps each settings property to a local
 * property, and registers observer handlers before adding the settings as the observed source.
 * OnComponentsCreated creates a temporary self contact and then initializes the settings, keeping
 * any failure until StartAsync reports it and starts the settings. Each later section change flows
 * from the observer into RaiseSectionChanged, which updates ConfigSections and raises the matching
 * local property. Some sections also refresh the self contact or, for client data, adjust log
 * levels and upload zipped logs when the server asks.
 */
namespace CALBEREL.XPhone.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.ClientConfig;
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.License;
    using CALBEREL.Atlas.VDir.Contacts;
    using CALBEREL.Atlas.Template;
    using CALBEREL.XPhone.Model.Extensions;
    using CALBEREL.Atlas.Connection.DataTransfer;
    using System.Threading;


    #region Class XPComponentConfiguration

    public class XPComponentConfiguration : XPComponent
    {
        #region Fields

        /// <summary>
        /// Watches m_settings, which is added as its source at the end of the constructor, and
        /// dispatches its changes to the handlers registered there; it is disposed in Dispose.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, null, true, true);
        /// <summary>
        /// Every section property reads straight through to this object, so no section values are
        /// cached here. It is created in the constructor, initialized in OnComponentsCreated and
        /// started in StartAsync.
        /// </summary>
        private readonly CCUserSettings m_settings;
        /// <summary>
        /// Filled and emptied only by RaiseSectionChanged, so it holds just the sections reported
        /// by change events; callers see it through the read-only ConfigSections wrapper.
        /// </summary>
        private readonly ATObservableCollection<CCSectionBase> m_sections = new ATObservableCollection<CCSectionBase>(true);
        /// <summary>
        /// Keyed by CCUserSettings property info; each delegate forwards to RaiseSectionChanged
        /// with the matching local property and section type. Settings properties with no entry are
        /// ignored by OnSettingsSectionChanged.
        /// </summary>
        private readonly Dictionary<ATPropertyInfo, Action<ATPropertyInfo, PropertyChangedEventArgs>> m_sectionMapping = new Dictionary<ATPropertyInfo, Action<ATPropertyInfo, PropertyChangedEventArgs>>();
        /// <summary>
        /// Holds an exception thrown by m_settings.Init so that StartAsync can report it through
        /// SetErrorStateFromStart instead of OnComponentsCreated failing.
        /// </summary>
        private Exception m_settingsError;
        /// <summary>
        /// Stays null until InitTemplateIntegrationType sets it, and is set at most once.
        /// </summary>
        private ATTemplateIntegrationTypes? m_templateIntegrationType;
        /// <summary>
        /// Makes the release of the observer and the settings run once, while base.Dispose still
        /// runs on every call.
        /// </summary>
        private bool m_disposed;


        #region Error checks

        /// <summary>
        /// Property descriptor used to raise change notifications for CheckClientLicense.
        /// </summary>
        public static readonly ATPropertyInfo CheckClientLicenseProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.CheckClientLicense);
        /// <summary>
        /// Use to raise CheckClientLicense
        /// </summary>
        private void OnCheckClientLicense()
        {
            // Called by m_settings through ActionCheckClientLicense, which the constructor wires
            // up.
            XPLog.Configuration.TRACE("Check client license");
            // The first request flips the flag from false to true. Once the flag is true it stays
            // true, so every later request raises a change notification for the property directly,
            // without changing the value, and listeners still see each request.
            if (this.CheckClientLicense == false)
            {
                this.CheckClientLicense = true;
                return;
            }
            this.RaisePropertyChanged<object>(CheckClientLicenseProperty);
        }

        [ATSupportPropertyChanged]
        public bool CheckClientLicense
        {
            // Starts as false; the private setter means only OnCheckClientLicense changes it, and
            // no shown code sets it back to false.
            get { return this.AutoGet(false); }
            private set { this.AutoSet(value); }
        }

        public static readonly ATPropertyInfo CheckWorkplaceConfigProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.CheckWorkplaceConfig);
        /// <summary>
        /// Use to raise CheckWorkplaceConfig
        /// </summary>
        private void OnCheckWorkplaceConfig()
        {
            // Same pattern as OnCheckClientLicense, driven by ActionCheckWorkplaceConfig on
            // m_settings.
            XPLog.Configuration.TRACE("Check workplace config");
            // The first request sets the flag; later requests only raise a notification, because
            // the value is already true.
            if (this.CheckWorkplaceConfig == false)
            {
                this.CheckWorkplaceConfig = true;
                return;
            }
            this.RaisePropertyChanged<object>(CheckWorkplaceConfigProperty);
        }

        [ATSupportPropertyChanged]
        public bool CheckWorkplaceConfig
        {
            // Starts as false and is set only by OnCheckWorkplaceConfig.
            get { return this.AutoGet(false); }
            private set { this.AutoSet(value); }
        }

        #endregion


        /// <summary>
        /// Sections
        /// </summary>
        public ATReadOnlyObservableCollection<CCSectionBase> ConfigSections { get; private set; }

        /// <summary>
        /// Raised by RaiseSectionChanged, through the Workplace entry in m_sectionMapping, with the
        /// old and new section. The section descriptors below work the same way for their own
        /// settings property.
        /// </summary>
        public static readonly ATPropertyInfo WorkplaceProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Workplace);
        /// <summary>
        /// Use to raise Workplace
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionWorkplace Workplace { get { return m_settings.Workplace; } }

        /// <summary>
        /// The License section is checked together with Workplace in IsFeatureEnabled; both must be
        /// present for any feature to count as enabled.
        /// </summary>
        public static readonly ATPropertyInfo LicenseProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.License);
        /// <summary>
        /// Use to raise License
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionLicense License { get { return m_settings.License; } }

        public static readonly ATPropertyInfo MasterDataProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.MasterData);
        /// <summary>
        /// Use to raise MasterData
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionMasterData MasterData { get { return m_settings.MasterData; } }

        public static readonly ATPropertyInfo ClientDataProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.ClientData);
        /// <summary>
        /// Use to raise ClientData
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionClientData ClientData { get { return m_settings.ClientData; } }

        public static readonly ATPropertyInfo FaxProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Fax);
        /// <summary>
        /// Use to raise Fax
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionFax Fax { get { return m_settings.Fax; } }

        public static readonly ATPropertyInfo SmsProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Sms);
        /// <summary>
        /// Use to raise Sms
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionSms Sms { get { return m_settings.Sms; } }

        public static readonly ATPropertyInfo VoicemailProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Voicemail);
        /// <summary>
        /// Use to raise Voicemail
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionVoicemail Voicemail { get { return m_settings.Voicemail; } }

        public static readonly ATPropertyInfo UmsProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Ums);
        /// <summary>
        /// Use to raise Ums
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionUms Ums { get { return m_settings.Ums; } }

        public static readonly ATPropertyInfo ContactListProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.ContactList);
        /// <summary>
        /// Use to raise ContactList
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionContactList ContactList { get { return m_settings.ContactList; } }


        public static readonly ATPropertyInfo AppDataLocalProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.AppDataLocal);
        /// <summary>
        /// Use to raise AppDataLocal
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionAppDataLocal AppDataLocal { get { return m_settings.AppDataLocal; } }


        /// <summary>
        /// Softphone application data
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionAppDataSoftphone AppDataSoftphone { get { return m_settings.AppDataSoftphone; } }


        public static readonly ATPropertyInfo AppDataRoamingProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.AppDataRoaming);
        /// <summary>
        /// Use to raise AppDataRoaming
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionAppDataRoaming AppDataRoaming { get { return m_settings.AppDataRoaming; } }

        public static readonly ATPropertyInfo JournalAppDataLocalProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.JournalAppDataLocal);
        /// <summary>
        /// Use to raise JournalAppDataLocal
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionJournalAppDataLocal JournalAppDataLocal { get { return m_settings.JournalAppDataLocal; } }

        public static readonly ATPropertyInfo IntegrationAppDataLocalProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.IntegrationAppDataLocal);
        /// <summary>
        /// Use to raise IntegrationAppDataLocal
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionIntegrationAppDataLocal IntegrationAppDataLocal { get { return m_settings.IntegrationAppDataLocal; } }

        public static readonly ATPropertyInfo ContactListAppDataLocalProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.ContactListAppDataLocal);
        /// <summary>
        /// Use to raise ContactListAppDataLocal
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionContactListAppDataLocal ContactListAppDataLocal { get { return m_settings.ContactListAppDataLocal; } }


        public static readonly ATPropertyInfo CommonServerProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.CommonServer);
        /// <summary>
        /// Use to raise CommonServer
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionCommonServer CommonServer { get { return m_settings.CommonServer; } }

        public static readonly ATPropertyInfo ClientTemplateProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.ClientTemplate);
        /// <summary>
        /// Use to raise ClientTemplate
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionClientTemplate ClientTemplate { get { return m_settings.ClientTemplate; } }

        public static readonly ATPropertyInfo TelephonyTemplateProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.TelephonyTemplate);
        /// <summary>
        /// Use to raise TelephonyTemplate
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionTelephonyTemplate TelephonyTemplate { get { return m_settings.TelephonyTemplate; } }

        public static readonly ATPropertyInfo IMTemplateProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.IMTemplate);
        /// <summary>
        /// Use to raise IMTemplate
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionIMTemplate IMTemplate { get { return m_settings.IMTemplate; } }

        public static readonly ATPropertyInfo CollaborationTemplateProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.CollaborationTemplate);
        /// <summary>
        /// Use to raise CollaborationTemplate
        /// </summary>
        [ATSupportPropertyChanged]
        public CCServerSectionCollaborationTemplate CollaborationTemplate { get { return m_settings.CollaborationTemplate; } }


        public static readonly ATPropertyInfo ReminderAppDataLocalProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.ReminderAppDataLocal);
        /// <summary>
        /// Use to raise ReminderAppDataLocal
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionReminderAppDataLocal ReminderAppDataLocal { get { return m_settings.ReminderAppDataLocal; } }
        

        public static readonly ATPropertyInfo AppointmentAppDataLocalProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.AppointmentAppDataLocal);
        /// <summary>
        /// Use to raise AppointmentAppDataLocal
        /// </summary>
        [ATSupportPropertyChanged]
        public CCSectionAppointmentAppDataLocal AppointmentAppDataLocal { get { return m_settings.AppointmentAppDataLocal; } }


        /// <summary>
        /// Get log configuration
        /// </summary>
        public XPLogConfiguration Log { get; private set; }

        /// <summary>
        /// UserSettings (storage backend)
        /// </summary>
        internal CCUserSettings UserSettings { get { return m_settings; } }


        /// <summary>
        /// The contact handlers raise this with Self as both the old and the new value, because
        /// they change fields of the same contact object instead of replacing it.
        /// </summary>
        public static readonly ATPropertyInfo SelfProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Self);
        /// <summary>
        /// Use to raise Self
        /// </summary>
        [ATSupportPropertyChanged]
        public XPContact Self { get; private set; }

        /// <summary>
        /// Assigned only in OnConnectionStateChanged: a new instance on each transition to
        /// Connected when the Presence component exists, and null on any other state.
        /// </summary>
        public static readonly ATPropertyInfo PresenceProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Presence);
        /// <summary>
        /// Use to raise Presence
        /// </summary>
        [ATSupportPropertyChanged]
        public XPPresenceConfiguration Presence { get { return this.AutoGet<XPPresenceConfiguration >(); } private set { this.AutoSet(value); } }


        /// <summary>
        /// Assigned only in OnComponentsCreated, and only when the client has a Telephony
        /// component.
        /// </summary>
        public static readonly ATPropertyInfo DeviceProperty = ATPropertyInfo.Create<XPComponentConfiguration>(c => c.Device);
        /// <summary>
        /// Use to raise Device configuration
        /// </summary>
        [ATSupportPropertyChanged]
        public XPDeviceConfiguration Device { get { return this.AutoGet<XPDeviceConfiguration>(); } private set { this.AutoSet(value); } }


        /// <summary>
        /// Template integration type (native, the client's own Commander UI, if not initialized)
        /// </summary>
        public ATTemplateIntegrationTypes TemplateIntegrationType
        {
            get
            {
                // Native (Commander) is reported until InitTemplateIntegrationType has been called.
                return m_templateIntegrationType ?? ATTemplateIntegrationTypes.Commander;
            }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Order matters here: the settings callbacks and the section mapping are in place before
        /// the observer handlers are registered, and m_settings is added as the observer's source
        /// last, so a dispatched change always finds its mapping. The settings are only created
        /// here; Init runs later in OnComponentsCreated.
        /// </summary>
        internal XPComponentConfiguration(XPhoneClient a_root)
            : base(XPComponentType.Configuration, a_root)
        {
            // The log configuration is created and initialized first, because TryEnforceLogging
            // later applies server client data to it.
            var conf = new XPLogConfiguration();
            conf.Init();
            this.Log = conf;

            m_settings = new CCUserSettings();
            // These callbacks let the settings object ask this component to raise the license and
            // workplace check notifications.
            m_settings.ActionCheckClientLicense = this.OnCheckClientLicense;
            m_settings.ActionCheckWorkplaceConfig = this.OnCheckWorkplaceConfig;

            // The wrapper shares m_sections, so changes made by RaiseSectionChanged show through
            // ConfigSections without copying.
            this.ConfigSections = new ATReadOnlyObservableCollection<CCSectionBase>(m_sections);

            // Each entry pairs a settings property with its local descriptor and section type; for
            // example, a Workplace change in m_settings becomes a WorkplaceProperty change here,
            // typed as CCServerSectionWorkplace.
            m_sectionMapping.Add(CCUserSettings.WorkplaceProperty, (p, c) => RaiseSectionChanged<CCServerSectionWorkplace>(WorkplaceProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.LicenseProperty, (p, c) => RaiseSectionChanged<CCServerSectionLicense>(LicenseProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.MasterDataProperty, (p, c) => RaiseSectionChanged<CCServerSectionMasterData>(MasterDataProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.ClientDataProperty, (p, c) => RaiseSectionChanged<CCServerSectionClientData>(ClientDataProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.FaxProperty, (p, c) => RaiseSectionChanged<CCServerSectionFax>(FaxProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.SmsProperty, (p, c) => RaiseSectionChanged<CCServerSectionSms>(SmsProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.VoicemailProperty, (p, c) => RaiseSectionChanged<CCServerSectionVoicemail>(VoicemailProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.UmsProperty, (p, c) => RaiseSectionChanged<CCServerSectionUms>(UmsProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.ContactListProperty, (p, c) => RaiseSectionChanged<CCServerSectionContactList>(ContactListProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.AppDataLocalProperty, (p, c) => RaiseSectionChanged<CCSectionAppDataLocal>(AppDataLocalProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.AppDataRoamingProperty, (p, c) => RaiseSectionChanged<CCSectionAppDataRoaming>(AppDataRoamingProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.JournalAppDataLocalProperty, (p, c) => RaiseSectionChanged<CCSectionJournalAppDataLocal>(JournalAppDataLocalProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.IntegrationAppDataLocalProperty, (p, c) => RaiseSectionChanged<CCSectionIntegrationAppDataLocal>(IntegrationAppDataLocalProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.ContactListAppDataLocalProperty, (p, c) => RaiseSectionChanged<CCSectionContactListAppDataLocal>(ContactListAppDataLocalProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.CommonServerProperty, (p, c) => RaiseSectionChanged<CCServerSectionCommonServer>(CommonServerProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.ClientTemplateProperty, (p, c) => RaiseSectionChanged<CCServerSectionClientTemplate>(ClientTemplateProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.TelephonyTemplateProperty, (p, c) => RaiseSectionChanged<CCServerSectionTelephonyTemplate>(TelephonyTemplateProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.IMTemplateProperty, (p, c) => RaiseSectionChanged<CCServerSectionIMTemplate>(IMTemplateProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.CollaborationTemplateProperty, (p, c) => RaiseSectionChanged<CCServerSectionCollaborationTemplate>(CollaborationTemplateProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.ReminderAppDataLocalProperty, (p, c) => RaiseSectionChanged<CCSectionReminderAppDataLocal>(ReminderAppDataLocalProperty, p, c));
            m_sectionMapping.Add(CCUserSettings.AppointmentAppDataLocalProperty, (p, c) => RaiseSectionChanged<CCSectionAppointmentAppDataLocal>(AppointmentAppDataLocalProperty, p, c));

            // Receives changes to m_settings as a batch of property changes;
            // OnSettingsSectionChanged routes each one through m_sectionMapping.
            m_observer.RegisterPropertiesHandler<CCUserSettings>(OnSettingsSectionChanged);

            // These four sections also get dedicated handlers, in addition to the batch handler,
            // to keep the self contact and the logging in step with them.
            m_observer.RegisterHandler<CCUserSettings>(CCUserSettings.MasterDataProperty, OnSettingsMasterDataChanged);
            m_observer.RegisterHandler<CCUserSettings>(CCUserSettings.VoicemailProperty, OnSettingsVoicemailChanged);
            m_observer.RegisterHandler<CCUserSettings>(CCUserSettings.ClientTemplateProperty, OnSettingsClientTemplateChanged);
            m_observer.RegisterHandler<CCUserSettings>(CCUserSettings.ClientDataProperty, OnSettingsClientDataChanged);
            // Added after all handlers are registered, so that every change the source reports
            // reaches a registered handler.
            m_observer.AddSource(m_settings);
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Matches the exact runtime type, so a section whose type derives from T is not returned.
        /// It returns null when no such section is in ConfigSections, for example before its first
        /// change event.
        /// </summary>
        public T GetConfigSection<T>() where T : CCSectionBase
        {
            return (T)ConfigSections.FirstOrDefault(s => s.GetType() == typeof(T));
        }

        public XPVoicemailConfiguration GetVoicemailConfiguration()
        {
            // Each call builds a new object wired to Root.Unity; no reference to it is kept here.
            // The voicemail dialog getters below follow the same pattern, passing the announcement
            // id through.
            var result = new XPVoicemailConfiguration(this);
            result.InitServerAccess(Root.Unity);
            return result;
        }

        public XPVoicemailDlgRecordUserName GetVoicemailDlgRecordUserName()
        {
            XPVoicemailDlgRecordUserName result = new XPVoicemailDlgRecordUserName(this);
            result.InitServerAccess(Root.Unity);
            return result;
        }

        public XPVoicemailDlgPlayAnnouncement GetVoicemailDlgPlayAnnouncement(string a_announcementId)
        {
            XPVoicemailDlgPlayAnnouncement result = new XPVoicemailDlgPlayAnnouncement(this, a_announcementId);
            result.InitServerAccess(Root.Unity);
            return result;
        }

        public XPVoicemailDlgModifyPersonalAnnouncement GetVoicemailDlgModifyPersonalAnnouncement(string a_announcementId)
        {
            XPVoicemailDlgModifyPersonalAnnouncement result = new XPVoicemailDlgModifyPersonalAnnouncement(this, a_announcementId);
            result.InitServerAccess(Root.Unity);
            return result;
        }

        public XPVoicemailDlgModifyCentralAnnouncement GetVoicemailDlgModifyCentralAnnouncement(string a_announcementId)
        {
            XPVoicemailDlgModifyCentralAnnouncement result = new XPVoicemailDlgModifyCentralAnnouncement(this, a_announcementId);
            result.InitServerAccess(Root.Unity);
            return result;
        }

        public XPConnectionConfiguration GetConnectionConfiguration()
        {
            // A new instance on each call, built from Root.Unity alone and not from this
            // component's state.
            return new XPConnectionConfiguration(Root.Unity);
        }

        /// <summary>
        /// Checks if a feature is enabled in the license and available from the server workplace config.
        /// </summary>
        /// <param name="a_feature">Feature to check</param>
        public bool IsFeatureEnabled(ATFeature a_feature)
        {
            // The sections are read once into locals, so the null checks and both HasFeature calls
            // use the same instances. Example: a license that has the feature but a null Workplace
            // gives false.
            var license = this.License;
            var workplace = this.Workplace;

            return license != null && workplace != null && license.HasFeature(a_feature) && workplace.HasFeature(a_feature);
        }

        /// <summary>
        /// Defines once how the UI text is integrated
        /// </summary>
        public void InitTemplateIntegrationType(ATTemplateIntegrationTypes a_type)
        {
            // None is rejected. A second call throws even with the same value, so the type can
            // be set only once.
            if (a_type == ATTemplateIntegrationTypes.None)
                throw new ArgumentOutOfRangeException(nameof(a_type));

            if (m_templateIntegrationType != null)
                throw new InvalidOperationException("Type already initialized");

            m_templateIntegrationType = a_type;
        }

        public CCProblemReport RequestProblemReport()
        {
            // Both of these methods forward to the settings object, which must have been created,
            // as it is in the constructor.
            return m_settings.RequestProblemReport();
        }


        public bool IsClientDateTimeValid()
        {
            return m_settings.IsClientDateTimeValid();
        }

        #endregion


        #region Base overrides

        /// <summary>
        /// Self is created as a temporary contact before the settings are initialized, so the
        /// master data, voicemail and client template handlers have a contact to update when Init
        /// reports sections.
        /// </summary>
        internal override void OnComponentsCreated()
        {
            base.OnComponentsCreated();

            var values = new Dictionary<string, object>();
            values.Add("distinguishedName", VDCAdapter.BuildTemporaryDistinguishedName());
            this.Self = XPContact.Create(this.Root,  new VDCContact(VDCAdapter.Temporary, values), isPrimary: true);
            XPContactReference.Attach(this.Self);

            try
            {
                CCUserSettings.InitFlag initFlags;
                // With local storage only the Commander flag is passed; otherwise Init gets the
                // three flags that ask for notification of external changes to master data, client
                // template and client data, which are sections with dedicated handlers here.
                if (Root.ComponentFlags.HasFlag(XPComponentFlags.UseLocalStorage))
                {
                    initFlags = CCUserSettings.InitFlag.Commander;
                }
                else
                {
                    initFlags = CCUserSettings.InitFlag.NotifyMasterDataExternalChange |
                           CCUserSettings.InitFlag.NotifyClientTemplateExternalChange |
                           CCUserSettings.InitFlag.NotifyClientDataExternalChange;
                }

                m_settings.Init(this.Root.Unity, initFlags);
            }
            catch (Exception ex)
            {
                XPLog.Configuration.ERROR(ex);
                m_settingsError = ex;
            }

            // The Device configuration is created whether or not the settings initialized
            // successfully.
            if (this.Root.HasComponent(XPComponentType.Telephony))
            {
                this.Device = new XPDeviceConfiguration(this);
            }
        }

        internal override Task StartAsync()
        {
            // A stored Init error is reported first, but m_settings.Start is still attempted
            // afterwards; if Start also throws, SetErrorStateFromStart is called a second time.
            // base.StartAsync is returned in every case.
            try
            {
                if (m_settingsError != null)
                    SetErrorStateFromStart(m_settingsError);

                m_settings.Start();
            }
            catch (Exception ex)
            {
                SetErrorStateFromStart(ex);
            }

            return base.StartAsync();
        }

        internal override Task StopAsync()
        {
            return base.StopAsync();
        }

        protected override void OnConnectionStateChanged(XPComponentServer a_source, PropertyChangedEventArgs a_change)
        {
            base.OnConnectionStateChanged(a_source, a_change);

            // Any state other than Connected drops Presence to null. Each reconnect builds a fresh
            // XPPresenceConfiguration, and only when the client has a Presence component.
            if (a_source.ConnectionState == ATConnectionState.Connected)
            {
                if (Root.HasComponent(XPComponentType.Presence))
                    this.Presence = new XPPresenceConfiguration(this);
            }
            else
            {
                this.Presence = null;
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Converts the change arguments to the section type T; null arguments trip the assert and
        /// are then ignored. A null new value removes the old section. A null old value adds the
        /// new one. With both present the old section is replaced, and if it is not in the
        /// collection (Replace returns false) the new one is added. Example: Workplace A to B with
        /// A listed leaves B in A's place; with A missing, B is added.
        /// </summary>
        private void RaiseSectionChanged<T>(ATPropertyInfo a_localProperty, ATPropertyInfo a_sourceProperty, PropertyChangedEventArgs a_change) where T : CCSectionBase
        {
            var args = a_change.OfType<T>();
            XPLog.Configuration.ASSERT("Invalid PropertyChangedEventArgs", null, args != null);
            if (args == null)
                return;

            if (args.NewValue == null)
                m_sections.Remove(args.OldValue);
            else
            {
                if (args.OldValue == null || m_sections.Replace(args.OldValue, args.NewValue) == false)
                    m_sections.Add(args.NewValue);
            }

            // The local property is raised with the same old and new values, after ConfigSections
            // already reflects the change.
            this.RaisePropertyChanged(a_localProperty, args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Each change in the batch is resolved to its CCUserSettings property info; properties
        /// with no entry in m_sectionMapping, such as any not listed in the constructor, are
        /// skipped.
        /// </summary>
        private void OnSettingsSectionChanged(CCUserSettings a_source, PropertiesChangedEventArgs a_change)
        {
            foreach (var change in a_change.Properties)
            {
                var property = change.GetProperty<CCUserSettings>(a_source);
                Action<ATPropertyInfo, PropertyChangedEventArgs> action;
                if (m_sectionMapping.TryGetValue(property, out action))
                    action(property, change);
            }
        }

        private void OnSettingsMasterDataChanged(CCUserSettings a_source, PropertyChangedEventArgs a_change)
        {
            try
            {
                // The observer wraps the contact while it is updated, and HasChanged is read
                // inside the using block, before the observer is disposed. SelfProperty is raised
                // only when the update changed the contact.
                using (var checker = new VDCContactObserver(this.Self.BaseContact))
                {
                    // Rebuilds the self contact from the current MasterData in m_settings, not
                    // from the event arguments.
                    Extensions.XPContactExtensions.CreateOrUpdateSelfContact(m_settings.MasterData, Self.BaseContact);
                    if (checker.HasChanged)
                    {
                        XPLog.Contacts.INFO("Self-Contact changed: {0}", Self);
                        this.RaisePropertyChanged(SelfProperty, Self, Self);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a null Self before OnComponentsCreated has run, are logged
                // and swallowed so they do not leave this handler.
                XPLog.Configuration.ERROR(ex);
            }
        }

        private void OnSettingsVoicemailChanged(CCUserSettings a_source, PropertyChangedEventArgs a_change)
        {
            try
            {
                using (var checker = new VDCContactObserver(this.Self.BaseContact))
                {
                    // The voicemail and client template handlers make the same call, combining the
                    // current Voicemail and ClientTemplate sections, so either change refreshes
                    // the contact from both.
                    Extensions.XPContactExtensions.CreateOrUpdateSelfContact(m_settings.Voicemail, Self.BaseContact, m_settings.ClientTemplate);
                    if (checker.HasChanged)
                        this.RaisePropertyChanged(SelfProperty, Self, Self);
                }
            }
            catch (Exception ex)
            {
                XPLog.Configuration.ERROR(ex);
            }
        }


        private void OnSettingsClientTemplateChanged(CCUserSettings a_source, PropertyChangedEventArgs a_change)
        {
            try
            {
                // With local storage, the autostart value is applied before the contact update.
                // Because both steps share one try block, an exception there skips the contact
                // update for this change.
                if (Root.ComponentFlags.HasFlag(XPComponentFlags.UseLocalStorage))
                {
                    UserSettings.TrySetCommanderAutoStartValue();
                }
                
                using (var checker = new VDCContactObserver(this.Self.BaseContact))
                {
                    Extensions.XPContactExtensions.CreateOrUpdateSelfContact(m_settings.Voicemail, Self.BaseContact, m_settings.ClientTemplate);
                    if (checker.HasChanged)
                        this.RaisePropertyChanged(SelfProperty, Self, Self);
                }
            }
            catch (Exception ex)
            {
                XPLog.Configuration.ERROR(ex);
            }
        }

        /// <summary>
        /// Being async void, this returns to the observer at the first await, and the caller never
        /// sees a failure; every exception from the awaited steps is caught and logged here.
        /// </summary>
        private async void OnSettingsClientDataChanged(CCUserSettings a_source, PropertyChangedEventArgs a_change)
        {
            try
            {
                // Neither value is null-checked. A null new value makes TryEnforceLogging throw,
                // which is logged in the catch below and also skips the upload.
                var args = a_change.OfType<CCServerSectionClientData>();
                var newClientData = args.NewValue;
                var oldClientData = args.OldValue;

                // Logging is enforced before the upload, so the uploaded logs are written under
                // the log level just applied.
                await TryEnforceLogging(newClientData, oldClientData);
                await TryUploadClientLogs(newClientData);
            }
            catch (Exception exc)
            {
                XPLog.Configuration.ERROR(exc);
            }
        }

        private async Task TryEnforceLogging(CCServerSectionClientData a_newClientData, CCServerSectionClientData a_oldClientData)
        {
            // Example cases: old false and new true gives a change, so the server levels are
            // applied once. Old true and new true, or no old value and new true, return early.
            // When the new value is false, the server levels are always applied.
            var hasNewValueChanged = a_newClientData.AllowEditLogSettings && a_oldClientData != null && a_oldClientData.AllowEditLogSettings == false;

            if (a_newClientData.AllowEditLogSettings && hasNewValueChanged == false)
                return;

            await Log.SetLogLevelWithClientData(a_newClientData);
        }

        private async Task TryUploadClientLogs(CCServerSectionClientData a_clientData)
        {
            // Uploads only when the server has asked for client logs in this client data; any
            // other change returns here.
            var shouldUploadClientLogs = a_clientData.ClientLogsRequestedByServer;
            if (!shouldUploadClientLogs)
                return;
            string logsFilePath = null;
            try
            {
                // The zip path is kept so the finally block can delete it. new CancellationToken()
                // cannot be cancelled, so the upload runs until it completes or fails.
                logsFilePath = await XPLogArchiver.CreateZipFileAsync(3);
                await ATClientLogFileTransfer.UploadAsync(Root.Unity, logsFilePath, new CancellationToken(), null);
            }
            catch (Exception exc)
            {
                // Archive or upload failures are logged and not rethrown, so
                // OnSettingsClientDataChanged does not see them.
                XPLog.Configuration.ERROR(exc);
            }
            finally
            {
                // Cleanup runs only if the zip was created, including when the upload itself
                // failed.
                if (logsFilePath != null)
                    XPLogArchiver.ClearZipFileAndDestinationDir(logsFilePath);
            }
        }


        #endregion


        // IDisposable
        protected override void Dispose(bool a_disposing)
        {
            // The flag is set before disposing, so a nested or repeated call skips the releases;
            // base.Dispose runs on every call either way.
            if (m_disposed == false)
            {
                m_disposed = true;

                // The observer is released before the settings it watches, so no handler is
                // dispatched for a settings object that is being disposed.
                ATCSServices.SafeDispose(m_observer, a_disposing);
                ATCSServices.SafeDispose(m_settings, a_disposing);
            }

            base.Dispose(a_disposing);
        }
    }

    #endregion
}
