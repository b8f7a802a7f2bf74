/*
 * Extends the RDP proxy service and callback contracts with the shared base contracts under one
 * namespace, and adds a catch-all operation to each side.
 */
using CALBEREL.Atlas.Connection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System;

namespace CALBEREL.Atlas.RdpProxy
{
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.IRdpProxyContractMain", SessionMode = SessionMode.Required, CallbackContract = typeof(IRdpProxyCallbackContractMain))]
    [ATWcfShieldExceptions(true, true)]
    public interface IRdpProxyContractMain : IATServiceBaseContract, IRDPProxyContract
    {
        /// <summary>
        /// With Action and ReplyAction set to "*", any incoming message whose action matches no
        /// other operation is routed here as a raw Message.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }

    [ServiceContract(Namespace = "http://CALBEREL.XPhone.IRdpProxyContractMain")]
    [ATWcfShieldExceptions(true, true)]
    public interface IRdpProxyCallbackContractMain :  IATServiceBaseCallbackContract, IRDPProxyCallbackContract
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message ProcessUnknownMessage(Message a_requestMessage);
    }
}
