/*
 * Backs the general settings page of the configuration dialog. Initialize reads the configuration
 * component, the registry and the current keyboard input language into bindable properties, and
 * only edits made after that mark the view model dirty. Saving is driven by a bool sent on the
 * Configuration messenger token: when it is true and something changed, the handler writes the
 * language, client template, client data and roaming settings back through snapshots and commits
 * each one. It then answers by sending itself on the same token. The contact photo is kept current
 * by a messenger token and by a property observer on the contacts component, whose callbacks are
 * posted to the dispatcher captured in the constructor. Cleanup removes every one of these
 * subscriptions.
 */
#region Using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;
using CALBEREL.Common;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Unity;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
#endregion

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// ViewModel for general page in configuration
    /// </summary>
    internal sealed class CtrlGeneralViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Set by SetIsDirty only after Initialize has finished, so the values Initialize loads
        /// never count as user changes. It is cleared again only after every commit of a save has
        /// succeeded.
        /// </summary>
        private bool m_isDirty;
        /// <summary>
        /// Becomes true only at the end of a successful Initialize. If Initialize throws, it stays
        /// false, so a later call runs the whole load again and setter calls meanwhile still don't
        /// mark the page dirty.
        /// </summary>
        private bool m_isInitialized;

        /// <summary>
        /// Watches the contacts component once Initialize adds it as a source; the handler
        /// registered in the constructor refreshes ImageSource when its Self property changes.
        /// Disposed in Cleanup.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create();
        /// <summary>
        /// Backing fields for the lazily created commands below; each is built on first read and
        /// the same instance is returned afterwards.
        /// </summary>
        private ICommand m_openPictureSnapshotterCommand;
        private ICommand m_openPasswordMaintenanceWindowCommand;
        private ICommand m_copyConferenceInformationToClipboardCommand;

        private int m_clientVersion;
        private Languages m_language;
        private bool m_datevAutomaticSubmitionEnabled;
        private bool m_datevAutomaticSubmitionEnabledVisible;
        /// <summary>
        /// Turned on by the Language setter only after initialization, so loading the stored
        /// language never shows the restart notice.
        /// </summary>
        private bool m_isApplicationRestartMessageVisible;
        private bool m_isClientFeatureEnabled;
        private bool m_isConversationsPopOut;
        private bool m_hideClientOnStartup;
        private bool m_isCommanderAutoStart;
        private bool m_isCommanderAutoStartEnabled;
        private bool m_isCommanderAutoStartAndQuitWithGroupwareClient;
        private bool m_canCommanderReplaceOsPhoneDialer;
        private ImageSource m_imageSource;
        private bool m_allowXPhoneLogin;
        private bool m_supportedOutlookVersion;
        private bool m_dashboardAutoActivateInContactCard;
        private bool m_dashboardAutoActivateInConversations;
        private bool m_dashboardShowBeforePickup;
        private bool m_isDashboadFeatureEnabled;
        private bool m_isOutlookIntegrationInstalled = false;
        private bool m_spellcheckEnabled;
        private string m_imAddress;
        private bool m_teamDeskTelephoneBusyAutoBreak = false;
        private bool m_teamDeskTelephoneBusyAutoBreakVisible = false;
        private XmlLanguage m_currentInputLanguage;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CtrlGeneralViewModel" /> class.
        /// </summary>
        public CtrlGeneralViewModel()
        {
            // Any ImageSource sent with this token replaces the shown picture; a null message is
            // ignored and the current picture stays. Errors are logged and the exception, or its
            // inner exception when present, is sent back on the Configuration token.
            Messenger.Default.Register<ImageSource>(this, "GeneralViewModelImageSourceProperty",
                a_image =>
                {
                    try
                    {
                        if (a_image != null)
                        {
                            ImageSource = a_image;
                        }
                    }
                    catch (Exception e)
                    {
                        XPConfigLog.Main.ERROR(e);
                        Messenger.Default.Send(e.InnerException ?? e, MessengerToken.Configuration);
                    }
                });

            // Save request. A true value with pending changes writes everything back. A false
            // value, or true with nothing changed, goes straight to the acknowledgement at the end
            // of the try block.
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration,
                async a_o =>
                {
                    try
                    {
                        if (a_o && m_isDirty)
                        {
                            // Writing is only attempted while the client is OnlineAndRunning or
                            // LoggedIn. Any other state throws a connection exception, which the
                            // first catch below turns into the no-server-connection error and
                            // which leaves m_isDirty set.
                            if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning &&
                                XPConfigModel.Instance.State != XPClientState.LoggedIn)
                            {
                                XPConfigLog.Main.WARNING("Model state is {0} - throwing exception.", XPConfigModel.Instance.State);
                                throw ATConnectionException.ServerNotAvailable();
                            }
                            // The language is written on every dirty save, not only when it
                            // changed. German maps to "de", French to "fr", Italian to "it" and
                            // anything else to "en", so a stored "de-DE" read by Initialize is
                            // saved back as "de".
                            switch (Language)
                            {
                                case Languages.German:
                                    await SetLanguageAsync("de");
                                    break;
                                case Languages.French:
                                    await SetLanguageAsync("fr");
                                    break;
                                case Languages.Italian:
                                    await SetLanguageAsync("it");
                                    break;
                                default:
                                    await SetLanguageAsync("en");
                                    break;
                            }

                            // Each settings area is edited on a snapshot and committed on its own.
                            // A null component or store skips that area without failing the save,
                            // while an exception in one commit leaves the later areas unwritten.
                            var config = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                            var clientTemplate = config?.ClientTemplate.GetSnapshot();
                            if (clientTemplate != null)
                            {
                                // Only this page's template settings are copied into the snapshot
                                // before it is committed.
                                clientTemplate.ConversationsPopOut = IsConversationsPopOut;
                                clientTemplate.CommanderAutoStartAndQuitWithGroupwareClient = IsCommanderAutoStartAndQuitWithGroupwareClient;
                                clientTemplate.CommanderReplaceOSPhoneDialer = CanCommanderReplaceOsPhoneDialer;
                                clientTemplate.CommanderAutoStart = IsCommanderAutoStart;
                                clientTemplate.DashboardAutoActivateInContactCard = DashboardAutoActivateInContactCard;
                                clientTemplate.DashboardAutoActivateInConversations = DashboardAutoActivateInConversations;
                                clientTemplate.DashboardShowBeforePickup = DashboardShowBeforePickup;
                                await clientTemplate.CommitChangesAsync(false).ContinueWithThreadPool();
                            }

                            var clientData = config?.ClientData.GetSnapshot();
                            if (clientData != null)
                            {
                                clientData.DatevAutomaticSubmitionEnabled = DatevAutomaticSubmitionEnabled;
                                // The call-center flag is written only when Initialize made it
                                // visible, so a hidden value is left as stored.
                                if (IsTeamDeskTelephoneBusyAutoBreakVisible)
                                    clientData.CallCenterTelephoneBusyAutoBreak = TeamDeskTelephoneBusyAutoBreak;
                                await clientData.CommitChangesAsync(false).ContinueWithThreadPool();
                            }

                            // AppDataRoaming itself may be null, hence the extra null-conditional
                            // before taking the snapshot.
                            var appRoaming = config?.AppDataRoaming?.GetSnapshot();
                            if (appRoaming != null)
                            {
                                appRoaming.HideClientOnStartup = HideClientOnStartup;
                                appRoaming.SpellcheckEnabled = SpellcheckEnabled;
                                await appRoaming.CommitChangesAsync(false).ContinueWithThreadPool();
                            }

                            // Reached only when the language and every commit above finished
                            // without throwing; an exception skips this line, so the changes stay
                            // pending for the next save request.
                            m_isDirty = false;
                        }

                        // Acknowledges the request by sending this view model on the same token,
                        // whether or not anything was saved. Because the message type is not bool,
                        // it does not re-enter this handler, and both catch blocks skip it and
                        // send an error on the ErrorMessage token instead.
                        Messenger.Default.Send(this, MessengerToken.Configuration);
                    }
                    catch (ATConnectionException e)
                    {
                        XPConfigLog.Main.ERROR(e);
                        Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
                    }
                    catch (Exception e)
                    {
                        // Failures other than connection errors are reported with the detailed
                        // message text built from the exception; Source marks the Configuration
                        // page as the origin.
                        XPConfigLog.Main.ERROR(e);
                        Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
                    }
                });

            // The observer callback is posted back to the dispatcher of the thread that created
            // this view model, at ContextIdle priority, so ImageSource is always set on that
            // thread after pending higher-priority work.
            var dispatcher = Dispatcher.CurrentDispatcher;
            m_observer.RegisterHandler<XPComponentContacts>(
                XPComponentContacts.SelfProperty,
                (a_contacts, a_args) => dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    try
                    {
                        // Rebuilds the picture from the contact's raw bytes each time the Self
                        // property changes.
                        ImageSource = ByteArrayToImage(a_contacts.Self.Picture);
                    }
                    catch (Exception e)
                    {
                        XPConfigLog.Main.ERROR(e);
                        Messenger.Default.Send(e.InnerException ?? e, MessengerToken.Configuration);
                    }
                })));
        }
        #endregion


        #region Properties

        /// <summary>
        /// Read once in Initialize from the connection-state service; it also decides whether the
        /// call-center option is visible.
        /// </summary>
        public int ClientVersion
        {
            get => m_clientVersion;
            private set
            {
                if (m_clientVersion == value) return;
                m_clientVersion = value;
                RaisePropertyChanged(() => ClientVersion);
            }
        }

        /// <summary>
        /// A new value marks the page dirty and, after initialization, shows the restart notice;
        /// the save handler converts the enum back to a language code.
        /// </summary>
        public Languages Language
        {
            get => m_language;
            set
            {
                if (m_language == value) return;
                m_language = value;
                RaisePropertyChanged(() => Language);
                SetIsDirty();
                if (m_isInitialized) IsApplicationRestartMessageVisible = true;
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment raises PropertyChanged, even when the
        /// value does not change.
        /// </summary>
        public bool IsOutlookIntegrationInstalled
        {
            get => m_isOutlookIntegrationInstalled;

            private set
            {
                m_isOutlookIntegrationInstalled = value;
                RaisePropertyChanged(() => IsOutlookIntegrationInstalled);
            }
        }

        /// <summary>
        /// Also has no equality check; it is set to true by the Language setter and is never reset
        /// in this class.
        /// </summary>
        public bool IsApplicationRestartMessageVisible
        {
            get => m_isApplicationRestartMessageVisible;
            internal set
            {
                m_isApplicationRestartMessageVisible = value;
                RaisePropertyChanged(() => IsApplicationRestartMessageVisible);
            }
        }

        /// <summary>
        /// Set to true by Initialize only when the configuration has a Workplace; it is never set
        /// back to false here.
        /// </summary>
        public bool IsClientFeatureEnabled
        {
            get => m_isClientFeatureEnabled;
            internal set
            {
                if (m_isClientFeatureEnabled == value) return;
                m_isClientFeatureEnabled = value;
                RaisePropertyChanged(() => IsClientFeatureEnabled);
            }
        }

        public bool IsConversationsPopOut
        {
            get => m_isConversationsPopOut;
            set
            {
                if (m_isConversationsPopOut == value) return;
                m_isConversationsPopOut = value;
                RaisePropertyChanged(() => IsConversationsPopOut);
                SetIsDirty();
            }
        }

        public bool HideClientOnStartup
        {
            get => m_hideClientOnStartup;
            set
            {
                if (m_hideClientOnStartup == value) return;
                m_hideClientOnStartup = value;
                RaisePropertyChanged(() => HideClientOnStartup);
                SetIsDirty();
            }
        }

        public bool IsCommanderAutoStart
        {
            get => m_isCommanderAutoStart;
            set
            {
                if (m_isCommanderAutoStart == value) return;
                m_isCommanderAutoStart = value;
                RaisePropertyChanged(() => IsCommanderAutoStart);
                SetIsDirty();
            }
        }

        /// <summary>
        /// Not dirty-tracked: it only decides whether the auto-start option can be edited, and
        /// Initialize computes it from the registry.
        /// </summary>
        public bool IsCommanderAutoStartEnabled
        {
            get => m_isCommanderAutoStartEnabled;
            set
            {
                if (m_isCommanderAutoStartEnabled == value) return;
                m_isCommanderAutoStartEnabled = value;
                RaisePropertyChanged(() => IsCommanderAutoStartEnabled);
            }
        }

        public bool IsCommanderAutoStartAndQuitWithGroupwareClient
        {
            get => m_isCommanderAutoStartAndQuitWithGroupwareClient;
            set
            {
                if (m_isCommanderAutoStartAndQuitWithGroupwareClient == value) return;
                m_isCommanderAutoStartAndQuitWithGroupwareClient = value;
                RaisePropertyChanged(() => IsCommanderAutoStartAndQuitWithGroupwareClient);
                SetIsDirty();
            }
        }

        public bool CanCommanderReplaceOsPhoneDialer
        {
            get => m_canCommanderReplaceOsPhoneDialer;
            set
            {
                if (m_canCommanderReplaceOsPhoneDialer == value) return;
                m_canCommanderReplaceOsPhoneDialer = value;
                RaisePropertyChanged(() => CanCommanderReplaceOsPhoneDialer);
                SetIsDirty();
            }
        }

        public bool DatevAutomaticSubmitionEnabled
        {
            get => m_datevAutomaticSubmitionEnabled;
            set
            {
                if (m_datevAutomaticSubmitionEnabled == value) return;
                m_datevAutomaticSubmitionEnabled = value;
                RaisePropertyChanged(() => DatevAutomaticSubmitionEnabled);
                SetIsDirty();
            }
        }

        public bool SpellcheckEnabled
        {
            get { return m_spellcheckEnabled; }
            set
            {
                if (m_spellcheckEnabled == value) return;
                m_spellcheckEnabled = value;
                RaisePropertyChanged(() => SpellcheckEnabled);
                SetIsDirty();
            }
        }

        /// <summary>
        /// Visibility flag taken from an integer template setting in Initialize, where any non-zero
        /// value shows the option; it is never saved.
        /// </summary>
        public bool DatevAutomaticSubmitionEnabledVisible
        {
            get => m_datevAutomaticSubmitionEnabledVisible;
            set
            {
                if (m_datevAutomaticSubmitionEnabledVisible == value) return;
                m_datevAutomaticSubmitionEnabledVisible = value;
                RaisePropertyChanged(() => DatevAutomaticSubmitionEnabledVisible);
            }
        }

        /// <summary>
        /// Changes come only from Initialize, the messenger token and the contacts observer; the
        /// equality check suppresses notifications for the same instance.
        /// </summary>
        public ImageSource ImageSource
        {
            get => m_imageSource;
            private set
            {
                if (Equals(m_imageSource, value)) return;
                m_imageSource = value;
                RaisePropertyChanged(() => ImageSource);
            }
        }

        /// <summary>
        /// Computed in Initialize from the login-mode bit flags; not saved by this page.
        /// </summary>
        public bool AllowXPhoneLogin
        {
            get => m_allowXPhoneLogin;
            internal set
            {
                if (Equals(m_allowXPhoneLogin, value)) return;
                m_allowXPhoneLogin = value;
                RaisePropertyChanged(() => AllowXPhoneLogin);
            }
        }

        /// <summary>
        /// Filled once by Initialize from the version probe; not saved.
        /// </summary>
        public bool SupportedOutlookVersion
        {
            get
            {
                return m_supportedOutlookVersion;
            }
            set
            {
                if (m_supportedOutlookVersion == value) return;
                m_supportedOutlookVersion = value;
                RaisePropertyChanged(() => SupportedOutlookVersion);
            }
        }

        /// <summary>
        /// Computed on every read, with no change notification: true only when the detected default
        /// mail client equals EnDefaultMailClient.Notes and the sync helper check also succeeds.
        /// </summary>
        public bool IsNotesDefaultMailClient => GetDefaultMailClient.Execute() == EnDefaultMailClient.Notes && XpSyncHelper.IsNotesCAppSyncInstalled();

        /// <summary>
        /// This and the next two dashboard settings are dirty-tracked and saved into the client
        /// template.
        /// </summary>
        public bool DashboardAutoActivateInContactCard
        {
            get => m_dashboardAutoActivateInContactCard;
            set
            {
                if (Equals(m_dashboardAutoActivateInContactCard, value)) return;
                
                m_dashboardAutoActivateInContactCard = value;
                RaisePropertyChanged(() => DashboardAutoActivateInContactCard);
                SetIsDirty();
            }
        }

        public bool DashboardAutoActivateInConversations
        {
            get => m_dashboardAutoActivateInConversations;
            set
            {
                if (Equals(m_dashboardAutoActivateInConversations, value)) return;
                
                m_dashboardAutoActivateInConversations = value;
                RaisePropertyChanged(() => DashboardAutoActivateInConversations);
                SetIsDirty();
            }
        }

        public bool DashboardShowBeforePickup
        {
            get => m_dashboardShowBeforePickup;
            set
            {
                if (Equals(m_dashboardShowBeforePickup, value)) return;
                
                m_dashboardShowBeforePickup = value;
                RaisePropertyChanged(() => DashboardShowBeforePickup);
                SetIsDirty();
            }
        }

        public bool IsDashboadFeatureEnabled
        {
            get => m_isDashboadFeatureEnabled;
            internal set
            {
                if (Equals(m_isDashboadFeatureEnabled, value)) return;
                
                m_isDashboadFeatureEnabled = value;
                RaisePropertyChanged(() => IsDashboadFeatureEnabled);
            }
        }

        /// <summary>
        /// Neither dirty-tracked nor written by the save handler; it is filled from the master
        /// data's XMPP account and read by the clipboard command.
        /// </summary>
        public string ImAddress
        {
            get => m_imAddress;
            set
            {
                if (m_imAddress == value) return;
                m_imAddress = value;
                RaisePropertyChanged(() => ImAddress);
            }
        }

        /// <summary>
        /// Marks the page dirty, but the save handler writes it only while
        /// IsTeamDeskTelephoneBusyAutoBreakVisible is true.
        /// </summary>
        public bool TeamDeskTelephoneBusyAutoBreak
        {
            get => m_teamDeskTelephoneBusyAutoBreak;
            set
            {
                if (m_teamDeskTelephoneBusyAutoBreak == value)
                    return;

                m_teamDeskTelephoneBusyAutoBreak = value;
                RaisePropertyChanged(() => TeamDeskTelephoneBusyAutoBreak);
                SetIsDirty();
            }
        }

        /// <summary>
        /// Set by Initialize: true only for the XPAgentProvider.TeamDesk agent provider with a
        /// ClientVersion of 67 or higher.
        /// </summary>
        public bool IsTeamDeskTelephoneBusyAutoBreakVisible
        {
            get => m_teamDeskTelephoneBusyAutoBreakVisible;
            set
            {
                if (m_teamDeskTelephoneBusyAutoBreakVisible == value)
                    return;

                m_teamDeskTelephoneBusyAutoBreakVisible = value;
                RaisePropertyChanged(() => IsTeamDeskTelephoneBusyAutoBreakVisible);
            }
        }

        /// <summary>
        /// Also raises CurrentInputLanguageDisplayName, because that property is derived from this
        /// one and has no setter of its own.
        /// </summary>
        public XmlLanguage CurrentInputLanguage
        {
            get => m_currentInputLanguage;
            set
            {
                if (m_currentInputLanguage == value) return;

                m_currentInputLanguage = value;
                RaisePropertyChanged(() => CurrentInputLanguage);
                RaisePropertyChanged(() => CurrentInputLanguageDisplayName);
            }
        }

        /// <summary>
        /// Display name of the culture matching the input language, or an empty string when there
        /// is no language or no matching culture.
        /// </summary>
        public string CurrentInputLanguageDisplayName => m_currentInputLanguage?.GetEquivalentCulture()?.DisplayName ?? string.Empty;

        #endregion


        #region ICommands

        /// <summary>
        /// Each command is created once on first access; the Window parameter becomes the owner of
        /// the modal dialog it opens.
        /// </summary>
        public ICommand OpenPictureSnapshotterCommand => m_openPictureSnapshotterCommand ?? (m_openPictureSnapshotterCommand = new RelayCommand<Window>(OpenPictureSnapshotter));

        public ICommand OpenPasswordMaintenanceWindowCommand => m_openPasswordMaintenanceWindowCommand ?? (m_openPasswordMaintenanceWindowCommand = new RelayCommand<Window>(OpenPasswordManagement));

        /// <summary>
        /// Takes a type string; only "IM-Address" leads to a copy.
        /// </summary>
        public ICommand CopyConferenceInformationToClipboardCommand => m_copyConferenceInformationToClipboardCommand ?? (m_copyConferenceInformationToClipboardCommand = new RelayCommand<string>(CopyConferenceInformationToClipboard));


        #endregion


        #region Methods

        /// <summary>
        /// Loads all page values once, and a call after a successful load returns at once.
        /// Properties are assigned while m_isInitialized is still false, so no setter marks the
        /// page dirty or shows the restart notice.
        /// </summary>
        public void Initialize()
        {
            if (m_isInitialized) return;

            bool olVersionIsSupported = false;
            // Of the three callbacks, only the support flag is used; the version and bitness
            // callbacks ignore their arguments. olVersionIsSupported stays false unless the second
            // callback sets it before the assignment below.
            OutlookVersion.GetOutlookVersionInfos(a_olVersion =>
            {
            }, a_y =>
            {
                olVersionIsSupported = a_y;
            }, a_olBitness =>
            {
            });

            SupportedOutlookVersion = olVersionIsSupported;

            // Reads the current keyboard input language now, and again on each
            // InputLanguageChanged event; Cleanup detaches the handler.
            GetCurrentInputLanguage();
            InputLanguageManager.Current.InputLanguageChanged += OnInputLanguageChanged;

            try
            {
                var worker = XPConfigModel.Instance;
                // The Unity container resolves the connection-state service, whose ClientVersion
                // is cast to int.
                var connectionStateInfo = worker?.Unity.Resolve<IATClientConnectionStateInfo>();
                // Without the service, ClientVersion stays 0, which is below 67 and so keeps the
                // call-center option hidden.
                if (connectionStateInfo != null)
                    ClientVersion = (int)connectionStateInfo.ClientVersion;

                if (XPConfigModel.Instance != null)
                {
                    var configModel = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                    if (configModel != null)
                    {
                        var masterData = configModel.MasterData;
                        if (masterData != null)
                        {
                            // Both short and region codes are accepted: "fr-FR" becomes French,
                            // while "es" or a null Language falls through to English.
                            switch (masterData.Language)
                            {
                                case "de":
                                case "de-DE":
                                    Language = Languages.German;
                                    break;
                                case "fr":
                                case "fr-FR":
                                    Language = Languages.French;
                                    break;
                                case "it":
                                case "it-IT":
                                    Language = Languages.Italian;
                                    break;
                                default:
                                    Language = Languages.English;
                                    break;
                            }

                            ImAddress = masterData.XmppAccount;
                            ImageSource = ByteArrayToImage(masterData.Photo);

                            // Bit test on the login-mode flags: true whenever the Atlas bit is
                            // set, whatever other bits are present.
                            AllowXPhoneLogin = (masterData.LoginMode & ATUserLoginMode.Atlas).Equals(ATUserLoginMode.Atlas);
                        }

                        var workplace = configModel.Workplace;
                        if (workplace != null)
                        {
                            IsClientFeatureEnabled = true;
                            IsDashboadFeatureEnabled = workplace.HasFeature(CALBEREL.Atlas.License.ATFeature.Dashboard);
                        }

                        var calbeRelStoreClientTemplate = configModel.ClientTemplate;
                        if (calbeRelStoreClientTemplate != null)
                        {
                            // Dashboard.ShowPrio overrides the stored conversations flag. The
                            // fallback value -1000 keeps the stored flag, 1 or more turns it on,
                            // and any other integer turns it off; text that is not an integer also
                            // keeps the stored flag. For example, "3" gives true and "0" or "-5"
                            // gives false.
                            bool dashboardAutoActivateInConversations = false;
                            if (int.TryParse(calbeRelStoreClientTemplate.Get<string>("Dashboard.ShowPrio", (-1000).ToString()),
                                NumberStyles.Integer, CultureInfo.CurrentCulture, out int showPriorityValue))
                            {
                                if (showPriorityValue == -1000)
                                {
                                    dashboardAutoActivateInConversations = calbeRelStoreClientTemplate.DashboardAutoActivateInConversations;
                                }
                                else if (showPriorityValue >= 1)
                                {
                                    dashboardAutoActivateInConversations = true;
                                }
                            }
                            else
                            {
                                dashboardAutoActivateInConversations = calbeRelStoreClientTemplate.DashboardAutoActivateInConversations;
                            }

                            // These assignments go through the setters before initialization ends,
                            // so they raise change notifications without marking the page dirty.
                            IsConversationsPopOut = calbeRelStoreClientTemplate.ConversationsPopOut;
                            IsCommanderAutoStartAndQuitWithGroupwareClient = calbeRelStoreClientTemplate.CommanderAutoStartAndQuitWithGroupwareClient;
                            CanCommanderReplaceOsPhoneDialer = calbeRelStoreClientTemplate.CommanderReplaceOSPhoneDialer;
                            DashboardAutoActivateInContactCard = calbeRelStoreClientTemplate.DashboardAutoActivateInContactCard;
                            DashboardAutoActivateInConversations = dashboardAutoActivateInConversations;
                            DashboardShowBeforePickup = calbeRelStoreClientTemplate.DashboardShowBeforePickup;

                            DatevAutomaticSubmitionEnabledVisible = calbeRelStoreClientTemplate.Get<int>("Datev.Enable", 0) != 0;

                            // Auto-start is shown as on when the install path appears in a Run
                            // entry under either hive; it is never set to false here.
                            if (IsCommanderAutoStartInRegistryLocalMachine() || IsCommanderAutoStartInRegistryCurrentUser())
                            {
                                IsCommanderAutoStart = true;
                            }
                            // The option is locked only when the entry lives under HKLM and a test
                            // write there fails, so the user could not change it anyway. The HKLM
                            // search runs a second time here.
                            if (IsCommanderAutoStartInRegistryLocalMachine() && !HasUserHKLMAccess())
                            {
                                IsCommanderAutoStartEnabled = false;
                            }
                            else
                            {
                                IsCommanderAutoStartEnabled = true;
                            }
                        }

                        var telephony = XPConfigModel.Instance.GetComponent<XPComponentTelephony>();
                        // A missing telephony component gives false; the flag then also decides
                        // below whether the call-center setting is loaded.
                        IsTeamDeskTelephoneBusyAutoBreakVisible = telephony?.AgentProvider == XPAgentProvider.TeamDesk && !(ClientVersion < 67);

                        var clientData = configModel.ClientData;
                        if (clientData != null)
                        {
                            DatevAutomaticSubmitionEnabled = clientData.DatevAutomaticSubmitionEnabled;
                            if (IsTeamDeskTelephoneBusyAutoBreakVisible)
                                TeamDeskTelephoneBusyAutoBreak = clientData.CallCenterTelephoneBusyAutoBreak;
                        }

                        if (configModel.AppDataRoaming != null)
                        {
                            HideClientOnStartup = configModel.AppDataRoaming.HideClientOnStartup;
                            SpellcheckEnabled = configModel.AppDataRoaming.SpellcheckEnabled;
                        }
                    }

                    // Adding the contacts component to the observer starts the picture updates
                    // registered in the constructor.
                    var contacts = XPConfigModel.Instance.GetComponent<XPComponentContacts>();
                    if (contacts != null)
                    {
                        m_observer.AddSource(contacts);
                    }

                    IsOutlookIntegrationInstalled = OutlookIntegrationInstalled();
                }
                
                XPConfigLog.Main?.TRACE("CtrlGeneralViewModel initialized");

                // Set last, after every value is loaded, so that only later edits mark the page
                // dirty. An exception before this line leaves the page uninitialized.
                m_isInitialized = true;
            }
            catch (ATConnectionException e)
            {
                // Connection failures are reported as the generic no-server-connection message,
                // and other failures with their detailed text. Both go out on the ErrorMessage
                // token with the Configuration page as Source.
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        #endregion


        #region private methods

        /// <summary>
        /// Ignores calls until Initialize completes; afterwards any changed tracked setting raises
        /// the flag that the save handler checks.
        /// </summary>
        private void SetIsDirty()
        {
            if (m_isInitialized)
                m_isDirty = true;
        }

        private void OnInputLanguageChanged(object a_sender, InputLanguageEventArgs a_args)
        {
            GetCurrentInputLanguage();
        }

        /// <summary>
        /// Converts the input language to an XmlLanguage through its IETF tag, so
        /// CurrentInputLanguageDisplayName can look up the matching culture.
        /// </summary>
        private void GetCurrentInputLanguage()
        {
            var inputLanguage = InputLanguageManager.Current.CurrentInputLanguage;
            CurrentInputLanguage = XmlLanguage.GetLanguage(inputLanguage.IetfLanguageTag);
        }

        /// <summary>
        /// Copies ImAddress only for the "IM-Address" type. Any exception from the clipboard call
        /// ends inside this method, so the command gives no feedback.
        /// </summary>
        private void CopyConferenceInformationToClipboard(string a_type)
        {
            try
            {
                if (a_type == "IM-Address")
                {
                    Clipboard.SetText(ImAddress);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads FEATURE_OUTLOOKINTEGRATION from the Wow6432Node key first and falls back to the
        /// plain key only when that gave nothing; only the exact text "1" counts. For example, "1"
        /// gives true, while "0", "true" or a missing value gives false.
        /// </summary>
        private static bool OutlookIntegrationInstalled()
        {
            string outlookIntegrationInstalled = "";
            if (RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION") != null) //64-bit Rechner
            {
                outlookIntegrationInstalled = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION").ToString();
            }

            if (string.IsNullOrEmpty(outlookIntegrationInstalled) && RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION") != null) //32-bit Rechner
            {
                outlookIntegrationInstalled = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION").ToString();
            }

            if (!string.IsNullOrEmpty(outlookIntegrationInstalled) && outlookIntegrationInstalled.Equals("1"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the snapshot dialog modally over the given window, but only when the configuration
        /// component and its master data exist; otherwise nothing happens.
        /// </summary>
        private void OpenPictureSnapshotter(Window a_owner)
        {
            try
            {
                var model = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                if (model?.MasterData != null)
                {
                    var dialog = new PictureSnapshotter(false) {Owner = a_owner};
                    dialog.ShowDialog();
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// The dialog gets a fresh model and, through Tag, a tuple of the log and the config model.
        /// It is shown modally, so this method returns only when the dialog closes.
        /// </summary>
        private void OpenPasswordManagement(Window a_owner)
        {
            try
            {
                var dialog = new PasswordManagement
                {
                    DataContext = new CtrlPasswordManagementModel(),
                    Owner = a_owner,
                    Tag = Tuple.Create(XPConfigLog.Main, XPConfigModel.Instance)
                };

                dialog.ShowDialog();
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send(new Exception(e.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Shared by Initialize and the contacts observer, so both paths decode photo bytes the
        /// same way.
        /// </summary>
        private static ImageSource ByteArrayToImage(byte[] a_imageData)
        {
            return XPContactToImageConverter.ToBitmapImage(a_imageData, true);
        }

        /// <summary>
        /// Edits a snapshot of the master data and commits it. When there is no configuration
        /// component, nothing is written and no error is raised.
        /// </summary>
        private async Task SetLanguageAsync(string a_language)
        {
            var masterData = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>()?.MasterData.GetSnapshot();
            if (masterData != null)
            {
                masterData.Language = a_language;
                await masterData.CommitChangesAsync(true).ContinueWithThreadPool();
            }
        }

        /// <summary>
        /// True when any value under either HKLM Run key contains the install path as a substring.
        /// The non-redirected key is only searched when the Wow6432Node key had no match, and the
        /// loop keeps scanning after a hit.
        /// </summary>
        private bool IsCommanderAutoStartInRegistryLocalMachine()
        {
            var result = false;

            string xpInstallPath = getXPhoneInstallPath();
            foreach (var autoStart in GetRegistryAutoStartValues(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (autoStart.Value.Contains(xpInstallPath))
                {
                    result = true;
                }
            }

            if (!result) // maybe the in registry has another start command, so let us check also the 32bit key
            {
                foreach (var autoStart in GetRegistryAutoStartValues(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (autoStart.Value.Contains(xpInstallPath))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same search as the HKLM variant, run under HKCU.
        /// </summary>
        private bool IsCommanderAutoStartInRegistryCurrentUser()
        {
            var result = false;

            string xpInstallPath = getXPhoneInstallPath();
            foreach (var autoStart in GetRegistryAutoStartValues(Registry.CurrentUser, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (autoStart.Value.Contains(xpInstallPath))
                {
                    result = true;
                }
            }

            if (!result) // maybe the in registry has another start command, so let us check also the 32bit key
            {
                foreach (var autoStart in GetRegistryAutoStartValues(Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (autoStart.Value.Contains(xpInstallPath))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the named values of a registry key into a dictionary, skipping any name already
        /// present. The error callback does nothing, so the caller just gets whatever entries were
        /// collected.
        /// </summary>
        private Dictionary<string, string> GetRegistryAutoStartValues(RegistryKey a_root, string a_path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            RegistryAccess.Try_GetValues<string>(a_root, a_path, (a_entryId, a_umType) =>
            {
                if (!values.ContainsKey(a_entryId))
                    values.Add(a_entryId, a_umType);
            }, a_errMsg =>
            {
                
            });

            return values;
        }

        /// <summary>
        /// Same two-step lookup as OutlookIntegrationInstalled, for InstallPath; returns an empty
        /// string when neither key holds a value.
        /// </summary>
        private string getXPhoneInstallPath()
        {
            string xpInstallPath = "";
            if (RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "InstallPath") != null) //64-bit Rechner
            {
                xpInstallPath = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "InstallPath")
                    .ToString();
            }

            if (string.IsNullOrEmpty(xpInstallPath) && RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallPath") != null) //32-bit Rechner
            {
                xpInstallPath = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallPath")
                    .ToString();
            }

            if (!string.IsNullOrEmpty(xpInstallPath))
            {
                return xpInstallPath;
            }

            return "";
        }

        /// <summary>
        /// Tests write access by opening the Wow6432Node Run key for writing and storing a test
        /// value, which is removed again afterwards. Any exception, such as missing permission, is
        /// logged at INFO level and yields false, as does a key that cannot be opened.
        /// </summary>
        private bool HasUserHKLMAccess()
        {
            bool isOk = false;

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (key != null)
                    {
                        key.SetValue("WriteTest", $"\"{1}\"");
                        // The result is set before the delete, so a failure while removing the
                        // test value still reports access.
                        isOk = true;
                        if (key.GetValue("WriteTest") != null)
                            key.DeleteValue("WriteTest");
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.INFO(e);
            }

            return isOk;
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Clean up unmanaged resources
        /// </summary>
        public override void Cleanup()
        {
            // Stops the photo observer first. It then detaches the input-language handler, so the
            // long-lived InputLanguageManager no longer holds this instance, and removes the
            // messenger registrations before the base cleanup.
            m_observer.SafeDispose();

            InputLanguageManager.Current.InputLanguageChanged -= OnInputLanguageChanged;
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            Messenger.Default.Unregister<ImageSource>("GeneralViewModelImageSourceProperty");
            base.Cleanup();
            XPConfigLog.Main?.TRACE("CtrlGeneralViewModel cleaned up");
        }

        #endregion
    }
}
