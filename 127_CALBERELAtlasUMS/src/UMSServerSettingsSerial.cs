/*
 * Holds the SMS settings kept by the UMS server: two gateway variants (HTTP and UCP/TAP) derived
 * from UMSSMSGatewayEntry, a gateway list, an area-code routing table, a template settings object
 * and trace/CDR options. The container classes derive from ATServerSettings and are built from a
 * guid and a modification timestamp. They carry their payload in ATArrayList or ATStringDictionary
 * fields. Routing entries refer to gateways only by guid, so a route is resolved by reading
 * GatewayGuid or DefaultGateway from UMSSMSRoutingSerial and passing it to
 * UMSSMSGatewaysSerial.FindGateway. Both gateway variants copy themselves through Clone, which
 * runs the base CopyTo and then the derived CopyTo on a new instance with the same Guid.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Settings;

namespace CALBEREL.Atlas.UMS
{
    #region UMSSMSGatewayEntry
    /**************************************************************************/
    /// <summary>
    /// UMS SMS-Gateway 
    /// </summary>
    /**************************************************************************/
    [Serializable]
    public class UMSSMSGatewayEntryHttp : UMSSMSGatewayEntry
    {
        #region Member
        /// <summary>
        /// Flag stored alongside the proxy fields below; it starts false and is copied with them by
        /// CopyTo.
        /// </summary>
        protected bool m_UseProxy;
        /// <summary>
        /// Declared without an access modifier, so it is private to this class and reachable from
        /// outside only through the VarConfig property.
        /// </summary>
        ATStringDictionary m_VarConfig = new ATStringDictionary();
        #endregion
        /// <summary>
        /// Address and request body both start as empty strings rather than null, as do the other
        /// string fields, so readers need no null check unless a setter stores null.
        /// </summary>
        protected string m_URL = "";
        protected string m_Body = "";

        /// <summary>
        /// Reply texts and credentials are kept only as settings; nothing in this class reads or
        /// interprets them.
        /// </summary>
        protected string m_PositiveAnswer = "";
        protected string m_NegativeAnswer = "";
        protected string m_AccountID = "";
        protected string m_Password = "";

        protected string m_ProxyServer = "";
        /// <summary>
        /// The proxy port starts at 8080, and the setter accepts any int without a range check.
        /// </summary>
        protected int m_ProxyPort = 8080;
        protected string m_ProxyUser = "";
        protected string m_ProxyDomain = "";
        protected string m_ProxyPassword = "";


        #region constructors
        /// <summary>
        /// A new HTTP gateway records its gateway type as Http and its use type as Unknown in
        /// fields inherited from the base; the guid is handed to the base constructor.
        /// </summary>
        public UMSSMSGatewayEntryHttp(ATGuid a_Guid) : base(a_Guid)
        {
            m_GatewayType = EnGatewayType.Http;
            m_UseType = EnUseType.Unknown;
        }
        #endregion

        #region Clone + CopyTo
        /// <summary>
        /// Clone builds a fresh instance with the same Guid and lets base.CopyTo fill the inherited
        /// fields. It then calls this class's CopyTo overload for the HTTP fields; the unqualified
        /// call picks that overload because its parameter type is more specific.
        /// </summary>
        public override UMSSMSGatewayEntry Clone()
        {
            UMSSMSGatewayEntryHttp _To = new UMSSMSGatewayEntryHttp(Guid);
            base.CopyTo(_To);
            CopyTo(_To);
            return _To;
        }
        /// <summary>
        /// Copies every HTTP-specific field onto a_to. Strings are assigned directly because they
        /// are immutable, while VarConfig goes through its own Clone() instead of being assigned by
        /// reference. A field added to this class must also be added here, or clones will lose it.
        /// </summary>
        protected void CopyTo(UMSSMSGatewayEntryHttp a_to)
        {
            a_to.m_VarConfig = m_VarConfig.Clone();
            a_to.m_URL = m_URL;
            a_to.m_Body = m_Body;
            a_to.m_PositiveAnswer = m_PositiveAnswer;
            a_to.m_NegativeAnswer = m_NegativeAnswer;
            a_to.m_AccountID = m_AccountID;
            a_to.m_Password = m_Password;

            a_to.m_UseProxy = m_UseProxy;
            a_to.m_ProxyServer = m_ProxyServer;
            a_to.m_ProxyPort = m_ProxyPort;
            a_to.m_ProxyUser = m_ProxyUser;
            a_to.m_ProxyDomain = m_ProxyDomain;
            a_to.m_ProxyPassword = m_ProxyPassword;
        }
        #endregion

        /// <summary>
        /// The getter returns the dictionary object itself, so edits through it change this entry,
        /// and the setter can make two objects share one dictionary.
        /// </summary>
        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
            set { m_VarConfig = value; }
        }
        public string URL
        {
            get { return m_URL; }
            set { m_URL = value; }
        }
        public string Body
        {
            get { return m_Body; }
            set { m_Body = value; }
        }
        public string PositiveAnswer
        {
            get { return m_PositiveAnswer; }
            set { m_PositiveAnswer = value; }
        }
        public string NegativeAnswer
        {
            get { return m_NegativeAnswer; }
            set { m_NegativeAnswer = value; }
        }
        public string AccountID
        {
            get { return m_AccountID; }
            set { m_AccountID = value; }
        }
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public bool UseProxy
        {
            get { return m_UseProxy; }
            set { m_UseProxy = value; }
        }
        public string ProxyServer
        {
            get { return m_ProxyServer; }
            set { m_ProxyServer = value; }
        }
        public int ProxyPort
        {
            get { return m_ProxyPort; }
            set { m_ProxyPort = value; }
        }

        public string ProxyUser
        {
            get { return m_ProxyUser; }
            set { m_ProxyUser = value; }
        }
        public string ProxyDomain
        {
            get { return m_ProxyDomain; }
            set { m_ProxyDomain = value; }
        }
        public string ProxyPassword
        {
            get { return m_ProxyPassword; }
            set { m_ProxyPassword = value; }
        }

    }
    #endregion UMSSMSGatewayEntryHttp


    #region UMSSMSGatewayEntryUcpTap
    /**************************************************************************/
    /// <summary>
    /// UMS SMS-Gateway  for UCP/TAP
    /// </summary>
    /**************************************************************************/
    [Serializable]
    public class UMSSMSGatewayEntryUcpTap : UMSSMSGatewayEntry
    {
        #region Member
        /// <summary>
        /// Port fields start at 0 and have no range check; both are copied by CopyTo.
        /// </summary>
        protected int m_ListenPort;
        protected int m_ConnectPort;
        protected bool m_UseAuthentication;
        #endregion

        /// <summary>
        /// Declared without a modifier, so it is private and exposed only through VarConfig.
        /// </summary>
        ATStringDictionary m_VarConfig = new ATStringDictionary();

        protected string m_ModemName = "";
        /// <summary>
        /// Starts empty and is filled by callers through AvailableModems; CopyTo passes it through
        /// its Clone() rather than assigning the reference.
        /// </summary>
        protected ATStringCollection m_AvailableModems = new ATStringCollection();
        /// <summary>
        /// Defaults to the V.120 constant. The constants below name three choices, but the string
        /// setter does not restrict values to them.
        /// </summary>
        protected string m_CapiProtocol = CapiProtocolConst.V120;

        protected string m_PhoneNumber = "";
        protected string m_IpAddress = "";

        protected string m_AccountID = "";
        protected string m_Password = "";
        /// <summary>
        /// Default translation-table name; AvailableTransTable starts empty, so this default is not
        /// one of its entries until callers add it.
        /// </summary>
        protected string m_TransTable = "standard.att";
        protected ATStringCollection m_AvailableTransTable = new ATStringCollection();


        #region constructors
        /// <summary>
        /// The subtype is stored in the inherited m_SubTypeUcpTap, and the use type starts as
        /// UseTcpIp, unlike the HTTP variant's Unknown.
        /// </summary>
        public UMSSMSGatewayEntryUcpTap(ATGuid a_Guid, EnSubTypeUcpTap a_subType)  : base(a_Guid)
        {
            m_GatewayType = EnGatewayType.UcpTap;
            m_SubTypeUcpTap = a_subType;
            m_UseType = EnUseType.UseTcpIp;
        }
        #endregion

        #region Conststs
        /// <summary>
        /// String values for CapiProtocol, nested so that callers write
        /// UMSSMSGatewayEntryUcpTap.CapiProtocolConst.X75 and similar.
        /// </summary>
        public class CapiProtocolConst
        {
            public const string V120 = "V.120";
            public const string X75 = "X.75";
            public const string Analog = "Analog";
        }

        #endregion

        #region Clone + CopyTo
        /// <summary>
        /// The constructor requires the subtype, so Clone passes the current m_SubTypeUcpTap.
        /// base.CopyTo then copies the inherited fields, and the overload below copies the UCP/TAP
        /// ones.
        /// </summary>
        public override UMSSMSGatewayEntry Clone()
        {
            UMSSMSGatewayEntryUcpTap _To = new UMSSMSGatewayEntryUcpTap(Guid, m_SubTypeUcpTap);
            base.CopyTo(_To);
            CopyTo(_To);
            return _To;
        }
        /// <summary>
        /// Covers every field of this class. VarConfig and the two string lists go through their
        /// own Clone() rather than being assigned by reference; the others are values or immutable
        /// strings.
        /// </summary>
        protected void CopyTo(UMSSMSGatewayEntryUcpTap a_to)
        {
            a_to.m_VarConfig = m_VarConfig.Clone();
            a_to.m_ModemName = m_ModemName;
            a_to.m_AvailableModems = m_AvailableModems.Clone();
            a_to.m_CapiProtocol = m_CapiProtocol;
            a_to.m_PhoneNumber = m_PhoneNumber;
            a_to.m_IpAddress = m_IpAddress;
            a_to.m_ListenPort = m_ListenPort;
            a_to.m_ConnectPort = m_ConnectPort;
            a_to.m_UseAuthentication = m_UseAuthentication;
            a_to.m_AccountID = m_AccountID;
            a_to.m_Password = m_Password;
            a_to.m_TransTable = m_TransTable;
            a_to.m_AvailableTransTable = m_AvailableTransTable.Clone();

        }
        #endregion

        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
            set { m_VarConfig = value; }
        }
        public string ModemName
        {
            get { return m_ModemName; }
            set { m_ModemName = value; }
        }
        /// <summary>
        /// The getter hands out the live collection and the setter replaces it; a null stored here
        /// makes CopyTo throw NullReferenceException at its Clone() call.
        /// </summary>
        public ATStringCollection AvailableModems
        {
            get { return m_AvailableModems; }
            set { m_AvailableModems = value; }
        }
        public string CapiProtocol
        {
            get { return m_CapiProtocol; }
            set { m_CapiProtocol = value; }
        }
        public string PhoneNumber
        {
            get { return m_PhoneNumber; }
            set { m_PhoneNumber = value; }
        }
        public string IpAddress
        {
            get { return m_IpAddress; }
            set { m_IpAddress = value; }
        }
        public int ListenPort
        {
            get { return m_ListenPort; }
            set { m_ListenPort = value; }
        }
        public int ConnectPort
        {
            get { return m_ConnectPort; }
            set { m_ConnectPort = value; }
        }
        public bool UseAuthentication
        {
            get { return m_UseAuthentication; }
            set { m_UseAuthentication = value; }
        }

        public string AccountID
        {
            get { return m_AccountID; }
            set { m_AccountID = value; }
        }
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
        public string TransTable
        {
            get { return m_TransTable; }
            set { m_TransTable = value; }
        }
        public ATStringCollection AvailableTransTable
        {
            get { return m_AvailableTransTable; }
            set { m_AvailableTransTable = value; }
        }
    }
    #endregion


    #region UMSSMSGateways
    /**************************************************************************/
    /// <summary>
    /// UMS SMS-Gateways Serial
    /// </summary>
    /**************************************************************************/
    [Serializable]
    public class UMSSMSGatewaysSerial : ATServerSettings
    {
        /// <summary>
        /// Holds gateway entries as untyped objects; FindGateway ignores any item that is not a
        /// UMSSMSGatewayEntry.
        /// </summary>
        private ATArrayList m_GatewayList = new ATArrayList();
        public ATArrayList GatewayList
        {
            get { return m_GatewayList; }
            set { m_GatewayList = value; }
        }

        #region constructors
        /// <summary>
        /// The guid and modification timestamp go to ATServerSettings, and the gateway list starts
        /// empty.
        /// </summary>
        public UMSSMSGatewaysSerial(ATGuid a_guid, DateTime a_modifyTimeStamp) : base(a_guid, a_modifyTimeStamp) { }
        #endregion

        #region search functions
        /// <summary>
        /// Scans the list in order and returns the first entry whose Guid equals a_guid under ==,
        /// or null when nothing matches or the list is empty; with duplicate guids, later entries
        /// are never found. Example: for the list [entry A, a string, entry B], searching B's guid
        /// skips A, skips the string because the as-cast yields null, and returns B.
        /// </summary>
        public UMSSMSGatewayEntry FindGateway(ATGuid a_guid)
        {
            foreach (Object _Entry in GatewayList)
            {
                UMSSMSGatewayEntry _GtwEntry = _Entry as UMSSMSGatewayEntry;
                if (_GtwEntry != null && _GtwEntry.Guid == a_guid)
                    return _GtwEntry;
            }
            return null;
        }
        #endregion
    }
    #endregion


    #region UMSSMSRoutingEntry
    /**************************************************************************/
    /// <summary>
    /// UMS SMS Routing - Entry per Guid
    /// </summary>
    /**************************************************************************/
    [Serializable]
    public class UMSSMSRoutingEntry
    {
        #region Member
        /// <summary>
        /// The area code is kept as text with no format check; GatewayGuid starts as
        /// ATGuid.EmptyGuid() until a gateway is assigned.
        /// </summary>
        private string m_AreaCode = "";
        private ATGuid m_GatewayGuid = ATGuid.EmptyGuid();
        #endregion

        #region properties
        public string AreaCode
        {
            get { return m_AreaCode; }
            set { m_AreaCode = value; }
        }
        /// <summary>
        /// Links the route to a gateway by guid only; resolve it with
        /// UMSSMSGatewaysSerial.FindGateway.
        /// </summary>
        public ATGuid GatewayGuid
        {
            get { return m_GatewayGuid; }
            set { m_GatewayGuid = value; }
        }
        #endregion
    }
    #endregion


    #region UMSSMSRoutingSerial
    /**************************************************************************/
    /// <summary>
    /// UMS SMS Routing 
    /// </summary>
    /**************************************************************************/
    [Serializable]
    public class UMSSMSRoutingSerial : ATServerSettings
    {
        #region Member
        /// <summary>
        /// Routing entries are stored as untyped objects; the default gateway starts as
        /// ATGuid.EmptyGuid().
        /// </summary>
        private ATArrayList m_RoutingList = new ATArrayList();
        private ATGuid m_DefaultGateway = ATGuid.EmptyGuid();
        #endregion

        #region constructors
        public UMSSMSRoutingSerial(ATGuid a_guid, DateTime a_modifyTimeStamp) : base(a_guid, a_modifyTimeStamp) { }
        #endregion

        #region properties
        public ATArrayList RoutingList
        {
            get { return m_RoutingList; }
            set { m_RoutingList = value; }
        }
        public ATGuid DefaultGateway
        {
            get { return m_DefaultGateway; }
            set { m_DefaultGateway = value; }
        }
        #endregion

        #region search functions
        /// <summary>
        /// Returns a routing entry, not a gateway: the first UMSSMSRoutingEntry whose GatewayGuid
        /// equals a_guid, or null. Area codes play no part, so when several area codes route to one
        /// gateway, only the earliest entry in the list is returned.
        /// </summary>
        public UMSSMSRoutingEntry FindGateway(ATGuid a_guid)
        {
            foreach (Object _Entry in RoutingList)
            {
                UMSSMSRoutingEntry _ItmEntry = _Entry as UMSSMSRoutingEntry;
                if (_ItmEntry != null && _ItmEntry.GatewayGuid == a_guid)
                    return _ItmEntry;
            }

            return null;
        }
        /// <summary>
        /// Returns true only when a_guid equals DefaultGateway and is not ATGuid.EmptyGuid(). The
        /// early check means an unset default, which starts as EmptyGuid, never reports a match,
        /// even for an EmptyGuid argument.
        /// </summary>
        public bool IsDefaultGateway(ATGuid a_guid)
        {
            if (a_guid == ATGuid.EmptyGuid())
                return false;
            if (m_DefaultGateway == a_guid)
                return true;
            return false;
        }
        #endregion
    }
    #endregion


    #region UMSTemplateConfigObjectSerial
    /// <summary>
    /// UMS Template Config file
    /// </summary>
    [Serializable]
    public class UMSTemplateConfigObjectSerial : ATServerSettings
    {
        /// <summary>
        /// Key/value settings map, empty at first, exposed by reference through VarConfig.
        /// </summary>
        private ATStringDictionary m_VarConfig = new ATStringDictionary();
        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
            set { m_VarConfig = value; }
        }
        private int m_ExampleInt = 0;
        /// <summary>
        /// a Int as example for MasterSetting
        /// </summary>
        public int ExampleInt
        {
            get { return m_ExampleInt; }
            set { m_ExampleInt = value; }
        }
        private string m_ExampleString = "";
        /// <summary>
        /// a String as example for MasterSetting
        /// </summary>
        public string ExampleString
        {
            get { return m_ExampleString; }
            set { m_ExampleString = value; }
        }

        #region ATServerSettings.
        /// <summary>
        /// Passes the guid and modification timestamp to ATServerSettings; the three settings keep
        /// their initial values.
        /// </summary>
        public UMSTemplateConfigObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp) : base(a_guid, a_modifyTimeStamp) { }
        #endregion
    }
    #endregion


    #region UMSTraceSerial
    /// <summary>
    /// Trace settings fall into three groups (file log, e-mail and CDR files), each with an enable
    /// flag that starts false.
    /// </summary>
    [Serializable]
    public class UMSTraceSerial : ATServerSettings
    {
        #region Member
        private bool m_EnableLogFile = false;

        private bool m_Email = false;

        private bool m_EnableCdrFiles = false;
        /// <summary>
        /// Hour and minute are plain ints starting at 0 with no range check, so values such as 25
        /// or 70 are kept as given.
        /// </summary>
        private int m_CdrTimeHr;
        private int m_CdrTimeMin;
        #endregion

        private ATStringDictionary m_VarConfig = new ATStringDictionary();
        public ATStringDictionary VarConfig
        {
            get { return m_VarConfig; }
            set { m_VarConfig = value; }
        }

        #region FileLog
        public bool EnableLogFile
        {
            get { return m_EnableLogFile; }
            set { m_EnableLogFile = value; }
        }
        /// <summary>
        /// Starts as "Debughigh", the same text as MessageLevelConst.DebugHigh; the string property
        /// does not restrict values to the constants.
        /// </summary>
        private string m_MessageLevel = "Debughigh";
        /// <summary>
        /// Level names for MessageLevel, running from Error to DebugHigh.
        /// </summary>
        public class MessageLevelConst
        {
            public const string Error = "Error";
            public const string Warning = "Warning";
            public const string Information = "Information";
            public const string Debug = "Debug";
            public const string DebugHigh = "Debughigh";
        }
        public string MessageLevel
        {
            get { return m_MessageLevel; }
            set { m_MessageLevel = value; }
        }
        /// <summary>
        /// Log directory kept as text, empty by default; no path check is made here.
        /// </summary>
        private string m_LogDir = "";
        public string LogDir
        {
            get { return m_LogDir; }
            set { m_LogDir = value; }
        }
        #endregion

        #region email
        public bool Email
        {
            get { return m_Email; }
            set { m_Email = value; }
        }
        /// <summary>
        /// The address is kept as text with no format check; the Email flag is stored separately,
        /// and the two are not tied together here.
        /// </summary>
        private string m_EmailAddress = "";
        public string EmailAddress
        {
            get { return m_EmailAddress; }
            set { m_EmailAddress = value; }
        }
        #endregion

        public bool EnableCdrFiles
        {
            get { return m_EnableCdrFiles; }
            set { m_EnableCdrFiles = value; }
        }
        public int CdrTimeHr
        {

            get { return m_CdrTimeHr; }
            set { m_CdrTimeHr = value; }
        }
        public int CdrTimeMin
        {

            get { return m_CdrTimeMin; }
            set { m_CdrTimeMin = value; }
        }
        /// <summary>
        /// CDR directory kept as text, empty by default, with no path check.
        /// </summary>
        private string m_CdrDir = "";
        public string CdrDir
        {
            get { return m_CdrDir; }
            set { m_CdrDir = value; }
        }

        #region constructors
        /// <summary>
        /// Passes the guid and modification timestamp to ATServerSettings; all trace options keep
        /// their field defaults.
        /// </summary>
        public UMSTraceSerial(ATGuid a_guid, DateTime a_modifyTimeStamp) : base(a_guid, a_modifyTimeStamp) { }
        #endregion
    }
    #endregion
}
