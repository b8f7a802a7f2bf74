/*
 * Gathers the fixed names and numbers shared by the connection code in this namespace: server
 * certificate and identity strings, default TCP ports and scheme, XPath expressions for reading
 * connection settings from XML configuration, fallback values for those settings, registry key and
 * value names, and format templates for endpoint addresses. Everything is a constant except the
 * registry view and the list of connection value names, which are static fields and so can be
 * reassigned at runtime by any caller. No member holds logic; callers combine these strings
 * themselves, for example through string.Format.
 */
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace CALBEREL.Atlas.Connection
{
    public static class ATClientConnectionDefines
    {
        //
        // Default server certificate subject name.
        // 
        public const string ServerCertificateName = "CALBEREL UCServer";

        /// <summary>
        /// Composite format string with one placeholder; the argument fills the part before the
        /// fixed "/atlasservice" suffix.
        /// </summary>
        public const string SpnIdentityTemplate = "{0}/atlasservice";

        /// <summary>
        /// Client and unified connections use neighbouring ports by default, 2230 and 2231.
        /// </summary>
        public const int DefaulClientConnectiontPort = 2230;
        public const int DefaultUnifiedConnectiontPort = 2231;
        /// <summary>
        /// URI scheme that fits the first placeholder of the EndpointAddress templates below.
        /// </summary>
        public const string DefaulClientConnectionSchemeTcp = "net.tcp";

        //
        // Note that the UC single sign on runs as 32 bit app. The registry is redirected,
        // that means the HKEY_LOCAL_MACHINE/Software key is not the real key, but /Software/Wow6432Node is.
        //

        public const string UcSingleSignOnProcessName = "UcSingleSignOn";

        /// <summary>
        /// Being a static field rather than a const, this view can be switched at runtime, and any
        /// later code that reads it sees the new value.
        /// </summary>
        public static RegistryView RegistryView = RegistryView.Registry32;


        public static class ConfigurationPath
        {
            /// <summary>
            /// Each expression selects an attribute of a Connection element under a configuration
            /// element, and the leading "//" finds it at any depth; for example ServerPort reads
            /// the value of ServerPort in &lt;configuration&gt;&lt;Connection
            /// ServerPort="2230"/&gt;&lt;/configuration&gt;.
            /// </summary>
            public const string ServerKeepAliveTimeInSec = @"//configuration/Connection/@ServerKeepAliveTimeInSec";
            public const string ServerKeepAliveTimeInSecDisconnect = @"//configuration/Connection/@ServerKeepAliveTimeInSecDisconnect";
            public const string EnableCounter = @"//configuration/Connection/@EnableCounter";
            public const string ClientKeepAliveTimeMinInSec = @"//configuration/Connection/@ClientKeepAliveTimeMinInSec";
            public const string ClientKeepAliveTimeMaxInSec = @"//configuration/Connection/@ClientKeepAliveTimeMaxInSec";
            public const string DataTransferMaxParallelTransfers = @"//configuration/Connection/@DataTransferMaxParallelTransfers";
            public const string DataTransferIdleSessionTimeoutInSec = @"//configuration/Connection/@DataTransferIdleSessionTimeoutInSec";
            // see DefaultConnectionConfig class for default values of the next 2 values
            public const string ServerUri = @"//configuration/Connection/@ServerUri";
            public const string ServerHost = @"//configuration/Connection/@ServerHost";
            public const string ServerPort = @"//configuration/Connection/@ServerPort";
            public const string UnifiedServerPort = @"//configuration/Connection/@UnifiedServerPort";
            public const string AllowLocalConnectionsOnStart = @"//configuration/Connection/@AllowLocalConnectionsOnStart";
            public const string AllowRemoteConnectionsOnStart = @"//configuration/Connection/@AllowRemoteConnectionsOnStart";

            public const string ConnectionRateRegulationEnable = @"//configuration/Connection/ConnectionRateRegulation/@Enable";
            public const string ConnectionRateRegulationCPULockout = @"//configuration/Connection/ConnectionRateRegulation/@CPULockout";
            public const string ConnectionRateRegulationCallRateLockout = @"//configuration/Connection/ConnectionRateRegulation/@CallRateLockout";
            /// <summary>
            /// These three read attributes of the ConnectionRateRegulation element itself, while
            /// the Setpoint and Exponent paths below read its CPU and DBCall child elements.
            /// </summary>
            public const string ConnectionRateRegulationCPUP = @"//configuration/Connection/ConnectionRateRegulation/@P";
            public const string ConnectionRateRegulationCPUI = @"//configuration/Connection/ConnectionRateRegulation/@I";
            public const string ConnectionRateRegulationCPUD = @"//configuration/Connection/ConnectionRateRegulation/@D";
            public const string ConnectionRateRegulationCPUSetpoint = @"//configuration/Connection/ConnectionRateRegulation/CPU/@Setpoint";
            public const string ConnectionRateRegulationCPUExponent = @"//configuration/Connection/ConnectionRateRegulation/CPU/@Exponent";
            public const string ConnectionRateRegulationDBCallSetpoint = @"//configuration/Connection/ConnectionRateRegulation/DBCall/@Setpoint";
            public const string ConnectionRateRegulationDBCallExponent = @"//configuration/Connection/ConnectionRateRegulation/DBCall/@Exponent";
        }

        /// <summary>
        /// Fallback values, matched by name to the ConfigurationPath entries.
        /// </summary>
        public static class DefaultConnectionConfig
        {
            /// <summary>
            /// The client range of 20 to 40 seconds stays below the server keep-alive time of 60
            /// seconds, and the disconnect value of 75 is 15 seconds beyond that.
            /// </summary>
            public const int ClientKeepAliveTimeMinInSec = 20;
            public const int ClientKeepAliveTimeMaxInSec = 40;
            public const int ServerKeepAliveTimeInSec = 60;
            public const int ServerKeepAliveTimeInSecDisconnect = 75;
            public const bool EnableCounter = true;
            public const int DataTransferMaxParallelTransfers = 2;
            public const int DataTransferIdleSessionTimeoutInSec = 60;
            public const string ServerUri = "";
            public const string ServerHost = "";
            public const int ServerPort = 0;
            public const int UnifiedServerPort = 0;
        }

        public static class UCSingleSignOnMethodIds
        {
            public const string UcSingleSignOnExitByUser = "UcSingleSignOnExitByUser";
        }

        public static class RegistryUcSsoConfig
        {
            /// <summary>
            /// Changing one of these strings changes which registry value is read or written, so
            /// data already stored under the old name is no longer found; field names may differ
            /// from the stored names, as with ValueLastUcUsername holding "UcUsername".
            /// </summary>
            public const string ValueSaveTimestamp = "SaveTimestamp";
            public const string ValueLastUcUsername = "UcUsername";
            public const string ValueServerUri = "ServerUri";
            public const string ValueShouldSavePassword = "ShouldSavePassword";
            public const string ValueLastWindowsUsername = "WindowsUsername";
            public const string ValueLastWindowsDomain = "WindowsDomain";
            public const string ValueLastLoginType = "LastLoginType";
            public const string ValueConnectionAllowedByUser = "IsConnectionAllowedByUser";
            public const string ValueLanguage = "Language";
            public const string ValueWasConnectedBeforeOnThisMachine = "WasConnectedBeforeOnThisMachine";
            public const string ValueAutoServerDiscovery = "AutoServerDiscovery";
            public const string ValueAutoAuthentication = "AutoAuthentication";
            public const string ValueAvoidAutoShutDown = "AvoidAutoShutDown";

            /// <summary>
            /// Holds ten of the thirteen value names above; SaveTimestamp, Language and
            /// AvoidAutoShutDown are not in it, so a loop over this list does not reach those
            /// three.
            /// </summary>
            public static string[] AllConnectionValues = {
                ValueLastUcUsername,
                ValueServerUri,
                ValueShouldSavePassword,
                ValueLastWindowsUsername,
                ValueLastWindowsDomain,
                ValueLastLoginType,
                ValueConnectionAllowedByUser,
                ValueWasConnectedBeforeOnThisMachine,
                ValueAutoServerDiscovery,
                ValueAutoAuthentication,
            };
        }

        public static class RegistryUcSsoPath
        {
            public const string Filename = "UcSingleSignOn.exe";
            /// <summary>
            /// Key paths here and below carry no hive prefix, so the caller chooses the hive and
            /// the registry view. This one ends with a backslash while the Discovery key does not.
            /// </summary>
            public const string RegistryKey = @"Software\CALBEREL\UCSingleSignOn\";
            public const string RegistryValue = "InstallPath";
        }

        public static class RegistryUcSsoServiceDiscovery
        {
            /// <summary>
            /// ServerList is stored under the Discovery subkey of the key named in
            /// RegistryUcSsoPath.
            /// </summary>
            public const string BaseKey = @"Software\CALBEREL\UCSingleSignOn\Discovery";
            public const string ValueServerList = "ServerList";
        }

        public static class RegistryClientConnectionConfig
        {
            public const string BaseKey = @"Software\CALBEREL\ClientConnectionConfig\";
            /// <summary>
            /// These value names differ from the attribute names in ConfigurationPath, such as
            /// KeepAliveTimerIntervalMinInSec against ClientKeepAliveTimeMinInSec.
            /// </summary>
            public const string ValueKeepAliveTimerIntervalMinInSec = "KeepAliveTimerIntervalMinInSec";
            public const string ValueKeepAliveTimerIntervalMaxInSec = "KeepAliveTimerIntervalMaxInSec";
            public const string DataTransferMaxParallelTransfers = "DataTransferMaxParallelTransfers";
            public const string DataTransferIdleSessionTimeoutInSec = "DataTransferIdleSessionTimeoutInSec";
        }

        public static class EndpointAddress
        {
            public const string ClientWindowsAuthAddressBase = "{0}://{1}/AuthWindows/{2}";
            public const string ClientUsernameAuthAddressBase = "{0}://{1}/AuthUsername/{2}";

            /// <summary>
            /// The streaming templates take only the scheme and the authority, with no third
            /// argument.
            /// </summary>
            public const string StreamingWindowsAuthAddressBase = "{0}://{1}/StreamingWindows";
            public const string StreamingUsernameAuthAddressBase = "{0}://{1}/StreamingUsername";
        }

        public static class EndpointNames
        {
            public const string ClientWindowsAuthEndpoint = "UCClientWindows";
            public const string ClientUsernameAuthEndpoint = "UCClientUsername";
            public const string ConnectionInformation = "ConnectionInformation";

            public const string StreamingWindows = "StreamingWindows";
            public const string StreamingUsername = "StreamingUsername";
            /// <summary>
            /// Both streaming endpoint names start with this prefix and neither client endpoint
            /// name does, so a StartsWith test on it separates the two groups.
            /// </summary>
            public const string StreamingPrefix = "Streaming";
        }

        //
        // SOAP FuaultException codes
        // 
        public static class FaulCodes
        {
            /// <summary>
            /// The value equals the member name, so comparing it with a received fault code depends
            /// on this exact text.
            /// </summary>
            public const string ServerIsStarting = "ServerIsStarting";
        }

        public static class ServerCertificate
        {
            /// <summary>
            /// LocalMachine selects the machine-wide certificate store rather than the store of the
            /// current user.
            /// </summary>
            public const StoreLocation StoreLocationOnServer = StoreLocation.LocalMachine;
            public const string IssuerDN = "C=DE, O=UC Server self-signed certificate";
            /// <summary>
            /// Equals ServerCertificateName at the top of the class, and ServerSubjectDN is the
            /// same name with a "CN=" prefix, so a rename has to touch all three to keep them
            /// equal.
            /// </summary>
            public const string ServerSubject = "CALBEREL UCServer";
            public const string ServerSubjectDN = "CN=CALBEREL UCServer";
        }
    }
}
