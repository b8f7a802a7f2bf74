using AddinOutlookApp.Conference;
using System;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.AddIn.Outlook.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.EBCPatterns;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XPhone.Classes;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using CALBEREL.Atlas.Connection;
using CALBEREL.Component.contracts;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Model;
using System.Windows;

namespace AddinOutlookApp
{
    public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
    {
        private void Create_Class_Members()
        {
            try
            {
                m_resourceLanguageInspector = new ATClientResourceLanguageSingle();
                ATResourceServices.SetResourceLanguageInspector(m_resourceLanguageInspector);
                m_getDependency = new GetDependency();

                // Initialize the DispatcherHelper.
                // DispatcherHelper.UIDispatcher should be initialized in the
                // App class before using it, but if this isn't done we can
                // initialize it in other spots in our application as well
                // to make sure it's set.
                DispatcherHelper.Initialize();

                CurrentInstance.OnSendMessage += AddinModule_OnSendMessage;

                m_getDependency.GetClientSettings().Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                m_getDependency.GetClientSettings().Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

                m_getDependency.GetSyncOLAppointments().Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                m_getDependency.GetSyncOLAppointments().Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

                m_getDependency.GetLogger().INFO("AddinOutlookApp.AddInModuleInstalled Windows Version: " + AccessCheck.GetWindowsVersion(delegate(string a_dbgMsg) { m_getDependency.GetLogger().INFO(LogPrefix + a_dbgMsg); }));
                m_getDependency.GetLogger().INFO("AddinOutlookApp.AddInModuleInstalled Outlook Version: " + CurrentOutlookVersion + ", Bitness: " + (Environment.Is64BitProcess ? "64Bit" : "32Bit"));

                m_isSupportWin10ManifestFound = AccessCheck.OutlookManifestWindows10SupportEnabled(CurrentOutlookVersion, delegate(string a_dbgMsg) { m_getDependency.GetLogger().INFO("AddinOutlookApp.AddInModuleOutlookManifestWindows10SupportEnabled: " + a_dbgMsg); });
                if (m_isSupportWin10ManifestFound)
                    m_getDependency.GetLogger().WARNING("AddinOutlookApp.AddInModuleUM Features were disabled because of an incompatibility issue with Vintasoft and the Outlook Manifest Win 10 Support");

                TryStartUCSingleSignonFromFileSystem();

                ClientConnection.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                ClientConnection.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);
                ClientConnection.Out_ConnectionStateChanged += ConnectionChanged;

                Log.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                Log.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

                m_getDependency.GetControlMWI().Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                m_getDependency.GetControlMWI().Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

                m_getDependency.GetControlCTI().Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                m_getDependency.GetControlCTI().Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);

                m_asyncStartXPhone = new Asyncronize();
                m_asyncStartXPhone.Out_Exception += a_x => m_getDependency.GetLogger().ERROR(string.Format("{0} Asyncronize XPhone Start Exception: {1}", LogPrefix, a_x));
                m_modifyRibbonXml = new ModifyRibbonXml();

                OutlookBitness.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                OutlookBitness.Out_Log_Error += a_x => m_getDependency.GetLogger().WARNING(a_x);

                m_getDependency.GetUMSettingsAtlas().Out_UMSettings += delegate (UMSettings a_settings, bool a_succeeded)
                {
                    // Lock to prevent access to the current settings while another thread writes them
                    lock (m_currentSettingsToSucceededSync)
                        m_currentSettingsToSucceeded = new Tuple<UMSettings, bool>(a_settings, a_succeeded);

                    AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(WM_UPDATE_SETTINGS);
                };

                SubscribeCalendarItemAdded();
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        private void TryStartUCSingleSignonFromFileSystem()
        {
            var path = System.IO.Path.Combine(GetXphoneInstallDir.Execute(), "UCSingleSignOn.exe");

            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    var started = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = false,
                    });

