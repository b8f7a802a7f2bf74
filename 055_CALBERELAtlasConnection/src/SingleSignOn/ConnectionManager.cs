/*
 * Coordinates single sign-on connection control through one shared instance. Callers take a
 * numbered lock with Lock, pass that id to the guarded methods, and hand it back through Unlock.
 * The guarded methods check the id before touching the reconnect timestamp or the allowed
 * connection mode held by ATClientConnectorUcSsoConfigManager. Connection state changes and
 * requests to show the settings reach subscribers as events raised on the thread pool, so callers
 * never wait on handlers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.UcSingleSignOn;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	internal class ConnectionManager
	{
		/// <summary>
		/// Single shared instance; the private constructor keeps other code from creating more.
		/// </summary>
		public static ConnectionManager Instance = new ConnectionManager();
		public bool WasUserConnectedBefore { get; private set; }
		private DateTime m_lastReconnectTryTime;

		private readonly SsoLock m_lock = new SsoLock();

		private ConnectionManager()
		{
		}

		/// <summary>
		/// Waits through SsoLock for a free lock; the returned id is what Unlock and the guarded
		/// methods expect.
		/// </summary>
		public int Lock(CancellationToken a_cancellationToken)
		{
			return m_lock.WaitForFreeLock(a_cancellationToken);
		}

		/// <summary>
		/// The config manager's event is raised only after ReleaseLock, so handlers reacting to it
		/// find the lock already free.
		/// </summary>
		public void Unlock(int a_lockId)
		{
			m_lock.ReleaseLock(a_lockId);
			ATClientConnectorUcSsoConfigManager.Instance.RaiseAllowConnectionChanged();
		}

		public void RefreshConnectionState(ATConnectionState a_newConnectionState)
		{
			try
			{
				// A successful connection turns the once-per-day mode into permanent Online.
				if (a_newConnectionState == ATConnectionState.Connected && ATClientConnectorUcSsoConfigManager.Instance.AllowConnectionModeFromClient == ATAllowedConnectionMode.AllowConnectionOncePerDay)
				{
					ATClientConnectorUcSsoConfigManager.Instance.AllowConnectionModeFromClient = ATAllowedConnectionMode.Online;
				}
				RaiseUcConnectionStateChanged();
			}
			catch (Exception exception)
			{
				AtlasCltLog.Connection.WARNING(exception);
			}
		}

		public void CheckIdAndThrowException(int a_lockId)
		{
			m_lock.CheckIdAndThrowException(a_lockId);
		}

		internal event EventHandler UcConnectionStateChanged;

		internal event EventHandler ShowConnectionSettingsEvent;

		private void RaiseUcConnectionStateChanged()
		{
			RaiseEventAsync(UcConnectionStateChanged);
		}

		private void RaiseShowConnectionSettingsEvent()
		{
			RaiseEventAsync(ShowConnectionSettingsEvent);
		}
		/// <summary>
		/// Handlers run on a pool thread and are not awaited, and an exception in a handler is
		/// logged rather than passed back. The null check covers an event with no subscribers.
		/// </summary>
		private void RaiseEventAsync(EventHandler a_eventHandler)
		{
			try
			{
				if (a_eventHandler != null)
				{
					Task.Run(() =>
					{
						try
						{
							a_eventHandler(this, EventArgs.Empty);
						}
						catch (Exception ex)
						{
							Log.Connection.WARNING(ex);
						}
					});
				}
			}
			catch (Exception e)
			{
				Log.Connection.WARNING(e);
			}
		}

		internal void SetConnectionTryTime(int a_lockId)
		{
			m_lock.CheckIdAndThrowException(a_lockId);

			m_lastReconnectTryTime = DateTime.UtcNow;
		}

		/// <summary>
		/// If SetConnectionTryTime was never called, the field still holds DateTime.MinValue, so
		/// the result is the seconds since year 1, roughly 6.4e10.
		/// </summary>
		internal long GetTimeOfLastConnectionTryInSeconds(int a_lockId)
		{
			m_lock.CheckIdAndThrowException(a_lockId);

			return (long)DateTime.UtcNow.Subtract(m_lastReconnectTryTime).TotalSeconds;
		}

		/// <summary>
		/// AllowConnectionOncePerDay is ignored here, so a request for it leaves the stored mode as
		/// it was. Other modes, apart from ClientChangedToTemporaryOffline, are written straight to
		/// the config manager.
		/// </summary>
		public void SetConnectionAllowed(int a_lockId, ATAllowedConnectionMode a_allowConnection)
		{
			m_lock.CheckIdAndThrowException(a_lockId);

			// ClientChangedToTemporaryOffline is not stored as such: it clears
			// IsConnectionAllowedByUser, which sets the mode to Offline.
			if (a_allowConnection == ATAllowedConnectionMode.ClientChangedToTemporaryOffline)
			{
				a_allowConnection = ATAllowedConnectionMode.Offline;
				ATClientConnectorUcSsoConfigManager.Instance.IsConnectionAllowedByUser = false;
			}
			else if (a_allowConnection == ATAllowedConnectionMode.AllowConnectionOncePerDay)
			{
				// this mode nether set nor changed by client(lib)
			}
			else
			{
				ATClientConnectorUcSsoConfigManager.Instance.AllowConnectionModeFromClient = a_allowConnection;
			}
		}

		internal ATAllowedConnectionMode GetConnectionAllowed()
		{
			return ATClientConnectorUcSsoConfigManager.Instance.AllowConnectionModeFromClient;
		}

		public bool IsLocked
		{
			get { return m_lock.IsLocked; }
		}

		internal void ShowConnectionSettings()
		{
			RaiseShowConnectionSettingsEvent();
		}
	}
}
