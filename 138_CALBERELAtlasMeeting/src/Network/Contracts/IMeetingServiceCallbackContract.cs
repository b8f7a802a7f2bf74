using System.ServiceModel;
using System.ServiceModel.Channels;
using CALBEREL.Atlas.Connection;
using JetBrains.Annotations;
using AC = CALBEREL.Atlas.Connection;
using AL = CALBEREL.Atlas.Log;
using ASC = System.ServiceModel;

namespace CALBEREL.Atlas.Meeting.Network.Contracts
{
    /// <summary>
    /// WCF service contract callback for inbound connections from Meeting clients.
    /// </summary>
    [ServiceContract(Namespace = NetworkConstants.Namespace)]
    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(IMeetingServiceContract), IsCallback = true)]
    public interface IMeetingServiceCallbackContract : IATServiceBaseCallbackContract, IMeetingCallbackContract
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
