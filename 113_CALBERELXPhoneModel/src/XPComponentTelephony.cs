/*
 * Builds and wires the telephony component of a client root: the constructor creates a connection,
 * a client on top of it, a remote client, a user service and a conference contract wrapper, then
 * hooks their events. One property observer carries most of the reactive logic: handlers for
 * configuration, client, call-center and authentication properties are all registered first, and
 * the sources are attached only afterwards. Devices, forwarding entries, device authentications
 * and calls are kept in private observable collections and exposed only through read-only views.
 * Online state is tracked through IsOnline, ActiveDeviceOnline and IsOnlinePending, which
 * SetIsOnline and the ActiveDeviceOnline setter update together.
 */
namespace CALBEREL.XPhone.Model {
    using System;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Windows;
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.TPL;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Common;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.Atlas.Telephony.Authentication;
    using CALBEREL.Atlas.Connection;
    using CALBEREL.Atlas.Conference;
    using CALBEREL.Atlas.Telephony.Model;
    using CALBEREL.Atlas.Telephony.Conference;
    using CALBEREL.Atlas.CallCenter.API;
    using CALBEREL.XPhone.Model.Extensions;
    using System.Collections.Concurrent;
    using System.ServiceModel.Channels;

    public partial class XPComponentTelephony : XPComponent {

/// <summary>
/// Public upper bound of 5 entries, named for the forwarding history.
/// </summary>
public  const   int     ForwardingMaxHistory    = 5;
        Task    m_taskRetryHandleActiveDeviceChanged;
        int     m_updateDevicesCount    ;

readonly    IATTConnection                      m_connection    ;
readonly    ATTClient                           m_client        ;
readonly    ATTRemote                           m_simpleClient  ;
readonly    ATTUserService                      m_userService   ;
readonly    ATContractWrapper<IConferenceContract>  m_conferenceService;
readonly    CallNumberFormatWrapper             m_numberFormat  ;

        const   string  ATTAccessCode   = "XPComponentTelephony"               ;

                ATTCallNumber               m_defaultDialParam  ;
                ATTCallNumberFilter         m_partnerNumberFilter;
                ATCallCenterClientService   m_callCenter        ;

        bool                            m_disposed  = false;

