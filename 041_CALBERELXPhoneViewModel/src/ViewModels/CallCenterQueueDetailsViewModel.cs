/*
 * Backs the details window of one call-center queue. It copies the queue's agents, prospective
 * agents, supervisors and waiting calls into sorted lists that the view binds to, and offers
 * commands for tabs, the member edit window, assigning options, per-user context menus and
 * analytics. The constructor wires collection-changed events and property observers on the queue,
 * its container and its calls and agents. Those changes rebuild the lists through the Reset
 * methods, in most cases deferred to the dispatcher. Member editing works on snapshot lists built
 * by CreateMemberListSnapshot. Saving hands the edited order to the set-queue-agents command. A
 * one-second timer re-raises UpdateJoinedTime so call durations refresh. Cleanup stops the timer,
 * detaches the events and disposes both observers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.ViewModels;

public sealed class CallCenterQueueDetailsViewModel : ViewModel
{
    /// <summary>
    /// Field initializers run before the constructor body, so this observer takes whatever
    /// SynchronizationContext is current on the thread that builds the view model. It holds the
    /// queue, its container, the calls and the agents as sources, and every handler registered in
    /// the constructor runs through it.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(
        ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true);

    /// <summary>
    /// Holds only the command toolbars of the context menu currently open. GetContactDataAsync and
    /// GetSupervisorFlyInAsync clear it on each call before adding a new toolbar, so at most one
    /// toolbar is observed at a time.
    /// </summary>
    private readonly ATPropertyObserver m_toolbarObserver = ATPropertyObserver.Create(
        ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
    private readonly Window m_hostWindow;
    private CLSGroup m_group;
    private XPContact m_queue;
    private ICommand m_changeTabCommand;
    private ICommand m_openAnalyticsCommand;
    private ICommand m_getContactDataCommand;
    private ICommand m_getSupervisorFlyInCommand;
    private ICommand m_openAssigningOptionsCommand;
    private ICommand m_startEditModeCommand;
    private ICommand m_cancelAgentListEditModeCommand;
    private ICommand m_confirmSaveAgentListEditModeCommand;
    private ICommand m_saveAssigningOptionsCommand;
    private ICommand m_setContactPresenceCommand;
    private CallCenterQueueDetailsTabs m_selectedTab;
    private DispatcherTimer m_calcCallDurationTimeTimer = new();

    private XPCommandManager m_commandManager;
    private readonly CommandsMenuHelper m_commandsMenuHelper;


    /// <summary>
    /// Tick interval for RefreshCallDuration. Displayed wait times therefore advance in one-second
    /// steps.
    /// </summary>
    private static readonly TimeSpan s_intervall = TimeSpan.FromSeconds(1);

    private bool m_isWindowPinned;
    private bool m_addAgentBehavior;
    private bool m_agentStateChanged;
    private bool m_supervisorTabVisible;
    /// <summary>
    /// Default sizes. LoadWindowHeightAndWidth replaces the current size with the stored size when
    /// the configuration component exists. The minimum values are only read back through
    /// WindowMinWidth and WindowMinHeight.
    /// </summary>
    private double m_height = 560;
    private double m_minheight = 560;

    private double m_width = 400;
    private double m_minwidth = 417;
    private ATCallCenterUser m_self;
    private Tuple<CLSGroup, XPContact> m_tuple;

    private readonly ATObservableCollection<string> m_addAgentBehaviorOptions;
    private string m_selectedOption;
    private string m_windowTitle;
    private bool m_updateJoinedTime;
    private bool m_updateCallerDisplayname;
    /// <summary>
    /// Plain list of each agent paired with its contact observer. Because it does not notify on its
    /// own, changes reach the view only when ResetAgents replaces the list and raises Agents.
    /// </summary>
    private List<Tuple<ATCallCenterAgent, XPContactListObserver>> m_agents;
    private List<Tuple<ATCallCenterUser, XPContactListObserver>> m_prospectiveAgents;
    private List<Tuple<ATCallCenterUser, XPContactListObserver>> m_supervisors;
    private ATObservableCollection<ATCallCenterCall> m_calls;
    private bool m_isEditAgentListModeActive;
    private bool m_userListChangedWhileInEditMode;
    /// <summary>
    /// The int in each tuple is the item's position when the snapshot was taken: 0, 1, 2 and so on
    /// in display order. It is assigned separately for agents and for prospective agents.
    /// </summary>
    private ATObservableCollection<Tuple<ATCallCenterUser, XPContactListObserver, int>> m_agentsEditList;
    private ATObservableCollection<Tuple<ATCallCenterUser, XPContactListObserver, int>> m_prospectiveAgentsEditList;
    private Window m_maintainMembersWindow;
    private bool m_isAgentsOrderUsed;

    /// <summary>
    /// A null tuple returns before any field is set. The instance then has no queue, timer, menu
    /// helper or handlers.
    /// </summary>
    public CallCenterQueueDetailsViewModel(Tuple<CLSGroup, XPContact> a_tuple, Window a_window)
    {
        if (a_tuple == null)
        {
            return;
        }

        // Any failure below is only logged, so construction never throws. Steps done before the
        // failure stay wired, and steps after it are skipped.
        try
        {

            // Runs before m_hostWindow is assigned. The WindowHeight and WindowWidth setters
            // therefore reach SaveWindowHeightAndWidth while no host window is set, and it returns
            // at once without writing the values it just loaded back to configuration.
            LoadWindowHeightAndWidth();
            m_tuple = a_tuple;

            if (a_window != null)
            {
                m_hostWindow = a_window;
            }

            if (a_tuple.Item1 != null)
            {
                Group = a_tuple.Item1;
            }

            if (a_tuple.Item2 != null)
            {
                Queue = a_tuple.Item2;
            }

            // The title is the queue name, a separator and the resource text. When the queue name
            // is missing, the null concatenates as empty and the title starts with the separator.
            WindowTitle = string.Format(m_tuple?.Item2?.CallCenterInfo?.Queue?.Name + " - " + Resource.TeamDeskHotline);

            m_commandsMenuHelper = new CommandsMenuHelper();

            SelectedTab = CallCenterQueueDetailsTabs.Overview;

            // Each tick calls RefreshCallDuration on the UI dispatcher. The timer runs until
            // Cleanup stops it.
            m_calcCallDurationTimeTimer = new DispatcherTimer();
            m_calcCallDurationTimeTimer.Tick += RefreshCallDuration;
            m_calcCallDurationTimeTimer.Interval = s_intervall;
            m_calcCallDurationTimeTimer.Start();

            m_agentsEditList = new(true);
            m_prospectiveAgentsEditList = new(true);

            // These lines need Queue, CallCenterInfo, its Queue and Container to be non-null. If
            // any is null, the exception jumps to the catch block, and no observer handlers or
            // lists are set up.
            Queue.CallCenterInfo.Queue.Agents.CollectionChanged += AgentsOnCollectionChanged;
            Queue.CallCenterInfo.Queue.Container.SuperVisors.CollectionChanged += SuperVisorsOnCollectionChanged;
            Queue.CallCenterInfo.Queue.Container.ProspectiveAgents.CollectionChanged += ProspectiveAgentsOnCollectionChanged;

            // Whenever a queue's Calls collection changes, each call in it is passed to
            // UpdateCallerDisplayName. That adds the call as an observer source so that the
            // NameProperty handler below fires for it.
            m_observer.RegisterAutoObservableCollectionHandler<ATCallCenterQueue, ATCallCenterCall>(
                ATCallCenterQueue.CallsProperty,
                null,
                (s, o, c) =>
                {
                    s.Calls.ForEach(UpdateCallerDisplayName);
                },
                ATPropertyObserver.SourceReference.Weak,
                ATPropertyObserver.SourceReference.Strong);

            // Any call's name change pulses UpdateCallerDisplayname. The setter raises even when
            // the value is already true, so bindings re-evaluate on every change.
            m_observer.RegisterHandler<ATCallCenterCall>(
                ATCallCenterCall.NameProperty,
                OnCallDisplayNameChanged);

            // A change to either the call count or the Calls property rebuilds the sorted call
            // copy through ResetCalls.
            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterQueue.CallCountProperty,
                OnAmountOfWaintingCallsChanged);

            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterQueue.CallsProperty,
                OnAmountOfWaintingCallsChanged);

            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterQueue.AvailableAgentCountProperty,
                OnAvailableAgentCountChanged);

            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterQueue.IsAutomaticAddAgentBehaviorEnabledProperty,
                OnAutomaticAddAgentBehaviorChanged);

            m_observer.RegisterHandler<XPContactCallCenterInfo>(
                XPContactCallCenterInfo.QueueProperty,
                OnQueueChanged);

            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterQueue.NameProperty,
                OnQueueNameChanged);

            // Agent state, agent object state and queue state changes all pulse AgentStateChanged,
            // which the view uses as a refresh signal.
            m_observer.RegisterHandler<ATCallCenterAgent>(
                ATCallCenterAgent.StateProperty,
                OnAgentStateChanged);

            m_observer.RegisterHandler<ATCallCenterAgent>(
                ATCallCenterObservableBase.ObjectStateProperty,
                OnAgentObjectStateChanged);

            m_observer.RegisterHandler<XPContactCallCenterInfo>(
                ATCallCenterObservableBase.ObjectStateProperty,
                OnUserObjectStateChanged);

            // Runs whenever the container's user collection changes. It attaches extensions to the
            // users and registers every user that has an agent as an observer source, so the agent
            // handlers above cover agents who join later.
            m_observer.RegisterAutoObservableCollectionHandler<ATCallCenterContainer, ATCallCenterUser>(
                ATCallCenterContainer.UserProperty,
                null,
                (s, o, c) =>
                {
                    var selfUser = s.SelfUser;
                    if (selfUser != null)
                    {
                        // Gives the self user a commands extension through GetOrAddExtension. The
                        // lambda only runs inside that call.
                        selfUser.Extensions.GetOrAddExtension(() => new ATCallCenterUserCommands(s.SelfUser));
                    }
                    var contactList = MasterViewModel.Instance.Model.GetComponentThrow<XPComponentContacts>()
                        .ContactList;

                    // Each user gets a contact observer bound to the shared contact list and the
                    // user's XMPP address. The Contact() calls in the Reset methods read these
                    // observers.
                    s.User.ForEach(x => x.Extensions.GetOrAddExtension(() => new XPContactListObserver(contactList, x.XmppAddress)));

                    s.User.ForEach(UpdateCallCenterUserOrAgent);
                },
                ATPropertyObserver.SourceReference.Weak,
                ATPropertyObserver.SourceReference.Strong);


            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterObservableBase.ObjectStateProperty,
                OnQueueObjectStateChanged);

            m_observer.RegisterHandler<ATCallCenterQueue>(
                ATCallCenterQueue.StateProperty,
                OnQueueStateChanged);

            // Adding the sources comes after all handler registrations, so the handlers are
            // already in place when the observer starts tracking these objects.
            m_observer.AddSource(Queue.CallCenterInfo, ATPropertyObserver.SourceReference.Weak);
            m_observer.AddOrReplaceSource(Queue.CallCenterInfo.Queue, ATPropertyObserver.SourceReference.Weak);

            // Register for commands
            m_toolbarObserver.RegisterHandler<XPCommandToolbar<Tuple<ATCallCenterUser, ATCallCenterQueue>>>(
                XPCommandToolbar.CollectionProperty,
                OnContactToolbarChanged);

            // Registered for both the single-user and the list-of-users toolbar types, so either
            // kind of context-menu toolbar is routed to OnContactToolbarChanged.
            m_toolbarObserver.RegisterHandler<XPCommandToolbar<List<Tuple<ATCallCenterUser, ATCallCenterQueue>>>>(
                XPCommandToolbar.CollectionProperty,
                OnContactToolbarChanged);

            // Adding the container makes the user-collection handler above run for the container's
            // users.
            m_observer.AddSource(Queue.CallCenterInfo.Queue.Container, ATPropertyObserver.SourceReference.Weak);

            RaisePropertyChanged(() => QueueTuple);

            // Initial fill of every bound list and of Self. Later updates come only from the event
            // handlers.
            ResetAgents();
            ResetProspectiveAgents();
            ResetSupervisors();
            ResetCalls();
            GetCumulatedQueueState();

            // Order matters only for display. SelectedAddAgentOption is matched by string equality
            // against these two resource texts in the rest of the class.
            m_addAgentBehaviorOptions = new(true);
            m_addAgentBehaviorOptions.Add(Resource.TeamDeskAutomaticAddMembersToGroup);
            m_addAgentBehaviorOptions.Add(Resource.TeamDeskManuallyAddMembersToGroup);

            RaisePropertyChanged(() => AddAgentBehaviorOptions);

            if (Queue.CallCenterInfo.Queue.IsAutomaticAddAgentBehaviorEnabled)
            {
                SelectedAddAgentOption = Resource.TeamDeskAutomaticAddMembersToGroup;
            }
            else
            {
                SelectedAddAgentOption = Resource.TeamDeskManuallyAddMembersToGroup;
            }

            // Writes the backing field rather than the property. Going through the
            // AddAgentBehavior setter would send ChangeAutomaticAddAgentBehavior to the server
            // just for opening the window.
            m_addAgentBehavior = Queue.CallCenterInfo.Queue.IsAutomaticAddAgentBehaviorEnabled;
            RaisePropertyChanged(() => AddAgentBehavior);
        }
        catch (Exception dE)
        {
            Logger.ERROR(dE);
        }
    }

    private void OnCallDisplayNameChanged(ATCallCenterCall a_arg1, PropertyChangedEventArgs a_arg2)
    {
        UpdateCallerDisplayname = true;
    }

    /// <summary>
    /// A null sender leaves the current title unchanged.
    /// </summary>
    private void OnQueueNameChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
    {
        if (a_arg1 == null)
        {
            return;
        }

        WindowTitle = string.Format(a_arg1.Name + " - " + Resource.TeamDeskHotline);
    }

    private void OnQueueStateChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
    {
        AgentStateChanged = true;
    }

    private void OnAgentObjectStateChanged(ATCallCenterAgent a_arg1, PropertyChangedEventArgs a_arg2)
    {
        AgentStateChanged = true;
    }

    private void OnSupervisorObjectStateChanged(XPContactCallCenterInfo a_arg1, PropertyChangedEventArgs a_arg2)
    {

    }

    private void OnUserObjectStateChanged(XPContactCallCenterInfo a_arg1, PropertyChangedEventArgs a_arg2)
    {
    }

    private void OnAgentStateChanged(ATCallCenterAgent a_arg1, PropertyChangedEventArgs a_arg2)
    {
        AgentStateChanged = true;
    }


    /// <summary>
    /// Each command is created once on first access through ??= and then reused for the life of the
    /// view model.
    /// </summary>
    public ICommand ChangeTabCommand => m_changeTabCommand ??= new RelayCommand<object>(ExecuteChangeTabCommand);

    public ICommand OpenAssigningOptionsCommand =>
        m_openAssigningOptionsCommand ??= new RelayCommand<XListBox>(ShowAssigningOptions);

    public ICommand StartEditModeCommand =>
        m_startEditModeCommand ??= new RelayCommand<Window>(StartAgentListEditMode);

    public ICommand CancelAgentListEditModeCommand =>
        m_cancelAgentListEditModeCommand ??= new RelayCommand<Window>(CancelAgentListEditMode);

    public ICommand ConfirmSaveAgentListEditModeCommand =>
        m_confirmSaveAgentListEditModeCommand ??= new RelayCommand<Window>(ConfirmSaveAgentListEditMode);

    public ICommand SaveAssigningOptionsCommand =>
        m_saveAssigningOptionsCommand ??= new RelayCommand<Window>(SaveAssigningOptions);

    public ICommand SetContactPresenceCommand =>
        m_setContactPresenceCommand ??= new RelayCommand<XPContact>(SetContactPresence);

    public ICommand OpenAnalyticsCommand => m_openAnalyticsCommand ??= new RelayCommand(OpenAnalyticsWebsite);

    /// <summary>
    /// The parameter pairs the menu control with the list item whose context menu is being opened.
    /// </summary>
    public ICommand GetContactDataCommand => m_getContactDataCommand
                                             ??= new RelayCommand<Tuple<Control, Tuple<ATCallCenterUser, XPContactListObserver>>>(GetContactDataAsync);

    public ICommand GetSupervisorFlyInCommand => m_getSupervisorFlyInCommand
                                                 ??= new RelayCommand<Tuple<Control, Tuple<ATCallCenterUser, XPContactListObserver>>>(GetSupervisorFlyInAsync);

    public string ClientLanguage => MasterViewModel.Instance?.Configuration?.MasterData?.Language;

    /// <summary>
    /// Like most setters here, it raises PropertyChanged only when the value actually changes.
    /// </summary>
    public bool IsAgentsOrderUsed {
        get => m_isAgentsOrderUsed;
        set {
            if (m_isAgentsOrderUsed == value)
            {
                return;
            }

            m_isAgentsOrderUsed = value;
            RaisePropertyChanged(() => IsAgentsOrderUsed);
        }
    }

    public bool IsAutomaticAddAgentBehaviorSupported => Queue?.CallCenterInfo?.Queue.IsAutomaticAddAgentBehaviorSupported ?? false;

    public bool UserListChangedWhileInEditMode {
        get => m_userListChangedWhileInEditMode;
        set {
            if (m_userListChangedWhileInEditMode == value)
            {
                return;
            }

            m_userListChangedWhileInEditMode = value;
            RaisePropertyChanged(() => UserListChangedWhileInEditMode);
        }
    }

    public bool IsAgentListEditModeActive {
        get => m_isEditAgentListModeActive;
        set {
            if (m_isEditAgentListModeActive == value)
            {
                return;
            }

            m_isEditAgentListModeActive = value;
            RaisePropertyChanged(() => IsAgentListEditModeActive);
        }
    }

    public string WindowTitle {
        get => m_windowTitle;
        set {
            if (m_windowTitle == value)
            {
                return;
            }

            m_windowTitle = value;
            RaisePropertyChanged(() => WindowTitle);
        }
    }

    /// <summary>
    /// Raises PropertyChanged on every assignment, even with the same value. The shown code only
    /// ever assigns true, so bindings must react to the notification rather than to the value.
    /// </summary>
    public bool AgentStateChanged {
        get => m_agentStateChanged;
        set {
            m_agentStateChanged = value;
            RaisePropertyChanged(() => AgentStateChanged);
        }
    }

    public ATObservableCollection<string> AddAgentBehaviorOptions => m_addAgentBehaviorOptions;


    public string SelectedAddAgentOption {
        get => m_selectedOption;
        set {
            if (m_selectedOption == value)
            {
                return;
            }

            m_selectedOption = value;
            RaisePropertyChanged(() => SelectedAddAgentOption);
        }
    }

    /// <summary>
    /// The local value changes in all cases. It is pushed to the server only when the current user
    /// is a supervisor and the queue supports automatic add behavior. Assigning the same value does
    /// nothing, so no server call is made.
    /// </summary>
    public bool AddAgentBehavior {
        get => m_addAgentBehavior;
        set {
            if (m_addAgentBehavior == value)
            {
                return;
            }

            m_addAgentBehavior = value;
            if (Self is { IsSuperVisor: true })
            {
                if (Queue.CallCenterInfo.Queue?.IsAutomaticAddAgentBehaviorSupported ?? false)
                {
                    Self.SuperVisor?.ChangeAutomaticAddAgentBehavior(Queue.CallCenterInfo.Queue, value);
                }
            }
            RaisePropertyChanged(() => AddAgentBehavior);
        }
    }

    public Tuple<CLSGroup, XPContact> QueueTuple => m_tuple;

    /// <summary>
    /// Nullable to suit a toggle binding. Null is stored as false, and SetTopMost then applies the
    /// stored value to the host window.
    /// </summary>
    public bool? IsWindowPinned {
        get => m_isWindowPinned;
        set {
            m_isWindowPinned = value.GetValueOrDefault();
            ;
            RaisePropertyChanged(() => IsWindowPinned);
            SetTopMost();
        }
    }

    public ATCallCenterUser Self {
        get => m_self;
        set {
            m_self = value;
            RaisePropertyChanged(() => Self);
        }
    }

    /// <summary>
    /// Resolved lazily from the master model on first use and cached from then on.
    /// </summary>
    public XPCommandManager CommandManager => m_commandManager ??= MasterViewModel.Instance.Model.Main.CommandManager;

    /// <summary>
    /// A change saves the host window's ActualWidth and ActualHeight, not the assigned value,
    /// truncated to int. For example, an actual width of 417.6 is stored as 417.
    /// </summary>
    public double WindowWidth {
        get => m_width;
        set {
            if (m_width == value)
            {
                return;
            }

            m_width = value;

            SaveWindowHeightAndWidth();
            RaisePropertyChanged(() => WindowWidth);
        }
    }
    public double WindowHeight {
        get => m_height;
        set {
            if (m_height == value)
            {
                return;
            }

            m_height = value;

            SaveWindowHeightAndWidth();
            RaisePropertyChanged(() => WindowHeight);
        }
    }

    public double WindowMinWidth {
        get => m_minwidth;
        set => RaisePropertyChanged(() => WindowMinWidth);
    }

    public double WindowMinHeight {
        get => m_minheight;
        set => RaisePropertyChanged(() => WindowMinHeight);
    }

    /// <summary>
    /// The timer raises this property's notification without changing its value. Bindings that
    /// compute elapsed time from JoinedTime then recalculate.
    /// </summary>
    public bool UpdateJoinedTime {
        get => m_updateJoinedTime;
        set {
            m_updateJoinedTime = value;
            RaisePropertyChanged(() => UpdateJoinedTime);
        }
    }
    public bool UpdateCallerDisplayname {
        get => m_updateCallerDisplayname;
        set {
            m_updateCallerDisplayname = value;
            RaisePropertyChanged(() => UpdateCallerDisplayname);
        }
    }

    public CLSGroup Group {
        get => m_group;
        set {
            m_group = value;
            RaisePropertyChanged(() => Group);
        }
    }

    public XPContact Queue {
        get => m_queue;
        set {
            m_queue = value;
            RaisePropertyChanged(() => Queue);
        }
    }

    /// <summary>
    /// Returns null when the live queue has no call collection. Otherwise it returns the sorted
    /// copy from the last ResetCalls, not the live collection.
    /// </summary>
    public ATObservableCollection<ATCallCenterCall> Calls {
        get {
            var calls = Queue.CallCenterInfo?.Queue?.Calls;
            if (calls == null)
            {
                return null;
            }

            return m_calls;
        }
    }

    /// <summary>
    /// Wraps the current m_agents in its default collection view. Because ResetAgents replaces the
    /// list, each Agents notification hands the binding a new view.
    /// </summary>
    public ListCollectionView Agents {
        get {
            var agents = Queue.CallCenterInfo?.Queue?.Agents;
            if (agents == null)
            {
                return null;
            }

            return (ListCollectionView)CollectionViewSource.GetDefaultView(m_agents);
        }
    }

    public ATObservableCollection<Tuple<ATCallCenterUser, XPContactListObserver,int>> AgentsEditList {
        get => m_agentsEditList;
        set {
            if (m_agentsEditList == value)
            {
                return;
            }

            m_agentsEditList = value;
            RaisePropertyChanged(() => AgentsEditList);
        }
    }

    /// <summary>
    /// Null when the container has no user collection. Otherwise returns the list built by the last
    /// ResetSupervisors.
    /// </summary>
    public List<Tuple<ATCallCenterUser, XPContactListObserver>> Supervisors {
        get {
            var s = Queue.CallCenterInfo?.Queue?.Container?.User;
            if (s == null)
            {
                return null;
            }

            return m_supervisors;
        }
    }

    public List<Tuple<ATCallCenterUser, XPContactListObserver>> ProspectiveAgents {
        get {
            var p = Queue.CallCenterInfo?.Queue?.Container;
            if (p == null)
            {
                return null;
            }

            return m_prospectiveAgents;
        }
    }

    public ATObservableCollection<Tuple<ATCallCenterUser, XPContactListObserver,int>> ProspectiveAgentsEditList {
        get => m_prospectiveAgentsEditList;
        set {
            if (m_prospectiveAgentsEditList == value)
            {
                return;
            }

            m_prospectiveAgentsEditList = value;
            RaisePropertyChanged(() => ProspectiveAgentsEditList);
        }
    }

    /// <summary>
    /// Plain auto-properties without change notification. They are only written by the view's
    /// selection bindings.
    /// </summary>
    public ATCallCenterAgent SelectedItem { get; set; }

    public ATCallCenterCall SelectedCallItem { get; set; }

    public Tuple<ATCallCenterAgent, XPContactListObserver> SelectedAgentItem { get; set; }

    public Tuple<ATCallCenterUser, XPContactListObserver,int> SelectedAgentEditItem { get; set; }

    public Tuple<ATCallCenterUser, XPContactListObserver> SelectedProspectiveAgentItem { get; set; }

    public Tuple<ATCallCenterUser, XPContactListObserver, int> SelectedProspectiveAgentEditItem { get; set; }

    public Tuple<ATCallCenterUser, XPContactListObserver> SelectedSupervisorItem { get; set; }

    /// <summary>
    /// Always raises all four Show flags, so only the flag that matches the new tab is true and the
    /// others become false.
    /// </summary>
    public CallCenterQueueDetailsTabs SelectedTab {
        get => m_selectedTab;
        set {
            m_selectedTab = value;
            RaisePropertyChanged(() => SelectedTab);
            RaisePropertyChanged(() => ShowTabOverview);
            RaisePropertyChanged(() => ShowSupervisorHistory);
            RaisePropertyChanged(() => ShowTabMember);
            RaisePropertyChanged(() => ShowTabExclusions);
        }
    }

    public bool ShowTabOverview => SelectedTab == CallCenterQueueDetailsTabs.Overview;

    public bool ShowTabMember => SelectedTab == CallCenterQueueDetailsTabs.Member;

    public bool ShowTabExclusions => SelectedTab == CallCenterQueueDetailsTabs.Exclusions;

    public bool ShowSupervisorHistory => SelectedTab == CallCenterQueueDetailsTabs.Supervisor;

    /// <summary>
    /// The analytics button shows only when an analytics URL is configured. OpenAnalyticsWebsite
    /// builds its link from the same URL.
    /// </summary>
    public bool OpenAnalyticsBtnVisible => !string.IsNullOrEmpty(MasterViewModel.Instance.Configuration.CommonServer.UrlAnalytics);

    public bool SupervisorTabVisible {
        get => m_supervisorTabVisible;
        set {
            m_supervisorTabVisible = value;
            RaisePropertyChanged(() => SupervisorTabVisible);
        }
    }

    /// <summary>
    /// Each step checks for null because the constructor may have returned early or stopped
    /// partway. base.Cleanup runs last, after the timer, the events and the observers are released.
    /// </summary>
    public override void Cleanup()
    {
        try
        {
            if (m_calcCallDurationTimeTimer != null)
            {
                m_calcCallDurationTimeTimer.Stop();
                m_calcCallDurationTimeTimer.Tick -= RefreshCallDuration;
                m_calcCallDurationTimeTimer = null;
            }

            if (Queue?.CallCenterInfo?.Queue != null)
            {
                Queue.CallCenterInfo.Queue.Agents.CollectionChanged -= AgentsOnCollectionChanged;
                // The container is checked separately because the supervisor and prospective-agent
                // events hang off it, not off the queue.
                if (Queue.CallCenterInfo.Queue.Container != null)
                {
                    Queue.CallCenterInfo.Queue.Container.SuperVisors.CollectionChanged -= SuperVisorsOnCollectionChanged;
                    Queue.CallCenterInfo.Queue.Container.ProspectiveAgents.CollectionChanged -= ProspectiveAgentsOnCollectionChanged;
                }

            }

            // Sources are cleared before the observer is disposed. The toolbar observer is
            // disposed without clearing, since it holds only weak sources.
            m_observer.ClearSource();
            m_observer.SmartDispose();
            m_toolbarObserver.SmartDispose();
            base.Cleanup();
        }
        catch (Exception dE)
        {
            Logger.ERROR(dE);
        }
    }

    /// <summary>
    /// Does not change the name itself. It makes the call an observed source so that
    /// OnCallDisplayNameChanged fires when the call's name changes. A null call is ignored, and
    /// failures are only logged.
    /// </summary>
    private void UpdateCallerDisplayName(ATCallCenterCall a_call)
    {
        try
        {
            if (a_call == null)
            {
                return;
            }

            m_observer.TryAddSource(a_call, ATPropertyObserver.SourceReference.Weak);
        }
        catch (Exception dE)
        {
            Logger.ERROR(dE);
        }
    }

    /// <summary>
    /// Only users that have an agent are added, because the agent state handlers are registered on
    /// the agent objects, not on the users.
    /// </summary>
    private void UpdateCallCenterUserOrAgent(ATCallCenterUser a_atCallCenterUser)
    {
        try
        {
            if (a_atCallCenterUser?.Agent != null)
            {
                m_observer.TryAddSource(a_atCallCenterUser.Agent, ATPropertyObserver.SourceReference.Weak);
            }
        }
        catch (Exception dE)
        {
            Logger.ERROR(dE);
        }
    }

    /// <summary>
    /// Reads the stored size from roaming app data. A missing configuration component keeps the
    /// defaults of 560 by 400.
    /// </summary>
    private void LoadWindowHeightAndWidth()
    {
        try
        {
            var config = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>();
            if (config != null)
            {
                WindowHeight = config.AppDataRoaming.QueueWindowSizeHeight;
                WindowWidth = config.AppDataRoaming.QueueWindowSizeWidth;
            }
        }
        catch (Exception ex)
        {
            Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Without a host window there is no actual size to store, so nothing is saved.
    /// </summary>
    private void SaveWindowHeightAndWidth()
    {
        try
        {
            //Save actualwidth
            if (m_hostWindow == null)
            {
                return;
            }

            var config = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>();
            if (config != null)
            {
                // The size goes into a configuration snapshot that is committed on the thread pool
                // without being awaited. A failing commit therefore does not reach this catch
                // block.
                var snapshot = config.AppDataRoaming.GetSnapshot();
                snapshot.QueueWindowSizeHeight = (int)m_hostWindow.ActualHeight;
                snapshot.QueueWindowSizeWidth = (int)m_hostWindow.ActualWidth;
                Task.Run(async () => await snapshot.CommitChangesAsync(true).ContinueWithThreadPool(false));
            }
        }
        catch (Exception ex)
        {
            Logger.ERROR(ex);
        }
    }


    /// <summary>
    /// Mirrors the server flag into the selected option text only. m_addAgentBehavior is resynced
    /// from the server separately in ShowAssigningOptions.
    /// </summary>
    private void OnAutomaticAddAgentBehaviorChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
    {
        if (a_arg1.IsAutomaticAddAgentBehaviorEnabled)
        {
            SelectedAddAgentOption = Resource.TeamDeskAutomaticAddMembersToGroup;
        }
        else
        {
            SelectedAddAgentOption = Resource.TeamDeskManuallyAddMembersToGroup;
        }
    }

    /// <summary>
    /// Called when an observed toolbar's command collection changes. The helper finds the matching
    /// menu and sets its items, and the number of commands is logged.
    /// </summary>
    private void OnContactToolbarChanged(object a_source, PropertyChangedEventArgs a_args)
    {
        if (m_commandsMenuHelper.FindToolbarAndSetItemSource(a_source, out var toolbarId, out var count))
        {
            Logger.TRACE("CommandsMenu {0} constructed ({1} commands)", new object[] { toolbarId, count });
        }
    }

    /// <summary>
    /// Keeps the container's prospective agents whose agent object is not in the queue's Agents. It
    /// wraps them in a converting read-only collection that maps each user to a tuple with its
    /// contact and matches items back by Item1.
    /// </summary>
    private ATReadOnlyObservableCollectionConvertableVM<ATCallCenterUser, Tuple<ATCallCenterUser, XPContactListObserver>> GetProspectiveAgents()
    {
        var list = new ATObservableCollection<ATCallCenterUser>(true);

        foreach (var item in Queue.CallCenterInfo.Queue.Container.ProspectiveAgents)
        {
            if (!Queue.CallCenterInfo.Queue.Agents.Contains(item.Agent))
            {
                list.Add(item);
            }
        }

        return new ATReadOnlyObservableCollectionConvertableVM
            <ATCallCenterUser, Tuple<ATCallCenterUser, XPContactListObserver>>(
                list,
                x => Tuple.Create(x, x.Contact()),
                (a, b) => a == b.Item1);
    }

    /// <summary>
    /// Refreshes Self from the queue after each rebuild, so the supervisor checks in
    /// AddAgentBehavior and SaveAssigningOptions use the current user.
    /// </summary>
    private void GetCumulatedQueueState()
    {
        //Get self user
        Self = Queue?.CallCenterInfo?.Queue?.FindSelfUser();

        var isOnTheQueue = Self?.Agent?.State == ATCallCenterAgentSimpleState.Available;
        var isQueueOpened = Queue?.PresenceCallCenterState?.QueueState == ATCallCenterQueueState.Available &&
            Queue?.CallCenterInfo?.Queue?.ObjectState == ATCallCenterObjectState.Online;
    }

    /// <summary>
    /// Builds the editable copies from the container's users. Agents use the queue's UserComparer
    /// when agent order is used, and container order otherwise. Prospective agents are sorted by
    /// contact name and exclude agents. For example, users A (agent), B (prospective) and C (agent)
    /// give agents A=0 and C=1, and prospective B=0.
    /// </summary>
    public void CreateMemberListSnapshot()
    {
        try
        {
            // The edit list is replaced before the user list is read. If the container's user list
            // is null, ToList throws, the error is logged, and the edit list stays empty.
            AgentsEditList = new(true);

            var i = 0;
            var users = Queue?.CallCenterInfo?.Queue?.Container.User;
            var agents = users.ToList().Where(user => user.IsAgent).ToList();
            if (Queue?.CallCenterInfo?.Queue?.IsAgentOrderUsed() == true)
            {
                agents.Sort(Queue?.CallCenterInfo?.Queue?.UserComparer);
            }
            agents.ForEach(a_user =>
            {
                // i++ inside the lambda updates the captured counter, so positions follow the
                // order after sorting.
                AgentsEditList.Add(Tuple.Create(a_user, a_user.Contact(), i++));
            });

            ProspectiveAgentsEditList = new(true);

            var p = 0;
            users.ToList().OrderBy(a_t => ContactExtensionSet.BuildSortString(a_t.Contact().Contact?.BaseContact)).ForEach(a_user =>
            {
                if (!agents.Contains(a_user) && a_user.IsProspectiveAgent)
                {
                    ProspectiveAgentsEditList.Add(Tuple.Create(a_user, a_user.Contact(), p++));
                }
            });
        }
        catch (Exception ex)
        {
            Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// The window factory callback must run during Send. The null check below relies on
    /// m_maintainMembersWindow having been assigned by the time Send returns, and edit mode is not
    /// entered if no window was created.
    /// </summary>
    private void StartAgentListEditMode(Window a_window)
    {
        try
        {
            //create window with menu
            m_maintainMembersWindow = null;
            Messenger.Default.Send(ViewFactoryCallbackMessage.CreateCallCenterMaintainMembersWindow(
                wnd =>
                {
                    m_maintainMembersWindow = wnd;
                    m_maintainMembersWindow.Owner = a_window;
                    m_maintainMembersWindow.DataContext = this;
                    m_maintainMembersWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                },
                a_window));

            if (m_maintainMembersWindow == null)
            {
                return;
            }

            // The parent is disabled while editing. Activating it then brings the edit window
            // forward through ParentWindow_Activated.
            a_window.Activated += ParentWindow_Activated;

            // Closing by any route (cancel, save or the title bar) unhooks the parent, clears both
            // edit flags, rebuilds the snapshot from live data and re-enables the parent.
            m_maintainMembersWindow.Closing += (a, e) =>
            {
                a_window.Activated -= ParentWindow_Activated;
                IsAgentListEditModeActive = false;
                UserListChangedWhileInEditMode = false;
                CreateMemberListSnapshot();
                a_window.IsEnabled = true;
                a_window.BringToTop();
            };
            // WPF Left and Top are first divided by the DPI scale. After Show, MoveWindow places
            // the window in device pixels at Left and Top times the scale. For example, a parent
            // Left of 100 at a 1.5 scale gives x = 150.
            var dpi = VisualTreeHelper.GetDpi(a_window);
            m_maintainMembersWindow.Left = a_window.Left / dpi.DpiScaleX;
            m_maintainMembersWindow.Top = a_window.Top / dpi.DpiScaleY;
            IsAgentListEditModeActive = true;
            a_window.IsEnabled = false;

            m_maintainMembersWindow.Show();

            var source = HwndSource.FromHwnd(new WindowInteropHelper(m_maintainMembersWindow).Handle);
            var left = Convert.ToInt32(a_window.Left * dpi.DpiScaleX);
            var top = Convert.ToInt32(a_window.Top * dpi.DpiScaleY);
            NativeMethods.MoveWindow(source.Handle, left, top, (int)m_maintainMembersWindow.Width,
                (int)m_maintainMembersWindow.Height, false);
        }
        catch (Exception ex)
        {
            Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Acts only while the edit window is visible and the activated parent is disabled.
    /// </summary>
    private void ParentWindow_Activated(object sender, EventArgs e)
    {
        if (sender is Window window && m_maintainMembersWindow != null &&
            m_maintainMembersWindow.Visibility == Visibility.Visible && !window.IsEnabled)
        {
            m_maintainMembersWindow.BringToTopAndSetFocus();
        }
    }

    /// <summary>
    /// The flags and snapshot are also reset here, which covers the case where no edit window
    /// exists to raise Closing.
    /// </summary>
    private void CancelAgentListEditMode(Window a_window)
    {
        try
        {
            m_maintainMembersWindow?.Close();

            IsAgentListEditModeActive = false;
            UserListChangedWhileInEditMode = false;
            CreateMemberListSnapshot();
        }
        catch (Exception ex)
        {
            Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// The user order taken from AgentsEditList becomes the agent order sent to the server. Only
    /// the CallCenterSetQueueAgents commands from the queue toolbar are executed with it.
    /// </summary>
    private void ConfirmSaveAgentListEditMode(Window a_window)
    {
        try
        {
            IsAgentListEditModeActive = false;

            // m_agents is replaced by an empty list without notification. The bound view keeps its
            // previous list until ResetAgents runs on the resulting collection change.
            m_agents = new();
            List<ATCallCenterUser> users = [];
            m_agentsEditList.ToList().ForEach(a_user => { users.Add(a_user.Item1); });

            var tuple = Tuple.Create(users.AsEnumerable(), Queue?.CallCenterInfo?.Queue);

            var toolbar = MasterViewModel.Instance.Model.Main.CommandManager
                .CreateCommandToolbar<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(
                    XPCommandToolbarId.CallCenterQueueCommands);

            // GetCommands fills toolbar.Collection for this tuple. The filter below relies on it
            // having done so.
            toolbar.GetCommands(tuple, false);

            toolbar.Collection.Where(cmd => cmd.CommandId == ATCommandId.CallCenterSetQueueAgents).ToList().ForEach(
                cmd =>
                {
                    cmd.Execute(tuple);
                });

            UserListChangedWhileInEditMode = false;

            // Closing the window runs its Closing handler, which rebuilds the snapshot from live
            // data.
            m_maintainMembersWindow?.Close();
        }
        catch (Exception ex)
        {
            Logger.ERROR(ex);
        }
    }

    private void ShowAssigningOptions(XListBox a_window)
    {
        try
        {
            // Resyncs the flag from the server through the field, bypassing the setter, so opening
            // the dialog sends nothing to the server.
            m_addAgentBehavior = Queue.CallCenterInfo.Queue.IsAutomaticAddAgentBehaviorEnabled;
            RaisePropertyChanged(() => AddAgentBehavior);

            Window assigningOptionsdlg = null;

            // The factory callback sets the dialog, which is shown modally. Nothing happens if no
            // dialog was created.
            Messenger.Default.Send(ViewFactoryCallbackMessage.CreateCallCenterAssigningOptions(
                a_wnd => { assigningOptionsdlg = a_wnd; }, m_hostWindow, this));

            if (assigningOptionsdlg == null)
            {
                return;
            }

            assigningOptionsdlg.ShowDialog();
        }
        catch (Exception dE)
        {
            Logger.ERROR(dE);
        }
    }

    /// <summary>
    /// Non-supervisors only close the dialog. Supervisors map the selected text to the bool, and
    /// the AddAgentBehavior setter sends the change only when it differs from the current value.
    /// </summary>
    private void SaveAssigningOptions(Window a_window)
    {
        try
        {
            if (Self is { IsSuperVisor: true })
            {
                if (SelectedAddAgentOption.Equals(Resource.TeamDeskAutomaticAddMembersToGroup))
                {
                    AddAgentBehavior = true;
                }
                else
                {
                    AddAgentBehavior = false;
                }
            }

            a_window?.Close();
        }
        catch (Exception dE)
        {
            Logger.ERROR(dE);
        }
    }

    /// <summary>
    /// Opens presence info for the contact, passing a newly created presence object for its URI and
    /// the host window.
    /// </summary>
    private void SetContactPresence(XPContact a_contact)
    {
        if (a_contact != null)
        {
            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactPresenceInfo,
                Tuple.Create(a_contact, MasterViewModel.Instance.Presence.Create(a_contact.Uri, true), m_hostWindow), false);
        }
    }

    /// <summary>
    /// Links the analytics site to this queue through the queue ID. Any failure, such as missing
    /// login data, is logged as a warning only.
    /// </summary>
    private void OpenAnalyticsWebsite()
    {
        try
        {
            var queueId = Queue.CallCenterInfo.Queue.ID.ToString();
            string url;

            if (MasterViewModel.Instance.ClientConnector.ClientLoginData.LoginMode == ATClientLoginMode.Atlas)
            {
                var ucUsername =
                    MasterViewModel.Instance.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername;
                var passwordHash = MasterViewModel.Instance.ClientConnector.ClientLoginData.Password.GetHashCode();
                // The UTF-16 bytes of the user name, a newline and the password's hash code are
                // Base64-encoded. The result is then escaped because Base64 can contain plus,
                // slash and equals characters.
                var parameter = Uri.EscapeDataString(
                    Convert.ToBase64String(Encoding.Unicode.GetBytes(ucUsername + "\n" + passwordHash)));

                url = MasterViewModel.Instance.Configuration.CommonServer.UrlAnalytics + "?" + parameter
                    + "?ety=q&eid=" + queueId;
            }
            else
            {
                // Logins not in Atlas mode send the fixed SSPI token in Base64 instead of user
                // data.
                var parameter = Convert.ToBase64String(Encoding.Unicode.GetBytes("SSPI"));
                url = MasterViewModel.Instance.Configuration.CommonServer.UrlAnalytics + "?" + parameter + "?ety=q&eid="
                    + queueId;
            }

            if (!string.IsNullOrEmpty(url))
            {
                Process.Start(url);
            }
        }
        catch (Exception e)
        {
            Logger.WARNING(e);
        }
    }

    /// <summary>
    /// IsAgentsOrderUsed is updated first. When it is true, the queue's own agent order is kept.
    /// Otherwise agents are sorted by contact name.
    /// </summary>
    private void ResetAgents()
    {
        m_agents = new();

        IsAgentsOrderUsed = Queue?.CallCenterInfo?.Queue?.IsAgentOrderUsed() ?? false;

        if (IsAgentsOrderUsed)
        {
            Queue?.CallCenterInfo?.Queue?.Agents?.ToList().ForEach((Action<ATCallCenterAgent>)(a_user =>
            {
                m_agents.Add(Tuple.Create(a_user, a_user.Contact()));
            }));
        }
        else
        {
            Queue?.CallCenterInfo?
                .Queue?.Agents?.ToList().OrderBy(a_t => ContactExtensionSet.BuildSortString(a_t.Contact().Contact?.BaseContact))
                .ForEach(a_user =>
                {
                    m_agents.Add(Tuple.Create(a_user, a_user.Contact()));
                });
        }

        // Raising Agents makes the binding fetch the default view of the new list.
        RaisePropertyChanged(() => Agents);
    }

    /// <summary>
    /// Prospective agents that are already agents are left out, so one user appears in only one of
    /// the two lists.
    /// </summary>
    private void ResetProspectiveAgents()
    {
        m_prospectiveAgents = new();

        Queue?.CallCenterInfo?.Queue?.Container?.ProspectiveAgents?.ToList().OrderBy(a_t =>
                ContactExtensionSet.BuildSortString(a_t.Contact().Contact?.BaseContact))
            .ForEach(a_user =>
            {
                if (!a_user.IsAgent)
                {
                    m_prospectiveAgents.Add(Tuple.Create(a_user, a_user.Contact()));
                }
            });

        RaisePropertyChanged(() => ProspectiveAgents);
    }

    /// <summary>
    /// Users are sorted by contact name before filtering. The supervisor tab shows only when at
    /// least one supervisor exists.
    /// </summary>
    private void ResetSupervisors()
    {
        m_supervisors = new();

        Queue?.CallCenterInfo?.Queue?.Container?.User?.OrderBy(a_t => ContactExtensionSet.BuildSortString(a_t.Contact().Contact?.BaseContact)).Where(p => p.IsSuperVisor).ForEach(a_user =>
        {
            {
                m_supervisors.Add(Tuple.Create(a_user, a_user.Contact()));
            }
        });

        RaisePropertyChanged(() => Supervisors);

        SupervisorTabVisible = Supervisors.Count > 0;
    }

    /// <summary>
    /// The calls are copied and ordered by JoinedTime, longest waiting first. Calls reflects this
    /// copy until the next call-count or Calls change.
    /// </summary>
    private void ResetCalls()
    {
        m_calls = new(Queue.CallCenterInfo.Queue.Calls.OrderBy(a_x => a_x.JoinedTime), true);
        RaisePropertyChanged(() => Calls);
    }

    /// <summary>
    /// The rebuild is queued on the application dispatcher at ContextIdle priority, so it runs on
    /// the UI thread after pending higher-priority work. Each event queues its own rebuild.
    /// </summary>
    private void SuperVisorsOnCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_e)
    {
        //handler for update of ListBox
        Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
        {
            ResetAgents();
            ResetProspectiveAgents();
            ResetSupervisors();
            GetCumulatedQueueState();
        }));
    }

    /// <summary>
    /// While editing, changes only raise UserListChangedWhileInEditMode. The snapshot is left as it
    /// is so the user's pending edits are not overwritten.
    /// </summary>
    private void ProspectiveAgentsOnCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_e)
    {
        //handler for update of ListBox
        Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
        {
            if (IsAgentListEditModeActive)
            {
                UserListChangedWhileInEditMode = true;
            }

            ResetAgents();
            ResetProspectiveAgents();
            ResetSupervisors();
            GetCumulatedQueueState();
        }));
    }

    /// <summary>
    /// Same flow as for prospective agents. A change to the agent list while editing marks the
    /// snapshot as outdated.
    /// </summary>
    private void AgentsOnCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_e)
    {
        //handler for update of ListBox
        Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
        {
            if (IsAgentListEditModeActive)
            {
                UserListChangedWhileInEditMode = true;
            }

            ResetAgents();
            ResetProspectiveAgents();
            ResetSupervisors();
            GetCumulatedQueueState();
        }));
    }

    private void OnAmountOfWaintingCallsChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
    {
        ResetCalls();
        GetCumulatedQueueState();
    }

    /// <summary>
    /// Only the agent list and Self are refreshed. Prospective agents and supervisors are left as
    /// they are.
    /// </summary>
    private void OnAvailableAgentCountChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
    {
        ResetAgents();
        GetCumulatedQueueState();
    }

    /// <summary>
    /// Pulses AgentStateChanged so bound agent states re-evaluate when the queue's object state
    /// changes.
    /// </summary>
    private void OnQueueObjectStateChanged(ATCallCenterQueue a_arg1, PropertyChangedEventArgs a_arg2)
    {
        AgentStateChanged = true;
        GetCumulatedQueueState();
    }


    /// <summary>
    /// Updates the title and selected option from the new queue. It returns early when the queue is
    /// cleared.
    /// </summary>
    private void OnQueueChanged(XPContactCallCenterInfo a_arg1, PropertyChangedEventArgs a_arg2)
    {
        if (a_arg1.Queue == null)
        {
            return;
        }

        WindowTitle = string.Format(a_arg1.Queue.Name + " - " + Resource.TeamDeskHotline);

        if (a_arg1.Queue.IsAutomaticAddAgentBehaviorEnabled)
        {
            SelectedAddAgentOption = Resource.TeamDeskAutomaticAddMembersToGroup;
        }
        else
        {
            SelectedAddAgentOption = Resource.TeamDeskManuallyAddMembersToGroup;
        }

        GetCumulatedQueueState();
    }

    /// <summary>
    /// Without a host window, pinning has no effect.
    /// </summary>
    private void SetTopMost()
    {
        if (m_hostWindow != null)
        {
            m_hostWindow.Topmost = IsWindowPinned.GetValueOrDefault();
        }
    }

    /// <summary>
    /// With no calls there is no duration to refresh, so the notification is skipped.
    /// </summary>
    private void RefreshCallDuration(object a_state, EventArgs a_e)
    {
        if (Calls == null || Calls?.Count == 0)
        {
            return;
        }

        RaisePropertyChanged(() => UpdateJoinedTime);
    }

    /// <summary>
    /// Arguments that are not a tab value leave the selection unchanged.
    /// </summary>
    private void ExecuteChangeTabCommand(object a_obj)
    {
        try
        {
            if (a_obj is CallCenterQueueDetailsTabs details)
            {
                SelectedTab = details;
            }
        }
        catch (Exception e)
        {
            Logger.WARNING(e);
        }
    }

    /// <summary>
    /// Runs when a context menu opens. It exits for a missing control or contact, and when more
    /// than one list item is selected, so the menu is built only for single items. A null argument
    /// throws, and the error is shown through ShowError.
    /// </summary>
    private void GetContactDataAsync(Tuple<Control, Tuple<ATCallCenterUser, XPContactListObserver>> a_param)
    {
        try
        {
            m_toolbarObserver.ClearSource();

            if (a_param.Item1 == null || a_param.Item2?.Item2 == null)
            {
                return;
            }

            var xListBox = a_param.Item1.FindVisualAncestor<ListBox>();
            if (xListBox?.SelectedItems != null && xListBox.SelectedItems.Count > 1)
            {
                return;
            }

            if (a_param.Item2.Item2.Contact == null)
            {
                return;
            }

            var user = a_param.Item2.Item1;
            if (user == null)
            {
                return;
            }

            var toolbar = CommandManager.CreateCommandToolbar<Tuple<ATCallCenterUser, ATCallCenterQueue>>(XPCommandToolbarId.CallCenterAgentListItem);

            var param = Tuple.Create(user, Queue.CallCenterInfo.Queue);
            // Registers the pair with m_commandsMenuHelper, the same helper
            // OnContactToolbarChanged uses when this toolbar's command collection changes later.
            m_commandsMenuHelper.SetToolbarDataWeakReference(a_param, toolbar);
            m_toolbarObserver.AddSource(toolbar, ATPropertyObserver.SourceReference.Weak);
            toolbar.GetCommands(param, false);

            Logger.TRACE("CommandsMenu {0} constructed (1 contact)", new object[] { toolbar.ToolbarId });

            // Sets the commands right away when GetCommands already returned some. Commands that
            // arrive later are set through OnContactToolbarChanged.
            if (a_param.Item1 is CommandsMenu commandsMenu && toolbar.Collection.Count > 0)
            {
                commandsMenu.ItemsSource = toolbar.Collection;
            }
        }
        catch (Exception ex)
        {
            Messenger.Default.Send(ex, MessengerToken.ShowError);
        }
    }

    /// <summary>
    /// Same flow as GetContactDataAsync, but it builds the supervisor-only list menu toolbar for
    /// the selected supervisor.
    /// </summary>
    private void GetSupervisorFlyInAsync(Tuple<Control, Tuple<ATCallCenterUser, XPContactListObserver>> a_param)
    {
        try
        {
            m_toolbarObserver.ClearSource();

            if (a_param.Item1 == null || a_param.Item2?.Item2 == null)
            {
                return;
            }

            var xListBox = a_param.Item1.FindVisualAncestor<ListBox>();
            if (xListBox?.SelectedItems != null && xListBox.SelectedItems.Count > 1)
            {
                return;
            }

            if (a_param.Item2.Item2.Contact == null)
            {
                return;
            }

            var user = a_param.Item2.Item1;
            if (user == null)
            {
                return;
            }

            var toolbar = CommandManager.CreateCommandToolbar<Tuple<ATCallCenterUser, ATCallCenterQueue>>(XPCommandToolbarId.CallCenterSupervisorOnlyListMenu);
            var param = Tuple.Create(user, Queue.CallCenterInfo.Queue);
            m_commandsMenuHelper.SetToolbarDataWeakReference(a_param, toolbar);
            m_toolbarObserver.AddSource(toolbar, ATPropertyObserver.SourceReference.Weak);
            toolbar.GetCommands(param, false);
            Logger.TRACE("CommandsMenu {0} constructed (1 contact)", new object[] { toolbar.ToolbarId });

            if (a_param.Item1 is CommandsMenu commandsMenu && toolbar.Collection.Count > 0)
            {
                commandsMenu.ItemsSource = toolbar.Collection;
            }
        }
        catch (Exception ex)
        {
            Messenger.Default.Send(ex, MessengerToken.ShowError);
        }
    }
}
