using System.ServiceModel;
using System.ServiceModel.Channels;
using AC = CALBEREL.Atlas.Connection;
using AL = CALBEREL.Atlas.Log;
using ASC = System.ServiceModel;

namespace CALBEREL.Atlas.Meeting.Network.Contracts
{
    /// <summary>
    /// WCF service contract for inbound connections from Meeting clients.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IMeetingServiceCallbackContract), Namespace = NetworkConstants.Namespace)]
    [AC.ATWcfShieldExceptions(true, true)]
    [AC.ATContract(typeof(IMeetingServiceContract), CallbackContract = typeof(IMeetingServiceCallbackContract))]
    public interface IMeetingServiceContract : AC.IATServiceBaseContract, IMeetingContract
    {
        /// <summary>
        /// Handles all unknown messages.
        /// </summary>
        /// <param name="a_requestMessage">The <see cref="Message"/>.</param>
        /// <returns>The reply <see cref="Message"/>.</returns>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
}
