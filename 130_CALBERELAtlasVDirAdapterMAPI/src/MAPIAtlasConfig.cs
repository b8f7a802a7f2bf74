using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Mapi;
using System;
using System.Xml.XPath;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>Base class for access to Atlas.xml configuration data.
    ///          MAPI adapter specific values added.
    ///          Implementation as Singleton pattern.
    /// </summary>
    /// <typeparam name="TImpl"></typeparam>
    public abstract class MAPIAtlasConfig<TImpl> : MAPIAtlasConfigFunctions where TImpl : MAPIAtlasConfig<TImpl>, new()
    {
        #region XML nodes

        /// <summary>Format string for generic adapter nodes eMail:Adapter:NodeName.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterNode = @"//configuration/adapter/{0}/{1}";

        /// <summary>Format string for profile handling specific adapter nodes eMail:Adapter:profile:NodeName.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterProfileNode = @"//configuration/adapter/{0}/profile/{1}";

        /// <summary>Format string for mailbox handling specific adapter nodes eMail:Adapter:mailbox:NodeName.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterMailboxNode = @"//configuration/adapter/{0}/mailbox/{1}";

        /// <summary>Format string for MAPI handling specific adapter nodes eMail:Adapter:mapi:NodeName.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterMapiNode = @"//configuration/adapter/{0}/mapi/{1}";

        /// <summary>Format string for UI handling specific adapter nodes eMail:Adapter:ui:NodeName.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterUserInterfaceNode = @"//configuration/adapter/{0}/ui/{1}";

        /// <summary>Format string for server list adapter node eMail:Adapter:server.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterServerListNode = @"//configuration/adapter/{0}/server";

        /// <summary>Format string for server list adapter node eMail:Adapter:servers.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterServerListNode2 = @"//configuration/adapter/{0}/servers";

        /// <summary>Format string for server list adapter node eMail:Adapter:server_list.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterServerListNode3 = @"//configuration/adapter/{0}/server_list";

        /// <summary>Format string for log adapter node eMail:Adapter:log.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterLogNode = @"//configuration/adapter/{0}/log";

        /// <summary>Format string for log file adapter node eMail:Adapter:log:file.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterLogFileNode = @"//configuration/adapter/{0}/log/file";

        /// <summary>Format string for log file output directory adapter node eMail:Adapter:log:file:dir.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterLogFileOutdirNode = @"//configuration/adapter/{0}/log/file/dir";

        /// <summary>Format string for log file mailbox list adapter node eMail:Adapter:log:file:mailbox_list.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterLogFileMailboxListNode = @"//configuration/adapter/{0}/log/file/mailbox_list";

        /// <summary>Short name for format string for log file mailbox list adapter node eMail:Adapter:log:file:mailbox_list.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterLogFileMailboxListNode2 = @"//configuration/adapter/{0}/log/file/mailboxes";

        /// <summary>Format string for debug adapter nodes eMail:Adapter:debug:NodeName.
        ///          Adapter name filled within XPath constructor.
        /// </summary>
        public const string FormatAdapterDebugNode = @"//configuration/adapter/{0}/debug/{1}";

        /// <summary>
        /// Node name for server list.
        /// </summary>
        public const string NodeAdapterServer = @"Server";

        /// <summary>
        /// Node name for file mailbox access flags adapter node eMail:adapter/mailbox/Access.
        /// </summary>
        public const string NodeAdapterMailboxAccess = @"Access";

        /// <summary>
        /// Node name for filter node within mailbox node.
        /// </summary>
        public const string NodeAdapterMailboxFilter = @"filter";

        /// <summary>
        /// Node name for mailbox node within mailbox node.
        /// </summary>
        public const string NodeAdapterMailbox = @"mailbox";

        /// <summary>
        /// Node name for mailbox list node within filter node.
        /// </summary>
        public const string NodeAdapterMailboxList = @"mailbox_list";


        /// <summary>Node name for profile name node eMail:adapter:profile/Name.
        /// </summary>
        public const string NodeAdapterProfileName = @"Name";

        /// <summary>Node name for profile type node eMail:adapter:profile/Type.
        /// </summary>
        public const string NodeAdapterProfileType = @"Type";

        /// <summary>Node name for create persistent profile type node eMail:adapter:profile/CreatePersistent.
        /// </summary>
        public const string NodeAdapterCreatePersistentProfileType = @"CreatePersistent";

        /// <summary>Node name for mapi function flags CreateStoreEntryID node eMail:adapter:mapi:CreateStoreEntryID.
        /// </summary>
        public const string NodeCreateStoreEntryID = @"CreateStoreEntryID";

        /// <summary>Node name for mapi function flags OpenMsgStore node eMail:adapter:mapi:OpenMsgStore.
        /// </summary>
        public const string NodeOpenMsgStore = @"OpenMsgStore";

        /// <summary>Node name for logging path node eMail:adapter:log:file:dir.
        /// </summary>
        public const string NodeDirectoryShort = @"dir";

        /// <summary>Node name for flags attribute eMail:adapter:mapi:NodeCreateStoreEntryID
        ///                                  eMail:adapter:mapi:OpenMsgStore.
        /// </summary>
        public const string AttrFlags = @"Flags";

        /// <summary>Node name for log level attribute eMail:adapter:log/Level.
        /// </summary>
        public const string AttrLevel = @"Level";

        /// <summary>
        /// Node name for enabled attribute eMail:adapter:log:file/Enable.
        /// </summary>
        public const string AttrEnable = @"Enable";

        /// <summary>
        /// Node name for enabled attribute eMail:adapter:mailbox/mailbox_list/Enabled.
        /// </summary>
        public const string AttrEnabled = @"Enabled";

        /// <summary>
        /// Node attribute name for mail match type eMail:adapter:mailbox/mailboxes/MatchType.
        /// </summary>
        public const string AttrMatchType = @"MatchType";

        /// <summary>
        /// Node attribute name for mail match type eMail:adapter:mailbox/mailboxes/Match.
        /// </summary>
        public const string AttrMatchType2 = @"Match";

        /// <summary>Node name for mapi type (Outlook | OutlookX64 | Exchange) eMail:adapter:mapi:Type.
        /// </summary>
        public const string NodeAdapterMapiType = @"Type";

        /// <summary>Node name for mapi pid resolution subnode eMail:adapter:mapi:pid.
        /// </summary>
        public const string NodeAdapterMapiPid = @"pid";

        /// <summary>Node name for debug self test eMail:adapter:debug:self_test.
        /// </summary>
        public const string NodeAdapterDebugSelfTest = @"self_test";

        /// <summary>Node name for pid resolution type attribute eMail:adapter:mapi:pid/ResolutionType.
        /// </summary>
        public const string AttrMapiPidResolutionType = @"ResolutionType";

        /// <summary>Value for cached pid resolution type as alternative.
        /// </summary>
        public const string ValueMapiPidResolutionCached = @"CachedPidResolution";

        /// <summary>Value for default late pid resolution type.
        /// </summary>
        public const string ValueMapiPidResolutionLate = @"LatePidResolution";

        /// <summary>Short value for cached pid resolution type as alternative.
        /// </summary>
        public const string ValueMapiPidResolutionCachedShort = @"Cached";

        /// <summary>Short value for late pid resolution type.
        /// </summary>
        public const string ValueMapiPidResolutionLateShort = @"Late";
        #endregion

        #region Enum values
        /// <summary>String format for ProfileTypes.
        /// </summary>
        public const string ProfileTypeMatches = @"01234";

        /// <summary>Undefined ProfileType value.
        /// </summary>
        public const int ProfileTypeUndefined = 0;

        /// <summary>Create temporary profile ProfileType value.
        /// </summary>
        public const int ProfileTypeCreateTemporary = 1;

        /// <summary>Create persistent profile ProfileType value.
        /// </summary>
        public const int ProfileTypeCreatePersistent = 2;

        /// <summary>Use existent profile ProfileType value.
        ///          - if given profile not available the adapter creation failed.
        /// </summary>
        public const int ProfileTypeUseExisting = 3;

        /// <summary>Use system default profile ProfileType value.
        /// </summary>
        public const int ProfileTypeUseDefault = 4;

        /// <summary>String format for createpersistant ProfileTypes.
        /// </summary>
        public const string CreatePersistentProfileTypeMatches = @"012";

        /// <summary>Undefined create persistent ProfileType value.
        /// </summary>
        public const int CreatePersistentProfileTypeUndefined = 0;

        /// <summary>Only create persistent if given profile not existent.
        /// </summary>
        public const int CreatePersistentProfileTypeCheckExistent = 1;

        /// <summary>Always create persistent profile before connect.
        ///          - If already one available this will be overwritten.
        /// </summary>
        public const int CreatePersistentProfileTypeCreateAlways = 2;
        #endregion

        #region Instance handling
        #region locals

        private readonly object m_lock = new object();
        private string[] m_args;
        private String m_localConfigPath;
        private string m_LastError;
        private string m_ProfileName;
        private int m_ProfileTypeInt;
        private ATMAPIProfileType m_profileType;
        private int m_CreatePersistentProfileType;
        private ATMapiSupportType m_mapiType;
        private MAPIPidResolutionType m_pidResolutionType;
        private bool m_executeDebugSelfTest;
        private int m_nCreateStoreEntryIDFlags;
        private int m_nOpenMsgStoreFlags;
        private Dictionary<String, String> m_serverList;
        private ATLogLevel? m_logLevel;
        private bool m_fileLogEnabled;
        private string m_fileLogDirectory;
        private MapiMatchType m_fileLogMailboxMatchType;
        private Dictionary<String, String> m_fileLogMailboxList;
        #endregion
        #region Constructor
        /// <summary>Construct a new instance.
        /// </summary>
        protected MAPIAtlasConfig() { }
        #endregion
        #region over rideable

        /// <summary>Overridable default log level attribute value for missing adapter configurations.
        /// </summary>
        /// <returns></returns>
        protected virtual ATLogLevel GetDefaultLogLevel () {
            // Matches the level set by clear(), so a missing configuration and an unread level
            // agree unless this is overridden.
            return ATLogLevel.Warning;
        }

        /// <summary>Overridable method for differenet adapter specific initialization.
        /// </summary>
        /// <param name="navigator"></param>
        /// <returns>bool.</returns>
        protected virtual bool addAdapterInitialization (XPathNavigator navigator) {
            return true;
        }
        /// <summary>select XPath navigator(node) for adapter specific node.
        /// </summary>
        /// <param name="navigator">Main XPath navigator.</param>
        /// <param name="nodeName">Adapter specific node for configuration.</param>
        /// <returns></returns>
        protected virtual XPathNavigator selectProfileNode (XPathNavigator navigator, string nodeName) {
            // An empty node name returns null, so callers must check the result before use.
            if (string.IsNullOrEmpty (nodeName)) {
                return null;
            }
            string l_ssnode = string.Format (FormatAdapterProfileNode, getAdapterName (), nodeName);
            return navigator.SelectSingleNode (l_ssnode);
        }
        /// <summary>select XPath navigator(node) for adapter specific node.
        /// </summary>
        /// <param name="navigator">Main XPath navigator.</param>
        /// <param name="nodeName">Adapter specific node for configuration.</param>
        /// <returns></returns>
        protected virtual XPathNavigator selectMailboxNode (XPathNavigator navigator, string nodeName) {
            if (string.IsNullOrEmpty(nodeName)) {
                return null;
            }
            string l_ssnode = string.Format (FormatAdapterMailboxNode, getAdapterName (), nodeName);
            return navigator.SelectSingleNode (l_ssnode);
        }

        /// <summary>select XPath navigator(node) for adapter specific node.
        /// </summary>
        /// <param name="navigator">Main XPath navigator.</param>
        /// <param name="nodeName">Adapter specific node for configuration.</param>
        /// <returns></returns>
        protected virtual XPathNavigator selectUINode (XPathNavigator navigator, string nodeName) {
            if (string.IsNullOrEmpty (nodeName)) {
                return null;
            }
            string l_ssnode = string.Format (FormatAdapterUserInterfaceNode, getAdapterName (), nodeName);
            return navigator.SelectSingleNode (l_ssnode);
        }
        /// <summary>Overridable getter for specific adapter name.
        /// </summary>
        /// <returns></returns>
        protected abstract string getAdapterName ();

        #endregion
        #region readonly accessors

        /// <summary>
        /// Gets last read error. 
        /// </summary>
        public string LastError {
            get {
                return m_LastError;
            }
        }
        /// <summary>
        /// Gets ProfileName.
        /// </summary>
        public string ProfileName {
            get {
                lock (m_lock) {
                    return m_ProfileName;
                }
            }
        }

        /// <summary>Gets ProfileTypeInt value of profile type.
        /// </summary>
        public int ProfileTypeInt {
            get {
                lock (m_lock) {
                    return m_ProfileTypeInt;
                }
            }
        }

        /// <summary>Gets ProfileType.
        /// </summary>
        public ATMAPIProfileType ProfileType {
            get {
                lock (m_lock) {
                    return m_profileType;
                }
            }
        }

        /// <summary>Gets create persistent profile type.
        /// </summary>
        public int CreatePersistentProfileType {
            get {
                lock (m_lock) {
                    return m_CreatePersistentProfileType;
                }
            }
        }

        /// <summary>Gets MAPI type.
        /// </summary>
        public ATMapiSupportType MapiType {
            get {
                lock (m_lock) {
                    return m_mapiType;
                }
            }
        }

        /// <summary>Gets PidResolutionType.
        /// </summary>
        public MAPIPidResolutionType PidResolutionType {
            get {
                lock (m_lock) {
                    return m_pidResolutionType;
                }
            }
        }

        /// <summary>
        /// Gets/sets CreateStoreEntryIDFlags value.
        /// </summary>
        public int CreateStoreEntryIDFlags {
            get {
                return m_nCreateStoreEntryIDFlags;
            }
            set {
                m_nCreateStoreEntryIDFlags = value;
            }
        }

        /// <summary>
        /// Gets/sets OpenMsgStoreFlags value.
        /// </summary>
        public int OpenMsgStoreFlags {
            get {
                return m_nOpenMsgStoreFlags;
            }
            set {
                m_nOpenMsgStoreFlags = value;
            }
        }

        /// <summary>Gets server list.
        /// </summary>
        public Dictionary<String, String> ServerList {
            get {
                lock (m_lock) {
                    // The stored dictionary itself is returned, so changes by a caller alter the
                    // shared configuration; use GetServerListClone for a private copy.
                    return m_serverList;
                }
            }
            protected set {
                lock (m_lock) {
                    m_serverList = value;
                }
            }
        }
        /// <summary>
        /// Get clone of Server list dictionary.
        /// </summary>
        /// <returns>Filled Dictionary of string.</returns>
        public Dictionary<String, String> GetServerListClone () {
            // Reads the field without m_lock, unlike the ServerList property; the returned copy
            // can be changed without touching the stored list.
            return Clone (m_serverList);
        }
        /// <summary>
        /// Gets ExecuteDebugSelfTest value. 
        /// </summary>
        public bool ExecuteDebugSelfTest {
            get {
                return m_executeDebugSelfTest;
            }
        }

        /// <summary>Gets LogLevel.
        /// </summary>
        public ATLogLevel? LogLevel {
            get {
                return m_logLevel;
            }
        }

        /// <summary>Gets flag of logging activation.
        /// </summary>
        public bool FileLogEnabled {
            get {
                return m_fileLogEnabled;
            }
        }

        /// <summary>Gets optional log output directory.
        /// </summary>
        public string FileLogDirectory {
            get {
                return m_fileLogDirectory;
            }
        }
        /// <summary>
        /// Gets MapiMatchType.
        ///</summary>
        public MapiMatchType MailboxMatchType {
            get {
                return m_fileLogMailboxMatchType;
            }
        }
        /// <summary>
        /// Get clone of FileLogMailboxList dictionary.
        /// </summary>
        /// <returns>Filled Dictionary of string.</returns>
        public Dictionary<String, String> GetFileLogMailboxListClone () {
            // Reads the field without m_lock, unlike the FileLogMailboxList property; the returned
            // copy can be changed without touching the stored list.
            return Clone (m_fileLogMailboxList);
        }
        /// <summary>
        /// Gets/sets dictionary of log mailbox list.
        /// </summary>
        public Dictionary<String, String> FileLogMailboxList {
            get {
                lock (m_lock) {
                    return m_fileLogMailboxList;
                }
            }
            protected set {
                lock (m_lock) {
                    m_fileLogMailboxList = value;
                }
            }
        }
        #endregion
        #region methods


        /// <summary>
        /// Check for some dependencies and initialize the profiles more consistently.
        /// </summary>
        /// <returns>If was some changes return true otherwise false.</returns>
        public bool CheckProfileSettingsForConsistency () {
            // A missing profile name makes UseExisting impossible, so it is downgraded to
            // UseDefault; UseDefault then always discards any name, so ProfileName is null
            // whenever ProfileType is UseDefault.
            lock (m_lock) {
                if (string.IsNullOrEmpty (m_ProfileName) &&
                    ATMAPIProfileType.UseExisting == m_profileType) {
                    m_profileType = ATMAPIProfileType.UseDefault;
                }
                if (ATMAPIProfileType.UseDefault == m_profileType) {
                    m_ProfileName = null;
                }
            }
            // Always returns true, even when nothing was changed.
            return true;
        }
        #endregion
        #region singleton methods

        // This class is a singleton!!! - see URL
        // https://stackoverflow.com/questions/11898268/how-to-implement-a-singleton-in-c
        // this means we need to take control over the instantiaton of the class.
        // The strategy we implement here is called "lazy" instantiation, i.e. the instance will
        // be instatiated the first time the Instance property is evaluated.

        private static readonly Object s_lock = new Object ();
        private static TImpl s_instance = default(TImpl);

        /// <summary>
        /// Builds a separate instance that is not stored as the singleton; it reads only the main
        /// configuration file and never the local file selected by -adn:.
        /// </summary>
        public static TImpl CreateInstance () {
            TImpl l_instance = new TImpl ();
            l_instance.initialize ();
            l_instance.CheckProfileSettingsForConsistency ();
            return l_instance;
        }

        /// <summary>Gets instance.
        /// </summary>
        public static TImpl Instance {
            get {
                // Args and the local-config callback are only honoured by the call that creates
                // the instance; every later call, including this one, returns the existing
                // instance and ignores its arguments.
                return getInstance (null, null);
            }
        }
        public static TImpl GetInstance (String[] a_args, Func<ATLogLevel?, bool> a_fnSetLocalConfig) {
            return getInstance (a_args, a_fnSetLocalConfig);
        }
        /// <summary>Force reload of instance.
        ///          Usefull if the configuration file was changed.
        /// </summary>
        /// <returns>New instance.</returns>
        protected static TImpl ReloadInstance () {
            // Clearing the field outside s_lock lets the next getInstance build a new instance;
            // callers holding the old instance keep its values.
            s_instance = default(TImpl);
            return getInstance (null, null);
        }
        /// <summary>Save given args to instance.
        /// </summary>
        protected String[] Args {
            get {
                return m_args;
            }
            set {
                // Write-once: once non-null, later assignments are ignored.
                if (null != m_args) {
                    return;
                }
                m_args = value;
            }
        }
        /// <summary>Save given executing path to instance.
        /// </summary>
        protected String LocalConfigPath {
            get {
                return m_localConfigPath;
            }
            set {
                // Write-once: once set to a non-blank path, later assignments are ignored.
                if (!string.IsNullOrWhiteSpace (m_localConfigPath)) {
                    return;
                }
                m_localConfigPath = value;
            }
        }

        /// <summary>
        /// Get the -adn: parameter to distinct folder for different atlas configurtions.
        /// </summary>
        /// <returns></returns>
        protected String GetArgAdapterDisplayName () {
            return GetArgValue ("-adn:", Args);
        }
        /// <summary>Evaluate singleton instance.
        /// </summary>
        /// <param name="a_fnSetLocalConfig">Delegate for logging local config paths.</param>
        /// <returns></returns>
        private static TImpl getInstance (String[] a_args, Func<ATLogLevel?, bool> a_fnSetLocalConfig) {
            TImpl l_instance = s_instance;
            // The first read skips the lock; only when no instance exists is the lock taken and
            // the field checked again, so concurrent first callers build one instance. The cast to
            // Object makes the null test work for any TImpl.
            if (null == (Object) l_instance) {
                lock (MAPIAtlasConfig<TImpl>.s_lock) {
                    if (null == (Object) s_instance) {
                        TImpl l_tempinstance = new TImpl ();
                        // Args is write-once, so it must be set on the fresh instance before
                        // initializeEx reads the -adn: argument through GetArgAdapterDisplayName.
                        l_tempinstance.Args = a_args;
                        // The instance is published only after initializeEx has run, so a thread
                        // passing the unlocked check never receives a half-read configuration.
                        l_tempinstance.initializeEx (a_fnSetLocalConfig);
                        l_tempinstance.CheckProfileSettingsForConsistency ();
                        s_instance = l_tempinstance;
                    }
                    l_instance = s_instance;
                }
            }
            return l_instance;
        }

        /// <summary>Initialize the instance for data gathering from Atlas.xml
        ///          Config only evaluated within an adpater from ConfigPath name.
        /// </summary>
        private void readConfigFile () {
            lock (m_lock) {
                initialize ();
            }
        }

        /// <summary>Initialize the instance for data gathering from Atlas.xml
        ///          Reads the configuration from applicationpath/atlas.xml.
        /// </summary>
        private void initialize () {
            String l_sAtlasXmlPath = getAtlasConfigFileByLoaderServices (out m_LastError);

            initialize (l_sAtlasXmlPath);
        }

        /// <summary>Initialize extended the instance for data gathering from Atlas.xml
        ///          If -adn Adapter/DisplayName: is set, an alternative configuration file local.xml
        ///          will be expected to be in a local folder with the name of the VDirDto.EnvAdn value.
        /// </summary>
        private void initializeEx (Func<ATLogLevel?, bool> a_fnSetLocalConfig) {
            // LocalConfigPath is write-once, so a value set earlier on this instance is kept and
            // this assignment has no effect.
            LocalConfigPath = GetAtlasConfigByLocalConfigFile (GetArgAdapterDisplayName ());
            // With no local file, the configuration path from the loader services is used and the
            // callback is not invoked.
            if (string.IsNullOrWhiteSpace (LocalConfigPath)) {
                initialize ();
            } else {
                initialize (LocalConfigPath);
                try {
                    // The callback receives the log level read from the local file; any exception
                    // it throws is swallowed so a logging failure cannot stop the instance from
                    // being created.
                    a_fnSetLocalConfig?.Invoke (m_logLevel);
                } catch { }
            }
        }
        /// <summary>Initialize the instance for data gathering from Atlas.xml.
        /// </summary>
        private void initialize (String sAtlasXmlPath) {
            string ssnode;
            string sValue;
            bool bValue;

            // Every field is reset first so values from an earlier read never mix with the new
            // file.
            clear ();
            try {
                // Atlas.xml found => lets parse this
                XPathDocument conf = new XPathDocument (sAtlasXmlPath);
                XPathNavigator navigator = conf.CreateNavigator ();

                // get XML data
                ssnode = string.Format (FormatAdapterProfileNode, getAdapterName (), NodeAdapterProfileName);
                getValue (navigator.SelectSingleNode (ssnode), out m_ProfileName);

                ssnode = string.Format (FormatAdapterProfileNode, getAdapterName (), NodeAdapterProfileType);
                getValue (navigator.SelectSingleNode (ssnode), out sValue);
                // The integer is parsed first and then converted, so an unrecognised string leaves
                // both ProfileTypeInt and ProfileType at their undefined values.
                tryParseProfileType (sValue, out m_ProfileTypeInt);
                tryConvertProfileType (m_ProfileTypeInt, out m_profileType);

                ssnode = string.Format (FormatAdapterProfileNode, getAdapterName (), NodeAdapterCreatePersistentProfileType);
                getValue (navigator.SelectSingleNode (ssnode), out sValue);
                tryParseCreatePersistentProfileType (sValue, out m_CreatePersistentProfileType);

                ssnode = string.Format (FormatAdapterMapiNode, getAdapterName (), NodeAdapterMapiType);
                getValue (navigator.SelectSingleNode (ssnode), out sValue);
                tryParseMapiType (sValue, out m_mapiType);

                ssnode = string.Format (FormatAdapterMapiNode, getAdapterName (), NodeAdapterMapiPid);
                getAttribute (navigator.SelectSingleNode (ssnode), AttrMapiPidResolutionType, out sValue);
                tryParsePidResolutionType (sValue, out m_pidResolutionType);

                ssnode = string.Format (FormatAdapterDebugNode, getAdapterName (), NodeAdapterDebugSelfTest);
                getValue (navigator.SelectSingleNode (ssnode), out bValue);
                m_executeDebugSelfTest = bValue;

                // These three readers catch their own exceptions, so a failure in one leaves the
                // settings read so far intact.
                initializeCreateStoreEntryIDFlags (navigator);
                initializeOpenMsgStoreFlags (navigator);
                initServerListSettings (navigator);

                // InitializeLogging catches its own exceptions and falls back to the default
                // level, so a broken log section does not clear the profile settings.
                InitializeLogging (navigator);
                // additional adapter specific handling.
                addAdapterInitialization (navigator);
            } catch {
                clear ();
            }
        }

        /// <summary>
        /// Initialize logging settings.
        /// </summary>
        /// <param name="navigator">XPath navigation helper class.</param>
        protected virtual void InitializeLogging (XPathNavigator navigator) {
            try {
                string ssnode;
                string sValue;
                bool bValue;

                // for level initialization
                ssnode = string.Format (FormatAdapterLogNode, getAdapterName ());
                // A present Level attribute is mapped through GetLogLevel; an unknown value there
                // also yields the default level.
                if (getAttribute (navigator.SelectSingleNode (ssnode), AttrLevel, out sValue)) {
                    m_logLevel = GetLogLevel (sValue);
                } else {
                    m_logLevel = GetDefaultLogLevel ();
                }

                ssnode = string.Format (FormatAdapterLogFileNode, getAdapterName ());
                // FileLogEnabled keeps its cleared value false unless an Enable attribute parses
                // as a boolean.
                if (getAttribute (navigator.SelectSingleNode (ssnode), AttrEnable, out bValue)) {
                    m_fileLogEnabled = bValue;
                }
                ssnode = string.Format (FormatAdapterLogFileOutdirNode, getAdapterName ());
                // An empty or whitespace-only dir element leaves FileLogDirectory null.
                if (getValue (navigator.SelectSingleNode (ssnode), out sValue) && !string.IsNullOrWhiteSpace (sValue)) {
                    m_fileLogDirectory = sValue;
                }

                InitializeFileLogMailboxList (navigator);

            } catch {
                // The level falls back to the default, but file-log fields already read before the
                // failure are kept.
                m_logLevel = GetDefaultLogLevel ();
            }
        }
        /// <summary>Initialize the create store entry id flags.
        /// </summary>
        /// <param name="navigator">XPath navigation helper class.</param>
        protected void initializeCreateStoreEntryIDFlags (XPathNavigator navigator) {
            try {
                m_nCreateStoreEntryIDFlags = 0;

                XPathNavigator l_flagsNavigator;
                int nValue;

                // The flags node is looked up under configuration/mapi first and under
                // configuration/exchange/mapi only if the first is absent; both are global rather
                // than per adapter.
                l_flagsNavigator = navigator.SelectSingleNode (getMapiFunctionFlagsSubnode (NodeCreateStoreEntryID));
                if (null == l_flagsNavigator) {
                    l_flagsNavigator = navigator.SelectSingleNode (getMapiFunctionFlagsSubnode2 (NodeCreateStoreEntryID));
                }

                // A null navigator from both lookups is passed on; the flags stay 0 when no
                // attribute is read.
                if (getAttribute (l_flagsNavigator, AttrFlags, out nValue)) {
                    m_nCreateStoreEntryIDFlags = nValue;
                }

                // Negative values are clamped to 0, so the flags are always non-negative after
                // reading.
                if (m_nCreateStoreEntryIDFlags < 0) {
                    m_nCreateStoreEntryIDFlags = 0;
                }

            } catch {
                m_nCreateStoreEntryIDFlags = 0;
            }
        }

        /// <summary>Initialize the open msg store flags.
        /// </summary>
        /// <param name="navigator">XPath navigation helper class.</param>
        protected void initializeOpenMsgStoreFlags (XPathNavigator navigator) {
            try {
                m_nOpenMsgStoreFlags = 0;

                XPathNavigator l_flagsNavigator;
                int nValue;

                // Same lookup order as for CreateStoreEntryID: configuration/mapi first, then
                // configuration/exchange/mapi.
                l_flagsNavigator = navigator.SelectSingleNode (getMapiFunctionFlagsSubnode (NodeOpenMsgStore));
                if (null == l_flagsNavigator) {
                    l_flagsNavigator = navigator.SelectSingleNode (getMapiFunctionFlagsSubnode2 (NodeOpenMsgStore));
                }

                if (getAttribute (l_flagsNavigator, AttrFlags, out nValue)) {
                    m_nOpenMsgStoreFlags = nValue;
                }

                // Negative values are clamped to 0, so the flags are always non-negative after
                // reading.
                if (m_nOpenMsgStoreFlags < 0) {
                    m_nOpenMsgStoreFlags = 0;
                }

            } catch {
                m_nOpenMsgStoreFlags = 0;
            }
        }

        /// <summary>
        /// Take subnode path of mapi functions node.
        /// </summary>
        /// <param name="subNode">Node value.</param>
        /// <returns>Concatenated path.</returns>
        protected String getMapiFunctionFlagsSubnode (String subNode) {
            return string.Format (@"//configuration/mapi/{0}", subNode);
        }

        /// <summary>
        /// Take subnode path of mapi functions node.
        /// </summary>
        /// <param name="subNode">Node value.</param>
        /// <returns>Concatenated path.</returns>
        protected String getMapiFunctionFlagsSubnode2 (String subNode) {
            return string.Format (@"//configuration/exchange/mapi/{0}", subNode);
        }

        /// <summary>Clear local data.
        /// </summary>
        protected void clear () {
            m_ProfileName = null;
            m_ProfileTypeInt = ProfileTypeUndefined;
            m_profileType = default(ATMAPIProfileType);
            m_CreatePersistentProfileType = CreatePersistentProfileTypeUndefined;
            m_mapiType = ATMapiSupportType.Undefined;
            // mapi function flags
            m_nCreateStoreEntryIDFlags = 0;
            m_nOpenMsgStoreFlags = 0;
            // logging
            m_logLevel = ATLogLevel.Warning;
            m_fileLogEnabled = false;
            m_fileLogDirectory = null;
            // file log mailboxes
            m_fileLogMailboxMatchType = MapiMatchType.Contains;
            m_fileLogMailboxList = null;

            m_executeDebugSelfTest = false;
        }

        /// <summary>
        /// Take an string an convert this to existent loglevel otherwiese set default log level.
        /// </summary>
        /// <param name="a_level">Best effort log level, maybe null.</param>
        /// <returns>Found log level or default.</returns>
        protected ATLogLevel GetLogLevel (string a_level) {
            ATLogLevel l_loglevel = GetDefaultLogLevel ();
            if (string.IsNullOrEmpty (a_level)) {
                return l_loglevel;
            }
            // Matching is case-insensitive; "warn" and "warning" both map to Warning, and any
            // unknown text gives the overridable default level.
            switch (a_level.ToLower ()) {
            case "debughigh":
                return ATLogLevel.DebugHigh;
            case "debug":
                return ATLogLevel.Debug;
            case "info":
                return ATLogLevel.Information;
            case "warn":
            case "warning":
                return ATLogLevel.Warning;
            case "error":
                return ATLogLevel.Error;
            }
            return l_loglevel;
        }
        /// <summary>
        /// Take mapi match type string an convert it
        /// </summary>
        /// <param name="a_matchType"></param>
        /// <returns></returns>
        protected static MapiMatchType GetMatchType (string a_matchType) {
            MapiMatchType l_matchType = MapiMatchType.Contains;
            if (string.IsNullOrEmpty (a_matchType)) {
                return l_matchType;
            }
            // Matching is case-insensitive; "exact" and "exactmatch" both map to ExactMatch, and
            // unknown text gives Contains.
            switch (a_matchType.ToLower ()) {
            case "contains":
                return MapiMatchType.Contains;
            case "exactmatch":
            case "exact":
                return MapiMatchType.ExactMatch;
            case "none":
                return MapiMatchType.None;
            }
            return l_matchType;
        }

        /// <summary>Parse given string to internal value for profile type definition.
        ///          Also adoption from older DLL configuration style.
        /// </summary>
        /// <param name="sProfileType">Given old profile type string.</param>
        /// <param name="nProfileType">Updated new int value.</param>
        /// <returns>True if success otherwise false.</returns>
        private bool tryParseProfileType (string sProfileType, out int nProfileType) {
            nProfileType = ProfileTypeUndefined;
            if (string.IsNullOrEmpty (sProfileType)) {
                return false;
            }
            int l_idx;
            // old indexvalue as char
            if (1 == sProfileType.Length) {
                char l_value = sProfileType[0];
                l_idx = ProfileTypeMatches.IndexOf (l_value);
                if (l_idx > -1) {
                    nProfileType = l_idx;
                    return true;
                }
            }
            string l_sProfileType = sProfileType.ToLower ();
            // two chars code
            if (2 == sProfileType.Length) {
                if (0 == string.Compare (l_sProfileType, "ct")) {
                    nProfileType = ProfileTypeCreateTemporary;
                    return true;
                }
                if (0 == string.Compare (l_sProfileType, "cp")) {
                    nProfileType = ProfileTypeCreatePersistent;
                    return true;
                }
                if (0 == string.Compare (l_sProfileType, "ue")) {
                    nProfileType = ProfileTypeUseExisting;
                    return true;
                }
                if (0 == string.Compare (l_sProfileType, "ud")) {
                    nProfileType = ProfileTypeUseDefault;
                    return true;
                }
                return false;
            }
            // long name
            if (0 == string.Compare (l_sProfileType, "createtemporary")) {
                nProfileType = ProfileTypeCreateTemporary;
                return true;
            }
            if (0 == string.Compare (l_sProfileType, "createpersistent")) {
                nProfileType = ProfileTypeCreatePersistent;
                return true;
            }
            if (0 == string.Compare (l_sProfileType, "useexisting")) {
                nProfileType = ProfileTypeUseExisting;
                return true;
            }
            if (0 == string.Compare (l_sProfileType, "usedefault")) {
                nProfileType = ProfileTypeUseDefault;
                return true;
            }
            return false;
        }

        /// <summary>Parse given string to internal value for profile type definition.
        ///          Also adoption from older DLL configuration style.
        /// </summary>
        /// <param name="sProfileType">Given old profile type string.</param>
        /// <param name="nProfileType">Updated new int value.</param>
        /// <returns>True if success otherwise false.</returns>
        private bool tryParseCreatePersistentProfileType (string sProfileType, out int nProfileType) {
            nProfileType = CreatePersistentProfileTypeUndefined;
            if (string.IsNullOrEmpty (sProfileType)) {
                return false;
            }
            int l_idx;
            // old indexvalue as char
            if (1 == sProfileType.Length) {
                char l_value = sProfileType[0];
                l_idx = CreatePersistentProfileTypeMatches.IndexOf (l_value);
                if (l_idx > -1) {
                    nProfileType = l_idx;
                    return true;
                }
            }
            string l_sProfileType = sProfileType.ToLower ();
            // two chars code
            if (2 == sProfileType.Length) {
                if (0 == string.Compare (l_sProfileType, "ce")) {
                    nProfileType = CreatePersistentProfileTypeCheckExistent;
                    return true;
                }
                if (0 == string.Compare (l_sProfileType, "ca")) {
                    nProfileType = CreatePersistentProfileTypeCreateAlways;
                    return true;
                }
                return false;
            }
            // long name
            if (0 == string.Compare (l_sProfileType, "checkexistent")) {
                nProfileType = CreatePersistentProfileTypeCheckExistent;
                return true;
            }
            if (0 == string.Compare (l_sProfileType, "createalways")) {
                nProfileType = CreatePersistentProfileTypeCreateAlways;
                return true;
            }
            return false;
        }

        /// <summary>Parse given string to internal value for MAPI type definition.
        ///          Also adoption from older DLL configuration style.
        /// </summary>
        /// <param name="sMapiType">Given old MAPI type string.</param>
        /// <param name="mapiType">Updated new ATMapiSupportType value.</param>
        /// <returns>True if success otherwise false.</returns>
        protected static bool tryParseMapiType (string sMapiType, out ATMapiSupportType mapiType) {
            mapiType = ATMapiSupportType.Undefined;
            if (string.IsNullOrEmpty (sMapiType)) {
                return false;
            }
            // Matching is case-insensitive; unknown text leaves Undefined and returns false.
            string l_sMapiType = sMapiType.ToLower ();

            if (0 == string.Compare (l_sMapiType, "exchange")) {
                mapiType = ATMapiSupportType.Exchange;
                return true;
            }
            if (0 == string.Compare (l_sMapiType, "outlook")) {
                mapiType = ATMapiSupportType.Outlook;
                return true;
            }
            if (0 == string.Compare (l_sMapiType, "outlookx64")) {
                mapiType = ATMapiSupportType.OutlookX64;
                return true;
            }
            return false;
        }

        /// <summary>Parse given string to internal value for MAPI Pid resolution type definition.
        /// </summary>
        /// <param name="sResolutionType">Pid resolution string value.</param>
        /// <param name="resolutionType">Updated new MAPIPidResolutionType value.</param>
        /// <returns>True if success otherwise false.</returns>
        protected static bool tryParsePidResolutionType (string sResolutionType, out MAPIPidResolutionType resolutionType) {
            resolutionType = MAPIPidResolutionType.Default;
            if (string.IsNullOrEmpty (sResolutionType)) {
                return false;
            }
            string l_sResolution = sResolutionType.ToLower ();

            // Both the long and the short name select each resolution type; unknown text leaves
            // Default and returns false.
            if (0 == string.Compare (l_sResolution, ValueMapiPidResolutionCached.ToLower ())) {
                resolutionType = MAPIPidResolutionType.CachedPidResolution;
                return true;
            }
            if (0 == string.Compare (l_sResolution, ValueMapiPidResolutionCachedShort.ToLower ())) {
                resolutionType = MAPIPidResolutionType.CachedPidResolution;
                return true;
            }
            if (0 == string.Compare (l_sResolution, ValueMapiPidResolutionLate.ToLower ())) {
                resolutionType = MAPIPidResolutionType.LatePidResolution;
                return true;
            }
            if (0 == string.Compare (l_sResolution, ValueMapiPidResolutionLateShort.ToLower ())) {
                resolutionType = MAPIPidResolutionType.LatePidResolution;
                return true;
            }
            return false;
        }

        /// <summary>Private not overrideable method to get server list.
        /// </summary>
        /// <param name="a_navigator"></param>
        private void initServerListSettings (XPathNavigator a_navigator) {
            string ssnode;
            string sValue;
            XPathNavigator l_navigator;

            Dictionary<String, String> l_serverList = null;
            try {
                // The list element may be named server, servers or server_list; the first one
                // found wins and later names are not consulted.
                ssnode = string.Format (FormatAdapterServerListNode, getAdapterName ());
                l_navigator = a_navigator.SelectSingleNode (ssnode);
                if (null == l_navigator) {
                    ssnode = string.Format (FormatAdapterServerListNode2, getAdapterName ());
                    l_navigator = a_navigator.SelectSingleNode (ssnode);
                    if (null == l_navigator) {
                        ssnode = string.Format (FormatAdapterServerListNode3, getAdapterName ());
                        l_navigator = a_navigator.SelectSingleNode (ssnode);
                    }
                }
                if (null != l_navigator) {
                    // Every child node except comments is read, including text nodes; children
                    // whose value is empty are dropped by add().
                    XPathNodeIterator l_iterServers = l_navigator.SelectChildren (XPathNodeType.All);
                    if (null != l_iterServers) {
                        l_serverList = new Dictionary<String, String> ();
                        foreach (var node in l_iterServers) {
                            XPathNavigator l_navChild = node as XPathNavigator;
                            if (null != l_navChild && XPathNodeType.Comment != l_navChild.NodeType) {
                                getValue (l_navChild, out sValue);
                                add (sValue, l_serverList);
                            }
                        }
                        // With no list element the field stays null, which differs from an empty
                        // dictionary for an element without usable children.
                        m_serverList = l_serverList;
                    }
                }
            } catch {
                // A failure while reading discards the whole list rather than keeping the entries
                // added so far.
                m_serverList = null;
            }
        }

        /// <summary>
        /// Overridable initialization for file log mailbox list.
        /// </summary>
        /// <param name="a_navigator">XPath navigator.</param>
        protected virtual void InitializeFileLogMailboxList (XPathNavigator a_navigator) {
            string ssnode;
            string sValue;
            XPathNavigator l_navigator;

            Dictionary<String, String> l_fileLogMailboxList = null;
            try {
                // The element may be named mailbox_list or mailboxes; mailbox_list is preferred.
                ssnode = string.Format (FormatAdapterLogFileMailboxListNode, getAdapterName ());
                l_navigator = a_navigator.SelectSingleNode (ssnode);
                if (null == l_navigator) {
                    ssnode = string.Format (FormatAdapterLogFileMailboxListNode2, getAdapterName ());
                    l_navigator = a_navigator.SelectSingleNode (ssnode);
                }
                if (null != l_navigator) {
                    XPathNodeIterator l_iterFileLogMailboxes = l_navigator.SelectChildren (XPathNodeType.All);
                    if (null != l_iterFileLogMailboxes) {
                        l_fileLogMailboxList = new Dictionary<String, String> ();
                        foreach (var node in l_iterFileLogMailboxes) {
                            XPathNavigator l_navChild = node as XPathNavigator;
                            if (null != l_navChild && XPathNodeType.Comment != l_navChild.NodeType) {
                                getValue (l_navChild, out sValue);
                                add (sValue, l_fileLogMailboxList);
                            }
                        }
                        m_fileLogMailboxList = l_fileLogMailboxList;
                    }
                }
                // MatchType is preferred over Match; with neither attribute, or with no list
                // element, the match type keeps its cleared value Contains.
                if (getAttribute (l_navigator, AttrMatchType, out sValue)) {
                    m_fileLogMailboxMatchType = GetMatchType (sValue);
                } else if (getAttribute (l_navigator, AttrMatchType2, out sValue)) {
                    m_fileLogMailboxMatchType = GetMatchType (sValue);
                }

            } catch {
                // On failure both the list and the match type are reset together, so a list is
                // never paired with a match type from a half-read section.
                m_fileLogMailboxList = null;
                m_fileLogMailboxMatchType = MapiMatchType.Contains;
            }
        }

        /// <summary>Add server entry to given Dictionary as 'lazy' comparing in lowercase.
        /// </summary>
        /// <param name="a_value">string to add.</param>
        /// <param name="a_dict">Dictionary to change.</param>
        /// <returns>False if not added.</returns>
        protected static bool add (String a_value, Dictionary<String, String> a_dict) {
            // Null or empty values are never added, so the dictionary never holds an empty key.
            if (string.IsNullOrEmpty (a_value)) {
                return false;
            }
            try {
                // The key is the lowercased value, so entries differing only in case count as
                // duplicates; Dictionary.Add throws on the duplicate, which is caught, so the
                // first spelling is kept, e.g. "Srv1" then "SRV1" gives one entry {"srv1":
                // "Srv1"}.
                a_dict.Add (a_value.ToLower (), a_value);
                return true;
            } catch { }
            return false;
        }

        /// <summary>
        /// Clone the given dictionary.
        /// </summary>
        /// <param name="a_source">Source object.</param>
        /// <returns>New filled clone of given dictionary.</returns>
        public static Dictionary<String, String> Clone (Dictionary<String, String> a_source) {
            // A null source yields null and an empty source yields a new empty dictionary, keeping
            // the difference between "not configured" and "configured but empty".
            if (null == a_source) {
                return null;
            }
            Dictionary<String, String> target = new Dictionary<String, String> ();
            if (a_source.Count < 1) {
                return target;
            }
            try {
                a_source.ForEach (entry => {
                    target.Add (entry.Key, entry.Value);
                });
            } catch { }
            return target;
        }
            #endregion
            #endregion
        }
}
