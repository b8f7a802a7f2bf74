/*
 * Tracks one user's presence, telephony and connection state through an event-driven client model
 * and creates and deletes presence appointments for an in-a-Teams-call status. Observer callbacks
 * on the self contact, the presence component, the connector's connection state and the
 * appointments collection all funnel into EvaluateAllStatesAsync. That method derives the three
 * public states, and the private property setters raise the matching change events. A single-slot
 * semaphore serializes start, stop, evaluation and every appointment operation, so StartAsync must
 * run before any appointment call. A version counter lets only the newest evaluation publish its
 * result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.MsTeams.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using Unity;

namespace CALBEREL.Atlas.MsTeams
{
    internal class XPhoneConnection : IXPhoneConnection
    {
        /// <summary>
        /// Status identifiers that InitPatterns parses into the ATGuid fields;
        /// AvailabilityToStatusGuid and ParseFromXPhonePresenceState translate between these fields
        /// and availability values.
        /// </summary>
        public const string XPHONE_BUSY_PATTERN_ID = "080A81AA-D8FA-49d9-885B-BFCA8DF6BF38";
        public const string XPHONE_LOGGED_OFF_PATTERN_ID = "7F6FA6AD-5283-4D6E-B817-F6D1896FC9C9";
        public const string XPHONE_UNAVAILABLE_PATTERN_ID = "90BEA38B-A1A5-493A-B086-E50A0F27A9AF";
        public const string XPHONE_AVAILABLE_PATTERN_ID = "D35753AA-4364-49E2-9C67-2295D4F437F2";
        public const string XPHONE_BRB_PATTERN_ID = "BEB87803-89A9-4834-BB5A-8EA3B818F9F2";
        public const string XPHONE_DND_PATTERN_ID = "D17E5BAE-488B-4C19-83C6-8C1EF245623B";


        private static readonly Guid BusyStatusGuid = Guid.Parse(XPHONE_BUSY_PATTERN_ID);
        /// <summary>
        /// Lifetime given to every in-call appointment by SetupInATeamsCallAppointment, counted
        /// from its creation time.
        /// </summary>
        private static readonly TimeSpan DurationOfAnInATeamsCallAppointment = TimeSpan.FromHours(12);

        /// <summary>
        /// Holds one slot, so at most one EnterSemaphoreAsync action runs at a time; it is not
        /// re-entrant, and an action that awaits another semaphore-guarded method would wait on
        /// itself.
        /// </summary>
        private readonly SemaphoreSlim m_connectionSemaphore = new SemaphoreSlim(1, 1);
        private readonly object m_stateLock = new object();
        /// <summary>
        /// Increased by one inside the semaphore at the start of each evaluation; a finished
        /// evaluation publishes only if its number is still the latest.
        /// </summary>
        private long m_evaluationVersion;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, false, true);
        private ATGuid m_busyPatternGuid;
        private ATGuid m_logOffPatternGuid;

        private ATGuid m_unAvailablePatternGuid;
        private ATGuid m_availablePatternGuid;
        private ATGuid m_brbPatternGuid;
        private ATGuid m_dndPatternGuid;

        private readonly ATClientConnector m_clientConnector;
        private XPContact m_self;
        private ATConnectionState m_connectionState;
        private USMDataTelephoneState m_telephoneState;
        private XPhoneAvailabilityStatus m_presenceState;
        private readonly XPhoneClient m_xPhoneModel;
        private bool m_isStarted;
        private bool m_isStopPending;
        /// <summary>
        /// True only for instances built by CreateFromUnityContainer; such instances own their
        /// connector and client model, so Start forces online mode and StopAsync shuts both down.
        /// </summary>
        private readonly bool m_useInXp4Teams;

        private ILog Log { get; }

        public event EventHandler<ATEventArg<XPhoneAvailabilityStatus>> PresenceStateChanged;
        public event EventHandler<ATEventArg<USMDataTelephoneState>> TelephonyStateChanged;
        public event EventHandler<ATEventArg<ATConnectionState>> ConnectionStateChanged;

        public static XPhoneConnection CreateFromXPhoneClient(XPhoneClient a_xphoneClient, ILog a_log, ATClientConnector a_clientConnector)
        {
            return new XPhoneConnection(a_xphoneClient, a_log, a_clientConnector);
        }

        public static XPhoneConnection CreateFromUnityContainer(IUnityContainer a_unityContainer, ILog a_log, System.Windows.Threading.Dispatcher a_dispatcher)
        {
            return new XPhoneConnection(a_unityContainer, a_log, a_dispatcher);
        }

        /// <summary>
        /// Builds its own single-sign-on connector and a new client model on it. The client info
        /// must be set on the connector before the model is created from the connector's container.
        /// </summary>
        private XPhoneConnection(IUnityContainer a_unityContainer, ILog a_log, System.Windows.Threading.Dispatcher a_dispatcher)
            : this(a_log)
        {
            m_useInXp4Teams = true;
            m_clientConnector = CreateClientConnector(a_unityContainer, a_dispatcher);
            m_clientConnector.SetClientInfo(new ATClientInfo(ATClientType.OtherExport, ATAssemblyInfo.InformationalVersion));
            m_xPhoneModel = new XPhoneClient(m_clientConnector.Unity);
        }

        /// <summary>
        /// Wraps an existing client and connector; m_useInXp4Teams stays false, so StopAsync leaves
        /// both running for their owner.
        /// </summary>
        private XPhoneConnection(XPhoneClient a_xphoneClient, ILog a_log, ATClientConnector a_clientConnector)
            : this(a_log)
        {
            m_xPhoneModel = a_xphoneClient;
            m_clientConnector = a_clientConnector;
        }

        /// <summary>
        /// Shared by both constructors. Sets the starting states through the property setters
        /// before any handler can be attached, then registers observer handlers and parses the
        /// pattern identifiers.
        /// </summary>
        private XPhoneConnection(ILog a_log)
        {
            Log = a_log;
            ConnectionState = ATConnectionState.NotConnected;
            PresenceState = XPhoneAvailabilityStatus.PresenceUnknown;
            TelephonyState = USMDataTelephoneState.Unknown;
            CreateHandlers();
            InitPatterns();
        }

        private ATClientConnector CreateClientConnector(IUnityContainer a_unityContainer, System.Windows.Threading.Dispatcher a_dispatcher)
        {
            var loginParam = XPhoneConnector.CreateSsoLoginParam();
            loginParam.ConnectionDialogHandler = ConnectionDialogHandler.CreateWithDispatcher(a_dispatcher);
            loginParam.Unity = a_unityContainer;
            return XPhoneConnector.CreateWithUcSingleSignOn(loginParam);
        }

        /// <summary>
        /// Only registers the handlers; they fire once StartAsync adds the self contact and the
        /// presence component as observer sources. CompleteRegistration has to follow the last
        /// RegisterHandler call.
        /// </summary>
        private void CreateHandlers()
        {
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceTelephoneProperty, SelfTelephonyStateChanged);
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusProperty, SelfPresenceStateChanged);
            m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.IsEnabledProperty, PresenceComponentIsEnableChanged);
            m_observer.CompleteRegistration();
        }

        /// <summary>
        /// All five event handlers ignore their arguments and rerun the full evaluation, so any
        /// single change recomputes all three states.
        /// </summary>
        private async void SelfTelephonyStateChanged(object sender, PropertyChangedEventArgs e)
        {
            await EvaluateAllStatesAsync();
        }

        private async void SelfPresenceStateChanged(object a_sender, PropertyChangedEventArgs a_e)
        {
            await EvaluateAllStatesAsync();
        }

        private async void PresenceComponentIsEnableChanged(XPComponentPresence a_arg1, PropertyChangedEventArgs a_arg2)
        {
            await EvaluateAllStatesAsync();
        }

        private async void OnConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_e)
        {
            await EvaluateAllStatesAsync();
        }

        private async void AppointmentsOnCollectionChangedAsync(object a_sender, NotifyCollectionChangedEventArgs a_e)
        {
            await EvaluateAllStatesAsync();
        }

        /// <summary>
        /// Runs the derivation inside the semaphore and publishes the results after releasing it.
        /// Several triggers can queue up, and each one gets a new version number.
        /// </summary>
        private async Task EvaluateAllStatesAsync()
        {
            XPhoneAvailabilityStatus presenceState = XPhoneAvailabilityStatus.PresenceUnknown;
            USMDataTelephoneState telephoneState = USMDataTelephoneState.Unknown;
            ATConnectionState connectionState = ATConnectionState.NotConnected;
            long version = 0;
            await EnterSemaphoreAsync(() =>
            {
                version = ++m_evaluationVersion;
                // When the instance is neither started nor stopping, all three states fall back to
                // their unknown or not-connected defaults without reading the model.
                if (!m_isStarted && !m_isStopPending)
                {
                    presenceState = XPhoneAvailabilityStatus.PresenceUnknown;
                    telephoneState = USMDataTelephoneState.Unknown;
                    connectionState = ATConnectionState.NotConnected;
                    return Task.CompletedTask;
                }

                var presenceComponent = m_xPhoneModel.GetComponent<XPComponentPresence>();
                presenceState = (m_self?.PresenceStatus == null) ? XPhoneAvailabilityStatus.PresenceUnknown : ParseFromXPhonePresenceState(m_self.PresenceStatus.StatusGuid);
                telephoneState = m_self?.PresenceTelephone ?? USMDataTelephoneState.Unknown;
                // A started instance reports ConnectionPending until every condition on the next
                // line holds. For example, it stays online with presence enabled and a known self
                // status but zero appointments, so it remains ConnectionPending.
                connectionState = m_isStarted ? ATConnectionState.ConnectionPending : (m_isStopPending ? ATConnectionState.Disconnecting : ATConnectionState.NotConnected);

                // Only here is the connector's real state passed through, and CheckAvailability
                // needs Connected. Appointment calls therefore also need online mode, an enabled
                // presence component, a known self status and at least one appointment.
                if (m_isStarted && !m_isStopPending && m_clientConnector.IsOnlineMode && presenceComponent.IsEnabled && m_self?.PresenceStatus != null && presenceComponent?.Appointments?.Any() == true)
                {
                    connectionState = m_clientConnector.State;
                }
                return Task.CompletedTask;
            });

            // The properties are assigned after the semaphore is released, so change events are
            // raised outside the semaphore. A handler that calls back into a locked method therefore
            // does not wait on this evaluation. Only the most recent evaluation assigns its result.
            lock (m_stateLock)
            {
                // For example, evaluation A takes version 5 and evaluation B takes version 6. If A
                // reaches this lock after B has taken its number, 5 no longer matches 6, so A
                // discards its values.
                if (version == Interlocked.Read(ref m_evaluationVersion))
                {
                    PresenceState = presenceState;
                    TelephonyState = telephoneState;
                    ConnectionState = connectionState;
                }
            }
        }

        /// <summary>
        /// This is not an exact inverse of AvailabilityToStatusGuid. Both the logged-off and the
        /// unavailable identifier give Offline, and the BRB identifier gives Away, so an
        /// appointment created for BeRightBack reads back as Away. Unmatched identifiers give
        /// PresenceUnknown.
        /// </summary>
        private XPhoneAvailabilityStatus ParseFromXPhonePresenceState(ATGuid a_statusGuid)
        {
            if (a_statusGuid.Equals(m_logOffPatternGuid))
                return XPhoneAvailabilityStatus.Offline;
            if (a_statusGuid.Equals(m_availablePatternGuid))
                return XPhoneAvailabilityStatus.Available;
            if (a_statusGuid.Equals(m_dndPatternGuid))
                return XPhoneAvailabilityStatus.DoNotDisturb;
            if (a_statusGuid.Equals(m_busyPatternGuid))
                return XPhoneAvailabilityStatus.Busy;
            if (a_statusGuid.Equals(m_brbPatternGuid))
                return XPhoneAvailabilityStatus.Away;
            if (a_statusGuid.Equals(m_unAvailablePatternGuid))
                return XPhoneAvailabilityStatus.Offline;

            return XPhoneAvailabilityStatus.PresenceUnknown;
        }

        private void InitPatterns()
        {
            m_busyPatternGuid = new ATGuid(XPHONE_BUSY_PATTERN_ID);
            m_logOffPatternGuid = new ATGuid(XPHONE_LOGGED_OFF_PATTERN_ID);
            m_unAvailablePatternGuid = new ATGuid(XPHONE_UNAVAILABLE_PATTERN_ID);
            m_availablePatternGuid = new ATGuid(XPHONE_AVAILABLE_PATTERN_ID);
            m_brbPatternGuid = new ATGuid(XPHONE_BRB_PATTERN_ID);
            m_dndPatternGuid = new ATGuid(XPHONE_DND_PATTERN_ID);
        }

        /// <summary>
        /// Each of the three state setters changes the field and raises its event only when
        /// TryChangeState reports a real change, so assigning the same value again is silent.
        /// </summary>
        public ATConnectionState ConnectionState
        {
            get => m_connectionState;
            private set
            {
                if (TryChangeState(ref m_connectionState, value))
                    ConnectionStateChanged.SaveInvoke(this, new ATEventArg<ATConnectionState>(m_connectionState));
            }
        }

        public XPhoneAvailabilityStatus PresenceState
        {
            get => m_presenceState;
            private set
            {
                if (TryChangeState(ref m_presenceState, value))
                    PresenceStateChanged.SaveInvoke(this, new ATEventArg<XPhoneAvailabilityStatus>(m_presenceState));
            }
        }

        public USMDataTelephoneState TelephonyState
        {
            get => m_telephoneState;
            private set
            {
                if (TryChangeState(ref m_telephoneState, value))
                    TelephonyStateChanged.SaveInvoke(this, new ATEventArg<USMDataTelephoneState>(m_telephoneState));
            }
        }

        /// <summary>
        /// The caller's name is filled in by CallerMemberName, so a log line reads, for example,
        /// "PresenceState changed 'Available' =&gt; 'Busy'". Equal values return false without
        /// logging.
        /// </summary>
        private bool TryChangeState<T>(ref T a_current, T a_new, [System.Runtime.CompilerServices.CallerMemberName]string a_member = null) where T : struct
        {
            if (a_current.Equals(a_new))
                return false;

            var oldState = a_current;
            a_current = a_new;
            Log.LogInfo($"{a_member} changed '{oldState}' => '{a_current}'", nameof(TryChangeState));
            return true;
        }

        /// <summary>
        /// Returns immediately and does the start on a thread-pool task; callers cannot await it,
        /// and failures inside StartAsync are only logged by EnterSemaphoreAsync.
        /// </summary>
        public void Start()
        {
            Task.Run(async () =>
            {
                await StartAsync();
                if (m_useInXp4Teams)
                {
                    ForceToConnect();
                }
            });
        }

        /// <summary>
        /// The flag check makes a second start a no-op. Handlers are subscribed and observer
        /// sources added before the model starts, so changes during startup are not missed. Those
        /// handlers wait on the semaphore until this action ends.
        /// </summary>
        private async Task StartAsync()
        {
            await EnterSemaphoreAsync(async () =>
            {
                if (!m_isStarted && !m_isStopPending)
                {
                    m_isStarted = true;
                    m_clientConnector.ConnectionStateInfo.ConnectionStateChanged += OnConnectionStateChanged;

                    var presence = m_xPhoneModel.GetComponent<XPComponentPresence>();
                    presence.Appointments.CollectionChanged += AppointmentsOnCollectionChangedAsync;

                    m_self = m_xPhoneModel.GetComponent<XPComponentContacts>().Self;
                    m_observer.AddSource(m_self);
                    m_observer.AddSource(m_xPhoneModel.GetComponent<XPComponentPresence>());

                    m_self.BaseContact.ChangeOptionalExtensions(true);
                    await m_xPhoneModel.StartAsync();

                    if (m_clientConnector.State == ATConnectionState.NotConnected)
                    {
                        // The open is started but not awaited; its progress is reported through
                        // OnConnectionStateChanged.
                        m_clientConnector.OpenAsync();
                    }
                }
            });
            // Runs after the semaphore action has finished, because calling it inside would wait
            // on the semaphore the action itself holds.
            await EvaluateAllStatesAsync();
        }

        /// <summary>
        /// Release sits in finally, so a throwing action still frees the slot. Exceptions are
        /// logged and not rethrown, so callers see a normal completion.
        /// </summary>
        private async Task EnterSemaphoreAsync(Func<Task> a_action)
        {
            await m_connectionSemaphore.WaitAsync();
            try
            {
                await a_action();
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            finally
            {
                m_connectionSemaphore.Release();
            }            
        }

        /// <summary>
        /// Same as the other overload, but on an exception it returns default(T). The appointment
        /// methods therefore yield null, or a tuple of defaults, when an exception is caught.
        /// </summary>
        private async Task<T> EnterSemaphoreAsync<T>(Func<Task<T>> a_action)
        {
            await m_connectionSemaphore.WaitAsync();
            try
            {
                return await a_action();
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            finally
            {
                m_connectionSemaphore.Release();
            }
            return default;
        }

        /// <summary>
        /// Only acts while the connector is NotConnected. It switches the model to online mode
        /// rather than opening the connector directly.
        /// </summary>
        public void ForceToConnect()
        {
            if (m_clientConnector.State == ATConnectionState.NotConnected)
            {
                m_xPhoneModel.GetComponent<XPComponentServer>().SwitchToOnlineModeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Acts only on a started instance. m_isStopPending stays set for the whole shutdown, and
        /// the flags are cleared last. The evaluation afterwards therefore sees a stopped instance
        /// and publishes NotConnected and the unknown states.
        /// </summary>
        public async Task StopAsync()
        {
            await EnterSemaphoreAsync(async () =>
            {
                if (m_isStarted)
                {
                    m_isStopPending = true;

                    // Only an instance that built its own connector and model shuts them down.
                    // Wrapped instances just detach their handlers.
                    if (m_useInXp4Teams)
                    {
                        await m_xPhoneModel.StopAsync();
                        await m_clientConnector.CloseAsync();
                    }

                    m_observer.ClearSource();

                    var presence = m_xPhoneModel.GetComponent<XPComponentPresence>();
                    presence.Appointments.CollectionChanged -= AppointmentsOnCollectionChangedAsync;

                    m_clientConnector.ConnectionStateInfo.ConnectionStateChanged -= OnConnectionStateChanged;
                    m_isStarted = false;
                    m_isStopPending = false;
                }
            });

            await EvaluateAllStatesAsync();
        }

        /// <summary>
        /// The returned flag named mobile is true only when an active pattern named "ms teams" was
        /// found. Without such a pattern a Busy pattern is used, and failing that a bare
        /// appointment with the busy identifier. The third value is that appointment's status
        /// parsed back to an availability.
        /// </summary>
        public async Task<(IAUPAppointment appointment, bool mobile, XPhoneAvailabilityStatus inCallAppointmentStatus)> CreateInATeamsCallAppointmentAsync()
        {
            Log.LogInfo("Creating InATeamsCall appointment in XPhone...");
            return await EnterSemaphoreAsync(async () =>
            {               
                if (!CheckAvailability())
                    return (null, false, XPhoneAvailabilityStatus.PresenceUnknown);

                var teamsPresence = false;               
                AUPAppointment inACallAppointment;
                if (TryGetMsTeamsPattern(out var pattern))
                {
                    inACallAppointment = new AUPAppointment(pattern as AUPAppointmentPattern, AUPPeriod.NewPeriod(AUPStatusDurations.Unlimited, null));
                    teamsPresence = true;
                    // The team status text is set only for the two fallback branches; the "ms
                    // teams" pattern branch gets none.
                    SetupInATeamsCallAppointment(inACallAppointment);
                }
                else if (TryGetPattern(out pattern, XPhoneAvailabilityStatus.Busy))
                {
                    inACallAppointment = new AUPAppointment(pattern as AUPAppointmentPattern, AUPPeriod.NewPeriod(AUPStatusDurations.Unlimited, null));
                    SetupInATeamsCallAppointment(inACallAppointment, ResX.IdsAppointmentStatusText);
                }                   
                else
                {
                    inACallAppointment = new AUPAppointment()
                    {
                        StatusGuid = m_busyPatternGuid
                    };
                    SetupInATeamsCallAppointment(inACallAppointment, ResX.IdsAppointmentStatusText);
                }
                                   

                Log.LogInfo($"Create new InATeamsCall appointment {inACallAppointment}");
                // Passes false here, while CreateAppointmentAsync passes true to the same call.
                await m_xPhoneModel.GetComponent<XPComponentPresence>().SetPresenceAsync(inACallAppointment, false);
                return (inACallAppointment, teamsPresence, ParseFromXPhonePresenceState(inACallAppointment.StatusGuid));
            });
        }

        /// <summary>
        /// The origin name set here is the key GetAllInATeamsCallAppointmentsAsync filters on when
        /// deleting. The validity is absolute: created at 08:00 UTC, the appointment is valid until
        /// 20:00 UTC.
        /// </summary>
        private void SetupInATeamsCallAppointment(AUPAppointment a_appointment, string a_teamStatusText = null)
        {
            a_appointment.OriginName = "MS Teams";
            a_appointment.Priority = AUPAppointmentPriority.Normal;
            a_appointment.ValidityPeriod = AUPPeriod.NewPeriod(DateTime.UtcNow + DurationOfAnInATeamsCallAppointment);

            if (a_teamStatusText != null)
            {
                a_appointment.SetData(new AUPTeamStatusText { Enabled = true, Value = a_teamStatusText });
            }
        }

        /// <summary>
        /// Prefers a configured pattern for the status. Otherwise it builds a bare appointment from
        /// the mapped identifier, and it sends nothing and returns null when the status has no
        /// identifier.
        /// </summary>
        public async Task<IAUPAppointment> CreateAppointmentAsync(XPhoneAvailabilityStatus a_status)
        {
            Log.LogInfo($"Creating {a_status} appointment in XPhone...");
            return await EnterSemaphoreAsync(async () =>
            {
                if (!CheckAvailability())
                    return null;

                AUPAppointment appointment = null;
                if (TryGetPattern(out var pattern, a_status))
                {
                    Log.LogInfo($"Create new XPhone appointment with pattern {pattern}");
                    appointment = new AUPAppointment(pattern as AUPAppointmentPattern, AUPPeriod.NewPeriod(AUPStatusDurations.Unlimited, null));
                }
                else
                {
                    var statusId = AvailabilityToStatusGuid(a_status);
                    if (statusId.IsEmptyGuid)
                    {
                        Log.LogError($"XPhone availability {a_status} is not assigend to a status guid");
                    }
                    else
                    {
                        appointment = new AUPAppointment
                        {
                            StatusGuid = statusId
                        };
                        Log.LogInfo($"Create new XPhone appointment {appointment}");
                    }
                }

                if (appointment != null)
                {
                    await m_xPhoneModel.GetComponent<XPComponentPresence>().SetPresenceAsync(appointment, true);
                }
                return appointment;
            });
        }

        /// <summary>
        /// Compares against the published ConnectionState, so it depends on the last evaluation
        /// rather than the connector's current state.
        /// </summary>
        private bool CheckAvailability()
        {
            if (!m_isStarted)
            {
                Log.LogError("XPhone not started");
                return false;
            }

            if (ConnectionState != ATConnectionState.Connected)
            {
                Log.LogError("XPhone not connected");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the first active pattern whose name, lower-cased, equals "ms teams"; null when
        /// none matches.
        /// </summary>
        private bool TryGetMsTeamsPattern(out IAUPAppointmentPattern a_pattern)
        {
            a_pattern = m_xPhoneModel.GetComponent<XPComponentPresence>().Patterns.FirstOrDefault(a_p =>
            {
                return IsMsTeamsPattern(a_p);
            });

            return !(a_pattern is null);
        }

        private bool IsMsTeamsPattern(IAUPAppointmentPattern a_pattern)
        {
            return (a_pattern.Active && a_pattern.Name.ToLower() == "ms teams");
        }

        /// <summary>
        /// Patterns named "ms teams" are skipped. An active default pattern with the matching
        /// identifier returns at once. Otherwise the first active non-default match, kept in
        /// inactiveAppointmentPattern, is used, and inactive patterns are never returned. For
        /// example, with patterns [active non-default P1, active default P2] for Busy, the method
        /// returns P2.
        /// </summary>
        private bool TryGetPattern(out IAUPAppointmentPattern a_pattern, XPhoneAvailabilityStatus a_availability)
        {
            a_pattern = null;
            var statusId = AvailabilityToStatusGuid(a_availability);
            if (statusId.IsEmptyGuid)
            {
                Log.LogError($"XPhone availability {a_availability} is not assigend to a status guid");
                return false;
            }

            IAUPAppointmentPattern inactiveAppointmentPattern = null;
            foreach (var pattern in m_xPhoneModel.GetComponent<XPComponentPresence>().Patterns)
            {
                if (IsMsTeamsPattern(pattern))
                    continue;

                if (pattern.StatusGuid.Equals(statusId))
                {
                    if (pattern.Active && pattern.Default)
                    {
                        a_pattern = pattern;
                        return true;
                    }
                    
                    if (inactiveAppointmentPattern is null)
                    {
                        if (pattern.Active)
                            inactiveAppointmentPattern = pattern;
                    }
                    
                }
            }

            if (!(inactiveAppointmentPattern is null)) 
            {
                a_pattern = inactiveAppointmentPattern;
                return true;
            }
            Log.LogError($"XPhone appointment pattern for {a_availability} is not available.");
            return false;
        }
        /// <summary>
        /// The idle and be-right-back variants share identifiers with their base status. Any other
        /// value gives ATGuid.Empty, which the callers check with IsEmptyGuid.
        /// </summary>
        private ATGuid AvailabilityToStatusGuid(XPhoneAvailabilityStatus a_availability)
        {
            switch (a_availability)
            {
                case XPhoneAvailabilityStatus.Available:
                case XPhoneAvailabilityStatus.AvailableIdle:
                    return m_availablePatternGuid;
                case XPhoneAvailabilityStatus.Busy:
                case XPhoneAvailabilityStatus.BusyIdle:
                    return m_busyPatternGuid;
                case XPhoneAvailabilityStatus.Away:
                case XPhoneAvailabilityStatus.BeRightBack:
                    return m_brbPatternGuid;
                case XPhoneAvailabilityStatus.DoNotDisturb:
                    return m_dndPatternGuid;
                case XPhoneAvailabilityStatus.Offline:
                    return m_logOffPatternGuid;
                default:
                    return ATGuid.Empty;
            }
        }

        /// <summary>
        /// Deletes every appointment whose origin name matches the one set by
        /// SetupInATeamsCallAppointment, after refreshing the list from the server.
        /// </summary>
        public async Task DeleteAllInATeamsCallAppointmentsAsync()
        {
            try
            {
                await EnterSemaphoreAsync(async () =>
                {
                    if (!CheckAvailability())
                        return;

                    Log.LogInfo("Delete all InATeamsCall appointments.");
                    var appointments = await GetAllInATeamsCallAppointmentsAsync();                   
                    // ToArray fixes the set before any deletion. The LINQ query is deferred and
                    // would otherwise read the Appointments collection while deletions and the
                    // refresh run.
                    await DeleteAppointmentsAsync(appointments.ToArray());
                });
            }
            catch (Exception e)
            {
                Log.LogError(e.ToString());
            }
        }

        private async Task<IEnumerable<IAUPAppointment>> GetAllInATeamsCallAppointmentsAsync()
        {
            var presenceComponent = m_xPhoneModel.GetComponent<XPComponentPresence>();
            await presenceComponent.RefreshAppointmentsAsync();

            return from appointment in presenceComponent.Appointments
                   where appointment.OriginName == "MS Teams"
                   select appointment;
        }

        /// <summary>
        /// A failing delete is logged and the loop goes on with the next appointment; the counter
        /// only numbers the log lines from 1. One refresh runs after all deletions.
        /// </summary>
        private async Task DeleteAppointmentsAsync(IEnumerable<IAUPAppointment> a_appointments)
        {
            if (a_appointments is null)
                return;

            var presenceComponent = m_xPhoneModel.GetComponent<XPComponentPresence>();
            var i = 1;
            foreach (var appointment in a_appointments)
            {
                try
                {
                    Log.LogInfo($"Delete {i}. XPhone appointment {appointment.TeamStatusText}");
                    await presenceComponent.DeleteAsync(appointment);                    
                }
                catch (Exception e)
                {
                    Log.LogException(e);
                }
                i++;
            }

            await presenceComponent.RefreshAppointmentsAsync();
        }

        public async Task DeleteAppointmentAsync(IAUPAppointment a_appointment)
        {
            try
            {                
                await EnterSemaphoreAsync(async () =>
                {
                    // A null appointment returns before the availability check, so nothing is
                    // logged for it.
                    if (a_appointment == null)
                        return;

                    if (!CheckAvailability())
                        return;

                    Log.LogInfo($"Delete XPhone appointment {a_appointment.TeamStatusText}");                    
                    await m_xPhoneModel.GetComponent<XPComponentPresence>().DeleteAsync(a_appointment);
                    await m_xPhoneModel.GetComponent<XPComponentPresence>().RefreshAppointmentsAsync();
                });
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }         
        }
    }
}