        /// <summary>
        /// DateTime.MinValue stands for "not yet happened" in both timestamps.
        /// </summary>
        DateTime    m_lastActiveDeviceChange    = DateTime.MinValue;
        DateTime    m_lastActiveDeviceOnline    = DateTime.MinValue;

/// <summary>
/// Holds call identifiers in a set, so adding the same identifier twice keeps one entry.
/// </summary>
readonly    HashSet<ATGuid>                         m_autoDelteJournalEntryCalls    = new HashSet<ATGuid>();
readonly    ATPropertyObserver                      m_observer              = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, null, true, true);
readonly    ATObservableCollection<XPDevice>        m_devices               = new ATObservableCollection<XPDevice>(true);
readonly    ATObservableCollection<XPForwarding>    m_forwarding            = new ATObservableCollection<XPForwarding>(true);
readonly    ATObservableCollection<XPDeviceAuthentication>  m_deviceAuthentication  = new ATObservableCollection<XPDeviceAuthentication>(true);
/// <summary>
/// Two separate queues let general work and event handling be queued apart from each other.
/// </summary>
readonly    ATTaskQueueEx                           m_taskQueue             = new ATTaskQueueEx();
readonly    ATTaskQueueEx                           m_eventQueue            = new ATTaskQueueEx();
/// <summary>
/// Treats two devices as equal only when they are the same instance, so a device that merely
/// compares equal to the active one still counts as a change.
/// </summary>
readonly    LambdaEqualityComparer2<IXPDevice>      m_compareActiveDeviceByReference    = new LambdaEqualityComparer2<IXPDevice>((a, b) => object.ReferenceEquals(a, b), null);
/// <summary>
/// Thread-safe buffers for call-add and conference-room events that have been received but not yet
/// turned into model objects.
/// </summary>
readonly    ATThreadSafeList<ATTClientCallAddEventArgs> m_pendingCalls      = new ATThreadSafeList<ATTClientCallAddEventArgs>();
readonly    ATThreadSafeList<Tuple<ATTConferenceLine, ATEventArg<ATTConferenceRoom>>>   m_pendingRooms  = new ATThreadSafeList<Tuple<ATTConferenceLine, ATEventArg<ATTConferenceRoom>>>();
readonly    ATObservableCollection<XPCall>          m_calls                 = new ATObservableCollection<XPCall>(true);
/// <summary>
/// Mirrors m_calls as a hash set, so membership checks don't have to scan the observable
/// collection.
/// </summary>
readonly    HashSet<XPCall>                         m_callsLookup           = new HashSet<XPCall>();

/// <summary>
/// Order matters here: the environment variable is set before any connection is created, the
/// connection exists before the client that wraps it, and observer sources are added only after
/// CompleteRegistration.
/// </summary>
internal                            XPComponentTelephony                        (XPhoneClient a_root) : base(XPComponentType.Telephony, a_root) {

    // Sets the process-wide variable only when the root's flags ask for it; otherwise it is left
    // untouched.
    if (a_root.ComponentFlags.HasFlag(XPComponentFlags.EnableFTMforCOM))
        Environment.SetEnvironmentVariable("CALBERELClientProcess_Telephony_EnableFTM", "1");

    // Each view wraps the private list, so outside code sees changes but can't add or remove
    // items.
    Devices                 = new ATReadOnlyObservableCollection<IXPDevice>(m_devices, true);
    Forwarding              = new ATReadOnlyObservableCollection<XPForwarding>(m_forwarding, true);
    DeviceAuthentication    = new ATReadOnlyObservableCollection<XPDeviceAuthentication>(m_deviceAuthentication, true);
    CommandProvider         = new XPTelephonyCommandProvider(this);
    ConfigTemplate          = new TelephonyTemplate(null);
    SelfAgent               = new XPContactSelfAgent(this);
    Calls                   = new ATReadOnlyObservableCollection<XPCall>(m_calls, true);

    m_connection = ATTCltRoot.NewConnection(Root.Unity, ATTProperties, XPLog.Telephony);
    // The connection is locked with the same access code that is later handed to the client.
    m_connection.LockAccess(true, ATTIAccess.Connection, ATTAccessCode);
    m_connection.OnConnect      += m_connection_OnConnect;
    m_connection.OnDisconnect   += m_connection_OnDisconnect;

    // Calls, conference and agent features are always requested; FmcSetMainLine is added only when
    // the root enables main-line sync.
    var features = ATTClient.Feature.Calls | ATTClient.Feature.Conference | ATTClient.Feature.AgentEnabled;
    if (Root.ComponentFlags.HasFlag(XPComponentFlags.EnableMainLineSync))
        features |= ATTClient.Feature.FmcSetMainLine;

    m_client = new ATTClient(m_connection, XPLog.Telephony, ATTAccessCode, features);
    m_client.OnLineChange           += m_client_OnLineChange;
    m_client.OnConferenceChange     += m_client_OnConferenceChange;
    m_client.OnCallAdd              += m_client_OnCallAdd;
    m_client.OnCallChange           += m_client_OnCallChange;
    m_client.OnConferenceRoomAdd    += m_client_OnConferenceRoomAdd;

    m_simpleClient      = new ATTRemote(Root.Unity, ATTLicense.Null);
    m_userService       = new ATTUserService(Root.Unity, XPLog.Telephony);
    m_conferenceService = ATContractWrapper<IConferenceContract>.Create(Root.Unity);
    m_conferenceService.AutoThrowInterfaceError = true;

    // Both client-data and client-template changes go to the same handler, OnConfigClientChanged.
    m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.SelfProperty             , OnSelfChanged);
    m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.TelephonyTemplateProperty, OnConfigTelephonyChanged);
    m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientDataProperty       , OnConfigClientChanged);
    m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty   , OnConfigClientChanged);
    m_observer.RegisterHandler<XPDeviceConfiguration>(XPDeviceConfiguration.DevicesProperty, (s, c) => OnDeviceConfigChanged(s));

    m_observer.RegisterHandler<ATTClient>(ATTClient.ConferenceLineProperty , OnConferenceLineChanged);
    m_observer.RegisterHandler<ATTClient>(ATTClient.MainLineProperty       , OnMainLineChanged);
    m_observer.RegisterHandler<ATTClient>(ATTClient.IsConnectedProperty    , OnConnectedChanged);
    m_observer.RegisterHandler<ATTClient>(ATTClient.FmcDevicesProperty     , OnFmcDevicesChanged);
    m_observer.RegisterHandler<ATTClient>(ATTClient.FmcDeviceProperty      , OnFmcDeviceChanged);
    // Agent state from the client is reported with the CTI provider, while state from the
    // call-center agent below uses TeamDesk.
    m_observer.RegisterHandler<ATTClient>(ATTClient.AgentStateProperty     , (s, c) => SetAgentState(s.AgentState, XPAgentProvider.CTI));
    m_observer.RegisterHandler<ATTClient>(ATTClient.AgentActivityProperty  , (s, c) => SetAgentONDNumber(s.AgentActivity));
    // When the agent object changes, it gets its command extension, agent-state and self-agent
    // notifications are raised again, and the agent provider is re-evaluated.
    m_observer.RegisterHandler<ATTClient>(ATTClient.AgentProperty          , (s, c) => {
        s.Agent?.Extensions.GetOrAddExtension(() => new ATTAgentCommands(s.Agent));
        RaisePropertyChanged(AgentStateProperty, AgentState, AgentState);
        SelfAgent.RaiseAgentChanged();
        UpdateAgentProvider(CallCenter, false, true);
    });

    // With a null source filter, OnLineCollectionChanged reacts to any IATTLine collection, such
    // as m_client.Lines added further down.
    m_observer.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<IATTLine>, IATTLine>(null, OnLineCollectionChanged, ATPropertyObserver.SourceReference.Weak, null);

    // Self queues are refreshed only while the component is running or starting; if there is no
    // contacts component or contact list, the null-conditional calls make this a no-op.
    m_observer.RegisterAutoObservableCollectionHandler<ATCallCenterClientService, ATCallCenterQueue>(ATCallCenterClientService.SelfQueuesProperty, null, (s, o, c) => {
        if (State == XPComponentState.Running || State == XPComponentState.Starting)
            Root.GetComponent<XPComponentContacts>()?.ContactList?.RefreshSelfQueues();
    }, ATPropertyObserver.SourceReference.Default, ATPropertyObserver.SourceReference.Weak, null);

    // The container-level handler does nothing itself; only the nested observers for users, queues
    // and calls do the work.
    m_observer.RegisterAutoObservableCollectionHandler<ATCallCenterClientService, ATCallCenterContainer>(ATCallCenterClientService.ContainerProperty, null, (s, o, c) => {
    }, ATPropertyObserver.SourceReference.Default, ATPropertyObserver.SourceReference.Default, containerObserver => {

        containerObserver.RegisterAutoObservableCollectionHandler<ATCallCenterContainer, ATCallCenterUser>(ATCallCenterContainer.UserProperty, null, OnCallCenterContainerChanged, ATPropertyObserver.SourceReference.Default, ATPropertyObserver.SourceReference.Weak, null);

        containerObserver.RegisterAutoObservableCollectionHandler<ATCallCenterContainer, ATCallCenterQueue>(ATCallCenterContainer.QueuesProperty, null, (s, o, c) => {
            // Every queue is visited on each change, and GetComponentThrow throws when the
            // contacts component is missing, unlike the GetComponent call above.
            if (State == XPComponentState.Running || State == XPComponentState.Starting) {
                var contactList = Root.GetComponentThrow<XPComponentContacts>().ContactList;
                s.Queues.ForEach(x => x.Extensions.GetOrAddExtension(() => new XPContactListObserver(contactList, x.XmppAddress)));
            }
        }, ATPropertyObserver.SourceReference.Default, ATPropertyObserver.SourceReference.Default, queueObserver => {

            queueObserver.RegisterAutoObservableCollectionHandler<ATCallCenterQueue, ATCallCenterCall>(ATCallCenterQueue.CallsProperty, null, (s, o, c) => {
                // Each call-center call in the queue is given an extension that links it to this
                // component.
                s.Calls.ForEach(x => x.Extensions.GetOrAddExtension(() => new XPCallCenterCall(this, x)));
            }, ATPropertyObserver.SourceReference.Default, ATPropertyObserver.SourceReference.Default, null);
        });
    });

    // TeamDesk agent state is only applied while a call-center service is present.
    m_observer.RegisterHandler<ATCallCenterAgent>(ATCallCenterAgent.StateProperty, (s, c) => {
        if (CallCenter != null)
            SetAgentState(s.GetAgentStateOnline(true).ToAgentState(), XPAgentProvider.TeamDesk);
    });
    m_observer.RegisterHandler<ATCallCenterAgent>(ATCallCenterObservableBase.ObjectStateProperty, (s, c) => {
        if (CallCenter != null) {
            SetAgentState(s.GetAgentStateOnline(true).ToAgentState(), XPAgentProvider.TeamDesk);
            if (s.ObjectState == ATCallCenterObjectState.Idle)
                UpdateCallCenterSelfAgent(CallCenter);
        }
        // Idle agents are dropped from the observer even when there is no call center, so they get
        // no further notifications.
        if (s.ObjectState == ATCallCenterObjectState.Idle)
            m_observer.RemoveSource(s);
    });
    m_observer.RegisterHandler<ATCallCenterUser>(ATCallCenterUser.AgentProperty, (s, c) => {
        if (CallCenter != null)
            UpdateCallCenterSelfAgent(CallCenter);
    });
    m_observer.RegisterHandler<ATCallCenterUser>(ATCallCenterObservableBase.ObjectStateProperty, (s, c) => {
        if (s.ObjectState == ATCallCenterObjectState.Idle)
            m_observer.RemoveSource(s);
    });

    // Both collection changes and any property change on a single authentication lead to a full
    // UpdateDeviceAuthentication(null).
    m_observer.RegisterAutoObservableCollectionHandler<ATTUserService, ATTAuthentication>(ATTUserService.AuthenticationsProperty, null, (s, o, c) => {
        UpdateDeviceAuthentication(null);
    }, ATPropertyObserver.SourceReference.Default, ATPropertyObserver.SourceReference.Default, observer => {
        observer.RegisterPropertiesHandler<ATTAuthentication>((s, c) => UpdateDeviceAuthentication(null));
    });

    // Sources are added only after this call, so every handler above is in place when the client,
    // its line collection and the user service are attached.
    m_observer.CompleteRegistration();

    m_observer.AddSource(m_client, ATPropertyObserver.SourceReference.Default);
    m_observer.AddCollectionSource(m_client.Lines, ATPropertyObserver.SourceReference.Default);
    m_observer.AddSource(m_userService, ATPropertyObserver.SourceReference.Default);

    // Created last, after the observer already has its sources.
    m_numberFormat = new CallNumberFormatWrapper(Root, true);
}

