/*
 * Declares the WCF contracts for administering a directory adapter and its stored configuration,
 * together with the flag and state enums they report. Every operation carries an explicit name of
 * the form "Interface.Member", and each property accessor is exposed as its own operation, so a
 * get or set is one service call. The two further interfaces are plain local extensions with no
 * service contract attributes.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Security;
using System;
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// The values combine. For example, 0x3 means both the configuration and the mapping are
    /// invalid. Because Ok is 0, testing HasFlag(Ok) is always true; compare against Ok instead.
    /// </summary>
    [Flags]
    public enum VDAdapterConfigErrorFlags
    {
        Ok = 0,
        /// <summary>
        /// Each flag occupies its own bit, so a new flag must use the next free power of two.
        /// </summary>
        InvalidConfiguration = 0x1,
        InvalidMappingConfig = 0x2
    }

    /// <summary>
    /// SessionMode.Required makes WCF reject a binding that has no session support for this
    /// contract.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IVDAdapterAdmin))]
    [ATWcfShieldExceptions(true, true)]
    public interface IVDAdapterAdmin
    {
        /// <summary>
        /// The wire name is fixed here instead of being derived from the method name. Changing a
        /// Name breaks clients built against the old one, even if the method keeps its name.
        /// </summary>
        [OperationContract(Name = "IVDAdapterAdmin.Init")]
        void Init(ATGuid a_vdirGuid, ATGuid a_adapterGuid);

        /// <summary>
        /// A get-only property publishes only a getter operation, so a client cannot set Guid
        /// through this contract.
        /// </summary>
        ATGuid Guid { [OperationContract(Name = "IVDAdapterAdmin.Guid.get")] get; }

        ATGuid VDirGuid { [OperationContract(Name = "IVDAdapterAdmin.VDirGuid.get")] get; }

        [OperationContract(Name = "IVDAdapterAdmin.GetProxyType")]
        string GetProxyType();

        [OperationContract(Name = "IVDAdapterAdmin.GetAdapterType")]
        string GetAdapterType();

        VDAdapterState State { [OperationContract(Name = "IVDAdapterAdmin.State.get")] get; }

        VDAdapterConfigErrorFlags ConfigErrorFlags { [OperationContract(Name = "IVDAdapterAdmin.ConfigErrorFlags.get")] get; }

        string Name { [OperationContract(Name = "IVDAdapterAdmin.Name.get")] get; }

        string DisplayName { [OperationContract(Name = "IVDAdapterAdmin.DisplayName.get")] get; }

        [OperationContract(Name = "IVDAdapterAdmin.GetLastError")]
        string GetLastError();

        [OperationContract(Name = "IVDAdapterAdmin.ResetLastError")]
        void ResetLastError();

        [OperationContract(Name = "IVDAdapterAdmin.GetAdapterConfig")]
        IVDAdapterAdminConfig GetAdapterConfig();

        [OperationContract(Name = "IVDAdapterAdmin.GetAdapterConfigXml")]
        string GetAdapterConfigXml();

        [OperationContract(Name = "IVDAdapterAdmin.GetSearchStatistic")]
        VDSearchStatistic GetSearchStatistic();

        [OperationContract(Name = "IVDAdapterAdmin.GetIndexInfo")]
        VDIndexInfo GetIndexInfo();
    }

    /// <summary>
    /// These are the same session and fault settings as IVDAdapterAdmin, but for the adapter's
    /// configuration, which a caller may also write.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IVDAdapterAdminConfig))]
    [ATWcfShieldExceptions(true, true)]
    public interface IVDAdapterAdminConfig
    {
        [OperationContract(Name = "IVDAdapterAdminConfig.Init")]
        void Init(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        ATGuid Guid { [OperationContract(Name = "IVDAdapterAdminConfig.Guid.get")] get; }

        ATGuid VDirGuid { [OperationContract(Name = "IVDAdapterAdminConfig.VDirGuid.get")] get; }

        String AdapterType { [OperationContract(Name = "IVDAdapterAdminConfig.AdapterType.get")] get; }

        VDAdapterConfigState State { [OperationContract(Name = "IVDAdapterAdminConfig.State.get")] get; }

        /// <summary>
        /// The getter and setter are separate operations with separate names, so a contract change
        /// must keep both names.
        /// </summary>
        string Name
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Name.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Name.set")] set;
        }

        string DisplayName
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.DisplayName.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.DisplayName.set")] set;
        }

        string Description
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Description.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Description.set")] set;
        }

        VDAccessControlList Acl
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Acl.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Acl.set")] set;
        }

        ATGuid DialParamGuid
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.DialParamGuid.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.DialParamGuid.set")] set;
        }

        bool Autostart
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Autostart.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Autostart.set")] set;
        }

        VDAdapterCache Cache
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Cache.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Cache.set")] set;
        }

        string Classification
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Classification.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Classification.set")] set;
        }

        int Priority
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.Priority.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.Priority.set")] set;
        }

        bool UseFuzzySearch
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.UseFuzzySearch.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.UseFuzzySearch.set")] set;
        }

        string DbApplicaton
        {
            [OperationContract(Name = "IVDAdapterAdminConfig.DbApplicaton.get")] get;
            [OperationContract(Name = "IVDAdapterAdminConfig.DbApplicaton.set")] set;
        }

        /// <summary>
        /// This is a method rather than a property, so it is published under this single operation
        /// name.
        /// </summary>
        [OperationContract(Name = "IVDAdapterAdminConfig.GetConfigHashCode")]
        int GetConfigHashCode();

        // Releases all resources used by this object and performs shutdown operations.
        [OperationContract(Name = "IVDAdapterAdminConfig.Dispose")]
        void Dispose();
    }

    /// <summary>
    /// Optional extension of an adapter config that can be initialized, deinitialized and deleted.
    /// </summary>
    public interface IVDAdapterAdminConfigEx
    {
        bool Initialize(bool a_callByConfigProxy);

        void Deinitialize(bool a_callByConfigProxy);

        void Delete();

        bool IsDisposed();
    }

    /// <summary>
    /// An adapter running in the client process, which can check whether its source is usable.
    /// </summary>
    public interface IVDClientProcessAdapter
    {
        /// <summary>
        /// The adapter's source check returns a result object rather than throwing.
        /// </summary>
        VDHealthStateResult CheckOperability();
    }

    /// <summary>
    /// Members are numbered from 0 in declaration order. Inserting one in the middle changes the
    /// number of every member after it for any code that stores or compares these as integers.
    /// </summary>
    public enum VDAdapterConfigState
    {
        Unknown,
        Created,
        Initializing,
        Initialized,
        Inactive,
        DeInitializing,
        DeInitialized,
        ErrorState
    }

    /// <summary>
    /// As with VDAdapterConfigState, the numbers follow declaration order starting at 0, so new
    /// states belong at the end.
    /// </summary>
    public enum VDAdapterState
    {
        Unitialized,
        Initializing,
        Initialized,
        InitializedWithErrors,
        Active,
        Suspended,
        Deactivated,
        DeInitializing,
        Closing,
        ConfigurationError,
        Error,
        TempDeactivatedNoInternet,
        NetCheck
    }
}
