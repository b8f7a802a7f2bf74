/*
 * Receives the server's duplex callbacks and re-raises each one as an event on the client. The
 * interface members are implemented explicitly, so callers only see the events. Every callback
 * wraps its handler invocation in a try/catch that logs a warning, so a failing subscriber never
 * propagates an exception back into the callback call. A callback with no subscribers does
 * nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Connection
{
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ATClientConnectorCallbackObject : IATServiceBaseCallbackContract
	{
		#region IATServiceBaseCallbackContract Members

		void IATServiceBaseCallbackContract.ConnectionClosingByServer(ConnectionClosingByServerData a_disconnectData)
		{
			try
			{
				if (OnConnectionClosingByServer != null)
				{
					// The server's data is copied into a new event args object; a null
					// a_disconnectData makes this throw, and the exception ends up in the warning
					// log.
					OnConnectionClosingByServer(this, new ConnectionClosingByServerEventArgs()
						                                  {
							                                  DisconnectReason = a_disconnectData.DisconnectReason,
							                                  ReconnectTryInSeconds =
								                                  a_disconnectData.NextReconnectTryInSeconds
						                                  });
				}
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.WARNING(ex);
			}
		}

		public event EventHandler<ConnectionClosingByServerEventArgs> OnConnectionClosingByServer;


		void IATServiceBaseCallbackContract.UserLanguageChanged(string a_newUserLanguage)
		{
			try
			{
				if (OnUserLanguageChanged != null)
				{
					OnUserLanguageChanged(this, a_newUserLanguage);
				}
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.WARNING(ex);
			}
		}

		public event EventHandler<string> OnUserLanguageChanged;

		void IATServiceBaseCallbackContract.ServerInfoStateFlagsChanged(ATServerInfoStateFlags a_infoStateFlags)
		{
			try
			{
				if (OnServerInfoStateFlagsChanged != null)
				{
					OnServerInfoStateFlagsChanged(this, a_infoStateFlags);
				}
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.WARNING(ex);
			}
		}

		public event EventHandler<ATServerInfoStateFlags> OnServerInfoStateFlagsChanged;

		#endregion

		[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public class ConnectionClosingByServerEventArgs : EventArgs
		{
			/// <summary>
			/// This is filled from NextReconnectTryInSeconds of the server's data.
			/// </summary>
			public string DisconnectReason { get; set; }

			public int ReconnectTryInSeconds { get; set; }
		}
	}
}
