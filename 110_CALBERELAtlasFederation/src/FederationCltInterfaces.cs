/*
 * Defines the WCF service contracts for federation contact requests, along with the duplex
 * callback the server uses to push changes to clients. IFederationClientContract is session-bound
 * and paired with IFederationClientCallbackContract. A client can connect, page through requests,
 * change their state and count new ones, while the server reports changes through the one-way
 * ContactRequestChanged. IFederationServicesContract and its callback join these operations with
 * the base service contracts and add a catch-all operation for unmatched messages.
 */
using CALBEREL.Atlas.Connection;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Federation
{
    /// <summary>
    /// Registers FederationContactRequest as a known type so the data contract serializer can
    /// handle it inside the list the callback carries.
    /// </summary>
    [ServiceKnownType(typeof(FederationContactRequest))]
    [ServiceContract, ATContract(typeof(IFederationClientContract), IsCallback = true), ATWcfShieldExceptions]
    public interface IFederationClientCallbackContract
    {
        /// <summary>
        /// One-way, so the server sends without waiting for a reply, and a failure in the client's
        /// handler is not returned to the server.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IFederationClientCallbackContract.ContactRequestChanged"), ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "IFederationClientCallbackContract.Event")]
        void ContactRequestChanged(List<FederationContactRequest> a_requests);
    }

    [ServiceKnownType(typeof(FederationContactRequest))]
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IFederationClientCallbackContract))]
    [ATContract(typeof(IFederationClientContract), CallbackContract = typeof(IFederationClientCallbackContract)), ATWcfShieldExceptions]
    public interface IFederationClientContract
    {
        [OperationContract(Name = "IFederationClientContract.Connect")]
        void Connect();
        /// <summary>
        /// Returns the request list and a bool together in one tuple; because the state type is a
        /// flags enum, a_state can carry several states ORed together.
        /// </summary>
        [OperationContract(Name = "IFederationClientContract.GetContactRequestsAsync")]
        Task<Tuple<List<FederationContactRequest>, bool>> GetContactRequestsAsync(int a_maxCount, long a_maxId, FederationContactRequestState a_state);
        [OperationContract(Name = "IFederationClientContract.SetContactRequestsStateAsync")]
        Task SetContactRequestsStateAsync(List<long> a_requestIds, FederationContactRequestState a_state);
        [OperationContract(Name = "IFederationClientContract.UpdateContactRequestAsync")]
        Task UpdateContactRequestAsync(long a_requestId, FederationContactRequestState a_state, string a_senderName, string a_senderDN);
        [OperationContract(Name = "IFederationClientContract.GetNewContactRequestsCountAsync")]
        Task<int> GetNewContactRequestsCountAsync();
    }

    [ServiceContract(Namespace = "http://CALBEREL.XPhone.FederationServicesContract"), ATWcfShieldExceptions]
    public interface IFederationServicesCallbackContract : IATServiceBaseCallbackContract, IFederationClientCallbackContract
    {
        /// <summary>
        /// With Action and ReplyAction set to "*", WCF sends to this operation every callback
        /// message whose action matches no other operation, passing the raw Message through.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }

    /// <summary>
    /// SessionMode.Required makes the binding keep a session per client, and the callback contract
    /// makes the channel duplex so the server can call the client back.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IFederationServicesCallbackContract), Namespace = "http://CALBEREL.XPhone.FederationServicesContract"), ATWcfShieldExceptions]
    public interface IFederationServicesContract : IATServiceBaseContract, IFederationClientContract
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
}
