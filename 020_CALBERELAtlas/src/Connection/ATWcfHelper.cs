using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.DirectoryServices.ActiveDirectory;
using System.Management;
using System.Security.Principal;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Helper methods for WCF endpoint identities and channels.
	/// </summary>
	public static class ATWcfHelper
	{
		//--Methods ----------------------------------------------------------------------------
		#region Methods
		/// <summary>
		/// Ermittelt eine UPN EndpointIdentity für den aktuellen Windows-Benutzer.
		/// </summary>
		public static EndpointIdentity CreateSpnIdentity()
		{
			// Get the current windows identity
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			// Get the user that we are running as
			SecurityIdentifier sid = identity.User;
			EndpointIdentity spnIdentity = null;
			// Get the domain name
			String domainName = GetDomainName();
			// GetDomainName returns an empty string, not null, on failure, so this check always
			// passes and an empty domain yields 'user@'.
			if(domainName != null)
			{
				// Create the UPN identity: username@domain
				String[] nameAndDomain = identity.Name.Split(new char[] { '\\' }); // returns 'domain\user'
				// Names without exactly one backslash, e.g. a plain local name, give no identity
				// and null is returned.
				if(nameAndDomain.Length == 2)
				{
					spnIdentity = EndpointIdentity.CreateUpnIdentity(nameAndDomain[1] + "@" + domainName);
				}
			}
			return spnIdentity;
		}

		/// <summary>
		/// Ermittelt Hostnamen der aktuellen Maschiene.
		/// 
		/// Hinweis:
		///	 Verwendung von Environment.MachineName ist besser als ein Zugriff auf
		///	 die 'COMPUTERNAME' in den Anwendungseinstellungen.
		/// </summary>
		private static String GetMachineName()
		{
			return System.Environment.MachineName;
		}

		/// <summary>
		/// Ermittelt den Domainnamen gemäß Flowchart (ermittelt Domain über Netzwerksuche).
		/// </summary>
		private static String GetDomainName()
		{
			String domainName;
			// Sources are tried in order: Active Directory, then WMI, then the prefix of the
			// Windows account name.
			if(TryGetDomainNameByAd(out domainName))
			{
				return domainName;
			}
			if(TryGetDomainNameByManagementObject(out domainName))
			{
				return domainName;
			}
			if(TryGetSimpleDomainNameByWindowsIdentity(out domainName))
			{
				return domainName;
			}
			return String.Empty;
		}

		/// <summary>
		/// Ermittelt den Domainnamen gemäß Flowchart (ermittelt Domain über Netzwerksuche), verwendet NamespaceUsing System.DirectoryServices.ActiveDirectory.
		/// </summary>
		private static Boolean TryGetDomainNameByAd(out String a_domainName)
		{
			try
			{
				Domain currentDomain = Domain.GetCurrentDomain();
				a_domainName = currentDomain.Name;
				return true;
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
				a_domainName = String.Empty;
				return false;
			}
		}
		private static Boolean TryGetDomainNameByManagementObject(out String a_domainName)
		{
			try
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");

				foreach(ManagementObject queryObj in searcher.Get())
				{
					// Only the first Win32_ComputerSystem row is used.
					a_domainName = queryObj["Domain"].ToString();
					return true;
				}
				a_domainName = String.Empty;
				return false;
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
				a_domainName = String.Empty;
				return false;
			}
		}
		private static Boolean TryGetSimpleDomainNameByWindowsIdentity(out String a_domainName)
		{
			try
			{
				WindowsIdentity wi = WindowsIdentity.GetCurrent();
				if(wi != null)
				{
					String name = wi.Name;
					// Without a backslash IndexOf returns -1, Substring throws, and the catch
					// reports failure.
					a_domainName = name.Substring(0, name.IndexOf(@"\", StringComparison.Ordinal));
					return true;
				}
				a_domainName = String.Empty;
				return false;
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
				a_domainName = String.Empty;
				return false;
			}
		}

		/// <summary>
		/// Ermittelt eine SPN EndpointIdentity anhand des angegebenen Hostnamen-Strings.
		/// </summary>
		public static EndpointIdentity CreateSpnIdentity(String a_hostnameOrUri)
		{
			String spnIdentityString = CreateSpnIdentityString(a_hostnameOrUri);
			return EndpointIdentity.CreateSpnIdentity(spnIdentityString);
		}
		/// <summary>
		/// Ermittelt den SPN ID String aus dem gegebenen Hostname.
		/// 
		/// z.B. server.example/atlasservice
		/// </summary>
		/// <returns></returns>
		public static String CreateSpnIdentityString(String a_hostnameOrUri)
		{
			try
			{
				String hostname = GetHostName(a_hostnameOrUri);
				String spnIdentity = hostname + "/atlasservice";
				return spnIdentity;
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
				return String.Empty;
			}
		}
		/// <summary>
		/// Ermittelt den Hostnamen aus dem gegebenen Hostnamen oder der Uri.
		/// </summary>
		private static String GetHostName(String a_hostnameOrUri)
		{
			// UriBuilder also accepts a bare host name, treating it as an http address, so both
			// forms give the host part.
			UriBuilder uriBuilder = new UriBuilder(a_hostnameOrUri);
			String host = uriBuilder.Host;
			return host;
		}

		/// <summary>
		/// Returns whether the given channel object can be used.
		/// </summary>
		public static Boolean CanUseChannel(this object a_channelObject)
		{
			try
			{
				IChannel channelObject = (a_channelObject as IChannel);
				if(channelObject != null)
				{
					// Created and Opening count as usable because they can still reach Opened;
					// Closing, Closed and Faulted cannot.
					switch(channelObject.State)
					{
						case CommunicationState.Created:
						case CommunicationState.Opening:
						case CommunicationState.Opened:
							return true;
					}
					return false;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Closes/Aborts the channel object.
		/// </summary>
		public static void AbortChannel(this object a_channelObject)
		{
			AbortChannel(a_channelObject, TimeSpan.FromSeconds(5d));
		}
		/// <summary>
		/// Closes/Aborts the channel object.
		/// </summary>
		public static void AbortChannel(this object a_channelObject, TimeSpan a_waitTime)
		{
			try
			{
				if(a_channelObject == null)
				{
					return;
				}
				IChannel channelObject = (IChannel)a_channelObject;
				try
				{
					// A graceful close is tried only from Opened and waits at most a_waitTime; the
					// callback is empty because the wait handle is used instead.
					if(channelObject.State == CommunicationState.Opened)
					{
						IAsyncResult t_ar = channelObject.BeginClose(delegate(IAsyncResult a_ar) { }, null);
						t_ar.AsyncWaitHandle.WaitOne(a_waitTime);
					}
				}
				catch(Exception)
				{
				}
				// Abort always follows, even after a successful close, so the channel ends torn
				// down whether close finished or timed out.
				channelObject.Abort();
			}
			catch
			{
			}
		}
		#endregion	// Methods
	}
}
