/*
 * Loads and unloads the add-in's feature modules (sync, conference, unified messaging) and
 * prepares the Outlook ribbon. Each module has an Init/DeInit pair guarded by its own lock object
 * and an initialized flag, and each loader compares a permission value with that flag to decide
 * whether to build the module or tear it down. A module's field and flag are cleared in its
 * OutModuleDisposed handler, which then calls DisposeInProgess. SettingsCreated receives the user
 * UM settings, applies the UI language, does one-time startup work and requests module
 * initialization through a window message. The ribbon handlers detect the Outlook version and
 * rewrite the ribbon XML before it loads.
 */
using AddinExpress.MSO;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Common;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XPhone.Classes;
using OutlookVersion = CALBEREL.AddIn.Outlook.Common.OutlookVersion;
using OutlookVersions = CALBEREL.AddIn.Outlook.Common.OutlookVersions;
using Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;


namespace AddinOutlookApp
{
  public partial class AddinModule : AddinExpress.MSO.ADXAddinModule {
        /// <summary>
        /// Builds a new sync module under m_syncModuleSync and routes its debug and error text to
        /// the logger. The dispose handler is subscribed before InitSyncModule is called, so a
        /// dispose raised during or after start-up reaches OnSyncModuleDisposed. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        private void InitSyncModule() {
            lock (m_syncModuleSync) {
                try {
                    // The flag is set first. It is reset only by OnSyncModuleDisposed, or by
                    // DeInitSyncModule when no module exists.
                    m_isSyncModuleInitialized = true;
                    m_getDependency.GetLogger().INFO("########## Initializing Sync Module ##########", a_level: ATLogLevel.Information);

                    m_syncModule = new Sync.SyncModule();

          m_syncModule.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
          m_syncModule.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

          m_syncModule.OutModuleDisposed += OnSyncModuleDisposed;

                    m_syncModule.InitSyncModule();

                } catch (Exception ex) {
                    m_getDependency.GetLogger().ERROR(
            string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
                }
            }
        }

