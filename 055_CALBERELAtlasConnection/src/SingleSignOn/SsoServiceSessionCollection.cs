/*
 * Keeps one process-wide table of client sessions and their connection states, all guarded by a
 * single lock object. Sessions report their state through AddOrChangeSessionConnectionState and
 * leave through RemoveSession. The table then answers whether anyone is connected, builds the
 * status texts, and broadcasts a method call to every session in parallel, collecting whatever
 * results arrive within a time limit. A Connected report also records the user name and marks both
 * the machine and this session as having been connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Connection.UcSingleSignOn;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	internal class SsoServiceSessionCollection
	{
		public bool WasUserConnectedBeforeInThisSession { get; set; }
		public int Count
		{
			get
			{
				lock (m_sync)
				{
					return m_connectionStates.Count;
				}
			}
		}

		public static readonly SsoServiceSessionCollection Instance = new SsoServiceSessionCollection();
		private readonly object m_sync = new object();
		private readonly Dictionary<SsoServiceSession, ATConnectionState> m_connectionStates = new Dictionary<SsoServiceSession, ATConnectionState>();
		private string m_connectedUsername;

		private SsoServiceSessionCollection()
		{
		}

		/// <summary>
		/// Inserts or overwrites the session's entry. The user name and the connected-before flags
		/// change only on Connected, so a NotConnected report keeps the last name.
		/// </summary>
		public void AddOrChangeSessionConnectionState(SsoServiceSession a_session, ATConnectionState a_connectionState, string a_connectedUsername)
		{
			lock (m_sync)
			{
				if (a_connectionState == ATConnectionState.Connected)
				{
					m_connectedUsername = a_connectedUsername;
					ATClientConnectorUcSsoConfigManager.Instance.WasConnectedBeforeOnThisMachine = true;
					WasUserConnectedBeforeInThisSession = true;
				}

				m_connectionStates[a_session] = a_connectionState;
			}
		}

		public void RemoveSession(SsoServiceSession a_session)
		{
			lock (m_sync)
			{
				m_connectionStates.Remove(a_session);
			}
		}

		/// <summary>
		/// True when any session other than a_ownSession is Connected; a_ownSession's own state is
		/// ignored, and an empty table gives false.
		/// </summary>
		public bool AreOtherClientsOnline(SsoServiceSession a_ownSession)
		{
			bool otherClientsOnline;
			lock (m_sync)
			{
				otherClientsOnline = m_connectionStates.Any(a_sessionState => a_sessionState.Key != a_ownSession && a_sessionState.Value == ATConnectionState.Connected);
			}

			return otherClientsOnline;
		}

		/// <summary>
		/// Connected if at least one session is Connected, otherwise NotConnected, which is also
		/// the result for an empty table.
		/// </summary>
		internal ATConnectionState GetConnectionState()
		{
			lock (m_sync)
			{
				return m_connectionStates.Any(a_sessionState => a_sessionState.Value == ATConnectionState.Connected) ? ATConnectionState.Connected : ATConnectionState.NotConnected;
			}
		}

		/// <summary>
		/// Lists each session with a running number, its id, connection time, state and client
		/// name, plus the error text for NotConnected ones. With no sessions, the not-connected
		/// resource string is returned.
		/// </summary>
		internal string GetExtendedConnectionStateText()
		{
			var text = "AllowConnectionModeFromClient: " + ATClientConnectorUcSsoConfigManager.Instance.AllowConnectionModeFromClient;
			text += Environment.NewLine;
			text += Environment.NewLine;

			lock (m_sync)
			{
				text = "";
				int counter = 1;
				foreach (var ucConnectionState in m_connectionStates)
				{
					text += $"{counter}. Session{Environment.NewLine}";
					text += $"        Connection: {ucConnectionState.Key.SessionId}{Environment.NewLine}";
					text += $"        Connected To UCSingleSignOn: {ucConnectionState.Key.UcSingleSignOnConnectionTime}{Environment.NewLine}";
					text += $"        State: {ucConnectionState.Value}{Environment.NewLine}";
					text += $"        ClientName: {ucConnectionState.Key.ClientName}{Environment.NewLine}";
					if (ucConnectionState.Value == ATConnectionState.NotConnected)
					{
						text += $"        Error: {ucConnectionState.Key.ErrorDescription}{Environment.NewLine}";
					}

					text += Environment.NewLine;
					counter++;
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				text = UCSingleSignOn.ids_StateNotConnected;
			}

			return text;
		}

		/// <summary>
		/// Offline mode wins over any session state. With server discovery, or when connected, the
		/// text names the user and the server. Otherwise it reports the server as not reached and
		/// appends the last session error when there is one.
		/// </summary>
		internal string GetConnectionStateText()
		{
			lock (m_sync)
			{
				// Monitor locks are re-entrant, so the nested lock in GetConnectionState on the
				// same thread does not block.
				var connectionState = GetConnectionState();
				if (ATClientConnectorUcSsoConfigManager.Instance.AllowConnectionModeFromClient == ATAllowedConnectionMode.Offline)
				{
					return UCSingleSignOn.ids_menuGoOffline;
				}

				ATClientConnectorUcSsoConfigManager.Instance.LoadLastLoginData(out _, out var serverAddressData, false);
				ATServerBindingInfoBuilder.CreateAddressFromBindingInformation(serverAddressData.ServerAddress, out var readableConnectionInformation, out _);

				if (serverAddressData.AutoServerDiscovery)
				{
					return connectionState.ToStringWithUsername(m_connectedUsername, readableConnectionInformation);
				}

				if (connectionState == ATConnectionState.Connected)
				{
					return connectionState.ToStringWithUsername(m_connectedUsername, readableConnectionInformation);
				}

				var text = string.Format(UCSingleSignOn.ids_ConnectionStateNotConnectedTo, readableConnectionInformation);
				var lastConnectionError = GetLastConnectionError();
				if (!string.IsNullOrEmpty(lastConnectionError))
				{
					text = $"{text}{Environment.NewLine}{lastConnectionError}";
				}

				return text;
			}
		}

		/// <summary>
		/// Takes the first NotConnected session with an error text, in dictionary enumeration
		/// order. A text containing "exception" in any casing is replaced with an empty string. An
		/// empty string is also returned when no such session exists or the lookup throws.
		/// </summary>
		private string GetLastConnectionError()
		{
			try
			{
				lock (m_sync)
				{
					var list = m_connectionStates.Where(a_sessionState => a_sessionState.Value == ATConnectionState.NotConnected && !string.IsNullOrEmpty(a_sessionState.Key.ErrorDescription))
						.Select(a_sessionState => a_sessionState.Key.ErrorDescription)
						.ToList();

					if (list.Count() >= 1)
					{
						var errormessage = list[0];

						if (errormessage.ToLower().Contains("exception"))
						{
							errormessage = string.Empty;
						}

						return errormessage;
					}
				}
			}
			catch (Exception e)
			{
				Log.Connection.INFO(e);
			}

			return string.Empty;
		}

		/// <summary>
		/// Each session runs the call on its own pool task, and the wait ends when all of them
		/// finish or after 50 seconds. Results come only from finished tasks, so with three
		/// sessions and one still busy at 50 seconds the list holds two entries. A failure outside
		/// the tasks yields one entry with Result false and the exception message.
		/// </summary>
		internal List<ATUcSingleSignOnMethodResult> ExecuteMethodOnAllClients(ATUcSingleSignOnMethodParam a_broadcastMessage)
		{
			List<ATUcSingleSignOnMethodResult> results;

			try
			{
				Log.Connection.INFO("Execute: {0}", a_broadcastMessage);
				var sessions = GetAllSessions();

				var tasks = CreateAndStartExecuteTasks(sessions, a_broadcastMessage);
				var allTasks = Task.WhenAll(tasks);
				Task.WaitAny(allTasks, Task.Delay(TimeSpan.FromSeconds(50)));

				results = CreateResultList(tasks);
			}
			catch (Exception exception)
			{
				Log.Connection.WARNING(exception);
				results = new List<ATUcSingleSignOnMethodResult>
				{
					new ATUcSingleSignOnMethodResult
					{
						MethodId = a_broadcastMessage.MethodId,
						Result = false,
						ErrorMessage = exception.Message
					}
				};
			}

			return results;

		}

		private List<SsoServiceSession> GetAllSessions()
		{
			List<SsoServiceSession> ucServiceSessions;
			lock (m_sync)
			{
				ucServiceSessions = m_connectionStates.Keys.ToList(); // else the list will change => exception
			}

			return ucServiceSessions;
		}

		private Task<ATUcSingleSignOnMethodResult>[] CreateAndStartExecuteTasks(List<SsoServiceSession> a_sessions, ATUcSingleSignOnMethodParam a_broadcastMessage)
		{
			var tasks = new List<Task<ATUcSingleSignOnMethodResult>>();

			foreach (var session in a_sessions)
			{
				var thisSession = session; // get 'our' session reference for the task, otherwise we may work with a different than the wanted session
				var task = Task.Run(() =>
				{
					try
					{
						return thisSession.ExecuteMethodOnClient(a_broadcastMessage);
					}
					catch (Exception exception)
					{
						Log.Connection.WARNING(exception);
					}

					// A failing session yields a Result false entry without an error message
					// instead of faulting the task, so CreateResultList can read its Result.
					return new ATUcSingleSignOnMethodResult { MethodId = a_broadcastMessage.MethodId, Result = false };
				});

				tasks.Add(task);
			}

			return tasks.ToArray();
		}

		private List<ATUcSingleSignOnMethodResult> CreateResultList(Task<ATUcSingleSignOnMethodResult>[] a_tasks)
		{
			var results = new List<ATUcSingleSignOnMethodResult>();
			if (a_tasks != null)
			{
				results.AddRange(a_tasks.Where(t => t.IsCompleted).Select(t => t.Result));
			}

			return results;
		}
	}
}
