namespace CALBEREL.Atlas
{
    using System;
    using System.ServiceModel;

    using CALBEREL.Atlas.Connection;

    /// <summary>
    /// Central service API of the client. 
    /// Other services which are needed by the client (e.g. PbxService, ...) are returned as shared instance. <para/>
    /// This interface describes the generalized service API of the client. <para/>
    /// Specific client services will be implemented in the POCO.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ATContract(typeof(IATCltServices))]
    [ATWcfShieldExceptions(true, true)]
    public interface IATCltServices
    {
        /// <summary>
        /// Change PWD of the ATLAS Admin user.
        /// </summary>
        /// <param name="a_cryptValue"></param>
        /// <returns></returns>
        [OperationContract(Name = "IATCltServices.ChangePWD")]
        String ChangePWD(String a_cryptValue);

        /// <summary>
        /// Service version
        /// </summary>
        /// <param name="a_clientVersions"></param>
        /// <returns></returns>
        [OperationContract(Name = "IATCltServices.QueryVersion")]
        Int32 QueryVersion(Int32[] a_clientVersions);

        /// <summary>
        /// Current user language
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "IATCltServices.GetCurrentUserLanguage")]
        String GetCurrentUserLanguage();

        /// <summary>
        /// Set current user language
        /// </summary>
        /// <param name="a_language"></param>
        [OperationContract(Name = "IATCltServices.SetCurrentUserLanguage")]
        void SetCurrentUserLanguage(String a_language);

        /// <summary>
        /// A2D Language management
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "IATCltServices.GetAvailableLanguages")]
        String[] GetAvailableLanguages();

        /// <summary>
        /// Get the session key of the currently logged in user (must not be null or empty)
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "IATCltServices.GetSessionKey")]
        String GetSessionKey();
    }
}
