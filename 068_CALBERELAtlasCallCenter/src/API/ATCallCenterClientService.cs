/*
 * Keeps a client-side model of call center containers, queues, users and agents in step with a
 * server over a duplex service contract. Connect marks the service as requested and, once the
 * wrapped connection is up, calls the server's Connect. The OnInitialized callback then runs
 * SetOnline, which reconciles local containers against the received user data. After that, the
 * server's push callbacks change containers, queues, users and agents in place; each callback
 * returns early once the object is invalid and logs exceptions instead of throwing. Change
 * requests go out as actions tagged with a fresh job id and return the Task that m_job gives for
 * that id, while OnChangeResult hands each result to m_job.FinishJob. SelfQueues is a derived,
 * name-sorted list that is rebuilt after container changes and skipped while SetOnline is
 * reconciling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TeamDesk;
using Unity;
using System.Threading.Tasks;
using CALBEREL.Atlas.ScheduleCollection.Public;

namespace CALBEREL.Atlas.CallCenter.API
{
    /// <summary>
    /// Serves both as the observable root of the model and as the callback receiver of the
    /// contract, since it passes itself to the wrapper as the callback target.
    /// </summary>
    public sealed class ATCallCenterClientService : ATCallCenterObservableBase, IDisposable, ICCServiceCallbackContract
    {
        #region Private Member
        /// <summary>
        /// Mutable backing list for Container; only this class adds or removes entries, and outside
        /// code sees it through the read-only wrapper.
        /// </summary>
        private readonly Model.ATObservableCollection<ATCallCenterContainer> m_container = new Model.ATObservableCollection<ATCallCenterContainer>(true);
        /// <summary>
        /// Backing list for SelfQueues; UpdateSelfQueues replaces its whole content with Swap
        /// rather than editing single items.
        /// </summary>
        private readonly Model.ATObservableCollection<ATCallCenterQueue> m_selfQueues = new Model.ATObservableCollection<ATCallCenterQueue>(true);
        #endregion

        #region Public Properties

        /// <summary>
        /// Static descriptors built from lambda expressions over the public properties, so each
        /// property can be referred to without a string name.
        /// </summary>
        public static readonly Model.ATPropertyInfo ContainerProperty = Model.ATPropertyInfo.Create<ATCallCenterClientService>(cc => cc.Container);
        public static readonly Model.ATPropertyInfo SelfQueuesProperty = Model.ATPropertyInfo.Create<ATCallCenterClientService>(cc => cc.SelfQueues);
        public static readonly Model.ATPropertyInfo HasLicenseProperty = Model.ATPropertyInfo.Create<ATCallCenterClientService>(cc => cc.HasLicense, true);

        #endregion
        #region Data Members

        /// <summary>
        /// Tracks pending change requests by job id; each *Async method registers an id here before
        /// sending, and OnChangeResult finishes it.
        /// </summary>
        private Job m_job;
        private readonly ATContractWrapper<ICCServiceContract, ICCServiceCallbackContract> m_service;
        private bool m_disposed;
        /// <summary>
        /// True only while SetOnline reconciles containers, so the UpdateSelfQueues calls made by
        /// nested AddContainer runs return at once; SetOnline rebuilds the list a single time
        /// afterwards.
        /// </summary>
        private bool m_setOnlinePending = false;

        #endregion

        #region Object initialization

        /// <summary>
        /// Starts in the Unknown state, which is the only state the first InitData(false) call from
        /// Connect accepts.
        /// </summary>
        public ATCallCenterClientService(IUnityContainer a_unity,
            IATLog a_log = null)
            : base(ATCallCenterObjectState.Unknown, a_log, false) // fire logon events afer all data are loaded
        {
            // The wrapper gets this instance as the callback target, so server events arrive in
            // the ICCServiceCallbackContract methods below.
            m_service = ATContractWrapper<ICCServiceContract, ICCServiceCallbackContract>.Create(a_unity, this);
            m_service.AutoThrowInterfaceError = true;
            // Both handlers are attached before any Connect call, so a connection made later still
            // reaches InitData(true) and SetOffline.
            m_service.OnConnected += OnConnected;
            m_service.OnDisconnected += OnDisconnected;
            // Both public collections are read-only views over the private lists and are created
            // once, so subscribers keep the same instance for the whole lifetime.
            Container = new Model.ATReadOnlyObservableCollection<ATCallCenterContainer>(m_container, true);
            SelfQueues = new Model.ATReadOnlyObservableCollection<ATCallCenterQueue>(m_selfQueues, true);
            // Every pending change request shares this job tracker, which is created with a
            // 30-second span.
            m_job = new Job(new TimeSpan(0, 0, 30));
        }
        #endregion

        #region Public/Internal properties

        /// <summary>
        /// A call center container if user is logged in.
        /// </summary>
        public Model.ATReadOnlyObservableCollection<ATCallCenterContainer> Container { get; private set; }
        /// <summary>
        /// The queues that concern the current user across all containers, kept sorted by name by
        /// UpdateSelfQueues.
        /// </summary>
        public Model.ATReadOnlyObservableCollection<ATCallCenterQueue> SelfQueues { get; private set; }

        /// <summary>
        /// Returns true if the current user has a call center license.
        /// </summary>
        [Model.ATSupportPropertyChanged(true)]
        public bool HasLicense
        {
            // Stored through the base class's automatic property storage; the setter is private,
            // so only SetOnline and the license callback change it.
            get { return AutoGet<bool>(); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Returns true if the service receives network messages, otherwise false.
        /// The service could be online or offline.
        /// </summary>
        public bool IsConnectRequested { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the queue with the given xmpp address from any container, otherwise null.
        /// </summary>
        public ATCallCenterQueue FindQueue(ATUri a_xmppAddress)
        {
            // An invalid or empty XMPP address returns null without scanning any container.
            if (!ATUri.IsUriValidAndNotEmpty(a_xmppAddress, ATUri.UriKind.XMPP, true))
                return null;
            // Linear search over all containers and their queues; if two containers hold a queue
            // with the same address, the first one in container order wins.
            foreach (var cont in Container)
            {
                foreach (var queue in cont.Queues)
                {
                    if (queue.XmppAddress == a_xmppAddress)
                        return queue;
                }
            }
            return null;
        }

        #endregion

        #region ATCallCenterObservableBase

        /// <summary>
        /// Does nothing when the object is disposed or invalid, already offline, or when Connect
        /// was never called, so a disconnect before Connect leaves the state unchanged.
        /// </summary>
        internal override void SetOffline()
        {
            if (!IsObjectValid() || IsOffline || !IsConnectRequested)
                return;

            // The service's own state changes first, then each container is told to go offline.
            base.SetOffline();

            foreach (var cont in m_container)
            {
                cont.SetOffline();
            }
        }
        #endregion

        #region Private/Internal methods

        /// <summary>
        /// Returns false and changes nothing when the object is invalid, already online, or not
        /// requested; otherwise it reconciles local containers against a_user.Container and returns
        /// true.
        /// </summary>
        internal bool SetOnline(ATCallCenterUserDTO a_user)
        {
            if (!IsObjectValid() || IsOnline || !IsConnectRequested)
                return false;

            // Suppresses the UpdateSelfQueues calls made inside the loops below; the finally block
            // clears the flag even when reconciliation throws.
            m_setOnlinePending = true;
            try
            {
                base.SetOnline();
                HasLicense = a_user.HasLicense;
                // The current user's address is read from the connection, so a container is only
                // reused when it was built for this same user.
                var selfUserXmppAddress = new ATUri(m_service.UserInfo.UserXmpp);
                // Starts out holding every local container; each one matched by the incoming data
                // is taken out, and whatever is left gets closed.
                var removeContainers = m_container.ToList();
                var addContainers = new List<ATCallCenterContainerDTO>();
                foreach (var container in a_user.Container)
                {
                    // A match needs the same ID and the same self-user address. For example, with
                    // local containers A and B and incoming data for B and C: B is updated in
                    // place, A is removed and closed, and C is built new.
                    var cont = m_container.FirstOrDefault(x => ((x.ID == container.ID) && (x.SelfUser?.XmppAddress == selfUserXmppAddress)));
                    if (cont == null)
                    {
                        addContainers.Add(container);
                        continue;
                    }
                    removeContainers.Remove(cont);
                    cont.SetOnline(container);
                }
                // Stale containers are taken out of the list before they are closed, and only then
                // are new ones added.
                foreach (var cont in removeContainers)
                {
                    m_container.Remove(cont);
                    cont.Close();
                }
                foreach (var cont in addContainers)
                {
                    AddContainer(cont);
                }
            }
            finally
            {
                m_setOnlinePending = false;
            }
            // Runs only after the flag is cleared and only when no exception was thrown; an
            // exception instead propagates to OnInitialized, which logs it.
            UpdateSelfQueues();
            return true;
        }

        /// <summary>
        /// Adds the disposed flag to the base validity check, so every callback and Connect stop
        /// working after Dispose.
        /// </summary>
        protected override bool IsObjectValid()
        {
            return !m_disposed && base.IsObjectValid();
        }

        /// <summary>
        /// Called by the wrapper when the connection comes up; it takes the reconnect path, which
        /// accepts only the Offline state.
        /// </summary>
        private void OnConnected(object a_sender, ATEventArg<bool> a_evt)
        {
            if (!IsObjectValid())
                return;
            try
            {
                Log.INFO("Client connected!");
                // Exceptions are logged here so that a failing initialization cannot propagate
                // back into the wrapper's event.
                InitData(true);
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }
        /// <summary>
        /// Maps a lost connection to SetOffline, which does nothing when Connect was never called.
        /// </summary>
        private void OnDisconnected(object a_sender, ATEventArg<string> a_evt)
        {
            if (!IsObjectValid())
                return;
            SetOffline();
        }

        /// <summary>
        /// Connects the service to the CallCenter server, if server is already connected then service will go online.
        /// Note: If the service is off (not connected) and server becomes online then the service set itself online automatically.
        /// </summary>
        public void Connect()
        {
            if (!IsObjectValid())
                return;
            try
            {
                // The lock together with the flag lets only the first Connect call proceed; later
                // calls return without sending anything.
                lock (m_syncRoot)
                {
                    if (IsConnectRequested)
                        return;
                    IsConnectRequested = true;
                    // Called with m_syncRoot still held; InitData takes the same lock again, which
                    // works because C# locks are reentrant for the thread that holds them.
                    InitData(false);
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// a_reconnect is false when Connect calls this and true when OnConnected calls it. The two
        /// branches demand different states, Unknown and Offline, and a mismatch throws
        /// InvalidOperationException, which the catch below only logs.
        /// </summary>
        private void InitData(bool a_reconnect)
        {
            try
            {
                lock (m_syncRoot)
                {
                    if (!IsObjectValid())
                        return;
                    // Without a prior Connect the flag is false, so a connection event alone never
                    // triggers a server Connect.
                    if (m_service == null || !IsConnectRequested)
                        return;
                    if (a_reconnect)
                    {
                        if (ObjectState != ATCallCenterObjectState.Offline)
                            throw new InvalidOperationException(string.Format("Invalid ObjectState={0}", ObjectState));
                        if (!m_service.IsConnected)
                            return;
                    }
                    else
                    {
                        // The first-time path accepts only Unknown and then calls SetOffline
                        // before it checks the connection. When the wrapper is not connected yet
                        // it returns here, and a later OnConnected finishes the work.
                        if (ObjectState != ATCallCenterObjectState.Unknown)
                            throw new InvalidOperationException(string.Format("Invalid ObjectState={0}", ObjectState));
                        SetOffline();
                        if (!m_service.IsConnected)
                            return;
                    }
                    Log.TRACE("Initialize client connection!");
                    // Sends the connect request to the server; the received data is applied later
                    // when OnInitialized calls SetOnline.
                    m_service.Interface.Connect();
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// An empty id throws outside the try, so the caller sees that exception; an unknown id
        /// does nothing, and any other failure is logged.
        /// </summary>
        private void RemoveContainer(Guid a_id)
        {
            if (a_id.Equals(Guid.Empty))
                throw new ArgumentException("a_id");
            try
            {
                var container = m_container.FirstOrDefault(x => a_id == x.ID);
                if (container == null)
                    return;
                // The container is removed from the list before it is closed, so observers of
                // Container never see a closed entry.
                m_container.Remove(container);
                container.Close();
                UpdateSelfQueues();
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }
        /// <summary>
        /// A null DTO throws outside the try. Any other failure is logged, and the container is
        /// then not added.
        /// </summary>
        private void AddContainer(ATCallCenterContainerDTO a_container)
        {
            if (a_container == null)
                throw new ArgumentNullException("a_container");
            try
            {
                // New containers are created directly in the Online state.
                var container = new ATCallCenterContainer(a_container.ID, a_container.Name, this, ATCallCenterObjectState.Online, Log);
                // The self user gets a snapshot of the containers that exist before this one is
                // added, along with the current license flag.
                var selfuser = new ATCallCenterSelfUser(
                    new ATUri(m_service.UserInfo.UserXmpp),
                    m_service.UserInfo.Fullname,
                    m_container.ToList(), container,
                    HasLicense, null, null,
                    ATCallCenterObjectState.Online, Log);
                container.SetMySelf(selfuser);
                // Each prospective agent, supervisor and queue gets its own try, so one bad entry
                // is logged and skipped while the rest still load.
                if (a_container.ProspectiveAgents != null)
                    foreach (var p in a_container.ProspectiveAgents)
                        try
                        {
                            // Prospective agents are created with an empty display name and in the
                            // Online state.
                            container.AddProspectiveAgent(new ATCallCenterUser(p.XmppAddress, "", container, null, null, ATCallCenterObjectState.Online, Log));
                        }
                        catch (Exception e)
                        {
                            Log.ERROR(e);
                        }

                if (a_container.SuperVisors != null)
                    foreach (var s in a_container.SuperVisors)
                        try
                        {
                            container.AddSuperVisor(s);
                        }
                        catch (Exception e)
                        {
                            Log.ERROR(e);
                        }
                if (a_container.Queues != null)
                    foreach (var q in a_container.Queues)
                        try
                        {
                            container.AddQueue(q);
                        }
                        catch (Exception e)
                        {
                            Log.ERROR(e);
                        }

                // The container is published only after it is fully populated, so observers of
                // Container see it complete.
                m_container.Add(container);

                // Does nothing while SetOnline is running, because m_setOnlinePending is still set
                // then.
                UpdateSelfQueues();
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// Throws before sending anything when the service is not connected or the container id is
        /// empty. The default target state is LoggedOut, and the cause is always sent as Unknown.
        /// </summary>
        internal Task AgentChangeStateAsync(Guid a_containerID, ATCallCenterAgentSimpleState a_state = ATCallCenterAgentSimpleState.LoggedOut)
        {
            Verify();
            if (a_containerID.Equals(Guid.Empty))
                throw new ArgumentException("'a_containerID' may not be empty!");
            var jobId = Guid.NewGuid();
            try
            {
                // The job is registered before the request goes out, so a result that arrives
                // quickly already finds its id.
                var task = m_job.AddJob(jobId);
                m_service.Interface.AgentChange(new ATCallCenterAgentActionChangeState(jobId, a_containerID, a_state, ATCallCenterAgentChangeStateCause.Unknown));
                return task;
            }
            catch
            {
                // If registering or sending fails, the job id is removed so no pending entry is
                // left behind, and the original exception is rethrown to the caller.
                m_job.RemoveJob(jobId);
                throw;
            }
        }
        /// <summary>
        /// Same job pattern as AgentChangeStateAsync; a_contact is passed on without any check.
        /// </summary>
        internal Task AgentChangeContactAsync(Guid a_containerID, string a_contact)
        {
            Verify();

            if (a_containerID.Equals(Guid.Empty))
                throw new ArgumentException("'a_containerID' may not be empty!");
            var jobId = Guid.NewGuid();
            try
            {
                var task = m_job.AddJob(jobId);
                m_service.Interface.AgentChange(new ATCallCenterAgentActionChangeContact(jobId, a_containerID, a_contact));
                return task;
            }
            catch
            {
                m_job.RemoveJob(jobId);
                throw;
            }
        }

        /// <summary>
        /// Wraps every address in its own add-agent action with the shared job id and sends them
        /// all as one batch; an empty sequence still sends an empty batch.
        /// </summary>
        internal Task QueueAddAgentsAsync(Guid a_containerID, Guid a_queueID, IEnumerable<ATUri> a_agentXmpps)
        {
            Verify();

            if (Guid.Empty.Equals(a_containerID) || Guid.Empty.Equals(a_queueID))
                throw new ArgumentException("'a_containerID' and 'a_queueID' may not be empty!");
            if (a_agentXmpps == null)
                throw new ArgumentNullException("a_agentXmpps");

            var jobId = Guid.NewGuid();
            try
            {
                var task = m_job.AddJob(jobId);
                var agents = new List<ATCallCenterQueueActionAddAgent>();
                // All per-agent actions are built before the batch is sent, so a_agentXmpps is
                // enumerated exactly once here.
                a_agentXmpps.ForEach(x => agents.Add(new ATCallCenterQueueActionAddAgent(jobId, a_containerID, a_queueID, x)));
                m_service.Interface.QueueChange(new ATCallCenterQueueActionAddAgents(jobId, a_containerID, a_queueID, agents));
                return task;
            }
            catch
            {
                m_job.RemoveJob(jobId);
                throw;
            }
        }
        /// <summary>
        /// Builds one update action carrying the agents to add or update (each with a waiting time
        /// in seconds), the agents to remove, and the new order. Any of these may be null and is
        /// passed on as null.
        /// </summary>
        internal Task QueueAddOrUpdateAgentsAsync(Guid a_containerID, Guid a_queueID, IEnumerable<(ATUri a_agentXmpp, int a_watingTimeSec)> a_agentsAddOrUpdate, IEnumerable<ATUri> a_agentsRemove = null, IEnumerable<ATUri> a_agentsOrder = null)
        {
            Verify();

            if (Guid.Empty.Equals(a_containerID) || Guid.Empty.Equals(a_queueID))
                throw new ArgumentException("'a_containerID' and 'a_queueID' may not be empty!");

            var jobId = Guid.NewGuid();
            // Throws only when every list is null; passing just a_agentsOrder, for example, is
            // accepted.
            if (a_agentsAddOrUpdate == null && a_agentsRemove == null && a_agentsRemove == null && a_agentsOrder == null)
            {
                throw new ArgumentNullException("a_agentsAddOrUpdate");
            }
            try
            {
                var task = m_job.AddJob(jobId);
                // Select is deferred, so the per-agent update actions are created whenever the
                // action enumerates the sequence, not on this line.
                var action = new ATCallCenterQueueActionUpdateAgents(jobId, a_containerID, a_queueID, a_agentsAddOrUpdate?.Select(x => new ATCallCenterQueueActionUpdateAgent(jobId, a_containerID, a_queueID, x.a_agentXmpp, x.a_watingTimeSec)), a_agentsRemove, a_agentsOrder);
                Log.TRACE($"{jobId}: {action}");
                m_service.Interface.QueueChange(action);
                return task;
            }
            catch
            {
                m_job.RemoveJob(jobId);
                throw;
            }
        }
        /// <summary>
        /// Same job pattern as the other queue changes; the removal addresses are passed on without
        /// being copied or checked element by element.
        /// </summary>
        internal Task QueueRemoveAgentsAsync(Guid a_containerID, Guid a_queueID, IEnumerable<ATUri> a_agentNames)
        {
            Verify();

            if (Guid.Empty.Equals(a_containerID) || Guid.Empty.Equals(a_queueID))
                throw new ArgumentException("'a_containerID' and 'a_queueID' may not be empty!");
            if (a_agentNames == null)
                throw new ArgumentNullException("a_agentNames");

            var jobId = Guid.NewGuid();
            try
            {
                var task = m_job.AddJob(jobId);
                m_service.Interface.QueueChange(new ATCallCenterQueueActionRemoveAgents(jobId, a_containerID, a_queueID, a_agentNames));
                return task;
            }
            catch
            {
                m_job.RemoveJob(jobId);
                throw;
            }
        }
        /// <summary>
        /// Returns a Task like the *Async methods, which completes through the same job tracker.
        /// </summary>
        internal Task QueueChangeStrategy(Guid a_containerID, Guid a_queueID, ATCallCenterQueueStrategy a_strategy)
        {
            Verify();

            if (Guid.Empty.Equals(a_containerID) || Guid.Empty.Equals(a_queueID))
                throw new ArgumentException("'a_containerID' and 'a_queueID' may not be empty!");
            var jobId = Guid.NewGuid();
            try
            {
                var task = m_job.AddJob(jobId);
                m_service.Interface.QueueChange(new ATCallCenterQueueActionChangeStrategy(jobId, a_containerID, a_queueID, a_strategy));
                return task;
            }
            catch
            {
                m_job.RemoveJob(jobId);
                throw;
            }
        }

        /// <summary>
        /// Toggles whether the server adds agents to the queue automatically; it follows the same
        /// job pattern.
        /// </summary>
        internal Task ChangeAutomaticAddAgentBehavior(Guid a_containerID, Guid a_queueID, bool a_on)
        {
            Verify();

            if (Guid.Empty.Equals(a_containerID) || Guid.Empty.Equals(a_queueID))
                throw new ArgumentException("'a_containerID' and 'a_queueID' may not be empty!");
            var jobId = Guid.NewGuid();
            try
            {
                var task = m_job.AddJob(jobId);
                m_service.Interface.QueueChange(new ATCallCenterQueueActionAddAgentsBehaviour(jobId, a_containerID, a_queueID, a_on));
                return task;
            }
            catch
            {
                m_job.RemoveJob(jobId);
                throw;
            }
        }

        /// <summary>
        /// Collects every queue of a container in which the self user is a supervisor, and
        /// otherwise only the queues of the self user's agent. For example, as supervisor in A
        /// (queues Q2, Q1) and agent in Q3 of B, this yields Q1, Q2, Q3 after sorting by name.
        /// </summary>
        internal void UpdateSelfQueues()
        {
            try
            {
                // Skipped while SetOnline reconciles, which calls this once at the end.
                if (m_setOnlinePending)
                    return;
                var queues = new List<ATCallCenterQueue>();
                foreach (var cont in m_container)
                {
                    if (cont.SelfUser?.IsSuperVisor == true)
                        queues.AddRange(cont.Queues);
                    else
                    {
                        var qu = cont.SelfUser?.Agent?.Queues;
                        if (qu?.Count > 0)
                            queues.AddRange(qu);
                    }
                }
                // The unsorted list is compared with the current content, and a match returns
                // without raising any change.
                if (m_selfQueues.SequenceEqual(queues))
                    return;
                // Sorts with string.Compare, which uses the current culture's ordering.
                queues?.Sort((x, y) => string.Compare(x.Name, y.Name));
                // Replaces the whole content in one step instead of applying single adds and
                // removes.
                m_selfQueues.Swap(queues);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Guards every outgoing change request: the base object check runs first, then a missing
        /// or disconnected service throws ApplicationException.
        /// </summary>
        private void Verify()
        {
            VerifyObject();
            if (m_service == null || !m_service.IsConnected)
                throw new ApplicationException("Client is not connected!");
        }
        #endregion

        #region ICCServiceCallbackContract

        /// <summary>
        /// Looks up the container by event ID; an unknown container is ignored unless the event
        /// announces an addition.
        /// </summary>
        void ICCServiceCallbackContract.OnContainerChanged(ATCallCenterContainerChangedEventArgs a_evtArgs)
        {
            if (!IsObjectValid())
                return;
            try
            {
                Log.TRACE(() => string.Format("a_evtArgs {0}", a_evtArgs));
                var container = m_container.FirstOrDefault(x => x.ID == a_evtArgs.ID);
                if (container == null && a_evtArgs.Type != ATCallCenterContainerEventType.Added)
                {
                    Log.TRACE("No container found!");
                    return;
                }
                switch (a_evtArgs.Type)
                {
                    case ATCallCenterContainerEventType.Removed:
                        // Every case casts with as, so event data of a mismatched type becomes
                        // null, and the resulting exception is caught and logged below.
                        var dtoRemoved = a_evtArgs as ATCallCenterContainerRemovedEventArgs;
                        // RemoveContainer closes the container and rebuilds SelfQueues itself.
                        RemoveContainer(dtoRemoved.ID);
                        break;
                    case ATCallCenterContainerEventType.Added:
                        var dtoAdded = a_evtArgs as ATCallCenterContainerAddedEventArgs;
                        AddContainer(dtoAdded.Container);
                        break;
                    case ATCallCenterContainerEventType.NameChanged:
                        var changedName = a_evtArgs as ATCallCenterContainerNameChangedEventArgs;
                        container.UpdateName(changedName.Name);
                        break;
                    case ATCallCenterContainerEventType.QueueAdded:
                        var queueAdded = a_evtArgs as ATCallCenterContainerQueueAddedEventArgs;
                        container.AddQueue(queueAdded.Queue);
                        break;
                    case ATCallCenterContainerEventType.QueueRemoved:
                        var queueRemoved = a_evtArgs as ATCallCenterContainerQueueRemovedEventArgs;
                        container.RemoveQueue(queueRemoved.QueueID);
                        break;
                    // Unhandled event types throw and end up in the log, just like any other
                    // failure in this callback.
                    default: throw new NotImplementedException(a_evtArgs.Type.ToString());
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// License events update the flag and then every container; all other user events must
        /// carry a container ID and change one user in that container.
        /// </summary>
        void ICCServiceCallbackContract.OnUserChanged(ATCallCenterUserEventArgs a_evtArgs)
        {
            if (!IsObjectValid())
                return;
            try
            {
                Log.TRACE(() => string.Format("a_evtArgs {0}", a_evtArgs));
                if ((a_evtArgs is ATCallCenterUserChangedLicenseEventArgs))
                {
                    Log.TRACE("Begin license update!");
                    var changedLicenseEventArgs = a_evtArgs as ATCallCenterUserChangedLicenseEventArgs;
                    // The old value lets the method return early when the event does not actually
                    // change the license.
                    var oldLicense = HasLicense;
                    // LicenseAdded is checked first, so an event that sets both flags counts as an
                    // added license.
                    if ((changedLicenseEventArgs.Changes & ATCallCenterUserChanges.LicenseAdded) != 0)
                    {
                        HasLicense = true;
                    }
                    else if ((changedLicenseEventArgs.Changes & ATCallCenterUserChanges.LicenseRemoved) != 0)
                    {
                        HasLicense = false;
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Invalid event '{0}'!", changedLicenseEventArgs));
                    }
                    if (oldLicense == HasLicense)
                    {
                        return;
                    }
                    // Iterates a snapshot, because RemoveContainer may take entries out of
                    // m_container during the loop.
                    foreach (var container in m_container.ToArray())
                    {
                        container.SelfUser.UpdateLicense(HasLicense);
                        // Only containers that have queues are reconciled against the event's user
                        // data; any such container missing from that data is removed.
                        if (container.Queues.Count > 0)
                        {
                            var containerDTO = changedLicenseEventArgs.UserDTO.Container?.FirstOrDefault(x => x.ID == container.ID);
                            if (containerDTO == null)
                                RemoveContainer(container.ID);
                            else
                                container.Update(containerDTO);
                        }
                    }
                    Log.TRACE("License update closed!");
                }
                else
                {
                    // A hard cast: a non-license event of another type throws
                    // InvalidCastException, which is logged.
                    var container = m_container.FirstOrDefault(x => x.ID == ((ATCallCenterContainerUserEventArgs)a_evtArgs).ContainerID);
                    if (container == null)
                    {
                        Log.TRACE("No container found!");
                        return;
                    }

                    // Every event type except Added needs an existing user and throws otherwise.
                    var user = container.GetUser(a_evtArgs.XmppAddress);
                    if (a_evtArgs.Type != ATCallCenterUserEventType.Added && user == null)
                        throw new ApplicationException("No user found!");
                    switch (a_evtArgs.Type)
                    {
                        case ATCallCenterUserEventType.Added:
                            var userAdded = a_evtArgs as ATCallCenterUserAddedEventArgs;
                            // One Added event can make the user both a prospective agent and a
                            // supervisor.
                            if (userAdded.IsProspectiveAgent)
                                container.AddProspectiveAgent(new ATCallCenterUser(userAdded.XmppAddress, "", container, null, null, ATCallCenterObjectState.Online, Log));
                            if (userAdded.IsSuperVisor)
                                container.AddSuperVisor(new ATCallCenterSuperVisorDTO { XmppAddress = userAdded.XmppAddress });
                            break;
                        case ATCallCenterUserEventType.Removed:
                            // When the removed user is the self user, the whole container goes
                            // away; when that was the last container, the client disposes itself.
                            if (user.IsSelf)
                            {// I'm removed
                                Log.INFO(() => user.XmppAddress.Value + " -> Delete myself!");
                                container.Close();
                                m_container.Remove(container);
                                UpdateSelfQueues();
                                if (m_container.Count == 0)
                                {// no other container with my role exists, close client
                                    Log.INFO(() => "Dispose because the last container is closed and deleted!");
                                    // After Dispose, IsObjectValid returns false, so later
                                    // callbacks return early and change requests fail in Verify.
                                    Dispose();
                                }
                            }
                            else
                            {
                                container.RemoveUser(user);
                            }
                            break;
                        case ATCallCenterUserEventType.Changed:
                            var roleChanged = a_evtArgs as ATCallCenterUserChangedRoleEventArgs;
                            // Only the Role change flag is handled; each role flag is compared
                            // with the user's current state and changed on its own.
                            if ((roleChanged.Changes & ATCallCenterUserChanges.Role) != 0)
                            {
                                if (user.IsSuperVisor && !roleChanged.IsSuperVisor)
                                    container.RemoveSuperVisor(user);
                                if (!user.IsSuperVisor && roleChanged.IsSuperVisor)
                                    container.AddSuperVisor(user);
                                if (user.IsProspectiveAgent && !roleChanged.IsProspectiveAgent)
                                    container.RemoveProspectiveAgent(user);
                                if (!user.IsProspectiveAgent && roleChanged.IsProspectiveAgent)
                                    container.AddProspectiveAgent(user);
                                // Checked after the role lists are updated; a self user left with
                                // the Unknown role is handled like a removal.
                                if (user.Role == ATCallCCenterUserType.Unknown && user.IsSelf)
                                {// I'm removed
                                    container.Close();
                                    m_container.Remove(container);
                                    UpdateSelfQueues();
                                    if (m_container.Count == 0)
                                    {// no other container with my role exists, close client
                                        Dispose();
                                    }
                                }
                            }
                            break;
                        default:
                            throw new NotImplementedException(a_evtArgs.Type.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// Finds the container and then the queue; a missing container is only traced, while a
        /// missing queue is logged as an error.
        /// </summary>
        void ICCServiceCallbackContract.OnQueueChanged(ATCallCenterQueueChangedEventArgs a_evtArgs)
        {
            if (!IsObjectValid())
                return;
            try
            {
                Log.TRACE(() => string.Format("a_evtArgs {0}", a_evtArgs));
                var container = m_container.FirstOrDefault(x => x.ID == a_evtArgs.ContainerID);
                if (container == null)
                {
                    Log.TRACE("No container found!");
                    return;
                }
                var queue = container.Queues.FirstOrDefault(x => x.ID == a_evtArgs.ID);
                if (queue == null)
                {
                    Log.ERROR(() => string.Format("No queue found '{0}'!", a_evtArgs.ID));
                    return;
                }
                switch (a_evtArgs.Type)
                {
                    case ATCallCenterQueueEventType.NameChanged:
                        var nameChanged = a_evtArgs as ATCallCenterQueueNameChangedEventArgs;
                        queue.UpdateName(nameChanged.Name);
                        break;
                    case ATCallCenterQueueEventType.CallingNumberUpdate:
                        var callingNumber = a_evtArgs as ATCallCenterQueueCallingDataUpdateEventArgs;
                        queue.UpdateCallingNumber(callingNumber.CallingData);
                        break;
                    case ATCallCenterQueueEventType.KpiThresholdChanged:
                        var kpitreshold = a_evtArgs as ATCallCenterQueueKpiThresholdChangedEventArgs;
                        queue.UpdateKpiThrasholds(kpitreshold.KPICriticalAvailableAgentCount, kpitreshold.KPICriticalCallerCount, kpitreshold.KPICriticalWaitingTime);
                        break;
                    case ATCallCenterQueueEventType.AgentAdded:
                        var addAgent = a_evtArgs as ATCallCenterQueueAgentAddedEventArgs;
                        // Null event data or a null agent is reported as an ArgumentException,
                        // which the catch below logs.
                        if (addAgent == null || addAgent.Agent == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.AddAgent(addAgent.Agent);
                        queue.UpdateAgentAvailability();
                        break;
                    case ATCallCenterQueueEventType.AgentsChanged:
                        var agentsChanged = a_evtArgs as ATCallCenterQueueAgentsChangedEventArgs;
                        if (agentsChanged == null)
                            throw new ArgumentException("a_evtArgs");
                        // Order matters: removals, then additions, then updates, then the new
                        // agent order, and finally availability; null lists are skipped.
                        agentsChanged.AgentsRemoved?.ForEach(a => queue.RemoveAgent(a));
                        agentsChanged.AgentsAdded?.ForEach(a => queue.AddAgent(a));
                        agentsChanged.AgentsChanged?.ForEach(a => queue.UpdateAgent(a));
                        queue.UpdateAgentsOrder(agentsChanged.AgentsOrder);
                        queue.UpdateAgentAvailability();
                        break;
                    case ATCallCenterQueueEventType.AgentRemoved:
                        var removeAgent = a_evtArgs as ATCallCenterQueueAgentRemovedEventArgs;
                        if (removeAgent == null || removeAgent.Agent == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.RemoveAgent(removeAgent.Agent.XmppAddress);
                        queue.UpdateAgentAvailability();
                        break;
                    case ATCallCenterQueueEventType.AgentOffering:
                    case ATCallCenterQueueEventType.AgentBridgeStart:
                    case ATCallCenterQueueEventType.AgentBridgeEnd:
                    case ATCallCenterQueueEventType.AgentBridgeFail:
                        var memberEvt = a_evtArgs as ATCallCenterQueueAgentMemberEventArgs;
                        queue.UpdateAgent(memberEvt.AgentXmpp, memberEvt.MemberID, a_evtArgs.Type);
                        break;
                    // Member count events are accepted on purpose and cause no change.
                    case ATCallCenterQueueEventType.MemberCount:
                        break;
                    case ATCallCenterQueueEventType.MemberStart:
                        var memberStart = a_evtArgs as ATCallCenterQueueMemberStartEventArgs;
                        if (memberStart == null)
                            throw new ArgumentException("a_evtArgs");
                        // The caller is added or updated with DateTime.MinValue as the last time
                        // argument.
                        queue.AddOrUpdateCaller(memberStart.MemberID, memberStart.MemberName, memberStart.MemberNumber, memberStart.MemberJoinedTime, DateTime.MinValue);
                        break;
                    case ATCallCenterQueueEventType.MemberUpdate:
                        var memberUpdate = a_evtArgs as ATCallCenterQueueMemberUpdateEventArgs;
                        if (memberUpdate == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.UpdateCaller(memberUpdate.MemberID, memberUpdate.MemberName, memberUpdate.MemberNumber, DateTime.MinValue);
                        break;
                    case ATCallCenterQueueEventType.MemberEnd:
                        var memberEnd = a_evtArgs as ATCallCenterQueueMemberEndEventArgs;
                        if (memberEnd == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.RemoveCaller(memberEnd.MemberID);
                        break;
                    case ATCallCenterQueueEventType.WaitingTimeDataChanged:
                        var dataChanged = a_evtArgs as ATCallCenterQueueWaitingTimeDataChangedEventArgs;
                        if (dataChanged == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.UpdateWaitingTimeData(dataChanged.WaitingTime, dataChanged.IsCriticalWaitingTime, dataChanged.LongestWaitingCallId);
                        break;
                    case ATCallCenterQueueEventType.StrategyChange:
                        var strategy = a_evtArgs as ATCallCenterQueueStrategyChangedEventArgs;
                        if (strategy == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.UpdateStrategy(strategy.Strategy);
                        queue.UpdateAgentsOrder(strategy.AgentsOrder);
                        break;
                    case ATCallCenterQueueEventType.AddAgentsBehaviourChange:
                        var addAgentChanged = a_evtArgs as ATCallCenterQueueAddAgentsBehaviourChangedEventArgs;
                        if (addAgentChanged == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.UpdateAddAgentsBehaviour(addAgentChanged.AddAgentsAutomatically);
                        break;
                    case ATCallCenterQueueEventType.StateChange:
                        var stateChange = a_evtArgs as ATCallCenterQueueStateChangedEventArgs;
                        if (stateChange == null)
                            throw new ArgumentException("a_evtArgs");
                        queue.UpdateState(stateChange.State);
                        break;
                    case ATCallCenterQueueEventType.ScheduledWeekChange:
                        var scheduledWeekChange = a_evtArgs as ATCallCenterQueueScheduledWeekChangedEventArgs;
                        if (scheduledWeekChange == null)
                            throw new ArgumentException("a_evtArgs");
                        var readonlyUtcWeek = ATScheduledWeekReadonlyFactory.CreateReadonly(scheduledWeekChange.UtcReadonlyWeek);
                        // The schedule arrives as a read-only UTC week and is converted to the
                        // local time zone before the queue stores it.
                        queue.UpdateScheduledWeek(readonlyUtcWeek.ConvertToTimeZoneInfo(TimeZoneInfo.Local));
                        break;
                    default:
                        throw new NotImplementedException(a_evtArgs.Type.ToString());
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// Resolves the agent from the self user when the address matches; otherwise it takes the
        /// first match found by scanning the container's queues in order.
        /// </summary>
        void ICCServiceCallbackContract.OnAgentChanged(ATCallCenterAgentChangedEventArgs a_evtArgs)
        {
            if (!IsObjectValid())
                return;
            try
            {
                Log.TRACE(() => string.Format("a_evtArgs {0}", a_evtArgs));

                var container = m_container.FirstOrDefault(x => x.ID == a_evtArgs.ContainerID);
                if (container == null)
                {
                    Log.TRACE("No container found!");
                    return;
                }
                ATCallCenterAgent agent = null;
                if (a_evtArgs.XmppAddress == container.SelfUser.XmppAddress) // is self agent
                    agent = container.SelfUser.Agent;
                else
                {// find agent in queue list
                    foreach (var queue in container.Queues)
                        if ((agent = queue.Agents.FirstOrDefault(x => x.User.XmppAddress == a_evtArgs.XmppAddress)) != null)
                            break;
                }
                if (agent == null)
                {
                    Log.ERROR(() => string.Format("No agent '{0}' in container '{1}' found!", a_evtArgs.XmppAddress, container.Name));
                    return;
                }
                switch (a_evtArgs.Type)
                {
                    case ATCallCenterAgentEventType.StateChange:
                        var changedState = a_evtArgs as ATCallCenterAgentStateChangedEventArgs;
                        if (changedState == null)
                            throw new ArgumentException(string.Format("Invalid a_evtArgs.Type '{0}'!", a_evtArgs.Type));
                        // State and capabilities are both replaced from the event.
                        agent.State = changedState.State;
                        agent.Caps = changedState.Capabilities;
                        if (agent.User.IsSelf &&
                            changedState.Cause == ATCallCenterAgentChangeStateCause.NoAnyDeviceLine)
                        {
                            Log.ERROR(() => "The 'self user' has no AnyDevice line!");
                        }

                        // Iterates a snapshot of the agent's queues and refreshes availability in
                        // each, because a state change can alter how many agents a queue has
                        // available.
                        foreach (var queue in agent.Queues.ToArray())
                            queue.UpdateAgentAvailability();
                        break;
                    case ATCallCenterAgentEventType.ContactChange:
                        var changedContact = a_evtArgs as ATCallCenterAgentContactChangedEventArgs;
                        if (changedContact == null)
                            throw new ArgumentException(string.Format("Invalid a_evtArgs.Type '{0}'!", a_evtArgs.Type));
                        // A contact change replaces availability and capabilities but does not
                        // refresh queue availability.
                        agent.Availability = changedContact.Contact;
                        agent.Caps = changedContact.Capabilities;
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        void ICCServiceCallbackContract.OnChangeResult(ATCallCenterResultEventArgs a_evtArgs)
        {
            if (!IsObjectValid())
                return;
            try
            {
                // Passes the server's result for a job id to the tracker that holds the Task
                // returned by the change request.
                m_job.FinishJob(a_evtArgs);
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        /// <summary>
        /// Checks the event and its user data before applying them; a null container list is
        /// rejected rather than treated as empty.
        /// </summary>
        void ICCServiceCallbackContract.OnInitialized(ATCallCenterInitializedEventArgs a_evtArgs)
        {
            if (!IsObjectValid())
            {
                Log.WARNING(() => string.Format("Invalid state {0}, disposed={1}", ObjectState, m_disposed));
                return;
            }
            try
            {
                if (a_evtArgs == null)
                    throw new ArgumentNullException("a_evtArgs");
                if (a_evtArgs.Data == null)
                    throw new ArgumentNullException("a_evtArgs", "'ATCallCenterUserDTO' is null");
                if (a_evtArgs.Data.Container == null)
                    throw new ArgumentNullException("a_evtArgs", "'ATCallCenterUserDTO.Container' is null");

                Log.TRACE("Initializing...");
                // SetOnline returns false when the object is invalid, already online or not
                // requested; its exceptions reach the catch below.
                var ret = SetOnline(a_evtArgs.Data);
                Log.TRACE(() => string.Format("Initialized: result={0}", ret));
            }
            catch (Exception e)
            {
                Log.ERROR(() => string.Format("Initialize failed: {0}", e));
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Safe to call twice: the flag is set first, so callbacks running during the shutdown
        /// already see the object as invalid.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            // Closes the service and every container only when the object is not closed yet; the
            // containers stay in the list.
            if (!IsClosed)
            {// there is no close event of client
                Close();
                foreach (var cont in m_container)
                {// no container will be alive anymore
                    cont.Close();
                }
            }
            // The contract wrapper is disposed whether or not the close step ran.
            ATCSServices.SafeDispose(m_service);
        }

        #endregion
    }
}
