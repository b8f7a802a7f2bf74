namespace CALBEREL.Atlas.Satellite
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Connection;

    /// <summary>
    /// Service contract implementing the callback functions used to update informations about the external satellites.
    /// </summary>
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.ISMServicesContract"),
    ATWcfShieldExceptions(true, true)]
    public interface ISMServicesCallbackContract : IATServiceBaseCallbackContract, ISMClientCallbackContract
    {
        /// <summary>
        /// Action "*" catches any incoming message whose action matches no other operation. A
        /// contract may have only one such operation.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
}
