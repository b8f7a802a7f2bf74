/*
 * Main-window view model that connects the shell's bindings to the telephony, presence, journal,
 * conversation and configuration components reached through MasterViewModel.Instance. The
 * constructor wires everything once: it subscribes to journal and conversation events, builds the
 * main toolbar, registers Messenger handlers and then builds the navigation items. Most state is
 * exposed as properties that raise change notifications. Some setters skip the notification when
 * the value is unchanged, and others raise it on every assignment. Device selection and forwarding
 * state are mirrored here and also broadcast through Messenger, so other view models can follow
 * the active device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.Emoji;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed partial class PrincipalViewModel : ViewModel
    {
        private IXPDevice m_selectedDevice;
        private XPContact m_loggedInUser;
        private Tuple<XPForwarding, string> m_activeForwarding;
        private IATTSoftphoneClient m_softphone;
        private int m_softphoneDeviceID;
        private ATTSoftphoneClientConfigModel m_softphoneConfig;
        private ATTSoftphoneTestCall m_softphoneTestCall;
        private bool m_hidPhoneStateEnabled;
        private IReadOnlyList<XPCommand> m_mainToolbarCommands;
        private ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>> m_consolidatedForwardingList;
        private ATReadOnlyObservableCollectionVM<IXPDevice> m_devices;
        private ManualOneWayBindingBridge m_newFederationRequestBindingBridge;
        private ManualOneWayBindingBridge m_missedCallsJournalBindingBridge;
        private ManualOneWayBindingBridge m_journalTaskbarBadge;
        private ManualOneWayBindingBridge m_reminderTaskbarBadge;
        private ManualOneWayBindingBridge m_presenceStatusBridge;
        private ManualOneWayBindingBridge m_activeMeetingsTaskbarBadge;
        private ConsolidatedDevice m_selectedconsolidateddevice;
        private RootNavigationItem m_contactsNavigationItem;
        private RootNavigationItem m_appointmentsNavigationItem;
        private RootNavigationItem m_journalNavigationItem;
        private NavigationItem m_selectedItem;
        private LyncMonitor m_lyncMonitor;
        private readonly HotkeyManager m_hotkeyManager;
        private readonly CommandLineHelper m_commandLineHelper;
        private readonly XPCommandToolbar<XPEmptyContext> m_mainToolbar;
        private ICommand m_selectCategoryCommand;
        private ICommand m_openDeviceManagerCommand;
        private ICommand m_clearNoteCommand;
        private ICommand m_setCompanyInfoCommand;
        private ICommand m_restoreCompanyInfoCommand;
        private ICommand m_openHelpCommand;
        private ICommand m_closeWindowCommand;
        private ATCommandVM m_switchToOnlineModeCommand;
        private ICommand m_connectivityErrorMessageCommand;
        private ICommand m_notificationMessageHyperLinkCommand;
        private ICommand m_thumbButtonBreakCommand;
        private ICommand m_thumbButtonAvailableCommand;
        private ICommand m_thumbButtonDoNotDisturbCommand;
        private ICommand m_openForwardingConfigurationCommand;
        private ICommand m_showStatusTextboxCommand;
        private ICommand m_setContactPresenceCommand;
        private ICommand m_openSettingsCommand;
        private ICommand m_newAdhocMeetingCommand;
        private ICommand m_newReminderCommand;
        private ICommand m_activateCallProtectionCommand;
        private string m_note;
        private string m_errorMessage;
        private string m_connectivityErrorMessage;
        private string m_connectivityErrorMessageToolTip;
        private string m_notificationMessage;
        private string m_notificationMessageLinkText;
        private string m_presenceDisplayText;
        private string m_presenceDisplayTooltipText;
        private string m_trayIconToolTip;
        private bool m_isConnected;
        private bool m_isConversationRemoving;
        private bool m_isTelephonyConnected;
        private bool m_canUseForwarding;
        private bool m_isPresenceOnline;
        private bool m_isConversationsPanelCollapsed;
        private bool m_webView2AvailabilityChecked;
        private bool? m_pauseHIDPhone;
        private bool m_hassoftphoneDesktopDevice;
        private bool m_hasonlysoftphonedevice;
        private bool m_softphoneParallelRinging;
        private bool m_shouldHide;
        private bool m_isAcdStatusControlVisible;
        private XPAgentProvider m_agentProvider;
        private IAUPAppointmentPattern m_appointmentPatternDoNotDisturb;
        private IAUPAppointmentPattern m_appointmentPatternBreak;
        private IAUPAppointmentPattern m_appointmentPatternAvailable;
        private int m_inShowDeviceAuthentications;
        private int m_updateConsolidateDeviceCollectionCount;
        /// <summary>
        /// Like the two observers below, this captures SynchronizationContext.Current while the
        /// field initializers run, before the constructor body. Change callbacks are therefore tied
        /// to the thread that constructs the view model. This observer and the settings observer
        /// hold their sources weakly; the client observer holds them strongly.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        private readonly ATPropertyObserver m_settingsObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        private readonly ATPropertyObserver m_clientObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true);
        /// <summary>
        /// Async lock that serializes softphone work; the QoS cache below is a concurrent
        /// dictionary, so it can be touched from more than one thread.
        /// </summary>
        private readonly ATAsyncLock m_softphoneLock = new ATAsyncLock();
        private readonly ConcurrentDictionary<ATGuid, XPConversation> m_softphoneQoSConversationCache = new ConcurrentDictionary<ATGuid, XPConversation>();
        /// <summary>
        /// Starts as Closed, so the HID phone state has a defined value before any device reports
        /// one.
        /// </summary>
        private ATTHIDPhoneState m_hidPhoneState = ATTHIDPhoneState.Closed;
        /// <summary>
        /// Backing store for ConsolidatedDeviceCollection; the constructor wraps it in a read-only
        /// view bound to the constructing thread's context.
        /// </summary>
        private readonly ATObservableCollection<ConsolidatedDevice> m_consolidateddevicecollection = new ATObservableCollection<ConsolidatedDevice>(true);
        private readonly List<NavigationItem> m_navigationItemsActivationList = new List<NavigationItem>();

        public PrincipalViewModel()
        {
            // In the designer only design-time navigation items are built and the constructor
            // returns at once, so no component, event or messenger wiring happens there.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                InitNavigationItemsDesignMode();
                return;
            }

            // Any exception stops the remaining steps of this block. The readonly m_hotkeyManager
            // and m_commandLineHelper are assigned in here, so they stay null if an earlier step
            // throws.
            try
            {
                WdsHelper.RestoreDesktopWallpaper();
                RegisterOberserver();
                // The ACD status control is shown whenever the telephony component's agent state
                // is anything other than its zero value.
                IsAcdStatusControlVisible = MasterViewModel.Instance.Model.GetComponent<XPComponentTelephony>().AgentState != 0;
                AgentProvider = MasterViewModel.Instance.Model.GetComponent<XPComponentTelephony>().AgentProvider;
                ConsolidatedDeviceCollection = new ATReadOnlyObservableCollectionVM<ConsolidatedDevice>(m_consolidateddevicecollection, SynchronizationContext.Current);
                m_hotkeyManager = new HotkeyManager();
                MasterViewModel.Instance.Journal.OnJournalMessage += Journal_OnJournalMessage;
                MasterViewModel.Instance.Journal.OnJournalCallNotificationToOffice365 += Journal_OnJournalCallNotificationToOffice365;
                MasterViewModel.Instance.Model.Main.ConversationManager.OnConversationActivated += ConversationManager_ConversationActivated;
                LoggedInUser = MasterViewModel.Instance.Contacts.Self;
                InitConnectivity();
                InitPresence();
                // The toolbar is built for the empty context on the current synchronization
                // context, and its commands are fetched once immediately.
                m_mainToolbar = CommandManager.CreateCommandToolbar<XPEmptyContext>(XPCommandToolbarId.MainWindow, MainToolbar_OnNewContext, null, null, null, SynchronizationContext.Current);
                m_mainToolbar.GetCommands(XPEmptyContext.Instance, true);
                // The toolbar collection can be null after GetCommands; MainToolbarCommands then
                // keeps its previous value instead of being set to null.
                if (m_mainToolbar.Collection != null)
                {
                    MainToolbarCommands = m_mainToolbar.Collection;
                }
                m_commandLineHelper = new CommandLineHelper(ActivateApplicationWindow);
                // Only XPForwarding messages sent with the ResetActiveForwarding token reach this
                // handler; untokened XPForwarding messages are not delivered here.
                Messenger.Default.Register<XPForwarding>(this, ApplicationControllerState.ResetActiveForwarding, ResetActiveForwarding);
                Messenger.Default.Register<SelectedConsolidatedDeviceCallbackMessage>(this, HandleSelectedConsolidatedDeviceCallbackMessage);
                Messenger.Default.Register<ViewControllerMessage>(this, HandleViewControllerMessages);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
                // The error is logged at once, but the ShowError message is queued at ContextIdle
                // priority on the current dispatcher, so it is delivered after the pending
                // higher-priority work.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    Messenger.Default.Send(e.Message, MessengerToken.ShowError);
                }));
            }

            // These steps run whether or not the try block failed, so navigation and messenger
            // setup always happen outside design mode.
            InitNavigationItems();
            RegisterMessenger();
            // Raises a reset on the conversation collection's observers after the handlers above
            // are registered, so that existing conversations are seen by them.
            MasterViewModel.Instance.Model.Main.ConversationManager.Conversations.RaiseObserverReset();
            // Emoji cache setup is deferred to ContextIdle and uses the skin color, last used
            // emojis and group index stored in the roaming configuration.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                EmojiCache.Init(MasterViewModel.Instance.Configuration.AppDataRoaming.SelectedSkinColor, MasterViewModel.Instance.Configuration.AppDataRoaming.LastUsedEmojis, MasterViewModel.Instance.Configuration.AppDataRoaming.SelectedEmojiGroupIndex);
            }));
            ATTSoftphoneClientConfig.SetClientLog(MasterViewModel.Instance.SoftphoneLogger);
            // Hiding on startup is the last constructor step, so all bindings and handlers exist
            // before the client is hidden.
            if (MasterViewModel.Instance.IsHideClientOnStartupActivated())
            {
                DoHideClientOnStartup();
            }
        }

        public bool XPhoneContextDebuggerActive { get; set; }

        public bool AdvancedAccessibility
        {
            get { return MasterViewModel.Instance.IsEnhancedAccessibilityActivated; }
        }

        /// <summary>
        /// Like the other guarded setters, this raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public bool HasOnlySoftphoneDevice
        {
            get { return m_hasonlysoftphonedevice; }
            private set
            {
                if (m_hasonlysoftphonedevice == value)
                {
                    return;
                }
                m_hasonlysoftphonedevice = value;
                RaisePropertyChanged(() => HasOnlySoftphoneDevice);
            }
        }

        public bool SoftphoneParallelRinging
        {
            get { return m_softphoneParallelRinging; }
            private set
            {
                if (m_softphoneParallelRinging == value)
                {
                    return;
                }
                m_softphoneParallelRinging = value;
                RaisePropertyChanged(() => SoftphoneParallelRinging);
            }
        }

        public bool HasSoftphoneDesktopDevice
        {
            get { return m_hassoftphoneDesktopDevice; }
            private set
            {
                if (m_hassoftphoneDesktopDevice == value)
                {
                    return;
                }
                m_hassoftphoneDesktopDevice = value;
                RaisePropertyChanged(() => HasSoftphoneDesktopDevice);
            }
        }

        /// <summary>
        /// Evaluated on every read and never raised as changed here: false when no client template
        /// is loaded, otherwise the template's telephony-settings visibility.
        /// </summary>
        public bool CanOpenDeviceManager
        {
            get
            {
                return MasterViewModel.Instance.Configuration.ClientTemplate != null && MasterViewModel.Instance.Configuration.ClientTemplate.SettingPagesTelephonyVisible;
            }
        }

        public XPContact LoggedInUser
        {
            get { return m_loggedInUser; }
            private set
            {
                if (Equals(m_loggedInUser, value))
                {
                    return;
                }
                m_loggedInUser = value;
                RaisePropertyChanged(() => LoggedInUser);
            }
        }

        /// <summary>
        /// The setter stores the emoticon-converted form of the value, so the getter can return
        /// different text from what was assigned. It raises a notification on every set, even for
        /// equal text.
        /// </summary>
        public string PresenceDisplayText
        {
            get { return m_presenceDisplayText; }
            internal set
            {
                m_presenceDisplayText = XPEmoticonsTextExtension.ReplaceTextWithEmoticons(value);
                RaisePropertyChanged(() => PresenceDisplayText);
            }
        }

        public string PresenceDisplayTooltipText
        {
            get { return m_presenceDisplayTooltipText; }
            private set
            {
                m_presenceDisplayTooltipText = XPEmoticonsTextExtension.ReplaceTextWithEmoticons(value);
                RaisePropertyChanged(() => PresenceDisplayTooltipText);
            }
        }

        /// <summary>
        /// Created lazily on first read, using the synchronization context of the thread doing that
        /// read, and then reused.
        /// </summary>
        public ATReadOnlyObservableCollectionVM<IXPDevice> Devices
        {
            get
            {
                return m_devices ?? (m_devices = new ATReadOnlyObservableCollectionVM<IXPDevice>(ComponentTelephony.Devices, SynchronizationContext.Current));
            }
        }

        /// <summary>
        /// No equality guard: every assignment raises PropertyChanged and writes a trace entry,
        /// even when the same device is set again.
        /// </summary>
        public IXPDevice SelectedDevice
        {
            get { return m_selectedDevice; }
            private set
            {
                m_selectedDevice = value;
                RaisePropertyChanged(() => SelectedDevice);
                Logger.TRACE("Selected device: {0}", new[] { value });
            }
        }

        /// <summary>
        /// Null when there is no softphone or it reports no used audio device configuration;
        /// otherwise a read-only form of the tuple's third item.
        /// </summary>
        public ATTAudioDeviceConfig UsedAudioDevice
        {
            get { return m_softphone?.UsedAudioDeviceConfig?.Item3.AsReadonly(); }
        }

        /// <summary>
        /// Every assignment, including a repeat of the current value, notifies bindings, traces and
        /// broadcasts ActiveDeviceChanged with the new device, which may be null.
        /// </summary>
        public ConsolidatedDevice SelectedConsolidatedDevice
        {
            get { return m_selectedconsolidateddevice; }
            private set
            {
                m_selectedconsolidateddevice = value;
                RaisePropertyChanged(() => SelectedConsolidatedDevice);
                Logger.TRACE("Selected mix device: {0} ", new[] { value });
                Messenger.Default.Send(SelectedConsolidatedDevice, MessengerToken.ActiveDeviceChanged);
            }
        }

        public ATReadOnlyObservableCollectionVM<ConsolidatedDevice> ConsolidatedDeviceCollection { get; }

        /// <summary>
        /// Setting a new list recomputes CanUseForwarding: true if any entry's forwarding can be
        /// set active. The value must not be null because Any is called on it. CanUseForwarding is
        /// recomputed only here, not when the list's contents change later.
        /// </summary>
        public ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>> ConsolidatedForwardingList
        {
            get { return m_consolidatedForwardingList; }
            private set
            {
                if (m_consolidatedForwardingList == value)
                {
                    return;
                }
                m_consolidatedForwardingList = value;
                CanUseForwarding = m_consolidatedForwardingList.Any(x => x.Item1.CanSetActive);
                RaisePropertyChanged(() => ConsolidatedForwardingList);
            }
        }

        /// <summary>
        /// Equals on two tuples compares their items, so assigning a new tuple with the same
        /// forwarding and text does nothing. A change is logged at debug level, notified and then
        /// traced.
        /// </summary>
        public Tuple<XPForwarding, string> ActiveForwarding
        {
            get { return m_activeForwarding; }
            private set
            {
                if (Equals(m_activeForwarding, value))
                {
                    return;
                }
                m_activeForwarding = value;
                if (m_activeForwarding == null)
                {
                    Logger.INFO("ActiveForwarding = null", null, ATLogLevel.Debug);
                }
                else
                {
                    Logger.INFO("ActiveForwarding = " + m_activeForwarding?.ToString(), null, ATLogLevel.Debug);
                }
                RaisePropertyChanged(() => ActiveForwarding);
                Logger.TRACE("Active forwarding: {0}", new[] { value });
            }
        }

        /// <summary>
        /// This and the component accessors below resolve through MasterViewModel.Instance on every
        /// read and hold no references of their own; Contacts and ComponentContacts return the same
        /// component.
        /// </summary>
        public XPCommandManager CommandManager
        {
            get { return MasterViewModel.Instance.Model.Main.CommandManager; }
        }

        public XPConversationManager ConversationManager
        {
            get { return MasterViewModel.Instance.Model.Main.ConversationManager; }
        }

        public XPComponentTelephony ComponentTelephony
        {
            get { return MasterViewModel.Instance.Telephony; }
        }

        public XPComponentServer ComponentServer
        {
            get { return MasterViewModel.Instance.Server; }
        }

        public XPComponentContacts Contacts
        {
            get { return MasterViewModel.Instance.Contacts; }
        }

        public XPComponentChat ComponentChat
        {
            get { return MasterViewModel.Instance.Chat; }
        }

        public XPComponentFederation ComponentFederation
        {
            get { return MasterViewModel.Instance.Federation; }
        }

        public XPComponentConfiguration ComponentConfiguration
        {
            get { return MasterViewModel.Instance.Configuration; }
        }

        public XPComponentContacts ComponentContacts
        {
            get { return MasterViewModel.Instance.Contacts; }
        }

        public XPComponentJournal ComponentJournal
        {
            get { return MasterViewModel.Instance.Journal; }
        }

        public XPComponentPresence ComponentPresence
        {
            get { return MasterViewModel.Instance.Presence; }
        }

        public XPComponentMeeting ComponentMeeting
        {
            get { return MasterViewModel.Instance.Meeting; }
        }

        public XPhoneClient Model
        {
            get { return MasterViewModel.Instance.Model; }
        }

        /// <summary>
        /// This setter and AgentProvider have no equality guard, so each assignment, including
        /// those in the constructor, raises PropertyChanged.
        /// </summary>
        public bool IsAcdStatusControlVisible
        {
            get { return m_isAcdStatusControlVisible; }
            set
            {
                m_isAcdStatusControlVisible = value;
                RaisePropertyChanged(() => IsAcdStatusControlVisible);
            }
        }

        public XPAgentProvider AgentProvider
        {
            get { return m_agentProvider; }
            set
            {
                m_agentProvider = value;
                RaisePropertyChanged(() => AgentProvider);
            }
        }

        /// <summary>
        /// String equality here compares contents, so assigning equal text raises nothing.
        /// </summary>
        public string Note
        {
            get { return m_note; }
            set
            {
                if (m_note == value)
                {
                    return;
                }
                m_note = value;
                RaisePropertyChanged(() => Note);
            }
        }

        /// <summary>
        /// IsConnected, IsTelephonyConnected, CanUseForwarding and IsPresenceOnline notify on every
        /// assignment, even when the flag is unchanged.
        /// </summary>
        public bool IsConnected
        {
            get { return m_isConnected; }
            internal set
            {
                m_isConnected = value;
                RaisePropertyChanged(() => IsConnected);
            }
        }

        public bool IsTelephonyConnected
        {
            get { return m_isTelephonyConnected; }
            internal set
            {
                m_isTelephonyConnected = value;
                RaisePropertyChanged(() => IsTelephonyConnected);
            }
        }

        public bool CanUseForwarding
        {
            get { return m_canUseForwarding; }
            internal set
            {
                m_canUseForwarding = value;
                RaisePropertyChanged(() => CanUseForwarding);
            }
        }

        public bool IsPresenceOnline
        {
            get { return m_isPresenceOnline; }
            private set
            {
                m_isPresenceOnline = value;
                RaisePropertyChanged(() => IsPresenceOnline);
            }
        }

        public ATObservableCollection<NavigationItem> NavigationItems { get; private set; }

        /// <summary>
        /// Each read builds a new ListCollectionView over NavigationItems grouped by the items'
        /// Type property. Every binding gets its own view, and grouping or currency state is not
        /// shared between reads.
        /// </summary>
        public ListCollectionView NavigationItemsGrouped
        {
            get
            {
                return new ListCollectionView(NavigationItems)
                {
                    GroupDescriptions = { new PropertyGroupDescription("Type") }
                };
            }
        }

        /// <summary>
        /// Null values, re-selecting the current item and any set in design mode are ignored.
        /// Otherwise the wait cursor is shown while SetSelectedItem runs under s_syncLock. The
        /// cursor in place before is then restored and the field, as left by SetSelectedItem, is
        /// traced.
        /// </summary>
        public NavigationItem SelectedItem
        {
            get { return m_selectedItem; }
            set
            {
                if (m_selectedItem == value || value == null || ViewModelBase.IsInDesignModeStatic)
                {
                    return;
                }
                Cursor previousCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                lock (s_syncLock)
                {
                    SetSelectedItem(value);
                    Mouse.OverrideCursor = previousCursor;
                    Logger.TRACE("Selected item: {0}", new[] { m_selectedItem });
                }
            }
        }

        /// <summary>
        /// Equals on lists compares references, so only a different collection instance raises a
        /// notification.
        /// </summary>
        public IReadOnlyList<XPCommand> MainToolbarCommands
        {
            get { return m_mainToolbarCommands; }
            private set
            {
                if (Equals(m_mainToolbarCommands, value))
                {
                    return;
                }
                m_mainToolbarCommands = value;
                RaisePropertyChanged(() => MainToolbarCommands);
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set
            {
                if (m_errorMessage == value)
                {
                    return;
                }
                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// The tooltip is reset and the command cleared on every assignment, even when the text is
        /// unchanged. Only a real text change raises PropertyChanged for the message itself.
        /// </summary>
        public string ConnectivityErrorMessage
        {
            get { return m_connectivityErrorMessage; }
            set
            {
                bool changed = m_connectivityErrorMessage != value;
                // The field is assigned before the tooltip so that the tooltip's empty-value
                // fallback reads the new message. For example, setting "Server unreachable" makes
                // the tooltip "Server unreachable" and the command null.
                m_connectivityErrorMessage = value;
                ConnectivityErrorMessageToolTip = value;
                ConnectivityErrorMessageCommand = null;
                if (!changed)
                {
                    return;
                }
                RaisePropertyChanged(() => ConnectivityErrorMessage);
            }
        }

        /// <summary>
        /// A null or empty tooltip falls back to the current ConnectivityErrorMessage, so the
        /// tooltip is blank only when the message is too. Equal values raise no notification.
        /// </summary>
        public string ConnectivityErrorMessageToolTip
        {
            get { return m_connectivityErrorMessageToolTip; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    value = ConnectivityErrorMessage;
                }
                if (m_connectivityErrorMessageToolTip == value)
                {
                    return;
                }
                m_connectivityErrorMessageToolTip = value;
                RaisePropertyChanged(() => ConnectivityErrorMessageToolTip);
            }
        }

        /// <summary>
        /// No equality guard; ConnectivityErrorMessage sets this to null each time the message is
        /// assigned, so any command must be set after the message.
        /// </summary>
        public ICommand ConnectivityErrorMessageCommand
        {
            get { return m_connectivityErrorMessageCommand; }
            set
            {
                m_connectivityErrorMessageCommand = value;
                RaisePropertyChanged(() => ConnectivityErrorMessageCommand);
            }
        }
    }
}
