/*
 * Defines the session-required CFG WCF service contract. It merges several base, voicemail event,
 * action manager and resource explorer contracts into one service, and uses ICFGCallbackContract
 * as the duplex callback channel. Both ATWcfShieldExceptions flags are set true.
 */
using System;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Events.Wcf.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Visualization.Wcf.Contracts.Config {
  /// <summary>
  /// Service contract for module CFG.
  /// </summary>
  [ATWcfShieldExceptions(true, true)]
  [ServiceContract(CallbackContract = typeof(ICFGCallbackContract), SessionMode = SessionMode.Required)]
  public interface ICFGContract : IATServiceBaseContract,
                                   IATEventsDistributorVoicemailContract,
                                   IATVisualActionManagerContract,
                                   IATVisualResourceExplorerContract,
                                   IATVisualResourceExplorerServerContract,
                                   IATVisualResourceExplorerUserContract,
                                   ICFGResourceExplorerContract {
    #region Methods
    /// <summary>
    /// An Action and ReplyAction of "*" make this the catch-all operation. WCF hands it any
    /// incoming message whose action matches no other operation, and the returned Message is sent
    /// back as the raw reply.
    /// </summary>
    [OperationContract(Action = "*", ReplyAction = "*")]
    Message ProcessUnknownMessage(Message requestMessage);
    #endregion // Methods
  }
}
