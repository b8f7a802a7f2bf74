using CALBEREL.Atlas.Connection;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.UMS
{
    #region Contract

    /// <summary>
    /// Combined contract of all UMS services
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IUMSServicesCallbackContract), Namespace = "http://CALBEREL.XPhone.UMSServicesContract")]
    [ATContract(typeof(IUMSServicesContract), CallbackContract = typeof(IUMSServicesCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSServicesContract : IATServiceBaseContract, IUMSClientCentralConfig, IUMSClientCTIAccess, IUMSVoicemailEvents, IUMSFaxMonitoring, IUMSClientExchangeConfig, IUMSClientUserConfig, IUMSOutlookClient
    {
        /// <summary>
        /// Handles all messages without a matching operation
        /// </summary>
        /// <param name="a_requestMessage">Incoming message</param>
        /// <returns>Reply message</returns>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }

    #endregion

    #region Callback-Contract

    /// <summary>
    /// Combined callback contract of all UMS services
    /// </summary>
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.UMSServicesContract")]
    [ATContract(typeof(IUMSServicesContract), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    public interface IUMSServicesCallbackContract : IATServiceBaseCallbackContract, IUMSVoicemailEventsCallbackContract, IUMSFaxMonitoringCallbackContract
    {
        /// <summary>
        /// Handles all callback messages without a matching operation
        /// </summary>
        /// <param name="a_requestMessage">Incoming message</param>
        /// <returns>Reply message</returns>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }

    #endregion
}
