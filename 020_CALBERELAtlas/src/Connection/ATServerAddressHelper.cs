/*
 * Parses user-entered server names into URIs, filling in the net.tcp scheme and port 2230 when
 * they are absent, and formats URIs back without those defaults. It also exposes the server host
 * and ports, which the static constructor reads once from a configuration file whose path is found
 * by reflection. Without a file or value, the host is localhost and the ports are 2230 and 2231.
 * CreateUri passes the raw string to ExtractHost, GetPort, GetScheme and GetPath, and each of them
 * parses its own part independently.
 */
using System;
using System.Text;
using CALBEREL.Atlas.Serialization;
using System.Reflection;
using System.IO;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;
using System.Net;
using System.Net.Sockets;

namespace CALBEREL.Atlas.Connection {
	public static class ATServerAddressHelper {

		private const string schemaEnds = "://";
		public const string AutoDiscover = "<autodiscover>";

		private static string s_configFileServerAddress;
		private static int s_configFileServerPort;
		private static int s_configFileUnifiedServerPort;

		static ATServerAddressHelper () {
			ReadServerAddressAndPort ();
		}

		/// <summary>
		/// Wraps CreateUri and turns any exception into false with a null URI.
		/// </summary>
		public static bool TryToCreateUri (string a_servername, out Uri a_uri) {
			try {
				a_uri = CreateUri (a_servername);
				return true;
			} catch (Exception) {
				a_uri = null;
				return false;
			}
		}

		public static Uri CreateUri (Uri a_servername) {
			return CreateUri (a_servername.ToString ());
		}

        public static bool IsLocalhost(Uri a_server) {
            try {
                if (a_server == null)
                    return false;
                // Host throws for a relative Uri; that case is logged and reported as not local.
                var host = a_server.Host;
                return	string.Compare(host, "localhost", StringComparison.OrdinalIgnoreCase) == 0 ||
                        a_server.IsLoopback;
            }
            catch (Exception x) {
                AtlasCltLog.Connection.TRACE(x, null, ATLogEventType.Auto, ATLogLevel.Debug);
                return false;
            }
        }

		/// <summary>
		/// Creates an Uri based on a servername
		/// valid formats:
		/// scheme://hostname[:port]
		/// hostname[:port]
		/// 
		/// known schemes: net.tcp, http
		/// 
		/// when missing defaults: net.tcp:, port 2230
		/// </summary>
		public static Uri CreateUri (string a_serverName) {
			try {
				var original = a_serverName;
				var host = ExtractHost (a_serverName);
				var uriBuilder = new UriBuilder (host);
				// The port is read from the original string because the extracted host no longer
				// carries it.
				uriBuilder.Port = GetPort (original);
				uriBuilder.Scheme = GetScheme (a_serverName);
				uriBuilder.Path = GetPath (a_serverName);
				return uriBuilder.Uri;
			} catch (Exception x) {
				throw new Exception (x.Message + " - Servername: >" + a_serverName + "<", x);
			}
		}

		public static string GetUriStringWithoutDefaults (Uri a_serverUri) {
			var sb = new StringBuilder ();
			if (string.Compare (a_serverUri.Scheme, Uri.UriSchemeNetTcp, StringComparison.InvariantCulture) != 0) {
				sb.AppendFormat ("{0}://", a_serverUri.Scheme);
			}
			sb.Append (a_serverUri.Host);
			if (a_serverUri.Port != 2230) {
				sb.AppendFormat (":{0}", a_serverUri.Port);
			}

			return sb.ToString ();
		}

		public static bool IsServerAutoDiscoverAddress (string a_serverAdress) {
			return string.Compare (a_serverAdress, AutoDiscover, StringComparison.InvariantCultureIgnoreCase) == 0;
		}

		public static Uri AddPathToUri (Uri a_uri, string a_path) {
			string str = a_uri.ToString ();
			if (!str.EndsWith ("/"))
				str += "/";
			str += a_path;
			return new Uri (str);
		}

		public static Uri CreateEndpointUri (string a_addressBase, Uri a_serverUri, Type a_contractType) {
			var uri = CreateUri (a_serverUri);
			var path = a_contractType.Name;
			var address = string.Format (a_addressBase, uri.Scheme, uri.Authority, path);
			AtlasCltLog.Connection.TRACE ("CreateEndpointUri for AddressBase: {0}, ServerUri: {1}, Contract: {2}, Result: {3}", new object[] { a_addressBase, a_serverUri, a_contractType, address }, ATLogEventType.Auto, ATLogLevel.Debug);
			return new Uri (address);
		}

		public static string GetCurrentServerAddress () {
            var uri = new Uri($"{Uri.UriSchemeNetTcp}://{GetCurrentServerHost()}:{GetCurrentServerPort()}");
			return uri.ToString ();
		}

		public static string GetCurrentServerHost () {
			if (!string.IsNullOrEmpty (s_configFileServerAddress))
				return s_configFileServerAddress;
			return "localhost";
		}

		public static int GetCurrentServerPort () {
			if (s_configFileServerPort > 0)
				return s_configFileServerPort;
			return 2230;
		}

		public static string GetCurrentUnifiedServerHost () {
			return IPAddress.Any.ToString ();
		}

		public static int GetCurrentUnifiedServerPort () {
			if (s_configFileUnifiedServerPort > 0)
				return s_configFileUnifiedServerPort;
			return 2231;
		}

