using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// MAPIConfig - MAPI Adapter configuration data
    /// </summary>
    public class MAPIConfig : MAPIConfigDefines
    {

        /// <summary>
        /// MAPI Adapter GUID
        /// </summary>
        protected ATGuid m_guid;

        /// <summary>
        /// Visible name (userfriendly name)
        /// </summary>
        protected String m_name;

        /// <summary>
        /// The LDAP Part of the DN in the Virtual Directory for connecting this Virtual Directory
        /// Typically this is the Atlas24 adapter for this Virtual Directory
        /// </summary>
        protected String m_adapterDN;

        /// <summary>
        /// Dial Param Guid - which dial param the director uses to connect this virtual directory
        /// Technically this is not needed, as the DialParam references this adapter - but 
        /// anyway....
        /// </summary>
        protected ATGuid m_dialParamGuid;

        /// <summary>
        /// referenced part of the virtual directory - user defined, but may conflict with 
        /// the adapter architecture
        /// Example: zalridex
        /// </summary>
        protected String m_virtualDirectoryName;

        /// <summary>
        /// The mapi server
        /// </summary>
        protected String m_serverName;

        /// <summary>
        /// The Mapi Folder Guid
        /// </summary>
        protected String m_storeId;

        /// <summary>
        /// the visible outlook folder name only - ignore folder nesting
        /// for searching the store is used
        /// </summary>
        protected String m_storeName;

        /// <summary>
        /// Container Class for the folder
        /// </summary>
        protected String m_containerClass;

        /// <summary>
        /// name of index strategy
        /// </summary>
        protected String m_indexStrategyType;

        /// <summary>
        /// the scheduling info for indexing changes
        /// </summary>
        protected VDIndexSchedule m_indexSchedule;

        /// <summary>
        /// The mapping information which describes which attributes are mapped
        /// </summary>
        protected MAPIFieldMapping m_mapping;

        /// <summary>
        /// the mapi profile to use
        /// </summary>
        protected string m_profile;

        /// <summary>
        /// the last error text
        /// </summary>
        protected String m_error;

        /// <summary>
        /// (default) constructor of MAPIConfig
        /// </summary>
        protected MAPIConfig()
        {
            // Sets only the fields listed in initialize; the others keep their field defaults.
            initDefault();
        }

        /// <summary>
        /// Initialize default
        /// </summary>
        /// <returns></returns>
        private Int32 initDefault()
        {
            initialize(this);
            return 0;
        }

        /// <summary>
        /// Get the Adapter type
        /// </summary>
        public virtual MAPIAdapterType AdapterType
        {
            get
            {
                return MAPIAdapterType.None;
            }
        }

        /// <summary>
        /// resets the content until constructor
        /// </summary>
        public virtual void Clear()
        {
            // initialize does not reset server name, dial param, virtual directory name, mapping,
            // profile or last error, so Clear keeps those values.
            initDefault();
        }

        /// <summary>
        /// checks for completeness
        /// </summary>
        /// <returns>returns true, if complete, false otherwise</returns>
        public virtual bool IsValid()
        {
            // Validation has a side effect: it overwrites m_error with the first failure found, or
            // clears it.
            return isValid(this);
        }

        /// <summary>
        /// get the mapi store id
        /// Virtual Property
        /// </summary>
        public virtual string StoreId
        {
            // Virtual, so subclasses can supply the store id that isValid checks.
            get { return m_storeId; }
        }

        /// <summary>
        /// Get schedulink info for indexing changes
        /// </summary>
        public virtual VDIndexSchedule IndexSchedule
        {
            get { return m_indexSchedule; }
        }

        /// <summary>
        /// get the visible name
        /// </summary>
        public String Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// get the last error
        /// </summary>
        public String Error
        {
            get
            {
                // An empty string stands for no error, so callers never receive null.
                if (m_error == null) return "";
                return m_error;
            }
        }

        /// <summary>
        /// get the last error
        /// </summary>
        /// <returns></returns>
        public String GetErrorDescription()
        {
            if (m_error == null) return "";
            return m_error;
        }

        /// <summary>
        /// get / set the name of the mapi profile
        /// </summary>
        public String Profile
        {
            get { return m_profile; }
            set { m_profile = value; }
        }

        public string IndexStrategyType
        {
            get { return m_indexStrategyType; }
        }


        /// <summary>
        /// Copy an existing MAPIConfig to a new MAPIConfig
        /// </summary>
        /// <param name="src">MAPIConfig to copy</param>
        /// <param name="clone">MAPIConfig to be copied to</param>
        protected static void copy(MAPIConfig src, MAPIConfig clone)
        {
            // Shallow copy: schedule, mapping and guids are shared with the source. The last error
            // is not copied.
            clone.m_guid = src.m_guid;
            clone.m_name = src.m_name;
            clone.m_dialParamGuid = src.m_dialParamGuid;
            clone.m_virtualDirectoryName = src.m_virtualDirectoryName;
            clone.m_serverName = src.m_serverName;
            clone.m_storeId = src.m_storeId;
            clone.m_storeName = src.m_storeName;
            clone.m_indexStrategyType = src.m_indexStrategyType;
            clone.m_indexSchedule = src.m_indexSchedule;
            clone.m_adapterDN = src.m_adapterDN;
            clone.m_mapping = src.m_mapping;
            clone.m_profile = src.m_profile;
            clone.m_containerClass = src.m_containerClass;
        }

        /// <summary>
        /// Initialize Mapi Config
        /// </summary>
        /// <param name="cfg"></param>
        protected static void initialize(MAPIConfig cfg)
        {
            cfg.m_guid = ATGuid.EmptyGuid();
            cfg.m_name = null;
            cfg.m_adapterDN = null;
            cfg.m_storeId = null;
            cfg.m_storeName = null;
            cfg.m_containerClass = null;
            cfg.m_indexStrategyType = null;
            cfg.m_indexSchedule = null;
        }

        /// <summary>
        /// Check if Mapi Config is valid
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        protected static Boolean isValid(MAPIConfig cfg)
        {
            return isValid(cfg, true);
        }

        /// <summary>
        /// Check if Mapi Config is valid
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="bCheckProfileData"></param>
        /// <returns></returns>
        protected static Boolean isValid(MAPIConfig cfg, bool bCheckProfileData)
        {
            // Checks run in a fixed order, and only the first failure is reported in m_error.
            if (cfg.StoreId == null)
            {
                cfg.m_error = ErrorInvalidStore;
                return false;
            }
            // A store id shorter than 10 characters is rejected.
            if (cfg.StoreId.Length < 10)
            {
                cfg.m_error = ErrorInvalidStore;
                return false;
            }
            if (cfg.m_name == null)
            {
                cfg.m_error = ErrorInvalidName;
                return false;
            }
            if (cfg.m_name.Length < 1)
            {
                cfg.m_error = ErrorInvalidName;
                return false;
            }
            if (cfg.m_mapping == null)
            {
                cfg.m_error = ErrorInvalidMapping;
                return false;
            }
            if (!cfg.m_mapping.IsValid())
            {
                cfg.m_error = ErrorInvalidMapping;
                return false;
            }
            // The account check does not depend on cfg; the same result applies to every
            // configuration.
            if (!isValidAccount())
            {
                cfg.m_error = ErrorInvalidAccount;
                return false;
            }
            // The error is cleared before the server check, so a pass without profile data leaves
            // m_error null.
            cfg.m_error = null;
            if (!bCheckProfileData)
            {
                return true;
            }
            // The server name is checked only when bCheckProfileData is true.
            if (cfg.m_serverName == null)
            {
                cfg.m_error = ErrorInvalidServer;
                return false;
            }
            if (cfg.m_serverName.Length < 1)
            {
                cfg.m_error = ErrorInvalidServer;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Check if account is valid
        /// </summary>
        /// <returns></returns>
        protected static Boolean isValidAccount()
        {
            return MAPIAccountInformation.IsValidAccount();
        }
        /// <summary>
        /// Check if container class is valid
        /// </summary>
        /// <param name="a_containerClass"></param>
        /// <returns></returns>
        protected static Boolean isValidContainerClass(string a_containerClass)
        {
            if (a_containerClass == null) return false;
            // Case-insensitive comparison, so IPF.Contact also passes. Null is rejected.
            if (0 == String.Compare(a_containerClass, ContactContainerClass, true)) return true;
            return false;
        }
    }
}
