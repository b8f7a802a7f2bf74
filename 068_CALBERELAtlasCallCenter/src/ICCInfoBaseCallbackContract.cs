/*
 * Combines the call center info callbacks with the base service callbacks on one contract; the
 * Action "*" operation receives any incoming message whose action matches no other operation.
 */
using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.CallCenter
{
  [ServiceContract(Namespace = "http://CALBEREL.XPhone.ICCInfoBaseContract")]
  [ATWcfShieldExceptions]
  public interface ICCInfoBaseCallbackContract : ICCInfoCallbackContract, IATServiceBaseCallbackContract
  {
    #region Methods

    [OperationContract(Action = "*", ReplyAction = "*")]
    System.ServiceModel.Channels.Message ProcessUnknownMessage(
      System.ServiceModel.Channels.Message a_requestMessage);


    #endregion Methods
  }
}