public  event   EventHandler<XPCallChangeEventArgs>     OnCallChange;

public  ATReadOnlyObservableCollection<IXPDevice>       Devices     { get; private set; }
public  ATReadOnlyObservableCollection<XPForwarding>    Forwarding  { get; private set; }

[ATSupportPropertyChanged(true)]
public  IXPDevice                   ActiveDevice {
    get { return AutoGet<IXPDevice>(default(IXPDevice)); }
}

[ATSupportPropertyChanged(true)]
public  XPForwarding                ActiveForwarding {
    get { return AutoGet<XPForwarding>(default(XPForwarding)); }
    // Logs and updates the recent-forwarding record only when AutoSet reports a real change;
    // assigning the same value again does nothing.
    private set {
        if (AutoSet(value)) {
            XPLog.Telephony.INFO("ActiveForwarding changed: {0}", new object[] { value });
            SafeRecentForwarding(value);
        }
    }
}

[ATSupportPropertyChanged(true)]
public  bool                        IsOnline {
    get { return AutoGet(false); }
}

[ATSupportPropertyChanged(true)]
public  DateTime                    IsOnlineChanged {
    get { return AutoGet(DateTime.MinValue); }
    private set { AutoSet(value); }
}

[ATSupportPropertyChanged(true)]
public  bool                        IsOnlinePending {
    get { return AutoGet(false); }
    private set { AutoSet(value); }
}

        /// <summary>
        /// Each argument is optional: a_online sets IsOnline, a_stateChanged forces the timestamp
        /// and log even if nothing changed, and a_noDevices lets the pending flag clear without an
        /// online device. Example: with IsOnline false and ActiveDeviceOnline true,
        /// SetIsOnline(true) sets changed to true, stamps LastActiveDeviceChange and
        /// IsOnlineChanged, and clears IsOnlinePending. With ActiveDeviceOnline false and
        /// a_noDevices null, the pending flag stays set.
        /// </summary>
        void                        SetIsOnline                                 (bool? a_online = null, bool a_stateChanged = false, IXPDevice a_changedDevice = null, bool? a_noDevices = null) {

    bool changed = false;

    // All property writes in this method happen inside the SuspendPropertyChanged scope.
    using (SuspendPropertyChanged()) {

        if (a_online.HasValue) {
            changed = AutoSet(a_online.Value, IsOnlineProperty);
            // Going offline also clears ActiveDeviceOnline; since its setter calls back only for
            // true, this cannot recurse.
            if (changed && !a_online.Value)
                ActiveDeviceOnline = false;
            if (changed && a_online.Value)
                LastActiveDeviceChange = DateTime.Now;
        }

        // The non-short-circuit | evaluates both flags, but here it simply means either condition
        // triggers the update.
        if (changed | a_stateChanged) {
            IsOnlineChanged = DateTime.Now;
            // Pending clears only when online and either no devices are expected or the active
            // device is online; otherwise it stays as it was, because this method never sets it to
            // true.
            if (IsOnline && (a_noDevices.GetValueOrDefault(false) || ActiveDeviceOnline))
                IsOnlinePending = false;

            XPLog.Telephony.INFO("XPComponentTelephony({0}).IsOnline={1}/{2}, device={3}, noDevices={4}, IsOnlinePending={5}", new object[] { Root.Key, a_online, IsOnline, a_changedDevice, a_noDevices, IsOnlinePending });
        }
    }
}

[ATSupportPropertyChanged(true)]
public  bool                        ActiveDeviceOnline {
    get { return AutoGet(false); }
    private set {
        if (AutoSet(value)) {
            // Calls back with a_stateChanged true, so even if IsOnline was already true,
            // IsOnlineChanged is refreshed and the pending flag can clear, now that
            // ActiveDeviceOnline is true.
            if (value)
                SetIsOnline(true, true, ActiveDevice);
            XPLog.Telephony.INFO("XPComponentTelephony({0}).ActiveDeviceOnline={1}", new object[] { Root.Key, value });
        }
    }
}

[ATSupportPropertyChanged(true)]
public  enumAgentStates             AgentState {
    get { return AutoGet(default(enumAgentStates)); }
}

    }
}
