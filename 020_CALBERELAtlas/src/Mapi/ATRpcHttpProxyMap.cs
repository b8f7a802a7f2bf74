using System;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// RPC over HTTP proxy map of an Exchange mailbox server, as autodiscover reports it. Its profile string
    /// reads "&lt;server&gt;=http[s]://&lt;proxy server&gt;,&lt;proxy authentication&gt;,&lt;rpc authentication&gt;".
    /// </summary>
    public class ATRpcHttpProxyMap
    {
        /// <summary>Exchange server name (EXCH protocol) the proxy maps.</summary>
        public string UnresolvedServer { get; set; }

        /// <summary>RPC proxy server (EXHTTP/EXPR protocol).</summary>
        public string RpcProxyServer { get; set; }

        /// <summary>Authentication at the HTTP proxy (e.g. Ntlm, Basic).</summary>
        public string RpcHttpAuthenticationMethod { get; set; }

        /// <summary>Authentication of the RPC connection to the Exchange server.</summary>
        public string RpcAuthenticationMethod { get; set; }

        public bool UseSSL { get; set; }

        public ATRpcHttpProxyMap Clone()
        {
            return (ATRpcHttpProxyMap)MemberwiseClone();
        }

        /// <summary>
        /// Server, proxy server and both authentication methods must be set.
        /// </summary>
        public bool IsValid()
        {
            return !String.IsNullOrEmpty(UnresolvedServer) && !String.IsNullOrEmpty(RpcProxyServer)
                && !String.IsNullOrEmpty(RpcHttpAuthenticationMethod) && !String.IsNullOrEmpty(RpcAuthenticationMethod);
        }

        /// <summary>
        /// The profile string, or null when the map is not valid.
        /// </summary>
        public string ToProfileString()
        {
            if (!IsValid())
            {
                return null;
            }
            return String.Format("{0}={1}://{2},{3},{4}", UnresolvedServer, UseSSL ? "https" : "http", RpcProxyServer, RpcHttpAuthenticationMethod, RpcAuthenticationMethod);
        }

        public override string ToString()
        {
            return ToProfileString() ?? String.Empty;
        }
    }

    /// <summary>
    /// Settings of the proxy map registry handling, stored as one registry value ("WriteAtlasRegistry=0|1").
    /// </summary>
    public class ATRpcHttpProxyMapConfig
    {
        /// <summary>
        /// Whether the proxy map from autodiscover is written to the registry (true) or only the stored one is read.
        /// </summary>
        public bool WriteAtlasRegistry { get; set; } = true;

        /// <summary>
        /// Reads the configuration value; null when it holds no setting.
        /// </summary>
        public static ATRpcHttpProxyMapConfig LoadConfig(string a_value)
        {
            if (String.IsNullOrWhiteSpace(a_value))
            {
                return null;
            }

            ATRpcHttpProxyMapConfig config = null;
            foreach (var setting in a_value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = setting.Split('=');
                if (parts.Length == 2 && String.Compare(parts[0].Trim(), nameof(WriteAtlasRegistry), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    config = new ATRpcHttpProxyMapConfig { WriteAtlasRegistry = parts[1].Trim() != "0" };
                }
            }
            return config;
        }
    }

    /// <summary>
    /// Registry location and messages of the proxy map registry handling.
    /// </summary>
    public class ATRpcHttpProxyMapDefines
    {
        public const string RegKey = "HKEY_CURRENT_USER\\Software\\CALBEREL\\ClientConnectionConfig";
        public const string RegValueName = "RpcHttpProxyMap_Atlas";
        public const string RegConfigValueName = "RpcHttpProxyMap_Config";

        public const string ProcessUserUndetermined = "ATRpcHttpProxyMapRegistry process user could not be determined";
        public const string ProcessUserSystem = "ATRpcHttpProxyMapRegistry process user is a system account";
        public const string ProcessUserNoMailbox = "ATRpcHttpProxyMapRegistry process user has no mailbox";
        public const string ProcessUserNoAutodiscover = "ATRpcHttpProxyMapRegistry autodiscover for the process user failed";
        public const string ProcessUserInvalidAutodiscover = "ATRpcHttpProxyMapRegistry autodiscover settings of the process user are invalid";
        public const string ProcessUserInvalidProxyMap = "ATRpcHttpProxyMapRegistry autodiscover settings hold no valid proxy map";
    }
}
