/*
 * Serves searches from a local MAPI client's contacts or appointments folder through a thread
 * pool. SetConfiguration deserializes the settings, checks that the Outlook ProgID resolves to an
 * executable, resolves a default folder when none is set, validates the result and then sets up
 * the index schedule. BeginInitialize then starts the thread pool, Deactivate cancels its searches
 * and BeginDeinitialize closes it. GetSearchWorker and EnqueueQuery hand queries to that pool, and
 * m_lock serializes every replacement of m_threadpool against enqueueing and worker creation.
 * m_operabilityKind keeps the health outcome of the last configuration for CheckOperability.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.OS;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Mailbox;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI {

	public class VDAdapterCLTMAPIContacts : CLTMAPIAdapterBase, IVDAdapterAdminCLTMAPI {

		private const string LogDisplayName = "ClientAdapterMAPIContacts";
		private readonly object m_lock = new object();

		/// <summary>
		/// The deserialized settings that back the public properties, such as Name and Guid. It is
		/// null until SetConfiguration deserializes it, so those getters must not be read before
		/// then.
		/// </summary>
		private CLTMAPIContactsConfigurationSerial m_configuration;
		/// <summary>
		/// The runtime form of m_configuration. It is cleared or rebuilt by invalidateConfig when
		/// configuring fails, and a clone of it is handed to each new thread pool.
		/// </summary>
		private CLTMAPIContactsConfig m_config;
		private CLTMAPIDefaultFolders m_defaultFolders;
		private CLTMAPIThreadpoolController m_threadpool;
		private VDIndexStrategyCS m_indexStrategy;
		/// <summary>
		/// Stays Ok unless the last SetConfiguration found Outlook missing or the configuration
		/// invalid. CheckOperability returns any non-Ok value directly.
		/// </summary>
		private VDHealthState m_operabilityKind;

		public VDAdapterCLTMAPIContacts( IVDVirtualDirectory a_vd ) : base(a_vd) {
			init();
		}

		private void init() {
			m_configuration = null;
			m_threadpool = null;
			m_config = null;
			m_operabilityKind = VDHealthState.Ok;
		}

		/// <summary>
		/// a_priority is not passed on to the pool. A worker that is not an IMAPIQuery is cancelled
		/// rather than queued.
		/// </summary>
		public override void EnqueueQuery( IVDSearchWorker a_worker, MAPIQueryPriority a_priority ) {
			int enqueueResult = -1;
			IMAPIQuery job = null;

			if (a_worker == null) {
				return;
			}

			job = a_worker as IMAPIQuery;
			if (job == null) {
				// unable to execute
				a_worker.CancelOperation();
				return;
			}

			// The null check and Add happen under the lock so that initialize or deinitialize
			// cannot close the pool between them.
			lock (m_lock) {
				if (m_threadpool != null) {
					enqueueResult = m_threadpool.Add(job);
				}
			}

			// Any non-zero result is cleaned up. This includes the initial -1 that remains when no
			// thread pool exists.
			if (enqueueResult != 0) {
				job.Cleanup();
			}
		}

		public override void EnqueueQuery( IVDSearchWorker a_worker ) {
			EnqueueQuery(a_worker, MAPIQueryPriority.Normal);
		}

		public string FolderName {
			get {
				// Returns an empty string both when no configuration is loaded and when it names
				// no folder.
				if ((null == m_config) || (String.IsNullOrEmpty(m_config.FolderName))) { return String.Empty; }
				return m_config.FolderName;
			}
		}

		#region IVDClientProcessAdapterSupport

		public override void SetConfiguration( VDAdapterSerial a_configuration ) {
			// The health state is reset first, so a successful reconfiguration clears an earlier
			// error.
			m_operabilityKind = VDHealthState.Ok;
			try
			{
				base.SetConfiguration(a_configuration);
				m_configuration = VDAdapterConfiguration<CLTMAPIContactsConfigurationSerial>.Deserialize(a_configuration);
				m_config = new CLTMAPIContactsConfig(m_configuration);

				var mapi_check = checkForOutlook(m_config.Name); 
				// An Outlook failure returns before validation and before initIndex. State has
				// already been set to ConfigurationError inside checkForOutlook, which makes
				// BeginInitialize return early.
				if (mapi_check != 0) {
					m_operabilityKind = VDHealthState.ErrorOutlookMissing;
					return;
				}

				// Resolves the default folder (store and folder id) where the configuration names no
				// folder of its own; throws on a MAPI failure, and the catch below then clears the
				// configuration so IsValid reports it as invalid.
				if (String.IsNullOrEmpty(m_config.FolderId)) {
					initConfig();
				}
			}
			catch ( Exception x ) {
				String err = x.Message;
				invalidateConfig();
			}

			if (!m_config.IsValid()) {
				string config_msg = m_config.GetErrorDescription();
				string config_name = m_config.Name ?? "";
				State = VDAdapterState.ConfigurationError;
				var outer_err = String.Format("Configuration {0} is invalid - {1} - unable to continue", config_name, config_msg);
				Log.CLTMAPI.LOG_ERROR("VDAdapterCLTMAPIContacts.SetConfiguration", ResX.Log_GenericErrorObj(outer_err));

				// The flag is chosen by comparing text. "field mapping is invalid" gives
				// InvalidMappingConfig, any other message gives InvalidConfiguration, and an empty
				// message leaves ConfigErrorFlags unchanged.
				if (!String.IsNullOrEmpty(config_msg)) {
					if (config_msg == "field mapping is invalid") {
						ConfigErrorFlags = VDAdapterConfigErrorFlags.InvalidMappingConfig;
					}
					else {
						ConfigErrorFlags = VDAdapterConfigErrorFlags.InvalidConfiguration;
					}
				}

				m_operabilityKind = VDHealthState.ErrorConfig;
				return;
			}

			// The back reference and the index schedule are set up only for a valid configuration.
			// Because of this, m_indexStrategy exists whenever BeginInitialize passes its error
			// check.
			m_config.Adapter = this;
			initIndex();
		}
		/// <summary>
		/// Marks both stored ids with "Deactivate". IsIndexRebuildOnActivationRequired reads that
		/// marker as no rebuild needed.
		/// </summary>
		protected override void PersistDeactivateState() {
			m_configuration.OldFolderId = "Deactivate";
			m_configuration.OldStoreId = "Deactivate";
		}

		#endregion //IVDClientProcessAdapterSupport

		public override string GetProxyType() {
			return "CLTMAPICONTACTS";
		}

		public override ATGuid Guid {
			get { return m_configuration.Guid; }
		}

		//**************************************************************************
		public override string GetAdapterType() {
			return "CLTMAPICONTACTS";
		}

		public override string Name {
			get { return m_configuration.Name; }
		}

		public override string DisplayName {
			get { return m_configuration.DisplayName; }
		}

		public override VDAccessControlList Acl {
			get { return m_configuration.Acl; }
		}

		public override ATGuid DialParamGuid {
			get { return m_configuration.DialParamGuid; }
		}

		public override bool Autostart {
			get { return m_configuration.Autostart; }
		}

		public override VDAdapterCache Cache {
			get { return m_configuration.Cache; }
		}

		public override string Classification {
			get { return m_configuration.Classification; }
		}

		public override int Priority {
			get { return m_configuration.Priority; }
		} ///the higher the better

		public override bool UseFuzzySearch {
			get { return m_configuration.UseFuzzySearch; }
		}

		public override int IconIndex {
			get { return 1; }
		}

		/// <summary>
		/// The cancel-index worker is executed at once, before it is returned in the list.
		/// </summary>
		public override List<IVDSearchWorker> GetRunningIndexScanSearchWorkers() {
			var lst = new List<IVDSearchWorker>();

			var work = new CLTMAPIQueryCancelIndex(this);
			lst.Add(work);
			work.Execute(null);

			return lst;
		}

		public override Dictionary<string, VDMapping> Mapping {
			get { return ((VDAdapterConfiguration<CLTMAPIContactsConfigurationSerial>)m_configuration).Mapping; }
		} //field name mapping 

		public override IVDIndexStrategy IndexStrategy {
			get { return m_indexStrategy; }
		}

		public override XElement CreateConfigXml() {
			XElement xml = base.CreateConfigXml();
			xml.Add(m_configuration.CreateConfigXml());
			return (xml);
		}

		public override IVDAdapterAdminConfig GetAdapterConfig() {
			var ret = new VDAdapterConfigCLTMAPIContacts(base.VirtualDirectory, m_configuration.Serialize());
			ret.BeginInitialize();
			return (ret);
		}

		public override void BeginInitialize() {
			// Returns immediately in ConfigurationError or Error, so a failed SetConfiguration
			// never reaches m_indexStrategy.
			if (isErrorState()) { return; }
			base.BeginInitialize();
			logflow("VDAdapterCLTMAPIContacts.BeginInitialize", ResX.Log_InitializingStartedObj(m_configuration.Name));
			
			m_indexStrategy.Initialize();
			int init = initialize(this);
			// A result of 0 leaves the adapter Deactivated and ready for activation. Any failure
			// to create or start the pool sets Error, which OnStateNotification can later recover
			// from.
			if (init == 0) {
				State = VDAdapterState.Deactivated;
			} else {
				State = VDAdapterState.Error;
			}

		}

		public override void BeginDeinitialize() {
			base.BeginDeinitialize();
			logflow("VDAdapterCLTMAPIContacts.BeginDeinitialize", ResX.Log_DeinitializingStartedObj(m_configuration.Name));

			// The null check allows deinitializing an adapter whose configuration never got as far
			// as initIndex.
			if (m_indexStrategy != null) { m_indexStrategy.Deinitialize(); }
			deinitialize(this);
			State = VDAdapterState.Unitialized;
		}

		protected override void Activate() {
			lock (m_lock) {
				base.Activate();
			}
			logflow("VDAdapterCLTMAPIContacts.Activate", ResX.Log_ActivateObj(m_configuration.Name));
		}

		protected override void Deactivate() {
			base.Deactivate();
			deactivate(this);
			logflow("VDAdapterCLTMAPIContacts.Deactivate", ResX.Log_DeactivateObj(m_configuration.Name));
		}

		public override void CleanUp() {
			base.CleanUp();
			logflow("VDAdapterCLTMAPIContacts.CleanUp", ResX.Log_CleanUpObj(m_configuration.Name));
		}

		/// <summary>
		/// Returns an error worker when there is no config, no pool, or an inactive pool. The pool
		/// reference is copied under the lock, while IsActive is checked on that copy outside it.
		/// </summary>
		public override IVDSearchWorker GetSearchWorker() {
			CLTMAPIThreadpoolController threadpool = null;

			lock (m_lock) {
				if (m_config == null) { return new CLTMAPIQueryError(this, null); }

				threadpool = m_threadpool;
				if (threadpool == null) {
					return new CLTMAPIQueryError(this, null);
				}
			}

			if (!threadpool.IsActive()) { return new CLTMAPIQueryError(this, null); }

			return new CLTMAPIQuery(this);
		}

		public override void OnStateNotification( bool a_active ) {
			// An active notification acts only on an adapter in Error. It steps State through
			// Initializing to Deactivated and then requests the Activate task.
			if (a_active) {
				if (VDAdapterState.Error != State) {
					return;
				}

				State = VDAdapterState.Initializing;
				State = VDAdapterState.Deactivated;
				ActiveTask = VDTask.Activate;
			} else {
				// An inactive notification moves through Closing into Error, which is the state
				// the active branch above recovers from.
				State = VDAdapterState.Closing;
				State = VDAdapterState.Error;
			}
		}

		#region state change private functions

		private void deactivate( Object a_obj ) {
			lock (m_lock) {
				if (m_threadpool == null) { return; }
				m_threadpool.CancelSearches();
			}
		}

		/// <summary>
		/// closeThreadpool(true) keeps a pool that is still active, and createThreadpool then does
		/// nothing and returns 0. An inactive pool is closed and replaced by a new, started one.
		/// </summary>
		private int initialize( Object a_obj ) {
			logflow("VDAdapterCLTMAPIContacts.Initializing", ResX.Log_InitializingDoneObj(m_configuration.Name));
			int ret = 0;
			lock (m_lock) {
				//destroy thread pool before wait on function return since function may close thread pool in error cases
				closeThreadpool(true);
				ret = createThreadpool();
				if (ret != 0) {
					return ret;
				}
			}
			return ret;
		}

		private void deinitialize( Object a_obj ) {
			lock (m_lock) {
				// Passing false closes the pool even while it is active.
				closeThreadpool(false);
			}
			logflow("VDAdapterCLTMAPIContacts.Deinitializing", ResX.Log_DeinitializingDoneObj(LogDisplayName, m_configuration.Name));
		}

		/// <summary>
		/// Returns 0 when the ProgID resolves to an executable path and -1 otherwise. A failure
		/// also sets State to ConfigurationError, including when it is called from
		/// CheckOperability.
		/// </summary>
		private int checkForOutlook(string configName) {
			int retval = -1;

			var AppPath = COMObjectInfo.GetEXEPathFromProgID("Outlook.Application", null);
			if (!String.IsNullOrEmpty(AppPath)) {
				return (0);
			}
			else {
				State = VDAdapterState.ConfigurationError;
				var errormsg = "outlook not found on this machine";
				string configname = configName ?? "";
				State = VDAdapterState.ConfigurationError;
				var finalmsg = String.Format("Configuration {0} is invalid - {1} - unable to continue", configname, errormsg);
				Log.CLTMAPI.LOG_DEBUG("VDAdapterCLTMAPIContacts.SetConfiguration", ResX.Log_GenericErrorObj(finalmsg));
				
			}
			return (retval);
		}
		
		private void initConfig() {
			string profile = m_config.ProfileName;
			string err, extended;
			// hr starts non-zero, so a null from GetDefaultFolders leaves it failing and leads to
			// the throw below.
			uint hr = 0x80004005;
			MAPIError error = null;
			CLTMAPIDefaultFolders defaults = null;

			switch (m_config.DefaultFolders) {
				case eMapiDefaultFolders.Contacts:
					//use default Contacts
					defaults = CLTMAPIDefaultFolders.GetDefaultFolders(profile, out error);
					if (defaults != null) {
						m_defaultFolders = defaults;
						MAPIFolders contactsFolder = m_defaultFolders.GetDefaultContactFolder();
						hr = m_config.SetDefaultFolders(contactsFolder);
					}
					break;
				case eMapiDefaultFolders.Appointments:
					defaults = CLTMAPIDefaultFolders.GetDefaultFolders(profile, out error);
					if (defaults != null) {
						m_defaultFolders = defaults;
						MAPIFolders appointmentsFolder = m_defaultFolders.GetDefaultAppointmentsFolder();
						hr = m_config.SetDefaultFolders(appointmentsFolder);
					}
					break;
				// Other DefaultFolders settings need no lookup and count as success.
				default:
					hr = 0;//no setting of default folder required
					break;
			}

			// report error
			if (hr != 0) {
				eMapiError error_result = eMapiError.Fail;
				string error_desc = "unknown mapi error";
				if (error != null) {
					if (!string.IsNullOrEmpty(error.Description))
						error_desc = error.Description;
					if (error.Result != eMapiError.Success)
						error_result = error.Result;
				}
				extended = string.Format("mapi error ({0}), description({1})",
				error_result.ToString(), error_desc);

				err = String.Format("set default folder configuration failed ({0})({1})", formate((int)hr), extended);

				loge("SetConfiguration.initConfig()", err);
				throw new Exception(err);
			}
		}

		/// <summary>
		/// A pool is built only when none exists. Any exception from construction or Startup is
		/// turned into -1.
		/// </summary>
		private int createThreadpool() {
			int retval = 0;
			try {
				if (m_threadpool == null) {
					m_threadpool = new CLTMAPIThreadpoolController(m_config.Clone());
					retval = m_threadpool.Startup();
				}
			} catch ( Exception x ) {
				var err = x.Message;
				retval = -1;
			}

			return retval;
		}

		/// <summary>
		/// Releases all ressources assoicated with thread pool
		/// </summary>
		private int closeThreadpool( bool a_ifInactive ) {
			int retval = 0;

			if (m_threadpool == null) { return 0; } 
			if (a_ifInactive && m_threadpool.IsActive()) { return (0); }
			try {
				m_threadpool.Close();
				m_threadpool = null;

			} catch ( Exception ) { retval = -1;
			} finally {
				m_threadpool = null;
			}

			return retval;
		}

		private bool isErrorState() {
			if (VDAdapterState.ConfigurationError == State) { return true; } //other initialize failures
			if (VDAdapterState.Error == State) { return (true); }
			return false;
		}

		private void initIndex() {
			// The schedule handler is attached only when the strategy is first created, so
			// repeated SetConfiguration calls do not add duplicate handlers. Only the schedule is
			// reapplied each time.
			if (m_indexStrategy == null) {
				m_indexStrategy = new VDIndexStrategyCS();
				m_indexStrategy.OnSchedule += onIndexSchedule;
			}

			m_indexStrategy.SetConfiguration(this, m_config.IndexSchedule);
		}

		#endregion  // state change private functions

		/// <summary>
		/// Each scheduled run builds a new index worker from the current mapping and executes it.
		/// </summary>
		private void onIndexSchedule() {
			logflow("VDAdapterCLTMAPIContacts.onIndexSchedule", ResX.Log_GenericDebugObj(m_indexStrategy.ToString()));
			var workerQuery = new CLTMAPIQueryIndex(this, m_config.Mapping);

			workerQuery.Execute(null);
		}

		/// <summary>
		/// With no config yet, one is built from the schema's default mapping; an existing config
		/// is cleared instead. In both cases the IsValid check in SetConfiguration can dereference
		/// m_config.
		/// </summary>
		private void invalidateConfig() {
			if (m_config == null) {
				m_config = new CLTMAPIContactsConfig(createDefaultMapping());
				return;
			}

			m_config.Clear();
		}

		private MAPIFieldMapping createDefaultMapping() {
			return (TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetMapping(base.VirtualDirectory.Schema));
		}

		#region LOGGING

		private static void logflow( string a_fn, ATFormatString a_msg ) {
			Log.CLTMAPI.LOG_DEBUGHIGH(a_fn, a_msg);
		}

		protected void loge( string a_func, string a_msg ) {
			var fn_name = String.Format("{0}.{1}", getLogClass(), a_func);
			getLogCategory().LOG_ERROR(fn_name, ResX.Log_GenericErrorObj(a_msg));
		}

		protected void loge( MAPIError a_error ) {
			if (a_error == null) { return; }
			var fn_name = String.Format("{0}.{1}", getLogClass(), formate(a_error));
			var error_msg = a_error.Description != null ? a_error.Description : "UnknownError";
			getLogCategory().LOG_ERROR(fn_name, ResX.Log_GenericErrorObj(error_msg));
		}

		/// <summary>
		/// A null error gives "ArgInvalid" and Success gives "Success". Any other result is printed
		/// as its unsigned value in hex.
		/// </summary>
		protected string formate( MAPIError a_error ) {
			if (a_error == null) { return ("ArgInvalid"); }
			uint hr = (uint)a_error.Result;
			if (a_error.Result == eMapiError.Success) {
				return ("Success");
			}

			string code = hr.ToString("X");
			string message = String.Format("Error 0x{0}", code);

			return message;
		}

		/// <summary>
		/// Negative codes are reinterpreted as unsigned before formatting. For example, rc = -1
		/// becomes 0xFFFFFFFF and yields "Error 0xFFFFFFFF".
		/// </summary>
		protected string formate( int rc ) {
			uint hr = (uint)rc;

			if (rc == 0) {
				return ("Success");
			}

			string code = hr.ToString("X");
			string message = String.Format("Error 0x{0}", code);

			return message;
		}

		/// <summary>
		/// Virtual, so a derived adapter can change the class prefix that loge and logex put in
		/// front of function names.
		/// </summary>
		virtual protected String getLogClass() {
			return "CLTMAPI";
		}

		virtual protected CALBEREL.Atlas.Log.IATLoggingEx getLogCategory() {
			return Log.CLTMAPI;
		}

		protected void logex( string a_func, System.Exception x ) {
			string fn_name = String.Format("{0}.{1}", getLogClass(), a_func);
			// The stack trace is captured at the logging call, not taken from where x was thrown.
			string ex_msg = String.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new System.Diagnostics.StackTrace());
			getLogCategory().LOG_ERROR(fn_name, ResX.Log_GenericExceptionObj(ex_msg));
		}
		#endregion LOGGING

		/// <summary>
		/// A stored error from SetConfiguration takes precedence. Otherwise Outlook is checked
		/// again, which can change State as a side effect.
		/// </summary>
		public VDHealthStateResult CheckOperability() {
			if ( m_operabilityKind != VDHealthState.Ok ) {
				return new VDHealthStateResult( m_operabilityKind );
			}
			int mapiCheck = checkForOutlook( string.Empty );
			return new VDHealthStateResult( mapiCheck == 0 ? VDHealthState.Ok : VDHealthState.ErrorOutlookMissing );
		}
		/// <summary>
		/// "FirstAdapterStart" forces a rebuild and "Deactivate" suppresses one. Otherwise a
		/// rebuild is required when either the folder id or the store id differs from its stored
		/// old value. For example, OldFolderId "A" with FolderId "B" returns true.
		/// </summary>
		public bool IsIndexRebuildOnActivationRequired()
		{
			if (m_configuration.OldFolderId== "FirstAdapterStart")
				return true;

			if (m_configuration.OldFolderId == "Deactivate")
				return false;

			if (m_configuration.OldFolderId == m_configuration.FolderId && m_configuration.OldStoreId == m_configuration.StoreId)
				return false;
			return true;
		}
	}
}