		/// <summary>
		/// Nothing is read without a config file path. An unparsable ServerUri is only logged,
		/// which leaves host and port at their defaults instead of falling back to
		/// ServerHost/ServerPort. UnifiedServerPort is read in every case.
		/// </summary>
		private static void ReadServerAddressAndPort () {
			const string prefix = "//configuration/Connection/";
			var configFile = GetServerConfigFile ();
			if (!string.IsNullOrEmpty (configFile)) {
				var reader = new ATConfigurationFileReader (configFile);


				// Read "//configuration/Connection/@ServerUri".
				// Fall back to ServerHost and ServerPort if ServerUri is not set.
				var uriStr = reader.ReadDataString (prefix + "@ServerUri", "");
				if(!string.IsNullOrWhiteSpace(uriStr)) {
					Uri uri;
					var isValid = Uri.TryCreate(uriStr, UriKind.Absolute, out uri);
					if(isValid) {
						s_configFileServerAddress = uri.Host;
						// A URI without an explicit port gives its scheme's default, or -1 for an
						// unknown scheme, and GetCurrentServerPort treats -1 as unset.
						s_configFileServerPort = uri.Port;
					} else {
						AtlasCltLog.Connection.TRACE("Invalid Uri: " + uriStr, null, ATLogEventType.Auto, ATLogLevel.Debug);
					}

				}
				else {
					s_configFileServerAddress = reader.ReadDataString (prefix + "@ServerHost", "");
					s_configFileServerPort = reader.ReadDataInt (prefix + "@ServerPort", 0);
				}

				s_configFileUnifiedServerPort = reader.ReadDataInt (prefix + "@UnifiedServerPort", 0);
			}
		}

		/// <summary>
		/// Resolves the loader type by assembly-qualified name and reads its public static
		/// ConfigFilePath. If the type cannot be resolved or anything throws, null is returned and
		/// no configuration is read.
		/// </summary>
		private static string GetServerConfigFile () {
			try {
				var t = Type.GetType ("CALBEREL.Atlas.Loader.ATLoaderServices, atlassrvexport");
				if (t != null) {
					var path = t.InvokeMember ("ConfigFilePath", BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public, null, null, new object[0]) as string;
					return path;
				}
				return null;
			} catch {
				return null;
			}
		}

		private static string ExtractHost (string a_serverName) {
			try {
                IPAddress address;
                if (IPAddress.TryParse(a_serverName, out address))
                {

                    // A bare IPv6 literal such as fe80::1 is bracketed to [fe80::1] so that
                    // UriBuilder reads the colons as part of the host, not as a port separator.
                    if (address.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        if (!a_serverName.StartsWith("["))
                            a_serverName = "[" + a_serverName;
                        if (!a_serverName.EndsWith("]"))
                            a_serverName = a_serverName + "]";
                    }
                }

				var uriBuilder = new UriBuilder (a_serverName);
				return uriBuilder.Host;
			} catch (Exception) {
			}

			// Fallback when UriBuilder rejects the name: strip the scheme and cut at the first
			// slash. Any ":port" part stays in the result.
			var st = RemoveScheme (a_serverName);
			var slashIndex = st.IndexOf ('/');
			if (slashIndex >= 0)
				st = st.Substring (0, slashIndex);
			return st;
		}

		private static string RemoveScheme (string a_serverName) {
			var index = a_serverName.IndexOf (schemaEnds, StringComparison.Ordinal);
			// Requiring index >= 1 means a "://" at position 0 is not treated as the end of a
			// scheme.
			var found = index >= 1;
			if (!found)
				return a_serverName;
			return a_serverName.Substring (index + schemaEnds.Length);
		}

		private static string GetScheme (string a_serverName) {
			var index = a_serverName.IndexOf (schemaEnds, StringComparison.Ordinal);
			var found = index >= 1;
			if (!found)
				return Uri.UriSchemeNetTcp;                                                                                          // default scheme
			return a_serverName.Substring (0, index);
		}

		private static int GetPort (string a_serverName) {
			string portString = null;
			var name = RemoveScheme (a_serverName);
			var index = name.IndexOf ("/", StringComparison.Ordinal);
			var foundPath = index >= 0;
			if (foundPath)
				name = name.Substring (0, index);

			// parse IPv6
			bool isIPv6 = MoreThanOneDoublePoint (name);
			// A name with more than one colon is taken as IPv6, where a port is recognized only
			// after a closing bracket. So "[::1]:5000" gives 5000 and "::1" gives 2230.
			if (isIPv6) {
				if (!name.Contains ("]:")) {
					return 2230;
				}
				var indexIPv6 = name.LastIndexOf (":", StringComparison.Ordinal);
				portString = name.Substring (indexIPv6 + 1);
			} else {
				if (!name.Contains (":")) {
					return 2230;
				}
				var indexIPv4 = name.LastIndexOf (":", StringComparison.Ordinal);
				// This substring keeps the leading colon, which Trim(':') removes below. A name
				// like "srv:abc" fails to parse and falls back to 2230.
				portString = name.Substring (indexIPv4);
			}

			int port;
			if (int.TryParse (portString.Trim (':'), out port))
				return port;
			return 2230;                                                                                                // default port
		}

		private static string GetPath (string a_servername) {
			var s = a_servername.Replace (schemaEnds, "");
			var index = s.IndexOf ('/');
			if (index >= 0)
				return s.Substring (index + 1);
			return string.Empty;
		}

		private static bool MoreThanOneDoublePoint (string a_serverName) {
			var index = a_serverName.IndexOf (":", StringComparison.Ordinal);
			if (index >= 0) {
				var indexDouble = a_serverName.IndexOf (":", index+1, StringComparison.Ordinal);
				if (indexDouble >= 0)
					return true;
			}
			return false;
		}
	}
}
