/*
 * Configures a client-side MAPI adapter for one virtual directory, keeping all persisted settings
 * in a deserialized CLTMAPIConfigurationSerial that the pass-through properties read and write.
 * Admin calls for profiles, folders, sample records, columns and entry-id comparison take m_lock
 * and reach MAPI through a CLTMAPIAdmin object. initAdmin creates that object on demand and binds
 * it to the profile name last given to SetProfile. clearFolders, deactivate and the Mapping setter
 * drop the object, so the next call builds a fresh one. A MAPIError from a helper is logged with
 * loge and rethrown outside the lock as an exception. The XML factories check the base class first
 * and fall back to MAPI-specific strategies and columns only when it returns null.
 */
using System;
using System.Collections;

using System.Linq;

using System.Xml.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Mapi;
using CALBEREL.Atlas.Resource;


using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Mailbox;

using System.Data;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /// <summary>
  /// Persisted state lives in m_configuration; m_profileName and m_cltAdmin exist only at runtime
  /// and are not part of what GetConfiguration serializes.
  /// </summary>
  public class VDAdapterConfigCLTMAPI : VDAdapterConfigBase, IVDAdapterAdminConfigCLTMAPI, IVDClientProcessAdapter
  {
    /// <summary>
    /// Serializes the admin calls that use m_cltAdmin and m_profileName, so two of them never drive
    /// the same admin object at once.
    /// </summary>
    private object m_lock = new object();

    /// <summary>
    /// Rebuilds the typed configuration from a serialized blob, so the public constructor and any
    /// loader of saved adapters go through the same path.
    /// </summary>
    internal VDAdapterConfigCLTMAPI(IVDVirtualDirectory a_vd, VDAdapterSerial a_config)
      : base(a_vd)
    {
      m_configuration = VDAdapterConfiguration<CLTMAPIConfigurationSerial>.Deserialize(a_config);

      m_previewMng = new PreviewDataManager();
    }

    /// <summary>
    /// A new adapter starts from a default mapping built from the directory's schema; it is
    /// serialized and then read back through the internal constructor.
    /// </summary>
    public VDAdapterConfigCLTMAPI(IVDVirtualDirectory a_vd)
      : this(a_vd, new CLTMAPIConfigurationSerial(createDefaultMapping(a_vd)).Serialize())
    { }

    #region IVDAdapterConfig

    public override string GetProxyType()
    {
      return "CLTMAPI";
    }

    /// <summary>
    /// Only m_configuration is serialized, so the chosen profile name and the admin object are not
    /// saved.
    /// </summary>
    public override VDAdapterSerial GetConfiguration()
    {
      return this.m_configuration.Serialize();
    }

    #endregion

    #region properties from IVDAdapter

    /// <summary>
    /// These properties pass straight through to m_configuration without taking m_lock, so a change
    /// shows up in the next GetConfiguration result.
    /// </summary>
    public override ATGuid Guid
    {
      get { return m_configuration.Guid; }
    }

    public override string AdapterType
    {
      get { return m_configuration.AdapterType; }
    }

    public override string Name
    {
      get { return m_configuration.Name; }
      set { m_configuration.Name = value; }
    }

    public override string DisplayName
    {
      get { return m_configuration.DisplayName; }
      set { m_configuration.DisplayName = value; }
    }

    public override string Description
    {
      get { return m_configuration.Description; }
      set { m_configuration.Description = value; }
    }

    public override VDAccessControlList Acl
    {
      get { return m_configuration.Acl; }
      set { m_configuration.Acl = value; }
    }

    public override ATGuid DialParamGuid
    {
      get { return m_configuration.DialParamGuid; }
      set { m_configuration.DialParamGuid = value; }
    }

    public override bool Autostart
    {
      get { return m_configuration.Autostart; }
      set { m_configuration.Autostart = value; }
    }

    public override VDAdapterCache Cache
    {
      get { return m_configuration.Cache; }
      set { m_configuration.Cache = value; }
    }

    public override string Classification
    {
      get { return this.m_configuration.Classification; }
      set { this.m_configuration.Classification = value; }
    }

    public override int Priority
    {
      get { return this.m_configuration.Priority; }
      set { this.m_configuration.Priority = value; }
    }

    public override bool UseFuzzySearch
    {
      get { return m_configuration.UseFuzzySearch; }
      set { m_configuration.UseFuzzySearch = value; }
    }

    #endregion

    #region IVDInitialization

    /// <summary>
    /// Logs the start, runs the local initialize step under m_lock and then marks the adapter
    /// Initialized; initialize has an empty body, so reaching that state does not depend on MAPI
    /// being reachable.
    /// </summary>
    public override void BeginInitialize()
    {
      base.BeginInitialize();

      logflow("VDAdapterConfigCLTMAPI.BeginInitialize",
        ResX.Log_InitializingStartedObj(m_configuration.Name)
      );

      lock (m_lock)
      {
        //initialize need to be here to guarantee not parallel operation with CLTMAPIAdmin
        initialize(this);
      }

      State = VDAdapterConfigState.Initialized;
    }

    /// <summary>
    /// deinitialize closes and drops the admin object, so a later admin call recreates it through
    /// initAdmin.
    /// </summary>
    public override void BeginDeinitialize()
    {
      base.BeginDeinitialize();

      logflow("VDAdapterConfigCLTMAPI.BeginDeinitialize",
        ResX.Log_DeinitializingStartedObj(m_configuration.Name)
      );

      deinitialize(this);

      State = VDAdapterConfigState.Initialized;
    }
    #endregion

    #region IVDAdapterConfigure
    /// <summary>
    /// The base class applies its part of the XML first, then the typed configuration reads the
    /// same element.
    /// </summary>
    public override void SetConfiguration(XElement a_configXml)
    {
      base.SetConfiguration(a_configXml);

      this.m_configuration.SetConfiguration(a_configXml);
    }

    /// <summary>
    /// Unlike SetConfiguration, this goes only to the typed configuration and does not call the
    /// base class.
    /// </summary>
    public override void SetConfigValue(string a_paramName, string a_paramValue)
    {
      m_configuration.SetConfigValue(a_paramName, a_paramValue);
    }
    #endregion

    #region TransferStrategy Support from IVDAdapterConfig
    /// <summary>
    /// Base strategies take precedence; only a null from the base leads to matching the MAPI names.
    /// For example, "VDMAPIDbServerTransferStrategy" unknown to the base reaches the last case, and
    /// an unrecognized name returns null.
    /// </summary>
    public override IVDTransferStrategySettings CreateTSSFromXml(
      string a_strategyType,
      XElement a_columnConfig
    )
    {
      var baseTSS = base.CreateTSSFromXml(a_strategyType, a_columnConfig);
      if (baseTSS != null)
      {
        return baseTSS;
      }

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
        // Null here is the same "not handled" signal this method checks for from the base.
        default:
          return null;
      }
    }

    /// <summary>
    /// Same fallback order as CreateTSSFromXml: base column types first, then MAPICol and
    /// MAPIPidCol, and null for anything else.
    /// </summary>
    protected override IVDColumn CreateVDColumnFromXml(
      string a_columnType,
      XElement a_columnConfig
    )
    {
      var baseColumn = base.CreateVDColumnFromXml(a_columnType, a_columnConfig);
      if (baseColumn != null)
      {
        return baseColumn;
      }

      switch (a_columnType)
      {
        case "MAPICol":
          return MAPICol.CreateFromXml(a_columnConfig);

        case "MAPIPidCol":
          return MAPIPidCol.CreateFromXml(a_columnConfig);

        default:
          return null;
      }
    }

    #endregion

    #region MappingSupport from IVDAdapter
    /// <summary>
    /// This adapter has one mapping, so the key list has exactly one entry, its name; with no
    /// configuration or no mapping it returns null rather than an empty array.
    /// </summary>
    public override string[] GetMappingKeys()
    {
      string[] list = new string[1];

      lock (m_lock)
      {
        if (m_configuration == null)
          return null;
        if (m_configuration.Mapping == null)
          return null;

        list[0] = m_configuration.Mapping.Name;
      }

      return list;
    }

    /// <summary>
    /// The key is ignored because only one mapping exists; SetCurrentMapping, VerifyMapping and
    /// GetDefaultMapping ignore it as well.
    /// </summary>
    public override VDMapping GetCurrentMapping(string a_mappingKey)
    {
      return this.m_configuration.Mapping;
    }

    /// <summary>
    /// Verification runs before assignment, so a null or invalid mapping throws
    /// VDMapiInvalidConfigException and the stored mapping stays as it was.
    /// </summary>
    public override void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping)
    {
      this.VerifyMapping(a_mappingKey, a_mapping);

      this.m_configuration.Mapping = a_mapping;
    }

    public override void VerifyMapping(string a_mappingKey, VDMapping a_mapping)
    {
      verifyMapping(a_mapping);
    }

    /// <summary>
    /// Builds a fresh mapping from the schema on every call; unlike the one the public constructor
    /// uses, no application id is set on it.
    /// </summary>
    public override VDMapping GetDefaultMapping(string a_mappingKey)
    {
      VDMapping mapping = null;
      lock (m_lock)
      {
        mapping = TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetVDMapping(base.VirtualDirectory.Schema);
      }
      return mapping;
    }
    #endregion

    #region IndexOperation support from IVDAdapter
    /// <summary>
    /// Columns come from the configured StoreId and FolderId through the shared admin object; the
    /// key and sid are not used.
    /// </summary>
    public override IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid)
    {
      IVDColumn[] columnsFromFolder = null;
      lock (m_lock)
      {
        columnsFromFolder = getColumns();
      }
      return columnsFromFolder;
    }

    
    /// <summary>
    /// Reports success without doing any work; the admin object is created when GetNextSourceData
    /// first needs it.
    /// </summary>
    public override bool InitializeSourceDataConnection(string a_mappingKey)
    {
      return true;
    }

    /// <summary>
    /// The whole read runs under m_lock, so ClearFolders or deactivate cannot drop the admin object
    /// while the preview manager is using it.
    /// </summary>
    public override VDRecord GetNextSourceData(string a_mappingKey, string a_sid)
    {
      lock (m_lock)
      {
        if (null == m_cltAdmin)
        {
          this.initAdmin(); //need to call this and assing m_cltAdmin with an object in order to get the record list right    
        }
        return m_previewMng.GetSourceData(this);
      }
    }
    #endregion

    #region IVDAdapterAdminConfigCLTMAPI

    /// <summary>
    /// FolderId and StoreId are what getColumns uses when reading source columns for indexing.
    /// </summary>
    public string FolderId
    {
      get { return m_configuration.FolderId; }
      set { m_configuration.FolderId = value; }
    }

    public string FolderName
    {
      get { return m_configuration.FolderName; }
      set { m_configuration.FolderName = value; }
    }

    public string StoreId
    {
      get { return m_configuration.StoreId; }
      set { m_configuration.StoreId = value; }
    }

    public string StoreName
    {
      get { return m_configuration.StoreName; }
      set { m_configuration.StoreName = value; }
    }

    /// <summary>
    /// This persisted profile name is separate from m_profileName, which is the one initAdmin
    /// applies to the admin object.
    /// </summary>
    public string ProfileName
    {
      get { return m_configuration.ProfileName; }
      set { m_configuration.ProfileName = value; }
    }

    /// <summary>
    /// Setting the mapping here also drops the admin object, so the next admin call builds a new
    /// one; unlike SetCurrentMapping, no verification runs.
    /// </summary>
    [Obsolete()]
    public VDMapping Mapping
    {
      get { return m_configuration.Mapping; }
      set { m_configuration.Mapping = value; m_cltAdmin = null; }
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
    /// Stores the name under m_lock without contacting MAPI; initAdmin copies it onto the admin
    /// object, so the profile takes effect at the next admin call.
    /// </summary>
    public bool SetProfile(string a_profileName)
    {
      bool succeeded = false;
      MAPIError error = null;

      lock (m_lock)
      {
        error = setProfile(a_profileName);
      }

      if (null != error)
      {
        checkMapiRequirements();

        loge(error);

        throw error.ToException();
      }

      return succeeded;
    }

    /// <summary>
    /// Returns the name last passed to SetProfile, or null before any call; it is not read from the
    /// persisted configuration.
    /// </summary>
    public string GetProfile()
    {
      string defaultProfile = null;

      lock (m_lock)
      {
        defaultProfile = m_profileName;
      }

      return defaultProfile;
    }

    /// <summary>
    /// Asks the admin object for the default profile; a null answer becomes a CallFailed error that
    /// is logged and thrown.
    /// </summary>
    public string GetDefaultProfile()
    {
      string defaultProfile = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = getDefaultProfile(out defaultProfile);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return defaultProfile;
    }

    /// <summary>
    /// A null list from the admin becomes a CallFailed error that is logged and thrown.
    /// </summary>
    public MAPIProfiles GetProfileList()
    {
      MAPIProfiles profiles = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = getProfileList(out profiles);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return profiles;
    }

    /// <summary>
    /// The folder and record calls below share one pattern: under m_lock, check the profile, then
    /// run the private helper, which calls initAdmin; any MAPIError is logged with loge and thrown
    /// outside the lock through ToException.
    /// </summary>
    public MAPIFolders GetAllFolders()
    {
      MAPIFolders folders = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getMailboxFolders(out folders);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return folders;
    }

    /// <summary>
    /// Like GetAllFolders, the helper closes the current admin object first, so this call always
    /// works on a new one bound to the current profile.
    /// </summary>
    public MAPIFolders GetFolders()
    {
      MAPIFolders folders = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getFolders(out folders);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return folders;
    }

    /// <summary>
    /// Unlike GetAllFolders and GetFolders, this keeps the existing admin object instead of
    /// replacing it.
    /// </summary>
    public MAPIFolders GetSharedFolders()
    {
      MAPIFolders folders = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getSharedFolders(out folders);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return folders;
    }

    public MAPIFolders GetSubFolders(MAPIFolders a_parentFolder)
    {
      MAPIFolders subFolders = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getSubFolders(a_parentFolder, out subFolders);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return subFolders;
    }

    /// <summary>
    /// Closes and drops the admin object; the next admin call creates a new one.
    /// </summary>
    public void ClearFolders()
    {
      lock (m_lock)
      {
        clearFolders();
      }
    }

    /// <summary>
    /// Passes a null counter; GetSampleRecords2 lets a caller pass a counter in and see what the
    /// admin sets it to.
    /// </summary>
    public DataTable GetSampleRecords(string a_storeId, string a_folderId)
    {
      MAPIRowCounter counter = null;
      return GetSampleRecords2(a_storeId, a_folderId, ref counter);
    }

    public DataTable GetSampleRecords2(string a_storeId, string a_folderId, ref MAPIRowCounter a_counter)
    {
      MAPIError error = null;
      DataTable table = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getSampleRecords(a_storeId, a_folderId, out table, ref a_counter);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return table;
    }

    /// <summary>
    /// Returns raw column data for any store and folder, whereas getColumns uses the configured
    /// ones and yields IVDColumn objects.
    /// </summary>
    public ArrayList GetColumns(string a_storeId, string a_folderId)
    {
      MAPIError error = null;
      ArrayList cols = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getColumns(a_storeId, a_folderId, out cols);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return cols;
    }

    public MAPIFolders GetParentFolders(string a_storeId, string a_folderId)
    {
      MAPIError error = null;
      MAPIFolders folders = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = getParentFolders(a_storeId, a_folderId, out folders);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }

      return folders;
    }

    /// <summary>
    /// Compares two entry ids through the admin object, which is created on demand with the current
    /// profile.
    /// </summary>
    public bool CompareEntryIds(
      string a_id1,
      string a_id2
    )
    {
      // These calls run under m_lock, like the other admin calls.
      lock (m_lock)
      {
        if (null == m_cltAdmin)
        {
          initAdmin();
        }

        return m_cltAdmin.CompareEntryIds(a_id1, a_id2);
      }
    }

    /// <summary>
    /// The four ids go to the admin's four-argument compare in the order given; how they pair up is
    /// decided there.
    /// </summary>
    public bool CompareEntryIds2(
      string a_id11,
      string a_id12,
      string a_id21,
      string a_id22
    )
    {
      lock (m_lock)
      {
        if (null == m_cltAdmin)
        {
          initAdmin();
        }

        return m_cltAdmin.CompareEntryIds(
          a_id11,
          a_id12,
          a_id21,
          a_id22
        );
      }
    }
    #endregion

    #region SubtreeSupport

    /// <summary>
    /// Fetches the current profile's default folders and picks the default subtree folder; a
    /// missing result becomes a NotFound error that is logged and thrown.
    /// </summary>
    public MAPIFolders GetDefaultSubtreeFolder()
    {
      MAPIFolders foldersDefaultSt = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = this.getDefaultSubtreeFolder(out foldersDefaultSt);
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }
      return foldersDefaultSt;
    }

    /// <summary>
    /// Works like GetDefaultSubtreeFolder but reads the default folders of the given store.
    /// </summary>
    public MAPIFolders GetStoreDefaultSubtreeFolder(
      MAPIFolders a_store
    )
    {
      MAPIFolders foldersDefaultSt = null;
      MAPIError error = null;

      lock (m_lock)
      {
        error = validateProfile();

        if (null == error)
          error = validateProfile();

        if (null == error)
          error = this.getDefaultSubtreeFolder(
            a_store, out foldersDefaultSt
          );
      }

      if (null != error)
      {
        loge(error);

        throw error.ToException();
      }
      return foldersDefaultSt;
    }
    #endregion

    #region private util functions
    /// <summary>
    /// Goes through initAdmin so the request uses the admin object bound to the current profile; a
    /// null list from the admin leaves the out value null and returns a CallFailed error.
    /// </summary>
    private MAPIError getProfileList(
      out MAPIProfiles a_profileList
    )
    {
      a_profileList = null;

      this.initAdmin();

      var profileList = m_cltAdmin.GetFilteredProfileList(Log.CLTMAPI);
      if (null != profileList)
      {
        a_profileList = profileList;
        return null;
      }
      return new MAPIError(
        eMapiError.CallFailed, "Unable to obtain profile list."
      );
    }

    private MAPIError getDefaultProfile(
      out string a_defaultProfile
    )
    {
      a_defaultProfile = null;

      this.initAdmin();

      var defaultProfile = m_cltAdmin.GetDefaultProfile(Log.CLTMAPI);
      if (null != defaultProfile)
      {
        a_defaultProfile = defaultProfile;
        return null;
      }
      return new MAPIError(
        eMapiError.CallFailed, "Unable to obtain default profile."
      );
    }
    #endregion

    #region private logic
    private void initialize(object a_obj)
    {
      //This is empty because we want to handle the errors in
      //the adapter Initialize and keep as if the other operations went well
      //also to get the right state in the end it has to be empty
    }

    /// <summary>
    /// Deactivation comes before the log line, so the message is written after the admin object has
    /// already been closed.
    /// </summary>
    private void deinitialize(object a_obj)
    {
      deactivate(a_obj);

      logflow("VDAdapterConfigMAPI.Deinitializing",
        ResX.Log_DeinitializingDoneObj(LogDisplayName, m_configuration.Name)
      );
    }

    private void deactivate(object a_obj)
    {
      // Any exception from closing is swallowed, so deinitialize still goes on to log its
      // completion when Close throws.
      try
      {
        lock (m_lock)
        {
          var tmp = m_cltAdmin; //just to prevent to set null what isnt our object to set null
          // The field is cleared before Close runs, so even if Close throws, the adapter no longer
          // holds the old admin object.
          this.m_cltAdmin = null;

          if (tmp != null)
          {
            tmp.Close();
          }
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// No default folders yields null, which both callers turn into a NotFound error.
    /// </summary>
    private static MAPIFolders getDefaultSubtreeFolder(
      CLTMAPIDefaultFolders defaultFolders
    )
    {
      if (null == defaultFolders)
        return null;

      return defaultFolders.GetDefaultSubtreeFolder();
    }

    /// <summary>
    /// An error from GetDefaultFolders is returned unchanged; only a missing subtree folder
    /// produces the NotFound error here.
    /// </summary>
    private MAPIError getDefaultSubtreeFolder(
      out MAPIFolders folders
    )
    {
      folders = null;

      CLTMAPIDefaultFolders defaultFolders;
      MAPIError error = null;

      this.initAdmin();

      error = m_cltAdmin.GetDefaultFolders(out defaultFolders);

      if (null != error)
        return error;

      folders = getDefaultSubtreeFolder(defaultFolders);

      if (null == folders)
        return new MAPIError(
          eMapiError.NotFound, "Unable to determine default ipm subtree folder"
        );

      return null;
    }

    private MAPIError getDefaultSubtreeFolder(
      MAPIFolders a_store,
      out MAPIFolders folders
    )
    {
      folders = null;

      CLTMAPIDefaultFolders defaultFolders;
      MAPIError error = null;

      this.initAdmin();

      error = m_cltAdmin.GetDefaultFolders(
        a_store, out defaultFolders
      );

      if (null != error)
        return error;

      folders = getDefaultSubtreeFolder(defaultFolders);

      if (null == folders)
        return new MAPIError(
          eMapiError.NotFound, "Unable to determine default ipm subtree folder"
        );

      return null;
    }

    /// <summary>
    /// Clears first so the listing comes from a new admin object; the profile name returned by
    /// initAdmin is passed explicitly as well as set on the admin.
    /// </summary>
    private MAPIError getMailboxFolders(
      out MAPIFolders folders
    )
    {
      folders = null;

      this.clearFolders();

      var profile = this.initAdmin();

      return m_cltAdmin.GetMailboxFolders(
        profile, out folders
      );
    }

    private MAPIError getFolders(out MAPIFolders folders)
    {
      folders = null;

      clearFolders();

      var profile = this.initAdmin();

      return m_cltAdmin.GetFolders(profile, out folders);
    }

    private MAPIError getSharedFolders(
      out MAPIFolders folders
    )
    {
      folders = null;

      this.initAdmin();

      return m_cltAdmin.GetSharedFolders(
        out folders
      );
    }

    private MAPIError getSubFolders(
      MAPIFolders a_parentFolder, out MAPIFolders subFolders
    )
    {
      subFolders = null;

      this.initAdmin();

      return m_cltAdmin.GetSubFolders(a_parentFolder, out subFolders);
    }

    /// <summary>
    /// Callers such as ClearFolders, getMailboxFolders and getFolders already hold m_lock, so this
    /// does not lock again.
    /// </summary>
    private void clearFolders()
    {
      if (null != m_cltAdmin)
      {
        m_cltAdmin.Close();
        this.m_cltAdmin = null;
      }
    }

    /// <summary>
    /// The counter is passed by reference all the way to the admin, so whatever it sets reaches the
    /// caller of GetSampleRecords2.
    /// </summary>
    private MAPIError getSampleRecords(
      string a_storeid, string a_folderId, out DataTable table, ref MAPIRowCounter a_counter
    )
    {
      table = null;

      this.initAdmin();

      return m_cltAdmin.GetSampleRecords(
        a_storeid, a_folderId, out table, ref a_counter
      );
    }

    private MAPIError getColumns(
      string a_storeid, string a_folderId, out ArrayList cols
    )
    {
      cols = null;

      this.initAdmin();

      return m_cltAdmin.GetColumns(
        a_storeid, a_folderId, out cols
      );
    }

    private MAPIError getParentFolders(
      string a_storeId, string a_folderId, out MAPIFolders folders
    )
    {
      folders = null;

      this.initAdmin();

      return m_cltAdmin.GetParentFolders(
        a_storeId, a_folderId, out folders
      );
    }

    /// <summary>
    /// GetSourceColumns calls this under m_lock; it returns null when there is no configuration,
    /// and otherwise returns the admin's out value for the configured StoreId and FolderId.
    /// </summary>
    public IVDColumn[] getColumns()
    {
      IVDColumn[] cols = null;
      string storeId = null;
      string folderId = null;

      if (null == this.m_configuration)
      {
        return null;
      }

      storeId = this.m_configuration.StoreId;
      folderId = this.m_configuration.FolderId;

      this.initAdmin();

      m_cltAdmin.GetColumns(storeId, folderId, out cols);

      return cols;
    }

    private bool waitInitialized(int a_millisec)
    {
      bool finished = false;
      int elapsed = 0;

      do
      {
        if (VDAdapterConfigState.Initialized == State)
        {
          finished = true;
          break;
        }

        System.Threading.Thread.Sleep(100);
        elapsed += 100;
      } while (elapsed < a_millisec);

      return finished;
    }

    private MAPIError isSystemUser()
    {
      MAPIError error = null;

      if (ATMAPIRequirements.IsSystem())
      {
        error = new MAPIError(
          eMapiError.LogonFailed, ResX.Maex_SystemAccount
        );
      }

      return error;
    }

    private MAPIError validateProfile()
    {
      return null;
    }

    private MAPIError setProfile(string a_profileName)
    {
      m_profileName = a_profileName;

      return null;
    }

    private void resetProfile()
    {
      m_profileName = null;
    }

    /// <summary>
    /// Used by the public constructor: builds the schema's mapping and tags it with the "MSOUTLOOK"
    /// application id, which is the one difference from GetDefaultMapping.
    /// </summary>
    private static VDMapping createDefaultMapping(
      IVDVirtualDirectory a_vd
    )
    {
      var mapping = TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetVDMapping(
          a_vd.Schema
      );

      VDMappingDashboardHelper.SetApplicationId(mapping, "MSOUTLOOK", true);

      return mapping;
    }

    /// <summary>
    /// Produces the field mapping a new admin object is built with; it is derived from the schema
    /// each time, not from the mapping stored in m_configuration.
    /// </summary>
    private MAPIFieldMapping createDefaultMapping()
    {
      return TMAPIMappingCreator<MAPIClientAdapterInitializer>.GetMapping(
          base.VirtualDirectory.Schema
      );
    }

    /// <summary>
    /// Callers hold m_lock. The profile name is read once, so both branches apply and return the
    /// same value; an existing admin object only gets its profile refreshed, otherwise a new one is
    /// made with ClassFilter cleared.
    /// </summary>
    private string initAdmin()
    {
      var profileName = m_profileName;

      if (null != m_cltAdmin)
      {
        m_cltAdmin.Profile = profileName;
        return profileName;
      }

      m_cltAdmin = new CLTMAPIAdmin(createDefaultMapping());
      m_cltAdmin.ClassFilter = null;
      m_cltAdmin.Profile = profileName;

      return profileName;
    }

    /// <summary>
    /// A null mapping and one that MAPIFieldMapping.IsValid rejects both raise the same
    /// VDMapiInvalidConfigException.
    /// </summary>
    private void verifyMapping(VDMapping a_mapping)
    {
      if (null == a_mapping)
        throw new VDMapiInvalidConfigException();

      if (!MAPIFieldMapping.IsValid(a_mapping))
        throw new VDMapiInvalidConfigException();
    }
    #endregion

    #region log

    private string getLogClass()
    {
      return "VDAdapterConfigCLTMAPI";
    }

    /// <summary>
    /// The log function name is the class name plus formate's text, and the message carries the
    /// description, or "UnknownError" when there is none; a null error logs nothing.
    /// </summary>
    protected void loge(
      MAPIError a_error
    )
    {
      if (null == a_error)
        return;

      string logFunct = string.Format(
        "{0}.{1}", getLogClass(), formate(a_error));

      string logDesc = a_error.Description != null ? a_error.Description : "UnknownError";

      Log.CLTMAPI.LOG_ERROR(logFunct, ResX.Log_GenericErrorObj(logDesc));
    }

    /// <summary>
    /// Shows the result code in hex next to its enum text. For example, a result of 26 gives "1A ==
    /// " plus the enum name, or "1A == 26" if the value has no name, wrapped in the Maex_Error
    /// resource text; zero gives the success text instead.
    /// </summary>
    private string formate(MAPIError a_error)
    {
      if (null == a_error)
        return ResX.Maex_ArgInvalid;

      uint errorCode = (uint)a_error.Result;

      if (errorCode == 0)
        return ResX.Maex_Success;

      var str = a_error.Result.ToString();
      string infoStr;

      if (null != str)
      {
        infoStr = string.Format("{0} == {1}", errorCode.ToString("X"), str);
      }
      else
      {
        infoStr = errorCode.ToString("X");
      }

      return string.Format(ResX.Maex_Error(infoStr));
    }

    /// <summary>
    /// An exception from the requirements check counts as a fatal failure. Success returns null. A
    /// failure without a description throws CallFailed. A fatal failure throws through
    /// ToExceptionError with the system-account text for RunOutsideSystemAccount, or else the
    /// description's message when present. Any other failure returns null, since error is never set
    /// on that path.
    /// </summary>
    private MAPIError checkMapiRequirements()
    {
      MAPIError error = null;
      ATMAPIRequirements.ResultDescription description = null;
      ATMAPIRequirements.Result result;
      string errorDesc = "unable to check mapi requirements";

      try
      {
        result = ATMAPIRequirements.Assert(ref description
        );
      }
      catch
      {
        result = ATMAPIRequirements.Result.FailFatal;
      }

      if (result == ATMAPIRequirements.Result.Success)
        return null;

      if (null == description)
      {
        error = new MAPIError(
          eMapiError.CallFailed,
          errorDesc
        );

        loge(error);

        throw error.ToException();
      }

      if (CALBEREL.Atlas.Mapi.ATMAPIRequirements.Result.FailFatal == result)
      {
        if (ATMAPIRequirements.ResultCode.RunOutsideSystemAccount
          == description.Code)
        {
          error = new MAPIError(
            eMapiError.CallFailed, ResX.Maex_SystemAccount
          );
        }
        else
        {
          if (null != description.Message)
          {
            errorDesc = description.Message;
          }

          error = new MAPIError(
            eMapiError.CallFailed, errorDesc
          );
        }

        loge(error);

        throw error.ToExceptionError();
      }

      return error;
    }

    /// <summary>
    /// Flow messages go to the CLTMAPI log at high-detail debug level.
    /// </summary>
    private static void logflow(string a_fn, ATFormatString a_msg)
    {
      Log.CLTMAPI.LOG_DEBUGHIGH(a_fn, a_msg);
    }
    #endregion

    #region variables
    private const string LogDisplayName = "ConfigClientAdapterMAPI";

    /// <summary>
    /// Holds the persisted settings; the pass-through properties and GetConfiguration read it
    /// directly.
    /// </summary>
    private CLTMAPIConfigurationSerial m_configuration;
    private PreviewDataManager m_previewMng;

    /// <summary>
    /// Chosen at runtime by SetProfile and null until then; each initAdmin call copies it onto the
    /// admin object.
    /// </summary>
    private string m_profileName;

    /// <summary>
    /// Created by initAdmin and set back to null by clearFolders, deactivate and the Mapping
    /// setter; code tests it for null or calls initAdmin before using it.
    /// </summary>
    private CLTMAPIAdmin m_cltAdmin;
    #endregion

    public VDHealthStateResult CheckOperability()
    {
      //in this case simple check for installed outlook application
      var outlookPath = CALBEREL.Atlas.OS.COMObjectInfo.GetEXEPathFromProgID("Outlook.Application", null);

      // A null or empty path from the ProgID lookup reports ErrorOutlookMissing; any path that is
      // found counts as Ok.
      return new VDHealthStateResult(
        string.IsNullOrEmpty(outlookPath) ? VDHealthState.ErrorOutlookMissing : VDHealthState.Ok);
    }
  }
}
