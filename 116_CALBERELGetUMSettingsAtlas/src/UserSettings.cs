/*
 * Builds a UMSettings snapshot from the server-side user configuration held by a CCUserSettings
 * object, and reports it through Out_UmSettings. CreateUserSettings connects through
 * ClientConnection and stores the user's GUID and username. It then initializes and starts
 * CCUserSettings with access info, template and license data, and builds the first snapshot; later
 * PropertiesChanged notifications rebuild it. Each rebuild combines general, voicemail, SMS, fax
 * and personal settings with the fax cover pages, stores the result in the static UmSettings, and
 * writes a Windows language ID for the user's language to the current user's registry. Errors go
 * to Out_Log_Error, and a failed rebuild also sends null with success false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Template;
using CALBEREL.Atlas.TPL;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.UMS;
using Microsoft.Win32;

namespace CALBEREL.GetUMSettings.Atlas
{
    public class UserSettings
    {
        #region consts

        /// <summary>
        /// Put in front of the exception text logged by Connect, UpdateSettings, CreateSettings and
        /// the registry update.
        /// </summary>
        private const string LogPrefix = "CALBEREL.GetUMSettings.Atlas.UserSettings";

        #endregion

        #region Events

        /// <summary>
        /// Carries the new snapshot with true, or null with false when UpdateSettings throws.
        /// </summary>
        public event Action<UMSettings, bool> Out_UmSettings;

        public event Action<string> Out_Log_Error;

        public event Action<string> Out_Log_Debug;

        #endregion

        #region Private fields

        /// <summary>
        /// Source of every value copied into the snapshot; its sections are read only after
        /// CreateSettings has called Init and Start.
        /// </summary>
        private readonly CCUserSettings m_settings;

        #endregion

        /// <summary>
        /// Static, so all instances share the latest snapshot; each successful UpdateSettings
        /// replaces it, and UMSettingsAtlas reads it after a silent rebuild.
        /// </summary>
        public static UMSettings UmSettings { get; private set; }

        /// <summary>
        /// Set only in Connect, from the connection's user info; the test overload of
        /// CreateUserSettings leaves it unchanged.
        /// </summary>
        public static ATGuid UserGuid { get; private set; }
        public string UcUsername { get; private set; }

        /// <summary>
        /// True while master data has no XMPP address, which UpdateSettings logs as the default
        /// state and UMSettingsAtlas treats as a reason to retry.
        /// </summary>
        public bool AreSettingsInDefaultState { get { return string.IsNullOrWhiteSpace(m_settings.MasterData.XmppAddress); } }

        /// <summary>
        /// Creates new instance of UserSettings class
        /// </summary>
        public UserSettings()
        {
            UcUsername = string.Empty;
            m_settings = new CCUserSettings();
            // These lambdas hook static events, so the messages reach this instance's log events
            // for as long as the process runs.
            ClientConnection.Out_Log_Error += a_x => { Out_Log_Error?.Invoke(a_x); };
            ClientConnection.Out_Log_Debug += a_x => { Out_Log_Debug?.Invoke(a_x); };
            // Removing before adding keeps a single subscription; on the freshly created object
            // the removal has nothing to remove.
            m_settings.PropertiesChanged -= SettingsOnPropertiesChanged;
            m_settings.PropertiesChanged += SettingsOnPropertiesChanged;
            // Hands CCUserSettings an empty method, so a license check it requests does nothing
            // here.
            m_settings.ActionCheckClientLicense = OnCheckClientLicense;
        }

        void SettingsOnPropertiesChanged(object a_sender, PropertiesChangedEventArgs a_propertiesChangedEventArgs)
        {
            // UpdateSettings catches its own errors; this outer catch also swallows anything
            // raised inside that catch block, such as from an event subscriber, so nothing reaches
            // the notifier.
            try
            {
                UpdateSettings();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Creates a new connection to the server and request the user settings
        /// </summary>
        public void CreateUserSettings()
        {
            // Returns before the connection exists because Connect is async void; results arrive
            // only through the events.
            Connect();
        }

        /// <summary>
        /// Only used from test
        /// </summary>
        public void CreateUserSettings(ATClientConnector a_serverConnection)
        {
            // Skips Connect, so UserGuid and UcUsername keep their previous values.
            CreateSettings(a_serverConnection);
        }

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions, which is why every
        /// failure is logged here instead.
        /// </summary>
        private async void Connect()
        {
            try
            {
                ATClientConnector l_connector = await ClientConnection.CreateWithNoParentAsync().ContinueWithThreadPool();

                // Stored statically before the settings are built, so UserGuid is already
                // available when the first snapshot is raised.
                UserGuid = l_connector.ConnectionStateInfo.UserInfo.Guid;
                UcUsername = l_connector.ConnectionStateInfo.UserInfo.UcUsername;
                CreateSettings(l_connector);
            }
            catch (Exception c_e)
            {
                Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, c_e));
            }
        }

        /// <summary>
        /// With sendResult false the snapshot is only stored, which UMSettingsAtlas uses while
        /// polling; a failure still raises null and false either way.
        /// </summary>
        public void UpdateSettings(bool sendResult = true)
        {
            Out_Log_Debug?.Invoke("GetUMSettings.Atlas => UpdateSettings");
            try
            {
                // Only logs; the build continues and publishes the default values.
                if (AreSettingsInDefaultState)
                {
                    Out_Log_Debug?.Invoke("GetUMSettings.Atlas => XmppAddress is empty, settings are in default state");
                }

                // All parts and the cover page list are built before the assignment below, so an
                // exception in any of them leaves the previous UmSettings in place.
                GeneralSettings l_generalSettings = CreateSettingsGeneral();
                VoiceMailSettings l_voiceMailSettings = CreateSettingsVoiceMail();
                SMSSettings l_smsSettings = CreateSettingsSms();
                FAXSettings l_faxSettings = CreateSettingsFax();
                PersonalSettings l_personalSettings = CreateSettingsPersonal();

                UmSettings = new UMSettings(CreateFaxCoverPages(), l_faxSettings, l_smsSettings, l_generalSettings, l_personalSettings, l_voiceMailSettings);

                // Runs after the new snapshot is stored, so a registry problem cannot block
                // publishing it; that method handles its own errors.
                UpdateClientLanguageInRegistry(l_personalSettings.Language);

                if (sendResult)
                {
                    Out_UmSettings?.Invoke(UmSettings, true);
                }
            }
            catch (Exception c_e)
            {
                Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, c_e));
                Out_UmSettings?.Invoke(
                    null, false);
            }
        }

        /// <summary>
        /// Channel flags need every condition: for example, fax licensed and on the workplace but
        /// with IntegrationTypeFax lacking the Groupware bit gives AllowFaxUsage false. Calendar
        /// sync checks only license and workplace feature; the add-in is allowed while the client
        /// template value equals 0, the default passed in; web meetings depend on two enable flags
        /// and the workplace feature, with no license check.
        /// </summary>
        private GeneralSettings CreateSettingsGeneral()
        {
            // Each channel needs a license, the feature on the workplace and the Groupware
            // integration flag; conferencing additionally needs an e-mail address and meetings
            // enabled.
            return new GeneralSettings
            {
                AllowCTIUsage = IsLicenseAvailable(ATFeature.CtiAndTeamPanel) && IsFeatureAvailable(ATFeature.CtiAndTeamPanel) && IsGroupware(m_settings.Workplace.IntegrationTypeTelephony),
                AllowFaxUsage = IsLicenseAvailable(ATFeature.Fax) && IsFeatureAvailable(ATFeature.Fax) && IsGroupware(m_settings.Workplace.IntegrationTypeFax),
                AllowSMSUsage = IsLicenseAvailable(ATFeature.Sms) && IsFeatureAvailable(ATFeature.Sms) && IsGroupware(m_settings.Workplace.IntegrationTypeSms),
                AllowVoiceUsage = IsLicenseAvailable(ATFeature.VoiceMail) && IsFeatureAvailable(ATFeature.VoiceMail) && IsGroupware(m_settings.Workplace.IntegrationTypeVoicemail),
                AllowConferenceUsage = IsLicenseAvailable(ATFeature.Conference) && IsFeatureAvailable(ATFeature.Conference) && m_settings.TelephonyTemplate.ConferencingEnabled && (!string.IsNullOrEmpty(m_settings.MasterData.Email) && m_settings.CollaborationTemplate.MeetingEnabled),
                AllowConferenceAddInUsage = m_settings.ClientTemplate.Get<int>("OutlookAddinMeeting.Disable", 0) == 0,
                AllowCalendarSyncUsage = IsLicenseAvailable(ATFeature.OutlookPresenceIntegration) && IsFeatureAvailable(ATFeature.OutlookPresenceIntegration),
                ClientSendMailMethod = m_settings.Ums.ClientSendMailMethod,
                StartAndQuitCommanderWithGroupware = m_settings.ClientTemplate.CommanderAutoStartAndQuitWithGroupwareClient,
                ExternalMailServerType = m_settings.Ums.ExternalMailServerType,
                InternalMailServer = m_settings.Ums.InternalMailServer,
                UrlWebMeeting = m_settings.CommonServer.UrlWebMeeting,
                UrlClientApi = m_settings.CommonServer.UrlClientApi,
                WebMeetingEnabled = m_settings.CommonServer.EnableWebMeeting && m_settings.CollaborationTemplate.EnableWebMeeting && m_settings.Workplace.HasFeature(ATFeature.WebMeetings)
            };
        }

        /// <summary>
        /// Checks the workplace feature list only; the license is checked separately by
        /// IsLicenseAvailable.
        /// </summary>
        private bool IsFeatureAvailable(ATFeature a_feature)
        {
            return m_settings.Workplace.Features.Contains(a_feature);
        }

        /// <summary>
        /// In the &amp;&amp; chains above this runs first, so the workplace is checked only for
        /// licensed features, and each rebuild logs one line per unlicensed feature.
        /// </summary>
        private bool IsLicenseAvailable(ATFeature a_feature)
        {
            bool l_ret = m_settings.License.Features.Contains(a_feature);
            if (!l_ret)
            {
                Out_Log_Debug?.Invoke("Feature '" + a_feature + "' has no license!");
            }
            return l_ret;
        }

        private bool IsGroupware(ATTemplateIntegrationTypes a_integrationType)
        {
            // The flag test passes when the Groupware bit is set, whatever other bits are
            // present.
            return (a_integrationType & ATTemplateIntegrationTypes.Groupware) == ATTemplateIntegrationTypes.Groupware;
        }

        private bool IsCommander(ATTemplateIntegrationTypes a_integrationType)
        {
            // Returns true when the Commander bit is set, whatever other bits are present.
            return (a_integrationType & ATTemplateIntegrationTypes.Commander) == ATTemplateIntegrationTypes.Commander;
        }

        /// <summary>
        /// The port is turned into its decimal text, for example 1234 becomes "1234".
        /// </summary>
        private VoiceMailSettings CreateSettingsVoiceMail()
        {
            return new VoiceMailSettings
            {
                VoiceDomain = m_settings.Voicemail.VmpAddress,
                VoicePort = String.Format("{0}", m_settings.Voicemail.VmpPort)
            };
        }

        /// <summary>
        /// XpDelivery is fixed to the Direct constant, and XpDateTime is the local time of this
        /// rebuild, not a server value.
        /// </summary>
        private SMSSettings CreateSettingsSms()
        {
            return new SMSSettings
            {
                SMSDomain = m_settings.Sms.SmtpDomain,
                SMSSenderNumber = m_settings.Sms.SenderNumber,
                IsEditSMSSenderNumber = m_settings.Sms.AllowEditSenderNumber,
                IsConfirmationOnSuccess = m_settings.Sms.NotificationIfSuccessSend,
                IsConfirmationOnFailure = m_settings.Sms.NotificationIfFailed,
                MaxNumberOfCharacters = m_settings.Sms.MaxNumberOfCharacters,
                MaxNumberOfCombinedSMS = m_settings.Sms.LongSmsMaxNumberOfCombinedSms,
                XpDelivery = Consts.XpDeliveryValues.Direct,
                XpDateTime = DateTime.Now
            };
        }

        /// <summary>
        /// Copies the fax section field by field with no conversion.
        /// </summary>
        private FAXSettings CreateSettingsFax()
        {
            return new FAXSettings
            {
                FaxDomain = m_settings.Fax.SmtpDomain,
                FaxFormat = m_settings.Fax.FaxCreation,
                IsEditFaxFormat = m_settings.Fax.AllowUserToModifyFaxCreation,
                IsFaxCopyConfirmation = m_settings.Fax.NotificationWithAttachment,
                IsEditFaxCopyConfirmation = m_settings.Fax.AllowEditConfirmationWithFaxCopy,
                IsEditCoverPage = m_settings.Fax.AllowChangeCoverpage,
                IsConfigSuccessFax = m_settings.Fax.NotificationIfSuccessSend,
                IsConfigFailedFax = m_settings.Fax.NotificationIfFailed
            };
        }

        /// <summary>
        /// FullName joins first and last name with one space, so "Ann" and "Lee" give "Ann Lee",
        /// and a missing first name leaves a leading space.
        /// </summary>
        private PersonalSettings CreateSettingsPersonal()
        {
            return new PersonalSettings
            {
                Language = m_settings.MasterData.Language,
                FullName = m_settings.MasterData.FirstName + " " + m_settings.MasterData.LastName,
                City = m_settings.MasterData.City,
                Company = m_settings.MasterData.Company,
                Country = m_settings.MasterData.Country,
                Department = m_settings.MasterData.Department,
                EMail = m_settings.MasterData.Email,
                FaxNumber = m_settings.MasterData.FaxNumber,
                FirstName = m_settings.MasterData.FirstName,
                HomeNumber = m_settings.MasterData.HomePhoneNumber,
                LastName = m_settings.MasterData.LastName,
                MobileNumber = m_settings.MasterData.MobileTelephoneNumber,
                PhoneNumber = m_settings.MasterData.TelephoneNumber,
                Position = m_settings.MasterData.Position,
                PostalCode = m_settings.MasterData.PostalCode,
                RoomNumber = m_settings.MasterData.RoomNumber,
                Salutation = m_settings.MasterData.Salutation,
                Street = m_settings.MasterData.Street,
                Title = m_settings.MasterData.Title,
                UserDefined1 = m_settings.MasterData.UserDefined1,
                UserDefined2 = m_settings.MasterData.UserDefined2,
                UserDefined3 = m_settings.MasterData.UserDefined3,
                UserDefined4 = m_settings.MasterData.UserDefined4,
                XmppAddress = m_settings.MasterData.XmppAddress
            };
        }

        /// <summary>
        /// A cover page whose copy throws is skipped, so the list can be shorter than Coverpages;
        /// with no cover pages it is empty.
        /// </summary>
        private List<FAXCoverPage> CreateFaxCoverPages()
        {
            var ret = new List<FAXCoverPage>();

            foreach (UMSFaxCoverPage c_coverPage in m_settings.Fax.Coverpages)
            {
                try
                {
                    ret.Add(new FAXCoverPage
                    {
                        Description = c_coverPage.Description,
                        Guid = c_coverPage.Guid,
                        IsDefaultCoverPage = c_coverPage.IsDefault,
                        Name = c_coverPage.Name
                    });
                }
                catch (Exception)
                {

                }
            }
            return ret;
        }

        /// <summary>
        /// Collects every settings part and each cover page into one debug message so they are
        /// logged as a single entry.
        /// </summary>
        private void LogSettings(GeneralSettings a_generalSettings, VoiceMailSettings a_voiceMailSettings,
            SMSSettings a_smsSettings, FAXSettings a_faxSettings, PersonalSettings a_personalSettings, List<FAXCoverPage> a_pages)
        {
            var l_debugOutput = new StringBuilder();
            l_debugOutput.AppendLine(a_generalSettings.ToString());
            l_debugOutput.AppendLine(a_voiceMailSettings.ToString());
            l_debugOutput.AppendLine(a_smsSettings.ToString());
            l_debugOutput.AppendLine(a_faxSettings.ToString());
            l_debugOutput.AppendLine(a_personalSettings.ToString());
            l_debugOutput.AppendLine(string.Format("FAXCOVERPAGES Count: {0}", a_pages.Count));
            var l_pageCounter = 0;
            // Pre-increment numbers the pages from 1, so three pages are logged as #1, #2 and #3.
            a_pages.ForEach(a_p => l_debugOutput.AppendLine(string.Format("Page #{0} {1}", ++l_pageCounter, a_p.ToString())));

            Out_Log_Debug?.Invoke(l_debugOutput.ToString());
        }

        /// <summary>
        /// If Init or Start throws, only an error is logged and Out_UmSettings is not raised, so
        /// listeners get no snapshot.
        /// </summary>
        private void CreateSettings(ATClientConnector a_serverConnection)
        {
            try
            {
                Out_Log_Debug?.Invoke("CreateSettings");

                // The three init flags are combined bitwise so one Init call covers access info,
                // templates and license data; Start must follow before the sections are read.
                m_settings.Init(a_serverConnection.Unity, CCUserSettings.InitFlag.AccessInfo | CCUserSettings.InitFlag.Template | CCUserSettings.InitFlag.License);
                m_settings.Start();
                Out_Log_Debug?.Invoke("GetUMSettings.Atlas => Settings Initialized and started");

                // Uses the default sendResult, so the first snapshot is always raised to
                // listeners.
                UpdateSettings();
            }
            catch (Exception c_e)
            {
                Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, c_e));
            }
        }

        /// <summary>
        /// Maps two-letter language codes to Windows locale IDs, such as "fr" to 1036 and "pt" to
        /// 1046 (Portuguese, Brazil). Any other code, including null, keeps the 1033 preset, which
        /// is the same ID as "en".
        /// </summary>
        private void UpdateClientLanguageInRegistry(string a_language)
        {
            try
            {
                int l_langId = 1033;
                switch (a_language)
                {
                    case "de":
                        l_langId = 1031;
                        break;
                    case "en":
                        l_langId = 1033;
                        break;
                    case "es":
                        l_langId = 1034;
                        break;
                    case "fr":
                        l_langId = 1036;
                        break;
                    case "it":
                        l_langId = 1040;
                        break;
                    case "pt":
                        l_langId = 1046;
                        break;
                }

                // Writes the ID as value LangID under the given path in the current user's hive;
                // write errors reach Out_Log_Error through the callback.
                RegistryAccess.Try_SetValue(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Localization\LangID", "LangID", l_langId, a_err => Out_Log_Error?.Invoke(a_err));
            }
            catch (Exception c_e)
            {
                // Adds the current method name to the prefix, taken at run time by reflection.
                Out_Log_Error?.Invoke(string.Format("{0}.{1} {2}", LogPrefix, System.Reflection.MethodBase.GetCurrentMethod().Name, c_e));
            }
        }

        /// <summary>
        /// Will only be used by Com-Api to Check for necessary clientLicense
        /// </summary>
        private void OnCheckClientLicense()
        {
        }
    }
}
