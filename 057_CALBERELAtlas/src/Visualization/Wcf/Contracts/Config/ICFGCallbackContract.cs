using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Events.Wcf.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Visualization.Wcf.Contracts.Config {
  /// <summary>
  /// Callback contract of module CFG: the callbacks of the contracts that ICFGContract combines.
  /// </summary>
  [ATWcfShieldExceptions(true, true)]
  [ServiceContract]
  public interface ICFGCallbackContract : IATServiceBaseCallbackContract,
                                           IATEventsDistributorVoicemailCallbackContract {
    /// <summary>
    /// Catch-all for callback messages whose action no callback operation claims.
    /// </summary>
    [OperationContract(Action = "*", ReplyAction = "*")]
    Message ProcessUnknownMessage(Message requestMessage);
  }
}
