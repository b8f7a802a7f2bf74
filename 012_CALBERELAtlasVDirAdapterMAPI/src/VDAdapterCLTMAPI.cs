/*
 * Adapts a virtual directory to a MAPI client source. SetConfiguration deserializes the adapter
 * settings, checks that an Outlook executable is registered, resolves default folders and builds
 * the index strategy. BeginInitialize then starts a threadpool controller from a clone of that
 * configuration, and EnqueueQuery hands query workers to it. m_lock guards the threadpool
 * reference and the rebuild flag, and the health field set during configuration decides what
 * CheckOperability reports. Index scans run when the strategy raises OnSchedule; reapplying
 * configuration to an existing strategy flags a rescan for the next activation.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.OS;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.VDir.Adapter;

using CALBEREL.Atlas.VDir.Adapter.MAPI.Mailbox;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	public class VDAdapterCLTMAPI : CLTMAPIAdapterBase, IVDAdapterAdminCLTMAPI, IVDClientProcessAdapter, IVDClientProcessAdapterSupport
	{
		#region Members

		/// <summary>
		/// Used only as the first argument of the deinitialization log message; other log calls use
		/// the configuration name.
		/// </summary>
		const string LogDisplayName = "ClientAdapterMAPI";

		/// <summary>
		/// EnqueueQuery calls Add while holding it, while GetSearchWorker copies the pool reference
		/// under it and checks IsActive outside it.
		/// </summary>
		readonly object m_lock = new object();
		/// <summary>
		/// Deserialized settings; most getters below read it without a null check, so they throw
		/// NullReferenceException until SetConfiguration has assigned it.
		/// </summary>
		CLTMAPIConfigurationSerial m_configuration;
		/// <summary>
		/// Working configuration derived from m_configuration; invalidateConfig replaces or clears
		/// it when SetConfiguration throws, and each new threadpool gets a clone of it.
		/// </summary>
		CLTMAPIConfig m_config;

		/// <summary>
		/// Assigned only when the profile's default folder lookup returns a result.
		/// </summary>
		CLTMAPIDefaultFolders m_defaultFolders;
		CLTMAPIThreadpoolController m_threadpool;

		/// <summary>
		/// Created once in initIndex; later configurations reuse it and set the rebuild flag
		/// instead.
		/// </summary>
		private VDIndexStrategyCS m_indexStrategy; 
		private bool m_indexRebuildNeeded;
		/// <summary>
		/// Reset to Ok at the start of each SetConfiguration and returned as is by CheckOperability
		/// when not Ok.
		/// </summary>
		private VDHealthState m_operabilityKind;


		#endregion
		#region C-, D-Tor

		public VDAdapterCLTMAPI(IVDVirtualDirectory a_vd)
			: base(a_vd)
		{
			// m_indexStrategy and m_defaultFolders are not touched here and stay null until
			// configuration.
			init();
		}

		private void init()
		{
			m_configuration = null;
			m_threadpool = null;
			m_config = null;
			m_indexRebuildNeeded = false;
			m_operabilityKind = VDHealthState.Ok;
		}

		#endregion
		#region IVDSearchClient implementation

		/// <summary>
		/// Only workers that implement IMAPIQuery are queued; a null worker is ignored and one of
		/// another type is cancelled.
		/// </summary>
		public override void EnqueueQuery(IVDSearchWorker a_worker, MAPIQueryPriority a_priority)
		{
			int rc = -1;
			IMAPIQuery worker = null;

			if (null == a_worker) return;

			worker = a_worker as IMAPIQuery;
			if (null == worker) { a_worker.CancelOperation(); return; }

			lock (m_lock) { 
				if (null != m_threadpool) rc = m_threadpool.Add(worker); 
			}

			// rc stays -1 when no pool exists, so both a missing pool and any nonzero result from
			// Add lead to Cleanup of the worker.
			if (0 != rc) worker.Cleanup();
		}

		public override void EnqueueQuery(IVDSearchWorker a_worker) 
		{
			EnqueueQuery(a_worker, MAPIQueryPriority.Normal);
		}

		#endregion
		#region IVDAdapterAdmin implementation

		public string FolderName
		{
			get { 
				// A null config and an empty folder name both give string.Empty.
				if (null == m_config || string.IsNullOrEmpty(m_config.FolderName)) { return string.Empty; }
				return m_config.FolderName; 
			}
		}

		public override string CreateNewData
		{
			get { 
				// Folder id comes first, then the store id, joined by a pipe: FolderId F1 and
				// StoreId S1 give F1|S1. If either is empty, or there is no config, the result is
				// empty.
				if (null != m_config && !string.IsNullOrEmpty(m_config.StoreId) && !string.IsNullOrEmpty(m_config.FolderId))
				{ return m_config.FolderId + "|" + m_config.StoreId; }
				return string.Empty; 
			}
		}

		public override void SetConfiguration(VDAdapterSerial a_configuration)
		{
			int rc = 0;
			try
			{
				m_operabilityKind = VDHealthState.Ok;
				// The base class receives the serial first; it is then deserialized into the
				// MAPI-specific serial and wrapped in a working config.
				base.SetConfiguration(a_configuration);
				m_configuration = VDAdapterConfiguration<CLTMAPIConfigurationSerial>.Deserialize( a_configuration);
				m_config = new CLTMAPIConfig(m_configuration);

				// When Outlook is missing, health becomes ErrorOutlookMissing and the method returns before
				// initConfig and initIndex, so m_indexStrategy may stay null for a first-time
				// configuration.
				rc = checkForOutlook(m_config.Name);
				if (0 != rc)
				{
					m_operabilityKind = VDHealthState.ErrorOutlookMissing;
					return;
				}

				// initConfig throws when default folder resolution fails, and that exception is
				// handled by the catch below.
				initConfig();
			}
			catch (Exception x)
			{
				string err= x.Message;
				// Any exception leaves a replaced or cleared config, and execution continues to
				// the validity check below instead of propagating.
				invalidateConfig();
			}

			if (!m_config.IsValid())
			{
				string error = m_config.GetErrorDescription();
				string name = m_config.Name ?? "";
				this.State = VDAdapterState.ConfigurationError;
				string msg = string.Format("Configuration {0} is invalid - {1} - unable to continue", name, error);
				Log.CLTMAPI.LOG_ERROR("VDAdapterCLTMAPI.SetConfiguration", ResX.Log_GenericErrorObj(msg));

				if (!string.IsNullOrEmpty(error))
				{
					// This exact text selects the mapping flag. Any other non-empty description
					// sets the general flag, and an empty one leaves the flags unchanged.
					if (error == "field mapping is invalid")
					{
						this.ConfigErrorFlags = VDAdapterConfigErrorFlags.InvalidMappingConfig;
					}
					else
					{
						this.ConfigErrorFlags = VDAdapterConfigErrorFlags.InvalidConfiguration;
					}
				}

				// An invalid configuration leaves health at ErrorConfig, so CheckOperability
				// reports it without probing for Outlook again.
				m_operabilityKind = VDHealthState.ErrorConfig;
				return;
			}

			// Only a valid config gets here; it receives a back reference to the adapter before
			// the index strategy is created or reconfigured.
			m_config.Adapter = this;
			initIndex();
		}

		public override string GetProxyType()
		{
			return "CLTMAPI";
		}

		#endregion
		#region IVDAdapterBase implementation

		#region getter properties

		public override ATGuid Guid
		{
			get { return m_configuration.Guid; }
		}

		public override string GetAdapterType()
		{
			return ("CLTMAPI");
		}

		public override string Name
		{
			get { return m_configuration.Name; }
		}

		public override string DisplayName
		{
			get { return m_configuration.DisplayName; }
		}

		public override VDAccessControlList Acl
		{
			get { return m_configuration.Acl; }
		}

		public override ATGuid DialParamGuid
		{
			get { return m_configuration.DialParamGuid; }
		}

		public override bool Autostart
		{
			get { return m_configuration.Autostart; }
		}

		public override VDAdapterCache Cache
		{
			get { return m_configuration.Cache; }
		}

		public override string Classification
		{
			get { return m_configuration.Classification; }
		}

		public override int Priority
		{
			get { return m_configuration.Priority; }
		}

		public override bool UseFuzzySearch
		{
			get { return m_configuration.UseFuzzySearch; }
		}

		public override int IconIndex
		{
			get { return 1; }
		}

		/// <summary>
		/// get IVDSearchWork that will cancel the index operation and stop the index timer
		/// </summary>
		public override List<IVDSearchWorker> GetRunningIndexScanSearchWorkers()
		{
			// The cancel-index worker runs synchronously here and is then returned as the only
			// entry of the list.
			var Workers = new List<IVDSearchWorker>();

			CLTMAPIQueryCancelIndex w = new CLTMAPIQueryCancelIndex(this);
			Workers.Add(w);

			w.Execute(null);

			return Workers;
		}

		public override Dictionary<string, VDMapping> Mapping
		{
			get { return ((VDAdapterConfiguration<CLTMAPIConfigurationSerial>)m_configuration).Mapping; }
		}

		public override IVDIndexStrategy IndexStrategy
		{
			// Null until a valid configuration has been applied.
			get { return m_indexStrategy; }
		}

		#endregion
		#region IVDAdapterBase methods

		public override XElement CreateConfigXml()
		{
			XElement xml = base.CreateConfigXml();
			// The MAPI-specific settings are appended as a child of the base element.
			xml.Add(m_configuration.CreateConfigXml());
			return xml;
		}

		public override IVDAdapterAdminConfig GetAdapterConfig()
		{
			// Built from a fresh serialization of the current settings and initialized before it
			// is returned.
			VDAdapterConfigCLTMAPI config = new VDAdapterConfigCLTMAPI(VirtualDirectory, m_configuration.Serialize());
			config.BeginInitialize();

			return config;
		}

		#region BeginInitialize()

		public override void BeginInitialize()
		{
			// Both missing Outlook and an invalid config set ConfigurationError, so this return
			// keeps the code from reaching m_indexStrategy while it is still null after a failed
			// first configuration.
			if (isErrorState()) { return; }

			base.BeginInitialize();
			logflow("VDAdapterCLTMAPI.BeginInitialize", ResX.Log_InitializingStartedObj(m_configuration.Name));

			m_indexStrategy.Initialize();

			// Zero means a pool exists and started, and the adapter waits in Deactivated for
			// Activate; any other code marks it Error.
			int rc = initialize(this);

			if (0 == rc) { this.State = VDAdapterState.Deactivated; return; }
			this.State = VDAdapterState.Error;
		}

		#endregion
		#region BeginDeinitialize()

		public override void BeginDeinitialize()
		{
			base.BeginDeinitialize();
			logflow("VDAdapterCLTMAPI.BeginDeinitialize", ResX.Log_DeinitializingStartedObj(m_configuration.Name));

			// Deinitialization can follow a configuration that never created the strategy.
			if (null != m_indexStrategy) { m_indexStrategy.Deinitialize(); }
			deinitialize(this);

			this.State = VDAdapterState.Unitialized;
		}

		#endregion
		#region Activate()

		protected override void Activate()
		{
			lock (m_lock)
			{
				base.Activate();

				// The flag is read and cleared under the lock, so a pending rescan runs once, on
				// the first activation after reconfiguration.
				if (m_indexRebuildNeeded && null != m_indexStrategy)
				{
					m_indexStrategy.RescanIndex();
					m_indexRebuildNeeded = false;
				}
			}
			logflow("VDAdapterCLTMAPI.Activate", ResX.Log_ActivateObj(m_configuration.Name));
		}

		#endregion
		#region Deactivate()

		protected override void Deactivate()
		{
			base.Deactivate();
			// Cancels running searches but keeps the pool; only deinitialize closes it.
			deactivate(this);
			logflow("VDAdapterCLTMAPI.Deactivate", ResX.Log_DeactivateObj(m_configuration.Name));
		}

		#endregion
		#region CleanUp()

		public override void CleanUp()
		{
			base.CleanUp();
			logflow("VDAdapterCLTMAPI.CleanUp", ResX.Log_CleanUpObj(m_configuration.Name));
		}

		#endregion
		#region GetSearchWorker()

		public override IVDSearchWorker GetSearchWorker()
		{
			CLTMAPIThreadpoolController threadpool = null;
			lock (m_lock)
			{
				// A missing config, a missing pool or an inactive pool each produce an error query
				// instead of a real one.
				if (null == m_config) return new CLTMAPIQueryError(this, null);
				if (null == (threadpool = m_threadpool)) return new CLTMAPIQueryError(this, null);
			}

			if (!threadpool.IsActive()) { return new CLTMAPIQueryError(this, null); }
			return new CLTMAPIQuery(this);
		}

		#endregion
		#region OnStateNotification()

		public override void OnStateNotification(bool a_active)
		{
			if (a_active)
			{
				// Only an adapter in Error is revived; it is set to Initializing and then Active,
				// and Activate is recorded as the active task.
				if(VDAdapterState.Error != this.State) { return; } 
				this.State = VDAdapterState.Initializing;
				this.State = VDAdapterState.Active;
				this.ActiveTask = VDTask.Activate;
			}
			else
			{
				// Going inactive passes through Closing into Error, which also makes isErrorState
				// stop a later BeginInitialize.
				this.State = VDAdapterState.Closing;
				this.State = VDAdapterState.Error;
			}
		}

		#endregion
		#endregion

		#region Deactivate threadpool

		void deactivate(object a_obj)
		{
			lock (m_lock)
			{
				if (null == m_threadpool) { return; }
				m_threadpool.CancelSearches();
			}
		}

		#endregion
		#region Initialize/Deinitialize Adapter

		int initialize(Object a_obj)
		{
			logflow("VDAdapterCLTMAPI.Initializing", ResX.Log_InitializingDoneObj(m_configuration.Name));

			int rc = 0;
			lock (m_lock)
			{
				// true keeps a pool that is still active; an inactive one is closed and nulled, so
				// createThreadpool below builds a new one.
				closeThreadpool(true);	// close only in case of inactive

				rc = createThreadpool();
				if (0 != rc) return rc;
			}

			return rc;
		}
		
		void deinitialize(object a_obj)
		{
			lock (m_lock)
			{
				// false closes the pool whether or not it is active.
				closeThreadpool(false);
			}
			logflow("VDAdapterCLTMAPI.Deinitializing", ResX.Log_DeinitializingDoneObj(LogDisplayName, m_configuration.Name));
		}

		#endregion
		#region configuration related functions

		int checkForOutlook(string configName)
		{
			int rc = -1;

			// Outlook counts as present when the Outlook.Application ProgID resolves to a
			// non-empty executable path; 0 means found, -1 missing.
			string path = COMObjectInfo.GetEXEPathFromProgID("Outlook.Application", null);
			if (!string.IsNullOrEmpty(path)) { return 0; }

			// A missing Outlook also sets ConfigurationError here, including when CheckOperability
			// is the caller.
			this.State = VDAdapterState.ConfigurationError;
			string error = "outlook not found on this machine";
			string name = configName ?? "";
			this.State = VDAdapterState.ConfigurationError;
			string msg = string.Format("Configuration {0} is invalid - {1} - unable to continue", name, error);
			Log.CLTMAPI.LOG_DEBUG("VDAdapterCLTMAPI.SetConfiguration", ResX.Log_GenericErrorObj(msg));

			return rc;
		}

		void initConfig()
		{
            string profileName = m_config.ProfileName;

            // Starts as failure, so a folder lookup that returns null leaves a nonzero code and
            // leads to the exception below; other folder kinds take the default case and succeed.
            uint mapirc = 0x80004005; // E_FAIL
            MAPIError error = null;
            CLTMAPIDefaultFolders defaultFolders = null;

			switch (m_config.DefaultFolders)
			{
                case eMapiDefaultFolders.Appointments :
                    defaultFolders = CLTMAPIDefaultFolders.GetDefaultFolders(profileName, out error);
                    if (null == defaultFolders) { break; }

					m_defaultFolders = defaultFolders;
					MAPIFolders fAppointments = m_defaultFolders.GetDefaultAppointmentsFolder();
					mapirc = m_config.SetDefaultFolders(fAppointments);
					break;

                case eMapiDefaultFolders.Contacts :
					defaultFolders = CLTMAPIDefaultFolders.GetDefaultFolders(profileName, out error);
                    if (null == defaultFolders) { break; }

					m_defaultFolders = defaultFolders;
					MAPIFolders fContacts = m_defaultFolders.GetDefaultContactFolder();
					mapirc = m_config.SetDefaultFolders(fContacts);
					break;

				default:
					mapirc = 0;
					break;
			}

			// Description and code come from the lookup's error object when present, otherwise
			// E_FAIL and a generic text. For example, mapirc 0x80004005 becomes a negative int and
			// is printed by formate as Error 0x80004005.
			if (0 != mapirc)
			{
				eMapiError merr = unchecked((eMapiError)0x80004005);
				string serr = "unknown mapi error";
				if (null != error)
				{
					if (!string.IsNullOrEmpty(error.Description)) { serr = error.Description; }
					if (eMapiError.Success != error.Result) { merr = error.Result; }
				}
                string strmerr = string.Format("mapi error ({0}), description({1})", merr, serr);
				string msg = string.Format("set default folder configuration failed ({0})({1})", formate((int)mapirc), strmerr);

				loge("SetConfiguration.initConfig()", msg);
				// SetConfiguration's catch handles this by invalidating the config.
				throw new Exception(msg);
			}
		}

        #endregion
        #region threadpool related functions

        /// <summary>create threadpool controller</summary>
        int createThreadpool()
        {
            int rc = 0;
            try
            {
                if (null == m_threadpool)
                {
                    // A pool is created only when none exists. Startup's code is returned as is,
                    // and an exception gives -1.
                    m_threadpool = new CLTMAPIThreadpoolController(m_config.Clone());
                    rc = m_threadpool.Startup();
                }
            }
            catch (Exception x) 
			{ 
				string s = x.Message; 
				rc = -1;
			}
            return rc;
        }

        /// <summary>deinitialize and shutdown threadpool</summary>
        /// <returns>RetCode value</returns>
        int closeThreadpool(bool a_ifInactive)
        {
            int rc = 0;
            // Having no pool counts as success.
            if (null == m_threadpool) { return 0; }

            if (a_ifInactive && m_threadpool.IsActive()) { return 0; }

            try
            {
                // The finally clears the reference even when Close throws, in which case -1 is
                // returned.
                m_threadpool.Close();
                m_threadpool = null;
            }
            catch (Exception) { rc = -1; }
            finally { m_threadpool = null; }
            return rc;
        }

        #endregion
        #region intermediate states mappings 

        bool isErrorState()
		{
			if (VDAdapterState.ConfigurationError == this.State) { return true; }
			if (VDAdapterState.Error == this.State) { return true; }
			return false;
		}

		#endregion
		#region Index relevant methods and functions

		void initIndex()
		{
			// The first valid configuration creates the strategy and subscribes onIndexSchedule.
			// Later ones flag a rescan for the next Activate.
			if (m_indexStrategy == null)
			{
				m_indexStrategy = new VDIndexStrategyCS();
				m_indexStrategy.OnSchedule += onIndexSchedule;
			}
			else
			{
				m_indexRebuildNeeded = true;
			}

			m_indexStrategy.SetConfiguration(this, m_config.IndexSchedule);
		}

		/// <summary>Creates a query for this MAPI Adapter and enqueues it to the adapter threadpool for execution.</summary>
		void onIndexSchedule()
		{
			logflow("VDAdapterCLTMAPI.onIndexSchedule", ResX.Log_GenericDebugObj(m_indexStrategy.ToString()));

			// The index query runs directly on the thread that raised the schedule event, using
			// the config's mapping.
			CLTMAPIQueryIndex worker = new CLTMAPIQueryIndex(this, m_config.Mapping);
			worker.Execute(null);
		}

		#endregion

		private void invalidateConfig()
		{
			// Without a config, a new one is built from the default mapping for the virtual
			// directory's schema; an existing one is cleared in place.
			if (null == m_config) { m_config = new CLTMAPIConfig(createDefaultMapping()); return; }
			m_config.Clear();
		}

		/// <summary>creates the mapping the adapter was initialized with</summary>
		MAPIFieldMapping createDefaultMapping()
		{
			return TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetMapping(this.VirtualDirectory.Schema);
		}

		#region logging functions

		static void logflow(string a_fn, ATFormatString a_msg)
		{
			Log.CLTMAPI.LOG_DEBUGHIGH(a_fn, a_msg);
		}

		protected void loge(string a_func, string a_msg)
		{
			string fn = string.Format("{0}.{1}", getLogClass(), a_func);
			getLogCategory().LOG_ERROR(fn, ResX.Log_GenericErrorObj(a_msg));
		}

		protected void loge(MAPIError a_error)
		{
			if (null == a_error) return;
			// The error code forms the function part of the log name, for example CLTMAPI.Error
			// 80004005 with the 0x prefix.
			string fn = string.Format("{0}.{1}", getLogClass(), formate(a_error));
			string msg = (null != a_error.Description) ? a_error.Description : @"UnknownError";
			getLogCategory().LOG_ERROR(fn, ResX.Log_GenericErrorObj(msg));
		}

		protected void logex(string a_func, Exception x)
		{
			string fn = string.Format("{0}.{1}", getLogClass(), a_func);
			// The stack trace is captured at the logging call, next to the exception's own text.
			string msg = string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
			getLogCategory().LOG_ERROR(fn, ResX.Log_GenericExceptionObj(msg));
		}

		
		protected string formate(MAPIError a_error)
		{
			if (null == a_error) { return "ArgInvalid"; }
			// Reading the result as unsigned makes negative HRESULTs print as eight hex digits
			// rather than with a minus sign.
			var code = (uint)a_error.Result;
			if (eMapiError.Success == a_error.Result) { return "Success"; }
			
			string hex = code.ToString("X");
			return string.Format("Error 0x{0}", hex);
		}


		protected string formate(int rc)
		{
			var code = (uint)rc;
			if (0 == rc) { return "Success"; }

			string hex = code.ToString("X");
			return string.Format("Error 0x{0}", hex);
		}
		
		protected virtual string getLogClass() { return "CLTMAPI"; }
		protected virtual IATLoggingEx getLogCategory() { return Log.CLTMAPI; }
		#endregion

		public VDHealthStateResult CheckOperability()
		{
			// A stored configuration error takes precedence; otherwise Outlook presence is probed
			// live.
			if (m_operabilityKind != VDHealthState.Ok) { return new VDHealthStateResult(m_operabilityKind); }

			var rc = checkForOutlook(string.Empty);
			VDHealthState state = 0 == rc ? VDHealthState.Ok : VDHealthState.ErrorOutlookMissing;

			return new VDHealthStateResult(state);
		}

		#endregion
		protected override void PersistDeactivateState()
		{
			// Makes the next IsIndexRebuildOnActivationRequired return false.
			m_configuration.AdapterStateToCheckIndexRebuild = "Deactivate";
		}

		/// <summary>Called by VD before activation of Adapter</summary>
		public bool IsIndexRebuildOnActivationRequired()
		{
			// FirstAdapterStart and any unrecognised value require a rebuild; Start and Deactivate
			// do not.
			if (m_configuration.AdapterStateToCheckIndexRebuild == "FirstAdapterStart") return true;

			if (m_configuration.AdapterStateToCheckIndexRebuild == "Start")
				return false;

			if (m_configuration.AdapterStateToCheckIndexRebuild == "Deactivate")
				return false;

			return true;
		}
	}
}
