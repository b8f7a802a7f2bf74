using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas.Directory;
using System.Threading;
using System.Timers;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Telephony.Config
{
	/// <summary>
	/// The ATTConfigManager gives access to the managers for configuring the data for telephony
	/// and relays configuration change events through the OnConfigChange event.
	/// </summary>
	public class ATTConfigManager : IATTConfigManager, IDisposable
	{
		/// <summary>
		/// Records each registered type together with its own-queue flag, at most one entry per
		/// type. GetCfg replays these onto every newly loaded m_cfg.
		/// </summary>
		private readonly List<Tuple<ATTConfigObject, bool>> m_events = new List<Tuple<ATTConfigObject, bool>>();
		/// <summary>
		/// Guards m_events, the loading of m_cfg and m_timer. Monitor locks are reentrant, so
		/// callers that already hold it can call GetCfg.
		/// </summary>
		private readonly object m_cs = new object();
		private readonly bool m_throw;
		private readonly bool m_useDirectoryConnectorLineCreation;
		private IntConfigManager m_cfg;
		private System.Timers.Timer m_timer;
		private bool m_disposed;

		public event ATTOnConfigChangeEventHandler OnConfigChange;

		/// <summary>
		/// When a_throw is false, load and registration failures are swallowed, and the manager
		/// accessors return null instead of throwing.
		/// </summary>
		public ATTConfigManager( bool a_throw = true )
		{
			m_throw = a_throw;
			m_useDirectoryConnectorLineCreation = false;
		}

		public ATTConfigManager( bool a_throw, bool a_useDirectoryConnectorLineCreation )
		{
			m_throw = a_throw;
			m_useDirectoryConnectorLineCreation = a_useDirectoryConnectorLineCreation;
		}

		/// <summary>
		/// Constructs a ATTConfigManager for usage in the directory connector which uses the
		/// <see cref="IATTPBXLineManager"/> to create change or delete lines (identified by
		/// their private number).
		/// </summary>
		public static ATTConfigManager ConstructForDirectoryConnector
		{
			// Returns a new instance on every access.
			get { return new ATTConfigManager( a_throw: true, a_useDirectoryConnectorLineCreation: true ); }
		}

		/// <summary>
		/// The finalizer skips UnregisterAllEvents and only releases the timer.
		/// </summary>
		~ATTConfigManager()
		{
			this.Dispose( false );
		}

		public bool ThrowsOnError
		{
			get { return m_throw; }
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// m_disposed makes repeated calls no-ops. Errors while unregistering are swallowed, and
		/// the finally block still releases the timer.
		/// </summary>
		void Dispose( bool a_disposing )
		{
			if ( !m_disposed )
			{
				m_disposed = true;

				try
				{
					if ( a_disposing )
					{
						// free managed resources
						this.UnregisterAllEvents();
					}
				}
				catch { }
				finally
				{
					ATCSServices.SafeDispose( m_timer, a_disposing );
				}
			}
		}

		/// <summary>
		/// Each subscriber is invoked on its own, and its exceptions are swallowed. A failing
		/// handler therefore neither stops later handlers nor propagates back into the config
		/// manager that raised the change.
		/// </summary>
		void RaiseConfigChange( ATTConfigObject a_objectType, ATGuid a_guid, ATTConfigChangeReason a_reason, ATTConfigObjectChange a_change, ATTConfigObjectSerial a_deletedObject )
		{
			try
			{
				if ( this.OnConfigChange == null )
					return;

				foreach ( var l_del in this.OnConfigChange.GetInvocationList() )
				{
					try
					{
						( (ATTOnConfigChangeEventHandler)l_del ).Invoke( a_objectType, a_guid, a_reason, a_change, a_deletedObject );
					}
					catch ( Exception ) { }
				}
			}
			catch { }
		}

		/// <summary>
		/// The fast path runs without the lock and checks liveness with KeepAlive. A false result
		/// or an exception discards the instance. Under the lock, m_cfg is checked again, then
		/// loaded and given every recorded registration. On failure m_cfg stays null, and the error
		/// is rethrown only when a_bThrow is true.
		/// </summary>
		IntConfigManager GetCfg( bool a_bThrow )
		{
			if ( m_cfg != null )
			{
				try
				{
					if ( m_cfg.KeepAlive() == false )
						m_cfg = null;
					else
						return m_cfg;
				}
				catch
				{
					m_cfg = null;
				}
			}

			lock ( m_cs )
			{
				try
				{
					if ( m_cfg != null )
						return m_cfg;

					m_cfg = ATLoaderServices.GetObject( "Telephony", "TelephonyConfigManager" ) as IntConfigManager;

					foreach ( var l_ev in m_events )
						m_cfg.RegisterEvent( l_ev.Item1, this.RaiseConfigChange, l_ev.Item2 );
				}
				catch ( Exception )
				{
					m_cfg = null;

					if ( a_bThrow )
						throw;
				}

				return m_cfg;
			}
		}

		/// <summary>
		/// A timer runs only while at least one type is registered. Callers hold m_cs.
		/// </summary>
		void UpdateTimer()
		{
			if ( m_events.Count == 0 )
			{
				if ( m_timer != null )
				{
					m_timer.Enabled = false;
					m_timer = null;
				}
			}
			else
			{
				if ( m_timer == null )
				{
					m_timer = new System.Timers.Timer();
					m_timer.AutoReset = true;
					m_timer.Elapsed += this.EvtOnTimer;
					m_timer.Interval = 60000; // 60 seconds
					m_timer.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Runs on a timer thread every 60 seconds. The call context is cleared first, then
		/// GetCfg(false) reloads a dead config manager and re-registers events without throwing.
		/// </summary>
		void EvtOnTimer( object source, ElapsedEventArgs e )
		{
			AuthenticationCallContext.DeleteContext();
			this.GetCfg( false );
		}

		/// <summary>
		/// Register the config manager for callbacks for one or more config types.
		/// Call this function at the beginning of the usage of this class
		/// and release it with a call to UnregisterEvents(). The callbacks for config
		/// change events are implemented with the use of the OnConfigChange event.
		/// </summary>
		/// <param name="a_types">One or more telephony types.</param>
		public void RegisterEvents( params ATTConfigObject[] a_types )
		{
			if ( a_types != null )
			{
				foreach ( ATTConfigObject l_type in a_types )
					this.RegisterEvent( l_type, false );
			}
		}

		/// <summary>
		/// Register the config manager for callbacks for one config type.
		/// Call this function at the beginning of the usage of this class
		/// and release it with a call to UnregisterEvent(). The callbacks for config
		/// change events are implemented with the use of the OnConfigChange event.
		/// </summary>
		/// <param name="a_type">The telephony type.</param>
		/// <param name="a_ownEventQueue">true, if the callback function needs serialization</param>
		public void RegisterEvent( ATTConfigObject a_type, bool a_ownEventQueue = false )
		{
			// A duplicate type throws only when m_throw is true. Otherwise the call is ignored,
			// and the first own-queue flag is kept.
			lock ( m_cs )
			{
				if ( m_events.Any( x => x.Item1 == a_type ) )
				{
					if ( m_throw )
						throw new ArgumentOutOfRangeException( "a_type", String.Format( "{0} already registered", a_type ) );
				}
				else
				{
					// This may load m_cfg and replay m_events. The new type is added to m_events
					// only after this call, so it is registered exactly once.
					var l_cfg = this.GetCfg( m_throw );

					try
					{
						if ( l_cfg != null )
							l_cfg.RegisterEvent( a_type, this.RaiseConfigChange, a_ownEventQueue );
					}
					catch
					{
						// In non-throwing mode the type is still recorded below, so the timer's
						// next GetCfg reloads m_cfg and registers it.
						if ( m_throw )
							throw;
						else
							m_cfg = null;
					}

					m_events.Add( Tuple.Create( a_type, a_ownEventQueue ) );

					this.UpdateTimer();
				}
			}
		}

		/// <summary>
		/// Unregister the config manager for callbacks. Call this
		/// function at the end of the usage of this class. Preferably
		/// call it in the Dispose method of the class where you instanced
		/// an ATTConfigManager.
		/// </summary>
		/// <param name="a_types">One or more telephony types.</param>
		public void UnregisterEvents( params ATTConfigObject[] a_types )
		{
			if ( a_types != null )
			{
				foreach ( ATTConfigObject l_type in a_types )
					this.UnregisterEvent( l_type );
			}
		}

		/// <summary>
		/// Unregister the config manager for callbacks. Call this
		/// function at the end of the usage of this class. Preferably
		/// call it in the Dispose method of the class where you instanced
		/// an ATTConfigManager.
		/// </summary>
		/// <param name="a_type">The telephony type.</param>
		public void UnregisterEvent( ATTConfigObject a_type )
		{
			lock ( m_cs )
			{
				// An unregistered type is a no-op. The timer is updated before the remote call, so
				// a failure there cannot leave the timer running.
				var l_item = m_events.FirstOrDefault( x => x.Item1 == a_type );

				if ( ( l_item != null ) && ( m_events.Remove( l_item ) == true ) )
				{
					this.UpdateTimer();

					try
					{
						if ( m_cfg != null )
							m_cfg.UnregisterEvent( a_type, this.RaiseConfigChange );
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Unregister the config manager for callbacks. Call this
		/// function at the end of the usage of this class. Preferably
		/// call it in the Dispose method of the class where you instanced
		/// an ATTConfigManager.
		/// </summary>
		public void UnregisterAllEvents()
		{
			lock ( m_cs )
			{
				// The list is copied before clearing, so local state and the timer are reset even
				// if the remote unregister throws. A throw stops the remaining remote calls.
				var l_events = this.m_events.ToList();

				m_events.Clear();

				this.UpdateTimer();

				try
				{
					if ( m_cfg != null )
					{
						foreach ( var l_item in l_events )
							m_cfg.UnregisterEvent( l_item.Item1, this.RaiseConfigChange );
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Handle to the configmanager (this)
		/// </summary>
		public IATTConfigManager ConfigManager
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				// Returns this wrapper rather than the inner manager, so callers keep the reload
				// and line-creation handling.
				return l_cfg != null ? this : null;
			}
		}

		/// <summary>
		/// Manage the settings of pbx systems
		/// </summary>
		public IATTPBXManager PBXManager
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.PBXManager : null;
			}
		}

		/// <summary>
		/// Manage the settings of telephone numbers
		/// </summary>
		public IATTPBXLineManager PBXLineManager
		{
			get
			{
				// In directory-connector mode, a missing config manager or line manager yields
				// null; there is no fallback to the undecorated manager.
				if ( m_useDirectoryConnectorLineCreation )
				{
					var l_result = DirectoryConnectorPbxLineManager.TryDecorate( this.GetCfg( m_throw ) );

					if ( l_result != null )
						return l_result;
				}
				else
				{
					var l_cfg = this.GetCfg( m_throw );

					if ( l_cfg != null )
						return l_cfg.GetConfigManager.PBXLineManager;
				}

				return null;
			}
		}

		/// <summary>
		/// Decorator: Create and Modify route through ExecuteDirectoryConnectorLineCreate, and
		/// Delete through ExecuteDirectoryConnectorLineDelete. Every other member forwards to the
		/// wrapped line manager.
		/// </summary>
		class DirectoryConnectorPbxLineManager : IATTPBXLineManager
		{
			readonly IntConfigManager m_cfg;
			readonly IATTPBXLineManager m_manager;

			DirectoryConnectorPbxLineManager( IntConfigManager a_cfg, IATTPBXLineManager a_manager )
			{
				// Both arguments are required. TryDecorate returns null before reaching this
				// constructor when either is unavailable.
				m_cfg = a_cfg ?? throw new ArgumentNullException( nameof( a_cfg ) );
				m_manager = a_manager ?? throw new ArgumentNullException( nameof( a_manager ) );
			}

			public static DirectoryConnectorPbxLineManager TryDecorate( IntConfigManager a_cfg )
			{
				if ( a_cfg == null )
					return null;

				var l_manager = a_cfg.GetConfigManager.PBXLineManager;

				if ( l_manager == null )
					return null;

				return new DirectoryConnectorPbxLineManager( a_cfg, l_manager );
			}

			public void Create( ref ATTPBXLineObjectSerial a_NewObject )
			{
				m_cfg.ExecuteDirectoryConnectorLineCreate( ref a_NewObject );
			}

			public void Delete( ATGuid a_guid )
			{
				m_cfg.ExecuteDirectoryConnectorLineDelete( a_guid );
			}

			public void DeletePBX( ATGuid a_pbxGuid )
			{
				m_manager.DeletePBX( a_pbxGuid );
			}

			public Task<bool> ExecuteCreatePBXLinesAsync( object a_pbx, CancellationToken a_cancel, ATTPBXCreateLineFlags? a_forceFlags = null )
			{
				return m_manager.ExecuteCreatePBXLinesAsync( a_pbx, a_cancel, a_forceFlags );
			}

			public ATTUserLineTypes GetLineType( ATGuid a_guid )
			{
				return m_manager.GetLineType( a_guid );
			}

			public ATTPBXLineObjectSerial GetNew()
			{
				return m_manager.GetNew();
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( string a_sNumber, bool a_bTryFindExisting )
			{
				return m_manager.GetNewAutoConfig( a_sNumber, a_bTryFindExisting );
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( object a_pbx, string a_sNumber, bool a_bTryFindExisting )
			{
				return m_manager.GetNewAutoConfig( a_pbx, a_sNumber, a_bTryFindExisting );
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( object a_pbx, object a_dialParam, string a_sNumber, bool a_bTryFindExisting )
			{
				return m_manager.GetNewAutoConfig( a_pbx, a_dialParam, a_sNumber, a_bTryFindExisting );
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( object a_pbx, object a_dialParam, string a_sNumber, bool a_bTryFindExisting, bool a_bVerifyDevice )
			{
				return m_manager.GetNewAutoConfig( a_pbx, a_dialParam, a_sNumber, a_bTryFindExisting, a_bVerifyDevice );
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags )
			{
				return m_manager.GetNewAutoConfig( a_pbx, a_dialParam, a_sNumber, a_flags );
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags, WeakReference a_cache )
			{
				return m_manager.GetNewAutoConfig( a_pbx, a_dialParam, a_sNumber, a_flags, a_cache );
			}

			public ATTPBXLineObjectSerial GetNewAutoConfig( object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags, WeakReference a_cache, StringBuilder a_logging )
			{
				return m_manager.GetNewAutoConfig( a_pbx, a_dialParam, a_sNumber, a_flags, a_cache, a_logging );
			}

			public ATTPBXSystem GetPBXSystem( ATGuid a_guid )
			{
				return m_manager.GetPBXSystem( a_guid );
			}

			public ATTPBXType GetPBXType( ATGuid a_guid )
			{
				return m_manager.GetPBXType( a_guid );
			}

			public System.Collections.ArrayList GetVarConfigInfo( ATTPBXLineObjectSerial a_object )
			{
				return m_manager.GetVarConfigInfo( a_object );
			}

			/// <summary>
			/// Modify uses the same create call as Create.
			/// </summary>
			public void Modify( ref ATTPBXLineObjectSerial a_object )
			{
				m_cfg.ExecuteDirectoryConnectorLineCreate( ref a_object );
			}

			public DateTime ModifyTimeStamp( bool a_withDependencies )
			{
				return m_manager.ModifyTimeStamp( a_withDependencies );
			}

			public System.Collections.ArrayList MultiUpdate( System.Collections.ArrayList a_list )
			{
				return m_manager.MultiUpdate( a_list );
			}

			public System.Collections.ArrayList Query( ATTPBXLineQueryParam a_queryParam, string a_value )
			{
				return m_manager.Query( a_queryParam, a_value );
			}

			public System.Collections.ArrayList QueryPBX( ATGuid a_pbxGuid, ATTPBXLineQueryParam a_queryParam, string a_value )
			{
				return m_manager.QueryPBX( a_pbxGuid, a_queryParam, a_value );
			}

			public void ReloadAll()
			{
				m_manager.ReloadAll();
			}

			public ATTPBXLineUsage Usage( ATGuid a_guid )
			{
				return m_manager.Usage( a_guid );
			}
		}

		/// <summary>
		/// Manage the settings for dial parameters
		/// </summary>
		public IATTDialParamManager DialParamManager
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.DialParamManager : null;
			}
		}

		/// <summary>
		/// Manage the settings for virtual telephone numbers
		/// </summary>
		public IATTVirtualLineManager VirtualLineManager
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.VirtualLineManager : null;
			}
		}

		/// <summary>
		/// Manage the settings for telephony systems
		/// </summary>
		public IATTGeneralSettingsManager GeneralSettingsManager
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.GeneralSettingsManager : null;
			}
		}


		/// <summary>
		/// Handle to the telephone protocol container
		/// </summary>
		public IATDirectoryConfigObject TelephonyLogContainer
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.TelephonyLogContainer : null;
			}
		}


		/// <summary>
		/// Handle to the pbx system container
		/// </summary>
		public IATDirectoryConfigObject PBXContainer
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.PBXContainer : null;
			}
		}


		/// <summary>
		/// Handle to the telephone numbers container
		/// </summary>
		public IATDirectoryConfigObject PBXLineContainer
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.PBXLineContainer : null;
			}
		}


		/// <summary>
		/// Handle to the dial parameters container
		/// </summary>
		public IATDirectoryConfigObject DialParamContainer
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.DialParamContainer : null;
			}
		}

		public CALBEREL.Atlas.Telephony.Config.MXP.IATTMXPSettingsManager MXPSettingsManager
		{
			get
			{
				var l_cfg = this.GetCfg( m_throw );

				return l_cfg != null ? l_cfg.GetConfigManager.MXPSettingsManager : null;
			}
		}
	}
}
