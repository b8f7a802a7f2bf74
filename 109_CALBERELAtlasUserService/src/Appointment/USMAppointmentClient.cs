/*
 * Keeps one user's appointment cache for one server in step with a server contract and, unless
 * server-only, with a local settings section, and drops entries whose end time has passed.
 * InitAsync resolves the user and server and resets the instance through Dispose(true). It then
 * arms the expiry timer, loads and watches the local section when allowed, and creates the server
 * wrapper when Online is set. On init and on each connect the cache is filled by a full list fetch
 * (server-only) or by a timestamp-based synchronize, after which the server pushes deltas through
 * UpdateAppointments. Cache changes happen under m_syncRoot and re-arm the expiry timer for the
 * next end time; SaveToLocalConfigSection writes the cache back as compressed DataContract XML.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Serialization;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Timers;

namespace CALBEREL.Atlas.UserService.Appointment
{
	/// <summary>
	/// Implements the callback contract because InitAsync passes this instance to the server
	/// wrapper, which then delivers pushed deltas to UpdateAppointments.
	/// </summary>
	public class USMAppointmentClient : ATPropertyChangedBase, IDisposable, IUSMAppointmentCallbackContract
	{
		/// <summary>
		/// Offline may only be used alone, as InitAsync checks. Commander and Web are named
		/// presets: Online, and Online plus SaveOnlyOnServer.
		/// DontUseContainer, UseLocalCache, UseOutlook and UseOffice365 name an online client by
		/// its sources: UseLocalCache keeps the list in the local settings section as well (like
		/// Commander); without it the list comes from the server only (like Web). UseOutlook and
		/// UseOffice365 take only the appointments the Outlook or the Office 365 calendar sync put
		/// on the server (none of them: every source). DontUseContainer: the client is not put
		/// into the Unity container (it never is).
		/// </summary>
		[Flags]
		public enum InitFlag : uint
		{
			None = 0u,
			Offline = 1u,
			Online = 2u,
			SaveOnlyOnServer = 16u,
			DontUseContainer = 64u,
			UseLocalCache = 128u,
			UseOutlook = 256u,
			UseOffice365 = 512u,
			Commander = Online,
			Web = Online | SaveOnlyOnServer
		}

		/// <summary>
		/// InitAsync turns any of these into an online client, adding SaveOnlyOnServer when
		/// UseLocalCache is absent; for example UseOutlook alone (256) becomes 256 | 2 | 16 = 274.
		/// </summary>
		private const InitFlag SourceFlags = InitFlag.DontUseContainer | InitFlag.UseLocalCache | InitFlag.UseOutlook | InitFlag.UseOffice365;

		internal readonly IATLog CltLog;

		private bool m_disposed;

		/// <summary>
		/// Guards Cache, UserId, ServerId and the expiry timer; the timer's Elapsed handler and
		/// server callbacks reach this state from other threads.
		/// </summary>
		private readonly object m_syncRoot = new object();

		/// <summary>
		/// Disposed by Dispose and replaced by a new instance on each InitAsync, so the Elapsed
		/// handler is attached again every time.
		/// </summary>
		private System.Timers.Timer m_timerAppointmentExpired = new System.Timers.Timer();

		/// <summary>
		/// Holds "user/server" of the last local section loaded; ReadFromConfigFile skips a second
		/// load for the same pair so the stored copy cannot overwrite a cache already synced since.
		/// </summary>
		private string m_readFromConfigFileLastRead = string.Empty;

		private ATContractWrapper<IUSMAppointmentContract, IUSMAppointmentCallbackContract> ServerAccess { get; set; }

		public event EventHandler OnAppointmentCacheChanged;

		/// <summary>
		/// The instance is only assigned in the constructor; merges keep existing entry objects and
		/// copy new data into them through CopyData.
		/// </summary>
		public USMAppointmentFullSyncData Cache { get; private set; }

		private string UserId { get; set; }

		private string ServerId { get; set; }

		private InitFlag Flags { get; set; }

		private ATPropertyObserver PropertyObserver { get; set; }

		/// <summary>
		/// Leaves an empty cache and no server access; the client does nothing useful until
		/// InitAsync runs.
		/// </summary>
		public USMAppointmentClient(IATLog a_log)
		{
			CltLog = a_log.Verify<IATLog>();
			UserId = string.Empty;
			ServerId = string.Empty;
			Flags = USMAppointmentClient.InitFlag.None;
			UserId = string.Empty;
			ServerId = string.Empty;
			Cache = new USMAppointmentFullSyncData();
			ServerAccess = null;
			PropertyObserver = null;
		}

		/// <summary>
		/// Can be called again on a live instance: Dispose(true) tears down the previous timer,
		/// observer and server wrapper before new ones are made. Any failure is logged and rethrown
		/// wrapped in a USMException.
		/// </summary>
		public async Task InitAsync(IUnityContainer a_unity, CCUserSettings a_userSettings, InitFlag a_flag = InitFlag.Online)
		{
			try
			{
				if (a_unity == null)
				{
					throw new ArgumentNullException("a_unity");
				}
				if (a_userSettings == null)
				{
					throw new ArgumentNullException("a_userSettings");
				}
				if (a_flag == InitFlag.None)
				{
					throw new ArgumentException("InitFlag.None", "a_flag");
				}
				global::System.Diagnostics.Stopwatch watch = new global::System.Diagnostics.Stopwatch();
				watch.Start();
				string userId;
				string serverId;
				// Succeeds whenever the container resolves a connection state, even if user or
				// server name is empty; those then stay string.Empty.
				if (!TryGetUserAndServer(a_unity, out userId, out serverId))
				{
					throw new Exception("Could not get user/serverInfo from unityContainer");
				}
				CltLog.TRACE(() => "Initialize: User " + userId + ", server " + serverId + ", flags " + a_flag.ToString()) ;
				// Offline combined with anything is rejected: Offline | Online (3) throws, Offline
				// (1) alone passes.
				if (a_flag.HasFlag(InitFlag.Offline) && a_flag != InitFlag.Offline)
				{
					throw new ArgumentOutOfRangeException("a_flag");
				}
				if ((a_flag & SourceFlags) != 0)
				{
					a_flag |= InitFlag.Online;
					if (!a_flag.HasFlag(InitFlag.UseLocalCache))
					{
						a_flag |= InitFlag.SaveOnlyOnServer;
					}
				}
				// Notifications from the base class are held back while the identity fields and
				// flags are reset and resume when the using block ends.
				using (base.SuspendPropertyChanged())
				{
					lock (m_syncRoot)
					{
						UserId = userId;
						ServerId = serverId;
						// Must run before the timer is recreated, because Dispose stops and
						// disposes the current timer; m_disposed is cleared afterwards so a later
						// Dispose still does its work.
						Dispose(true);
						m_disposed = false;
						Flags = a_flag;
						m_timerAppointmentExpired = new System.Timers.Timer();
						m_timerAppointmentExpired.Elapsed += OnTimerElapsed;
						// MinValue arms the timer for one second after the end of today in local
						// time, until a cache update supplies a nearer end time.
						StartTimer(DateTime.MinValue);
						// The local section is read before the server access exists, so its
						// Timestamp is in Cache when SynchronizeAsync runs below.
						if (!Flags.HasFlag(InitFlag.SaveOnlyOnServer))
						{
							ReadFromConfigFile(a_userSettings.AppointmentAppDataLocal, a_userSettings.UserId, a_userSettings.ServerId);
							CltLog.TRACE(() => "Initialize: Register property observer...") ;
							PropertyObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
							// Replacing the AppointmentAppDataLocal section on these settings
							// reloads or clears the cache through OnLocalConfigSectionChanged.
							PropertyObserver.RegisterHandler<CCUserSettings>(CCUserSettings.AppointmentAppDataLocalProperty, OnLocalConfigSectionChanged);
							PropertyObserver.CompleteRegistration();
							PropertyObserver.AddSource(a_userSettings);
							CltLog.TRACE(() => "Initialize: Property observer registered") ;
						}
						if (Flags.HasFlag(InitFlag.Online))
						{
							CltLog.TRACE(() => "Initialize: Create server access...") ;
							// The wrapper receives this instance as callback target; OnConnected
							// repeats the initial load whenever the connection comes up.
							ServerAccess = ATContractWrapper<IUSMAppointmentContract, IUSMAppointmentCallbackContract>.Create(a_unity, this);
							ServerAccess.OnConnected += ServerAccess_OnConnected;
							ServerAccess.OnDisconnected += ServerAccess_OnDisconnected;
							CltLog.TRACE(() => "Initialize: Server access created") ;
						}
					}
				}
				// Appointment calls need a server of at least Version_92; below that only a trace
				// is written and the cache keeps whatever the local section held.
				if (InterfaceVersion >= ATClientVersionInfo.Version_92)
				{
					// When not connected yet, loading waits for ServerAccess_OnConnected.
					if (Flags.HasFlag(InitFlag.Online) && ServerAccess.IsConnected)
					{
						if (Flags.HasFlag(InitFlag.SaveOnlyOnServer))
						{
							await GetAppointmentListAsync().ContinueWithThreadPool();
						}
						else
						{
							// Sends the cache Timestamp, empty for a fresh cache, so the server
							// can answer that the client is already synchronized.
							await SynchronizeAsync(Cache.Timestamp).ContinueWithThreadPool();
						}
					}
					watch.Stop();
					CltLog.TRACE(() => global::System.String.Format("Initialize succeeded! User {0}, server {1}, flags {2}, elapsed {3} ms", UserId, ServerId, a_flag.ToString(), watch.ElapsedMilliseconds)) ;
				}
				else
				{
					watch.Stop();
					CltLog.TRACE(() => global::System.String.Format("Wrong server version < {0} -> appointment list disabled (elapsed {1} ms)", ATClientVersionInfo.Version_92, watch.ElapsedMilliseconds)) ;
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				throw new USMException(ResX.Ids_AppointmentReadErrorObj(""), ex);
			}
		}

		/// <summary>
		/// Any exception from the container or the connection state, including missing user or
		/// server info, is logged and turns into false.
		/// </summary>
		private bool TryGetUserAndServer(IUnityContainer a_unityContainer, out string a_userId, out string a_serverId)
		{
			bool result = false;
			a_userId = string.Empty;
			a_serverId = string.Empty;
			try
			{
				IATClientConnectionStateInfo connectionStateInfo = a_unityContainer.Resolve<IATClientConnectionStateInfo>();
				if (connectionStateInfo != null)
				{
					if (!string.IsNullOrEmpty(connectionStateInfo.UserInfo.UcUsername))
					{
						a_userId = connectionStateInfo.UserInfo.UcUsername;
					}
					if (!string.IsNullOrEmpty(connectionStateInfo.ServerInfo.ServerAddress))
					{
						a_serverId = connectionStateInfo.ServerInfo.ServerAddress;
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Reads the identity from the live server wrapper; used on connect to detect that the user
		/// or server has changed since InitAsync.
		/// </summary>
		private bool TryGetUserAndServer(out string a_userId, out string a_serverId)
		{
			bool result = false;
			a_userId = string.Empty;
			a_serverId = string.Empty;
			try
			{
				if (ServerAccess != null && ServerAccess.UserInfo != null)
				{
					if (!string.IsNullOrEmpty(ServerAccess.UserInfo.UcUsername))
					{
						a_userId = ServerAccess.UserInfo.UcUsername;
					}
					if (!string.IsNullOrEmpty(ServerAccess.ServerInfo.ServerAddress))
					{
						a_serverId = ServerAccess.ServerInfo.ServerAddress;
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Any exception, such as ServerAccess still being null, is logged and reported as
		/// Version_90, which is below the Version_92 every appointment call checks for.
		/// </summary>
		public ATClientVersionInfo InterfaceVersion
		{
			get
			{
				try
				{
					return ServerAccess.ClientVersion;
				}
				catch (Exception exception)
				{
					CltLog.ERROR(exception);
					return ATClientVersionInfo.Version_90;
				}
			}
		}

		/// <summary>
		/// A new section value reloads the cache from it; a null value clears the cache through
		/// UpdateCache_FullSync(null). Exceptions are only traced.
		/// </summary>
		private void OnLocalConfigSectionChanged(CCUserSettings a_ccUserSettings, global::System.ComponentModel.PropertyChangedEventArgs a_propertyChangedEventArgs)
		{
			try
			{
				CltLog.TRACE(() => "CCSectionAppointmentAppDataLocal changed for " + UserId + " / " + ServerId) ;
				global::CALBEREL.Atlas.Model.PropertyChangedEventArgs<CCSectionAppointmentAppDataLocal> propertyChangedEventArgs = a_propertyChangedEventArgs.OfType<CCSectionAppointmentAppDataLocal>(null);
				if (propertyChangedEventArgs.NewValue != null)
				{
					ReadFromConfigFile(propertyChangedEventArgs.NewValue, a_ccUserSettings.UserId, a_ccUserSettings.ServerId);
				}
				else
				{
					UpdateCache_FullSync(null);
				}
			}
			catch (Exception ex)
			{
				CltLog.TRACE(() => global::System.String.Format("CCSectionAppointmentAppDataLocal changed: Exception: {0}", ex)) ;
			}
		}

		/// <summary>
		/// Replaces the cache contents with the server's full list through ApplyDataFromServer;
		/// connection and version are checked first and errors are logged and rethrown.
		/// </summary>
		private async Task GetAppointmentListAsync()
		{
			try
			{
				CltLog.TRACE(() => "Get appointment list from server for " + UserId + " / " + ServerId) ;
				if (!ServerAccess.IsConnected)
				{
					throw new USMException(CALBEREL.Atlas.Connection.ATConnectionException.ServerNotAvailable().OriginalResourceString);
				}
				if (InterfaceVersion < ATClientVersionInfo.Version_92)
				{
					CltLog.TRACE(() => global::System.String.Format("Wrong server version < {0} -> appointment list disabled", ATClientVersionInfo.Version_92)) ;
					throw new USMException(ResX.Ids_ServerVersionCheck_ServerIsTooOldObj);
				}
				ApplyDataFromServer(await ServerAccess.Interface.GetAppointmentListAsync().ContinueWithThreadPool());
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				throw;
			}
		}

		/// <summary>
		/// A null timestamp is sent as an empty string. The reply is merged only when the server
		/// reports IsSynchronized false; otherwise the cache is left as it is.
		/// </summary>
		private async Task SynchronizeAsync(string a_clientTimestamp)
		{
			if (a_clientTimestamp == null)
			{
				a_clientTimestamp = string.Empty;
			}
			try
			{
				CltLog.TRACE(() => "Synchronize appointment list with server, user " + UserId + " / " + ServerId) ;
				if (!ServerAccess.IsConnected)
				{
					throw new USMException(CALBEREL.Atlas.Connection.ATConnectionException.ServerNotAvailable().OriginalResourceString);
				}
				if (InterfaceVersion < ATClientVersionInfo.Version_92)
				{
					CltLog.TRACE(() => global::System.String.Format("Wrong server version < {0} -> appointment list disabled", ATClientVersionInfo.Version_92)) ;
					throw new USMException(ResX.Ids_ServerVersionCheck_ServerIsTooOldObj);
				}
				USMAppointmentFullSyncData a_data = await ServerAccess.Interface.SynchronizeAsync(a_clientTimestamp).ContinueWithThreadPool();
				// A null reply is treated as an error and reaches the catch block, which logs and
				// rethrows it.
				if (a_data == null)
				{
					throw new Exception("a_data");
				}
				string log;
				TraceCacheToCltLog(a_data, "From 'SynchronizeAsync'", out log);
				if (!a_data.IsSynchronized)
				{
					UpdateCache_FullSync(a_data);
				}
				CltLog.TRACE(() => "Synchronize appointment list succeeded, user " + UserId + " / " + ServerId) ;
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				throw;
			}
		}

		/// <summary>
		/// Throws for null data, so a missing server reply is not mistaken for an empty list, which
		/// would clear the cache.
		/// </summary>
		private void ApplyDataFromServer(USMAppointmentFullSyncData a_data)
		{
			try
			{
				if (a_data == null)
				{
					throw new ArgumentNullException("a_data");
				}
				CltLog.TRACE(() => "ApplyDataFromServer for " + UserId + " / " + ServerId) ;
				string log;
				TraceCacheToCltLog(a_data, "From 'ApplyDataFromServer'", out log);
				UpdateCache_FullSync(a_data);
				CltLog.TRACE(() => "ApplyDataFromServer succeeded! User " + UserId + " / " + ServerId) ;
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => global::System.String.Format("ApplyDataFromServer: Exception '{0}'", ex)) ;
				throw;
			}
		}

		private void FireOnAppointmentCacheChanged()
		{
			ATCSServices.SaveInvoke(this.OnAppointmentCacheChanged, this, EventArgs.Empty);
		}

		/// <summary>
		/// Server callback; being async void, exceptions are logged here and do not reach the
		/// caller. The delta text is only formatted when Debug logging is on.
		/// </summary>
		public async void UpdateAppointments(USMAppointmentUpdateSyncData a_syncData)
		{
			try
			{
				if (CltLog.IsLogEnabled(ATLogLevel.Debug))
				{
					CltLog.TRACE(() => global::System.String.Format("Event 'UpdateAppointments' from server for {0} / {1}. Appointments: {2}", UserId, ServerId, a_syncData)) ;
				}
				await UpdateCache_OnUpdateAppointmentsAsync(a_syncData).ContinueWithThreadPool();
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => global::System.String.Format("Event 'UpdateAppointments'. Exception: {0}", ex)) ;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs its body once per m_disposed cycle; timer and wrapper errors are swallowed so
		/// teardown continues, and event handlers are detached only when a_disposing is true.
		/// </summary>
		protected virtual void Dispose(bool a_disposing)
		{
			if (!m_disposed)
			{
				m_disposed = true;
				try
				{
					m_timerAppointmentExpired.Stop();
					m_timerAppointmentExpired.Elapsed -= OnTimerElapsed;
					m_timerAppointmentExpired.Dispose();
				}
				catch
				{
				}
				ATCSServices.SafeDispose(PropertyObserver, a_disposing);
				try
				{
					if (ServerAccess != null)
					{
						if (a_disposing)
						{
							ServerAccess.OnConnected -= ServerAccess_OnConnected;
							ServerAccess.OnDisconnected -= ServerAccess_OnDisconnected;
						}
						ATCSServices.SafeDispose(ServerAccess, a_disposing);
						ServerAccess = null;
					}
				}
				catch
				{
				}
			}
		}

		private void ServerAccess_OnDisconnected(object sender, ATEventArg<string> e)
		{
			CltLog.TRACE(() => "On server disconnected for " + UserId + " / " + ServerId) ;
		}

		/// <summary>
		/// Reloads the cache on each connect, clearing it first if the wrapper now reports another
		/// user or server; failures are logged only, since this is an async void handler.
		/// </summary>
		private async void ServerAccess_OnConnected(object sender, ATEventArg<bool> e)
		{
			try
			{
				CltLog.TRACE(() => "On server connected for " + UserId + " / " + ServerId) ;
				global::System.Diagnostics.Stopwatch watch = new global::System.Diagnostics.Stopwatch();
				watch.Start();
				string userId;
				string serverId;
				if (!TryGetUserAndServer(out userId, out serverId))
				{
					throw new Exception("Could not get user/serverInfo from ServerAccess");
				}
				// Example: initialized for "a" / "s1", reconnecting as "b" / "s1" updates the
				// identity and empties the cache before the reload.
				if (userId != UserId || serverId != ServerId)
				{
					CltLog.TRACE(() => "On server connected: User / Server changed to " + userId + " / " + serverId + ", clear cache") ;
					using (base.SuspendPropertyChanged())
					{
						lock (m_syncRoot)
						{
							UserId = userId;
							ServerId = serverId;
						}
					}
					UpdateCache_FullSync(null);
				}
				if (InterfaceVersion >= ATClientVersionInfo.Version_92)
				{
					if (Flags.HasFlag(InitFlag.Online))
					{
						if (Flags.HasFlag(InitFlag.SaveOnlyOnServer))
						{
							await GetAppointmentListAsync().ContinueWithThreadPool();
						}
						else
						{
							await SynchronizeAsync(Cache.Timestamp).ContinueWithThreadPool();
						}
						// Raised after the reload in either mode, including when SynchronizeAsync
						// left the cache unchanged.
						FireOnAppointmentCacheChanged();
					}
					watch.Stop();
					CltLog.TRACE(() => global::System.String.Format("Succeeded! On server connected for {0} / {1}, elapsed {2} ms", UserId, ServerId, watch.ElapsedMilliseconds)) ;
				}
				else
				{
					watch.Stop();
					CltLog.TRACE(() => global::System.String.Format("Wrong server version < {0} -> appointment list disabled (elapsed {1} ms)", ATClientVersionInfo.Version_92, watch.ElapsedMilliseconds)) ;
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
			}
		}

		/// <summary>
		/// Loads the stored cache only when the section's user and server match the current ones
		/// and that pair has not been loaded before; errors are logged only.
		/// </summary>
		private void ReadFromConfigFile(CCSectionAppointmentAppDataLocal a_localSection, string a_cfgUserId, string a_cfgServerId)
		{
			try
			{
				CltLog.TRACE(() => "Read appointment list from CCSectionAppointmentAppDataLocal for " + UserId + " / " + ServerId) ;
				if (a_localSection == null)
				{
					throw new ArgumentNullException("a_localSection");
				}
				string sectionKey = a_localSection.SettingsKey;
				CltLog.TRACE(() => "CCSectionAppointmentAppDataLocal belongs to " + sectionKey + " (" + a_cfgUserId + " / " + a_cfgServerId + ")") ;
				// True only when both the section's user and server equal UserId and ServerId.
				if (!(a_cfgUserId != UserId) && !(a_cfgServerId != ServerId))
				{
					// Example: user "u" on server "s" gives the key "u/s".
					string currentUserServer = global::System.String.Join("/", a_cfgUserId, a_cfgServerId);
					if (currentUserServer == m_readFromConfigFileLastRead)
					{
						CltLog.TRACE(() => "Appointment list not read! Last read from same user/server => Must not override current cache!") ;
						return;
					}
					string serializedData = a_localSection.OfflineCache;
					// An empty, unreadable or wrong-typed value yields null, and
					// UpdateCache_FullSync(null) then clears the cache.
					USMAppointmentFullSyncData cache = Deserialize(serializedData);
					string log;
					TraceCacheToCltLog(cache, "From 'ReadLocalConfigFile'", out log);
					m_readFromConfigFileLastRead = currentUserServer;
					UpdateCache_FullSync(cache);
				}
				else
				{
					CltLog.TRACE(() => "Appointment list not read!") ;
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
			}
		}

		/// <summary>
		/// Does nothing in server-only mode or when the section belongs to another user or server;
		/// errors are logged only.
		/// </summary>
		public void SaveToLocalConfigSection(CCSectionAppointmentAppDataLocal a_localSection, string a_cfgUserId, string a_cfgServerId)
		{
			if (Flags.HasFlag(InitFlag.SaveOnlyOnServer))
			{
				return;
			}
			try
			{
				CltLog.TRACE(() => "Saving appointment list to CCSectionAppointmentAppDataLocal for " + UserId + " / " + ServerId) ;
				if (a_localSection == null)
				{
					throw new ArgumentNullException("a_localSection");
				}
				string sectionKey = a_localSection.SettingsKey;
				CltLog.TRACE(() => "CCSectionAppointmentAppDataLocal belongs to " + sectionKey + " (" + a_cfgUserId + " / " + a_cfgServerId + ")") ;
				if (a_cfgUserId != UserId || a_cfgServerId != ServerId)
				{
					CltLog.TRACE(() => "Appointment list not saved!") ;
				}
				else
				{
					string log;
					string serializedOfflineCache;
					// The cache is traced and serialized under the lock so both reflect the same
					// state; writing the section happens outside it.
					lock (m_syncRoot)
					{
						TraceCacheToCltLog(Cache, "From 'SaveToConfigFile'", out log);
						serializedOfflineCache = Serialize(Cache);
					}
					SaveConfigSection(a_localSection, serializedOfflineCache, log);
					if (CltLog.IsLogEnabled(ATLogLevel.Debug))
					{
						CltLog.TRACE(() => "Appointment list successfully saved. " + log) ;
					}
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
			}
		}

		private void SaveConfigSection(CCSectionAppointmentAppDataLocal a_localSection, string a_serializedOfflineCache, string a_log)
		{
			// Ordinal comparison skips the commit when the stored text is already identical, so an
			// unchanged cache causes no settings write.
			if (string.CompareOrdinal(a_localSection.OfflineCache, a_serializedOfflineCache) != 0)
			{
				CCSectionAppointmentAppDataLocal snapshot = a_localSection.GetSnapshot();
				snapshot.OfflineCache = a_serializedOfflineCache;
				snapshot.Log = a_log;
				snapshot.CommitChangesAsync(false);
			}
		}

		/// <summary>
		/// a_log gets the cache text whenever a_data is not null, at any log level, because it is
		/// also stored in the section's Log; it stays empty on null or error.
		/// </summary>
		private void TraceCacheToCltLog(USMAppointmentFullSyncData a_data, string a_source, out string a_log)
		{
			a_log = string.Empty;
			try
			{
				if (a_data == null)
				{
					CltLog.TRACE(() => a_source + ". Cache is null") ;
					return;
				}
				string cacheLog = a_data.ToString();
				a_log = cacheLog;
				if (CltLog.IsLogEnabled(ATLogLevel.Debug))
				{
					CltLog.TRACE(() => a_source + ". " + cacheLog) ;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes the cache as DataContract XML and returns it compressed to a string; returns null
		/// after logging any failure.
		/// </summary>
		private string Serialize(USMAppointmentFullSyncData a_offlineCache)
		{
			try
			{
				DataContractSerializer dataContractSerializer = CreateSerializer();
				using (MemoryStream memoryStream = new MemoryStream())
				{
					dataContractSerializer.WriteObject(memoryStream, a_offlineCache);
					memoryStream.Position = 0L;
					return ATCompressionService.CompressString(memoryStream.ToArray());
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				return null;
			}
		}

		/// <summary>
		/// Returns null for empty input, an empty decompressed buffer, a root that is not
		/// USMAppointmentFullSyncData, or any exception.
		/// </summary>
		private USMAppointmentFullSyncData Deserialize(string a_serializedData)
		{
			USMAppointmentFullSyncData cache = null;
			if (string.IsNullOrEmpty(a_serializedData))
			{
				return null;
			}
			try
			{
				byte[] buffer = ATCompressionService.DecompressStringAsBytes(a_serializedData);
				if (buffer != null && buffer.Length != 0)
				{
					DataContractSerializer dataContractSerializer = CreateSerializer();
					using (MemoryStream memoryStream = new MemoryStream(buffer))
					{
						memoryStream.Position = 0L;
						cache = (dataContractSerializer.ReadObject(memoryStream) as USMAppointmentFullSyncData);
					}
				}
				return cache;
			}
			catch (Exception ex)
			{
				CltLog.ERROR(() => ex) ;
				return null;
			}
		}

		/// <summary>
		/// Serialize and Deserialize share these settings, so both sides know USMAppointmentEntry.
		/// </summary>
		private DataContractSerializer CreateSerializer()
		{
			return new DataContractSerializer(typeof(USMAppointmentFullSyncData), new DataContractSerializerSettings
			{
				PreserveObjectReferences = false,
				KnownTypes = new Type[1]
				{
					typeof(USMAppointmentEntry)
				}
			});
		}

		private void ClearCache()
		{
			CltLog.TRACE(() => "ClearCache for " + UserId + " / " + ServerId) ;
			lock (m_syncRoot)
			{
				Cache.Clear();
			}
		}

		/// <summary>
		/// Applies a server delta, then moves the Timestamp only if the delta's PreviousTimestamp
		/// matches it. Example: cache "T1", delta "T1"→"T2" sets "T2"; delta "T0"→"T2" is still
		/// applied but leaves "T1" and triggers a full list fetch.
		/// </summary>
		private async Task UpdateCache_OnUpdateAppointmentsAsync(USMAppointmentUpdateSyncData a_syncData)
		{
			DateTime dtNext = DateTime.MinValue;
			try
			{
				if (a_syncData == null)
				{
					throw new ArgumentNullException("a_syncData");
				}
				if (a_syncData.CurrentTimestamp == null)
				{
					throw new ArgumentException("CurrentTimestamp");
				}
				if (a_syncData.AppointmentsChanged == null)
				{
					throw new ArgumentException("AppointmentsChanged");
				}
				if (a_syncData.AppointmentsRemoved == null)
				{
					throw new ArgumentException("AppointmentsRemoved");
				}
				bool requestIsInvalid = false;
				string sClientTimestampPrev = string.Empty;
				int nAppointments = 0;
				lock (m_syncRoot)
				{
					// Stopped so the expiry timer stays off while entries change; the finally
					// block re-arms it with the next end time found, or MinValue if an exception
					// came first.
					m_timerAppointmentExpired.Stop();
					foreach (USMAppointmentEntry appointment in a_syncData.AppointmentsChanged.Where(IsFromTakenSource))
					{
						// An existing entry keeps its object and has the new data copied into it.
						Cache.AppointmentCollection.AddOrUpdate(appointment.Id, appointment, delegate(Guid a_k, USMAppointmentEntry a_oldValue)
						{
							a_oldValue.CopyData(appointment);
							return a_oldValue;
						});
					}
					CltLog.TRACE(() => global::System.String.Format("UpdateCache_OnUpdateAppointmentAsync: Remove {0} appointments for {1} / {2} from cache", a_syncData.AppointmentsRemoved.Count, UserId, ServerId)) ;
					foreach (Guid appointmentKey in a_syncData.AppointmentsRemoved)
					{
						Cache.AppointmentCollection.TryRemove(appointmentKey, out var _);
					}
					DateTime now = DateTime.Now;
					// Current local time cut to the whole minute, converted to UTC, plus one
					// minute: local 10:37:45 at UTC+2 gives 08:38 UTC, so entries ending before
					// then are dropped.
					DateTime until = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).ToUniversalTime() + new TimeSpan(0, 0, 1, 0);
					dtNext = RemoveExpiredAppointments(until);
					sClientTimestampPrev = Cache.Timestamp;
					requestIsInvalid = (a_syncData.PreviousTimestamp != sClientTimestampPrev);
					if (!string.IsNullOrEmpty(a_syncData.CurrentTimestamp) && !requestIsInvalid)
					{
						Cache.Timestamp = a_syncData.CurrentTimestamp;
					}
					nAppointments = Cache.AppointmentCollection.Count;
				}
				CltLog.TRACE(() => global::System.String.Format("UpdateCache_OnUpdateAppointmentAsync: Fire FireOnAppointmentCacheChanged for {0} / {1}, {2} appointments in cache", UserId, ServerId, nAppointments)) ;
				// Raised before any full fetch, so listeners first see the delta and then the
				// replaced list.
				FireOnAppointmentCacheChanged();
				if (requestIsInvalid)
				{
					CltLog.TRACE(() => "UpdateCache_OnUpdateAppointmentAsync: Client timestamp " + sClientTimestampPrev + " != " + (a_syncData.PreviousTimestamp ?? "null") + " -> get entire appointment list from server") ;
					await GetAppointmentListAsync().ContinueWithThreadPool();
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR("UpdateCache_OnUpdateAppointmentsAsync: Exception '{0}'", new object[] { ex }) ;
				throw;
			}
			finally
			{
				StartTimer(dtNext);
			}
		}

		/// <summary>
		/// Null clears the cache; otherwise keys missing from a_cache are removed, accepted entries
		/// are added or updated, expired ones dropped and the Timestamp copied. The expiry timer is
		/// re-armed in the finally block.
		/// </summary>
		private void UpdateCache_FullSync(USMAppointmentFullSyncData a_cache)
		{
			DateTime dtNext = DateTime.MinValue;
			try
			{
				CltLog.TRACE(() => "UpdateCache_FullSync for " + UserId + " / " + ServerId) ;
				int nEntries = 0;
				lock (m_syncRoot)
				{
					m_timerAppointmentExpired.Stop();
					if (a_cache == null)
					{
						ClearCache();
					}
					else
					{
						// Except is evaluated lazily when the removal loop runs, after the adds;
						// added keys come from a_cache, so they never appear in it.
						IEnumerable<Guid> removedKeys = Cache.AppointmentCollection.Keys.Except(a_cache.AppointmentCollection.Keys);
						foreach (USMAppointmentEntry appointmentNew in a_cache.AppointmentCollection.Values.Where(IsFromTakenSource))
						{
							Cache.AppointmentCollection.AddOrUpdate(appointmentNew.Id, appointmentNew, delegate(Guid k, USMAppointmentEntry oldValue)
							{
								oldValue.CopyData(appointmentNew);
								return oldValue;
							});
						}
						foreach (Guid removedKey in removedKeys)
						{
							Cache.AppointmentCollection.TryRemove(removedKey, out var _);
						}
						DateTime now = DateTime.Now;
						DateTime until = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).ToUniversalTime() + new TimeSpan(0, 0, 1, 0);
						dtNext = RemoveExpiredAppointments(until);
						nEntries = Cache.AppointmentCollection.Count;
						Cache.Timestamp = a_cache.Timestamp;
					}
				}
				CltLog.TRACE(() => global::System.String.Format("UpdateCache_FullSync: Fire FireOnAppointmentCacheChanged for {0} / {1}, {2} appointments in cache", UserId, ServerId, nEntries)) ;
				FireOnAppointmentCacheChanged();
			}
			finally
			{
				StartTimer(dtNext);
			}
		}

		/// <summary>
		/// With UseOutlook or UseOffice365 only entries of those origins are taken.
		/// </summary>
		private bool IsFromTakenSource(USMAppointmentEntry a_entry)
		{
			// Example: Web (18) masks to None, so every entry is taken; Outlook and Office 365 set
			// together accept entries of either origin.
			InitFlag sources = Flags & (InitFlag.UseOutlook | InitFlag.UseOffice365);
			return sources == InitFlag.None
				|| (sources.HasFlag(InitFlag.UseOutlook) && a_entry.OriginType == CalendarSyncSource.Outlook)
				|| (sources.HasFlag(InitFlag.UseOffice365) && a_entry.OriginType == CalendarSyncSource.Office365);
		}

		/// <summary>
		/// Removes entries ending before a_until and returns the earliest remaining end time, or
		/// MinValue if none; entries without EndTime never expire and are ignored. Example: until
		/// 08:38 with ends 08:30, 08:45, 09:00 removes the first and returns 08:45.
		/// </summary>
		private DateTime RemoveExpiredAppointments(DateTime a_until)
		{
			List<Guid> appointmentsToRemove;
			DateTime dtNext;
			// Callers already hold m_syncRoot; the lock is re-entrant for the same thread, so
			// taking it again here does not block.
			lock (m_syncRoot)
			{
				dtNext = DateTime.MinValue;
				appointmentsToRemove = new List<Guid>();
				foreach (USMAppointmentEntry entry in Cache.AppointmentCollection.Values)
				{
					if (!entry.EndTime.HasValue)
					{
						continue;
					}
					if (entry.EndTime.Value < a_until)
					{
						appointmentsToRemove.Add(entry.Id);
					}
					else if (dtNext == DateTime.MinValue)
					{
						dtNext = entry.EndTime.Value;
					}
					else if (entry.EndTime.Value < dtNext)
					{
						dtNext = entry.EndTime.Value;
					}
				}
				CltLog.TRACE(() => global::System.String.Format("RemoveExpiredAppointments: Remove {0} expired appointments for {1} / {2} from cache. DateTimeUntil = {3}. DateTimeNext = {4}", appointmentsToRemove.Count, UserId, ServerId, a_until, dtNext)) ;
				if (appointmentsToRemove.Count == 0)
				{
					return dtNext;
				}
				foreach (Guid appointmentKey in appointmentsToRemove)
				{
					Cache.AppointmentCollection.TryRemove(appointmentKey, out var _);
				}
				return dtNext;
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread; the timer is stopped under the lock, expired entries are
		/// pruned, listeners are told, and the finally block re-arms it even after an error.
		/// </summary>
		private void OnTimerElapsed(object a_sender, ElapsedEventArgs a_e)
		{
			int nEntries = 0;
			DateTime dtNext = DateTime.MinValue;
			try
			{
				CltLog.TRACE(() => "OnTimerElapsed: Remove expired appointments") ;
				lock (m_syncRoot)
				{
					m_timerAppointmentExpired.Stop();
					DateTime now = DateTime.Now;
					DateTime until = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).ToUniversalTime() + new TimeSpan(0, 0, 1, 0);
					dtNext = RemoveExpiredAppointments(until);
					nEntries = Cache.AppointmentCollection.Count;
				}
				CltLog.TRACE(() => global::System.String.Format("UpdateCache_FullSync: Fire FireOnAppointmentCacheChanged for {0} / {1}, {2} appointments in cache", UserId, ServerId, nEntries)) ;
				FireOnAppointmentCacheChanged();
			}
			catch (Exception ex)
			{
				CltLog.ERROR("OnTimerElapsed: Exception '{0}'", new object[] { ex }) ;
			}
			finally
			{
				StartTimer(dtNext);
			}
		}

		/// <summary>
		/// Arms the timer one second after the given time so that entry has already expired when it
		/// fires. MinValue or a time past today's end gives one second after local midnight; a past
		/// time gives one second from now.
		/// </summary>
		private void StartTimer(DateTime a_dtNext)
		{
			try
			{
				CltLog.TRACE(() => global::System.String.Format("StartTimer: DateTime {0}", a_dtNext)) ;
				DateTime now = DateTime.Now;
				// Last millisecond of today in local time, expressed in UTC; a time at or after it
				// is replaced by this plus one second.
				DateTime t = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999).ToUniversalTime();
				DateTime u = now.ToUniversalTime();
				if (a_dtNext == DateTime.MinValue || a_dtNext >= t)
				{
					a_dtNext = t + new TimeSpan(0, 0, 0, 1);
				}
				else if (a_dtNext <= u)
				{
					a_dtNext = u + new TimeSpan(0, 0, 0, 1);
				}
				else
				{
					a_dtNext += new TimeSpan(0, 0, 0, 1);
				}
				// Example: now 08:37:45 UTC and next end 08:45:00 UTC gives 08:45:01 - 08:37:45 =
				// 436000 ms; each case yields an interval of at least about one second.
				TimeSpan tsWait = a_dtNext - u;
				CltLog.TRACE(() => global::System.String.Format("StartTimer: Set interval {0} milliseconds", tsWait.TotalMilliseconds)) ;
				lock (m_syncRoot)
				{
					m_timerAppointmentExpired.Interval = tsWait.TotalMilliseconds;
					m_timerAppointmentExpired.Enabled = true;
				}
			}
			catch (Exception ex)
			{
				CltLog.ERROR("StartTimer: Exception '{0}'", new object[] { ex }) ;
			}
		}
	}
}
