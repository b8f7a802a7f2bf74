/*
 * Backs the address book tab of the configuration UI. It lists the client's local address book
 * adapters, keeps their order and priorities, and drives a dialog with several steps for adding an
 * Outlook MAPI contacts folder as an address book or editing an existing one. Every access to the
 * adapter store goes through UseVDirAdminConfig, which hands the first VDirClient admin config to
 * a delegate; callers then read adapters under the first VDir id. Changes wait in m_isDirty and
 * m_addressbookPriorityHasChanged until a Configuration message arrives or a dialog opens, and
 * then they are written back. Index updates are tracked by a one-shot timer that re-arms itself
 * after each poll.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.OS;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MessageBox = CALBEREL.XPhone.Classes.MessageBoxEx;
using System.Windows.Threading;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// Viewmodel for the addressbook tab user controls
    /// </summary>
    internal sealed class CtrlAdressbooksViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// The time to delay the next poll of the update status timer.
        /// </summary>
        private readonly TimeSpan m_intervall = TimeSpan.FromSeconds(3);

        /// <summary>
        /// The disabled timeout of the update status timer.
        /// </summary>
        private readonly TimeSpan m_intervallDisabled = TimeSpan.FromMilliseconds(-1);

        /// <summary>
        /// Set by the prioritization flag, the active flag and any reorder; the Configuration
        /// message handler writes pending changes back only while this is true, then clears it.
        /// </summary>
        private bool m_isDirty;
        /// <summary>
        /// Set only at the end of a successful Initialize; it also keeps LoadAddressbooks from
        /// subscribing to OnAdapterChanged a second time on reloads.
        /// </summary>
        private bool m_isInitialized;
        private bool m_isPrioritizeLocalAddressbooksHigherThanVDir;
        /// <summary>
        /// Read-only view that is exposed for binding. It is rebuilt around
        /// m_localAddressbookCollection on every load, so it always wraps the current mutable
        /// collection.
        /// </summary>
        private ATReadOnlyObservableCollectionVM<LocalAddressbook> m_localAddressbookReadonlyCollection;
        /// <summary>
        /// Mutable backing list that MovePattern and Sort reorder in place. A reload replaces it
        /// with a new instance, so items held from an earlier load are no longer members.
        /// </summary>
        private ATObservableCollection<LocalAddressbook> m_localAddressbookCollection;
        private LocalAddressbook m_selectedLocalAddressbook;

        private MapiFolderWrapper m_selectedFolder;

        #region ButtonState

        private bool m_canAddLocalAddressbook;
        private bool m_canEditLocalAddressbook;
        private bool m_canDeleteLocalAddressbook;
        private bool m_canMoveUpLocalAddressbook;
        private bool m_canMoveDownLocalAddressbook;

        #endregion

        #region ConfigurationPanelElements

        private string m_adressbookMaintenanceTitle;
        /// <summary>
        /// Id of the VDir whose adapters are shown. Every delegate passed to UseVDirAdminConfig
        /// sets it again from GetVDirGuids()[0] before using it.
        /// </summary>
        private ATGuid m_vdirId;
        /// <summary>
        /// Current page of the maintenance dialog. GeneralSettingsControlHeader,
        /// ContinueMaintenance, ReturnConfigurationStep, PrepareGeneralAddressbookSettings and
        /// SaveAddressbook all branch on it.
        /// </summary>
        private LocalAddressbookConfigurationOption m_maintenanceStep;

        private string m_addressbookCustomName;
        private string m_lastAddressbookUpdate;
        private VDClientUpdateInterval m_selectedUpdateInterval;

        private string m_errorMessage;

        private string m_folderOriginName;

        private string m_addressbookProfileName;
        /// <summary>
        /// One-shot timer that polls index status. It is null while no poll is pending, which lets
        /// UpdateAddressbookIndex start at most one at a time.
        /// </summary>
        private Timer m_pollUpdateStatusTimer;
        /// <summary>
        /// Set by StopPollAdapterUpdateInfoTimer before it disposes the timer, so that a callback
        /// already running does not re-arm it in its finally block.
        /// </summary>
        private bool m_stopPollUpdateStatusTimer;
        private bool m_canUpdateAddressbookIndex;
        /// <summary>
        /// Raised by MovePattern and cleared by UpdateAddressbookPriorities after it has pushed the
        /// priorities to the adapters.
        /// </summary>
        private bool m_addressbookPriorityHasChanged;
        private string m_addressbookPropertiesHeader;
        private bool m_isAddressbookActive;

        #endregion

        private bool m_isOutlookInstalled;
        private bool? m_lastAddressbookUpdateSuccessfull;

        #region MAPI

        private List<MAPIProfile> m_profiles;
        private MAPIProfile m_selectedProfile;

        #endregion

        /// <summary>
        /// Starts true. It is cleared only around the delayed reload, so the bound part of the
        /// control is disabled while the list is rebuilt.
        /// </summary>
        private bool m_addressbookMaintenanceEnabled = true;

        #endregion

        #region dialogs

        /// <summary>
        /// Dialog created by CreateNewLocalAddressbook. ShowSelectFolderControl reuses it and opens
        /// it only when it is not already visible. Editing uses its own local dialog instead.
        /// </summary>
        private ConfigurationAdressbookMaintenance m_dialog;

        #endregion

        #region commands

        #region AdapterAdministration

        private Visibility m_addressbookDetailsVisible = Visibility.Collapsed;

        #endregion

        private ICommand m_createNewLocalAddressbookCommand;
        private ICommand m_editLocalAddressbookCommand;
        private ICommand m_deleteLocalAddressbookCommand;
        private ICommand m_moveUpLocalAddressbookCommand;
        private ICommand m_moveDownLocalAddressbookCommand;
        private ICommand m_continueConfigurationMaintenanceCommand;
        private ICommand m_returnConfigurationMaintenanceCommand;
        private ICommand m_finishConfigurationMaintenanceCommand;
        private ICommand m_updateIndexNowCommand;

        #endregion

        #region ctor

        /// <summary>
        /// Wires the Configuration message flow. A bool message on that token asks this view model
        /// to persist pending changes, and the view model answers by sending itself on the same
        /// token.
        /// </summary>
        public CtrlAdressbooksViewModel()
        {
            // MvvmLight delivers messages by type and token. The reply sent below has this class
            // as its type, not bool, so it does not trigger this handler again.
            Messenger.Default.Register<bool>(
                this,
                MessengerToken.Configuration,
                async o =>
                {
                    try
                    {
                        // A false message, or a true one with nothing pending, skips persistence
                        // and goes straight to the reply.
                        if (o && m_isDirty)
                        {
                            // Persisting requires the model to be OnlineAndRunning or Initialized.
                            // Any other state is turned into ServerNotAvailable, which the first
                            // catch turns into the no-connection error message.
                            if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning &&
                                XPConfigModel.Instance.State != XPClientState.Initialized)
                            {
                                XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.",
                                                         XPConfigModel.Instance.State);
                                throw ATConnectionException.ServerNotAvailable();
                            }

                            XPComponentConfiguration cmpCfg =
                                XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                            if (cmpCfg is not null)
                            {
                                // The prioritization flag goes into a snapshot of the client
                                // template. The snapshot is committed only when both the
                                // configuration component and the snapshot exist; the adapter
                                // priorities below are saved in either case.
                                var snapshot = cmpCfg.ClientTemplate.GetSnapshot();
                                if (snapshot is not null)
                                {
                                    snapshot.AddressbooksPrioritizeLocalAddressbooksHigherThanVDir =
                                        IsPrioritizeLocalAddressbooksHigherThanVDir;
                                    await snapshot.CommitChangesAsync().ContinueWithThreadPool();
                                }
                            }

                            // Priorities are written to the adapters only when a reorder has set
                            // m_addressbookPriorityHasChanged; otherwise this call returns at
                            // once.
                            UpdateAddressbookPriorities();
                            m_isDirty = false;
                        }

                        // The reply is sent only on the success path. When an exception is thrown,
                        // listeners get an ErrorMessage instead of this view model.
                        Messenger.Default.Send(this, MessengerToken.Configuration);
                    }
                    catch (ATConnectionException ex)
                    {
                        XPConfigLog.Main.ERROR(ex);
                        Messenger.Default.Send(
                            new Exception(Resource.Configuration_NoServerConnection)
                            {
                                Source = MessengerToken.Configuration.ToString()
                            },
                            MessengerToken.ErrorMessage);
                    }
                    catch (Exception ex)
                    {
                        XPConfigLog.Main.ERROR(ex);
                        Messenger.Default.Send(
                            new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                            {
                                Source = MessengerToken.Configuration.ToString()
                            },
                            MessengerToken.ErrorMessage);
                    }
                }
            );
        }

        #endregion

        #region properties

        /// <summary>
        /// Flag, indicating if there is an installed outlook on the current system
        /// </summary>
        public bool IsOutlookInstalled
        {
            get { return m_isOutlookInstalled; }
            set
            {
                if (m_isOutlookInstalled == value)
                    return;
                m_isOutlookInstalled = value;
                RaisePropertyChanged(() => IsOutlookInstalled);
            }
        }

        /// <summary>
        /// Bound to the active switch in the edit dialog. UpdateMapiAdapter reads it to activate or
        /// deactivate the adapter.
        /// </summary>
        public bool IsAddressbookActive
        {
            get { return m_isAddressbookActive; }
            set
            {
                if (m_isAddressbookActive == value)
                    return;
                m_isAddressbookActive = value;
                RaisePropertyChanged(() => IsAddressbookActive);
                // Any real change marks the view model dirty, and so does the value loaded by
                // PrepareGeneralAddressbookSettings when it differs from the previous one.
                m_isDirty = true;
            }
        }

        public string AddressbookPropertiesHeader
        {
            get { return m_addressbookPropertiesHeader; }
            set
            {
                if (Equals(m_addressbookPropertiesHeader, value))
                    return;
                m_addressbookPropertiesHeader = value;
                RaisePropertyChanged(() => AddressbookPropertiesHeader);
            }
        }

        /// <summary>
        /// Gets or sets whether the local adapters have priority higher
        /// than the vdir adapters.
        /// </summary>
        public bool IsPrioritizeLocalAddressbooksHigherThanVDir
        {
            get { return m_isPrioritizeLocalAddressbooksHigherThanVDir; }
            set
            {
                if (m_isPrioritizeLocalAddressbooksHigherThanVDir == value)
                    return;
                m_isPrioritizeLocalAddressbooksHigherThanVDir = value;
                RaisePropertyChanged(() => IsPrioritizeLocalAddressbooksHigherThanVDir);

                // Marks the tab dirty so that the next true Configuration message commits the new
                // value to the client template snapshot.
                m_isDirty = true;
            }
        }

        /// <summary>
        /// A read only observable collection representing the collection of local addressbooks
        /// </summary>
        public ATReadOnlyObservableCollectionVM<LocalAddressbook> LocalAddressbookCollection
        {
            get { return m_localAddressbookReadonlyCollection; }
            private set
            {
                if (ReferenceEquals(m_localAddressbookReadonlyCollection, value))
                    return;
                m_localAddressbookReadonlyCollection = value;
                RaisePropertyChanged(() => LocalAddressbookCollection);
            }
        }

        /// <summary>
        /// Selected local addressbook item
        /// </summary>
        public LocalAddressbook SelectedLocalAddressbook
        {
            get { return m_selectedLocalAddressbook; }
            // Changing the selection recomputes every button flag, the details visibility and the
            // properties header. The change notification is raised after the try block, so
            // bindings refresh even when computing the flags fails.
            set
            {
                if (Equals(m_selectedLocalAddressbook, value))
                    return;

                m_selectedLocalAddressbook = value;
                try
                {
                    if (m_selectedLocalAddressbook is not null)
                    {
                        CanEditLocalAddressbook = true;
                        // Adapters of type "CLTMAPI" can be edited but never deleted; every other
                        // type can be deleted once selected.
                        CanDeleteLocalAddressbook = m_selectedLocalAddressbook.AdapterType != "CLTMAPI";
                        // The header is updated only for a non-null selection, so clearing the
                        // selection leaves the last header text in place.
                        AddressbookPropertiesHeader = string.Format(
                            Resource.ConfigurationAdressbooks_AdapterPropertiesHeader,
                            m_selectedLocalAddressbook.DisplayName);
                    }
                    else
                    {
                        CanEditLocalAddressbook = false;
                        CanDeleteLocalAddressbook = false;
                    }

                    AddressbookDetailsVisible = m_selectedLocalAddressbook is not null
                                                    ? Visibility.Visible
                                                    : Visibility.Collapsed;
                    // Moving up is allowed unless the selection is the first item. With an empty
                    // collection, FirstOrDefault returns null, so a null selection compares equal
                    // and the flag becomes false.
                    CanMoveUpLocalAddressbook = LocalAddressbookCollection is not null &&
                                                !Equals(m_selectedLocalAddressbook,
                                                        LocalAddressbookCollection.FirstOrDefault());
                    // Mirrors the move-up rule against the last item. MovePattern repeats both
                    // computations after each move, because the item's position changes without
                    // the selection changing.
                    CanMoveDownLocalAddressbook = LocalAddressbookCollection is not null &&
                                                  !Equals(
                                                      m_selectedLocalAddressbook,
                                                      LocalAddressbookCollection.LastOrDefault());
                }
                catch (Exception ex)
                {
                    XPConfigLog.Main.ERROR(ex);
                    Messenger.Default.Send(
                        new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                        {
                            Source = MessengerToken.Configuration.ToString(),
                        },
                        MessengerToken.ErrorMessage);
                }

                RaisePropertyChanged(() => SelectedLocalAddressbook);
            }
        }

        /// <summary>
        /// Indicates wether a local addressbook can be added or not
        /// </summary>
        public bool CanAddLocalAddressbook
        {
            get { return m_canAddLocalAddressbook; }
            set
            {
                if (Equals(m_canAddLocalAddressbook, value))
                    return;
                m_canAddLocalAddressbook = value;
                RaisePropertyChanged(() => CanAddLocalAddressbook);
            }
        }

        /// <summary>
        /// Indicates wether there is an entry selected in the local addressbook list
        /// or not
        /// </summary>
        public bool CanEditLocalAddressbook
        {
            get { return m_canEditLocalAddressbook; }
            set
            {
                if (Equals(m_canEditLocalAddressbook, value))
                    return;
                m_canEditLocalAddressbook = value;
                RaisePropertyChanged(() => CanEditLocalAddressbook);
            }
        }

        /// <summary>
        /// Indicates wether there is an entry selected in the local addressbook list
        /// or not
        /// </summary>
        public bool CanDeleteLocalAddressbook
        {
            get { return m_canDeleteLocalAddressbook; }
            set
            {
                if (Equals(m_canDeleteLocalAddressbook, value))
                    return;
                m_canDeleteLocalAddressbook = value;
                RaisePropertyChanged(() => CanDeleteLocalAddressbook);
            }
        }

        /// <summary>
        /// Indicates wether an adressbook entry can be moved up or not
        /// </summary>
        public bool CanMoveUpLocalAddressbook
        {
            get { return m_canMoveUpLocalAddressbook; }
            set
            {
                if (Equals(m_canMoveUpLocalAddressbook, value))
                    return;
                m_canMoveUpLocalAddressbook = value;
                RaisePropertyChanged(() => CanMoveUpLocalAddressbook);
            }
        }

        /// <summary>
        /// Indicates wether an adressbook entry can be moved down or not
        /// </summary>
        public bool CanMoveDownLocalAddressbook
        {
            get { return m_canMoveDownLocalAddressbook; }
            set
            {
                if (Equals(m_canMoveDownLocalAddressbook, value))
                    return;
                m_canMoveDownLocalAddressbook = value;
                RaisePropertyChanged(() => CanMoveDownLocalAddressbook);
            }
        }

        public bool CanUpdateAddressbookIndex
        {
            get { return m_canUpdateAddressbookIndex; }
            set
            {
                if (Equals(m_canUpdateAddressbookIndex, value))
                    return;
                m_canUpdateAddressbookIndex = value;
                RaisePropertyChanged(() => CanUpdateAddressbookIndex);
                // The setter also runs on the timer thread through StopPollAdapterUpdateInfoTimer.
                // Requerying on the UI thread makes UpdateIndexNowCommand, whose CanExecute reads
                // this flag, re-enable its button.
                DispatcherHelper.CheckBeginInvokeOnUI(CommandManager.InvalidateRequerySuggested);
            }
        }

        #region ConfigurationDialogVisits

        /// <summary>
        /// Title of the maintenance steps
        /// </summary>
        public string AdressbookMaintenanceTitle
        {
            get { return m_adressbookMaintenanceTitle; }
            set
            {
                if (Equals(m_adressbookMaintenanceTitle, value))
                    return;
                m_adressbookMaintenanceTitle = value;
                RaisePropertyChanged(() => AdressbookMaintenanceTitle);
            }
        }

        /// <summary>
        /// The selected folder in maintenance mode
        /// </summary>
        public MapiFolderWrapper SelectedFolder
        {
            get { return m_selectedFolder; }
            set
            {
                // Set when a folder is chosen in the folder step. ShowAddressbookGeneralSettings,
                // PrepareGeneralAddressbookSettings, SaveAddressbook and AddNewMapiAdapter read
                // its ids and friendly name.
                if (Equals(m_selectedFolder, value))
                    return;
                m_selectedFolder = value;
                RaisePropertyChanged(() => SelectedFolder);
            }
        }

        /// <summary>
        /// The "Friendly Name of the selected folder"
        /// </summary>
        public string AddressbookCustomName
        {
            get { return m_addressbookCustomName; }
            set
            {
                if (Equals(m_addressbookCustomName, value))
                    return;
                m_addressbookCustomName = value;
                RaisePropertyChanged(() => AddressbookCustomName);
            }
        }

        /// <summary>
        /// Text of when the last addressbook update has taken place
        /// </summary>
        public string LastAddressbookUpdate
        {
            get { return m_lastAddressbookUpdate; }
            set
            {
                if (Equals(m_lastAddressbookUpdate, value))
                    return;
                m_lastAddressbookUpdate = value;
                RaisePropertyChanged(() => LastAddressbookUpdate);
            }
        }

        /// <summary>
        /// Indicates if the last update was successfull or not
        /// </summary>
        public bool? LastAddressbookUpdateSuccessfull
        {
            get { return m_lastAddressbookUpdateSuccessfull; }
            set
            {
                if (m_lastAddressbookUpdateSuccessfull == value)
                    return;
                m_lastAddressbookUpdateSuccessfull = value;
                RaisePropertyChanged(() => LastAddressbookUpdateSuccessfull);
            }
        }

        /// <summary>
        /// The name of the origin folder
        /// </summary>
        public string FolderOriginName
        {
            get { return m_folderOriginName; }
            set
            {
                if (Equals(m_folderOriginName, value))
                    return;
                m_folderOriginName = value;
                RaisePropertyChanged(() => FolderOriginName);
            }
        }

        /// <summary>
        /// The name of the origin profile
        /// </summary>
        public string AddressbookProfileName
        {
            get { return m_addressbookProfileName; }
            set
            {
                if (Equals(m_addressbookProfileName, value))
                    return;
                m_addressbookProfileName = value;
                RaisePropertyChanged(() => AddressbookProfileName);
            }
        }

        /// <summary>
        /// The selected update interval
        /// </summary>
        public VDClientUpdateInterval SelectedUpdateInterval
        {
            get { return m_selectedUpdateInterval; }
            set
            {
                // The interval is converted into the adapter's index schedule by
                // VDIndexScheduleClientProcessInterpreter when the address book is saved.
                if (m_selectedUpdateInterval == value)
                    return;
                m_selectedUpdateInterval = value;
                RaisePropertyChanged(() => SelectedUpdateInterval);
            }
        }

        /// <summary>
        /// A collection of mapi profiles
        /// </summary>
        public List<MAPIProfile> Profiles
        {
            get { return m_profiles; }
            set
            {
                if (ReferenceEquals(m_profiles, value))
                    return;
                m_profiles = value;
                RaisePropertyChanged(() => Profiles);
            }
        }

        /// <summary>
        /// Cuurently selected mapi profile
        /// </summary>
        public MAPIProfile SelectedProfile
        {
            get { return m_selectedProfile; }
            set
            {
                // ContinueMaintenance applies the selected profile's ProfileName to the adapter
                // config. PrepareGeneralAddressbookSettings uses its DisplayName, and
                // AddNewMapiAdapter stores its ProfileName.
                if (ReferenceEquals(m_selectedProfile, value))
                    return;
                m_selectedProfile = value;
                RaisePropertyChanged(() => SelectedProfile);
            }
        }

        /// <summary>
        /// A read only collection of mailbox folders
        /// </summary>
        public ReadOnlyCollection<MailboxFolderViewModel> MailboxFoldersCollection { get; private set; }

        /// <summary>
        /// Method to create the collection of mailbox folders
        /// </summary>
        /// <param name="a_adapterConfig"></param>
        /// <param name="a_adressbookViewmodel"></param>
        public void CreateMailboxFolders(
            IVDAdapterAdminConfigCLTMAPI a_adapterConfig,
            CtrlAdressbooksViewModel a_adressbookViewmodel)
        {
            // Builds the root level of the folder tree for the selected profile. Contact folders
            // come first, then the shared folder under a localized name, then public folders, then
            // every other top-level subfolder, each wrapped as a MailboxFolderViewModel with null
            // as the third constructor argument.
            var rootProfileFolderList = new List<MailboxFolderViewModel>();
            var subFoldersWithContacts =
                a_adapterConfig.GetFolders().SubFolders.Cast<MAPIFolders>().ToList();

            var folders = new List<MAPIFolders>();
            folders.AddRange(
                subFoldersWithContacts.Where(
                    f => f.Type == MAPIFolderTags.ContactFolder));

            //Shared folders
            try
            {
                // Any failure while reading shared folders is swallowed, so the tree still shows
                // the other groups when no shared folder can be read.
                MAPIFolders sharedFolders = a_adapterConfig.GetSharedFolders();
                if (sharedFolders is not null)
                {
                    sharedFolders.DisplayName = Resource.ConfigurationAdressbooks_SharedContacts;
                    folders.Add(sharedFolders);
                }
            }
            catch
            {
            }

            //Public folders
            folders.AddRange(
                subFoldersWithContacts.Where(
                    f => f.Type == MAPIFolderTags.PublicFolder));

            //NoContacts on other Level
            folders.AddRange(
                subFoldersWithContacts
                    .Where(f => f.Type != MAPIFolderTags.ContactFolder)
                    .Where(f => f.Type != MAPIFolderTags.PublicFolder));

            foreach (var folder in folders)
            {
                rootProfileFolderList.Add(
                    new MailboxFolderViewModel(
                        a_adapterConfig,
                        folder,
                        null,
                        a_adressbookViewmodel));
            }

            // The property has a private auto setter that raises no change notification, so a new
            // collection is built on each call and the notification is raised by hand.
            MailboxFoldersCollection =
                new
                    ReadOnlyCollection<MailboxFolderViewModel>(rootProfileFolderList);
            RaisePropertyChanged(() => MailboxFoldersCollection);
        }

        public LocalAddressbookConfigurationOption MaintenanceStep
        {
            get { return m_maintenanceStep; }
            set
            {
                if (Equals(m_maintenanceStep, value))
                    return;
                m_maintenanceStep = value;
                RaisePropertyChanged(() => MaintenanceStep);
                // GeneralSettingsControlHeader is derived from the step, so its notification must
                // follow every change of the step.
                RaisePropertyChanged(() => GeneralSettingsControlHeader);
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set
            {
                if (Equals(m_errorMessage, value))
                    return;
                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Returns the header text for the current addressbook maintenance step.
        /// </summary>
        public string GeneralSettingsControlHeader
        {
            get
            {
                // Only the profile step and the two settings steps have a header. The folder step,
                // and any other value, give an empty string.
                if (MaintenanceStep == LocalAddressbookConfigurationOption.MapiAddressbookSelectProfile)
                    return Resource.ConfigurationAdressbooks_SelectOutlookProfile;
                if (MaintenanceStep == LocalAddressbookConfigurationOption.MapiAddressbookSettingsAddNew)
                    return Resource.ConfigurationAdressbooks_GeneralSettingsAddNewAddressbook;
                if (MaintenanceStep == LocalAddressbookConfigurationOption.MapiAddressbookSettingsEditExisting)
                    return Resource.ConfigurationAdressbooks_GeneralSettingsEditAddressbook;
                return "";
            }
        }

        /// <summary>
        /// Enables or disables the mainpartof the control, while loading
        /// a vdir client adapter.
        /// </summary>
        public bool AddressbookMaintenanceEnabled
        {
            get { return m_addressbookMaintenanceEnabled; }
            set
            {
                if (Equals(m_addressbookMaintenanceEnabled, value))
                    return;
                m_addressbookMaintenanceEnabled = value;
                RaisePropertyChanged(() => AddressbookMaintenanceEnabled);
            }
        }

        #endregion

        #region AdapterAdministration

        public Visibility AddressbookDetailsVisible
        {
            get { return m_addressbookDetailsVisible; }
            set
            {
                if (Equals(m_addressbookDetailsVisible, value))
                    return;
                m_addressbookDetailsVisible = value;
                RaisePropertyChanged(() => AddressbookDetailsVisible);
            }
        }

        /// <summary>
        /// Command to create new local addressbooks.
        /// </summary>
        public ICommand CreateNewLocalAddressbookCommand
        {
            get
            {
                // Each command is created on first access and cached in its field, so all bindings
                // share one instance. Create, Continue, Return and Finish have no CanExecute and
                // are always enabled.
                return m_createNewLocalAddressbookCommand ??
                       (
                           m_createNewLocalAddressbookCommand =
                               new RelayCommand<Window>(CreateNewLocalAddressbook)
                       );
            }
        }

        /// <summary>
        /// Command to edit a local addressbook
        /// </summary>
        public ICommand EditLocalAddressbookCommand
        {
            get
            {
                return m_editLocalAddressbookCommand ??
                       (
                           m_editLocalAddressbookCommand =
                               new RelayCommand<Window>(
                               EditLocalAddressbook,
                               o => CanEditLocalAddressbook)
                       );
            }
        }

        /// <summary>
        /// Command to delete a local addressbook
        /// </summary>
        public ICommand DeleteLocalAddressbookCommand
        {
            get
            {
                return m_deleteLocalAddressbookCommand ??
                       (
                           m_deleteLocalAddressbookCommand =
                               new RelayCommand<Window>(
                               DeleteLocalAddressbook,
                               o => CanDeleteLocalAddressbook)
                       );
            }
        }

        /// <summary>
        /// Command to move up a local addressbookentry
        /// </summary>
        public ICommand MoveUpLocalAddressbookCommand
        {
            get
            {
                return m_moveUpLocalAddressbookCommand ??
                       (
                           m_moveUpLocalAddressbookCommand =
                               new RelayCommand<LocalAddressbook>(MoveUpLocalAddressbook,
                                                                  o => CanMoveUpLocalAddressbook)
                       );
            }
        }

        /// <summary>
        /// Command to move dwon a local addressbookentry
        /// </summary>
        public ICommand MoveDownLocalAddressbookCommand
        {
            get
            {
                return m_moveDownLocalAddressbookCommand ??
                       (
                           m_moveDownLocalAddressbookCommand =
                               new RelayCommand<LocalAddressbook>(
                               MoveDownLocalAddressbook,
                               o => CanMoveDownLocalAddressbook)
                       );
            }
        }

        /// <summary>
        /// Command to continue addressbook confiugration maintenance
        /// </summary>
        public ICommand ContinueConfigurationMaintenanceCommand
        {
            get
            {
                return m_continueConfigurationMaintenanceCommand ??
                       (
                           m_continueConfigurationMaintenanceCommand =
                               new RelayCommand<Window>(ContinueMaintenance)
                       );
            }
        }

        /// <summary>
        /// Returns to the last maintenance visit
        /// </summary>
        public ICommand ReturnConfigurationMaintenanceCommand
        {
            get
            {
                return m_returnConfigurationMaintenanceCommand ??
                       (
                           m_returnConfigurationMaintenanceCommand =
                               new RelayCommand<Window>(ReturnConfigurationStep)
                       );
            }
        }

        /// <summary>
        /// Finish the configuration of the new addressbook
        /// </summary>
        public ICommand FinishConfigurationMaintenanceCommand
        {
            get
            {
                return m_finishConfigurationMaintenanceCommand ??
                       (
                           m_finishConfigurationMaintenanceCommand =
                               new RelayCommand<Window>(SaveAddressbook)
                       );
            }
        }

        /// <summary>
        /// Update the addressbook index
        /// </summary>
        public ICommand UpdateIndexNowCommand
        {
            get
            {
                return m_updateIndexNowCommand ??
                       (
                           m_updateIndexNowCommand =
                               new RelayCommand<Window>(UpdateAddressbookIndex,
                                                        o => CanUpdateAddressbookIndex)
                       );
            }
        }

        #endregion

        #endregion

        #region methods

        private void CheckOutlookInstallation()
        {
            try
            {
                // Outlook counts as installed when a program path can be resolved for its COM
                // ProgID. A null or empty path gives false. When the lookup throws,
                // IsOutlookInstalled keeps its previous value and an error message is sent.
                string outlookPath = COMObjectInfo.GetEXEPathFromProgID("Outlook.Application");
                IsOutlookInstalled = !string.IsNullOrEmpty(outlookPath);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        #region VDirAdminConfig for client

        /// <summary>
        /// Runs the delegate against the admin config of the first configuration entry whose
        /// provider is VDirClient. When there is no such entry, or the first one lacks a
        /// VDClientConfig or VDirAdminConfig, the delegate never runs, and callers that capture
        /// results keep their initial values. Exceptions thrown inside the delegate are logged and
        /// sent as error messages here, so they never reach the caller's own catch block.
        /// </summary>
        private void UseVDirAdminConfig(Action<IVDClientProcessConfig> a_useVDirAdminConfig)
        {
            try
            {
                XPComponentContacts contactsComponent =
                    XPConfigModel.Instance.GetComponent<XPComponentContacts>();

                if (contactsComponent is null)
                    return;

                foreach (var configSet in contactsComponent.ConfigurationState)
                {
                    // ConfigurationState yields tuples whose second item is the provider
                    // configuration; entries for other providers are skipped.
                    if (configSet.Item2.Provider != VDCProvider.VDirClient)
                        continue;

                    VDClientConfig vdClientConfig = configSet.Item2 as VDClientConfig;
                    if (vdClientConfig is null)
                    {
                        XPConfigLog.Main.ERROR("VDCProvider.VDirClient - Configuration is missing");
                        return;
                    }

                    if (vdClientConfig.VDirAdminConfig is null)
                    {
                        XPConfigLog.Main.ERROR(
                            "VDCProvider.VDirClient - VDirAdminConfig is missing");
                        return;
                    }

                    a_useVDirAdminConfig.Invoke(vdClientConfig.VDirAdminConfig);
                    // Only the first VDirClient entry is used, even if more follow.
                    return;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        #endregion

        #region general Methods

        /// <summary>
        /// Rebuilds the address book list from the adapters of the first VDir. A new collection of
        /// new item objects is created each time, so callers that need to keep a selection look it
        /// up again by Guid afterwards.
        /// </summary>
        private void LoadAddressbooks()
        {
            try
            {
                if (XPConfigModel.Instance is null)
                    return;

                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_localAddressbookCollection =
                                       new ATObservableCollection<LocalAddressbook>(true);

                                   m_vdirId = config.GetVDirGuids()[0];
                                   ATGuidCollection adapterGuidCollection =
                                       config.GetAdapterGuids(m_vdirId);

                                   // Initialize sets m_isInitialized only after this first load,
                                   // so the change handler is attached once, and later reloads
                                   // through LoadAddressbooksDelayed or AddNewMapiAdapter do not
                                   // attach it again.
                                   if (!m_isInitialized)
                                       config.OnAdapterChanged +=
                                           AdminConfig_OnAdapterChanged;

                                   foreach (var guid in adapterGuidCollection)
                                   {
                                       var adapter = config.GetAdapter(m_vdirId, guid);
                                       var stateInfo = config.GetAdapterStateInfo(m_vdirId, guid);

                                       // Both MAPI adapter types are wrapped as
                                       // LocalMapiAddressbook and added through the current
                                       // thread's dispatcher.
                                       if (adapter.GetAdapterType() == "CLTMAPICONTACTS")
                                       {
                                           Dispatcher.CurrentDispatcher.Invoke(new Action(
                                                                                   () => m_localAddressbookCollection.Add(
                                                                                       new LocalMapiAddressbook(adapter, stateInfo))));

                                       }
                                       else if (adapter.GetAdapterType() == "CLTMAPI")
                                       {
                                           Dispatcher.CurrentDispatcher.Invoke(new Action(
                                                                                   () => m_localAddressbookCollection.Add(
                                                                                       new LocalMapiAddressbook(adapter, stateInfo))));
                                       }
                                       else
                                       {
                                           m_localAddressbookCollection.Add(
                                               new LocalAddressbook("Item 1", adapter, stateInfo));
                                           m_localAddressbookCollection.Add(
                                               new LocalAddressbook("Item 2", adapter, stateInfo));
                                           m_localAddressbookCollection.Add(
                                               new LocalAddressbook("Item 3", adapter, stateInfo));
                                           m_localAddressbookCollection.Add(
                                               new LocalAddressbook("Item 4", adapter, stateInfo));
                                       }
                                   }

                                   // Sorts the items by their own comparison before they are
                                   // exposed, so the list opens in comparison order rather than in
                                   // adapter id order.
                                   Sort(m_localAddressbookCollection);

                                   // Assigned to the field directly instead of through the setter,
                                   // because the setter would skip the notification when the
                                   // reference is unchanged. The notification is raised explicitly
                                   // right after.
                                   m_localAddressbookReadonlyCollection =
                                       new ATReadOnlyObservableCollectionVM<LocalAddressbook>(
                                           m_localAddressbookCollection);
                                   RaisePropertyChanged(() => LocalAddressbookCollection);
                               });
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Applies an adapter state change to the matching list item. Each nullable field is copied
        /// only when it has a value, so a partial update leaves the item's other values as they
        /// were. Changes for adapters that are not in the list, or that arrive before the first
        /// load, are ignored.
        /// </summary>
        private void AdminConfig_OnAdapterChanged(object a_sender, AdapterStateInfo a_stateInfo)
        {
            try
            {
                if (m_localAddressbookReadonlyCollection is null)
                    return;

                LocalAddressbook addressbook =
                    LocalAddressbookCollection.FirstOrDefault(x => x.Guid == a_stateInfo.AdapterId);

                if (addressbook is null)
                    return;

                if (a_stateInfo.State.HasValue)
                {
                    addressbook.State = a_stateInfo.State.Value;

                    // Operability is checked only for adapters that are ready or running. Any
                    // other state resets the health to Ok.
                    if (a_stateInfo.State.Value == VDAdapterState.Initialized ||
                        a_stateInfo.State.Value == VDAdapterState.Active)
                    {
                        // The operability check needs the live adapter, so it is fetched again
                        // through the admin config and cast to IVDClientProcessAdapter. A failed
                        // cast or check is reported by UseVDirAdminConfig, and the health state is
                        // left unchanged.
                        UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                                           {
                                               m_vdirId = config.GetVDirGuids()[0];
                                               var adapter = (IVDClientProcessAdapter) config.GetAdapter(
                                                   m_vdirId, a_stateInfo.AdapterId);
                                               addressbook.HealthState = adapter.CheckOperability().Kind;
                                           });
                    }
                    else
                        addressbook.HealthState = VDHealthState.Ok;
                }

                if (a_stateInfo.IsIndexRunning.HasValue)
                    addressbook.IsIndexRunning = a_stateInfo.IsIndexRunning.Value;

                if (a_stateInfo.LastIndexUpdate.HasValue)
                    addressbook.LastIndexUpdated = a_stateInfo.LastIndexUpdate.Value.ToString();

                if (a_stateInfo.WasLastScanSuccessful.HasValue)
                    addressbook.LastIndexUpdateSuccessfull = a_stateInfo.WasLastScanSuccessful.Value;

                // Raised for the selection even when another item changed, so that bindings to the
                // selected item's details refresh.
                RaisePropertyChanged(() => SelectedLocalAddressbook);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Reorders the collection in place, one Move per position. Example: with [C, A, B] the
        /// sorted list is [A, B, C]; i=0 moves A from index 1 to 0, giving [A, C, B]; i=1 moves B
        /// from 2 to 1, giving [A, B, C]; i=2 moves C from 2 to 2.
        /// </summary>
        private void Sort<T>(ATObservableCollection<T> a_collection) where T : IComparable
        {
            var orderdCollection = a_collection.OrderBy(x => x).ToList();
            for (int i = 0; i < orderdCollection.Count(); i++)
                a_collection.Move(a_collection.IndexOf(orderdCollection[i]), i);
        }

        /// <summary>
        /// Disables the maintenance area, runs a two-second sleep through the current dispatcher at
        /// Background priority, reloads through the dispatcher, and enables the area again. The
        /// whole sequence blocks the caller.
        /// </summary>
        private void LoadAddressbooksDelayed()
        {
            AddressbookMaintenanceEnabled = false;
            Dispatcher.CurrentDispatcher.Invoke(() => Thread.Sleep(2000), DispatcherPriority.Background);
            Dispatcher.CurrentDispatcher.Invoke(LoadAddressbooks);
            AddressbookMaintenanceEnabled = true;
        }

        /// <summary>
        /// Pushes each item's in-memory priority to its adapter and saves only the adapters whose
        /// stored priority differs. A failure on one adapter is reported and the loop goes on with
        /// the next. The flag is cleared afterwards even when some saves failed or the delegate
        /// never ran.
        /// </summary>
        private void UpdateAddressbookPriorities()
        {
            try
            {
                if (!m_addressbookPriorityHasChanged)
                    return;

                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_vdirId = config.GetVDirGuids()[0];

                                   // The list order has already been turned into priorities by
                                   // MovePattern, so this loop only copies values and does not
                                   // depend on the order.
                                   foreach (var addressbook in LocalAddressbookCollection)
                                   {
                                       try
                                       {
                                           var guid = addressbook.Guid;
                                           IVDAdapterAdmin adapter = config.GetAdapter(
                                               m_vdirId, guid);

                                           IVDAdapterAdminConfig cfg = adapter.GetAdapterConfig();
                                           if (cfg.Priority != addressbook.Priority)
                                           {
                                               cfg.Priority = addressbook.Priority;
                                               config.SaveAdapter(m_vdirId, guid);
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           XPConfigLog.Main.ERROR(ex);
                                           Messenger.Default.Send(
                                               new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                                               {
                                                   Source = MessengerToken.Configuration.ToString()
                                               },
                                               MessengerToken.ErrorMessage);
                                       }
                                   }
                               });
                m_addressbookPriorityHasChanged = false;
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Starts an index rebuild for the selected address book and begins polling its status. The
        /// button stays disabled until a poll sees the scan finish, and the in-progress text is
        /// shown until then.
        /// </summary>
        private void UpdateAddressbookIndex(Window a_window)
        {
            if (XPConfigModel.Instance is null)
                return;

            try
            {
                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   CanUpdateAddressbookIndex = false;
                                   LastAddressbookUpdate =
                                       Resource
                                           .
                                           ConfigurationAdressbooks_GeneralSettingsUpdateInProgess;
                                   m_vdirId = config.GetVDirGuids()[0];
                                   var guid =
                                       SelectedLocalAddressbook.Guid;
                                   config.UpdateAdapterIndex(m_vdirId, guid);

                                   // Only one poll chain runs at a time. The timer fires once
                                   // after three seconds (its period is disabled), and
                                   // PollAdapterUpdateInfo re-arms it after each run, so callbacks
                                   // never overlap.
                                   if (m_pollUpdateStatusTimer is null)
                                   {
                                       m_stopPollUpdateStatusTimer = false;
                                       m_pollUpdateStatusTimer = new Timer(PollAdapterUpdateInfo, null, m_intervall,
                                                                           m_intervallDisabled);
                                   }
                               });
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It checks the selected adapter's index info, and
        /// when the CURRENT_SCAN_DATE entry reads "0" it stops polling and shows the LAST_SCAN_DATE
        /// entry as the last update text. Errors are only traced, so polling simply continues.
        /// </summary>
        private void PollAdapterUpdateInfo(object a_state)
        {
            try
            {
                var client = XPConfigModel.Instance;
                // While the client process is not in Running_EnableBackgroundTasks, the check is
                // skipped but the finally block still re-arms the timer, so polling resumes once
                // that state is reached.
                if (client is null || client.ClientProcessState != XPClientProcessState.Running_EnableBackgroundTasks)
                    return;

                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_vdirId = config.GetVDirGuids()[0];
                                   var guid = SelectedLocalAddressbook.Guid;
                                   VDIndexInfo indexinfo = config.GetAdapter(m_vdirId, guid).GetIndexInfo();

                                   if (indexinfo.GetInfo("CURRENT_SCAN_DATE").Equals("0"))
                                   {
                                       StopPollAdapterUpdateInfoTimer();
                                       LastAddressbookUpdate = indexinfo.GetInfo("LAST_SCAN_DATE");
                                   }
                               });
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.TRACE(ex);
            }
            finally
            {
                // The field is copied first because StopPollAdapterUpdateInfoTimer may null or
                // dispose it at the same time. A disposal that happens between the check and
                // Change surfaces as an ObjectDisposedException, which is ignored.
                var timer = m_pollUpdateStatusTimer;
                if (XPConfigModel.Instance is not null && !m_stopPollUpdateStatusTimer && timer is not null)
                {
                    try
                    {
                        timer.Change(m_intervall, m_intervallDisabled);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Ends the poll chain. The stop flag is set before the timer is disarmed and disposed, so
        /// a callback already running sees the flag and does not re-arm it. The index button is
        /// re-enabled only when a timer existed.
        /// </summary>
        private void StopPollAdapterUpdateInfoTimer()
        {
            try
            {
                if (m_pollUpdateStatusTimer is not null)
                {
                    m_stopPollUpdateStatusTimer = true;
                    m_pollUpdateStatusTimer.Change(m_intervallDisabled, m_intervallDisabled);
                    m_pollUpdateStatusTimer.Dispose();
                    m_pollUpdateStatusTimer = null;
                    CanUpdateAddressbookIndex = true;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.TRACE(ex);
            }
        }

        /// <summary>
        /// Opens the add dialog. It first applies the limit on the number of address books, then
        /// saves pending priorities in the background, then either asks for an Outlook profile
        /// (when there is more than one) or goes straight to folder selection. Nothing is shown
        /// when no MAPI profile list can be obtained.
        /// </summary>
        private void CreateNewLocalAddressbook(Window a_window)
        {
            try
            {
                // The profile list comes from the config that GetAdapterConfig obtains through
                // CreateAdapter. When GetAdapterConfig yields null, the null-conditional call
                // leaves mapiProfiles null.
                var mapiProfiles = GetAdapterConfig()?.GetProfileList();

                //Maximum local addressbooks reached
                int maxCount = 10;
                // A missing MaxClientAddressbooks setting reads as -1, which means the template
                // sets no client limit, and the fixed maximum of 10 applies.
                int maxClientCount =
                    XPConfigModel.Instance.GetComponent<XPComponentConfiguration>().ClientTemplate
                                 .Get<int>("MaxClientAddressbooks", -1);

                // No limitation on client level
                if (maxClientCount == -1)
                {
                    if (m_localAddressbookReadonlyCollection is not null && m_localAddressbookReadonlyCollection.Count >= maxCount)
                    {
                        MessageBox.Show(
                            a_window,
                            Resource.ConfigurationAdressbooks_MaximumAddressbooksReached,
                            Resource.ConfigurationAdressbooks_MaximumAddressbooksReachedCaption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                        return;
                    }
                }

                // Values from 0 to 30 are used as the limit. Example: with the setting at 5 and
                // five books listed, the message box appears and nothing opens. A setting of 50,
                // or any negative value other than -1, matches neither branch, so no count check
                // is made.
                if (maxClientCount <= 30 && maxClientCount >= 0)
                {
                    if (m_localAddressbookReadonlyCollection is not null && m_localAddressbookReadonlyCollection.Count >= maxClientCount)
                    {
                        MessageBox.Show(
                            a_window,
                            Resource.ConfigurationAdressbooks_MaximumAddressbooksReached,
                            Resource.ConfigurationAdressbooks_MaximumAddressbooksReachedCaption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                        return;
                    }
                }

                // Pending reorder priorities are written on a background task while the dialog
                // opens, so the new adapter's lowest priority is computed from list values that
                // are already current.
                Task.Factory.StartNew(UpdateAddressbookPriorities);

                m_dialog = new ConfigurationAdressbookMaintenance
                               {
                                   DataContext = this,
                                   Owner = a_window
                               };

                if (mapiProfiles is not null)
                {
                    Profiles = mapiProfiles.ProfileList;

                    // The default profile is preselected when one is flagged, so the profile step
                    // opens with a choice already made.
                    MAPIProfile defaultProfile = Profiles.FirstOrDefault(a_x => a_x.DefaultProfile);
                    if (defaultProfile is not null)
                        SelectedProfile = defaultProfile;

                    if (mapiProfiles.ProfileList.Count > 1)
                    {
                        MaintenanceStep =
                            LocalAddressbookConfigurationOption.MapiAddressbookSelectProfile;
                        AdressbookMaintenanceTitle =
                            Resource.ConfigurationAdressbooks_MaintenanceHeaderSelectProfile;
                        m_dialog.ShowDialog();
                        // ShowDialog blocks until the dialog closes; the error text is cleared so
                        // it does not show up the next time the dialog opens.
                        ResetErrorMessage();
                    }
                    else
                        ShowSelectFolderControl();
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
            finally
            {
                // Resets the wait cursor that ShowSelectFolderControl may have set, including on
                // early returns and on errors.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Opens the dialog on the edit step with values loaded from the selection. After the
        /// dialog closes, it stops any index polling, reloads the list after the delay and selects
        /// the same address book again by Guid, because the reload creates new item objects.
        /// </summary>
        private void EditLocalAddressbook(Window a_window)
        {
            try
            {
                Task.Factory.StartNew(UpdateAddressbookPriorities);

                MaintenanceStep = LocalAddressbookConfigurationOption.MapiAddressbookSettingsEditExisting;
                PrepareGeneralAddressbookSettings();

                var dialog = new ConfigurationAdressbookMaintenance
                                 {
                                     DataContext = this,
                                     Owner = a_window
                                 };
                dialog.ShowDialog();

                ResetErrorMessage();

                StopPollAdapterUpdateInfoTimer();
                ATGuid addressBookId =
                    SelectedLocalAddressbook.Guid;
                LoadAddressbooksDelayed();
                // First throws when the edited address book is gone after the reload; the catch
                // below reports it as an error message.
                SelectedLocalAddressbook = m_localAddressbookReadonlyCollection.First(x => x.Guid == addressBookId);

            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        private void DeleteLocalAddressbook(Window a_window)
        {
            // The user is asked to confirm first; the later checks run only after a Yes.
            if (DoesUserDeclineDelete(a_window))
                return;

            if (XPConfigModel.Instance is null)
                return;

            Task.Factory.StartNew(UpdateAddressbookPriorities);

            try
            {
                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_vdirId = config.GetVDirGuids()[0];
                                   ATGuid guid =
                                       SelectedLocalAddressbook.Guid;
                                   config.RemoveAdapter(m_vdirId, guid);
                               });
                // The list is reloaded after the delay whether or not the removal succeeded,
                // because UseVDirAdminConfig reports failures itself and does not throw.
                LoadAddressbooksDelayed();
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns true for every result other than Yes, so closing the box counts as a refusal.
        /// </summary>
        private bool DoesUserDeclineDelete(Window a_window)
        {
            return MessageBox.Show(
                a_window,
                string.Format(Resource.ConfigurationAdressbooks_DeleteAddressbookQuestion, SelectedLocalAddressbook.DisplayName),
                Resource.ConfigurationAdressbooks_DeleteAddressbookQuestionCaption,
                MessageBoxButton.YesNo) != MessageBoxResult.Yes;
        }

        /// <summary>
        /// Moves the given item one place up. The command passes the item as its parameter, and a
        /// null parameter does nothing.
        /// </summary>
        private void MoveUpLocalAddressbook(LocalAddressbook a_localAddressbook)
        {
            try
            {
                if (a_localAddressbook is not null)
                    MovePattern(a_localAddressbook, -1, true);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Moves the given item one place down. As with moving up, a null parameter does nothing.
        /// </summary>
        private void MoveDownLocalAddressbook(LocalAddressbook a_localAddressbook)
        {
            try
            {
                if (a_localAddressbook is not null)
                    MovePattern(a_localAddressbook, 1, true);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Next button. From the profile step it applies the selected profile and moves to folder
        /// selection; from the folder step it moves to general settings. On any other step it does
        /// nothing.
        /// </summary>
        private void ContinueMaintenance(Window a_window)
        {
            if (MaintenanceStep == LocalAddressbookConfigurationOption.MapiAddressbookSelectProfile)
            {
                var cfg = GetAdapterConfig();
                cfg?.SetProfile(SelectedProfile.ProfileName);

                ShowSelectFolderControl();
            }
            else if (MaintenanceStep ==
                     LocalAddressbookConfigurationOption.MapiAddressbookSelectFolder)
            {
                ShowAddressbookGeneralSettings();
            }
        }

        /// <summary>
        /// Switches to the folder step. The shared dialog is opened only when it is not visible
        /// yet, so the same method serves both the first opening with a single profile and the step
        /// change inside an open dialog.
        /// </summary>
        private void ShowSelectFolderControl()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                MaintenanceStep = LocalAddressbookConfigurationOption.MapiAddressbookSelectFolder;
                AdressbookMaintenanceTitle =
                    Resource.ConfigurationAdressbooks_MaintenanceHeaderSelectFolder;

                // When the dialog is opened here, ShowDialog blocks until the user closes it, and
                // the error text is cleared afterwards.
                if (!m_dialog.IsVisible)
                {
                    m_dialog.ShowDialog();
                    ResetErrorMessage();
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Leaves the folder step only when no listed address book already uses the selected folder
        /// id. Otherwise it shows an error and stays on the folder step.
        /// </summary>
        private void ShowAddressbookGeneralSettings()
        {
            try
            {
                if (IsAdapterAlreadyBound(SelectedFolder.FolderID))
                {
                    ErrorMessage = Resource.ConfigurationAdressbooks_FolderAlreadyMapped;
                    return;
                }

                ResetErrorMessage();
                AdressbookMaintenanceTitle =
                    Resource.ConfigurationAdressbooks_GeneralSettingsEditAddressbook;
                MaintenanceStep =
                    LocalAddressbookConfigurationOption.MapiAddressbookSettingsAddNew;
                // Runs after MaintenanceStep is set to AddNew, because
                // PrepareGeneralAddressbookSettings decides what to fill in by the step value.
                PrepareGeneralAddressbookSettings();
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Back button. The two checks are sequential ifs: from the folder step the first one moves
        /// to the profile step, and then the second no longer matches; from the AddNew step only
        /// the second one matches and moves back to the folder step. The edit step has no earlier
        /// step, so nothing changes there.
        /// </summary>
        private void ReturnConfigurationStep(Window a_window)
        {
            try
            {
                if (MaintenanceStep == LocalAddressbookConfigurationOption.MapiAddressbookSelectFolder)
                {
                    ResetErrorMessage();
                    AdressbookMaintenanceTitle =
                        Resource.ConfigurationAdressbooks_MaintenanceHeaderSelectProfile;
                    MaintenanceStep =
                        LocalAddressbookConfigurationOption.MapiAddressbookSelectProfile;
                }

                if (MaintenanceStep ==
                    LocalAddressbookConfigurationOption.MapiAddressbookSettingsAddNew)
                {
                    ResetErrorMessage();
                    AdressbookMaintenanceTitle =
                        Resource.ConfigurationAdressbooks_MaintenanceHeaderSelectFolder;
                    MaintenanceStep =
                        LocalAddressbookConfigurationOption.MapiAddressbookSelectFolder;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Fills the general settings page. For a new address book it takes defaults from the
        /// selected folder and profile; for an existing one it loads the selected item's values and
        /// its stored profile name.
        /// </summary>
        private void PrepareGeneralAddressbookSettings()
        {
            try
            {
                if (MaintenanceStep ==
                    LocalAddressbookConfigurationOption.MapiAddressbookSettingsAddNew)
                {
                    AddressbookProfileName = string.Empty;
                    AdressbookMaintenanceTitle =
                        Resource.ConfigurationAdressbooks_GeneralSettingsAddNewAddressbook;

                    // New address books start with a manual update interval and are named after
                    // the folder's friendly name, which the user can change before saving.
                    SelectedUpdateInterval = VDClientUpdateInterval.Manually;
                    AddressbookCustomName = SelectedFolder.FriendlyName;
                    FolderOriginName = SelectedFolder.FriendlyName;
                    AddressbookProfileName = SelectedProfile.DisplayName;
                }

                if (MaintenanceStep ==
                    LocalAddressbookConfigurationOption.MapiAddressbookSettingsEditExisting)
                {
                    AdressbookMaintenanceTitle =
                        Resource.ConfigurationAdressbooks_GeneralSettingsEditAddressbook;
                    // The index button is enabled only in edit mode, since an index can be rebuilt
                    // only for an adapter that already exists.
                    CanUpdateAddressbookIndex = true;

                    AddressbookCustomName = SelectedLocalAddressbook.DisplayName;
                    FolderOriginName = SelectedLocalAddressbook.Name;
                    SelectedUpdateInterval = SelectedLocalAddressbook.UpdateInterval;
                    LastAddressbookUpdate = SelectedLocalAddressbook.LastIndexUpdated;
                    IsAddressbookActive = SelectedLocalAddressbook.State is VDAdapterState.Active;
                    AddressbookProfileName = GetAdapterProfile();

                    // The success flag is set only when the item has a value, so without one the
                    // previous flag stays on screen.
                    if (SelectedLocalAddressbook.LastIndexUpdateSuccessfull.HasValue)
                        LastAddressbookUpdateSuccessfull =
                            SelectedLocalAddressbook.LastIndexUpdateSuccessfull.Value;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Reads the stored profile name of the selected adapter. It returns an empty string when
        /// the adapter config is not an IVDAdapterAdminConfigCLTMAPI or when UseVDirAdminConfig did
        /// not run the delegate.
        /// </summary>
        private string GetAdapterProfile()
        {
            string profile = string.Empty;

            try
            {
                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_vdirId = config.GetVDirGuids()[0];
                                   var guid = SelectedLocalAddressbook.Guid;
                                   var adapterConfig =
                                       config.GetAdapter(m_vdirId, guid).GetAdapterConfig()
                                             as IVDAdapterAdminConfigCLTMAPI;
                                   if (adapterConfig is null)
                                       return;

                                   profile = adapterConfig.ProfileName;
                               });
            }
            catch (Exception ex)
            {
               Console.WriteLine(ex);
               throw;
            }

            return profile;
        }

        /// <summary>
        /// Writes the edit dialog's values to the selected adapter on a background task. The name
        /// and schedule are saved only when one of them differs from the stored values, and the
        /// activation state is applied afterwards.
        /// </summary>
        private void UpdateMapiAdapter()
        {
            if (XPConfigModel.Instance is null)
                return;

            try
            {
                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                                   {
                                       m_vdirId = config.GetVDirGuids()[0];
                                       ATGuid guid =
                                           SelectedLocalAddressbook.Guid;
                                       IVDAdapterAdmin adapter = config.GetAdapter(m_vdirId, guid);

                                       IVDAdapterAdminConfig generalAdapterConfig = adapter.GetAdapterConfig();
                                       var mapiAdapterConfig =
                                           generalAdapterConfig as
                                               IVDAdapterAdminConfigCLTMAPI;
                                       if (mapiAdapterConfig is null)
                                           return;

                                       // Example: when only the interval changed from the stored
                                       // one, the display name is written with its current value
                                       // and the schedule gets the new interval, followed by one
                                       // SaveAdapter call.
                                       if (!generalAdapterConfig.DisplayName.Equals(AddressbookCustomName) ||
                                           VDIndexScheduleClientProcessInterpreter.GetClientInterval(mapiAdapterConfig.IndexSchedule) !=
                                           SelectedUpdateInterval)
                                       {
                                           generalAdapterConfig.DisplayName = AddressbookCustomName;
                                           // The schedule is copied into a local, changed through
                                           // the ref parameter and assigned back, so the config
                                           // receives the updated value.
                                           VDIndexSchedule indexSchedule =
                                               mapiAdapterConfig.IndexSchedule;
                                           VDIndexScheduleClientProcessInterpreter.SetServerInterval(
                                               SelectedUpdateInterval, ref indexSchedule);
                                           mapiAdapterConfig.IndexSchedule = indexSchedule;

                                           mapiAdapterConfig.FolderId = mapiAdapterConfig.FolderId;
                                           mapiAdapterConfig.StoreId = mapiAdapterConfig.StoreId;

                                           config.SaveAdapter(m_vdirId, guid);
                                       }

                                       // Activation is requested only when the adapter is not
                                       // active yet, while deactivation is requested whenever the
                                       // switch is off.
                                       if (IsAddressbookActive)
                                       {
                                           if (adapter.State != VDAdapterState.Active)
                                               config.ActivateAdapter(m_vdirId, guid);
                                       }
                                       else
                                       {
                                           config.DeactivateAdapter(m_vdirId, guid);
                                       }
                                   });
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Finish button. It validates the settings page and leaves the dialog open with an error
        /// text when validation fails. A new address book is created synchronously before the
        /// window closes; an edit is saved on a background task after the window closes.
        /// </summary>
        private void SaveAddressbook(Window a_window)
        {
            try
            {
                switch (MaintenanceStep)
                {
                    case LocalAddressbookConfigurationOption.MapiAddressbookSettingsAddNew:
                    {
                        // Only spaces are trimmed, so a name made only of spaces is rejected,
                        // while other whitespace passes.
                        if (string.IsNullOrEmpty(AddressbookCustomName.Trim(' ')))
                        {
                            ErrorMessage = Resource.ConfigurationAdressbooks_ErrorNoAddressbookName;
                            return;
                        }

                        if (string.IsNullOrEmpty(SelectedFolder.FolderID) ||
                            string.IsNullOrEmpty(SelectedFolder.StoreID))
                        {
                            ErrorMessage = Resource.ConfigurationAdressbooks_ErrorNoFolderSelected;
                            return;
                        }

                        // The empty Guid matches no existing adapter, so any listed address book
                        // with the same name, compared without regard to case, blocks the new one.
                        if (IsAdapterNameAlreadyUsed(
                                AddressbookCustomName, ATGuid.EmptyGuid()))
                        {
                            ErrorMessage =
                                Resource
                                    .
                                    ConfigurationAdressbooks_AdressbookNameAlreadyExists;
                            return;
                        }

                        AddNewMapiAdapter();
                        a_window.Close();
                        break;
                    }
                    case LocalAddressbookConfigurationOption.MapiAddressbookSettingsEditExisting:
                    {
                        if (string.IsNullOrEmpty(AddressbookCustomName.Trim(' ')))
                        {
                            ErrorMessage = Resource.ConfigurationAdressbooks_ErrorNoAddressbookName;
                            return;
                        }

                        // Passing the selection's own Guid lets an address book keep its current
                        // name while still blocking names used by the others.
                        if (IsAdapterNameAlreadyUsed(
                                AddressbookCustomName, SelectedLocalAddressbook.Guid))
                        {
                            ErrorMessage =
                                Resource
                                    .
                                    ConfigurationAdressbooks_AdressbookNameAlreadyExists;
                            return;
                        }

                        Task.Factory.StartNew(UpdateMapiAdapter);
                        a_window.Close();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Creates a CLTMAPICONTACTS adapter on the first VDir with the dialog's name, folder,
        /// profile and interval, places it after the others by priority, saves it, reloads the list
        /// at once and selects the new item by its id.
        /// </summary>
        private void AddNewMapiAdapter()
        {
            if (XPConfigModel.Instance is null)
                return;

            try
            {
                var contactsComponent =
                    XPConfigModel.Instance.GetComponent<XPComponentContacts>();

                if (contactsComponent is null)
                    return;

                ATGuid adapterId = ATGuid.EmptyGuid();

                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_vdirId = config.GetVDirGuids()[0];

                                   adapterId = config.CreateAdapter(
                                       m_vdirId,
                                       "CLTMAPICONTACTS");

                                   IVDAdapterAdminConfig adapterConfig = config.GetAdapter(
                                       m_vdirId, adapterId).GetAdapterConfig();

                                   adapterConfig.DisplayName = AddressbookCustomName;
                                   // The priority is computed from the current list before the new
                                   // item exists, which places the new adapter after every
                                   // existing one in the priority order.
                                   adapterConfig.Priority = GetLowestPriorityFromExistingAdapters();

                                   var mapiAdapterConfig =
                                       adapterConfig as IVDAdapterAdminConfigCLTMAPI;
                                   if (mapiAdapterConfig is null)
                                       return;

                                   mapiAdapterConfig.FolderName = SelectedFolder.FriendlyName;
                                   mapiAdapterConfig.StoreId = SelectedFolder.StoreID;
                                   mapiAdapterConfig.FolderId = SelectedFolder.FolderID;
                                   mapiAdapterConfig.ProfileName = SelectedProfile.ProfileName;
                                   VDIndexSchedule indexSchedule =
                                       mapiAdapterConfig.IndexSchedule;
                                   VDIndexScheduleClientProcessInterpreter.SetServerInterval(
                                       SelectedUpdateInterval, ref indexSchedule);
                                   mapiAdapterConfig.IndexSchedule = indexSchedule;

                                   config.SaveAdapter(m_vdirId, adapterId);
                               });

                LoadAddressbooks();
                // When the delegate did not run, adapterId stays empty, First throws, and the
                // error is reported by the catch below.
                SelectedLocalAddressbook =
                    m_localAddressbookReadonlyCollection.First(x => x.Guid == adapterId);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Moves an item and renumbers all priorities from the new order. With a relative index,
        /// the offset is added to the current position and the result is clamped. Example: with
        /// three items, moving index 2 by +1 gives 3, which is clamped to 2, so the item stays
        /// last.
        /// </summary>
        private void MovePattern(LocalAddressbook a_addressbook, int a_newIndex, bool a_relativeIndex = false)
        {
            if (a_addressbook is null)
                throw new ArgumentNullException(nameof(a_addressbook));

            // Both flags are set before the move, so the next Configuration message, or the next
            // dialog opening, writes the new priorities back.
            m_isDirty = true;
            m_addressbookPriorityHasChanged = true;
            if (a_relativeIndex)
            {
                a_newIndex = m_localAddressbookCollection.IndexOf(a_addressbook) + a_newIndex;
                if (a_newIndex < 0)
                    a_newIndex = 0;
                else if (a_newIndex >= m_localAddressbookReadonlyCollection.Count)
                    a_newIndex = m_localAddressbookReadonlyCollection.Count - 1;
            }

            m_localAddressbookCollection.Move(a_addressbook, a_newIndex);

            CanMoveUpLocalAddressbook = LocalAddressbookCollection is not null &&
                                        !Equals(m_selectedLocalAddressbook, LocalAddressbookCollection.FirstOrDefault());
            CanMoveDownLocalAddressbook = LocalAddressbookCollection is not null &&
                                          !Equals(m_selectedLocalAddressbook, LocalAddressbookCollection.LastOrDefault());

            // Priorities fall by ten per position from the top. Example: four items get 900, 890,
            // 880 and 870; the j == 0 branch gives the same 900 as the general formula.
            for (int i = m_localAddressbookCollection.Count, j = 0; j < i; j++)
            {
                if (j == 0)
                    m_localAddressbookCollection[j].Priority = 900;
                else
                    m_localAddressbookCollection[j].Priority = 900 - (j * 10);
            }
        }

        /// <summary>
        /// Returns one less than the smallest priority at or below 300, or 300 when every priority
        /// is higher. Example: 900, 250 and 100 give 99, since 900 is skipped, 250 sets 249 and 100
        /// sets 99. On an exception, the value reached so far is returned.
        /// </summary>
        private int GetLowestPriorityFromExistingAdapters()
        {
            int prio = 300;
            try
            {
                foreach (var localAddressbook in LocalAddressbookCollection)
                {
                    if (localAddressbook.Priority <= prio)
                        prio = localAddressbook.Priority - 1;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }

            return prio;
        }

        /// <summary>
        /// Compares names without regard to case through ToLower and ignores the item whose Guid is
        /// passed in. Any exception is reported and treated as "not used".
        /// </summary>
        private bool IsAdapterNameAlreadyUsed(string a_adapterName, ATGuid a_adpaterGuid)
        {
            try
            {
                foreach (var localAddressbook in LocalAddressbookCollection)
                {
                    if (localAddressbook.DisplayName.ToLower().Equals(a_adapterName.ToLower()))
                        if (localAddressbook.Guid != a_adpaterGuid)
                            return true;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }

            return false;
        }

        /// <summary>
        /// Compares folder ids exactly. Any exception is reported and treated as "not bound".
        /// </summary>
        private bool IsAdapterAlreadyBound(string a_folderId)
        {
            try
            {
                foreach (var localAddressbook in LocalAddressbookCollection)
                {
                    if (localAddressbook.FolderID.Equals(a_folderId))
                        return true;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }

            return false;
        }

        #endregion

        #region ViewModelBase

        /// <summary>
        /// Runs once: it loads the prioritization flag from the client template, checks for Outlook
        /// and loads the address books only when Outlook is present. The flag is set only after
        /// success, so a failed call runs again next time; with no model instance it still
        /// completes and later calls do nothing.
        /// </summary>
        public void Initialize()
        {
            if (m_isInitialized)
                return;
            try
            {
                XPComponentConfiguration configurationComponent =
                    XPConfigModel.Instance?.GetComponent<XPComponentConfiguration>();
                if (configurationComponent is not null)
                {
                    var tpl = configurationComponent.ClientTemplate;
                    if (tpl is not null)
                    {
                        // This goes through the property setter, so a template value of true also
                        // sets m_isDirty.
                        IsPrioritizeLocalAddressbooksHigherThanVDir =
                            tpl.AddressbooksPrioritizeLocalAddressbooksHigherThanVDir;
                    }

                    CheckOutlookInstallation();
                    if (IsOutlookInstalled)
                    {
                        LoadAddressbooks();
                        AddressbookMaintenanceEnabled = true;
                    }
                }

                XPConfigLog.Main.TRACE("CtrlAdressbooksViewModel initialized");

                m_isInitialized = true;
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(Resource.Configuration_NoServerConnection)
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }
        }

        public void ResetErrorMessage()
        {
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Returns an adapter admin configuration to set up all the needed
        /// parameters.
        /// </summary>
        /// <returns></returns>
        public IVDAdapterAdminConfigCLTMAPI GetAdapterConfig()
        {
            // Obtains a MAPI adapter config through CreateAdapter on the first VDir and applies
            // the selected profile when there is one. It returns null when the config is not
            // IVDAdapterAdminConfigCLTMAPI or when the delegate did not run.
            IVDAdapterAdminConfigCLTMAPI cfg = null;

            try
            {
                UseVDirAdminConfig(delegate(IVDClientProcessConfig config)
                               {
                                   m_vdirId = config.GetVDirGuids()[0];
                                   ATGuid adapterId =
                                       config.CreateAdapter(m_vdirId,
                                                            "CLTMAPICONTACTS");

                                   IVDAdapterAdminConfigCLTMAPI adapterConfig =
                                       config.GetAdapter(
                                           m_vdirId, adapterId).GetAdapterConfig()
                                           as IVDAdapterAdminConfigCLTMAPI;
                                   if (adapterConfig is null)
                                       return;

                                   if (SelectedProfile is not null && adapterConfig is not null)
                                   {
                                       adapterConfig.SetProfile(SelectedProfile.ProfileName);
                                   }
                                   cfg = adapterConfig;
                               });
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage(XPConfigLog.Main))
                    {
                        Source = MessengerToken.Configuration.ToString()
                    },
                    MessengerToken.ErrorMessage);
            }

            return cfg;
        }

        /// <summary>
        /// Stops the message subscription, the adapter change handler and the poll timer before the
        /// base cleanup. A failure while detaching the handler is only traced, so the timer is
        /// still stopped.
        /// </summary>
        public override void Cleanup()
        {
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            try
            {
                UseVDirAdminConfig(config => config.OnAdapterChanged -= AdminConfig_OnAdapterChanged);    
            }
            catch (Exception ex) 
            { 
                XPConfigLog.Main?.TRACE(ex);
            }

            // Disposes any pending poll timer, so that no callback runs against a view model that
            // has been cleaned up.
            StopPollAdapterUpdateInfoTimer();
            m_dialog = null;
            base.Cleanup();

            XPConfigLog.Main?.TRACE("CtrlAdressbooksViewModel cleaned up");
        }

        #endregion

        #endregion
    }
}
