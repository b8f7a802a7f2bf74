using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.XPhone.ClientSync.Calendar;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// View model of the presence profiles page and of its dialogs (presence options, calendar sync,
    /// Teams sync, appointments, new profile). Options and profiles are edited in one presence
    /// configuration session that is written when the configuration dialog saves.
    /// </summary>
    public sealed class CtrlPresenceProfilesViewModel : ViewModelBase
    {
        #region Fields

        private readonly XPhoneClient m_model;
        private readonly bool m_takesPartInDialog;
        private AUPClientConfig m_session;
        private AUPClient m_client;
        private XPUserPresence m_presence;
        private Office365CalendarUserDataHelper m_o365UserDataHelper;
        private ClientSyncCalendarUserData m_o365UserData;
        private bool m_o365UserDataDirty;
        private AUPAppointmentPattern m_selectedPattern;
        private string m_newPatternName;
        private bool m_isInitialized;

        #endregion

        #region Construction

        /// <summary>
        /// The page of the configuration dialog creates this instance; it answers the dialog's save
        /// and cancel requests.
        /// </summary>
        public CtrlPresenceProfilesViewModel() : this(XPConfigModel.Instance)
        {
            m_takesPartInDialog = true;
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration, SaveConfiguration);
        }

        /// <summary>
        /// Instance for a dialog opened outside the configuration dialog (e.g. the appointments list).
        /// </summary>
        public CtrlPresenceProfilesViewModel(XPhoneClient a_model)
        {
            m_model = a_model;

            AddPatternCommand = new RelayCommand<Window>(AddPattern, a_w => m_session != null);
            AcceptNewPatternCommand = new RelayCommand<Window>(AcceptNewPattern);
            DeletePatternCommand = new RelayCommand(DeletePattern, () => SelectedPattern != null && m_session != null);
            OpenPresenceOptionsCommand = new RelayCommand<Window>(a_w => ShowDialog(new ConfigurationPresenceOptions(), a_w));
            OpenCalendarSyncCommand = new RelayCommand<Window>(a_w => ShowDialog(new ConfigurationPresenceCalendarSync(), a_w));
            OpenSkypeSyncOptionsCommand = new RelayCommand<Window>(a_w => ShowDialog(new ConfigurationPresenceSkypeSyncOptions(), a_w));
            OpenAppointmentsCommand = new RelayCommand<Window>(a_w => ShowDialog(new ConfigurationPresenceAppointments(), a_w));
            CloseDialogCommand = new RelayCommand<Window>(a_w => { if (a_w != null) a_w.DialogResult = true; });
            RefreshAppointmentsCommand = new RelayCommand(RefreshAppointments);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Presence options of the user (program start/end, inactivity, calendar and Teams sync).
        /// </summary>
        public AUPUserConfig Options => m_session?.Options;

        /// <summary>
        /// Presence profiles (appointment patterns) of the user.
        /// </summary>
        public ATReadOnlyObservableCollection<AUPAppointmentPattern> Patterns => m_session?.Patterns;

        /// <summary>
        /// Call forwarding actions the user may choose for a profile.
        /// </summary>
        public IReadOnlyList<AUPCallForwardingAction> CallForwardingActions => m_session?.Capabilities?.CallForwardingCaps;

        /// <summary>
        /// Agent state actions the user may choose for a profile.
        /// </summary>
        public IReadOnlyList<AUPAgentStateAction> AgentStateActions => m_session?.Capabilities?.AgentStateCaps;

        /// <summary>
        /// True if the agent states are those of the call center (not of the PBX).
        /// </summary>
        public bool IsProviderCallCenter => m_session?.Capabilities?.AgentProvider == AUPAgentProvider.CallCenter;

        /// <summary>
        /// Current appointments of the user.
        /// </summary>
        public IEnumerable<IAUPAppointment> Appointments => m_presence?.Appointments;

        /// <summary>
        /// Command manager that builds the context menus of the text boxes.
        /// </summary>
        public XPCommandManager XPhoneCommandManager => m_model?.Main?.CommandManager;

        /// <summary>
        /// Window that shows this view model's appointments; owner of the messages about them.
        /// </summary>
        public Window TargetControl { get; set; }

        public AUPAppointmentPattern SelectedPattern
        {
            get => m_selectedPattern;
            set
            {
                if (m_selectedPattern == value)
                {
                    return;
                }

                m_selectedPattern = value;
                RaisePropertyChanged(() => SelectedPattern);
            }
        }

        /// <summary>
        /// Name entered in the new profile dialog.
        /// </summary>
        public string NewPatternName
        {
            get => m_newPatternName;
            set
            {
                if (m_newPatternName == value)
                {
                    return;
                }

                m_newPatternName = value;
                RaisePropertyChanged(() => NewPatternName);
            }
        }

        /// <summary>
        /// Whether the Office 365 calendar sync keeps the user's login.
        /// </summary>
        public bool RememberO365SyncLogin
        {
            get => m_o365UserData?.RememberAccount ?? false;
            set
            {
                if (m_o365UserData == null || m_o365UserData.RememberAccount == value)
                {
                    return;
                }

                m_o365UserData.RememberAccount = value;
                m_o365UserDataDirty = true;
                RaisePropertyChanged(() => RememberO365SyncLogin);
            }
        }

        public ICommand AddPatternCommand { get; }
        public ICommand AcceptNewPatternCommand { get; }
        public ICommand DeletePatternCommand { get; }
        public ICommand OpenPresenceOptionsCommand { get; }
        public ICommand OpenCalendarSyncCommand { get; }
        public ICommand OpenSkypeSyncOptionsCommand { get; }
        public ICommand OpenAppointmentsCommand { get; }
        public ICommand CloseDialogCommand { get; }
        public ICommand RefreshAppointmentsCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the presence configuration session and reads the appointments.
        /// </summary>
        public async Task Initialize()
        {
            if (m_isInitialized || m_model == null)
            {
                return;
            }

            var config = m_model.GetComponent<XPComponentConfiguration>();
            if (config?.Presence != null)
            {
                m_client = new AUPClient(m_model.Unity);
                m_session = await Task.Run(() => new AUPClientConfig(m_client, XPConfigLog.Main));
            }

            m_presence = m_model.GetComponent<XPComponentPresence>()?.UserPresence;
            if (m_presence != null)
            {
                await m_presence.RefreshAppointmentsAsync();
            }

            // The login of the Office 365 calendar sync is kept per app, tenant and user.
            var options = Options;
            var server = m_model.GetComponent<XPComponentServer>();
            var appId = default(ATGuid);
            if (options != null && server != null && ATGuid.TryParse(options.GroupWareOutlook365AppId, ref appId))
            {
                m_o365UserDataHelper = new Office365CalendarUserDataHelper(XPConfigLog.Main, appId, options.GroupWareOutlook365Tenant, server.UserUri.ToUserGuid());
                m_o365UserData = m_o365UserDataHelper.GetUserData();
            }

            m_isInitialized = true;
            RaisePropertyChanged(string.Empty);
            XPConfigLog.Main.TRACE("CtrlPresenceProfilesViewModel initialized");
        }

        /// <summary>
        /// Asks the user to log in to Office 365 for the calendar sync.
        /// </summary>
        public void ShowO365LoginPrompt(IntPtr a_owner)
        {
            try
            {
                if (m_o365UserData == null)
                {
                    return;
                }

                GraphAccessController2.AquireTokenInteractive(a_owner, m_o365UserData.AppId.ToString(), m_o365UserData.TenantId, m_o365UserData.PermissionsScope, XPConfigLog.Main);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Deletes one of the user's appointments and reads the list again.
        /// </summary>
        public async Task DeleteAppointmentAsync(IAUPAppointment a_appointment)
        {
            if (a_appointment == null || m_presence == null || m_client == null)
            {
                return;
            }

            await Task.Run(() => m_client.DeleteAppointment(a_appointment));
            await m_presence.RefreshAppointmentsAsync();
            RaisePropertyChanged(() => Appointments);
        }

        private async void RefreshAppointments()
        {
            try
            {
                if (m_presence != null)
                {
                    await m_presence.RefreshAppointmentsAsync();
                    RaisePropertyChanged(() => Appointments);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                if (TargetControl != null)
                {
                    MessageBox.Show(TargetControl, ex.GetDetailedMessage(XPConfigLog.Main), Resource.ConfigurationPresenseAppointments_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void ShowDialog(Window a_dialog, Window a_owner)
        {
            a_dialog.Owner = a_owner;
            a_dialog.DataContext = this;
            a_dialog.ShowDialog();
        }

        private void AddPattern(Window a_owner)
        {
            NewPatternName = string.Empty;
            if (new AddNewProfilePattern { Owner = a_owner, DataContext = this }.ShowDialog() == true)
            {
                SelectedPattern = m_session.CreatePattern(NewPatternName.Trim());
            }
        }

        /// <summary>
        /// Closes the new profile dialog when the name is not empty and not yet used.
        /// </summary>
        private void AcceptNewPattern(Window a_dialog)
        {
            var name = NewPatternName?.Trim();
            if (string.IsNullOrEmpty(name) || (Patterns != null && Patterns.Any(a_p => string.Equals(a_p.Name, name, StringComparison.CurrentCultureIgnoreCase))))
            {
                MessageBox.Show(a_dialog, Resource.ErrorMessage_InvalidPatternName, Resource.ConfigurationPresence_NewProfileTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            a_dialog.DialogResult = true;
        }

        private void DeletePattern()
        {
            if (m_session.RemovePattern(SelectedPattern))
            {
                SelectedPattern = null;
            }
        }

        /// <summary>
        /// Answers the configuration dialog: true writes the session, false drops it.
        /// </summary>
        private void SaveConfiguration(bool a_save)
        {
            try
            {
                if (a_save && m_isInitialized)
                {
                    if (m_session != null && m_session.IsDirty)
                    {
                        m_session.Save();
                    }

                    if (m_o365UserDataDirty)
                    {
                        m_o365UserDataHelper.PersistData(m_o365UserData);
                        m_o365UserDataDirty = false;
                    }
                }

                Messenger.Default.Send(this, MessengerToken.Configuration);
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        public override void Cleanup()
        {
            if (m_takesPartInDialog)
            {
                Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            }

            m_session?.Dispose();
            m_session = null;
            m_client?.Dispose();
            m_client = null;
            base.Cleanup();
            XPConfigLog.Main?.TRACE("CtrlPresenceProfilesViewModel cleaned up");
        }

        #endregion
    }
}
