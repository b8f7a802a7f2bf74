/*
 * Joins the base service contract and ISMClientContract into one sessionful contract, whose
 * callbacks go to ISMServicesCallbackContract.
 */
namespace CALBEREL.Atlas.Satellite
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Connection;

    /// <summary>
    /// Service contract for interactions with the external satellites.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ISMServicesCallbackContract), Namespace = "http://CALBEREL.XPhone.ISMServicesContract"),
    ATWcfShieldExceptions(true, true)]
    public interface ISMServicesContract : IATServiceBaseContract, ISMClientContract
    {
        /// <summary>
        /// With Action and ReplyAction set to "*", WCF routes every incoming message that matches
        /// no other operation here, as a raw Message in and out.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
}
