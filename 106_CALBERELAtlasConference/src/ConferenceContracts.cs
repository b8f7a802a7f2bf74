/*
 * Declares the WCF contracts of the conference service. The main contract is sessionful and
 * duplex, and merges the base, conference and web meeting session contracts. Each side has a
 * catch-all operation. An older view contract pair is kept but marked obsolete. A client must host
 * the matching callback contract, and the binding must support sessions because SessionMode is
 * Required.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
  [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IConferenceServiceCallbackContract), Namespace = "http://CALBEREL.Atlas.Conference")]
  [ATContract(typeof(IConferenceServiceContract), CallbackContract = typeof(IConferenceServiceCallbackContract))]
  [ATWcfShieldExceptions()]
  public interface IConferenceServiceContract : IATServiceBaseContract, IConferenceContract, WebMeeting.IWcbSessionManagerContract
  {
    /// <summary>
    /// Action and ReplyAction of "*" make this the catch-all: WCF hands any request whose action
    /// matches no operation of the merged contracts to this method as a raw Message.
    /// </summary>
    [OperationContract(Action = "*", ReplyAction = "*")]
    Message ProcessUnknownMessage(Message a_requestMessage);
  }

  [ServiceContract(Namespace = "http://CALBEREL.Atlas.Conference")]
  [ATContract(typeof(IConferenceServiceContract), IsCallback = true)]
  [ATWcfShieldExceptions()]
  public interface IConferenceServiceCallbackContract : IATServiceBaseCallbackContract
  {
    /// <summary>
    /// The same catch-all on the callback side: callback messages matching no callback operation
    /// arrive here as a raw Message.
    /// </summary>
    [OperationContract(Action = "*", ReplyAction = "*")]
    Message ProcessUnknownMessage(Message a_requestMessage);
  }

  /// <summary>
  /// Obsolete makes every compile-time use raise a warning. The ServiceKnownType entries let the
  /// serializer handle ATGuid, ATTSetupConference and ConferenceEntriesResult in these operations.
  /// </summary>
  [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
  [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IConferenceViewCallbackContract))]
  [ServiceKnownType(typeof(ATGuid))]
  [ServiceKnownType(typeof(ATTSetupConference))]
  [ServiceKnownType(typeof(ConferenceEntriesResult))]
  [ATContract(typeof(IConferenceViewContract), CallbackContract = typeof(IConferenceViewCallbackContract))]
  [ATWcfShieldExceptions()]
  public interface IConferenceViewContract
  {
    /// <summary>
    /// Prepares Events on Callback
    /// *Obsolet* only for V9 Client Compability
    /// </summary>
    [OperationContract(Name = "IConferenceViewContract.Connect")]
    void Connect();

    [OperationContract(Name = "IConferenceViewContract.GetConferencesForUserAsync")]
    Task<Tuple<DateTime?, List<ATTSetupConference>>> GetConferencesForUserAsync(ATGuid a_userGuid, DateTime? a_lastModifiedTime);

    [OperationContract(Name = "IConferenceViewContract.GetConferenceAsync")]
    Task<ATTSetupConference> GetConferenceAsync(ATGuid a_dbGuid);

  }

  [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
  [ServiceContract]
  [ServiceKnownType(typeof(ATGuid))]
  [ServiceKnownType(typeof(ATTSetupConference))]
  [ServiceKnownType(typeof(ConferenceEntriesResult))]
  [ATContract(typeof(IConferenceViewContract), IsCallback = true)]
  [ATWcfShieldExceptions()]
  public interface IConferenceViewCallbackContract
  {
    /// <summary>
    /// IsOneWay means the service does not wait for a reply when pushing an update, which requires
    /// a void return. The added behavior attribute customizes how this callback is invoked.
    /// </summary>
    [OperationContract(Name = "IConferenceViewCallbackContract.OnUpdate", IsOneWay = true)]
    [ATDynamicCallbackInvokerOperationBehavior()]
    void OnUpdate(ConferenceEntriesResult a_data);
  }
}
