/*
 * Wires the ribbon dialog box launchers to the settings handler and switches the UM, CTI and
 * conference ribbon controls on or off. It also stops and disposes the XPhone model under the
 * model semaphore. When controls are enabled and the connected user GUID or server address differs
 * from the last one seen, it reinitializes the modules in the background. GetDependency builds the
 * settings, CTI, appointment sync and UM settings components once, sets the log manager, and hands
 * out one static logger.
 */
using System;
using System.Threading.Tasks;
using AddinExpress.MSO;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.SyncOLAppointments;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.ControlCTI.XPhone;
using CALBEREL.GetUMSettings.Atlas;

namespace AddinOutlookApp
{
    public partial class AddinModule : ADXAddinModule
    {
        #region AddinExpress - RibbonDialogBoxLaunchers

        /// <summary>
        /// All seven launchers share one handler, so the settings dialog opens the same way from
        /// each explorer. Calling this twice attaches the handler twice, and it then runs twice per
        /// click.
        /// </summary>
        internal void AttachEventHandlerToRibbonDialogBoxLauncher()
        {
            adxRbnDbl_exp_calendar.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
            adxRbnDbl_exp_contact.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
            adxRbnDbl_exp_journal.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
            adxRbnDbl_exp_mail.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
            adxRbnDbl_exp_note.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
            adxRbnDbl_exp_task.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
            adxRbnDbl_exp_calendar_selectedAppointment.OnAction += RibbonDialogBoxLauncherShowSettings_OnAction;
        }

        #endregion

        /// <summary>
        /// Routes quit-wrapper error text to the shared logger.
        /// </summary>
        private void OnQuitWrapperError(string a_err)
        {
            m_getDependency.GetLogger().ERROR(a_err);
        }
        
        /// <summary>
        /// Stops the model under the model semaphore, so no action uses it meanwhile (a stop leaves
        /// the idle timer alone). UseXPhoneModelSynced is async void: callers cannot await or
        /// observe failures, so the model may still be stopping when the caller continues.
        /// </summary>
        private void StopXPhoneModel()
        {
            UseXPhoneModelSynced(StopXPhoneModelUnsynced, true);
        }

        /// <summary>
        /// Stops and disposes the model; the caller holds the model semaphore.
        /// </summary>
        private void StopXPhoneModelUnsynced()
        {
            // The field is cleared after disposal, so a repeated stop finds null and does nothing.
            if (m_xphoneModel != null)
            {
                m_getDependency.GetLogger().INFO($"Stop Model.");
                // Wait blocks until the stop completes, so Dispose never runs on a model that is
                // still stopping; a failed stop throws an AggregateException here and skips the
                // Dispose and the reset.
                m_xphoneModel.StopAsync().Wait();
                m_xphoneModel.Dispose();
                m_xphoneModel = null;
            }
        }

        private async Task GuiControlEnable(bool a_enable)
        {
            // Without user UM settings nothing is toggled, and the user/server change check below
            // is skipped too.
            if (UserUMSettings == null)
                return;

            // UM controls change only when UM use is allowed and the Win10 support manifest flag
            // is not set.
            if (AccessCheck.AllowUmUsage() && !m_isSupportWin10ManifestFound)
                UmguiControlEnable(a_enable);

            // Disable Commander commands if Commander is not present or configured
            if (AccessCheck.AllowCtiUsage() && CheckInstalledUMFeature.IsInstalledCommander)
                CtiguiControlEnable(a_enable);

            if (AccessCheck.AllowConferenceUsage() && m_conferenceModule != null)
            {
                if (a_enable)
                {
                    // The await resumes on the captured context, so the later control updates
                    // run on the calling thread.
                    await m_conferenceModule.ConnectToServer();
                    // The field is checked again after the await because it can be cleared while
                    // connecting; conference controls are enabled only after a successful
                    // authentication, otherwise they stay as they were.
                    if (m_conferenceModule != null && m_conferenceModule.IsAuthenticated())
                    {
                        ConferenceGuiControlEnable(a_enable);
                    }
                }
                else
                {
                    // Disabling needs no server connection, so the controls are switched off at
                    // once.
                    ConferenceGuiControlEnable(a_enable);
                }
            }

            // if not locked out -> check if the user / server has changed...
            if (a_enable)
            {
                // The null-conditional chain yields null when any link is missing, and the empty
                // check below then skips the comparison.
                var loginName = ClientConnection.ClientConnector?.ConnectionStateInfo?.UserInfo?.Guid.ToString();
                var serverAddress = ClientConnection.ClientConnector?.ConnectionStateInfo?.ServerInfo?.ServerAddress;

                if (!string.IsNullOrEmpty(loginName) && !string.IsNullOrEmpty(serverAddress))
                {
                    // compare with last logged in on
                    if (m_xPhoneUserGuid != loginName || m_xPhoneServerAddress != serverAddress)
                    {
                        // The pair is stored before any reinitialization starts. For example, the
                        // first enable after startup differs from the empty fields and stores the
                        // pair; a later enable with the same pair does nothing.
                        m_xPhoneUserGuid = loginName;
                        m_xPhoneServerAddress = serverAddress;

#pragma warning disable 4014
                        // ReInitializeModules runs on the thread pool and is not awaited, so its
                        // failures are not observed here. It is skipped before the modules are
                        // initialized or while they are being disposed, but the new pair is still
                        // stored.
                        if (m_isModulesInitialized && !m_isModulesDisposeInProgress)
                            Task.Factory.StartNew((Action)ReInitializeModules);
#pragma warning restore 4014
                    }
                }
            }
        }
    }

    internal class GetDependency
    {
        private readonly IGetClientSettings _getClientSettings;
        private readonly IControlCTI _controlCti;
        private readonly ISyncOLAppointments _syncOlAppointments;
        private readonly UMSettingsAtlas _umSettingsAtlas;

        /// <summary>
        /// Static, so every GetDependency instance shares one logger, and each new instance
        /// replaces it.
        /// </summary>
        public static IATLog Logger; 

        public GetDependency()
        {
            _getClientSettings = new CALBEREL.GetClientSettings.Atlas.GetClientSettings();
            _controlCti = new ControlCTIXPhone();
            _syncOlAppointments = new Sync.SyncOLAppointmentsXpSyncOL();
            _umSettingsAtlas = new UMSettingsAtlas();
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            Logger = ATLogFactory.GetOrCreateClientLog("CALBEREL.Outlook.Integration", ATLogLevelCategory.UiAccessible);
        }

        public IGetClientSettings GetClientSettings()
        {
            return _getClientSettings;
        }

        public IControlCTI GetControlCTI()
        {
            return _controlCti;
        }

        public ISyncOLAppointments GetSyncOLAppointments()
        {
            return _syncOlAppointments;
        }

        public IATLog GetLogger()
        {
            return Logger;
        }

        public IControlMWI GetControlMWI()
        {
            // One UMSettingsAtlas object serves both as the MWI control and as the UM settings.
            return _umSettingsAtlas;
        }

        public UMSettingsAtlas GetUMSettingsAtlas()
        {
            return _umSettingsAtlas;
        }

        public ISendSms GetSendSms()
        {
            // Unlike the other getters, the SMS and fax getters return a new sender on every call.
            return new CALBEREL.XpSendDotNet.XpSendDotNet();
        }

        public ISendFax GetSendFax()
        {
            return new CALBEREL.XpSendDotNet.XpSendDotNet();
        }
    }
}
