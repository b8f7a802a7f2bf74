namespace CALBEREL.Atlas.VDir.Adapter
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;

    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Security;
    using CALBEREL.Atlas.Telephony.Config;
    using CALBEREL.Atlas.VDir;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
    using CALBEREL.Atlas.VDir.Mapping;
    using CALBEREL.Atlas.VDir.Security;

    /// <summary>
    /// Abstract Base for AdapterConfigs (= Adapter Configurators)
    /// and contains default implementation for many methods.
    /// </summary>
    public abstract class VDAdapterConfigBase
        : IVDKeepAlive, IVDAdapterConfig, IVDAdapterAdminConfig, Mapping.IVDMappingAdminConfig, IVDStopNotifierEntry
    {
        /// <summary>
        /// Object lock
        /// </summary>
        private readonly object m_syncRoot = new object();

        /// <summary>
        /// Internal state for the property State.
        /// </summary>
        private VDAdapterConfigState m_state = VDAdapterConfigState.Created; // 137's enum starts with Unknown; the guarded setter expects Created first

        /// <summary>
        /// A reference to the VirtualDirectory instance that owns
        /// this adapter.
        /// </summary>
        private IVDVirtualDirectory m_vd;

        /// <summary>
        /// Occurs when the shutdown task of the adapter is done (after Dispose()).
        /// </summary>
        public event OnShutdownTaskDoneEventHandler ShutdownTaskDone;

        /// <summary>
        /// AdapterConfigBase Constructor.
        /// </summary>
        /// <param name="a_vd">A reference to VirtualDirectory instance that will own this Adapter.</param>
        public VDAdapterConfigBase(IVDVirtualDirectory a_vd)
        {
            // The reference is kept for the config's lifetime. VDirGuid, VirtualDirectory,
            // GetDestinationColumns and the VDConfigSchemaAttribute column all read through it, so
            // a null directory only fails when one of them first runs.
            this.m_vd = a_vd;
            // This goes through the guarded setter, which accepts Created only when the field
            // already holds Created or holds DeInitializing. The field's default enum value must
            // therefore meet that rule.
            this.State = VDAdapterConfigState.Created;
        }

        /// <summary>
        /// Proxy API call to fetch the type name of the proxy class that
        /// must be used to access the adapter from client sides:
        /// call the following namespace qualified proxy class name:
        /// "CALBEREL.Atlas.VDir.Adapter.Proxy." + VDAdapterProxyType;
        /// </summary>
        /// <returns>Proxy class name as described.</returns>
        abstract public string GetProxyType();

        /// <summary>
        /// Returns the complete configuration of this adapter.
        /// </summary>
        /// <returns>The VDAdapterSerial structure representing adapter
        /// configuration in serializable format.</returns>
        abstract public VDAdapterSerial GetConfiguration();

        /// <summary>
        /// Returns the unique adapter identifier.
        /// </summary>
        abstract public ATGuid Guid { get; }

        /// <summary>
        /// Returns the adapter type, unique within the VirtualDirectory,
        /// e.g "Ldap" or "OnPremises".
        /// </summary>
        abstract public string AdapterType { get; }

        /// <summary>
        /// Name.
        /// </summary>
        abstract public string Name { get; set; }

        /// <summary>
        /// DisplayName.
        /// </summary>
        abstract public string DisplayName { get; set; }

        /// <summary>
        /// Description.
        /// </summary>
        abstract public string Description { get; set; }

        /// <summary>
        /// Access control list ACL.
        /// </summary>
        abstract public VDAccessControlList Acl { get; set; }

        /// <summary>
        /// Dial Parameter.
        /// </summary>
        abstract public ATGuid DialParamGuid { get; set; }

        /// <summary>
        /// Priority.
        /// </summary>
        abstract public int Priority { get; set; }

        /// <summary>
        /// UseFuzzySearch.
        /// </summary>
        abstract public bool UseFuzzySearch { get; set; }

        /// <summary>
        /// Autostart.
        /// </summary>
        abstract public bool Autostart { get; set; }

        /// <summary>
        /// Cache.
        /// </summary>
        abstract public VDAdapterCache Cache { get; set; }

        /// <summary>
        /// Classification.
        /// </summary>
        abstract public string Classification { get; set; }

        /// <summary>
        /// Gets the list of stored/registered mappings.
        /// </summary>
        /// <returns>Returns the array of registered Mapping Keys.</returns>
        abstract public string[] GetMappingKeys();

        /// <summary>
        /// Gets the Mapping that should be used for mapping based on the specified key at the current moment.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>Currently active mapping for the given key.</returns>
        abstract public VDMapping GetCurrentMapping(string a_mappingKey);

        /// <summary>
        /// Sets the Mapping that should be used for mapping based on the specified key.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <param name="a_mapping">New mapping to be set for the specified key.</param>
        abstract public void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping);

        /// <summary>
        /// Verifies a Mapping.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <param name="a_mapping">Mapping to verify.</param>
        /// <exception cref="InvalidMappingException" />
        abstract public void VerifyMapping(string a_mappingKey, VDMapping a_mapping);

        /// <summary>
        /// Gets the very default Mapping for the specified key.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>Returns the default mapping structure for the requested key.</returns>
        abstract public VDMapping GetDefaultMapping(string a_mappingKey);

        /// <summary>
        /// Gets all source columns for the currently existing connections for specified sid.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <param name="a_sid">Connection SID.</param>
        /// <returns>Returns a list of source columns as IVDColumn Interface</returns>
        abstract public IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid);

        /// <summary>
        /// Initializes the source data connection.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>True if data connection could be initialized, otherwise false.</returns>
        abstract public bool InitializeSourceDataConnection(string a_mappingKey);

        /// <summary>
        /// Gets the source data for the current connection and iterates to the next.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key to which the record should correspond.</param>
        /// <param name="a_sid">Connection SID.</param>
        abstract public VDRecord GetNextSourceData(string a_mappingKey, string a_sid);

        /// <summary>
        /// Set a configuration value of for a certain config property to the
        /// given value.
        /// </summary>
        /// <param name="a_paramName">Name of the configuration property.</param>
        /// <param name="a_paramValue">New value for the configuration property.</param>
        /// <exception cref="VDConfigParamNotExistException">Thrown, if a config parameter (or/and value) with the given name doesn't exist. </exception>
        abstract public void SetConfigValue(string a_paramName, string a_paramValue);

        /// <summary>
        /// Modify the adapter. The changes must take effect on the worker (serverside)
        /// object. The method starts the process asynchronously.
        /// </summary>
        public virtual void ModifyAdapter()
        {
            // Looks up the running worker by this config's Guid and hands it the complete serial
            // configuration from GetConfiguration, not just the changed settings.
            VDAdapterBase adapter = this.VirtualDirectory.GetAdapter(this.Guid);
            adapter.BeginModify(this.GetConfiguration());
        }

        /// <summary>
        /// The current state of the adapter.
        /// </summary>
        public virtual VDAdapterConfigState State
        {
            get
            {
                // Reads take the same lock as writes, so a read waits for any transition that is
                // in progress.
                lock (this.SyncRoot)
                {
                    return this.m_state;
                }
            }

            protected set
            {
                lock (this.SyncRoot)
                {
                    try
                    {
                        // Allowed transitions: Created from DeInitializing; Initializing from
                        // Created or ErrorState; Initialized from Initializing; DeInitializing and
                        // DeInitialized from Initialized; ErrorState from Initializing or
                        // DeInitialized. Setting Created, Initialized or ErrorState to itself is a
                        // silent no-op. Every other listed move throws.
                        switch (value)
                        {
                            case VDAdapterConfigState.Created:
                                {
                                    // Repeating Created returns before the log is written, so a
                                    // repeated reset logs nothing.
                                    if (VDAdapterConfigState.Created == this.m_state)
                                    {
                                        return;
                                    }

                                    if (VDAdapterConfigState.DeInitializing != this.m_state)
                                    {
                                        throw new InvalidOperationException();
                                    }

                                    break;
                                }

                            case VDAdapterConfigState.Initializing:
                                {
                                    // Initializing is never a no-op, so calling BeginInitialize
                                    // twice in a row throws.
                                    if (VDAdapterConfigState.Created != this.m_state
                                        && VDAdapterConfigState.ErrorState != this.m_state)
                                    {
                                        throw new InvalidOperationException();
                                    }

                                    break;
                                }

                            case VDAdapterConfigState.Initialized:
                                {
                                    if (VDAdapterConfigState.Initialized == this.m_state)
                                    {
                                        return;
                                    }

                                    if (VDAdapterConfigState.Initializing != this.m_state)
                                    {
                                        throw new InvalidOperationException();
                                    }

                                    break;
                                }

                            case VDAdapterConfigState.DeInitializing:
                                {
                                    // DeInitializing from DeInitializing also throws. This is why
                                    // Shutdown calls BeginDeinitialize only while the state is
                                    // Initialized.
                                    if (VDAdapterConfigState.Initialized != this.m_state)
                                    {
                                        throw new InvalidOperationException();
                                    }

                                    break;
                                }

                            case VDAdapterConfigState.DeInitialized:
                                {
                                    if (VDAdapterConfigState.Initialized != this.m_state)
                                    {
                                        throw new InvalidOperationException();
                                    }

                                    break;
                                }

                            case VDAdapterConfigState.ErrorState:
                                {
                                    if (VDAdapterConfigState.ErrorState == this.m_state)
                                    {
                                        return;
                                    }

                                    // Setting ErrorState while Initialized or DeInitializing
                                    // throws; it can be entered only from Initializing or
                                    // DeInitialized.
                                    if (VDAdapterConfigState.Initializing != this.m_state
                                        && VDAdapterConfigState.DeInitialized != this.m_state)
                                    {
                                        throw new InvalidOperationException();
                                    }

                                    break;
                                }
                        }

                        // The field changes only after the switch passes, so a rejected transition
                        // leaves the state as it was.
                        VDAdapterConfigState oldState = this.m_state;
                        this.m_state = value;
                        Log.Common.LOG_DEBUGHIGH(
                            "CALBEREL.Atlas.VDir.Adapter.VDAdapterConfigBase.State",
                            ResXEngine.Ids_VDValidStateChangeLog(
                            "AdapterConfig",
                            this.Name,
                            Enum.GetName(typeof(VDAdapterConfigState), oldState),
                            Enum.GetName(typeof(VDAdapterConfigState), this.m_state)));
                        return;
                    }
                    catch (InvalidOperationException)
                    {
                        // m_state still holds the old value here, so the log shows both the
                        // current state and the rejected target.
                        Log.Common.LOG_ERROR(
                            "CALBEREL.Atlas.VDir.Adapter.VDAdapterConfigBase.State",
                            ResXEngine.Ids_VDInvalidStateChangeExceptionObj(
                            "AdapterConfig",
                            this.Name,
                            Enum.GetName(typeof(VDAdapterConfigState), this.m_state),
                            Enum.GetName(typeof(VDAdapterConfigState), value)));
                        // A new exception with a localized message replaces the bare one thrown
                        // above, and callers see this message. The lock is released as the
                        // exception leaves the lock block.
                        throw new InvalidOperationException(
                            ResXEngine.Ids_VDInvalidStateChangeException(
                            "AdapterConfig",
                            this.Name,
                            Enum.GetName(typeof(VDAdapterConfigState), this.m_state),
                            Enum.GetName(typeof(VDAdapterConfigState), value)));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the Adapter.
        /// </summary>
        /// <param name="a_vdGuid">VirtualDirecoty Guid.</param>
        /// <param name="a_adapterGuid">Adapter Guid.</param>
        public void Init(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
        }

        /// <summary>
        /// Guid property.
        /// </summary>
        /// <value>Unique id of object.</value>
        public ATGuid VDirGuid
        {
            get
            {
                return this.m_vd.Guid;
            }
        }

        /// <summary>
        /// Disposes the adapter.
        /// Shutting down of the adapter is to be done in an asynchronous task, the caller/initiator
        /// of dispose should therefore subscribe to the ShutdownTaskDone event to receive notification
        /// when the task has been completed.
        /// </summary>
        public virtual void Dispose()
        {
            // A config still in Created never queues the shutdown task, so ShutdownTaskDone is not
            // raised for it. Subscribers should check State rather than wait on the event in that
            // case.
            if (VDAdapterConfigState.Created == this.State)
            {
                return;
            }

            // Dispose returns at once. The shutdown runs on a thread-pool thread, and its end is
            // reported only through ShutdownTaskDone.
            ThreadPool.QueueUserWorkItem(this.Shuttingdown);
        }

        /// <summary>
        /// Database application of the adapter; empty by default.
        /// </summary>
        public virtual string DbApplicaton
        {
            get
            {
                // The base setter discards the value, so this stays empty unless a derived class
                // overrides both accessors.
                return string.Empty;
            }

            set
            {
            }
        }

        /// <summary>
        /// Stop Shuttingdown.
        /// </summary>
        /// <param name="a_obj">
        /// Optional object, currently not to be used.
        /// </param>
        private void Shuttingdown(object a_obj)
        {
            // This runs on a pool thread, not the caller's thread, and clears the authentication
            // call context there before any shutdown step.
            AuthenticationCallContext.DeleteContext();

            Log.Common.LOG_DEBUGHIGH(
                "CALBEREL.Atlas.VDir.Adapter.VDAdapterConfigBase.Shuttingdown",
                ResXEngine.Ids_VDAdapterConfigStopStartedObj(this.Name));

            // Polls Shutdown at most 51 times with a 100 ms sleep after each call. The task
            // therefore gives up after about 5.1 seconds even if no final state is reached.
            int count = 0;
            bool done = false;
            while (!done)
            {
                done = this.Shutdown();
                // The sleep also follows the call that returned true, so even an immediate success
                // takes at least 100 ms.
                Thread.Sleep(100);
                count++;
                if (count > 50)
                {
                    break;
                }
            }

            Log.Common.LOG_DEBUGHIGH(
                "CALBEREL.Atlas.VDir.Adapter.VDAdapterConfigBase.Shuttingdown",
                ResXEngine.Ids_VDAdapterConfigStopFinishedObj(this.Name));

            // Raised whether the loop ended by success or by the iteration limit; the handler gets
            // no indication of which.
            if (this.ShutdownTaskDone != null)
            {
                this.ShutdownTaskDone(this.Guid);
            }
        }

        /// <summary>
        /// Shutdown adapter method.
        /// </summary>
        /// <returns> A bool indicating to the caller whether the internal state has been reached.
        /// This is independent of how the shutdown is performed synchronous or asynchronous it is up to
        /// implementer of the adapter.</returns>
        protected bool Shutdown()
        {
            bool retVal = false;
            try
            {
                // Only Initialized starts deinitialization. Initializing, DeInitializing and
                // DeInitialized return false, so polling continues until the state reaches Created
                // or ErrorState or the limit runs out.
                switch (State)
                {
                    case VDAdapterConfigState.Initialized:
                        this.BeginDeinitialize();
                        break;
                    case VDAdapterConfigState.Created:
                    // ErrorState counts as shut down, so a failed config still ends the polling.
                    case VDAdapterConfigState.ErrorState:
                        retVal = true;
                        break;
                }
            }
            catch
            {
            }

            // Any exception from State or BeginDeinitialize is swallowed and reported as false, so
            // the poll retries instead of ending the task.
            return retVal;
        }

        /// <summary>
        /// Checks if the adapter can create new source columns.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>True if adapter supports creation of new columns, false otherwie.</returns>
        public virtual bool CanCreateNewSourceColumns(string a_mappingKey)
        {
            return false;
        }

        /// <summary>
        /// Creates a new source column.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <param name="a_displayName">Display name of the column.</param>
        /// <param name="a_id">Name of the new column in source format.</param>
        /// <returns>The newly created column.</returns>
        /// <exception cref="NotImplementedException" />
        public virtual IVDColumn CreateNewSourceColumn(string a_mappingKey, string a_displayName, string a_id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This function retrieves the list of destination columns (the schema of the virtual
        /// Directory).
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <param name="a_sid">Connection SID.</param>
        /// <returns>Destination Colums as schema attributes.</returns>
        public virtual IVDColumn[] GetDestinationColumns(string a_mappingKey, string a_sid)
        {
            // Ignores the key and SID. Every mapping key gets the full virtual directory schema as
            // its destination columns.
            return this.m_vd.Schema.GetAttributesAsColumns();
        }

        /// <summary>
        /// Checks if the adapter can create new destination columns.
        /// By default schema attributes are destination columns.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>True if adapter supports creation of new columns, false otherwie.</returns>
        public bool CanCreateNewDestinationColumns(string a_mappingKey)
        {
            // Not virtual, so a derived config cannot change this answer by overriding it.
            return false;
        }

        /// <summary>
        /// Creates a new destination column.
        /// By default schema attributes are destination columns, that can't create new.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <param name="a_displayName">Display name of the column.</param>
        /// <param name="a_id">Name of the new column in source format.</param>
        /// <returns>Destination Colums as IVDColumn list.</returns>
        /// <exception cref="NotImplementedException" />
        public IVDColumn CreateNewDestinationColumn(string a_mappingKey, string a_displayName, string a_id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///This function retrieves whether binding multiple sources to a destination attribute is allowed or not.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>True if multiple sources are allowed false otherwise.</returns>
        public bool AllowMultiSourceBindings(string a_mappingKey)
        {
            // Not virtual, so several sources per destination are allowed for every mapping key.
            return true;
        }

        /// <summary>
        /// Returns a transferer for each mapping key.
        /// Each adapter only supports to create a special transferer.
        /// The transferer need the map method to implement the mapping.
        /// </summary>
        /// <param name="a_mappingKey">Mapping key.</param>
        /// <returns>a transferer for this mapping key.</returns>
        public virtual VDTransferer GetSourceDataTransferer(string a_mappingKey)
        {
            // A new transferer is built on each call, so no state carries over between calls.
            return new VDAdminUIMappingTransferer(
                new VDDefaultTransferStrategyFactory());
        }

        /// <summary>
        /// Indicates the adapter was stopped peremptorily abnormally.
        /// </summary>
        public virtual void OnVDirStopping()
        {
        }

        /// <summary>
        /// Renews time to live.
        /// </summary>
        public void RenewTimeToLive()
        {
            // nothing to do here
        }

        /// <summary>
        /// Gets a reference to the virtual directory.
        /// </summary>
        public IVDVirtualDirectory VirtualDirectory
        {
            get
            {
                return this.m_vd;
            }
        }

        /// <summary>
        /// The object state lock.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // This is the same object that guards State. Code that locks SyncRoot from outside
                // blocks every state read and transition while it holds the lock.
                return this.m_syncRoot;
            }
        }

        /// <summary>
        /// Initializes the VD. - Switches the state to Initializing
        /// </summary>
        public virtual void BeginInitialize()
        {
            // Throws unless the state is Created or ErrorState. Initializing is the only
            // transition out of ErrorState.
            this.State = VDAdapterConfigState.Initializing;
        }

        /// <summary>
        /// Deinitialize the adapter.
        /// </summary>
        public virtual void BeginDeinitialize()
        {
            // Throws unless the state is Initialized.
            this.State = VDAdapterConfigState.DeInitializing;
        }

        /// <summary>
        /// Interpret XML configuration.
        /// </summary>
        /// <param name="a_configXml">given xml configuration.</param>
        public virtual void SetConfiguration(XElement a_configXml)
        {
            // Missing elements leave the matching property unchanged, so this applies a partial
            // configuration on top of the current one. If a failure occurs after some setters ran,
            // those values stay applied, and the exception is logged with the whole XML and
            // rethrown.
            try
            {
                XElement tmpElement;

                // Element names are matched case-sensitively, for example "Displayname" here, not
                // "DisplayName".
                tmpElement = a_configXml.Element("Name");
                if (tmpElement != null)
                {
                    this.Name = tmpElement.Value;
                }

                tmpElement = a_configXml.Element("Displayname");
                if (tmpElement != null)
                {
                    this.DisplayName = tmpElement.Value;
                }

                tmpElement = a_configXml.Element("Description");
                if (tmpElement != null)
                {
                    this.Description = tmpElement.Value;
                }

                tmpElement = a_configXml.Element("Autostart");
                if (tmpElement != null)
                {
                    // Convert.ToBoolean accepts only "True" or "False", in any case and with
                    // surrounding whitespace. Text such as "1" or "yes" throws FormatException and
                    // aborts the rest of the load.
                    this.Autostart = Convert.ToBoolean(tmpElement.Value);
                }

                tmpElement = a_configXml.Element("DialParameter");
                // In a client process the dial parameter is skipped entirely, so the property
                // keeps its previous value there.
                if (tmpElement != null && !(Atlas.ExternalProcess.ATProcessInfo.IsClientProcess))
                {
                    try
                    {
                        ATGuid dpGuid = new ATGuid(tmpElement.Value);
                        // An empty guid is taken without lookup. A non-empty one is stored only if
                        // the dial parameter query finds it; otherwise the property silently keeps
                        // its previous value.
                        if (dpGuid.IsEmptyGuid)
                        {
                            this.DialParamGuid = dpGuid;
                        }
                        else
                        {
                            // vdir is not supposed to access telephony config over LDAP
                            IATTConfigManager configManager = new ATTConfigManager(true);
                            ArrayList dialParams = configManager.DialParamManager.Query(
                                ATTDialParamQueryParam.Guid,
                                dpGuid.ToString());
                            if (dialParams != null && dialParams.Count > 0)
                            {
                                this.DialParamGuid = dpGuid;
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        // Dial parameter errors are logged and swallowed so they do not abort the
                        // rest of the configuration.
                        Log.Common.LOG_ERROR(
                            "CALBEREL.Atlas.VDir.Adapter.VDAdapterConfigBase.SetConfiguration",
                            new ATFormatString("Exception: {0}\r\nConfiguration: {1}", e1.ToString(), a_configXml.ToString()));
                    }
                }

                tmpElement = a_configXml.Element("Cache");
                if (tmpElement != null)
                {
                    // If Enabled or Timeout is missing from a Cache element, that part becomes
                    // false or 0. The whole Cache object is replaced, never merged with the old
                    // one.
                    bool enabled = false;
                    int timeOut = 0;

                    XElement tmpElement2 = tmpElement.Element("Enabled");
                    if (tmpElement2 != null)
                    {
                        enabled = Convert.ToBoolean(tmpElement2.Value);
                    }

                    tmpElement2 = tmpElement.Element("Timeout");
                    if (tmpElement2 != null)
                    {
                        // Convert.ToInt32 throws on non-numeric text or values outside the Int32
                        // range, which aborts the load; the same applies to AdapterPriority.
                        timeOut = Convert.ToInt32(tmpElement2.Value);
                    }

                    this.Cache = new VDAdapterCache(enabled, timeOut);
                }

                tmpElement = a_configXml.Element("AdapterClassification");
                if (tmpElement != null)
                {
                    this.Classification = tmpElement.Value;
                }

                tmpElement = a_configXml.Element("AdapterPriority");
                if (tmpElement != null)
                {
                    this.Priority = Convert.ToInt32(tmpElement.Value);
                }

                tmpElement = a_configXml.Element("AdapterUseFuzzySearch");
                if (tmpElement != null)
                {
                    this.UseFuzzySearch = Convert.ToBoolean(tmpElement.Value);
                }

                // Each ConfigParams element carries one name/value pair as attributes. A pair with
                // either part missing or empty is skipped, and an exception from SetConfigValue
                // for an unknown name aborts the load.
                foreach (XElement element in a_configXml.Elements("ConfigParams"))
                {
                    string paramName = string.Empty;
                    string paramValue = string.Empty;

                    XAttribute tmpAttr;

                    tmpAttr = element.Attribute("ParamName");
                    if (tmpAttr != null)
                    {
                        paramName = tmpAttr.Value;
                    }

                    tmpAttr = element.Attribute("ParamValue");
                    if (tmpAttr != null)
                    {
                        paramValue = tmpAttr.Value;
                    }

                    if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(paramValue))
                    {
                        this.SetConfigValue(paramName, paramValue);
                    }
                }

                // Only the first Mapping element is read. The mapping is stored under the key
                // given by its own name attribute.
                tmpElement = a_configXml.Element("Mapping");
                if (tmpElement != null)
                {
                    VDMapping newMapping = this.CreateMappingFromXml(tmpElement);
                    this.SetCurrentMapping(
                        newMapping.Name,
                        newMapping);
                }
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR(
                    "CALBEREL.Atlas.VDir.Adapter.VDAdapterConfigBase.SetConfiguration",
                    new ATFormatString("Exception: {0}\r\nConfiguration: {1}", e.ToString(), a_configXml.ToString()));
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// create a mapping from a xml node.
        /// </summary>
        /// <param name="a_configXml">given xml configuration.</param>
        /// <returns>new mapping from given xml configuration.</returns>
        private VDMapping CreateMappingFromXml(XElement a_configXml)
        {
            VDMapping newMapping = new VDMapping();

            // Attribute names are case-sensitive: "name" is lower case while "Version" is
            // capitalized.
            XAttribute tmpAttr = a_configXml.Attribute("name");

            if (tmpAttr != null)
            {
                newMapping.Name = tmpAttr.Value;
            }

            // A missing or non-integer Version falls back to 1 instead of failing; for example,
            // Version="v2" gives 1.
            int version = 1;
            tmpAttr = a_configXml.Attribute("Version");
            int tmpVersion;
            if (tmpAttr != null && int.TryParse(tmpAttr.Value, out tmpVersion))
            {
                version = tmpVersion;
            }

            newMapping.Version = version;

            // Descendants matches MappingEntry elements at any depth, not only direct children.
            foreach (XElement element in a_configXml.Descendants("MappingEntry"))
            {
                VDMappingEntry mappingEntry = this.CreateMappingEntryFromXml(element);

                if (mappingEntry != null)
                {
                    newMapping.AddMappingEntry(mappingEntry);
                }
            }

            return newMapping;
        }

        /// <summary>
        /// Create a mapping entry from a xml node.
        /// </summary>
        /// <param name="a_configXml">given xml configuration.</param>
        /// <returns>new mapping entry from given xml configuration.</returns>
        private VDMappingEntry CreateMappingEntryFromXml(XElement a_configXml)
        {
            VDMappingEntry mappingEntry = new VDMappingEntry();
            // Destination stays null if the Destination or Column element or its type attribute is
            // missing, or if CreateVDColumnFromXml does not know the type.
            IVDColumn destination = null;
            List<IVDColumn> source;

            XElement tmpElement = a_configXml.Element("Destination");
            if (tmpElement != null)
            {
                XElement tmpElement2 = tmpElement.Element("Column");
                if (tmpElement2 != null)
                {
                    XAttribute tmpAttr = tmpElement2.Attribute("type");
                    if (tmpAttr != null)
                    {
                        destination = this.CreateVDColumnFromXml(tmpAttr.Value, tmpElement2);
                    }
                }
            }

            mappingEntry.Destination = destination;

            source = new List<IVDColumn>();
            // Source columns keep document order, and Descendants also finds Source elements
            // nested below direct children. An entry without sources gets an empty array, not
            // null.
            foreach (XElement element in a_configXml.Descendants("Source"))
            {
                XElement tmpElement2 = element.Element("Column");
                if (tmpElement2 != null)
                {
                    XAttribute tmpAttr = tmpElement2.Attribute("type");
                    if (tmpAttr != null)
                    {
                        IVDColumn sourceColumn = this.CreateVDColumnFromXml(tmpAttr.Value, tmpElement2);
                        source.Add(sourceColumn);
                    }
                }
            }

            mappingEntry.Source = source.ToArray();

            tmpElement = a_configXml.Element("TransferStrategySettings");
            if (tmpElement != null)
            {
                // For an unknown strategy type, CreateTSSFromXml returns null and that null is
                // assigned. A missing element or type attribute leaves the entry's default
                // untouched.
                XAttribute tmpAttr = tmpElement.Attribute("type");
                if (tmpAttr != null)
                {
                    IVDTransferStrategySettings strategy = this.CreateTSSFromXml(tmpAttr.Value, tmpElement);
                    mappingEntry.TransferStrategySettings = strategy;
                }
            }

            tmpElement = a_configXml.Element("Flags");
            if (tmpElement != null)
            {
                // Enum.Parse accepts a single name, comma-separated names such as "A, B" for
                // combined flags, or a number. It is case-sensitive, and an unknown name throws
                // and aborts the whole SetConfiguration.
                mappingEntry.Flags = (VDMappingEntryFlags)Enum.Parse(
                    typeof(VDMappingEntryFlags),
                    tmpElement.Value);
            }

            return mappingEntry;
        }

        /// <summary>
        /// Creates the transfer strategy from XML.
        /// </summary>
        /// <param name="a_strategyType">Type of the strategy to create.</param>
        /// <param name="a_columnConfig">XElement with additional strategy configureation.</param>
        /// <returns>Returns a fully configured strategy.</returns>
        public virtual IVDTransferStrategySettings CreateTSSFromXml(
            string a_strategyType,
            XElement a_columnConfig)
        {
            // Keys are the strategy type names as written in the XML and are matched
            // case-sensitively. An override can add types and fall back to this method for the
            // rest; unknown types give null.
            switch (a_strategyType)
            {
                case "VDAppendTransferStrategy":
                    return VDAppendTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDCopyTransferStrategy":
                    return VDCopyTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDDocRefTransferStrategy":
                    return VDDocRefTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDNoOperationTransferStrategy":
                    return VDNoOperationTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDEditTransferStrategy":
                    return VDEditTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDScriptTransferStrategy":
                    return VDScriptTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDImageTransferStrategy":
                    return VDImageTransferStrategySettings.CreateFromXml(a_columnConfig);

                case "VDDenormalizeTransferStrategy":
                    return VDDenormalizeTransferStrategySettings.CreateFromXml(a_columnConfig);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates the VD column from XML.
        /// </summary>
        /// <param name="a_columnType">The type of the column to create.</param>
        /// <param name="a_columnConfig">Xml element respesenting a column.</param>
        /// <returns>Returns a VDColumn instance of the specified type.</returns>
        protected virtual IVDColumn CreateVDColumnFromXml(string a_columnType, XElement a_columnConfig)
        {
            // Returns null for an unknown type. The types after VDConstColumn ignore their XML and
            // are built without arguments.
            switch (a_columnType)
            {
                case "RfcAttributeDescription":
                    return RfcAttributeDescription.CreateFromXml(a_columnConfig);

                case "VDColumn":
                    return VDColumn.CreateFromXml(a_columnConfig);

                case "VDConfigSchemaAttribute":
                    // Resolves against the owning directory's schema, so this needs a non-null
                    // directory.
                    return VDConfigSchemaAttribute.CreateFromXml(a_columnConfig, this.m_vd.Schema);

                case "VDConstColumn":
                    return VDConstColumn.CreateFromXml(a_columnConfig);

                case "VDConstColumnAdapter":
                    return new VDConstColumnAdapter();

                case "VDConstColumnAdapterDisplayName":
                    return new VDConstColumnAdapterDisplayName();

                case "VDConstColumnAdapterId":
                    return new VDConstColumnAdapterId();

                case "VDConstColumnAdapterType":
                    return new VDConstColumnAdapterType();

                case "VDConstColumnDataSource":
                    return new VDConstColumnDataSource();

                case "VDConstColumnDbApplication":
                    return new VDConstColumnDbApplication();

                case "VDConstColumnDbAppVersion":
                    return new VDConstColumnDbAppVersion();

                case "VDConstColumnDbDataBase":
                    return new VDConstColumnDbDataBase();

                case "VDConstColumnDbEntityType":
                    return new VDConstColumnDbEntityType();

                case "VDConstColumnDbInstance":
                    return new VDConstColumnDbInstance();

                case "VDConstColumnDbNativeId":
                    return new VDConstColumnDbNativeId();

                case "VDConstColumnDbParentId":
                    return new VDConstColumnDbParentId();

                case "VDConstColumnDbServer":
                    return new VDConstColumnDbServer();

                case "VDConstColumnDistinguishedName":
                    return new VDConstColumnDistinguishedName();

                case "VDConstColumnDN":
                    return new VDConstColumnDN();

                case "VDConstColumnDocRef":
                    return new VDConstColumnDocRef();

                case "VDConstColumnEditInfo":
                    return new VDConstColumnEditInfo();

                case "VDConstColumnJpgPhoto":
                    return new VDConstColumnJpgPhoto();

                case "VDConstColumnJpgPhotoSource":
                    return new VDConstColumnJpgPhotoSource();

                case "VDConstColumnObjectClass":
                    return new VDConstColumnObjectClass();

                case "VDConstColumnRecordInfo":
                    return new VDConstColumnRecordInfo();

                case "VDConstColumnVDir":
                    return new VDConstColumnVDir();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a hash code string of the configuration for this object.
        /// </summary>
        /// <returns>Hash code string of the configuration.</returns>
        protected virtual string GetConfigHashString()
        {
            return VDConfigHashCodeHelper.GetConfigHashString(this.GetConfiguration());
        }

        /// <summary>
        /// Returns a hash of the configuration for this object.
        /// </summary>
        /// <returns>Hash of the configuration.</returns>
        public virtual int GetConfigHashCode()
        {
            // string.GetHashCode can differ between runtime versions and between 32- and 64-bit
            // processes, so the result suits only in-process comparison. Different configurations
            // can also share a hash.
            return this.GetConfigHashString().GetHashCode();
        }
    }
}