    /// <summary>
    /// Tears the sync module down under the same lock as InitSyncModule. The field and flag are not
    /// cleared here; that happens in OnSyncModuleDisposed, which runs through the OutModuleDisposed
    /// event subscribed at init.
    /// </summary>
    private void DeInitSyncModule() {
      lock (m_syncModuleSync) {
        try {
          m_getDependency.GetLogger()
            .INFO("########## DE-Initializing Sync Module ##########", a_level: ATLogLevel.Information);

          // There is no module to dispose, for example when init threw before the module was
          // assigned. Only the flag is reset, so a later init can run.
          if (m_syncModule == null) {
            m_isSyncModuleInitialized = false;
            return;
          }

          m_syncModule.DisposeSyncModule();
        } catch (Exception ex) {
          m_getDependency.GetLogger().ERROR(
            string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
        }
      }
    }

    /// <summary>
    /// Handler for the module's OutModuleDisposed event. It drops the module reference and resets
    /// the flag so the sync module can be loaded again, then calls DisposeInProgess.
    /// </summary>
    private void OnSyncModuleDisposed(bool a_disposed) {
      m_syncModule.OutModuleDisposed -= a_x => OnSyncModuleDisposed(a_x);
      m_syncModule.Out_Log_Debug -= a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
      m_syncModule.Out_Log_Error -= a_x => m_getDependency.GetLogger().ERROR(a_x);

      m_syncModule = null;
      m_isSyncModuleInitialized = false;

      DisposeInProgess();
    }

        /// <summary>
        /// Brings the conference module in line with a_allowUsage. It initializes the module when
        /// usage is allowed but the module is not loaded, and de-initializes it when usage is
        /// disallowed but the module is loaded; the other two combinations do nothing. After a
        /// fresh init, the conference GUI is shown only if the module reports that it is
        /// authenticated.
        /// </summary>
        private void ConferenceModuleLoader(bool a_allowUsage) {

            m_getDependency.GetLogger().INFO(string.Format("AllowConferenceUsage = {0}", a_allowUsage));

            if (a_allowUsage) {
                if (!m_isConferenceModuleInitialized) {
                    InitConferenceModule();
                    if (CurrentInstance.m_conferenceModule.IsAuthenticated()) {
                      ConferenceGuiControlVisibility(true);
                    }
                }
            } else {
                if (m_isConferenceModuleInitialized) {
                    DeInitConferenceModule();
                }
            }
        }

        private void InitConferenceModule() {
            lock (m_conferenceModuleSync) {
                try {
                    m_isConferenceModuleInitialized = true;
                    m_getDependency.GetLogger().INFO("########## Initializing Conference Module ##########", a_level: ATLogLevel.Information);
                    m_conferenceModule = new Conference.ConferenceModule();

          m_conferenceModule.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
          m_conferenceModule.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

          m_conferenceModule.OutModuleDisposed += OnConferenceModuleDisposed;
                    // Waits at most 4000 ms for the asynchronous start-up. If start-up has not
                    // finished by then, Wait returns false, that result is ignored, and the lock
                    // is released while the task keeps running. A task that faults within the wait
                    // surfaces as an AggregateException, which the catch below logs.
                    m_conferenceModule.InitConferenceModule().Wait(4000);

                } catch (Exception ex) {
                    m_getDependency.GetLogger().ERROR(string.Format("{0}.InitConferenceModule {1}", LogPrefix, ex));
                }
            }
        }

    /// <summary>
    /// Disposes the conference module and hides its GUI controls. The field and flag are normally
    /// cleared later, in OnConferenceModuleDisposed.
    /// </summary>
    private void DeInitConferenceModule() {
      lock (m_conferenceModuleSync) {
        try {
          m_getDependency.GetLogger().INFO("########## DE-Initializing Conference Module ##########",
            a_level: ATLogLevel.Information);

          if (m_conferenceModule == null) {
            m_isConferenceModuleInitialized = false;
            return;
          }

          m_conferenceModule.DisposeConferenceModule();
          ConferenceGuiControlVisibility(false);
        }
        catch (Exception ex) {
          // Unlike the sync and UM variants, this method also resets the flag when disposal
          // throws, so the loader can initialize the module again.
          m_isConferenceModuleInitialized = false;
          m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
        }
      }
    }

    /// <summary>
    /// OutModuleDisposed handler for the conference module. It clears the reference and the flag,
    /// then calls DisposeInProgess.
    /// </summary>
    private void OnConferenceModuleDisposed(bool a_disposed) {
      m_conferenceModule.OutModuleDisposed -= a_x => OnConferenceModuleDisposed(a_x);
      m_conferenceModule.Out_Log_Debug -= a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
      m_conferenceModule.Out_Log_Error -= a_x => m_getDependency.GetLogger().ERROR(a_x);

      m_conferenceModule = null;
      m_isConferenceModuleInitialized = false;

      DisposeInProgess();
    }

    /// <summary>
    /// Same allow/loaded comparison as ConferenceModuleLoader. When usage is allowed and the module
    /// is already loaded, only SMS and fax visibility is refreshed from AccessCheck, so changes to
    /// those permissions take effect without reloading the module.
    /// </summary>
    private void UmModuleLoader(bool a_allowUsage) {

      m_getDependency.GetLogger().INFO(string.Format("AllowUMUsage = {0}", a_allowUsage));

      if (a_allowUsage) {
        if (!m_isUmModuleInitialized) {
          InitUmModule();
        } else {
          SmsguiControlVisibility(AccessCheck.AllowSmsUsage());
          FaxGuiControlVisibility(AccessCheck.AllowFaxUsage());
        }
      } else {
        if (m_isUmModuleInitialized) {
          DeInitUmModule();
        }
      }
    }

    private void InitUmModule() {
      lock (m_umModuleSync) {
        try {
          m_isUmModuleInitialized = true;
          m_getDependency.GetLogger().INFO("########## Initializing UM Module ##########", a_level: ATLogLevel.Information);

          // Explorer wrappers are built only when the V4 UM component is not installed and the
          // Outlook version is supported. Explorers opened earlier were queued by
          // adxOutlookEvents_NewExplorer and are handed over here.
          if (!AccessCheck.IsV4UmInstalled() && m_isSupportedOutlookVersion) {
            m_explorerWrappers = new AddInOutlookApp.Common.ExplorerWrappers();


            m_explorerWrappers.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
            m_explorerWrappers.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

            foreach (var exp in m_explorers2Add2Wrapper) {
              m_explorerWrappers.Add(exp);
            }

            m_explorerWrappers.Run();
            // The queue is emptied after the hand-over so no explorer is added twice.
            m_explorers2Add2Wrapper.Clear();
          }

          // The UM module is created whether or not the wrapper branch ran.
          m_umModule = new AddInOutlookApp.UM.UMModule();
          m_umModule.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
          m_umModule.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);
          m_umModule.OutModuleDisposed += OnUmModuleDisposed;

          m_umModule.InitUmModule();
          // SMS and fax visibility is set only after InitUmModule has returned.
          SmsguiControlVisibility(AccessCheck.AllowSmsUsage());
          FaxGuiControlVisibility(AccessCheck.AllowFaxUsage());
        } catch (Exception ex) {
          m_getDependency.GetLogger().ERROR(
            string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
        }
      }
    }

    /// <summary>
    /// Releases the explorer wrappers before disposing the UM module and hiding the UM controls.
    /// The UM field and flag are cleared later, in OnUmModuleDisposed.
    /// </summary>
    private void DeInitUmModule() {
      lock (m_umModuleSync) {
        try {
          m_getDependency.GetLogger().INFO("########## DE-Initializing UM Module ##########", a_level: ATLogLevel.Information);

          if (m_umModule == null) {
            m_isUmModuleInitialized = false;
            return;
          }

          ATCSServices.SafeDispose(m_explorerWrappers);
          m_explorerWrappers = null;

          m_umModule.DisposeUmModule();
          UmguiControlVisibility(false);
        } catch (Exception ex) {
          m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
        }
      }
    }

    /// <summary>
    /// OutModuleDisposed handler for the UM module. It clears the reference and the flag, then
    /// calls DisposeInProgess.
    /// </summary>
    private void OnUmModuleDisposed(bool a_disposed) {
      m_umModule.OutModuleDisposed -= a_x => OnUmModuleDisposed(a_x);
      m_umModule.Out_Log_Debug -= a_x => m_getDependency.GetLogger().INFO(a_x, a_level: ATLogLevel.Information);
      m_umModule.Out_Log_Error -= a_x => m_getDependency.GetLogger().ERROR(a_x);

      m_umModule = null;
      m_isUmModuleInitialized = false;

      DisposeInProgess();
    }

    /// <summary>
    /// Callback for the user UM settings; nothing happens when a_success is false. Settings without
    /// an XMPP address are stored, but processing stops there, so language, captions and modules
    /// are left untouched.
    /// </summary>
    private void SettingsCreated(UMSettings a_settings, bool a_success) {
      try {
        if (a_success) {
          UserUMSettings = a_settings;

          if (string.IsNullOrEmpty(UserUMSettings.PersonalSettings.XmppAddress)) {
            m_getDependency.GetLogger().INFO("UserUMSettings.PersonalSettings.XmppAddress is null or empty", a_level: ATLogLevel.Information);
            return;
          }

          m_getDependency.GetLogger().INFO("CultureInfo.CurrentCulture.TwoLetterISOLanguageName: '{0}' - UserUMSettings.PersonalSettings.Language: '{1}'", new object[] { System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName, UserUMSettings.PersonalSettings.Language }, a_level: ATLogLevel.Information);
          System.Globalization.CultureInfo ci = null;
          // Maps the two-letter language code to a fixed culture, ignoring case. For example, "EN"
          // becomes "en" and selects en-GB. Any other code leaves ci null, so the current UI
          // culture stays unchanged.
          switch (UserUMSettings.PersonalSettings.Language.ToLower()) {
            case "de":
              ci = new System.Globalization.CultureInfo("de-DE");
              break;
            case "en":
              ci = new System.Globalization.CultureInfo("en-GB");
              break;
            case "fr":
              ci = new System.Globalization.CultureInfo("fr-FR");
              break;
            case "it":
              ci = new System.Globalization.CultureInfo("it-IT");
              break;
          }
          // The resource language and UI culture are set before Set_Controls_Caption, so captions
          // are produced in the new language.
          if (ci != null) {
            m_resourceLanguageInspector.SetResourceLanguage(ci);
            System.Globalization.CultureInfo.CurrentUICulture = ci;
          }

          Set_Controls_Caption();
          Create_AdxOlFrmItems();

          // One-time startup work, guarded by m_isHandledOnStartup. Later settings callbacks only
          // refresh the language, captions and form items.
          if (!m_isHandledOnStartup) {
            m_isHandledOnStartup = true;
            // An existing client is unsubscribed and disposed before it is replaced, so its
            // config-change events stop reaching AupClientOnConfigChanged.
            if (m_aupClient != null) {
              m_aupClient.OnConfigChanged -= AupClientOnConfigChanged;
              ATCSServices.SafeDispose(m_aupClient);
            }

            m_aupClient = new AUPClient(ClientConnection.ClientConnector.Unity, null, true, true);
            m_aupClient.OnConfigChanged += AupClientOnConfigChanged;

            var bAutoLogin = m_aupClient.UserConfig.GroupWareAutoEnabled;
            var bSyncByServer = m_aupClient.UserConfig.GroupWareSyncMethodeByServer;

            // Local sync is allowed only when sync is not done by the server, groupware auto mode
            // is enabled and the local sync type is not NoSync. For example, if sync by server is
            // true, the result is false whatever the other two values are.
            AccessCheck.AllowSyncUsage = !bSyncByServer
                                                       && m_aupClient.UserConfig.GroupWareAutoEnabled
                                                       && m_aupClient.UserConfig.GroupWareLocalSyncType != AUPGroupWareLocalSyncType.NoSync;

            // If the resolved service is null, the ?. operator skips registering FlushLog.
            ClientConnection.ClientConnector.Unity.Resolve<IATUcSingleSignOnService>()?.RegisterAndReplaceClientMethod(
              "FlushLog",
              FlushLog);

            m_getDependency.GetLogger().INFO(UserUMSettings.ToString, a_level: ATLogLevel.Information);
            m_getDependency.GetLogger().INFO(string.Format("StartAndQuitCommanderWithGroupware = {0}", UserUMSettings.GeneralSettings.StartAndQuitCommanderWithGroupware), a_level: ATLogLevel.Information);

            // The commander is started on a background task only when the settings ask for it,
            // Outlook is the default mail client, and the Outlook sync component is installed.
            if (UserUMSettings.GeneralSettings.StartAndQuitCommanderWithGroupware && CALBEREL.Common.GetDefaultMailClient.Execute() == EnDefaultMailClient.Outlook && XpSyncHelper.IsOutlookCAppSyncInstalled()) {
              Task.Factory.StartNew(StartCommander);
            }

            m_getDependency.GetLogger().INFO(string.Format("XPhone Commander installed = {0}", AccessCheck.IsXPhoneCommanderInstalled()), a_level: ATLogLevel.Information);
          }

          // Requests module initialization with WM_INITIALIZE_MODULES only when no init or dispose
          // run is in progress and the client connection is connected. A null connector makes the
          // state comparison false.
          if (UserUMSettings != null && !m_isModulesInitializationInProgress && !m_isModulesDisposeInProgress && ClientConnection.ClientConnector?.State == ATConnectionState.Connected) {
            ADXAddinModule.CurrentInstance.SendMessage(WM_INITIALIZE_MODULES);
          }
        }
      } catch (Exception ex) {
        m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
      }
    }

        /// <summary>
        /// Runs before ribbon creation and returns immediately once UiInitialized is true.
        /// Create_Class_Members runs only when m_getDependency is missing, and it has to run before
        /// the logger calls below. On an unsupported version, user settings are not requested, but
        /// control, image and dialog-launcher mapping still run.
        /// </summary>
        private void AddinModule_OnRibbonBeforeCreate(object a_sender, string a_ribbonId) {
            if (UiInitialized) return;
            ProcessModule module;
            module = Process.GetCurrentProcess().MainModule;
            // The version comes from the major part of the host process's main module file
            // version, passed as a string. If MainModule is null, CurrentOutlookVersion keeps its
            // previous value.
            if (module != null) CurrentOutlookVersion = OutlookVersion.CheckOutlookVersionFromFileVersionInfo(module.FileVersionInfo.FileMajorPart.ToString());
            m_isSupportedOutlookVersion = OutlookVersions.IsSupportedVersion(CurrentOutlookVersion);
            if (m_getDependency == null) {
                Create_Class_Members();
            }
            if (m_isSupportedOutlookVersion) {
                m_getDependency.GetUMSettingsAtlas().UserSettings.CreateUserSettings();
            } else { m_getDependency.GetLogger().WARNING("Unsupported Outlook Version (" + CurrentOutlookVersion + "). Outlook Integration not loaded.", a_level: ATLogLevel.Warning); }

            m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_OnRibbonBeforeCreate - Start ###########", a_level: ATLogLevel.Information);
            Create_Map_ControlIDs_2_Ctrls();
            MapImagesToControls();
            AttachEventHandlerToRibbonDialogBoxLauncher();
            m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_OnRibbonBeforeCreate - Finished ###########", a_level: ATLogLevel.Information);
        }

        private void AddinModule_OnRibbonBeforeLoad(object a_sender, ADXRibbonBeforeLoadEventArgs a_e) {
            m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_OnRibbonBeforeLoad START ###########", a_level: ATLogLevel.Information);
            // Before Outlook loads the ribbon, replaces getVisible callbacks with static visible
            // attributes for the tabs listed by GetRibbonTabsIdMso.
            a_e.Xml = m_modifyRibbonXml.ReplaceGetVisibleWithVisible(a_e.Xml, GetRibbonTabsIdMso(), true);
            m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_OnRibbonBeforeLoad FINISHED ###########", a_level: ATLogLevel.Information);
        }

        /// <summary>
        /// Returns the IdMso of 14 built-in tabs: six explorer tabs and eight inspector tabs. A new
        /// list is built on every call.
        /// </summary>
        internal List<string> GetRibbonTabsIdMso() {
            return new List<string> {
            adxRbnTab_exp_calendar.IdMso,
            adxRbnTab_exp_contact.IdMso,
            adxRbnTab_exp_journal.IdMso,
            adxRbnTab_exp_mail.IdMso,
            adxRbnTab_exp_note.IdMso,
            adxRbnTab_exp_task.IdMso,
            adxRbnTab_insp_appointment.IdMso,
            adxRbnTab_insp_mail_compose.IdMso,
            adxRbnTab_insp_contact.IdMso,
            adxRbnTab_insp_journal.IdMso,
            adxRbnTab_insp_meeting_read.IdMso,
            adxRbnTab_insp_meeting_send.IdMso,
            adxRbnTab_insp_mail_read.IdMso,
            adxRbnTab_insp_task.IdMso
            };
        }

    /// <summary>
    /// Does nothing when V4 UM is installed or the Outlook version is unsupported. Before the UM
    /// module is initialized, each new explorer is queued for InitUmModule. After that, the
    /// explorer is added to the live wrappers and Run is called again.
    /// </summary>
    internal void adxOutlookEvents_NewExplorer(object a_sender, object a_explorer) {
      if (!AccessCheck.IsV4UmInstalled() && m_isSupportedOutlookVersion) {
        if (!m_isUmModuleInitialized) {
          m_explorers2Add2Wrapper.Add(a_explorer);
        } else {
          m_explorerWrappers.Add(a_explorer);
          m_explorerWrappers.Run();
        }
      }
    }
  }
}
