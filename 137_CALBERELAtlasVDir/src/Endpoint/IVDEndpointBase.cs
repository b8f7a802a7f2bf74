/*
 * Declares the WCF admin contracts for a directory endpoint and the enums they report.
 * IVDEndpointAdmin exposes runtime state, configuration error bits, the last error, statistics and
 * the endpoint's configuration object. IVDEndpointAdminConfig reads and writes the settings of
 * that configuration. Both contracts have an Init operation taking a directory id and an endpoint
 * id, and both require a session.
 */
using CALBEREL.Atlas.Connection;
using System;
using System.Linq;
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    /// <summary>
    /// The bits combine to report several problems at once; for example Params | License is 5.
    /// Unspecified (0) has no bit set, so a bitwise AND cannot detect it.
    /// </summary>
    [Flags]
    public enum VDEndpointConfigErrorFlags
    {
        Unspecified = 0,
        Params = 0x1,
        Mapping = 0x2,
        License = 0x4
    }

    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IVDEndpointAdmin))]
    [ATWcfShieldExceptions(true, true)]
    public interface IVDEndpointAdmin
    {
        [OperationContract(Name = "IVDEndpointAdmin.Init")]
        void Init(ATGuid a_vdGuid, ATGuid a_endpointGuid);

        /// <summary>
        /// Each property getter is its own operation, so every read is a separate remote call.
        /// </summary>
        ATGuid Guid { [OperationContract(Name = "IVDEndpointAdmin.Guid.get")] get; }
        
        ATGuid VDirGuid { [OperationContract(Name = "IVDEndpointAdmin.VDirGuid.get")] get; }

        [OperationContract(Name = "IVDEndpointAdmin.GetProxyType")]
        string GetProxyType();
        [OperationContract(Name = "IVDEndpointAdmin.GetEndpointType")]
        string GetEndpointType();

        VDEndpointState State { [OperationContract(Name = "IVDEndpointAdmin.State.get")] get; }

        VDEndpointConfigErrorFlags ConfigErrorFlags { [OperationContract(Name = "IVDEndpointAdmin.ConfigErrorFlags.get")] get; }

        string Name { [OperationContract(Name = "IVDEndpointAdmin.Name.get")] get; }

        [OperationContract(Name = "IVDEndpointAdmin.GetLastError")]
        string GetLastError();

        [OperationContract(Name = "IVDEndpointAdmin.ResetLastError")]
        void ResetLastError();

        /// <summary>
        /// Returns the configuration as its own contract type, so its settings are read and written
        /// through IVDEndpointAdminConfig's operations.
        /// </summary>
        [OperationContract(Name = "IVDEndpointAdmin.GetEndpointConfig")]
        IVDEndpointAdminConfig GetEndpointConfig();

        [OperationContract(Name = "IVDEndpointAdmin.GetEndpointConfigXml")]
        string GetEndpointConfigXml();

        [OperationContract(Name = "IVDEndpointAdmin.GetSearchStatistic")]
        VDSearchStatistic GetSearchStatistic();
    }


    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IVDEndpointAdminConfig))]
    [ATWcfShieldExceptions(true, true)]
    public interface IVDEndpointAdminConfig
    {
        [OperationContract(Name = "IVDEndpointAdminConfig.Init")]
        void Init(ATGuid a_vdGuid, ATGuid a_endpointGuid);

        ATGuid Guid { [OperationContract(Name = "IVDEndpointAdminConfig.Guid.get")] get; }

        ATGuid VDirGuid { [OperationContract(Name = "IVDEndpointAdminConfig.VDirGuid.get")] get; }

        VDEndpointConfigState State { [OperationContract(Name = "IVDEndpointAdminConfig.State.get")] get; }

        String EndpointType { [OperationContract(Name = "IVDEndpointAdminConfig.EndpointType.get")] get; }

        /// <summary>
        /// A settable property exposes its get and set as two operations, so writing a property is
        /// also a remote call.
        /// </summary>
        string Name
        {
            [OperationContract(Name = "IVDEndpointAdminConfig.Name.get")] get;
            [OperationContract(Name = "IVDEndpointAdminConfig.Name.set")] set;
        }

        string Description
        {
            [OperationContract(Name = "IVDEndpointAdminConfig.Description.get")] get;
            [OperationContract(Name = "IVDEndpointAdminConfig.Description.set")] set;
        }

        ATGuid DialParamGuid
        {
            [OperationContract(Name = "IVDEndpointAdminConfig.DialParamGuid.get")] get;
            [OperationContract(Name = "IVDEndpointAdminConfig.DialParamGuid.set")] set;
        }

        VDPhoneNumberFormat PhoneNumberFormat
        {
            [OperationContract(Name = "IVDEndpointAdminConfig.PhoneNumberFormat.get")] get;
            [OperationContract(Name = "IVDEndpointAdminConfig.PhoneNumberFormat.set")] set;
        }


        bool Autostart
        {
            [OperationContract(Name = "IVDEndpointAdminConfig.Autostart.get")] get;
            [OperationContract(Name = "IVDEndpointAdminConfig.Autostart.set")] set;
        }


        // This setting controls how many records are requested from the endpoint at once.
        // Endpoints which can not support fragmented queries can ignore this parameter.
        int SizeLimit
        {
            [OperationContract(Name = "IVDEndpointAdminConfig.SizeLimit.get")] get;
            [OperationContract(Name = "IVDEndpointAdminConfig.SizeLimit.set")] set;
        }

        /// <summary>
        /// Returns an int hash of the configuration. Equal hashes do not prove equal
        /// configurations, because different values may collide.
        /// </summary>
        [OperationContract(Name = "IVDEndpointAdminConfig.GetConfigHashCode")]
        int GetConfigHashCode();

        // Releases all resources used by this object and performs shutdown operations. 
        [OperationContract(Name = "IVDEndpointAdminConfig.Dispose")]
        void Dispose();
    }

    /// <summary>
    /// Both state enums take implicit values from 0 in declaration order, so inserting a member
    /// shifts every later value. Only the endpoint state has Active and Config_Error; the config
    /// state lacks them.
    /// </summary>
    public enum VDEndpointConfigState
    {
        Created,
        Initializing,
        Initialized,
        Deinitializing,
        Deinitializing_Because_Of_Error,
        Error
    }

    public enum VDEndpointState
    {
        Created,
        Initializing,
        Initialized,
        Active,
        Deinitializing,
        Deinitializing_Because_Of_Error,
        Error,
        Config_Error
    }

    /// <summary>
    /// None is 0, so a default-initialized category reads as None.
    /// </summary>
    public enum VDEndpointCategory
    {
        None,
        Generic,
        Application,
        TelecommunicationPlatform,
        PhoneOrOtherDevice,
        MobileDevice
    }
}
