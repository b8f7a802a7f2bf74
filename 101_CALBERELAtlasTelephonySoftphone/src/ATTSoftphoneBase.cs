/*
 * Runs the lifecycle of a softphone bound to a signalling connection (IATTSoftphone): initialized,
 * open, in service, closed. InitAsync/DeinitAsync and OpenAsync/CloseAsync take one shared async
 * lock, and subclasses can pass pre and post callbacks that run inside it. OpenAsync attaches the
 * connection, subscribes to its phone, line and call events, then calls ConnectSignalling, which
 * sends a configuration that depends on the client version and opens the softphone remotely. Line
 * and phone events re-read the server configuration and ICE servers, and schedule a delayed
 * reconnect. Incoming softphone data goes to event, request or response handlers, and
 * ExecuteRequest matches replies to outgoing requests by id within a 30-second timeout.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.TPL;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Subclasses supply ClassID, SoftphoneTypes, call cancellation and removal, FMC updates and
	/// UpdateActive. Hooks such as ConnectionOpen, signalling_OnCallNew and HandleSignallingRequest
	/// have empty or refusing defaults.
	/// </summary>
	public abstract class ATTSoftphoneBase : ATPropertyChangedBase, IDisposable, IATTSoftphoneBase
	{
		#region Constructor/Destructor

		public ATTSoftphoneBase(IATLog a_log)
		{
			Log = ATLogVerifier.Verify(a_log);
		}
		/// <summary>
		/// The finalizer path sets the disposed flag and disposes the lock with a false flag, but
		/// it does not run DeinitAsync.
		/// </summary>
		~ATTSoftphoneBase()
		{
			Dispose(false);
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool a_disposing)
		{
			// A second Dispose finds the flag already set and does nothing.
			if (!m_disposed)
			{
				// Set before DeinitAsync to ensure that callbacks called during the DeinitAsync will be ignored
				m_disposed = true;

				if (a_disposing)
				{
					// This blocks the caller until close and deinit finish. DeinitAsync logs its
					// own exceptions instead of rethrowing them, so Wait does not rethrow them.
					// CloseAsync runs here with the disposed flag already set, so it still closes
					// only if a connection is attached.
					DeinitAsync().Wait();
				}
				// The lock is released only after DeinitAsync, because DeinitAsync and the
				// CloseAsync inside it both acquire it.
				ATCSServices.SafeDispose(m_lockInitAndOpen, a_disposing);
			}
		}

		#endregion

		#region Publics

		public abstract ATGuid ClassID { get; }
		/// <summary>
		/// CloseAsync calls this under the init/open lock, and signalling_OnLineChange calls it
		/// when the line leaves service.
		/// </summary>
		public abstract void CancelAllCalls();
		public abstract ATTFmcDeviceTypes SoftphoneTypes { get; }

		protected internal abstract void RemoveCall(Guid a_callId, TimeSpan? a_delay = null);
		protected internal abstract void RemoveCall(ATGuid a_callId, TimeSpan? a_delay = null);

		#region Properties

		public readonly IATLog Log;

		/// <summary>
		/// Indicates that the softphone is initialized (InitAsync/DeinitAsync).
		/// An uninitialized softphone cannot be opend.
		/// XPhone server calls InitAsync when the a conference (or phone server) is started and calls DeinitAsync when disconnected.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool IsInitialized
		{
			get => AutoGet(false);
			protected set
			{
				// AutoSet reports whether the stored value changed, and only a real change is
				// traced.
				if (AutoSet(value))
				{
					Log.TRACE("IsInitalized={0}", value);
				}
			}
		}

		/// <summary>
		/// Indicates that the softphone is open (OpenAsync/CloseAsync).
		/// XPhone server calls OpenAsync when conference (or phone server) is connected.
		/// In order to open the softphone successfully prior, XPhone server establishes the signalling connection (Phone.OpenSoftphoneTypeAsync).
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool IsOpen
		{
			get => AutoGet(false);
			protected set
			{
				if (AutoSet(value))
				{
					Log.TRACE("IsOpen={0}", value);
					// While opening, this publishes SoftphoneTypes under
					// "phone.LocalSoftphoneTypes". CloseAsync clears m_signalling before setting
					// IsOpen to false, so this send is skipped there, and CloseAsync sends EMPTY
					// through the old connection itself.
					m_signalling?.Messenger?.Send(value ? SoftphoneTypes : ATTFmcDeviceTypes.EMPTY, "phone.LocalSoftphoneTypes");
				}
			}
		}
		/// <summary>
		/// An open softphone is in service if the signalling connection is open.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool IsInService
		{
			get => AutoGet(false);
			protected set
			{
				if (AutoSet(value))
				{
					Log.TRACE("IsInService={0}", value);
					// Types count as active only when the softphone is in service and enabled.
					// ConfigEnabled decides when it has a value; otherwise the softphone is
					// enabled unless it is a slave. Example: ConfigEnabled null with ConfigSlave
					// true sends EMPTY even while in service.
					m_signalling?.Messenger?.Send(value && (ConfigEnabled ?? !ConfigSlave) ? SoftphoneTypes : ATTFmcDeviceTypes.EMPTY, "phone.ActiveLocalSoftphoneTypes");
				}
			}
		}
		/// <summary>
		/// True, if the softphone supports the test call via TelephonyServer.MakeTestCallAsync.
		/// </summary>
		[ATSupportPropertyChanged(true)]
		public bool CanMakeTestCall
		{
			get => AutoGet(false);
			protected set
			{
				if (AutoSet(value))
				{
					Log.TRACE("CanMakeTestCall={0}", value);
				}
			}
		}

		#region FMC

		[ATSupportPropertyChanged(true)]
		public bool IsSelectedSoftphone
		{
			get => AutoGet(false);
			protected set
			{
				if (AutoSet(value))
				{
					Log.TRACE("IsSelectedSoftphone={0}", value);
					this.m_signalling?.Messenger?.Send(value, "phone.IsSelectedSoftphoneType");
				}
			}
		}

		[ATSupportPropertyChanged(true)]
		public bool IsLocalSoftphoneActive
		{
			get => AutoGet(false);
			protected set
			{
				if (AutoSet(value))
				{
					Log.TRACE("IsLocalSoftphoneActive={0}", value);
					m_signalling?.Messenger?.Send(value, "phone.IsLocalSoftphoneActive");
					// A change in local activity also refreshes the FMC data.
					DoUpdateFmcData();
				}
			}
		}

		[ATSupportPropertyChanged(true)]
		public bool CanHaveActiveSoftphoneCalls
		{
			get => AutoGet(false);
			protected set
			{
				if (AutoSet(value))
				{
					Log.TRACE("CanHaveActiveSoftphoneCalls={0}", value);
					m_signalling?.Messenger?.Send(value, "phone.CanHaveActiveSoftphoneCalls");
				}
			}
		}

		public bool CanAnswerIncomingSoftphoneCall(IATTCall a_call)
		{
			// With no connection the lifted comparison null == true is false, so the call cannot
			// be answered.
			return m_signalling?.CanAnswerIncomingSoftphoneCall(a_call) == true;
		}

		#endregion
		#endregion
		#endregion

		#region Overwrittable
		#region Configuration

		protected internal ATUri[] IceServers
		{
			// Callers never get null: an unset list falls back to a shared empty array.
			get => m_iceServers ?? m_iceServersEmpty;
			protected set => m_iceServers = value;
		}

		public Func<object, object> HookSetServerConfig
		{
			get => m_serverConfigSetHook;
			set
			{
				m_serverConfigSetHook = value;
				// Runs on the thread pool, without the init/open lock. While the connection is in
				// service, this re-assigns the last raw server config so the new hook is applied
				// to it, then raises the change handler. Any exception is swallowed.
				_ = Task.Run(() =>
				{
					try
					{
						if (m_signalling?.IsInService == true)
						{
							ServerConfig = m_serverConfigSet;
							signalling_OnServerConfigChanged(ServerConfig);
						}
					}
					catch { }
				});
			}
		}

		/// <summary>
		/// Null means no AudioLocalIce entry is sent on open, and SetConfigAsync returns at once.
		/// </summary>
		protected virtual bool? ConfigEnabled => null;
		protected virtual bool ConfigSlave => false;
		/// <summary>
		/// When true, together with ConfigSlave, this lets softphone data through before the
		/// softphone is in service or while ConfigEnabled is false.
		/// </summary>
		protected virtual bool EnableEarlyInitialSDP => false;
		/// <summary>
		/// Gates KeepAlive and chooses the status of the ServerAlive entry sent on open.
		/// </summary>
		protected virtual bool EnableKeepAlive => false;

		/// <summary>
		/// When not null or empty, this is passed to the open request as the "ClientDeviceName"
		/// initial option.
		/// </summary>
		protected virtual string ClientDeviceName => null;

		/// <summary>
		/// Request to update the configuration of an open softphone (only for INTERNAL softphones).
		/// Does nothing if ConfigEnabled is null.
		/// </summary>
		public async Task SetConfigAsync()
		{
			try
			{
				// Returns without effect unless ConfigEnabled has a value, the object is not
				// disposed, the softphone is open and in service, and the client version is at
				// least V86.
				var configEnabled = ConfigEnabled;
				if (configEnabled == null)
				{
					return;
				}
				// The connection is copied once, so a concurrent close that nulls m_signalling
				// cannot switch connections part way through.
				var signalling = m_signalling;
				if (m_disposed || !IsOpen || signalling == null)
				{
					return;
				}
				if (!IsInService)
				{
					return;
				}
				if (signalling.ClientVersion < SoftphoneXmlLib.Version.V86)
				{
					return;
				}

				var newConfig = new SoftphoneXmlLib.ConfigurationData();
				// Only the AudioLocalIce entry is sent: ClientSupported when enabled,
				// ServerSupported when disabled.
				newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.AudioLocalIce, Supported = true, ConfigurationStatus = configEnabled.Value ? SoftphoneXmlLib.ConfigurationStatus.ClientSupported : SoftphoneXmlLib.ConfigurationStatus.ServerSupported });
				Log.INFO(() => $"Softphone set config pending: IsDefaultSoftphone={signalling.IsDefaultSoftphone}");
				await signalling.SetSoftphoneConfigAsync(ClassID, newConfig.Serialize()).ContinueWithThreadPool();
				Log.INFO("Softphone set config succeeded");
				// The active-types rule depends on ConfigEnabled, so the value is published again
				// after the update succeeds.
				m_signalling?.Messenger?.Send(IsInService && (ConfigEnabled ?? !ConfigSlave) ? SoftphoneTypes : ATTFmcDeviceTypes.EMPTY, "phone.ActiveLocalSoftphoneTypes");
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown, so callers never see them.
				Log.ERROR(ex);
			}
		}

		public void KeepAlive()
		{
			try
			{
				// Keep-alives go out only when enabled, while open and in service, and to clients
				// at V90 or later.
				if (!EnableKeepAlive)
				{
					return;
				}
				var signalling = m_signalling;
				if (m_disposed || !IsOpen || signalling == null)
				{
					return;
				}
				if (!IsInService)
				{
					return;
				}
				if (signalling.ClientVersion < SoftphoneXmlLib.Version.V90)
				{
					return;
				}

				signalling.SoftphoneKeepAlive(null);
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		#endregion

		public virtual Task InitAsync(IReadOnlyDictionary<string, string> a_configuration, bool a_enableOpen = true)
		{
			return InitAsync(a_configuration, a_enableOpen, null, null);
		}

		/// <summary>
		/// Throws ObjectDisposedException after Dispose. Errors are logged and rethrown.
		/// a_enableOpen becomes IsOpenEnabled, which ConnectSignalling checks before opening the
		/// remote softphone. OpenAsync itself does not check it.
		/// </summary>
		protected async Task InitAsync(IReadOnlyDictionary<string, string> a_configuration, bool a_enableOpen, Func<Task> a_lockedPreInit, Func<Task> a_lockedPostInit)
		{
			try
			{
				if (m_disposed)
				{
					throw new ObjectDisposedException("TelephonySoftphoneIceLink");
				}
				// Lock changes to init and open under the same lock
				using (await m_lockInitAndOpen.LockAsync().ContinueWithThreadPool())
				{
					if (a_lockedPreInit != null)
					{
						await a_lockedPreInit().ContinueWithThreadPool();
					}

					IsInitialized = true;
					IsOpenEnabled = a_enableOpen;

					if (a_lockedPostInit != null)
					{
						await a_lockedPostInit().ContinueWithThreadPool();
					}
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
		}

		public virtual Task DeinitAsync()
		{
			return DeinitAsync(null, null);
		}

		protected async Task DeinitAsync(Func<Task> a_lockedPreDeinit, Func<Task> a_lockedPostDeinit)
		{
			try
			{
				// Clearing IsOpenEnabled first stops a ConnectSignalling that is still pending
				// from reopening. CloseAsync is awaited before this method takes the lock, because
				// CloseAsync acquires the same lock itself.
				IsOpenEnabled = false;
				await CloseAsync().ContinueWithThreadPool();
				// Lock changes to init and open under the same lock
				using (await m_lockInitAndOpen.LockAsync().ContinueWithThreadPool())
				{
					if (a_lockedPreDeinit != null)
					{
						await a_lockedPreDeinit().ContinueWithThreadPool();
					}

					IsInitialized = false;

					if (a_lockedPostDeinit != null)
					{
						await a_lockedPostDeinit().ContinueWithThreadPool();
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged but not rethrown, so the Wait in Dispose never throws from
				// here.
				Log.ERROR(ex);
			}
		}

		public virtual Dictionary<string, string> GetConfiguration(params object[] a_properties)
		{
			return null;
		}

		public virtual Task<List<Exception>> SetConfigurationAsync(IReadOnlyDictionary<string, string> a_configuration, bool a_resetDefaults = false)
		{
			return Task.FromResult(new List<Exception>());
		}

		public virtual Task OpenAsync(IATTSoftphone a_connection)
		{
			return OpenAsync(a_connection, null, null, null, null, null);
		}

		/// <summary>
		/// The null check sits outside the try, so a null connection throws without being logged.
		/// Inside the lock the softphone must be initialized and not yet hold a connection.
		/// </summary>
		protected async Task OpenAsync(IATTSoftphone a_connection, Func<bool> a_enableServerConnection, Func<bool> a_enableVideo, Func<bool> a_enableMute, Func<Task> a_lockedPreOpen, Func<Task> a_lockedPostOpen)
		{
			if (a_connection == null)
			{
				throw new ArgumentNullException(nameof(a_connection));
			}
			try
			{
				if (m_disposed)
				{
					throw new ObjectDisposedException("TelephonySoftphoneIceLink");
				}
				// Lock changes to init and open under the same lock
				using (await m_lockInitAndOpen.LockAsync().ContinueWithThreadPool())
				{
					if (!IsInitialized)
					{
						throw new InvalidOperationException("Not initialized");
					}
					if (m_signalling != null)
					{
						throw new InvalidOperationException("Already open");
					}

					// Requests still pending from an earlier connection are cancelled and dropped.
					foreach (var pendingId in m_pendingRequests.Keys)
					{
						// TryRemove cancels each entry once, even when a response races with it. A
						// caller still waiting in ExecuteRequest then fails when it reads the
						// result.
						if (m_pendingRequests.TryRemove(pendingId, out var pendingRequest))
						{
							_ = pendingRequest.TrySetCanceled();
						}
					}

					// The server config is read from a_connection, because m_signalling is not
					// assigned yet.
					ServerConfig = GetServerConfig(a_connection);
					UpdateIceServers(ServerConfig);

					if (a_lockedPreOpen != null)
					{
						await a_lockedPreOpen().ContinueWithThreadPool();
					}

					// Without delegates the defaults are: server connection enabled, video
					// disabled, mute disabled.
					IsServerConnectionEnabled = a_enableServerConnection?.Invoke() ?? true;
					IsVideoEnabled = a_enableVideo?.Invoke() ?? false;
					IsMuteEnabled = a_enableMute?.Invoke() ?? false;
					m_signalling = a_connection;

					m_signalling.OnPhoneChange += signalling_OnPhoneChange;
					m_signalling.OnSoftphoneData += signalling_OnSoftphoneData;
					m_signalling.Line.OnLineChange += signalling_OnLineChange;
					m_signalling.Line.OnCallNewEx += signalling_OnCallNewEx;

					// The hook runs before IsOpen becomes true, and m_signalling is already set,
					// so the IsOpen change is published through the new connection.
					ConnectionOpen(a_connection);
					IsOpen = true;

					if (a_lockedPostOpen != null)
					{
						await a_lockedPostOpen().ContinueWithThreadPool();
					}
				}
				Log.INFO("Softphone open enabled");
				// ConnectSignalling runs after the lock is released. Its failures are logged
				// inside it, so OpenAsync still succeeds when the remote open fails.
				await ConnectSignalling().ContinueWithThreadPool();
				DoUpdateFmcData();
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
				throw;
			}
		}

		public virtual Task CloseAsync()
		{
			return CloseAsync(null, null);
		}

		protected async Task CloseAsync(Func<Task> a_lockedPreClose, Func<Task> a_lockedPostClose)
		{
			IATTSoftphone signallingToClose = null;
			try
			{
				// After Dispose this returns without closing, unless a connection is still open.
				if (m_disposed && m_signalling == null)
				{
					return;
				}
				// Lock changes to init and open under the same lock
				using (await m_lockInitAndOpen.LockAsync().ContinueWithThreadPool())
				{
					if (a_lockedPreClose != null)
					{
						await a_lockedPreClose().ContinueWithThreadPool();
					}

					// Calls are cancelled before the event handlers are detached and the
					// connection is cleared.
					CancelAllCalls();

					if (m_signalling != null)
					{
						m_signalling.OnPhoneChange -= signalling_OnPhoneChange;
						m_signalling.OnSoftphoneData -= signalling_OnSoftphoneData;
						m_signalling.Line.OnLineChange -= signalling_OnLineChange;
						m_signalling.Line.OnCallNewEx -= signalling_OnCallNewEx;

						signallingToClose = m_signalling;
						m_signalling = null;

						ConnectionClose(signallingToClose);
					}
					// Both setters run with m_signalling already null, so their messenger sends
					// are skipped. The EMPTY types are sent below through the old connection
					// instead.
					IsInService = false;
					IsOpen = false;

					if (a_lockedPostClose != null)
					{
						await a_lockedPostClose().ContinueWithThreadPool();
					}
				}
				// The remote softphone is closed outside the lock, and only if the old connection
				// still reports it open.
				if (signallingToClose != null && signallingToClose.IsSoftphoneOpen)
				{
					await signallingToClose.CloseSoftphoneAsync().ContinueWithThreadPool();
				}
				signallingToClose?.Messenger?.Send(ATTFmcDeviceTypes.EMPTY, "phone.LocalSoftphoneTypes");
				signallingToClose?.Messenger?.Send(ATTFmcDeviceTypes.EMPTY, "phone.ActiveLocalSoftphoneTypes");
				signallingToClose?.Messenger?.Send(ATTFmcDeviceTypes.EMPTY, "phone.ActiveServerSoftphoneTypes");
				Log.INFO("Softphone closed");
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so DeinitAsync and Dispose go on.
				Log.ERROR(ex);
			}
		}

		protected virtual void ConnectionOpen(IATTSoftphone a_connection)
		{ }

		protected virtual void ConnectionClose(IATTSoftphone a_connection)
		{ }

		/// <summary>
		/// Gets the signalling connection to the XPhone server or null if not open.
		/// </summary>
		public IATTSoftphone Connection => m_signalling;

		protected bool IsOpenEnabled { get; private set; }
		protected bool IsServerConnectionEnabled { get; private set; }
		protected bool IsVideoEnabled { get; private set; }
		protected bool IsMuteEnabled { get; private set; }
		protected bool IsSecondAudioDeviceEnabled { get; private set; }

		/// <summary>
		/// Debounces reconnect triggers. Each call starts an 800 ms delay and records it, and after
		/// the delay only the call whose delay is still current continues. Example: calls at 0 ms
		/// and 500 ms. The first finds the task replaced at 800 ms and returns, and the second goes
		/// on at 1300 ms. a_memberName is the calling member and is used only in log text.
		/// </summary>
		async void AutoConnectSignalling([CallerMemberName] string a_memberName = "")
		{
			try
			{
				// A non-zero counter means ConnectSignalling is opening right now. Events raised
				// during that open are dropped here and again after the delay, so they cannot
				// start a second open.
				if (m_enteredConnectSignalling != 0)
				{
					Log.TRACE(() => $"ConnectSignalling called from '{a_memberName}' skipped (loop protection before delay)");
					return;
				}
				var autoConnectTask = Task.Delay(m_autoConnectDelay);
				m_autoConnectTask = autoConnectTask;
				await autoConnectTask.ContinueWithThreadPool();
				if (m_autoConnectTask != autoConnectTask)
				{
					Log.TRACE(() => $"ConnectSignalling called from '{a_memberName}' skipped (connect-task changed)");
					return;
				}
				m_autoConnectTask = null;

				var signalling = m_signalling;
				// Skips when there is no connection, the softphone is already open or cannot open,
				// or the line is not in service.
				if (signalling == null || signalling.IsSoftphoneOpen || !signalling.CanOpenSoftphone || signalling.Line?.IsInService != true)
				{
					Log.TRACE(() => $"ConnectSignalling called from '{a_memberName}' skipped (conditions wrong: IsSoftphoneOpen={signalling?.IsSoftphoneOpen}, CanOpenSoftphone={signalling?.CanOpenSoftphone}, Line.IsInService={signalling?.Line?.IsInService})");
					return;
				}
				if (m_enteredConnectSignalling != 0)
				{
					Log.TRACE(() => $"ConnectSignalling called from '{a_memberName}' skipped (loop protection after delay)");
					return;
				}
				Log.INFO(() => $"ConnectSignalling called from '{a_memberName}' pending");
				await ConnectSignalling().ContinueWithThreadPool();
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		protected virtual async Task ConnectSignalling()
		{
			var enteredConnectSignalling = false;
			try
			{
				var signalling = m_signalling;
				// Opening needs open enabled, server connection enabled, not disposed, IsOpen, a
				// connection, and a line in service. Otherwise nothing happens.
				if (IsOpenEnabled && IsServerConnectionEnabled && !m_disposed && IsOpen && signalling != null && signalling.Line?.IsInService == true)
				{
					if (!signalling.IsSoftphoneEnabled)
					{
						Log.WARNING("Softphone not enabled: {0}", signalling);
					}
					else if (!signalling.CanOpenSoftphone)
					{
						Log.TRACE(() => $"Softphone open not possible: {signalling}, IsDefaultSoftphone={signalling.IsDefaultSoftphone}, Line.IsInService={signalling.Line?.IsInService}, state=0x{(int)signalling.State:x}, fmc={signalling.Line.GetFeatureFmc()}");
					}
					else
					{
						// The counter is raised only on the path that really opens, and the
						// finally block lowers it again, so AutoConnectSignalling sees it non-zero
						// for exactly that span.
						_ = Interlocked.Increment(ref m_enteredConnectSignalling);
						enteredConnectSignalling = true;

						var newConfig = new SoftphoneXmlLib.ConfigurationData();
						// The mute entry is always sent. The other entries depend on the client
						// version: video from V53 when enabled; types, slave and ICE from V86;
						// ServerAlive from V90.
						newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.AudioLocalMute, Supported = IsMuteEnabled, ConfigurationStatus = IsMuteEnabled ? SoftphoneXmlLib.ConfigurationStatus.ServerSupported : SoftphoneXmlLib.ConfigurationStatus.Unsupported });
						if (signalling.ClientVersion >= SoftphoneXmlLib.Version.V53 && IsVideoEnabled)
						{
							newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.VideoTransmission, Supported = IsVideoEnabled, ConfigurationStatus = IsVideoEnabled ? SoftphoneXmlLib.ConfigurationStatus.ClientSupported : SoftphoneXmlLib.ConfigurationStatus.ServerSupported });
						}
						if (signalling.ClientVersion >= SoftphoneXmlLib.Version.V86)
						{
							// The types are sent as the decimal integer value of the
							// SoftphoneTypes flags.
							newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.SupportedSoftphoneTypes, Supported = true, ConfigurationStatus = SoftphoneXmlLib.ConfigurationStatus.ClientSupported, Data = ((int)SoftphoneTypes).ToString() });
							newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.DeviceSlave, Supported = true, ConfigurationStatus = ConfigSlave ? SoftphoneXmlLib.ConfigurationStatus.ClientSupported : SoftphoneXmlLib.ConfigurationStatus.ServerSupported });
							var configEnabled = ConfigEnabled;
							if (configEnabled.HasValue)
							{
								// AudioLocalIce is added only when ConfigEnabled has a value, as
								// in SetConfigAsync.
								newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.AudioLocalIce, Supported = true, ConfigurationStatus = configEnabled.Value ? SoftphoneXmlLib.ConfigurationStatus.ClientSupported : SoftphoneXmlLib.ConfigurationStatus.ServerSupported });
							}
						}
						if (signalling.ClientVersion >= SoftphoneXmlLib.Version.V90)
						{
							newConfig.Entries.Add(new SoftphoneXmlLib.ConfigurationData.Entry { Type = SoftphoneXmlLib.ConfigurationType.ServerAlive, Supported = true, ConfigurationStatus = EnableKeepAlive ? SoftphoneXmlLib.ConfigurationStatus.ClientSupported : SoftphoneXmlLib.ConfigurationStatus.ServerSupported });
						}

						string initialOptions = null;
						if (!string.IsNullOrEmpty(ClientDeviceName))
						{
							ATTCltRoot.AddOptionString(ref initialOptions, "ClientDeviceName", ClientDeviceName);
						}
						// The local types are published before the open request if the connection
						// reports different ones.
						if (signalling.LocalSoftphoneTypes != SoftphoneTypes)
						{
							signalling.Messenger?.Send(SoftphoneTypes, "phone.LocalSoftphoneTypes");
						}
						Log.INFO(() => $"Softphone open pending: IsDefaultSoftphone={signalling.IsDefaultSoftphone}");
						await signalling.OpenSoftphoneAsync(ClassID, newConfig.Serialize(), initialOptions).ContinueWithThreadPool();
						// If CloseAsync or a new OpenAsync replaced the connection during the
						// await, the softphone is marked not in service.
						IsInService = signalling == m_signalling && signalling.IsSoftphoneOpen && signalling.IsInService;
						Log.INFO("Softphone open succeeded");
					}
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
			finally
			{
				if (enteredConnectSignalling)
				{
					_ = Interlocked.Decrement(ref m_enteredConnectSignalling);
				}
			}
		}

		protected virtual void signalling_OnPhoneChange(object sender, ATTPhoneEventArgs e)
		{
			var newSignalling = m_signalling;
			// In service is computed again on every phone change, from whether the softphone is
			// open and the connection is in service.
			IsInService = newSignalling != null && newSignalling.IsSoftphoneOpen && newSignalling.IsInService;

			// A softphone that is closed but can open schedules a delayed reconnect.
			if (newSignalling != null && !newSignalling.IsSoftphoneOpen && newSignalling.CanOpenSoftphone)
			{
				AutoConnectSignalling();
			}

			if (e.ChangedAttributes.HasFlag(enumPhoneStates.PropertyTreatment))
			{
				DoUpdateFmcData();
			}
		}

		protected virtual void signalling_OnLineChange(IATTLine a_line, enumLineStates a_nNewState, enumLineStates a_nOldState, enumLineChange a_nLineChange, enumFeatures a_nChangedFeatures)
		{
			// Server config changed
			if ((a_nNewState.HasFlag(enumLineStates.LSA_INSERVICE) && !a_nOldState.HasFlag(enumLineStates.LSA_INSERVICE)) ||
				a_nChangedFeatures.HasFlag(enumFeatures.FEATURE_MXP_SERVICE))
			{
				var newServerConfig = GetServerConfig();
				if (!Equals(m_serverConfigSet, newServerConfig))
				{
					ServerConfig = newServerConfig;
					signalling_OnServerConfigChanged(ServerConfig);
				}
			}

			// The XOR keeps the state bits that differ. Example: old has LSA_INSERVICE and new
			// lacks it, so lineChanged has LSA_INSERVICE and the FMC data is refreshed.
			var lineChanged = a_nNewState ^ a_nOldState;
			// Server is in service
			if (a_nNewState.HasFlag(enumLineStates.LSA_INSERVICE) && !a_nOldState.HasFlag(enumLineStates.LSA_INSERVICE))
			{
				AutoConnectSignalling();
			}
			// Server network connect
			else if (a_nNewState.HasFlag(enumLineStates.LSA_INSERVICE) && a_nChangedFeatures.HasFlag(enumFeatures.FEATURE_MXP_NETWORK))
			{
				AutoConnectSignalling();
			}
			// Server is out of service
			else if (!a_nNewState.HasFlag(enumLineStates.LSA_INSERVICE) && a_nOldState.HasFlag(enumLineStates.LSA_INSERVICE))
			{
				CancelAllCalls();
			}
			if (lineChanged.HasFlag(enumLineStates.LSA_INSERVICE) || a_nChangedFeatures.HasFlag(enumFeatures.FEATURE_MXP_NETWORK) || lineChanged.HasFlag(enumLineStates.LSC_CAPSCHANGED))
			{
				DoUpdateFmcData();
			}
		}

		void signalling_OnCallNewEx(IATTLine a_line, IATTCall a_call, bool a_bAsyncCreatePending)
		{
			// Each new call is watched until it reaches CS_IDLE, and then the subclass hook runs.
			a_call.OnCallChange += signalling_OnCallChange;
			signalling_OnCallNew(a_line, a_call);
		}

		protected virtual void signalling_OnCallNew(IATTLine a_line, IATTCall a_call)
		{ }

		/// <summary>
		/// Overrides must call this base method, or the handler is never detached from idle calls.
		/// </summary>
		protected virtual void signalling_OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
		{
			if (a_nNewState == enumCallStates.CS_IDLE)
			{
				a_call.OnCallChange -= signalling_OnCallChange;
			}
		}

		/// <summary>
		/// Returns ATGuid.Empty while no connection is attached.
		/// </summary>
		public ATGuid SoftphoneGuid => m_signalling?.SoftphoneGuid ?? ATGuid.Empty;

		protected virtual void signalling_OnServerConfigChanged(object a_newServerConfig)
		{
			Log.TRACE("ServerConfig changed (FEATURE_MXP_SERVICE)");
			UpdateIceServers(a_newServerConfig);
		}

		protected object ServerConfig
		{
			get => m_serverConfig;
			// The setter keeps the raw value in m_serverConfigSet and the hook result in
			// m_serverConfig. With no hook, or a hook that returns null, both hold the raw value.
			private set
			{
				m_serverConfigSet = value;
				m_serverConfig = HookSetServerConfig?.Invoke(value) ?? value;
			}
		}

		/// <summary>
		/// Returns null unless the connection's line is in service. Errors are logged and also
		/// return null.
		/// </summary>
		protected object GetServerConfig(IATTSoftphone a_connection = null)
		{
			try
			{
				var signalling = a_connection ?? m_signalling;
				if (signalling != null && signalling.Line.IsInService)
				{
					signalling.Line.GetFeatureData(enumFeatures.FEATURE_MXP_SERVICE, out var newConfig);
					return newConfig;
				}
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
			return null;
		}

		void signalling_OnSoftphoneData(object sender, ATEventArg<ATTSoftphoneData> e)
		{
			try
			{
				// Data is dropped when ConfigEnabled is false or the softphone is not in service,
				// unless both ConfigSlave and EnableEarlyInitialSDP are true. A null ConfigEnabled
				// counts as enabled here.
				if (ConfigEnabled == false || !IsInService)
				{
					if (!ConfigSlave || !EnableEarlyInitialSDP)
					{
						return;
					}
				}
				// A missing outer ClientGuid defaults to this softphone's guid, so the data is
				// accepted.
				if (e.Data.ClientGuid.GetValueOrDefault(SoftphoneGuid.Guid) != SoftphoneGuid.Guid)
				{
					Log.TRACE("FEATURE_PHONE_EVENT: Ignored signalling event for client: {0}", e.Data.ClientGuid);
					return;
				}
				var type = e.Data.Type;
				if (type != "xml")
				{
					Log.WARNING("FEATURE_PHONE_EVENT: Ignored signalling event with unknown datatype: {0}", e.Data);
					return;
				}
				var data = SoftphoneXmlLib.OperationData.Deserialize(e.Data.Data);
				if (data != null)
				{
					// Process requests and event only addressed directly to the active softphone - or default (Guid.Empty) in legacy versions
					if (data.ClientGuid != Guid.Empty && data.ClientGuid != SoftphoneGuid.Guid)
					{
						Log.TRACE("FEATURE_PHONE_EVENT: Ignored signalling event for client: {0}", data.ClientGuid);
						return;
					}
					switch (e.Data.Class)
					{
						case ATTSoftphoneData.WellknownClass.Event:
							var handledEvent = HandleSignallingEvent(data);
							if (!handledEvent)
							{
								Log.WARNING("FEATURE_PHONE_EVENT: Ignored signalling event {0}", data.Action);
							}
							break;
						case ATTSoftphoneData.WellknownClass.Request:
							var handledRequest = HandleSignallingRequest(e.Data.Id, data);
							if (!handledRequest)
							{
								// An unhandled request gets an error response for its invoke id.
								FireResponseError(e.Data.Id, data, new InvalidOperationException());

								Log.WARNING("FEATURE_PHONE_EVENT: Ignored operation {0}, InvokeId={1}", data.Action, e.Data.Id);
							}
							break;
						case ATTSoftphoneData.WellknownClass.Response:
							var handledResponse = HandleSignallingResponse(e.Data.Id, data);
							if (!handledResponse)
							{
								Log.WARNING("FEATURE_PHONE_EVENT: Ignored response: {0}, InvokeId={1}", e.Data, e.Data.Id);
							}
							break;
						default:
							Log.WARNING("FEATURE_PHONE_EVENT: Ignored signalling event: {0}", e.Data);
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// When processing a request throws, an error response is still sent for its id
				// before the exception is logged.
				if (e != null && e.Data != null && e.Data.Class == ATTSoftphoneData.WellknownClass.Request)
				{
					FireResponseError(e.Data.Id, new SoftphoneXmlLib.OperationData(SoftphoneGuid.Guid, default(SoftphoneXmlLib.Status), null), ex);
				}
				Log.ERROR(ex);
			}
		}

		/// <summary>
		/// Overrides return true when they handle the event. The default logs it and returns false,
		/// which leads to a warning.
		/// </summary>
		protected virtual bool HandleSignallingEvent(SoftphoneXmlLib.OperationData a_event)
		{
			Log.TRACE("FEATURE_PHONE_EVENT: Received event {0}", a_event.Action);
			return false;
		}

		/// <summary>
		/// Returning false makes the dispatcher send an error response for the invoke id.
		/// </summary>
		protected virtual bool HandleSignallingRequest(long a_invokeId, SoftphoneXmlLib.OperationData a_request)
		{
			Log.TRACE("FEATURE_PHONE_EVENT: Received operation {0}, InvokeId={1}", a_request.Action, a_invokeId);
			return false;
		}

		bool HandleSignallingResponse(long a_invokeId, SoftphoneXmlLib.OperationData a_response)
		{
			var handled = false;
			// An unknown id returns false. That covers a request that timed out, was cancelled on
			// open, or was never sent.
			if (!m_pendingRequests.TryRemove(a_invokeId, out var pendingRequest))
			{
				return false;
			}
			if (a_response.Status == SoftphoneXmlLib.Status.Success)
			{
				handled = pendingRequest.TrySetResult(a_response);
			}
			else
			{
				handled = pendingRequest.TrySetException(new Exception(a_response.ErrorMsg ?? "Unknown error"));
			}
			Log.TRACE(() => $"FEATURE_PHONE_EVENT: Received response {a_response.Action}, InvokeId={a_invokeId}, Status={a_response.Status}, handled={handled}");
			// Returns true once the id is found, even if the pending task was already completed.
			return true;
		}

		protected void FireResponseSuccess(long a_invokeId, SoftphoneXmlLib.OperationData a_request)
		{
			// Id 0 marks requests that expect no reply, which FireRequest sends, so nothing is
			// answered for it.
			if (a_invokeId == 0 || a_request == null)
			{
				return;
			}
			// The send runs unawaited. FireResponse logs its own failures.
			ATCSServices.Forget(FireResponse(a_invokeId, new SoftphoneXmlLib.OperationData(Guid.Empty, SoftphoneXmlLib.DataType.None, null, a_request.Action, SoftphoneGuid.Guid, SoftphoneXmlLib.Status.Success, null, null)));
		}

		protected void FireResponseError(long a_invokeId, SoftphoneXmlLib.OperationData a_request, Exception a_exception)
		{
			if (a_invokeId == 0 || a_request == null)
			{
				return;
			}
			string exceptionType = null;
			string exceptionMessage = null;
			if (a_exception != null)
			{
				exceptionMessage = a_exception.Message;
				exceptionType = a_exception.GetType().FullName;
			}
			else
			{
				// Without an exception, the default softphone error message and type are sent.
				exceptionMessage = ATTSoftphoneException.DefaultErrorMessage.Value;
				exceptionType = typeof(ATTSoftphoneException).FullName;
			}
			ATCSServices.Forget(FireResponse(a_invokeId, new SoftphoneXmlLib.OperationData(Guid.Empty, SoftphoneXmlLib.DataType.None, exceptionType, a_request.Action, SoftphoneGuid.Guid, SoftphoneXmlLib.Status.Error, exceptionMessage, null)));
		}

		protected async Task FireResponse(long a_invokeId, SoftphoneXmlLib.OperationData a_response)
		{
			try
			{
				// Validation and send errors are logged and never thrown back to the caller.
				if (a_invokeId == 0)
				{
					throw new ArgumentOutOfRangeException(nameof(a_invokeId), "Empty InvokeId");
				}
				if (a_response == null)
				{
					throw new ArgumentNullException(nameof(a_response));
				}
				var signalling = m_signalling;
				if (signalling == null)
				{
					throw new ApplicationException("Signalling not connected");
				}

				await signalling.SetSoftphoneDataAsync(new ATTSoftphoneData("response", a_invokeId, "xml", a_response.Serialize())).ContinueWithThreadPool();
				Log.TRACE("FEATURE_PHONE_EVENT: Response sent, InvokeId={0}, Status={1}, Error={2}", a_invokeId, a_response.Status, a_response.ErrorMsg);
			}
			catch (Exception e)
			{
				Log.ERROR("FEATURE_PHONE_EVENT: Error while sending response, InvokeId={0}: {1}", a_invokeId, e);
			}
		}

		protected internal async Task FireRequest(SoftphoneXmlLib.OperationData a_event)
		{
			try
			{
				if (a_event == null)
				{
					throw new ArgumentNullException(nameof(a_event));
				}
				var signalling = m_signalling;
				if (signalling == null)
				{
					throw new ApplicationException("Signalling not connected");
				}

				// Sent with id 0, so the request is not tracked and its reply is not awaited.
				// Errors are logged and rethrown.
				await signalling.SetSoftphoneDataAsync(new ATTSoftphoneData("request", 0, "xml", a_event.Serialize())).ContinueWithThreadPool();
				Log.TRACE("FEATURE_PHONE_EVENT: Event sent, Action={0}", a_event.Action);
			}
			catch (Exception e)
			{
				Log.ERROR("FEATURE_PHONE_EVENT: Error while sending request: {0}", e);
				throw;
			}
		}

		protected internal async Task<SoftphoneXmlLib.OperationData> ExecuteRequest(SoftphoneXmlLib.OperationData a_request)
		{
			long requestId = 0;
			try
			{
				if (a_request == null)
				{
					throw new ArgumentNullException(nameof(a_request));
				}
				var signalling = m_signalling;
				if (signalling == null)
				{
					throw new ApplicationException("Signalling not connected");
				}

				// Id 0 is skipped because it means no reply. Example: the counter at -1 increments
				// to 0, so it increments again to 1.
				requestId = Interlocked.Increment(ref m_nextRequestId);
				if (requestId == 0)
				{
					requestId = Interlocked.Increment(ref m_nextRequestId);
				}

				var tcs = new TaskCompletionSource<SoftphoneXmlLib.OperationData>();
				// The task is registered before sending, so a reply that arrives at once can still
				// find it.
				_ = m_pendingRequests.TryAdd(requestId, tcs);
				await signalling.SetSoftphoneDataAsync(new ATTSoftphoneData("request", requestId, "xml", a_request.Serialize())).ContinueWithThreadPool();
				Log.TRACE("FEATURE_PHONE_EVENT: Request sent, Action={0}, RequestId={1}", a_request.Action, requestId);

				// Waits up to 30 s. If removal fails after the timeout, a reply or a cancellation
				// got there first, and the code falls through to read that result.
				if (await Task.WhenAny(tcs.Task, Task.Delay(s_requestTimeout)).ContinueWithThreadPool() != tcs.Task)
				{
					if (m_pendingRequests.TryRemove(requestId, out var removedTask))
					{
						// requestId is reset to 0 so the finally block does not report the entry
						// removed again.
						requestId = 0;
						throw new Exception("Request timeout");
					}
				}
				// A faulted or cancelled request throws here, with its exception wrapped in an
				// AggregateException.
				return tcs.Task.Result;
			}
			catch (Exception e)
			{
				Log.ERROR("FEATURE_PHONE_EVENT: Error while executing request: {0}", e);
				throw;
			}
			finally
			{
				// This removes any entry still registered, for example when sending failed.
				if (requestId != 0 && m_pendingRequests.TryRemove(requestId, out _))
				{
					Log.TRACE("FEATURE_PHONE_EVENT: Pending request removed, Action={0}, RequestId={1}", a_request.Action, requestId);
				}
			}
		}

		#endregion
		#region Internals

		protected virtual void UpdateIceServers(object a_serverConfig)
		{
			try
			{
				// Reads "IceServerList" from the PRIVATE section of the given config. On error the
				// old list stays.
				IceServers = ATTSoftphoneClientConfig.IceServerListFromString(ATTCltRoot.GetOptionString(a_serverConfig, ServerConfigKey_Private, "IceServerList", null));
			}
			catch (Exception ex)
			{
				Log.ERROR(ex);
			}
		}

		protected bool IsLocalAudioSourceEnabled
		{
			get => m_isLocalAudioSourceEnabled;
			set
			{
				// The hook runs only when the value actually changes.
				if (value == m_isLocalAudioSourceEnabled)
				{
					return;
				}
				m_isLocalAudioSourceEnabled = value;
				IsLocalAudioSourceEnabledChanged(value);
			}
		}
		protected virtual void IsLocalAudioSourceEnabledChanged(bool a_enabled)
		{ }

		void DoUpdateFmcData()
		{
			ATTFmcData fmcData = null;
			try
			{
				var signalling = m_signalling;
				// UpdateFmcData is always called, with null when there is no connection, it cannot
				// open, it is out of service, or reading failed.
				if (signalling != null && signalling.CanOpenSoftphone && signalling.IsInService)
				{
					fmcData = signalling.Line.GetFeatureFmc();
				}
			}
			catch { }
			UpdateFmcData(fmcData);
		}

		protected abstract void UpdateFmcData(ATTFmcData a_fmcData);
		internal abstract void UpdateActive();

		public static readonly ATPropertyInfo IsInitializedProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.IsInitialized, true, false);
		public static readonly ATPropertyInfo IsOpenProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.IsOpen, true, false);
		public static readonly ATPropertyInfo IsInServiceProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.IsInService, true, false);
		public static readonly ATPropertyInfo CanMakeTestCallProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.CanMakeTestCall, true, false);
		public static readonly ATPropertyInfo IsSelectedSoftphoneProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.IsSelectedSoftphone, true, false);
		public static readonly ATPropertyInfo CanHaveActiveSoftphoneCallsProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.CanHaveActiveSoftphoneCalls, true, false);
		public static readonly ATPropertyInfo IsLocalSoftphoneActiveProperty = ATPropertyInfo.Create<ATTSoftphoneBase>(c => c.IsLocalSoftphoneActive, true, false);

		public const string ServerConfigKey_Internal = "INTERNAL"; // Will be used by internal audio engine (Audio message or XPhoneClient)
		public const string ServerConfigKey_Private = "PRIVATE"; // Will be used by local audio engine
		public const string ServerConfigKey_Public = "PUBLIC"; // Will be used by remote audio engine

		/// <summary>
		/// Not null only between a successful OpenAsync and CloseAsync. Event handlers read it
		/// without the lock, so they copy it to a local first.
		/// </summary>
		IATTSoftphone m_signalling = null;

		object m_serverConfig = null;
		/// <summary>
		/// The raw server config before the hook. HookSetServerConfig and signalling_OnLineChange
		/// compare against it or re-apply it.
		/// </summary>
		object m_serverConfigSet = null;
		Func<object, object> m_serverConfigSetHook;

		/// <summary>
		/// One lock serializes init, deinit, open and close.
		/// </summary>
		readonly ATAsyncLock m_lockInitAndOpen = new ATAsyncLock();

		long m_nextRequestId = 0;

		/// <summary>
		/// Replies awaited by ExecuteRequest, keyed by request id. Responses, timeouts and
		/// OpenAsync remove entries.
		/// </summary>
		readonly ConcurrentDictionary<long, TaskCompletionSource<SoftphoneXmlLib.OperationData>> m_pendingRequests = new ConcurrentDictionary<long, TaskCompletionSource<SoftphoneXmlLib.OperationData>>();
		/// <summary>
		/// Set once in Dispose. It is checked by init, open, close, SetConfigAsync, KeepAlive and
		/// ConnectSignalling.
		/// </summary>
		bool m_disposed = false;

		ATUri[] m_iceServers = null;

		readonly static ATUri[] m_iceServersEmpty = new ATUri[0];

		/// <summary>
		/// The delay of the latest AutoConnectSignalling call. An older call that finds a different
		/// task stops.
		/// </summary>
		Task m_autoConnectTask = null;
		/// <summary>
		/// Non-zero while ConnectSignalling is opening the remote softphone.
		/// </summary>
		int m_enteredConnectSignalling = 0;

		readonly static TimeSpan m_autoConnectDelay = TimeSpan.FromMilliseconds(800);

		readonly static TimeSpan s_requestTimeout = TimeSpan.FromSeconds(30);

		bool m_isLocalAudioSourceEnabled;
		#endregion
	}
}
