using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    using System;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Xml.Linq;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Security;
    using CALBEREL.Atlas.VDir;

    public abstract class VDEndpointBase : IVDEndpoint, IVDEndpointAdmin, IVDKeepAlive
    {
        public abstract string GetProxyType();
        public abstract ATGuid Guid { get; }
        public abstract string GetEndpointType();
        public abstract string Name { get; }
        public abstract IVDEndpointAdminConfig GetEndpointConfig();
        public abstract void CleanUp();


        private IVDVirtualDirectory m_vd;
        private readonly object m_syncRoot = new object();
        private VDEndpointState m_state;
        private string m_lastError;
        private VDEndpointSerial m_endpointSerial;
        private readonly VDTaskManager m_taskManager = new VDTaskManager();
        private readonly SearchStatistic m_searchStaistic = new SearchStatistic();

        public event OnShutdownTaskDoneEventHandler ShutdownTaskDone;
        public event OnRemoveTaskDoneEventHandler RemoveTaskDone;
        public event OnActivatingEventHandler OnActivating;

        public VDEndpointBase(IVDVirtualDirectory a_vd)
        {
            m_vd = a_vd;
            State = VDEndpointState.Created;
        }

        public abstract System.Collections.Generic.Dictionary<string, VDMapping> Mapping { get; }
        public abstract ATGuid DialParamGuid { get; }
        public abstract VDPhoneNumberFormat PhoneNumberFormat { get; }
        public abstract bool Autostart { get; }
        public abstract int SizeLimit { get; }

        public virtual VDEndpointState State
        {
            get { lock (SyncRoot) { return m_state; } }
            protected set
            {
                // Every transition is checked against its allowed predecessor states under
                // SyncRoot. An illegal transition is logged and rethrown as an
                // InvalidOperationException that names the old and new state, and m_state stays
                // unchanged.
                lock (SyncRoot)
                {
                    try
                    {
                        // Created may only be entered from Deinitializing or Config_Error.
                        // Setting it again while already Created is a silent no-op.
                        if (value == VDEndpointState.Created)
                        {
                            if (value == m_state)
                            {
                                return; // Dieses Event kann mehrfach vorkommen, also keine Exception
                            }
                            if (m_state != VDEndpointState.Deinitializing &&
                                m_state != VDEndpointState.Config_Error)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Initializing)
                        {
                            // Initializing may only be entered from Created or
                            // Deinitializing_Because_Of_Error. Repeating it throws, because there is no
                            // same-state shortcut here.
                            if (m_state != VDEndpointState.Created &&
                                m_state != VDEndpointState.Deinitializing_Because_Of_Error)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Initialized)
                        {
                            if (value == m_state)
                            {
                                return; // Dieses Event kann mehrfach vorkommen, also keine Exception
                            }
                            // Initialized may be entered from Initializing (initialization finished)
                            // or from Active (deactivation).
                            if (m_state != VDEndpointState.Initializing &&
                                m_state != VDEndpointState.Active)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Active)
                        {
                            if (value == m_state)
                            {
                                return; // Dieses Event kann mehrfach vorkommen, also keine Exception
                            }
                            // Active is reachable only from Initialized, so an endpoint must always
                            // pass through Initialized before it can serve.
                            if (m_state != VDEndpointState.Initialized)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Deinitializing)
                        {
                            // Deinitializing may be entered from Initialized or
                            // Deinitializing_Because_Of_Error. Active must therefore be deactivated first.
                            if (m_state != VDEndpointState.Initialized &&
                                m_state != VDEndpointState.Deinitializing_Because_Of_Error)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Error)
                        {
                            // Error may only be entered from Initialized or Active. No task loop in
                            // this class handles Error, so only code outside this class moves the
                            // endpoint out of it.
                            if (m_state != VDEndpointState.Initialized &&
                                m_state != VDEndpointState.Active)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Deinitializing_Because_Of_Error)
                        {
                            if (value == m_state)
                            {
                                return; // Dieses Event kann mehrfach vorkommen, also keine Exception
                            }
                            // Deinitializing_Because_Of_Error is entered when initialization fails (from
                            // Initializing) or from Error.
                            if (m_state != VDEndpointState.Initializing &&
                                m_state != VDEndpointState.Error)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else if (value == VDEndpointState.Config_Error)
                        {
                            if (value == m_state)
                            {
                                return; // Dieses Event kann mehrfach vorkommen, also keine Exception
                            }
                            // Config_Error is reachable only from Created. An initialized
                            // endpoint has to be torn down before it can be marked as
                            // misconfigured.
                            if (m_state != VDEndpointState.Created)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        // Any state other than Config_Error clears the error flags. Entering
                        // Config_Error keeps the flags the caller has set.
                        if (value != VDEndpointState.Config_Error)
                        {
                            ConfigErrorFlags = VDEndpointConfigErrorFlags.Unspecified;
                        }
                        VDEndpointState l_oldState = m_state;
                        m_state = value;
                        Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.State",
                            ResXEngine.Ids_VDValidStateChangeLog("Endpoint", Name,
                                Enum.GetName(typeof(VDEndpointState), l_oldState),
                                Enum.GetName(typeof(VDEndpointState), m_state)));
                    }
                    catch (InvalidOperationException)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.State",
                            ResXEngine.Ids_VDInvalidStateChangeExceptionObj("Endpoint", Name,
                                Enum.GetName(typeof(VDEndpointState), m_state),
                                Enum.GetName(typeof(VDEndpointState), value)));
                        throw new InvalidOperationException(
                            ResXEngine.Ids_VDInvalidStateChangeException(
                                "Endpoint", Name, Enum.GetName(typeof(VDEndpointState), m_state),
                                Enum.GetName(typeof(VDEndpointState), value)));
                    }
                }
                // OnActivating is raised outside the lock, after the state change has been
                // committed, so handlers may read State or queue tasks without deadlocking on
                // SyncRoot.
                if (value == VDEndpointState.Active && this.OnActivating != null)
                {
                    this.OnActivating.Invoke(this.Guid);
                }
            }
        }

        public void Init(ATGuid a_vdGuid, ATGuid a_endpointGuid)
        {
        }

        public ATGuid VDirGuid
        {
            get { return m_vd.Guid; }
        }

        public virtual VDEndpointConfigErrorFlags ConfigErrorFlags { get; protected set; }

        /// <summary>
        /// The state is set first, so if the transition is rejected, statistics are not activated.
        /// </summary>
        protected virtual void Activate()
        {
            State = VDEndpointState.Active;
            m_searchStaistic.Activate();
        }

        /// <summary>
        /// Statistics stop before the state changes. If the transition throws, statistics stay
        /// deactivated.
        /// </summary>
        protected virtual void Deactivate()
        {
            m_searchStaistic.Deactivate();
            State = VDEndpointState.Initialized;
        }

        public string GetLastError()
        {
            lock (SyncRoot) { return m_lastError; }
        }

        public void ResetLastError()
        {
            lock (SyncRoot) { m_lastError = ""; }
        }

        public void SetLastError(string a_errorMessage)
        {
            lock (SyncRoot) { m_lastError = a_errorMessage; }
        }

        /// <summary>
        /// The XML is built under SyncRoot, so the configuration and the mappings are read
        /// consistently with state changes.
        /// </summary>
        public string GetEndpointConfigXml()
        {
            lock (SyncRoot)
            {
                XDocument l_endpointDoc = new XDocument();
                XElement l_endpointElem = new XElement("Configuration");
                XElement l_endpointConfig = CreateConfigXml();
                l_endpointElem.Add(l_endpointConfig);

                l_endpointDoc.Add(l_endpointElem);
                return l_endpointDoc.ToString();
            }
        }

        public virtual VDSearchStatistic GetSearchStatistic()
        {
            lock (SyncRoot)
            {
                return m_searchStaistic.GetSearchStatistic();
            }
        }

        public void RenewTimeToLive()
        {
        }

        public IVDVirtualDirectory VirtualDirectory
        {
            get { return m_vd; }
        }

        public VDConfigSchema Schema
        {
            get { return this.VirtualDirectory.Schema; }
        }

        public object SyncRoot
        {
            get { return m_syncRoot; }
        }

        /// <summary>
        /// Search statistics are reset on every initialization, so counts only cover the current
        /// run.
        /// </summary>
        public virtual void BeginInitialize()
        {
            State = VDEndpointState.Initializing;
            m_searchStaistic.Reset();
        }

        public virtual void BeginDeinitialize()
        {
            State = VDEndpointState.Deinitializing;
        }

        public virtual void BeginModify(VDEndpointSerial a_newConfiguration)
        {
            // The change is logged when the task is requested, before the worker has applied
            // anything.
            ChangeLogServices.WriteToChangeLog(ChangeLogActionId.Change, ChangeLogComponent.Endpoint,
                a_newConfiguration.Name, false);
            NewConfiguration = a_newConfiguration;
            ActiveTask = VDTask.Modify;
        }

        private VDEndpointSerial NewConfiguration { get; set; }

        /// <summary>
        /// Only allowed in Created or Config_Error. A null configuration moves the endpoint to
        /// Config_Error, which is accepted only from Created, and then throws
        /// ArgumentNullException. A valid configuration taken in Config_Error returns the endpoint
        /// to Created.
        /// </summary>
        public virtual void SetConfiguration(VDEndpointSerial a_configuration)
        {
            if (State != VDEndpointState.Created && State != VDEndpointState.Config_Error)
            {
                throw new InvalidOperationException();
            }
            if (a_configuration == null)
            {
                State = VDEndpointState.Config_Error;
                throw new ArgumentNullException("a_configuration");
            }
            m_endpointSerial = a_configuration;
            if (State == VDEndpointState.Config_Error)
            {
                State = VDEndpointState.Created;
            }
        }

        /// <summary>
        /// This reads the stored configuration, so it must not be called before SetConfiguration.
        /// </summary>
        public virtual int TimeLimit
        {
            get { return m_endpointSerial.TimeLimit; }
        }

        /// <summary>
        /// Setting a task registers it with the task manager and immediately queues the matching
        /// worker on the thread pool. The worker resets the task to None when it finishes. An
        /// illegal task change is logged and rethrown with both task names.
        /// </summary>
        public VDTask ActiveTask
        {
            get { lock (SyncRoot) { return m_taskManager.GetActiveTask(); } }
            set
            {
                lock (SyncRoot)
                {
                    try
                    {
                        // A false return means the value was accepted but did not become the
                        // active task, so no worker is queued.
                        if (!m_taskManager.SetActiveTask(value))
                        {
                            return; // es kann auch ein Task sein, der nicht verlangt hat sich im TaskManager zu registrieren
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.ActiveTask",
                            ResXEngine.Ids_VDInvalidActiveTaskExceptionObj("Endpoint", Name,
                                Enum.GetName(typeof(VDTask), m_taskManager.GetActiveTask()),
                                Enum.GetName(typeof(VDTask), value)));
                        throw new InvalidOperationException(
                            ResXEngine.Ids_VDInvalidActiveTaskException("Endpoint", Name,
                                Enum.GetName(typeof(VDTask), m_taskManager.GetActiveTask()),
                                Enum.GetName(typeof(VDTask), value)));
                    }

                    // The switch reads the task back from the manager rather than using value, so
                    // the worker that is started is the one the manager actually holds.
                    switch (m_taskManager.GetActiveTask())
                    {
                        case VDTask.StartUp:
                            ThreadPool.QueueUserWorkItem(StartingUp);
                            break;

                        case VDTask.Modify:
                            // NewConfiguration is passed as the work-item state, so the worker
                            // uses the configuration that was current when the task was queued.
                            ThreadPool.QueueUserWorkItem(Modifying, NewConfiguration);
                            break;

                        case VDTask.Shutdown:
                            ThreadPool.QueueUserWorkItem(Shuttingdown);
                            break;

                        case VDTask.Remove:
                            ThreadPool.QueueUserWorkItem(Removing);
                            break;

                        case VDTask.Goto_Config_Error_State:
                            ThreadPool.QueueUserWorkItem(GotoConfigErrorState);
                            break;

                        case VDTask.Activate:
                            ThreadPool.QueueUserWorkItem(Activating);
                            break;

                        case VDTask.Deactivate:
                            ThreadPool.QueueUserWorkItem(Deactivating);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Worker loops like this one poll State every 100 ms and take one transition step per
        /// pass. Each pass re-reads State, so transitions finished by other code are picked up.
        /// Exceptions from a step are swallowed and the step is retried on the next pass. A state
        /// with no case, such as Initializing, simply waits.
        /// </summary>
        private void StartingUp(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.StartingUp",
                ResXEngine.Ids_VDEndpointStartStartedObj(Name));
            bool l_stopLoop = false;
            while (!l_stopLoop)
            {
                try
                {
                    switch (State)
                    {
                        case VDEndpointState.Created:
                            // Without Autostart, the start task ends at Created and does not
                            // initialize.
                            if (Autostart)
                            {
                                BeginInitialize();
                            }
                            else
                            {
                                l_stopLoop = true;
                            }
                            break;

                        case VDEndpointState.Initialized:
                            if (Autostart)
                            {
                                Activate();
                            }
                            else
                            {
                                l_stopLoop = true;
                            }
                            break;

                        // Active is the goal. The Config_Error states end the task because starting
                        // cannot get past them.
                        case VDEndpointState.Active:
                        case VDEndpointState.Deinitializing_Because_Of_Error:
                        case VDEndpointState.Config_Error:
                            l_stopLoop = true;
                            break;
                    }
                }
                catch
                {
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.StartingUp",
                ResXEngine.Ids_VDEndpointStartFinishedObj(Name));
            ActiveTask = VDTask.None;
        }

        /// <summary>
        /// This runs in two phases. First it walks down to Created or Config_Error, where
        /// SetConfiguration is allowed. It then applies the new configuration and walks back
        /// towards the state it had before.
        /// </summary>
        protected virtual void Modifying(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Modifying",
                ResXEngine.Ids_VDEndpointModifyStartedObj(Name));
            var l_newSerialization = (VDEndpointSerial) a_obj;
            bool l_setConfiguration = false;
            bool l_stopLoop = false;

            // The prior state is captured once at the start and serves as the target for the
            // second phase. Example: an Active endpoint goes
            // Active→Initialized→Deinitializing→Created, the configuration is set, then it goes
            // back up through Initializing and Initialized to Active.
            VDEndpointState l_priorState = this.State;
            while (!l_stopLoop)
            {
                if (l_setConfiguration)
                {
                    // State partitioning from client perspective: Goal is to reach the original state
                    try
                    {
                        switch (State)
                        {
                            case VDEndpointState.Created:
                                // If the endpoint started out Created, it stays there after
                                // the new configuration is set.
                                if (l_priorState == VDEndpointState.Created)
                                {
                                    l_stopLoop = true;
                                } 
                                else 
                                {
                                    BeginInitialize();
                                }
                                break;

                            case VDEndpointState.Initialized:
                                // If the endpoint started out Initialized, it stops there instead of
                                // activating.
                                if (l_priorState == VDEndpointState.Initialized)
                                {
                                    l_stopLoop = true;
                                }
                                else
                                {
                                    Activate();
                                }
                                break;

                            case VDEndpointState.Active:
                            case VDEndpointState.Deinitializing_Because_Of_Error:
                            case VDEndpointState.Config_Error:
                                l_stopLoop = true; // Konfiguration wurde gesetzt
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // State partitioning from client perspective: Goal is to reach the state where the new configuration could be installed
                    try
                    {
                        switch (State)
                        {
                            case VDEndpointState.Active:
                                Deactivate();
                                break;

                            case VDEndpointState.Initialized:
                            case VDEndpointState.Deinitializing_Because_Of_Error:
                                // Deinitializing_Because_Of_Error is torn down the same way as Initialized,
                                // because both allow Deinitializing.
                                BeginDeinitialize();
                                break;

                            case VDEndpointState.Created:
                            case VDEndpointState.Config_Error:
                                // The flag is set before the call, so even if SetConfiguration
                                // throws the loop moves on to the restore phase and does not retry
                                // setting the configuration.
                                l_setConfiguration = true; // Einstellung der neuen Konfiguration beenden
                                SetConfiguration(l_newSerialization);
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Modifying",
                    ResXEngine.Ids_VDEndpointModifyFinishedObj(Name));
            ActiveTask = VDTask.None;
        }

        /// <summary>
        /// Walks Active→Initialized→Deinitializing until the endpoint is Created or in a
        /// config-error state. It then raises ShutdownTaskDone before clearing the task.
        /// </summary>
        private void Shuttingdown(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Shuttingdown",
                ResXEngine.Ids_VDEndpointStopStartedObj(Name));
            bool l_stopLoop = false;
            while (!l_stopLoop)
            {
                try
                {
                    switch (State)
                    {
                        case VDEndpointState.Active:
                            Deactivate();
                            break;

                        case VDEndpointState.Initialized:
                            BeginDeinitialize();
                            break;

                        // Deinitializing has no case, so the loop keeps polling until the
                        // deinitialization finishes and the state becomes Created.
                        case VDEndpointState.Created:
                        case VDEndpointState.Deinitializing_Because_Of_Error:
                        case VDEndpointState.Config_Error:
                            l_stopLoop = true; // Shutdown des Endpoints beendet
                            break;
                    }
                }
                catch
                {
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Shuttingdown",
                ResXEngine.Ids_VDEndpointStopFinishedObj(Name));
            if (ShutdownTaskDone != null)
            {
                ShutdownTaskDone(Guid);
            }
            ActiveTask = VDTask.None;
        }

        /// <summary>
        /// The same walk as shutdown, but CleanUp runs once the endpoint is down. RemoveTaskDone
        /// fires afterwards.
        /// </summary>
        private void Removing(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Removing",
                ResXEngine.Ids_VDEndpointDeleteStartedObj(Name));
            bool l_stopLoop = false;
            while (!l_stopLoop)
            {
                try
                {
                    switch (State)
                    {
                        case VDEndpointState.Active:
                            Deactivate();
                            break;

                        case VDEndpointState.Initialized:
                            BeginDeinitialize();
                            break;

                        case VDEndpointState.Created:
                        case VDEndpointState.Deinitializing_Because_Of_Error:
                        case VDEndpointState.Config_Error:
                            // If CleanUp throws, l_stopLoop stays false and CleanUp is retried on
                            // the next pass.
                            CleanUp();
                            l_stopLoop = true; // Endpoint erfolgreich gelöscht
                            break;
                    }
                }
                catch
                {
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Removing",
                ResXEngine.Ids_VDEndpointDeleteFinishedObj(Name));
            if (RemoveTaskDone != null)
            {
                RemoveTaskDone(Guid);
            }
            ActiveTask = VDTask.None;
        }

        /// <summary>
        /// Drives the endpoint down to Created and then into Config_Error, because Config_Error
        /// is reachable only from Created.
        /// </summary>
        private void GotoConfigErrorState(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.GotoConfigErrorState",
                ResXEngine.Ids_VDEndpointGotoConfigErrorStateStartedObj(Name));
            bool l_stopLoop = false;
            while (!l_stopLoop)
            {
                try
                {
                    switch (State)
                    {
                        case VDEndpointState.Created:
                            State = VDEndpointState.Config_Error;
                            break;

                        case VDEndpointState.Initialized:
                            BeginDeinitialize();
                            break;

                        case VDEndpointState.Active:
                            Deactivate();
                            break;

                        case VDEndpointState.Deinitializing_Because_Of_Error:
                        case VDEndpointState.Config_Error:
                            // The flags are set after the state change, because entering any state
                            // other than Config_Error clears them. In Deinitializing_Because_Of_Error they
                            // stay set until the next state change.
                            ConfigErrorFlags = VDEndpointConfigErrorFlags.Params;
                            l_stopLoop = true;
                            break;
                    }
                }
                catch
                {
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.GotoConfigErrorState",
                                     ResXEngine.Ids_VDEndpointGotoConfigErrorStateFinishedObj(Name));
            ActiveTask = VDTask.None;
        }

        /// <summary>
        /// The first phase clears any config-error state: Deinitializing_Because_Of_Error is deinitialized,
        /// and Config_Error is reset to Created. The second phase climbs
        /// Created→Initializing→Initialized→Active. Autostart is not consulted here.
        /// </summary>
        private void Activating(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Activating",
                ResXEngine.Ids_VDEndpointActivateStartedObj(Name));

            bool l_activate = false;
            bool l_stop = false;
            while (!l_stop)
            {
                if (l_activate)
                {
                    try
                    {
                        switch (State)
                        {
                            case VDEndpointState.Created:
                                BeginInitialize();
                                break;

                            case VDEndpointState.Initialized:
                                Activate();
                                break;

                            case VDEndpointState.Active:
                            // The config-error states stop the second phase too, so a failed
                            // initialization ends the task instead of looping forever.
                            case VDEndpointState.Deinitializing_Because_Of_Error:
                            case VDEndpointState.Config_Error:
                                l_stop = true;
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        switch (State)
                        {
                            case VDEndpointState.Created:
                            case VDEndpointState.Initialized:
                            case VDEndpointState.Active:
                                l_activate = true;
                                break;

                            case VDEndpointState.Deinitializing_Because_Of_Error:
                                BeginDeinitialize();
                                break;

                            case VDEndpointState.Config_Error:
                                State = VDEndpointState.Created;
                                l_activate = true;
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Activating",
                ResXEngine.Ids_VDEndpointActivateFinishedObj(Name));
            ActiveTask = VDTask.None;
        }

        private void Deactivating(object a_obj)
        {
            // Bearbeitung eines Auftrags durch einen Endpoint

            AuthenticationCallContext.DeleteContext();
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Deactivating",
                ResXEngine.Ids_VDEndpointDeactivateStartedObj(Name));

            // State partitioning from client perspective: If the endpoint has the error state, goal of the deactivation is to reach the state uninitialized
            VDEndpointState l_stateGoaleDeactivation = VDEndpointState.Initialized;
            // The target is decided once, from the state at task start. Without Autostart, or when
            // the endpoint has a configuration error, deactivation continues down to
            // Created. Otherwise it stops at Initialized.
            if (!Autostart || State == VDEndpointState.Deinitializing_Because_Of_Error ) {
                l_stateGoaleDeactivation = VDEndpointState.Created;
            }

            bool l_stop = false;
            while (!l_stop)
            {
                // State partitioning from client perspective: Goal is to reach the state where the endpoint is not active
                try
                {
                    switch (State)
                    {
                        case VDEndpointState.Created:
                            l_stop = true;
                            break;

                        case VDEndpointState.Initialized:
                            if (l_stateGoaleDeactivation == VDEndpointState.Initialized) {
                                l_stop = true;
                            } else {
                                BeginDeinitialize();
                            }
                            break;

                        case VDEndpointState.Active:
                            Deactivate();
                            break;

                        case VDEndpointState.Deinitializing_Because_Of_Error:
                            BeginDeinitialize();
                            break;

                        // Config_Error is already inactive, so it is left as it is.
                        case VDEndpointState.Config_Error:
                            l_stop = true;
                            break;
                    }
                }
                catch
                {
                }
                Thread.Sleep(100);
            }
            Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointBase.Deactivating",
                ResXEngine.Ids_VDEndpointDeactivateFinishedObj(Name));
            ActiveTask = VDTask.None;
        }

        internal void AddSearchStatistic(uint a_duration, uint a_resultCount, uint a_cacheResultCount)
        {
            lock (SyncRoot)
            {
                m_searchStaistic.Add(a_duration, a_resultCount, a_cacheResultCount);
            }
        }

        /// <summary>
        /// Writes name, description, start options and dial settings. Each configuration value
        /// becomes its own ConfigParams element, followed by one element per mapping. Any exception
        /// is logged and yields null.
        /// </summary>
        public virtual XElement CreateConfigXml()
        {
            try
            {
                XElement l_endpointElement = new XElement("Endpoint",
                    new XAttribute("type", GetEndpointType()));
                l_endpointElement.Add(new XElement("Name", this.Name));
                l_endpointElement.Add(new XElement("Description", m_endpointSerial.Description));
                l_endpointElement.Add(new XElement("Autostart", m_endpointSerial.Autostart));
                l_endpointElement.Add(new XElement("SizeLimit", m_endpointSerial.SizeLimit));
                l_endpointElement.Add(new XElement("DialParameter", m_endpointSerial.DialParamGuid.ToString()));
                l_endpointElement.Add(new XElement("PhoneNumberFormat", m_endpointSerial.PhoneNumberFormat));

                NameValueCollection l_configParams = m_endpointSerial.GetConfigValues();
                foreach (string l_paramName in l_configParams.AllKeys)
                {
                    l_endpointElement.Add(new XElement("ConfigParams",
                        new XAttribute("ParamName", l_paramName),
                        new XAttribute("ParamValue", l_configParams[l_paramName])));
                }

                // Mapping may be null, and then no mapping elements are written.
                if (this.Mapping != null)
                {
                    foreach (VDMapping l_mapping in this.Mapping.Values)
                    {
                        l_endpointElement.Add(l_mapping.CreateConfigXml());
                    }
                }

                return l_endpointElement;
            }
            catch (Exception l_e)
            {
                Log.Common.LOG_ERROR("VDEndpointBase.CreateConfigXml", new ATFormatString(
                    "Endpoint: '{0}'\r\nException: {1}",
                    Name, l_e));
                return null;
            }
        }

        public virtual object GetConfigValue(string a_paramName)
        {
            return null;
        }
    }
}
