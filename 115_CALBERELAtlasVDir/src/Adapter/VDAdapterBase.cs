/*
 * Abstract base for a virtual-directory data-source adapter: it runs a guarded lifecycle state
 * machine and drives it from background lifecycle tasks, and it gives derived adapters shared
 * cache, index, statistics and config-export helpers. Setting ActiveTask queues one worker on the
 * thread pool. That worker polls State every 100 ms and calls BeginInitialize, Activate,
 * Deactivate, BeginDeinitialize or SetConfiguration until the task's target state is reached, then
 * resets ActiveTask to None. Every State change is checked against a fixed table of allowed
 * predecessors. In a client process it is also reported through OnAdapterStateChanged. Cache and
 * scan-offset calls are forwarded to the owning virtual directory, cast to the matching manager
 * interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Exceptions;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.Adapter
{
	public abstract class VDAdapterBase : IVDAdapter, IVDAdapterAdmin, IVDKeepAlive, IVDAdapterSupportTransferer
	{
		// --- constructor ---

		public VDAdapterBase( IVDVirtualDirectory a_vd ) {
			m_vd = a_vd;
			State = VDAdapterState.Unitialized;
		}

		// --- IVDAdapter ---

		public abstract String GetProxyType();

		public abstract ATGuid Guid { get; }

		public abstract String GetAdapterType();

		public abstract string Name { get; }

		public abstract string DisplayName { get; }

		public abstract IVDAdapterAdminConfig GetAdapterConfig();

		public abstract IVDSearchWorker GetSearchWorker();

		public abstract List<IVDSearchWorker> GetRunningIndexScanSearchWorkers();

		public abstract Dictionary<string, VDMapping> Mapping { get; }

		public abstract VDAccessControlList Acl { get; }

		public abstract ATGuid DialParamGuid { get; }

		public abstract bool Autostart { get; }

		public abstract VDAdapterCache Cache { get; }

		public abstract String Classification { get; }

		public abstract Int32 Priority { get; }

		public abstract bool UseFuzzySearch { get; }

		public abstract Int32 IconIndex { get; }

		/// <summary>
		/// ShutdownTaskDone and RemoveTaskDone are raised with the adapter Guid when their workers
		/// finish. OnActivating is raised each time State actually changes to Active.
		/// OnAdapterStateChanged is raised only in a client process.
		/// </summary>
		public event OnShutdownTaskDoneEventHandler ShutdownTaskDone;
		public event OnRemoveTaskDoneEventHandler RemoveTaskDone;
		public event OnActivatingEventHandler OnActivating;
		public event Action<AdapterStateInfo> OnAdapterStateChanged;

		// --- members ---
		private object m_syncRoot = new object();
		/// <summary>
		/// Owning virtual directory. It supplies DN, Guid, Name and Schema, and it is cast to the
		/// cache and scan-offset manager interfaces.
		/// </summary>
		private IVDVirtualDirectory m_vd;
		/// <summary>
		/// Guarded by SyncRoot and changed only through the State setter, which checks each
		/// transition.
		/// </summary>
		private VDAdapterState m_state;
		private string m_lastError;
		/// <summary>
		/// Current configuration, stored by SetConfiguration. TrueIconIndex, CreateConfigXml and
		/// the ACL group loading read it.
		/// </summary>
		private VDAdapterSerial m_adapterSerial;

		/// <summary>
		/// Holds the current lifecycle task and decides which task requests are accepted. It is
		/// read and written under SyncRoot.
		/// </summary>
		private VDTaskManager m_taskManager = new VDTaskManager();
		private readonly SearchStatistic m_searchStatistic = new SearchStatistic();
		private readonly VDScriptManager m_scriptManager = new VDScriptManager();

		/// <summary>
		/// Sets Active first, so OnActivating and the state event fire before the ACL groups, index
		/// strategy and statistics are switched on.
		/// </summary>
		protected virtual void Activate() {
			State = VDAdapterState.Active;
			ReadAclGroupMembersToMemory();
			if( IndexStrategy != null ) {
				IndexStrategy.Activate();
			}
			m_searchStatistic.Activate();
			if( Cache != null ) {
				m_searchStatistic.CacheEnabled = Cache.Enabled;
			}
			//After adapter re/activate, previous indexStrategyChanged must be detached first and ready for attached again
			DetachFromIndexStrategyChangedEvent();
			AttachToIndexStrategyChangeEvent();
		}

		/// <summary>
		/// Forwards the index strategy's state-change event (index running, last update, last scan
		/// result) through this adapter's OnAdapterStateChanged. It only subscribes in a client
		/// process and only when there is an index strategy.
		/// </summary>
		private void AttachToIndexStrategyChangeEvent() {
			//Neeeded in Client Only - As AdapterStateChange neeeded to info on Client admin/User Side
			if( !ATProcessInfo.IsClientProcess ) {
				return;
			}
			//Attached Event - (IsIndexRunning, LastIndex, IsLastScanSuccesfull) 
			//\Incase an Adapter doesnt have IndexStrategy (null) 
			if( IndexStrategy == null )
				return;
			( (VDIndexStrategyFullScanBase)IndexStrategy ).OnAdapterStateChanged += FireEventAdapterStateChanged;
		}

		private void IndexStrategyBase_OnAdapterStateChanged( AdapterStateInfo stateInfo ) {
			if( OnAdapterStateChanged != null ) {
				OnAdapterStateChanged( stateInfo );
			}
		}

		/// <summary>
		/// Mirror of AttachToIndexStrategyChangeEvent, with the same client-process and null
		/// checks. It is called on reactivation and on CleanUp.
		/// </summary>
		private void DetachFromIndexStrategyChangedEvent() {
			//Neeeded in Client Only - As AdapterStateChange neeeded to info on Client admin/User Side
			if( !ATProcessInfo.IsClientProcess ) {
				return;
			}
			//Detached from IndexScanner - When adapter stopped \ cancel scan / state reset -Incase an Adapter doesnt have IndexStrategy (null) 
			if( IndexStrategy == null )
				return;
			( (VDIndexStrategyFullScanBase)IndexStrategy ).OnAdapterStateChanged -= FireEventAdapterStateChanged;
		}

		/// <summary>
		/// Running index scan workers are cancelled and awaited before the strategy is deactivated
		/// and the cache is cleared. State becomes Deactivated only as the last step, so during
		/// teardown the adapter still reports Active.
		/// </summary>
		protected virtual void Deactivate() {
			//cancel index scan
			if( IndexStrategy != null ) {
				CancelIndexScanSearchWorkers( true );
				IndexStrategy.Deactivate();
			}
			CacheManager.ClearAdapterCache( Name );
			m_searchStatistic.Deactivate();
			if( ATProcessInfo.IsClientProcess ) {
				PersistDeactivateState();
			}
			State = VDAdapterState.Deactivated;
		}

		/// <summary>
		/// Hook for derived adapters to save state on deactivation. Deactivate calls it only in a
		/// client process. The base version does nothing.
		/// </summary>
		protected virtual void PersistDeactivateState() {
			//overwrite this for index-fields
		}

		public String GetLastError() {
			lock( SyncRoot ) {
				return m_lastError;
			}
		}

		public void ResetLastError() {
			lock( SyncRoot ) {
				m_lastError = "";
			}
		}

		/// <summary>
		/// Wraps CreateConfigXml's Datasource element in a Configuration root. If CreateConfigXml
		/// fails and returns null, XContainer.Add ignores the null and the result is an empty
		/// Configuration element.
		/// </summary>
		public String GetAdapterConfigXml() {
			lock( SyncRoot ) {
				XDocument doc = new XDocument();
				XElement configroot = new XElement( "Configuration" );
				XElement adapter = CreateConfigXml();
				configroot.Add( adapter );
				doc.Add( configroot );
				return doc.ToString();
			}
		}

		public virtual VDSearchStatistic GetSearchStatistic() {
			lock( SyncRoot ) {
				return m_searchStatistic.GetSearchStatistic();
			}
		}

		/// <summary>
		/// Returns null when the adapter has no index strategy.
		/// </summary>
		public VDIndexInfo GetIndexInfo() {
			if( IndexStrategy == null ) {
				return null;
			}
			return IndexStrategy.GetIndexInfo();
		}

		public void RenewTimeToLive( ) {
			// no tidss on client needed
		}
	
		// --- general ---
		public RfcLdapDN DN {
			get {
				return new RfcLdapDN( m_vd.DN, "adapter", this.Name, true );
			}
		}
	
		public IVDVirtualDirectory VirtualDirectory {
			get {
				return m_vd;
			}
		}

		public VDConfigSchema Schema {
			get {
				return VirtualDirectory.Schema;
			}
		}

		/// <summary>
		/// Shared lock for state, last error, the active task and search statistics. The lifecycle
		/// workers take it indirectly through these properties.
		/// </summary>
		public object SyncRoot {
			get {
				return m_syncRoot;
			}
		}

		protected void SetLastError( String a_error ) {
			lock( SyncRoot ) {
				m_lastError = a_error;
			}
		}

		public virtual VDAdapterState State {
			get {
				lock( SyncRoot ) {
					return m_state;
				}
			}
			// Validates the requested transition against the current state under the lock. Allowed
			// predecessors: Unitialized from DeInitializing or ConfigurationError; Initializing
			// from Unitialized or InitializedWithErrors; Deactivated from Initializing or Active;
			// Active only from Deactivated; DeInitializing from Deactivated or
			// InitializedWithErrors. Initializing, DeInitializing and Initialized have no
			// same-value shortcut, so for example setting Initializing while already Initializing
			// throws.
			protected set {
				lock( SyncRoot ) {
					try {
						switch( value ) {
							case VDAdapterState.Unitialized:
								// Re-setting the same value returns from the whole setter, so no
								// events are raised for it.
								if( value == m_state ) {
									return;
								}
								if( m_state != VDAdapterState.DeInitializing && m_state != VDAdapterState.ConfigurationError ) {
									throw new InvalidOperationException();
								}
								break;
							case VDAdapterState.Initializing:
								if( m_state != VDAdapterState.Unitialized && m_state != VDAdapterState.InitializedWithErrors ) {
									throw new InvalidOperationException();
								}
								break;
							case VDAdapterState.Deactivated:
								if( value == m_state ) {
									return;
								}
								if( m_state != VDAdapterState.Initializing && m_state != VDAdapterState.Active ) {
									throw new InvalidOperationException();
								}
								break;
							case VDAdapterState.Active:
								if( value == m_state ) {
									return;
								}
								if( m_state != VDAdapterState.Deactivated ) {
									throw new InvalidOperationException();
								}
								break;
							case VDAdapterState.DeInitializing:
								if( m_state != VDAdapterState.Deactivated && m_state != VDAdapterState.InitializedWithErrors ) {
									throw new InvalidOperationException();
								}
								break;
							case VDAdapterState.InitializedWithErrors:
								if( value == m_state ) {
									return;
								}
								if( m_state != VDAdapterState.Initializing && m_state != VDAdapterState.Initialized ) {
									throw new InvalidOperationException();
								}
								break;
							case VDAdapterState.Initialized:
								if( m_state != VDAdapterState.Deactivated && m_state != VDAdapterState.Active ) {
									throw new InvalidOperationException();
								}
								// Going from Active straight to Initialized stops the index
								// strategy here, because Deactivate is not run on this path.
								if( m_state == VDAdapterState.Active ) {
									if( IndexStrategy != null ) {
										if( IndexStrategy is VDIndexStrategyCS ) {
											( (VDIndexStrategyCS)IndexStrategy ).ScanAborted();
										}
										IndexStrategy.Deactivate();
									}
								}
								break;
							case VDAdapterState.ConfigurationError:
								if( value == m_state ) {
									return;
								}
								if( m_state != VDAdapterState.Unitialized && m_state != VDAdapterState.Initializing ) {
									throw new InvalidOperationException();
								}
								break;
							default:
								break;
						}
						// Every accepted change except to ConfigurationError clears the error
						// flags. GotoConfigErrorState therefore sets its flag only after reaching
						// a terminal state.
						if( value != VDAdapterState.ConfigurationError ) {
							ConfigErrorFlags = VDAdapterConfigErrorFlags.Ok;
						}
						VDAdapterState oldState = m_state;
						m_state = value;
						Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.State", ResXEngine.Ids_VDValidStateChangeLog( "Adapter", this.Name, Enum.GetName( typeof( VDAdapterState ), oldState ), Enum.GetName( typeof( VDAdapterState ), m_state ) ) );
					}
					catch( InvalidOperationException ) {
						Log.Common.LOG_ERROR( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.State", ResXEngine.Ids_VDInvalidStateChangeExceptionObj( "Adapter", this.Name, Enum.GetName( typeof( VDAdapterState ), m_state ), Enum.GetName( typeof( VDAdapterState ), value ) ) );
						throw new InvalidOperationException( ResXEngine.Ids_VDInvalidStateChangeException( "Adapter", this.Name, Enum.GetName( typeof( VDAdapterState ), m_state ), Enum.GetName( typeof( VDAdapterState ), value ) ) );
					}
				}
				// Events are raised after the lock is released, so handlers can read State without
				// blocking on this setter.
				if( value == VDAdapterState.Active ) {
					var activatingHandler = OnActivating;
					if( activatingHandler != null ) {
						activatingHandler( Guid );
					}
				}
				FireEventAdapterStateChanged( m_state );
			}
		}

		/// <summary>
		/// Packs a single state value into an AdapterStateInfo for this adapter and its virtual
		/// directory, then forwards it.
		/// </summary>
		private void FireEventAdapterStateChanged( VDAdapterState state ) {
			if( !ATProcessInfo.IsClientProcess ) {
				return;
			}
			var stateInfo = new AdapterStateInfo( VDirGuid, Guid );
			stateInfo.AddState( state );
			FireEventAdapterStateChanged( stateInfo );
		}

		/// <summary>
		/// When no observer is subscribed this logs a warning with the full state info instead of
		/// raising the event. Exceptions thrown by handlers are logged and not passed on to the
		/// caller.
		/// </summary>
		private void FireEventAdapterStateChanged( AdapterStateInfo stateInfo ) {
			if( !ATProcessInfo.IsClientProcess ) {
				return;
			}
			try {
				var handler = OnAdapterStateChanged;
				if( handler != null ) {
					handler( stateInfo );
				}
				else {
					Log.Common.WARNING( "Adapter can not notify AdapterProxies about AdapterChange. Observer is missing. {0}", new object[] { GetDataForLog( stateInfo ) } );
				}
			}
			catch( Exception ex ) {
				Log.Common.ERROR( ex );
			}
		}

		/// <summary>
		/// Formats the adapter identity and each nullable field of the state info on its own line.
		/// An unset field is written as "is null" rather than as a value.
		/// </summary>
		private string GetDataForLog( AdapterStateInfo stateInfo ) {
			var sb = new StringBuilder();
			sb.AppendLine();
			sb.Append( "AdapterStateInfo:" );
			sb.AppendLine();
			sb.AppendFormat( "-> Name: '{0}'", Name );
			sb.AppendLine();
			sb.AppendFormat( "-> DisplayName: '{0}'", DisplayName );
			sb.AppendLine();
			sb.AppendFormat( "-> ID: '{0}'", Guid );
			sb.AppendLine();
			sb.Append( stateInfo.IsIndexRunning == null ? "-> IsIndexRunning is null" : $"-> IsIndexRunning: '{stateInfo.IsIndexRunning.Value}'" );
			sb.AppendLine();
			sb.Append( stateInfo.LastIndexUpdate == null ? "-> LastIndexUpdate is null" : $"-> LastIndexUpdate: '{stateInfo.LastIndexUpdate.Value}'" );
			sb.AppendLine();
			sb.Append( stateInfo.State == null ? "-> State is null" : $"-> State: '{stateInfo.State.Value}'" );
			sb.AppendLine();
			sb.Append( stateInfo.WasLastScanSuccessful == null ? "-> WasLastScanSuccessful is null" : $"-> WasLastScanSucessful: '{stateInfo.WasLastScanSuccessful.Value}'" );
			return sb.ToString();
		}

		// --- IVDAdapterAdmin ---
		public void Init( ATGuid a_vdirGuid, ATGuid a_adapterGuid ) {
		}
	
		public ATGuid VDirGuid {
			get {
				return m_vd.Guid;
			}
		}
	
		public virtual VDAdapterConfigErrorFlags ConfigErrorFlags { get; protected set; }

		public virtual String CreateNewData {
			get {
				return String.Empty;
			}
		}
		
		/// <summary>
		/// Always reports true. Values assigned to it are discarded.
		/// </summary>
		public virtual bool IsIndexScanOnActivationRequired {
			get { return true; }
			set { }
		}
	
		/// <summary>
		/// A failure while loading scripts or wiring mappings moves the adapter to
		/// InitializedWithErrors, stores the message as the last error and throws
		/// VDObjectInitializeException. The lifecycle workers treat that exception as final and
		/// stop retrying.
		/// </summary>
		public virtual void BeginInitialize() {
			State = VDAdapterState.Initializing;
			try {
				// Scripts must be loaded before UpdateMappingSettings hands the script manager to
				// the script transfer strategies.
				m_scriptManager.LoadScripts( Name, Mapping );
				UpdateMappingSettings( Mapping );
				m_searchStatistic.Reset();
			}
			catch( Exception ex ) {
				Log.Common.LOG_ERROR( "VDAdapterBase.BeginInitialize", new ATFormatString( "Datasource: '{0}'\r\n{1}", Name, ex ) );
				SetLastError( ex.Message );
				State = VDAdapterState.InitializedWithErrors;
				throw new VDObjectInitializeException();
			}
		}

		/// <summary>
		/// Disposes the script manager. BeginInitialize reloads the scripts on the next start.
		/// </summary>
		public virtual void BeginDeinitialize() {
			State = VDAdapterState.DeInitializing;
			m_scriptManager.Dispose();
		}

		/// <summary>
		/// NewConfiguration must be set before ActiveTask, because the Modify branch of the
		/// ActiveTask setter passes NewConfiguration to the Modifying worker.
		/// </summary>
		public virtual void BeginModify( VDAdapterSerial a_newConfiguration ) {
			ChangeLogServices.WriteToChangeLog( ChangeLogActionId.Change, ChangeLogComponent.Adapter, a_newConfiguration.DisplayName, false );
			NewConfiguration = a_newConfiguration;
			this.ActiveTask = VDTask.Modify;
		}

		private VDAdapterSerial NewConfiguration { get; set; }

		/// <summary>
		/// Allowed only while Unitialized or ConfigurationError. A null configuration moves the
		/// adapter to ConfigurationError and throws. A valid configuration given while in
		/// ConfigurationError returns the adapter to Unitialized.
		/// </summary>
		public virtual void SetConfiguration( VDAdapterSerial a_configuration ) {
			if( State != VDAdapterState.Unitialized && State != VDAdapterState.ConfigurationError ) {
				throw new InvalidOperationException();
			}
			if( a_configuration == null ) {
				State = VDAdapterState.ConfigurationError;
				throw new ArgumentNullException( "a_configuration" );
			}
			m_adapterSerial = a_configuration;
			if( State == VDAdapterState.ConfigurationError ) {
				State = VDAdapterState.Unitialized;
			}
		}

		public virtual VDAdapterSerial GetConfiguration() {
			return m_adapterSerial;
		}

		/// <summary>
		/// Releases index data, the cached entries and the index event subscription. The Removing
		/// worker calls it once the adapter has stopped.
		/// </summary>
		public virtual void CleanUp() {
			if( this.IndexStrategy != null ) {
				this.IndexStrategy.CleanUp();
			}
			CacheManager.ClearAdapterCache( this.Name );
			DetachFromIndexStrategyChangedEvent();
		}
	
		/// <summary>
		/// Returns null unless the filter parser decides the request should include this adapter's
		/// own entry. For a types-only request, each of the nine attributes carries a single
		/// empty-string value. Otherwise the attributes hold the adapter's DN, name, vdir,
		/// objectClass "top" and "adapter", classification, priority, icon index, display name and
		/// type.
		/// </summary>
		public virtual RfcSearchResultEntry GenerateInfrastructureResult( RfcSearchRequest a_request ) {
			if( AdapterFilterParser.AddInfrastructureResult( this, a_request ) ) {
				RfcPartialAttributeList pal = new RfcPartialAttributeList( 7 );
				String[] empty = { "" };
				if( a_request.typesOnly ) {
					pal.add( new RfcPartialAttribute( "distinguishedName", empty ) );
					pal.add( new RfcPartialAttribute( "adapter", empty ) );
					pal.add( new RfcPartialAttribute( "vdir", empty ) );
					pal.add( new RfcPartialAttribute( "objectClass", empty ) );
					pal.add( new RfcPartialAttribute( "adapterClassification", empty ) );
					pal.add( new RfcPartialAttribute( "priority", empty ) );
					pal.add( new RfcPartialAttribute( "iconIndex", empty ) );
					pal.add( new RfcPartialAttribute( "adapterDisplayName", empty ) );
					pal.add( new RfcPartialAttribute( "adapterType", empty ) );
				}
				else {
					pal.add( new RfcPartialAttribute( "distinguishedName", DN.stringValue() ) );
					pal.add( new RfcPartialAttribute( "adapter", this.Name ) );
					pal.add( new RfcPartialAttribute( "vdir", VirtualDirectory.Name ) );
					pal.add( new RfcPartialAttribute( "objectClass", "top", "adapter" ) );
					pal.add( new RfcPartialAttribute( "adapterClassification", this.Classification ) );
					pal.add( new RfcPartialAttribute( "priority", this.Priority.ToString() ) );
					pal.add( new RfcPartialAttribute( "iconIndex", TrueIconIndex ) );
					pal.add( new RfcPartialAttribute( "adapterDisplayName", this.DisplayName ) );
					pal.add( new RfcPartialAttribute( "adapterType", this.GetAdapterType() ) );
				}
				return new RfcSearchResultEntry( DN, pal );
			}
			return null;
		}

		/// <summary>
		/// A non-empty IconIndex in the configuration takes precedence. For example, a configured
		/// value of "" with IconIndex 3 yields "3".
		/// </summary>
		public string TrueIconIndex
		{
			get
			{
				return !string.IsNullOrEmpty( m_adapterSerial.IconIndex ) ? m_adapterSerial.IconIndex : IconIndex.ToString();
			}
		}
	
		public VDTask ActiveTask {
			get {
				lock( SyncRoot ) {
					return m_taskManager.GetActiveTask();
				}
			}
			// If the task manager rejects the request (returns false), nothing is queued. If it
			// throws, the current and requested tasks are logged and the exception is rethrown
			// with a message. The worker is picked from the manager's active task after the
			// change.
			set {
				lock( SyncRoot ) {
					try {
						if( !m_taskManager.SetActiveTask( value ) ) {
							return;
						}
					}
					catch( InvalidOperationException ) {
						Log.Common.LOG_ERROR( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.ActiveTask", ResXEngine.Ids_VDInvalidActiveTaskExceptionObj( "Adapter", this.Name, Enum.GetName( typeof( VDTask ), m_taskManager.GetActiveTask() ), Enum.GetName( typeof( VDTask ), value ) ) );
						throw new InvalidOperationException( ResXEngine.Ids_VDInvalidActiveTaskException( "Adapter", this.Name, Enum.GetName( typeof( VDTask ), m_taskManager.GetActiveTask() ), Enum.GetName( typeof( VDTask ), value ) ) );
					}
					switch( m_taskManager.GetActiveTask() ) {
						case VDTask.None:
							break;
						case VDTask.StartUp:
							ThreadPool.QueueUserWorkItem( new WaitCallback( StartingUp ) );
							break;
						case VDTask.Modify:
							// The Modify worker receives the configuration staged by BeginModify.
							// The Activate worker receives the currently stored configuration.
							ThreadPool.QueueUserWorkItem( new WaitCallback( Modifying ), NewConfiguration );
							break;
						case VDTask.Shutdown:
							ThreadPool.QueueUserWorkItem( new WaitCallback( Shuttingdown ) );
							break;
						case VDTask.Remove:
							ThreadPool.QueueUserWorkItem( new WaitCallback( Removing ) );
							break;
						case VDTask.Goto_Config_Error_State:
							ThreadPool.QueueUserWorkItem( new WaitCallback( GotoConfigErrorState ) );
							break;
						case VDTask.Activate:
							ThreadPool.QueueUserWorkItem( new WaitCallback( Activating ), GetConfiguration() );
							break;
						case VDTask.Deactivate:
							ThreadPool.QueueUserWorkItem( new WaitCallback( Deactivating ) );
							break;
						default:
							break;
					}
				}
			}
		}
	
		public VDTask NextTask {
			get {
				lock( SyncRoot ) {
					return m_taskManager.NextTask;
				}
			}
		}
		
		// --- ThreadStarts ---
	
		private void StartingUp( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.StartingUp", ResXEngine.Ids_VDAdapterStartStartedObj( this.Name ) );
			bool bReady = false;
			while( !bReady ) {
				try {
					switch( State ) {
						case VDAdapterState.Unitialized:
							if( Autostart ) {
								BeginInitialize();
							} else {
								bReady = true;
							}
							break;
						case VDAdapterState.Deactivated:
							if( Autostart ) {
								Activate();
							} else {
								bReady = true;
							}
							break;
						case VDAdapterState.Active:
						case VDAdapterState.InitializedWithErrors:
						case VDAdapterState.ConfigurationError:
							bReady = true;
							break;
						default:
							break;
					}
				}
				catch( VDObjectInitializeException ) {
					bReady = true;
				}
				catch {
					//something went wrong, but we have to try until the adapter has reached it's state
				}
	
				// Other exceptions, for example a rejected transition, are ignored and the loop
				// retries after this 100 ms pause.
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.StartingUp", ResXEngine.Ids_VDAdapterStartFinishedObj( this.Name ) );
			ActiveTask = VDTask.None;
		}
	
		/// <summary>
		/// Works in two phases. First it tears the adapter down to Unitialized or
		/// ConfigurationError and applies the new configuration. Then it climbs back up only as far
		/// as the state captured at the start. For example, Active goes Deactivate,
		/// BeginDeinitialize, waits for Unitialized, SetConfiguration, then BeginInitialize and
		/// Activate until Active. If the start state was Deactivated, it stops at Deactivated.
		/// </summary>
		protected virtual void Modifying( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Modifying", ResXEngine.Ids_VDAdapterModifyStartedObj( this.Name ) );
			VDAdapterSerial newConfig = ( VDAdapterSerial )a_obj;
			bool bConfigSet = false;
			bool bReady = false;
			VDAdapterState oldState = this.State;
			while( !bReady ) {
				if( bConfigSet ) {
					//new config is set and the adapter must try to start up
					try {
						switch( State ) {
							case VDAdapterState.Unitialized:
								if( oldState == VDAdapterState.Unitialized ) {
									bReady = true;
								} else {
									BeginInitialize();
								}
								break;
							case VDAdapterState.Deactivated:
								if( oldState == VDAdapterState.Deactivated ) {
									bReady = true;
								} else {
									Activate();
								}
								break;
							case VDAdapterState.Active:
							case VDAdapterState.InitializedWithErrors:
							case VDAdapterState.ConfigurationError:
								bReady = true;
								break;
							default:
								break;
						}
					}
					catch( VDObjectInitializeException ) {
						bReady = true;
					}
					catch {
						//something went wrong, but we have to try until the adapter has reached it's state
					}
				} else {
					//try to shot some doors of the old configuration
					try {
						switch( State ) {
							case VDAdapterState.Active:
								Deactivate();
								break;
							case VDAdapterState.Deactivated:
							case VDAdapterState.InitializedWithErrors:
								BeginDeinitialize();
								break;
							case VDAdapterState.Unitialized:
							case VDAdapterState.ConfigurationError:
								// The flag is set before SetConfiguration, so a null configuration
								// that throws still ends the teardown phase. The second phase then
								// sees ConfigurationError and finishes.
								bConfigSet = true;
								SetConfiguration( newConfig );
								break;
							default:
								break;
						}
					}
					catch {
						//something went wrong, but we have to try until the adapter has reached it's state
					}
				}
	
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Modifying", ResXEngine.Ids_VDAdapterModifyFinishedObj( this.Name ) );
			ActiveTask = VDTask.None;
		}
	
		/// <summary>
		/// Steps the adapter down until it rests in Unitialized, InitializedWithErrors or
		/// ConfigurationError, then raises ShutdownTaskDone before clearing the active task.
		/// </summary>
		private void Shuttingdown( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Shuttingdown", ResXEngine.Ids_VDAdapterStopStartedObj( this.Name ) );
			bool bReady = false;
			while( !bReady ) {
				try {
					switch( State ) {
						case VDAdapterState.Active:
							Deactivate();
							break;
						case VDAdapterState.Deactivated:
							BeginDeinitialize();
							break;
						case VDAdapterState.Unitialized:
						case VDAdapterState.InitializedWithErrors:
						case VDAdapterState.ConfigurationError:
							bReady = true;
							break;
						default:
							break;
					}
				}
				catch {
					//something went wrong, but we have to try until the adapter has reached it's state
				}
	
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Shuttingdown", ResXEngine.Ids_VDAdapterStopFinishedObj( this.Name ) );
			if( null != ShutdownTaskDone ) {
				ShutdownTaskDone( this.Guid );
			}
			ActiveTask = VDTask.None;
		}
	
		/// <summary>
		/// Follows the same descent as Shuttingdown, then runs CleanUp in the resting state before
		/// raising RemoveTaskDone.
		/// </summary>
		private void Removing( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Removing", ResXEngine.Ids_VDAdapterDeleteStartedObj( this.Name ) );
			bool bReady = false;
			while( !bReady ) {
				try {
					switch( State ) {
						case VDAdapterState.Active:
							Deactivate();
							break;
						case VDAdapterState.Deactivated:
							BeginDeinitialize();
							break;
						case VDAdapterState.Unitialized:
						case VDAdapterState.InitializedWithErrors:
						case VDAdapterState.ConfigurationError:
							CleanUp();
							bReady = true;
							break;
						default:
							break;
					}
				}
				catch {
					//something went wrong, but we have to try until the adapter has reached it's state
				}
	
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Removing", ResXEngine.Ids_VDAdapterDeleteFinishedObj( this.Name ) );
			if( null != RemoveTaskDone ) {
				RemoveTaskDone( this.Guid );
			}
			ActiveTask = VDTask.None;
		}
	
		/// <summary>
		/// Descends Active to Deactivated to DeInitializing and waits for Unitialized, then sets
		/// ConfigurationError. In InitializedWithErrors or ConfigurationError it marks the
		/// configuration invalid and finishes.
		/// </summary>
		private void GotoConfigErrorState( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.GotoConfigErrorState", ResXEngine.Ids_VDAdapterGotoConfigErrorStateStartedObj( this.Name ) );
			bool bReady = false;
			while( !bReady ) {
				try {
					switch( State ) {
						case VDAdapterState.Unitialized:
							State = VDAdapterState.ConfigurationError;
							break;
						case VDAdapterState.Deactivated:
							BeginDeinitialize();
							break;
						case VDAdapterState.Active:
							Deactivate();
							break;
						case VDAdapterState.InitializedWithErrors:
						case VDAdapterState.ConfigurationError:
							ConfigErrorFlags = VDAdapterConfigErrorFlags.InvalidConfiguration;
							bReady = true;
							break;
						default:
							break;
					}
				}
				catch {
					//something went wrong, but we have to try until the adapter has reached it's state
				}
	
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.GotoConfigErrorState", ResXEngine.Ids_VDAdapterGotoConfigErrorStateFinishedObj( this.Name ) );
			ActiveTask = VDTask.None;
		}
	
		/// <summary>
		/// Unlike Modifying, the first phase does not apply the configuration when the adapter is
		/// Unitialized, Deactivated or Active. It reapplies the stored configuration only from
		/// ConfigurationError, and it deinitializes first from InitializedWithErrors. The second
		/// phase then climbs to Active. An initialization failure ends the task in
		/// InitializedWithErrors.
		/// </summary>
		private void Activating( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Activating", ResXEngine.Ids_VDAdapterActivateStartedObj( this.Name ) );
			VDAdapterSerial newConfig = ( VDAdapterSerial )a_obj;
			bool bConfigSet = false;
			bool bReady = false;
			while( !bReady ) {
				if( bConfigSet ) {
					//new config is set and the adapter must try to start up
					try {
						switch( State ) {
							case VDAdapterState.Unitialized:
								BeginInitialize();
								break;
							case VDAdapterState.Deactivated:
								Activate();
								break;
							case VDAdapterState.Active:
							case VDAdapterState.InitializedWithErrors:
							case VDAdapterState.ConfigurationError:
								bReady = true;
								break;
							default:
								break;
						}
					}
					catch( VDObjectInitializeException ) {
						bReady = true;
					}
					catch {
						//something went wrong, but we have to try until the adapter has reached it's state
					}
				} else {
					//try to shot some doors of the old configuration
					try {
						switch( State ) {
							case VDAdapterState.Unitialized:
							case VDAdapterState.Deactivated:
							case VDAdapterState.Active:
								bConfigSet = true;
								break;
							case VDAdapterState.InitializedWithErrors:
								BeginDeinitialize();
								break;
							case VDAdapterState.ConfigurationError:
								bConfigSet = true;
								SetConfiguration( newConfig );
								break;
							default:
								break;
						}
					}
					catch {
						//something went wrong, but we have to try until the adapter has reached it's state
					}
				}
	
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Activating", ResXEngine.Ids_VDAdapterActivateFinishedObj( this.Name ) );
			ActiveTask = VDTask.None;
		}
	
		/// <summary>
		/// The target is chosen once, before the loop. It is Deactivated when Autostart is set and
		/// the adapter is not InitializedWithErrors. Otherwise the adapter is taken all the way
		/// down to Unitialized.
		/// </summary>
		private void Deactivating( object a_obj ) {
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Deactivating", ResXEngine.Ids_VDAdapterDeactivateStartedObj( this.Name ) );
			VDAdapterState autostartState = VDAdapterState.Deactivated;
			if( Autostart == false || State == VDAdapterState.InitializedWithErrors ) {
				autostartState = VDAdapterState.Unitialized;
			}
			bool bReady = false;
			while( !bReady ) {
				try {
					switch( State ) {
						case VDAdapterState.Unitialized:
						case VDAdapterState.ConfigurationError:
							bReady = true;
							break;
						case VDAdapterState.Deactivated:
							if( autostartState == VDAdapterState.Deactivated ) {
								bReady = true;
							} else {
								BeginDeinitialize();
							}
							break;
						case VDAdapterState.Active:
							Deactivate();
							break;
						case VDAdapterState.InitializedWithErrors:
							BeginDeinitialize();
							break;
						default:
							break;
					}
				}
				catch {
					//something went wrong, but we have to try until the adapter has reached it's state
				}
	
				Thread.Sleep( 100 );
			}
			Log.Common.LOG_DEBUGHIGH( "CALBEREL.Atlas.VDir.Adapter.VDAdapterBase.Deactivating", ResXEngine.Ids_VDAdapterDeactivateFinishedObj( this.Name ) );
			ActiveTask = VDTask.None;
		}
	
		// --- caches ---
		public virtual IVDIndexStrategy IndexStrategy {
			get {
				return null;
			}
		}

		private IVDCacheManager CacheManager {
			get {
				return VirtualDirectory as IVDCacheManager;
			}
		}

		/// <summary>
		/// The index strategy can decline caching for a user. Entries are otherwise stored with the
		/// adapter's cache expiration, and Cache.Enabled is not consulted here.
		/// </summary>
		internal void AddIndexCacheElement( string a_userID, string a_key, List<RfcSearchResultEntry> a_results ) {
			if( IndexStrategy != null && !IndexStrategy.AddToIndexCache( a_userID ) ) {
				return;
			}
			CacheManager.AddIndexCacheElement( this.Name, a_userID, this.Cache.ExpirationInterval, a_key, a_results );
		}

		/// <summary>
		/// Does nothing when the adapter has no cache or its cache is disabled.
		/// </summary>
		internal void AddDBCacheElement( string a_userID, string[] a_attributes, string a_key, RfcSearchResultEntry a_result ) {
			if( this.Cache == null || !this.Cache.Enabled ) {
				return;
			}
			CacheManager.AddDBCacheElement( this.Name, a_userID, this.Cache.ExpirationInterval, a_attributes, a_key, a_result );
		}

		/// <summary>
		/// An empty or null key is a miss, and the out value is left null.
		/// </summary>
		internal bool TryGetFromIndexCache( string a_userID, string a_key, out List<RfcSearchResultEntry> a_results ) {
			a_results = null;
			if( String.IsNullOrEmpty( a_key ) ) {
				return false;
			}
			return CacheManager.TryGetFromIndexCache( a_userID, a_key, out a_results );
		}

		/// <summary>
		/// A missing or disabled cache, or an empty key, counts as a miss without asking the cache
		/// manager.
		/// </summary>
		internal bool TryGetFromDBCache( string a_userID, string[] a_attributes, string a_key, out RfcSearchResultEntry a_result ) {
			a_result = null;
			if( this.Cache == null || !this.Cache.Enabled || String.IsNullOrEmpty( a_key ) ) {
				return false;
			}
			return CacheManager.TryGetFromDBCache( a_userID, a_attributes, a_key, out a_result );
		}

		internal void ClearAdapterCache() {
			CacheManager.ClearAdapterCache( this.Name );
		}

		internal void ClearUserCache( string a_userID ) {
			CacheManager.ClearUserCache( a_userID );
		}

		// --- index scan offset ---
		private IVDIndexScanOffsetManager IndexScanOffsetManager {
			get {
				return VirtualDirectory as IVDIndexScanOffsetManager;
			}
		}

		/// <summary>
		/// Forwards to the virtual directory's scan-offset manager, keyed by this adapter's Name.
		/// </summary>
		internal TimeSpan GetIndexScanOffset( TimeSpan a_lastScanDuration, DateTime a_latestScanFinishTime ) {
			return IndexScanOffsetManager.GetOffset( this.Name, a_lastScanDuration, a_latestScanFinishTime );
		}

		internal void AddSearchStatistic( uint a_duration, uint a_resultCount, uint a_cacheResultCount ) {
			lock( SyncRoot ) {
				m_searchStatistic.Add( a_duration, a_resultCount, a_cacheResultCount );
			}
		}

		// --- virtual properties ---
		public virtual XElement CreateConfigXml() {
			try {
				XElement adapter = new XElement( "Datasource", new XAttribute( "type", GetAdapterType() ) );
				adapter.Add( new XElement( "Name", Name ) );
				adapter.Add( new XElement( "Displayname", DisplayName ) );
				adapter.Add( new XElement( "Description", m_adapterSerial.Description ) );
				adapter.Add( new XElement( "Autostart", m_adapterSerial.Autostart ) );
				adapter.Add( new XElement( "DialParameter", m_adapterSerial.DialParamGuid.ToString() ) );
				//cache
				XElement cache = new XElement( "Cache" );
				cache.Add( new XElement( "Enabled", Cache.Enabled ) );
				cache.Add( new XElement( "Timeout", Cache.ExpirationInterval ) );
				adapter.Add( cache );
				// new entries with clean installs
				adapter.Add( new XElement( "AdapterClassification", m_adapterSerial.Classification ) );
				adapter.Add( new XElement( "AdapterPriority", m_adapterSerial.Priority ) );
				adapter.Add( new XElement( "AdapterUseFuzzySearch", m_adapterSerial.UseFuzzySearch ) );
				//work with NameValeCollection to store the types for XML configuration for Adapter 
				NameValueCollection configParams = m_adapterSerial.GetConfigValues();
				foreach( string configParamName in configParams.AllKeys ) {
					adapter.Add( new XElement( "ConfigParams",
						new XAttribute( "ParamName", configParamName ),
						new XAttribute( "ParamValue", configParams[configParamName] ) ) );
				}
				if( IndexStrategy != null ) {
					IVDConfigExporter exporter = IndexStrategy as IVDConfigExporter;
					if( exporter != null ) {
						adapter.Add( exporter.CreateConfigXml() );
					}
				}
				foreach( VDMapping mapping in Mapping.Values ) {
					adapter.Add( mapping.CreateConfigXml() );
				}
				return adapter;
			}
			catch( Exception ex ) {
				Log.Common.LOG_ERROR( "VDAdapterBase.CreateConfigXml", new ATFormatString( "Datasource: '{0}'\r\nException: {1}", Name, ex ) );
				return null;
			}
		}

		private VDScriptManager ScriptManager {
			get {
				return m_scriptManager;
			}
		}

		/// <summary>
		/// Each mapping entry whose transfer strategy type string equals "VDScriptTransferStrategy"
		/// gets this adapter's shared script manager. Null or empty mapping dictionaries are
		/// skipped.
		/// </summary>
		private void UpdateMappingSettings( Dictionary<String, VDMapping> a_mapping ) {
			if( a_mapping == null || a_mapping.Count == 0 ) {
				return;
			}
			foreach( KeyValuePair<String, VDMapping> vdMapping in a_mapping ) {
				foreach( VDMappingEntry mapping in vdMapping.Value ) {
					if( mapping.TransferStrategySettings.StrategyType == "VDScriptTransferStrategy" ) {
						var scriptSettings = mapping.TransferStrategySettings as VDScriptTransferStrategySettings;
						if( scriptSettings != null ) {
							scriptSettings.ScriptManager = ScriptManager;
						}
					}
				}
			}
		}

		/// <summary>
		/// Registers the identity of each Windows-group ACL entry with the Windows principal
		/// extensions. Any error while enumerating is swallowed, so activation continues.
		/// </summary>
		private void ReadAclGroupMembersToMemory() {
			if( m_adapterSerial == null || m_adapterSerial.Acl == null ) {
				return;
			}
			try {
				var acl = (IEnumerable)m_adapterSerial.Acl;
				foreach( VDAccessControlEntry entry in acl ) {
					if( entry.ACEType == VDACEType.WindowsGroup ) {
						Extensions4WindowsPrincipal.AddGroup(entry.IdentityId);
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Cancels each running index scan worker and ignores errors from each one. When asked to
		/// wait, it polls every 100 ms until no worker reports Working, then resets each worker. An
		/// exception while checking ends the wait unless a working worker was already seen in that
		/// pass.
		/// </summary>
		internal void CancelIndexScanSearchWorkers( bool a_wait ) {
			var workers = GetRunningIndexScanSearchWorkers();
			if( workers == null || workers.Count <= 0 ) {
				return;
			}
			foreach( var worker in workers ) {
				if( worker == null ) {
					continue;
				}
				try {
					worker.CancelOperation();
				}
				catch {
				}
			}
			if( !a_wait ) {
				return;
			}
			bool bDone = false;
			while( !bDone ) {
				bDone = true;
				try {
					foreach( var worker in workers ) {
						if( worker != null && worker.State == VDSearchWorker_State.Working ) {
							bDone = false;
						}
					}
				}
				catch {
				}
				if( !bDone ) {
					Thread.Sleep( 100 );
				}
			}
			foreach( var worker in workers ) {
				if( worker == null ) {
					continue;
				}
				try {
					worker.Reset();
				}
				catch {
				}
			}
		}

		// --- search request ---
		protected virtual RfcSearchRequest CreateSearchRequestForIndex() {
			return new RfcSearchRequest(
				DN, 0, 3, 0, 300, false, new RfcFilter( "" ), Schema.GetIndexedAttributeNames().ToArray(), VDPrincipal.Anonymous, DialParamGuid );
		}

		public string VirtualDirectoryName {
			get {
				return this.VirtualDirectory.Name;
			}
		}
	}
}
