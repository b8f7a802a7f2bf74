/*
 * Shows one call-center figure for a contact's queue on a WPF tile: longest waiting call, waiting
 * calls, available agents, agents in a call, the user's own reachability and role, distribution
 * strategy, or business hours. The Kpi value picks which Get* method fills the shared display
 * properties: value, descriptions, threshold, icon, brushes and escalation level. OnLoaded fetches
 * the client model through the messenger and registers property observers on the server,
 * telephony, contact and queue objects. Every change is turned into a call to RefreshKpi, which
 * runs CheckQueueState before the Get* method for the current Kpi. OnUnloaded tears this down so
 * the next Loaded builds it again. An accessible name is rebuilt from the same properties for
 * screen readers.
 */
namespace CALBEREL.XPhone.Controls
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.CallCenter;
    using CALBEREL.Atlas.CallCenter.API;
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.ScheduleCollection.Public;
    using CALBEREL.Atlas.TeamDesk;
    using CALBEREL.XPhone.Classes;
    using CALBEREL.XPhone.Enums;
    using CALBEREL.XPhone.Model;
    using CALBEREL.XPhone.Properties;
    using CALBEREL.XPhone.ViewControllerMessages;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Uses plain CLR properties with INotifyPropertyChanged for the figures it computes itself.
    /// Only Kpi, Contact and TilePosition are dependency properties, so only those three can be set
    /// from XAML bindings.
    /// </summary>
    public sealed class MccKpiTile : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Fires if a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Runs once per type, before any tile is created.
        /// </summary>
        static MccKpiTile()
        {
            // Makes WPF look up the default style keyed by this type instead of the ContentControl
            // style, so the tile's template comes from the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MccKpiTile),
                new FrameworkPropertyMetadata(typeof(MccKpiTile)));
        }

        /// <summary>
        /// Creates a new kpi tile.
        /// </summary>
        public MccKpiTile()
        {
            // Loaded and Unloaded can both fire more than once in a tile's life, for example when
            // its container is rebuilt. The setup and teardown below are written to pair up each
            // time.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            // Replaces the grey field initializer with green. Each Get* method then sets its own
            // background once the tile is loaded.
            KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Green);
            Focusable = true;
            IsTabStop = true;
            FocusVisualStyle = null;
            // With Once, Tab enters the tile a single time and then leaves it. With Contained,
            // arrow keys move focus only among the tile's own children and stop at its edges.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Once);
            KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Contained);
            PreviewKeyDown += new KeyEventHandler(OnPreviewKeyDown);
            GotFocus += new RoutedEventHandler(OnGotFocus);
            IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private bool m_isServerConnected;
        private bool m_initialized;

        private string               m_kpiValue;
        private string               m_kpiDesc1;
        private string               m_kpiDesc2;
        private string               m_kpiTreshold;
        private string               m_clientLanguage;
        private ATCallCenterQueueStrategy m_strategy;
        private object               m_kpiIcon;
        private bool                 m_isSelfSupervisor;
        private bool                 m_canReceiveCalls;
        /// <summary>
        /// Set only by CheckQueueState and read by every Get* method and by GetAccessibleName. Its
        /// setter raises no change notification, so bindings never see it.
        /// </summary>
        private bool                 m_isQueueOfflineOrUnavailable;
        private string               m_hotlineReachabilityToolTip;
        /// <summary>
        /// Values written by the Get* methods: -1 when the queue is offline or unavailable, 0
        /// normal, 2 critical, and 4 for the agents-in-call tile. GetAccessibleName adds its
        /// critical suffix only for 2.
        /// </summary>
        private int                  m_escalationLevel;
        private string               m_reachabilityToday;
                                     
        /// <summary>
        /// Each refresh in GetBusinessHours replaces this with a new read-only wrapper instead of
        /// changing items in place.
        /// </summary>
        private ATReadOnlyObservableCollection<Tuple<string, string>> m_reachableTimes;
        private ATReadOnlyObservableCollection<Tuple<string, string>> m_exclusionTimes;

        /// <summary>
        /// Exists only while a LongestWaitingCall tile is loaded. It is created in OnLoaded and
        /// stopped and set to null in OnUnloaded.
        /// </summary>
        private DispatcherTimer m_longestWaitingCallTimeTimer;
        /// <summary>
        /// One tick per second, so the mm:ss waiting time visibly advances every second.
        /// </summary>
        private static readonly TimeSpan s_intervall = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Static, so every tile in the process takes the same lock while it recomputes its longest
        /// waiting call.
        /// </summary>
        private static readonly object   s_lock      = new object();
        
        /// <summary>
        /// Colour strings passed to BrushConverter. Each conversion creates a new SolidColorBrush
        /// instance.
        /// </summary>
        private const string Green     = "#2A866E";
        private const string Red       = "#B11F22";
        private const string Grey      = "#6F757A";
        private const string White     = "#ffffff";
        private const string DisableGray = "#FFC1C2C3";


        /// <summary>
        /// Created at construction with the synchronization context current at that point.
        /// OnUnloaded disposes it and sets it to null, and OnLoaded creates a new one.
        /// </summary>
        private ATPropertyObserver m_observer = ATPropertyObserver.Create(
            ATPropertyObserver.SourceReference.Strong,
            System.Threading.SynchronizationContext.Current);
        /// <summary>
        /// Watches the server and telephony components for connection and online changes,
        /// separately from the queue and contact observer.
        /// </summary>
        private ATPropertyObserver m_connectionObserver = ATPropertyObserver.Create(
            ATPropertyObserver.SourceReference.Weak,
            System.Threading.SynchronizationContext.Current);

        /// <summary>
        /// Every field initializer and setter assignment of this brush goes through BrushConverter,
        /// so the setter's Equals check compares different brush objects.
        /// </summary>
        private Brush m_kpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Grey);
        /// <summary>
        /// The brush for the kpi background.
        /// </summary>
        public Brush KpiBackground
        {
            get { return m_kpiBackground; }
            set
            {
                // Skips the notification when the same object is assigned again. Comparing against
                // a null new value is fine, but a null stored value would throw here.
                if (m_kpiBackground.Equals(value))
                    return;
                m_kpiBackground = value;
                NotifyPropertyChanged();
            }
        }

        private Brush m_kpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(Grey);
        /// <summary>
        /// The brush for the kpi text.
        /// </summary>
        public Brush KpiForeground
        {
            get { return m_kpiForeground; }
            set
            {
                if (m_kpiForeground.Equals(value))
                    return;
                m_kpiForeground = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The alpha numeric text for the kpi.
        /// </summary>
        public string KpiValue
        {
            get { return m_kpiValue; }
            set
            {
                // Besides notifying bindings, refreshes the screen-reader name, because
                // GetAccessibleName reads KpiValue. KpiDesc1 and KpiDesc2 do not take part in that
                // name, so their setters skip the update.
                if (m_kpiValue == value)
                    return;
                m_kpiValue = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }

        /// <summary>
        /// The descirption for the kpi.
        /// </summary>
        public string KpiDesc1
        {
            get { return m_kpiDesc1; }
            set
            {
                if (m_kpiDesc1 == value)
                    return;
                m_kpiDesc1 = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Registered without a change callback, so changing Kpi after the tile has loaded does not
        /// refresh anything until one of the observed properties changes.
        /// </summary>
        public static readonly DependencyProperty KpiProperty = DependencyProperty.Register(
            "Kpi",
            typeof(CallCenterInfoCategory),
            typeof(MccKpiTile),
            new PropertyMetadata(CallCenterInfoCategory.BusinessHours));
        /// <summary>
        /// The kpi.
        /// </summary>
        public CallCenterInfoCategory Kpi
        {
            get { return (CallCenterInfoCategory)GetValue(KpiProperty); }
            set { SetValue(KpiProperty, value); }
        }

        /// <summary>
        /// An icon for a kpi. (Optional: Depends on the kpi.)
        /// </summary>
        public object KpiIcon
        {
            get { return m_kpiIcon; }
            set
            {
                if (m_kpiIcon == value)
                    return;
                m_kpiIcon = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The description for a kpi.
        /// </summary>
        public string KpiDesc2
        {
            get { return m_kpiDesc2; }
            set
            {
                if (m_kpiDesc2 == value)
                    return;
                m_kpiDesc2 = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A treshold for a kpi.
        /// </summary>
        public string KpiTreshold
        {
            get { return m_kpiTreshold; }
            set
            {
                if (m_kpiTreshold == value)
                    return;
                m_kpiTreshold = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The readable queue strategy.
        /// </summary>
        public ATCallCenterQueueStrategy Strategy
        {
            get { return m_strategy; }
            set
            {
                if (m_strategy == value)
                    return;
                m_strategy = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Reachability This Day for the queue. For eg. \n Monday - Friday 00:01 to 12:15 \n  
        /// </summary>
        public string ReachabilityToday
        {
            get { return m_reachabilityToday; }
            set
            {
                if (m_reachabilityToday == value)
                    return;
                m_reachabilityToday = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }

        /// <summary>
        /// Reachable Times of the queue.
        /// </summary>
        public ATReadOnlyObservableCollection<Tuple<string, string>> ReachableTimes
        {
            get { return m_reachableTimes; }
            set
            {
                // Uses reference equality. GetBusinessHours always passes a new wrapper, so every
                // refresh raises the notification and updates the accessible name.
                if (ReferenceEquals(m_reachableTimes, value))
                    return;
                m_reachableTimes = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }

        /// <summary>
        /// Exclusion times of the queue.
        /// </summary>
        public ATReadOnlyObservableCollection<Tuple<string, string>> ExclusionTimes
        {
            get { return m_exclusionTimes; }
            set
            {
                if (ReferenceEquals(m_exclusionTimes, value))
                    return;
                m_exclusionTimes = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }
        /// <summary>
        /// The escalated level.
        /// </summary>
        public int EscalationLevel
        {
            get { return m_escalationLevel; }
            set
            {
                if (m_escalationLevel == value)
                    return;
                m_escalationLevel = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }

        /// <summary>
        /// The position of the tile.
        /// </summary>
        public string TilePosition
        {
            // Stored here only for bindings or the template. Nothing in this class reads it.
            get { return (string)GetValue(TilePositionProperty); }
            set { SetValue(TilePositionProperty, value); }
        }
        public static readonly DependencyProperty TilePositionProperty =
            DependencyProperty.Register("TilePosition", typeof(string), typeof(MccKpiTile), new PropertyMetadata(null));

        /// <summary>
        /// The user is a supervisor.
        /// </summary>
        public bool IsSelfSupervisor
        {
            get { return m_isSelfSupervisor; }
            set
            {
                if (m_isSelfSupervisor == value)
                    return;
                m_isSelfSupervisor = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }

        /// <summary>
        /// The user can receive calls from current queue.
        /// </summary>
        public bool CanReceiveCalls
        {
            get { return m_canReceiveCalls; }
            set
            {
                if (m_canReceiveCalls == value)
                    return;
                m_canReceiveCalls = value;
                NotifyPropertyChanged();
                UpdateAccessibleName();
            }
        }

        /// <summary>
        /// Is queue offline or unavailable.
        /// </summary>
        internal bool IsQueueOfflineOrUnavailable
        {
            get { return m_isQueueOfflineOrUnavailable; }
            set
            {
                // Raises no PropertyChanged, unlike the other setters.
                if (m_isQueueOfflineOrUnavailable == value)
                    return;
                m_isQueueOfflineOrUnavailable = value;
            }
        }

        /// <summary>
        /// The hotline reachability tooltip info.
        /// </summary>
        public string HotlineReachabilityToolTip
        {
            get { return m_hotlineReachabilityToolTip; }
            set
            {
                if (m_hotlineReachabilityToolTip == value)
                    return;
                m_hotlineReachabilityToolTip = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Filled by the messenger callback in OnLoaded and cleared in OnUnloaded. It is used only
        /// during OnLoaded to reach the server, telephony and configuration components.
        /// </summary>
        private XPhoneClient m_model;

        /// <summary>
        /// The contact whiche needs to be observed.
        /// </summary>
        public XPContact Contact
        {
            // Read when the tile loads and on every refresh. No change callback is registered, so
            // assigning a different contact after load does not move the observers to it.
            get { return (XPContact)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        /// <summary>
        /// Dependency property for contact.
        /// </summary>
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register("Contact", typeof(XPContact), typeof(MccKpiTile), new PropertyMetadata(null));


        /// <summary>
        /// Gets the client language.
        /// </summary>
        public string ClientLanguage
        {
            get { return m_clientLanguage; }
            set
            {
                // When the stored language is null the check falls through, so assigning null to a
                // null field still raises a notification, and the first real value always does.
                if (m_clientLanguage != null && m_clientLanguage.Equals(value))
                    return;
                m_clientLanguage = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The current user's entry in the contact's queue, found in OnLoaded. It is held so its
        /// PropertiesChanged handler can be detached in OnUnloaded.
        /// </summary>
        private ATCallCenterUser m_selfUser; 

        #region methods

        /// <summary>
        /// Triggert the INotifyPropertyChanged event.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName]string a_info = "")
        {
            // CallerMemberName fills in the calling property's name. For example, the KpiValue
            // setter raises the event for "KpiValue".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_info));
        }

        /// <summary>
        /// OnLoaded Event.
        /// </summary>
        private void OnLoaded(object a_sender, RoutedEventArgs a_args)
        {
            // Set only after a full successful setup with a contact, so a repeated Loaded does not
            // register observers or sources twice.
            if (m_initialized) return;

            // After an unload both observers are null. They are rebuilt here with the
            // synchronization context of the current Loaded call.
            if (m_observer == null)
                m_observer = ATPropertyObserver.Create(
                    ATPropertyObserver.SourceReference.Strong,
                    System.Threading.SynchronizationContext.Current);
            
            if (m_connectionObserver == null)
                m_connectionObserver = ATPropertyObserver.Create(
                    ATPropertyObserver.SourceReference.Weak,
                    System.Threading.SynchronizationContext.Current);

            try
            {
                //get the model
                m_model = null;
                // MvvmLight's Messenger.Send calls recipients synchronously, so the callback has
                // already stored the model, or left it null, by the next line.
                Messenger.Default.Send(GetModelCallbackMessage.GetModel(a_res => m_model = a_res));
                if (m_model == null)
                {
                    Log.Control.ERROR("Model is null");
                    return;
                }

                // Apply enhanced focus visual for high contrast mode accessibility
                AccessibilityHelper.ApplyEnhancedFocusVisualStyle(this);

                // The three connection handlers are registered only while this observer's
                // registration is still open. Each later load adds its sources again.
                if (!m_connectionObserver.IsRegistrationCompleted)
                {
                    m_connectionObserver.RegisterHandler<XPComponentServer>(
                        XPComponentServer.ConnectionStateProperty,
                        OnServerConnectionStateChanged);

                    m_connectionObserver.RegisterHandler<XPComponentTelephony>(
                        XPComponentTelephony.IsOnlineProperty,
                        (a_s, a_c) => RefreshKpi());

                    m_connectionObserver.RegisterHandler<XPComponentTelephony>(
                        XPComponentTelephony.ActiveDeviceOnlineProperty,
                        (a_s, a_c) => RefreshKpi());
                }

                // Both components are observed whatever Kpi is chosen, because going online or
                // coming back from a disconnect should refresh any tile.
                m_connectionObserver.AddSource(m_model.GetComponent<XPComponentServer>());
                m_connectionObserver.AddSource(m_model.GetComponent<XPComponentTelephony>());
                // A missing configuration component leaves ClientLanguage unchanged.
                var configComponent = m_model.GetComponent<XPComponentConfiguration>();
                if (configComponent != null)
                    ClientLanguage = configComponent.MasterData.Language;

                XPContact contact = Contact;
                // The null-conditional chain leaves m_selfUser null when there is no contact,
                // call-center info or queue. The cumulated-state tile then treats the user as
                // having no agent.
                m_selfUser = contact?.CallCenterInfo?.Queue?.FindSelfUser();

                // Attached once per successful load and detached in OnUnloaded, so handlers do not
                // pile up across reloads.
                if (m_selfUser != null)
                {
                    m_selfUser.PropertiesChanged += SelfUserOnPropertiesChanged;
                }

                // Without a contact the switch and all queue registrations are skipped and
                // m_initialized stays false, so the next Loaded tries the whole setup again.
                var kpi = Kpi;
                if (contact != null && !string.IsNullOrEmpty(kpi.ToString()))
                {
                    CheckQueueState();
                    switch (kpi)
                    {
                        case CallCenterInfoCategory.LongestWaitingCall:
                            // These two handlers go into the same registration batch as the shared
                            // ones below, because CompleteRegistration is only called after them.
                            if (!m_observer.IsRegistrationCompleted)
                            {
                                m_observer.RegisterHandler<ATCallCenterQueue>(
                                    ATCallCenterQueue.WaitingTimeProperty,
                                    OnLongestWaitingCallChanged);

                                m_observer.RegisterHandler<ATCallCenterQueue>(
                                    ATCallCenterQueue.IsWaitingTimeCriticalProperty,
                                    OnLongestWaitingCallChanged);
                            }
                            // The DispatcherTimer constructor that takes a callback starts the
                            // timer at once. GetLongestWaitingCallKpi stops and restarts this
                            // timer, so the timer has to exist before that
                            // method first runs.
                            if (m_longestWaitingCallTimeTimer == null)
                            {
                                // create a timer that renders once every n ms   
                                m_longestWaitingCallTimeTimer = new DispatcherTimer(
                                    s_intervall, DispatcherPriority.Background, this.GetLongestWaitingCallKpi,
                                    Dispatcher.CurrentDispatcher);
                            }
                            // must be called after registration of observer!!!
                            GetLongestWaitingCallKpi();
                            break;
                        case CallCenterInfoCategory.AmountOfWaitingCalls:
                            GetAmountOfWaitingCallsKpi();
                            break;
                        case CallCenterInfoCategory.AvailableAgentsCount:
                            GetAvailableAgentsCountKpi();
                            break;
                        case CallCenterInfoCategory.AgentsInCallCount:
                            GetAgentsInCallCountKpi();
                            break;
                        case CallCenterInfoCategory.MyCumulatedQueueState:
                            GetMyCumulatedQueueState();
                            break;
                        case CallCenterInfoCategory.DistributionStrategy:
                            GetStrategy();
                            break;
                        case CallCenterInfoCategory.BusinessHours:
                        case CallCenterInfoCategory.ReachabilityToday:
                        case CallCenterInfoCategory.ExcludingBusinessHours:
                            GetBusinessHours();
                            break;
                        
                        case CallCenterInfoCategory.MyRole:
                            GetMyCumulatedQueueState();
                            break;
                    }

                    // The registration is done once per observer instance. Because OnUnloaded
                    // disposes the observer, a reload registers everything again on the new one.
                    if (!m_observer.IsRegistrationCompleted)
                    {
                        //set the binding
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.AvailableAgentCountProperty,
                            OnAvailableAgentCountChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.IsAgentAvailabilityCriticalProperty,
                            OnAvailableAgentCountChanged);

                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.CallCountProperty,
                            OnAmountOfWaitingCallsChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.IsCriticalCallCountProperty,
                            OnCriticalCalCountChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.AnsweredCallCountProperty,
                            OnAmountOfWaitingCallsChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.StrategyProperty,
                            OnStrategyChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.ScheduledWeekProperty,
                            OnScheduledWeekChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                           ATCallCenterQueue.AgentsInAQueueCallCountProperty,
                           OnAgentsInAQueueCallCountChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.KPICriticalAvailableAgentThresholdProperty,
                            OnKpiCriticalAvailableAgentThresholdChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.KPICriticalCallerThresholdProperty,
                            OnCriticalCallerThresholdChanged);
                       
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterQueue.KPICriticalWaitingTimeThresholdProperty,
                            OnCriticalWaitingTimeThresholdChanged);

                        m_observer.RegisterHandler<XPContact>(
                            XPContact.PresenceCallCenterStateProperty,
                            OnPresenceCallCenterStateChanged);
                        
                        m_observer.RegisterHandler<XPContactCallCenterInfo>(
                            XPContactCallCenterInfo.QueueProperty,
                            OnQueueChanged);
                        
                        m_observer.RegisterHandler<ATCallCenterQueue>(
                            ATCallCenterObservableBase.ObjectStateProperty,
                            OnQueueObjectStateChanged);

                        // After this call IsRegistrationCompleted is true, so the guarded blocks
                        // above and below are skipped while this observer instance lives.
                        m_observer.CompleteRegistration();
                    }

                    // The contact and its call-center info are sources so that changes to the
                    // presence state and to the Queue reference reach
                    // OnPresenceCallCenterStateChanged and OnQueueChanged.
                    m_observer.AddSource(Contact.CallCenterInfo);
                    m_observer.AddSource(contact);
                    // Uses AddOrReplaceSource for the queue, which OnQueueChanged also calls when
                    // the contact is moved to another queue.
                    m_observer.AddOrReplaceSource(Contact.CallCenterInfo.Queue);

                    // Reached only when no exception was thrown above. A failure is logged and
                    // leaves the tile uninitialized for the next Loaded.
                    m_initialized = true;
                }
            }
            catch (Exception e)
            {
                Log.Control.ERROR(e);
            }
        }
        
        /// <summary>
        /// OnUnloaded Event.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The key, focus and visibility handlers of the constructor stay attached, so a tile
                // that is loaded again keeps its keyboard and accessibility behaviour.
                if(m_longestWaitingCallTimeTimer!=null)
                {
                    // Stopping and dropping the timer ends the one-second ticks. OnLoaded creates
                    // a new timer if the tile loads again.
                    m_longestWaitingCallTimeTimer.Stop();
                    m_longestWaitingCallTimeTimer = null;
                }

                // Disposing the observers detaches them from the queue, contact and components.
                // They are then set to null so OnLoaded knows to create new ones.
                m_observer?.SafeDispose();
                m_observer = null;

                m_connectionObserver?.SafeDispose();
                m_connectionObserver = null;

                // Detaches the handler before the reference is dropped, so the self user no longer
                // calls back into an unloaded tile.
                if (m_selfUser != null)
                {
                    m_selfUser.PropertiesChanged -= SelfUserOnPropertiesChanged;
                }
                m_selfUser = null;
                m_model = null;

                // Cleared last, so the next Loaded goes through the whole setup.
                m_initialized = false;
            }
            catch (Exception ex)
            {
                Log.Control.ERROR(ex);
            }
        }

        /// <summary>
        /// Event handler for when connection with server is changed.
        /// </summary>
        private void OnServerConnectionStateChanged(XPComponentServer a_server, PropertyChangedEventArgs a_args)
        {
            try
            {
                Log.Control.INFO("ConnectionState changed to " + a_server.ConnectionState);
                // Only the Connected state counts as connected. Every other ATConnectionState
                // value stores false here.
                m_isServerConnected = a_server.ConnectionState == (ATConnectionState.Connected);
                // Only the switch to Connected triggers a refresh. Losing the connection leaves the
                // last figures on the tile.
                if (m_isServerConnected)
                    RefreshKpi();
            }
            catch (Exception e)
            {
                Log.Control.ERROR(e);
            }
        }

        /// <summary>
        /// Refreshes the kpi.
        /// </summary>
        private void RefreshKpi()
        {
            // Repeats OnLoaded's dispatch on Kpi without any registration work. LongestWaitingCall
            // reuses the timer that already exists instead of creating one.
            XPContact contact = Contact;
            var kpi = Kpi;
            // Without a contact nothing is recomputed and the tile keeps its previous figures.
            if (contact != null && !string.IsNullOrEmpty(kpi.ToString()))
            {
                // Has to run before the switch, because every Get* method branches on
                // IsQueueOfflineOrUnavailable.
                CheckQueueState();
                switch (kpi)
                {
                    case CallCenterInfoCategory.LongestWaitingCall:
                        GetLongestWaitingCallKpi();
                        break;
                    case CallCenterInfoCategory.AmountOfWaitingCalls:
                        GetAmountOfWaitingCallsKpi();
                        break;
                    case CallCenterInfoCategory.AvailableAgentsCount:
                            GetAvailableAgentsCountKpi();
                        break;
                    case CallCenterInfoCategory.AgentsInCallCount:
                        GetAgentsInCallCountKpi();
                        break;
                    case CallCenterInfoCategory.MyCumulatedQueueState:
                        GetMyCumulatedQueueState();
                        break;
                    case CallCenterInfoCategory.DistributionStrategy:
                        GetStrategy();
                        break;
                    case CallCenterInfoCategory.BusinessHours:
                    case CallCenterInfoCategory.ReachabilityToday:
                    case CallCenterInfoCategory.ExcludingBusinessHours:
                        GetBusinessHours();
                        break;
                    case CallCenterInfoCategory.MyRole:
                        GetMyCumulatedQueueState();
                        break;
                }
            }
        }

        private void CheckQueueState()
        {
            // A queue whose object state is Offline, or whose queue state is Unavailable, counts
            // as unusable. A missing queue makes both comparisons false, so the flag ends up
            // false.
            if (Contact?.CallCenterInfo?.Queue?.ObjectState == ATCallCenterObjectState.Offline ||
                Contact?.CallCenterInfo?.Queue?.State == ATCallCenterQueueState.Unavailable)
            {
                IsQueueOfflineOrUnavailable = true;
            }
            else
            {
                IsQueueOfflineOrUnavailable = false;
            }
        }

        /// <summary>
        /// Gets called every time when the presence call center state changes.
        /// </summary>
        private void OnPresenceCallCenterStateChanged(XPContact a_state, PropertyChangedEventArgs a_args)
        {
            // Posts RefreshKpi to the application dispatcher at ContextIdle instead of running it
            // inside the observer callback. Several changes in a row each queue their own refresh.
            // When Application.Current.Dispatcher is null nothing happens.
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the critical call count changes.
        /// </summary>
        private void OnCriticalCalCountChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the critical waiting time threshold changes.
        /// </summary>
        private void OnCriticalWaitingTimeThresholdChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the critical caller threshold changes.
        /// </summary>
        private void OnCriticalCallerThresholdChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the critical availible agent threshold changes.
        /// </summary>
        private void OnKpiCriticalAvailableAgentThresholdChanged(ATCallCenterQueue a_arg1,
            PropertyChangedEventArgs a_arg2)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the avility state changed.
        /// </summary>
        private void OnCallsOnCollectionChanged(object a_sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_e)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the agents in a queue changes.
        /// </summary>
        private void OnAgentsInAQueueCallCountChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        private void OnQueueObjectStateChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time the queue changes.
        /// </summary>
        private void OnQueueChanged(XPContactCallCenterInfo a_arg1, PropertyChangedEventArgs a_arg2)
        {
            // Moves the observer from the old queue to the new one before the refresh, so later
            // queue changes are reported for the queue now shown.
            m_observer.AddOrReplaceSource(a_arg1.Queue);
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the distribution strategy changes.
        /// </summary>
        private void OnStrategyChanged(ATCallCenterQueue a_queue, PropertyChangedEventArgs a_e)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the waiting calls state changes.
        /// </summary>
        private void OnAmountOfWaitingCallsChanged(ATCallCenterQueue a_queue, PropertyChangedEventArgs a_e)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets called every time when the scheduled week changes.
        /// </summary>
        private void OnScheduledWeekChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
        {
            // Runs synchronously on the observer's callback instead of being posted, and
            // recomputes the business hours whatever the Kpi is.
            GetBusinessHours();
        }

        /// <summary>
        /// Gets called every time when the longest waiting call state changes.
        /// </summary>
        private void OnLongestWaitingCallChanged(ATCallCenterQueue a_queue, PropertyChangedEventArgs a_e)
        {
            // Also runs synchronously. GetLongestWaitingCallKpi takes the static lock and stops
            // and restarts the timer itself.
            GetLongestWaitingCallKpi();
        }

        /// <summary>
        /// Gets called every time when the agent availability state changes.
        /// </summary>
        private void OnAvailableAgentCountChanged(ATCallCenterQueue a_queue, PropertyChangedEventArgs a_e)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        /// <summary>
        /// Gets the business hours.
        /// </summary>
        private void GetBusinessHours()
        {
            XPContact ctx = Contact;

            // Converts the queue's schedule to the machine's local time zone before any strings
            // are built, so all three texts show local times.
            IATScheduledWeekReadonly week = ctx?.CallCenterInfo?.Queue?.ScheduledWeek?.ConvertToTimeZoneInfo(TimeZoneInfo.Local);

            // A missing schedule at any step of the chain clears all three texts, and each cleared
            // setter refreshes the accessible name.
            if (week == null)
            {
                ReachabilityToday = null;
                ReachableTimes = null;
                ExclusionTimes = null;
                return;
            }

            // create reachability today string
            ReachabilityToday = week.GetTodayBusinessHoursString();

            // create regular business hours collection
            var reachableColl = new ATObservableCollection<Tuple<string, string>>(true);
            // Each pair deconstructs into a day text and a time text, which become Item1 and Item2
            // of the tuple that GetAccessibleName reads.
            foreach (var (day, time) in week.GetRegularBusinessHoursString())
            {
                reachableColl.Add(new Tuple<string, string>(day, time));
            }
            // Wraps the new collection in a read-only view before publishing it. The reference
            // check in the setter always sees a new object.
            ReachableTimes = new ATReadOnlyObservableCollection<Tuple<string, string>>(reachableColl);

            // create exclusions
            var exclusionColl = new ATObservableCollection<Tuple<string, string>>(true);
            foreach (var (day, time) in week.GetExclusionsString())
            {
                exclusionColl.Add(new Tuple<string, string>(day, time));
            }
            // Built the same way as the regular hours, from GetExclusionsString, for the
            // ExcludingBusinessHours tile.
            ExclusionTimes = new ATReadOnlyObservableCollection<Tuple<string, string>>(exclusionColl);
        }

        /// <summary>
        /// Gets the longest waiting call from the dispatcher timer.
        /// </summary>
        private void GetLongestWaitingCallKpi(object a_state, EventArgs a_e)
        {
            GetLongestWaitingCallKpi();
        }


        /// <summary>
        /// Gets the distribution strategy of the queue.
        /// </summary>
        private void GetStrategy()
        {
            XPContact ctx = Contact;
            var strategy = ctx?.CallCenterInfo?.Queue?.Strategy;
            // A missing contact, info or queue gives null and leaves the previous Strategy in
            // place.
            if (strategy == null)
                return;

            Strategy = strategy.Value;
        }

        /// <summary>
        /// Gets the longest waiting call of the queue.
        /// </summary>
        private void GetLongestWaitingCallKpi()
        {
            // Holding the static lock means a timer tick and an observer callback never run this
            // body at the same time, on this tile or on any other.
            lock (s_lock)
            {
                // The timer is paused during the update and started again at the end, so a tick
                // cannot fire while the values are only half written.
                m_longestWaitingCallTimeTimer?.Stop();
                // -1 is the starting value. Each path below that finds the queue reachable
                // overwrites it with 0 or 2.
                EscalationLevel = -1;
                KpiDesc1 = Resource.TeamDeskQueueCallerWaitingTime;
                XPContact ctx = Contact;
                // Shows the configured critical threshold in whole seconds. For example, a
                // threshold of 90 seconds gives "90" followed by the seconds text. With no queue
                // the number part is empty.
                KpiTreshold = string.Format($"{ctx?.CallCenterInfo?.Queue?.KPICriticalWaitingTimeThreshold.TotalSeconds} {Resource.TeamDeskSeconds}");
                // In this branch the early return skips the Start call at the end, so the timer
                // stays stopped until another refresh runs this method with the queue available.
                if (IsQueueOfflineOrUnavailable)
                {
                    KpiValue = "";
                    KpiIcon = Application.Current.Resources["TeamDeskWaitingTimeKpiGreyDrawingBrush"];
                    KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Grey);
                    return;
                }
                else
                {
                    // Default shown when the queue has no calls. GetAccessibleName reads "00:00"
                    // as no waiting call.
                    KpiValue = "00:00";
                    KpiDesc2 = Resource.TeamDeskKpiDescriptionLongestWaitingCall;
                    // Checks both null and an empty call list, because Min would throw on an empty
                    // sequence.
                    if (ctx?.CallCenterInfo?.Queue?.Calls != null && 
                        ctx?.CallCenterInfo?.Queue?.Calls.Count > 0)
                    {
                        var now = DateTime.Now;
                        // The earliest JoinedTime, in local time, belongs to the caller who has
                        // waited longest.
                        var longestCall = ctx.CallCenterInfo.Queue.Calls.Min(m => m.JoinedTime.ToLocalTime());
                        var timeSpan = now - longestCall;
                        // If a join time is later than now, for example because clocks differ, the
                        // result is negative and is clamped to zero so "00:00" is shown instead.
                        if (timeSpan.CompareTo(TimeSpan.Zero) < 0)
                            timeSpan = TimeSpan.Zero;

                        // The queue decides whether the wait is critical. This method only maps
                        // that flag to red with level 2, or to grey with level 0.
                        if (ctx.CallCenterInfo.Queue.IsWaitingTimeCritical)
                        {
                            EscalationLevel = 2;
                            KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Red);
                            KpiIcon = Application.Current.Resources["TeamDeskWaitingTimeKpiRedDrawingBrush"];
                        }
                        else
                        {
                            EscalationLevel = 0;
                            KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Grey);
                            KpiIcon = Application.Current.Resources["TeamDeskWaitingTimeKpiGreenDrawingBrush"];
                        }
                        // toggle between h:mm:ss and mm:ss whether 
                        if (timeSpan.TotalMinutes > 59)
                        {
                            // Any span over 59 whole minutes uses the hour form. For example, 59
                            // min 30 s has TotalMinutes 59.5 and shows "00:59:30", while 12 min 5
                            // s shows "12:05".
                            KpiValue = $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
                        }
                        else
                        {
                            // The Minutes component is at most 59 here, so two digits are always
                            // enough.
                            KpiValue = $"{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
                        }
                    }
                    else
                    {
                        // An empty queue is level 0 with the green icon. Foreground is also set to
                        // grey here, unlike the branches with calls.
                        EscalationLevel = 0;
                        KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Grey);
                        KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(Grey);
                        KpiIcon = Application.Current.Resources["TeamDeskWaitingTimeKpiGreenDrawingBrush"];
                    }
                }
                // Starting the timer again means the next tick comes about one second after this
                // update finished.
                m_longestWaitingCallTimeTimer?.Start();
            }
        }

        /// <summary>
        /// Gets the amount of waiting calls of the queue.
        /// </summary>
        private void GetAmountOfWaitingCallsKpi()
        {
            XPContact ctx = Contact;
            // Every field is first set to a neutral value, so a queue that is missing but not
            // offline ends with an empty value and the grey icon.
            KpiBackground = Brushes.Transparent;
            KpiDesc1 = Resource.TeamDeskWaitingCaller;
            KpiDesc2 = Resource.TeamDeskKpiDescriptionWaitingCallers;
            KpiIcon = Application.Current.Resources["TeamDeskWaitingCallsKpiGreyDrawingBrush"];
            KpiValue = "";
            // Offline or unavailable wins over live counts. The tile shows "00" in the disabled
            // colour with level -1.
            if (IsQueueOfflineOrUnavailable)
            {
                EscalationLevel = -1;
                KpiIcon = Application.Current.Resources["TeamDeskWaitingCallsKpiDisabledDrawingBrush"];
                KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(DisableGray);
                // The threshold text is not updated in this branch, so it keeps the value from the
                // last refresh.
                KpiValue = $"00";
            }
            else if (ctx?.CallCenterInfo?.Queue != null)
            {
                var value = ctx.CallCenterInfo.Queue.CallCount;
                // The "00" format pads to at least two digits. For example, 7 shows "07", 12 shows
                // "12" and 123 shows "123".
                KpiValue = $"{value:00}";

                // Exactly 1 picks the singular caller text. Every other value, including 0, picks
                // the plural.
                if (ctx?.CallCenterInfo?.Queue?.KPICriticalCallerThreshold == 1)
                    KpiTreshold = $"{ctx.CallCenterInfo.Queue.KPICriticalCallerThreshold} {Resource.TeamDeskKpiWaitingCaller}";
                else
                    KpiTreshold = $"{ctx.CallCenterInfo.Queue.KPICriticalCallerThreshold} {Resource.TeamDeskKpiWaitingCallers}";

                // Critical turns the number red with level 2. Otherwise it is green with level 0.
                // The background stays transparent in both cases.
                if (ctx?.CallCenterInfo?.Queue?.IsCriticalCallCount == true)
                {
                    EscalationLevel = 2;
                    KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(Red);
                    KpiIcon = Application.Current.Resources["TeamDeskWaitingCallsKpiRedDrawingBrush"];
                }
                else
                {
                    EscalationLevel = 0;
                    KpiIcon = Application.Current.Resources["TeamDeskWaitingCallsKpiGreenDrawingBrush"];
                    KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(Green);
                }
            }
        }

        /// <summary>
        /// Gets the amount of agents in a call of the current queue.
        /// </summary>
        private void GetAgentsInCallCountKpi()
        {
            XPContact ctx = Contact;
            // Level 4 is kept unless the queue is offline. This tile has no critical state and
            // shows no threshold.
            EscalationLevel = 4;
            KpiDesc1 = Resource.TeamDeskInCall;
            KpiDesc2 = Resource.TeamDeskKpiDescriotionSpeaking;
            KpiTreshold = Resource.TeamDeskNoTreshold;
            KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(Green);
            // When any step of the chain is null the interpolation gives an empty string.
            // Otherwise the count is padded to two digits, for example 3 shows "03".
            KpiValue = $"{ctx?.CallCenterInfo?.Queue?.AgentsInAQueueCallCount:00}" ?? "";
            KpiIcon = Application.Current.Resources["TeamDeskAgentsInCallKpiGreyDrawingBrush"];
            // Offline overrides the values just set: disabled icon and background, level -1 and
            // "00".
            if (IsQueueOfflineOrUnavailable)
            {
                EscalationLevel = -1;
                KpiIcon = Application.Current.Resources["TeamDeskAgentsInCallKpiDisabledDrawingBrush"];
                KpiBackground = (SolidColorBrush)new BrushConverter().ConvertFrom(DisableGray);
                KpiValue = $"00";
            }
        }

        /// <summary>
        /// Gets the amount of available agents of the current queue.
        /// </summary>
        private void GetAvailableAgentsCountKpi()
        {
            XPContact ctx = Contact;
            // Like the waiting-calls tile, the figure shows only through its foreground colour.
            // The background is transparent.
            KpiBackground = Brushes.Transparent;
            KpiDesc1 = Resource.TeamDeskReady;
            KpiDesc2 = Resource.TeamDeskKpiDescriptionReady;
            if (IsQueueOfflineOrUnavailable)
            {
                EscalationLevel = -1;
                KpiIcon = Application.Current.Resources["TeamDeskAvailableAgentsKpiDisabledDrawingBrush"];
                KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(DisableGray);
                KpiValue = $"00";
            }
            else
            {
                // Stays null when the queue chain is missing. The last line then shows "00"
                // instead of an empty text.
                var value = ctx?.CallCenterInfo?.Queue?.AvailableAgentCount;

                // Singular text only for a threshold of exactly 1, as on the waiting-calls tile.
                if (ctx?.CallCenterInfo?.Queue?.KPICriticalAvailableAgentThreshold == 1)
                    KpiTreshold = $"{ctx.CallCenterInfo.Queue.KPICriticalAvailableAgentThreshold} {Resource.TeamDeskReadyMember}";
                else
                    KpiTreshold = $"{ctx?.CallCenterInfo?.Queue?.KPICriticalAvailableAgentThreshold} {Resource.TeamDeskReadyMembers}";

                if (ctx?.CallCenterInfo?.Queue?.IsAgentAvailabilityCritical == true)
                {
                    EscalationLevel = 2;
                    KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(Red);
                    KpiIcon = Application.Current.Resources["TeamDeskAvailableAgentsKpiRedDrawingBrush"];
                }
                else
                {
                    EscalationLevel = 0;
                    KpiForeground = (SolidColorBrush)new BrushConverter().ConvertFrom(Green);
                    KpiIcon = Application.Current.Resources["TeamDeskAvailableAgentsKpiGreenDrawingBrush"];
                }

                // For example, 4 available agents show "04" and a missing queue shows "00".
                KpiValue = value != null ? $"{value:00}" : $"00";
            }
        }

        /// <summary>
        /// Computes the cumulated agent queue state from different properties.
        /// </summary>
        private void GetMyCumulatedQueueState()
        {
            XPContact ctx = Contact;
            var self = m_selfUser;

            // True only if the self user, its agent and the Available state are all present. Any
            // null along the way gives false.
            var selfAgentAvailable = self?.Agent?.State == ATCallCenterAgentSimpleState.Available;
            // The queue counts as logged in only when the contact's presence says Available and
            // the queue object is Online.
            var queueLoggedIn = ctx?.PresenceCallCenterState?.QueueState == ATCallCenterQueueState.Available &&
                                ctx?.CallCenterInfo?.Queue?.ObjectState == ATCallCenterObjectState.Online;
            var queueDeleted = ctx?.CallCenterInfo?.Queue?.ObjectState == ATCallCenterObjectState.Offline;
            // All three conditions must hold. For example, an available agent whose presence queue
            // state is Busy still cannot receive calls.
            CanReceiveCalls = selfAgentAvailable && queueLoggedIn && !queueDeleted;

            if (CanReceiveCalls)
            {
                KpiIcon = Application.Current.Resources["TeamDeskAvailableAgentsKpiGrayDrawingBrush"];
                HotlineReachabilityToolTip = Resource.TeamDeskHotlineToolTipCallsArrive;
            }
            else
            {
                KpiIcon = Application.Current.Resources["TeamDeskCanNotReceiveCallKpiDrawingBrush"];
                // These checks run one after another without else, so a later match overwrites an
                // earlier one. Order of precedence, highest first: queue offline, presence Busy,
                // no agent, agent not available.
                if (m_selfUser?.Agent?.State != ATCallCenterAgentSimpleState.Available)
                    HotlineReachabilityToolTip = Resource.TeamDeskHotlineToolTipStatus;
                if (m_selfUser?.Agent == null)
                    HotlineReachabilityToolTip = Resource.TeamDeskHotlineToolTipAgent;
                if (ctx?.PresenceCallCenterState?.QueueState == ATCallCenterQueueState.Busy)
                    HotlineReachabilityToolTip = Resource.TeamDeskHotlineToolTipBusy;
                // Example: an agent with no Agent object in a deleted queue first gets the status
                // text, then the agent text, and finally the offline text.
                if (queueDeleted)
                    HotlineReachabilityToolTip = Resource.TeamDeskMemberNotReachableHotlineOffline;
            }

            // A missing self user counts as not a supervisor.
            if (m_selfUser != null &&
                m_selfUser.IsSuperVisor)
            {
                IsSelfSupervisor = true;
            }
            else
            {
                IsSelfSupervisor = false;
            }
        }
        #endregion

        private void SelfUserOnPropertiesChanged(object a_sender, PropertiesChangedEventArgs a_e)
        {
            // Any change on the self user, such as its agent state, queues a full refresh, because
            // the cumulated-state and role tiles depend on it.
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(RefreshKpi));
        }

        #region Accessibility

        /// <summary>
        /// Gets the accessible name for screen readers.
        /// </summary>
        public string AccessibleName => GetAccessibleName();

        /// <summary>
        /// Handles key presses for accessibility compliance.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallow Enter and Space keys to prevent focus loss to OS
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                // Marking the preview event handled stops the KeyDown for these keys from reaching
                // the tile's children and from bubbling to parent elements.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles focus events for accessibility compliance.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Force accessible name update when component receives focus
            UpdateAccessibleName();
            
            // If focus is on an inner element, ensure it has proper accessibility
            if (e.OriginalSource is FrameworkElement focusedElement && focusedElement != this)
            {
                // The inner element gets the tile's name, so a screen reader announces the figure
                // whichever part of the tile holds focus.
                var elementAccessibleName = GetAccessibleName();
                if (!string.IsNullOrEmpty(elementAccessibleName))
                {
                    // Skipped when the name is empty, so an inner element keeps any name it
                    // already has.
                    AutomationProperties.SetName(focusedElement, elementAccessibleName);
                }
            }
        }

        /// <summary>
        /// Handles keyboard focus changes within the component.
        /// </summary>
        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only keyboard focus entering the tile updates the names. When focus leaves, nothing
            // happens.
            if ((bool)e.NewValue)
            {
                // Update accessible name when keyboard focus enters
                UpdateAccessibleName();
                
                // Find and update focused child element if any
                if (Keyboard.FocusedElement is FrameworkElement focusedElement && focusedElement != this)
                {
                    var elementAccessibleName = GetAccessibleName();
                    if (!string.IsNullOrEmpty(elementAccessibleName))
                    {
                        AutomationProperties.SetName(focusedElement, elementAccessibleName);
                    }
                }
            }
        }

        /// <summary>
        /// Handles visibility changes for screen reader compatibility.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden tiles are reported as offscreen to UI Automation, and visible ones fall back
            // to the default offscreen behaviour.
            var isVisible = (bool)e.NewValue;
            
            // Update automation element state for screen reader compatibility
            AutomationProperties.SetIsOffscreenBehavior(this, 
                isVisible ? IsOffscreenBehavior.Default : IsOffscreenBehavior.Offscreen);
            
            // Clear accessible name when offscreen to prevent confusion
            if (!isVisible)
            {
                // Only the name is cleared on hiding. It is rebuilt by the next
                // UpdateAccessibleName after the tile is shown again and a value changes or focus
                // arrives.
                AutomationProperties.SetName(this, "");
            }
        }

        /// <summary>
        /// Updates the accessible name based on current state.
        /// </summary>
        private void UpdateAccessibleName()
        {
            // Property setters run before the tile is loaded, for example during OnLoaded's first
            // refresh, and this guard skips the automation work until then.
            if (!IsLoaded) return;
            
            // Check visibility state for screen reader compatibility
            if (Visibility != Visibility.Visible || !IsVisible)
            {
                // Clear accessibility properties when not visible/accessible
                AutomationProperties.SetAccessKey(this, "");
                AutomationProperties.SetName(this, "");
                return;
            }
            
            try
            {
                var accessibleName = GetAccessibleName();
                // Always sets the name, but raises automation events only while keyboard focus is
                // inside the tile, so unfocused tiles update silently.
                AutomationProperties.SetName(this, accessibleName);
                
                // Enhanced screen reader support with automation events
                if (IsKeyboardFocusWithin)
                {
                    // Uses the existing peer when there is one and otherwise asks WPF to create it
                    // through OnCreateAutomationPeer.
                    var peer = UIElementAutomationPeer.FromElement(this) 
                              ?? UIElementAutomationPeer.CreatePeerForElement(this);
                    if (peer != null)
                    {
                        // Raise property changed event for enhanced screen reader announcement
                        peer.RaisePropertyChangedEvent(
                            AutomationElementIdentifiers.NameProperty, "", accessibleName);
                        
                        // Only raise events if there are subscribers to avoid unnecessary processing
                        if (AutomationPeer.ListenerExists(AutomationEvents.AutomationFocusChanged))
                        {
                            // Raising a focus-changed event while focus stays on the tile makes
                            // screen readers read the new name again.
                            peer.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Silent failure for accessibility to prevent application crashes
            }
        }

        /// <summary>
        /// Gets the accessible name based on component state.
        /// </summary>
        private string GetAccessibleName()
        {
            // Built from the display properties the Get* methods set, not from the queue, so it
            // always matches what the tile currently shows.
            var accessibleName = new System.Text.StringBuilder();
            
            switch (Kpi)
            {
                case CallCenterInfoCategory.LongestWaitingCall:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileLongestWaitingCall);
                    // Accepts both forms the waiting-time method writes. "12:05" parses as mm:ss,
                    // and "01:05:09" fails mm:ss and parses as hh:mm:ss.
                    if (!string.IsNullOrEmpty(KpiValue) && KpiValue != "00:00" &&
                        TimeSpan.TryParseExact(KpiValue, new[] { @"mm\:ss", @"hh\:mm\:ss" }, null, out var timeSpan))
                    {
                        // Hours are folded into minutes. For example, "01:05:09" is read as 65
                        // minutes and 9 seconds.
                        accessibleName.Append($": {(int)timeSpan.TotalMinutes} {Resource.ScreenReader_MccKpiTileLongestWaitingCallMinutes} - {timeSpan.Seconds} {Resource.ScreenReader_MccKpiTileLongestWaitingCallSeconds}");
                    }
                    else
                    {
                        // Used for an empty value, for "00:00", and for any text that does not
                        // parse.
                        accessibleName.Append(" " + Resource.ScreenReader_MccKpiTileLongestWaitingCallNone);
                    }
                    if (EscalationLevel == 2)
                    {
                        accessibleName.Append(" - " + Resource.ScreenReader_MccKpiTileCritical);
                    }
                    break;
                    
                case CallCenterInfoCategory.AmountOfWaitingCalls:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileWaitingCalls);
                    if (!string.IsNullOrEmpty(KpiValue))
                    {
                        // Turns the padded text back into a number, so "07" is read as 7.
                        accessibleName.Append($": {Convert.ToInt32(KpiValue)}");
                    }
                    if (EscalationLevel == 2)
                    {
                        accessibleName.Append(" - " + Resource.ScreenReader_MccKpiTileCritical);
                    }
                    break;
                    
                case CallCenterInfoCategory.AvailableAgentsCount:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileAvailableAgents);
                    if (!string.IsNullOrEmpty(KpiValue))
                    {
                        accessibleName.Append($": {Convert.ToInt32(KpiValue)}");
                    }
                    if (EscalationLevel == 2)
                    {
                        accessibleName.Append(" - " + Resource.ScreenReader_MccKpiTileCritical);
                    }
                    break;
                    
                case CallCenterInfoCategory.AgentsInCallCount:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileAgentsInCall);
                    if (!string.IsNullOrEmpty(KpiValue))
                    {
                        accessibleName.Append($": {Convert.ToInt32(KpiValue)}");
                    }
                    break;
                    
                case CallCenterInfoCategory.MyCumulatedQueueState:
                case CallCenterInfoCategory.MyRole:
                    // When both apply, the supervisor text comes first and the reachability text
                    // follows.
                    if (IsSelfSupervisor)
                    {
                        accessibleName.Append(Resource.ScreenReader_MccKpiTileSupervisor);
                    }
                    if (CanReceiveCalls)
                    {
                        accessibleName.Append(Resource.ScreenReader_MccKpiTileCanReceiveCalls);
                    }
                    else
                    {
                        accessibleName.Append(Resource.ScreenReader_MccKpiTileCannotReceiveCalls);
                    }
                    break;
                    
                case CallCenterInfoCategory.DistributionStrategy:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileDistributionStrategy);
                    // Reads the text from the applied template. Before the template exists no
                    // strategy text is added.
                    var strategyText = GetTemplateChild("StrategyText") as TextBlock;
                    if (strategyText != null)
                    {
                        accessibleName.Append(strategyText.Text);
                    }
                    break;
                    
                case CallCenterInfoCategory.BusinessHours:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileBusinessHours);
                    // Each day adds "day time, ". The last ", " is removed by the TrimEnd at the
                    // end of this method.
                    if (ReachableTimes != null && ReachableTimes.Count > 0)
                    {
                        accessibleName.Append(": ");
                        foreach (var day in ReachableTimes)
                        {
                            accessibleName.Append(day.Item1 + " " + day.Item2 + ", ");
                        }
                    }
                    break;
                    
                case CallCenterInfoCategory.ReachabilityToday:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileReachabilityToday);
                    // An empty or null today string is read as not reachable today.
                    if (!string.IsNullOrEmpty(ReachabilityToday))
                    {
                        accessibleName.Append(": " + ReachabilityToday);
                    }
                    else
                    {
                        accessibleName.Append(": " + Resource.ScreenReader_MccKpiTileNotReachableToday);
                    }
                    break;
                    
                case CallCenterInfoCategory.ExcludingBusinessHours:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileExclusions);
                    if (ExclusionTimes != null && ExclusionTimes.Count > 0)
                    {
                        accessibleName.Append(": ");
                        foreach (var exclusion in ExclusionTimes)
                        {
                            accessibleName.Append(exclusion.Item1 + " " + exclusion.Item2 + ", ");
                        }
                    }
                    break;
                    
                default:
                    accessibleName.Append(Resource.ScreenReader_MccKpiTileDefault);
                    break;
            }
            
            // Appended after any Kpi text, so the offline note is always last.
            if (IsQueueOfflineOrUnavailable)
            {
                accessibleName.Append(" - " + Resource.ScreenReader_MccKpiTileQueueOffline);
            }
            
            // Removes trailing commas and spaces left by the list cases. For example, "Hours: A
            // 8-17, B 9-12, " becomes "Hours: A 8-17, B 9-12".
            return accessibleName.ToString().TrimEnd(',', ' ');
        }

        /// <summary>
        /// Creates the automation peer for accessibility support.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // WPF calls this to get the automation peer for the tile, and UpdateAccessibleName
            // also reaches it through CreatePeerForElement.
            return new MccKpiTileAutomationPeer(this);
        }

        #endregion

    }
}
