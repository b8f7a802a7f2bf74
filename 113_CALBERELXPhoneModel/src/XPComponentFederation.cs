using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Component handle all Federation related activities.
    /// </summary>
    public class XPComponentFederation : XPComponent, IFederationClientCallbackContract
    {
        /// <summary>Handles changes of attributes (properties).</summary>
        public static readonly ATPropertyInfo IsEnabledProperty =
            ATPropertyInfo.Create<XPComponentFederation>(c => c.IsEnabled, false);

        /// <summary>
        /// Max number, how much requests will be show in one page
        /// </summary>
        private const int MaxCountPerPage = 10;
        private const int DelayForChangeStatesStarting = 1000;

        private readonly ATPropertyObserver m_observer =
            ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
        private readonly ATContractWrapper<IFederationClientContract> m_service;

         /// <summary>Synchronizes delay Task</summary>
        private readonly object m_syncDelayTask = new object();
        /// <summary>Synchronizes different thread operation</summary>
        private readonly object m_sync = new object();
        /// <summary>Synchronizes changing FederationContactRequestList</summary>
        private readonly object m_syncRequestList = new object();

        /// <summary>Command provider for Action like Accept, Decline, Search..</summary>
        private readonly XPFederationContactRequestsCommandProvider m_commandProvider;

        /// <summary>
        /// Cach all requests, state they should change to, with there id.
        /// </summary>
        private readonly Dictionary<long, FederationContactRequestState> m_toChangeStateLists = new Dictionary<long, FederationContactRequestState>();

        /// <summary>
        /// True, if the Federation Component is enabled in Config.
        /// </summary>
        private bool m_isFederationInWorkplaceActive = false;

        /// <summary>
        /// True, if the Federation Component is enabled, in Admin.
        /// </summary>
        private bool m_isFederationInAdminActive = false;

        /// <summary>
        /// True, if Presence feature is Enabled in Workplace.
        /// </summary>
        private bool m_isPresenceEnabled = false;

        /// <summary>
        /// True, if the License for federation is Available.
        /// </summary>
        private bool m_isLicenseAvailable = false;

        /// <summary>
        /// Activation State of the Component.
        /// </summary>
        private bool m_isActive = false;

        /// <summary>
        /// True, if Contact Component is initial and stable.
        /// </summary>
        private bool m_canLoadEntries;

        /// <summary>
        /// For delayed call.
        /// </summary>
        private Task m_delayTask;

        /// <summary>Disposed flag.</summary>
        private bool m_disposed;

        /// <summary>
        /// Creates a new instance of type <see cref="XPComponentFederation"/>.
        /// </summary>
        /// <param name="a_root">Root component manager.</param>
        internal XPComponentFederation(XPhoneClient a_root)
            : base(XPComponentType.Federation, a_root)
        {
            m_observer.RegisterHandler<XPComponentConfiguration>(
                XPComponentConfiguration.LicenseProperty,
                (s, c) => SetEnabledStateDependingOnConfig(s));

            m_observer.RegisterHandler<XPComponentConfiguration>(
                XPComponentConfiguration.CheckWorkplaceConfigProperty,
                (s, c) => SetEnabledStateDependingOnConfig(s));

            m_observer.RegisterHandler<XPComponentConfiguration>(
                XPComponentConfiguration.CommonServerProperty,
                (s, c) => SetEnabledStateDependingOnConfig(s));


            m_observer.RegisterHandler<XPComponentContacts>(XPComponent.StateProperty,
                (s, c) =>
                {
                    // Loads are allowed only while contacts are running. The load call re-checks
                    // this and the other conditions, so calling it on every state change is
                    // harmless.
                    m_canLoadEntries = s?.State == XPComponentState.Running;
                    LoadFirstPageOfRequests();
                });

            // All handlers are registered before completion. Sources are added later in
            // StartAsync, so no handler fires before the component starts.
            m_observer.CompleteRegistration();

            m_commandProvider = new XPFederationContactRequestsCommandProvider(this);
            // This component is its own callback target, which is how the server reaches
            // ContactRequestChanged.
            m_service = ATContractWrapper<IFederationClientContract, IFederationClientCallbackContract>.Create(a_root.Unity, this);
            RequestList = new XPFederationContactRequestsList(this);
        }

        /// <summary>
        /// Called when all components where created.<para />
        /// Register all commands.
        /// </summary>
        override internal void OnComponentsCreated()
        {
            try
            {
                base.OnComponentsCreated();

                Root.Main.CommandManager.RegisterCommandProvider<XPFederationContactRequest>(m_commandProvider);
                Root.Main.CommandManager.RegisterCommandProvider<List<XPFederationContactRequest>>(m_commandProvider);
            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
            }
        }

        /// <summary>
        /// Starts async. Add observer for Contact and Configuration.
        /// </summary>
        override internal async Task StartAsync()
        {
            try
            {
                await base.StartAsync().ContinueWithThreadPool();

                // This must be set before SetEnabledStateDependingOnConfig, because m_isActive is
                // part of the enabled condition.
                m_isActive = true;

                m_observer.AddSource(Root.GetComponent<XPComponentContacts>());

                XPComponentConfiguration configuration = Root.GetComponent<XPComponentConfiguration>();
                if (configuration != null)
                {
                    m_observer.AddSource(configuration);
                    SetEnabledStateDependingOnConfig(configuration);
                }
            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
            }
        }

        /// <summary>
        /// Called when component is stopped. Sets Enabled state to false.
        /// Remove Observable.
        /// </summary>
        override internal Task StopAsync()
        {
            // Clearing m_isActive first means any config handler still running computes IsEnabled
            // as false.
            m_isActive = false;
            IsEnabled = false;
            // Removing the sources stops config and contacts handlers from turning the component
            // on again after stop.
            m_observer.ClearSource();
            this.RequestList?.Clear();
            Task l_delayTask = this.m_delayTask;
            if (l_delayTask?.IsCompleted == true)
                l_delayTask.Dispose();
            return base.StopAsync();
        }

        /// <summary>Connection State Changed.<para />
        /// Wcf Federation Contract Connect.</summary>
        /// <param name="a_source">Source object.</param>
        /// <param name="a_change">Changed property arguments.</param>
        override protected void OnConnectionStateChanged(XPComponentServer a_source, PropertyChangedEventArgs a_change)
        {
            XPLog.Federation.TRACE("Federation: Connection State Changed to: " + a_source.ConnectionState);
            base.OnConnectionStateChanged(a_source, a_change);
            try
            {
                // The list is cleared on any state other than connected. After reconnecting,
                // IsFirstPageLoadedorLoading finds no entries and the first pages are loaded
                // again.
                if (a_source.ConnectionState != ATConnectionState.Connected)
                {
                    RequestList.Clear();
                }

                // The list is still cleared above when the component is not starting or running,
                // but nothing connects in that case.
                if (State != XPComponentState.Starting && State != XPComponentState.Running)
                    return;

                // With an incompatible server, Federation does not communicate with it, so the server does not call unsupported client functions.
                if (IsInvalidWcfContractVersion)
                    return;

                // Connect comes before the enable check and the load, because both depend on
                // m_service.IsConnected through IsPossibleToInvokeService.
                m_service.Interface.Connect();
                SetEnabledStateDependingOnConfig(Root.GetComponent<XPComponentConfiguration>());

                LoadFirstPageOfRequests();
            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
            }

        }

        /// <summary>Enabled State.</summary>
        [ATSupportPropertyChanged(true)]
        public bool IsEnabled
        {
            get { return AutoGet<bool>(); }
            private set
            {
                // AutoSet returns false when the value is unchanged. Loading and flushing then
                // happen only on a real switch to enabled, and the reset only on a real switch to
                // disabled.
                if (!AutoSet(value))
                {
                    return;
                }
                if (value)
                {
                    // Requests queued while disabled could not be sent. ChangeState flushes them
                    // once the component is enabled again.
                    this.LoadFirstPageOfRequests();
                    ChangeState();
                }
                else
                {
                    // A disabled component shows no new requests.
                    this.NewSubscribeRequestsCount = 0;
                }
            }
        }

        /// <summary>Number of new subscribe requests.</summary>
        [ATSupportPropertyChanged(true)]
        public int NewSubscribeRequestsCount
        {
            get { return AutoGet<int>(); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Contact request List.
        /// </summary>
        public XPFederationContactRequestsList RequestList { get; private set; }


        /// <summary>
        /// Create Contact Card Model from a FedarationContactModel.
        /// </summary>
        /// <param name="a_request">From this model a ContactCard will be created.</param>
        /// <returns>The created ContactCard</returns>
        public XPContactCard CreateContactCardModel(XPFederationContactRequest a_request)
        {
            if (a_request == null)
                return null;

            // The same contact URI is used as the base for both the contact and the search for
            // alternative contacts.
            ATUri l_baseUri = a_request.Contact?.Uri;

            XPContactCardInitData l_initData = new XPContactCardInitData()
            {
                FederationContactRequest = a_request,
                Flags = XPContactCardFlags.EditModeDisabled,
                OfflineContact = a_request.Contact,
                ContactBaseUri = a_request.Contact?.Uri,
                SearchAlternativeContactsBaseUri = l_baseUri
            };

            return new XPContactCard(Root.GetComponentThrow<XPComponentContacts>(), l_initData);
        }

        /// <summary>
        /// Loads a page of contact requests of a group from server.
        /// </summary>
        /// <param name="a_group">Group (Unprocessed, Processed), that should be load</param>
        /// <param name="a_forcechangeStatetoUnNew">If should force to change state of requests, to unnew.</param>
        /// <param name="a_loadFirstPage">True, to load the first page of the group.</param>
        internal async Task LoadContactRequestsAsync(XPFederationGroup a_group, bool a_forcechangeStatetoUnNew = true, bool a_loadFirstPage = false)
        {
            try
            {
                XPLog.Federation.INFO("Federation: Started.");
                // Loading needs both a usable service and a running contacts component. The
                // contacts state handler sets m_canLoadEntries and then starts the first page load
                // itself.
                if (!IsPossibleToInvokeService() || m_canLoadEntries == false)
                {
                    return;
                }

                if (State != XPComponentState.Running)
                {
                    return;
                }

                // This marks the group as loading, which IsFirstPageLoadedorLoading checks. A
                // concurrent LoadFirstPageOfRequests then skips this group instead of asking for
                // the same first page again.
                this.RequestList.SetIsLoading(a_group, true);

                XPLog.Federation.INFO("Federation: Can get requests.");
                // Paging is cursor based. The first page passes long.MaxValue, so the newest
                // requests come back. Later pages pass the lowest id already held in the group. If
                // ids 57 down to 48 are loaded, the next call passes 48 and gets up to
                // MaxCountPerPage further entries.
                Tuple<List<FederationContactRequest>, bool> l_requests =
                    await m_service.Interface.GetContactRequestsAsync(MaxCountPerPage,
                        a_loadFirstPage ? long.MaxValue : this.GetMaxId(a_group), this.GroupToState(a_group)).ContinueWithThreadPool();

                XPLog.Federation.INFO(() => $"Federation: ${l_requests?.Item1?.Count} ContactRequest from Server received. Has more requests: ${l_requests?.Item2}");

                if (l_requests?.Item1 == null)
                {
                    this.RequestList.SetIsLoading(a_group, false);
                    return;
                }

                // The first page is loaded with a_forcechangeStatetoUnNew false, so just getting
                // the list on startup or reconnect leaves requests New. Only explicit further page
                // loads queue New requests as Unprocessed (seen, no longer new).
                l_requests?.Item1?.ForEach(i =>
                {
                    XPFederationContactRequest l_contactRequest = CreateXpContact(i);
                    RequestList.AddSortedOrUpdate(l_contactRequest, a_group);

                    if (a_forcechangeStatetoUnNew && i.State == FederationContactRequestState.New)
                    {
                        ChangeContactRequestsState(i.RequestId, FederationContactRequestState.Unprocessed);
                    }
                });

                // Item2 is the server's "has more requests" flag from the returned tuple.
                this.RequestList.SetHasMoreEntries(a_group, l_requests?.Item2 == true);

                // The new-request count is fetched from the server, not counted locally, because
                // the list only holds the pages loaded so far.
                UpdateNewSubscribeRequestCount();

                this.RequestList.SetIsLoading(a_group, false);

            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
                this.RequestList?.SetIsLoading(a_group, false);
            }
        }

        /// <summary>
        /// Get the max id of contact requests in current group.
        /// </summary>
        /// <param name="a_group">Current Group.</param>
        /// <returns>Max id of group, or max if there are no entries in group.</returns>
        private long GetMaxId(XPFederationGroup a_group)
        {
            // This starts at long.MaxValue, so an empty group behaves like a first page request.
            // Null placeholder nodes from AddFirstNode are excluded so they never act as a cursor.
            long maxId = long.MaxValue;
            ModifyListSync(() =>
            {
                List<Tuple<XPFederationGroup, XPFederationContactRequest>> list = this.RequestList?.Requests?.Where(x => x.Item1 == a_group && x.Item2 != null).ToList();
                if (list?.Count > 0)
                {
                    // The smallest id is the paging cursor, because pages are read from high ids
                    // to low ones.
                    maxId = list.Min(x => x.Item2.ContactRequestId);
                }
            });

            return maxId;
        }

        /// <summary>Update Contact request.</summary>
        /// <param name="a_requestId">Request - Id.</param>
        /// <param name="a_state">State to change.</param>
        /// <param name="a_displayName">Sender DisplayName.</param>
        /// <param name="a_senderDN">Sender DN.</param>
        internal Task UpdateContactRequestAsync(long a_requestId, FederationContactRequestState a_state, string a_displayName, string a_senderDN)
        {
            if (!IsPossibleToInvokeService())
            {
                return Task.FromResult(false);
            }

            XPLog.Federation.INFO(() => string.Format("Update Federation Request ${0}: ${1},${2},${3}", a_requestId, a_state, a_displayName, a_senderDN));
            return m_service.Interface.UpdateContactRequestAsync(a_requestId, a_state, a_displayName, a_senderDN);
        }


        /// <summary>
        /// Changes contact requests to new state.
        /// </summary>
        /// <param name="a_requestId">Contact Request Id, which state should be changed.</param>
        /// <param name="a_state">State, to change to.</param>
        internal void ChangeContactRequestsState(long a_requestId, FederationContactRequestState a_state)
        {
            // New is the starting state and is never sent back to the server. Only moves to
            // Unprocessed (seen), Processed or Deleted are queued.
            if (a_state == FederationContactRequestState.New)
            {
                return;
            }

            // Queuing and sending are separate. Many calls within the delay window end up in one
            // batch per target state.
            ModifyListSync(() => this.AddOrUpdateToChangeList(a_requestId, a_state));

            ChangeState();
        }

        /// <summary>
        /// Add or update a Federation Contact requests state, to change.
        /// </summary>
        /// <param name="a_requestId">Contact Request Id, which state should be changed.</param>
        /// <param name="a_state">The new state of the ContactRequest</param>
        private void AddOrUpdateToChangeList(long a_requestId, FederationContactRequestState a_state)
        {
            ModifyListSync(() =>
            {
                // For a request that is already queued, the state may only stay or rise in enum
                // order; a lower state is dropped. If Processed is queued and a later Unprocessed
                // comes in, Processed is kept, so a request is never moved back.
                if (this.m_toChangeStateLists.ContainsKey(a_requestId))
                {
                    if (this.m_toChangeStateLists[a_requestId] <= a_state)
                    {
                        this.m_toChangeStateLists[a_requestId] = a_state;
                    }
                }
                else
                {
                    this.m_toChangeStateLists.Add(a_requestId, a_state);
                }
            });
        }

        /// <summary>
        /// Changes all requests, to new state. If no Task is running, it will be starte a delay and than changed.
        /// </summary>
        private void ChangeState()
        {
            // The lock makes checking and replacing the delay task one step for concurrent
            // callers. While a delay is still counted as running, new changes are only queued and
            // go out with that pending batch.
            lock (this.m_syncDelayTask)
            {
                if (this.m_delayTask?.Status == TaskStatus.Running)
                {
                    return;
                }

                // The delay lets several state changes arrive before one server call per state is
                // made.
                this.m_delayTask = Task.Delay(TimeSpan.FromMilliseconds(DelayForChangeStatesStarting));
            }

            this.m_delayTask.ContinueWith(t =>
            {
                // This is a non-null default, so the catch block can re-queue without a null
                // check.
                Dictionary<long, FederationContactRequestState> toChangeStateList = new Dictionary<long, FederationContactRequestState>();
                try
                {
                    ModifyListSync(() =>
                    {
                        // Copy and clear under the list lock. Changes queued while the batch is
                        // being sent go into the emptied dictionary and are sent by a later
                        // ChangeState.
                        toChangeStateList = new Dictionary<long, FederationContactRequestState>(this.m_toChangeStateLists);
                        this.m_toChangeStateLists.Clear();
                    });

                    if (toChangeStateList?.Count == 0)
                    {
                        return;
                    }

                    // When the service can't be used, the snapshot has already been taken out of
                    // the queue, so these changes are not sent by this run and go back into the
                    // queue.
                    if (IsPossibleToInvokeService() == false)
                    {
                        ModifyListSync(() => toChangeStateList.ForEach(kvp => AddOrUpdateToChangeList(kvp.Key, kvp.Value)));
                        return;
                    }

                    XPLog.Federation.INFO(() => $"Changing ${toChangeStateList?.Count} Federation Request State.");

                    // One server call per target state, because SetContactRequestsStateAsync takes
                    // a single state for a whole list of ids.
                    UpdateRequestsState(toChangeStateList, FederationContactRequestState.Processed);
                    UpdateRequestsState(toChangeStateList, FederationContactRequestState.Unprocessed);
                    UpdateRequestsState(toChangeStateList, FederationContactRequestState.Deleted);
                }
                catch (Exception ex)
                {
                    XPLog.Federation.ERROR(ex);
                    // On an exception the whole snapshot goes back into the queue.
                    // AddOrUpdateToChangeList keeps any higher state that was queued in the
                    // meantime.
                    ModifyListSync(() => toChangeStateList.ForEach(kvp => AddOrUpdateToChangeList(kvp.Key, kvp.Value)));
                }
            });
        }

        /// <summary>
        /// Update Requests with the same state. Updates the Server and if successful the state also on xphone client.
        /// </summary>
        /// <param name="a_requests">list of requests</param>
        /// <param name="a_toState">State to set to requests</param>
        private void UpdateRequestsState(Dictionary<long, FederationContactRequestState> a_requests, FederationContactRequestState a_toState)
        {
            List<Int64> list = a_requests?.Where(x => x.Value == a_toState).Select(x => x.Key).ToList();
            if (list?.Count > 0)
            {
                // The send is not awaited. Its result is handled only in the continuation.
                m_service.Interface.SetContactRequestsStateAsync(list, a_toState).ContinueWith(a_t =>
                {
                    ModifyListSync(() =>
                    {
                        // A faulted or canceled send puts its ids back with the same target state,
                        // so a later ChangeState retries them.
                        if (a_t.IsFaulted || a_t.IsCanceled)
                        {
                            list.ForEach(a => this.AddOrUpdateToChangeList(a, a_toState));
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Load first pages of <see cref="XPFederationGroup.Unprocessed"/> and <see cref="XPFederationGroup.Processed"/>, if not already loaded.
        /// </summary>
        private async void LoadFirstPageOfRequests()
        {
            try
            {
                // Each group loads its first page only if it has no real entries yet and no load
                // is running. This makes repeated triggers from config, contacts state, connection
                // and IsEnabled harmless.
                if (IsFirstPageLoadedorLoading(XPFederationGroup.Unprocessed) == false)
                    await LoadContactRequestsAsync(XPFederationGroup.Unprocessed, a_forcechangeStatetoUnNew: false, a_loadFirstPage: true).ContinueWithThreadPool();

                if (IsFirstPageLoadedorLoading(XPFederationGroup.Processed) == false)
                    await LoadContactRequestsAsync(XPFederationGroup.Processed, a_forcechangeStatetoUnNew: false, a_loadFirstPage: true).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                // Should not occur !!!
                XPLog.Federation.ERROR(ex);
            }
            finally
            {
                // Sind alle Einträge gelöscht, muss trotzdem der SeeMoreNode angezeigt werden
                AddFirstNode(XPFederationGroup.Processed);
                // An empty group always gets a node, even when loading failed or returned nothing,
                // so the group still shows in the list.
                AddFirstNode(XPFederationGroup.Unprocessed);
            }
        }

        /// <summary>
        /// Is the requests of <see cref="XPFederationGroup"/> in the request list, or is there an active task for loading first page of this group.
        /// </summary>
        /// <param name="a_requestGroup">Request Group, e.g. group were requests is in.</param>
        /// <returns>True, if the requests of <see cref="XPFederationGroup"/> in the request list, or is there an active task for loading first page of this group, otherwise false.</returns>
        private bool IsFirstPageLoadedorLoading(XPFederationGroup a_requestGroup)
        {
            lock (m_syncRequestList)
            {
                // Only non-null entries count as loaded. A placeholder from AddFirstNode does not
                // stop a later first page load.
                return this.RequestList.Requests.Any(x => x.Item1 == a_requestGroup && x.Item2 != null)
                    || this.RequestList.IsInLoadingGroups?.Contains(a_requestGroup) == true;
            }
        }

        /// <summary>
        /// Add for <see cref="XPFederationGroup"/> an empty node, which will be displayed later in the group list.
        /// </summary>
        /// <param name="a_requestGroup">Request Group, <see cref="XPFederationGroup"/></param>
        private void AddFirstNode(XPFederationGroup a_requestGroup)
        {
            lock (m_syncRequestList)
            {
                // A placeholder is added only to a group that has no entries at all. A group that
                // already has a placeholder or real requests is left as is.
                if (this.RequestList.Requests?.Count(x => x.Item1 == a_requestGroup) == 0)
                {
                    // A null request stands for the empty node of the group.
                    this.RequestList.AddSortedOrUpdate(null, a_requestGroup);
                }
            }
        }

        /// <summary>
        /// Checked Config, for in Workplace, Federation is Activated.<para />
        /// If Federation is not activated, the tabbed view extern is not shown.<para />
        /// If Presence is not activated, Infos cannot be get from server.<para />
        /// If Feature License for Federation is present.
        /// </summary>
        /// <param name="a_config">Client Configuration</param>
        private void SetEnabledStateDependingOnConfig(XPComponentConfiguration a_config)
        {

            try
            {
                XPLog.Federation.INFO(() => $"Set IsEnabled, {IsEnabled}" );

                // Observer handlers may pass a null source, so the component is looked up again
                // from Root.
                if (a_config == null)
                {
                    a_config = Root.GetComponent<XPComponentConfiguration>();
                }

                if (a_config == null)
                {
                    return;
                }

                // Several handlers and StartAsync can run this at the same time. The lock keeps
                // the four flags and the IsEnabled result they produce consistent.
                lock (m_sync)
                {
                    this.m_isLicenseAvailable = a_config?.License?.Features?.Contains(ATFeature.Federation) ?? false;
                    this.m_isFederationInAdminActive = a_config?.CommonServer?.IsFederationActivated ?? false;
                    this.m_isFederationInWorkplaceActive = a_config?.Workplace?.HasFeature(ATFeature.Federation) ?? false;
                    this.m_isPresenceEnabled = a_config?.Workplace?.HasFeature(ATFeature.Presence) ?? false;
                    
                    // All conditions must hold. A change in IsEnabled fires the setter logic,
                    // which starts a load or resets the counter.
                    this.IsEnabled =
                    this.m_isFederationInWorkplaceActive
                    && this.m_isLicenseAvailable
                    && this.m_isFederationInAdminActive
                    && m_isPresenceEnabled
                    && m_isActive
                    // With an incompatible server, Federation does not communicate with it.
                    && !IsInvalidWcfContractVersion;
                }

                XPLog.Federation.INFO(() => $"IsEnabled :{IsEnabled} , Federation License availability: {m_isLicenseAvailable}," +
                    $" Federation in admin activated: {m_isFederationInAdminActive}" +
                    $" Component Contact is running: {m_canLoadEntries}" +
                    $", Federation in workplace activated: {m_isFederationInWorkplaceActive}, Presence in workplace activated: {m_isPresenceEnabled}");
            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
            }
        }

        /// <summary>
        /// Update the count of new requests, from server.
        /// </summary>
        private async void UpdateNewSubscribeRequestCount()
        {
            try
            {
                // Server calls are made only while the component is starting or running. Callbacks
                // that come in after stop do not update the counter.
                if (State != XPComponentState.Starting && State != XPComponentState.Running)
                    return;

                if (IsPossibleToInvokeService() == false)
                {
                    return;
                }

                NewSubscribeRequestsCount =
                    await m_service.Interface.GetNewContactRequestsCountAsync().ContinueWithThreadPool();

                XPLog.Federation.INFO(() => $"Count of NewContactRequests: ${NewSubscribeRequestsCount}");
            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
            }
        }

        /// <summary>
        /// Is the Federation Enabled and the wcf connected.
        /// </summary>
        private bool IsPossibleToInvokeService()
        {
            // Both the config-derived IsEnabled and a live WCF connection are required. Each
            // server call checks this again, because the connection can drop between calls.
            return IsEnabled && m_service.IsConnected;
        }

        /// <summary>
        /// Convert <see cref="XPFederationGroup"/> to <see cref="FederationContactRequestState"/>.
        /// </summary>
        /// <param name="a_group">the Group which should be converted.</param>
        /// <returns>Converter <see cref="FederationContactRequestState"/></returns>
        private FederationContactRequestState GroupToState(XPFederationGroup a_group)
        {
            if (XPFederationGroup.Unprocessed == a_group)
            {
                // These are flags combined, so a single request fetches both New and Unprocessed entries
                // for the unprocessed group.
                return FederationContactRequestState.New | FederationContactRequestState.Unprocessed;
            }
            else
            {
                return FederationContactRequestState.Processed;
            }
        }

        /// <summary>
        /// Convert <see cref="FederationContactRequest"/> to <see cref="XPFederationContactRequest"/>.
        /// </summary>
        /// <param name="a_request">Requests form Server.</param>
        /// <returns>Converted List, in which could be requests of both groups</returns>
        private XPFederationContactRequest CreateXpContact(FederationContactRequest a_request)
        {
            XPContact contact = XPContact.CreateFromUri(Root, a_request.SenderId, displayName: a_request.SenderName, companyName: null);
            XPFederationContactRequest fedContactRequest = new XPFederationContactRequest(
                this,
                contact,
                a_request.RequestId,
                a_request.FirstAttempt,
                a_request.State,
                a_request.SenderDN);

            return fedContactRequest;
        }

        /// <summary>
        /// Call a given <see cref="Action"/>, synchronised with <see cref="m_syncRequestList"/>.
        /// </summary>
        /// <param name="a_exe">The Action to execute syncronised.</param>
        private void ModifyListSync(Action a_exe)
        {
            lock (this.m_syncRequestList)
            {
                a_exe.Invoke();
            }
        }

        /// <summary>
        /// When Wcf-proxy is not compatible with server, it shows unsupported protocol version popup
        /// and wcf tries to connect many time in a second.
        /// </summary>
        private bool IsInvalidWcfContractVersion => m_service.ClientVersion < ATClientVersionInfo.Version_57;

        /// <summary>Contact Request was changed.</summary>
        /// <param name="a_requests">list of contact requests, changed</param>
        void IFederationClientCallbackContract.ContactRequestChanged(List<FederationContactRequest> a_requests)
        {
            // The callback hands off the work to the thread pool and returns at once, so list
            // updates and the count request don't run on the WCF callback thread.
            Task.Run(() =>
            {
                try
                {
                    foreach (FederationContactRequest request in a_requests)
                    {
                        var federationRequest = this.CreateXpContact(request);

                        // The state decides the group, so one callback may move a request from
                        // unprocessed to processed. Deleted takes it out of the list. States not
                        // listed here are ignored.
                        switch (request.State)
                        {
                            case FederationContactRequestState.New:
                            case FederationContactRequestState.Unprocessed:
                                RequestList.AddSortedOrUpdate(federationRequest, XPFederationGroup.Unprocessed);
                                break;
                            case FederationContactRequestState.Processed:
                                RequestList.AddSortedOrUpdate(federationRequest, XPFederationGroup.Processed);
                                break;
                            case FederationContactRequestState.Deleted:
                                RequestList.Remove(federationRequest);
                                break;
                            default:
                                break;
                        }
                    }

                    // This is called once after the whole batch, not once per request.
                    UpdateNewSubscribeRequestCount();
                }
                catch (Exception ex)
                {
                    XPLog.Federation.ERROR(ex);
                }
            });
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        override protected void Dispose(bool a_disposing)
        {
            // The flag makes repeated Dispose calls release the observer and the service only
            // once. The base class is still called every time.
            if (!m_disposed)
            {
                m_disposed = true;
                m_observer.SafeDispose(a_disposing);
                m_service.SafeDispose(a_disposing);
            }
            base.Dispose(a_disposing);
        }
    }
}
