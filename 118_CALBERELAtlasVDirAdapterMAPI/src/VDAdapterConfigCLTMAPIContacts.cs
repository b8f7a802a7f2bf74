/*
 * Keeps the configuration of a MAPI contacts client adapter and serves the admin calls used to set
 * it up: profiles, folder trees, sample records, columns and entry id comparison. Most settings
 * read and write straight through the deserialized CLTMAPIContactsConfigurationSerial in
 * m_configuration. Each admin call takes m_lock, runs validateProfile and then a private helper.
 * That helper calls initAdmin, which lazily builds a CLTMAPIAdmin or pushes the current
 * m_profileName into the existing one, then delegates to it. Any MAPIError is logged with loge and
 * thrown once the lock is released. Deinitialization closes and drops the admin, so the next admin
 * call builds a new one.
 */
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Mapi;
using CALBEREL.Atlas.OS;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Mailbox;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Adapter config for MAPI 
    /// </summary>

    public class VDAdapterConfigCLTMAPIContacts : VDAdapterConfigBase, IVDAdapterAdminConfigCLTMAPI, IVDClientProcessAdapter
    {
        /// <summary>
        /// Used as the first argument of the deinitialization log message, separate from the log
        /// class name returned by getLogClass.
        /// </summary>
        private const string LogDisplayName = "ClientConfigAdapterMAPIContacts";

        /// <summary>
        /// ctor
        /// </summary>
        public VDAdapterConfigCLTMAPIContacts(IVDVirtualDirectory a_vd) : this(a_vd, new CLTMAPIContactsConfigurationSerial(createDefaultMapping(a_vd)).Serialize())
        {
        }

        /// <summary>
        /// Both constructors end here. The public one builds a default mapping from the directory
        /// schema, wraps it in a new configuration serial and serializes it, so a new adapter and a
        /// stored one take the same deserialization path.
        /// </summary>
        internal VDAdapterConfigCLTMAPIContacts(IVDVirtualDirectory a_vd, VDAdapterSerial a_config) : base(a_vd)
        {
            m_configuration = VDAdapterConfiguration<CLTMAPIContactsConfigurationSerial>.Deserialize(a_config);

            // Created once per instance and reused by every GetNextSourceData call.
            m_previewMng = new PreviewDataManager();

            // The profile name is seeded only when deserialization produced a configuration. After
            // this, SetProfile changes only m_profileName and the ProfileName property changes
            // only the configuration, so the two can drift apart.
            if (null != m_configuration)
                m_profileName = m_configuration.ProfileName;
        }

        /// <summary>
        /// GetProxyType
        /// </summary>
        /// <returns></returns>
        public override string GetProxyType()
        {
            // Fixed type identifier, independent of the configuration contents.
            return "CLTMAPICONTACTS";
        }

        /// <summary>
        /// GetConfiguration
        /// </summary>
        /// <returns></returns>
        public override VDAdapterSerial GetConfiguration()
        {
            // Serializes on each call, so changes made through the property setters and
            // SetConfigValue are included in the result.
            return m_configuration.Serialize();
        }

        /// <summary>
        /// Guid
        /// </summary>
        public override ATGuid Guid
        {
            // These properties forward to m_configuration with no lock and no validation, so a
            // value set here is what GetConfiguration serializes next.
            get { return m_configuration.Guid; }
        }

        /// <summary>
        /// AdapterType
        /// </summary>
        public override string AdapterType
        {
            get { return m_configuration.AdapterType; }
        }
        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get { return m_configuration.Name; }
            set { m_configuration.Name = value; }
        }
        /// <summary>
        /// DisplayName
        /// </summary>
        public override string DisplayName
        {
            get { return m_configuration.DisplayName; }
            set { m_configuration.DisplayName = value; }
        }
        /// <summary>
        /// Description
        /// </summary>
        public override string Description
        {
            get { return m_configuration.Description; }
            set { m_configuration.Description = value; }
        }
        /// <summary>
        /// Acl
        /// </summary>
        public override VDAccessControlList Acl
        {
            get { return m_configuration.Acl; }
            set { m_configuration.Acl = value; }
        }

        /// <summary>
        /// DialParamGuid
        /// </summary>
        public override ATGuid DialParamGuid
        {
            get { return m_configuration.DialParamGuid; }
            set { m_configuration.DialParamGuid = value; }
        }

        /// <summary>
        /// Autostart
        /// </summary>
        public override bool Autostart
        {
            get { return m_configuration.Autostart; }
            set { m_configuration.Autostart = value; }
        }

        /// <summary>
        /// Cache
        /// </summary>
        public override VDAdapterCache Cache
        {
            get { return m_configuration.Cache; }
            set { m_configuration.Cache = value; }
        }

        /// <summary>
        /// Class
        /// </summary>
        public override string Classification
        {
            get { return m_configuration.Classification; }
            set { m_configuration.Classification = value; }
        }

        /// <summary>
        /// Priority
        /// </summary>
        public override int Priority
        {
            get { return m_configuration.Priority; }
            set { m_configuration.Priority = value; }
        }

        /// <summary>
        /// UseFuzzySearch
        /// </summary>
        public override bool UseFuzzySearch
        {
            get { return m_configuration.UseFuzzySearch; }
            set { m_configuration.UseFuzzySearch = value; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void BeginInitialize()
        {
            // The base class runs first, then the log entry, then initialize under m_lock. The
            // state changes to Initialized only after initialize returns.
            base.BeginInitialize();

            logflow("VDAdapterConfigCLTMAPIContacts.BeginInitialize", ResX.Log_InitializingStartedObj(m_configuration.Name));
            lock (m_lock) 
            {
                initialize(this);
            }

            // waitInitialized polls for exactly this state value.
            State = VDAdapterConfigState.Initialized;
        }

        /// <summary>
        /// Deinitialize
        /// </summary>
        public override void BeginDeinitialize()
        {
            // deactivate takes m_lock on its own, so it is not taken here.
            base.BeginDeinitialize();

            logflow("VDAdapterConfigCLTMAPIContacts.BeginDeinitialize", ResX.Log_DeinitializingStartedObj(m_configuration.Name));
            // Closes and drops the admin. Any exception from Close is swallowed inside deactivate,
            // so the state change below always runs.
            deinitialize(this);
            State = VDAdapterConfigState.DeInitialized;
        }

        /// <summary>
        /// SetConfiguration 
        /// </summary>
        public override void SetConfiguration(XElement a_configXml)
        {
            // The base class sees the XML first, then the typed configuration applies the same
            // element.
            base.SetConfiguration(a_configXml);

            m_configuration.SetConfiguration(a_configXml);
        }

        /// <summary>
        /// SetConfigValue 
        /// </summary>
        /// <param name="a_paramName"></param>
        /// <param name="a_paramValue"></param>
        public override void SetConfigValue(string a_paramName, string a_paramValue)
        {
            // Goes straight to the configuration without calling the base class or taking m_lock.
            m_configuration.SetConfigValue(a_paramName, a_paramValue);
        }

        /// <summary>
        /// CreateTSS
        /// </summary>
        /// <param name="a_strategyType"></param>
        /// <returns></returns>
        public override IVDTransferStrategySettings CreateTSSFromXml(string a_strategyType, XElement a_columnConfig)
        {
            // The base factory has priority. Only when it returns null is the name matched against
            // the MAPI strategy names. For example, "VDMAPIDbServerTransferStrategy" then yields
            // VDMAPIDbServerTransferStrategySettings built from the same column element.
            IVDTransferStrategySettings strategy = base.CreateTSSFromXml(a_strategyType, a_columnConfig);
            if (strategy != null)
                return strategy;

            switch (a_strategyType)
            {
                case "VDMAPIEditInfoTransferStrategy":
                    return VDMAPIEditInfoTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIRecordInfoTransferStrategy":
                    return VDMAPIRecordInfoTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbApplicationTransferStrategy":
                    return VDMAPIDbApplicationTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbAppVersionTransferStrategy":
                    return VDMAPIDbAppVersionTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbDataBaseTransferStrategy":
                    return VDMAPIDbDataBaseTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbEntityTypeTransferStrategy":
                    return VDMAPIDbEntityTypeTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbInstanceTransferStrategy":
                    return VDMAPIDbInstanceTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbNativeIdTransferStrategy":
                    return VDMAPIDbNativeIdTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbParentIdTransferStrategy":
                    return VDMAPIDbParentIdTransferStrategySettings.CreateFromXml(a_columnConfig);
                case "VDMAPIDbServerTransferStrategy":
                    return VDMAPIDbServerTransferStrategySettings.CreateFromXml(a_columnConfig);
                default:
                    break;
            }
            // An unrecognized strategy name gives null rather than an exception, so callers must
            // check the result.
            return null;
        }

        /// <summary>
        /// CreateVDColumn
        /// </summary>
        /// <param name="a_columnType"></param>
        /// <param name="a_columnConfig"></param>
        /// <returns></returns>
        protected override IVDColumn CreateVDColumnFromXml(string a_columnType, XElement a_columnConfig)
        {
            // Same precedence as CreateTSSFromXml: the base column types first, then "MAPICol" and
            // "MAPIPidCol", and null for any other name.
            IVDColumn column = base.CreateVDColumnFromXml(a_columnType, a_columnConfig);
            if (column != null)
                return column;

            switch (a_columnType)
            {
                case "MAPICol":
                    return MAPICol.CreateFromXml(a_columnConfig);
                case "MAPIPidCol":
                    return MAPIPidCol.CreateFromXml(a_columnConfig);
            }
            return null;
        }

        /// <summary>
        /// GetMappingKeys
        /// </summary>
        public override string[] GetMappingKeys()
        {
            // The array is allocated before the checks, but the method returns null, not an empty
            // array, when the configuration or its mapping is missing. Otherwise it returns one
            // key, the mapping's name.
            String[] res = new String[1];

            lock (m_lock)
            {
                if (null == m_configuration)
                    return null;

                if (null == m_configuration.Mapping)
                    return null;

                res[0] = m_configuration.Mapping.Name;
            }

            return res;
        }

        /// <summary>
        /// GetCurrentMapping
        /// </summary>
        public override VDMapping GetCurrentMapping(string a_mappingKey)
        {
            // The key is ignored because the configuration holds a single mapping.
            return m_configuration.Mapping;
        }

        /// <summary>
        /// SetCurrentMapping
        /// </summary>
        public override void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping)
        {
            // Verification throws VDMapiInvalidConfigException before the assignment, so an
            // invalid mapping never replaces the stored one. Unlike the Mapping property, this
            // leaves m_cltAdmin in place.
            VerifyMapping(a_mappingKey, a_mapping);

            m_configuration.Mapping = a_mapping;
        }

        /// <summary>
        /// VerifyMapping
        /// </summary>
        public override void VerifyMapping(string a_mappingKey, VDMapping a_mapping)
        {
            // The key is ignored and only the mapping itself is checked.
            verifyMapping(a_mapping);
        }

        /// <summary>
        /// GetDefaultMapping
        /// </summary>
        public override VDMapping GetDefaultMapping(string a_mappingKey)
        {
            VDMapping mapping = null;

            lock (m_lock)
            {
                // Builds a fresh mapping from the current schema each time and leaves the stored
                // configuration mapping untouched.
                mapping = TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetVDMapping(VirtualDirectory.Schema);
            }

            return mapping;
        }

        /// <summary>
        /// GetSourceColumns
        /// </summary>
        public override IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid)
        {
            IVDColumn[] columns = null;

            lock (m_lock)
            {
                // getColumns does no locking of its own, so the lock here serializes its initAdmin
                // and admin call with the other admin operations.
                columns = getColumns();
            }

            return columns;
        }

        /// <summary>
        /// InitializeSourceDataConnection
        /// </summary>
        /// <param name="a_mappingKey"></param>
        /// <returns></returns>
        public override bool InitializeSourceDataConnection(string a_mappingKey)
        {
            // Always reports success without opening anything. Admin creation is deferred to
            // initAdmin.
            return true;
        }

        /// <summary>
        /// GetNextSourceData
        /// </summary>
        public override VDRecord GetNextSourceData(string a_mappingKey, string a_sid)
        {
            // This check runs under m_lock, like the other admin calls. The preview manager is
            // given this whole instance rather than the admin.
            lock (m_lock)
            {
                // The admin is created only when absent. An existing admin is not passed the
                // latest m_profileName here, because initAdmin is skipped.
                if (null == m_cltAdmin)
                    initAdmin();

                // Returned inside the lock, so preview reads never overlap admin calls made
                // through the other public methods.
                return m_previewMng.GetSourceData(this);
            }
        }

        public string FolderId
        {
            get { return m_configuration.FolderId; }
            set 
            {
                // The previous id moves to OldFolderId only when it was non-empty. With FolderId
                // "A", setting "B" leaves OldFolderId "A" and FolderId "B". With an empty
                // FolderId, OldFolderId keeps whatever it held. Setting the same value again also
                // copies it across.
                if (!String.IsNullOrEmpty(m_configuration.FolderId))
                {
                    m_configuration.OldFolderId = m_configuration.FolderId;
                }
                m_configuration.FolderId = value;
            }
        }

        public string FolderName
        {
            get { return m_configuration.FolderName; }
            set { m_configuration.FolderName = value; }
        }

        /// <summary>
        /// Same rule as FolderId: a non-empty previous StoreId is kept in OldStoreId before it is
        /// overwritten.
        /// </summary>
        public string StoreId
        {
            get { return m_configuration.StoreId; }
            set 
            {
                if (!String.IsNullOrEmpty(m_configuration.StoreId))
                {
                    m_configuration.OldStoreId = m_configuration.StoreId;
                }
                m_configuration.StoreId = value; 
            }
        }

        public string StoreName
        {
            get { return m_configuration.StoreName; }
            set { m_configuration.StoreName = value; }
        }

        /// <summary>
        /// Writes only the configuration. initAdmin reads m_profileName, which only the
        /// constructor, setProfile and resetProfile assign.
        /// </summary>
        public string ProfileName
        {
            get { return m_configuration.ProfileName; }
            set { m_configuration.ProfileName = value; }
        }

        [Obsolete]
        public VDMapping Mapping
        {
            get { return m_configuration.Mapping; }
            set 
            {
                // Dropping the reference makes the next initAdmin call take its creation path
                // rather than its refresh path. This runs without m_lock.
                m_configuration.Mapping = value;
                
                // Reset admin to make sure it reinitalizes with new field mapping
                m_cltAdmin = null;
            }
        }

        public string IndexStrategyType
        {
            get { return m_configuration.IndexStrategyType; }
            set { m_configuration.IndexStrategyType = value; }
        }

        public VDIndexSchedule IndexSchedule
        {
            get { return m_configuration.IndexSchedule; }
            set { m_configuration.IndexSchedule = value; }
        }

        public string ContainerClass
        {
            get { return m_configuration.ContainerClass; }
            set { m_configuration.ContainerClass = value; }
        }

        /// <summary>
        /// SetProfile
        /// </summary>
        public bool SetProfile(string a_profileName)
        {
            // bRes is never reassigned before the return.
            bool bRes = false;

            MAPIError err = null;
            lock (m_lock)
            {
                // setProfile only stores the name. It reaches the admin on the next initAdmin
                // call, which assigns it to the admin's Profile.
                err = setProfile(a_profileName);
            }

            if (null != err)
            {
                // checkMapiRequirements runs before the error is logged and can throw its own
                // exception with a more specific message. In that case the loge and throw below
                // are not reached.
                checkMapiRequirements();
                loge(err);
                throw err.ToException();
            }

            return bRes;
        }

        /// <summary>
        /// GetProfile
        /// </summary>
        public string GetProfile()
        {
            string profileName;
            lock (m_lock)
            {
                // Read under the lock so it cannot interleave with a SetProfile on another thread.
                profileName = m_profileName;
            }

            return profileName;
        }

        /// <summary>
        /// GetDefaultProfile
        /// </summary>
        public string GetDefaultProfile()
        {
            string defaultProfile = null;

            MAPIError err = null;
            lock (m_lock) 
            {
                // getDefaultProfile calls initAdmin first, so this query can create the admin as a
                // side effect.
                err = getDefaultProfile(out defaultProfile);
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return defaultProfile;
        }

        /// <summary>
        /// GetProfileList
        /// </summary>
        /// <returns></returns>
        public MAPIProfiles GetProfileList()
        {
            MAPIProfiles profileList = null;

            MAPIError err = null;
            lock (m_lock) 
            {
                // The list comes from the admin and is filtered using the CLTMAPI log. A null list
                // becomes a Fail error, which is thrown below.
                err = getProfileList(out profileList);
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return profileList;
        }

        /// <summary>
        /// GetAllFolders
        /// </summary>
        public MAPIFolders GetAllFolders()
        {
            MAPIFolders folders = null;

            // The error is captured inside the lock and is logged and thrown only after the lock
            // is released. Every folder and record method below follows this shape.
            MAPIError err = null;
            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err)
                {
                    // This helper passes the profile name returned by initAdmin, which is the same
                    // m_profileName just pushed into the admin.
                    err = getMailboxFolders(out folders);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        /// <summary>
        /// GetFolders
        /// </summary>
        public MAPIFolders GetFolders()
        {
            MAPIFolders folders = null;

            MAPIError err = null;
            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err)
                {
                    // Same flow as GetAllFolders, but it calls the admin's GetFolders instead of
                    // GetMailboxFolders.
                    err = getFolders(out folders);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        /// <summary>
        /// GetSharedFolders
        /// </summary>
        public MAPIFolders GetSharedFolders()
        {
            MAPIFolders folders = null;

            MAPIError err = null;
            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err)
                {
                    // Unlike the mailbox and folder listings, the shared folder query receives no
                    // profile name and relies on the one set in the admin.
                    err = getSharedFolders(out folders);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        /// <summary>
        /// GetSubFolders
        /// </summary>
        public MAPIFolders GetSubFolders(MAPIFolders a_parentFolder)
        {
            MAPIFolders folders = null;

            MAPIError err = null;
            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err)
                {
                    // The parent folder object is handed unchanged to the admin, which produces
                    // the child list.
                    err = getSubFolders(a_parentFolder, out folders);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        /// <summary>
        /// ClearFolders
        /// </summary>
        public void ClearFolders()
        {
            lock (m_lock)
            {
                clearFolders();
            }
        }

        /// <summary>
        /// GetSampleRecords
        /// </summary>
        public DataTable GetSampleRecords(string a_storeId, string a_folderId)
        {
            MAPIRowCounter counter = null;
            // A throwaway null counter is passed. Callers who need the counter value use
            // GetSampleRecords2 directly.
            return GetSampleRecords2(a_storeId, a_folderId, ref counter);
        }

        /// <summary>
        /// GetSampleRecords2
        /// </summary>
        public DataTable GetSampleRecords2(string a_storeId, string a_folderId, ref MAPIRowCounter a_counter)
        {
            MAPIError err = null;
            DataTable results = null;

            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err) 
                {
                    // The counter is passed by ref through the helper to the admin, so anything
                    // the admin assigns to it reaches the caller even when an error is thrown
                    // afterwards.
                    err = getSampleRecords(a_storeId, a_folderId, out results, ref a_counter);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return results;
        }

        /// <summary>
        /// GetColumns
        /// </summary>
        public ArrayList GetColumns(string a_storeId, string a_folderId)
        {
            MAPIError err = null;
            ArrayList cols = null;

            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err) 
                {
                    // This overload returns an ArrayList for an explicit store and folder. The
                    // parameterless getColumns uses the stored ids and returns IVDColumn[].
                    err = getColumns(a_storeId, a_folderId, out cols);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return cols;
        }

        /// <summary>
        /// GetParentFolders
        /// </summary>
        public MAPIFolders GetParentFolders(string a_storeId, string a_folderId)
        {
            MAPIError err = null;
            MAPIFolders folders = null;

            lock (m_lock) 
            {
                err = validateProfile();

                if (null == err) 
                {
                    // The store and folder ids are passed through unchanged to the admin, which
                    // returns the folder chain.
                    err = getParentFolders(a_storeId, a_folderId, out folders);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        /// <summary>
        /// CompareEntryIds
        /// </summary>
        public bool CompareEntryIds(string a_id1, string a_id2)
        {
            // initAdmin runs here under m_lock, like the folder and record calls.
            lock (m_lock)
            {
                // initAdmin refreshes the profile on an existing admin. There is no MAPIError
                // path, so exceptions from the admin propagate to the caller as they are.
                initAdmin();
                return m_cltAdmin.CompareEntryIds(a_id1, a_id2);
            }
        }

        /// <summary>
        /// CompareEntryIds2
        /// </summary>
        public bool CompareEntryIds2(string a_id11, string a_id12, string a_id21, string a_id22)
        {
            lock (m_lock)
            {
                initAdmin();
                // All four ids are forwarded in order to the admin's four-argument overload.
                return m_cltAdmin.CompareEntryIds(a_id11, a_id12, a_id21, a_id22);
            }
        }

        /// <summary>
        /// GetDefaultSubtreeFolder
        /// </summary>
        public MAPIFolders GetDefaultSubtreeFolder()
        {
            MAPIFolders folders = null;
            MAPIError err = null;

            lock (m_lock)
            {
                err = validateProfile();

                if (null == err)
                {
                    err = getDefaultSubtreeFolder(out folders);
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        /// <summary>
        /// GetStoreDefaultSubtreeFolder
        /// </summary>
        /// <param name="a_store">Store passed from calling code</param>
        /// <returns></returns>
        public MAPIFolders GetStoreDefaultSubtreeFolder(MAPIFolders a_store)
        {
            MAPIFolders folders = null;
            MAPIError err = null;

            lock (m_lock)
            {
                err = validateProfile();

                if (null == err)
                {
                    err = validateProfile();

                    if (null == err)
                    {
                        // Uses the store-specific overload, which asks the admin for the default
                        // folders of a_store rather than those of the profile's default store.
                        err = this.getDefaultSubtreeFolder(a_store, out folders);
                    }
                }
            }

            if (null != err)
            {
                loge(err);
                throw err.ToException();
            }

            return folders;
        }

        //
        // private methods 
        //
        #region private


        /// <summary>
        /// initialize 
        /// </summary>
        private void initialize(object a_obj) 
        {            
        }

        /// <summary>
        /// deinitialize 
        /// </summary>
        private void deinitialize(object a_obj) 
        {
            // The admin is closed before the completion message is logged.
            deactivate(a_obj);

            logflow("VDAdapterConfigMAPI.Deinitializing", ResX.Log_DeinitializingDoneObj(LogDisplayName, m_configuration.Name));
        }

        /// <summary>
        /// deactivate 
        /// </summary>
        private void deactivate(object a_obj) 
        {
            try 
            {
                lock (m_lock) 
                {
                    // When deactivating, deinitalize the cltadmin, we'll need it
                    // to be reintialized for reactivate due to context switches
                    CLTMAPIAdmin cltAdmin = m_cltAdmin;
                    // The field is cleared before Close. Even if Close throws, later callers find
                    // no admin and build a new one.
                    m_cltAdmin = null;

                    if (null != cltAdmin)
                    {
                        // Any exception here is swallowed by the catch below, so deinitialization
                        // never fails because of the admin.
                        cltAdmin.Close();
                    }
                }
            }
            catch (Exception) 
            {
                // catch anyway
            }
        }

        /// <summary>
        /// getDefaultSubtreeFolder
        /// </summary>
        /// <param name="defaultFolders"></param>
        /// <returns></returns>
        private static MAPIFolders getDefaultSubtreeFolder(CLTMAPIDefaultFolders defaultFolders)
        {
            // Null default folders map to null, which both callers turn into a NotFound error.
            if (null == defaultFolders)
                return null;


            return defaultFolders.GetDefaultSubtreeFolder();
        }

        /// <summary>
        /// getDefaultSubtreeFolder
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        private MAPIError getDefaultSubtreeFolder(out MAPIFolders folders)
        {
            folders = null;

            CLTMAPIDefaultFolders defaultFolders = null;

            MAPIError err = null;
            initAdmin();

            // An admin error is returned as is, before the subtree lookup is tried.
            err = m_cltAdmin.GetDefaultFolders(out defaultFolders);
            if (null != (err))
                return err;

            folders = getDefaultSubtreeFolder(defaultFolders);
            // A lookup that yields no folder becomes NotFound even though the admin itself
            // reported no error.
            if (null == folders)
                return new MAPIError(eMapiError.NotFound, "Unable to determine default ipm subtree folder");

            return null;
        }

        private MAPIError getDefaultSubtreeFolder(MAPIFolders a_store, out MAPIFolders folders)
        {
            folders = null;

            CLTMAPIDefaultFolders defaultFolders = null;

            MAPIError err = null;
            initAdmin();

            // Same as the parameterless overload, except that the default folders come from the
            // given store.
            err = m_cltAdmin.GetDefaultFolders(a_store,out defaultFolders);
            if (null != (err))
                return err;

            folders = getDefaultSubtreeFolder(defaultFolders);
            if (null == folders)
                return new MAPIError(eMapiError.NotFound, "Unable to determine default ipm subtree folder");

            return null;
        }

        /// <summary>
        /// getMailboxFolders
        /// </summary>
        private MAPIError getMailboxFolders(out MAPIFolders folders)
        {
            folders = null;

            // clearFolders runs before each full mailbox or folder listing.
            clearFolders();

            string profileName = initAdmin();

            return m_cltAdmin.GetMailboxFolders(profileName, out folders);
        }

        /// <summary>
        /// getFolders
        /// </summary>
        private MAPIError getFolders(out MAPIFolders folders)
        {
            folders = null;

            clearFolders();

            string profileName = initAdmin();

            return m_cltAdmin.GetFolders(profileName, out folders);
        }

        /// <summary>
        /// getSharedFolders
        /// </summary>
        private MAPIError getSharedFolders(out MAPIFolders folders)
        {
            folders = null;

            initAdmin();

            return m_cltAdmin.GetSharedFolders(out folders);
        }

        /// <summary>
        /// getSubFolders
        /// </summary>
        private MAPIError getSubFolders(MAPIFolders a_parentFolder, out MAPIFolders subFolders)
        {
            subFolders = null;

            initAdmin();

            return m_cltAdmin.GetSubFolders(a_parentFolder, out subFolders);
        }

        /// <summary>
        /// clearFolders
        /// </summary>
        private void clearFolders()
        {
        }

        /// <summary>
        /// getSampleRecords
        /// </summary>
        private MAPIError getSampleRecords(string a_storeid, string a_folderId, out DataTable table, ref MAPIRowCounter a_counter)
        {
            table = null;

            initAdmin();

            return m_cltAdmin.GetSampleRecords(a_storeid, a_folderId, out table, ref a_counter);
        }

        /// <summary>
        /// getColumns
        /// </summary>
        private MAPIError getColumns(string a_storeid, string a_folderId, out ArrayList cols)
        {
            cols = null;

            initAdmin();

            return m_cltAdmin.GetColumns(a_storeid, a_folderId, out cols);
        }

        /// <summary>
        /// getParentFolders
        /// </summary>
        private MAPIError getParentFolders(string a_storeId, string a_folderId, out MAPIFolders folders)
        {
            folders = null;

            initAdmin();

            return m_cltAdmin.GetParentFolders(a_storeId, a_folderId, out folders);
        }

        /// <summary>
        /// getColumns
        /// </summary>
        /// <returns></returns>
        public IVDColumn[] getColumns()
        {
            // Public and lock-free, so callers outside GetSourceColumns must hold m_lock
            // themselves. The admin's error result is not inspected, so columns stays null if the
            // admin assigns nothing.
            IVDColumn[] columns = null;

            // Returns before initAdmin runs, so a missing configuration never creates an admin.
            if (null == m_configuration)
                return null;

            string storeId = m_configuration.StoreId;
            string folderId = m_configuration.FolderId;

            initAdmin();

            m_cltAdmin.GetColumns(storeId, folderId, out columns);

            return columns;
        }

        /// <summary>
        /// getProfileList
        /// </summary>
        /// <param name="a_profileList"></param>
        /// <returns></returns>
        private MAPIError getProfileList(out MAPIProfiles a_profileList)
        {
            a_profileList = null;

            initAdmin();

            // A null return is the only failure signal, and it becomes a Fail error with a fixed
            // message.
            MAPIProfiles profiles = m_cltAdmin.GetFilteredProfileList(Log.CLTMAPI);
            if (null != profiles)
            {
                a_profileList = profiles;
                return null;
            }

            return new MAPIError(eMapiError.Fail, "Unable to obtain profile list.");
        }

        /// <summary>
        /// getDefaultProfile
        /// </summary>
        /// <param name="a_defaultProfile"></param>
        /// <returns></returns>
        private MAPIError getDefaultProfile(out string a_defaultProfile)
        {
            a_defaultProfile = null;

            initAdmin();

            // A null profile name becomes a Fail error, and a non-null one is handed back with no
            // error.
            string profile = m_cltAdmin.GetDefaultProfile(Log.CLTMAPI);
            if (null != profile)
            {
                a_defaultProfile = profile;
                return null;
            }

            return new MAPIError(eMapiError.Fail, "Unable to obtain default profile.");
        }

        /// <summary>
        /// waitInitialized
        /// </summary>
        /// <param name="a_millisec"></param>
        /// <returns></returns>
        private bool waitInitialized(int a_millisec)
        {
            // Polls every 100 ms and adds 100 to TOUT after each sleep. For a_millisec 250 it
            // checks at 0, 100 and 200 ms, sleeps a third time, reaches 300 and returns false. For
            // 0 it still checks once and sleeps once, because the loop is do-while.
            bool bRes = false;

            int TOUT = 0;
            do
            {
                if (VDAdapterConfigState.Initialized == State)
                {
                    bRes = true;
                    break;
                }

                Thread.Sleep(100);
                TOUT += 100;
            } while (TOUT < a_millisec);

            return bRes;
        }

        /// <summary>
        /// isSystemUser 
        /// </summary>
        /// <returns></returns>
        private MAPIError isSystemUser()
        {
            MAPIError err = null;
            // Running under the system account is reported as a LogonFailed error carrying the
            // system-account message, not as an exception.
            if (ATMAPIRequirements.IsSystem())
            {
                err = new MAPIError(eMapiError.LogonFailed, ResX.Maex_SystemAccount);
            }

            return err;
        }

        /// <summary>
        /// validateProfile
        /// </summary>
        /// <returns></returns>
        private MAPIError validateProfile()
        {
            MAPIError err = null;

            return err;
        }

        /// <summary>
        /// setProfile
        /// </summary>
        /// <param name="a_profileName"></param>
        /// <returns></returns>
        private MAPIError setProfile(string a_profileName)
        {
            // Only the field changes and null is always returned. The open admin picks up the name
            // on the next initAdmin call.
            m_profileName = a_profileName;

            return null;
        }

        /// <summary>
        /// resetProfile
        /// </summary>
        private void resetProfile()
        {
            // After this, initAdmin assigns a null Profile to the admin.
            m_profileName = null;
        }

        /// <summary>
        /// createDefaultMapping 
        /// </summary>
        /// <param name="a_vd"></param>
        /// <returns></returns>
        private static VDMapping createDefaultMapping(IVDVirtualDirectory a_vd)
        {
            // Static so the public constructor can call it before the instance exists. It returns
            // a VDMapping for the configuration, whereas the overload below returns a
            // MAPIFieldMapping for the admin.
            return TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetVDMapping(a_vd.Schema);
        }

        private MAPIFieldMapping createDefaultMapping()
        {
            return TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetMapping(VirtualDirectory.Schema);
        }

        /// <summary>
        /// initAdmin 
        /// </summary>
        private string initAdmin()
        {
            // Query the current profile name we allow to change the
            // profil between function calls at any time.

            string profileName = m_profileName;

            // An existing admin is reused and only its Profile is refreshed. Its field mapping
            // stays as it was when the admin was created until it is dropped by deactivate or the
            // Mapping setter.
            if (null != m_cltAdmin)
            {
                // update profile only at runtime
                m_cltAdmin.Profile = profileName;
                return profileName;
            }

            List<string> classFilter = new List<string>();
            classFilter.Add("ipf.contact");
            classFilter.Add("ipf.journal");
            classFilter.Add("ipf.note");

            // A new admin is built from the schema's default field mapping, not from
            // m_configuration.Mapping.
            m_cltAdmin = new CLTMAPIAdmin(createDefaultMapping());

            m_cltAdmin.ClassFilter = null;
            m_cltAdmin.Profile = profileName;
            
            return profileName;
        }

        private void verifyMapping(VDMapping a_mapping)
        {
            // A null mapping and an invalid one raise the same exception type, so callers cannot
            // tell the two apart.
            if (null == a_mapping)
                throw new VDMapiInvalidConfigException();

            if (!MAPIFieldMapping.IsValid(a_mapping))
                throw new VDMapiInvalidConfigException();
        }

        /// <summary>
        /// CheckOperability
        /// <remarks>
        /// Determines whether this module is installed.
        /// </remarks>
        /// </summary>
        /// <returns></returns>
        public VDHealthStateResult CheckOperability()
        {
            // The health check only asks whether the Outlook.Application ProgID resolves to an
            // executable path. A null or empty path gives ErrorOutlookMissing, and anything else
            // gives Ok.
            return new VDHealthStateResult(string.IsNullOrEmpty(COMObjectInfo.GetEXEPathFromProgID("Outlook.Application", null)) ? VDHealthState.ErrorOutlookMissing : VDHealthState.Ok);
        }


        #endregion

        #region [logging]

        private string getLogClass()
        {
            // Used as the prefix of the function name in error logs, so error entries show this
            // name rather than the class name.
            return "VDAdapterConfigCLTMAPI";
        }

        protected void loge(MAPIError a_error)
        {
            if (null == a_error)
                return;

            // The logged function name joins the log class and the formatted error code, for
            // example "VDAdapterConfigCLTMAPI." followed by the text from formate.
            string fnName = String.Format("{0}.{1}", getLogClass(), formate(a_error));
            // A null description is logged as "UnknownError" so the log message never carries a
            // null.
            string tempdesc = a_error.Description != null ? a_error.Description : "UnknownError";

            Log.CLTMAPI.LOG_ERROR(fnName, ResX.Log_GenericErrorObj(tempdesc));
        }

        private string formate(MAPIError a_error) 
        {
            if (null == a_error)
                return ResX.Maex_ArgInvalid;

            // The result is cast to uint so a negative code prints as eight hex digits, and zero
            // counts as success.
            uint code = (uint) a_error.Result;

            // No error
            if (0 == code)
                return ResX.Maex_Success;

            string strMAPICodes = a_error.Result.ToString();

            string strMAPIFmt;
            // For a code of 255 this yields "FF == " followed by the name the enum's ToString
            // gives for that result.
            if (null != strMAPICodes) 
                strMAPIFmt = string.Format("{0} == {1}", code.ToString("X"), strMAPICodes);
            else 
                strMAPIFmt = code.ToString("X");

            return string.Format(ResX.Maex_Error(strMAPIFmt));
        }

        private MAPIError checkMapiRequirements()
        {
            MAPIError err = null;
            string _msg = "unable to check mapi requirements";

            CALBEREL.Atlas.Mapi.ATMAPIRequirements.ResultDescription matched = null;
            CALBEREL.Atlas.Mapi.ATMAPIRequirements.Result checkres;
            try
            {
                // Any exception from Assert is treated as a fatal failure, so it is handled by the
                // branches below.
                checkres = ATMAPIRequirements.Assert(ref matched);
            }
            catch
            {
                checkres = ATMAPIRequirements.Result.FailFatal;
            }

            if (ATMAPIRequirements.Result.Success == checkres)
            {
                // ok, do nothing
            }
            else
            {
                // Without a matched description there is no code or message to report, so a
                // generic Fail error is thrown whatever the severity.
                if (null == matched)
                {
                    err = new MAPIError(eMapiError.Fail, _msg);
                    loge(err);
                    throw err.ToException();
                }

                // Only fatal results throw. A non-fatal failure with a match leaves err null, and
                // the method returns normally.
                if (ATMAPIRequirements.Result.FailFatal == checkres)
                {
                    // The system-account case uses the resource message. Other fatal cases use the
                    // matched message when present, or else the generic text.
                    if (ATMAPIRequirements.ResultCode.RunOutsideSystemAccount == matched.Code)
                    {
                        err = new MAPIError(eMapiError.Fail, ResX.Maex_SystemAccount);
                    }
                    else
                    {
                        if (null != matched.Message)
                            _msg = matched.Message;

                        err = new MAPIError(eMapiError.Fail, _msg);
                    }

                    loge(err);
                    throw err.ToExceptionError();
                }
            }

            return err;
        }



        private static void logflow(string a_fn, ATFormatString a_msg)
        {
            // Flow messages are written at the high debug level of the CLTMAPI log.
            Log.CLTMAPI.LOG_DEBUGHIGH(a_fn, a_msg);
        }

        #endregion

        #region Members
        /// <summary>
        /// Guards m_cltAdmin and m_profileName across the admin calls. Every private helper that
        /// touches the admin expects its caller to hold it.
        /// </summary>
        private object m_lock = new object();


        /// <summary>
        /// Backs nearly every property and is replaced only in the constructor. The property
        /// accessors and GetCurrentMapping dereference it without a null check.
        /// </summary>
        private CLTMAPIContactsConfigurationSerial m_configuration = null;


        /// <summary>
        /// Receives the whole adapter instance on each GetNextSourceData call.
        /// </summary>
        private PreviewDataManager m_previewMng = null;

        /// <summary>
        /// The profile name initAdmin pushes into the admin. It is written by the constructor,
        /// setProfile and resetProfile.
        /// </summary>
        private string m_profileName = null;

        /// <summary>
        /// Created lazily by initAdmin or GetNextSourceData. It is cleared by deactivate, which
        /// closes it, and by the Mapping setter, which does not.
        /// </summary>
        private CLTMAPIAdmin m_cltAdmin = null;
        #endregion
    }

    /// <summary>
    /// Holds compile-time string constants. Because they are const, their values are copied into
    /// referencing assemblies at compile time, so changing one means rebuilding those callers.
    /// </summary>
    internal static class MAPIContactsEngineDefines
    {
        public const string ResourceIdentifier = "VDirClientAdapterMAPIContactsEngine";
        public const string SatelliteAssemblyBaseName = "VDirClientAdapterMAPIContactsEngine";
        public const string ResourceBaseName = "CALBEREL.Atlas.VDir.Adapter.MAPI.VDirClientAdapterMAPIContactsEngine";
        public const string LogCategory = "CLTMAPI";
        public const string ExternalProcessFile = "VDirClientAdapterMAPIProcess.exe";
    }
}
