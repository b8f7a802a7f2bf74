/*
 * Works out how to connect to an Exchange mailbox: a connect type, a configured major server
 * version, two switches for XML and autodiscover use, and optional profile settings. The values
 * come from an XML file or from an address lookup. The static load path tries the file first
 * through LoadByFile. If the file does not settle the matter and autodiscover is allowed, it tries
 * LoadByEmail, and otherwise it falls back to a default Create configuration. Results are kept in
 * the shared s_cacheInfo and handed out as clones, so changing a returned instance's fields leaves
 * the cached one unchanged. Autodiscover results are cached only for the process user's mailbox,
 * and updates to that entry take s_lock.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Text;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// configuration data: fields and runtime parameters
    /// </summary>
    public class ATExchangeConnectConfiguration : ATExtendedMapiRoHSupport
    {
        #region private constants/static

        // types of load
        public enum LoadType
        {
            // invalid
            Udef = 0,
            // no error on load, but data not configured
            Unconfigured,
            // explicit created instance
            Create,
            // configuration file
            XmlFile,
            // autodiscover via email-address
            Autodiscover
        }

        #endregion

        #region private static
        // neue Kapselung
        private static ATExchangeConnectConfigurationCache s_cacheInfo = new ATExchangeConnectConfigurationCache();
        #endregion

        #region protected members

        // logger configured
        private IATLoggingEx m_logger;

        /// <summary>
        /// Records how the values were obtained. Udef and Unconfigured both make IsValid fail, and
        /// Create leaves this at Udef until SetLoadType is called.
        /// </summary>
        private LoadType m_loadType;
        private ATExchangeConnectType m_connectType;
        /// <summary>
        /// Holds the major Exchange version. It is 0 after Clear, and IsValid requires at least 1.
        /// A file entry of 15 or more selects RoH, and 2 to 14 selects Default.
        /// </summary>
        private Int32 m_exchangeVersionConfigured;
        /// <summary>
        /// Both switches start true and are overwritten from the file's enabled attributes.
        /// execLoad reads them to decide whether a file result is final or autodiscover must run.
        /// </summary>
        private bool m_UseAutodiscover = true;
        private bool m_UseXmlConfiguration = true;

        // evtl sid
        private string m_sid;

        // evtl for autodiscover
        private string m_emailAddress;

        // sandbox file name
        private string m_configurationFile;

        // last file name succeeded for loading settings
        // will be used before m_configurationFile
        private string m_settingsConfigurationFile;

        // complete configuration of profile settings
        private ATExtendedMapiProfileSettings m_profileSettings;


        #endregion

        #region protected methods

        /// <summary>
        /// Starts from the cleared state. Outside code gets instances through Create, Load and
        /// RetrieveRoHSupport.
        /// </summary>
        protected ATExchangeConnectConfiguration()
        {
            Clear();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            // Resets to values that fail IsValid (Udef, Unknown, 0) while turning both switches
            // back on, so a cleared instance permits both XML and autodiscover loading.
            m_loadType = LoadType.Udef;
            m_connectType = ATExchangeConnectType.Unknown;
            m_exchangeVersionConfigured = 0;
            m_UseAutodiscover = true;
            m_UseXmlConfiguration = true;

            // nothing by default
            m_sid = null;
            m_emailAddress = null;
            m_configurationFile = null;
            m_settingsConfigurationFile = null;

            // the complete configuration
            m_profileSettings = null;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public ATExchangeConnectConfiguration Clone()
        {
            // Copies the load type, connect type, version, address, file names and switches. The
            // clone starts with no logger and no sid.
            ATExchangeConnectConfiguration clone = new ATExchangeConnectConfiguration();

            clone.m_loadType = m_loadType;
            clone.m_connectType = m_connectType;
            clone.m_exchangeVersionConfigured = m_exchangeVersionConfigured;
            clone.m_emailAddress = m_emailAddress;
            clone.m_configurationFile = m_configurationFile;
            clone.m_settingsConfigurationFile = m_settingsConfigurationFile;
            clone.m_UseAutodiscover = m_UseAutodiscover;
            clone.m_UseXmlConfiguration = m_UseXmlConfiguration;

            // settings kann direkt genutzt werden
            if (null != m_profileSettings)
            {
                // Profile settings are copied through their own Clone rather than shared by
                // reference.
                clone.m_profileSettings = m_profileSettings.Clone();
            }

            return clone;
        }

        public bool IsValid()
        {
            return IsValid(true);
        }

        /// <summary>
        /// Connect-level checks run first: a version below 1, an Unknown connect type, or a load
        /// type of Udef or Unconfigured fails. With bCheckSettings false that is all; otherwise
        /// settings must exist and report valid. Example: Create(Default, 1) followed by
        /// SetLoadType(Create) passes IsValid(false) but fails IsValid(), because it has no
        /// settings.
        /// </summary>
        public bool IsValid(bool bCheckSettings)
        {
            if (m_exchangeVersionConfigured < 1)
            {
                return false;
            }

            if (ATExchangeConnectType.Unknown == m_connectType)
            {
                return false;
            }
            if (LoadType.Udef == m_loadType)
            {
                return false;
            }
            if (LoadType.Unconfigured == m_loadType)
            {
                return false;
            }

            if (!bCheckSettings)
            {
                return true;
            }

            if (null == m_profileSettings)
            {
                return false;
            }

            bool bValid = m_profileSettings.IsValid();
            return bValid;
        }

        private bool IsConnectTypeInformationValid()
        {
            return IsValid(false);
        }

        /// <summary>
        /// retrieve type of load
        /// </summary>
        /// <returns></returns>
        public LoadType GetLoadType()
        {
            return m_loadType;
        }

        public void SetLoadType(LoadType a_loadType)
        {
            m_loadType = a_loadType;
        }

        public void SetAutodiscover(bool enabled)
        {
            m_UseAutodiscover = enabled;
        }
        /// <summary>
        /// Sets both the switch and the stored file name, so passing a null file name replaces any
        /// earlier one.
        /// </summary>
        public void SetXmlConfiguration(bool enabled, String xmlFile)
        {
            m_UseXmlConfiguration = enabled;
            m_configurationFile = xmlFile;
        }

        /// <summary>
        /// the logger for internal logging
        /// </summary>
        public IATLoggingEx Logger
        {
            get { return m_logger; }
            set { m_logger = value; }
        }

        public String Sid
        {
            get { return m_sid; }
            set { m_sid = value; }
        }

        public String EmailAddress
        {
            get { return m_emailAddress; }
            set { m_emailAddress = value; }
        }

        public String ConfigurationFile
        {
            get { return m_configurationFile; }
            set { m_configurationFile = value; }
        }

        /// <summary>
        /// ProfileSettings
        /// </summary>
        public ATExtendedMapiProfileSettings ProfileSettings
        {
            get { return m_profileSettings; }
            set { m_profileSettings = value; }
        }

        /// <summary>
        /// Returns false while no settings are loaded; otherwise the settings object makes the
        /// choice.
        /// </summary>
        public Boolean SelectHttpProtocol(String sAuthPackage)
        {
            if (null == m_profileSettings)
            {
                return false;
            }

            bool bOk = m_profileSettings.SelectHttpProtocol(sAuthPackage);
            return bOk;
        }

        /// <summary>
        /// Both XML renderings return null, not an empty string, while no profile settings are
        /// loaded.
        /// </summary>
        public String ToXml()
        {
            if (null == m_profileSettings)
            {
                return null;
            }
            return m_profileSettings.ToXml();
        }

        public String ToLogXml()
        {
            if (null == m_profileSettings)
            {
                return null;
            }
            return m_profileSettings.ToLogXml();
        }

        /// <summary>
        /// Keeps the current settings if they are valid, unless bReload drops them first. Empty
        /// arguments fall back to the stored address and file, and non-empty ones replace them. The
        /// full Load then runs (file, then autodiscover, then default), and only settings from a
        /// fully valid result are taken. The connect type and version of this instance are not
        /// updated, and the returned flag says whether settings are now present.
        /// </summary>
        public bool LoadSettings(String a_emailAddress, String a_xmlFile, bool bReload)
        {
            if (bReload)
            {
                m_profileSettings = null;
            }

            if (null != m_profileSettings)
            {
                if (m_profileSettings.IsValid())
                {
                    return true;
                }
                m_profileSettings = null;
            }

            /// specific file names
            String sSettingsFile = a_xmlFile;
            if (String.IsNullOrEmpty(sSettingsFile))
            {
                sSettingsFile = m_configurationFile;
            }
            else
            {
                m_configurationFile = sSettingsFile;
            }

            String sEmailAddress = a_emailAddress;
            if (String.IsNullOrEmpty(sEmailAddress))
            {
                sEmailAddress = m_emailAddress;
            }
            else
            {
                m_emailAddress = sEmailAddress;
            }

            // emulate loadConnect
            ATExchangeConnectConfiguration tConnection = Load(m_logger, sEmailAddress, sSettingsFile);
            if (null != tConnection)
            {
                if (tConnection.IsValid())
                {
                    // Only the settings are taken. A default fallback result has no settings and
                    // fails IsValid, so m_profileSettings stays null and the method returns false.
                    m_profileSettings = tConnection.ProfileSettings;
                }
            }

            if (null != m_profileSettings)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Differs from the overload above in three ways. Only null arguments (not empty ones) fall
        /// back to EmailAddress and ConfigurationFile. The result is returned instead of being
        /// stored in ProfileSettings. On success, the file used is remembered in
        /// m_settingsConfigurationFile.
        /// </summary>
        public ATExtendedMapiProfileSettings LoadSettings(String a_emailAddress, String a_xmlFile)
        {
            String sMail = a_emailAddress;
            String sFile = a_xmlFile;

            if (null == sMail)
            {
                sMail = EmailAddress;
            }
            if (null == sFile)
            {
                sFile = ConfigurationFile;
            }

            ATExtendedMapiProfileSettings rSettings = ATExtendedMapiRoHSupport.LoadSettings(m_logger, sMail, sFile);
            if (null != rSettings)
            {
                m_settingsConfigurationFile = sFile;
            }
            return rSettings;
        }

        public ATExchangeConnectType ConnectType
        {
            get { return m_connectType; }
        }

        /// <summary>
        /// retrieves the server version as Int32
        /// </summary>
        public Int32 ExchangeVersionConfigured
        {
            get { return m_exchangeVersionConfigured; }
        }

        /// <summary>
        /// True if the settings require RoH, the configured version needs it (15 or more), or the
        /// connect type is RoH. Example: version 14 with connect type RoH gives true here but false
        /// from IsRoHRequired, which ignores the connect type.
        /// </summary>
        public Boolean IsRoHRequested()
        {
            if (null != m_profileSettings)
            {
                if (m_profileSettings.IsRoHRequired())
                {
                    return true;
                }
            }

            if (ATExchangeVersion.IsRoHRequired(m_exchangeVersionConfigured))
            {
                return true;
            }

            if (ATExchangeVersion.IsRoHRequested(m_connectType))
            {
                return true;
            }

            return false;
        }

        public Boolean IsRoHRequired()
        {
            /// ohne connect-type

            if (null != m_profileSettings)
            {
                if (m_profileSettings.IsRoHRequired())
                {
                    return true;
                }
            }

            if (ATExchangeVersion.IsRoHRequired(m_exchangeVersionConfigured))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The result has load type Udef, so IsValid fails until SetLoadType is called, and no
        /// settings are attached.
        /// </summary>
        public static ATExchangeConnectConfiguration Create(IATLoggingEx logger, ATExchangeConnectType a_type, Int32 a_exchangeVersion)
        {
            ATExchangeConnectConfiguration rConfig = new ATExchangeConnectConfiguration();
            rConfig.m_connectType = a_type;
            rConfig.m_exchangeVersionConfigured = a_exchangeVersion;
            rConfig.Logger = logger;
            return rConfig;
        }

        public static ATExchangeConnectConfiguration Create(ATExchangeConnectType a_type, Int32 a_exchangeVersion)
        {
            return Create(null, a_type, a_exchangeVersion);
        }

        /// <summary>
        /// ExecDefaultLoad always yields a configuration. The caller therefore gets one with
        /// logger, address and file name set on it, even when it is only the default fallback.
        /// </summary>
        public static ATExchangeConnectConfiguration Load(IATLoggingEx logger, string a_emailAddress, string a_xmlFile)
        {
            ATExchangeConnectConfiguration r = ExecDefaultLoad(logger, a_emailAddress, a_xmlFile);
            if (null != r)
            {
                r.Logger = logger;
                r.EmailAddress = a_emailAddress;
                r.ConfigurationFile = a_xmlFile;
                return r;
            }
            return null;
        }

        /// <summary>
        /// Uses the fast load, which takes any cached autodiscover entry without comparing
        /// addresses. Only connect-level validity is required, so profile settings may be missing;
        /// otherwise the result is null.
        /// </summary>
        public static ATExchangeConnectConfiguration RetrieveRoHSupport(String a_xmlFile, String a_emailAddress)
        {
            ATExchangeConnectConfiguration r = ExecFastLoad(null, a_emailAddress, a_xmlFile);
            /// completely valid
            if (null != r)
            {
                if (r.IsValid(false))
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the file on every call without consulting or filling the cache. A file that yields
        /// no connect info gives load type Unconfigured, which fails IsValid(false), so null is
        /// returned.
        /// </summary>
        public static ATExchangeConnectConfiguration RetrieveRoHSupport(String a_xmlFile)
        {
            ATExchangeConnectConfiguration r = loadRoHConfigByFile(null, a_xmlFile);
            /// completely valid
            if (null != r)
            {
                if (r.IsValid(false))
                {
                    return r;
                }
            }
            return null;
        }

        public void Write(StringBuilder sb)
        {
            print(sb, this);
        }

        /// <summary>
        /// Never returns null; an empty string is returned when no dump was produced.
        /// </summary>
        public string ToLogString()
        {
            string sConfig;
            print(this, out sConfig);

            if (null != sConfig)
            {
                return sConfig;
            }

            return "";
        }

        #endregion

        #region protected static

        /// <summary>
        /// load config for email-address or xml-file
        /// </summary>
        /// <param name="a_logger"></param>
        /// <param name="a_emailAddress"></param>
        /// <param name="a_file"></param>
        /// <returns></returns>
        protected static ATExchangeConnectConfiguration ExecFastLoad(IATLoggingEx a_logger, string a_emailAddress, string a_file)
        {
            return execLoad(a_logger, a_emailAddress, a_file, false);
        }

        protected static ATExchangeConnectConfiguration ExecDefaultLoad(IATLoggingEx a_logger, string a_emailAddress, string a_file)
        {
            return execLoad(a_logger, a_emailAddress, a_file, true);
        }

        /// <summary>
        /// The file configuration wins when it is fully valid and XML use is enabled. A file with
        /// connect info is also returned, even without settings, when it disables autodiscover.
        /// Otherwise autodiscover runs, including after an Unconfigured file result, because
        /// bUseAutodiscover stays true. The autodiscover result is taken only when fully valid.
        /// Anything else, including an exception, ends in Create(Default, 1) with load type Create,
        /// so this never returns null.
        /// </summary>
        static ATExchangeConnectConfiguration execLoad(IATLoggingEx a_logger, string a_emailAddress, string a_file, bool bCompareEmailAddress)
        {
            bool bUseAutodiscover = true;
            ATExchangeConnectConfiguration rConfig = null;
            try
            {
                rConfig = LoadByFile(a_logger, a_file);
                ///
                if (null != rConfig)
                {
                    if (rConfig.IsValid())
                    {
                        /// complete valid load-configuration
                        if (rConfig.m_UseXmlConfiguration)
                        {
                            return rConfig;
                        }
                    }
                    if (rConfig.IsValid(false))
                    {
                        /// check configuration
                        bUseAutodiscover = rConfig.m_UseAutodiscover;
                        if (!bUseAutodiscover)
                        {
                            /// complete valid connect-configuration
                            return rConfig;
                        }
                    }
                }

                if (bUseAutodiscover)
                {
                    rConfig = LoadByEmail(a_logger, a_emailAddress, bCompareEmailAddress);
                    if (null != rConfig)
                    {
                        if (rConfig.IsValid())
                        {
                            return rConfig;
                        }
                    }
                }

                // Drops a file result that was not accepted above, so a connect-valid file result
                // is replaced by the default whenever autodiscover fails.
                rConfig = null;
            }
            catch (Exception theException)
            {
                rConfig = null;
                ATExtendedMapiXmlSupport.logError(a_logger, theException);
            }

            if (null == rConfig)
            {
                rConfig = ATExchangeConnectConfiguration.Create(ATExchangeConnectType.Default, 1);
                rConfig.SetLoadType(LoadType.Create);
            }

            return rConfig;
        }

        /// <summary>
        /// Matches on, yes or true case-insensitively; null, empty or any other text gives false.
        /// </summary>
        static bool isValueOn(string sFlag)
        {
            if (String.IsNullOrEmpty(sFlag))
            {
                return false;
            }

            if (0 == String.Compare(sFlag, "on", true))
            {
                return true;
            }
            if (0 == String.Compare(sFlag, "yes", true))
            {
                return true;
            }
            if (0 == String.Compare(sFlag, "true", true))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load
        /// </summary>
        protected static ATExchangeConnectConfiguration LoadByEmail(IATLoggingEx a_logger, string a_emailAddress, bool bCompareEmailAddress)
        {
            // Returns null at once while the cache reports autodiscover disabled. With
            // bCompareEmailAddress set, the cached entry must belong to the given address; without
            // it, any cached autodiscover entry is used.
            if (s_cacheInfo.IsAutodiscoverDisabled())
            {
                return null;
            }

            ATExchangeConnectConfiguration rConfig;
            if (bCompareEmailAddress)
            {
                rConfig = s_cacheInfo.TryGetAutodiscoverConfiguration(a_emailAddress);
            }
            else
            {
                rConfig = s_cacheInfo.AutodiscoverConfiguration;
            }
            if (null != rConfig)
            {
                return rConfig.Clone();
            }

            // Performs a fresh lookup. On success the result is offered to the cache, which keeps
            // it only for the process user's mailbox, and the caller receives a clone.
            rConfig = new ATExchangeConnectConfiguration();

            rConfig.Logger = a_logger;
            bool bLoaded = rConfig.loadByAutodiscover(a_logger, a_emailAddress);
            if (bLoaded)
            {
                rConfig.SetLoadType(LoadType.Autodiscover);
                trySetAutodiscoverConfiguration(a_emailAddress, rConfig);
                return rConfig.Clone();
            }
            // A failure counts toward FailedAutodiscoverAttempts only when the address is the
            // process user's mailbox.
            if (s_cacheInfo.CompareCurrentProcessUserMailbox(a_emailAddress))
            {
                ++s_cacheInfo.FailedAutodiscoverAttempts;
            }
            return null;
        }
        /// <summary>
        /// LoadByFile
        /// </summary>
        protected static ATExchangeConnectConfiguration LoadByFile(IATLoggingEx a_logger, string a_xmlFile)
        {
            bool bConnect;
            /// default connect type must once initialized by a file
            ATExchangeConnectConfiguration rConfig = s_cacheInfo.XmlConfiguration;
            // Any cached file result is returned before a_xmlFile is looked at. As long as the
            // cache holds an entry, later calls see that result whatever file they name.
            if (null != rConfig)
            {
                return rConfig.Clone();
            }

            rConfig = new ATExchangeConnectConfiguration();

            rConfig.Logger = a_logger;
            bool bLoaded = rConfig.loadByFile(a_logger, a_xmlFile, out bConnect);
            if (bLoaded)
            {
                rConfig.SetLoadType(LoadType.XmlFile);

                s_cacheInfo.XmlConfiguration = rConfig;
                return rConfig.Clone();
            }
            // Connect info alone, without valid profile settings, still counts as an XmlFile load
            // and is cached.
            if (bConnect)
            {
                rConfig.SetLoadType(LoadType.XmlFile);

                s_cacheInfo.XmlConfiguration = rConfig;
                return rConfig.Clone();
            }

            // When no file is usable, an Unconfigured default is cached as well. Later calls get
            // that default instead of reading the file, and execLoad moves on to autodiscover.
            rConfig = ATExchangeConnectConfiguration.Create(ATExchangeConnectType.Default, 1);
            rConfig.SetLoadType(LoadType.Unconfigured);

            /// i need a default connection type as minimum
            s_cacheInfo.XmlConfiguration = rConfig;
            return rConfig.Clone();
        }

        protected static ATExchangeConnectConfiguration loadRoHConfigByFile(IATLoggingEx a_logger, string a_xmlFile)
        {
            bool bConnect;
            // Follows the same outcome rules as LoadByFile, but nothing is read from or written to
            // the cache, and the instance itself is returned rather than a clone.
            ATExchangeConnectConfiguration rConfig = new ATExchangeConnectConfiguration();

            rConfig.Logger = a_logger;
            bool bLoaded = rConfig.loadByFile(a_logger, a_xmlFile, out bConnect);
            if (bLoaded)
            {
                rConfig.SetLoadType(LoadType.XmlFile);
                return rConfig;
            }
            if (bConnect)
            {
                rConfig.SetLoadType(LoadType.XmlFile);
                return rConfig;
            }

            rConfig = ATExchangeConnectConfiguration.Create(ATExchangeConnectType.Default, 1);
            rConfig.SetLoadType(LoadType.Unconfigured);

            return rConfig;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Copies the connect type, version, address, file names and switches from a clone of the
        /// cached autodiscover entry, provided that entry is fully valid. This instance's profile
        /// settings and load type stay as they were. Returns false when the cache has no entry or
        /// the entry is invalid.
        /// </summary>
        protected Boolean LoadConnectTypeByCache()
        {
            ATExchangeConnectConfiguration rAutodiscoverConfiguration = null;
            lock (s_lock)
            {
                if (null != s_cacheInfo)
                {
                    rAutodiscoverConfiguration = s_cacheInfo.CloneAutodiscoverConfiguration();
                }
            }

            if (null == rAutodiscoverConfiguration)
            {
                /// - no cache-value complete initialized
                return false;
            }
            if (!rAutodiscoverConfiguration.IsValid())
            {
                /// - no cache-value complete initialized
                return false;
            }

            /// get values from cache
            this.m_connectType = rAutodiscoverConfiguration.m_connectType;
            this.m_exchangeVersionConfigured = rAutodiscoverConfiguration.m_exchangeVersionConfigured;
            this.m_emailAddress = rAutodiscoverConfiguration.m_emailAddress;
            this.m_configurationFile = rAutodiscoverConfiguration.m_configurationFile;
            this.m_settingsConfigurationFile = rAutodiscoverConfiguration.m_settingsConfigurationFile;
            /// locals
            this.m_UseAutodiscover = rAutodiscoverConfiguration.m_UseAutodiscover;
            this.m_UseXmlConfiguration = rAutodiscoverConfiguration.m_UseXmlConfiguration;
            return true;
        }

        /// <summary>
        /// Autodiscover - capable
        /// </summary>
        /// <param name="a_emailAddress"></param>
        /// <param name="a_ecc"></param>
        private static void trySetAutodiscoverConfiguration(string a_emailAddress, ATExchangeConnectConfiguration a_ecc)
        {
            trySetAutodiscoverConfiguration(a_emailAddress, a_ecc, true);
        }

        /// <summary>
        /// Stores a_ecc itself, not a clone, as the cached autodiscover configuration, under
        /// s_lock. With IfEmpty false the current entry is dropped first; otherwise a valid entry
        /// is kept. Nothing is stored for a null address, when the process user mailbox is unknown,
        /// or when the address differs from it (compared case-insensitively).
        /// </summary>
        private static void trySetAutodiscoverConfiguration(string a_emailAddress, ATExchangeConnectConfiguration a_ecc, bool IfEmpty)
        {
            ATExchangeConnectConfiguration rAutodiscoverConfiguration = a_ecc;
            if (null == rAutodiscoverConfiguration)
            {
                return;
            }
            if (null == a_emailAddress)
            {
                return;
            }

            lock (s_lock)
            {
                if (!IfEmpty)
                {
                    s_cacheInfo.AutodiscoverConfiguration = null;
                }
                if (null != s_cacheInfo.AutodiscoverConfiguration)
                {
                    if (s_cacheInfo.AutodiscoverConfiguration.IsValid())
                    {
                        return;
                    }
                }

                /// defensiv for first process startup
                String ua;
                ATExchangeAccount.GetCurrentProcessUserMailbox(out ua);
                if (String.IsNullOrEmpty(ua))
                {
                    return;
                }

                if (0 != String.Compare(a_emailAddress, ua, true))
                {
                    return;
                }
                s_cacheInfo.AutodiscoverConfiguration = a_ecc;
            }
        }

        /// <summary>
        /// Returns true only when the file gives both connect info and valid profile settings;
        /// bConnectInfo reports the first part alone. Settings are read from a_xmlFile with no
        /// address, and on success the stored address is cleared and the file name recorded.
        /// </summary>
        protected bool loadByFile(IATLoggingEx a_logger, String a_xmlFile, out bool bConnectInfo)
        {
            bConnectInfo = false;
            if (null == a_xmlFile)
            {
                return false;
            }

            bool bSuccess;

            /// connect-info
            bSuccess = loadConnectTypeByFile(a_xmlFile);
            if (bSuccess)
            {
                bConnectInfo = true;

                ATExtendedMapiProfileSettings rSettings = ATExtendedMapiRoHSupport.LoadSettings(a_logger, null, a_xmlFile);
                if (null != rSettings)
                {
                    if (rSettings.IsValid())
                    {
                        m_emailAddress = null;
                        m_configurationFile = a_xmlFile;
                        m_profileSettings = rSettings;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_logger"></param>
        /// <param name="a_emailAddress"></param>
        /// <returns></returns>
        private bool loadByEmail(IATLoggingEx a_logger, String a_emailAddress)
        {
            if (null == a_emailAddress)
            {
                return false;
            }

            bool bSuccess;

            bSuccess = loadByAutodiscover(a_logger, a_emailAddress);
            return bSuccess;
        }

        /// <summary>
        /// retrieves connectType and a file for settings
        /// </summary>
        /// <param name="a_xmlFile"></param>
        /// <returns></returns>
        private bool loadConnectTypeByFile(String a_xmlFile)
        {
            m_connectType = ATExchangeConnectType.Unknown;

            if (null == a_xmlFile)
            {
                return false;
            }

            // Resolves the file against the configuration directory found for it. A null path
            // stops the load with the connect type left Unknown.
            String sfg = ATExtendedMapiXmlSupport.combinePath(ATExtendedMapiXmlSupport.getConfigfileDirectory(a_xmlFile), a_xmlFile);
            if (null == sfg)
            {
                return false;
            }

            bool bConnect = false;

            ATExchangeConnectType ctConfigConnectType = ATExchangeConnectType.Unknown;

            try
            {
                XPathDocument doc;
                XPathNavigator navigator;
                String sPath;
                Int32 nValue;
                String sValue;

                doc = new XPathDocument(sfg);
                XPathNavigator nav = doc.CreateNavigator();

                sPath = ConfigNode;
                navigator = nav.SelectSingleNode(sPath);
                /// canonical
                if (null == navigator)
                {
                    // A file without the root configuration node returns false here, with connect
                    // type Unknown and without the Clear below.
                    return false;
                }

                sPath = String.Format(FormatConfigNode, AutodiscoverNode);
                navigator = nav.SelectSingleNode(sPath);
                ATExtendedMapiXmlSupport.getAttribute(navigator, EnabledAttribute, m_UseAutodiscover, out m_UseAutodiscover);

                sPath = String.Format(FormatConfigNode, ConfigXmlNode);
                navigator = nav.SelectSingleNode(sPath);
                ATExtendedMapiXmlSupport.getAttribute(navigator, EnabledAttribute, m_UseXmlConfiguration, out m_UseXmlConfiguration);
                // The XML node's text names the settings file; when the node has no text, the
                // configuration file itself is used.
                ATExtendedMapiXmlSupport.getValue(navigator, out m_settingsConfigurationFile);
                if (null == m_settingsConfigurationFile)
                {
                    m_settingsConfigurationFile = a_xmlFile;
                }

                sPath = String.Format(FormatConfigNode, ServerVersionNode);
                navigator = nav.SelectSingleNode(sPath);
                ATExtendedMapiXmlSupport.getAttribute(navigator, MajorVersionAttribute, out nValue);
                // A major version of 15 (EXCHANGE2013) or more selects RoH, and 2 to 14 selects
                // Default. A value of 1 or less leaves the connect type Unknown and bConnect
                // false.
                if (nValue >= ATExtendedMapiDefines.EXCHANGE2013)
                {
                    m_exchangeVersionConfigured = nValue;
                    m_connectType = ATExchangeConnectType.RoH;

                    bConnect = true;
                }
                else            /// only if at all > 1
                    if (nValue > 1)
                    {
                        m_exchangeVersionConfigured = nValue;
                        m_connectType = ATExchangeConnectType.Default;

                        bConnect = true;
                    }

                sPath = String.Format(FormatConfigNode, AccessTypeNode);
                navigator = nav.SelectSingleNode(sPath);
                ATExtendedMapiXmlSupport.getValue(navigator, out sValue);

                // A recognised access type overrides any version-based choice and forces the
                // version to 15. For example, a file with major version 14 and an access type
                // still ends with version 15.
                if (ATExtendedMapiXmlSupport.getConnectType(sValue, out ctConfigConnectType))
                {
                    m_connectType = ctConfigConnectType;
                    m_exchangeVersionConfigured = ATExtendedMapiDefines.EXCHANGE2013;

                    return true;
                }
                else
                {
                    sPath = String.Format(FormatConfigNode, RoHFlagsUseRoHNode);
                    navigator = nav.SelectSingleNode(sPath);
                    ATExtendedMapiXmlSupport.getValue(navigator, out sValue);
                    // Without an access type, a RoH flag of on, yes or true also forces RoH and
                    // version 15.
                    if (isValueOn(sValue))
                    {
                        m_connectType = ATExchangeConnectType.RoH;
                        m_exchangeVersionConfigured = ATExtendedMapiDefines.EXCHANGE2013;
                        return true;
                    }

                    // With neither a version nor a flag, Clear also resets the switches and
                    // settings file name read above to their defaults.
                    if (false == bConnect)
                    {
                        /// no found
                        Clear();
                    }
                    return bConnect;
                }
            }
            catch (Exception fz)
            {
                // A file or parse error is logged, the instance is cleared, and false is returned;
                // no exception leaves this method.
                m_connectType = ATExchangeConnectType.Unknown;
                ATExtendedMapiXmlSupport.logError(m_logger, fz);
            }

            Clear();
            return false;
        }

        private bool loadByAutodiscover(IATLoggingEx a_logger, String a_emailAddress)
        {
            // Settings are requested by address only, with no file, and must be valid. The version
            // then comes from the settings, and the connect type is RoH when the settings require
            // it and Default otherwise. The configuration file name is cleared.
            m_connectType = ATExchangeConnectType.Unknown;

            /// check input
            if (null == a_emailAddress)
            {
                return false;
            }

            /// try to retrieve settings
            ATExtendedMapiProfileSettings rSettings = ATExtendedMapiRoHSupport.LoadSettings(a_logger, a_emailAddress, null);
            if (null == rSettings)
            {
                return false;
            }

            /// retrieve connect-configuration
            if (!rSettings.IsValid())
            {
                return false;
            }

            m_profileSettings = rSettings;
            m_exchangeVersionConfigured = rSettings.ExchangeServerVersion;
            m_emailAddress = a_emailAddress;
            m_configurationFile = null;

            if (rSettings.IsRoHRequired())
            {
                m_connectType = ATExchangeConnectType.RoH;
            }
            else
            {
                m_connectType = ATExchangeConnectType.Default;
            }

            /// submit in a static context; verified info fits 
            trySetAutodiscoverConfiguration(a_emailAddress, this);
            return true;
        }

        #endregion

        #region output

        /// <summary>
        /// Renders into a fresh StringBuilder, so secc is never null afterwards.
        /// </summary>
        private static void print(ATExchangeConnectConfiguration ecc, out string secc)
        {
            secc = null;
            StringBuilder sb = new StringBuilder();
            print(sb, ecc);
            secc = sb.ToString();
        }

        /// <summary>
        /// Writes a header, one Key: value line per top-level field, an empty line, then the
        /// profile settings block. A null sb writes nothing, and a null configuration writes a
        /// single marker line. The connect type is labelled with AccessTypeNode, the same name used
        /// for the XML node.
        /// </summary>
        private static void print(StringBuilder sb, ATExchangeConnectConfiguration ecc)
        {
            if (null == sb)
            {
                return;
            }
            if (null == ecc)
            {
                append(sb, "ATExchangeConnectConfiguration: null");
                return;
            }

            append(sb, "ATExchangeConnectConfiguration - data:");

            /// top-level stuff
            append(sb, "ExchangeVersionConfigured", ecc.ExchangeVersionConfigured);
            append(sb, ATExtendedMapiXmlSupport.AccessTypeNode, ecc.ConnectType.ToString());
            append(sb, "EmailAddress", ecc.EmailAddress);
            append(sb, "ConfigurationFile", ecc.ConfigurationFile);
            append(sb, "LoadType", ecc.GetLoadType().ToString());
            // This is the full check, including profile settings.
            append(sb, "IsValid()", ecc.IsValid());
            sb.AppendLine();

            append(sb, ecc.ProfileSettings);
        }

        private static void append(StringBuilder sb, ATExtendedMapiProfileSettings settings)
        {
            if (null == sb)
            {
                return;
            }
            if (null == settings)
            {
                append(sb, "ATExtendedMapiProfileSettings: null");
                return;
            }

            append(sb, "ATExtendedMapiProfileSettings - data:");

            append(sb, "ExchangeServerVersion", settings.ExchangeServerVersion);
            append(sb, "MailboxName", settings.MailboxName);
            append(sb, "ProfileName", settings.ProfileName);
            append(sb, "IsValid()", settings.IsValid());
        }

        /// <summary>
        /// A null line is skipped silently rather than printed.
        /// </summary>
        private static void append(StringBuilder sBuffer, String sadd)
        {
            if (null == sBuffer)
            {
                return;
            }

            if (null == sadd)
            {
                return;
            }
            sBuffer.AppendLine(sadd);
        }

        /// <summary>
        /// A null key drops the line, while a null value prints as Key: null.
        /// </summary>
        private static void append(StringBuilder sBuffer, String sKey, String sadd)
        {
            if (null == sBuffer)
            {
                return;
            }
            if (null == sKey)
            {
                return;
            }

            String sall;
            if (null == sadd)
            {
                sall = String.Format("{0}: null", sKey);
                sBuffer.AppendLine(sall);
                return;
            }

            sall = String.Format("{0}: {1}", sKey, sadd);
            sBuffer.AppendLine(sall);
        }

        private static void append(StringBuilder sBuffer, String sKey, Int32 nAdd)
        {
            if (null == sBuffer)
            {
                return;
            }
            if (null == sKey)
            {
                return;
            }

            String sadd = nAdd.ToString();
            append(sBuffer, sKey, sadd);
        }

        /// <summary>
        /// Booleans print as lowercase true or false.
        /// </summary>
        private static void append(StringBuilder sBuffer, String sKey, bool bAdd)
        {
            if (null == sBuffer)
            {
                return;
            }
            if (null == sKey)
            {
                return;
            }

            String sadd = "false";
            if (bAdd)
            {
                sadd = "true";
            }
            append(sBuffer, sKey, sadd);
        }

        #endregion
    }
}
