/*
 * Serves one client's WCF session of the single sign-on contract. Initialize, called as a service
 * operation, records the session id, connect time and callback channel, registers the session as
 * NotConnected in SsoServiceSessionCollection and subscribes to the config manager. Most other
 * calls pass straight to ConnectionManager.Instance or the collection. Deinitialize, or the
 * channel closing or faulting, runs RemoveSession once; that undoes the registration and lets
 * SsoServiceStarter react to the last session ending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Connection.UcSingleSignOn;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	/// <summary>
	/// Die Sitzung eines Clients (Client-Anwendung mit ATClientConnector) am UCSingleSignOn: eine Instanz je
	/// WCF-Sitzung. Sie trägt den Verbindungsstatus des Clients in die SsoServiceSessionCollection ein und meldet
	/// dem Client über den Callback, wenn der Anwender die Verbindung erlaubt oder verbietet.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	internal class SsoServiceSession : IATUcSingleSignOnContract
	{
		/// <summary>
		/// Set by Initialize; until then ExecuteMethodOnClient has no channel to call.
		/// </summary>
		private IATUcSingleSignOnCallbackContract m_callback;
		/// <summary>
		/// Guards both Initialize and RemoveSession, so a second Initialize, and whichever of
		/// Deinitialize, Closed or Faulted comes after the first end, does nothing.
		/// </summary>
		private bool m_isInitialized;

		public string SessionId { get; private set; }
		public DateTime UcSingleSignOnConnectionTime { get; private set; }
		public string ClientName { get; private set; }
		public string ErrorDescription { get; private set; }

		public bool IsConnectionAlive()
		{
			// A call that reaches the method is itself the answer, so it returns true whenever it
			// runs.
			return true;
		}

		public void Initialize()
		{
			if (m_isInitialized)
			{
				return;
			}
			m_isInitialized = true;

			// OperationContext.Current belongs to the running call, so the session id and callback
			// channel exist only when Initialize is invoked as a service operation.
			var context = OperationContext.Current;
			SessionId = context.SessionId;
			UcSingleSignOnConnectionTime = DateTime.Now;
			m_callback = context.GetCallbackChannel<IATUcSingleSignOnCallbackContract>();
			// Closed and Faulted share one handler, so a dropped channel removes the session the
			// same way as Deinitialize.
			context.Channel.Closed += Channel_Closed;
			context.Channel.Faulted += Channel_Closed;

			SsoServiceSessionCollection.Instance.AddOrChangeSessionConnectionState(this, ATConnectionState.NotConnected, null);
			ATClientConnectorUcSsoConfigManager.Instance.PropertyChanged += ConfigManager_PropertyChanged;
			Log.Connection.TRACE("Session {0} initialisiert. Anzahl Sessions: {1}", new object[] { SessionId, SsoServiceSessionCollection.Instance.Count });
		}

		public void Deinitialize()
		{
			RemoveSession();
		}

		public int Lock(TimeSpan a_maxWaitTime)
		{
			// The source cancels its token after a_maxWaitTime, which bounds how long
			// ConnectionManager.Lock may wait; the source is disposed once Lock returns.
			using (var cancellation = new CancellationTokenSource(a_maxWaitTime))
			{
				return ConnectionManager.Instance.Lock(cancellation.Token);
			}
		}

		public void Unlock(int a_lockId)
		{
			ConnectionManager.Instance.Unlock(a_lockId);
		}

		public ATUcSsoSessionStateFlags GetSessionFlags(int a_lockId)
		{
			ConnectionManager.Instance.CheckIdAndThrowException(a_lockId);

			// Flags are ORed together; for example, a machine that was connected before, with
			// another client online, gives WasUserConnectedBefore | OtherClientsAreOnline.
			var flags = ATUcSsoSessionStateFlags.None;
			if (ATClientConnectorUcSsoConfigManager.Instance.WasConnectedBeforeOnThisMachine)
			{
				flags |= ATUcSsoSessionStateFlags.WasUserConnectedBefore;
			}
			if (SsoServiceSessionCollection.Instance.WasUserConnectedBeforeInThisSession)
			{
				flags |= ATUcSsoSessionStateFlags.WasUserConnectedBeforeInThisSession;
			}
			if (SsoServiceSessionCollection.Instance.AreOtherClientsOnline(this))
			{
				flags |= ATUcSsoSessionStateFlags.OtherClientsAreOnline;
			}
			return flags;
		}

		public ATAllowedConnectionMode GetConnectionAllowed()
		{
			return ConnectionManager.Instance.GetConnectionAllowed();
		}

		public void SetConnectionAllowed(int a_lockId, ATAllowedConnectionMode a_allowConnection)
		{
			ConnectionManager.Instance.SetConnectionAllowed(a_lockId, a_allowConnection);
		}

		public void SetConnectionState(ATConnectionState a_connectionState, string a_connectedUsername, string a_clientName, string a_errorDescription)
		{
			ClientName = a_clientName;
			ErrorDescription = a_errorDescription;
			SsoServiceSessionCollection.Instance.AddOrChangeSessionConnectionState(this, a_connectionState, a_connectedUsername);
			// Here ConnectionManager gets the state this client reports, while RemoveSession
			// passes the state the collection computes from the remaining sessions.
			ConnectionManager.Instance.RefreshConnectionState(a_connectionState);
		}

		public long GetTimeOfLastConnectionTryInSeconds(int a_lockId)
		{
			return ConnectionManager.Instance.GetTimeOfLastConnectionTryInSeconds(a_lockId);
		}

		public void SetConnectionTryTime(int a_lockId)
		{
			ConnectionManager.Instance.SetConnectionTryTime(a_lockId);
		}

		public void SwitchToOnlineOrOfflineMode(bool a_isOnline)
		{
			ATClientConnectorUcSsoConfigManager.Instance.SetAllowConnectionByMenu(a_isOnline);
		}

		public List<ATUcSingleSignOnMethodResult> ExecuteMethodOnAllClients(ATUcSingleSignOnMethodParam a_broadcastMessage)
		{
			return SsoServiceSessionCollection.Instance.ExecuteMethodOnAllClients(a_broadcastMessage);
		}

		public void ShowConnectionSettings()
		{
			ConnectionManager.Instance.ShowConnectionSettings();
		}

		/// <summary>
		/// Führt die Methode über den Callback beim Client dieser Sitzung aus.
		/// </summary>
		internal ATUcSingleSignOnMethodResult ExecuteMethodOnClient(ATUcSingleSignOnMethodParam a_broadcastMessage)
		{
			return m_callback.ExecuteMethod(a_broadcastMessage);
		}

		private void ConfigManager_PropertyChanged(object a_sender, PropertyChangedEventArgs a_e)
		{
			// Only changes of IsConnectionAllowedByUser reach the client; other config properties
			// are ignored.
			if (a_e.PropertyName != nameof(ATClientConnectorUcSsoConfigManager.IsConnectionAllowedByUser))
			{
				return;
			}

			// The current mode is sent; an exception from the callback is logged and does not
			// reach the code that raised PropertyChanged.
			try
			{
				m_callback.IsConnectionAllowedByUserChanged(GetConnectionAllowed());
			}
			catch (Exception ex)
			{
				Log.Connection.TRACE(ex);
			}
		}

		private void Channel_Closed(object a_sender, EventArgs a_e)
		{
			RemoveSession();
		}

		private void RemoveSession()
		{
			if (!m_isInitialized)
			{
				return;
			}
			// The flag is cleared first, so a Closed or Faulted event after Deinitialize finds it
			// false and returns.
			m_isInitialized = false;

			ATClientConnectorUcSsoConfigManager.Instance.PropertyChanged -= ConfigManager_PropertyChanged;
			// Removal must come before OnSessionClosed, which checks the collection's Count; with
			// this session still listed, closing the last session would never raise
			// AllConnectionsClosed.
			SsoServiceSessionCollection.Instance.RemoveSession(this);
			ConnectionManager.Instance.RefreshConnectionState(SsoServiceSessionCollection.Instance.GetConnectionState());
			Log.Connection.TRACE("Session {0} beendet. Anzahl Sessions: {1}", new object[] { SessionId, SsoServiceSessionCollection.Instance.Count });
			SsoServiceStarter.OnSessionClosed();
		}
	}
}
