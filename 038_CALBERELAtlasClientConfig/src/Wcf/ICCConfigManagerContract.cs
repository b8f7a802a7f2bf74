/*
 * Defines a session-based WCF service contract for reading and saving server configuration
 * sections, requesting a problem report and checking the client clock, with a one-way callback the
 * service uses to tell a client that a section changed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.ClientConfig.Wcf
{
    /// <summary>
    /// Sessions are required, so each client keeps one channel on which the service can also call
    /// back.
    /// </summary>
    [ServiceContract(
        SessionMode = SessionMode.Required,
        CallbackContract = typeof(ICCConfigManagerCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(ICCConfigManagerContract), null, CallbackContract = typeof(ICCConfigManagerCallbackContract))]
    [ServiceKnownType(typeof(ATGuid))]
    [ServiceKnownType(typeof(CCProblemReport))]
    public interface ICCConfigManagerContract
    {
        [OperationContract(Name = "ICCConfigManagerContract.GetConfiguration")]
        bool GetConfiguration(CCServerSectionType aServerSection, out Dictionary <string, string> aConfiguration);

        [OperationContract(Name = "ICCConfigManagerContract.SaveSection")]
        bool SaveSection(CCServerSectionType aServerSection, Dictionary<string,string> aValues);

        [OperationContract(Name = "ICCConfigManagerContract.RequestProblemReport")]
        CCProblemReport RequestProblemReport();

        [OperationContract(Name = "ICCConfigManagerContract.ValidateDateTime")]
        DateTime ValidateDateTime(DateTime a_clientUtcNow);
    }

    [ServiceContract]
    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(ICCConfigManagerContract), null, IsCallback = true)]
    public interface ICCConfigManagerCallbackContract
    {
        /// <summary>
        /// IsOneWay means the service does not wait for a reply when notifying a client of a
        /// changed section.
        /// </summary>
        [OperationContract(Name = "ICCConfigManagerCallbackContract.OnSectionChanged", IsOneWay = true)]
        [ATDynamicCallbackInvokerOperationBehavior]
        void OnSectionChanged(CCServerSectionType aServerSection, int aClientDelay);
    }
}
