/*
 * Holds web proxy settings for the mobile control action: host and port, optional authentication
 * with a mode and credentials, and a flag for overriding the general settings. Defaults are
 * authentication off, integrated Windows authentication as the mode, empty strings and port 0.
 */
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGMobileControlConfigurationActionParam_WebProxySettings : IExtensibleDataObject
	{
		public CFGMobileControlConfigurationActionParam_WebProxySettings()
		{
			AuthenticationEnabled = false;
			AuthenticationMode = ATCltDefines.ProxyAuthenticationModes.IntegratedWindowsAuthentication;
			AuthenticationPassword = string.Empty;
			AuthenticationUsername = string.Empty;
			Host = string.Empty;
			OverrideGeneralSettings = false;
			Port = 0;
		}

		[DataMember]
		public bool AuthenticationEnabled { get; set; }

		[DataMember]
		public ATCltDefines.ProxyAuthenticationModes AuthenticationMode { get; set; }

		[DataMember]
		public string AuthenticationPassword { get; set; }

		[DataMember]
		public string AuthenticationUsername { get; set; }

		/// <summary>
		/// Not a data member; through IExtensibleDataObject it keeps members the contract does not
		/// know, so they survive a round trip.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember]
		public string Host { get; set; }

		[DataMember]
		public bool OverrideGeneralSettings { get; set; }

		[DataMember]
		public int Port { get; set; }
	}
}
