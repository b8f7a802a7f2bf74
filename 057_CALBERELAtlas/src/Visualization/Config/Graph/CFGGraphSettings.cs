using System;

#region Atlas Using

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System.Runtime.Serialization;

#endregion Atlas Using

namespace CALBEREL.Atlas.Visualization.Config.Graph
{
	#region CFGGraphSettings
	/// <summary>
	/// Graph-Konfigurationsklasse.
	/// </summary>
	[DataContract]
	public class CFGGraphSettings : ATVisualParamObject
	{
		#region Parameters

		/// <summary>
		/// Domain
		/// </summary>
		public const string ParamDomain = "Domain";

		/// <summary>
		/// Aktivierung der Benachrichtigungen
		/// </summary>
		public const string ParamNotificationsActivated = "NotificationsActivated";

		/// <summary>
		/// Adresse des Notification-Listeners
		/// </summary>
		public const string ParamNotificationsListener = "NotificationsListener";

		/// <summary>
		/// URL für Benachrichtigungen
		/// </summary>
		public const string ParamNotificationsUrl = "NotificationsUrl";

		#endregion Parameters

		#region Properties
		/// <summary>
		/// Domain, zu der diese Konfiguration gehört.
		/// </summary>
		public string Domain { get => domain; set => domain = (value == null) ? string.Empty : value.Trim(); }

		/// <summary>
		/// Domain, zu der diese Konfiguration gehört.
		/// </summary>
		[DataMember]
		private string domain;

		/// <summary>
		/// IP/Host des Notification-Listeners.
		/// </summary>
		[DataMember]
		private string notificationsListenerHost;

		/// <summary>
		/// Adresse des Notification-Listeners als "Host:Port", "Host" oder "Port".
		/// </summary>
		public string NotificationsListener
		{
			get
			{
				// The getter reverses the setter: "Host:Port" when both are set, otherwise
				// whichever one is set, otherwise an empty string.
				if (!string.IsNullOrEmpty(NotificationsListenerHost) && NotificationsListenerPort.HasValue)
				{
					return NotificationsListenerHost + ":" + NotificationsListenerPort;
				}

				if (!string.IsNullOrEmpty(NotificationsListenerHost))
				{
					return NotificationsListenerHost;
				}

				if (NotificationsListenerPort.HasValue)
				{
					return NotificationsListenerPort.Value.ToString();
				}


				return string.Empty;
			}
			set
			{
				if (value == null)
				{
					// The host setter turns null into an empty string, so clearing leaves host
					// empty and port null.
					NotificationsListenerHost = null;
					NotificationsListenerPort = null;
				}
				else
				{
					int portcheck = 0;
					// A bare number is taken as a port only, with an empty host, so "8080" gives
					// port 8080 and no host.
					if (int.TryParse(value, out portcheck)) // value is a number / Port
					{
						NotificationsListenerHost = string.Empty;
						NotificationsListenerPort = portcheck;
					}
					else
					{
						// Without a colon the whole value is the host and any earlier port is
						// cleared.
						if (value.IndexOf(':').Equals(-1))
						{
							NotificationsListenerHost = value;
							NotificationsListenerPort = null;
						}
						else
						{
							// Only the parts before the first and second colon are used, so
							// "host:8080" gives host "host" and port 8080. A non-numeric port part
							// clears the port.
							NotificationsListenerHost = value.Split(':')[0];
							NotificationsListenerPort = int.TryParse(value.Split(':')[1], out portcheck) ? portcheck : (int?)null;
						}
					}
				}
			}
		}

		/// <summary>
		/// IP/Host des Notification-Listeners
		/// </summary>
		public string NotificationsListenerHost { get => notificationsListenerHost; set => notificationsListenerHost = (value == null) ? string.Empty : value.Trim(); }

		/// <summary>
		/// Port des Notification-Listeners
		/// </summary>
		[DataMember]
		public int? NotificationsListenerPort { get; set; }

		/// <summary>
		/// Gibt an, ob Benachrichtigungen aktiviert sind.
		/// </summary>
		[DataMember]
		public bool NotificationsActivated { get; set; }

		/// <summary>
		/// URL für Benachrichtigungen.
		/// </summary>
		public string NotificationsUrl { get => notificationsUrl; set => notificationsUrl = (value == null) ? string.Empty : value.Trim(); }

		/// <summary>
		/// URL für Benachrichtigungen.
		/// </summary>
		[DataMember]
		private string notificationsUrl;

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Standardkonstruktor.
		/// </summary>
		public CFGGraphSettings()
		{
			// Each assignment goes through its setter, so strings start empty, not null, and the
			// listener starts with no host and no port.
			Domain = null;
			NotificationsActivated = false;
			NotificationsListener = null;
			NotificationsUrl = null;
		} // Standardkonstruktor

		#endregion Constructors

		#region Visual Config Functions

		/// <summary>
		/// Fügt einen ATVisualParamChangeListener für alle Parameter hinzu.
		/// </summary>
		public void AddChangeListener()
		{
			// Names all four parameters, so a change to any of them raises the same
			// "CFGGraphSettingsChanged" notification.
			AddChangeListener(new ATVisualParamChangeListener("CFGGraphSettingsChanged",
				new[] {ParamDomain,
				ParamNotificationsActivated,
				ParamNotificationsListener,
				ParamNotificationsUrl }));
		} // AddChangeListener

		#endregion // Visual Config Functions

		#region ToString

		/// <summary>
		/// Gibt die URL für Benachrichtigungen zurück.
		/// </summary>
		/// <returns>URL für Benachrichtigungen</returns>
		public override string ToString()
		{
			// Returns the notification URL, which is empty when none has been set.
			return NotificationsUrl;
		} // ToString

		#endregion ToString
	} // class CFGGraphSettings

	#endregion CFGGraphSettings
} // namespace CALBEREL.Atlas.Visualization.Config.Graph
