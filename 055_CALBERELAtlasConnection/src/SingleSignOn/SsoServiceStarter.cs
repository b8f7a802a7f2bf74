using System;
using System.ServiceModel;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.ExternalProcess.Shared;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
	/// <summary>
	/// Stellt den UCSingleSignOn-Dienst (IATUcSingleSignOnContract) unter der Pipe-Adresse des angemeldeten
	/// Windows-Benutzers bereit, mit der sich die Clients (ATUcSingleSignOnConnector) verbinden. Sobald die letzte
	/// Client-Sitzung endet, wird AllConnectionsClosed ausgelöst, außer AvoidAutoShutDown ist gesetzt.
	/// </summary>
	internal static class SsoServiceStarter
	{
		private static readonly object s_sync = new object();
		private static ServiceHost s_serviceHost;

		public static event EventHandler AllConnectionsClosed;

		public static void Open()
		{
			lock (s_sync)
			{
				string address = ATExternalProcessHelper.CreateAddress(ATUcSingleSignOnHelper.CreateUcSingleSignOnAddressName(), string.Empty);
				Log.Connection.TRACE("UCSingleSignOn-Dienst wird geöffnet: {0}", new object[] { address });
				s_serviceHost = new ServiceHost(typeof(SsoServiceSession));
				s_serviceHost.AddServiceEndpoint(typeof(IATUcSingleSignOnContract), ATExternalProcessHelper.CreateBinding(), address);
				s_serviceHost.Open();
			}
		}

		public static void Close()
		{
			lock (s_sync)
			{
				if (s_serviceHost == null)
				{
					return;
				}

				try
				{
					s_serviceHost.Close(TimeSpan.FromSeconds(10));
				}
				catch (Exception ex)
				{
					Log.Connection.TRACE(ex);
					s_serviceHost.Abort();
				}
				s_serviceHost = null;
			}
		}

		/// <summary>
		/// Aufruf, wenn eine Client-Sitzung beendet wurde.
		/// </summary>
		internal static void OnSessionClosed()
		{
			if (SsoServiceSessionCollection.Instance.Count > 0 || SsoConfiguration.AvoidAutoShutDown)
			{
				return;
			}

			var handler = AllConnectionsClosed;
			if (handler != null)
			{
				handler(null, EventArgs.Empty);
			}
		}
	}
}