                    if (started != null)
                    {
                        m_getDependency.GetLogger().INFO("StartUCSingleSignonFromFileSystem was successfull");
                        return;
                    }
                }

                m_getDependency.GetLogger().WARNING("Starting UCSingleSignon from filesystem was not successfull");
            }
            catch (Exception e)
            {
                m_getDependency.GetLogger().ERROR(String.Format("{0}.{1} {2} path: {3}", LogPrefix, MethodBase.GetCurrentMethod()?.Name, e, path));
            }
        }

        private void AupClientOnConfigChanged(object a_sender, EventArgs a_eventArgs)
        {
            // allow groupware integration when GroupwareSyncMethodByServer is not set, GroupWareAutoEnabled is set and GroupwareLocalSyncType is not NotCollected

            AccessCheck.AllowSyncUsage = !m_aupClient.UserConfig.GroupWareSyncMethodeByServer && m_aupClient.UserConfig.GroupWareAutoEnabled && m_aupClient.UserConfig.GroupWareLocalSyncType != AUPGroupWareLocalSyncType.NoSync;
        }

        /// <summary>
        /// Raised when the connection state changed.
        /// </summary>
        /// <param name="a_sender">sender</param>
        /// <param name="a_e">connection state</param>
        private void ConnectionChanged(object a_sender, ATConnectionStateChangedEventArgs a_e)
        {
            if (a_e.State == ATConnectionState.Connected)
            {
                AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(WM_CONNECTION_CHANGED_TO_CONNECTED);
                m_getDependency.GetLogger().INFO(string.Format("Enable Gui Controls - ConnectionState = {0}", a_e.State));
                return;
            }

            AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(WM_CONNECTION_CHANGED_TO_NOTCONNECTED);
            m_getDependency.GetLogger().INFO(string.Format("Disable Gui Controls - ConnectionState = {0}", a_e.State));
        }

        private async void ProcessConnectionStateChange(bool a_enable)
        {
            m_pendingConnectionState = a_enable;

            // Prevent re-entrant execution while still processing a state
            if (m_isHandlingConnectionState)
                return;

            m_isHandlingConnectionState = true;

            try
            {
                // Keep processing as long as another state is queued
                while (m_pendingConnectionState.HasValue)
                {
                    var latestState = m_pendingConnectionState.Value;

                    // Clear before processing so new incoming states can queue again
                    m_pendingConnectionState = null;

                    await GuiControlEnable(latestState);
                }
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod()?.Name, ex));
            }
            finally
            {
                m_isHandlingConnectionState = false;
            }
        }

        #region Initialize modules
        /// <summary>
        /// Loads the modules.
        /// </summary>
        private void InitializeModules()
        {
            try
            {
                m_isModulesInitializationInProgress = true;

                if (m_isSupportWin10ManifestFound)
                {
                    if (AccessCheck.AllowUmUsage())
                    {
                        SmsguiControlVisibility(AccessCheck.AllowSmsUsage());
                        FaxGuiControlVisibility(AccessCheck.AllowFaxUsage());
                        UmguiControlDisableBecauseWin10Manifest(false);
                    }
                }
                else
                {
                    UmModuleLoader(AccessCheck.AllowUmUsage());
                }

                CtiModuleLoader(AccessCheck.AllowCtiUsage() && CheckInstalledUMFeature.IsInstalledCommander);
                SyncModuleLoader(AccessCheck.AllowSyncUsage);
                ConferenceModuleLoader(AccessCheck.AllowConferenceUsage());

                MainRibbonTabGuiControlVisibility();

                m_isModulesInitialized = true;

                AddinExpress.MSO.ADXAddinModule.CurrentInstance.ADXAppDomain.UnhandledException -= ADXAppDomain_UnhandledException;
                AddinExpress.MSO.ADXAddinModule.CurrentInstance.ADXAppDomain.UnhandledException += ADXAppDomain_UnhandledException;
            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod()?.Name, ex));
            }
            finally
            {
                m_isModulesInitializationInProgress = false;
            }
        }

        private void ADXAppDomain_UnhandledException(object a_sender, System.UnhandledExceptionEventArgs a_e)
        {
            m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod()?.Name, a_e.ExceptionObject));
        }
        #endregion Initialize Modules
        #region Control Modules
        private void DisposeModules()
        {
            m_isModulesDisposeInProgress = true;

            try
            {
                if (m_isCtiModuleInitialized)
                {
                    CtiModuleLoader(false);
                }

                if (m_isSyncModuleInitialized)
                {
                    SyncModuleLoader(false);
                }

                if (m_isConferenceModuleInitialized)
                {
                    ConferenceModuleLoader(false);
                }

                if (m_isUmModuleInitialized)
                {
                    UmModuleLoader(false);
                }

            }
            catch (Exception ex)
            {
                m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod()?.Name, ex));
                m_isModulesDisposeInProgress = false;
                m_isModulesInitialized = false;
            }
        }

        private void ReInitializeModules()
        {
            DisposeModules();

            // UserUMSettings won't be set after disposing modules (UpdateUserSettings)
            // therefore we don't need to reload

            if (UserUMSettings != null && !m_isModulesInitialized && !m_isModulesInitializationInProgress && !m_isModulesDisposeInProgress)
            {
                AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(WM_INITIALIZE_MODULES);
            }
        }

        private void DisposeInProgess()
        {
            if (m_isCtiModuleInitialized || m_isSyncModuleInitialized || m_isConferenceModuleInitialized || m_isUmModuleInitialized)
            {
                return;
            }

            m_isHandledOnStartup = false;
            m_isModulesInitialized = false;
            m_isModulesDisposeInProgress = false;
        }

        /// <summary>
        /// Load into TSO menu
        /// If AllowCTIUsage = false => Remove from Menutree
        /// If AllowCTIUsage = true => Copy to Menutree
        /// </summary>
        private void CtiModuleLoader(bool a_allowUsage)
        {
            m_getDependency.GetLogger().INFO(string.Format("AllowCTIUsage = {0}", a_allowUsage));

            if (a_allowUsage)
            {
                if (!m_isCtiModuleInitialized)
                {
                    // CTIModule is not initialized
                    // CTIModule was not copied into MenuTree
                    InitCtiModule();
                    CtiguiControlVisibility(true);
                }
                return;
            }

            if (m_isCtiModuleInitialized)
            {
                // CTIModule has been started
                // CTIModule has been copied into MenuTree
                DeInitCtiModule();
            }
        }

        /// <summary>
        /// Start the  CTIModule, Copy Images
        /// </summary>
        private void InitCtiModule()
        {
            lock (m_ctiModuleSync)
            {
                try
                {
                    m_isCtiModuleInitialized = true;

                    m_getDependency.GetLogger().INFO("########## Initializing CTI Module ##########");

                    // => CTIModule is not initialized

                    m_ctiModule = new CTI.CTIModule();
                    m_ctiModule.Out_Log_Debug += a_x => m_getDependency.GetLogger().INFO(a_x);
                    m_ctiModule.Out_Log_Error += a_x => m_getDependency.GetLogger().ERROR(a_x);
                    m_ctiModule.OutModuleDisposed += OnCtiModuleDisposed;

                    CtiguiControlVisibility(true);
                }
                catch (Exception ex)
                {
                    m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
                }
            }
        }

        /// <summary>
        /// De-Initialize the CTI
        /// </summary>
        private void DeInitCtiModule()
        {
            lock (m_ctiModuleSync)
            {
                try
                {
                    m_getDependency.GetLogger().INFO("########## DE-Initializing CTI Module ##########");

                    if (m_ctiModule == null)
                    {
                        m_isCtiModuleInitialized = false;
                        return;
                    }

                    CtiguiControlVisibility(false);
                    // CTIModule is initialized
                    // CTIModule has been copied into MenuTree
                    m_ctiModule.DisposeCtiModule();
                }
                catch (Exception ex)
                {
                    m_getDependency.GetLogger().ERROR(string.Format("{0}.{1} {2}", LogPrefix, MethodBase.GetCurrentMethod().Name, ex));
                }
            }
        }

        /// <summary>
        /// Module disposed
        /// </summary>
        /// <param name="a_disposed"></param>
        private void OnCtiModuleDisposed(bool a_disposed)
        {
            m_ctiModule.OutModuleDisposed -= a_x => OnCtiModuleDisposed(a_x);
            m_ctiModule.Out_Log_Debug -= a_x => m_getDependency.GetLogger().INFO(a_x);
            m_ctiModule.Out_Log_Error -= a_x => m_getDependency.GetLogger().ERROR(a_x);

            m_ctiModule = null;
            m_isCtiModuleInitialized = false;

            DisposeInProgess();
        }

        // <summary>
        // Load SyncModule
        // Call Dispose in Fault
        // </summary>
        private void SyncModuleLoader(bool a_allowUsage)
        {
            m_getDependency.GetLogger().INFO(String.Format("AllowSyncUsage = {0}", a_allowUsage));

            if (a_allowUsage)
            {
                if (!m_isSyncModuleInitialized)
                {
                    // Sync Module not loaded
                    InitSyncModule();
                }
            }
            else
            {
                if (m_isSyncModuleInitialized)
                {
                    // SyncModue is loaded => DeInitialize

                    // UpdateCategoriesOnFirstStart runs therefore after DeInitialize....
                    DeInitSyncModule();
                }
                else
                {
                    // Update Configuration.Categories  Exchange, Google
                    // during the FIRST start!    <<=============================
                    // At first START, SyncModule was not activated and the 
                    // Categories were not updated
                    AddinOutlookApp.Sync.SyncModule.UpdateCategoriesOnFirstStart();
                }
            }
        }
        #endregion Control Modules
    }
}
