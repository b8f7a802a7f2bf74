namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System.Collections;
    using System.ServiceModel;
    using CALBEREL.Atlas.Connection;

    /// <summary>
    /// WS interface for administrative tasks on XPS endpoint.
    /// </summary>
    /// <remarks>
    /// WS interface for administrative tasks on XPS endpoint.
    /// </remarks>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContractAttribute(typeof(IVDEndpointAdminConfigXPS))]
    [ServiceKnownType(typeof(WebClientEpSpecializedUIConfig))]
    [ServiceKnownType(typeof(WebClientEpActionAllowedUIType))]
    [ServiceKnownType(typeof(Hashtable))]
    [ServiceKnownType(typeof(WebAppUrl))]
    [ServiceKnownType(typeof(VDWebClientAuthenticationType))]
    [ATWcfShieldExceptionsAttribute(true)]
    public interface IVDEndpointAdminConfigXPS
    {
        /// <summary>
        /// Init XPS endpoint.
        /// </summary>
        /// <param name="a_vdGuid">VirDir GUID</param>
        /// <param name="a_adapterGuid">Adapter GUID</param>
        [OperationContract(Name = "IVDEndpointAdminConfigXPS.Init")]
        void Init(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        /// <summary>
        /// Endpoint XPS parameters
        /// </summary>
        Hashtable ConfigParameters
        {
            // Each accessor is its own service operation, so reading and writing the parameters
            // are separate remote calls. Keys are the names in ConfigParametersEndpointWebClient,
            // and values travel as the known types listed on the contract.
            [OperationContract(Name = "IVDEndpointAdminConfigXPS.ConfigParameters.get")]
            get;
            // Setting replaces the remote parameters through this call; changing an entry in a
            // Hashtable returned by the getter is not sent back unless it is assigned here again.
            [OperationContract(Name = "IVDEndpointAdminConfigXPS.ConfigParameters.set")]
            set;
        }

        /// <summary>
        /// Check XPS configuration by try to connect with user and password
        /// </summary>
        [OperationContract(Name = "IVDEndpointAdminConfigXPS.CheckConfig")]
        void CheckConfig();
    }
}
