/*
 * Server-side contract joining the call center info and base contracts. It requires a session,
 * names ICCInfoBaseCallbackContract for calls back to the client, and catches messages with
 * unmatched actions.
 */
using System.ServiceModel;
using CALBEREL.Atlas.Connection;


namespace CALBEREL.Atlas.CallCenter
{
  [ServiceContract(
    Namespace = "http://CALBEREL.XPhone.ICCInfoBaseContract", 
    SessionMode = SessionMode.Required,
    CallbackContract = typeof (ICCInfoBaseCallbackContract))]
  [ATWcfShieldExceptions]
  public interface ICCInfoBaseContract : ICCInfoContract, IATServiceBaseContract
  {
    #region Methods

    [OperationContract(Action = "*", ReplyAction = "*")]
    System.ServiceModel.Channels.Message ProcessUnknownMessage(
      System.ServiceModel.Channels.Message a_requestMessage);

    #endregion Methods
  }
}
