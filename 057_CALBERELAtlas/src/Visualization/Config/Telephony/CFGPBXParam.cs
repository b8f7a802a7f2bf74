/*
 * Holds the editable settings of one telephony switch connection and carries them through
 * data-contract serialization. The constructor fills each connection group with defaults, keeps
 * the lookup lists passed in by the caller, and resolves which satellite is selected; after that,
 * callers read and write the properties. Each host and port pair is also shown as a single binding
 * text. GetBindingFromHostPort builds that text and GetHostPortFromFromBinding splits it again, so
 * both views share the same backing values. List-valued settings are stored in DataTables whose
 * private setters build the column layout when given null, and typed list properties convert rows
 * to entries and back. AddChangeListener picks the property names to watch for a given
 * configuration kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Net;
using System.Resources;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Telephony.Config;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Marked as a data contract, so members marked DataMember are written and read, private
    /// backing fields included. A DataContractSerializer does not run instance constructors. Values
    /// restored that way therefore skip the constructor defaults, and values restored straight into
    /// fields also skip the null-to-empty and trimming rules of the setters.
    /// </summary>
    [DataContract]
    public class CFGPBXParam : CFGBaseDirectoryObjectWithDCObjectInfo, IATVisualParamObjectExtendedSettings
    {	    
        // Parameter-ID constants
        public const string ParamAlcatelBindingHost = "AlcatelBindingHost";
        /// <summary>
        /// The text of these constants equals the name of a property of this class: ParamPBXType
        /// holds "PbxType" and ParamFreeSwitchSatelliteGuid holds "SatelliteGuid". That lets them
        /// serve as the names in AddChangeListener's watch lists and as names for the DataTables
        /// built below.
        /// </summary>
        public const string ParamAlcatelBindingTerminalHost = "AlcatelBindingTerminalHost";
	    public const string ParamAlcatelTerminalPwd = "AlcatelTerminalPwd";
        public const string ParamAlcatelTerminalUser = "AlcatelTerminalUser";
        public const string ParamGaldeviaBindingHost = "GaldeviaBindingHost";
        public const string ParamGaldeviaPwd = "GaldeviaPwd";
        public const string ParamGaldeviaSwitchName = "GaldeviaSwitchName";
        public const string ParamGaldeviaUser = "GaldeviaUser";
	    public const string ParamCiscoAXLHost = "CiscoAXLHost";
	    public const string ParamCiscoAXLPwd = "CiscoAXLPwd";
	    public const string ParamCiscoAXLSSL = "CiscoAXLSSL";
	    public const string ParamCiscoAXLUser = "CiscoAXLUser";
	    public const string ParamCiscoBindingSIPLocal = "CiscoBindingSIPLocal";
	    public const string ParamCiscoBindingSIPProxy = "CiscoBindingSIPProxy";
        public const string ParamCiscoSIPLocalCustom = "CiscoSIPLocalCustom";
	    public const string ParamCiscoSIPProxyCustom = "CiscoSIPProxyCustom";

	    public const string ParamFreeSwitchGatewayB2BuaEnabled = "FreeSwitchGatewayB2BuaEnabled";
	    public const string ParamFreeSwitchGatewayB2BuaLocalBinding = "FreeSwitchGatewayB2BuaLocalBinding";
	    public const string ParamFreeSwitchGatewayB2BuaRemoteBinding = "FreeSwitchGatewayB2BuaRemoteBinding";
	    public const string ParamFreeSwitchGatewayB2BuaStunServerEnabled = "FreeSwitchGatewayB2BuaStunServerEnabled";
	    public const string ParamFreeSwitchGatewayB2BuaSipProtocol = "FreeSwitchGatewayB2BuaSipProtocol";
	    public const string ParamFreeSwitchGatewayBypassMedia = "FreeSwitchGatewayBypassMedia";
	    public const string ParamFreeSwitchGatewayCallCenterDialInEntries = "FreeSwitchGatewayCallCenterDialInEntries";
	    public const string ParamFreeSwitchGatewayCallerIdType = "FreeSwitchGatewayCallerIdType";
	    public const string ParamFreeSwitchGatewayConferenceDialInEntries = "FreeSwitchGatewayConferenceDialInEntries";
	    public const string ParamFreeSwitchGatewayConferenceUseInBandDtmf = "FreeSwitchGatewayConferenceUseInBandDtmf";
	    public const string ParamFreeSwitchGatewayDialInPrefix = "FreeSwitchGatewayDialInPrefix";
	    public const string ParamFreeSwitchGatewayDiversionPattern = "FreeSwitchGatewayDiversionPattern";
	    public const string ParamFreeSwitchGatewayGatewayBinding = "FreeSwitchGatewayGatewayBinding";
	    public const string ParamFreeSwitchGatewayGlobalFmcExt = "FreeSwitchGatewayGlobalFmcExt";
	    public const string ParamFreeSwitchGatewayIsConferencePermitted = "FreeSwitchGatewayIsConferencePermitted";
	    public const string ParamFreeSwitchGatewayLocalBinding = "FreeSwitchGatewayLocalBinding";
	    public const string ParamFreeSwitchGatewaySipProtocol = "FreeSwitchGatewaySipProtocol";
	    public const string ParamFreeSwitchGatewayType = "FreeSwitchGatewayType";
	    public const string ParamFreeSwitchGatewayUseRedirectingId = "FreeSwitchGatewayUseRedirectingId";
	    public const string ParamFreeSwitchGatewayTraceWinDumpInterface = "FreeSwitchGatewayTraceWinDumpInterface";
	    public const string ParamFreeSwitchGatewayDumpLoopbackInterface = "FreeSwitchGatewayDumpLoopbackInterface";
        public const string ParamFreeSwitchGatewayEnableJitterBuffer = "FreeSwitchGatewayEnableJitterBuffer";
        public const string ParamFreeSwitchGatewayEnableConferenceJitterBuffer = "FreeSwitchGatewayEnableConferenceJitterBuffer";
        public const string ParamFreeSwitchGatewayJitterBufferInitialSize = "FreeSwitchGatewayJitterBufferInitialSize";
        public const string ParamFreeSwitchGatewayJitterBufferMaxSize = "FreeSwitchGatewayJitterBufferMaxSize";
        public const string ParamFreeSwitchGatewayJitterBufferMinSizeLimit = "FreeSwitchGatewayJitterBufferMinSizeLimit";
        public const string ParamFreeSwitchGatewayJitterBufferMaxSizeLimit = "FreeSwitchGatewayJitterBufferMaxSizeLimit";

        public const string ParamFreeSwitchHostLocalOrLinux = "FreeSwitchHostLocalOrLinux";
	    public const string ParamFreeSwitchSatelliteGuid = "SatelliteGuid";
	    public const string ParamFreeSwitchRtpStartPort = "FreeSwitchRtpStartPort";
	    public const string ParamFreeSwitchRtpEndPort = "FreeSwitchRtpEndPort";
	    public const string ParamScreensharingRtpStartPort = "ScreensharingRtpStartPort";
	    public const string ParamScreensharingRtpEndPort = "ScreensharingRtpEndPort";
	    public const string ParamFreeSwitchEnableHolePunching = "FreeSwitchEnableHolePunching";
	    public const string ParamFreeSwitchLocalAcls = "FreeSwitchLocalAcls";
	    public const string ParamFreeSwitchWanAcls = "FreeSwitchWanAcls";
	    public const string ParamFreeSwitchNetworkTraceAdapters = "FreeSwitchNetworkTraceAdapters";

        public const string ParamConnectionType = "ConnectionType";
	    public const string ParamTCPUserPwdBindingHost = "TCPUserPwdBindingHost";
	    public const string ParamTCPUserPwdPwd = "TCPUserPwdPwd";
	    public const string ParamTCPUserPwdUser = "TCPUserPwdUser";
	    public const string ParamBinding = "Binding";
	    public const string ParamDescription = "Description";
	    public const string ParamDialParam = "DialParam";
	    public const string ParamHostSIPURI = "HostSIPURI";
        public const string ParamInactive = "Inactive";
	    public const string ParamName = "Name";
	    public const string ParamPBXType = "PbxType";
        public const string ParamMXPBindingProxy = "MXPBindingProxy";
        public const string ParamMXPBindingPBXToProxy = "MXPBindingPBXToProxy";
        public const string ParamMXPCertClientDownload = "MXPCertClientDownload";
        public const string ParamMXPCertClientDownloadType = "MXPCertClientDownloadType";
        public const string ParamMXPCertCryptoVersion = "MXPCertCryptoVersion";
        public const string ParamMXPCertExpirationDays = "MXPCertExpirationDays";
        public const string ParamMXPCertProviderInfo = "MXPCertProviderInfo";
        public const string ParamMXPCertUMTSBinding = "MXPCertUMTSBinding";
        public const string ParamMXPCertWLANBinding = "MXPCertWLANBinding";
        public const string ParamMXPConnectionOverProxy = "MXPConnectionOverProxy";
        public const string ParamMXPConnectionOverServer = "MXPConnectionOverServer";
        public const string ParamMXPMinCryptoVersion = "MXPMinCryptoVersion";
        public const string ParamMXPUCWebSmartphoneURL = "MXPUCWebSmartphoneURL";

        public const string ParamTelesC5SIPAuthenticatePwd = "TelesC5SIPAuthenticatePwd";
        public const string ParamTelesC5SIPAuthenticateUser = "TelesC5SIPAuthenticateUser";
        public const string ParamTelesC5BindingSIPLocal = "TelesC5BindingSIPLocal";
        public const string ParamTelesC5BindingSIPProxy = "TelesC5BindingSIPProxy";
        public const string ParamTelesC5SIPLocalCustom = "TelesC5SIPLocalCustom";
        public const string ParamTelesC5SIPProxyCustom = "TelesC5SIPProxyCustom";
        public const string ParamTelesC5SIPProxySecure = "TelesC5SIPProxySecure";

        /// <summary>
        /// ParamConnectivityCheck has a different identifier from its text, which is the name of
        /// the IsConnectionTestSupported property. Neither this constant nor the next one appears
        /// in any watch list built by AddChangeListener.
        /// </summary>
        public const string ParamConnectivityCheck = "IsConnectionTestSupported";
        public const string ParamIsConnectionTest = "IsConnectionTest";

        /// <summary>
        /// These are the two values the constructor gives FreeSwitchHostLocalOrLinux: local when
        /// the satellite GUID is empty, satellite otherwise.
        /// </summary>
        public const string FreeSwitchHostLocal = "local";
	    public const string FreeSwitchHostSatellite = "satellite";
        /// <summary>
        /// This name, like the two connection-test names above, is not in any AddChangeListener
        /// list.
        /// </summary>
        public const string ParamWebProxyOverrideEnabled = "WebProxyOverrideEnabled";

        /// <summary>
        /// Matches a binding made only of one to five digits with no host, such as 5062.
        /// GetHostPortFromFromBinding reads such text as a port alone. RegexOptions.Compiled is set
        /// once in the static constructor, so every instance shares the same compiled pattern.
        /// </summary>
        private static readonly Regex regexIPPort;
        /// <summary>
        /// A fixed key that the constructor adds to the satellite list, together with the
        /// missing-satellite text, when the stored satellite GUID is set but no longer offered.
        /// </summary>
        public static readonly ATGuid UnknownSatelliteGuid = new ATGuid("{11111111-2222-3333-4444-555555555555}");
        // Constructor
        static CFGPBXParam()
	    {
		    // set more regular expressions for the static part
		    regexIPPort = new Regex(@"^\d{1,5}$", RegexOptions.Compiled);
        }
        /// <summary>
        /// Builds the object from a stored record plus the lookup lists used for choices. Many
        /// string and DataTable properties are assigned null on purpose: their setters turn null
        /// into an empty string, or into a new table with the right columns. The order matters for
        /// the tables. Each table property must receive null before its list property is set,
        /// because the list setters clear and refill the existing table.
        /// </summary>
        public CFGPBXParam(ATGuid a_guid, string a_name, DateTime a_modifyTimeStamp, string a_description, ATTPBXConfig a_pbxConfig, int a_pbxType, string a_hostIPAddress, int a_port, ATGuid a_dialParam, int a_logMode, string a_logPath, bool a_inactive, List<Tuple<string, bool>> a_pbxTypeInfoTAPI, List<DictionaryEntry> a_pbxTypList, Hashtable a_pbxTypeMappingList, ListDictionary a_dialParamList, DataSet a_parameters, DataSet a_lineParameters, Dictionary<int, string> a_callerIdTypeList, Dictionary<ATTSipGwType, string> a_sipGatewayTypeList, Dictionary<int, string> a_sipProtocolList, ATGuid a_defaultDialParamGuid, string a_firstLocalIP_v4, Dictionary<string, string> a_availableCallCenterQueues, Dictionary<string, string> a_availableLanguages, string a_ucWebSmartphoneSSLPort, string a_ucWebSmartphoneURLExample, bool a_isConnectionTestSupported,
            Dictionary<int, string> a_atWinDumpAdaptersForSIPLogging, Dictionary<int, string> a_atWinDumpAdaptersForLoopBackLogging, int a_defaultTraceWinDumpInterface, int a_defaultDumpLoopbackInterface,
            Dictionary<ATGuid, string> a_satelliteInfos, ATGuid a_satelliteGuid, int a_freeswitchRtpStartPort, int a_freeswitchRtpEndPort, int a_screensharingRtpStartPort, int a_screensharingRtpEndPort, bool a_enableHolePunching, List<ATTConfigPBX.FreeSwitch.XccAclEntry> a_LocalAclList, List<ATTConfigPBX.FreeSwitch.XccAclEntry> a_WanAclList, List<ushort> a_XccNetworkTraceAdapters)
        {
		    // The one host and port passed in seed the first group and several others below. The
		    // terminal pair in this group starts blank instead.
		    this.AlcatelHost = a_hostIPAddress;
		    this.AlcatelPort = a_port;
		    this.AlcatelTerminalHost = string.Empty;
		    this.AlcatelTerminalPort = 0;
		    // Null goes through the property setter and is stored as an empty string. The same
		    // happens for the other null string and null binding assignments in this constructor,
		    // so the getters return empty text rather than null afterwards.
		    this.AlcatelTerminalPwd = null;
		    this.AlcatelTerminalUser = null;
		    this.GaldeviaHost = a_hostIPAddress;
		    this.GaldeviaPort = a_port;
		    this.GaldeviaPwd = null;
		    this.GaldeviaSwitchName = null;
		    this.GaldeviaUser = null;
		    this.CiscoAXLHost = null;
		    this.CiscoAXLPwd = null;
		    this.CiscoAXLSSL = false;
		    this.CiscoAXLUser = null;
		    this.CiscoIsSIPLocalCustom = false;
		    this.CiscoIsSIPProxyCustom = false;
		    // After the replacement the default reads sip:CTIServer@*:{port};transport=udp,tcp.
		    // The {port} part stays in the text as written.
		    this.CiscoSIPLocalCustom = "sip:CTIServer@<binding>;transport=udp,tcp".Replace("<binding>", "*:{port}");
		    this.CiscoSIPLocalHost = IPAddress.Any.ToString();
		    this.CiscoSIPLocalPort = System.Convert.ToInt32("5062");
		    // The replacement gives sip:{extension}@:5060, with nothing before the colon where a
		    // host name would go.
		    this.CiscoSIPProxyCustom = "sip:{extension}@<binding>".Replace("<binding>", @":" + "5060");
        	this.CiscoSIPProxyHost = null;
		    this.CiscoSIPProxyPort = System.Convert.ToInt32("5060");
		    this.m_pbxTypeInfoTAPI = a_pbxTypeInfoTAPI;
		    this.m_pbxTypeList = a_pbxTypList;
		    this.m_pbxTypeMappingList = a_pbxTypeMappingList;
            // A type of 0 takes the key of the first entry in the type list. With an empty list,
            // PbxType keeps its default of 0. The key is unboxed with an int cast, so that entry's
            // key has to be a boxed int.
            if (a_pbxType == 0)
            {
                if (this.m_pbxTypeList.Count > 0)
                {
                    this.PbxType = (int)this.m_pbxTypeList[0].Key;
                }
            }
            else
            {
                this.PbxType = a_pbxType;
            }

		    // These values are stored only in private fields and are exposed read-only through
		    // Guid, ModifyTimeStamp, DefaultDialParamGuid, LogMode, LogPath and GetDialParamList.
		    this.m_guid = a_guid;
		    this.m_modifyTimeStamp = a_modifyTimeStamp;
		    this.m_defaultDialParamGuid = a_defaultDialParamGuid;
		    this.m_dialParamList = a_dialParamList;
		    this.m_logMode = a_logMode;
		    this.m_logPath = a_logPath;
		    this.Inactive = a_inactive;
		    this.AvailableCallCenterQueues = a_availableCallCenterQueues;
		    this.AvailableLanguages = a_availableLanguages;
		    this.Description = a_description;
		    this.DialParam = a_dialParam;
		    this.ExtendedSettings = a_parameters;
		    this.LineParameters = a_lineParameters;
		    this.Name = a_name;
		    this.QueryLineVarConfig = false;
		    // For the TR87 kind, the host argument is a SIP URI. It goes into HostSIPURI, and the
		    // plain host and port are cleared, so Binding reads empty. For every other kind it is
		    // the reverse: host and port are kept and HostSIPURI is empty.
		    if (a_pbxConfig == ATTPBXConfig.TR87)
		    {
			    this.HostIPAddress = string.Empty;
			    this.Port = 0;
			    this.HostSIPURI = a_hostIPAddress;
		    }
		    else
		    {
			    this.HostIPAddress = a_hostIPAddress;
			    this.Port = a_port;
			    this.HostSIPURI = string.Empty;
		    }
		    // Gateway defaults. Only the gateway host and port come from the caller's pair; the
		    // other values here are fixed starting values.
		    this.FreeSwitchGatewayB2BuaEnabled = false;
		    this.FreeSwitchGatewayB2BuaLocalIp = "";
		    this.FreeSwitchGatewayB2BuaRemoteIp = "";
		    this.FreeSwitchGatewayB2BuaRemotePort = 4901;
		    this.FreeSwitchGatewayB2BuaStunServerEnabled = false;
		    this.FreeSwitchGatewayB2BuaSipProtocol = 1;
		    this.FreeSwitchGatewayBypassMedia = false;
		    this.FreeSwitchGatewayCallCenterDialInEntries = null;
		    this.FreeSwitchGatewayCallerIdType = 1;
		    // The caller's lookup lists are kept as the same objects. The dialog choices offered
		    // for caller ID, SIP protocol and gateway type come from these lists.
		    this.FreeSwitchGatewayCallerIdTypeList = a_callerIdTypeList;
		    this.FreeSwitchGatewayConferenceDialInEntries = null;
		    this.FreeSwitchGatewayConferenceUseInBandDtmf = false;
		    this.FreeSwitchGatewayDialInPrefix = string.Empty;
		    this.FreeSwitchGatewayDiversionPattern = string.Empty;
		    this.FreeSwitchGatewayGatewayHost = a_hostIPAddress;
		    this.FreeSwitchGatewayGatewayPort = a_port;
		    this.FreeSwitchGatewayLocalHost = string.Empty;
		    this.FreeSwitchGatewayLocalPort = 0;
		    this.FreeSwitchGatewayIsConferencePermitted = true;
		    this.FreeSwitchGatewayGlobalFmcExt = string.Empty;
		    this.FreeSwitchGatewaySipProtocol = 0;
		    this.FreeSwitchGatewaySipProtocolList = a_sipProtocolList;
		    this.FreeSwitchGatewayType = ATTSipGwType.CiscoCallManager;
		    this.FreeSwitchGatewayTypeList = a_sipGatewayTypeList;
		    this.FreeSwitchGatewayUseRedirectingId = true;
		    
		    // The adapter lists for the two trace selections come from the caller, and each
		    // selected interface starts at the default number the caller passes.
		    this.ATWinDumpAdaptersForSIPLogging = a_atWinDumpAdaptersForSIPLogging;
		    this.ATWinDumpAdaptersForLoopBackLogging = a_atWinDumpAdaptersForLoopBackLogging;
		    this.FreeSwitchGatewayTraceWinDumpInterface = a_defaultTraceWinDumpInterface;
		    this.FreeSwitchGatewayDumpLoopbackInterface = a_defaultDumpLoopbackInterface;

		    // Jitter buffer defaults: both buffers are off, the initial size is 60 and the maximum
		    // is 200, within limits of 60 and 1000.
		    this.FreeSwitchGatewayEnableJitterBuffer = false;
		    this.FreeSwitchGatewayEnableConferenceJitterBuffer = false;
		    this.FreeSwitchGatewayJitterBufferInitialSize = 60;
		    this.FreeSwitchGatewayJitterBufferMaxSize = 200;
		    this.FreeSwitchGatewayJitterBufferMinSizeLimit = 60;
		    this.FreeSwitchGatewayJitterBufferMaxSizeLimit = 1000;

		    // Start and end ports of both RTP ranges are copied as given. Nothing here checks that
		    // a start is below its end or that the two ranges are apart.
		    this.FreeSwitchRtpStartPort = a_freeswitchRtpStartPort;
		    this.FreeSwitchRtpEndPort = a_freeswitchRtpEndPort;
		    this.ScreensharingRtpStartPort = a_screensharingRtpStartPort;
		    this.ScreensharingRtpEndPort = a_screensharingRtpEndPort;
		    this.FreeSwitchEnableHolePunching = a_enableHolePunching;
		    // Null makes each setter build an empty table: IP and Bit columns for the two ACL
		    // tables, Key and Value for the adapters. The list setters two lines later need those
		    // tables to exist, since they clear and then fill them.
		    this.FreeSwitchLocalAcls = null;
		    this.FreeSwitchWanAcls = null;
		    this.FreeSwitchLocalAclList = a_LocalAclList;
		    this.FreeSwitchWanAclList = a_WanAclList;
		    this.FreeSwitchNetworkTraceAdapters = null;
		    this.FreeSwitchNetworkTraceAdapterList = a_XccNetworkTraceAdapters;

		    // Both certificate bindings go through the binding setter with null, which stores an
		    // empty connect host and port 0.
		    this.MXPCertUMTSBinding = null;
		    this.MXPCertWLANBinding = null;
		    // This value and the crypto version and expiration days below go through setters that
		    // raise anything below 1 to 1. The defaults 1 and 10 pass unchanged.
		    this.MXPMinCryptoVersion = 1;
		    this.MXPCertProviderInfo = null;
		    this.MXPCertClientDownload = null;
		    this.MXPCertClientDownloadType = MXPCertClientDownloadTypes.Automatic;
		    this.MXPCertExpirationDays = 10;
		    this.MXPCertCryptoVersion = 1;
		    // The SSL port and URL example are set only here, through private setters. The URL
		    // itself starts empty and stays editable.
		    this.MXPUCWebSmartphoneSSLPort = a_ucWebSmartphoneSSLPort;
		    this.MXPUCWebSmartphoneURL = string.Empty;
		    this.MXPUCWebSmartphoneURLExample = a_ucWebSmartphoneURLExample;

		    // The user/password connection starts on the shared host and port, with empty user and
		    // password.
		    this.TCPUserPwdHost = a_hostIPAddress;
		    this.TCPUserPwdPort = a_port;
		    this.TCPUserPwdPwd = null;
		    this.TCPUserPwdUser = null;

		    this.TelesC5SIPAuthenticatePwd = null;
		    this.TelesC5SIPAuthenticateUser = null;
		    this.TelesC5IsSIPLocalCustom = false;
		    this.TelesC5IsSIPProxyCustom = false;
		    // After the replacement the default reads sip:CTIServer@*:{port};transport=tcp.
		    this.TelesC5SIPLocalCustom = "sip:CTIServer@<binding>;transport=tcp".Replace("<binding>", "*:{port}");
		    this.TelesC5SIPLocalHost = IPAddress.Any.ToString();
		    this.TelesC5SIPLocalPort = System.Convert.ToInt32("5062");
		    // Only the port placeholder is replaced. The result is
		    // sip:<user>@<domain>:5075;maddr=<binding_ip>, with the other angle-bracket parts left
		    // as text.
		    this.TelesC5SIPProxyCustom = "sip:<user>@<domain>:<binding_port>;maddr=<binding_ip>".Replace("<binding_port>", "5075");
        	this.TelesC5SIPProxyHost = null;
		    this.TelesC5SIPProxyPort = System.Convert.ToInt32("5075");
		    this.TelesC5SIPProxySecure = false;
		    // The connection-test flag comes from the caller. IsConnectionTest,
		    // AuthenticationRetryCount and ForceAuthentication are not set here, so they start at
		    // false, 0 and false.
		    this.IsConnectionTestSupported = a_isConnectionTestSupported;
            this.WebProxyOverrideEnabled = false;
		    // The dictionary that receives the added entry is the caller's own object, and it is
		    // the one kept in SatelliteInfos. The caller therefore sees the extra entry too. The
		    // stored GUID is then replaced with UnknownSatelliteGuid.
		    if (IsOriginallyConfiguredSatelliteRemoved(a_satelliteGuid, a_satelliteInfos)) {
				// select dummy "Unknown" satellite, so RC can open the dialog, warning about the change
				a_satelliteInfos.Add(UnknownSatelliteGuid, ResX.Ids_PBX_FreeSwitchMissingSatellite);
			    a_satelliteGuid = UnknownSatelliteGuid;
			}
		    this.SatelliteInfos = a_satelliteInfos;
		    this.SatelliteGuid = a_satelliteGuid;
		    // This runs after the replacement above, so a satellite that has gone missing still
		    // counts as satellite and not local. Only an empty GUID gives local.
		    this.FreeSwitchHostLocalOrLinux = a_satelliteGuid.IsEmptyGuid ? FreeSwitchHostLocal : FreeSwitchHostSatellite;
		    // remember value in the beginning for controll actions, after saving (status changing) in the dlg
		    this.FreeSwitchHostLocalOrLinuxBeforeSave = this.FreeSwitchHostLocalOrLinux;
            // The default connection kind is https. ConnectionTypes maps each kind name to its
            // port as text: https to 443 and http to 80.
            this.ConnectionType = "https";
            this.ConnectionTypes = new Dictionary<string, string>
            {
                { "https", 443.ToString()},
                { "http", 80.ToString()}
            };

        }

        /// <summary>
        /// True only when a satellite GUID is set and the offered list has no entry for it. An
        /// empty GUID means no satellite was chosen, so it never counts as removed.
        /// </summary>
        private bool IsOriginallyConfiguredSatelliteRemoved(ATGuid a_satelliteGuid, Dictionary<ATGuid, string> a_satelliteInfos)
        {
            return !a_satelliteGuid.IsEmptyGuid && !a_satelliteInfos.ContainsKey(a_satelliteGuid);
        }

        /// <summary>
        /// A plain pass-through to a serialized private field. The next three properties follow the
        /// same pattern with no checks on the value.
        /// </summary>
        public bool IsConnectionTestSupported
        {
            get
            {
                return this.m_isConnectionTestSupported;
            }
            set
            {
                this.m_isConnectionTestSupported = value;
            }
        }
        public bool IsConnectionTest
        {
            get
            {
                return this.m_isConnectionTest;
            }
            set
            {
                this.m_isConnectionTest = value;
            }
        }

        public int AuthenticationRetryCount
        {
            get
            {
                return this.m_authenticationRetryCount;
            }
            set
            {
                this.m_authenticationRetryCount = value;
            }
        }

        public bool ForceAuthentication
        {
            get
            {
                return this.m_forceAuthentication;
            }
            set
            {
                this.m_forceAuthentication = value;
            }
        }

        // Parameter-list
        public string AlcatelBindingHost
        {
            get { return this.GetBindingFromHostPort(this.AlcatelHost, this.AlcatelPort); }
            set
            {
                string v_host = null;
                int v_port = 0;
    
                // Host and port are both replaced. A binding without a colon therefore resets the
                // port to 0, and a bare number such as 2555 empties the host.
                this.GetHostPortFromFromBinding(value, out v_host, out v_port);
    
                this.AlcatelHost = v_host;
                this.AlcatelPort = v_port;
            }
        }
        public string AlcatelBindingTerminalHost
		{
			// Same join and split as the binding above, applied to the terminal host and port.
			get { return this.GetBindingFromHostPort(this.AlcatelTerminalHost, this.AlcatelTerminalPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.AlcatelTerminalHost = v_host;
                this.AlcatelTerminalPort = v_port;
			}
		}
		public string AlcatelHost
		{
			// The setter stores null as an empty string and trims any other text, so once it has
			// run the getter returns no null. Most string properties below follow this pattern.
			get { return this.m_alcatelHost; }
			set
            {
                if (value == null)
                {
                    this.m_alcatelHost = string.Empty;
                    return;
                }
                this.m_alcatelHost = value.Trim();
			}
		}
		[DataMember]
		public int AlcatelPort { get; set; }
		public string AlcatelTerminalHost
		{
			get { return this.m_alcatelTerminalHost; }
			set
            {
                if (value == null)
                {
                    this.m_alcatelTerminalHost = string.Empty;
                    return;
                }
                this.m_alcatelTerminalHost = value.Trim();
			}
		}
		[DataMember]
		public int AlcatelTerminalPort { get; set; }
		public string AlcatelTerminalPwd
		{
			// Unlike the host and user setters, this one does not trim. Leading or trailing spaces
			// stay part of the password. The other password setters in this class behave the same
			// way.
			get { return this.m_alcatelTerminalPwd; }
			set
            {
                if (value == null)
                {
                    this.m_alcatelTerminalPwd = string.Empty;
                    return;
                }
                this.m_alcatelTerminalPwd = value;
			}
		}
		public string AlcatelTerminalUser
		{
			// User names are trimmed, so " admin " is stored as admin.
			get { return this.m_alcatelTerminalUser; }
			set
            {
                if (value == null)
                {
                    this.m_alcatelTerminalUser = string.Empty;
                    return;
                }
                this.m_alcatelTerminalUser = value.Trim();
			}
		}
        public string GaldeviaBindingHost
        {
            // Joins and splits this group's host and port in the same way as the other binding
            // properties.
            get { return this.GetBindingFromHostPort(this.GaldeviaHost, this.GaldeviaPort); }
            set
            {
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.GaldeviaHost = v_host;
                this.GaldeviaPort = v_port;
            }
        }
        public string GaldeviaHost
        {
            get { return this.m_galdeviaHost; }
            set
            {
                if(value == null)
                {
                    this.m_galdeviaHost = string.Empty;
                    return;
                }
                this.m_galdeviaHost = value.Trim();
            }
        }
        [DataMember]
        public int GaldeviaPort { get; set; }
        public string GaldeviaPwd
		{
			get { return this.m_galdeviaPwd; }
			set
            {
                if (value == null)
                {
                    this.m_galdeviaPwd = string.Empty;
                    return;
                }
                this.m_galdeviaPwd = value;
			}
		}
		public string GaldeviaSwitchName
		{
			// The switch name is trimmed like the host and user names, and null becomes empty.
			get { return this.m_galdeviaSwitchName; }
			set
            {
                if (value == null)
                {
                    this.m_galdeviaSwitchName = string.Empty;
                    return;
                }
                this.m_galdeviaSwitchName = value.Trim();
			}
		}
		public string GaldeviaUser
		{
			get { return this.m_galdeviaUser; }
			set
            {
                if (value == null)
                {
                    this.m_galdeviaUser = string.Empty;
                    return;
                }
                this.m_galdeviaUser = value.Trim();
			}
		}
		public string CiscoAXLHost
		{
			// A host with no port of its own. It is not part of any binding property and is
			// watched under its own name.
			get { return this.m_ciscoAXLHost; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoAXLHost = string.Empty;
                    return;
                }
                this.m_ciscoAXLHost = value.Trim();
			}
		}
		public string CiscoAXLPwd
		{
			// Stored as given, without trimming, like the other passwords.
			get { return this.m_ciscoAXLPwd; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoAXLPwd = string.Empty;
                    return;
                }
                this.m_ciscoAXLPwd = value;
			}
		}
		[DataMember]
		public bool CiscoAXLSSL { get; set; }
		public string CiscoAXLUser
		{
			get { return this.m_ciscoAXLUser; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoAXLUser = string.Empty;
                    return;
                }
                this.m_ciscoAXLUser = value.Trim();
			}
		}
		public string CiscoBindingSIPLocal
		{
			get { return this.GetBindingFromHostPort(this.CiscoSIPLocalHost, this.CiscoSIPLocalPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.CiscoSIPLocalHost = v_host;
                this.CiscoSIPLocalPort = v_port;
			}
		}
		public string CiscoBindingSIPProxy
		{
			// Proxy binding. The host starts empty, so with the default port it reads just 5060
			// until a host is set.
			get { return this.GetBindingFromHostPort(this.CiscoSIPProxyHost, this.CiscoSIPProxyPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.CiscoSIPProxyHost = v_host;
                this.CiscoSIPProxyPort = v_port;
			}
		}
		/// <summary>
		/// Both custom flags start false in the constructor. The custom texts below are kept
		/// whether or not the flags are set.
		/// </summary>
		[DataMember]
		public bool CiscoIsSIPLocalCustom { get; set; }
		[DataMember]
		public bool CiscoIsSIPProxyCustom { get; set; }
		public string CiscoSIPLocalCustom
		{
			// The custom SIP text is trimmed and null becomes empty. The constructor gives it a
			// template with a {port} part.
			get { return this.m_ciscoSIPLocalCustom; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoSIPLocalCustom = string.Empty;
                    return;
                }
				this.m_ciscoSIPLocalCustom = value.Trim();
			}
		}
		public string CiscoSIPLocalHost
		{
			get { return this.m_ciscoSIPLocalHost; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoSIPLocalHost = string.Empty;
                    return;
                }
                this.m_ciscoSIPLocalHost = value.Trim();
			}
		}
		[DataMember]
		public int CiscoSIPLocalPort { get; set; }
		public string CiscoSIPProxyCustom
		{
			get { return this.m_ciscoSIPProxyCustom; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoSIPProxyCustom = string.Empty;
                    return;
                }
				this.m_ciscoSIPProxyCustom = value.Trim();
			}
		}
        public string CiscoSIPProxyHost
		{
			get { return this.m_ciscoSIPProxyHost; }
			set
            {
                if (value == null)
                {
                    this.m_ciscoSIPProxyHost = string.Empty;
                    return;
                }
                this.m_ciscoSIPProxyHost = value.Trim();
			}
		}
		[DataMember]
		public int CiscoSIPProxyPort { get; set; }
		[DataMember]
		public bool FreeSwitchGatewayB2BuaEnabled { get; set; }
		[DataMember]
		public bool FreeSwitchGatewayB2BuaStunServerEnabled { get; set; }
		public string FreeSwitchGatewayB2BuaLocalBinding
		{
            get { return this.GetBindingFromHostPort(this.FreeSwitchGatewayB2BuaLocalIp, 0); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.FreeSwitchGatewayB2BuaLocalIp = v_host;
			}
		}
		public string FreeSwitchGatewayB2BuaLocalIp
		{
			get { return this.m_freeSwitchGatewayB2BuaLocalIp; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayB2BuaLocalIp = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayB2BuaLocalIp = value.Trim();
			}
		}
		public string FreeSwitchGatewayB2BuaRemoteBinding
		{
            // Remote binding. With the default port 4901 and an empty host it reads 4901 until a
            // host is set.
            get { return this.GetBindingFromHostPort(this.FreeSwitchGatewayB2BuaRemoteIp, this.FreeSwitchGatewayB2BuaRemotePort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.FreeSwitchGatewayB2BuaRemoteIp = v_host;
                this.FreeSwitchGatewayB2BuaRemotePort = v_port;
			}
		}
		public string FreeSwitchGatewayB2BuaRemoteIp
		{
			get { return this.m_freeSwitchGatewayB2BuaRemoteIp; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayB2BuaRemoteIp = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayB2BuaRemoteIp = value.Trim();
			}
		}
		[DataMember]
		public int FreeSwitchGatewayB2BuaRemotePort { get; set; }
		[DataMember]
		public int FreeSwitchGatewayB2BuaSipProtocol { get; set; }
		[DataMember]
		public bool FreeSwitchGatewayBypassMedia { get; set; }
		[DataMember]
		public int FreeSwitchGatewayCallerIdType { get; set; }
		/// <summary>
		/// The caller ID type list comes from the constructor argument, and
		/// FreeSwitchGatewayCallerIdType starts at 1.
		/// </summary>
		[DataMember]
		public Dictionary<int, string> FreeSwitchGatewayCallerIdTypeList { get; set; }
		
		[DataMember]
		public Dictionary<int, string> ATWinDumpAdaptersForSIPLogging { get; set; }
		[DataMember]
		public Dictionary<int, string> ATWinDumpAdaptersForLoopBackLogging { get; set; }
		
		/// <summary>
		/// The private setter turns null into a new table named after the parameter constant, with
		/// four string columns in the order ContainerID, QueueID, CallingNumber, Comment. The list
		/// setter depends on that order because it adds rows by position. Any table that is not
		/// null is stored as given.
		/// </summary>
		[DataMember]
		public DataTable FreeSwitchGatewayCallCenterDialInEntries
		{
			get { return this.m_freeSwitchGatewayCallCenterDialInEntries; }
			private set
			{
				if (value == null)
                {
                    this.m_freeSwitchGatewayCallCenterDialInEntries = new DataTable(ParamFreeSwitchGatewayCallCenterDialInEntries);
				    this.m_freeSwitchGatewayCallCenterDialInEntries.Columns.Add(new DataColumn("ContainerID", typeof(string)));
				    this.m_freeSwitchGatewayCallCenterDialInEntries.Columns.Add(new DataColumn("QueueID", typeof(string)));
				    this.m_freeSwitchGatewayCallCenterDialInEntries.Columns.Add(new DataColumn("CallingNumber", typeof(string)));

				    this.m_freeSwitchGatewayCallCenterDialInEntries.Columns.Add(new DataColumn("Comment", typeof(string)));

				    return;
                }
                this.m_freeSwitchGatewayCallCenterDialInEntries = value;
			}
		}
        /// <summary>
        /// Each read builds new typed entries from the current rows, so changing the returned list
        /// does not change the table.
        /// </summary>
        public List<ATTConfigPBX.FreeSwitchGateway.CallCenterDialInEntry> FreeSwitchGatewayCallCenterDialInEntriesList
		{
			get
            {
				List<ATTConfigPBX.FreeSwitchGateway.CallCenterDialInEntry> v_entries = new List<ATTConfigPBX.FreeSwitchGateway.CallCenterDialInEntry>();
				foreach (DataRow v_row in this.FreeSwitchGatewayCallCenterDialInEntries.Rows)
				{
					string v_callingNumber = null;
					string v_comment = null;
					string v_containerId = null;
					string v_queueId = null;

					// A null cell is read as empty text, so the checks below can treat null and
					// empty the same.
					if (!v_row.IsNull("CallingNumber"))
					{
						v_callingNumber = ((string)v_row["CallingNumber"]);
					}
					else
					{
						v_callingNumber = string.Empty;
					}

					if (!v_row.IsNull("Comment"))
					{
						v_comment = ((string)v_row["Comment"]);
					}
					else
					{
						v_comment = string.Empty;
					}

					if (!v_row.IsNull("ContainerID"))
					{
						v_containerId = ((string)v_row["ContainerID"]);
					}
					else
					{
						v_containerId = string.Empty;
					}

					if (!v_row.IsNull("QueueID"))
					{
						v_queueId = ((string)v_row["QueueID"]);
					}
					else
					{
						v_queueId = string.Empty;
					}

					// Rows missing a calling number, container or queue are skipped, while an
					// empty comment is kept. The container and queue cells must hold GUID text,
					// otherwise the Guid constructor throws FormatException.
					if (!string.IsNullOrEmpty(v_callingNumber) && !string.IsNullOrEmpty(v_containerId) && !string.IsNullOrEmpty(v_queueId))
					{
						v_entries.Add(new ATTConfigPBX.FreeSwitchGateway.CallCenterDialInEntry(new Guid(v_queueId), new Guid(v_containerId), v_callingNumber, v_comment));
					}
				}
				return v_entries;
			}
			// Clears the table and refills it from the entries. Null or an empty list leaves the
			// table empty. Values are added by position in the column order ContainerID, QueueID,
			// CallingNumber, Comment.
			set
            {
				DataTable v_dt = this.FreeSwitchGatewayCallCenterDialInEntries;
				v_dt.Clear();

				if (value != null && value.Count > 0)
				{
					foreach (ATTConfigPBX.FreeSwitchGateway.CallCenterDialInEntry v_entry in value)
					{
						v_dt.Rows.Add(new object[] { v_entry.ContainerID, v_entry.QueueID, v_entry.CallingNumber, v_entry.Comment});
					}

					// AcceptChanges marks the newly added rows as unchanged, so the table holds no
					// pending changes after loading.
					v_dt.AcceptChanges();
				}
			}
		}
		[DataMember]
		public DataTable FreeSwitchGatewayConferenceDialInEntries
		{
			get { return this.m_freeSwitchGatewayConferenceDialInEntries; }
			private set
			{
				// Null builds a table with two string columns, Language and Intern, named after
				// the parameter constant.
				if (value == null)
				{
					this.m_freeSwitchGatewayConferenceDialInEntries = new DataTable(ParamFreeSwitchGatewayConferenceDialInEntries);
					this.m_freeSwitchGatewayConferenceDialInEntries.Columns.Add(new DataColumn("Language", typeof(string)));
					this.m_freeSwitchGatewayConferenceDialInEntries.Columns.Add(new DataColumn("Intern", typeof(string)));

					return;
				}
				this.m_freeSwitchGatewayConferenceDialInEntries = value;
			}
		}
		public List<ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry> FreeSwitchGatewayConferenceDialInEntriesList
		{
			// Builds a new list on each read. A row becomes an entry only when Intern is not empty
			// and the language text is accepted by CreateSpecificCulture. The last two constructor
			// arguments are passed as empty strings.
			get
			{
                List<ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry> v_entries = new List<ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry>();
				foreach (DataRow v_row in this.FreeSwitchGatewayConferenceDialInEntries.Rows)
				{
					string v_intern = null;
					System.Globalization.CultureInfo v_language = null;

					if (!v_row.IsNull("Intern"))
					{
						v_intern = ((string)v_row["Intern"]);
					}
					else
					{
						v_intern = string.Empty;
					}

					// A null language cell leaves the culture null. An exception from
					// CreateSpecificCulture is swallowed and also leaves it null. In both cases
					// the row is dropped.
					if (!v_row.IsNull("Language"))
					{
						try
						{
							v_language = System.Globalization.CultureInfo.CreateSpecificCulture((string)v_row["Language"]);
						}
						catch { }
					}

					if (!string.IsNullOrEmpty(v_intern) && v_language != null)
					{
						v_entries.Add(new ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry(v_language, v_intern, "", ""));
					}
				}
				return v_entries;
			}
			set
			{
				DataTable v_dt = this.FreeSwitchGatewayConferenceDialInEntries;
				v_dt.Clear();

				if (value != null && value.Count > 0)
				{
					foreach (ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry v_entry in value)
					{
						// Only the two-letter language code is written. A de-AT culture is stored
						// as de and reads back as the specific culture for de, which is de-DE.
						v_dt.Rows.Add(new object[] { v_entry.Language.TwoLetterISOLanguageName, v_entry.Intern});
					}

					v_dt.AcceptChanges();
				}
			}
		}
		[DataMember]
		public bool FreeSwitchGatewayConferenceUseInBandDtmf { get; set; }
		public string FreeSwitchGatewayDialInPrefix
		{
			// The dial-in prefix is trimmed and null becomes empty. The constructor starts it
			// empty.
			get { return this.m_freeSwitchGatewayDialInPrefix; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayDialInPrefix = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayDialInPrefix = value.Trim();
			}
		}
		public string FreeSwitchGatewayDiversionPattern
		{
			get { return this.m_freeSwitchGatewayDiversionPattern; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayDiversionPattern = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayDiversionPattern = value.Trim();
			}
		}
		public string FreeSwitchGatewayGatewayBinding
		{
			// With the constructor's shared host and port this reads host:port, or just the host
			// when the port is 0.
			get { return this.GetBindingFromHostPort(this.FreeSwitchGatewayGatewayHost, this.FreeSwitchGatewayGatewayPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.FreeSwitchGatewayGatewayHost = v_host;
				this.FreeSwitchGatewayGatewayPort = v_port;
			}
		}
		public string FreeSwitchGatewayGatewayHost
		{
			get { return this.m_freeSwitchGatewayGatewayHost; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayGatewayHost = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayGatewayHost = value.Trim();
			}
		}

		[DataMember]
		public int FreeSwitchGatewayGatewayPort { get; set; }
		public string FreeSwitchGatewayGlobalFmcExt
		{
			get { return this.m_freeSwitchGatewayGlobalFmcExt; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayGlobalFmcExt = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayGlobalFmcExt = value.Trim();
			}
		}
		
		[DataMember]
		public bool FreeSwitchGatewayIsConferencePermitted { get; set; }
		public string FreeSwitchGatewayLocalBinding
		{
            // The local binding starts empty, since the constructor sets an empty host and port 0.
            get { return this.GetBindingFromHostPort(this.FreeSwitchGatewayLocalHost, this.FreeSwitchGatewayLocalPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.FreeSwitchGatewayLocalHost = v_host;
                this.FreeSwitchGatewayLocalPort = v_port;
			}
		}
		public string FreeSwitchGatewayLocalHost
		{
			get { return this.m_freeSwitchGatewayLocalHost; }
			set
            {
                if (value == null)
                {
                    this.m_freeSwitchGatewayLocalHost = string.Empty;
                    return;
                }
				this.m_freeSwitchGatewayLocalHost = value.Trim();
			}
		}
		[DataMember]
		public int FreeSwitchGatewayLocalPort { get; set; }

		[DataMember]
		public int FreeSwitchGatewaySipProtocol { get; set; }
		[DataMember]
		public int FreeSwitchGatewayTraceWinDumpInterface { get; set; }
		[DataMember]
		public int FreeSwitchGatewayDumpLoopbackInterface { get; set; }
		
		[DataMember]
		public Dictionary<int, string> FreeSwitchGatewaySipProtocolList { get; set; }
		[DataMember]
		public ATTSipGwType FreeSwitchGatewayType { get; set; }
		[DataMember]
		public Dictionary<ATTSipGwType, string> FreeSwitchGatewayTypeList { get; set; }
		[DataMember]
		public bool FreeSwitchGatewayUseRedirectingId { get; set; }
		/// <summary>
		/// Not set in the constructor, so this stays null until it is assigned or deserialized.
		/// </summary>
		[DataMember]
		public SortedDictionary<int, ATTVoipCodec> FreeSwitchGatewayVoipCodecList { get; set; }
		/// <summary>
		/// Holds either the local or the satellite text, as chosen in the constructor. Being an
		/// auto-property, it accepts any text later.
		/// </summary>
		[DataMember]
		public string FreeSwitchHostLocalOrLinux { get; set; }
		[DataMember]
		public string FreeSwitchHostLocalOrLinuxBeforeSave { get; set; }
		[DataMember]
		public int FreeSwitchRtpStartPort { get; set; }
		[DataMember]
		public int FreeSwitchRtpEndPort { get; set; }
		[DataMember]
		public int ScreensharingRtpStartPort { get; set; }
		[DataMember]
		public int ScreensharingRtpEndPort { get; set; }
		[DataMember]
		public bool FreeSwitchEnableHolePunching { get; set; }
		
		[DataMember]
		public DataTable FreeSwitchNetworkTraceAdapters
		{
			// Null builds a table with Key and Value string columns, named after the parameter
			// constant.
			get { return this.m_freeSwitchNetworkTraceAdapters; }
			private set
			{
				if (value == null)
                {
                    this.m_freeSwitchNetworkTraceAdapters = new DataTable(ParamFreeSwitchNetworkTraceAdapters);
				    this.m_freeSwitchNetworkTraceAdapters.Columns.Add("Key", typeof(string));
				    this.m_freeSwitchNetworkTraceAdapters.Columns.Add("Value", typeof(string));

				    return;
                }
                this.m_freeSwitchNetworkTraceAdapters = value;
			}
		}

		public List<ushort> FreeSwitchNetworkTraceAdapterList
		{
			// Parses the Key column as ushort and skips rows that do not parse. Distinct then
			// removes repeats and keeps first-seen order. For example, keys 3, x, 5, 3 give [3,
			// 5].
			get
            {
				List<ushort> v_adapters = new List<ushort>();
				foreach (DataRow v_row in this.FreeSwitchNetworkTraceAdapters.Rows)
                {
					if (ushort.TryParse(v_row["Key"].ToString(), out ushort val))
					{
						v_adapters.Add(val);
					}
				}
				return v_adapters.Distinct().ToList();
			}
			set
            {
				DataTable v_dt = this.FreeSwitchNetworkTraceAdapters;
				v_dt.Clear();

				if (value != null && value.Count > 0)
                {
					foreach (ushort v_item in value)
                    {
						// The one-item array fills only the Key column. The Value column is left
						// null.
						v_dt.Rows.Add(new object[] { v_item });
					}

					v_dt.AcceptChanges();
				}
			}
		}
		
		[DataMember]
		public DataTable FreeSwitchLocalAcls
		{
			get { return this.m_freeSwitchLocalAcls; }
			private set
			{
				// Null builds the ACL table with IP and Bit columns, both stored as text.
				if (value == null)
                {
                    this.m_freeSwitchLocalAcls = new DataTable(ParamFreeSwitchLocalAcls);
				    this.m_freeSwitchLocalAcls.Columns.Add("IP", typeof(string));
				    this.m_freeSwitchLocalAcls.Columns.Add("Bit", typeof(string));
				    return;
                }
                this.m_freeSwitchLocalAcls = value;
			}
		}

		public List<ATTConfigPBX.FreeSwitch.XccAclEntry> FreeSwitchLocalAclList
		{
			// Builds a new list on each read, converting each row into an address and a bit count.
			get
            {
				List<ATTConfigPBX.FreeSwitch.XccAclEntry> v_entries = new List<ATTConfigPBX.FreeSwitch.XccAclEntry>();
				foreach (DataRow v_row in this.FreeSwitchLocalAcls.Rows)
				{
					// Rows blank in both cells are skipped before parsing. A row with only one
					// blank cell still reaches the parse, fails it and is dropped.
					if (IsAclEmptyRow(v_row))
						continue;

					if (IPAddress.TryParse(v_row["IP"].ToString(), out System.Net.IPAddress v_addr) && int.TryParse(v_row["Bit"].ToString(), out int val))
					{
						v_entries.Add(new ATTConfigPBX.FreeSwitch.XccAclEntry(v_addr, Convert.ToInt32(val)));
					}
				}
				return v_entries;
			}
			set
			{
				DataTable v_dt = this.FreeSwitchLocalAcls;
				v_dt.Clear();

				if (value != null && value.Count > 0)
                {
					foreach (ATTConfigPBX.FreeSwitch.XccAclEntry v_entry in value)
                    {
						// The address is written in IPAddress.ToString form and the bit count as
						// decimal text, which the getter can parse back.
						v_dt.Rows.Add(new object[] { v_entry.IP.ToString(), v_entry.Bit.ToString() });
					}

					v_dt.AcceptChanges();
				}
            }
		}
		
		[DataMember]
		public DataTable FreeSwitchWanAcls
		{
			get { return this.m_freeSwitchWanAcls; }
			private set
			{
				// Null builds the WAN table with the same IP and Bit columns as the local table.
				if (value == null)
				{
					this.m_freeSwitchWanAcls = new DataTable(ParamFreeSwitchWanAcls);
					this.m_freeSwitchWanAcls.Columns.Add("IP", typeof(string));
					this.m_freeSwitchWanAcls.Columns.Add("Bit", typeof(string));
					return;
				}
				this.m_freeSwitchWanAcls = value;
			}
		}
		public List<ATTConfigPBX.FreeSwitch.XccAclEntry> FreeSwitchWanAclList
		{
			// Same row conversion and skipping rules as the local ACL list, applied to the WAN
			// table.
			get
            {
				List<ATTConfigPBX.FreeSwitch.XccAclEntry> v_entries = new List<ATTConfigPBX.FreeSwitch.XccAclEntry>();
				foreach (DataRow v_row in this.FreeSwitchWanAcls.Rows)
				{
					if (IsAclEmptyRow(v_row))
						continue;

					if (IPAddress.TryParse(v_row["IP"].ToString(), out System.Net.IPAddress v_addr) && int.TryParse(v_row["Bit"].ToString(), out int val))
					{
						v_entries.Add(new ATTConfigPBX.FreeSwitch.XccAclEntry(v_addr, Convert.ToInt32(val)));
					}
				}
				return v_entries;
			}
			set
            {
				DataTable v_dt = this.FreeSwitchWanAcls;
				v_dt.Clear();

				if (value != null && value.Count > 0)
                {
					foreach (ATTConfigPBX.FreeSwitch.XccAclEntry v_entry in value)
                    {
						v_dt.Rows.Add(new object[] { v_entry.IP.ToString(), v_entry.Bit.ToString() });
					}

					v_dt.AcceptChanges();
				}
            }
		}

		/// <summary>
		/// True only when both cells are blank or whitespace. DBNull prints as an empty string, so
		/// a null cell counts as blank.
		/// </summary>
		private bool IsAclEmptyRow(DataRow a_row)
		{
			return string.IsNullOrWhiteSpace(a_row["IP"].ToString()) && string.IsNullOrWhiteSpace(a_row["Bit"].ToString());
		}


		[DataMember]
		public bool FreeSwitchGatewayEnableJitterBuffer { get; set; }
		[DataMember]
		public bool FreeSwitchGatewayEnableConferenceJitterBuffer { get; set; }
		[DataMember]
		public int FreeSwitchGatewayJitterBufferInitialSize { get; set; }
		[DataMember]
		public int FreeSwitchGatewayJitterBufferMaxSize { get; set; }
		[DataMember]
		public int FreeSwitchGatewayJitterBufferMinSizeLimit { get; set; }
		[DataMember]
		public int FreeSwitchGatewayJitterBufferMaxSizeLimit { get; set; }
		
		/// <summary>
		/// The satellite list and selected GUID are set in the constructor after the
		/// missing-satellite check. SatelliteGuid may therefore hold UnknownSatelliteGuid.
		/// </summary>
		[DataMember]
		public Dictionary<ATGuid, string> SatelliteInfos { get; set; }
		[DataMember]
		public ATGuid SatelliteGuid { get; set; }
		/// <summary>
		/// Set only in the constructor, through private setters, from the caller's dictionaries.
		/// </summary>
		[DataMember]
		public Dictionary<string, string> AvailableCallCenterQueues { get; private set; }
		[DataMember]
		public Dictionary<string, string> AvailableLanguages { get; private set; }
        public string Binding
        {
            // Joins HostIPAddress and Port. For the TR87 kind the constructor clears both, so this
            // reads empty.
            get { return this.GetBindingFromHostPort(this.HostIPAddress, this.Port); }
            set
            {
                string v_host = null;
                int v_port = 0;
    
                this.GetHostPortFromFromBinding(value, out v_host, out v_port);
    
                this.HostIPAddress = v_host;
                this.Port = v_port;
            }
        }
        /// <summary>
        /// Read-only views of values fixed by the constructor; there is no setter for any of them.
        /// </summary>
        public ATGuid DefaultDialParamGuid { get { return this.m_defaultDialParamGuid; } }
		[DataMember]
		public string Description { get; set; }
        [DataMember]
        public ATGuid DialParam { get; set; }
        public ATGuid Guid { get { return this.m_guid; } }

        /// <summary>
        /// A key into ConnectionTypes. The constructor sets https, and the TCP kind's watch list
        /// includes it.
        /// </summary>
        [DataMember]
        public string ConnectionType { get; set; }

        [DataMember]
        public Dictionary<string, string> ConnectionTypes { get; set; }
        
        [DataMember]
        public string HostIPAddress { get; set; }
        [DataMember]
        public string HostSIPURI { get; set; }
        [DataMember]
        public bool Inactive { get; set; }
        [DataMember]
        public DataSet LineParameters { get; set; }
        public int LogMode { get { return this.m_logMode; } }
        public string LogPath { get { return this.m_logPath; } }
        public DateTime ModifyTimeStamp { get { return this.m_modifyTimeStamp; } }
		[DataMember]
		public string Name { get; set; }
        [DataMember]
        public int PbxType { get; set; }
        [DataMember]
        public int Port { get; set; }
        [DataMember]
        public bool QueryLineVarConfig { get; set; }
        [DataMember]
        [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
        public DataSet ExtendedSettings { get; set; }
        /// <summary>
        /// Not set in the constructor, so it starts false.
        /// </summary>
        [DataMember]
        public bool ExtendedSettingsModified { get; set; }
		public string MXPBindingProxy
		{
			// Joins and splits the proxy host and port. Both are auto-properties, so text from the
			// split is stored untrimmed, though the getter trims the host when joining.
			get { return this.GetBindingFromHostPort(this.MXPHostIPAddressProxy, this.MXPPortProxy); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.MXPHostIPAddressProxy = v_host;
				this.MXPPortProxy = v_port;
			}
		}
		public string MXPBindingPBXToProxy
		{
			get { return this.GetBindingFromHostPort(this.MXPHostIPAddressPBXToProxy, this.MXPPortPBXToProxy); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.MXPHostIPAddressPBXToProxy = v_host;
				this.MXPPortPBXToProxy = v_port;
			}
		}
		public string MXPCertClientDownload
		{
			// Trimmed, and null becomes empty. The constructor starts it empty.
			get { return this.m_mxpCertClientDownload; }
			set
            {
                if (value == null)
                {
                    this.m_mxpCertClientDownload = string.Empty;
                    return;
                }
				this.m_mxpCertClientDownload = value.Trim();
			}
		}
		[DataMember]
		public MXPCertClientDownloadTypes MXPCertClientDownloadType { get; set; }
		/// <summary>
		/// Values below 1, including 0 and negatives, are stored as 1. For example, setting -3
		/// stores 1, while 1 and higher are kept as given.
		/// </summary>
		public int MXPCertCryptoVersion
		{
			get { return this.m_mxpCertCryptoVersion; }
			set
            {
                if (value < 1)
                {
                    this.m_mxpCertCryptoVersion = 1;
                    return;
                }
				this.m_mxpCertCryptoVersion = value;
			}
		}

		public int MXPCertExpirationDays
		{
			get { return this.m_mxpCertExpirationDays; }
			// Same floor of 1 for the expiration days. The constructor default of 10 passes
			// unchanged.
			set
			{
                if (value < 1)
                {
                    this.m_mxpCertExpirationDays = 1;
                    return;
                }
				this.m_mxpCertExpirationDays = value;
			}
		}
		public string MXPCertProviderInfo
		{
			get { return this.m_mxpCertProviderInfo; }
			set
            {
                if (value == null)
                {
                    this.m_mxpCertProviderInfo = string.Empty;
                    return;
                }
				this.m_mxpCertProviderInfo = value.Trim();
			}
		}
		public string MXPCertUMTSBinding
		{
			// The connect host is an auto-property, so a host from the split is stored untrimmed.
			// The getter trims it when it builds the binding text.
			get { return this.GetBindingFromHostPort(this.MXPCertUMTSConnect, this.MXPCertUMTSPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.MXPCertUMTSConnect = v_host;
				this.MXPCertUMTSPort = v_port;
			}
		}
		[DataMember]
		public string MXPCertUMTSConnect { get; set; }
		[DataMember]
		public int MXPCertUMTSPort { get; set; }
		public string MXPCertWLANBinding
		{
			get { return this.GetBindingFromHostPort(this.MXPCertWLANConnect, this.MXPCertWLANPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.MXPCertWLANConnect = v_host;
				this.MXPCertWLANPort = v_port;
			}
		}
		[DataMember]
		public string MXPCertWLANConnect { get; set; }
		[DataMember]
		public int MXPCertWLANPort { get; set; }

		public int MXPMinCryptoVersion
		{
			// Same floor of 1 as the certificate crypto version. The constructor sets 1.
			get { return this.m_mxpMinCryptoVersion; }
			set
			{
                if (value < 1)
                {
					this.m_mxpMinCryptoVersion = 1;
					return;
				}
				this.m_mxpMinCryptoVersion = value;
			}
        }
        [DataMember]
        public bool MXPConnectionOverProxy { get; set; }
        [DataMember]
        public bool MXPConnectionOverServer { get; set; }
        [DataMember]
        public string MXPHostIPAddressProxy { get; set; }
        [DataMember]
        public string MXPHostIPAddressPBXToProxy { get; set; }
        [DataMember]
        public int MXPPortProxy { get; set; }
		[DataMember]
		public int MXPPortPBXToProxy { get; set; }
		/// <summary>
		/// The SSL port and the URL example come only from the constructor. The URL is editable and
		/// starts empty.
		/// </summary>
		[DataMember]
		public string MXPUCWebSmartphoneSSLPort { get; private set; }
        [DataMember]
		public string MXPUCWebSmartphoneURL { get; set; }
		[DataMember]
		public string MXPUCWebSmartphoneURLExample { get; private set; }
		public string TCPUserPwdBindingHost
		{
			// Joins and splits the user/password connection's host and port like the other
			// bindings.
			get { return this.GetBindingFromHostPort(this.TCPUserPwdHost, this.TCPUserPwdPort); }
			set
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.TCPUserPwdHost = v_host;
				this.TCPUserPwdPort = v_port;
			}
		}
		public string TCPUserPwdHost
		{
			get { return this.m_tcpUserPwdHost; }
			set
            {
                if (value == null)
                {
                    this.m_tcpUserPwdHost = string.Empty;
                    return;
                }
                this.m_tcpUserPwdHost = value.Trim();
			}
		}
		[DataMember]
		public int TCPUserPwdPort { get; set; }
		public string TCPUserPwdPwd
		{
			get { return this.m_tcpUserPwdPwd; }
			set
            {
                if (value == null)
                {
                    this.m_tcpUserPwdPwd = string.Empty;
                    return;
                }
                this.m_tcpUserPwdPwd = value;
			}
		}
		public string TCPUserPwdUser
		{
			get { return this.m_tcpUserPwdUser; }
			set
            {
                if (value == null)
                {
                    this.m_tcpUserPwdUser = string.Empty;
                    return;
                }
                this.m_tcpUserPwdUser = value.Trim();
			}
		}
		public string TelesC5SIPAuthenticatePwd
		{
			// Stored without trimming, like the other passwords, and null becomes empty.
			get { return this.m_telesC5SIPAuthenticatePwd; }
			set
            {
                if (value == null)
                {
                    this.m_telesC5SIPAuthenticatePwd = string.Empty;
                    return;
                }
                this.m_telesC5SIPAuthenticatePwd = value;
			}
		}
		public string TelesC5SIPAuthenticateUser
		{
			get { return this.m_telesC5SIPAuthenticateUser; }
			set
            {
                if (value == null)
                {
                    this.m_telesC5SIPAuthenticateUser = string.Empty;
                    return;
                }
                this.m_telesC5SIPAuthenticateUser = value.Trim();
			}
		}
		public string TelesC5BindingSIPLocal
		{
			get { return this.GetBindingFromHostPort(this.TelesC5SIPLocalHost, this.TelesC5SIPLocalPort); }
			set 
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.TelesC5SIPLocalHost = v_host;
				this.TelesC5SIPLocalPort = v_port;
			}
		}
		public string TelesC5BindingSIPProxy
		{
			// Proxy binding. With an empty host and the default port it reads just 5075.
			get { return this.GetBindingFromHostPort(this.TelesC5SIPProxyHost, this.TelesC5SIPProxyPort); }
			set 
			{
                string v_host = null;
                int v_port = 0;

                this.GetHostPortFromFromBinding(value, out v_host, out v_port);

                this.TelesC5SIPProxyHost = v_host;
				this.TelesC5SIPProxyPort = v_port;
			}
		}
		[DataMember]
		public bool TelesC5IsSIPLocalCustom { get; set; }
		[DataMember]
		public bool TelesC5IsSIPProxyCustom { get; set; }
		public string TelesC5SIPLocalCustom
		{
			get { return this.m_telesC5SIPLocalCustom; }
			set
            {
                if (value == null)
                {
                    this.m_telesC5SIPLocalCustom = string.Empty;
                    return;
                }
				this.m_telesC5SIPLocalCustom = value.Trim();
			}
		}
		public string TelesC5SIPLocalHost
		{
			get { return this.m_telesC5SIPLocalHost; }
			set
            {
                if (value == null)
                {
                    this.m_telesC5SIPLocalHost = string.Empty;
                    return;
                }
                this.m_telesC5SIPLocalHost = value.Trim();
			}
		}
		[DataMember]
		public int TelesC5SIPLocalPort { get; set; }
		public string TelesC5SIPProxyCustom
		{
			get { return this.m_telesC5SIPProxyCustom; }
			set
            {
                if (value == null)
                {
                    this.m_telesC5SIPProxyCustom = string.Empty;
                    return;
                }
				this.m_telesC5SIPProxyCustom = value.Trim();
			}
		}
		public string TelesC5SIPProxyHost
		{
			get { return this.m_telesC5SIPProxyHost; }
			set
            {
                if (value == null)
                {
                    this.m_telesC5SIPProxyHost = string.Empty;
                    return;
                }
                this.m_telesC5SIPProxyHost = value.Trim();
			}
		}
		[DataMember]
		public int TelesC5SIPProxyPort { get; set; }
		/// <summary>
		/// Starts false in the constructor and is watched in the same list as the bindings above.
		/// </summary>
		[DataMember]
		public bool TelesC5SIPProxySecure { get; set; }
		/// <summary>
		/// Starts false in the constructor and is not in any watch list.
		/// </summary>
		[DataMember]
		public bool WebProxyOverrideEnabled { get; set; }

		// Methods
		public void AddChangeListener(ATTPBXConfig pbxConfig)
        {
            // Every case below includes Description, DialParam, Inactive, Name and PbxType, plus
            // ExtendedSettings and LineParameters, which are written as literal names. Each case
            // adds the names of its own group. Kinds with no case of their own fall to the
            // default, which watches only the generic Binding.
            string[] v_paramList = null;

            switch (pbxConfig)
			{
				case ATTPBXConfig.AlcatelOXE:
                    v_paramList = new string[] { ParamAlcatelBindingHost, ParamAlcatelBindingTerminalHost, ParamAlcatelTerminalPwd, ParamAlcatelTerminalUser, ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
				case ATTPBXConfig.GaldeviaDMCC:
                    v_paramList = new string[] { ParamGaldeviaBindingHost, ParamGaldeviaPwd, ParamGaldeviaSwitchName, ParamGaldeviaUser, ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
				case ATTPBXConfig.Cisco:
                    v_paramList = new string[] { ParamCiscoAXLHost, ParamCiscoAXLPwd, ParamCiscoAXLSSL, ParamCiscoAXLUser, ParamCiscoBindingSIPLocal, ParamCiscoBindingSIPProxy, ParamCiscoSIPLocalCustom, ParamCiscoSIPProxyCustom, ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
                // This case watches the generic Binding together with the satellite, RTP range,
                // hole-punching, ACL table and trace-adapter names. It watches the table
                // properties, not their list views.
                case ATTPBXConfig.FreeSwitch:
					v_paramList = new string[] { ParamBinding, ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters",
						ParamFreeSwitchSatelliteGuid, ParamFreeSwitchHostLocalOrLinux, ParamFreeSwitchRtpStartPort, ParamFreeSwitchRtpEndPort, ParamFreeSwitchEnableHolePunching, ParamFreeSwitchLocalAcls, ParamFreeSwitchWanAcls, ParamFreeSwitchNetworkTraceAdapters,
						ParamScreensharingRtpStartPort, ParamScreensharingRtpEndPort
						};
                    break;
				case ATTPBXConfig.FreeSwitchGateway:
                    v_paramList = new string[] { ParamDescription, ParamDialParam, ParamFreeSwitchGatewayB2BuaEnabled, ParamFreeSwitchGatewayB2BuaLocalBinding,
                            ParamFreeSwitchGatewayB2BuaRemoteBinding, ParamFreeSwitchGatewayB2BuaStunServerEnabled,
                            ParamFreeSwitchGatewayB2BuaSipProtocol, ParamFreeSwitchGatewayBypassMedia,
                            ParamFreeSwitchGatewayCallCenterDialInEntries, ParamFreeSwitchGatewayCallerIdType,
                            ParamFreeSwitchGatewayConferenceDialInEntries,
                            ParamFreeSwitchGatewayConferenceUseInBandDtmf, ParamFreeSwitchGatewayDialInPrefix,
                            ParamFreeSwitchGatewayDiversionPattern, ParamFreeSwitchGatewayGatewayBinding,
                            ParamFreeSwitchGatewayGlobalFmcExt, ParamFreeSwitchGatewayIsConferencePermitted,
                            ParamFreeSwitchGatewayLocalBinding, ParamFreeSwitchGatewaySipProtocol,
                            ParamFreeSwitchGatewayType, ParamFreeSwitchGatewayUseRedirectingId,
                            ParamInactive, ParamName, ParamPBXType, ParamFreeSwitchGatewayTraceWinDumpInterface,
                            ParamFreeSwitchGatewayDumpLoopbackInterface,
                            ParamFreeSwitchGatewayEnableJitterBuffer, ParamFreeSwitchGatewayEnableConferenceJitterBuffer,
                            ParamFreeSwitchGatewayJitterBufferInitialSize, ParamFreeSwitchGatewayJitterBufferMaxSize,
                            ParamFreeSwitchGatewayJitterBufferMinSizeLimit, ParamFreeSwitchGatewayJitterBufferMaxSizeLimit,
                            "ExtendedSettings", "LineParameters"};
                    break;
				case ATTPBXConfig.MXP:
                    v_paramList = new string[] { ParamDescription, ParamDialParam, ParamInactive, ParamMXPBindingPBXToProxy, ParamMXPBindingProxy, ParamMXPCertClientDownload, ParamMXPCertClientDownloadType, ParamMXPCertCryptoVersion, ParamMXPCertExpirationDays, ParamMXPCertProviderInfo, ParamMXPCertUMTSBinding, ParamMXPCertWLANBinding, ParamMXPConnectionOverProxy, ParamMXPConnectionOverServer, ParamMXPMinCryptoVersion, ParamMXPUCWebSmartphoneURL, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
				case ATTPBXConfig.Unknown:
                    v_paramList = new string[] { ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
				case ATTPBXConfig.TCPUserPwd:
                    v_paramList = new string[] { ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, ParamTCPUserPwdBindingHost, ParamTCPUserPwdPwd, ParamTCPUserPwdUser, "ExtendedSettings", "LineParameters" };
                    break;
				// Differs from the user/password case only by also watching ConnectionType.
				case ATTPBXConfig.TCP:
					v_paramList = new string[] { ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, ParamTCPUserPwdBindingHost, ParamTCPUserPwdPwd, ParamTCPUserPwdUser, ParamConnectionType, "ExtendedSettings", "LineParameters" };
					break;
				case ATTPBXConfig.TelesC5:
                    v_paramList = new string[] { ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, ParamTelesC5BindingSIPLocal, ParamTelesC5BindingSIPProxy, ParamTelesC5SIPAuthenticatePwd, ParamTelesC5SIPAuthenticateUser, ParamTelesC5SIPLocalCustom, ParamTelesC5SIPProxyCustom, ParamTelesC5SIPProxySecure, "ExtendedSettings", "LineParameters" };
                    break;
				// Watches HostSIPURI instead of a binding, because for this kind the constructor
				// stores the host argument as a SIP URI.
				case ATTPBXConfig.TR87:
                    v_paramList = new string[] { ParamDescription, ParamDialParam, ParamHostSIPURI, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
				default:
					v_paramList = new string[] { ParamBinding, ParamDescription, ParamDialParam, ParamInactive, ParamName, ParamPBXType, "ExtendedSettings", "LineParameters" };
                    break;
			}
            // Registers the main listener under CFGPBXParam, then a second listener for Inactive
            // alone with LoggingEnabled false. Inactive is therefore watched by both.
            this.AddChangeListener(new ATVisualParamChangeListener("CFGPBXParam", v_paramList));

            this.AddChangeListener(new ATVisualParamChangeListener("CFGPBXParamInactive", new string[] { ParamInactive }) { LoggingEnabled = false });
        }
        
        /// <summary>
        /// Trims the host and leaves out parts that are unset. For example, ("h", 80) gives h:80,
        /// ("h", 0) gives h, ("", 80) or (null, 80) gives 80, and ("", 0) gives empty text. Only 0
        /// counts as a missing port, so a negative port is still written.
        /// </summary>
        private string GetBindingFromHostPort(string host, int port)
        {
            if (host != null &&
                host.Trim() != string.Empty &&
                port != 0)
            {
                return host.Trim() + ":" + port;
            }
            if (host != null &&
                host.Trim() != string.Empty)
            {
                return host.Trim();
            }
            if (port != 0)
            {
                return port.ToString();
            }

            return string.Empty;
        }
        /// <summary>
        /// The reverse of GetBindingFromHostPort. Null gives an empty host and port 0. Text with a
        /// colon is split at the first colon into host and port.
        /// </summary>
        private void GetHostPortFromFromBinding(string binding, out string host, out int port)
        {
            if (binding == null)
            {
                host = string.Empty;
                port = 0;
                return;
            }

            // Tested before the colon check so that a bare number becomes a port and not a host
            // name. The pattern allows up to five digits with no range check, so 99999 is stored
            // as port 99999.
            if (CFGPBXParam.regexIPPort.IsMatch(binding))
            {
                host = string.Empty;
                port = System.Convert.ToInt32(binding);
                return;
            }

            // Text with no colon is taken whole as the host with port 0. An empty string also ends
            // here and gives an empty host. The host is returned untrimmed; the host setters that
            // trim do so when they receive it.
            if (binding.IndexOf(':').Equals(-1))
            {
                host = binding;
                port = 0;
            }
            else
            {
                // Only the first two colon-separated parts are used. For a.b:80:x the host is a.b
                // and the port comes from 80. For ::1 both parts are empty, giving an empty host
                // and port 0.
                host = binding.Split(new char[] { ':' })[0];
                // A text after the colon that is not a number, such as "host:" or "host:abc",
                // gives port 0.
                int.TryParse(binding.Split(new char[] { ':' })[1], out port);
            }
        }
        /// <summary>
        /// These methods return the lookup objects passed to the constructor as the same instances,
        /// so changes made through them show up in this object.
        /// </summary>
        public ListDictionary GetDialParamList()
        {
            return this.m_dialParamList;
        }
        public List<Tuple<string, bool>> GetPBXTypeInfoTAPI()
        {
        	return this.m_pbxTypeInfoTAPI;
        }
        public List<DictionaryEntry> GetPBXTypeList()
        {
        	return this.m_pbxTypeList;
        }
        public Hashtable GetPBXTypeMappingList()
        {
        	return this.m_pbxTypeMappingList;
        }
        /// <summary>
        /// Runs after deserialization and relabels the timestamp as UTC without shifting it. A
        /// 10:00 value with Kind Unspecified stays 10:00, now with Kind Utc.
        /// </summary>
        [OnDeserialized]
		void OnDeserializedMethod(StreamingContext context)
		{
			this.m_modifyTimeStamp = DateTime.SpecifyKind(this.m_modifyTimeStamp, DateTimeKind.Utc);
		}
        /// <summary>
        /// Shows the connection by its Name, which the constructor sets from the caller's argument.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
        // Parameter-value-pair members
        
        [DataMember]
        private string m_alcatelHost;
        /// <summary>
        /// Backing fields are serialized directly. When read back they skip the setters, so a
        /// stored null stays null and stored text is not trimmed.
        /// </summary>
        [DataMember]
        private string m_alcatelTerminalHost;
		[DataMember]
		private string m_alcatelTerminalPwd;
		[DataMember]
		private string m_alcatelTerminalUser;
        [DataMember]
        private string m_galdeviaHost;
        [DataMember]
        private string m_galdeviaPwd;
        [DataMember]
        private string m_galdeviaSwitchName;
        [DataMember]
        private string m_galdeviaUser;    
        [DataMember]
        private string m_ciscoAXLHost;
        [DataMember]
        private string m_ciscoAXLPwd;
        [DataMember]
        private string m_ciscoAXLUser;
        [DataMember]
        private string m_ciscoSIPLocalCustom;
        [DataMember]
        private string m_ciscoSIPLocalHost;
        [DataMember]
        private string m_ciscoSIPProxyCustom;
        [DataMember]
        private string m_ciscoSIPProxyHost;

        /// <summary>
        /// State passed to the constructor that has no public setter. Only the read-only properties
        /// and the getter methods above expose it.
        /// </summary>
        [DataMember]
        private ATGuid m_defaultDialParamGuid;
        [DataMember]
        private ListDictionary m_dialParamList;
        [DataMember]
        private ATGuid m_guid;
        [DataMember]
        private int m_logMode;
        [DataMember]
        private string m_logPath;
        [DataMember]
        private DateTime m_modifyTimeStamp;
        [DataMember]
        private List<Tuple<string, bool>> m_pbxTypeInfoTAPI;
        [DataMember]
        private List<DictionaryEntry> m_pbxTypeList;
        [DataMember]
        private Hashtable m_pbxTypeMappingList;

        // Parameter-value-pair members: FreeSwitch Config additions 
        [DataMember]
        private System.Data.DataTable m_freeSwitchLocalAcls;
		/// <summary>
		/// Backing tables for the ACL and adapter properties. The constructor creates them empty,
		/// and the list setters refill them in place.
		/// </summary>
		[DataMember]
		private System.Data.DataTable m_freeSwitchWanAcls;
		[DataMember]
		private System.Data.DataTable m_freeSwitchNetworkTraceAdapters;
		[DataMember]
        private string m_freeSwitchGatewayB2BuaLocalIp;
		[DataMember]
        private string m_freeSwitchGatewayB2BuaRemoteIp;
		[DataMember]
        private System.Data.DataTable m_freeSwitchGatewayCallCenterDialInEntries;
		[DataMember]
        private System.Data.DataTable m_freeSwitchGatewayConferenceDialInEntries;
		[DataMember]
        private string m_freeSwitchGatewayDialInPrefix;
		[DataMember]
        private string m_freeSwitchGatewayDiversionPattern;
		[DataMember]
        private string m_freeSwitchGatewayGatewayHost;
		[DataMember]
        private string m_freeSwitchGatewayGlobalFmcExt;
		[DataMember]
        private string m_freeSwitchGatewayLocalHost;
        // Parameter-value-pair members: MXP Certificate Config additions 
        [DataMember]
        private string m_mxpCertClientDownload;
        /// <summary>
        /// When set through their properties these values are at least 1. Values restored straight
        /// into the fields skip that floor.
        /// </summary>
        [DataMember]
        private int m_mxpCertCryptoVersion;
        [DataMember]
        private int m_mxpCertExpirationDays;
        [DataMember]
        private string m_mxpCertProviderInfo;
        [DataMember]
        private int m_mxpMinCryptoVersion;

        // Parameter-value-pair members: TCPUserPwd Config additions 
        [DataMember]
        private string m_tcpUserPwdHost;
		[DataMember]
        private string m_tcpUserPwdPwd;
		[DataMember]
        private string m_tcpUserPwdUser;

        // Parameter-value-pair members: TelesC5 Config additions 
        [DataMember]
		private string m_telesC5SIPAuthenticatePwd;
		[DataMember]
        private string m_telesC5SIPAuthenticateUser;
		[DataMember]
        private string m_telesC5SIPLocalCustom;
		[DataMember]
        private string m_telesC5SIPLocalHost;
		[DataMember]
        private string m_telesC5SIPProxyCustom;
		[DataMember]
        private string m_telesC5SIPProxyHost;

		/// <summary>
		/// Connection Test is Ok a switch "Supported"
		/// </summary>
		[DataMember]
		private bool m_isConnectionTestSupported;
		/// <summary>
		/// Connection test is successfull.
		/// </summary>
		[DataMember]
		private bool m_isConnectionTest;

		/// <summary>
		/// Not set by the constructor, so it starts at 0. The matching property stores any value
		/// with no check.
		/// </summary>
		[DataMember]
		private int m_authenticationRetryCount;

		[DataMember]
		private bool m_forceAuthentication;

        /// <summary>
        /// Serialized by member name through EnumMember. The constructor chooses Automatic as the
        /// default.
        /// </summary>
        [DataContract]
        public enum MXPCertClientDownloadTypes
        {
            [EnumMember]
            Automatic = 0,
            [EnumMember]
            Manual = 1
        }
    }
}
