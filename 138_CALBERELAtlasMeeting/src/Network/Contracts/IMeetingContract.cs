using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Meeting.Network.Contracts
{
    /// <summary>
    /// WCF service contract for inbound connections from Meeting clients.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IMeetingCallbackContract))]
    [ServiceKnownType(typeof(ATGuid))]
    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(IMeetingContract), CallbackContract = typeof(IMeetingCallbackContract))]
    public interface IMeetingContract
    {
        /// <summary>
        /// Called by Meeting client instances to establish the communication channel between client and server.
        /// </summary>
        [OperationContract(Name = @"IMeetingContract.Connect")]
        void Connect();
    }
}
