/*
 * Keeps an in-memory copy of one user's reminder list in step with a remote reminder service and,
 * unless the client is server-only, with a compressed, serialized copy kept in a local settings
 * section. InitAsync checks the flags, loads and watches the local section, and opens the server
 * connection; a full or timestamp-based sync then fills the cache. Add, complete, uncomplete and
 * delete calls go to the server, and the server's answer is merged into the cache. The server
 * callbacks UpdateReminders, DeleteReminders and PushReminders apply the same merges. An
 * incremental merge moves the cache timestamp forward only when the server's previous timestamp
 * matches it, and otherwise fetches the whole list again. m_syncRoot guards the cache and the
 * user/server identity, OnReminderCacheChanged reports cache changes, and InitAsync must run first
 * because it sets Flags and ServerAccess.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using Unity;
using CALBEREL.Atlas.Serialization;
using System.IO;

namespace CALBEREL.Atlas.UserService.Reminder
{
	//###################################################################################################################

	public class USMReminderClient:
		ATPropertyChangedBase,
		IDisposable,
		IUSMReminderCallbackContract
	{
		//-----------------------------------------------------------------------------------------------------------------

		public USMReminderClient( IATLog a_log )
		{
			// The Cache instance is created here and nothing else assigns it, so every later sync
			// mutates this same object and subscribers may keep a reference to it; ServerAccess
			// and PropertyObserver stay null until InitAsync sets them.
			this.CltLog = ATLogVerifier.Verify( a_log );

			this.UserId			 = string.Empty;
			this.ServerId		 = string.Empty;
			this.Flags			 = InitFlag.None;

			this.UserId			 = string.Empty;
			this.ServerId		 = string.Empty;
			this.Cache			 = new USMReminderFullSyncData();

			this.ServerAccess    = null;
			this.PropertyObserver= null;
		}

		//-----------------------------------------------------------------------------------------------------------------

		internal readonly IATLog CltLog;

		//-----------------------------------------------------------------------------------------------------------------

		public async Task InitAsync(
			IUnityContainer   a_unity,
			CCUserSettings    a_userSettings,
			InitFlag          a_flag = InitFlag.Online )
		{
			// Every failure, including the argument checks, is logged and rethrown wrapped in a
			// USMException, so callers only need to catch that type.
			try
			{
				if( a_unity==null )
				{
					throw new ArgumentNullException( nameof(a_unity) ); 
				}
				if( a_userSettings==null )
				{
					throw new ArgumentNullException( nameof(a_userSettings) ); 
				}
				if( a_flag==InitFlag.None )
				{
					throw new ArgumentException( nameof(InitFlag.None), nameof(a_flag) );
				}

				// The stopwatch is used only for the elapsed times written to the trace.
				var watch= new Stopwatch();
				watch.Start();

				//-------------------------------------
				// get user / serverInfo from UnityContainer.
				//-------------------------------------
				string userId;
				string serverId;
				// The identity read here is compared later with section owners and with the
				// identity seen on reconnect; if it cannot be read, initialization aborts.
				if( !this.TryGetUserAndServer(a_unity, out userId, out serverId) )
				{
					throw new Exception( "Could not get user/serverInfo from unityContainer" );
				}
				this.CltLog.TRACE(()=>
					$"Initialize: User {userId}, server {serverId}, flags {a_flag.ToString()}" );

				// Offline must stand alone: Offline (1) passes, while Offline|Online (3) throws.
				if( a_flag.HasFlag(InitFlag.Offline) && a_flag!=InitFlag.Offline )
				{
					throw new ArgumentOutOfRangeException( nameof(a_flag) );
				}
				// Every local-section mode implies Online; for example
				// UpdateLocalConfigSectionAndCompare (256) becomes 258, and
				// CreateCacheOnNoConfiguration (64) becomes 66.
				if( (a_flag & (InitFlag.CreateCacheOnNoConfiguration | InitFlag.InitFromLocalConfigSectionAfterStartUp | InitFlag.UpdateLocalConfigSectionAndCompare))!=0 )
				{
					a_flag |= InitFlag.Online;
				}

				// Identity, flags, observer and server access change under the lock with change
				// notifications suspended; the awaited server sync below runs only after the lock
				// is released, because a lock block cannot contain await.
				using( SuspendPropertyChanged() )
				{
					lock( m_syncRoot )
					{
						//-------------------------------------
						// init
						//-------------------------------------
						this.UserId = userId;
						this.ServerId = serverId;

						// Tears down the observer and server access left by an earlier InitAsync,
						// so a repeated call does not keep old event handlers; m_disposed is reset
						// so a later Dispose still runs.
						this.Dispose( true	);
						this.m_disposed = false;

						this.Flags = a_flag;

						//-------------------------------------
						// if the client should be online only (e.g. webrtc), no user settings service should be loaded!
						//-------------------------------------
						if(!Flags.HasFlag(InitFlag.SaveOnlyOnServer) )
						{
							//-------------------------------------
							//  load remindlist from config file
							//-------------------------------------
							if( !Flags.HasFlag(InitFlag.UpdateLocalConfigSectionAndCompare) || Flags.HasFlag(InitFlag.InitFromLocalConfigSectionAfterStartUp) )
							{
								// The section is read unless compare mode is chosen alone:
								// Commander (2) reads it, 258 does not, and 258 together with
								// InitFromLocalConfigSectionAfterStartUp reads it again.
								this.ReadFromConfigFile(
									a_userSettings.ReminderAppDataLocal, a_userSettings.UserId, a_userSettings.ServerId );
							}

							//-------------------------------------
							//  watch config file
							//-------------------------------------
							this.CltLog.TRACE(()=>"Initialize: Register property observer...");
							// The observer calls OnLocalConfigSectionChanged whenever the
							// ReminderAppDataLocal property of the given settings changes.
							// Handlers are registered and completed before the settings object is
							// added as a source.
							this.PropertyObserver = ATPropertyObserver.Create( ATPropertyObserver.SourceReference.Weak, null, true, true );
							this.PropertyObserver.RegisterHandler<CCUserSettings>(
								CCUserSettings.ReminderAppDataLocalProperty,
								this.OnLocalConfigSectionChanged );
							this.PropertyObserver.CompleteRegistration();
							this.PropertyObserver.AddSource<CCUserSettings>(
								a_userSettings, ATPropertyObserver.SourceReference.Strong );
							this.CltLog.TRACE(()=>"Initialize: Property observer registered");
						}

						//-------------------------------------
						//  setup connection info
						//-------------------------------------
						if(Flags.HasFlag(InitFlag.Online) )
						{
							this.CltLog.TRACE(()=>"Initialize: Create server access...");
							// This instance is passed as the callback contract, so the server's
							// UpdateReminders, DeleteReminders and PushReminders calls arrive on
							// this object; the connection events drive the resync after a
							// reconnect.
							this.ServerAccess = ATContractWrapper<IUSMReminderContract,IUSMReminderCallbackContract>.Create( a_unity, this );
							this.ServerAccess.OnConnected    += this.ServerAccess_OnConnected	;
							this.ServerAccess.OnDisconnected += this.ServerAccess_OnDisconnected;
							this.CltLog.TRACE(()=>"Initialize: Server access created");
						}
					}
				}

				//-------------------------------------
				//  sync with server
				//-------------------------------------
				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					// With an interface version below Version_9, initialization ends here: the
					// cache keeps whatever the local section gave and no server sync runs.
					watch.Stop();
					this.CltLog.TRACE(
						()=> $"Wrong server version < {ATClientVersionInfo.Version_9} -> reminder list disabled (elapsed {watch.ElapsedMilliseconds} ms)" );
					return;
				}

				// The sync runs only if the connection is already up; otherwise
				// ServerAccess_OnConnected does it later. Server-only clients fetch the full list,
				// while other clients send their cache timestamp so the server can answer that
				// nothing changed.
				if( Flags.HasFlag(InitFlag.Online) &&
					this.ServerAccess.IsConnected )
				{
					if(Flags.HasFlag(InitFlag.SaveOnlyOnServer) )
					{
						await this.GetReminderListAsync()						.ContinueWithThreadPool();
					}
					else
					{
						await this.SynchronizeAsync(Cache.Timestamp)			.ContinueWithThreadPool();
					}
				}

				watch.Stop();
				this.CltLog.TRACE(
					()=> $"Initialize succeeded! User {UserId}, server {ServerId}, flags {a_flag}, elapsed {watch.ElapsedMilliseconds} ms" );
			}
			catch( Exception exc )
			{
				this.CltLog.ERROR(()=>exc);
				// The original exception is kept as the inner exception; the message argument is
				// an empty string.
				throw new USMException( ResX.Ids_ReminderReadErrorObj(""), exc );
			}
		}

		//-----------------------------------------------------------------------------------------------------------------

		public async Task TryStartPushRemindersAsync( )
		{
			// Does nothing when the client is offline or disconnected. When the Online flag is
			// set, InitAsync has already created ServerAccess, so the IsConnected check can be
			// reached safely.
			if( Flags.HasFlag(InitFlag.Online) &&
				this.ServerAccess.IsConnected )
			{
				await this.StartPushRemindersAsync().ContinueWithThreadPool();
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		#region	Flags
		[Flags]
		public enum InitFlag:UInt32
		{
			/// <summary>
			/// Bit flags: the low bits pick offline or online mode, bit 4 marks a server-only
			/// client, and bits 6 to 8 choose how the local settings section is used.
			/// </summary>
			None					= 0,
			Offline					= 1<<0,
			Online					= 1<<1,

			SaveOnlyOnServer		= 1<<4,

			/// <summary>
			/// Modes of an online client that keeps its list in the local settings section:
			/// CreateCacheOnNoConfiguration starts from an empty cache when the section holds
			/// none (the client always keeps one); InitFromLocalConfigSectionAfterStartUp reads the
			/// section at start; UpdateLocalConfigSectionAndCompare does not read it at start, but
			/// compares with the server and keeps the section up to date.
			/// </summary>
			CreateCacheOnNoConfiguration			= 1<<6,
			InitFromLocalConfigSectionAfterStartUp	= 1<<7,
			UpdateLocalConfigSectionAndCompare		= 1<<8,

			/// <summary>
			/// Ready-made combinations: Commander is plain Online (2); Web is
			/// Online|SaveOnlyOnServer (18), a client that never reads or writes the local section.
			/// </summary>
			Commander				= Online,
			Web						= Online | SaveOnlyOnServer,
		}
		#endregion
		//-----------------------------------------------------------------------------------------------------------------
		#region	TryGetUserAndServer()
		bool TryGetUserAndServer( IUnityContainer a_unityContainer, out string a_userId, out string a_serverId )
		{
			// Returns true whenever the connection info resolves, even if the user name or server
			// address is empty; in that case the outputs stay empty strings. A failing Resolve is
			// logged and gives false.
			bool bRet= false;
			a_userId = string.Empty;
			a_serverId = string.Empty;

			try
			{
				var connInfo= a_unityContainer.Resolve<IATClientConnectionStateInfo>();
				if( connInfo!=null )
				{
					if( !string.IsNullOrEmpty(connInfo.UserInfo.UcUsername) )
					{
						a_userId = connInfo.UserInfo.UcUsername;
					}
					if( !string.IsNullOrEmpty(connInfo.ServerInfo.ServerAddress) )
					{
						a_serverId = connInfo.ServerInfo.ServerAddress;
					}

					bRet = true;
				}
			}
			catch( Exception exc )
			{
				this.CltLog.ERROR(()=>exc);
				bRet = false;
			}

			return bRet;
		}
		/// <summary>
		/// Same extraction, but from the live ServerAccess, as used on reconnect. Returns false
		/// when ServerAccess or its UserInfo is null.
		/// </summary>
		bool TryGetUserAndServer( out string a_userId, out string a_serverId )
		{
			bool bRet= false;
			a_userId = string.Empty;
			a_serverId = string.Empty;

			try
			{
				if( this.ServerAccess!=null && this.ServerAccess.UserInfo!=null )
				{
					if( !string.IsNullOrEmpty(this.ServerAccess.UserInfo.UcUsername) )
					{
						a_userId = this.ServerAccess.UserInfo.UcUsername;
					}
					if( !string.IsNullOrEmpty(this.ServerAccess.ServerInfo.ServerAddress) )
					{
						a_serverId = this.ServerAccess.ServerInfo.ServerAddress;
					}

					bRet = true;
				}
			}
			catch( Exception exc )
			{
				this.CltLog.ERROR(()=>exc);
				bRet = false;
			}

			return bRet;
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	InterfaceVersion: Reminder list support implemented for V09 server only !!! ================================
		public ATClientVersionInfo InterfaceVersion
		{
			get
			{
				try
				{
					// Any exception while reading ClientVersion, such as when ServerAccess is null
					// in offline mode, is logged and 0 is returned instead of being thrown.
					return this.ServerAccess.ClientVersion;
				}
				catch( Exception exc )
				{
					this.CltLog.ERROR( exc );
					return 0;
				}
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	Event OnLocalConfigSectionChanged
		void OnLocalConfigSectionChanged( CCUserSettings a_ccUserSettings, PropertyChangedEventArgs a_propertyChangedEventArgs )
		{
			try
			{
				CltLog.TRACE( ()=>
					$"OnLocalConfigSectionChanged for {UserId} / {ServerId}" );
				// A non-null new section is handed over together with the settings' user and
				// server; ReadFromConfigFile then decides whether it belongs to the current
				// identity and whether it was read before. A null section clears the cache.
				var args = a_propertyChangedEventArgs.OfType<CCSectionReminderAppDataLocal>();
				if( args.NewValue!=null )
				{
					this.ReadFromConfigFile( args.NewValue, a_ccUserSettings.UserId, a_ccUserSettings.ServerId );
				}
				else
				{
					//-------------------------------------
					// remund list reseted --> reset my cache
					//-------------------------------------
					UpdateCache_FullSync( null );
				}
			}
			catch( Exception exc )
			{
				// Exceptions are only traced here, so this change handler never throws back into
				// the observer.
				CltLog.TRACE( ()=>
					$"OnLocalConfigSectionChanged: Exception: {exc}" );
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	StartPushRemindersAsync()
		async Task StartPushRemindersAsync( )
		{
			try
			{
				CltLog.TRACE( ()=> $"Start push reminders on server, user {UserId} / {ServerId}" );

				// Unlike the add, complete and delete calls, this one returns quietly when
				// disconnected or when the server is too old.
				if(!ServerAccess.IsConnected )
				{
					return;
				}

				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					//-------------------------------------
					//  check server version
					//-------------------------------------
					CltLog.TRACE( ()=>
						$"Wrong server version < {ATClientVersionInfo.Version_9} -> cannot start push reminders on server" );
					return;
				}

				// The server answers true when this call created the push list and false when a
				// list already existed.
				if( await ServerAccess.Interface.StartPushRemindersAsync().ContinueWithThreadPool() )
				{
					CltLog.TRACE( ()=>
						$"First client started -> Push reminders list on server created, user {UserId} / {ServerId}" );
				}
				else
				{
					CltLog.TRACE( ()=>
						$"Push reminders list already exists on server, user {UserId} / {ServerId}" );
				}
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	GetReminderListAsync()
		async Task GetReminderListAsync( )
		{
			try
			{
				CltLog.TRACE( ()=>
					$"Get reminder list from server for {UserId} / {ServerId}" );

				//-----------------------------------------------------
				//	check state
				//-----------------------------------------------------
				if(!ServerAccess.IsConnected )
				{
					// Needs a live connection. The server's full list replaces the cache through
					// ApplyDataFromServer and UpdateCache_FullSync, which also raise
					// OnReminderCacheChanged. This is also the recovery path whenever timestamps
					// disagree.
					throw new USMException( ATConnectionException.ServerNotAvailable().OriginalResourceString );
				}

				//-----------------------------------------------------
				//	Get remind list from server and update my cache
				//-----------------------------------------------------
				ApplyDataFromServer( await ServerAccess.Interface.GetReminderListAsync().ContinueWithThreadPool() );
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	SynchronizeAsync()
		async Task SynchronizeAsync( string a_clientTimestamp )
		{
			// A null timestamp is sent as an empty string.
			if( a_clientTimestamp==null )
			{
				a_clientTimestamp = string.Empty;
			}

			try
			{
				CltLog.TRACE( ()=>
					$"Synchronize reminder list with server, user {UserId} / {ServerId}" );

				if( !ServerAccess.IsConnected )
				{
					throw new USMException( ATConnectionException.ServerNotAvailable().OriginalResourceString );
				}

				var data = await GetSynchronizeData( a_clientTimestamp ).ContinueWithThreadPool();
				if( data == null )
				{
					throw new Exception( "a_data" );
				}

				TraceCacheToCltLog( data, "From 'SynchronizeAsync'", out string sLog );

				// When the server reports IsSynchronized, the cache already matches the server; it
				// is left untouched and no change event is raised here.
				if( !data.IsSynchronized )
				{
					UpdateCache_FullSync( data );
				}

				CltLog.TRACE( ()=>
					$"Synchronize reminder list succeeded, user {UserId} / {ServerId}" );
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}

		private async Task<USMReminderFullSyncData> GetSynchronizeData(string a_clientTimestamp)
		{
			USMReminderFullSyncData fullSyncData;
			// Servers below Version_8 return everything in one call; newer servers answer in
			// pages.
			if( ServerAccess.ClientVersion < ATClientVersionInfo.Version_8 )
			{
				fullSyncData = await ServerAccess.Interface.SynchronizeAsync(a_clientTimestamp).ContinueWithThreadPool();
			}
			else
			{
				// A fresh GUID names this paged request, so the following Synchronize2More calls
				// continue the same transfer.
				string id = Guid.NewGuid().ToString();
				var tupel = await ServerAccess.Interface.Synchronize2Start(a_clientTimestamp, id).ContinueWithThreadPool();

				fullSyncData = tupel.Item1;
				bool pending = tupel.Item2;
				while (pending)
				{
					// server recognizes by access name that this client is still requesting the data
					var nextPage = await ServerAccess.Interface.Synchronize2More(id).ContinueWithThreadPool();
					var more = nextPage.Item1;

					// Paging stops when the server says nothing is pending or sends a null or
					// empty page. For example: start answers pending, page 1 holds 3 entries and
					// says pending, page 2 is empty, so two follow-up calls are made.
					pending = nextPage.Item2 && more != null && more.Any();
					// TryAdd keeps the first copy if a page repeats an id that is already
					// collected.
					more?.ForEach(a_r => fullSyncData.ReminderCollection.TryAdd(a_r.Key, a_r.Value));
				}
			}

			return fullSyncData;
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	ApplyDataFromServer()
		void ApplyDataFromServer( USMReminderFullSyncData a_data )
		{
			try
			{
				// Unlike UpdateCache_FullSync, where null means "clear the cache", a null answer
				// from the server is treated as an error here.
				if( a_data==null )
				{
					throw new ArgumentNullException( nameof(a_data) );
				}

				CltLog.TRACE( ()=>
					$"ApplyDataFromServer for {UserId} / {ServerId}" );

				this.TraceCacheToCltLog( a_data, "From 'ApplyDataFromServer'", out string sLog );
				this.UpdateCache_FullSync( a_data );

				CltLog.TRACE( ()=>
					$"ApplyDataFromServer succeeded! User {UserId} / {ServerId}" );
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>$"ApplyDataFromServer: Exception '{exc}'" );
				throw;
			}
		}

		private void FireOnReminderCacheChanged()
		{
			// Every path that updates the cache ends by raising this event; SaveInvoke is called
			// on the event field even when there are no subscribers.
			this.OnReminderCacheChanged.SaveInvoke(this, EventArgs.Empty);
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	AddOrUpdateReminderAsync()
		public async Task<List<USMReminderEntry>> AddOrUpdateReminderAsync(USMReminderEntry a_reminder)
		{
			if( a_reminder==null )
			{
				throw new ArgumentNullException( nameof(a_reminder) ); 
			}

			try
			{
				CltLog.TRACE( ()=>
					$"AddOrUpdateReminderAsync: Reminder '{a_reminder}' on server for {UserId} / {ServerId}" );

				//-----------------------------------------------------
				//	check state
				//-----------------------------------------------------
				if(!ServerAccess.IsConnected )
				{
					throw new USMException( ATConnectionException.ServerNotAvailable().OriginalResourceString );
				}
				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					CltLog.TRACE( ()=>
						$"Wrong server version < {ATClientVersionInfo.Version_9} -> reminder list disabled" );
					throw new USMException( ResX.Ids_ServerVersionCheck_ServerIsTooOldObj );
				}

				// The caller's own entry is changed to UTC before sending; a null DueDate stays
				// null.
				a_reminder.DueDate = a_reminder.DueDate?.ToUniversalTime();
				USMReminderListSyncData syncData = await ServerAccess.Interface.AddOrUpdateReminderAsync(a_reminder).ContinueWithThreadPool();
				// A missing or empty list, or any null entry in the server's answer, counts as
				// "not saved", and the cache is not touched.
				if( syncData.Reminders==null ||
					!syncData.Reminders.Any() ||
					syncData.Reminders.Any(a_rem=>a_rem==null) )
				{
					throw new USMException( ResX.Ids_ReminderNotSavedObj );
				}

				// Returns the instances now held in the cache, not the objects the server sent
				// back.
				return await UpdateCache_OnAddUpdateReminderAsync( syncData ).ContinueWithThreadPool();
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	SetDoneReminderAsync()
		public async Task<List<USMReminderEntry>> SetDoneReminderAsync( List<Guid> a_ids)
		{
			if( a_ids==null )
			{
				throw new ArgumentNullException( nameof(a_ids) ); 
			}

			try
			{
				CltLog.TRACE( ()=>
					$"SetDoneReminderAsync: Reminders '{string.Join( ",", a_ids)}' on server for {UserId} / {ServerId}" );

				//-----------------------------------------------------
				//	check state
				//-----------------------------------------------------
				if(!ServerAccess.IsConnected )
				{
					throw new USMException( ATConnectionException.ServerNotAvailable().OriginalResourceString );
				}
				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					CltLog.TRACE( ()=>
						$"Wrong server version < {ATClientVersionInfo.Version_9} -> reminder list disabled" );
					throw new USMException( ResX.Ids_ServerVersionCheck_ServerIsTooOldObj );
				}

				// Marks the given ids as done on the server; the answer is checked and merged
				// exactly as in AddOrUpdateReminderAsync.
				USMReminderListSyncData syncData = await ServerAccess.Interface.CompleteReminderAsync(a_ids).ContinueWithThreadPool();
				if( syncData.Reminders==null ||
					!syncData.Reminders.Any() ||
					syncData.Reminders.Any(a_rem=>a_rem==null) )
				{
					throw new USMException( ResX.Ids_ReminderNotSavedObj );
				}

				return await UpdateCache_OnAddUpdateReminderAsync( syncData ).ContinueWithThreadPool();
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	SetNotDoneReminderAsync()
		public async Task<List<USMReminderEntry>> SetNotDoneReminderAsync( List<Guid> a_ids)
		{
			if( a_ids==null )
			{
				throw new ArgumentNullException( nameof(a_ids) ); 
			}

			try
			{
				CltLog.TRACE( ()=>
					$"SetNotDoneReminderAsync: Reminders '{string.Join( ",", a_ids)}' on server for {UserId} / {ServerId}" );

				//-----------------------------------------------------
				//	check state
				//-----------------------------------------------------
				if(!ServerAccess.IsConnected )
				{
					throw new USMException( ATConnectionException.ServerNotAvailable().OriginalResourceString );
				}
				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					CltLog.TRACE( ()=>
						$"Wrong server version < {ATClientVersionInfo.Version_9} -> reminder list disabled" );
					throw new USMException( ResX.Ids_ServerVersionCheck_ServerIsTooOldObj );
				}

				// Clears the done state on the server, followed by the same check and merge as for
				// completing.
				USMReminderListSyncData syncData= await ServerAccess.Interface.UnCompleteReminderAsync(a_ids).ContinueWithThreadPool();
				if( syncData.Reminders==null ||
					!syncData.Reminders.Any() ||
					syncData.Reminders.Any(a_rem=>a_rem==null) )
				{
					throw new USMException( ResX.Ids_ReminderNotSavedObj );
				}

				return await UpdateCache_OnAddUpdateReminderAsync( syncData ).ContinueWithThreadPool();
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	DeleteReminderAsync()
		public async Task DeleteReminderAsync( List<Guid> a_ids)
		{
			try
			{
				CltLog.TRACE( ()=>
					$"DeleteReminderAsync: Reminders '{string.Join( ",", a_ids)}' on server for {UserId} / {ServerId}" );

				//-----------------------------------------------------
				//	check state
				//-----------------------------------------------------
				if(!ServerAccess.IsConnected )
				{
					throw new USMException( ATConnectionException.ServerNotAvailable().OriginalResourceString );
				}
				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					CltLog.TRACE( ()=>
						$"Wrong server version < {ATClientVersionInfo.Version_9} -> reminder list disabled" );
					throw new USMException( ResX.Ids_ServerVersionCheck_ServerIsTooOldObj );
				}

                // Each id in the server's answer is then removed from the cache, and the timestamp
                // is checked as in the other merges.
                USMReminderIdsListSyncData syncData = await ServerAccess.Interface.DeleteReminderAsync(a_ids).ContinueWithThreadPool();
                await UpdateCache_OnDeleteReminderAsync( syncData ).ContinueWithThreadPool();
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				throw;
			}
		}
		#endregion


		//-----------------------------------------------------------------------------------------------------------------
		#region	UpdateReminders()
		public async void UpdateReminders( USMReminderListSyncData a_syncData )
		{
			// Server callback for reminders changed by any client. Because it is async void,
			// exceptions cannot reach the caller, so they are logged here.
			try
			{
				CltLog.TRACE( ()=>
					$"Event 'UpdateReminders' from server for {UserId} / {ServerId}, {a_syncData}" );
				await UpdateCache_OnAddUpdateReminderAsync( a_syncData ).ContinueWithThreadPool();
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=> 
					$"Event 'UpdateReminders'. Exception: {exc}" );
			}
		}
		#endregion
		#region	DeleteReminders()
		public async void DeleteReminders( USMReminderIdsListSyncData a_syncData )
		{
			try
			{
				CltLog.TRACE( ()=>
					$"Event 'DeleteReminders' from server for {UserId} / {ServerId}, {a_syncData}" );

				// Server callback for deletions; it is merged like a local delete, and exceptions
				// are logged for the same async void reason.
				await UpdateCache_OnDeleteReminderAsync( a_syncData ).ContinueWithThreadPool();
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=> 
					$"Event 'DeleteReminders'. Exception: {exc}" );
			}
		}
		#endregion
		#region	PushReminders()
		public async void PushReminders( USMReminderIdsListSyncData a_syncData )
		{
			try
			{
				CltLog.TRACE( ()=>
					$"Event 'PushReminders' from server for {UserId} / {ServerId}, {a_syncData}" );

				//-----------------------------------------------------
				//	check client timestamp
				//	if it differs, get the timestamp list from server to sync
				//-----------------------------------------------------
				string sClientTimestamp = Cache.Timestamp;
				if( a_syncData.CurrentTimestamp!=sClientTimestamp )
				{
					CltLog.TRACE( ()=>
						"Event 'PushReminders': Client timestamp " +
						$"{sClientTimestamp} != {a_syncData.CurrentTimestamp} " +
						"-> get entire reminder list from server" );

					await this.GetReminderListAsync().ContinueWithThreadPool();
				}

				// Subscribers get only the ids (Item1 of each tuple) and read the details from
				// Cache, which has just been brought up to date.
				OnPushReminders?.Invoke( this, new PushRemindersEventArgs
				{
					PushList = a_syncData.Reminders.Select( a_r=>a_r.Item1 ).ToList(),
				});
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=> 
					$"Event 'PushReminders'. Exception: {exc}" );
			}
		}
		#endregion
		#region	PushRemindersEventArgs
		public class PushRemindersEventArgs: EventArgs
		{
			/// <summary>
			/// Ids of the reminders the server pushed.
			/// </summary>
			public List<Guid> PushList
			{
				get;
				set;
			}
		}
		#endregion
		#region	OnPushReminders
		/// <summary>
		/// Raised after PushReminders has refreshed the cache, if that was needed.
		/// </summary>
		public event EventHandler<PushRemindersEventArgs> OnPushReminders;
		#endregion

		//-----------------------------------------------------------------------------------------------------------------

		public event EventHandler OnReminderCacheChanged;

		//-----------------------------------------------------------------------------------------------------------------

		public USMReminderFullSyncData Cache
		{
			// Holds the reminder collection and the server timestamp it was last synced to; it is
			// replaced only by mutating its contents.
			get;
			private set;
		}

		//-----------------------------------------------------------------------------------------------------------------
		#region	Dispose()
		public void Dispose( )
		{
			// The finalizer is suppressed after a full dispose.
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool a_disposing )
		{
			// Guards against a second teardown; InitAsync resets the flag so a re-initialized
			// client can be disposed again.
			if( !m_disposed )
			{
				m_disposed = true;

				ATCSServices.SafeDispose( this.PropertyObserver, a_disposing );

				try
				{
					if( this.ServerAccess!=null )
					{
						// The connection handlers are detached only on the disposing path, before
						// the wrapper itself is disposed.
						if( a_disposing )
						{
							this.ServerAccess.OnConnected    -= this.ServerAccess_OnConnected;
							this.ServerAccess.OnDisconnected -= this.ServerAccess_OnDisconnected;
						}
						ATCSServices.SafeDispose( this.ServerAccess, a_disposing );
						// Cleared so InitAsync, InterfaceVersion and TryGetUserAndServer see that
						// no connection exists.
						this.ServerAccess = null;
					}
				}
				catch
				{
				}
			}
		}
		#endregion

		/// <summary>
		/// A disconnect is only traced; the cache stays as it is until the next connect resyncs it.
		/// </summary>
		private void ServerAccess_OnDisconnected( object sender, ATEventArg<string> e )
		{
			CltLog.TRACE( ()=>
				$"On server disconnected for {UserId} / {ServerId}" );
		}

		//-----------------------------------------------------------------------------------------------------------------
		#region	Event ServerAccess_OnConnected()
		async void ServerAccess_OnConnected( object sender, ATEventArg<bool> e )
		{
			try
			{
				CltLog.TRACE( ()=> $"On server connected for {UserId} / {ServerId}" );

				var watch = new Stopwatch();
				watch.Start();

				//-------------------------------------
				// get user / serverInfo from ServerAccess.
				//-------------------------------------
				string userId;
				string serverId;
				// On reconnect the identity comes from the live connection, because the user or
				// server may have changed since InitAsync.
				if( !this.TryGetUserAndServer(out userId, out serverId) )
				{
					throw new Exception( "Could not get user/serverInfo from ServerAccess" );
				}

				// If either identity part changed, for example the same user on a different
				// server, the cache is cleared, so the new account never shows the previous
				// account's reminders.
				if( userId!=UserId || serverId!= ServerId )
				{
					this.CltLog.TRACE(
						()=> $"On server connected: User / Server changed to {userId} / {serverId}, clear cache" );
					using( this.SuspendPropertyChanged() )
					{
						lock( m_syncRoot )
						{
							this.UserId = userId;
							this.ServerId = serverId;
						}
					}
					// do not read configfile here again - this is critical: it could take the account of the previous session!
					// server should always be accessible --> do not read the config file!!!
					this.UpdateCache_FullSync( null );
				}

				// Against a server below Version_9 the reconnect stops here, leaving the cache as
				// it is or empty after an identity change.
				if( this.InterfaceVersion < ATClientVersionInfo.Version_9 )
				{
					watch.Stop();
					this.CltLog.TRACE(
						()=> $"Wrong server version < {ATClientVersionInfo.Version_9} -> reminder list disabled (elapsed {watch.ElapsedMilliseconds} ms)" );
					return;
				}

				// Offline clients never get here with a connection; online clients resync first,
				// then announce the cache, then start the server's push list.
				if( this.Flags.HasFlag( InitFlag.Online ) )
				{
					if(this.Flags.HasFlag( InitFlag.SaveOnlyOnServer ) )
					{
						await this.GetReminderListAsync().ContinueWithThreadPool();
					}
					else
					{
						await this.SynchronizeAsync(this.Cache.Timestamp).ContinueWithThreadPool();
					}
					// Raised even when the server reported no change, so views refresh after every
					// reconnect.
					this.FireOnReminderCacheChanged();
					await this.StartPushRemindersAsync().ContinueWithThreadPool();
				}

				watch.Stop();
				this.CltLog.TRACE(
					()=> $"Succeeded! On server connected for {UserId} / {ServerId}, elapsed {watch.ElapsedMilliseconds} ms" );
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------

		#region	ReadFromConfigFile
		void ReadFromConfigFile ( CCSectionReminderAppDataLocal     a_localSection,   string a_cfgUserId, string a_cfgServerId )
		{
			try
			{
				// Loads the cache from the section's serialized OfflineCache. Every failure is
				// logged and swallowed, so the earlier cache stays.
				CltLog.TRACE( ()=>
					$"Read reminder list from CCSectionReminderAppDataLocal for {UserId} / {ServerId}" );

				//-------------------------------------
				//  check args
				//-------------------------------------
				if( a_localSection==null )
				{
					throw new ArgumentNullException( nameof(a_localSection) );
				}

				//-------------------------------------
				//	check if sections belongs to correct user/server
				//-------------------------------------
				var sectionKey = a_localSection.SettingsKey;
				CltLog.TRACE( ()=>
					$"CCSectionReminderAppDataLocal belongs to {sectionKey} ({a_cfgUserId} / {a_cfgServerId})" );

				// A section owned by another user or server is ignored, which keeps one account's
				// offline list out of another's cache.
				if( a_cfgUserId!=UserId || a_cfgServerId!=ServerId )
				{
					CltLog.TRACE(()=>"Reminder list not read!");
					return;
				}

				//-------------------------------------
				// check if this configfile was read before
				//-------------------------------------
				string configfileIdentification = string.Join( "|", a_cfgUserId, a_cfgServerId );
				// The marker is the user and server joined by a bar, for example "u1|srv1". Once a
				// pair was read, later section changes for the same pair do not overwrite the
				// cache, which by then may be newer from the server.
				if( configfileIdentification == m_readFromConfigFileLastRead )
				{
					CltLog.TRACE(()=>"Reminder list not read! Last read from same user/server => Must not override current cache!");
					return;
				}

				//-------------------------------------
				// deserialize the offline cache
				//-------------------------------------
				string sSerializedCache = a_localSection.OfflineCache;
				// An empty or undecodable section gives null, which UpdateCache_FullSync turns
				// into a cleared cache.
				USMReminderFullSyncData dataRead = Deserialize(sSerializedCache);
				this.TraceCacheToCltLog( dataRead, "From 'ReadLocalConfigFile'", out string sLog );

				// The marker is set before the update, even when the data read was null.
				m_readFromConfigFileLastRead = configfileIdentification;

				this.UpdateCache_FullSync(dataRead);
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
			}
		}
		#endregion
		#region	SaveToLocalConfigSection
		public void SaveToLocalConfigSection (
			CCSectionReminderAppDataLocal		a_localSection,
			string								a_cfgUserId,
			string								a_cfgServerId )
		{
			// Server-only clients never write a local copy.
			if( this.Flags.HasFlag(InitFlag.SaveOnlyOnServer) )
			{ return; }

			try
			{
				CltLog.TRACE( ()=>
					$"Saving reminder list to CCSectionReminderAppDataLocal for {UserId} / {ServerId}" );

				//-------------------------------------
				//  check args
				//-------------------------------------
				if( a_localSection==null )
				{
					throw new ArgumentNullException( nameof(a_localSection) );
				}

				//-------------------------------------
				//	check if sections belongs to correct user/server
				//-------------------------------------
				var sectionKey = a_localSection.SettingsKey;
				CltLog.TRACE( ()=>
					$"CCSectionReminderAppDataLocal belongs to {sectionKey} ({a_cfgUserId} / {a_cfgServerId})" );

				// Like reading, writing is refused when the section belongs to another user or
				// server.
				if( a_cfgUserId!=UserId || a_cfgServerId!=ServerId )
				{
					CltLog.TRACE(()=>"Reminder list not saved!");
					return;
				}

				//-------------------------------------
				//  serialize
				//-------------------------------------
				string sSerializedCache;
				string sLog;
				// Serializing and building the log text happen under the lock, so both describe
				// the same state of the cache.
				lock( m_syncRoot )
				{
					this.TraceCacheToCltLog( Cache, "From 'SaveToConfigFile'", out sLog );
					sSerializedCache = Serialize(Cache);
				}

				//-------------------------------------
				// save config section
				//-------------------------------------
				this.SaveConfigSection(a_localSection, sSerializedCache, sLog);

				//-------------------------------------
				//  done
				//-------------------------------------
				CltLog.TRACE( ()=>
					$"Reminder list successfully saved. {sLog}" );
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
			}
		}

		/// <summary>Saves this.Cache to the given config section, if the cache has changed.</summary>
		private void SaveConfigSection(CCSectionReminderAppDataLocal a_localSection, string a_serializedOfflineCache, string a_log)
		{
			//-------------------------------------
			//	save into config file
			//-------------------------------------
			if( string.CompareOrdinal(a_localSection.OfflineCache, a_serializedOfflineCache) != 0 )
			{
				// Changes and commits a snapshot of the section, and only when the new text
				// differs ordinally from the stored text, so unchanged caches cause no write.
				var ccSection = a_localSection.GetSnapshot();
				ccSection.OfflineCache = a_serializedOfflineCache;
				ccSection.Log = a_log;
				ccSection.CommitChangesAsync();
			}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	TraceCacheToCltLog()
		void TraceCacheToCltLog( USMReminderFullSyncData a_data, string a_source, out string a_log )
		{
			// a_log stays empty when the data is null or its ToString fails; trace failures are
			// swallowed so they cannot break a sync.
			a_log = string.Empty;
			try
			{
				if( a_data == null )
				{
					CltLog.TRACE( ()=>$"{a_source}. Cache is null" );
					return;
				}

				var sLog = a_data.ToString();
				a_log = sLog;
				CltLog.TRACE( ()=>$"{a_source}. {sLog}" );
			}
			catch{}
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------
		#region	Serialize()
		string Serialize(USMReminderFullSyncData a_offlineCache)
		{
			// DataContract XML is written into memory, then compressed into a string for the
			// section. Returns null if any step fails.
			string sRet = null;

			try
			{
				//-------------------------------------
				//	write uncompressed data into memory stream
				//-------------------------------------
				var serializer = CreateSerializer();
				using( var memoryStream = new MemoryStream() )
				{
					serializer.WriteObject(memoryStream, a_offlineCache);
					// rewind
					memoryStream.Position = 0;

					//-------------------------------------
					//	get plain byte array and compress this data
					//-------------------------------------
					sRet = ATCompressionService.CompressString(memoryStream.ToArray());
				}
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
			}

			return sRet;
		}
		#endregion

		#region	Deserialize()
		USMReminderFullSyncData Deserialize( string a_serializedData )
		{
			USMReminderFullSyncData cache = null;
			// Reverses Serialize. An empty input, an empty decompression result, an exception, or
			// an object of another type (through the as cast) all give null.
			if( string.IsNullOrEmpty(a_serializedData) )
			{
				return null;
			}

			try
			{
				//-------------------------------------
				//	first decompress
				//-------------------------------------
				var decompressedBytes = ATCompressionService.DecompressStringAsBytes( a_serializedData );
				if( decompressedBytes!=null && decompressedBytes.Length > 0 )
				{
					//-------------------------------------
					//	decompress data then deserialize (now it is uncompressed) from memory Stream
					//-------------------------------------
					var serializer = CreateSerializer();
					using( var memoryStream = new MemoryStream(decompressedBytes) )
					{
						memoryStream.Position = 0;
						cache = serializer.ReadObject(memoryStream) as USMReminderFullSyncData;
					}
				}

				return cache;
			}
			catch( Exception exc )
			{
				CltLog.ERROR( ()=>exc );
				return null;
			}
		}
		#endregion
        private DataContractSerializer CreateSerializer()
        {
            // Both directions use the same settings; USMReminderEntry is a known type so the
            // entries inside the collection can be read and written.
            var type = typeof(USMReminderFullSyncData);
            var srzSettings = new DataContractSerializerSettings();
            srzSettings.PreserveObjectReferences = false;
            srzSettings.KnownTypes = new[] { typeof(USMReminderEntry) };
            return new DataContractSerializer(type, srzSettings);
        }

        //-----------------------------------------------------------------------------------------------------------------
        void ClearCache( )
		{
			// Also called from inside UpdateCache_FullSync's lock; the lock statement allows
			// re-entry on the same thread, so the nested lock does not block.
			CltLog.TRACE( ()=>
				$"ClearCache for {UserId} / {ServerId}" );

			lock( m_syncRoot )
			{
				this.Cache.Clear();
			}
		}

		#region	UpdateCache_OnAddUpdateReminderAsync()
		async Task<List<USMReminderEntry>> UpdateCache_OnAddUpdateReminderAsync( USMReminderListSyncData a_syncData )
		{
			try
			{
				//-------------------------------------
				//	check args
				//-------------------------------------
				if( a_syncData == null )
				{
					// CurrentTimestamp may be empty but not null; an empty value merges the
					// entries without moving the timestamp.
					throw new ArgumentNullException( nameof(a_syncData) );
				}
				if( a_syncData.CurrentTimestamp == null )
				{
					throw new ArgumentException( nameof(a_syncData.CurrentTimestamp) );
				}
				if( a_syncData.Reminders == null )
				{
					throw new ArgumentException( nameof(a_syncData.Reminders) );
				}

				CltLog.TRACE( ()=> 
					$"UpdateCache_OnAddUpdateReminderAsync for {UserId} / {ServerId}. Begin: {a_syncData}" );

				//-------------------------------------
				//	Add/update reminders
				//-------------------------------------
				List<USMReminderEntry>	reminders			= new();
				bool					isTimestampNotEqual = false;
				string					sClientTimestampPrev= string.Empty;
				int						nReminders			= 0;

				lock( m_syncRoot )
				{
					foreach( var reminderNew in a_syncData.Reminders )
					{
						// When an entry with that id already exists, its data is copied into it
						// and the existing instance is kept, so outside references see the update.
						// The list collects these instances.
						reminders.Add( this.Cache.ReminderCollection.AddOrUpdate(
							reminderNew.Id, reminderNew,
							(a_k,a_oldValue)=>
							{
								// ATTENTION: Sync collection.....so "a_oldValue" and "reminderNew" are different instances although they have the same ID !
								a_oldValue.CopyData( reminderNew );
								return a_oldValue;
							} ));
					}

					//-------------------------------------
					//	Check client timestamp
					//	If it differs, get the timestamp list from server to sync
					//	Prevent infinite calls! This method is called recursively!
					//-------------------------------------
					sClientTimestampPrev= Cache.Timestamp;
					// The timestamp moves forward only on an unbroken chain: cache "A", previous
					// "A", current "B" makes the cache "B". With previous "C", the cache stays "A"
					// and a full fetch follows.
					isTimestampNotEqual = a_syncData.PreviousTimestamp != sClientTimestampPrev;
					if( !string.IsNullOrEmpty(a_syncData.CurrentTimestamp) && !isTimestampNotEqual )
					{
						Cache.Timestamp = a_syncData.CurrentTimestamp;
					}

					//-------------------------------------
					//	Return
					//-------------------------------------
					nReminders = Cache.ReminderCollection.Count;
				}

				CltLog.TRACE( ()=>
					$"UpdateCache_OnAddUpdateReminderAsync: Fire OnReminderCacheChanged for {UserId} / {ServerId}, {nReminders} reminders in cache" );
				// Raised for the merged entries even when a full fetch follows; that fetch raises
				// the event again.
				this.FireOnReminderCacheChanged();

				if( isTimestampNotEqual )
				{
					CltLog.TRACE( ()=>
						"UpdateCache_OnAddUpdateReminderAsync: Client timestamp " +
						$"{sClientTimestampPrev} != {a_syncData.PreviousTimestamp ?? "null"} " +
						"-> get entire reminder list from server"
						);
					// The full fetch goes through UpdateCache_FullSync, which takes the server
					// timestamp directly and does not fetch again, so the recovery ends after one
					// round.
					await this.GetReminderListAsync().ContinueWithThreadPool();
				}
					
				return reminders;
			}
			catch( Exception exc )
			{
				CltLog.ERROR("UpdateCache_OnAddUpdateReminderAsync: Exception '{0}'", exc );
				throw;
			}
		}
		#endregion

		#region	UpdateCache_OnDeleteReminderAsync()
		async Task UpdateCache_OnDeleteReminderAsync( USMReminderIdsListSyncData a_syncData )
		{
			try
			{
				//-------------------------------------
				//	check args
				//-------------------------------------
				if( a_syncData == null )
				{
					throw new ArgumentNullException( nameof(a_syncData) );
				}
				// Reminders is read without its own null check; the ids to remove are Item1 of
				// each tuple.
				if( a_syncData.CurrentTimestamp==null )
				{
					throw new ArgumentException( nameof(a_syncData.CurrentTimestamp) );
				}

				CltLog.TRACE( ()=>
					$"UpdateCache_OnDeleteReminderAsync for {UserId} / {ServerId}. Begin: {a_syncData}" );

				//-------------------------------------
				//	Delete reminders
				//-------------------------------------
				bool	isTimestampNotEqual = false;
				string	sClientTimestampPrev= string.Empty;
				int		nReminders			= 0;
				
				lock( m_syncRoot )
				{
					foreach( var reminder in a_syncData.Reminders )
					{
						// Ids missing from the cache are skipped without error.
						Cache.ReminderCollection.TryRemove( reminder.Item1, out _ );
					}

					//-------------------------------------
					//	Check client timestamp
					//	If it differs, get the timestamp list from server to sync
					//	Prevent infinite calls! This method is called recursively!
					//-------------------------------------
					sClientTimestampPrev= Cache.Timestamp;
					// Same timestamp chain rule as for add and update, with a full fetch when the
					// chain breaks.
					isTimestampNotEqual = a_syncData.PreviousTimestamp != sClientTimestampPrev;
					if( !string.IsNullOrEmpty(a_syncData.CurrentTimestamp) && !isTimestampNotEqual )
					{
						Cache.Timestamp = a_syncData.CurrentTimestamp;
					}

					//-------------------------------------
					//	Return
					//-------------------------------------
					nReminders = Cache.ReminderCollection.Count;
				}

				CltLog.TRACE( ()=>
					$"UpdateCache_OnDeleteReminderAsync: Fire OnReminderCacheChanged for {UserId} / {ServerId}, {nReminders} reminders in cache" );
				this.FireOnReminderCacheChanged();

				if( isTimestampNotEqual )
				{
					CltLog.TRACE( ()=>
						"UpdateCache_OnDeleteReminderAsync: Client timestamp " +
						$"{sClientTimestampPrev} != {a_syncData.PreviousTimestamp ?? "null"} " +
						"-> get entire reminder list from server"
						);
					await this.GetReminderListAsync().ContinueWithThreadPool();
				}
			}
			catch( Exception exc )
			{
				CltLog.ERROR("UpdateCache_OnDeleteReminderAsync: Exception '{0}'", exc );
				throw;
			}
		}
		#endregion

		#region	UpdateCache_FullSync()
		/// <summary>
		/// Makes the cache equal to the given data; null means clearing it. Used for server full
		/// lists, sync answers, local sections and identity changes.
		/// </summary>
		void UpdateCache_FullSync( USMReminderFullSyncData a_cache )
		{
			CltLog.TRACE( ()=> 
				$"UpdateCache_FullSync for {UserId} / {ServerId}" );

			//-------------------------------------
			//	read file or get server data
			//-------------------------------------
			int nEntries= 0;

			lock( m_syncRoot )
			{
				// Null comes from an emptied section, a failed deserialization, or a changed
				// identity on reconnect.
				if( a_cache==null )
				{
					this.ClearCache();
				}
				else
				{
					//-------------------------------------
					//	Timestamps differ; find out removed items
					//-------------------------------------
					var removedIds = this.Cache.ReminderCollection.Keys.Except(a_cache.ReminderCollection.Keys);

					//-------------------------------------
					//	Add new items
					//-------------------------------------
					foreach( USMReminderEntry reminderNew in a_cache.ReminderCollection.Values )
					{
						// For example, cache {1,2,3} and new data {2,3,4}: 4 is added, 2 and 3 are
						// updated in place, and 1 is removed by the loop below.
						Cache.ReminderCollection.AddOrUpdate(
							reminderNew.Id, reminderNew,
							(k ,oldValue)=>
							{
								// ATTENTION: Sync collection.....so "oldValue" and "reminderNew" are different instances although they have the same ID !
								oldValue.CopyData( reminderNew );
								return oldValue;
							} );
					}

					//-------------------------------------
					//	Remove old items
					//-------------------------------------
					foreach( var removedId in removedIds )
					{
						// The removal set is the old keys minus the new keys, so entries added by
						// the loop above are never among them.
						Cache.ReminderCollection.TryRemove( removedId, out _ );
					}

					//-------------------------------------
					//	Return
					//-------------------------------------
					nEntries= Cache.ReminderCollection.Count;

					// Unlike the incremental merges, a full sync takes the given timestamp without
					// checking it against the previous one.
					Cache.Timestamp = a_cache.Timestamp;
				}
			}

			CltLog.TRACE( ()=>
				$"UpdateCache_FullSync: Fire OnReminderCacheChanged for {UserId} / {ServerId}, {nEntries} entries in cache" );
			FireOnReminderCacheChanged();
		}
		#endregion

		//-----------------------------------------------------------------------------------------------------------------

		async Task Test_AddReminder( )
		{
			USMReminderEntry syncData = new(Guid.NewGuid())
			{
				Created				= DateTime.UtcNow,
				ContactCno			= "+49(30)555000-123",
				ContactCompany		= "CALBEREL",
				ContactDisplayName	= "Jane Sample",
				ContactDepartment	= "Marketing",
				Subject				= "Neue Unterlagen anfordern",
				Description			= "Meine Beschreibung",
				DueDate				= DateTime.UtcNow + new TimeSpan(1,1,1,1),
			};

			await this.AddOrUpdateReminderAsync(syncData);
		}
		//-----------------------------------------------------------------------------------------------------------------

		#region	Class members
		readonly object m_syncRoot = new object();
		/// <summary>
		/// Set by Dispose, and reset by InitAsync before it builds new resources.
		/// </summary>
		bool m_disposed;
		/// <summary>
		/// The user|server pair whose section was last loaded; empty until the first successful
		/// read.
		/// </summary>
		string m_readFromConfigFileLastRead = string.Empty;
		/// <summary>
		/// Null before InitAsync, in offline mode and after Dispose; code that reads it without a
		/// null check runs only when the Online flag is set.
		/// </summary>
		private ATContractWrapper< IUSMReminderContract,IUSMReminderCallbackContract> ServerAccess { get; set; }
		/// <summary>
		/// Together with ServerId, this is the identity the cache belongs to; it is checked against
		/// section owners and against the identity seen on reconnect.
		/// </summary>
		private string UserId { get; set; }
		private string ServerId { get; set; }
		/// <summary>
		/// Set once per InitAsync after the checks, so it always holds a legal combination with
		/// Online added when a local-section mode is chosen.
		/// </summary>
		private InitFlag Flags
		{
			get;
			set;
		}
		/// <summary>
		/// Null for server-only clients; disposed by Dispose, which stops section change
		/// notifications.
		/// </summary>
		private ATPropertyObserver PropertyObserver { get; set; }
		#endregion
	}
}
