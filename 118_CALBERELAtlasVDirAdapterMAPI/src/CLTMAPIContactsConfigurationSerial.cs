using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Due to the fact that we need serializable adapter configurations we needed to build a
    /// workaround for this problem:<br/>
    /// Purpose is a serializable configuration object for configuration clients.<br/>
    /// Child classes should also implement ISerializable and IDeserializationCallback.
    /// </summary>
	[Serializable]
    public class CLTMAPIContactsConfigurationSerial : VDAdapterConfiguration<CLTMAPIContactsConfigurationSerial>, ISerializable
    {
        #region Constants
        public const string StateFirstAdapterStart = "FirstAdapterStart";

        public const string StateDeactivate = "Deactivate";

        public const string DefaultContainerAppointments = "1";

        public const string DefaultContainerContacts = "2";

        public const string DefaultContainerJournal = "3";

        public const string DefaultContainerNotes = "4";

        public const string KeyMapping = "MapiCAMapping";

        public const string KeyThreadLimit = "MapiThreadLimit";

        public const string KeyThreadReductionTimeout = "MapiThreadReductionTimeout";

        private const string KeyFolderId = "FolderId";

        private const string KeyFolderName = "FolderName";

        private const string KeyStoreId = "StoreId";

        private const string KeyStoreName = "StoreName";

        private const string KeyProfileName = "ProfileName";

        private const string KeyIndexStrategyType = "IndexStrategyType";

        private const string KeyIndexSchedule = "IndexSchedule";

        private const string KeyContainerClass = "ContainerClass";

        private const string KeyDefaultContainer = "DefaultContainer";

        private const string KeyOldFolderId = "OldFolderId";

        private const string KeyOldStoreId = "OldStoreId";

		#endregion

        /// <summary>
        /// Returns the raw "MapiThreadLimit" string, or null when the key cannot be read; callers
        /// parse it themselves.
        /// </summary>
        public string GetMapiThreadLimit()
        {
            string szValue = null;
            try
            {
                szValue = m_baseData.GetConfigValue(KeyThreadLimit);
            }
            catch
            {
                szValue = null;
            }

            return szValue;
        }

        /// <summary>
        /// Returns the raw "MapiThreadReductionTimeout" string, or null when the key cannot be
        /// read.
        /// </summary>
        public string GetMapiThreadReductionTimeout()
        {
            string szValue = null;
            try
            {
                szValue = m_baseData.GetConfigValue(KeyThreadReductionTimeout);
            }
            catch
            {
                szValue = null;
            }

            return szValue;
        }

        #region Public Attributes

        public Version ClassVersion
		{
			get;
            private set;
		}

        /// <summary>
        /// The id of the folder. This id should be unique.
        /// </summary>
        public string FolderId
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the folder.
        /// </summary>
        public string FolderName
        {
            get;
            set;
        }

        /// <summary>
        /// The id of the store. The id of the store containing the folder should be unique.
        /// </summary>
        public string StoreId
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the store. This name is only a "visualisation" for the adapter.
        /// </summary>
        public string StoreName
        {
            get;
            set;
        }


        /// <summary>
        /// The name of the profile used for this adapter.
        /// </summary>
        public string ProfileName
        {
            get;
            set;
        }


        public string IndexStrategyType
        {
            get;
            set;
        }

        public VDIndexSchedule IndexSchedule
        {
            get;
            set;
        }

        public string ContainerClass
        {
            get;
            set;
        }

        public string DefaultContainer
        {
            get;
            set;
        }


        public string OldStoreId
        {
            get;
            set;
        }

        public string OldFolderId
        {
            get;
            set;
        }

        /// <summary>
        /// This property returns the first item of the mapping dictionary, ignoring the possibility of
        /// multiple named mappings.
        /// </summary>
        public VDMapping Mapping
        {
            // Only the first entry is returned; Dictionary enumeration order is not guaranteed, so
            // with more than one entry the result is not fixed.
            get
            {
                if (m_baseData.Mapping == null)
                    return null;
                if (m_baseData.Mapping.Count < 1)
                    return null;

                return m_baseData.Mapping.ElementAt(0).Value;

            }
            set
            {
                if (m_baseData.Mapping == null)
                    m_baseData.Mapping = new Dictionary<string, VDMapping>();

                // Setting the mapping always leaves either the existing KeyMapping entry replaced
                // or exactly one entry under KeyMapping; any other named mappings are dropped.
                if (m_baseData.Mapping.ContainsKey(CLTMAPIContactsConfigurationSerial.KeyMapping))
                    m_baseData.Mapping[CLTMAPIContactsConfigurationSerial.KeyMapping] = value;
                else
                {
                    m_baseData.Mapping.Clear();
                    m_baseData.Mapping.Add(CLTMAPIContactsConfigurationSerial.KeyMapping, value);
                }
            }
        }
        #endregion public attributes

        #region Constructor / Destructor / Initialization

        /// <summary>
        /// This constructor creates a new configuration.
        /// </summary>
        /// <param name="a_defaultMapping">Default value for the mapping.</param>
        public CLTMAPIContactsConfigurationSerial(VDMapping a_defaultMapping)
        {
            this.initDefaults(a_defaultMapping);
            return;
        }

        /// <summary>
        /// This method initializes the object with the default value.
        /// </summary>
        /// <param name="a_defaultMapping">Default value of the mapping.</param>
        private void initDefaults(VDMapping a_defaultMapping)
        {
            m_baseData = new VDAdapterSerial();

            this.m_baseData.AdapterType = CLTMAPIConstants.CLTType_MAPICONTACTS;
            this.Classification = CLTMAPIConstants.Classification;
            this.Priority = Convert.ToInt32(CLTMAPIConstants.Priority);
            this.UseFuzzySearch = true;
            this.ClassVersion = new Version(Constant.AdapterVersionMajor, Constant.AdapterVersionMinor);
            this.FolderId = "";
            this.FolderName = "";
            this.StoreId = "";
            this.StoreName = "";
            this.ProfileName = "";
            // Mapping is set after m_baseData is created, because its setter writes into
            // m_baseData.Mapping.
            this.Mapping = a_defaultMapping;
            this.IndexStrategyType = Constant.cszCyclicScan;
            // The schedule is copied out, changed by ref and assigned back, because a property
            // cannot be passed by ref.
            // Daily: every day at interval 0, so the index runs once a night at the schedule's start (00:00).
            VDIndexSchedule schedule = this.IndexSchedule;
            DirectorySearchClient.VDIndexScheduleClientProcessInterpreter.SetServerInterval(DirectorySearchClient.VDClientUpdateInterval.Daily, ref schedule);
            this.IndexSchedule = schedule;
            this.DialParamGuid = VDTelephonyServices.GetDefaultDialParamGuid();
            this.ContainerClass = "";
            this.DefaultContainer = CLTMAPIContactsConfigurationSerial.DefaultContainerContacts;
            // The "FirstAdapterStart" marker in both old IDs marks a configuration whose folder
            // and store have not been recorded as used before.
            OldFolderId = CLTMAPIContactsConfigurationSerial.StateFirstAdapterStart;
            OldStoreId = CLTMAPIContactsConfigurationSerial.StateFirstAdapterStart;

            // Thread settings start as "0", so GetMapiThreadLimit and
            // GetMapiThreadReductionTimeout find a numeric string on a fresh configuration.
            m_baseData.SetConfigValue(KeyThreadLimit, "0");
            m_baseData.SetConfigValue(KeyThreadReductionTimeout, "0");

            return;
        }

        #region ISerialzable
        /// <summary>
        /// Constructor which is used for Deserialization. Not the entire object is serialized, but only 
        /// the needed parameter (specified in the GetObjectData() method)!
        /// </summary>
        /// <param name="info">The SerializationInfo instance.</param>
        /// <param name="context">The StreamingContext instance.</param>
        public CLTMAPIContactsConfigurationSerial(SerializationInfo info, StreamingContext context)
            : this(info, context, null)
        {

        }


        /// <summary>
        /// Constructor which is used for Deserialization. Not the entire object is serialized, but only 
        /// the needed parameter (specified in the GetObjectData() method)!
        /// </summary>
        /// <param name="info">The SerializationInfo instance.</param>
        /// <param name="context">The StreamingContext instance.</param>
        /// <param name="a_defaultMapping">Default mapping</param>
        public CLTMAPIContactsConfigurationSerial(SerializationInfo info, StreamingContext context, VDMapping a_defaultMapping)
        {
			//
			// deserialize all needed data
			//
			try
			{
				// If any single value is missing or has the wrong type, the catch replaces
				// everything with defaults; fields read before the failure are not kept.
				this.ClassVersion = (Version)info.GetValue("ClassVersion", typeof(Version));
                this.FolderId = info.GetString(CLTMAPIContactsConfigurationSerial.KeyFolderId);
                this.FolderName = info.GetString(CLTMAPIContactsConfigurationSerial.KeyFolderName);
                this.StoreId = info.GetString(CLTMAPIContactsConfigurationSerial.KeyStoreId);
                this.StoreName = info.GetString(CLTMAPIContactsConfigurationSerial.KeyStoreName);
                this.ProfileName = info.GetString(CLTMAPIContactsConfigurationSerial.KeyProfileName);
                this.IndexStrategyType = info.GetString(CLTMAPIContactsConfigurationSerial.KeyIndexStrategyType);
                this.IndexSchedule = (VDIndexSchedule)info.GetValue(CLTMAPIContactsConfigurationSerial.KeyIndexSchedule, typeof(VDIndexSchedule));
                this.ContainerClass = info.GetString(CLTMAPIContactsConfigurationSerial.KeyContainerClass);
                this.DefaultContainer = info.GetString(CLTMAPIContactsConfigurationSerial.KeyDefaultContainer);
                this.OldFolderId = info.GetString(CLTMAPIContactsConfigurationSerial.KeyOldFolderId);
                this.OldStoreId = info.GetString(CLTMAPIContactsConfigurationSerial.KeyOldStoreId);
            }
			catch(Exception)
			{
                // With the two-argument constructor a_defaultMapping is null, so this fallback
                // leaves the mapping null.
                this.initDefaults(a_defaultMapping);
			}
        }

        /// <summary>
        /// This method serializes the attributes.
        /// </summary>
        /// <param name="info">The SerializationInfo instance.</param>
        /// <param name="context">The StreamingContext instance.</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// set values to serialization info
			// only member variables can/should be serialized
			try
			{
				// Keys here must match the names read by the deserialization constructor; the
				// mapping and m_baseData are not written at all.
				info.AddValue("ClassVersion", this.ClassVersion);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyFolderId, this.FolderId);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyFolderName, this.FolderName);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyStoreId, this.StoreId);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyStoreName, this.StoreName);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyProfileName, this.ProfileName);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyIndexStrategyType, this.IndexStrategyType);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyIndexSchedule, this.IndexSchedule);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyContainerClass, this.ContainerClass);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyDefaultContainer, this.DefaultContainer);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyOldFolderId, this.OldFolderId);
                info.AddValue(CLTMAPIContactsConfigurationSerial.KeyOldStoreId, this.OldStoreId);
			}
			catch(Exception)
			{
			}
        }

        #endregion


        #endregion Constructor / Destructor / Initialization


        #region Private methods
        /// <summary>
        /// Creates a special config XElement. It is used to write the specific config data to the
        /// database.
        /// </summary>
        internal XElement CreateConfigXml()
        {
            // IndexStrategyType and IndexSchedule are not written into SpecialConfig;
            // SetConfiguration reads them from a separate "Index" element.
            var config = new XElement("SpecialConfig");

            config.Add(new XElement("ClassVersion", this.ClassVersion));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyFolderId, this.FolderId));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyFolderName, this.FolderName));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyStoreId, this.StoreId));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyStoreName, this.StoreName));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyProfileName, this.ProfileName));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyContainerClass, this.ContainerClass));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyDefaultContainer, this.DefaultContainer));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyOldFolderId, this.OldFolderId));
            config.Add(new XElement(CLTMAPIContactsConfigurationSerial.KeyOldStoreId, this.OldStoreId));

            return config;
        }

        /// <summary>
        /// The XML elements will be read and stored into the config object.
        /// </summary>
        /// <param name="configXml">XElement containing specific configurations.</param>
        internal void SetConfiguration(XElement configXml)
        {
            XElement config = null;
            try
            {
                // "Index" is a child of the element passed in, and SpecialConfig is its sibling,
                // so both are looked up before configXml is narrowed below.
                config = configXml.Element("Index");
                if (config != null)
                {
                    XAttribute attr = config.Attribute("type");
                    if (attr != null)
                    {
                        this.IndexStrategyType = attr.Value;
                    }

                    XElement indexConfig = config.Element(CLTMAPIContactsConfigurationSerial.KeyIndexSchedule);
                    if (indexConfig != null)
                    {
                        this.IndexSchedule = VDIndexSchedule.CreateFromXml(indexConfig);
                    }
                }

                // Without a SpecialConfig element only the index settings are applied, and all
                // other properties keep their current values.
                configXml = configXml.Element("SpecialConfig");
                if (configXml == null)
                {
                    return;
                }

                // The Version constructor throws on text such as "1" or "x"; the catch then stops
                // parsing, so later elements are not applied.
                config = configXml.Element("ClassVersion");
                // Each element is optional; a missing element leaves that property unchanged
                // rather than clearing it.
                if (config != null)
                {
                    this.ClassVersion = new Version(config.Value);
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyFolderId);
                if (config != null)
                {
                    this.FolderId = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyFolderName);
                if (config != null)
                {
                    this.FolderName = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyStoreId);
                if (config != null)
                {
                    this.StoreId = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyStoreName);
                if (config != null)
                {
                    this.StoreName = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyProfileName);
                if (config != null)
                {
                    this.ProfileName = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyContainerClass);
                if (config != null)
                {
                    this.ContainerClass = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyDefaultContainer);
                if (config != null)
                {
                    this.DefaultContainer = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyOldFolderId);
                if (config != null)
                {
                    this.OldFolderId = config.Value;
                }

                config = configXml.Element(CLTMAPIContactsConfigurationSerial.KeyOldStoreId);
                if (config != null)
                {
                    this.OldStoreId = config.Value;
                }
            }
            catch(Exception ex)
            {
                // config names the last element that was looked up, which is the one that was
                // being processed when the exception occurred.
                Log.CLTMAPI.LOG_ERROR("CLTMAPI.CLTMAPIContactsConfigurationSerial.SetConfiguration", new ATFormatString("Exception: {0}\r\nElement: {1}", new object[] { ex.ToString(), (config == null ? string.Empty : config.Name.ToString()) }));
            }
        }


        #endregion Private methods
    }
}
