using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Callback Contract des Telephony Service.
    /// </summary>
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.TelephonyContract")]
    [ATWcfShieldExceptionsAttribute(true, true)]
    public interface ITelephonyCallbackContract : CALBEREL.Atlas.Connection.IATServiceBaseCallbackContract, ITelephonyClientCallback, ITelephonyUserServiceCallback, WebRTC.ITelephonyWebRTCServiceCallback, ScreenSharing.ITelephonyScreenSharingServiceCallback
    {
        /// <summary>
        /// Forward unkown message.
        /// </summary>
        /// <param name="a_requestMessage">Request message.</param>
        /// <returns>Response message.</returns>
        [OperationContract(Action = "*", ReplyAction = "*")]
        System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
    }
}
