/*
 * Defines the sessionful duplex WCF pair for meeting services. The service contract combines the
 * base and meeting client contracts, and its callback combines the matching callback contracts.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ConferenceLib.Connection;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Conference.MeetingClient
{
  [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IATCMeetingServicesCallbackContract), Namespace = "http://CALBEREL.XPhone.MeetingServices")]
  [ATWcfShieldExceptions()]
  public interface IATCMeetingServicesContract : IATServiceBaseContract, IATCMeetingClientContract
  {
    /// <summary>
    /// With Action "*", requests matching no inherited operation come here as a raw Message.
    /// </summary>
    [OperationContract(Action = "*", ReplyAction = "*")]
    Message ProcessUnknownMessage(Message a_requestMessage);
  }

  [ServiceContract(Namespace = "http://CALBEREL.XPhone.MeetingServices")]
  [ATWcfShieldExceptions()]
  public interface IATCMeetingServicesCallbackContract : IATServiceBaseCallbackContract, IATCMeetingClientCallbackContract
  {
    [OperationContract(Action = "*", ReplyAction = "*")]
    Message ProcessUnknownMessage(Message a_requestMessage);
  }
}
